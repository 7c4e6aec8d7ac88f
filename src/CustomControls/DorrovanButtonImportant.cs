/*
 * Same flat, bold Verdana button as DorrovanButton, but drawn white on grey, with the fill and
 * border following Enabled.
 */
using System;
using System.Windows.Forms;

namespace BeldaRix.CustomControls
{
    public class DorrovanButtonImportant : Button
    {
        public DorrovanButtonImportant()
        {
            this.ForeColor = DorrovanColors.WHITE;
            this.BackColor = DorrovanColors.GREY;
            this.FlatAppearance.BorderColor = DorrovanColors.GREY;
            // The border matches the fill color, so it widens the block of color instead of
            // drawing a visible outline.
            this.FlatAppearance.BorderSize = 2;
            this.FlatStyle = FlatStyle.Flat;
            this.Font = new System.Drawing.Font("Verdana", 10, System.Drawing.FontStyle.Bold);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            if (this.Enabled)
            {
                BackColor = DorrovanColors.GREY;
                this.FlatAppearance.BorderColor = DorrovanColors.GREY;
            }
            else
            {
                BackColor = DorrovanColors.DISABLED_GREY;
                this.FlatAppearance.BorderColor = DorrovanColors.DISABLED_GREY;
            }
            // The base call comes after the colors change, so EnabledChanged handlers already see
            // the updated look.
            base.OnEnabledChanged(e);
        }
    }
}
