/*
 * Holds the shared palette for both custom buttons. Both disabled shades are Gainsboro, so
 * disabled buttons look alike.
 */
using System.Drawing;


namespace BeldaRix.CustomControls
{
    static class DorrovanColors
    {
        public static Color ORANGE = Color.FromArgb(245, 130, 32);
        public static Color GREY = Color.FromArgb(52, 62, 72);
        public static Color WHITE = Color.White;

        public static Color DISABLED_ORANGE = Color.Gainsboro;
        public static Color DISABLED_GREY = Color.Gainsboro;
    }
}
