/*
 * Reads electrical material definitions from XML into read-only objects. ElectricMaterials.Load
 * takes a file path or a root element and passes each Material child to ElectricMaterial.Load.
 * That method reads the Route child and every Joint child through ElectricParts.Load. Each loader
 * returns null instead of throwing when a required attribute or child is missing or empty, and the
 * caller one level up drops that entry, so an invalid material or joint disappears without an
 * error. Every collection is wrapped read-only once, at load time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace ValleLia.Tools
{
	/// <summary>
	/// A name paired with the element's inner text. Instances come only from Load, because the
	/// constructor is private.
	/// </summary>
	public class ElectricParts
	{
		private string name;
		private string guid;

		private ElectricParts()
		{
		}

		public string Name => this.name;

		public string GUID => this.guid;

		public static ElectricParts Load(XmlElement element)
		{
			if (element == null)
			{
				return null;
			}
			// GetAttribute yields an empty string for a missing attribute, so an absent Name and
			// an empty Name are both rejected.
			string nameAttribute = element.GetAttribute("Name");
			if (string.IsNullOrEmpty(nameAttribute))
			{
				return null;
			}
			// InnerText joins all descendant text, so text made only of whitespace still passes
			// this check.
			string innerText = element.InnerText;
			if (string.IsNullOrEmpty(innerText))
			{
				return null;
			}
			ElectricParts electricParts = new ElectricParts();
			electricParts.name = nameAttribute;
			electricParts.guid = innerText;
			return electricParts;
		}
	}

	public class ElectricMaterial
	{
		private string id;
		private string name;
		private ElectricParts route;
		private IList<ElectricParts> joints;
		private bool createPurpose;

		private ElectricMaterial()
		{
		}

		public string ID => this.id;

		public string Name => this.name;

		public ElectricParts Route => this.route;

		public IList<ElectricParts> Joints => this.joints;

		public bool CreatePurpose => this.createPurpose;

		public static ElectricMaterial Load(XmlElement element)
		{
			if (element == null)
			{
				return null;
			}
			string idAttribute = element.GetAttribute("ID");
			if (string.IsNullOrEmpty(idAttribute))
			{
				return null;
			}
			string nameAttribute = element.GetAttribute("Name");
			if (string.IsNullOrEmpty(nameAttribute))
			{
				return null;
			}
			// Route must be a direct child that parses fully. A material without a usable route is
			// dropped entirely, while an unusable joint below is only skipped.
			XmlElement routeElement = element.SelectSingleNode("Route") as XmlElement;
			if (routeElement == null)
			{
				return null;
			}
			ElectricParts routeParts = ElectricParts.Load(routeElement);
			if (routeParts == null)
			{
				return null;
			}
			List<ElectricParts> list = new List<ElectricParts>();
			IEnumerator enumerator = element.SelectNodes("Joint").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement jointElement = enumerator.Current as XmlElement;
					if (jointElement == null)
					{
						continue;
					}
					ElectricParts jointParts = ElectricParts.Load(jointElement);
					if (jointParts != null)
					{
						list.Add(jointParts);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// A missing or unparsable CreatePurpose leaves result false. bool.TryParse accepts
			// true and false in any letter case.
			bool.TryParse(element.GetAttribute("CreatePurpose"), out var result);
			return new ElectricMaterial
			{
				id = idAttribute,
				name = nameAttribute,
				route = routeParts,
				joints = list.AsReadOnly(),
				createPurpose = result
			};
		}
	}

	public class ElectricMaterials : IEnumerable<ElectricMaterial>
	{
		private IList<ElectricMaterial> materials;

		private ElectricMaterials()
		{
		}

		/// <summary>
		/// An index out of range throws from the underlying list.
		/// </summary>
		public ElectricMaterial this[int index]
		{
			get
			{
				ElectricMaterial result = this.materials[index];
				GC.KeepAlive(this);
				return result;
			}
		}

		public int Count
		{
			get
			{
				int result = this.materials.Count;
				GC.KeepAlive(this);
				return result;
			}
		}

		public virtual IEnumerator<ElectricMaterial> GetEnumerator()
		{
			IEnumerator<ElectricMaterial> result = this.materials.GetEnumerator();
			GC.KeepAlive(this);
			return result;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public static ElectricMaterials Load(XmlElement element)
		{
			if (element == null)
			{
				return null;
			}
			List<ElectricMaterial> list = new List<ElectricMaterial>();
			IEnumerator enumerator = element.SelectNodes("Material").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlElement xmlElement = enumerator.Current as XmlElement;
					if (xmlElement == null)
					{
						continue;
					}
					ElectricMaterial electricMaterial = ElectricMaterial.Load(xmlElement);
					if (electricMaterial != null)
					{
						list.Add(electricMaterial);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return new ElectricMaterials
			{
				materials = list.AsReadOnly()
			};
		}

		public static ElectricMaterials Load(string path)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, external DTDs or entities named by the file are not fetched. A
			// missing file or malformed XML still throws from Load.
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(path);
			return ElectricMaterials.Load(xmlDocument.DocumentElement);
		}
	}
}
