/*
 * Abstract model behind a layers panel: a tree of folder and layer items whose hiding,
 * expandability and tri-state display and search values are derived from the owning database's
 * HideNoEntity and TextFilter settings. Concrete subclasses supply item lists per division, group
 * or external reference, persist expand state, and apply display or search changes. LayerItem
 * decides its visibility from its entity count and its parent chain. FolderItem aggregates its
 * children through the all-children tests in Items, and UpdateDisplayAndSearch folds child states
 * into the folder's own tri-state values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Drawing
{
	public abstract class LayersPanelDatabase
	{
		public abstract int BackupTarget { get; set; }
		public abstract int BackupDivisionType { get; set; }
		public abstract int BackupDivisionNumber { get; set; }
		public abstract string BackupGroupName { get; set; }
		public abstract uint BackupExternalID { get; set; }

		public TextFilter TextFilter;
		public abstract bool HideNoEntity { get; set; }
		public abstract bool EditingDatabase { get; }

		public abstract class Item
		{
			protected LayersPanelDatabase panelDatabase;
			public FolderItem Parent;
			public uint ID;
			public string Name;
			public int Display;
			public int Search;
			public bool DisableDisplay;
			public bool DisableSearch;

			/// <summary>
			/// Depth is found by walking Parent links. A root item gives 1, a child of a root gives
			/// 2, a grandchild gives 3.
			/// </summary>
			public int Level
			{
				get
				{
					FolderItem item;

					int ret = 1;
					item = this.Parent;
					if (item != null)
						do
						{
							item = item.Parent;
							++ret;
						} while (item != null);

					return ret;
				}
			}

			public Item(LayersPanelDatabase database)
			{
				panelDatabase = database;
			}
			public virtual bool IsLayer
			{
				get
				{
					return false;
				}
			}
			public virtual bool IsFolder
			{
				get
				{
					return false;
				}
			}
			public virtual bool Hide
			{
				get
				{
					return false;
				}
			}
			public virtual bool ExpandableTreeItem
			{
				get
				{
					return false;
				}
			}
			public virtual bool HideByNoEntity
			{
				get
				{
					return false;
				}
			}
			public virtual bool MatchByFilter
			{
				get
				{
					return false;
				}
			}
			/// <summary>
			/// True only when Display is not None and display is not disabled. FolderItem adds
			/// child-based checks on top of this.
			/// </summary>
			public virtual bool IsDisplayEnabled()
			{
				if (Display != (int)TriStateImageList.Index.None && !DisableDisplay)
					return true;
				else
					return false;
			}
			public virtual bool IsSearchEnabled()
			{
				if (Search != (int)TriStateImageList.Index.None && !DisableSearch)
					return true;
				else
					return false;
			}
		}

		public class LayerItem : Item
		{
			public LayerItem(LayersPanelDatabase database)
				: base(database)
			{
			}

			public int PenColor;
			public int EntityCount;

			public override bool IsLayer
			{
				get
				{
					return true;
				}
			}
			/// <summary>
			/// A layer is hidden when the no-entity rule applies to it, when its parent is hidden
			/// (which recurses up the chain), or when its immediate parent is collapsed. A root
			/// layer can only be hidden by the no-entity rule.
			/// </summary>
			public override bool Hide
			{
				get
				{
					if (HideByNoEntity)
						return true;
					else
					{
						FolderItem parent = Parent;

						if (parent != null)
						{
							if (parent.Hide)
								return true;
							else if (!Parent.Expand)
								return true;
						}

						return false;
					}
				}
			}
			/// <summary>
			/// Root layers never count as expandable. A child layer counts only when it survives
			/// the no-entity rule and matches the filter. Items.CanExpand relies on this.
			/// </summary>
			public override bool ExpandableTreeItem
			{
				get
				{
					if (Parent != null)
					{
						if (HideByNoEntity)
							return false;

						return MatchByFilter;
					}

					return false;
				}
			}
			public override bool HideByNoEntity
			{
				get
				{
					// The layer is hidden only when the database option is on and the count is
					// exactly zero.
					if (panelDatabase.HideNoEntity && EntityCount == 0)
						return true;

					return false;
				}
			}
			public override bool MatchByFilter
			{
				get
				{
					// A null filter lets every name match.
					TextFilter textFilter = panelDatabase.TextFilter;
					if (textFilter != null)
						return textFilter.IsMatch(Name);
					else
						return true;
				}
			}
		}

		public class FolderItem : Item
		{
			private Items items;

			/// <summary>
			/// A folder starts with no items.
			/// </summary>
			public FolderItem(LayersPanelDatabase database)
				: base(database)
			{
				items = new Items();
			}
			public bool Expand;

			public Items Items
			{
				get
				{
					return items;
				}
			}
			public override bool IsFolder
			{
				get
				{
					return true;
				}
			}
			/// <summary>
			/// The no-entity rule applies to folders only when BackupDivisionType is 0 or 2; for
			/// other types, empty folders stay visible unless a parent rule hides them. A child
			/// folder with a null or empty Name is always hidden. A root folder is never hidden by
			/// the parent checks.
			/// </summary>
			public override bool Hide
			{
				get
				{
					if (panelDatabase.BackupDivisionType == 0 ||
						panelDatabase.BackupDivisionType == 2)
					{
						if (HideByNoEntity)
							return true;
					}

					FolderItem parent = Parent;

					if (parent != null)
					{
						if (parent.Hide)
							return true;
						if (!Parent.Expand)
							return true;
						if (Name == null)
							return true;
						if (Name.Length == 0)
							return true;
					}

					return false;
				}
			}
			public override bool ExpandableTreeItem
			{
				get
				{
					// Every non-root folder counts as expandable, whatever its contents.
					return Parent != null ? true : false;
				}
			}
			public override bool HideByNoEntity
			{
				get
				{
					// The folder is hidden only if it has items and all of them are hidden by the
					// no-entity rule. An empty folder stays visible.
					if (panelDatabase.HideNoEntity)
						return items.HideByNoEntity();
					else
						return false;
				}
			}
			public override bool MatchByFilter
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// Besides its own flags, a folder reports display disabled when all of its children
			/// are entity-hidden, or when none of the children that survive that rule match the
			/// active filter.
			/// </summary>
			public override bool IsDisplayEnabled()
			{
				if (Display != (int)TriStateImageList.Index.None && !DisableDisplay)
				{
					if (panelDatabase.HideNoEntity)
					{
						if (items.HideByNoEntity())
							return false;
					}

					if (panelDatabase.TextFilter != null)
					{
						if (items.HideByFilter())
							return false;
					}

					return true;
				}
				else
					return false;
			}
			/// <summary>
			/// This applies the same child checks as IsDisplayEnabled, but to the Search flag.
			/// </summary>
			public override bool IsSearchEnabled()
			{
				if (Search != (int)TriStateImageList.Index.None && !DisableSearch)
				{
					if (panelDatabase.HideNoEntity)
					{
						if (items.HideByNoEntity())
							return false;
					}

					if (panelDatabase.TextFilter != null)
					{
						if (items.HideByFilter())
							return false;
					}

					return true;
				}
				else
					return false;
			}

			/// <summary>
			/// Parent is set first so that Level and Hide can see the new folder. The item is not
			/// removed from the Items of any previous parent.
			/// </summary>
			public void Add(Item item)
			{
				item.Parent = this;
				items.Add(item);
			}
			/// <summary>
			/// Both values are reset to None and then merged from the children: the first non-None
			/// value is adopted, and any later differing value turns the result Gray. Example:
			/// child values A, None, A give A, while A and B give Gray. Child folders with ID 0 are
			/// recomputed first so that their merged value is used; other child folders contribute
			/// whatever they already hold.
			/// </summary>
			public void UpdateDisplayAndSearch()
			{
				Display = (int)TriStateImageList.Index.None;
				Search = (int)TriStateImageList.Index.None;

				foreach (Item item in items)
				{
					int d, s;

					if (item.IsFolder && item.ID == 0)
					{
						((FolderItem)item).UpdateDisplayAndSearch();
					}

					d = item.Display;
					if (d != (int)TriStateImageList.Index.None)
					{
						switch (Display)
						{
							case (int)TriStateImageList.Index.None:
								Display = d;
								break;
							default:
								if (Display != d)
									Display = (int)TriStateImageList.Index.Gray;
								break;
						}
					}
					s = item.Search;
					if (s != (int)TriStateImageList.Index.None)
					{
						switch (Search)
						{
							case (int)TriStateImageList.Index.None:
								Search = s;
								break;
							default:
								if (Search != s)
									Search = (int)TriStateImageList.Index.Gray;
								break;
						}
					}
				}
			}
		}

		[DefaultMember("Item")]
		public class Items : List<Item>
		{
			/// <summary>
			/// Returns true if any item is expandable, for example a non-root folder or a matching
			/// child layer.
			/// </summary>
			public bool CanExpand()
			{
				foreach (Item item in this)
				{
					if (item.ExpandableTreeItem)
						return true;
				}

				return false;
			}
			/// <summary>
			/// Returns true only for a non-empty list in which every item is hidden by the
			/// no-entity rule.
			/// </summary>
			public bool HideByNoEntity()
			{
				if (this.Count == 0)
					return false;

				foreach (Item item in this)
				{
					if (!item.HideByNoEntity)
						return false;
				}

				return true;
			}
			/// <summary>
			/// Returns true when no item both survives the no-entity rule and matches the filter.
			/// An empty list returns false. Because folders always match, a single surviving child
			/// folder keeps the parent from being hidden.
			/// </summary>
			public bool HideByFilter()
			{
				if (this.Count == 0)
					return false;

				foreach (Item item in this)
				{
					if (!item.HideByNoEntity)
					{
						if (item.MatchByFilter)
							return false;
					}
				}

				return true;
			}
		}

		public abstract Items GetItemsOfDivision(bool isCurrentLayout, int divisionNumber);
		public abstract Items GetItemsOfAllGroup(bool isCurrentLayout);
		public abstract Items GetItemsOfGroup(bool isCurrentLayout, string groupName);
		public abstract Items GetItemsOfAllExternal(bool isCurrentLayout);
		public abstract Items GetItemsOfExternal(bool isCurrentLayout, uint externalID);

		public abstract void SaveExpandOfDivision(int divisionNumber, string name, bool expand);
		public abstract void SaveExpandOfGroup(string name, bool expand);
		public abstract void SaveExpandOfAllExternal(string name, bool expand);
		public abstract void SaveExpandOfExternal(uint externalID, string name, bool expand);

		public abstract void GetLayerMaskState(bool isCurrentLayout, uint externalID, Dictionary<uint, int> display, Dictionary<uint, int> search);
		public abstract void GetLayerMaskStateOfAllExternal(bool isCurrentLayout, Dictionary<uint, int> display, Dictionary<uint, int> search, Dictionary<uint, int> groupDisplay, Dictionary<uint, int> groupSearch);
		public abstract void ChangeDisplay(bool isCurrentLayout, uint externalID, UInt32Collection layerIDs, bool display);
		public abstract void ChangeDisplayOfAllExternal(bool isCurrentLayout, UInt32Collection externalIDs, UInt32Collection externalGroupIDs, bool display);
		public abstract void ChangeSearch(bool isCurrentLayout, uint externalID, UInt32Collection layerIDs, bool search);
		public abstract void ChangeSearchOfAllExternal(bool isCurrentLayout, UInt32Collection externalIDs, UInt32Collection externalGroupIDs, bool search);

		public abstract StringCollection GetLayerGroups();
		public abstract List<ExternalReferenceSetting.Item> GetExternalItems();

		public abstract UInt32Collection GetLayerIDs(uint externalID);
		public abstract UInt32Collection ExtractLayerIDsByDivision(uint externalID, UInt32Collection layerIDs, int divisionNumber);
		public abstract bool DivisionContainsPartOfLayers(int divisionNumber, UInt32Collection layerIDs);

		public abstract bool IsSelectFromLayersPanelEnabled();
		public abstract void SelectFromLayersPanel();
		public abstract void UpdateSelectedItemsOfLayersPanel();
	}
}
