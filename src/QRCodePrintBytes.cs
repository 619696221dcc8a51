using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace Kassa
{
    /// <summary>
    /// Output of a QR code for the printers, built straight from QRCoder's module matrix (with its
    /// quiet zone of 4 modules): raster bytes for the receipt printer's bit image command (GS v 0)
    /// and a bitmap of one pixel per module for the A4 pages.
    /// </summary>
    public static class QRCodePrintBytes
    {
        /// <summary>
        /// Each module nX dots wide and nY dots high, as [dot row, byte of the row]; a byte holds 8
        /// dots side by side, the leftmost in bit 0 (BonBuffer mirrors the bytes into the printer's
        /// bit order). Set bits are black.
        /// </summary>
        public static byte[,] GetPrintBytes(this QRCoder.QRCode qrCode, int nX, int nY)
        {
            if (nX < 1) nX = 1;
            if (nY < 1) nY = 1;

            List<System.Collections.BitArray> matrix = ModuleMatrix(qrCode);
            int nModule = matrix.Count;
            byte[,] bb = new byte[nModule * nY, (nModule * nX + 7) / 8];

            for (int my = 0; my < nModule; my++)
                for (int mx = 0; mx < nModule; mx++)
                {
                    if (!matrix[my][mx]) continue;

                    for (int y = my * nY; y < (my + 1) * nY; y++)
                        for (int x = mx * nX; x < (mx + 1) * nX; x++)
                            bb[y, x / 8] |= (byte)(1 << (x % 8));
                }
            return bb;
        }

        /// <summary>
        /// Black and white bitmap of one pixel per module (what QRCode.GetGraphic(1) draws; under
        /// Mono's libgdiplus GetGraphic fills each module one pixel too wide, which blackens a
        /// 1-pixel code).
        /// </summary>
        public static Bitmap GetModuleBitmap(this QRCoder.QRCode qrCode)
        {
            List<System.Collections.BitArray> matrix = ModuleMatrix(qrCode);
            Bitmap bmp = new Bitmap(matrix.Count, matrix.Count);

            for (int y = 0; y < matrix.Count; y++)
                for (int x = 0; x < matrix.Count; x++)
                    bmp.SetPixel(x, y, matrix[y][x] ? Color.Black : Color.White);
            return bmp;
        }

        // QRCode keeps its QRCodeData in a protected property of AbstractQRCode.
        static List<System.Collections.BitArray> ModuleMatrix(QRCoder.QRCode qrCode)
        {
            PropertyInfo pi = typeof(QRCoder.AbstractQRCode).GetProperty("QrCodeData", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return ((QRCoder.QRCodeData)pi.GetValue(qrCode, null)).ModuleMatrix;
        }
    }
}
