/*
 * Wraps one annotation element of the XML annotation document, reading its visibility, size and
 * offset position from attributes when constructed and writing each later change back to the same
 * attributes. Span checks turn the stored start and end bookmark strings into location handles
 * through RMSDK_API, compare them with a given location and release each handle afterwards. Status
 * changes are passed on to the main reader data proxy, so the matching highlight is activated or
 * deactivated. Property-change notifications let bound views follow visibility and status.
 */
using System;
using System.Xml;
using System.Windows;

using DE.Model.Utils;

namespace DE.Model.VO
{
    /// <summary>
    /// AnnotationVO class, defines and processes the princinal information of the Annotation.
    /// </summary>
    public class AnnotationVO : BookmarkVOBase
    {
        // annotation stuff
        //display this model
        public Point _offsetPosition;
        /// <summary>
        /// True only when both the x and y attributes parsed at load time, or after OffsetPosition
        /// has been assigned.
        /// </summary>
        public bool _isPositionReady = false;

        public static readonly string ATTRIBUTE_ISVISIBILE = "isvisible";
        public static readonly string ATTRIBUTE_X = "x";
        public static readonly string ATTRIBUTE_Y = "y";
        public static readonly string ATTRIBUTE_WIDTH = "width";
        public static readonly string ATTRIBUTE_HEIGHT = "height";

        private bool _isEditing = false;
        private bool _isVisible = false;

        // for anntoate resize
        private double _width = 0;
        private double _height = 0;

        /// <summary>
        /// Changed only through Status, so every change also reaches the highlight in the reader
        /// data proxy.
        /// </summary>
        private NOTEPANEL_STATUS _currentStatus = NOTEPANEL_STATUS.IDLE;
        /// <summary>
        /// The base constructor runs first and marks the object valid; the three loads then read
        /// attributes of Data, which the base has already stored.
        /// </summary>
        public AnnotationVO(XmlElement data)
            : base(data)
        {
            Type = BOOKMARK_TYPE.ANNOTATION;
            loadVisibility();
            loadSize();
            loadPosition();
        }

        private void loadVisibility()
        {
            // bool.TryParse accepts only "true" or "false" in any case; a missing or other value
            // leaves _isVisible false.
            bool.TryParse(Data.GetAttribute(ATTRIBUTE_ISVISIBILE), out _isVisible);
        }

        private void loadSize()
        {
            double v = 0;
            // Only a positive parsed value is kept. A missing, unparsable, zero or negative height
            // falls back to 100 and a width to 230. Going through the setters also writes the
            // value back, so afterwards both attributes hold a positive number; for example
            // height="0" becomes 100 and the attribute becomes "100".
            if (double.TryParse(Data.GetAttribute(ATTRIBUTE_HEIGHT), out v) && v > 0)
            {
                Height = v;
            }
            else
            {
                Height = 100;
            }

            if (double.TryParse(Data.GetAttribute(ATTRIBUTE_WIDTH), out v) && v > 0)
            {
                Width = v;
            }
            else
            {
                Width = 230;
            }
        }

        private void loadPosition()
        {
            // Starts as ready and is cleared if either coordinate fails, with the failing
            // coordinate set to 0; for example x="12" with no y gives (12, 0), not ready. Unlike
            // loadSize, this writes the fields directly, so the attributes are left as they were.
            _isPositionReady = true;
            double x;
            if (double.TryParse(Data.GetAttribute(ATTRIBUTE_X), out x))
            {
                _offsetPosition.X = x;
            }
            else
            {
                _isPositionReady = false;
                _offsetPosition.X = 0;
            }

            double y;
            if (double.TryParse(Data.GetAttribute(ATTRIBUTE_Y), out y))
            {
                _offsetPosition.Y = y;
            }
            else
            {
                _isPositionReady = false;
                _offsetPosition.Y = 0;
            }
        }

        #region XmlValueObjectBase implementations
        public override void UpdateData()
        {
            // The base rebuilds Selection from the XML first, so the position is then recomputed
            // from the fresh start location; an unresolvable start marks the object invalid.
            base.UpdateData();
            this.UpdatePositionByLocation(this.StartLocation);
        }
        #endregion

        /// <summary>
        /// CompareLocation
        /// </summary>
        /// <param name="readerHandle"></param>
        /// <param name="loc"></param>
        /// <returns>0 when loc lies inside the annotation, -2 when it can't be compared</returns>
        public override int CompareLocation(IntPtr readerHandle, IntPtr loc)
        {
            // -2 is the "cannot compare" result and is also what comes back if a handle cannot be
            // made. Per the comment below, -1 from the first compare means start lies before loc;
            // the end is then checked and a result of 1 becomes 0, meaning loc is inside. Any
            // other result is returned as is: the start result when it was 0 or 1, otherwise the
            // end result.
            int cmpResult = -2;
            // annotation model supprt cross page.  pstart < loc, <pend >loc
            IntPtr locationHandle = RMSDK_API.reader_getLocationByBookmark(readerHandle, StartLocation);
            if (locationHandle == IntPtr.Zero){
                return cmpResult;
            }
            RMSDK_API.location_compare(locationHandle, loc, ref cmpResult);
            // Each handle is released straight after its comparison, before a second handle is
            // requested.
            RMSDK_API.location_release(locationHandle);

            if (cmpResult == -1)
            {
                // start < loc
                cmpResult = -2;
                locationHandle = RMSDK_API.reader_getLocationByBookmark(readerHandle, EndLocation);
                if (locationHandle == IntPtr.Zero) {
                    return cmpResult;
                }
                RMSDK_API.location_compare(locationHandle, loc, ref cmpResult);
                RMSDK_API.location_release(locationHandle);

                if (cmpResult == 1)
                {
                    return 0;
                }
            }

            return cmpResult;
        }

        public int CompareLocation(IntPtr readerHandle, IntPtr start, IntPtr end)
        {
            // Returns -1 when either argument is IntPtr.Zero. Otherwise it compares the stored
            // start with start, and only when they match compares the stored end with end, so 0
            // means both ends match. The start handle is held until after the end comparison.
            int cmpResult = -1;
            if ( start == IntPtr.Zero || end == IntPtr.Zero)
                return cmpResult;

            IntPtr locationHandle = RMSDK_API.reader_getLocationByBookmark(readerHandle, StartLocation);
            RMSDK_API.location_compare(locationHandle, start, ref cmpResult);
            if (cmpResult == 0)
            {
                IntPtr locationHandleE = RMSDK_API.reader_getLocationByBookmark(readerHandle, EndLocation);
                RMSDK_API.location_compare(locationHandleE, end, ref cmpResult);
                RMSDK_API.location_release(locationHandleE);
            }
            RMSDK_API.location_release(locationHandle);
            return cmpResult;
        }

        #region Properties

        #region Internal Elements

        /// <summary>
        /// StartLocation (see rss/channel/items/target/selection/startlocation)
        /// </summary>
        public string StartLocation
        {
            get { return this.Selection.StartLocation; }
            set
            {
                // An equal value returns early so the position is not recomputed. A new start
                // moves Position and can mark the object invalid; EndLocation does not affect
                // position.
                if (this.StartLocation == value)
                    return;

                this.Selection.StartLocation = value;
                UpdatePositionByLocation(value);
            }
        }

        /// <summary>
        /// EndLocation (see rss/channel/items/target/selection/endlocation)
        /// </summary>
        public string EndLocation
        {
            get { return this.Selection.EndLocation; }
            set
            {
                if (this.EndLocation == value)
                    return;

                this.Selection.EndLocation = value;
            }
        }

        #endregion

        public bool IsNoteEditing
        {
            get
            {
                return _isEditing;
            }
            set
            {
                // Entering edit mode forces IsVisible on, which also writes the attribute and
                // raises a notification. Leaving edit mode keeps the current visibility, and no
                // notification is raised for IsNoteEditing itself.
                if (_isEditing != value)
                {
                    _isEditing = value;
                    if (_isEditing)
                    {
                        IsVisible = true;
                    }
                }
            }
        }
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                // Only a real change notifies and writes the attribute; value.ToString() gives
                // "True" or "False", which loadVisibility parses back.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    this.OnPropertyChanged("IsVisible");
                    this.Data.SetAttribute(ATTRIBUTE_ISVISIBILE, value.ToString());
                }
            }
        }

        public Point OffsetPosition
        {
            get
            {
                return _offsetPosition;
            }

            set
            {
                // Always writes both attributes and marks the position ready, even for an
                // unchanged value, and raises no property notification.
                _offsetPosition = value;
                this.Data.SetAttribute(ATTRIBUTE_X, OffsetPosition.X.ToString());
                this.Data.SetAttribute(ATTRIBUTE_Y, OffsetPosition.Y.ToString());
                IsPositionReady = true;
            }
        }

        public bool IsPositionReady
        {
            get
            {
                return _isPositionReady;
            }
            // Private, so after construction only the OffsetPosition setter can turn this on.
            private set
            {
                _isPositionReady = value;
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Zero and negative values are ignored silently, keeping the previous size and
                // attribute; Height below follows the same rule.
                if (value > 0)
                {
                    _width = value;
                    this.Data.SetAttribute(ATTRIBUTE_WIDTH, value.ToString());
                }
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }

            set
            {
                if (value > 0)
                {
                    _height = value;
                    this.Data.SetAttribute(ATTRIBUTE_HEIGHT, value.ToString());
                }
            }
        }
        #endregion

        /// <summary>
        /// Gentlemans agreement - Notify the components that the annoation has changed
        /// </summary>
        public void Flush()
        {
            // Raises the notifications without changing any state, so listeners re-read IsVisible
            // and Status.
            this.OnPropertyChanged("IsVisible");
            this.OnPropertyChanged("Status");
        }

        /// <summary>
        /// Makes this the active note
        /// </summary>
        public void Activate()
        {
            this.Status = NOTEPANEL_STATUS.ACTIVATE;
        }

        /// <summary>
        /// Makes this an idle note
        /// </summary>
        public void DeActivate()
        {
            this.Status = NOTEPANEL_STATUS.IDLE;
        }

        public void TmpActivate()
        {
            // Only an idle note is raised to TMPACTIVATE; a note already made active by Activate
            // keeps its status.
            if (this.Status == NOTEPANEL_STATUS.IDLE)
            {
                this.Status = NOTEPANEL_STATUS.TMPACTIVATE;
            }
        }

        public void TmpDeactivate()
        {
            // Only undoes TMPACTIVATE, so a note made active by Activate is not returned to idle
            // here.
            if (this.Status == NOTEPANEL_STATUS.TMPACTIVATE)
            {
                this.Status = NOTEPANEL_STATUS.IDLE;
            }
        }

        /// <summary>
        /// Gets/sets the status of the Annotation. Notifies the highlight about the state as well
        /// </summary>
        public NOTEPANEL_STATUS Status 
        {
            get
            {
                return _currentStatus;
            }
            set
            {
                // There is no equality check, so assigning the current status again still calls
                // the proxy and notifies. IDLE deactivates the highlight, and every other status,
                // ACTIVATE or TMPACTIVATE, activates it.
                _currentStatus = value;
                if (this.Status == NOTEPANEL_STATUS.IDLE)
                {
                    DE.Model.MainDataProxy.Instance.MainReaderDataProxy.DeactiveHighlight(this);
                }
                else
                {
                    DE.Model.MainDataProxy.Instance.MainReaderDataProxy.ActiveHighlight(this);
                }

                this.OnPropertyChanged("Status");
            }
        }
    }
}
