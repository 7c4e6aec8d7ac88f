/*
 * A flat, bold Verdana button drawn white on orange, whose fill and border switch to the disabled
 * shade whenever Enabled changes.
 */
using System;
using System.Windows.Forms;


namespace BeldaRix.CustomControls
{
    public class DorrovanButton : Button
    {
        public DorrovanButton()
        {
            this.ForeColor = DorrovanColors.WHITE;
            this.BackColor = DorrovanColors.ORANGE;
            this.FlatAppearance.BorderColor = DorrovanColors.ORANGE;
            // FlatAppearance only takes effect with FlatStyle.Flat, set next; the 2-pixel border
            // matches the fill, so no outline shows.
            this.FlatAppearance.BorderSize = 2;
            this.FlatStyle = FlatStyle.Flat;
            this.Font = new System.Drawing.Font("Verdana", 10, System.Drawing.FontStyle.Bold);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            if (this.Enabled)
            {
                BackColor = DorrovanColors.ORANGE;
                this.FlatAppearance.BorderColor = DorrovanColors.ORANGE;
            }
            else
            {
                BackColor = DorrovanColors.DISABLED_ORANGE;
                this.FlatAppearance.BorderColor = DorrovanColors.DISABLED_ORANGE;
            }
            // The colors are changed before the base call raises EnabledChanged, so handlers
            // already see the new look.
            base.OnEnabledChanged(e);
        }
    }
}
