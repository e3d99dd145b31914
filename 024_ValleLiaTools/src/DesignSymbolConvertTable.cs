  /*
   * Maps design symbols to a target sheet ID and revision ID, loaded from the Value elements of an
   * XML file. One Value element can feed three maps: by item key, by reference symbol ID, and by
   * symbol ID plus real-scale flag plus parts ID. A lookup by that combination falls back to the
   * closest parts ID under the same symbol and scale, then to the symbol ID alone. Load adds to
   * the maps without clearing them, and a later entry with the same key replaces the earlier one.
   */
  using System.Runtime.CompilerServices;

  using System;
  using System.Collections.Generic;
  using System.Xml;
  using System.Windows.Forms;
  using ValleLia.Math;
  
  namespace ValleLia.Tools
  {
  	public class DesignSymbolConvertTable
  	{
		/// <summary>
		/// Holds the first two '|'-separated fields of a Value element's text.
		/// </summary>
		public class SheetItem
		{
			public string SheetID;
			public string RevisionID;

			public SheetItem(string sheetID, string revisionID)
			{
				this.SheetID = sheetID;
				this.RevisionID = revisionID;
			}
		}
		/// <summary>
		/// The hash uses only RefSymbolID while Equals compares all three fields, so keys differing
		/// only in scale or parts ID share a bucket and are told apart by Equals.
		/// </summary>
		private class PartsComplexKey
		{
			public string RefSymbolID = null;
			public bool IsRealScale = false;
			public string RefPartsID = null;

			public PartsComplexKey(string refSymbolID, bool isRealScale, string refPartsID)
			{
				this.RefSymbolID = refSymbolID;
				this.IsRealScale = isRealScale;
				this.RefPartsID = refPartsID;
			}
			public override int GetHashCode()
			{
				int Retvalue = this.RefSymbolID.GetHashCode();
				GC.KeepAlive(this);
				return Retvalue;
			}
			public override bool Equals(object obj)
			{
				PartsComplexKey comparObj = obj as PartsComplexKey;
				if (comparObj == null)
				{
					return false;
				}
				if (this.RefSymbolID != comparObj.RefSymbolID)
				{
					GC.KeepAlive(this);
					return false;
				}
				if (this.IsRealScale != comparObj.IsRealScale)
				{
					return false;
				}
				if (this.RefPartsID != comparObj.RefPartsID)
				{
					GC.KeepAlive(this);
					return false;
				}
				return true;
			}
		}
		// records of convert table
		Dictionary<string, SheetItem> sheetIDOfItemKeys;
		Dictionary<string, SheetItem> sheetIDOfRefSymbolIDs;
		/// <summary>
		/// Filled only when both RefSymbolID and RefPartsID are present.
		/// </summary>
		Dictionary<PartsComplexKey, SheetItem> sheetIDOfPartsComplexKeys;

		public DesignSymbolConvertTable()
  		{
			this.sheetIDOfItemKeys = new Dictionary<string, SheetItem>();
			this.sheetIDOfRefSymbolIDs = new Dictionary<string, SheetItem>();
			this.sheetIDOfPartsComplexKeys = new Dictionary<PartsComplexKey, SheetItem>();
		}

		public bool ContainsKey(string itemKey)
		{
			bool Result = this.sheetIDOfItemKeys.ContainsKey(itemKey);
			GC.KeepAlive(this);
			return Result;
		}
		public SheetItem GetSheetIDByItemKey(string itemKey)
		{
			SheetItem Result = null;
			if (this.sheetIDOfItemKeys.TryGetValue(itemKey, out Result))
			{
				GC.KeepAlive(this);
				return Result;
			}
			return null;
		}
		public SheetItem GetSheetIDByRefSymbolID(string refSymbolID)
		{
			SheetItem Result = null;
			if (this.sheetIDOfRefSymbolIDs.TryGetValue(refSymbolID, out Result))
			{
				GC.KeepAlive(this);
				return Result;
			}
			return null;
		}
		public SheetItem GetSheetIDByPartsComplexKey(string refSymbolID, bool isRealScale, string refPartsID)
		{
			SheetItem Result = null;
			PartsComplexKey complexKey = new PartsComplexKey(refSymbolID, isRealScale, refPartsID);
			if (this.sheetIDOfPartsComplexKeys.TryGetValue(complexKey, out Result))
			{
				GC.KeepAlive(this);
				return Result;
			}
			// With no exact match, keys with the same symbol and scale are scored by which PartsID
			// components differ from the requested one.
			List<PartsComplexKey> suitableKeys = new List<PartsComplexKey>();
			foreach (PartsComplexKey key in this.sheetIDOfPartsComplexKeys.Keys)
			{
				if ((key.RefSymbolID == refSymbolID) && (key.IsRealScale == isRealScale))
				{
					suitableKeys.Add(key);
				}
			}
			PartsComplexKey bestKey = null;
			int bestValue = int.MaxValue;
			int value;
			foreach (PartsComplexKey key in suitableKeys)
			{
				PartsID pid1 = new PartsID(refPartsID);
				PartsID pid2 = new PartsID(key.RefPartsID);
				value = 0;
				if (pid1.ItemID != pid2.ItemID)
				{
					value += 1;
				}
				if (pid1.FolderID != pid2.FolderID)
				{
					value += 2;
				}
				if (pid1.SheetID != pid2.SheetID)
				{
					value += 3;
				}
				// The lowest score wins, and ties keep the key met first. Example: differing only
				// in FolderID scores 2 and beats ItemID plus SheetID, which scores 4.
				if ((bestKey == null) || (value < bestValue))
				{
					bestKey = key;
					bestValue = value;
				}
			}
			if ((bestKey != null) &&
				(this.sheetIDOfPartsComplexKeys.TryGetValue(bestKey, out Result)))
			{
				GC.KeepAlive(this);
				return Result;
			}
			// Used when no key shares the symbol and scale; this lookup can also return null.
			return this.GetSheetIDByRefSymbolID(refSymbolID);
		}
  		public bool Load( string fileName )
		{
			XmlElement element;
			string refSymbolID;
			XmlDocument document = Xml.OpenXmlDocument(fileName);
			if (document == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			XmlElement documentElement = document.DocumentElement;
			if (documentElement == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			foreach (XmlNode node in documentElement.ChildNodes)
			{
				element = node as XmlElement;
				if (element == null)
				{
					continue;
				}
				if (element.Name != "Value")
				{
					continue;
				}
				string itemKey = element.GetAttribute("ItemKey");
				refSymbolID = element.GetAttribute("RefSymbolID");
				bool isRealScale = StringConvert.ToBoolean(element.GetAttribute("IsRealScale"));
				string refPartsID = element.GetAttribute("RefPartsID");
				string lineText = element.InnerText;

				if (string.IsNullOrEmpty(lineText))
				{
					continue;
				}
				string[] tripletOfStrings = lineText.Split(new char[] { '|' });
				// Text without '|' is skipped, and fields after the second are ignored. Example:
				// "S1|R2|x" gives SheetID "S1" and RevisionID "R2".
				if (tripletOfStrings.Length <= 1)
				{
					continue;
				}
				// Missing attributes read as empty strings, so a map gets an entry only when its
				// key attributes are present.
				if (!(string.IsNullOrEmpty(itemKey)))
				{
					this.sheetIDOfItemKeys[itemKey] = new SheetItem(tripletOfStrings[0], tripletOfStrings[1]);
				}
				if (!(string.IsNullOrEmpty(refSymbolID)))
				{
					this.sheetIDOfRefSymbolIDs[refSymbolID] = new SheetItem(tripletOfStrings[0], tripletOfStrings[1]);
				}
				if ((!(string.IsNullOrEmpty(refSymbolID))) && (!(string.IsNullOrEmpty(refPartsID))))
				{
					PartsComplexKey complexKey = new PartsComplexKey(refSymbolID, isRealScale, refPartsID);
					this.sheetIDOfPartsComplexKeys[complexKey] = new SheetItem(tripletOfStrings[0], tripletOfStrings[1]);
				}
			}
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Scans only the item-key map's values, looking for a pair where both IDs match.
		/// </summary>
		public bool ContainsConvertedPartsIDAndRevIDForConvert2022JointSymbol(string sheetID, string revisionID)
		{
			// JointSymbolについて変換先が設計図面のみであるので、そのシートID,RevisionIDだけをチェック
			foreach (SheetItem item in this.sheetIDOfItemKeys.Values)
			{
				if ((item.SheetID == sheetID) && (item.RevisionID == revisionID))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
  	}
  }
