/*
 * Event data carrying one ReaderVO, fixed at construction and read-only to subscribers.
 */
using System;
using DE.Model.VO;

namespace DE.Model.Events
{
    public class ReaderEventArgs : EventArgs
    {
        public ReaderEventArgs(ReaderVO reader)
        {
            Reader = reader;
        }

        public ReaderVO Reader { get; private set; }
    }
}
