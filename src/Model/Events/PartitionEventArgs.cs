/*
 * Event data that carries a partition handle as an IntPtr; the constructor sets it, and outside
 * code can only read it.
 */
using System;

namespace DE.Model.Events
{
    public class PartitionEventArgs : EventArgs
    {
        #region Public Constructors

        public PartitionEventArgs(IntPtr partitionHandle)
        {
            PartitionHandle = partitionHandle;
        }

        #endregion

        #region Public Properties

        public IntPtr PartitionHandle { get; private set; }

        #endregion
    }
}
