/*
 * A bookmark value object whose single location string is kept as both the start and the end of
 * its selection. Its position is recomputed from that location whenever its data is updated or the
 * location changes. It can also compare itself with another reader location through the native
 * reader API.
 */
using DE.Model.Utils;
using System;
using System.Xml;

namespace DE.Model.VO
{
    public class BookmarkVO : BookmarkVOBase
    {
        public BookmarkVO(XmlElement data) : base(data)
        {
            Type = BOOKMARK_TYPE.BOOKMARK;
        }

        public override void UpdateData()
        {
            base.UpdateData();
            UpdatePositionByLocation(Location);
        }

        public override int CompareLocation(IntPtr readerHandle, IntPtr loc)
        {
            IntPtr bookmark = RMSDK_API.reader_getLocationByBookmark(readerHandle, Location);
            // The value stays -2 when the bookmark cannot be resolved to a location; otherwise it
            // is whatever location_compare writes into it.
            int relation = -2;
            if (bookmark != IntPtr.Zero)
            {
                RMSDK_API.location_compare(bookmark, loc, ref relation);
                // Only the location resolved here is released; the caller keeps ownership of loc.
                RMSDK_API.location_release(bookmark);
            }
            return relation;
        }
        public String Location
        {
            get
            {
                return Selection.StartLocation;
            }
            set
            {
                // Assigning the current value does nothing, which avoids a needless position
                // recompute.
                if (Selection.StartLocation != value)
                {
                    Selection.StartLocation = value;
                    Selection.EndLocation = value;
                    UpdatePositionByLocation(value);
                }
            }

        }
    }
}
