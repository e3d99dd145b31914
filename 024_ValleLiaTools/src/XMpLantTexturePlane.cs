/*
 * Reads a flat texture from XML. After the base class loads the image and placement, a second pass
 * over the same children reads XLength and YLength. Missing elements leave the field unchanged (0
 * on a fresh instance), and a base failure stops the load.
 */
using System;
using System.Xml;
namespace ValleLia.Tools
{
	public class XMpLantTexturePlane : XMpLantTextureItem
	{
		public double XLength;
		public double YLength;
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
						case "XLength":
							this.XLength = ValleLia.Math.StringConvert.ToDouble(element.InnerText);
							break;
						case "YLength":
							this.YLength = ValleLia.Math.StringConvert.ToDouble(element.InnerText);
							break;
					}
				}
			}
			return true;
		}
	}
}
