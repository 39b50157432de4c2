/*
 * Declares the native exports of TSCLIB.dll used for label printing: opening and closing a printer
 * port, setting the label size, drawing text, barcodes and images into a buffer, and printing that
 * buffer. Each method calls the export named in its EntryPoint and returns the library's status
 * code, which JsonToPrinter discards. The drawing calls act on the port that OpenPort opened, so a
 * session runs OpenPort, Setup, the drawing calls and PrintLabel, then ClosePort.
 */
#pragma warning disable CS1591 // Suppress missing XML comment warnings for P/Invoke methods

namespace EvnoBex.Core.Dll
{
    /// <summary>
    /// P/Invoke wrapper for TSCLIB.dll printer driver.
    /// </summary>
    internal sealed class TscLibDll
    {
        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "about")]
        public static extern int About();

        /// <summary>
        /// No import here sets a CharSet, so string arguments are marshalled as ANSI text.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "openport")]
        public static extern int OpenPort(string printername);

        /// <summary>
        /// Positions, sizes and the other numeric settings are passed as strings, not numbers.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "barcode")]
        public static extern int Barcode(string x, string y, string type, string height,
            string readable, string rotation, string narrow, string wide, string code);

        /// <summary>
        /// Empties the label being built; JsonToPrinter calls it before drawing each label.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "clearbuffer")]
        public static extern int ClearBuffer();

        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "closeport")]
        public static extern int ClosePort();

        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "downloadpcx")]
        public static extern int DownloadPcx(
        string filename,  // Image name
        string image_name);   // Save as file name

        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "downloadbmp")]
        public static extern int DownloadBmp(
            string filename,  // Image name
            string image_name);   // Save as file name

        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "formfeed")]
        public static extern int FormFeed();

        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "nobackfeed")]
        public static extern int NoBackFeed();

        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "printerfont")]
        public static extern int PrinterFont(string x, string y, string fonttype,
            string rotation, string xmul, string ymul, string text);

        /// <summary>
        /// Prints the buffered label; JsonToPrinter passes "1" and "1" for each item.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "printlabel")]
        public static extern int PrintLabel(string set, string copy);

        /// <summary>
        /// Sends a raw command string, such as the "CODEPAGE UTF-8" that JsonToPrinter sends after
        /// Setup.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "sendcommand")]
        public static extern int SendCommand(string printercommand);

        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "setup")]
        public static extern int Setup(string width, string height, string speed,
            string density, string sensor, string vertical, string offset);

        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "windowsfont")]
        public static extern int WindowsFont(int x, int y, int fontheight,
            int rotation, int fontstyle, int fontunderline,
            string szFaceName, string content);

        /// <summary>
        /// Takes the text as bytes instead of a string, which avoids the ANSI marshalling of the
        /// other imports; JsonToPrinter passes UTF-16 bytes.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "windowsfontUnicode")]
        public static extern int WindowsFontUnicode(int x, int y, int fontHeight,
            int rotation, int fontStyle, int fontUnderline,
            string szFaceName, byte[] content);

        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "sendBinaryData")]
        public static extern int SendBinaryData(
            byte[] content,  // send Binary data
            int length);   // length

        /// <summary>
        /// Returns one status byte instead of an int code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("TSCLIB.dll", EntryPoint = "usbportqueryprinter")]
        public static extern byte UsbPortQueryPrinter();   // Query the status of the printer;
    }
}
