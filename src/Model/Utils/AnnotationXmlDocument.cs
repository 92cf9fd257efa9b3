/*
 * Keeps an annotation set as XML and mirrors its bookmark and annotation elements in ItemList.
 * InitData builds a fresh skeleton: a namespaced annotationSet root with a publication child that
 * holds a dc identifier and a dc title. UpdateData repairs any missing part of that skeleton and
 * rebuilds ItemList from the elements. AddChild and RemoveChild change the XML and ItemList
 * together and then raise Changed, so both keep the same order. UpdateData does nothing while
 * Handle is zero.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DE.Model.VO;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Collections.ObjectModel;

namespace DE.Model.Utils
{
    public class AnnotationXmlDocument : XmlDocument
    {

        public static readonly String DC_NAMESPACE_KEY = "dc";
        public static readonly String DC_NAMESPACE_VALUE = "http://purl.org/dc/elements/1.1/";
        public static readonly String XHTML_NAMESPACE_KEY = "xhtml";
        public static readonly String XHTML_NAMESPACE_VALUE = "http://www.w3.org/1999/xhtml";
        public static readonly String DEFAULT_NAMESPACE_VALUE = "http://ns.adobe.com/digitaleditions/annotations";
        private static readonly String XMLNS = "xmlns";
        private static readonly String ROOT_ELEMENT = "annotationSet";
        private static readonly String PUBLICATION_ELEMENT = "publication";
        private static readonly String IDENTIFIER_ELEMENT = "identifier";
        private static readonly String TITLE_ELEMENT = "title";

        /// <summary>
        /// Holds one view object per bookmark or annotation element, in document order after
        /// UpdateData. AddChild uses its indexes to decide where each new node goes.
        /// </summary>
        public ObservableCollection<BookmarkVOBase> ItemList = new ObservableCollection<BookmarkVOBase>();

        /// <summary>
        /// bookmark collection changed event
        /// </summary>
        public event EventHandler Changed;

        private IntPtr handle;

        public System.IntPtr Handle
        {
            get { return handle; }
            set { handle = value; }
        }

        /// <summary>
        /// Replaces any existing root with an empty one, which drops all bookmarks and annotations,
        /// then adds the namespace attributes and the publication skeleton. ItemList is left
        /// unchanged.
        /// </summary>
        public void InitData()
        {
            XmlElement element = CreateElement(ROOT_ELEMENT);

            if (DocumentElement != null)
            {
                ReplaceChild(element, DocumentElement);
            }
            else
            {
                AppendChild(element);
            }

            InitAttribute();
            CreatePublication();
        }

        public void UpdateData()
        {

            // With no handle, both the list and the XML are left unchanged.
            if (Handle == IntPtr.Zero)
            {
                return;
            }
            ItemList.Clear();

            // A document without an annotationSet root gets a new skeleton and ends with an empty
            // ItemList.
            if (XmlElementRoot == null)
            {
                InitData();
            }
            else
            {
                InitAttribute();
                if (XmlElementPublication == null)
                {
                    CreatePublication();
                }
                else
                {
                    if (XmlElementPublicationID == null)
                    {
                        CreatePublicationID();
                    }

                    if (XmlElementPublicationTitle == null)
                    {
                        CreatePublicationTitle();
                    }
                }

                // The tag search covers the whole document in document order. Each element is
                // classified and becomes a BookmarkVO or, for any other type, an AnnotationVO,
                // then is refreshed from its node.
                XmlNodeList list = this.GetElementsByTagName(BookmarkVOBase.NAME);

                // add all annotation nodes and bookmark nodes
                foreach (XmlElement node in list)
                {
                    BookmarkVOBase item;
                    BOOKMARK_TYPE nodeType = BookmarkVOBase.GetDataType(node);

                    if (nodeType == BOOKMARK_TYPE.BOOKMARK)
                    {
                        item = new BookmarkVO(node);
                    }
                    else
                    {
                        item = new AnnotationVO(node);
                    }
                    item.UpdateData();
                    ItemList.Add(item);
                }
            }
        }

        public XmlElement CreateDCElement(String name)
        {
            return CreateElement(DC_NAMESPACE_KEY, name, DC_NAMESPACE_VALUE);
        }

        /// <summary>
        /// index must lie between 0 and ItemList.Count. At 0 the node goes first among the root's
        /// children, because InsertAfter with a null reference inserts at the start. Otherwise it
        /// goes right after the node of the item at index - 1, so for index 2 it follows
        /// ItemList[1].
        /// </summary>
        public void AddChild(BookmarkVOBase bookmark, int index)
        {
            if (index == 0)
            {
                XmlElementRoot.InsertAfter(bookmark.Data, null);
            }
            else
            {
                BookmarkVOBase previous = ItemList[index - 1];
                XmlElementRoot.InsertAfter(bookmark.Data, previous.Data);
            }
            ItemList.Insert(index, bookmark);
            Changed.Invoke(this, null);
        }

        /// <summary>
        /// The node must be a direct child of the root, or XmlNode.RemoveChild throws before the
        /// list changes.
        /// </summary>
        public void RemoveChild(BookmarkVOBase bookmark)
        {
            XmlElementRoot.RemoveChild(bookmark.Data);
            ItemList.Remove(bookmark);
            Changed.Invoke(this, null);
        }

        /// <summary>
        /// 初始化属性
        /// </summary>
        private void InitAttribute()
        {
            // Setting the same three attributes again only overwrites them, so UpdateData can call
            // this on an existing root.
            XmlElement root = XmlElementRoot;
            root.SetAttribute(XMLNS + ":" + XHTML_NAMESPACE_KEY, XHTML_NAMESPACE_VALUE);
            root.SetAttribute(XMLNS + ":" + DC_NAMESPACE_KEY, DC_NAMESPACE_VALUE);
            root.SetAttribute(XMLNS, DEFAULT_NAMESPACE_VALUE);
        }

        /// <summary>
        /// Requires the root to exist. Appends the publication element and then its two dc
        /// children.
        /// </summary>
        private void CreatePublication()
        {
            XmlElement publication = CreateElement(PUBLICATION_ELEMENT);
            XmlElementRoot.AppendChild(publication);
            CreatePublicationID();
            CreatePublicationTitle();
        }

        private void CreatePublicationID()
        {
            XmlElement id = CreateDCElement(IDENTIFIER_ELEMENT);
            XmlElementPublication.AppendChild(id);
        }

        private void CreatePublicationTitle()
        {
            XmlElement title = CreateDCElement(TITLE_ELEMENT);
            XmlElementPublication.AppendChild(title);
        }

        /// <summary>
        /// The indexer returns the first child element with that name, or null. The properties
        /// below chain from this one, so each needs the one above it to be non-null, and UpdateData
        /// checks them in that order.
        /// </summary>
        private XmlElement XmlElementRoot
        {
            get
            {
                return this[ROOT_ELEMENT];
            }
        }

        private XmlElement XmlElementPublication
        {
            get
            {

                return XmlElementRoot[PUBLICATION_ELEMENT];
            }
        }

        private XmlElement XmlElementPublicationID
        {
            get
            {
                // The prefixed name dc:identifier matches the elements that CreateDCElement
                // creates.
                return XmlElementPublication[DC_NAMESPACE_KEY + ":" + IDENTIFIER_ELEMENT];
            }
        }

        private XmlElement XmlElementPublicationTitle
        {
            get
            {
                return XmlElementPublication[DC_NAMESPACE_KEY + ":" + TITLE_ELEMENT];
            }
        }
    }
}
