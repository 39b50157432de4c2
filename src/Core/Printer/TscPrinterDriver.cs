using EvnoBex.Core.Dll;

namespace EvnoBex.Core.Printer
{
    /// <summary>
    /// TSC printer driver using TscLibDll P/Invoke wrapper.
    /// </summary>
    public sealed class TscPrinterDriver : ITscPrinter
    {
        public void Setup(string width, string height, string speed, string density, string sensor, string vertical, string offset)
        {
            TscLibDll.Setup(width, height, speed, density, sensor, vertical, offset);
        }
    }

    /// <summary>
    /// Base class for printer label JSON handling.
    /// </summary>
    public abstract class PrinterLabelJsonBase
    {
        #region Constants

        /// <summary>
        /// The content type names and template keys that label JSON uses to choose how each element
        /// is printed.
        /// </summary>
        public const string CONTENT_TYPE_NONE = "";
        public const string CONTENT_TYPE_IMAGE = "image";
        public const string CONTENT_TYPE_TEXT = "text";
        public const string CONTENT_TYPE_BARCODE = "barcode";
        public const string CONTENT_TYPE_PRODUCT_IMAGE = "product_image";

        public const string CONTENT_TEMPLATE_PRICE = "price";
        public const string CONTENT_TEMPLATE_PRICE_INT = "price_int";
        public const string CONTENT_TEMPLATE_PRICE_D = "price_d";
        public const string CONTENT_TEMPLATE_DISCOUNT = "discount";
        public const string CONTENT_TEMPLATE_PRINT_DATE = "print_date";
        public const string CONTENT_TEMPLATE_EXP_DATE = "exp_date";
        public const string CONTENT_TEMPLATE_DISCOUNT_SUM = "discount_sum";

        /// <summary>
        /// The same lazy pattern as JsonToPrinter; CONTENT_TEMPLATE_SYMBOL is the delimiter
        /// character it is built around.
        /// </summary>
        public const string CONTENT_TEMPLATE_PATTERN = "%.*?%";
        public const char CONTENT_TEMPLATE_SYMBOL = '%';

        #endregion

        #region Public Methods

        /// <summary>
        /// Each subclass decides how a full label JSON document is turned into printer output.
        /// </summary>
        public abstract void Print(string json);

        #endregion

        #region Properties

        /// <summary>Printer name</summary>
        public string Name { get; }

        /// <summary>Printer DPI (dots per inch)</summary>
        public double Dpi { get; }

        /// <summary>Print direction</summary>
        public int Direction { get; }

        /// <summary>Labels gap</summary>
        public int Gap { get; }

        /// <summary>Print speed</summary>
        public double Speed { get; }

        /// <summary>Print density</summary>
        public int Density { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// All settings are stored exactly as given; no range checks are made on dpi, speed or
        /// density.
        /// </summary>
        public PrinterLabelJsonBase(string name, double dpi, int direction, int gap, double speed, int density)
        {
            Name = name;
            Dpi = dpi;
            Direction = direction;
            Gap = gap;
            Speed = speed;
            Density = density;
        }

        #endregion
    }
}
