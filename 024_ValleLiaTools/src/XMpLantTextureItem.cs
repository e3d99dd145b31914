/*
 * Base for texture definitions loaded from XML. Load scans the direct child elements, taking the
 * image name from IMG, and a base point plus three axis vectors from the X, Y and Z attributes of
 * Basepoint, XVector, YVector and ZVector. Subclasses override Load, call this first, and then
 * read their own size elements. Element names are matched case-sensitively, unknown ones are
 * ignored, and a repeated element overwrites the earlier value.
 */
using System;
using System.Xml;
namespace ValleLia.Tools
{
	public abstract class XMpLantTextureItem
	{
		public string Image;
		public ValleLia.Math.Point BasePoint;
		public ValleLia.Math.Point XVector;
		public ValleLia.Math.Point YVector;
		public ValleLia.Math.Point ZVector;
		public virtual bool Load(XmlElement xmlElement)
		{
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if(element != null)
				{
					switch(element.Name)
					{
						default:
							break;
						case "IMG":
							this.Image = element.InnerText;
							break;
						case "Basepoint":
							this.BasePoint = new ValleLia.Math.Point(ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("X")), ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("Y")), ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("Z")));
							break;
						case "XVector":
							this.XVector = new ValleLia.Math.Point(ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("X")), ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("Y")), ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("Z")));
							break;
						case "YVector":
							this.YVector = new ValleLia.Math.Point(ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("X")), ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("Y")), ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("Z")));
							break;
						case "ZVector":
							this.ZVector = new ValleLia.Math.Point(ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("X")), ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("Y")), ValleLia.Math.StringConvert.ToDouble(element.GetAttribute("Z")));
							break;
					}
				}
			}
			// Returns true in every case; a missing element leaves its field unchanged.
			return true;
		}
	}
}
