/*
 * Orders database entities for sorting, either by a text property value or by their position in a
 * key list. When SameIDs is set it decides the order and Keys is ignored; Keys is used only when
 * SameIDs is null. Property values for entities listed in PropertyIDsDict are cached per entity
 * key on first lookup, misses included, so later comparisons skip the scan.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Math;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Entities.General {
	#region DrawingMarkerTargetSorter

	public class DrawingMarkerTargetSorter : IComparer<DbEntity> {
		private EntityKeyDictionary<string> valueDict;
		public EntityKeyDictionary<System.Collections.Specialized.StringCollection> PropertyIDsDict;
		public StringCollection SameIDs;
		public EntityKeys Keys;

		public virtual int Compare(DbEntity entA, DbEntity entB) {
			if (SameIDs != null) {
				string valueA = null;
				bool hasA = this.TryGetParameter(entA, ref valueA);

				string valueB = null;
				bool hasB = this.TryGetParameter(entB, ref valueB);

				if (hasA == hasB) {
					if (hasA) {
						return StringConvert.CompareDivideNumber(valueA, valueB);
					}
					return 0;
				} else {
					// Entities with a value sort before those without: if only A lacks one, sign
					// flips to 1 and A goes after B.
					int sign = -1;
					if (!hasA) {
						sign = -sign;
					}
					return sign;
				}
			} else {
				if (Keys != null) {
					// Entities found in Keys come first, in list order; indices 2 and 5 give -3.
					// Two unfound entities compare equal.
					int indexA = this.Keys.IndexOf(entA.ExternalID, entA.ID);
					int indexB = this.Keys.IndexOf(entB.ExternalID, entB.ID);
					if (indexA >= 0) {
						if (indexB >= 0) {
							return indexA - indexB;
						} else {
							return -1;
						}
					} else {
						if (indexB >= 0) {
							return 1;
						} else {
							return 0;
						}
					}
				} else {
					return 0;
				}
			}
		}

		private bool TryGetParameter(DbEntity ent, ref string value) {
			if (this.valueDict == null) {
				this.valueDict = new EntityKeyDictionary<string>();
			}
			if (!this.valueDict.ContainsKey(ent.ExternalID, ent.ID)) {
				if (!this.PropertyIDsDict.ContainsKey(ent.ExternalID, ent.ID)) {
					return false;
				} else {
					bool has = false;
					// The first SameIDs entry found in the entity's property ID list decides which
					// property text is used.
					foreach (string id in this.SameIDs) {
						if (this.PropertyIDsDict[ent.ExternalID, ent.ID].Contains(id)) {
							has = true;
							this.valueDict[ent.ExternalID, ent.ID] = ent.GetPropertyText(id);
							break;
						}
					}
					if (!has) {
						// A cached null marks the miss, so the SameIDs scan is not repeated for
						// this entity.
						this.valueDict[ent.ExternalID, ent.ID] = null;
					}
				}
			}
			value = this.valueDict[ent.ExternalID, ent.ID];
			return value != null;
		}
	}
	#endregion
}
