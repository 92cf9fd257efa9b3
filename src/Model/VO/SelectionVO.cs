/*
 * Wraps an XML fragment element whose start and end attributes and text child hold a selection.
 * InitData adds these three nodes empty, and the properties read and write them on the element the
 * base class holds.
 */
using System.Xml;

namespace DE.Model.VO
{
	public class SelectionVO : XmlValueObjectBase
	{
		public static readonly string NAME					= "fragment";
		private static readonly string START_ATTRIBUTE		= "start";
		private static readonly string END_ATTRIBUTE		= "end";
		
		
		private static readonly string TEXT_ELEMENT			= "text";
		
		public SelectionVO(XmlElement data):base(data)
		{
			
		}
		
		/// <summary>
		/// Attributes and the text child are created through the owning document, since XML nodes
		/// must belong to the document they are added to.
		/// </summary>
		public override void InitData()
		{
			base.InitData();
			
			// ADD REQUIRED STUFF
			XmlAttribute start 	= OwnerDocument.CreateAttribute(START_ATTRIBUTE);
			XmlAttribute end 	= OwnerDocument.CreateAttribute(END_ATTRIBUTE);
			XmlElement text		= OwnerDocument.CreateElement(TEXT_ELEMENT);
			
			Data.Attributes.Append(start);
			Data.Attributes.Append(end);
				
			Data.AppendChild(text);	
			
		}
		public string StartLocation
		{
			get
			{
				return Data.GetAttribute(START_ATTRIBUTE);
			}
			set
			{
				Data.SetAttribute(START_ATTRIBUTE, value);
			}
		}
		public string EndLocation
		{
			get
			{
				return Data.GetAttribute(END_ATTRIBUTE);
			}
			set
			{
				Data.SetAttribute(END_ATTRIBUTE, value);
			}
		}
		public string Text
		{
			get
			{
				// The indexer returns the first child element named text, or null if there is
				// none, which the getter turns into an empty string.
				XmlElement textEl = Data[TEXT_ELEMENT];
				
				if(textEl != null)
				{
					return textEl.InnerText;
				}else{
					return "";	
				}
			}
				
			set
			{
				// Requires the text child that InitData adds; the setter does not create it.
				Data[TEXT_ELEMENT].InnerText = value;
			}
			
		}
		
		
		
	}
}
