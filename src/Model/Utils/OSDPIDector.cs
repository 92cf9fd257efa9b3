using System;
using System.Runtime.InteropServices;

namespace DE.Model.Utils
{
    /// <summary>
    /// Singleton that reads the screen DPI of the system once. WPF lays out in units of 1/96 inch
    /// (ModelUtils.UnitPerInch), so PixelPerUnit is the number of screen pixels per WPF unit; at
    /// 120 DPI it is 1.25.
    /// </summary>
    public class OSDPIDector
    {
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        private static OSDPIDector _instance = new OSDPIDector();

        public static OSDPIDector Instance
        {
            get { return _instance; }
        }

        protected OSDPIDector()
        {
            // The device context of the whole screen gives the system DPI.
            IntPtr hdc = GetDC(IntPtr.Zero);
            DPI_X = GetDeviceCaps(hdc, LOGPIXELSX);
            DPI_Y = GetDeviceCaps(hdc, LOGPIXELSY);
            ReleaseDC(IntPtr.Zero, hdc);

            PixelPerUnit_X = DPI_X / ModelUtils.UnitPerInch;
            PixelPerUnit_Y = DPI_Y / ModelUtils.UnitPerInch;
        }

        public double DPI_X { get; private set; }
        public double DPI_Y { get; private set; }
        public double PixelPerUnit_X { get; private set; }
        public double PixelPerUnit_Y { get; private set; }
    }
}
