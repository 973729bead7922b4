/*
 * Holds shared color codes, colors and allowed input characters for the UI; the blink codes are
 * built by adding flag values to the base color codes 0 to 5.
 */
using System.Drawing;

namespace CommDTM.UI
{
    /// <summary>
    /// Summary description for UiConsts.
    /// </summary>
    public static class UiConsts
    {
        #region Const classdata
        public const int CLECCOLOR_GRAY = 0;
        public const int CLECCOLOR_YELLOW = 1;
        public const int CLECCOLOR_GREEN = 2;
        public const int CLECCOLOR_BLUE = 3;
        public const int CLECCOLOR_WHITE = 4;
        public const int CLECCOLOR_RED = 5;
        /// <summary>
        /// Equals CLECCOLOR_FLASH plus CLECCOLOR_YELLOW (128 + 1); 130 likewise adds GREEN.
        /// </summary>
        public const int CLECCOLOR_YELLOW_BLINK = 129;
        public const int CLECCOLOR_GREEN_BLINK = 130;
        /// <summary>
        /// Adds CLECCOLOR_FLASH_MODE1 as well: 128 + 64 + 1 = 193.
        /// </summary>
        public const int CLECCOLOR_YELLOW_BLINK1 = 193;
        public const int CLECCOLOR_GREEN_BLINK1 = 194;
        public const int CLECCOLOR_FLASH = 128;
        public const int CLECCOLOR_FLASH_MODE1 = 64;
        /// <summary>
        /// ANDing any code here with 15 gives back its base color, e.g. 194 &amp; 15 = 2.
        /// </summary>
        public const int CLECCOLOR_COLOR = 15;

        public static readonly Color CCOLOR_DEFBACKCOLOR = SystemColors.Control;
        public static readonly Color CCOLOR_PFCOLOR = Color.FromArgb(70, 167, 150);
        /// <summary>
        /// Accepts both '.' and ',' as decimal separator.
        /// </summary>
        public static readonly string CVALIDDECCHARS = "01234567890.,";
        public static readonly string CVALIDINTCHARS = "01234567890";
        #endregion
    }
}
