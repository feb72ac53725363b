using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Miviro.SiriusConfig
{
    /// <summary>
    /// A text box that accepts only integer text within MinValue to MaxValue. It corrects the text
    /// as it changes, a value below MinValue once the focus leaves, and supports Up/Down keys and
    /// Ctrl+wheel stepping.
    /// </summary>
    public class NumberTextBox : TextBox
    {
        /// <summary>
        /// This holds the caret position saved when a minus sign is typed. OnTextChanged adds it
        /// back to the caret and then resets it to -1.
        /// </summary>
        private int caretPos;

        /// <summary>
        /// Clamps a reading into MinValue to MaxValue. For example, with bounds 0 to 10, the value
        /// 15 becomes 10.
        /// </summary>
        private static object CoerceCurrentReading(DependencyObject d, object value)
        {
            NumberTextBox ntb = (NumberTextBox)d;
            int current = (int)value;
            if (current < ntb.MinValue)
                current = ntb.MinValue;
            if (current > ntb.MaxValue)
                current = ntb.MaxValue;

            return current;
        }

        private static void OnCurrentReadingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        { //if new max value is smaller than minValue, the min value is changed also
            d.CoerceValue(MinValueProperty);
            d.CoerceValue(MaxValueProperty);
            // This pushes the new reading into Text, which runs the OnTextChanged clamping again.
            d.SetValue(TextProperty, e.NewValue.ToString());
        }

        /// <summary>
        /// Identifies the NumberValue Dependency Property; it binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty NumberValueProperty =
            DependencyProperty.Register("NumberValue", typeof(int), typeof(NumberTextBox),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnCurrentReadingChanged),
                new CoerceValueCallback(CoerceCurrentReading)));

        /// <summary>
        /// The number shown in this box.
        /// </summary>
        public int NumberValue
        {
            get { return (int)GetValue(NumberValueProperty); }
            set { SetValue(NumberValueProperty, value); }
        }

        /// <summary>
        /// Identifies the MaxValue Dependency Property.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(int), typeof(NumberTextBox),
            new FrameworkPropertyMetadata(int.MaxValue, FrameworkPropertyMetadataOptions.AffectsMeasure,
                new PropertyChangedCallback(OnMaxReadingChanged),
                new CoerceValueCallback(CoerceMaxReading)));

        /// <summary>
        /// Specifies max value for text in this box.
        /// </summary>
        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// Called when max reading changed
        /// </summary>
        private static void OnMaxReadingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // After max changes, min is coerced again so that min never exceeds max. For example,
            // if max drops to 5 while min is 8, min is coerced to 5.
            d.CoerceValue(MinValueProperty);
        }

        /// <summary>
        /// Forces max value not to be below min.
        /// </summary>
        private static object CoerceMaxReading(DependencyObject d, object value)
        {
            NumberTextBox ntb = (NumberTextBox)d;
            int max = (int)value;
            // The max is clamped to the current min, so a requested max below min is stored as
            // min.
            if (max < ntb.MinValue) max = ntb.MinValue;
            return max;
        }

        /// <summary>
        /// Identifies the MinValue Dependency Property.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(int), typeof(NumberTextBox),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure,
                new PropertyChangedCallback(OnMinChanged),
                new CoerceValueCallback(CoerceMin)));

        /// <summary>
        /// Specifies min value for text in this box.
        /// </summary>
        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Called when min reading changed.
        /// </summary>
        private static void OnMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This mirrors OnMaxReadingChanged, keeping the invariant min <= max whichever bound
            // moved last.
            d.CoerceValue(MaxValueProperty);
        }


        /// <summary>
        /// Forces min value not to be above max.
        /// </summary>
        private static object CoerceMin(DependencyObject d, object value)
        {
            NumberTextBox ntb = (NumberTextBox)d;
            int min = (int)value;
            if (min > ntb.MaxValue) min = ntb.MaxValue;
            return min;
        }




        public NumberTextBox()
        {//subscribe for paste event
            // The paste handler is attached per instance, so pasted text passes the same integer
            // check that typed text does.
            DataObject.AddPastingHandler(this, OnPaste);
        }

        ~NumberTextBox()
        {//unsubscribe from the paste event
            DataObject.RemovePastingHandler(this, OnPaste);
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // The check reads the clipboard, not the data being pasted. Text that is not a whole
            // integer, or is empty, cancels the paste.
            var text = Clipboard.GetText(TextDataFormat.UnicodeText);
            int result;
            if (string.IsNullOrEmpty(text) || !int.TryParse(text, out result))
            {
                e.CancelCommand();
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            // The wheel changes the value only while Ctrl is held, and Handled stops the parent
            // from scrolling. As with the Up and Down keys, the value steps only while it is
            // inside the range, so it never overflows past int.MaxValue or int.MinValue.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                int number;
                if (int.TryParse(Text, out number))
                {
                    if (e.Delta > 0)
                    {
                        if (number < MaxValue) number++;
                    }
                    else
                    {
                        if (number > MinValue) number--;
                    }
                    Text = number.ToString();
                }
                e.Handled = true;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            int number;
            if (e.Key == Key.Up)
            {
                if (int.TryParse(Text, out number))
                    if (number < MaxValue)
                    {
                        number++;
                        Text = number.ToString();
                    }
            }
            if (e.Key == Key.Down)
            {
                if (int.TryParse(Text, out number))
                    if (number > MinValue)
                    {
                        number--;
                        Text = number.ToString();
                    }
            }
        }
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {

            int number;
            if (int.TryParse(e.Text, out number))
            {
                base.OnPreviewTextInput(e);
            }
            //check for minus
            else if (e.Text == "-" && !Text.Contains("-") && MinValue < 0)
            {//simulate right to left writing
                // The minus sign is inserted at index 0. The old caret offset is saved so that
                // OnTextChanged can move the caret back after the character is inserted.
                caretPos = CaretIndex;
                CaretIndex = 0;
                base.OnPreviewTextInput(e);
            }
            else
            {
                e.Handled = true;
            }
        }

        private void textChanged()
        {
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            int number;
            if (int.TryParse(Text, out number) && number < MinValue)
                Text = MinValue.ToString();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (this.IsInitialized)
            {
                // caretPos starts at 0 because field defaults are 0, not -1, so the first change
                // after initialisation adds 0 and then sets it to -1.
                if (caretPos > -1)
                { //correct the setting
                    CaretIndex += caretPos;
                    caretPos = -1;
                }

                // Empty text is replaced with "0" and selected, so the next digit typed replaces
                // it.
                if (string.IsNullOrEmpty(this.Text))
                {//textbox cannot be empty, acting like numericupdown
                    Text = "0";
                    Select(0, 1);
                }

                int number;
                if (int.TryParse(Text, out number))
                {
                    if (number > MaxValue)
                    {
                        // Out-of-range text is replaced by the bound itself. The caret is kept
                        // where it was unless that position is past the new, shorter text.
                        string str = MaxValue.ToString();
                        if (CaretIndex > str.Length)
                        {
                            Text = str;
                            CaretIndex = str.Length;
                        }
                        else
                        {
                            int c = CaretIndex;
                            Text = str;
                            CaretIndex = c;
                        }
                    }
                    else
                    // While the box has focus a value below MinValue is kept, so that with
                    // MinValue 10 a typed "1" can grow into "15"; OnLostKeyboardFocus raises it.
                    if (number < MinValue && !IsKeyboardFocused)
                    {
                        string str = MinValue.ToString();
                        if (CaretIndex > str.Length)
                        {
                            Text = str;
                            CaretIndex = str.Length;
                        }
                        else
                        {
                            int c = CaretIndex;
                            Text = str;
                            CaretIndex = c;
                        }
                    }
                }
                else
                {//the wrongly typed characters are removed again
                    int caretIndex = CaretIndex;

                    // Unparseable text, such as a lone "-", has each inserted segment removed
                    // again, and the caret moves back by the same length, never below 0.
                    foreach (TextChange change in e.Changes)
                    {
                        if (change.AddedLength > 0)
                        {
                            Text = Text.Remove(change.Offset, change.AddedLength);
                            caretIndex -= change.AddedLength;
                        }
                    }
                    CaretIndex = Math.Max(0, caretIndex);
                }
            }

            base.OnTextChanged(e);
        }
    }
}
