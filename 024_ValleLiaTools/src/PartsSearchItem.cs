/*
 * Describes a single searchable part: its ID, optional name and model, four aggregate-group
 * strings, a property collection, a keyword list and flag bits, all serialized as a data contract.
 * Parent points to the owning folder; the folder sets it, and it is not serialized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;

namespace ValleLia.Tools {
	[DataContract(Name = "Item",
		Namespace = "")]
	public sealed class PartsSearchItem {
		[IgnoreDataMember]
		private PartsSearchFolder parent;
		[DataMember(Name = "ID")]
		private string id;
		[DataMember(Name = "Name",
			EmitDefaultValue = false)]
		private string name;
		[DataMember(Name = "Model",
			EmitDefaultValue = false)]
		private string model;
		/// <summary>
		/// Slot 0 holds the group key and slots 1 to 3 hold the three groups, each exposed through
		/// its own property. The constructor allocates exactly four entries.
		/// </summary>
		[DataMember(Name = "Aggregate")]
		private string[] aggregate;
		[DataMember(Name = "Properties")]
		private PartsSearchProperties properties;
		/// <summary>
		/// Keywords exposes this list directly, so callers edit it in place.
		/// </summary>
		[DataMember(Name = "Keywerds")]
		private List<string> keywords;
		/// <summary>
		/// Uses the same bit layout as the folder flags: bit 0 is user parts, bit 1 is parametric
		/// and bit 31 is hidden. A zero value is not written.
		/// </summary>
		[DataMember(Name = "Flags",
			EmitDefaultValue = false)]
		private uint flags;

		/// <summary>
		/// Rejects a null or empty ID. Name and model start null and are left out of the stream
		/// until they are set.
		/// </summary>
		public PartsSearchItem(string id) {
			if (id == null) throw new ArgumentNullException("id");
			if (id.Length == 0) throw new ArgumentException();
			this.id = id;
			aggregate = new string[4];
			flags = 0;
			properties = new PartsSearchProperties();
			keywords = new List<string>();
		}

		public PartsSearchFolder Parent {
			get { return parent; }
			internal set { parent = value; }
		}
		public string ID {
			get { return id; }
		}
		public string Name {
			get { return name; }
			set { name = value; }
		}
		public string Model {
			get { return model; }
			set { model = value; }
		}
		public string AggregateGroupKey {
			get { return aggregate[0]; }
			set { aggregate[0] = value; }
		}
		public string AggregateGroup1 {
			get { return aggregate[1]; }
			set { aggregate[1] = value; }
		}
		public string AggregateGroup2 {
			get { return aggregate[2]; }
			set { aggregate[2] = value; }
		}
		public string AggregateGroup3 {
			get { return aggregate[3]; }
			set { aggregate[3] = value; }
		}
		public PartsSearchProperties Properties {
			get { return properties; }
		}
		public IList<string> Keywords {
			get { return keywords; }
		}
		public bool IsUserParts {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return GetFlag(1 << 0); }
			[param: MarshalAs(UnmanagedType.U1)]
			set { SetFlag(1 << 0, value); }
		}
		public bool IsParametric {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return GetFlag(1 << 1); }
			[param: MarshalAs(UnmanagedType.U1)]
			set { SetFlag(1 << 1, value); }
		}
		public bool Hidden {
			[return: MarshalAs(UnmanagedType.U1)]
			get { return GetFlag(1u << 31); }
			[param: MarshalAs(UnmanagedType.U1)]
			set { SetFlag(1u << 31, value); }
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool GetFlag(uint mask) {
			return (flags & mask) != 0;
		}
		private void SetFlag(uint mask, [MarshalAs(UnmanagedType.U1)] bool value) {
			if (value) flags |= mask;
			else flags &= ~mask;
		}
	}
}
