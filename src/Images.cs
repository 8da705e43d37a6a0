namespace Telbeno.Zalsatia.TaskPane
{
    /// <summary>
    /// Pack URIs of the status icons. They are constants, so callers can compare them, and absolute, so
    /// they bind as image sources; the report takes their file names.
    /// </summary>
    internal static class Images
    {
        /// <summary>
        /// The assembly segment must match the assembly that embeds these PNGs, and the file must
        /// exist under Images, or a binding finds no image while comparisons against the constant
        /// still succeed.
        /// </summary>
        public const string CorrectQuote = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/CorrectQuote.png";
        public const string FatalDefectQuote = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/FatalDefectQuote.png";
        public const string FatalDefectQuoteUserConfirms = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/FatalDefectQuoteUserConfirms.png";
        public const string NotACitation = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/NotACitation.png";
        public const string NotRecognized = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/NotRecognized.png";
        public const string NotRecognizedUserConfirmed = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/NotRecognizedUserConfirmed.png";
        public const string RecognizedNoSuggestions = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/RecognizedNoSuggestions.png";
        public const string RecognizedWithSuggestions = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/RecognizedWithSuggestions.png";
        public const string RecognizedWithSuggestionsUserConfirmed = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/RecognizedWithSuggestionsUserConfirmed.png";
        public const string SuggestedQuote = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/SuggestedQuote.png";
        public const string SuggestedQuoteUserRejects = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/SuggestedQuoteUserRejects.png";
        /// <summary>
        /// Since the report uses the file name, the text after Images/ is what it takes; renaming a
        /// PNG changes that name too.
        /// </summary>
        public const string UndoRecognized = "pack://application:,,,/Telbeno.Zalsatia.TaskPane;component/Images/UndoRecognized.png";
    }
}
