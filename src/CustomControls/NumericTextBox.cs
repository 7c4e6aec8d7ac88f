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
        private string _lastValidText = "";

        [System.ComponentModel.Description("Maximum value to be stored in the textbox")]
        [System.ComponentModel.Category("Behavior"), System.ComponentModel.DefaultValue(100)]
        public int MaxValue { get; set; }

        public NumericTextBox()
        {
            MaxValue = 100;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Caret position is saved before the key is applied so that it can be put back there
            // when the key is refused.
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
            // An empty box counts as valid; text that is not a number at or below MaxValue, typed,
            // pasted or assigned, gives way to the last valid text, which raises this event again.
            int value;
            if (this.Text == "" || (int.TryParse(this.Text, out value) && value <= MaxValue))
            {
                _lastValidText = this.Text;
                base.OnTextChanged(e);
            }
            else
            {
                this.Text = _lastValidText;
                this.SelectionStart = _lastCursorPosition;
            }
        }
    }
}
