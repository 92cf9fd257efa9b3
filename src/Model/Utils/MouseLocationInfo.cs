/*
 * Describes what lies under the mouse: cursor kind, link, tooltip and highlight.
 */
using System;

namespace DE.Model.Utils
{
    public struct MouseLocationInfo
    {
        public CursorType pointerType;
        public String linkURL;
        public String tooltip;
        public HIGHLIGHT_TYPE highlightType;
        public int highlightIndex;
    }
}
