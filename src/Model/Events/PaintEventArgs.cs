/*
 * Carries a pixel rectangle to paint event handlers; the area is fixed at construction.
 */
using System;
using System.Windows;

namespace DE.Model.Events
{
    public class PaintEventArgs : EventArgs
    {
        public PaintEventArgs(Int32Rect area)
        {
            this.Area = area;
        }

        public Int32Rect Area { get; private set; }
    }
}
