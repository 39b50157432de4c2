/*
 * Sends a byte buffer to a Windows printer as one raw spooler job through winspool.Drv.
 * SendBytesToPrinter copies the bytes into unmanaged memory and hands the pointer to
 * SendDataToPrinter. That method runs OpenPrinter, StartDocPrinter, StartPagePrinter,
 * WritePrinter, EndPagePrinter, EndDocPrinter and ClosePrinter. Each step runs only if the one
 * before it succeeded, and each end call closes what its start call opened. The result is true
 * only when WritePrinter succeeds.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable CS1591 // Suppress missing XML comment warnings for P/Invoke methods

namespace EvnoBex.Core.Utils
{
    /// <summary>
    /// P/Invoke wrapper for Windows winspool.Drv functions to send raw data to printers.
    /// </summary>
    internal class RawPrinterUtils
    {
        /// <summary>
        /// The document name the job has in the print queue.
        /// </summary>
        public const string DOC_NAME = "RAW Document";

        /// <summary>
        /// SendDataToPrinter uses "RAW", so the spooler passes the bytes to the printer without
        /// rendering them.
        /// </summary>
        public const string DATA_TYPE_WIN7 = "RAW";
        public const string DATA_TYPE_WIN8 = "XPS_PASS";

        // Structure and API declarions:
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class DOCINFOA
        {
            /// <summary>
            /// Each field is marshalled as an ANSI string, which matches the A entry points despite
            /// CharSet.Unicode on the class; pOutputFile is left null, so output goes to the
            /// printer.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string? pDocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string? pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string? pDataType;
        }
        #region Wrapper functions

        /// <summary>
        /// The name is marshalled explicitly as LPStr for OpenPrinterA; pd is passed as zero, so no
        /// defaults are given.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out nint hPrinter, nint pd);

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(nint hPrinter);

        /// <summary>
        /// Level 1 tells the spooler to read di as DOC_INFO_1, whose three string pointers DOCINFOA
        /// matches in order.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartDocPrinter(nint hPrinter, Int32 level, [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);

        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndDocPrinter(nint hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool StartPagePrinter(nint hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool EndPagePrinter(nint hPrinter);

        /// <summary>
        /// Writes dwCount bytes starting at pBytes, which must be unmanaged memory; dwWritten
        /// returns how many were accepted.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true, ExactSpelling = true,
            CallingConvention = CallingConvention.StdCall)]
        public static extern bool WritePrinter(nint hPrinter, nint pBytes, Int32 dwCount, out Int32 dwWritten);

        /// <summary>
        /// data must point to at least count readable bytes, and the caller keeps ownership of
        /// them.
        /// </summary>
        public static bool SendDataToPrinter(string printerName, nint data, int count)
        {
            bool bSuccess = false;
            DOCINFOA di = new DOCINFOA();
            di.pDocName = RawPrinterUtils.DOC_NAME;
            di.pDataType = RawPrinterUtils.DATA_TYPE_WIN7;

            // Normalize converts the name to Unicode form C before it is marshalled.
            if (OpenPrinter(printerName.Normalize(), out nint hPrinter, IntPtr.Zero))
            {
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    if (StartPagePrinter(hPrinter))
                    {
                        // Success reflects only WritePrinter's return value; the written count is
                        // discarded.
                        bSuccess = WritePrinter(hPrinter, data, count, out _);
                        // EndPagePrinter runs even after a failed write, so the page and document
                        // are still closed.
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                _ = ClosePrinter(hPrinter);
            }

            return bSuccess;
        }

        public static bool SendBytesToPrinter(string printerName, byte[] bytes)
        {
            // The native call needs a fixed unmanaged address, so the managed array is copied into
            // memory allocated here and freed once SendDataToPrinter returns.
            nint pUnmanagedBytes = Marshal.AllocCoTaskMem(bytes.Length);
            Marshal.Copy(bytes, 0, pUnmanagedBytes, bytes.Length);
            bool bSuccess = SendDataToPrinter(printerName, pUnmanagedBytes, bytes.Length);
            Marshal.FreeCoTaskMem(pUnmanagedBytes);

            return bSuccess;
        }

        #endregion
    }
}
#pragma warning restore CS1591
