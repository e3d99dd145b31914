/*
 * Holds IFC entity records, each with a numeric ID, type, class and GUID. The list can be copied,
 * compared and searched for a matching record, and it is stored through a SettingsProvider as a
 * count plus indexed keys holding '|'-separated values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ValleLia.Tools {
	[Serializable]
	public class ExternalIfcEntityItem : IComparable	{
		public uint EntityID;
		public string EntityType;
		public string IfcEntityClass;
		public string GUID;

		/// <summary>
		/// Orders by EntityID only, so items with equal IDs compare as 0 even when other fields
		/// differ; an argument that is not an item makes the cast throw an InvalidCastException.
		/// </summary>
		public virtual int CompareTo( object obj ) {
			ExternalIfcEntityItem data = (ExternalIfcEntityItem) obj;
			int ans;
			ans = this.EntityID.CompareTo( data.EntityID );
			return ans;
		}
		public bool IsEqual( ExternalIfcEntityItem source ) {
			if ( this.EntityID != source.EntityID ) 
				return false;
			if ( this.EntityType != source.EntityType ) 
				return false;
			if ( this.IfcEntityClass != source.IfcEntityClass ) 
				return false;
			if ( this.GUID != source.GUID ) 
				return false;
			return true;
		}
	}
	[Serializable, DefaultMember( "Item" )]
	public class ExternalIfcEntityItems : List<ExternalIfcEntityItem> {
		/// <summary>
		/// Copies references, so both lists then share the same item objects; Clone is therefore
		/// shallow too.
		/// </summary>
		public void Copy( ExternalIfcEntityItems source ) {
			this.Clear();
			foreach ( var pair in source) {
				this.Add( pair );
			}
		}
		public ExternalIfcEntityItems Clone() {
			var ans = new ExternalIfcEntityItems();
			ans.Copy( this );
			return ans;
		}
		/// <summary>
		/// The comparison is order-sensitive, so the same items in a different order are unequal.
		/// </summary>
		public bool IsEqual( ExternalIfcEntityItems source ) {
			if ( this.Count != source.Count ) return false;
			for ( int i = 0; i < this.Count; i++ ) {
				if ( this[i].IsEqual( source[i] ) == false ) return false;
			}
			return true;
		}

		/// <summary>
		/// Reads key.ItemCount, then key.Item0, key.Item1 and so on, each as ID|type|class|GUID.
		/// For example, "7|Wall|IfcWall|g1" gives an item with ID 7. Entries with fewer than four
		/// fields are skipped, and a count of 0 leaves the list empty.
		/// </summary>
		public void Load( SettingsProvider settingsProvider, string key ) {
			this.Clear();
			ExternalIfcEntityItem item;
			string[] key1Val;
			int i;
			var count = 0;
			settingsProvider.GetValue( key + ".ItemCount", ref count );
			for ( i = 0; i < count; i++ ) {
				key1Val = settingsProvider.get_String( key + ".Item" + i ).Split( '|' );
				if ( key1Val.Length >= 4 ) {
					item = new ExternalIfcEntityItem();
					item.EntityID = ValleLia.Math.StringConvert.ToUInt32( key1Val[0] );
					item.EntityType = key1Val[1];
					item.IfcEntityClass = key1Val[2];
					item.GUID = key1Val[3];
					this.Add( item );
				}
			}
		}

		/// <summary>
		/// Writes the same layout that Load reads: key.ItemCount first, then key.Item0 onward.
		/// </summary>
		public void Save( SettingsProvider settingsProvider, string key ) {
			int i;
			string key1, value;
			int ct = this.Count;
			settingsProvider.SetValue( key + ".ItemCount", ct );
			for ( i = 0; i < this.Count; i++ ) {
				value = this[i].EntityID.ToString() + "|"
					+ this[i].EntityType + "|"
					+ this[i].IfcEntityClass + "|"
					+ this[i].GUID;
				key1 = key + ".Item" + i;
				settingsProvider.SetValue( key1, value );
			}
		}
		/// <summary>
		/// Works in two passes. When the old item has an IFC class, the first item matching both
		/// GUID and class wins. Otherwise, or when no such item exists, the first item matching
		/// GUID and EntityType is used. newItem is left untouched when the method returns false.
		/// </summary>
		public bool TryGetSameItem( ExternalIfcEntityItem oldItem, ref ExternalIfcEntityItem newItem ) {
			if ( !string.IsNullOrEmpty( oldItem.IfcEntityClass ) ) {
				foreach ( var newtype in this ) {
					if ( ( newtype.GUID == oldItem.GUID ) && ( newtype.IfcEntityClass == oldItem.IfcEntityClass ) ) {
						newItem = newtype;
						return true;
					}
				}
			}
			foreach ( var newtype in this ) {
				if ( ( newtype.GUID == oldItem.GUID ) && ( newtype.EntityType == oldItem.EntityType ) ) {
					newItem = newtype;
					return true;
				}
			}
			return false;
		}
	}
}
