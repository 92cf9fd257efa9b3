using System;
using DE.Model.Utils;

namespace DE.Model.Events
{
    /// <summary>
    /// Pointer shape the engine asks for at the mouse location.
    /// </summary>
    public class CursorEventArgs : EventArgs
    {
        public CursorEventArgs(CursorType cType)
        {
            this.cType = cType;
        }

        public CursorType cType { get; private set; }
    }
}
