/*
 * Sends a block of unmanaged bytes to a named printer queue unchanged, choosing the path by
 * platform. On Windows it opens the printer and wraps a document and a page around one
 * WritePrinter call, ending each level only after it was started. On Unix and macOS,
 * SendBytesToCups copies the bytes and pipes them into lp. Failed steps are reported by
 * exceptions.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Kassa
{
    /// <summary>
    /// Sends raw printer bytes (ESC/POS, Star) past the driver to a printer queue: on Windows through
    /// the spooler (winspool.drv) with data type RAW, elsewhere through the CUPS client (lp -o raw).
    /// </summary>
    public static class RawPrinterHelper
    {
        /// <summary>
        /// DOCINFO is a class, so it is marshalled by reference as the pointer StartDocPrinter
        /// expects; its field order must stay as in the native DOC_INFO_1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        class DOCINFO
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPWStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPWStr)] public string pDataType;
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the error code after a failed call.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DOCINFO di);

        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

        /// <summary>
        /// Writes dwCount bytes from pBytes as one document named docName to the printer
        /// szPrinterName. Returns true when all bytes were handed to the spooler.
        /// </summary>
        public static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, int dwCount, string docName)
        {
            // A null or empty name becomes "Bon" on both paths.
            if (string.IsNullOrEmpty(docName)) docName = "Bon";

            if (Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX)
                return SendBytesToCups(szPrinterName, pBytes, dwCount, docName);

            IntPtr hPrinter;
            bool bSuccess = false;
            int dwWritten = 0;

            // The printer name is passed in Unicode normalization form C.
            if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                // Data type RAW makes the spooler pass the bytes on without rendering, and
                // pOutputFile stays null.
                DOCINFO di = new DOCINFO() { pDocName = docName, pDataType = "RAW" };

                // Level 1 matches the three-field DOCINFO layout.
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    if (StartPagePrinter(hPrinter))
                    {
                        bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
                        // The page and the document are ended even when WritePrinter failed, so
                        // the job is not left open in the queue.
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                ClosePrinter(hPrinter);
            }

            // A failed open, start or write throws instead of returning false.
            if (!bSuccess)
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());

            // False is returned only for a short write: dwCount 512 with dwWritten 480 returns
            // false without an exception.
            return bSuccess && dwWritten == dwCount;
        }

        /// <summary>
        /// The CUPS queue of the same name takes the bytes unfiltered (lp -d name -o raw).
        /// </summary>
        static bool SendBytesToCups(string szPrinterName, IntPtr pBytes, int dwCount, string docName)
        {
            byte[] data = new byte[dwCount];
            // pBytes must point to at least dwCount readable bytes.
            Marshal.Copy(pBytes, data, 0, dwCount);

            ProcessStartInfo psi = new ProcessStartInfo("lp");
            // Double quotes are stripped from the title so it stays one argument; the printer name
            // is quoted as given.
            psi.Arguments = string.Format("-d \"{0}\" -o raw -t \"{1}\"", szPrinterName, docName.Replace("\"", ""));
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardError = true;
            psi.RedirectStandardOutput = true;

            using (Process p = Process.Start(psi))
            {
                p.StandardInput.BaseStream.Write(data, 0, data.Length);
                // Closing stdin ends the data for lp. Its error output is read before waiting and
                // becomes the exception text on a nonzero exit code.
                p.StandardInput.Close();
                string err = p.StandardError.ReadToEnd();
                p.WaitForExit();

                if (p.ExitCode != 0)
                    throw new Exception("lp: " + err.Trim());
            }
            return true;
        }
    }
}
