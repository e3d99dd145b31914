/*
 * Holds a version string that defaults to "1.0" and can be replaced by Load. Load reads it from
 * the VersionId attribute of a root element named Version, matching both names case-insensitively.
 * Valid accepts only three exact strings. IsHigher and IsLower compare against another version
 * through TryCheckHigherVersion and answer false whenever that check cannot decide.
 */
namespace ValleLia.Shading
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using ValleLia.Math;

	public class BCFVersion
	{
		public string Version;

		public BCFVersion()
		{
			this.Version = "1.0";
		}

		public bool Valid
		{
			get
			{
				return this.Version == "1.0" || this.Version == "2.0" || this.Version == "2.1";
			}
		}

		public bool Ver1
		{
			get
			{
				return this.Version == "1.0";
			}
		}

		public bool IsHigher(string baseVersion, bool isEqual)
		{
			bool isUpper = false;
			if (this.TryCheckHigherVersion(baseVersion, isEqual, out isUpper))
			{
				return isUpper;
			}

			return false;
		}

		public bool IsLower(string baseVersion, bool isEqual)
		{
			bool isUpper = false;
			// Passing !isEqual makes equal versions yield isUpper = !isEqual, which negates back
			// to isEqual. For example, Version "2.0" with base "2.0" and isEqual true returns
			// true, and with base "2.1" gives 2.0 > 2.1 false, so it returns true.
			if (this.TryCheckHigherVersion(baseVersion, !isEqual, out isUpper))
			{
				return !isUpper;
			}

			return false;
		}

		public bool Load(string path)
		{
			XmlDocument document = ValleLia.Tools.Xml.OpenXmlDocument(path);
			if (document == null)
			{
				return false;
			}

			XmlElement root = document.DocumentElement;
			if (root == null)
			{
				return false;
			}

			string rootName = "Version";
			if (string.Compare(root.Name, rootName, true) == 0)
			{
				foreach (XmlAttribute attribute in root.Attributes)
				{
					string name = "VersionId";
					if (string.Compare(attribute.Name, name, true) == 0)
					{
						this.Version = attribute.Value;
						// The first matching attribute wins and is stored as is; Valid decides
						// later whether it is usable.
						return true;
					}
				}
			}

			// A different root name or a missing VersionId leaves Version unchanged.
			return false;
		}

		private bool TryCheckHigherVersion(string baseVersion, bool isEqual, out bool isUpper)
		{
			isUpper = false;
			if (this.Valid && !string.IsNullOrEmpty(baseVersion))
			{
				// An exact string match is settled before any parsing.
				if (this.Version == baseVersion)
				{
					isUpper = isEqual;
					return true;
				}

				double alpha = 0.0;
				double beta = 0.0;
				if (this.TryParse(this.Version, out alpha) && this.TryParse(baseVersion, out beta))
				{
					if (Calc.IsNearValue(alpha, beta))
					{
						isUpper = isEqual;
						return true;
					}

					isUpper = alpha > beta;
					return true;
				}
			}

			return false;
		}

		private bool TryParse(string value, out double version)
		{
			version = 0.0;

			List<object> valueTable = StringConvert.DivideStringToDecimal(value);
			if (valueTable.Count > 0)
			{
				// Only the first piece of the split string counts, and only when it is a double.
				if (valueTable[0].GetType() == typeof(double))
				{
					version = (double)valueTable[0];
					return true;
				}
			}

			return false;
		}
	}
}
