/*
 * Maps ID strings to their rank among the PropertyPartsOrder elements directly under an XML file's
 * root, so callers can order parts by that rank; an unknown ID reads as -1.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
	public class PropertyPartsOrder
	{
		private Dictionary<string, int> dictionary;

		public PropertyPartsOrder()
		{
			dictionary = new Dictionary<string, int>();
		}

		public int this[string id]
		{
			get
			{
				int result = 0;
				if(dictionary.TryGetValue(id, out result))
				{
					GC.KeepAlive(this);
					return result;
				}
				return -1;
			}
			set
			{
				dictionary[id] = value;

				GC.KeepAlive(this);
			}
		}

		public bool Load(string fileName)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fileName);

			XmlElement root = document.DocumentElement;
			if(root == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			// Order counts only matching elements, so other children leave no gaps in the ranks. A
			// repeated ID keeps its later position, and entries from earlier loads are not
			// cleared.
			int order = 0;
			foreach(XmlNode childNode in root.ChildNodes)
			{
				XmlElement childElement = childNode as XmlElement;
				if(childElement == null) continue;

				if(childElement.Name == "PropertyPartsOrder")
				{
					string id = childElement.GetAttribute("ID");
					this[id] = order++;
				}
			}

			GC.KeepAlive(this);
			return true;
		}
	}
}
