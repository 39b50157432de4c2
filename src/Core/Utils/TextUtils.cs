/*
 * Measures text and converts font sizes for layout in WPF. MeasureText adds up each character's
 * glyph advance width, scaled by the font size, and takes the tallest advance height. It falls
 * back to MeasureTextSize, which uses FormattedText, when the typeface has no glyph typeface or
 * the font lacks any glyph for a character. GetFontHeightMm maps a font size to millimetres
 * through a fixed table.
 */
using System.Windows;
using System.Windows.Media;

namespace EvnoBex.Core.Utils
{
    internal static class TextUtils
    {
        // https://stackoverflow.com/questions/22803879/getting-the-full-height-of-text-in-wpf-wp7

        public static Size MeasureTextSize(string text, FontFamily fontFamily, FontStyle fontStyle,
            FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {
            // FormattedText.Width leaves out trailing whitespace, while Height is the full line
            // height; the current culture is used for shaping.
            FormattedText formattedText = new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(fontFamily, fontStyle, fontWeight, fontStretch),
                fontSize,
                Brushes.Black);

            return new Size(formattedText.Width, formattedText.Height);
        }

        public static Size MeasureText(string text, FontFamily fontFamily, FontStyle fontStyle,
            FontWeight fontWeight, FontStretch fontStretch, double fontSize)
        {
            Typeface typeface = new Typeface(fontFamily, fontStyle, fontWeight, fontStretch);

            if (typeface.TryGetGlyphTypeface(out GlyphTypeface glyphTypeface))
            {
                double width = 0;
                double height = 0;

                for (int i = 0; i < text.Length; i++)
                {
                    // A character that the font has no glyph for is measured by the FormattedText
                    // path instead.
                    if (!glyphTypeface.CharacterToGlyphMap.TryGetValue(text[i], out ushort glyphIndex))
                        return MeasureTextSize(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
                    // Advance widths are stored as fractions of the em size, so they are
                    // multiplied by fontSize: 0.5 at size 20 gives 10. An empty string gives a
                    // size of 0 by 0.
                    double charWidth = glyphTypeface.AdvanceWidths[glyphIndex] * fontSize;
                    double charHeight = glyphTypeface.AdvanceHeights[glyphIndex] * fontSize;

                    if (charHeight > height)
                        height = charHeight;

                    width += charWidth;
                }

                return new Size(width, height);
            }

            // Fallback if glyph typeface cannot be obtained
            return MeasureTextSize(text, fontFamily, fontStyle, fontWeight, fontStretch, fontSize);
        }

        /// <summary>
        /// Listed sizes return fixed values, so 18 gives 4.45 rather than the 4.5 the formula would
        /// give; other sizes use fontSize * 0.25, so 11 gives 2.75 and 0 gives 0.
        /// </summary>
        public static double GetFontHeightMm(int fontSize)
        {
            switch (fontSize)
            {
                case 5: return 1.25;
                case 6: return 1.5;
                case 7: return 1.75;
                case 8: return 2.0;
                case 9: return 2.25;
                case 10: return 2.5;
                case 12: return 3.0;
                case 14: return 3.5;
                case 16: return 4.0;
                case 18: return 4.45;
                case 20: return 4.95;
                case 36: return 8.95;
                default: return fontSize * 0.25;
            }
        }
    }
}
