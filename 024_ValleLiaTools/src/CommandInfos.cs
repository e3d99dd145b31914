/*
 * Reads command descriptions from XML into a dictionary keyed by command ID. The XML has a root
 * whose Category children hold CommandInfo elements. Load walks that tree and hands each
 * CommandInfo element to Create. Create marks a command Disabled when its Options do not match the
 * supplied application options. Save writes the dictionary back in the same shape, but only after
 * a Load that captured the raw Options strings into xmlOptions. Translation rewrites names in
 * place from a word map and reports untranslated texts. Compair lists ID differences between two
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml;

using ValleLia.Math;


namespace ValleLia.Tools
{
	#region Class CommandInfo
	/// <summary>
	/// Plain record that CommandInfos.Create fills from one CommandInfo XML element and
	/// CommandInfos.Save writes back.
	/// </summary>
	public class CommandInfo
	{
		#region Public Fields
		/// <summary>
		/// 公開メソッドに与えられるID。
		/// </summary>
		public string ID;

		/// <summary>
		/// カテゴリー名。
		/// </summary>
		public string Category;

		/// <summary>
		/// コマンド名。
		/// </summary>
		public string Name;

		/// <summary>
		/// 説明。
		/// </summary>
		public string Explanation;

		/// <summary>
		/// Set to the command ID when the element has no HelpTopic child. Save leaves it out when
		/// it equals the ID, so a round trip restores it.
		/// </summary>
		public string HelpTopic;

		/// <summary>
		/// 最近使用したコマンドで使われるコマンド名。
		/// </summary>
		public string Recent;

		/// <summary>
		/// ライブラリアイコンを登録する。
		/// </summary>
		public bool Library;

		/// <summary>
		/// ショートカットキー。
		/// </summary>
		public bool ShortcutKey;

		/// <summary>
		/// True only when the Flags attribute contains the exact entry "ContextMenu" and the
		/// command was not disabled by its Options.
		/// </summary>
		public bool ContextMenu;


		/// <summary>
		/// Read from a child element's text through StringConvert.ToBoolean. Save writes that
		/// child, with text "true", only when this is set.
		/// </summary>
		public bool DisableExternalProperty;
		/// <summary>
		/// オプションによって使用できなくなるか？
		/// </summary>
		public bool Disabled;
		#endregion
	}
	#endregion


	#region CommandInfos
	/// <summary>
	/// Collection of CommandInfo entries loaded from XML, keyed by ID.
	/// </summary>
	public class CommandInfos
	{
		/// <summary>
		/// Keyed by CommandInfo.ID. A later element or a later Load with the same ID replaces the
		/// earlier entry, and Load never clears existing entries.
		/// </summary>
		private Dictionary<string, CommandInfo> dictionary;
		/// <summary>
		/// Null until a Load call passes getXmlOptions true. It then maps an ID to that command's
		/// raw, non-empty Options attribute, and Save refuses to run while it is null.
		/// </summary>
		private Dictionary<string, string> xmlOptions;




		public CommandInfos()
		{
			dictionary = new Dictionary<string, CommandInfo>();
		}




		public Dictionary<string, CommandInfo>.KeyCollection Keys
		{
			get
			{
				Dictionary<string, CommandInfo>.KeyCollection keys = dictionary.Keys;
				GC.KeepAlive(this);
				return keys;
			}
		}
		public Dictionary<string, CommandInfo>.ValueCollection Values
		{
			get
			{
				Dictionary<string, CommandInfo>.ValueCollection values = dictionary.Values;
				GC.KeepAlive(this);
				return values;
			}
		}




		/// <summary>
		/// A null or empty id returns null instead of throwing, and an unknown id also returns
		/// null.
		/// </summary>
		public CommandInfo this[string id]
		{
			get
			{
				CommandInfo commandInfo = null;
				if (string.IsNullOrEmpty(id))
				{
					GC.KeepAlive(this);
					return null;
				}
				if (!dictionary.TryGetValue(id, out commandInfo))
				{
					commandInfo = null;
				}

				GC.KeepAlive(this);
				return commandInfo;
			}
		}




		/// <summary>
		/// The id goes straight to Dictionary.ContainsKey, so a null id throws
		/// ArgumentNullException rather than returning false as the indexer does.
		/// </summary>
		public bool Contains(string id)
		{
			bool containsKey = dictionary.ContainsKey(id);
			GC.KeepAlive(this);
			return containsKey;
		}
		/// <summary>
		/// Returns false when the document has no root element, while malformed XML throws from
		/// XmlDocument.Load. Only root children named Category are read, and within them only
		/// children named CommandInfo; other nodes are skipped. Passing getXmlOptions true replaces
		/// xmlOptions with an empty map before reading, so Save sees only options from this load.
		/// Passing false leaves any earlier map in place.
		/// </summary>
		public bool Load(Stream stream, StringCollection appOptions, bool getXmlOptions)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(stream);
			XmlElement documentElement = xmlDocument.DocumentElement;
			if (documentElement == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (getXmlOptions)
			{
				xmlOptions = new Dictionary<string, string>();
			}


			foreach (XmlNode childNode in documentElement.ChildNodes)
			{
				XmlElement xmlElement = childNode as XmlElement;
				if (xmlElement == null)
				{
					continue;
				}


				const string category = "Category";
				if (xmlElement.Name != category)
				{
					continue;
				}
				string attribute = xmlElement.GetAttribute("Name");

				foreach (XmlNode childNode2 in xmlElement.ChildNodes)
				{
					XmlElement xmlElement2 = childNode2 as XmlElement;
					if (xmlElement2 == null)
					{
						continue;
					}


					const string commandInfo = "CommandInfo";
					if (xmlElement2.Name != commandInfo)
					{
						continue;
					}

					CommandInfo commandInfo2 = Create(xmlElement2, attribute, appOptions);
					if (commandInfo2 == null)
					{
						continue;
					}

					dictionary[commandInfo2.ID] = commandInfo2;
				}
			}

			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Never captures Options strings, so a later Save succeeds only if an earlier load did.
		/// </summary>
		public bool Load(Stream stream, StringCollection appOptions)
		{
			return Load(stream, appOptions, false);
		}
		/// <summary>System.Collections.Specialized の文字列の集まりで渡すとき（Application.Info.GetOptions）</summary>
		public bool Load(string fileName, System.Collections.Specialized.StringCollection appOptions)
		{
			// Builds a copy that drops null entries and repeats. A null appOptions yields an empty
			// collection.
			StringCollection options = new StringCollection();
			if (appOptions != null)
			{
				foreach (string option in appOptions)
				{
					if (option != null && !options.Contains(option)) options.Add(option);
				}
			}
			return Load(fileName, options);
		}

		/// <summary>
		/// The stream is disposed once parsing finishes, and errors from File.OpenRead propagate to
		/// the caller.
		/// </summary>
		public bool Load(string fileName, StringCollection appOptions)
		{
			using (FileStream stream = File.OpenRead(fileName))
			{
				return Load(stream, appOptions, false);
			}
		}
		/// <summary>
		/// Returns false without writing when no Load captured options, or when
		/// Xml.CreateXmlDocument gives no document or no root. The output starts with one
		/// placeholder CommandInfo element that has an empty ID. Its Name is the translation of the
		/// fixed key from words, or the key wrapped in "++" when words lacks it.
		/// </summary>
		public bool Save(string fileName, Dictionary<string, string> words)
		{
			string text = null;
			XmlElement xmlElement = null;
			if (xmlOptions == null)
			{
				return false;
			}
			XmlDocument xmlDocument = Xml.CreateXmlDocument();
			if (xmlDocument == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			XmlElement documentElement = xmlDocument.DocumentElement;
			if (documentElement == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			const string element1 = nameof(CommandInfo);
			XmlElement xmlElement2 = xmlDocument.CreateElement(element1, documentElement.NamespaceURI);
			if (xmlElement2 != null)
			{
				documentElement.AppendChild(xmlElement2);
				const string key = "※これは、データグリッド表示でNameとIDを前に持ってくるためにダミーで追加している";
				if (!words.TryGetValue(key, out text))
				{
					const string plusplus = "++";
					text = plusplus + key + plusplus;
				}
				xmlElement2.SetAttribute("Name", text);
				xmlElement2.SetAttribute("ID", "");
			}

			// Maps each category name to its Category element, so commands that share a category
			// are grouped under one element created when that category is first met.
			Dictionary<string, XmlElement> dictionary = new Dictionary<string, XmlElement>();
			foreach (string key in this.dictionary.Keys)
			{
				CommandInfo commandInfo = this.dictionary[key];
				xmlElement = null;
				if (!dictionary.TryGetValue(commandInfo.Category, out xmlElement))
				{
					const string element2 = "Category";
					xmlElement = xmlDocument.CreateElement(element2, documentElement.NamespaceURI);
					if (xmlElement == null)
					{
						continue;
					}
					documentElement.AppendChild(xmlElement);
					xmlElement.SetAttribute("Name", commandInfo.Category);
					dictionary[commandInfo.Category] = xmlElement;
				}

				if (xmlElement != null)
				{
					const string commandInfoName = "CommandInfo";
					XmlElement xmlElement3 = xmlDocument.CreateElement(commandInfoName, xmlElement.NamespaceURI);
					if (xmlElement3 != null)
					{
						xmlElement.AppendChild(xmlElement3);
						xmlElement3.SetAttribute("Name", commandInfo.Name);
						xmlElement3.SetAttribute("ID", commandInfo.ID);
						// Flags are joined with commas in the fixed order Recent, Library,
						// ShortcutKey, ContextMenu. Recent counts whenever the Recent field is
						// non-null. A command with Recent set and ContextMenu true gets
						// "Recent,ContextMenu", and the attribute is left out when no flag
						// applies.
						string flags = "";
						if (commandInfo.Recent != null)
						{
							flags += "Recent";
						}
						if (commandInfo.Library)
						{
							if (!string.IsNullOrEmpty(flags))
							{
								flags += ",";
							}
							flags += "Library";
						}
						if (commandInfo.ShortcutKey)
						{
							if (!string.IsNullOrEmpty(flags))
							{
								flags += ",";
							}
							flags += "ShortcutKey";
						}
						if (commandInfo.ContextMenu)
						{
							if (!string.IsNullOrEmpty(flags))
							{
								flags += ",";
							}
							flags += "ContextMenu";
						}
						if (!string.IsNullOrEmpty(flags))
						{
							xmlElement3.SetAttribute("Flags", flags);
						}


						string options = null;
						// Writes back the Options string captured by Load verbatim. Commands whose
						// Options attribute was empty or absent have no entry and get no
						// attribute.
						if (xmlOptions.TryGetValue(commandInfo.ID, out options))
						{
							xmlElement3.SetAttribute("Options", options);
						}

						if (!string.IsNullOrEmpty(commandInfo.Explanation))
						{
							const string element3 = "Explanation";
							XmlElement xmlElement4 = xmlDocument.CreateElement(element3, xmlElement3.NamespaceURI);
							if (xmlElement4 != null)
							{
								// Escapes real newlines as a backslash followed by n, the reverse
								// of the unescaping Create applies when reading Explanation.
								xmlElement4.InnerText = commandInfo.Explanation.Replace("\n", "\\n");
								xmlElement3.AppendChild(xmlElement4);
							}
						}
						// Recent is omitted when it equals the ID, because Create sets Recent to
						// the ID when the Recent flag is present but the child is missing. The
						// Recent flag written above then restores it on the next load.
						if (!string.IsNullOrEmpty(commandInfo.Recent) && commandInfo.Recent != commandInfo.ID)
						{
							const string element4 = "Recent";
							XmlElement xmlElement5 = xmlDocument.CreateElement(element4, xmlElement3.NamespaceURI);
							if (xmlElement5 != null)
							{
								xmlElement5.InnerText = commandInfo.Recent;
								xmlElement3.AppendChild(xmlElement5);
							}
						}
						if (!string.IsNullOrEmpty(commandInfo.HelpTopic) && commandInfo.HelpTopic != commandInfo.ID)
						{
							const string element4 = "HelpTopic";
							XmlElement xmlElement6 = xmlDocument.CreateElement(element4, xmlElement3.NamespaceURI);
							if (xmlElement6 != null)
							{
								xmlElement6.InnerText = commandInfo.HelpTopic;
								xmlElement3.AppendChild(xmlElement6);
							}
						}
						if (commandInfo.DisableExternalProperty)
						{
							const string element5 = "DisableExternalProperty";
							XmlElement xmlElement7 = xmlDocument.CreateElement(element5, xmlElement3.NamespaceURI);
							if (xmlElement7 != null)
							{
								xmlElement7.InnerText = "true";
								xmlElement3.AppendChild(xmlElement7);
							}
						}
					}
				}
			}
			// XmlDocument.Save overwrites any existing file at fileName.
			xmlDocument.Save(fileName);

			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Changes entries in place. Category and Name, plus Explanation when it is non-empty, are
		/// replaced by their entry in words. A text without an entry is wrapped in "++" and added
		/// once to the returned collection. For example, a Name "Open" missing from words becomes
		/// "++Open++", and "Open" is returned.
		/// </summary>
		public StringCollection Translation(Dictionary<string, string> words)
		{
			string text = null;
			StringCollection stringCollection = new StringCollection();
			foreach (string key in dictionary.Keys)
			{
				CommandInfo commandInfo = dictionary[key];
				text = null;
				if (!words.TryGetValue(commandInfo.Category, out text))
				{
					if (!stringCollection.Contains(commandInfo.Category))
					{
						stringCollection.Add(commandInfo.Category);
					}


					const string plusplus = "++";
					text = plusplus + commandInfo.Category + plusplus;
				}
				commandInfo.Category = text;


				string translatedName = null;
				if (!words.TryGetValue(commandInfo.Name, out translatedName))
				{
					if (!stringCollection.Contains(commandInfo.Name))
					{
						stringCollection.Add(commandInfo.Name);
					}


					const string plusplus = "++";
					translatedName = plusplus + commandInfo.Name + plusplus;
				}
				commandInfo.Name = translatedName;


				if (!string.IsNullOrEmpty(commandInfo.Explanation))
				{
					string translatedExplanation = null;
					if (!words.TryGetValue(commandInfo.Explanation, out translatedExplanation))
					{
						if (!stringCollection.Contains(commandInfo.Explanation))
						{
							stringCollection.Add(commandInfo.Explanation);
						}


						const string plusplus = "++";
						translatedExplanation = plusplus + commandInfo.Explanation + plusplus;
					}
					commandInfo.Explanation = translatedExplanation;
				}
			}

			GC.KeepAlive(this);
			return stringCollection;
		}
		/// <summary>
		/// Appends to noContains the IDs present here but not in infos, and to extra the IDs
		/// present in infos but not here. Neither list is cleared first.
		/// </summary>
		public void Compair(CommandInfos infos, List<string> noContains, List<string> extra)
		{
			Dictionary<string, CommandInfo>.KeyCollection keys = dictionary.Keys;
			GC.KeepAlive(this);
			foreach (string item in keys)
			{
				bool containsKey = infos.dictionary.ContainsKey(item);
				GC.KeepAlive(infos);
				if (!containsKey)
				{
					noContains.Add(item);
				}
			}


			Dictionary<string, CommandInfo>.KeyCollection keys2 = infos.dictionary.Keys;
			GC.KeepAlive(infos);
			foreach (string item2 in keys2)
			{
				bool containsKey2 = dictionary.ContainsKey(item2);
				GC.KeepAlive(this);
				if (!containsKey2)
				{
					extra.Add(item2);
				}
			}

			GC.KeepAlive(this);
		}
		/// <summary>
		/// Returns null for an element with no ID or an empty ID, and Load skips such elements. All
		/// flags start false and Explanation starts empty before the attributes and children are
		/// read.
		/// </summary>
		private CommandInfo Create(XmlElement xmlElement, string categoryName, StringCollection appOptions)
		{
			string text = xmlElement.GetAttribute("ID");
			if (string.IsNullOrEmpty(text))
			{
				GC.KeepAlive(this);
				return null;
			}
			CommandInfo commandInfo = new CommandInfo();
			commandInfo.ID = text;
			commandInfo.Category = categoryName;
			commandInfo.Name = xmlElement.GetAttribute("Name");
			commandInfo.Explanation = string.Empty;
			commandInfo.DisableExternalProperty = false;
			bool hasRecentFlag = false;
			commandInfo.Library = false;
			commandInfo.ShortcutKey = false;
			commandInfo.ContextMenu = false;

			// GetAttribute returns an empty string for a missing attribute, and splitting "" gives
			// one empty entry that is skipped. An entry "!x" disables the command when appOptions
			// contains x, and a plain entry x disables it when appOptions lacks x. Any single
			// failing entry is enough: "Pro,!Trial" with options {Pro, Trial} is disabled by
			// "!Trial".
			string attribute = xmlElement.GetAttribute("Options");
			if (attribute != null)
			{
				string[] array = attribute.Split(',');
				for (int i = 0; i < array.Length; i++)
				{
					string option = array[i];
					if (!string.IsNullOrEmpty(option))
					{
						if (option.StartsWith("!"))
						{
							if (appOptions.Contains(option.Remove(0, 1)))
							{
								commandInfo.Disabled = true;
							}
						}
						else if (!appOptions.Contains(option))
						{
							commandInfo.Disabled = true;
						}
					}
				}

				// The raw attribute is recorded only when Load asked for it, and only when it is
				// non-empty.
				if (xmlOptions != null && !string.IsNullOrEmpty(attribute))
				{
					xmlOptions[text] = attribute;
				}
			}

			// A disabled command keeps Library, ShortcutKey and ContextMenu false and Recent null,
			// because its Flags are never read. Matching is exact and case-sensitive, so an entry
			// with a space, such as " Library", sets nothing.
			if (!commandInfo.Disabled)
			{
				string attribute2 = xmlElement.GetAttribute("Flags");
				if (attribute2 != null)
				{
					char[] separator = new char[] { ',' };
					string[] flagNames = attribute2.Split(separator);
					for (int flagIndex = 0; flagIndex < flagNames.Length; flagIndex++)
					{
						string a = flagNames[flagIndex];
						if (a == "Recent")
						{
							hasRecentFlag = true;
						}
						else if (a == "Library")
						{
							commandInfo.Library = true;
						}
						else if (a == "ShortcutKey")
						{
							commandInfo.ShortcutKey = true;
						}
						else if (a == "ContextMenu")
						{
							commandInfo.ContextMenu = true;
						}
					}
				}
			}

			// The indexer returns the first child element named Explanation, or null when there is
			// none.
			XmlElement xmlElement2 = xmlElement[nameof(commandInfo.Explanation)];
			if (xmlElement2 != null)
			{
				const string newLine = "\n";

				const string escapedNewLine = "\\n";
				commandInfo.Explanation = xmlElement2.InnerText.Replace(escapedNewLine, newLine);
			}


			xmlElement2 = xmlElement[nameof(commandInfo.HelpTopic)];
			if (xmlElement2 != null)
			{
				commandInfo.HelpTopic = xmlElement2.InnerText;
			}
			else
			{
				commandInfo.HelpTopic = text;
			}

			xmlElement2 = xmlElement[nameof(commandInfo.DisableExternalProperty)];
			if (xmlElement2 != null)
			{
				commandInfo.DisableExternalProperty = StringConvert.ToBoolean(xmlElement2.InnerText);
			}


			// Recent takes the Recent child's text, falls back to the ID when that child is
			// missing, and stays null without the Recent flag.
			if (hasRecentFlag)
			{
				xmlElement2 = xmlElement[nameof(commandInfo.Recent)];
				if (xmlElement2 != null)
				{
					commandInfo.Recent = xmlElement2.InnerText;
				}
				else
				{
					commandInfo.Recent = text;
				}
			}
			else
			{
				commandInfo.Recent = null;
			}

			GC.KeepAlive(this);
			return commandInfo;
		}
	}
	#endregion
}
