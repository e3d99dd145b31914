/*
 * Maps numeric IDs to ExternalIfcEntityItems lists and persists the map through a
 * SettingsProvider. Save writes each entry under a positional prefix and Load rebuilds the map
 * from those keys, so the two must agree on key names.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools {
	[Serializable]
	public class ExternalIfcEntitySetting	{
		private Dictionary<uint, ExternalIfcEntityItems> dictionary;
		public ExternalIfcEntitySetting() {
			this.dictionary = new Dictionary<uint, ExternalIfcEntityItems>();
		}
		/// <summary>
		/// The getter throws KeyNotFoundException for an unknown key, whereas Find returns null.
		/// </summary>
		public ExternalIfcEntityItems this[uint key] {
			get {
				return dictionary[key];
			}
			set {
				this.dictionary[key] = value;
			}
		}
		/// <summary>
		/// The copy is shallow: the item lists are shared with the source, so changing one through
		/// either object changes both.
		/// </summary>
		public void Copy( ExternalIfcEntitySetting setting ) {
			this.dictionary.Clear();
			foreach ( uint key in setting.dictionary.Keys ) {
				this.dictionary[key] = setting.dictionary[key];
			}
		}
		public ExternalIfcEntitySetting Clone() {
			var ans = new ExternalIfcEntitySetting();
			ans.Copy( this );
			return ans;
		}
		/// <summary>
		/// The maps are equal when the counts match and every source key is present here with an
		/// equal list.
		/// </summary>
		public bool IsEqual( ExternalIfcEntitySetting setting ) {
			int count = setting.dictionary.Count;
			if ( this.dictionary.Count != count ) return false;
			foreach ( uint key in setting.dictionary.Keys ) {
				if ( this.dictionary.ContainsKey( key ) == false ) return false;
				if ( this.dictionary[key].IsEqual( setting.dictionary[key] ) == false ) return false;
			}
			return true;
		}

		public bool Load( SettingsProvider setting ) {
			// The map is replaced rather than cleared; if an ID appears twice in storage, the last
			// list read is kept.
			this.dictionary = new Dictionary<uint, ExternalIfcEntityItems>();
			int i = 0;
			int ct = 0;
			setting.GetValue( "ExternalIfcEntitySetting.Count", ref ct );
			for ( i = 0; i < ct; i++ ) {
				// The key has no valvavan before ExID, giving for example
				// "ExternalIfcEntitySetting.0ExID", and it must match Save exactly.
				uint id = 0; string key = "ExternalIfcEntitySetting." + i + "ExID";
				setting.GetValue( key, ref id );
				var items = new ExternalIfcEntityItems();
				items.Load( setting, "ExternalIfcEntitySetting." + i );
				this.dictionary[id] = items;
			}
			return true;
		}

		public bool Save( SettingsProvider setting ) {
			// Old keys under the prefix are removed first, so entries left from an earlier, longer
			// save do not survive.
			setting.RemoveStartsWith( "ExternalIfcEntitySetting." );
			var i = 0;
			// Positions follow dictionary enumeration order; for example, the first ID's list goes
			// under ExternalIfcEntitySetting.0.ItemCount and ExternalIfcEntitySetting.0.Item0
			// onward.
			foreach ( var id in dictionary.Keys ) {
				var key = "ExternalIfcEntitySetting." + i + "ExID";
				setting.SetValue( key, (int) id );
				dictionary[id].Save( setting, "ExternalIfcEntitySetting." + i );
				i++;
			}
			// The count is written after the entries and equals the number saved.
			setting.SetValue( "ExternalIfcEntitySetting.Count", i );
			return true;
		}
		public List<uint> GetKeys() {
			var ans = new List<uint>();
			foreach ( uint key in this.dictionary.Keys ) {
				ans.Add( key );
			}
			return ans;
		}
		public bool Contains( uint id ) {
			return this.dictionary.ContainsKey( id );
		}
		public ExternalIfcEntityItems Find( uint id ) {
			if ( this.dictionary.ContainsKey( id ) ) {
				return this.dictionary[id];
			}
			return null;
		}
		public bool Remove( uint id ) {
			return this.dictionary.Remove( id );
		}
		
	}
}
