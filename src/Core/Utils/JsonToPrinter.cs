/*
 * Prints one label for each item in a JSON document through the TSC library. JsonToTscLib reads
 * "list" as the items and "label" for the size and the content elements, which are sorted once by
 * zIndex and then drawn for every item. Only "text" contents are drawn: PrintContentTextTscLib
 * scales the element's position and height, fills %name% placeholders from the item's fields and
 * sends the result as UTF-16 text. The port is opened only after all input checks pass, and every
 * later call runs inside try, so ClosePort always follows OpenPort.
 */
using EvnoBex.Core.Dll;
using CSharpJSON;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace EvnoBex.Core.Utils
{
    /// <summary>
    /// Converts JSON data to printer output using the TSC printer library.
    /// </summary>
    internal static class JsonToPrinter
    {
        #region Constants

        /// <summary>
        /// A missing "type" reads as "", so it matches CONTENT_TYPE_NONE and draws nothing.
        /// </summary>
        public const string CONTENT_TYPE_NONE = "";
        public const string CONTENT_TYPE_IMAGE = "image";
        public const string CONTENT_TYPE_TEXT = "text";
        public const string CONTENT_TYPE_BARCODE = "barcode";

        /// <summary>
        /// PRICE_INT is a placeholder name only; its value comes from the item's "price" field.
        /// </summary>
        public const string CONTENT_TEMPLATE_PRICE = "price";
        public const string CONTENT_TEMPLATE_PRICE_INT = "price_int";

        /// <summary>
        /// Lazy pattern: in "%a% x %b%" it matches "%a%" first and "%b%" next, so each placeholder
        /// is taken as its own variable name.
        /// </summary>
        public const string CONTENT_TEMPLATE_PATTERN = "%.*?%";

        #endregion

        #region Public Methods

        /// <summary>
        /// Converts JSON price tag data and prints it using the TSC printer library.
        /// </summary>
        /// <param name="json">JSON string containing label data.</param>
        /// <param name="printerName">Name of the printer to use.</param>
        public static void JsonToTscLib(string json, string printerName)
        {
            // An empty printer name returns before the JSON is parsed, so nothing is printed and
            // nothing is thrown.
            if (string.IsNullOrEmpty(printerName))
                return;

            JSONObject jsonObject = new JSONObject(json);
            JSONArray? tagsArray = jsonObject.OptJSONArray("list");
            if (tagsArray == null)
                return;

            JSONObject? label = jsonObject.OptJSONObject("label");
            if (label == null)
                return;

            JSONObject? labelSize = label.OptJSONObject("size");
            if (labelSize == null)
                return;

            // These strings go to Setup unchanged; the parsed doubles below are only handed on to
            // PrintContentTextTscLib.
            string width = labelSize.OptString("width", "");
            string height = labelSize.OptString("height", "");

            if (string.IsNullOrEmpty(width) || string.IsNullOrEmpty(height))
                return;

            // A width such as "abc" fails TryParse and leaves 0 instead of throwing.
            _ = double.TryParse(width, out double sizeWidth);
            _ = double.TryParse(height, out double sizeHeight);

            IList<JSONObject>? contents = GetSortedLabelContents(label);
            if (contents == null || contents.Count == 0)
                return;

            TscLibDll.OpenPort(printerName);
            try
            {
                // Only width and height come from the JSON; the other Setup arguments are fixed.
                TscLibDll.Setup(width, height, "1", "4", "0", "3", "0");
                TscLibDll.SendCommand("CODEPAGE UTF-8");
                TscLibDll.ClearBuffer();

                for (int i = 0, n = tagsArray.Length(); i < n; i++)
                {
                    JSONObject? tag = tagsArray.OptJSONObject(i);
                    if (tag == null)
                        continue;

                    // Clearing for each item keeps the previous item's drawing out of this label.
                    TscLibDll.ClearBuffer();

                    foreach (JSONObject content in contents)
                    {
                        // Barcode and image contents, and types that match no case, draw nothing.
                        switch (content.OptString("type", ""))
                        {
                            case CONTENT_TYPE_NONE:
                                break;
                            case CONTENT_TYPE_TEXT:
                                PrintContentTextTscLib(tag, content, sizeWidth, sizeHeight);
                                break;
                            case CONTENT_TYPE_BARCODE:
                                break;
                            case CONTENT_TYPE_IMAGE:
                                break;
                        }
                    }

                    // A list entry that is not an object is skipped without printing a label.
                    TscLibDll.PrintLabel("1", "1");
                }
            }
            finally
            {
                // The port is closed even when a content parse throws.
                TscLibDll.ClosePort();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets sorted label contents by zIndex.
        /// </summary>
        private static IList<JSONObject>? GetSortedLabelContents(JSONObject? label)
        {
            // The method never returns null; with no "contents" array an empty list comes back and
            // the caller stops.
            IList<JSONObject> contents = new List<JSONObject>();

            if (label != null)
            {
                JSONArray? array = label.OptJSONArray("contents");
                if (array != null)
                {
                    for (int i = 0; i < array.Length(); i++)
                    {
                        JSONObject? obj = array.OptJSONObject(i);
                        if (obj != null)
                        {
                            contents.Add(obj);
                        }
                    }
                }
            }

            if (contents.Count == 0)
                return contents;

            // OrderBy is stable, so equal zIndex values keep their JSON order; a missing content,
            // style or zIndex counts as 0. Example: zIndex 2, none, 1 sorts to none, 1, 2, and
            // later elements are drawn over earlier ones.
            return contents.OrderBy(
                o => o.OptJSONObject("content")?
                    .OptJSONObject("style")?
                    .OptInt("zIndex", 0) ?? 0).ToList();
        }

        /// <summary>
        /// Prints a text content element using TSC printer.
        /// </summary>
        private static void PrintContentTextTscLib(JSONObject product, JSONObject content, double sizeWidth, double sizeHeight)
        {
            // A text element without a "view" object is skipped.
            JSONObject? view = content.OptJSONObject("view");
            if (view == null)
                return;



            // Invariant culture means "12.5" parses the same on any system locale; text that is
            // not a number makes double.Parse throw, which ends the whole print run.
            double top = double.Parse(
                view.OptString("top", "0"), 
                System.Globalization.CultureInfo.InvariantCulture);

            double left = double.Parse(
                view.OptString("left", "0"), 
                System.Globalization.CultureInfo.InvariantCulture);

            double width = double.Parse(
                view.OptString("width", "0"), 
                System.Globalization.CultureInfo.InvariantCulture);

            double height = double.Parse(
                view.OptString("height", "0"), 
                System.Globalization.CultureInfo.InvariantCulture);

            Console.WriteLine("PrintContentTextTscLib: 0: " +
                top.ToString() + " " +
                left.ToString() + " " +
                height.ToString());

            // Each value is scaled by 2.11 and truncated toward zero: left 10 gives posX 21
            // (21.1), height 5.5 gives fontHeight 11 (11.605).
            int posX = (int)(left * 2.11);
            int posY = (int)(top * 2.11);
            int fontHeight = (int)(height * 2.11);

            Console.WriteLine("PrintContentTextTscLib: 1: " +
                posX.ToString() + " " +
                posY.ToString() + " " +
                fontHeight.ToString());

            string template = content.OptString("template", "");

            // Example: "Cost: %price% EUR" with price "9.5" matches "%price%" at 6, builds "Cost:
            // 9.5", sets matchEnd 13 and idx 9, appends " EUR", and the next search from 9 finds
            // nothing.
            int idx = 0;
            string prefix;
            for (Match match; idx < template.Length &&
                (match = Regex.Match(template.Substring(idx), CONTENT_TEMPLATE_PATTERN)).Success; template = prefix)
            {
                // The text before the match is kept; the loop then goes on over the rebuilt
                // template after the inserted text, so a replacement is not expanded again.
                prefix = template.Substring(0, idx + match.Index);
                // Drops the two % signs, so "%price%" gives "price".
                string templateVar = match.Value.Substring(1, match.Value.Length - 2);
                string replacement;

                if (CONTENT_TEMPLATE_PRICE_INT.Equals(templateVar))
                {
                    // The value is parsed with NumberStyles.Any and cast to int, which truncates
                    // toward zero: "12.99" gives "12", "-3.5" gives "-3". Text that does not parse
                    // is used as it is.
                    replacement = product.OptString(CONTENT_TEMPLATE_PRICE, "");
                    if (double.TryParse(replacement, NumberStyles.Any,
                        CultureInfo.InvariantCulture, out double nPrice))
                    {
                        replacement = ((int)nPrice).ToString();
                    }
                }
                else
                {
                    // A field the item lacks gives "", so its placeholder simply disappears.
                    replacement = product.OptString(templateVar, "");
                }

                prefix += replacement;
                // The text after the match is appended, and the scan resumes after the inserted
                // text.
                int matchEnd = idx + match.Index + match.Value.Length;
                idx += match.Index + replacement.Length;
                if (matchEnd < template.Length)
                {
                    prefix += template.Substring(matchEnd);
                }
            }

            // GetBytes writes no byte order mark, so the array holds only the little-endian UTF-16
            // code units of the text.
            byte[] unicodeText = Encoding.GetEncoding("utf-16").GetBytes(template);
            // Rotation, style and underline are fixed at 0, and the face is fixed to Arial.
            _ = TscLibDll.WindowsFontUnicode(posX, posY, fontHeight,
                0, 0, 0, "Arial", unicodeText);
        }

        #endregion
    }
}
