/*
 * Contract for TSC media setup, with every value passed as a string.
 */
namespace EvnoBex.Core.Printer
{
    interface ITscPrinter
    {
        void Setup(string width, string height, string speed, string density, string sensor, string vertical, string offset);
    }
}
