/*
 * Reads a cylindrical texture from an XML element. The base class fills the image name and
 * placement, then a second pass over the same children picks up Radius and Height from their text.
 * Missing elements leave the field unchanged (0 on a fresh instance), and a base failure stops the
 * load.
 */
using System;
using System.Xml;
namespace ValleLia.Tools
{
	public class XMpLantTextureCylinder : XMpLantTextureItem
	{
		public double Radius;
		public double Height;
		public override bool Load(XmlElement xmlElement)
		{
			if(!base.Load(xmlElement))
			{
				return false;
			}
			foreach(XmlNode node in xmlElement.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if(element != null)
				{
					switch(element.Name)
					{
						case "Radius":
							this.Radius = ValleLia.Math.StringConvert.ToDouble(element.InnerText);
							break;
						case "Height":
							this.Height = ValleLia.Math.StringConvert.ToDouble(element.InnerText);
							break;
					}
				}
			}
			return true;
		}
	}
}
