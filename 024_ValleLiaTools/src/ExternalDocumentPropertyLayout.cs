/*
 * Pair of a group name and a layout name used as a dictionary key. Deriving from Tuple gives value
 * equality and hashing over both strings, so a new instance with the same values finds an existing
 * entry. Read and Write store the two parts under key plus "g" and key plus "n".
 */
using System;

namespace ValleLia.Tools {
	[Serializable]
	[System.Reflection.DefaultMember("Item")]
	public class ExternalDocumentPropertyLayout : Tuple<string, string> {
		// Methods
		public ExternalDocumentPropertyLayout(string group, string name) : base(group, name) {
		}

		public string Group {
			get {
				return this.Item1;
			}
		}

		public string Name {
			get {
				return this.Item2;
			}
		}

		public ExternalDocumentPropertyLayout Clone() {
			return new ExternalDocumentPropertyLayout(this.Group, this.Name);
		}

		public static ExternalDocumentPropertyLayout Read(DictionaryReader reader, string key) {
			string text = "";
			reader.ReadString(key + "g", ref text);
			string name = "";
			reader.ReadString(key + "n", ref name);
			return new ExternalDocumentPropertyLayout(text, name);
		}

		public void Write(DictionaryWriter writer, string key) {
			string value = null;
			writer.WriteString(key + "g", this.Group);
			value = "n";
			writer.WriteString(key + value, this.Name);
		}
	}
}
