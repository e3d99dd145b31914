/*
 * Holds one import's parsed items in six CEQItems groups: pipe, duct, electric, architecture,
 * machine and diffuser. Each group points back to this object through File. Passes over a group
 * rewrite the connection graph: SetConnectItems links each item's connect points to partners, and
 * CheckUnionItem, ConvertDuctItems, SetCollarConnectItems and SetSeparatorPoint merge, split or
 * clone items while keeping NextItem links mutual on both sides. LoadParts and the purpose list
 * supply per-BE-code lookups, and LoadParts must have run before TryGetParts because the parts
 * dictionaries stay null until then. IsSuccessCreateItem then reports, per block name, whether an
 * item produced entities and which layer name applies otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System.Xml;
using System.IO;
using ValleLia.Shading;

namespace ValleLia.Entities.FacilityItems
{
	public class CEQImportFile
	{
		public string DrawSize;
		public double DrawScale;
		public double Version;
		public double PsetVersion;
		public string Comment;
		public List<Facility.Purpose> Purposes;
		public DbEntities PartsSubSets;
		public UInt32Collection NewPartsSubSetIDs;
		public string VenderCode;
		public string VenderVersion;
		public string LayerGrpName;
		public Dictionary<string, uint> LayerCEQIDs;
		public Dictionary<string, string> IfcLayerNameExist;
		public string BaseFloorName;
		public Dictionary<string, int> RelationNos;
		public CEQItems PipeItems;
		public CEQItems DuctItems;
		public CEQItems ElectricItems;
		public CEQItems ArchitectureItems;
		public CEQItems MachineItems;
		public CEQItems DiffuserItems;
		/// <summary>
		/// Node IDs listed here make IsSuccessCreateItem and IsSuccessCreateConvertItems report
		/// failure for any item whose Facility.Node carries one of them, even when the node exists.
		/// </summary>
		public UInt32Collection NotChangeDXFIDs;
		public double SingleSizePipe;
		public double SingleSizeRefrigerantGas;
		public double SingleSizeRefrigerantLiquid;
		public double SingleSizeDuctW;
		public double SingleSizeDuctH;
		public double SingleSizeDuctD;
		public PaintFlags PaintPipe;
		public PaintFlags PaintDuct;
		public PaintFlags PaintDiffuser;
		public PaintFlags PaintElectric;
		public PaintFlags PaintArchitecturePillar;
		public PaintFlags PaintArchitectureBeam;
		public PaintFlags PaintArchitectureWall;
		public PaintFlags PaintArchitectureFloor;
		public PaintFlags PaintArchitectureCeiling;
		public PaintFlags PaintArchitectureRoof;
		public PaintFlags PaintArchitectureFooting;
		public PaintFlags PaintArchitectureSleeve;
		public PaintFlags PaintMachine;
		public Point BasePoint;
		public Matrix BasePointMatrix;
		public bool IsSetBasePointMatrix;
		/// <summary>
		/// 伝票ごとに取り込み用のレイヤーを登録するか（建築の伝票も設備と同じく登録する。既定は true）
		/// </summary>
		public bool IsSetImportLayer = true;
		/// <summary>
		/// When set, IsSuccessCreateItem counts items flagged IsOther as created without checking
		/// their nodes.
		/// </summary>
		public bool IsIfcLoad;
		public bool IsLayerPurpose;
		/// <summary>
		/// When set, CEQImport_CreatePartsChainedItem splits each port line on '|' and may use the
		/// second part as a size category; FlexibleDivItem also copies Purpose and PartsSubSet onto
		/// the pieces it creates.
		/// </summary>
		public bool IsRevitLoad;
		public bool IsInfiPointsLoad;
		public bool IsInfiPointsLoadForIFC;
		public bool IsFromFilderLoad;
		public bool FlagLoadUsingPsetName;
		public short InfiPointsPipeColorNo;
		public short InfiPointsEtcColorNo;
		public short InfiPointsArchColorNo;
		/// <summary>
		/// Parts tables keyed by BE code, one per item type, filled by LoadParts from the PIPE,
		/// DUCT, ELECTRIC and DIFFUSER groups of the XML file; they are null until LoadParts has
		/// run at least once.
		/// </summary>
		Dictionary<string, CEQPartsList> partsPipe;
		Dictionary<string, CEQPartsList> partsDuct;
		Dictionary<string, CEQPartsList> partsElectric;
		Dictionary<string, CEQPartsList> partsDiffuser;
		/// <summary>
		/// Backing field of SpotPartsTreeLanguage; LoadParts reads it to choose the language form
		/// of GUID parts IDs.
		/// </summary>
		SpotPartsTreeLanguage spotPartsTreeLanguage;
		/// <summary>
		/// Starts as the application-wide list and is replaced only by a successful
		/// LoadPurposeList; GetCEQPurpose scans it in order.
		/// </summary>
		CEQPurposeList ceqPurposeList;

		/// <summary>
		/// Each group gets File set to this instance, so code holding only a CEQItems, such as
		/// items.File.TryGetParts in CheckUnionItem, can reach the parts tables. The language goes
		/// through the property setter so that the enabled-pack check is applied even to the
		/// default.
		/// </summary>
		public CEQImportFile()
		{
			this.PipeItems = new CEQItems();
			this.PipeItems.File = this;
			this.DuctItems = new CEQItems();
			this.DuctItems.File = this;
			this.ElectricItems = new CEQItems();
			this.ElectricItems.File = this;
			this.ArchitectureItems = new CEQItems();
			this.ArchitectureItems.File = this;
			this.MachineItems = new CEQItems();
			this.MachineItems.File = this;
			this.DiffuserItems = new CEQItems();
			this.DiffuserItems.File = this;
			this.SpotPartsTreeLanguage = Application.SpotPartsTreeDefaultLanguage;
			this.NewPartsSubSetIDs = new UInt32Collection();
			this.NotChangeDXFIDs = new UInt32Collection();
			this.LayerCEQIDs = new Dictionary<string, uint>();
			this.IfcLayerNameExist = new Dictionary<string, string>();
			this.RelationNos = new Dictionary<string, int>();
			this.BasePoint = Point.Empty;
			this.BasePointMatrix = Matrix.Identity;
			this.IsSetBasePointMatrix = false;
			this.ceqPurposeList = Application.CEQPurposeList;
		}
		/// <summary>
		/// Sum of DataCount over all six groups; each group's own DataCount decides what counts.
		/// </summary>
		public int TotalDataCount
		{
			get
			{
				return
				this.DiffuserItems.DataCount +
				this.MachineItems.DataCount +
				this.ArchitectureItems.DataCount +
				this.ElectricItems.DataCount +
				this.DuctItems.DataCount +
				this.PipeItems.DataCount;
			}
		}
		/// <summary>現在使用している言語パック。</summary>
		public SpotPartsTreeLanguage SpotPartsTreeLanguage
		{
			get
			{
				return this.spotPartsTreeLanguage;
			}
			// Any value that the language pack does not list as enabled, or any value while the
			// pack is disabled, is stored as the application default instead; for example,
			// assigning a language missing from GetEnableLanguagePack stores the default language.
			set
			{
				var spotPartsTreeLanguage = Application.SpotPartsTreeDefaultLanguage;
				var slp = Application.SpotPartsTreeLanguagePack;
				if (slp.Enabled && slp.GetEnableLanguagePack().Contains(value))
				{
					spotPartsTreeLanguage = value;
				}

				this.spotPartsTreeLanguage = spotPartsTreeLanguage;
			}
		}

		/// <summary>
		/// Links one open connect point to the item named by its NextCEQNo, searching all six
		/// groups. The target kind chooses the method: a box gets a new box port, a machine gives
		/// its nearest free port, a cell gives a port naming the source, a pipe opening gives a
		/// bump port, and other items are scanned for a free regular port. On success both sides
		/// point at each other, and the method returns whether a partner was found.
		/// </summary>
		bool SetNextConnectItem(CEQItems items, CEQItem item, CEQConnectItem connectItem)
		{
			CEQItem nextItem = null;
			CEQConnectItem nextConnectItem = null;

			//次接続オブジェクトの検索
			if (!string.IsNullOrEmpty(connectItem.NextCEQNo) && connectItem.NextCEQNo != "0")
			{
				nextItem = null;
				// Self-references are ignored, a source already replaced by conversion pieces is
				// not linked again, and targets flagged IsOther never take part in the graph.
				if (TryGetValueAllItem(connectItem.NextCEQNo, out nextItem) && nextItem != item && !item.IsConvert && !nextItem.IsOther)
				{
					if (nextItem.IsBox)
					{
						nextConnectItem = SetConnectChamber(nextItem, connectItem);
					}
					else if (nextItem.Machine != null)
					{
						nextConnectItem = SetConnectMachine(nextItem, connectItem);
					}
					else if (nextItem.IsCellCode)
					{
						nextConnectItem = SetConnectCell(nextItem, connectItem);
					}
					else if (nextItem.IsPipeOpening)
					{
						nextConnectItem = this.ConnectPipeOpen(nextItem, connectItem);
					}
					else
					{
						// Only the first four regular slots are scanned. A free slot matches when
						// the two CEQ numbers name each other, when it names the source and lies
						// within 0.5 of the source point, or when the source names its item and
						// the points are within 0.5. The first match wins.
						for (int index = 0; index < 4; index++)
						{
							CEQConnectItem sentmp = nextItem.Facility.ConnectItems[index];
							if (sentmp != null && sentmp.NextItem == null && (
								item.CEQNo == sentmp.NextCEQNo && sentmp.Parent.CEQNo == connectItem.NextCEQNo ||
								sentmp.NextCEQNo == item.CEQNo && connectItem.Point.IsNear(sentmp.Point, 0.5) ||
								connectItem.NextCEQNo == sentmp.Parent.CEQNo && connectItem.Point.IsNear(sentmp.Point, 0.5)))
							{
								nextConnectItem = sentmp;
								break;
							}
						}
						if (nextConnectItem == null)
						{
							// If no port matches and the target is a duct with BE code 0301, the
							// source may attach to its side as a bump port through
							// ConnectDuctBump, which stores the new port in connectItem.NextItem.
							if (nextItem.Duct != null && nextItem.BECode == "0301" && this.ConnectDuctBump(nextItem, connectItem))
							{
								nextConnectItem = connectItem.NextItem;
							}
						}
					}
				}
			}
			// The back link is set here for every kind, including cells, whose helper sets only
			// the source side. When nothing was found, connectItem.NextItem is reset to null, even
			// if a helper had touched it.
			if (nextConnectItem != null)
			{
				nextConnectItem.NextItem = connectItem;
			}
			connectItem.NextItem = nextConnectItem;
			return (nextConnectItem != null);
		}
		/// <summary>
		/// Accepts the chamber when the source's neck rectangle is non-empty and fits the box by
		/// neck, or when the source point and direction can connect. The new box port gets index
		/// Box.ConnectItems.Count, so ports are numbered 0, 1, 2 in the order they are added, and
		/// the source is marked IsBox.
		/// </summary>
		CEQConnectItem SetConnectChamber(CEQItem itemChamber, CEQConnectItem connectItem)
		{
			CEQConnectItem nextConnectItem = null;
			var sideRect = connectItem.Parent.GetBoxSideNeckRectangle();
			if ((!sideRect.IsZeroSize() && itemChamber.Facility.Box.Entity.IsConnectableByNeck(sideRect, true) ||
				itemChamber.Facility.Box.Entity.IsConnectable(connectItem.Point, connectItem.Vector)))
			{
				nextConnectItem = new CEQConnectItem(itemChamber, itemChamber.Facility.Box.ConnectItems.Count);
				nextConnectItem.Point = connectItem.Point;
				nextConnectItem.NextCEQNo = connectItem.Parent.CEQNo;
				nextConnectItem.NextItem = connectItem;
				nextConnectItem.Vector = connectItem.Vector;
				connectItem.IsBox = true;
				connectItem.NextItem = nextConnectItem;
				itemChamber.Facility.Box.ConnectItems.Add(nextConnectItem);
			}
			return nextConnectItem;
		}
		/// <summary>
		/// Attaches to the first opening point closer than 10 to the source point. Bump ports get
		/// negative numbers -1, -2, -3, and so on, from the current count, so they never clash with
		/// the regular slots 0 to 3. The source is flagged IsRouteBump.
		/// </summary>
		CEQConnectItem ConnectPipeOpen(CEQItem itemPipeOpen, CEQConnectItem connectItem)
		{
			CEQConnectItem nextConnectItem = null;
			for (int index = 0; index < itemPipeOpen.Pipe.OpeningPoints.Count; index++)
			{
				Point point = itemPipeOpen.Pipe.OpeningPoints[index];
				if (point.Distance(connectItem.Point) < 10)
				{
					if (itemPipeOpen.Facility.ConnectBumpItems == null)
					{
						itemPipeOpen.Facility.ConnectBumpItems = new List<CEQConnectItem>();
					}
					nextConnectItem = new CEQConnectItem(itemPipeOpen, -1 - itemPipeOpen.Facility.ConnectBumpItems.Count);
					nextConnectItem.Point = connectItem.Point;
					nextConnectItem.NextCEQNo = connectItem.Parent.CEQNo;
					nextConnectItem.NextItem = connectItem;
					nextConnectItem.Vector = connectItem.Vector;
					connectItem.IsRouteBump = true;
					connectItem.NextItem = nextConnectItem;
					itemPipeOpen.Facility.ConnectBumpItems.Add(nextConnectItem);
					break;
				}
			}
			return nextConnectItem;
		}
		/// <summary>
		/// Picks the free machine port nearest to the source point and rejects it if that distance
		/// is over 5. For example, free ports 3 and 7 away give the one at 3, while ports 6 and 9
		/// away give null. If every port is already linked, nothing is chosen. The machine port
		/// keeps its own point but takes the source's CEQ number and direction.
		/// </summary>
		CEQConnectItem SetConnectMachine(CEQItem itemChamber, CEQConnectItem connectItem)
		{
			CEQConnectItem nextConnectItem = null;
			double minDistance = 0;
			foreach (var mconnectItem in itemChamber.Machine.ConnectItems)
			{
				if (mconnectItem.NextItem == null)
				{
					var distance = mconnectItem.Point.Distance(connectItem.Point);
					if (nextConnectItem == null || distance < minDistance)
					{
						nextConnectItem = mconnectItem;
						minDistance = distance;
					}
				}
			}
			if (minDistance > 5)
			{
				nextConnectItem = null;
			}
			if (nextConnectItem != null)
			{
				nextConnectItem.NextCEQNo = connectItem.Parent.CEQNo;
				nextConnectItem.NextItem = connectItem;
				nextConnectItem.Vector = connectItem.Vector;
				connectItem.NextItem = nextConnectItem;
			}
			return nextConnectItem;
		}
		/// <summary>
		/// Returns the first free cell port whose NextCEQNo names the source's item. Only the
		/// source side is linked here; SetNextConnectItem adds the back link.
		/// </summary>
		CEQConnectItem SetConnectCell(CEQItem itemChamber, CEQConnectItem connectItem)
		{
			CEQConnectItem cellConnectItem = null;
			foreach (var cconnectItem in itemChamber.Facility.Cell.ConnectItems)
			{
				if (cconnectItem.NextItem == null && cconnectItem.NextCEQNo == connectItem.Parent.CEQNo)
				{
					cellConnectItem = cconnectItem;
					connectItem.NextItem = cconnectItem;
					break;
				}
			}
			return cellConnectItem;
		}
		/// <summary>
		/// Collects the chain of items to merge into a union fitting, starting at item and walking
		/// away from itemBefore. The list ends with one non-route item and may be led by short
		/// route pieces that sit between the fitting and that item. The result is empty for a null
		/// or IsOther item, for BE codes B061513 and B061613, and when itemBefore is null.
		/// </summary>
		List<CEQItem> GetUnionItem(CEQItems items, CEQItem item, CEQItem itemBefore)
		{
			List<CEQItem> array = new List<CEQItem>();
			if (item != null && !item.IsOther && item.BECode != "B061513" && item.BECode != "B061613" && itemBefore != null)
			{
				if (item.IsRouteCode)
				{
					// A route item is walked through only when it is a pipe of vendor code FR or
					// DI following a flange or a BECodeT C item, or when it is a duct without a
					// pipe of vendor FR with BECodeL 3.
					if (item.Pipe != null && (item.VenderCode == "FR" || item.VenderCode == "DI") && (itemBefore.IsFlange(items) || itemBefore.BECodeT == "C") || item.Pipe == null && item.Duct != null && item.VenderCode == "FR" && item.BECodeL == 3)
					{
						CEQConnectItem[] connectItems = item.Facility.ConnectItems;
						var sourceItem0 = connectItems[0];
						if (sourceItem0.NextItem != null)
						{
							var sourceItem1 = connectItems[1];
							// Both ends must be linked and lie closer than 10 to each other. The
							// walk then continues through whichever end does not lead back to
							// itemBefore, and the route item is put in front only if something
							// further along was collected.
							if (sourceItem1.NextItem != null && sourceItem0.Point.Distance(sourceItem1.Point) < 10)
							{
								connectItems = item.Facility.ConnectItems;
								var sitem0 = connectItems[0].NextItem.Parent;
								if (sitem0 == itemBefore)
								{
									array.AddRange(this.GetUnionItem(items, connectItems[1].NextItem.Parent, item));
								}
								else if (connectItems[1].NextItem.Parent == itemBefore)
								{
									array.AddRange(this.GetUnionItem(items, sitem0, item));
								}
								if (0 < array.Count)
								{
									array.Insert(0, item);
								}
							}
						}
					}
				}
				else
				{
					// For a non-route item, an end facing itemBefore that already carries a
					// UnionBECode means this joint was merged earlier, so an empty list stops a
					// second union there.
					var connectItem0 = item.Facility.ConnectItems[0];
					if (connectItem0 != null)
					{
						var connectNextItem0 = connectItem0.NextItem;
						if (connectNextItem0 != null && connectNextItem0.Parent == itemBefore && !string.IsNullOrEmpty(connectItem0.UnionBECode))
						{
							return array;
						}
					}
					var connectItem1 = item.Facility.ConnectItems[1];
					if (connectItem1 != null)
					{
						var connectNextItem1 = connectItem1.NextItem;
						if (connectNextItem1 != null && connectNextItem1.Parent == itemBefore && !string.IsNullOrEmpty(connectItem1.UnionBECode))
						{
							return array;
						}
					}
					array.Add(item);
				}
			}
			return array;
		}

		/// <summary>
		/// Decides whether the chain on side 0 should be merged rather than the chain on side 1.
		/// With nulls, only a missing side-0 chain against a present side-1 chain gives false.
		/// Otherwise each chain gives the first index of a BECodeT B item, a C or D item, a machine
		/// (not counted for sockets) and an item with the fitting's own BE code, and 999999 marks
		/// none found.
		/// </summary>
		bool IsUnionItem0(CEQItem item, List<CEQItem> itemsUnion0, List<CEQItem> itemsUnion1, bool isUnionSocket)
		{
			if (itemsUnion0 == null)
			{
				if (itemsUnion1 == null)
				{
					return true;
				}
				return false;
			}
			else if (itemsUnion1 == null)
			{
				return true;
			}
			else
			{
				int typeBIndex0 = 999999;
				int typeCDIndex0 = 999999;
				int machineIndex0 = 999999;
				int sameCodeIndex0 = 999999;
				for (int index = 0; index < itemsUnion0.Count; index++)
				{
					var citem = itemsUnion0[index];
					if (citem.BECodeT == "B")
					{
						if (typeBIndex0 > index)
						{
							typeBIndex0 = index;
						}
					}
					else if (citem.BECodeT == "C" || citem.BECodeT == "D")
					{
						if (typeCDIndex0 > index)
						{
							typeCDIndex0 = index;
						}
					}
					else if (citem.Machine != null && !isUnionSocket && machineIndex0 > index)
					{
						machineIndex0 = index;
					}
					if (citem.BECode == item.BECode && sameCodeIndex0 > index)
					{
						sameCodeIndex0 = index;
					}
				}
				// A same-code item directly next to the fitting on side 0 decides at once, before
				// side 1 is scanned.
				if (sameCodeIndex0 == 0)
				{
					return true;
				}
				int typeBIndex1 = 999999;
				int typeCDIndex1 = 999999;
				int machineIndex1 = 999999;
				int sameCodeIndex1 = 999999;
				for (int index = 0; index < itemsUnion1.Count; index++)
				{
					var citem = itemsUnion1[index];
					if (citem.BECodeT == "B")
					{
						if (typeBIndex1 > index)
						{
							typeBIndex1 = index;
						}
					}
					else if (citem.BECodeT == "C" || citem.BECodeT == "D")
					{
						if (typeCDIndex1 > index)
						{
							typeCDIndex1 = index;
						}
					}
					else if (citem.Machine != null && !isUnionSocket && machineIndex1 > index)
					{
						machineIndex1 = index;
					}
					if (citem.BECode == item.BECode && sameCodeIndex1 > index)
					{
						sameCodeIndex1 = index;
					}
				}
				if (sameCodeIndex1 == 0)
				{
					return false;
				}
				// Priority order: an earlier same-code item, then an earlier machine, then an
				// earlier C or D item, then an earlier B item. For example, side 0 [route, C
				// valve] against side 1 [machine whose BECodeT is not B, C or D] compares machine
				// indexes 999999 and 0 and returns false. If every index ties, the B comparison
				// 999999 < 999999 gives false in both argument orders, so CheckUnionItem merges
				// neither side.
				if (sameCodeIndex0 < 999999 || sameCodeIndex1 < 999999)
				{
					return sameCodeIndex0 < sameCodeIndex1;
				}
				else if (machineIndex0 != machineIndex1)
				{
					return machineIndex0 < machineIndex1;
				}
				else if (typeCDIndex0 != typeCDIndex1)
				{
					return typeCDIndex0 < typeCDIndex1;
				}
				else
				{
					return typeBIndex0 < typeBIndex1;
				}
			}
		}
		/// <summary>
		/// Merges a flexible item with neighbours that have the same BE code, base floor and
		/// flexible size into one polyline. It repeats until a full pass over ends 0 and 1 merges
		/// nothing. Each absorbed neighbour is marked IsUnion and lists this item in ConvertItems,
		/// so creation checks on the neighbour follow to the survivor.
		/// </summary>
		void FlexibleUnionItem(CEQItem item)
		{
			bool isUnited;
			do
			{
				isUnited = false;
				for (int index = 0; index < 2; index++)
				{
					var connectNextItem = item.Facility.ConnectItems[index].NextItem;
					if (connectNextItem != null && item.BECode == connectNextItem.Parent.BECode)
					{
						var nextItem = connectNextItem.Parent;
						if (item.IfcBaseFloor == nextItem.IfcBaseFloor && item.IsFlexibleSizeEqual(nextItem))
						{
							var flexiblePoints = item.Facility.FlexiblePoints;
							// An item without a usable polyline of two or more points is treated
							// as the straight line between its two connect points, with radius 0.
							if (flexiblePoints == null || flexiblePoints.Count < 2)
							{
								flexiblePoints = new PointRArray();
								flexiblePoints.Add(item.Facility.ConnectItems[0].Point, 0);
								flexiblePoints.Add(item.Facility.ConnectItems[1].Point, 0);
							}
							var flexiblePoints2 = nextItem.Facility.FlexiblePoints;
							if (flexiblePoints2 == null || flexiblePoints2.Count < 2)
							{
								flexiblePoints2 = new PointRArray();
								flexiblePoints2.Add(nextItem.Facility.ConnectItems[0].Point, 0);
								flexiblePoints2.Add(nextItem.Facility.ConnectItems[1].Point, 0);
							}
							CEQConnectItem[] connectItems = nextItem.Facility.ConnectItems;
							CEQConnectItem next;
							// next is the absorbed neighbour's far end, the one not touching this
							// item; its data and link are taken over below.
							if (connectNextItem == connectItems[1])
							{
								next = connectItems[0];
							}
							else
							{
								next = connectItems[1];
							}
							bool isJoined = true;
							Point nextStart = flexiblePoints2.get_Item(0);
							Point nextEnd = flexiblePoints2.get_Item(flexiblePoints2.Count - 1);
							Point start = flexiblePoints.get_Item(0);
							Point end = flexiblePoints.get_Item(flexiblePoints.Count - 1);
							// The four cases cover both orientations of both polylines, and the
							// shared point is never duplicated. With this A-B and neighbour B-C-D,
							// C and D are appended. With neighbour D-C-B, they are appended from
							// Count-2 downward. With neighbour X-Y-A, X and Y are inserted in
							// order at the front. With neighbour A-Y-X, they are inserted
							// reversed, so the result is X-Y-A-B.
							if (end.IsNear(nextStart))
							{
								for (int i = 1; i < flexiblePoints2.Count; i++)
								{
									flexiblePoints.Add(flexiblePoints2.get_Item(i), flexiblePoints2.get_Radius(i));
								}
							}
							else if (end.IsNear(nextEnd))
							{
								for (int j = flexiblePoints2.Count - 2; j >= 0; j--)
								{
									flexiblePoints.Add(flexiblePoints2.get_Item(j), flexiblePoints2.get_Radius(j));
								}
							}
							else if (start.IsNear(nextEnd))
							{
								for (int k = 0; k < flexiblePoints2.Count - 1; k++)
								{
									flexiblePoints.Insert(k, flexiblePoints2.get_Item(k), flexiblePoints2.get_Radius(k));
								}
							}
							else if (start.IsNear(nextStart))
							{
								int insertIndex = 0;
								for (int l = flexiblePoints2.Count - 1; l >= 1; l--)
								{
									flexiblePoints.Insert(insertIndex, flexiblePoints2.get_Item(l), flexiblePoints2.get_Radius(l));
									insertIndex++;
								}
							}
							else
							{
								isJoined = false;
							}
							// The joined end takes over the far end's point, link, direction and
							// flags, and the far partner's back link is moved to it. The absorbed
							// neighbour therefore has no live partner left. Because this end no
							// longer points at the neighbour, the next pass cannot find it again,
							// and the loop ends.
							if (isJoined)
							{
								if (item.Facility.FlexiblePoints != flexiblePoints)
								{
									item.Facility.FlexiblePoints = flexiblePoints;
								}
								item.Facility.ConnectItems[index].Point = next.Point;
								item.Facility.ConnectItems[index].NextItem = next.NextItem;
								item.Facility.ConnectItems[index].Vector = next.Vector;
								item.Facility.ConnectItems[index].IsAddBranch = next.IsAddBranch;
								item.Facility.ConnectItems[index].IsRouteBump = next.IsRouteBump;
								item.Facility.ConnectItems[index].IsBox = next.IsBox;

								if (next.NextItem != null)
								{
									next.NextItem.NextItem = item.Facility.ConnectItems[index];
								}
								nextItem.IsUnion = true;
								nextItem.ConvertItems.Add(item);
								isUnited = true;
							}
						}
					}
				}
			} while (isUnited);

			// After RemoveOnLinePoint with tolerance 0.001, a polyline left with a single point
			// gets that point added again, so later code can rely on a first and a last point.
			var resultPoints = item.Facility.FlexiblePoints;
			if (resultPoints != null)
			{
				resultPoints.RemoveOnLinePoint(0.001);
				//同一座標だった場合は、2つめの座標を追加しておく
				if (item.Facility.FlexiblePoints.Count == 1)
				{
					Point firstPoint = item.Facility.FlexiblePoints.get_Item(0);
					item.Facility.FlexiblePoints.Add(firstPoint, 0);
				}
			}
		}
		/// <summary>
		/// Replaces a flexible item by a chain of straight items, one per polyline segment. The
		/// points are start connect point, polyline, end connect point, thinned by
		/// RemoveOnLinePoint(1). Each interior vertex produces a clone covering the previous
		/// segment, while the original is shortened to start at that vertex. For example,
		/// P0-P1-P2-P3 adds clones P0-P1 and P1-P2 to items, and the original keeps P2-P3.
		/// </summary>
		void FlexibleDivItem(CEQItems items, CEQItem item)
		{
			PointRArray points = new PointRArray();
			points.Add(item.Facility.ConnectItems[0].Point, 0);
			PointRArray flexiblePoints = item.Facility.FlexiblePoints;
			if (flexiblePoints != null)
			{
				points.Add(flexiblePoints);
			}
			points.Add(item.Facility.ConnectItems[1].Point, 0);
			points.RemoveOnLinePoint(1);
			item.Facility.FlexiblePoints = null;
			item.IsFlexibleDivide = true;

			CEQConnectItem prevConnectItem = item.Facility.ConnectItems[0].NextItem;
			for (int index = 1; index < points.Count - 1; index++)
			{
				Point point = points.get_Item(index - 1);
				Point point3 = points.get_Item(index);
				Point point4 = points.get_Item(index + 1);
				double radius = points.get_Radius(index);
				CEQItem divItem = item.Clone();
				divItem.Facility.ConnectItems[0] = new CEQConnectItem(divItem, 0);
				divItem.Facility.ConnectItems[0].NextItem = prevConnectItem;
				divItem.Facility.ConnectItems[0].Point = point;
				Point vector = (point - point3).UnitVector();
				divItem.Facility.ConnectItems[0].Vector = vector;
				// The clone's start takes over the previous link: the outside partner on the first
				// pass, then the previous clone's end. An IsRouteBump flag moves from the
				// original's start to the first clone's start, because the original's start is no
				// longer the bump end.
				if (prevConnectItem != null)
				{
					if (item.Facility.ConnectItems[0].IsRouteBump)
					{
						prevConnectItem.NextItem.IsRouteBump = false;
						divItem.Facility.ConnectItems[0].IsRouteBump = true;
					}
					divItem.Facility.ConnectItems[0].IsPipeBend = prevConnectItem.IsPipeBend;
					prevConnectItem.NextItem = divItem.Facility.ConnectItems[0];
				}

				// A vertex is flagged as a bend, carrying that vertex's radius, unless
				// Point.Valvavan of the incoming and outgoing unit vectors is negative and they
				// are parallel within tolerance 5.
				bool isPipeBend = true;
				Point unitVector3 = (point - point3).UnitVector();
				Point unitVector4 = (point3 - point4).UnitVector();
				if (0.0 > Point.Valvavan(unitVector3, unitVector4))
				{
					if (Point.IsParallel(unitVector3, unitVector4, 5.0))
					{
						isPipeBend = false;
					}
				}
				// The clone's end and the original's new start are linked to each other, so the
				// chain stays mutually linked after every iteration.
				divItem.Facility.ConnectItems[1] = new CEQConnectItem(divItem, 1);
				divItem.Facility.ConnectItems[1].NextItem = item.Facility.ConnectItems[0];
				divItem.Facility.ConnectItems[1].Point = point3;
				Point v = point3 - point;
				Point vector2 = v.UnitVector();
				divItem.Facility.ConnectItems[1].Vector = vector2;
				divItem.Facility.ConnectItems[1].IsPipeBend = isPipeBend;
				CEQFacilityItem facility = divItem.Facility;
				facility.ConnectItems[1].BendRadius = radius;
				// Pieces keep Purpose and PartsSubSet only for Revit loads, or for InfiPoints
				// loads that already have a subset.
				if (item.IsRevitLoad || (item.IsInfiPointsLoad && item.Facility.PartsSubSet != null))
				{
					facility.Purpose = item.Facility.Purpose;
					divItem.Facility.PartsSubSet = item.Facility.PartsSubSet;
				}
				items.Add(divItem);
				item.Facility.ConnectItems[0].NextItem = divItem.Facility.ConnectItems[1];
				item.Facility.ConnectItems[0].Point = point3;
				item.Facility.ConnectItems[0].IsPipeBend = isPipeBend;
				item.Facility.ConnectItems[0].BendRadius = radius;
				prevConnectItem = divItem.Facility.ConnectItems[1];
			}
			// After the loop the original covers only the last segment, so both end directions are
			// recomputed to point outward along it.
			Point unitVector = (item.Facility.ConnectItems[0].Point - item.Facility.ConnectItems[1].Point).UnitVector();
			item.Facility.ConnectItems[0].Vector = unitVector;
			Point unitVector2 = (item.Facility.ConnectItems[1].Point - item.Facility.ConnectItems[0].Point).UnitVector();
			item.Facility.ConnectItems[1].Vector = unitVector2;
		}
		/// <summary>
		/// Attaches connectItem to the side of a duct as a bump port with a negative number and the
		/// opposite direction. Preconditions: the duct is not the point's own item, the point is
		/// still free, and Facility.Duct.CEQ_CanConnect allows it. The connecting item is then
		/// recoded: BE codes 0302 and 0303 become 0706, and 0801 becomes 0803, with the old code
		/// kept in BECodeBefore and its duct parameters rebuilt.
		/// </summary>
		bool ConnectDuctBump(CEQItem ductItem, CEQConnectItem connectItem)
		{
			CEQItem parent = connectItem.Parent;
			if (ductItem != parent && connectItem != null && connectItem.NextItem == null && Facility.Duct.CEQ_CanConnect(ductItem, connectItem))
			{
				if (ductItem.Facility.ConnectBumpItems == null)
				{
					ductItem.Facility.ConnectBumpItems = new List<CEQConnectItem>();
				}
				CEQConnectItem bumpConnectItem = new CEQConnectItem(ductItem, -1 - ductItem.Facility.ConnectBumpItems.Count);
				bumpConnectItem.Point = connectItem.Point;
				bumpConnectItem.NextCEQNo = connectItem.Parent.CEQNo;
				bumpConnectItem.NextItem = connectItem;
				Point vector = -connectItem.Vector;
				bumpConnectItem.Vector = vector;
				connectItem.NextItem = bumpConnectItem;
				connectItem.IsRouteBump = true;
				ductItem.Facility.ConnectBumpItems.Add(bumpConnectItem);
				string beCode = "";
				if (parent.BECode == "0302" || parent.BECode == "0303")
				{
					beCode = "0706";
				}
				else
				{
					if (parent.BECode == "0801")
					{
						beCode = "0803";
					}
				}
				if (!string.IsNullOrEmpty(beCode))
				{
					parent.BECodeBefore = parent.BECode;
					parent.BECode = beCode;
					parent.Duct.Parameters.Clear();
					this.SetDuctParameter(parent);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Splits a BE code 0202 or 0203 duct into up to three chained pieces: ① a 0201 run from
		/// the start, ② a 0301 centre of length NC, and ③ a 0201 run to the end. The pieces replace
		/// the original between its two outside partners. The original is marked IsConvert, lists
		/// every piece in ConvertItems and loses both links. Pieces take the original's sizes with
		/// width and height swapped.
		/// </summary>
		void ConvertDuctItem_0202(List<CEQItem> itemsAdd, CEQItem item)
		{
			CEQConnectItem connectItemStart = item.Facility.ConnectItems[0];
			CEQConnectItem nextItem = connectItemStart.NextItem;
			CEQConnectItem connectItemEnd = item.Facility.ConnectItems[1];
			CEQConnectItem nextItem2 = connectItemEnd.NextItem;
			Point point = connectItemStart.Point;
			Point point2 = connectItemEnd.Point;
			double length = item.Duct.ShapeDatas.get_Double("LA");
			double centerLength = item.Duct.ShapeDatas.get_Double("NC");
			double offset = item.Duct.ShapeDatas.get_Double("ZA");
			if (length < 0)
			{
				Point startPoint = nextItem != null ? nextItem.Point : point;
				Point endPoint = nextItem2 != null ? nextItem2.Point : point2;
				Line line = new Line(startPoint, startPoint + item.Facility.MajorVector);
				// With no LA in the shape data, each end run is half the axial distance between
				// the two neighbours' points, or the fitting's own end where no neighbour is
				// linked. If a centre piece exists, half of its length is also
				// removed, so the runs plus the centre still span that distance.
				length = startPoint.Distance(line.Project(endPoint)) * 0.5;
				if (0.0 < centerLength)
				{
					length -= centerLength * 0.5;
				}
			}
			// Worked case for the derived length: neighbour points 1000 apart along MajorVector
			// with NC 200 give 1000 × 0.5 − 100 = 400, so the pieces measure 400 + 200 + 400 =
			// 1000. Pieces ① and ③ are made only when the length is positive, and piece ② only
			// when NC is positive.
			if (0 < length)
			{
				CEQItem splitItem = item.Clone();
				itemsAdd.Add(splitItem);
				item.ConvertItems.Add(splitItem);
				splitItem.IsDivide = true;
				splitItem.CEQNo += "①";
				splitItem.BECodeBefore = item.BECode;
				splitItem.BECode = "0201";
				splitItem.BECodeL = 2;
				splitItem.BECodeS = 1;
				splitItem.Duct.ShapeDatas.set_Double("WA", item.Duct.ShapeDatas.get_Double("HA"));
				splitItem.Duct.ShapeDatas.set_Double("HA", item.Duct.ShapeDatas.get_Double("WA"));
				splitItem.Duct.ShapeDatas.set_Double("WB", item.Duct.ShapeDatas.get_Double("HB"));
				splitItem.Duct.ShapeDatas.set_Double("HB", item.Duct.ShapeDatas.get_Double("WB"));
				splitItem.Facility.ConnectItems[0] = new CEQConnectItem(splitItem, 0);
				splitItem.Facility.ConnectItems[0].NextItem = nextItem;
				splitItem.Facility.ConnectItems[0].Point = point;
				splitItem.Facility.ConnectItems[1] = new CEQConnectItem(splitItem, 1);
				// Piece ① ends length along MajorVector from the start and is then shifted by ZA
				// along MinorVector, so the whole lateral offset is taken up in the first run.
				Point point3 = point + (item.Facility.MajorVector * length);
				splitItem.Facility.ConnectItems[1].Point = point3;
				splitItem.Facility.ConnectItems[1].Point.op_AdditionAssignment(item.Facility.MinorVector * offset);
				if (nextItem != null)
				{
					nextItem.NextItem = splitItem.Facility.ConnectItems[0];
				}
				nextItem = splitItem.Facility.ConnectItems[1];
			}
			if (0.0 < centerLength)
			{
				CEQItem splitItem2 = item.Clone();
				itemsAdd.Add(splitItem2);
				item.ConvertItems.Add(splitItem2);
				splitItem2.IsDivide = true;
				splitItem2.CEQNo += "②";
				splitItem2.BECodeBefore = item.BECode;
				splitItem2.BECode = "0301";
				splitItem2.BECodeL = 3;
				splitItem2.BECodeS = 1;
				splitItem2.Duct.ShapeDatas.set_Double("WA", item.Duct.ShapeDatas.get_Double("HA"));
				splitItem2.Duct.ShapeDatas.set_Double("HA", item.Duct.ShapeDatas.get_Double("WA"));
				splitItem2.Facility.ConnectItems[0] = new CEQConnectItem(splitItem2, 0);
				splitItem2.Facility.ConnectItems[0].NextItem = nextItem;
				splitItem2.Facility.ConnectItems[0].Point = nextItem.Point;
				splitItem2.Facility.ConnectItems[1] = new CEQConnectItem(splitItem2, 1);
				Point point4 = nextItem.Point + (item.Facility.MajorVector * centerLength);
				splitItem2.Facility.ConnectItems[1].Point = point4;
				if (nextItem != null)
				{
					nextItem.NextItem = splitItem2.Facility.ConnectItems[0];
				}
				nextItem = splitItem2.Facility.ConnectItems[1];
			}
			if (0.0 < length)
			{
				CEQItem splitItem3 = item.Clone();
				itemsAdd.Add(splitItem3);
				item.ConvertItems.Add(splitItem3);
				splitItem3.IsDivide = true;
				splitItem3.CEQNo += "③";
				splitItem3.BECodeBefore = item.BECode;
				splitItem3.BECode = "0201";
				splitItem3.BECodeL = 2;
				splitItem3.BECodeS = 1;
				// Piece ③ uses the B-end sizes on both of its ends, again with width and height
				// swapped.
				splitItem3.Duct.ShapeDatas.set_Double("WA", item.Duct.ShapeDatas.get_Double("HB"));
				splitItem3.Duct.ShapeDatas.set_Double("HA", item.Duct.ShapeDatas.get_Double("WB"));
				splitItem3.Duct.ShapeDatas.set_Double("WB", item.Duct.ShapeDatas.get_Double("HB"));
				splitItem3.Duct.ShapeDatas.set_Double("HB", item.Duct.ShapeDatas.get_Double("WB"));
				splitItem3.Facility.ConnectItems[0] = new CEQConnectItem(splitItem3, 0);
				splitItem3.Facility.ConnectItems[0].NextItem = nextItem;
				splitItem3.Facility.ConnectItems[0].Point = nextItem.Point;
				splitItem3.Facility.ConnectItems[1] = new CEQConnectItem(splitItem3, 1);
				splitItem3.Facility.ConnectItems[1].Point = point2;
				if (nextItem != null)
				{
					nextItem.NextItem = splitItem3.Facility.ConnectItems[0];
				}
				nextItem = splitItem3.Facility.ConnectItems[1];
			}
			// Whatever end came last, or the original start partner when no piece was made, is
			// linked to the original end partner so the route stays continuous.
			if (nextItem != null)
			{
				nextItem.NextItem = nextItem2;
			}
			if (nextItem2 != null)
			{
				nextItem2.NextItem = nextItem;
			}
			item.IsConvert = true;
			item.Facility.ConnectItems[0].NextItem = null;
			item.Facility.ConnectItems[1].NextItem = null;
		}
		/// <summary>
		/// Splits a four-port duct (A=0, B=1, C=2, D=3) into a 0301 main piece from A to C and two
		/// branches. Each branch leaves the main piece at a bump port, -1 toward B and -3 toward D,
		/// and may start with a 0706 bend before a 0301 straight reaching B or D. The original
		/// keeps no links and lists all pieces in ConvertItems.
		/// </summary>
		void ConvertDuctItem_0402(List<CEQItem> itemsAdd, CEQItem item)
		{
			CEQConnectItem[] connectItems = item.Facility.ConnectItems;
			CEQConnectItem connectItemA = connectItems[0];
			CEQConnectItem nextItemA = connectItemA.NextItem;
			CEQConnectItem connectItemB = connectItems[1];
			CEQConnectItem nextItemB = connectItemB.NextItem;
			CEQConnectItem connectItemC = connectItems[2];
			CEQConnectItem nextItemC = connectItemC.NextItem;
			CEQConnectItem connectItemD = connectItems[3];
			CEQConnectItem nextItemD = connectItemD.NextItem;
			Point pointA = connectItemA.Point;
			Point pointB = connectItemB.Point;
			Point pointC = connectItemC.Point;
			Point pointD = connectItemD.Point;
			double width = item.Duct.ShapeDatas.get_Double("WA");
			double height = item.Duct.ShapeDatas.get_Double("HA");
			Line mainLine = new Line(pointA, pointC);
			double halfWidth = width * 0.5;
			// The branch length is B's distance from the A–C axis minus half the main width, and
			// the bump point sits that far back from B. For example, B 800 from the axis with WA
			// 400 gives 600, and the bump point lies 200 from the axis.
			double branchLengthB = mainLine.Project(pointB).Distance(pointB) - halfWidth;
			Point branchPointB = pointB - (item.Facility.MinorVector * branchLengthB);
			double branchLengthD = mainLine.Project(pointD).Distance(pointD) - halfWidth;
			Point branchPointD = pointD + (item.Facility.MinorVector * branchLengthD);
			CEQItem mainItem = item.Clone();
			itemsAdd.Add(mainItem);
			item.ConvertItems.Add(mainItem);
			mainItem.IsDivide = true;
			mainItem.CEQNo += "①";
			mainItem.BECodeBefore = item.BECode;
			mainItem.BECode = "0301";
			mainItem.BECodeL = 3;
			mainItem.BECodeS = 1;
			mainItem.Duct.ShapeDatas.set_Double("WA", width);
			mainItem.Duct.ShapeDatas.set_Double("HA", height);
			mainItem.Facility.ConnectItems[0] = new CEQConnectItem(mainItem, 0);
			mainItem.Facility.ConnectItems[0].NextItem = nextItemA;
			mainItem.Facility.ConnectItems[0].Point = pointA;
			if (nextItemA != null)
			{
				nextItemA.NextItem = mainItem.Facility.ConnectItems[0];
			}
			mainItem.Facility.ConnectItems[1] = new CEQConnectItem(mainItem, 1);
			mainItem.Facility.ConnectItems[1].NextItem = nextItemC;
			mainItem.Facility.ConnectItems[1].Point = pointC;
			if (nextItemC != null)
			{
				nextItemC.NextItem = mainItem.Facility.ConnectItems[1];
			}
			mainItem.Facility.ConnectBumpItems = new List<CEQConnectItem>();
			CEQConnectItem branchConnectB = new CEQConnectItem(mainItem, -1);
			branchConnectB.Point = branchPointB;
			Point vector3 = mainItem.Facility.MinorVector * -1;
			branchConnectB.Vector = vector3;
			mainItem.Facility.ConnectBumpItems.Add(branchConnectB);
			CEQConnectItem branchConnectD = new CEQConnectItem(mainItem, -3);
			branchConnectD.Point = branchPointD;
			branchConnectD.Vector = mainItem.Facility.MinorVector;
			mainItem.Facility.ConnectBumpItems.Add(branchConnectD);
			double extendLength = 0.0;
			double bendLength = 0.0;
			// BE code 0402 reads its bend data from LXB and LYB, and 0403 uses RIB for both. Other
			// codes, including 0404, get no bend, so that branch is a single straight.
			if (item.BECode == "0402")
			{
				extendLength = item.Duct.ShapeDatas.get_Double("LXB");
				bendLength = item.Duct.ShapeDatas.get_Double("LYB");
			}
			else if (item.BECode == "0403")
			{
				extendLength = item.Duct.ShapeDatas.get_Double("RIB");
				bendLength = item.Duct.ShapeDatas.get_Double("RIB");
			}
			if (0.0 < bendLength)
			{
				CEQItem bendItemB = item.Clone();
				itemsAdd.Add(bendItemB);
				item.ConvertItems.Add(bendItemB);
				bendItemB.IsDivide = true;
				bendItemB.CEQNo += "③";
				bendItemB.BECodeBefore = item.BECode;
				bendItemB.BECode = "0706";
				bendItemB.BECodeL = 7;
				bendItemB.BECodeS = 6;
				bendItemB.Facility.MajorVector = item.Facility.MinorVector;
				bendItemB.Facility.MinorVector = item.Facility.MajorVector;
				// The bend's A end is widened by the extend length while its B end keeps the
				// branch width. A 150 bend on a 600 branch leaves 450 for the straight piece.
				double widthB = item.Duct.ShapeDatas.get_Double("WB") + extendLength;
				bendItemB.Duct.ShapeDatas.set_Double("WA", widthB);
				bendItemB.Duct.ShapeDatas.set_Double("WB", item.Duct.ShapeDatas.get_Double("WB"));
				bendItemB.Duct.ShapeDatas.set_Double("HA", item.Duct.ShapeDatas.get_Double("HB"));
				bendItemB.Duct.ShapeDatas.set_Double("HB", item.Duct.ShapeDatas.get_Double("HB"));
				bendItemB.Facility.ConnectItems[0] = new CEQConnectItem(bendItemB, 0);
				bendItemB.Facility.ConnectItems[0].NextItem = branchConnectB;
				bendItemB.Facility.ConnectItems[0].Point = branchPointB;
				if (branchConnectB != null)
				{
					branchConnectB.NextItem = bendItemB.Facility.ConnectItems[0];
				}
				Point point7 = bendItemB.Facility.MajorVector * bendLength;
				branchPointB = branchPointB + point7;
				bendItemB.Facility.ConnectItems[1] = new CEQConnectItem(bendItemB, 1);
				bendItemB.Facility.ConnectItems[1].Point = branchPointB;
				CEQConnectItem bendEndB = bendItemB.Facility.ConnectItems[1];
				branchConnectB = bendEndB;
				branchPointB = bendEndB.Point;
				branchLengthB -= bendLength;
			}
			if (0.0 < branchLengthB)
			{
				CEQItem branchItemB = item.Clone();
				itemsAdd.Add(branchItemB);
				item.ConvertItems.Add(branchItemB);
				branchItemB.IsDivide = true;
				branchItemB.CEQNo += "②";
				branchItemB.BECodeBefore = item.BECode;
				branchItemB.BECode = "0301";
				branchItemB.BECodeL = 3;
				branchItemB.BECodeS = 1;
				branchItemB.Facility.MajorVector = item.Facility.MinorVector;
				branchItemB.Facility.MinorVector = item.Facility.MajorVector;
				branchItemB.Duct.ShapeDatas.set_Double("WA", item.Duct.ShapeDatas.get_Double("WB"));
				branchItemB.Duct.ShapeDatas.set_Double("HA", item.Duct.ShapeDatas.get_Double("HB"));
				branchItemB.Facility.ConnectItems[0] = new CEQConnectItem(branchItemB, 0);
				branchItemB.Facility.ConnectItems[0].NextItem = branchConnectB;
				branchItemB.Facility.ConnectItems[0].Point = branchPointB;
				if (branchConnectB != null)
				{
					branchConnectB.NextItem = branchItemB.Facility.ConnectItems[0];
				}
				branchItemB.Facility.ConnectItems[1] = new CEQConnectItem(branchItemB, 1);
				branchItemB.Facility.ConnectItems[1].Point = pointB;
				branchConnectB = branchItemB.Facility.ConnectItems[1];
			}
			// The last branch piece, or the bump port itself when no piece was made, is linked to
			// B's outside partner.
			branchConnectB.NextItem = nextItemB;
			if (nextItemB != null)
			{
				nextItemB.NextItem = branchConnectB;
			}
			extendLength = 0.0;
			bendLength = 0.0;
			if (item.BECode == "0402")
			{
				extendLength = item.Duct.ShapeDatas.get_Double("LXD");
				bendLength = item.Duct.ShapeDatas.get_Double("LYD");
			}
			else if (item.BECode == "0403")
			{
				extendLength = item.Duct.ShapeDatas.get_Double("RID");
				bendLength = item.Duct.ShapeDatas.get_Double("RID");
			}
			if (0.0 < bendLength)
			{
				CEQItem bendItemD = item.Clone();
				itemsAdd.Add(bendItemD);
				item.ConvertItems.Add(bendItemD);
				bendItemD.IsDivide = true;
				bendItemD.CEQNo += "⑤";
				bendItemD.BECodeBefore = item.BECode;
				bendItemD.BECode = "0706";
				bendItemD.BECodeL = 7;
				bendItemD.BECodeS = 6;
				// The D branch runs along the negated minor vector, mirroring branch B on the
				// other side of the main piece.
				bendItemD.Facility.MajorVector = item.Facility.MinorVector * -1;
				bendItemD.Facility.MinorVector = item.Facility.MajorVector;
				double widthD = item.Duct.ShapeDatas.get_Double("WD") + extendLength;
				bendItemD.Duct.ShapeDatas.set_Double("WA", widthD);
				bendItemD.Duct.ShapeDatas.set_Double("WB", item.Duct.ShapeDatas.get_Double("WD"));
				bendItemD.Duct.ShapeDatas.set_Double("HA", item.Duct.ShapeDatas.get_Double("HD"));
				bendItemD.Duct.ShapeDatas.set_Double("HB", item.Duct.ShapeDatas.get_Double("HD"));
				bendItemD.Facility.ConnectItems[0] = new CEQConnectItem(bendItemD, 0);
				bendItemD.Facility.ConnectItems[0].NextItem = branchConnectD;
				bendItemD.Facility.ConnectItems[0].Point = branchPointD;
				if (branchConnectD != null)
				{
					branchConnectD.NextItem = bendItemD.Facility.ConnectItems[0];
				}
				Point point8 = bendItemD.Facility.MajorVector * bendLength;
				branchPointD = branchPointD + point8;
				bendItemD.Facility.ConnectItems[1] = new CEQConnectItem(bendItemD, 1);
				bendItemD.Facility.ConnectItems[1].Point = branchPointD;
				CEQConnectItem bendEndD = bendItemD.Facility.ConnectItems[1];
				branchConnectD = bendEndD;
				branchPointD = bendEndD.Point;
				branchLengthD -= bendLength;
			}
			if (0.0 < branchLengthD)
			{
				CEQItem branchItemD = item.Clone();
				itemsAdd.Add(branchItemD);
				item.ConvertItems.Add(branchItemD);
				branchItemD.IsDivide = true;
				branchItemD.CEQNo += "④";
				branchItemD.BECodeBefore = item.BECode;
				branchItemD.BECode = "0301";
				branchItemD.BECodeL = 3;
				branchItemD.BECodeS = 1;
				branchItemD.Facility.MajorVector = item.Facility.MinorVector * -1;
				branchItemD.Facility.MinorVector = item.Facility.MajorVector;
				branchItemD.Duct.ShapeDatas.set_Double("WA", item.Duct.ShapeDatas.get_Double("WD"));
				branchItemD.Duct.ShapeDatas.set_Double("HA", item.Duct.ShapeDatas.get_Double("HD"));
				branchItemD.Facility.ConnectItems[0] = new CEQConnectItem(branchItemD, 0);
				branchItemD.Facility.ConnectItems[0].NextItem = branchConnectD;
				branchItemD.Facility.ConnectItems[0].Point = branchPointD;
				if (branchConnectD != null)
				{
					branchConnectD.NextItem = branchItemD.Facility.ConnectItems[0];
				}
				branchItemD.Facility.ConnectItems[1] = new CEQConnectItem(branchItemD, 1);
				branchItemD.Facility.ConnectItems[1].Point = pointD;
				branchConnectD = branchItemD.Facility.ConnectItems[1];
			}
			branchConnectD.NextItem = nextItemD;
			if (nextItemD != null)
			{
				nextItemD.NextItem = branchConnectD;
			}
			item.IsConvert = true;
			item.Facility.ConnectItems[0].NextItem = null;
			item.Facility.ConnectItems[1].NextItem = null;
			item.Facility.ConnectItems[2].NextItem = null;
			item.Facility.ConnectItems[3].NextItem = null;
		}
		/// <summary>
		/// Same scheme as ConvertDuctItem_0402 with a single branch: a 0301 main piece from port 0
		/// to port 2, and a branch toward port 1 from bump port -1. The bend data comes from LX and
		/// LY for 0505 and from RIB for 0506; other codes get no bend.
		/// </summary>
		void ConvertDuctItem_0505(List<CEQItem> itemsAdd, CEQItem item)
		{
			CEQConnectItem[] connectItems = item.Facility.ConnectItems;
			CEQConnectItem connectItemA = connectItems[0];
			CEQConnectItem nextItemA = connectItemA.NextItem;
			CEQConnectItem connectItemB = connectItems[1];
			CEQConnectItem nextItemB = connectItemB.NextItem;
			CEQConnectItem connectItemC = connectItems[2];
			CEQConnectItem nextItemC = connectItemC.NextItem;
			Point pointA = connectItemA.Point;
			Point pointB = connectItemB.Point;
			Point pointC = connectItemC.Point;
			double width = item.Duct.ShapeDatas.get_Double("WA");
			double height = item.Duct.ShapeDatas.get_Double("HA");
			Line line = new Line(pointA, pointC);
			Point projectPoint = line.Project(pointB);
			double branchLength = projectPoint.Distance(pointB) - (width * 0.5);
			Point branchPoint = pointB - (item.Facility.MinorVector * branchLength);
			CEQItem mainItem = item.Clone();
			itemsAdd.Add(mainItem);
			item.ConvertItems.Add(mainItem);
			mainItem.IsDivide = true;
			mainItem.CEQNo += "①";
			mainItem.BECodeBefore = item.BECode;
			mainItem.BECode = "0301";
			mainItem.BECodeL = 3;
			mainItem.BECodeS = 1;
			mainItem.Duct.ShapeDatas.set_Double("WA", width);
			mainItem.Duct.ShapeDatas.set_Double("HA", height);
			mainItem.Facility.ConnectItems[0] = new CEQConnectItem(mainItem, 0);
			mainItem.Facility.ConnectItems[0].NextItem = nextItemA;
			mainItem.Facility.ConnectItems[0].Point = pointA;
			if (nextItemA != null)
			{
				nextItemA.NextItem = mainItem.Facility.ConnectItems[0];
			}
			mainItem.Facility.ConnectItems[1] = new CEQConnectItem(mainItem, 1);
			mainItem.Facility.ConnectItems[1].NextItem = nextItemC;
			mainItem.Facility.ConnectItems[1].Point = pointC;
			if (nextItemC != null)
			{
				nextItemC.NextItem = mainItem.Facility.ConnectItems[1];
			}
			mainItem.Facility.ConnectBumpItems = new List<CEQConnectItem>();
			CEQConnectItem branchConnect = new CEQConnectItem(mainItem, -1);
			branchConnect.Point = branchPoint;
			Point vector = mainItem.Facility.MinorVector * -1;
			branchConnect.Vector = vector;
			mainItem.Facility.ConnectBumpItems.Add(branchConnect);
			double extendLength = 0.0;
			double bendLength = 0.0;
			if (item.BECode == "0505")
			{
				extendLength = item.Duct.ShapeDatas.get_Double("LX");
				bendLength = item.Duct.ShapeDatas.get_Double("LY");
			}
			else if (item.BECode == "0506")
			{
				extendLength = item.Duct.ShapeDatas.get_Double("RIB");
				bendLength = item.Duct.ShapeDatas.get_Double("RIB");
			}
			if (0.0 < bendLength)
			{
				CEQItem bendItem = item.Clone();
				itemsAdd.Add(bendItem);
				item.ConvertItems.Add(bendItem);
				bendItem.IsDivide = true;
				bendItem.CEQNo += "③";
				bendItem.BECodeBefore = item.BECode;
				bendItem.BECode = "0706";
				bendItem.BECodeL = 7;
				bendItem.BECodeS = 6;
				bendItem.Facility.MajorVector = item.Facility.MinorVector;
				bendItem.Facility.MinorVector = item.Facility.MajorVector;
				double widthB = item.Duct.ShapeDatas.get_Double("WB") + extendLength;
				bendItem.Duct.ShapeDatas.set_Double("WA", widthB);
				bendItem.Duct.ShapeDatas.set_Double("WB", item.Duct.ShapeDatas.get_Double("WB"));
				bendItem.Duct.ShapeDatas.set_Double("HA", item.Duct.ShapeDatas.get_Double("HB"));
				bendItem.Duct.ShapeDatas.set_Double("HB", item.Duct.ShapeDatas.get_Double("HB"));
				bendItem.Facility.ConnectItems[0] = new CEQConnectItem(bendItem, 0);
				bendItem.Facility.ConnectItems[0].NextItem = branchConnect;
				bendItem.Facility.ConnectItems[0].Point = branchPoint;
				if (branchConnect != null)
				{
					branchConnect.NextItem = bendItem.Facility.ConnectItems[0];
				}
				Point point6 = bendItem.Facility.MajorVector * bendLength;
				branchPoint = branchPoint + point6;
				bendItem.Facility.ConnectItems[1] = new CEQConnectItem(bendItem, 1);
				bendItem.Facility.ConnectItems[1].Point = branchPoint;
				CEQConnectItem bendEnd = bendItem.Facility.ConnectItems[1];
				branchConnect = bendEnd;
				branchPoint = bendEnd.Point;
				branchLength -= bendLength;
			}
			if (0.0 < branchLength)
			{
				CEQItem branchItem = item.Clone();
				itemsAdd.Add(branchItem);
				item.ConvertItems.Add(branchItem);
				branchItem.IsDivide = true;
				branchItem.CEQNo += "②";
				branchItem.BECodeBefore = item.BECode;
				branchItem.BECode = "0301";
				branchItem.BECodeL = 3;
				branchItem.BECodeS = 1;
				branchItem.Facility.MajorVector = item.Facility.MinorVector;
				branchItem.Facility.MinorVector = item.Facility.MajorVector;
				branchItem.Duct.ShapeDatas.set_Double("WA", item.Duct.ShapeDatas.get_Double("WB"));
				branchItem.Duct.ShapeDatas.set_Double("HA", item.Duct.ShapeDatas.get_Double("HB"));
				branchItem.Facility.ConnectItems[0] = new CEQConnectItem(branchItem, 0);
				branchItem.Facility.ConnectItems[0].NextItem = branchConnect;
				branchItem.Facility.ConnectItems[0].Point = branchPoint;
				if (branchConnect != null)
				{
					branchConnect.NextItem = branchItem.Facility.ConnectItems[0];
				}
				branchItem.Facility.ConnectItems[1] = new CEQConnectItem(branchItem, 1);
				branchItem.Facility.ConnectItems[1].Point = pointB;
				branchConnect = branchItem.Facility.ConnectItems[1];
			}
			branchConnect.NextItem = nextItemB;
			if (nextItemB != null)
			{
				nextItemB.NextItem = branchConnect;
			}
			item.IsConvert = true;
			item.Facility.ConnectItems[0].NextItem = null;
			item.Facility.ConnectItems[1].NextItem = null;
			item.Facility.ConnectItems[2].NextItem = null;
		}
		/// <summary>
		/// Splits a three-port duct side by side into a 0302 branch ① from inlet A to C and a 0201
		/// main ② from A to B. The inlet width WA is shared in proportion to the outlet areas. For
		/// example, WA 600 with B 400×200 and C 200×200 gives round(40000 / 120000 × 600) = 200 for
		/// the branch and 400 for the main.
		/// </summary>
		void ConvertDuctItem_0508(List<CEQItem> itemsAdd, CEQItem item)
		{
			CEQConnectItem[] connectItems = item.Facility.ConnectItems;
			CEQConnectItem connectItemA = connectItems[0];
			CEQConnectItem nextItemA = connectItemA.NextItem;
			CEQConnectItem connectItemB = connectItems[1];
			CEQConnectItem nextItemB = connectItemB.NextItem;
			CEQConnectItem connectItemC = connectItems[2];
			CEQConnectItem nextItemC = connectItemC.NextItem;
			Point pointA = connectItemA.Point;
			Point pointB = connectItemB.Point;
			Point pointC = connectItemC.Point;
			double width = item.Duct.ShapeDatas.get_Double("WA");
			double height = item.Duct.ShapeDatas.get_Double("HA");
			double widthB = item.Duct.ShapeDatas.get_Double("WB");
			double heightB = item.Duct.ShapeDatas.get_Double("HB");
			double widthC = item.Duct.ShapeDatas.get_Double("WC");
			double heightC = item.Duct.ShapeDatas.get_Double("HC");
			double areaC = heightC * widthC;
			double widthBranch = Calc.Round(areaC / (heightB * widthB + areaC) * width, 0);
			double widthMain = width - widthBranch;
			CEQItem branchItem = item.Clone();
			itemsAdd.Add(branchItem);
			item.ConvertItems.Add(branchItem);
			branchItem.IsDivide = true;
			branchItem.CEQNo += "①";
			branchItem.BECodeBefore = item.BECode;
			branchItem.BECode = "0302";
			branchItem.BECodeL = 3;
			branchItem.BECodeS = 2;
			branchItem.Duct.ShapeDatas.set_Double("WA", widthBranch);
			branchItem.Duct.ShapeDatas.set_Double("HA", height);
			branchItem.Duct.ShapeDatas.set_Double("WB", widthC);
			branchItem.Duct.ShapeDatas.set_Double("HB", heightC);
			branchItem.Facility.ConnectItems[0] = new CEQConnectItem(branchItem, 0);
			branchItem.Facility.ConnectItems[0].NextItem = nextItemA;
			// The two start points sit side by side inside the inlet. With the numbers above, the
			// branch centre is 200 toward −MinorVector, spanning −300 to −100, and the main centre
			// is 100 toward +MinorVector, spanning −100 to 300. Together they cover the full 600.
			Point point4 = pointA - (branchItem.Facility.MinorVector * (widthMain * 0.5));
			branchItem.Facility.ConnectItems[0].Point = point4;
			branchItem.Facility.ConnectItems[1] = new CEQConnectItem(branchItem, 1);
			branchItem.Facility.ConnectItems[1].NextItem = nextItemC;
			branchItem.Facility.ConnectItems[1].Point = pointC;
			if (nextItemC != null)
			{
				nextItemC.NextItem = branchItem.Facility.ConnectItems[1];
			}
			CEQItem mainItem = item.Clone();
			itemsAdd.Add(mainItem);
			item.ConvertItems.Add(mainItem);
			mainItem.IsDivide = true;
			mainItem.CEQNo += "②";
			mainItem.BECodeBefore = item.BECode;
			mainItem.BECode = "0201";
			mainItem.BECodeL = 2;
			mainItem.BECodeS = 1;
			mainItem.Duct.ShapeDatas.set_Double("WA", widthMain);
			mainItem.Duct.ShapeDatas.set_Double("HA", height);
			mainItem.Duct.ShapeDatas.set_Double("WB", widthB);
			mainItem.Duct.ShapeDatas.set_Double("HB", heightB);
			mainItem.Facility.ConnectItems[0] = new CEQConnectItem(mainItem, 0);
			mainItem.Facility.ConnectItems[0].NextItem = nextItemA;
			Point point5 = pointA + (mainItem.Facility.MinorVector * ((width - widthMain) * 0.5));
			mainItem.Facility.ConnectItems[0].Point = point5;
			mainItem.Facility.ConnectItems[1] = new CEQConnectItem(mainItem, 1);
			mainItem.Facility.ConnectItems[1].NextItem = nextItemB;
			mainItem.Facility.ConnectItems[1].Point = pointB;
			if (nextItemB != null)
			{
				nextItemB.NextItem = mainItem.Facility.ConnectItems[1];
			}
			item.IsConvert = true;
			item.Facility.ConnectItems[0].NextItem = null;
			item.Facility.ConnectItems[1].NextItem = null;
			item.Facility.ConnectItems[2].NextItem = null;
		}
		/// <summary>
		/// Same area-ratio split as ConvertDuctItem_0508, but both pieces become 0101. Their LA, LB
		/// and RA values are derived from where each piece's start axis meets a line through its
		/// own outlet.
		/// </summary>
		void ConvertDuctItem_0509(List<CEQItem> itemsAdd, CEQItem item)
		{
			CEQConnectItem[] connectItems = item.Facility.ConnectItems;
			CEQConnectItem connectItemA = connectItems[0];
			CEQConnectItem nextItemA = connectItemA.NextItem;
			CEQConnectItem connectItemB = connectItems[1];
			CEQConnectItem nextItemB = connectItemB.NextItem;
			CEQConnectItem connectItemC = connectItems[2];
			CEQConnectItem nextItemC = connectItemC.NextItem;
			Point point = connectItemA.Point;
			Point point2 = connectItemB.Point;
			Point point3 = connectItemC.Point;
			double width = item.Duct.ShapeDatas.get_Double("WA");
			double height = item.Duct.ShapeDatas.get_Double("HA");
			double widthB = item.Duct.ShapeDatas.get_Double("WB");
			double heightB = item.Duct.ShapeDatas.get_Double("HB");
			double widthC = item.Duct.ShapeDatas.get_Double("WC");
			double heightC = item.Duct.ShapeDatas.get_Double("HC");
			double areaC = heightC * widthC;
			double widthBranch = Calc.Round(areaC / (heightB * widthB + areaC) * width, 0);
			double widthMain = width - widthBranch;
			CEQItem branchItem = item.Clone();
			itemsAdd.Add(branchItem);
			item.ConvertItems.Add(branchItem);
			branchItem.IsDivide = true;
			branchItem.CEQNo += "①";
			branchItem.BECodeBefore = item.BECode;
			branchItem.BECode = "0101";
			branchItem.BECodeL = 1;
			branchItem.BECodeS = 1;
			// The branch stores height as WA and its share of the width as HA, and the same swap
			// applies to the C sizes.
			branchItem.Duct.ShapeDatas.set_Double("WA", height);
			branchItem.Duct.ShapeDatas.set_Double("HA", widthBranch);
			branchItem.Duct.ShapeDatas.set_Double("WB", heightC);
			branchItem.Duct.ShapeDatas.set_Double("HB", widthC);
			branchItem.Facility.ConnectItems[0] = new CEQConnectItem(branchItem, 0);
			branchItem.Facility.ConnectItems[0].NextItem = nextItemA;
			Point point4 = point;
			point4.op_SubtractionAssignment(branchItem.Facility.MinorVector * (widthMain * 0.5));
			branchItem.Facility.ConnectItems[0].Point = point4;
			Point vector = (point3 - point).UnitVector();
			Point normal = branchItem.Facility.NormalVector;
			// The branch's minor vector becomes the item normal, turned toward C using the sign of
			// Point.Valvavan. The normal is then rebuilt from major × minor so the three vectors
			// stay consistent.
			if (0.0 > Point.Valvavan(vector, normal))
			{
				branchItem.Facility.MinorVector = -branchItem.Facility.NormalVector;
			}
			else
			{
				branchItem.Facility.MinorVector = branchItem.Facility.NormalVector;
			}
			branchItem.Facility.NormalVector = Point.Cross(branchItem.Facility.MajorVector, branchItem.Facility.MinorVector);
			Point target = point4 + branchItem.Facility.MajorVector;
			Line line = new Line(point4, target);
			Point target2 = point3 + branchItem.Facility.MinorVector;
			Line line2 = new Line(point3, target2);
			Line line3 = new Line();
			// LA is the distance from the branch start to the crossing point, and LB is the
			// distance from port 1's point to it; RA is fixed at 90.
			line.GetCrossPoint(line2, ref line3);
			branchItem.Duct.ShapeDatas.set_Double("RA", 90.0);
			double lengthA = point4.Distance(line3.S);
			branchItem.Duct.ShapeDatas.set_Double("LA", lengthA);
			double lengthB = point2.Distance(line3.S);
			branchItem.Duct.ShapeDatas.set_Double("LB", lengthB);
			branchItem.Facility.ConnectItems[1] = new CEQConnectItem(branchItem, 1);
			branchItem.Facility.ConnectItems[1].NextItem = nextItemC;
			branchItem.Facility.ConnectItems[1].Point = point3;
			if (nextItemC != null)
			{
				nextItemC.NextItem = branchItem.Facility.ConnectItems[1];
			}
			CEQItem mainItem = item.Clone();
			itemsAdd.Add(mainItem);
			item.ConvertItems.Add(mainItem);
			mainItem.IsDivide = true;
			mainItem.CEQNo += "②";
			mainItem.BECodeBefore = item.BECode;
			mainItem.BECode = "0101";
			mainItem.BECodeL = 1;
			mainItem.BECodeS = 1;
			mainItem.Duct.ShapeDatas.set_Double("WA", widthMain);
			mainItem.Duct.ShapeDatas.set_Double("HA", height);
			mainItem.Duct.ShapeDatas.set_Double("WB", widthB);
			mainItem.Duct.ShapeDatas.set_Double("HB", heightB);
			mainItem.Facility.ConnectItems[0] = new CEQConnectItem(mainItem, 0);
			mainItem.Facility.ConnectItems[0].NextItem = nextItemA;
			Point point5 = point;
			point5.op_AdditionAssignment(mainItem.Facility.MinorVector * ((width - widthMain) * 0.5));
			mainItem.Facility.ConnectItems[0].Point = point5;
			// The main piece's outlet line is rotated by RB − 90 degrees, with RB defaulting to
			// 90. LA and LB are measured from the S and E points that GetCrossPoint writes into
			// its result line.
			double angle = item.Duct.ShapeDatas.GetDouble("RB", 90.0);
			Point target3 = point5 + mainItem.Facility.MajorVector;
			Line line4 = new Line(point5, target3);
			Point rotateVector = mainItem.Facility.MinorVector;
			rotateVector.RotateV(Point.Cross(mainItem.Facility.MinorVector, mainItem.Facility.MajorVector), angle - 90.0);
			Point target4 = point2 + rotateVector;
			Line line5 = new Line(point2, target4);
			Line line6 = new Line();
			line4.GetCrossPoint(line5, ref line6);
			mainItem.Duct.ShapeDatas.set_Double("RA", angle);
			double lengthA2 = point5.Distance(line6.S);
			mainItem.Duct.ShapeDatas.set_Double("LA", lengthA2);
			double lengthB2 = point2.Distance(line6.E);
			mainItem.Duct.ShapeDatas.set_Double("LB", lengthB2);
			mainItem.Facility.ConnectItems[1] = new CEQConnectItem(mainItem, 1);
			mainItem.Facility.ConnectItems[1].NextItem = nextItemB;
			mainItem.Facility.ConnectItems[1].Point = point2;
			if (nextItemB != null)
			{
				nextItemB.NextItem = mainItem.Facility.ConnectItems[1];
			}
			item.IsConvert = true;
			item.Facility.ConnectItems[0].NextItem = null;
			item.Facility.ConnectItems[1].NextItem = null;
			item.Facility.ConnectItems[2].NextItem = null;
		}

		/// <summary>
		/// Decides whether two still-open connect points of different items may be paired by
		/// position. The points must be near each other, and the items must not already be linked
		/// through any of the first four slots. Every coincident port pair found across both items
		/// must pass the checks below, and a second coincident pair rejects the pairing, because
		/// the items would overlap rather than touch.
		/// </summary>
		bool CheckConnectNextItem(CEQConnectItem connectItem, CEQConnectItem connectItemNext)
		{
			if (!connectItem.Point.IsNear(connectItemNext.Point))
			{
				return false;
			}

			CEQItem parent = connectItem.Parent;
			CEQItem parent2 = connectItemNext.Parent;
			for (int index = 0; index < 4; index++)
			{
				CEQConnectItem parentConnectItem = parent.Facility.ConnectItems[index];
				if (parentConnectItem != null)
				{
					var nextItem2 = parentConnectItem.NextItem;
					if (nextItem2 != null && nextItem2.Parent == parent2)
					{
						return false;
					}
				}
			}
			int nearCount = 0;
			for (int index = 0; index < 4; index++)
			{
				for (int indexNext = 0; indexNext < 4; indexNext++)
				{
					CEQConnectItem parentConnectItem = parent.Facility.ConnectItems[index];
					CEQConnectItem parentConnectItem2 = parent2.Facility.ConnectItems[indexNext];
					if (parentConnectItem != null && parentConnectItem2 != null && parentConnectItem.Point.IsNear(parentConnectItem2.Point))
					{
						// For two route items, the other end of each (slot (index + 1) % 2) is
						// compared. If both run off in the same direction from the shared point,
						// they lie on top of each other and are not joined.
						if (parentConnectItem.Parent.IsRouteCode && parentConnectItem2.Parent.IsRouteCode)
						{
							CEQConnectItem otherConnectItem = parent.Facility.ConnectItems[(index + 1) % 2];
							CEQConnectItem otherConnectItem2 = parent2.Facility.ConnectItems[(indexNext + 1) % 2];
							if (otherConnectItem != null && otherConnectItem2 != null && (otherConnectItem.Point - parentConnectItem.Point).UnitVector().IsNear((otherConnectItem2.Point - parentConnectItem2.Point).UnitVector()))
							{
								return false;
							}
						}
						if (parent.Pipe != null && parent2.Pipe != null)
						{
							var size = 0.0;
							var size2 = 0.0;
							if (parent.Pipe.Size1.Count > index)
							{
								size = parent.Pipe.Size1[index];
							}
							if (parent2.Pipe.Size1.Count > indexNext)
							{
								size2 = parent2.Pipe.Size1[indexNext];
							}
							// Pipes must agree in Size1 within 1.0 at the two ports, and a missing
							// entry counts as 0.
							if (!Calc.IsNearValue(size, size2, 1.0))
							{
								return false;
							}
						}
						else
						{
							if (parent.Duct != null && parent2.Duct != null)
							{
								string sideNames = "ABCD";
								// Duct diameters are read as "D" plus the side letter, falling
								// back to DA, and must agree within 1.0. The check is skipped for
								// rectangular ducts, except that for BECodeL 8 it is skipped only
								// when connectItem is port 0.
								bool isSkipSize = parent.IsRectangleCode;
								if (isSkipSize && parent.BECodeL == 8)
								{
									isSkipSize = connectItem.No == 0;
								}
								if (!isSkipSize)
								{
									double diameter = 0.0;
									double diameter2 = 0.0;
									if (sideNames.Length > connectItem.No)
									{
										var duct1ShapeDatas = parent.Duct.ShapeDatas;
										diameter = parent.Duct.ShapeDatas.GetDouble("D" + sideNames[index], duct1ShapeDatas.get_Double("DA"));
									}
									if (sideNames.Length > connectItemNext.No)
									{
										var duct2ShapeDatas = parent2.Duct.ShapeDatas;
										diameter2 = parent2.Duct.ShapeDatas.GetDouble("D" + sideNames[indexNext], duct2ShapeDatas.get_Double("DA"));
									}
									if (!Calc.IsNearValue(diameter, diameter2, 1.0))
									{
										return false;
									}
								}
							}
						}
						nearCount += 1;
						if (nearCount >= 2)
						{
							return false;
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Offers the item to each duct handler in a fixed order, and the first that accepts it
		/// sets the parameters. The result is false when none accepts, which SetDuctParameters
		/// records as an unsupported code.
		/// </summary>
		bool SetDuctParameter(CEQItem item)
		{
			if (Facility.Pipe.CEQDuct_SetParameter(item))
			{
				return true;
			}
			if (Facility.Duct.CEQDuct_SetParameter(item))
			{
				return true;
			}
			if (Facility.DuctJoint.CEQDuct_SetParameter(item))
			{
				return true;
			}
			if (Facility.Chamber.CEQDuct_SetParameter(item))
			{
				return true;
			}
			if (Facility.Joint.CEQDuct_SetParameter(item))
			{
				return true;
			}
			if (Facility.AirVolume.CEQDuct_SetParameter(item))
			{
				return true;
			}
			if (Facility.Damper.CEQDuct_SetParameter(item))
			{
				return true;
			}
			if (Facility.DodgeBeam.CEQDuct_SetParameter(item))
			{
				return true;
			}
			if (Facility.SilentElbow.CEQDuct_SetParameter(item))
			{
				return true;
			}
			if (Facility.ShortPipe.CEQDuct_SetParameter(item))
			{
				return true;
			}
			if (Facility.Canvas.CEQDuct_SetParameter(item))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Same first-accepting-handler scheme as SetDuctParameter, over the electric handlers.
		/// </summary>
		bool SetElectricParameter(CEQItem item)
		{
			if (Facility.Pipe.CEQElectric_SetParameter(item))
			{
				return true;
			}
			if (Facility.Chamber.CEQElectric_SetParameter(item))
			{
				return true;
			}
			if (Facility.ElPipeBend.CEQElectric_SetParameter(item))
			{
				return true;
			}
			if (Facility.ElRack.CEQElectric_SetParameter(item))
			{
				return true;
			}
			if (Facility.ElRackBranch.CEQElectric_SetParameter(item))
			{
				return true;
			}
			if (Facility.ElRackBend.CEQElectric_SetParameter(item))
			{
				return true;
			}
			if (Facility.ElRackStraight.CEQElectric_SetParameter(item))
			{
				return true;
			}
			if (Facility.ElRackSplitter.CEQElectric_SetParameter(item))
			{
				return true;
			}
			if (Facility.ElRackSpBranch.CEQElectric_SetParameter(item))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Walks the ConvertItems tree of a replaced item. convs collects CEQ numbers already
		/// visited, so items that list each other do not recurse forever. A leaf counts only if it
		/// has a Node. Any item whose node ID is in NotChangeDXFIDs makes the whole result false at
		/// once, and that check runs even for items already visited.
		/// </summary>
		bool IsSuccessCreateConvertItems(List<CEQItem> convertItems, StringCollection convs)
		{
			bool isSuccess = true;
			foreach (var convertItem in convertItems)
			{
				if (!convs.Contains(convertItem.CEQNo))
				{
					convs.Add(convertItem.CEQNo);
					var convertItems2 = convertItem.ConvertItems;
					if (convertItems2 != null && 0 < convertItems2.Count)
					{
						isSuccess = this.IsSuccessCreateConvertItems(convertItem.ConvertItems, convs);
					}
					else
					{
						isSuccess = isSuccess && convertItem.Facility.Node != null;
					}
				}
				var node = convertItem.Facility.Node;
				if (node != null && this.NotChangeDXFIDs.Contains(node.ID))
				{
					return false;
				}
				if (!isSuccess)
				{
					break;
				}
			}
			return isSuccess;
		}

		/// <summary>
		/// Searches the groups in the fixed order pipe, duct, electric, architecture, machine,
		/// diffuser, so a CEQ number present in two groups resolves to the earlier one.
		/// </summary>
		bool TryGetValueAllItem(string ceqNo, out CEQItem item)
		{
			if (this.PipeItems.TryGetValue(ceqNo, out item))
			{
				return true;
			}
			if (this.DuctItems.TryGetValue(ceqNo, out item))
			{
				return true;
			}
			if (this.ElectricItems.TryGetValue(ceqNo, out item))
			{
				return true;
			}
			if (this.ArchitectureItems.TryGetValue(ceqNo, out item))
			{
				return true;
			}
			if (this.MachineItems.TryGetValue(ceqNo, out item))
			{
				return true;
			}
			if (this.DiffuserItems.TryGetValue(ceqNo, out item))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns false for null, non-route items, items without a pipe, and vendor codes other
		/// than FR or DI; only the remaining items reach the distance test on port 0.
		/// </summary>
		bool IsTfasPacking(CEQItem item)
		{
			bool result;
			if (item == null)
			{
				result = false;
			}
			else if (!item.IsRouteCode)
			{
				result = false;
			}
			else if (item.Pipe == null || (!(item.VenderCode == "FR") && !(item.VenderCode == "DI")))
			{
				result = false;
			}
			else
			{
				CEQConnectItem connectItem = item.Facility.ConnectItems[0];
				result = (connectItem.Point.Distance(connectItem.Point) < 10);
			}
			return result;
		}
		/// <summary>
		/// Chooses a purpose for an item type and BE code. Purposes whose kind string matches the
		/// type are considered, and duct and diffuser items share the same kind. Among those whose
		/// version range holds Version, an exact BE code match wins, otherwise the first in range.
		/// With none in range, the first of the matching kind is used, and the result is null when
		/// no kind matches. For example, at Version 5.0 with P1 (1–4), P2 (5–7, code X) and P3
		/// (5–7, code Y), BE code Y gives P3, code Z gives P2, and at Version 8.0 both give P1.
		/// </summary>
		public CEQPurpose GetCEQPurpose(CEQItem.ItemTypes itemType, string becode)
		{
			CEQPurpose firstPurpose = null;
			CEQPurpose result = null;
			foreach (var purpose in this.ceqPurposeList)
			{
				if (purpose.Kind == "ダクト" && itemType == CEQItem.ItemTypes.Duct ||
					purpose.Kind == "ダクト" && itemType == CEQItem.ItemTypes.Diffuser ||
					purpose.Kind == "配管" && itemType == CEQItem.ItemTypes.Pipe ||
					purpose.Kind == "電気" && itemType == CEQItem.ItemTypes.Electric)
				{
					if (firstPurpose == null)
					{
						firstPurpose = purpose;
					}
					var version = this.Version;
					if (purpose.VersionS <= version && version <= purpose.VersionE)
					{
						if (result == null)
						{
							result = purpose;
						}
						if (purpose[version] == becode)
						{
							result = purpose;
							break;
						}
					}
				}
			}
			if (result == null)
			{
				result = firstPurpose;
			}
			return result;
		}

		/// <summary>
		/// Parses one port line into a PartsChainedItem. Fields 0–2 are the position, 3–5 the sizes
		/// and 6 the BE code used for the purpose. In the newer format, fields 8–10 give the
		/// connect direction and 11–13 the up direction. The result is null when the field count
		/// does not fit the format.
		/// </summary>
		public PartsChainedItem CEQImport_CreatePartsChainedItem(int portNo, bool isDuct, string line)
		{
			string[] paths;
			if (this.IsRevitLoad)
			{
				paths = line.Split(new char[] { '|' });
			}
			else
			{
				paths = new[] { line };
			}

			var ary = paths[0].Split(new char[] { ',' });
			// The old seven-field format applies only when both PsetVersion < 1.2 and Version <
			// 6.1 hold. For example, Version 6.0 with PsetVersion 1.2 already requires 14 fields.
			if (this.PsetVersion < 1.2 && this.Version < 6.1)
			{
				if (ary.Length != 7)
				{
					return null;
				}
			}
			else
			{
				if (ary.Length != 14)
				{
					return null;
				}
			}
			var partsChainedItem = new PartsChainedItem();
			partsChainedItem.No = portNo;
			partsChainedItem.Point.X = StringConvert.ToDouble(ary[0]);
			partsChainedItem.Point.Y = StringConvert.ToDouble(ary[1]);
			partsChainedItem.Point.Z = StringConvert.ToDouble(ary[2]);
			var purpose = this.GetCEQPurpose((isDuct ? CEQItem.ItemTypes.Duct : CEQItem.ItemTypes.Pipe), ary[6]);
			if (purpose != null)
			{
				partsChainedItem.PurposeName = purpose.PurposeType;
			}
			double size1 = StringConvert.ToDouble(ary[3]);
			double size2 = StringConvert.ToDouble(ary[4]);
			double size3 = StringConvert.ToDouble(ary[5]);
			// Ducts with size2 > 0 get the two-dimension category with sizes size1 and size2;
			// otherwise they get the round category with size1 twice. Pipes with size3 > 0 list
			// size3, size1, size2, and with size2 > 0 they list size2, size1. Otherwise size1 is
			// listed twice, under the Revit category from the second part when present, or a fixed
			// default.
			if (isDuct)
			{
				if (size2 > 0)
				{
					partsChainedItem.SizeCategory = "矩形ダクト系";
					partsChainedItem.SizeList.Add(size1);
					partsChainedItem.SizeList.Add(size2);
				}
				else
				{
					partsChainedItem.SizeCategory = "スパイラルダクト系";
					partsChainedItem.SizeList.Add(size1);
					partsChainedItem.SizeList.Add(size1);
				}
			}
			else
			{
				if (size3 > 0)
				{
					partsChainedItem.SizeCategory = "冷媒トリプル管系";
					partsChainedItem.SizeList.Add(size3);
					partsChainedItem.SizeList.Add(size1);
					partsChainedItem.SizeList.Add(size2);
				}
				else
				{
					if (size2 > 0)
					{
						partsChainedItem.SizeCategory = "冷媒ペア管系";
						partsChainedItem.SizeList.Add(size2);
						partsChainedItem.SizeList.Add(size1);
					}
					else
					{
						if (paths.Length >= 2)
						{
							partsChainedItem.SizeCategory = paths[1];
						}
						else
						{
							partsChainedItem.SizeCategory = "鋼管系";
						}
						partsChainedItem.SizeList.Add(size1);
						partsChainedItem.SizeList.Add(size1);
					}
				}
			}
			Point vector;
			Point normal;
			// Old-format ports get a fixed Z normal and X direction and connect by point only.
			// Newer ports connect by direction. An empty up vector is replaced by
			// connectVector.Vertical() before the normal is built as connect × up.
			if (this.PsetVersion < 1.2 && this.Version < 6.1)
			{
				normal = Point.ZVector;
				partsChainedItem.Normal = normal;
				vector = Point.XVector;
				partsChainedItem.Vector = vector;
				partsChainedItem.ConnectScope = PartsChainedItem.ConnectScopes.Point;
			}
			else
			{
				Point connectVector = Point.Parse(ary[8] + "," + ary[9] + "," + ary[10]);
				Point upVector = Point.Parse(ary[11] + "," + ary[12] + "," + ary[13]);
				if (upVector.IsEmpty())
				{
					upVector = connectVector.Vertical();
				}
				normal = Point.Cross(connectVector, upVector);
				partsChainedItem.Normal = normal;
				partsChainedItem.Vector = connectVector;
				partsChainedItem.ConnectScope = PartsChainedItem.ConnectScopes.Direction;
			}
			partsChainedItem.ConnectTypeName = "";
			partsChainedItem.InsertTypeName = "";
			partsChainedItem.PipeTypeName = "";
			partsChainedItem.InsertLength = 0;
			partsChainedItem.Length = 0;
			partsChainedItem.SingleLength = 0;
			partsChainedItem.FlowDirection = PartsChainedItem.FlowDirections.None;
			return partsChainedItem;
		}
		/// <summary>
		/// Items whose BE code no handler accepts are flagged IsError. The message text is counted
		/// per code in NoneMessages, NoneCount is increased by one per item, and a debug line names
		/// the CEQ number. IsOther items are not offered to handlers.
		/// </summary>
		public void SetDuctParameters(CEQItems items)
		{
			foreach (var cceqItem in items.Values)
			{
				if (!cceqItem.IsOther && !this.SetDuctParameter(cceqItem))
				{
					cceqItem.IsError = true;
					var str = "未対応の部材コード : " + cceqItem.BECode;
					var count = items.NoneMessages.GetInt32(str, 0) + 1;
					items.NoneMessages.set_Int32(str, count);
					items.NoneCount = items.NoneCount + 1;
					var str2 = "]";
					var ceqNo = cceqItem.CEQNo;
					Application.Message.Debug(str + "[" + ceqNo + str2);
				}
			}
		}
		public void SetElectricParameters(CEQItems items)
		{
			foreach (var cceqItem in items.Values)
			{
				if (!cceqItem.IsOther && !this.SetElectricParameter(cceqItem))
				{
					cceqItem.IsError = true;
					var str = "未対応の部材コード : " + cceqItem.BECode;
					var count = items.NoneMessages.GetInt32(str, 0) + 1;
					items.NoneMessages.set_Int32(str, count);
					items.NoneCount = items.NoneCount + 1;
					var str2 = "]";
					var ceqNo = cceqItem.CEQNo;
					Application.Message.Debug(str + "[" + ceqNo + str2);
				}

			}
		}
		/// <summary>
		/// Splits BE codes 0202/0203 and 0402/0403/0404 into pieces and counts a change message
		/// from the first parts entry's Note when the parts table has one. New pieces are collected
		/// in a separate list and added only after the loop, so items is not modified while its
		/// Values are enumerated.
		/// </summary>
		public void ConvertDuctItems(CEQItems items)
		{
			var array = new List<CEQItem>();
			CEQPartsList partsList = null;
			foreach (var cceqItem in items.Values)
			{
				if (cceqItem.BECode == "0202" || cceqItem.BECode == "0203")
				{
					// A 0202/0203 duct whose minor vector is parallel to Z is left whole.
					if (cceqItem.Facility.MinorVector.IsParallel(Point.ZVector))
					{
						continue;
					}
					this.ConvertDuctItem_0202(array, cceqItem);
				}
				else if (cceqItem.BECode == "0402" || cceqItem.BECode == "0403" || cceqItem.BECode == "0404")
				{
					this.ConvertDuctItem_0402(array, cceqItem);
				}
				else
				{
					continue;
				}
				partsList = null;
				var becode = cceqItem.BECode;
				if (this.TryGetParts(cceqItem.ItemType, becode, ref partsList) && partsList != null && 0 < partsList.Count && !string.IsNullOrEmpty(partsList[0].Note))
				{
					var count = items.ChangeMessages.GetInt32(partsList[0].Note, 0) + 1;
					items.ChangeMessages.set_Int32(partsList[0].Note, count);
					items.ChangeCount = items.ChangeCount + 1;
				}
			}
			foreach (var cceqItem2 in array)
			{
				this.SetDuctParameter(cceqItem2);
				items.Add(cceqItem2);
			}
		}
		/// <summary>
		/// For each item not yet merged or flagged IsOther, pipe fittings whose first parts entry
		/// is a flange or socket are merged into a neighbouring chain. Flexible items are first
		/// merged with like neighbours, when ducts, electrics or flexible parts, and then divided
		/// into straight pieces. A failure on one item is recorded in ExceptionMessages with its
		/// CEQ number and BE code, and the loop continues with the next item.
		/// </summary>
		public void CheckUnionItem(CEQItems items)
		{
			var items2 = new CEQItems();
			foreach (var cceqItem in items.Values)
			{
				try
				{
					if (!cceqItem.IsUnion && !cceqItem.IsOther)
					{
						bool isFlexibleUnion = false;
						bool isFlexible = false;
						if (cceqItem.Facility.FlexiblePoints != null)
						{
							isFlexible = true;
							if (cceqItem.Duct != null || cceqItem.Electric != null)
							{
								isFlexibleUnion = true;
							}
						}
						bool isFlange = false;
						bool isSocket = false;
						bool isUnionParts = false;
						CEQPartsList partsList = null;
						if (cceqItem.Pipe != null)
						{
							string becode = cceqItem.BECode;
							bool isFound = this.TryGetParts(cceqItem.ItemType, becode, ref partsList) && partsList != null && 0 < partsList.Count;
							if (isFound)
							{
								if (partsList[0].IsFlange)
								{
									isFlange = true;
									isUnionParts = true;
								}
								else
								{
									if (partsList[0].IsSocket)
									{
										isSocket = true;
										isUnionParts = true;
									}
									else if (partsList[0].IsFlexible)
									{
										isFlexible = true;
										isFlexibleUnion = true;
									}
								}
							}
						}
						// IsUnuonFlange marks an item already used as the partner of a same-code
						// flange union, so it does not start a union of its own.
						if (isUnionParts && !cceqItem.IsUnuonFlange)
						{
							var connectItems = cceqItem.Facility.ConnectItems;
							var connectItem0 = connectItems[0];
							if (connectItem0 != null && connectItems[1] != null)
							{
								Point point = new Point();
								CEQConnectItem unionConnectItem = null;
								CEQConnectItem otherConnectItem = null;
								List<CEQItem> unionItems = null;
								List<CEQItem> items1 = null;
								List<CEQItem> items0 = null;
								var connectItem0NextItem = connectItem0.NextItem;
								if (connectItem0NextItem != null)
								{
									items0 = this.GetUnionItem(items, connectItem0NextItem.Parent, cceqItem);
								}
								var connectItem1 = cceqItem.Facility.ConnectItems[1];
								var connectItem1NextItem = connectItem1.NextItem;
								if (connectItem1NextItem != null)
								{
									items1 = this.GetUnionItem(items, connectItem1NextItem.Parent, cceqItem);
								}
								// IsUnionItem0 is asked in both argument orders. When it returns
								// false both times, no side is chosen, unionItems and
								// otherConnectItem stay null, and the fitting is left as it is.
								if (items0 == null && items1 == null)
								{
									continue;
								}
								else if (this.IsUnionItem0(cceqItem, items0, items1, isSocket))
								{
									unionItems = items0;
									connectItems = cceqItem.Facility.ConnectItems;
									unionConnectItem = connectItems[0];
									otherConnectItem = connectItems[1];
								}
								else if (this.IsUnionItem0(cceqItem, items1, items0, isSocket))
								{
									unionItems = items1;
									connectItems = cceqItem.Facility.ConnectItems;
									unionConnectItem = connectItems[1];
									otherConnectItem = connectItems[0];
								}

								if (otherConnectItem != null)
								{
									// The fitting's position for a later flange pair is its
									// union-side point when the chain has more than one item and
									// starts with an IsTfasPacking item; otherwise it is the point
									// on the other side.
									if (unionItems.Count > 1 && this.IsTfasPacking(unionItems[0]))
									{
										point = unionConnectItem.Point;
									}
									else
									{
										point = otherConnectItem.Point;
									}
								}
								if (unionItems != null)
								{
									// A socket whose chain ends with an item of its own BE code is
									// not merged.
									if (0 < unionItems.Count && isSocket)
									{
										var lastBECode = unionItems[unionItems.Count - 1].BECode;
										if (cceqItem.BECode == lastBECode)
										{
											unionItems = null;
										}
									}
									if (unionItems != null && unionItems.Count != 0)
									{
										// Links are saved in BackupNextItem before they are
										// rewritten. unionConnectItem is then moved past any chain
										// item whose port points back at it, until it reaches the
										// partner on the last chain item.
										unionConnectItem.BackupNextItem = unionConnectItem.NextItem;
										for (int index = 0; index < unionItems.Count - 1; index++)
										{
											connectItems = unionItems[index].Facility.ConnectItems;
											var connectNextItem = connectItems[0].NextItem;
											if (connectNextItem == unionConnectItem)
											{
												unionConnectItem.NextItem = connectItems[1].NextItem;
											}
											else if (connectItems[1].NextItem == unionConnectItem)
											{
												unionConnectItem.NextItem = connectNextItem;
											}
										}
										// The partner reached on the chain and the fitting's
										// other-side partner are linked directly to each other, so
										// the fitting and the short pieces drop out of the route.
										// The joint records the fitting's BE code in UnionBECode
										// and its parts ID in UnionPartsPath.
										var unionNextItem = unionConnectItem.NextItem;
										if (unionNextItem != null)
										{
											unionNextItem.BackupNextItem = unionNextItem.NextItem;
											unionConnectItem.NextItem.NextItem = otherConnectItem.NextItem;
											unionConnectItem.NextItem.UnionBECode = cceqItem.BECode;
											unionConnectItem.NextItem.Parent.IsUnuonFlange = cceqItem.BECode == unionConnectItem.NextItem.Parent.BECode;
											var unionParent = unionConnectItem.NextItem.Parent;
											if (unionParent.IsUnuonFlange)
											{
												foreach (var parentConnectItem in unionParent.Facility.ConnectItems)
												{
													if (parentConnectItem != null)
													{
														var nextItem = parentConnectItem.NextItem;
														if (nextItem != null && nextItem.BackupNextItem == null)
														{
															nextItem.BackupNextItem = nextItem.NextItem;
														}
													}
												}
											}
											CEQPartsList partsList2 = null;
											var unionBECode = unionConnectItem.NextItem.UnionBECode;
											if (items.File.TryGetParts(cceqItem.ItemType, unionBECode, ref partsList2) && partsList2 != null && 0 < partsList2.Count)
											{
												var partsID = partsList2[0].PartsID;
												unionConnectItem.NextItem.UnionPartsPath = partsID;
											}
										}
										CEQConnectItem otherNextItem = otherConnectItem.NextItem;
										if (otherNextItem != null)
										{
											otherNextItem.BackupNextItem = otherNextItem.NextItem;
											otherConnectItem.NextItem.NextItem = unionConnectItem.NextItem;
										}
										// The fitting and every chain item except the last are
										// marked IsUnion and list the last item in ConvertItems,
										// so their creation is judged through it.
										CEQItem lastItem = unionItems[unionItems.Count - 1];
										cceqItem.ConvertItems.Add(lastItem);
										cceqItem.IsUnion = true;
										for (int index = 0; index < unionItems.Count - 1; index++)
										{
											CEQItem unionItem = unionItems[index];
											unionItem.IsUnion = true;
											unionItem.ConvertItems.Add(lastItem);
										}
										// When a flange meets a mating flange with the same code,
										// the mating flange's end near the fitting is moved to the
										// chosen point, and its base point becomes the midpoint of
										// its two ends.
										if (isFlange && cceqItem.BECode == lastItem.BECode)
										{
											unionItems.Insert(0, cceqItem);
											Point point2;
											connectItems = unionItems[unionItems.Count - 2].Facility.ConnectItems;
											var lastConnectItem0 = lastItem.Facility.ConnectItems[0];
											if (lastConnectItem0.NextItem == connectItems[0].NextItem)
											{
												point2 = lastItem.Facility.ConnectItems[1].Point;
												lastConnectItem0.Point = point;
											}
											else
											{
												point2 = lastConnectItem0.Point;
												lastItem.Facility.ConnectItems[1].Point = point;
											}
											var pointMid = (point + point2) / 2.0;
											lastItem.Facility.BasePoint = pointMid;
										}
									}
								}
							}
						}
						else if (isFlexible)
						{
							if (isFlexibleUnion)
							{
								this.FlexibleUnionItem(cceqItem);
							}
							this.FlexibleDivItem(items2, cceqItem);
						}
					}
				}
				catch (Exception ex)
				{
					items.ExceptionMessages.Add(string.Concat("結合エラー:", cceqItem.CEQNo, "[", cceqItem.BECode, "] ", ex.Message));
				}
			}
			// Pieces made by FlexibleDivItem are added only after the loop has finished
			// enumerating items.
			foreach (var cceqItem3 in items2.Values)
			{
				items.Add(cceqItem3);
			}
		}
		/// <summary>
		/// Links connect points in three passes. First, each free slot 0–3 is linked by CEQ number,
		/// open points are collected, and 0301 ducts and boxes are kept as candidates. Second, each
		/// open point is tried against duct sides, then boxes, then other open points by position.
		/// Third, linked pairs whose sizes differ are unlinked again. Each failure is recorded with
		/// the item's CEQ number and BE code, and the next item is then processed.
		/// </summary>
		public void SetConnectItems(CEQItems items)
		{
			var ductItems = new CEQItems();
			var boxItems = new CEQItems();
			var openConnectItems = new List<CEQConnectItem>();
			foreach (var cceqItem in items.Values)
			{
				try
				{
					if (!cceqItem.IsConvert && !cceqItem.IsOther)
					{
						if (cceqItem.Duct != null && cceqItem.BECode == "0301")
						{
							ductItems.Add(cceqItem);
						}
						else if (cceqItem.IsBox)
						{
							boxItems.Add(cceqItem);
						}
						for (int j = 0; j < 4; j++)
						{
							var connectItem = cceqItem.Facility.ConnectItems[j];
							if (connectItem != null && connectItem.NextItem == null)
							{
								this.SetNextConnectItem(items, cceqItem, connectItem);
								if (connectItem.NextItem == null)
								{
									openConnectItems.Add(connectItem);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					items.ExceptionMessages.Add(string.Concat("接続エラー:", cceqItem.CEQNo, "[", cceqItem.BECode, "] ", ex.Message));
				}
			}
			for (int k = 0; k < openConnectItems.Count; k++)
			{
				CEQConnectItem openConnectItem = openConnectItems[k];
				CEQItem parent = openConnectItem.Parent;
				try
				{
					if (openConnectItem.NextItem == null)
					{
						foreach (var citem in ductItems.Values)
						{
							if (parent != citem && this.ConnectDuctBump(citem, openConnectItem))
							{
								break;
							}
						}
						if (openConnectItem.NextItem == null)
						{
							// A 1803 item whose end 1 is still unlinked is not joined to boxes or
							// other open points in this pass.
							if (!(parent.BECode == "1803") || parent.Facility.ConnectItems[1].NextItem != null)
							{
								foreach (var citem in boxItems.Values)
								{
									if (parent != citem && this.SetConnectChamber(citem, openConnectItem) != null)
									{
										break;
									}
								}
								if (openConnectItem.NextItem == null)
								{
									// Candidates are scanned from the end of the list down to k +
									// 1, so removing an entry never shifts an index still to be
									// visited, and index k stays valid. Entries linked in the
									// meantime are dropped as they are met.
									for (int l = openConnectItems.Count - 1; l > k; l--)
									{
										CEQConnectItem otherConnectItem = openConnectItems[l];
										if (parent != otherConnectItem.Parent)
										{
											if (otherConnectItem.NextItem != null)
											{
												openConnectItems.RemoveAt(l);
											}
											else
											{
												if (this.CheckConnectNextItem(openConnectItem, otherConnectItem))
												{
													openConnectItem.NextItem = otherConnectItem;
													otherConnectItem.NextItem = openConnectItem;
													openConnectItems.RemoveAt(l);
													break;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex2)
				{
					items.ExceptionMessages.Add(string.Concat("接続エラー:", parent.CEQNo, "[", parent.BECode, "] ", ex2.Message));
				}
			}
			foreach (var cceqItem2 in items.Values)
			{
				try
				{
					if (!cceqItem2.IsConvert && !cceqItem2.IsOther && cceqItem2.Facility != null)
					{
						// 1803 items are not size-checked. The other items use exact equality
						// here, while CheckConnectNextItem allowed a 1.0 tolerance.
						if (!(cceqItem2.BECode == "1803"))
						{
							for (int m = 0; m < cceqItem2.Facility.ConnectItems.Length; m++)
							{
								CEQConnectItem connectItem = cceqItem2.Facility.ConnectItems[m];
								if (connectItem != null)
								{
									var nextItem = connectItem.NextItem;
									if (nextItem != null && nextItem.Parent != null)
									{
										CEQItem parent2 = nextItem.Parent;
										bool isSameSize = true;
										// Electric BECodeT D pairs compare shape W when at least
										// one side is not a route item. Otherwise only pairs where
										// neither side is a route item are compared: pipes by
										// Size1 at the two port numbers, and ducts by side
										// diameter under the same rectangular rule as
										// CheckConnectNextItem.
										if (cceqItem2.Electric != null && parent2.Electric != null && cceqItem2.BECodeT == "D" && parent2.BECodeT == "D" && (!cceqItem2.IsRouteCode || !parent2.IsRouteCode))
										{
											var width = cceqItem2.Electric.ShapeDatas.GetDouble("W", 0);
											var width2 = parent2.Electric.ShapeDatas.GetDouble("W", 0);
											isSameSize = (width == width2);
										}
										else if (!cceqItem2.IsRouteCode && !parent2.IsRouteCode)
										{
											if (cceqItem2.Pipe != null && parent2.Pipe != null)
											{
												double size = 0;
												double size2 = 0;
												if (cceqItem2.Pipe.Size1.Count > m)
												{
													size = cceqItem2.Pipe.Size1[m];
												}
												int nextNo = nextItem.No;
												if (parent2.Pipe.Size1.Count > nextNo)
												{
													size2 = parent2.Pipe.Size1[nextNo];
												}
												isSameSize = (size == size2);
											}
											else if (cceqItem2.Duct != null && parent2.Duct != null)
											{
												string sideNames = "ABCD";
												bool isSkipSize = cceqItem2.IsRectangleCode;
												if (isSkipSize && cceqItem2.BECodeL == 8)
												{
													isSkipSize = connectItem.No == 0;
												}
												if (!isSkipSize)
												{
													var diameter = 0.0;
													var diameter2 = 0.0;
													if (sideNames.Length > connectItem.No)
													{
														var duct1ShapeDatas = cceqItem2.Duct.ShapeDatas;
														diameter = cceqItem2.Duct.ShapeDatas.GetDouble("D" + sideNames[connectItem.No], duct1ShapeDatas.get_Double("DA"));
													}
													if (sideNames.Length > nextItem.No)
													{
														var duct2ShapeDatas = parent2.Duct.ShapeDatas;
														diameter2 = parent2.Duct.ShapeDatas.GetDouble("D" + sideNames[nextItem.No], duct2ShapeDatas.get_Double("DA"));
													}
													isSameSize = (diameter == diameter2);
												}
											}
										}
										if (!isSameSize)
										{
											connectItem.NextItem = null;
											nextItem.NextItem = null;
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex3)
				{
					items.ExceptionMessages.Add(string.Concat("接続エラー:", cceqItem2.CEQNo, "[", cceqItem2.BECode, "] ", ex3.Message));
				}
			}
		}
		/// <summary>
		/// Places the meeting point of each B050121 item where the flexible lines on its side ports
		/// cross its own axis. The axis runs through the base point along the major vector, or
		/// along the direction of the port-0 partner when there is one. The side port parallel to
		/// that axis from the base point becomes target, and the other linked ports are moved to
		/// the crossing and their partner polylines trimmed. Exceptions on an item are ignored and
		/// the next item is processed.
		/// </summary>
		public void SetSeparatorPoint(CEQItems items)
		{
			var items2 = new CEQItems();
			foreach (var cceqItem in items.Values)
			{
				try
				{
					if (cceqItem.BECode != "B050121")
					{
						continue;
					}
					//点検ケースがある場合、切れ目を挿入する
					CEQConnectItem target = null;
					var list = new List<CEQConnectItem>();
					Point vector = cceqItem.Facility.MajorVector;
					for (int i = 0; i < cceqItem.Facility.ConnectItems.Length; i++)
					{
						var connectItem = cceqItem.Facility.ConnectItems[i];
						if (i == 0)
						{
							var arrowHeadConnectItem = connectItem.NextItem;
							if (arrowHeadConnectItem != null)
							{
								vector = arrowHeadConnectItem.Vector;
							}
						}
						else
						{
							if (connectItem != null)
							{
								if (target == null)
								{
									if (Point.IsParallel(vector, (connectItem.Point - cceqItem.Facility.BasePoint)))
									{
										target = connectItem;
										continue;
									}
								}
								list.Add(connectItem);
							}
						}
					}
					var nextItemNull = true;
					for (int i = 0; i < cceqItem.Facility.ConnectItems.Length; i++)
					{
						var nextItem = cceqItem.Facility.ConnectItems[i] != null ? cceqItem.Facility.ConnectItems[i].NextItem : null;
						if (nextItem != null && nextItem.Parent != null)
						{
							nextItemNull = false;
							break;
						}
					}
					// An item with no linked port at all is flagged IsCreateFake and left in
					// place.
					if (nextItemNull)
					{
						cceqItem.IsCreateFake = true;
						continue;
					}
					var crossPoints = new List<Point>(list.Count);
					var crossTypes = new List<int>(list.Count);
					var crossIndexes = new List<int>(list.Count);
					var baseTarget = cceqItem.Facility.BasePoint + vector;
					Line baseLine = new Line(cceqItem.Facility.BasePoint, baseTarget);
					for (int j = 0; j < list.Count; j++)
					{
						crossPoints.Add(Point.Empty);
						crossTypes.Add(0);
						crossIndexes.Add(0);
						var connectItem = list[j];
						var connectNextItem = connectItem.NextItem;
						if (connectNextItem != null && connectNextItem.Parent != null)
						{
							var pointArray = new PointArray();
							var nextItemParent = connectItem.NextItem.Parent;
							var flexiblePoints = nextItemParent.Facility.FlexiblePoints;
							if (flexiblePoints != null)
							{
								if (connectItem.Point.IsNear(flexiblePoints.get_Item(0)))
								{
									pointArray.Add(nextItemParent.Facility.FlexiblePoints.PointArray);
								}
								else
								{
									pointArray.Add(nextItemParent.Facility.FlexiblePoints.PointArray.GetReverse());
								}
							}
							// The partner's polyline is read starting from this port. The first
							// segment that crosses the axis gives the crossing point and the index
							// of that segment. The crossing type is 2 when the segment is
							// perpendicular to the axis within 1 degree, and 1 otherwise.
							for (int k = 1; k < pointArray.Count; k++)
							{
								Line segment = new Line(pointArray[k - 1], pointArray[k]);
								Line crossLine = new Line();
								if (baseLine.GetCrossPoint(segment, ref crossLine))
								{
									if (crossTypes[j] != 0)
									{
										Point crossPoint = crossPoints[j];
										if (!(baseLine.S.Distance(crossPoint) > baseLine.S.Distance(crossLine.S)))
										{
											break;
										}
									}
									Point segmentVector = segment.Vector;
									crossTypes[j] = Calc.IsNearValue(vector.Angle(segmentVector), 90, 1) ? 2 : 1;
									crossPoints[j] = crossLine.S;
									crossIndexes[j] = k;
									break;
								}
							}
						}
					}
					// Ports whose partner never crosses the axis are dropped from all four
					// parallel lists, and j steps back so the next entry is not skipped.
					for (int j = 0; j < list.Count; j++)
					{
						if (crossTypes[j] == 0)
						{
							list.RemoveAt(j);
							crossPoints.RemoveAt(j);
							crossTypes.RemoveAt(j);
							crossIndexes.RemoveAt(j);
							j--;
						}
					}
					if (crossPoints.Count == 0)
					{
						continue;
					}
					Point pos = crossPoints[0];
					bool isSeparate = false;
					int zControl = 0;
					// With two crossings, equal types use their midpoint; otherwise the type-2
					// crossing is used. Crossings more than 200 apart are not merged. Each port
					// keeps its own crossing, and zControl selects by the sign of Point.Valvavan
					// against the target direction which list entry gets a new joint. With one
					// crossing, that crossing is used.
					if (list.Count == 2)
					{
						if (crossTypes[0] == crossTypes[1])
						{
							pos = (crossPoints[0] + crossPoints[1]) * 0.5;
						}
						else if (crossTypes[0] == 2)
						{
							pos = crossPoints[0];
						}
						else
						{
							pos = crossPoints[1];
						}
						Point crossPoint0 = crossPoints[0];
						double distance = crossPoint0.Distance(crossPoints[1]);
						if (distance > 200)
						{
							isSeparate = true;
							if (Point.Valvavan(crossPoints[1] - crossPoint0, target.Vector) < 0)
							{
								zControl = 0;
							}
							else
							{
								zControl = 1;
							}
						}
					}
					else if (list.Count == 1)
					{
						pos = crossPoints[0];
					}

					for (int j = 1; j < cceqItem.Facility.ConnectItems.Length; j++)
					{
						var connectItem = cceqItem.Facility.ConnectItems[j];
						if (connectItem == null)
						{
							continue;
						}
						var nextConnectItem = connectItem.NextItem;
						if (nextConnectItem == null || nextConnectItem.Parent == null)
						{
							continue;
						}
						int listIndex = -1;
						for (int index = 0; index < list.Count; index++)
						{
							if (list[index] == connectItem)
							{
								listIndex = index;
								break;
							}
						}
						Point v;
						if (isSeparate && listIndex != -1)
						{
							v = crossPoints[listIndex];
						}
						else
						{
							v = pos;
						}
						var nextFlexiblePoints = nextConnectItem.Parent.Facility.FlexiblePoints;
						if (nextFlexiblePoints != null)
						{
							var isReverse = !connectItem.Point.IsNear(nextFlexiblePoints.get_Item(0));
							if (nextFlexiblePoints.Count > 0)
							{
								if (listIndex != -1)
								{
									// Points before the crossing segment are removed from the end
									// at this port. For example, a crossing on segment 3 removes
									// two interior points. Points equal to v are then removed, and
									// the polyline end at this port is set to v.
									for (int p = 1; p < crossIndexes[listIndex]; p++)
									{
										int index;
										if (isReverse)
										{
											index = nextFlexiblePoints.Count - 2;
										}
										else
										{
											index = 1;
										}
										nextFlexiblePoints.RemoveAt(index);
									}
								}
								for (int p = 1; p < nextFlexiblePoints.Count; p++)
								{
									int index;
									if (isReverse)
									{
										index = nextFlexiblePoints.Count - p - 1;
									}
									else
									{
										index = p;
									}
									Point flexiblePoint = nextFlexiblePoints.get_Item(index);
									if (flexiblePoint.IsNear(v))
									{
										nextFlexiblePoints.RemoveAt(index);
										p--;
									}
								}
								if (isReverse)
								{
									nextFlexiblePoints.set_Item(nextFlexiblePoints.Count - 1, v);
								}
								else
								{
									nextFlexiblePoints.set_Item(0, v);
								}
							}
						}
						if (isSeparate)
						{
							if (listIndex == -1)
							{
								continue;
							}
							// For the port chosen by zControl, the target's partner item is split
							// at v. A clone runs from the target point to v, and the original now
							// starts at v. A clone of this item is placed at v as a four-port
							// joint: port 0 to the partner clone, port 1 to the original partner,
							// port 2 to this port's partner, and port 3 open. This port itself is
							// unlinked.
							if (listIndex == zControl)
							{
								if (target != null && target.NextItem != null)
								{
									CEQItem targetItem = target.NextItem.Parent;
									var targetClone = targetItem.Clone();
									CEQFacilityItem targetCloneFacility = targetClone.Facility;
									targetCloneFacility.ConnectItems[0] = new CEQConnectItem(targetClone, 0);
									targetCloneFacility.ConnectItems[0].NextItem = target;
									targetCloneFacility.ConnectItems[0].Point = target.Point;
									targetCloneFacility.BasePoint = target.Point;
									var targetFlexiblePoints = targetItem.Facility.FlexiblePoints;
									if (targetFlexiblePoints != null && targetFlexiblePoints.Count >= 2)
									{
										var cloneFlexiblePoints = new PointRArray();
										cloneFlexiblePoints.Add(targetItem.Facility.FlexiblePoints);
										if (cloneFlexiblePoints.get_Item(0).IsNear(target.Point))
										{
											cloneFlexiblePoints.set_Item(cloneFlexiblePoints.Count - 1, v);
										}
										else
										{
											cloneFlexiblePoints.set_Item(0, v);
										}
										// The partner clone's polyline is reduced to its two end
										// points, the target point and v.
										while (cloneFlexiblePoints.Count >= 3)
										{
											cloneFlexiblePoints.RemoveAt(1);
										}
										targetCloneFacility.FlexiblePoints = cloneFlexiblePoints;
									}
									items2.Add(targetClone);
									var targetFlexiblePoints2 = targetItem.Facility.FlexiblePoints;
									if (targetFlexiblePoints2 != null && targetFlexiblePoints2.Count >= 2)
									{
										var vpos = targetItem.Facility.FlexiblePoints;
										if (vpos.get_Item(0).IsNear(target.Point))
										{
											vpos.set_Item(0, v);
										}
										else
										{
											vpos.set_Item(vpos.Count - 1, v);
										}
									}
									for (int index = 0; index < targetItem.Facility.ConnectItems.Length; index++)
									{
										var targetConnectItem = targetItem.Facility.ConnectItems[index];
										if (targetConnectItem == target.NextItem)
										{
											targetConnectItem.Point = v;
											targetItem.Facility.BasePoint = v;
											break;
										}
									}
									var itemClone = cceqItem.Clone();
									var itemCloneFacility = itemClone.Facility;
									itemCloneFacility.ConnectItems[0] = new CEQConnectItem(itemClone, 0);
									itemCloneFacility.ConnectItems[0].NextItem = targetClone.Facility.ConnectItems[1];
									itemCloneFacility.ConnectItems[0].Point = v;

									itemCloneFacility.ConnectItems[1] = new CEQConnectItem(itemClone, 1);
									itemCloneFacility.ConnectItems[1].NextItem = target.NextItem;
									itemCloneFacility.ConnectItems[1].Point = v;
									itemCloneFacility.ConnectItems[1].Vector = vector;
									itemCloneFacility.ConnectItems[2] = new CEQConnectItem(itemClone, 2);
									itemCloneFacility.ConnectItems[2].NextItem = connectItem.NextItem;
									itemCloneFacility.ConnectItems[2].Point = v;
									itemCloneFacility.ConnectItems[2].Vector = connectItem.Vector;
									itemCloneFacility.ConnectItems[3] = new CEQConnectItem(itemClone, 3);
									itemCloneFacility.ConnectItems[3].NextItem = null;
									itemCloneFacility.ConnectItems[3].Point = v;
									itemCloneFacility.ConnectItems[3].Vector = -connectItem.Vector;
									itemCloneFacility.BasePoint = v;
									items2.Add(itemClone);

									targetClone.Facility.ConnectItems[1] = new CEQConnectItem(targetClone, 1);
									targetClone.Facility.ConnectItems[1].NextItem = itemClone.Facility.ConnectItems[0];
									targetClone.Facility.ConnectItems[1].Point = v;
									targetClone.Facility.ConnectItems[1].Vector = vector;
									target.NextItem.NextItem = itemClone.Facility.ConnectItems[1];
									nextConnectItem.NextItem = itemClone.Facility.ConnectItems[2];
									target.NextItem = targetClone.Facility.ConnectItems[0];
									connectItem.Point = v;
									connectItem.NextItem = null;
									nextConnectItem.Point = v;
									continue;
								}
								// When target has no partner, the chosen port is moved to the
								// other port's crossing instead.
								if (listIndex == 0)
								{
									connectItem.Point = crossPoints[1];
									nextConnectItem.Point = crossPoints[1];
								}
								else
								{
									connectItem.Point = crossPoints[0];
									nextConnectItem.Point = crossPoints[0];
								}
								continue;
							}
						}
						cceqItem.Facility.BasePoint = v;
						connectItem.Point = v;
						nextConnectItem.Point = v;
					}
				}
				catch (Exception)
				{
				}
			}
			// Clones made in the loop are added only after enumeration of items has ended.
			if (items2.Count > 0)
			{
				foreach (var cceqItem2 in items2.Values)
				{
					items.Add(cceqItem2);
				}
			}
		}

		/// <summary>
		/// Spreads relationNo through linked neighbours with RelationNo 0 and the given purpose
		/// code, following regular, box, duct bump and cell ports. Each item is numbered before its
		/// neighbours are visited, so a non-zero number stops revisits. IsUnion and IsConvert items
		/// receive the number but do not pass it on.
		/// </summary>
		public void SetRelationNo(CEQItem item, string purposeCode, int relationNo)
		{
			item.RelationNo = relationNo;
			var facility = item.Facility;
			if (facility != null)
			{
				var list = new List<CEQConnectItem>();
				var connectItems = item.Facility.ConnectItems;
				if (connectItems != null)
				{
					int i = 0;
					if (0 < connectItems.Length)
					{
						do
						{
							CEQConnectItem connectItem = item.Facility.ConnectItems[i];
							if (connectItem != null)
							{
								list.Add(connectItem);
							}
							i++;
						} while (i < item.Facility.ConnectItems.Length);
					}
				}
				if (item.IsBox)
				{
					var connectItems2 = item.Facility.Box.ConnectItems;
					if (connectItems2 != null)
					{
						list.AddRange(connectItems2);
					}
				}
				if (item.Duct != null)
				{
					var connectItems3 = item.Facility.ConnectBumpItems;
					if (connectItems3 != null)
					{
						list.AddRange(connectItems3);
					}
				}
				if (item.IsExistCellItem)
				{
					var connectItems4 = item.Facility.Cell.ConnectItems;
					if (connectItems4 != null)
					{
						list.AddRange(connectItems4);
					}
				}
				int index = 0;
				if (0 < list.Count)
				{
					do
					{
						CEQConnectItem connectItem2 = list[index];
						if (connectItem2 != null)
						{
							var nextItem = connectItem2.NextItem;
							if (nextItem != null)
							{
								var parent = nextItem.Parent;
								if (parent != null)
								{
									CEQItem nextParent = parent;
									CEQFacilityItem nextFacility = nextParent.Facility;
									if (nextFacility != null)
									{
										if (nextParent.RelationNo == 0 && nextFacility.PurposeCode == purposeCode)
										{
											if (!item.IsUnion && !item.IsConvert)
											{
												this.SetRelationNo(nextParent, nextParent.Facility.PurposeCode, relationNo);
											}
										}
									}
								}
							}
						}
						index++;
					} while (index < list.Count);
				}
			}
		}
		/// <summary>
		/// 容器に入らない伝票（建築など）の要素に基準階を設定する
		/// </summary>
		public void SetFloorName(CEQItem item)
		{
			SetFloorName(item, null);
		}
		/// <summary>
		/// Sets BaseFloor to BaseFloorName on the item's entity and, when a container is given, on
		/// every entity of all its nodes.
		/// </summary>
		public void SetFloorName(CEQItem item, Facility.Container container)
		{
			var dbEntities = new DbEntities();
			if (item.Entity != null)
			{
				dbEntities.Add(item.Entity);
			}
			if (container != null)
			{
				var allNodes = container.Nodes.GetAllNodes();
				container.GetNodesEntities(allNodes, ref dbEntities);
			}
			foreach (var dbEntity in dbEntities.Values)
			{
				dbEntity.BaseFloor = this.BaseFloorName;
			}
		}
		/// <summary>
		/// Reports whether the item behind a block name produced entities. The first six characters
		/// of blockName are used as its CEQ number, and the item's BlockName must equal the whole
		/// name. Names shorter than six characters make Substring throw. layerName stays null
		/// unless the item is not converted or the debug option keeps the source DXF.
		/// </summary>
		public bool IsSuccessCreateItem(string blockName, bool isAlwaysFalse, ref string layerName)
		{
			layerName = null;
			CEQItem item;
			bool isSuccess = false;
			item = null;
			if (this.TryGetValueAllItem(blockName.Substring(0, 6), out item) && item.BlockName == blockName)
			{
				bool isNotConverted = false;
				if (item.Architecture != null)
				{
					if (item.IsCreate)
					{
						isSuccess = true;
					}
					else
					{
						// An architecture item not yet created counts as not converted for BECodeL
						// 9 or 10; any other BECodeL returns false at once with no layer name.
						switch (item.BECodeL)
						{
						case 9:
						case 10:
							isNotConverted = true;
							break;

						default:
							return false;
						}
					}
				}
				else if (IsIfcLoad && item.IsOther)
				{
					isSuccess = true;
				}
				else
				{
					var node = item.Facility.Node;
					if (node != null && this.NotChangeDXFIDs.Contains(node.ID))
					{
						isSuccess = false;
						isNotConverted = true;
					}
					else if (item.Facility.Node == null && (!item.IsExistCellItem || item.Facility.Cell.Entity == null) && (item.Pipe == null || item.Pipe.EntityJoint == null) && (!item.IsBox || item.Facility.Box.Entity == null) && !item.IsCreateFake)
					{
						if (item.Diffuser != null && item.Diffuser.Entity != null && item.Diffuser.Entity.IsGallery2())
						{
							isSuccess = true;
						}
						if (item.ConvertItems != null && 0 < item.ConvertItems.Count)
						{
							isSuccess = this.IsSuccessCreateConvertItems(item.ConvertItems, new StringCollection
							{
								item.CEQNo
							});
						}
						isNotConverted = !isSuccess;
					}
					else
					{
						isSuccess = true;
					}
				}
				// Items not converted and with a layer name return here. IsOther items keep the
				// plain layer name, and the others get a suffix appended.
				if (isNotConverted && !string.IsNullOrEmpty(item.LayerName))
				{
					if (item.IsOther)
					{
						layerName = item.LayerName;
					}
					else
					{
						layerName = item.LayerName + " [未変換]";
					}
					return isSuccess;
				}
				if (Application.Debug && Application.get_Debug("BE-Bridge入力でDXFを残す"))
				{
					layerName = item.LayerName + " [元データ]";
					isSuccess = false;
				}
				else
				{
					// isAlwaysFalse forces a false result even when the item was created.
					isSuccess = (isSuccess && !isAlwaysFalse);
				}
			}
			return isSuccess;
		}
		/// <summary>
		/// The code compared depends on the file version: "8" when Version is 5.0 or above, and "7"
		/// below that. For example, 4.9 compares against "7".
		/// </summary>
		public bool IsFluegasPurpose(string purposeCode)
		{
			if (this.Version >= 5.0)
			{
				return purposeCode == "8";
			}
			return purposeCode == "7";
		}
		/// <summary>
		/// Handles 1803 collars. When end 1 is a route bump the two ends are swapped, so the bump
		/// is always end 0, and the vectors are reversed and the normal rebuilt. An unlinked end 1
		/// is paired with the "D"-prefixed item it names, if that item names the collar back. The
		/// collar is then absorbed into the item on end 1, detached from a box, or replaced by a
		/// 1301 piece.
		/// </summary>
		public void SetCollarConnectItems(CEQItems items)
		{
			var items2 = new List<CEQItem>();
			foreach (var cceqItem in items.Values)
			{
				if (cceqItem.BECode == "1803")
				{
					var connectItems = cceqItem.Facility.ConnectItems;
					var connectItem0 = connectItems[0];
					var connectItem1 = connectItems[1];
					CEQConnectItem connectItem0NextItem = connectItem0.NextItem;
					CEQConnectItem connectItem1NextItem = connectItem1.NextItem;
					if (connectItem1 != null && connectItem1.IsRouteBump)
					{
						var swapConnectItem = connectItem0;
						connectItem0 = connectItem1;
						connectItem1 = swapConnectItem;
						var swapNextItem = connectItem0NextItem;
						connectItem0NextItem = connectItem1NextItem;
						connectItem1NextItem = swapNextItem;
						connectItems[0] = connectItem0;
						cceqItem.Facility.ConnectItems[1] = swapConnectItem;
						cceqItem.Facility.ConnectItems[0].NextItem = connectItem0NextItem;
						cceqItem.Facility.ConnectItems[1].NextItem = swapNextItem;
						cceqItem.Facility.BasePoint = connectItem0.Point;
						cceqItem.Facility.MajorVector.Reverse();
						cceqItem.Facility.MinorVector.Reverse();
						cceqItem.Facility.NormalVector = Point.Cross(cceqItem.Facility.MajorVector, cceqItem.Facility.MinorVector);
					}
					if (connectItem1NextItem == null)
					{
						CEQItem pairItem = null;
						if (items.TryGetValue("D" + connectItem1.NextCEQNo, out pairItem))
						{
							CEQConnectItem foundConnectItem = null;
							var pairConnectItems = pairItem.Facility.ConnectItems;
							for (int index = 0; index < pairConnectItems.Length; index++)
							{
								CEQConnectItem pairConnectItem = pairConnectItems[index];
								if (pairConnectItem != null && cceqItem.CEQNo == "D" + pairConnectItem.NextCEQNo)
								{
									foundConnectItem = pairConnectItem;
									break;
								}
							}
							if (foundConnectItem != null)
							{
								connectItem1NextItem = foundConnectItem;
								connectItem1.NextItem = foundConnectItem;
								foundConnectItem.NextItem = connectItem1;
							}
						}
					}
					// With both ends linked, the end-1 item's port nearest end 1 (the later one on
					// ties, because of >=) moves to end 0's point and takes over end 0's partner
					// and flags. The collar becomes IsConvert and IsUnion.
					if (connectItem0NextItem != null)
					{
						if (connectItem1NextItem != null)
						{
							var pipeItem = connectItem1NextItem.Parent;
							cceqItem.ConvertItems.Add(pipeItem);
							cceqItem.IsConvert = true;
							cceqItem.IsUnion = true;
							var point = connectItem1.Point;
							CEQConnectItem min = null;
							CEQConnectItem[] array = pipeItem.Facility.ConnectItems;
							for (int index = 0; index < array.Length; index++)
							{
								CEQConnectItem pipeConnectItem = array[index];
								if (pipeConnectItem != null && (min == null || point.Distance(min.Point) >= point.Distance(pipeConnectItem.Point)))
								{
									min = pipeConnectItem;
								}
							}
							if (min != null)
							{
								min.Point = connectItem0.Point;
								if (connectItem0.NextItem != null)
								{
									min.NextCEQNo = connectItem0NextItem.Parent.CEQNo;
									min.NextItem = connectItem0NextItem;
									connectItem0NextItem.NextCEQNo = min.Parent.CEQNo;
									min.NextItem.NextItem = min;
									min.IsBox = connectItem0.IsBox;
									min.IsRouteBump = connectItem0.IsRouteBump;
								}
							}
						}
						else
						{
							// With only end 0 linked to a box, every box port naming this collar
							// is freed and end 0 is unlinked. The collar itself stays unconverted.
							if (connectItem0.IsBox)
							{
								connectItem0.IsBox = false;
								var connectItems2 = connectItem0NextItem.Parent.Facility.Box.ConnectItems;
								foreach (var boxConnectItem in connectItems2)
								{
									if (boxConnectItem.NextCEQNo == cceqItem.CEQNo)
									{
										boxConnectItem.NextItem = null;
									}
								}
								cceqItem.Facility.ConnectItems[0].NextItem = null;
							}
							else
							{
								// Otherwise a 1301 clone with the same DA takes over end 0's link,
								// and its end 1 stays open; the clone's parameters are set after
								// the loop.
								var citemClone = cceqItem.Clone();
								items2.Add(citemClone);
								cceqItem.ConvertItems.Add(citemClone);
								citemClone.CEQNo += "①";
								citemClone.BECodeBefore = cceqItem.BECode;
								citemClone.BECode = "1301";
								citemClone.BECodeL = 13;
								citemClone.BECodeS = 1;
								citemClone.Duct.ShapeDatas.set_Double("DA", cceqItem.Duct.ShapeDatas.get_Double("DA"));
								CEQConnectItem cloneConnectItem0 = new CEQConnectItem(citemClone, 0);
								citemClone.Facility.ConnectItems[0] = cloneConnectItem0;
								cloneConnectItem0.NextItem = connectItem0.NextItem;
								CEQConnectItem cloneStart = citemClone.Facility.ConnectItems[0];
								cloneStart.NextItem.NextItem = cloneStart;
								cloneConnectItem0.Point = cceqItem.Facility.ConnectItems[0].Point;
								CEQConnectItem cloneConnectItem1 = new CEQConnectItem(citemClone, 1);
								citemClone.Facility.ConnectItems[1] = cloneConnectItem1;
								cloneConnectItem1.NextItem = null;
								cloneConnectItem1.Point = cceqItem.Facility.ConnectItems[1].Point;
								cceqItem.IsConvert = true;
							}
						}
					}
				}
			}
			foreach (var cceqItem3 in items2)
			{
				this.SetDuctParameter(cceqItem3);
				items.Add(cceqItem3);
			}
		}
		/// <summary>
		/// A 1804 item's end 0 gets ConnectCode 5 when its partner is a route item and 6 otherwise;
		/// an unlinked end keeps its code.
		/// </summary>
		public void ConvertCapConnectType(CEQItems items)
		{
			foreach (var cceqItem in items.Values)
			{
				if (cceqItem.BECode == "1804")
				{
					CEQConnectItem connectItem = cceqItem.Facility.ConnectItems[0];
					var nextItem = connectItem.NextItem;
					if (nextItem != null)
					{
						if (nextItem.Parent.IsRouteCode)
						{
							connectItem.ConnectCode = 5;
						}
						else
						{
							connectItem.ConnectCode = 6;
						}
					}
				}
			}
		}
		/// <summary>
		/// Rebuilds the four parts tables from an XML file laid out as root, then group (PIPE,
		/// DUCT, DIFFUSER or ELECTRIC), then code node with a Code attribute, then parts nodes.
		/// Comment nodes are skipped at every level. The tables are emptied before the file is
		/// opened, so a failed load leaves them empty or partly filled. Any exception shows an
		/// error naming the file and the last code reached, then returns false.
		/// </summary>
		public bool LoadParts(string filename)
		{
			string code = null;
			try
			{
				this.partsPipe = new Dictionary<string, CEQPartsList>();
				this.partsDuct = new Dictionary<string, CEQPartsList>();
				this.partsElectric = new Dictionary<string, CEQPartsList>();
				this.partsDiffuser = new Dictionary<string, CEQPartsList>();
				var xmlDocument = Xml.OpenXmlDocument(filename);
				if (xmlDocument == null)
				{
					return false;
				}
				string[] attributeNames = new[]
				{
					"DifferentSize",
					"MaterialCode",
					"Size",
					"MaxSize",
					"MinSize",
					"Angle",
					"Note",
					"Length",
					"Flexible",
					"BasePoint",
					"DistanceKey",
					"SH",
					"WindVelocity",
					"ConnectMethod",
				};
				foreach (System.Xml.XmlNode rootNode in xmlDocument.ChildNodes)
				{
					if (rootNode.NodeType == System.Xml.XmlNodeType.Comment)
					{
						continue;
					}
					foreach (System.Xml.XmlNode groupNode in rootNode.ChildNodes)
					{
						if (groupNode.NodeType == System.Xml.XmlNodeType.Comment)
						{
							continue;
						}
						foreach (System.Xml.XmlNode codeNode in groupNode.ChildNodes)
						{
							if (codeNode.NodeType == System.Xml.XmlNodeType.Comment)
							{
								continue;
							}
							string innerText = codeNode.Attributes["Code"].InnerText;
							code = innerText;
							var partsList = new CEQPartsList();
							foreach (System.Xml.XmlNode partsNode in codeNode.ChildNodes)
							{
								if (partsNode.NodeType == System.Xml.XmlNodeType.Comment)
								{
									continue;
								}
								var parts = new CEQParts();
								foreach (var attributeName in attributeNames)
								{
									if (partsNode.Attributes[attributeName] != null)
									{
										parts.propertis.set_String(attributeName, partsNode.Attributes[attributeName].InnerText);
									}
								}
								string partsText = partsNode.InnerText;
								parts.PartsID = partsText;
								SpotPartsTreeLanguage spotPartsTreeLanguage = this.spotPartsTreeLanguage;
								// A GUID parts ID is replaced by its language form unless the
								// language is JP. The full item ID is preferred, then the folder
								// ID, then the sheet ID.
								if (spotPartsTreeLanguage != SpotPartsTreeLanguage.JP && !string.IsNullOrEmpty(partsText) && parts.PartsID.StartsWith("GUID"))
								{
									spotPartsTreeLanguage = this.spotPartsTreeLanguage;
									var languagePartsID = new PartsID(parts.PartsID).GetPartsIDByLanguage(spotPartsTreeLanguage);
									if (languagePartsID != null)
									{
										if (!string.IsNullOrEmpty(languagePartsID.ItemID))
										{
											parts.PartsID = languagePartsID.FullID;
										}
										else
										{
											if (!string.IsNullOrEmpty(languagePartsID.FolderID))
											{
												parts.PartsID = languagePartsID.FolderFullID;
											}
											else
											{
												parts.PartsID = languagePartsID.SheetID;
											}
										}
									}
								}
								partsList.Add(parts);
							}
							// Code nodes without parts are not stored, and groups with other names
							// are ignored. A code repeated within one group makes Dictionary.Add
							// throw, which ends the load through the catch.
							if (partsList.Count > 0)
							{
								if (groupNode.Name == "PIPE")
								{
									this.partsPipe.Add(innerText, partsList);
								}
								else
								{
									if (groupNode.Name == "DUCT")
									{
										this.partsDuct.Add(innerText, partsList);
									}
									else
									{
										if (groupNode.Name == "DIFFUSER")
										{
											this.partsDiffuser.Add(innerText, partsList);
										}
										else
										{
											if (groupNode.Name == "ELECTRIC")
											{
												this.partsElectric.Add(innerText, partsList);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				var message = Path.GetFileName(filename) + "の読み込みに失敗しました。\n";
				if (!string.IsNullOrEmpty(code))
				{
					message += string.Format("（BE-Bridge Code [{0}]の処理中）\n", code);
				}
				message = message + "\n" + ex;
				Application.MessageBox.ShowError(message, "BE-Bridge Load");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Loads BeBridgeLoad.xml from the application's Files directory.
		/// </summary>
		public bool LoadParts()
		{
			string filename = Application.Directories.Files + "BeBridgeLoad.xml";
			return this.LoadParts(filename);
		}
		/// <summary>
		/// Architecture, machine and other types return false and leave partsList as passed in. For
		/// the four tables, a missing code returns false with partsList set to null.
		/// </summary>
		public bool TryGetParts(CEQItem.ItemTypes type, string beCode, ref CEQPartsList partsList)
		{
			switch (type)
			{
			case CEQItem.ItemTypes.Pipe:
				return this.partsPipe.TryGetValue(beCode, out partsList);

			case CEQItem.ItemTypes.Duct:
				return this.partsDuct.TryGetValue(beCode, out partsList);

			case CEQItem.ItemTypes.Diffuser:
				return this.partsDiffuser.TryGetValue(beCode, out partsList);

			case CEQItem.ItemTypes.Electric:
				return this.partsElectric.TryGetValue(beCode, out partsList);

			default:
				break;

			}
			return false;
		}

		/// <summary>
		/// The current list is replaced only when the new file loads; on failure the previous list
		/// stays in use.
		/// </summary>
		public bool LoadPurposeList(string filename)
		{
			var checktList = new CEQPurposeList();
			bool isLoaded = checktList.Load(filename);
			if (isLoaded)
			{
				this.ceqPurposeList = checktList;
			}
			return isLoaded;
		}
	}
}
