/*
 * Holds OrderedCustomProperties sets keyed by a group and layout name pair, and keeps their
 * insertion order in a parallel list. Add and Copy store deep copies, and GetProperties and
 * GetFirstProperties hand out copies, so callers do not share the stored instances. A lookup that
 * misses falls back through GetRowProperties to a group-wide, name-wide or default entry,
 * whichever was added earliest. Read and Write save and load entries in list order using indexed
 * Key and Value prefixes, and Count reports the list length.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools {
	[Serializable]
	public class DrawingInfoPropertyCollection {
		// Methods
		public DrawingInfoPropertyCollection() {
			// order sets both the order of saved entries and the fallback priority in
			// GetRowProperties, while properties holds the data. Add, Copy, Read and Clear keep
			// the two in step.
			this.order = new List<ExternalDocumentPropertyLayout>();
			this.properties = new Dictionary<ExternalDocumentPropertyLayout, OrderedCustomProperties>();
		}

		public int Count {
			get {
				int result = this.order.Count;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Looks at the first value the dictionary enumerates, which the dictionary does not
		/// promise is the first entry in order. Returns false when the collection is empty.
		/// </summary>
		public bool HasPropertyValues {
			get {
				OrderedCustomProperties firstProperties = this.GetFirstProperties();
				bool result;
				if (firstProperties != null) {
					bool hasValues = firstProperties.Count > 0;
					GC.KeepAlive(this);
					result = hasValues;
				} else {
					GC.KeepAlive(this);
					result = false;
				}
				return result;
			}
		}

		public void Clear() {
			this.order.Clear();
			this.properties.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A pair that is already present is ignored, so the first set added for a layout wins.
		/// prop is copied, so later edits by the caller do not reach the stored set.
		/// </summary>
		public void Add(string groupName, string layoutName, OrderedCustomProperties prop) {
			ExternalDocumentPropertyLayout externalDocumentPropertyLayout = new ExternalDocumentPropertyLayout(groupName, layoutName);
			if (!this.properties.ContainsKey(externalDocumentPropertyLayout)) {
				this.order.Add(externalDocumentPropertyLayout);
				OrderedCustomProperties orderedCustomProperties = new OrderedCustomProperties();
				orderedCustomProperties.Copy(prop);
				this.properties[externalDocumentPropertyLayout] = orderedCustomProperties;
			}
			GC.KeepAlive(this);
		}

		public bool Contains(string groupName, string layoutName) {
			int result;
			if (this.GetRowProperties(new ExternalDocumentPropertyLayout(groupName, layoutName)) == null)
			{
				result = 0;
			} else {
				result = 1;
			}
			return (byte)result != 0;
		}

		/// <summary>
		/// Never returns null: a miss, even after the fallback search, yields a new empty set.
		/// </summary>
		public OrderedCustomProperties GetProperties(ExternalDocumentPropertyLayout info) {
			OrderedCustomProperties rowProperties = this.GetRowProperties(info);
			OrderedCustomProperties result;
			if (rowProperties != null) {
				result = new OrderedCustomProperties();
				result.Copy(rowProperties);
				GC.KeepAlive(this);
			} else {
				GC.KeepAlive(this);
				result = new OrderedCustomProperties();
			}
			return result;
		}

		public OrderedCustomProperties GetFirstProperties() {
			OrderedCustomProperties result;
			using (Dictionary<ExternalDocumentPropertyLayout, OrderedCustomProperties>.ValueCollection.Enumerator enumerator = this.properties.Values.GetEnumerator()) {
				if (enumerator.MoveNext()) {
					OrderedCustomProperties orderedCustomProperties = enumerator.Current;
					result = new OrderedCustomProperties();
					result.Copy(orderedCustomProperties);
					GC.KeepAlive(this);
					return result;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Clears first, then clones every layout key and deep-copies every value from source.
		/// </summary>
		public void Copy(DrawingInfoPropertyCollection source) {
			this.Clear();
			using (List<ExternalDocumentPropertyLayout>.Enumerator enumerator = source.order.GetEnumerator()) {
				if (enumerator.MoveNext()) {
					do {
						ExternalDocumentPropertyLayout externalDocumentPropertyLayout = enumerator.Current;
						this.order.Add(externalDocumentPropertyLayout.Clone());
					}
					while (enumerator.MoveNext());
				}
			}
			using (Dictionary<ExternalDocumentPropertyLayout, OrderedCustomProperties>.Enumerator enumerator2 = source.properties.GetEnumerator()) {
				if (enumerator2.MoveNext()) {
					do {
						KeyValuePair<ExternalDocumentPropertyLayout, OrderedCustomProperties> keyValuePair = enumerator2.Current;
						OrderedCustomProperties value = keyValuePair.Value;
						OrderedCustomProperties orderedCustomProperties = new OrderedCustomProperties();
						orderedCustomProperties.Copy(value);
						this.properties.Add(keyValuePair.Key.Clone(), orderedCustomProperties);
					}
					while (enumerator2.MoveNext());
				}
			}
			GC.KeepAlive(this);
		}

		public DrawingInfoPropertyCollection Clone() {
			DrawingInfoPropertyCollection result = new DrawingInfoPropertyCollection();
			result.Copy(this);
			return result;
		}

		public void Read(DictionaryReader reader, string key) {
			this.Clear();
			int count = 0;
			reader.ReadInt32(key + "Count", ref count);
			for (int index = 0; index < count; index++) {
				// For key "D.", entry 0 reads its layout from "D.Key0.g" and "D.Key0.n" and its
				// set from under the prefix "D.Value0.".
				ExternalDocumentPropertyLayout externalDocumentPropertyLayout = ExternalDocumentPropertyLayout.Read(reader, key + "Key" + index + ".");
				OrderedCustomProperties orderedCustomProperties = new OrderedCustomProperties();
				orderedCustomProperties.Read(reader, key + "Value" + index + ".");
				this.order.Add(externalDocumentPropertyLayout);
				// The indexer assignment lets a repeated layout overwrite the earlier set, while
				// order still receives both copies.
				this.properties[externalDocumentPropertyLayout] = orderedCustomProperties;
			}
			GC.KeepAlive(this);
		}

		public void Write(DictionaryWriter writer, string key) {
			int index = 0;
			using (List<ExternalDocumentPropertyLayout>.Enumerator enumerator = this.order.GetEnumerator()) {
				if (enumerator.MoveNext()) {
					do {
						ExternalDocumentPropertyLayout externalDocumentPropertyLayout = enumerator.Current;
						// Each layout in order must also be present in properties, or the indexer
						// throws KeyNotFoundException.
						externalDocumentPropertyLayout.Write(writer, key + "Key" + index + ".");
						this.properties[externalDocumentPropertyLayout].Write(writer, key + "Value" + index + ".");
						index++;
					}
					while (enumerator.MoveNext());
				}
			}
			writer.WriteInt32(key + "Count", index);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// An exact match wins outright. Otherwise three candidates are tried, (group, ""), ("",
		/// name) and ("", ""), and the one with the lowest position in order is returned; on a tie
		/// the earlier candidate is kept. Example: with order [("",""), ("G","")], a query for
		/// ("G","X") finds the group entry at index 1 and then the default at index 0, so the
		/// default is returned. Null means no candidate exists.
		/// </summary>
		private OrderedCustomProperties GetRowProperties(ExternalDocumentPropertyLayout info) {
			if (this.properties.ContainsKey(info)) {
				OrderedCustomProperties result = this.properties[info];
				GC.KeepAlive(this);
				return result;
			}
			OrderedCustomProperties result2 = null;
			int bestOrder = 2147483647;
			result2 = null;
			string text = "";
			ExternalDocumentPropertyLayout externalDocumentPropertyLayout = new ExternalDocumentPropertyLayout(info.Group, text);
			if (this.properties.ContainsKey(externalDocumentPropertyLayout)) {
				int groupOrder = this.order.IndexOf(externalDocumentPropertyLayout);
				if (groupOrder < 2147483647) {
					bestOrder = groupOrder;
					result2 = this.properties[externalDocumentPropertyLayout];
				}
			}
			ExternalDocumentPropertyLayout externalDocumentPropertyLayout2 = new ExternalDocumentPropertyLayout("", info.Name);
			if (this.properties.ContainsKey(externalDocumentPropertyLayout2)) {
				int nameOrder = this.order.IndexOf(externalDocumentPropertyLayout2);
				if (nameOrder < bestOrder) {
					bestOrder = nameOrder;
					result2 = this.properties[externalDocumentPropertyLayout2];
				}
			}
			ExternalDocumentPropertyLayout externalDocumentPropertyLayout3 = new ExternalDocumentPropertyLayout("", "");
			if (this.properties.ContainsKey(externalDocumentPropertyLayout3)) {
				int defaultOrder = this.order.IndexOf(externalDocumentPropertyLayout3);
				if (defaultOrder < bestOrder) {
					result2 = this.properties[externalDocumentPropertyLayout3];
				}
			}
			GC.KeepAlive(this);
			return result2;
		}
		// Fields
		private List<ExternalDocumentPropertyLayout> order;

	private Dictionary<ExternalDocumentPropertyLayout, OrderedCustomProperties> properties;
	}
}
