using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BeldaRix.CustomControls
{
    /// <summary>
    /// Text box that accepts only digits and keeps the value at or below MaxValue.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        private int _lastCursorPosition;

        [System.ComponentModel.Description("Maximum value to be stored in the textbox")]
        [System.ComponentModel.Category("Behavior"), System.ComponentModel.DefaultValue(100)]
        public int MaxValue { get; set; }

        public NumericTextBox()
        {
            MaxValue = 100;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Caret position is saved before the key is applied so an over-limit digit can be
            // removed at that spot.
            _lastCursorPosition = this.SelectionStart;
            if (Char.IsNumber(e.KeyChar) || e.KeyChar == 0x8 /*aka Backspace*/)
            {
                base.OnKeyPress(e);
            }
            else
                e.Handled = true;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // An empty box counts as valid; anything over MaxValue drops the character just typed,
            // which raises this event again.
            if (this.Text == "" || int.Parse(this.Text) <= MaxValue)
            {
                base.OnTextChanged(e);
            }
            else
            {
                this.Text = this.Text.Remove(_lastCursorPosition, 1);
                this.SelectionStart = _lastCursorPosition;
            }
        }
    }
}
