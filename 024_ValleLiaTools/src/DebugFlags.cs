/*
 * Holds a master enabled switch and named boolean debug flags that are loaded from XML. Load reads
 * each Debug element under the root: its Enabled attribute sets the switch, and its Flag children
 * go in through the indexer. Unknown, null or empty names read as false.
 */
namespace ValleLia.Tools
{
	using System;
	using System.Collections.Generic;
	using System.Xml;

	using ValleLia.Math;

	public class DebugFlags
	{
		private bool enabled;
		private Dictionary<string, bool> dictionary;

		public DebugFlags()
		{
			this.dictionary = new Dictionary<string, bool>();
		}

		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				this.enabled = value;
			}
		}
		/// 
		///  Remarks:
		///   辞書なので,同名登録されると同名のフラグ全てを更新する。未登録の場合,新規登録する
		///   
		public bool get_Flag(string name) { return this[name]; }
		public void set_Flag(string name, bool value) { this[name] = value; }

		/// <summary>
		/// Writes with a null or empty name are ignored, and the indexer is the only way entries
		/// are added.
		/// </summary>
		public bool this[string name]
		{
			get
			{
				if (string.IsNullOrEmpty(name))
				{
					GC.KeepAlive(this);
					return false;
				}
				if (!this.dictionary.ContainsKey(name))
				{
					GC.KeepAlive(this);
					return false;
				}
				bool Retvalue = this.dictionary[name];
				GC.KeepAlive(this);
				return Retvalue;
			}
			set
			{
				if (string.IsNullOrEmpty(name))
				{
					GC.KeepAlive(this);
					return;
				}
				this.dictionary[name] = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Returns the dictionary's live key view, which reflects later changes.
		/// </summary>
		public Dictionary<string, bool>.KeyCollection Flags
		{
			get
			{
				Dictionary<string, bool>.KeyCollection Result = this.dictionary.Keys;
				GC.KeepAlive(this);
				return Result;
			}
		}
		public void Clear()
		{
			this.dictionary.Clear();
			GC.KeepAlive(this);
		}
		public void Remove(string flag)
		{
			this.dictionary.Remove(flag);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Existing flags are not cleared; a later Debug element overrides the switch, and a
		/// repeated flag name keeps its last value.
		/// </summary>
		public bool Load(string filename)
		{
			XmlDocument document = Xml.OpenXmlDocument(filename);
			if (document == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			XmlElement documentElement = document.DocumentElement;
			if (documentElement == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			foreach (XmlNode childNode in documentElement.ChildNodes)
			{
				XmlElement element = childNode as XmlElement;
				if (((element != null) && (element.Name == "Debug")))
				{
					this.enabled = StringConvert.ToBoolean(element.GetAttribute("Enabled"));
					foreach (XmlNode elementNode in element.ChildNodes)
					{
						XmlElement flagElement = elementNode as XmlElement;
						if (flagElement != null)
						{
							if (flagElement.Name == "Flag")
							{
								// A missing Name attribute yields an empty string, which the
								// indexer drops.
								string name = flagElement.GetAttribute("Name");
								this[name] = StringConvert.ToBoolean(flagElement.GetAttribute("Enabled"));
							}

						}
					}
				}
			}
			GC.KeepAlive(this);
			return true;
		}
	}
}
