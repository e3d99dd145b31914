/*
 * Holds a set of category/name pairs compared by value, so a pair added twice is stored once and
 * two sets are equal when they hold the same pairs in any order. GetCandidatePropertyIDs maps each
 * pair to the property IDs that PropertyInfos reports for it, renaming zone property IDs along the
 * way.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Linq;
using System;

namespace ValleLia.Tools {
	[System.Reflection.DefaultMember( "Item" )]
	public class CategoryPropertyPair : Tuple<string, string> {
		public CategoryPropertyPair( string category, string name )
			: base( category, name ) {

		}
		/// <summary>
		/// Category and Name are Item1 and Item2, and Tuple's value equality is what lets the set
		/// treat equal pairs as one.
		/// </summary>
		public string Category { get { return Item1; } }
		public string Name { get { return Item2; } }
	}

	public class CategoryPropertyPairSet : HashSet<CategoryPropertyPair>, IEquatable<CategoryPropertyPairSet> {
		public CategoryPropertyPairSet( IEnumerable<CategoryPropertyPair> collection )
			: base( collection ) {
		}

		/// <summary>
		/// Builds a new dictionary keyed by new pairs equal to this set's, and a pair with no IDs
		/// maps to an empty collection. The list GetIDs returns is edited in place before it is
		/// copied. When its first ID starts with "Zone.", each ID with the ZoneProperty prefix is
		/// rewritten, e.g. "Zone.ZoneProperty_Area" becomes "Zone.DependZoneProperty_Area", and
		/// other IDs are left as they are.
		/// </summary>
		public Dictionary<CategoryPropertyPair, StringCollection> GetCandidatePropertyIDs( PropertyInfos infos) {
			var dictionary = new Dictionary<CategoryPropertyPair, StringCollection>();
			foreach ( var categoryPropertyPair in this ) {
				var stringColl = new StringCollection();
				var ids = infos.GetIDs( categoryPropertyPair.Category, categoryPropertyPair.Name );
				if ( ids.Count > 0 ) {
					if ( ids[0].StartsWith( "Zone." ) ) {
						//これだけでは条件分岐として足りないので場当たり的だが完全修飾名ベースでも判定する
						var zonePropertyIdPrefix = "Zone.ZoneProperty_";
						for ( int i = 0; i < ids.Count; i++ ) {
							if ( ids[i].StartsWith( zonePropertyIdPrefix ) ) {
								ids[i] = "Zone.DependZoneProperty_" + ids[i].Substring( zonePropertyIdPrefix.Length );
							}
						}
					}
				}
				stringColl.AddRange( ids );
				var newKey = new CategoryPropertyPair( categoryPropertyPair.Category, categoryPropertyPair.Name );
				dictionary[newKey] = stringColl;
			}
			return dictionary;
		}

		/// <summary>
		/// The hash is built from the members in sorted order, so equal sets hash the same
		/// regardless of iteration order.
		/// </summary>
		public override int GetHashCode() {
			// For example, pairs (B,y) and (A,x) always join to "A.x\nB.y".
			var strs = new List<string>();
			foreach (var pair in this ) {
				strs.Add( string.Format( "{0}.{1}", pair.Category, pair.Name) );
			}
			strs.Sort( StringComparer.Ordinal );
			var ans = String.Join( "\n", strs ).GetHashCode();
			return ans;
		}

		public virtual bool Equals( CategoryPropertyPairSet o ) {
			// Null is never equal; otherwise membership is compared without regard to order.
			return ( ( o != null ) && SetEquals( o ) );
		}

		public override bool Equals( object o ) {
			return Equals( o as CategoryPropertyPairSet );
		}
	}
}
