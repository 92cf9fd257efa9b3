/*
 * Event data holding a start and an end index, both set once in the constructor; no order or range
 * is enforced.
 */
using System;

namespace DE.Model.Events
{
   

    public class SelectionEventArgs :EventArgs
	{
        private int _startIndex;
        private int _endIndex;

        public SelectionEventArgs(int startIndex, int endIndex)
        {
            this.StartIndex = startIndex;
            this.EndIndex = endIndex;
        }

        public int StartIndex
        {
            get { return this._startIndex; }
            private set { this._startIndex = value; }
        }

        public int EndIndex
        {
            get { return this._endIndex; }
            private set { this._endIndex = value; }
        }
	}
}
