/*
 * A list of textures filled from an XML file. Each direct child of the root named Texture becomes
 * a plane or a cylinder according to its Type attribute, and each of these reads its own fields
 * through its Load override.
 */
using System;
using System.Collections.Generic;
using System.Xml;
namespace ValleLia.Tools
{
	public class XMpLantTextureItems : List<XMpLantTextureItem>
	{
		public bool Load(string filename)
		{
			// The list is cleared first, so a failed open or a missing root leaves it empty rather
			// than holding a previous load.
			this.Clear();
			XmlDocument document = Xml.OpenXmlDocument(filename);
			if(document == null)
			{
				return false;
			}
			XmlElement documentElement = document.DocumentElement;
			if(documentElement == null)
			{
				return false;
			}
			foreach(XmlNode node in documentElement.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if(element != null && element.Name == "Texture")
				{
					XMpLantTextureItem item = null;
					// Each Texture element needs a Type attribute; otherwise Attributes["Type"] is
					// null and reading Value throws. Types other than Plane and Cylinder are
					// skipped.
					switch(element.Attributes["Type"].Value)
					{
						case "Plane":
							var plane = new XMpLantTexturePlane();
							plane.Load(element);
							item = plane;
							break;
						case "Cylinder":
							var cylinder = new XMpLantTextureCylinder();
							cylinder.Load(element);
							item = cylinder;
							break;
					}
					// The item is added whatever its Load returned.
					if(item != null)
					{
						this.Add(item);
					}
				}
			}
			return true;
		}
	}
}
