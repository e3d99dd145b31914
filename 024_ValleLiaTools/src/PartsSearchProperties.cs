/*
 * Defines a named property with an optional distinct key and a value, and a collection of such
 * properties with shortcut Add overloads that build them.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace ValleLia.Tools {
	[DataContract(Name = "Property",
		Namespace = "")]
	public sealed class PartsSearchProperty {
		[DataMember(Name = "Key",
			EmitDefaultValue = false)]
		private string key;
		[DataMember(Name = "Name")]
		private string name;
		[DataMember(Name = "Value",
			EmitDefaultValue = false)]
		private string value;

		public PartsSearchProperty(string key, string name,
			string value) {
			if (name == null) throw new ArgumentNullException("name");
			if (name.Length == 0) throw new ArgumentException();
			// The key is stored only when it differs from the name, so Key can fall back to the
			// name. For example, ("W", "W", "10") stores no key, and Key returns "W".
			if (key != name) this.key = key;
			this.name = name;
			this.value = value;
		}
		public PartsSearchProperty(string name, string value) {
			if (name == null) throw new ArgumentNullException("name");
			if (name.Length == 0) throw new ArgumentException();
			this.name = name;
			this.value = value;
		}

		public string Key {
			get { if (key != null) return key; else return name; }
		}
		public string Name {
			get { return name; }
		}
		public string Value {
			get { return value; }
		}
	}

	/// <summary>
	/// Marks the indexer inherited from Collection as the default member.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	public sealed class PartsSearchProperties :
		Collection<PartsSearchProperty> {
		public void Add(string key, string name, string value) {
			Add(new PartsSearchProperty(key, name, value));
		}
		public void Add(string name, string value) {
			Add(new PartsSearchProperty(name, value));
		}
	}
}
