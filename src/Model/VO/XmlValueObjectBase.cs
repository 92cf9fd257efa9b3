using System.Xml;

namespace DE.Model.VO
{
    /// <summary>
    /// XmlValueObjectBase class, defines several basic members for an element in Xml document.
    /// </summary>
    public abstract class XmlValueObjectBase : ValueObjectBase
    {
        /// <summary>
        /// Element this object reads and writes. The parameterless constructor leaves it null, and
        /// OwnerDocument then throws.
        /// </summary>
        public XmlElement Data { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        protected XmlValueObjectBase()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">XmlElement corresponding to this object</param>
        protected XmlValueObjectBase(XmlElement data)
        {
            this.Data = data;
        }

        /// <summary>
        /// InitData fills a newly created element; UpdateData rebuilds state from an element that
        /// already exists.
        /// </summary>
        public virtual void InitData()
        {
        }

        public virtual void UpdateData()
        {
        }

        protected XmlDocument OwnerDocument
        {
            get { return Data.OwnerDocument; }
        }
    }
}
