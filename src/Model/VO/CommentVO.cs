using System;
using System.Xml;

using DE.Model.Utils;

namespace DE.Model.VO
{
    /// <summary>
    /// Wraps the "comment" element of an annotation: the note text in a child "text" element and
    /// the time of its last change in a "dc:date" element.
    /// </summary>
    public class CommentVO : XmlValueObjectBase
    {
        public static readonly string NAME = "comment";
        private static readonly string DATE_ELEMENT = "date";
        private static readonly string TEXT_ELEMENT = "text";

        public CommentVO(XmlElement data)
            : base(data)
        {

        }

        /// <summary>
        /// Adds the date and text children to a new comment.
        /// </summary>
        public override void InitData()
        {
            base.InitData();

            CreateModifiedDate();
            CreateText();
        }

        /// <summary>
        /// Adds only the children missing from a loaded comment and keeps stored values.
        /// </summary>
        public override void UpdateData()
        {
            base.UpdateData();

            if (XmlElementModifiedDate == null)
            {
                CreateModifiedDate();
            }

            if (XmlElementText == null)
            {
                CreateText();
            }
        }

        private void CreateModifiedDate()
        {
            XmlElement date = OwnerDocument.CreateElement(AnnotationXmlDocument.DC_NAMESPACE_KEY, DATE_ELEMENT, AnnotationXmlDocument.DC_NAMESPACE_VALUE);
            Data.AppendChild(date);
            ModifiedDate = DateUtils.UTCNow;
        }

        private void CreateText()
        {
            XmlElement text = OwnerDocument.CreateElement(TEXT_ELEMENT);
            Data.AppendChild(text);
        }

        /// <summary>
        /// The note text.
        /// </summary>
        public string Text
        {
            get { return XmlElementText.InnerText; }
            set { XmlElementText.InnerText = value; }
        }

        /// <summary>
        /// Time of the last change of the note, stored as UTC.
        /// </summary>
        public DateTime ModifiedDate
        {
            get { return DateUtils.Deserialize(XmlElementModifiedDate.InnerText); }
            set { XmlElementModifiedDate.InnerText = DateUtils.Serialize(value); }
        }

        private XmlElement XmlElementModifiedDate
        {
            get { return Data[AnnotationXmlDocument.DC_NAMESPACE_KEY + ":" + DATE_ELEMENT]; }
        }

        private XmlElement XmlElementText
        {
            get { return Data[TEXT_ELEMENT]; }
        }
    }
}
