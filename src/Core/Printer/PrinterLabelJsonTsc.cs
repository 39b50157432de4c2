/*
 * Prints product labels on a TSC printer from a JSON request holding a "list" of products and a
 * "label" layout with a millimetre size and positioned elements. PrintJson validates the request,
 * derives a scale from layout pixels to printer dots, opens the port, configures the media, then
 * for each product clears the buffer, draws every element in zIndex order and prints the requested
 * copies. Text elements pass through ParseTemplate, which substitutes delimited parameters with
 * product values, and may be wrapped into several lines; image elements are downloaded, reduced to
 * a 1-bit PCX file and uploaded. The port is closed in a finally block whatever happens.
 */
using EvnoBex.Core.Dll;
using EvnoBex.Core.Utils;
using CSharpJSON;
using ImageMagick;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace EvnoBex.Core.Printer
{
    public sealed class PrinterLabelJsonTsc : PrinterLabelJsonBase
    {
        /// <summary>
        /// Dividing Dpi by this gives printer dots per millimetre.
        /// </summary>
        public const double MM_IN_INCH = 25.4;
        /// <summary>
        /// Millimetres-to-layout-pixels factor; together with dots per mm it fixes coef in
        /// PrintJson.
        /// </summary>
        public const double MM_TO_PIXEL = 3.793627;

        /// <summary>
        /// Barcode symbology argument passed to TscLibDll.Barcode for every barcode element.
        /// </summary>
        public const string BARCODE_FORMAT = "128";
        /// <summary>
        /// Font size whose height is reserved under each barcode for its human-readable text.
        /// </summary>
        public const int BARCODE_FONT_SIZE = 14;
        /// <summary>
        /// Barcode boxes narrower than this many millimetres get the narrow 1-dot bar setting.
        /// </summary>
        public const double BARCODE_WIDTH_MM = 32;

        /// <summary>
        /// Local file name and printer-memory name of the converted image; each image element
        /// overwrites the previous one.
        /// </summary>
        public const string IMAGE_NAME = "image.pcx";

        /// <summary>
        /// Border line thickness in millimetres, converted to dots in PrintBorders.
        /// </summary>
        public const double BOX_THICKNESS = 0.25;

        /// <summary>
        /// Upper limit, in millimetres, on the gap inserted between wrapped text lines.
        /// </summary>
        public const double LINE_INTERVAL_MM = 0.2;

        public const string ALIGN_LEFT = "left";
        public const string ALIGN_CENTER = "center";
        public const string ALIGN_RIGHT = "right";

        /// <summary>
        /// Used both to measure text and to print it, so measured widths match the printed output.
        /// </summary>
        public const string FONT_NAME = "Arial";
        /// <summary>
        /// Word wrapping splits only on this single character; consecutive spaces yield empty
        /// words.
        /// </summary>
        public const char WORDS_SEPARATOR = ' ';

        public PrinterLabelJsonTsc(string name, double dpi, int direction, int gap, double speed, int density) : base(name, dpi, direction, gap, speed, density) { }

        /// <summary>
        /// Parses the string into a JSONObject before printing; a parse failure propagates to the
        /// caller before any port is opened.
        /// </summary>
        public override void Print(string json)
        {
            PrintJson(new JSONObject(json));
        }

        /// <summary>
        /// Checks run before OpenPort, so a request missing list, label, size or contents throws
        /// without touching the printer. The exception type is NullReferenceException with the
        /// missing part named in its message.
        /// </summary>
        private void PrintJson(JSONObject json)
        {
            if (json == null)
            {
                throw new NullReferenceException("json == null");
            }
            JSONArray products = json.OptJSONArray("list");
            if (products == null)
            {
                throw new NullReferenceException("list == null");
            }
            JSONObject label = json.OptJSONObject("label");
            if (label == null)
            {
                throw new NullReferenceException("label == null");
            }
            JSONObject labelSize = label.OptJSONObject("size");
            if (labelSize == null)
            {
                throw new NullReferenceException("size == null");
            }
            // Elements come back sorted by zIndex; a null or empty array yields an empty list and
            // the check below throws.
            IList<JSONObject> contents = GetSortedLabelContents(label.OptJSONArray("contents"));
            if (contents == null || contents.Count <= 0)
            {
                throw new NullReferenceException("contents == null || contents.Count <= 0");
            }

            // Whole dots per millimetre, rounded: 203 dpi gives 7.99, stored as 8; 300 dpi gives
            // 11.81, stored as 12.
            int mmInDots = (int) Math.Round(Dpi / MM_IN_INCH, MidpointRounding.AwayFromZero);
            // A missing width or height reads as 0, which makes that axis of coef 0/0, i.e. NaN.
            Size sizeMm = new Size(labelSize.OptDouble("width", 0), labelSize.OptDouble("height", 0));
            Size sizeDim = new Size(sizeMm.Width * MM_TO_PIXEL, sizeMm.Height * MM_TO_PIXEL);
            Size sizeInDots = new Size(sizeMm.Width * mmInDots, sizeMm.Height * mmInDots);
            // Dots per layout pixel on each axis. The millimetre size cancels out, so both axes
            // equal mmInDots / MM_TO_PIXEL: at 203 dpi, 8 / 3.793627 ≈ 2.109 for any label size.
            Size coef = new Size(sizeInDots.Width / sizeDim.Width, sizeInDots.Height / sizeDim.Height);

            TscLibDll.OpenPort(Name);
            try
            {
                // Sizes, speed and density go as invariant-culture strings, so the decimal
                // separator is always a point whatever the Windows locale. The order matches
                // ITscPrinter.Setup's parameters: sensor and offset are fixed at "0" and Gap fills
                // the vertical slot.
                TscLibDll.Setup(
                    sizeMm.Width.ToString(CultureInfo.InvariantCulture),
                    sizeMm.Height.ToString(CultureInfo.InvariantCulture),
                    Speed.ToString(CultureInfo.InvariantCulture),
                    Density.ToString(CultureInfo.InvariantCulture),
                    "0",
                    Gap.ToString(CultureInfo.InvariantCulture),
                    "0"
                    );
                // Direction, tear mode and UTF-8 code page are sent once and stay in effect for
                // every label in the loop.
                TscLibDll.SendCommand($"DIRECTION {Direction.ToString()}");
                TscLibDll.SendCommand("SET TEAR ON");
                TscLibDll.SendCommand("CODEPAGE UTF-8");
                TscLibDll.ClearBuffer();

                int productsLength = products.Length();
                for (int i = 0; i < productsLength; i++)
                {
                    // Non-object entries in the product list are skipped without error.
                    JSONObject product = products.OptJSONObject(i);
                    if (product != null)
                    {
                        // Each label starts from an empty buffer; without this, the previous
                        // product's drawing commands would print again on top of this one.
                        TscLibDll.ClearBuffer();

                        // Contents are already in ascending zIndex order, so later elements are
                        // drawn over earlier ones.
                        foreach (JSONObject content in contents)
                        {
                            // A missing or unrecognised type draws nothing.
                            switch (content.OptString("type", ""))
                            {
                                case CONTENT_TYPE_TEXT:
                                    PrintContentText(product, content, coef);
                                    break;
                                case CONTENT_TYPE_BARCODE:
                                    PrintContentBarcode(product, content, coef, sizeInDots);
                                    break;
                                case CONTENT_TYPE_IMAGE:
                                    PrintContentImage(content, coef);
                                    break;
                                case CONTENT_TYPE_PRODUCT_IMAGE:
                                    PrintContentProductImage(product, content, coef);
                                    break;
                                default:
                                    break;
                            }
                        }

                        // One set with the product's repeat as copies; a missing, zero or negative
                        // repeat still prints one copy, e.g. repeat 3 gives "3", repeat 0 gives
                        // "1".
                        TscLibDll.PrintLabel("1", Math.Max(product.OptInt("repeat", 0), 1).ToString());
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and on failure, so the port is released even when an element
                // throws mid-label; the exception still reaches the caller.
                TscLibDll.ClosePort();
            }
        }

        /// <summary>
        /// Keeps only object entries, then orders them by content.style.zIndex, with 0 where any
        /// part of that path is missing. OrderBy is stable, so elements sharing a zIndex keep their
        /// JSON order.
        /// </summary>
        private IList<JSONObject> GetSortedLabelContents(JSONArray contents)
        {
            IList<JSONObject> list = new List<JSONObject>();
            if (contents != null)
            {
                JSONObject item;
                for (int i = 0; i < contents.Length(); i++)
                {
                    item = contents.OptJSONObject(i);
                    if (item != null)
                    {
                        list.Add(item);
                    }
                }
            }
            if (list.Count <= 0)
            {
                return list;
            }
            return list
                .OrderBy(o => o.OptJSONObject("content")?.OptJSONObject("style")?.OptInt("zIndex", 0) ?? 0)
                .ToList();
        }

        #region Content Text
        /// <summary>
        /// Draws one text element in its box. It throws if view or style is missing, which aborts
        /// the rest of the job through PrintJson.
        /// </summary>
        private void PrintContentText(JSONObject product, JSONObject content, Size coef)
        {
            JSONObject view = content.OptJSONObject("view");
            if (view == null)
            {
                throw new NullReferenceException("view == null");
            }
            JSONObject style = content.OptJSONObject("content")?.OptJSONObject("style");
            if (style == null)
            {
                throw new NullReferenceException("style == null");
            }

            Rect rectPixels = GetViewRectPixels(view);
            Int32Rect rectDots = GetViewRectDots(rectPixels, coef);

            int fontSize = style.OptInt("fontSize", 0);
            bool isBold = style.OptBoolean("bold", false);
            bool isItalic = style.OptBoolean("italic", false);
            bool isUnderline = style.OptBoolean("underline", false);
            bool isStrike = style.OptBoolean("strike", false);
            string align = style.OptString("align", ALIGN_LEFT);
            // Printer font style code: 0 normal, 1 italic, 2 bold, 3 bold and italic.
            int fontStyle = isBold && isItalic ? 3 : isBold ? 2 : isItalic ? 1 : 0;

            string template = ParseTemplate(product, content);
            int x = rectDots.X;
            int y = rectDots.Y;
            // The measured height in dots is also used as the printer font height, so printed size
            // follows the measurement rather than fontSize directly.
            Size textSizeBefore = GetTextSizeInDots(template, FONT_NAME, fontSize, coef, isItalic, isBold);
            int textWidthBefore = (int)textSizeBefore.Width;
            int textHeightBefore = (int) textSizeBefore.Height;
            int fontHeight = textHeightBefore;

            // Wraps only when the text is too wide and the box fits at least two lines. Example:
            // box 200×70 dots, text 300×30, so 70 ≥ 60 and the text wraps; with a box height of 50
            // it stays on one line and overflows.
            bool toSeparate = (textWidthBefore > rectDots.Width) && (rectDots.Height >= textHeightBefore * 2);
            if (toSeparate)
            {
                PrintMultilines(template, rectDots, coef, align, fontHeight, fontSize, isItalic, isBold, isUnderline, fontStyle);
                PrintBorders(rectDots, style.OptJSONObject("borders"));
                return;
            }

            switch (align)
            {
                case ALIGN_CENTER:
                    // Math.Max keeps text wider than the box starting at the left edge instead of
                    // moving left. Vertical centring applies only to boxes between one and two
                    // lines tall: height 45 with text 30 adds 7 to y.
                    x = Math.Max(x + (rectDots.Width - textWidthBefore) / 2, x);
                    if (rectDots.Height < textHeightBefore * 2 && rectDots.Height > textHeightBefore)
                    {
                        y += (rectDots.Height - textHeightBefore) / 2;
                    }
                    break;
                case ALIGN_RIGHT:
                    x = Math.Max(x + (rectDots.Width - textWidthBefore), x);
                    break;
                default:
                    break;
            }

            // The text goes as UTF-16 bytes with rotation 0 and the measured height.
            TscLibDll.WindowsFontUnicode(x, y, fontHeight, 0, fontStyle, isUnderline ? 1 : 0, FONT_NAME, Encoding.GetEncoding("UTF-16").GetBytes(template));
            // Borders are drawn after the text, using the full box rectangle.
            PrintBorders(rectDots, style.OptJSONObject("borders"));
        }

        /// <summary>
        /// With no template, the element's content.text is returned literally. Otherwise each
        /// parameter enclosed by a pair of CONTENT_TEMPLATE_SYMBOL delimiters is replaced with
        /// TemplateValue, scanning left to right. A pair that encloses nothing or a space is left
        /// as text, and its closing delimiter is tried as the next opener.
        /// </summary>
        private string ParseTemplate(JSONObject product, JSONObject content)
        {
            string result = content.IsNull("template") ? null : content.OptString("template", "");
            if (string.IsNullOrEmpty(result))
            {
                result = content.OptJSONObject("content")?.OptString("text", "") ?? "";
            }
            else
            {
                bool repeat;
                int startFrom = 0;
                int startIndex, endIndex;
                int maxIndex;
                string param, value;
                StringBuilder stringBuilder = new StringBuilder();
                do
                {
                    repeat = false;
                    maxIndex = result.Length - 1;
                    startIndex = result.IndexOf(CONTENT_TEMPLATE_SYMBOL, startFrom);
                    // Inside do/while, continue jumps to the condition; repeat is still false
                    // here, so the loop ends when no further delimiter pair exists.
                    if (startIndex < 0 || startIndex >= maxIndex)
                    {
                        continue;
                    }
                    startFrom = startIndex + 1;
                    endIndex = result.IndexOf(CONTENT_TEMPLATE_SYMBOL, startFrom);
                    if (endIndex < 0)
                    {
                        continue;
                    }
                    param = string.Empty;
                    if (Math.Abs(endIndex - startIndex) > 1)
                    {
                        param = result.Substring(startIndex + 1, endIndex - startIndex - 1);
                    }
                    if (string.IsNullOrEmpty(param) || param.Contains(" "))
                    {
                        // Restarting at the closing delimiter lets it open the next parameter, so
                        // text containing a stray delimiter before a real parameter still
                        // resolves.
                        repeat = true;
                        startFrom = endIndex;
                        continue;
                    }
                    value = TemplateValue(param, product);

                    stringBuilder.Clear();
                    if (startIndex > 0)
                    {
                        stringBuilder.Append(result.Substring(0, startIndex));
                    }
                    stringBuilder.Append(value);
                    // Only when text follows the parameter does scanning continue, from just past
                    // the inserted value. Example: a 4-character value inserted at index 6 resumes
                    // at 10, so delimiters inside the value are never read as parameters.
                    if (endIndex < maxIndex)
                    {
                        repeat = true;
                        startFrom = startIndex + value.Length;
                        stringBuilder.Append(result.Substring(endIndex + 1, maxIndex - endIndex));
                    }

                    result = stringBuilder.ToString();
                } while (repeat);
            }
            return result;
        }

        /// <summary>
        /// Maps a parameter name to text. Derived names come first; any other name falls back to
        /// the product field of that name, with "" when it is missing.
        /// </summary>
        private string TemplateValue(string param, JSONObject product)
        {
            string result;
            if (CONTENT_TEMPLATE_PRICE_INT.Equals(param))
            {
                // Casting truncates toward zero: 12.99 gives "12".
                result = ((int) product.OptDouble(CONTENT_TEMPLATE_PRICE, 0)).ToString();
            }
            else if (CONTENT_TEMPLATE_PRICE.Equals(param))
            {
                double value = product.OptDouble(param, 0);
                // "#.00" always prints two decimals in the current culture, but drops a zero
                // integer part: 5 gives "5.00", 0.5 gives ".50", 0 gives ".00".
                result = value.ToString("#.00");
            }
            else if (CONTENT_TEMPLATE_PRICE_D.Equals(param))
            {
                double value = product.OptDouble(CONTENT_TEMPLATE_PRICE, 0);
                double discount = product.OptDouble(CONTENT_TEMPLATE_DISCOUNT, 0);
                // The discount is a percentage of price: price 200 with discount 15 gives a sum of
                // 30 and a discounted price of 170.00.
                double discountSum = value * discount / 100;
                double discountPrice = Math.Round(value - discountSum, 2);
                result = discountPrice.ToString("#.00");
            }
            else if (CONTENT_TEMPLATE_DISCOUNT_SUM.Equals(param))
            {
                double value = product.OptDouble(CONTENT_TEMPLATE_PRICE, 0);
                double discount = product.OptDouble(CONTENT_TEMPLATE_DISCOUNT, 0);
                double discountSum = Math.Round(value * discount / 100, 2);
                result = discountSum.ToString("#.00");
            }
            else if (CONTENT_TEMPLATE_PRINT_DATE.Equals(param))
            {
                DateTime date = DateTime.Now;
                // Today's date in the current culture's short date format.
                result = date.ToShortDateString();
            }
            else if (CONTENT_TEMPLATE_EXP_DATE.Equals(param))
            {
                // Seconds since 1970-01-01 with no time-zone conversion: 86400 gives 1970-01-02.
                // Zero, negative or missing prints nothing.
                long epoch = product.OptLong("expiration_date", 0);
                if (epoch > 0)
                {
                    DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
                    dt = dt.AddSeconds(epoch);
                    result = dt.ToShortDateString();
                }
                else
                {
                    result = "";
                }
            }
            else
            {
                result = product.OptString(param, "");
            }
            return result;
        }

        /// <summary>
        /// Splits text over several lines inside the box and prints at most maxLines of them.
        /// Greedy word wrap is tried first and kept only if every word fits the width and the
        /// result has 1 to maxLines lines. Otherwise the text is broken between any two characters,
        /// ignoring word boundaries.
        /// </summary>
        private void PrintMultilines(string template, Int32Rect rectDots, Size coef, string align,
            int fontHeight, int fontSize, bool italic, bool bold, bool underline, int fontStyle)
        {
            // Integer division: a 70-dot box with 30-dot lines holds 2 lines.
            int maxLines = rectDots.Height / fontHeight;
            IList<string> lines = new List<string>();
            string[] words = template.Split(new char[] {WORDS_SEPARATOR});
            bool hasMultipleWords = false;
            if (words.Length > 1)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (string word in words)
                {
                    string linePrev = stringBuilder.ToString();
                    bool isLineEmpty = string.IsNullOrEmpty(linePrev);
                    int textWidthBefore = (int) GetTextSizeInDots(isLineEmpty ? word : linePrev + WORDS_SEPARATOR + word, FONT_NAME, fontSize, coef, italic, bold).Width;
                    if (textWidthBefore <= rectDots.Width)
                    {
                        if (!isLineEmpty)
                        {
                            stringBuilder.Append(WORDS_SEPARATOR);
                        }
                        stringBuilder.Append(word);
                    }
                    else
                    {
                        lines.Add(linePrev);
                        stringBuilder.Clear();
                        // A single word wider than the box abandons word wrap entirely; lines are
                        // cleared and character wrapping takes over.
                        if ((int) GetTextSizeInDots(word, FONT_NAME, fontSize, coef, italic, bold).Width <= rectDots.Width)
                        {
                            stringBuilder.Append(word);
                        }
                        else
                        {
                            lines.Clear();
                            break;
                        }
                    }
                }

                string lineLast = stringBuilder.ToString();
                if (!string.IsNullOrEmpty(lineLast) && (int) GetTextSizeInDots(lineLast, FONT_NAME, fontSize, coef, italic, bold).Width <= rectDots.Width)
                {
                    lines.Add(lineLast);
                }
                hasMultipleWords = lines.Count > 0 && lines.Count <= maxLines;
            }

            // Also reached when the template has no separator at all, since words then has one
            // element.
            if (!hasMultipleWords)
            {
                lines.Clear();
                StringBuilder stringBuilder = new StringBuilder();
                foreach (char symbol in template)
                {
                    string linePrev = stringBuilder.ToString();
                    int textWidthBefore = (int) GetTextSizeInDots(linePrev + symbol, FONT_NAME, fontSize, coef, italic, bold).Width;
                    if (textWidthBefore <= rectDots.Width)
                    {
                        stringBuilder.Append(symbol);
                    }
                    else
                    {
                        lines.Add(linePrev);
                        stringBuilder.Clear();
                        stringBuilder.Append(symbol);
                    }
                }

                string lineLast = stringBuilder.ToString();
                if (!string.IsNullOrEmpty(lineLast))
                {
                    lines.Add(lineLast);
                }
            }

            // Maximum line gap in dots: 203 dpi gives 7.99 × 0.2 = 1.6, rounded to 2.
            int lineInterval = (int) Math.Round(Dpi / MM_IN_INCH * LINE_INTERVAL_MM, MidpointRounding.AwayFromZero);

            int linesCount = Math.Min(lines.Count, maxLines);
            int linesHeight = linesCount * fontHeight;
            int availableSpace = Math.Max(rectDots.Height - linesHeight, 0); //доступное дополнительное пространство по высоте
            // Leftover height is shared between gaps but capped at lineInterval. Example: height
            // 70, two 30-dot lines leave 10; the gap is min(10, 2) = 2, leaving 8, and since 8 <
            // 30 the block moves down 4 dots.
            int lineIntervalNew = Math.Min(linesCount > 1 ? availableSpace / (linesCount - 1) : 0, lineInterval);
            int totalInterval = lineIntervalNew * (linesCount - 1);
            availableSpace = Math.Max(availableSpace - totalInterval, 0);

            int y = rectDots.Y;
            // Only a leftover smaller than one line centres the block; larger leftovers keep it at
            // the top.
            if (availableSpace > 0 && availableSpace < fontHeight)
            {
                y += availableSpace / 2;
            }

            int x;
            string line;
            int textWidth;
            // Character wrapping can produce more lines than fit; only the first linesCount are
            // printed, and the rest are dropped.
            for (int i = 0; i < linesCount; i++)
            {
                line = lines[i];
                x = rectDots.X;
                textWidth = (int) GetTextSizeInDots(line, FONT_NAME, fontSize, coef, italic, bold).Width;
                switch (align)
                {
                    case ALIGN_CENTER:
                        x = Math.Max(x + (rectDots.Width - textWidth) / 2, x);
                        break;
                    case ALIGN_RIGHT:
                        x = Math.Max(x + (rectDots.Width - textWidth), x);
                        break;
                    default:
                        break;
                }
                TscLibDll.WindowsFontUnicode(x, y, fontHeight, 0, fontStyle, underline ? 1 : 0, FONT_NAME, Encoding.GetEncoding("UTF-16").GetBytes(line));
                y += fontHeight + lineIntervalNew;
            }
        }
        #endregion

        #region Content Barcode
        /// <summary>
        /// Draws the product's barcode in the element box with human-readable text below. view and
        /// style are required, but a product without a barcode value draws only the borders.
        /// </summary>
        private void PrintContentBarcode(JSONObject product, JSONObject content, Size coef, Size sizeInDots)
        {
            JSONObject view = content.OptJSONObject("view");
            if (view == null)
            {
                throw new NullReferenceException("view == null");
            }
            JSONObject style = content.OptJSONObject("content")?.OptJSONObject("style");
            if (style == null)
            {
                throw new NullReferenceException("style == null");
            }

            Rect rectPixels = GetViewRectPixels(view);
            Int32Rect rectDots = GetViewRectDots(rectPixels, coef);

            // At 203 dpi, 32 mm becomes 32 × 7.992 = 255.7, rounded to 256 dots.
            int barcodeWidth = GetDotsFromMm(BARCODE_WIDTH_MM);
            string barcodeDots = "2";
            string gapDots = "2";
            // Narrow and wide bar widths drop from 2 dots to 1 when the box is narrower than 32 mm
            // or runs past the label's right edge.
            if (rectDots.Width < barcodeWidth || rectDots.X + rectDots.Width > sizeInDots.Width)
            {
                barcodeDots = "1";
                gapDots = "1";
            }

            // Reserves the human-readable text height below the bars. rectDots is a local struct
            // copy, so the reduced height also shapes the border box.
            rectDots.Height -= GetFontHeight(BARCODE_FONT_SIZE);

            string barcode = product.OptString(CONTENT_TYPE_BARCODE, "");
            if (!string.IsNullOrEmpty(barcode))
            {
                string barcodeX = rectDots.X.ToString(CultureInfo.InvariantCulture);
                string barcodeY = rectDots.Y.ToString(CultureInfo.InvariantCulture);
                string barcodeHeight = rectDots.Height.ToString(CultureInfo.InvariantCulture);
                // Arguments: position, symbology, bar height, human-readable on ("1"), rotation 0,
                // then the narrow and wide bar widths chosen above.
                TscLibDll.Barcode(barcodeX, barcodeY, BARCODE_FORMAT, barcodeHeight, "1", "0", barcodeDots, gapDots, barcode);
            }

            PrintBorders(rectDots, style.OptJSONObject("borders"));
        }
        #endregion

        #region Content Image
        /// <summary>
        /// Prints a static image from content.url scaled into the element box; style is optional
        /// here and only supplies borders.
        /// </summary>
        private void PrintContentImage(JSONObject content, Size coef)
        {
            JSONObject view = content.OptJSONObject("view");
            if (view == null)
            {
                throw new NullReferenceException("view == null");
            }
            JSONObject style = content.OptJSONObject("content")?.OptJSONObject("style");
            string url = content.OptJSONObject("content")?.OptString("url", "") ?? "";

            Rect rectPixels = GetViewRectPixels(view);
            Int32Rect rectDots = GetViewRectDots(rectPixels, coef);

            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    using (WebClient webClient = new WebClient())
                    using (MagickImage image = new MagickImage(webClient.DownloadData(url)))
                    {
                        // Scale fits the image inside the box dimensions while keeping its aspect
                        // ratio.
                        image.Scale((uint)rectDots.Width, (uint)rectDots.Height);
                        if (image.HasAlpha)
                        {
                            // Transparent areas are filled with white before reduction, so they
                            // print blank.
                            image.ColorAlpha(MagickColors.White);
                        }
                        QuantizeSettings quantizeSettings = new QuantizeSettings
                        {
                            ColorSpace = ImageMagick.ColorSpace.Gray,
                            Colors = 2
                        };
                        // Reduced to two grey levels and a 1-bit bilevel image, then inverted
                        // before being saved as PCX in the working directory.
                        image.Quantize(quantizeSettings);
                        image.ColorType = ColorType.Bilevel;
                        image.Depth = 1;
                        image.Negate();
                        image.Format = MagickFormat.Pcx;
                        image.Write(IMAGE_NAME);
                    }

                    // Uploads the file to printer memory under the same name, then places it at
                    // the box's top-left corner.
                    TscLibDll.DownloadPcx(IMAGE_NAME, IMAGE_NAME);
                    TscLibDll.SendCommand($"PUTPCX {rectDots.X},{rectDots.Y},\"{IMAGE_NAME}\"");
                }
                catch { }
            }

            PrintBorders(rectDots, style?.OptJSONObject("borders"));
        }
        #endregion

        #region Content Product Image
        /// <summary>
        /// Same image pipeline as PrintContentImage, but the URL is the first entry of the
        /// product's "pic" array; a missing or empty array prints no image. Download and conversion
        /// errors are swallowed, so the label still prints without the picture.
        /// </summary>
        private void PrintContentProductImage(JSONObject product, JSONObject content, Size coef)
        {
            JSONObject view = content.OptJSONObject("view");
            if (view == null)
            {
                throw new NullReferenceException("view == null");
            }
            JSONObject style = content.OptJSONObject("content")?.OptJSONObject("style");
            string url = product.OptJSONArray("pic")?.OptString(0) ?? "";

            Rect rectPixels = GetViewRectPixels(view);
            Int32Rect rectDots = GetViewRectDots(rectPixels, coef);

            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    using (WebClient webClient = new WebClient())
                    using (MagickImage image = new MagickImage(webClient.DownloadData(url)))
                    {
                        image.Scale((uint)rectDots.Width, (uint)rectDots.Height);
                        if (image.HasAlpha)
                        {
                            image.ColorAlpha(MagickColors.White);
                        }
                        QuantizeSettings quantizeSettings = new QuantizeSettings
                        {
                            ColorSpace = ImageMagick.ColorSpace.Gray,
                            Colors = 2
                        };
                        image.Quantize(quantizeSettings);
                        image.ColorType = ColorType.Bilevel;
                        image.Depth = 1;
                        image.Negate();
                        image.Format = MagickFormat.Pcx;
                        image.Write(IMAGE_NAME);
                    }

                    TscLibDll.DownloadPcx(IMAGE_NAME, IMAGE_NAME);
                    TscLibDll.SendCommand($"PUTPCX {rectDots.X},{rectDots.Y},\"{IMAGE_NAME}\"");
                }
                catch { }
            }

            PrintBorders(rectDots, style?.OptJSONObject("borders"));
        }
        #endregion

        #region Borders
        /// <summary>
        /// Draws a rectangle only when all four flags (left, right, top, bottom) are true; any
        /// partial set, or no borders object, draws nothing.
        /// </summary>
        private void PrintBorders(Int32Rect rect, JSONObject borders)
        {
            bool useBorders = false;
            if (borders != null)
            {
                useBorders = borders.OptBoolean("left", false)
                    && borders.OptBoolean("right", false)
                    && borders.OptBoolean("top", false)
                    && borders.OptBoolean("bottom", false);
            }

            if (useBorders)
            {
                // 0.25 mm at 203 dpi is 7.99 × 0.25 = 2.0, so lines are 2 dots thick.
                int thicknessDots = (int) Math.Round(Dpi / MM_IN_INCH * BOX_THICKNESS, MidpointRounding.AwayFromZero);

                string x = rect.X.ToString(CultureInfo.InvariantCulture);
                string y = rect.Y.ToString(CultureInfo.InvariantCulture);
                string right = (rect.X + rect.Width).ToString(CultureInfo.InvariantCulture);
                string bottom = (rect.Y + rect.Height).ToString(CultureInfo.InvariantCulture);
                TscLibDll.SendCommand($"BOX {x},{y},{right},{bottom},{thicknessDots}");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Uses the unrounded dots per millimetre, unlike mmInDots in PrintJson, then rounds half
        /// away from zero.
        /// </summary>
        private int GetDotsFromMm(double mm)
        {
            return (int) Math.Round(mm * (Dpi / MM_IN_INCH), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Reads the element box in layout pixels; a null view or missing keys give zeros.
        /// </summary>
        private Rect GetViewRectPixels(JSONObject view)
        {
            Rect rect = default(Rect);
            if (view != null)
            {
                rect.X = view.OptDouble("left", 0);
                rect.Y = view.OptDouble("top", 0);
                rect.Width = view.OptDouble("width", 0);
                rect.Height = view.OptDouble("height", 0);
            }
            return rect;
        }

        /// <summary>
        /// Converts layout pixels to whole dots with coef, rounding half away from zero: left 10.5
        /// × 2.109 = 22.14 becomes 22.
        /// </summary>
        private Int32Rect GetViewRectDots(Rect rectF, Size coef)
        {
            return new Int32Rect
            {
                X = (int) Math.Round(rectF.X * coef.Width, MidpointRounding.AwayFromZero),
                Y = (int) Math.Round(rectF.Y * coef.Height, MidpointRounding.AwayFromZero),
                Width = (int) Math.Round(rectF.Width * coef.Width, MidpointRounding.AwayFromZero),
                Height = (int) Math.Round(rectF.Height * coef.Height, MidpointRounding.AwayFromZero)
            };
        }

        /// <summary>
        /// Measures the text in layout pixels with the matching italic and bold flags through
        /// TextUtils, scales by coef, and rounds up so the estimate never undershoots the printed
        /// size.
        /// </summary>
        private Size GetTextSizeInDots(string text, string fontName, double fontSize, Size coef, bool isItalic, bool isBold)
        {
            FontFamily fontFamily = new FontFamily(fontName);
            var fontStyle = isItalic ? FontStyles.Italic : FontStyles.Normal;
            var fontWeight = isBold ? FontWeights.Bold : FontWeights.Normal;
            Size sizePx = TextUtils.MeasureTextSize(text, fontFamily, fontStyle, fontWeight, FontStretches.Normal, fontSize);
            return new Size(Math.Ceiling(sizePx.Width * coef.Width), Math.Ceiling(sizePx.Height * coef.Height));
        }

        /// <summary>
        /// The millimetre height from TextUtils.GetFontHeightMm times dots per millimetre.
        /// Math.Round here uses the default to-even rounding, unlike the other conversions.
        /// </summary>
        private int GetFontHeight(int fontSize)
        {
            return (int) Math.Round(TextUtils.GetFontHeightMm(fontSize) * (Dpi / MM_IN_INCH));
        }
        #endregion
    }
}
