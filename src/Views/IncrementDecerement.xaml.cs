using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telbeno.Zalsatia.TaskPane.Views
{
  /// <summary>
  /// Interaction logic for IncrementDecerement.xaml
  /// </summary>
  public partial class IncrementDecerement : UserControl
  {
    /// <summary>
    /// Accepts an optional minus sign and one or more digits only.
    /// </summary>
    private readonly Regex _numMatch;

    public IncrementDecerement()
    {
      InitializeComponent();
      _numMatch = new Regex(@"^-?\d+$");

      // Sets the range to 50 to 200 with 100 shown; the dependency property defaults of 0 to 100
      // are overridden here.
      Maximum = 200;
      Minimum = 50;
      TextBoxValue.Text = "100";
    }

    private void ResetText(TextBox tb)
    {
      tb.Text = "100";
      tb.SelectAll();
    }

    #region Events
    private void value_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      var textBox = (TextBox)sender;
      // Checks the text as it would be after the input, so a minus sign inside a number or a
      // non-digit is rejected.
      var str = textBox.Text.Insert(textBox.CaretIndex, e.Text);

      e.Handled = !_numMatch.IsMatch(str);
    }

    private void value_TextChanged(object sender, TextChangedEventArgs e)
    {
      var tb = (TextBox)sender;

      // Text that is not a whole number, such as an empty box or a lone minus sign, or a number
      // beyond the Int32 range, is replaced by 100 before parsing.
      if (!_numMatch.IsMatch(tb.Text) || !int.TryParse(tb.Text, out _))
        ResetText(tb);

      Value = Convert.ToInt32(tb.Text);

      RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
    }

    private void Increase_Click(object sender, RoutedEventArgs e)
    {
      if (Value < Maximum)
      {
        // Snaps up to the next multiple of 25: 110 drops to 100, then becomes 125. The result
        // stops at Maximum.
        var remainder = Value % 25;
        if (!remainder.Equals(0))
        {
          Value -= remainder;
        }
        Value = Math.Min(Value + 25, Maximum);
        RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
      }
    }

    private void Decrease_Click(object sender, RoutedEventArgs e)
    {
      if (Value > Minimum)
      {
        // Snaps down to the previous multiple of 25: 110 rises to 125, then becomes 100. The
        // result stops at Minimum.
        var remainder = Value % 25;
        if (!remainder.Equals(0))
        {
          Value = Value + 25 - remainder;
        }
        Value = Math.Max(Value - 25, Minimum);
        RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
      }
    }

    #endregion Events

    #region Properties

    public int Value
    {
      get => (int)GetValue(ValueProperty);
      set
      {
        // The text box is updated directly as well as through the property changed callback, so
        // both paths set the same text.
        TextBoxValue.Text = value.ToString();
        SetValue(ValueProperty, value);
      }
    }
    public int Maximum
    {
      get => (int)GetValue(MaximumProperty);
      set => SetValue(MaximumProperty, value);
    }
    public int Minimum
    {
      get => (int)GetValue(MinimumProperty);
      set => SetValue(MinimumProperty, value);
    }

    #endregion Properties

    public event RoutedEventHandler ValueChanged
    {
      add => AddHandler(ValueChangedEvent, value);
      remove => RemoveHandler(ValueChangedEvent, value);
    }
    public event RoutedEventHandler IncreaseClicked
    {
      add => AddHandler(IncreaseClickedEvent, value);
      remove => RemoveHandler(IncreaseClickedEvent, value);
    }
    public event RoutedEventHandler DecreaseClicked
    {
      add => AddHandler(DecreaseClickedEvent, value);
      remove => RemoveHandler(DecreaseClickedEvent, value);
    }

    // Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(int), typeof(IncrementDecerement),
        new PropertyMetadata(0, OnValuePropertyChanged));

    // Using a DependencyProperty as the backing store for Maximum.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty MaximumProperty =
        DependencyProperty.Register("Maximum", typeof(int), typeof(IncrementDecerement), new UIPropertyMetadata(100));

    // Using a DependencyProperty as the backing store for Minimum.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty MinimumProperty =
        DependencyProperty.Register("Minimum", typeof(int), typeof(IncrementDecerement), new UIPropertyMetadata(0));

    private static void OnValuePropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
    {
      var control = target as IncrementDecerement;

      control.TextBoxValue.Text = e.NewValue.ToString();
    }

    // Declare a routed event.
    private static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
        "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IncrementDecerement));

    private static readonly RoutedEvent IncreaseClickedEvent = EventManager.RegisterRoutedEvent(
  "IncreaseClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IncrementDecerement));

    private static readonly RoutedEvent DecreaseClickedEvent = EventManager.RegisterRoutedEvent(
  "DecreaseClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IncrementDecerement));

    // User key strokes for Text Box
    private void value_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Up and down arrows step by 1 and stay within Minimum and Maximum; they raise the same
      // events as the buttons.
      if (e.IsDown)
      {
        if (e.Key == Key.Up && Value < Maximum)
        {
          Value += 1;
          RaiseEvent(new RoutedEventArgs(IncreaseClickedEvent));
        }
        else if (e.Key == Key.Down && Value > Minimum)
        {
          Value -= 1;
          RaiseEvent(new RoutedEventArgs(DecreaseClickedEvent));
        }
      }
    }
  }
}
