using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Telbeno.Zalsatia.TaskPane.Helpers
{
    public class BindableRichTextBox : RichTextBox
    {
        private string text;

        /// <summary>
        /// Text of the document.
        /// </summary>
        public string Text
        {
            // Reads the text again from the current document each time, so any value set earlier
            // is overwritten on the next read.
            get
            {
                text = ReturnCompleteText(base.Document);
                return text;
            }
            set
            {
                // A value set here is never shown; the getter always returns the document's own
                // text.
                text = value;
            }
        }

        /// <summary>
        /// Document property for each document.
        /// </summary>       
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document",
        typeof(FlowDocument), typeof(BindableRichTextBox), new FrameworkPropertyMetadata(null, OnDocumentChanged));

        /// <summary>
        /// Document property for each document
        /// </summary>
        public FlowDocument Document
        {
            get
            {
                return (FlowDocument)GetValue(DocumentProperty);
            }
            set
            {
                SetValue(DocumentProperty, value);
            }
        }

        /// <summary>
        /// Event fired when the document property value is changed in the XAML contents.
        /// </summary>
        /// <param name="obj">Object being changed</param>
        /// <param name="args">Event arguments</param>
        public static void OnDocumentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            RichTextBox rtb = (RichTextBox)obj;

            // A null document is ignored, so the box keeps the document it already shows.
            if (args.NewValue != null)
            {
                rtb.Document = (FlowDocument)args.NewValue;
            }
        }

        /// <summary>
        /// To return the complete text of the requested document
        /// </summary>
        /// <param name="doc">FlowDocument</param>
        private string ReturnCompleteText(FlowDocument doc)
        {
            // The range runs from the start to the end of the content, so it covers all blocks.
            TextRange textRange = new TextRange(doc.ContentStart, doc.ContentEnd); ;
            string docText = textRange.Text;

            // A FlowDocument's text ends with a paragraph break; only the last such break is cut.
            // For example, "a\r\nb\r\n" becomes "a\r\nb".
            if (docText.EndsWith(TaskPaneResources.NewLineCharacter))
            {
                docText = docText.Remove(docText.LastIndexOf(TaskPaneResources.NewLineCharacter));
            }
            return docText;
        }
    }
}
