/*
 * Holds selection state for groups of entities, plus maps from parent IDs to child IDs. A SortItem
 * carries floor, layer and entity IDs with three selection flags, and counts as selected only when
 * all three flags are set. SortItems gathers such items under one group name and ID; it can set a
 * flag on every item at once and report whether every item has it. DictionarIDs maps a parent ID
 * to its distinct child IDs, and ParentEntityDictionarIDs also keeps a relation name for each
 * parent-child pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ValleLia.Math;

namespace ValleLia.Commands.IFCdirect
{
	public class SortItem
	{
		public String	FloorName;
		public String	LayerName;
		public String	EntityP21ID;
        public Point FloorPoint;
		public Boolean	SelFloor;
		public Boolean	SelEntity;

		//新たなDBレイヤかどうか
		public Boolean	SelLayer;
		//デフォルトチェック
		public Boolean	DefaultUnchecked;

		/// <summary>
		/// The three flags start false, so a new item is not selected until all three are set.
		/// DefaultUnchecked keeps its default of false.
		/// </summary>
		public SortItem()
		{
			SelFloor	= false;
			SelEntity	= false;
			SelLayer	= false;
		}
		/// <summary>
		/// True only when the floor, entity and layer flags are all set; any one false leaves the
		/// item out of SelectCount.
		/// </summary>
		public Boolean IsSelect
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				if(SelFloor ==true && SelEntity==true && SelLayer == true)return true;
				return false;
			}
		}
		
	}
	public class SortItems : System.Collections.IEnumerable
	{
		private List<SortItem> list;

		public String GrpName;
		public String Name;
		public String P21ID;
		public IfcEntity BuildingStorey;

		public SortItems()
		{
			list = new List<SortItem>();
		}
		
		public Int32 Count
		{
			get
			{
				Int32 v = list.Count;
				GC.KeepAlive(this);
				return v;
			}
		}
		/// <summary>
		/// Counts items by IsSelect, so each counted item needs all three flags. For example, three
		/// items where one lacks SelLayer give 2.
		/// </summary>
		public Int32 SelectCount
		{
			get
			{
				Int32 result = 0;
				foreach(SortItem item in list)
					if (item.IsSelect) result++;
				GC.KeepAlive(this);
				return result;
			}
		}
		/// <summary>
		/// Write-only: assigning it sets the flag on every item now in the list, and items added
		/// later keep their own value. SelEntity and SelLayer work the same way.
		/// </summary>
		public Boolean SelFloor
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				foreach(SortItem item in list)
					item.SelFloor = value;
				GC.KeepAlive(this);
			}
		}
		public Boolean SelEntity
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				foreach(SortItem item in list)
					item.SelEntity = value;
				GC.KeepAlive(this);
			}
		}
		public Boolean SelLayer
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				foreach(SortItem item in list)
					item.SelLayer = value;
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// True for an empty list, since no item fails the check; otherwise false at the first item
		/// without the flag. The two getters below work the same way.
		/// </summary>
		public Boolean IsSelectAllFloor
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				foreach(SortItem item in list)
					if(item.SelFloor == false)
					{
						GC.KeepAlive(this);
						return false;
					}
				return true;
			}
		}

		public Boolean IsSelectAllEntity
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				foreach(SortItem item in list)
					if(item.SelEntity == false)
					{
						GC.KeepAlive(this);
						return false;
					}
				return true;
			}
		}

		public Boolean IsSelectAllLayer
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				foreach(SortItem item in list)
					if(item.SelLayer == false)
					{
						GC.KeepAlive(this);
						return false;
					}
				return true;
			}
		}

		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Returns the underlying list's enumerator, so adding items during enumeration makes the
		/// next MoveNext throw.
		/// </summary>
		public virtual IEnumerator GetEnumerator()
		{
			IEnumerator enumerator = list.GetEnumerator();
			GC.KeepAlive(this);
			return enumerator;
		}

		public void Add(SortItem item)
		{
			list.Add(item);
			GC.KeepAlive(this);
		}
	}

	[DefaultMember("Item")]
	public class DictionarIDs : Dictionary<String, ValleLia.Tools.StringCollection>
	{
		/// <summary>
		/// Creates the child collection the first time a parent ID is used, and ignores a child
		/// that is already listed, so each parent holds distinct children.
		/// </summary>
		public void Add(String parentID, String childID)
		{
			ValleLia.Tools.StringCollection items = null;
			if (this.TryGetValue(parentID, out items) == false)
			{
				items = new ValleLia.Tools.StringCollection();
				this.Add(parentID, items);
			}
			if (items.Contains(childID) == false)
			{
				items.Add(childID);
			}
		}
	}

	public class ParentEntityDictionarIDs : DictionarIDs
	{
		private Dictionary<String, String> relationNames;

		public ParentEntityDictionarIDs()
            : base()
		{
			relationNames = new Dictionary<String, String>();
		}
		/// <summary>
		/// Looks the name up under the parent and child IDs joined by '|'; for example, parent 10
		/// and child 20 give the key 10|20. Returns an empty string when the pair has no name.
		/// </summary>
		[IndexerName("RelationName")]
		public String this[String parentID, String childID]
		{
			get
			{
                String name = null;
                if (relationNames.TryGetValue(parentID + "|" + childID, out name) == true)
                {
                    GC.KeepAlive(this);
                    return name;
                }
                return "";
			}
		}

		/// <summary>
		/// Links the pair through the base Add, which skips a duplicate child, and then stores the
		/// name; adding the same pair again replaces its name.
		/// </summary>
		public void Add(String relationName, String parentID, String childID)
		{
            Add(parentID, childID);
            relationNames[parentID + "|" + childID] = relationName;
            GC.KeepAlive(this);
		}
	}
}
