/*
 * Base for bookmark-like records stored as XML elements, holding DC-namespaced identifier, date,
 * creator and title children plus a target/selection and a comment. InitData builds every child
 * for a new record. UpdateData adds only the children missing from loaded XML and wraps an
 * existing selection and comment in SelectionVO and CommentVO. The properties read and write the
 * inner text of these child elements directly, so the XML element is the only store. Position and
 * IsVaild come from resolving a location string through RMSDK_API with the owner document's
 * handle.
 */
using System;
using System.Xml;

using DE.Model;
using DE.Model.Utils;

namespace DE.Model.VO
{
    /// <summary>
    /// BookmarkVOBase Class. Defines the basic information for a bookmark, like highlights and annotations.
    /// </summary>
    public abstract class BookmarkVOBase : XmlValueObjectBase
    {
        /// <summary>
        /// Classifies stored XML without building a bookmark. A selection whose start equals its
        /// end is a point (bookmark); any span is an annotation. Expects data to hold a target
        /// element with a selection child.
        /// </summary>
        public static BOOKMARK_TYPE GetDataType(XmlElement data)
        {
            // Builds a throwaway SelectionVO over data's target/selection child and loads it with
            // UpdateData before comparing. Equal start and end give BOOKMARK; anything else gives
            // ANNOTATION.
            SelectionVO selection = new SelectionVO(data[TARGET_ELEMENT][SelectionVO.NAME]);
            selection.UpdateData();
            return selection.StartLocation == selection.EndLocation ? BOOKMARK_TYPE.BOOKMARK : BOOKMARK_TYPE.ANNOTATION;
        }

        public static readonly string NAME = "annotation";

        private static readonly string IDENTIFIER_ELEMENT = "identifier";
        private static readonly string DATE_ELEMENT = "date";
        private static readonly string CREATOR_ELEMENT = "creator";
        private static readonly string TITLE_ELEMENT = "title";
        private static readonly string TARGET_ELEMENT = "target";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="data">Data defines the location of the bookmark</param>
        public BookmarkVOBase(XmlElement data)
            : base(data)
        {
            // Every object starts valid; only UpdatePositionByLocation can clear this.
            this.IsVaild = true;
        }

        #region XmlValueObjectBase implementations

        /// <summary>
        /// Initializes the object data for the new Bookmark.
        /// </summary>
        public override void InitData()
        {
            base.InitData();

            // Order matters: CreateTitle reads CreatedDate, so the date element must exist first,
            // and each Create method appends its element before its setter looks the element up.
            this.CreateID();
            this.CreateCreatedDate();
            this.CreateCreator();
            this.CreateTitle();
            this.CreateTarget();
            this.CreateComment();
        }

        /// <summary>
        /// Refresh the current object data.
        /// </summary>
        public override void UpdateData()
        {
            base.UpdateData();

            // Each check repairs only a missing child, so an existing ID, date, creator or title
            // is kept. Every branch below leaves Selection and Comment assigned.
            if (XmlElementID == null)
            {
                CreateID();
            }

            if (XmlElementCreatedDate == null)
            {
                CreateCreatedDate();
            }

            if (XmlElementCreator == null)
            {
                CreateCreator();
            }

            if (XmlElementTitle == null)
            {
                CreateTitle();
            }

            if (XmlElementTarget == null)
            {
                CreateTarget();
            }
            else
            {
                // A target without a selection gets a freshly initialised one; an existing
                // selection is wrapped and loaded instead.
                if (XmlElementTargetSelection == null)
                {
                    CreateTargetSelection();
                }
                else
                {
                    this.Selection = new SelectionVO(XmlElementTargetSelection);
                    this.Selection.UpdateData();
                }
            }

            if (XmlElementComment == null)
            {
                CreateComment();
            }
            else
            {
                this.Comment = new CommentVO(XmlElementComment);
                this.Comment.UpdateData();
            }
        }

        #endregion

        #region virtual: Method

        /// <summary>
        /// CompareLocation
        /// </summary>
        /// <param name="readerHandle"></param>
        /// <param name="loc"></param>
        /// <returns>-2 when the location can't be compared</returns>
        public virtual int CompareLocation(IntPtr readerHandle, IntPtr loc)
        {
            // Default result meaning the location cannot be compared; AnnotationVO overrides this.
            return -2;
        }
        #endregion

        #region protected method.
        /// <summary>
        /// Updates Position from the page position of the given location,
        /// or marks the object as invalid if the location can't be resolved.
        /// </summary>
        /// <param name="location"></param>
        protected void UpdatePositionByLocation(string location)
        {
            // On success Position takes the page position and the handle is released. On failure
            // Position keeps its previous value and IsVaild becomes false; nothing here sets it
            // back to true.
            IntPtr startHandle = GetLocationHandle(location);
            if (startHandle != IntPtr.Zero)
            {
                Position = RMSDK_API.location_getPagePosition(startHandle);
                ReleaseHandle(startHandle);
            }
            else
            {
                this.IsVaild = false;
            }
        }
        #endregion

        #region Xml operator

        private void CreateID()
        {
            // The element is appended before ID is assigned, because the ID setter finds it
            // through XmlElementID; each new record gets a newly generated UUID.
            XmlElement id_element = OwnerDocument.CreateDCElement(IDENTIFIER_ELEMENT);
            Data.AppendChild(id_element);
            ID = ModelUtils.GenerateUUID();
        }

        private void CreateCreatedDate()
        {
            XmlElement created_date_element = OwnerDocument.CreateDCElement(DATE_ELEMENT);
            Data.AppendChild(created_date_element);
            // Stored as UTC through DateUtils.Serialize and read back with DateUtils.Deserialize.
            CreatedDate = DateUtils.UTCNow;
        }

        private void CreateCreator()
        {
            XmlElement creator_element = OwnerDocument.CreateDCElement(CREATOR_ELEMENT);
            Data.AppendChild(creator_element);
        }

        private void CreateTitle()
        {
            XmlElement title_element = OwnerDocument.CreateDCElement(TITLE_ELEMENT);
            Data.AppendChild(title_element);
            // The default title is the creation time converted to local time, as long date plus
            // long time; it needs the date element to exist already.
            this.XmlElementTitle.InnerText = this.CreatedDate.ToLocalTime().ToLongDateString() + " " + this.CreatedDate.ToLocalTime().ToLongTimeString();
        }

        private void CreateTarget()
        {
            // Target and selection are plain elements, unlike the DC-prefixed children, and the
            // target always gets a selection.
            XmlElement target_element = OwnerDocument.CreateElement(TARGET_ELEMENT);
            Data.AppendChild(target_element);
            CreateTargetSelection();
        }

        private void CreateTargetSelection()
        {
            XmlElement selection_element = OwnerDocument.CreateElement(SelectionVO.NAME);
            // Requires the target element to exist, because the selection is appended to it.
            this.XmlElementTarget.AppendChild(selection_element);
            this.Selection = new SelectionVO(selection_element);
            this.Selection.InitData();
        }

        private void CreateComment()
        {
            XmlElement comment_element = OwnerDocument.CreateElement(CommentVO.NAME);
            Data.AppendChild(comment_element);
            this.Comment = new CommentVO(comment_element);
            this.Comment.InitData();
        }
        #endregion

        #region Util
        private IntPtr GetLocationHandle(string location)
        {
            // Resolves a bookmark string with the owner document's handle; IntPtr.Zero means it
            // could not be resolved, and any other handle must be released with ReleaseHandle.
            return RMSDK_API.reader_getLocationByBookmark(this.OwnerDocument.Handle, location);
        }

        private void ReleaseHandle(IntPtr handle)
        {
            RMSDK_API.location_release(handle);
        }
        #endregion

        #region Properties

        #region Internal elements

        /// <summary>
        /// ID (see rss/channel/items/id)
        /// </summary>
        public string ID
        {
            get { return XmlElementID.InnerText; }
            private set { XmlElementID.InnerText = value; }
        }

        /// <summary>
        /// CreatedDate (see rss/channel/items/pudateDate)
        /// </summary>
        public DateTime CreatedDate
        {
            get { return DateUtils.Deserialize(XmlElementCreatedDate.InnerText); }
            private set { XmlElementCreatedDate.InnerText = DateUtils.Serialize(value); }
        }

        /// <summary>
        /// Creator (see rss/channel/items/author)
        /// </summary>
        public string Creator
        {
            get { return XmlElementCreator.InnerText; }
            set
            {
                // Unchanged values return early; Creator raises no notification, while Title below
                // raises one.
                if (this.Creator == value)
                    return;

                XmlElementCreator.InnerText = value;
            }
        }

        /// <summary>
        /// Title (see rss/channel/items/title)
        /// </summary>
        public string Title
        {
            get { return XmlElementTitle.InnerText; }
            set
            {
                if (this.Title == value)
                    return;

                XmlElementTitle.InnerText = value;
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// TargetText (see rss/channel/items/target/selection/text)
        /// </summary>
        public string TargetText
        {
            get { return Selection.Text; }
            set
            {
                if (this.TargetText == value)
                    return;

                // Writes straight through to the selection and raises no notification here.
                this.Selection.Text = value;
            }
        }

        /// <summary>
        /// Notes (see rss/channel/items/comment/texto)
        /// </summary>
        public string Notes
        {
            get
            {
                return Comment.Text;
            }
            set
            {
                if ( this.Notes == value )
                    return;

                // A real change also stamps the comment's ModifiedDate with the current UTC time
                // and notifies; setting the same text does neither.
                Comment.Text = value;
                Comment.ModifiedDate = DateUtils.UTCNow;

                this.OnPropertyChanged("Notes");
            }
        }

        #endregion

        #region element for convenience

        private XmlElement XmlElementID
        {
            // Looks the child up by its prefixed name; a missing child gives null, which
            // UpdateData relies on to decide what to create.
            get { return Data[AnnotationXmlDocument.DC_NAMESPACE_KEY + ":" + IDENTIFIER_ELEMENT]; }
        }

        private XmlElement XmlElementCreatedDate
        {
            get { return Data[AnnotationXmlDocument.DC_NAMESPACE_KEY + ":" + DATE_ELEMENT]; }
        }

        private XmlElement XmlElementCreator
        {
            get { return Data[AnnotationXmlDocument.DC_NAMESPACE_KEY + ":" + CREATOR_ELEMENT]; }
        }

        private XmlElement XmlElementTitle
        {
            get { return Data[AnnotationXmlDocument.DC_NAMESPACE_KEY + ":" + TITLE_ELEMENT]; }
        }

        private XmlElement XmlElementTarget
        {
            get { return Data[TARGET_ELEMENT]; }
        }

        private XmlElement XmlElementTargetSelection
        {
            // Indexes into the target, so it can only be read once the target exists; UpdateData
            // reads it only in that branch.
            get { return this.XmlElementTarget[SelectionVO.NAME]; }
        }

        private XmlElement XmlElementComment
        {
            get { return Data[CommentVO.NAME]; }
        }

        protected new AnnotationXmlDocument OwnerDocument
        {
            // Hides the base property so callers get the AnnotationXmlDocument and its Handle; the
            // cast throws InvalidCastException if Data belongs to any other document type.
            get { return (AnnotationXmlDocument)Data.OwnerDocument; }
        }

        #endregion

        #region Own Properties

        /// <summary>
        /// Defines the bookmark type.
        /// </summary>
        public BOOKMARK_TYPE Type { get; protected set; }

        /// <summary>
        /// Gets the position of this bookmark in current page.
        /// </summary>
        public double Position { get; private set; }

        /// <summary>
        /// Indicates if current object is vaild.
        /// </summary>
        public bool IsVaild { get; private set; }

        /// <summary>
        /// Selection Object , it contains the select information.
        /// </summary>
        protected SelectionVO Selection { get; private set; }

        /// <summary>
        /// Comment object, it contains the comment information.
        /// </summary>
        protected CommentVO Comment { get; private set; }

        #endregion // Own Properties

        #endregion
    }
}
