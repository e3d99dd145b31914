/*
 * Keeps an ordered list of property names alongside a CustomProperties store in which every value
 * sits under the UnCategorizedKey category. The names list sets order and membership, while the
 * store holds only non-empty values, so a name can exist without a value. Read and Write save and
 * load the name list under NameOrdered entries and pass the values to CustomProperties under a
 * "Properties." prefix.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools {
	[Serializable]
	public class OrderedCustomProperties {
		// Methods
		public OrderedCustomProperties() {
			this.names = new StringCollection();
			this.properties = new CustomProperties();
		}

		/// <summary>
		/// Counts names, not stored values, so a name whose value was cleared still counts.
		/// </summary>
		public int Count {
			get {
				int count = this.names.Count;
				GC.KeepAlive(this);
				return count;
			}
		}

		public StringCollection Names {
			get {
				StringCollection result = this.names.Clone();
				GC.KeepAlive(this);
				return result;
			}
		}

		public bool HasPropertyValues {
			get {
				int result;
				if (this.Count <= 0) {
					result = 0;
				} else {
					result = 1;
				}
				return (byte)result != 0;
			}
		}

		/// <summary>
		/// Empties the existing properties instance by copying from a new, empty one.
		/// </summary>
		public void Clear() {
			this.names.Clear();
			this.properties.Copy(new CustomProperties());
			GC.KeepAlive(this);
		}

		public void Copy(OrderedCustomProperties source) {
			this.names.Copy(source.names);
			this.properties.Copy(source.properties);
			GC.KeepAlive(this);
		}

		public OrderedCustomProperties Clone() {
			OrderedCustomProperties orderedCustomProperties = new OrderedCustomProperties();
			orderedCustomProperties.Copy(this);
			return orderedCustomProperties;
		}

		public void Read(DictionaryReader reader, string key) {
			string text = null;
			this.Clear();
			int count = 0;
			reader.ReadInt32(key + "NameOrderedCount", ref count);
			for (int index = 0; index < count; index++) {
				text = "";
				reader.ReadString(key + "NameOrdered" + index, ref text);
				// Empty and repeated names in the data are dropped, so the loaded list can be
				// shorter than NameOrderedCount.
				if (!string.IsNullOrEmpty(text) && !this.names.Contains(text)) {
					this.names.Add(text);
				}
			}
			this.properties.Read(reader, key + "Properties.");
			GC.KeepAlive(this);
		}

		public void Write(DictionaryWriter writer, string key) {
			int index = 0;
			IEnumerator<string> enumerator = this.names.GetEnumerator();
			try {
				while (enumerator.MoveNext()) {
					string name = enumerator.Current;
					writer.WriteString(key + "NameOrdered" + index, name);
					index++;
				}
			}
			finally {
				if (enumerator != null) {
					enumerator.Dispose();
				}
			}
			writer.WriteInt32(key + "NameOrderedCount", index);
			this.properties.Write(writer, key + "Properties.");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A name that is not yet in the list is appended. A non-empty value is added or overwrites
		/// the old one. An empty or null value removes any stored value but leaves the name in
		/// place.
		/// </summary>
		public void Add(string propertyName, string valueName) {
			if (!this.names.Contains(propertyName)) {
				this.names.Add(propertyName);
			}
			if (!this.properties.Contains("UnCategorizedKey", propertyName)) {
				if (!string.IsNullOrEmpty(valueName)) {
					this.properties.Add("UnCategorizedKey", propertyName, valueName);
				}
			} else if (!string.IsNullOrEmpty(valueName)) {
				this.properties.SetValue("UnCategorizedKey", propertyName, valueName);
			} else {
				this.properties.Remove("UnCategorizedKey", propertyName);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns an empty string both for unknown names and for names with no stored value.
		/// </summary>
		public string GetValue(string propertyName) {
			if (this.names.Contains(propertyName)) {
				string value = this.properties.GetValue("UnCategorizedKey", propertyName);
				GC.KeepAlive(this);
				return value;
			}
			GC.KeepAlive(this);
			return "";
		}

		public bool Contains(string name) {
			bool result = this.names.Contains(name);
			GC.KeepAlive(this);
			return result;
		}

		// Fields
		private StringCollection names;

		private CustomProperties properties;
	}
}
