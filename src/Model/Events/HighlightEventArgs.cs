/*
 * Carries a HIGHLIGHT_TYPE value and an integer index with an event; both are fixed by the
 * constructor through private setters, so handlers can read them but not change them.
 */
using System;
using DE.Model.Utils;

namespace DE.Model.Events
{
    public class HighLightEventArgs : EventArgs
    {
        HIGHLIGHT_TYPE _highlightType;
        int _highlightIndex;

        public HighLightEventArgs(HIGHLIGHT_TYPE highlightType, int highlightIndex)
        {
            this.highlightType = highlightType;
            this.highlightIndex = highlightIndex;
        }

        public HIGHLIGHT_TYPE highlightType
        {
            get { return this._highlightType; }
            private set { this._highlightType = value; }
        }

        public int highlightIndex
        {
            get { return this._highlightIndex; }
            private set { this._highlightIndex = value; }
        }
    }
}
