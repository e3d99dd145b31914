/*
 * Migrates and queries the format strings that drive this route information text, and resolves the
 * link items those formats point to. Most methods split a format with
 * StringConvert.DivStringFormat into components (link name, entity ID, property ID, parameter
 * type, display value), test or rewrite the components by property ID or by the linked entity's
 * exact type, and rejoin them with JoinStringFormat. Methods that rewrite the stored format call
 * Backup first. Link lookups treat internal linkage items and the externalLinkageItemDict groups
 * as one list: internal items first, then each external group in ascending external-ID order.
 * Other methods delete a format line, remove duplicate texts sharing a base point, relink to a
 * wire while keeping the on-screen position, and measure a bounding box.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility;

public partial class RouteInfomationText : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList, IModifyOnAxis, IModifyPoint, IModifyAngle, IDeleteRange, ICopyToClipboard, IBaseFloorName, ILinkExternalEntity, IAddPoint, IDeletePoint
{
	/// <summary>
	/// Runs only for stand-pipe texts that hold per-ID origin formats. Any per-ID format that
	/// mentions one of four size properties is replaced in full by a single size component that
	/// links to the text itself.
	/// </summary>
	public void ConvertOriginFormatForStandPipeMark03010002()
	{
		if (!ForStandPipe || OriginFormats == null)
		{
			return;
		}
		// One-component replacement format. The {#EntityID/#} placeholder stands for the owning
		// entity rather than a fixed ID.
		string op = "{#Link#}:{#EntityID/#}:FormatedString.FormatedSizeNoUnit:a:" + "サイズ" + "{#/Link#}";
		string originFormat;
		bool anyChanged = false;
		// The keys are copied first so the loop reads a fixed snapshot while it overwrites entries
		// in the dictionary.
		uint[] array = new uint[OriginFormats.Keys.Count];
		OriginFormats.Keys.CopyTo(array, 0);
		int index = 0;
		if (index < array.Length)
		{
			do
			{
				uint lastID = array[index];
				originFormat = GetOriginFormat(lastID);
				// This is a substring test over the whole format. One matching component anywhere
				// replaces every other component of that ID's format.
				if (originFormat.Contains(":Facility.DisplayVerticaliSize:") || originFormat.Contains(":Facility.Pipe_Gas:") || originFormat.Contains(":Facility.Pipe_InGas:") || originFormat.Contains(":Facility.PipeSize:"))
				{
					// Backup and CreateStringFormat run once for each matching key, not once per
					// call.
					Backup();
					// The guard above tested the OriginFormats property, so the field is still
					// allocated here if it is null.
					if (originFormats == null)
					{
						originFormats = new Dictionary<uint, string>();
					}
					originFormats[lastID] = op;
					CreateStringFormat();
					anyChanged = true;
				}
				index++;
			}
			while (index < array.Length);
			// The single OriginFormat is set to the same replacement only when at least one key
			// was rewritten.
			if (anyChanged)
			{
				OriginFormat = op;
			}
		}
	}

	/// <summary>
	/// Returns true when a linked entity is a register or smoke diffuser, a duct box, a connecting
	/// duct or a chamber, as judged by the Is* checks. A non-zero linkID takes precedence, and lead
	/// lines are then never examined. For example, with linkID 0 and two lead lines of which one is
	/// a chamber, matchCount becomes 1 and the result is true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsUseOldFormatedSizeEntity05000100()
	{
		int matchCount = 0;
		if (linkID != 0)
		{
			DbEntity dbEntity = FindEntity(linkID);
			if (dbEntity != null)
			{
				Diffuser diffuser = dbEntity as Diffuser;
				FacilityEntity facilityEntity = dbEntity as FacilityEntity;
				if ((diffuser != null && (diffuser.IsRegister2() || diffuser.IsSmoke2())) || (facilityEntity != null && (facilityEntity.IsDuctBox() || facilityEntity.IsConnectingDuct() || facilityEntity.IsChamber())))
				{
					matchCount = 1;
				}
			}
		}
		else if (leadLineEntIDs != null && leadLineEntIDs.Count > 0)
		{
			foreach (uint leadLineEntID in leadLineEntIDs)
			{
				DbEntity dbEntity2 = FindEntity(leadLineEntID);
				if (dbEntity2 != null)
				{
					Diffuser diffuser2 = dbEntity2 as Diffuser;
					FacilityEntity facilityEntity2 = dbEntity2 as FacilityEntity;
					if ((diffuser2 != null && (diffuser2.IsRegister2() || diffuser2.IsSmoke2())) || (facilityEntity2 != null && (facilityEntity2.IsDuctBox() || facilityEntity2.IsConnectingDuct() || facilityEntity2.IsChamber())))
					{
						matchCount++;
					}
				}
			}
		}
		// KeepAlive holds this object reachable until the result is computed. The same call closes
		// most methods here.
		GC.KeepAlive(this);
		return matchCount != 0;
	}

	/// <summary>
	/// The origin format is read before RemoveObsoluteOriginFormat runs. The drawn StringFormat is
	/// saved before OriginFormat is rewritten, so that multi-link texts can pass the previous drawn
	/// format to KeepSeparaterOnDrawing. Each RefrigerantSizeName component is switched to the
	/// in-circle property and given a new display value.
	/// </summary>
	public void ConvertRefrigerantSizeName08010000()
	{
		if (IsRefrigerantSizeName())
		{
			string originFormat = GetOriginFormat();
			if (originFormats != null)
			{
				RemoveObsoluteOriginFormat();
			}
			List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(originFormat);
			string stringFormat = StringFormat;
			foreach (StringConvert.FormatComponent item in list)
			{
				if (item.PropertyID == "FormatedString.RefrigerantSizeName")
				{
					item.PropertyID = "FormatedString.RefrigerantSizeNameInCircle";
					item.Value = "冷媒サイズ記号(円)";
				}
			}
			OriginFormat = StringConvert.JoinStringFormat(list);
			if (IsMultiLink())
			{
				KeepSeparaterOnDrawing(stringFormat);
			}
		}
	}

	/// <summary>
	/// Returns true if any component of the origin format uses the refrigerant size name property.
	/// An empty format yields no components and returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsRefrigerantSizeName2023()
	{
		List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(GetOriginFormat());
		foreach (StringConvert.FormatComponent item in list)
		{
			if (item.PropertyID == "FormatedString.RefrigerantSizeName")
			{
				GC.KeepAlive(this);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Pairs the origin-format components with the drawn-format components by position. A component
	/// stored as FloorAndHeight.FloorHeight but drawn as Route.Height is renamed Route.Depth. The
	/// pairing relies on both formats listing their components in the same order.
	/// </summary>
	public void ConvertOriginFormatTo2023()
	{
		bool anyChanged = false;
		List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(originFormat);
		List<StringConvert.FormatComponent> drawnComponents = StringConvert.DivStringFormat(stringFormat);
		int componentIndex;
		if (0 < list.Count)
		{
			componentIndex = 0;
			do
			{
				if (list[componentIndex].PropertyID == "FloorAndHeight.FloorHeight" && drawnComponents[componentIndex].PropertyID == "Route.Height")
				{
					string text = "Route.Depth";
					list[componentIndex].PropertyID = text;
					anyChanged = true;
				}
				componentIndex++;
			}
			while (componentIndex < list.Count);
			// Backup runs only when something changed. The result goes straight into the
			// originFormat field, not through the OriginFormat property.
			if (anyChanged)
			{
				Backup();
				originFormat = StringConvert.JoinStringFormat(list);
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Inverse of ConvertOriginFormatTo2023. For example, if component 2 is Route.Depth in the
	/// origin format and Route.Height in the drawn format, it goes back to
	/// FloorAndHeight.FloorHeight.
	/// </summary>
	public void ConvertOriginFormatFrom2023()
	{
		bool changed = false;
		List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(originFormat);
		List<StringConvert.FormatComponent> drawnComponents = StringConvert.DivStringFormat(stringFormat);
		int index;
		if (0 < list.Count)
		{
			index = 0;
			do
			{
				if (list[index].PropertyID == "Route.Depth" && drawnComponents[index].PropertyID == "Route.Height")
				{
					string text = "FloorAndHeight.FloorHeight";
					list[index].PropertyID = text;
					changed = true;
				}
				index++;
			}
			while (index < list.Count);
			if (changed)
			{
				Backup();
				originFormat = StringConvert.JoinStringFormat(list);
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Builds circuit-number subscripts 2 and 3 from the main circuit-number text. Without an owner
	/// surface, CurrentViewport is used.
	/// </summary>
	public PrimitiveList GetConvertCircuitNumberSubscriptPrimitiveList()
	{
		IDrawingSurface drawingSurface = OwnerDrawingSurface ?? CurrentViewport;
		PrimitiveList primitiveList = new PrimitiveList();
		Text circuitNumberTextPrimitive = GetCircuitNumberTextPrimitive(drawingSurface);
		Text circuitNumberSubTextPrimitive = GetCircuitNumberSubTextPrimitive(circuitNumberTextPrimitive, drawingSurface, null, 2);
		// Folding the offset into Point leaves each primitive at its absolute position with a zero
		// offset. For example, point (5,5) with offset (1,-2) becomes point (6,3) with offset
		// empty.
		circuitNumberSubTextPrimitive.Point += circuitNumberSubTextPrimitive.Offset;
		circuitNumberSubTextPrimitive.Offset = Point.Empty;
		primitiveList.Add(circuitNumberSubTextPrimitive);
		circuitNumberSubTextPrimitive = GetCircuitNumberSubTextPrimitive(circuitNumberTextPrimitive, drawingSurface, null, 3);
		circuitNumberSubTextPrimitive.Point += circuitNumberSubTextPrimitive.Offset;
		circuitNumberSubTextPrimitive.Offset = Point.Empty;
		primitiveList.Add(circuitNumberSubTextPrimitive);
		GC.KeepAlive(this);
		return primitiveList;
	}

	/// <summary>
	/// True if the origin format references subscript 2 or subscript 3 of a circuit number.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsCircuitNumber2And3Entity()
	{
		List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(GetOriginFormat());
		foreach (StringConvert.FormatComponent item in list)
		{
			if (item.PropertyID == "ElParentBoard.CircuitNumberSubScript2" || item.PropertyID == "ElParentBoard.CircuitNumberSubScript3")
			{
				GC.KeepAlive(this);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True if any origin-format component uses one of the seven slope-beam height properties.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsSlopeBeamProperties2023()
	{
		List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(GetOriginFormat());
		foreach (StringConvert.FormatComponent item in list)
		{
			if (item.PropertyID == "Route.TopHeightUpper" || item.PropertyID == "Route.TopHeightLower" || item.PropertyID == "Route.BottomHeightOfBeamUpper" || item.PropertyID == "Route.BottomHeightOfBeamLower" || item.PropertyID == "Route.BottommostHeightOfBeam" || item.PropertyID == "Route.BottommostHeightOfBeamUpper" || item.PropertyID == "Route.BottommostHeightOfBeamLower")
			{
				GC.KeepAlive(this);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Requires both a slope-symbol property component and a linked entity whose runtime type is
	/// exactly Duct; subclasses fail the typeof comparison. The main link is checked first. Lead
	/// lines are checked only when the internal and external lead-line ID lists have equal counts,
	/// pairing them by index.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsSlopeDuctPropertiesAndRectDuctEntity2023()
	{
		List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(GetOriginFormat());
		foreach (StringConvert.FormatComponent item in list)
		{
			if (item.PropertyID == "Route.SlopeWithSymbol" || item.PropertyID == "FormatedString.FormatedSlopeWithSymbol" || item.PropertyID == "FormatedString.FormatedSlopeSymbol")
			{
				DbEntity dbEntity = FindEntity(ExternalLinkID, LinkID);
				if (dbEntity != null && typeof(Duct) == dbEntity.GetType())
				{
					GC.KeepAlive(this);
					return true;
				}
				if (LeadLineEntIDs != null && LeadLineEntIDs.Count > 0 && ExternalLeadLineEntIDs != null && LeadLineEntIDs.Count == ExternalLeadLineEntIDs.Count)
				{
					int count = LeadLineEntIDs.Count;
					int leadIndex = 0;
					if (0 < count)
					{
						do
						{
							uint externalID = ExternalLeadLineEntIDs[leadIndex];
							uint linkID = LeadLineEntIDs[leadIndex];
							DbEntity dbEntity2 = FindEntity(externalID, linkID);
							if (dbEntity2 != null && typeof(Duct) == dbEntity2.GetType())
							{
								GC.KeepAlive(this);
								return true;
							}
							leadIndex++;
						}
						while (leadIndex < count);
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same pattern as the slope-duct check, but with six naming or size properties and an entity
	/// whose exact type is Cell.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsCellNamePropertiesAndCell2024()
	{
		List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(GetOriginFormat());
		foreach (StringConvert.FormatComponent item in list)
		{
			if (item.PropertyID == "FormatedString.FormatedSize" || item.PropertyID == "Parts.名称" || item.PropertyID == "Aggregate.AggregateItem" || item.PropertyID == "Common.Appellation" || item.PropertyID == "Parts.CellKindKey" || item.PropertyID == "Parts.CellNameKey")
			{
				DbEntity dbEntity = FindEntity(ExternalLinkID, LinkID);
				if (dbEntity != null && typeof(Cell) == dbEntity.GetType())
				{
					GC.KeepAlive(this);
					return true;
				}
				if (LeadLineEntIDs != null && LeadLineEntIDs.Count > 0 && ExternalLeadLineEntIDs != null && LeadLineEntIDs.Count == ExternalLeadLineEntIDs.Count)
				{
					int count = LeadLineEntIDs.Count;
					int leadIndex = 0;
					if (0 < count)
					{
						do
						{
							uint externalID = ExternalLeadLineEntIDs[leadIndex];
							uint linkID = LeadLineEntIDs[leadIndex];
							DbEntity dbEntity2 = FindEntity(externalID, linkID);
							if (dbEntity2 != null && typeof(Cell) == dbEntity2.GetType())
							{
								GC.KeepAlive(this);
								return true;
							}
							leadIndex++;
						}
						while (leadIndex < count);
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	///  文書欄表示部品の差込み結果と、リンク指定を置き換える
	/// </summary>
	public string ReplaceStringFormatForRouteInfomation(string format, Dictionary<string, string> replacedIDs)
	{
		// Five parallel collections indexed by component: link names, entity ID strings, property
		// IDs, parameter types and display values.
		StringCollection stringCollection = new StringCollection();
		StringCollection stringCollection2 = new StringCollection();
		StringCollection stringCollection3 = new StringCollection();
		StringCollection stringCollection4 = new StringCollection();
		StringCollection stringCollection5 = new StringCollection();
		string text = null;
		string entityIDText = null;
		string propertyID = null;
		string parameterType = null;
		string displayValue = null;
		StringConvert.DivStringFormat(format, stringCollection, stringCollection2, stringCollection3, stringCollection4, stringCollection5);
		int componentIndex;
		int linkIndex;
		if (0 < stringCollection.Count)
		{
			componentIndex = 0;
			do
			{
				// Both IDs stay 0 when the entity ID string is empty or fails to parse. Such
				// components then go through the internal linkage-item scan below.
				uint externalID = 0u;
				uint entityID = 0u;
				string entityIDString;
				if (!string.IsNullOrEmpty(entityIDString = stringCollection2[componentIndex]) && TryParseEntityIDString(entityIDString, ref externalID, ref entityID))
				{
					FindEntity(externalID, entityID);
				}
				// The scan runs from last to first and never breaks, so when several TextLink
				// items share the ID, the lowest-index item's name is the one that remains. For
				// example, if items 1 and 3 both match, item 3's name is written first and item
				// 1's name overwrites it.
				if (externalID == 0)
				{
					linkIndex = base.CountLinkageItem() - 1;
					if (linkIndex >= 0)
					{
						do
						{
							LinkageItem linkageItem;
							if ((linkageItem = GetLinkageItem(linkIndex)) != null && linkageItem.Name.StartsWith("TextLink") && linkageItem.ID == entityID)
							{
								stringCollection[componentIndex] = linkageItem.Name;
							}
							linkIndex += -1;
						}
						while (linkIndex >= 0);
					}
				}
				// Components with a null link name are plain text and are left as they are.
				if ((text = stringCollection[componentIndex]) != null)
				{
					entityIDText = stringCollection2[componentIndex];
					propertyID = stringCollection3[componentIndex];
					parameterType = stringCollection4[componentIndex];
					displayValue = stringCollection5[componentIndex];
					// The property ID is always replaced. The registered property name becomes the
					// candidate display value, but it is stored only if IsChangeLinkageValue
					// returns true. For example, with "A.X" mapped to "A.Y", the component becomes
					// A.Y, and its display value changes only on a true result.
					if (replacedIDs.ContainsKey(propertyID))
					{
						stringCollection3[componentIndex] = replacedIDs[propertyID];
						propertyID = replacedIDs[propertyID];
						if (ValleLia.Application.PropertyInfos.Contains(propertyID))
						{
							PropertyInfo propertyInfo = ValleLia.Application.PropertyInfos.FindInfo(propertyID);
							if (propertyInfo != null)
							{
								displayValue = propertyInfo.Name;
							}
						}
						if (IsChangeLinkageValue(ref text, ref entityIDText, ref propertyID, ref parameterType, ref displayValue))
						{
							stringCollection5[componentIndex] = displayValue;
						}
					}
				}
				componentIndex++;
			}
			while (componentIndex < stringCollection.Count);
		}
		string result = StringConvert.JoinStringFormat(stringCollection, stringCollection2, stringCollection3, stringCollection4, stringCollection5);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	///  文書欄表示部品中の不要になったリンク指定を削除する
	/// </summary>
	public string DeleteStringFormatForRouteInfomation(string format, ValleLia.Tools.StringCollection deleteIDs)
	{
		StringCollection stringCollection = new StringCollection();
		StringCollection stringCollection2 = new StringCollection();
		StringCollection stringCollection3 = new StringCollection();
		StringCollection stringCollection4 = new StringCollection();
		StringCollection stringCollection5 = new StringCollection();
		StringConvert.DivStringFormat(format, stringCollection, stringCollection2, stringCollection3, stringCollection4, stringCollection5);
		// Collects indexes in ascending order while scanning.
		List<uint> list = new List<uint>();
		int componentIndex;
		int linkIndex;
		if (0 < stringCollection.Count)
		{
			componentIndex = 0;
			do
			{
				uint externalID = 0u;
				uint entityID = 0u;
				string entityIDString;
				if (!string.IsNullOrEmpty(entityIDString = stringCollection2[componentIndex]) && TryParseEntityIDString(entityIDString, ref externalID, ref entityID))
				{
					FindEntity(externalID, entityID);
				}
				if (externalID == 0)
				{
					linkIndex = base.CountLinkageItem() - 1;
					if (linkIndex >= 0)
					{
						do
						{
							LinkageItem linkageItem;
							if ((linkageItem = GetLinkageItem(linkIndex)) != null && linkageItem.Name.StartsWith("TextLink") && linkageItem.ID == entityID)
							{
								stringCollection[componentIndex] = linkageItem.Name;
							}
							linkIndex += -1;
						}
						while (linkIndex >= 0);
					}
				}
				if (stringCollection[componentIndex] != null)
				{
					string text = stringCollection3[componentIndex];
					if (deleteIDs.Contains(text))
					{
						list.Add((uint)componentIndex);
					}
				}
				componentIndex++;
			}
			while (componentIndex < stringCollection.Count);
		}
		// Removes from the highest index downward, so earlier removals do not shift indexes still
		// waiting to be removed. For example, for [1,3], index 3 is removed before index 1.
		linkIndex = list.Count - 1;
		if (linkIndex >= 0)
		{
			do
			{
				stringCollection.RemoveAt((int)list[linkIndex]);
				stringCollection2.RemoveAt((int)list[linkIndex]);
				stringCollection3.RemoveAt((int)list[linkIndex]);
				stringCollection5.RemoveAt((int)list[linkIndex]);
				stringCollection4.RemoveAt((int)list[linkIndex]);
				linkIndex += -1;
			}
			while (linkIndex >= 0);
		}
		string result = StringConvert.JoinStringFormat(stringCollection, stringCollection2, stringCollection3, stringCollection4, stringCollection5);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Scans the drawn StringFormat, not the origin format. Only components that have a link name
	/// and a parseable entity ID count, and external entities are considered only when
	/// includeExternalEntities is true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsEntityWithExternalProperty([MarshalAs(UnmanagedType.U1)] bool includeExternalEntities)
	{
		uint externalID = 0u;
		uint linkID = 0u;
		foreach (StringConvert.FormatComponent item in StringConvert.DivStringFormat(StringFormat))
		{
			if (item.LinkName == null || !TryParseEntityIDString(item.EntityID, ref externalID, ref linkID))
			{
				continue;
			}
			if (includeExternalEntities || externalID == 0)
			{
				PartsEntity partsEntity = FindEntity(externalID, linkID) as PartsEntity;
				if (partsEntity != null && partsEntity.HasExternalPartsProperty())
				{
					GC.KeepAlive(this);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	///  文書欄表示部品にPurpose.SystemPurposeが含まれているか調べる
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsSystemPurposeProperty2025()
	{
		// The overload matches by prefix, so any property ID that begins with this text also
		// counts.
		string text = "Purpose.SystemPurpose";
		return ContainsFormatComponentPropertyIDs(new string[] { text });
	}

	/// <summary>
	/// With a type filter, components without an entity ID are skipped, and so are components whose
	/// entity is found but has a different exact type. Components whose entity is not found are
	/// still tested. Property IDs match by StartsWith. A null or empty array always yields false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsFormatComponentPropertyIDs(Type type, string[] containsPropertyIDs)
	{
		if (containsPropertyIDs == null)
		{
			return false;
		}
		int idIndex;
		List<StringConvert.FormatComponent> list = StringConvert.DivStringFormat(stringFormat);
		foreach (StringConvert.FormatComponent item in list)
		{
			if (type != null)
			{
				if (string.IsNullOrEmpty(item.EntityID))
				{
					continue;
				}
				uint externalID = 0u;
				uint entityIDAndExternalID = StringConvert.GetEntityIDAndExternalID(item.EntityID, ref externalID);
				DbEntity dbEntity = FindEntity(externalID, entityIDAndExternalID);
				if (dbEntity != null && dbEntity.GetType() != type)
				{
					continue;
				}
			}
			if (string.IsNullOrEmpty(item.PropertyID))
			{
				continue;
			}
			idIndex = 0;
			if (0 >= containsPropertyIDs.Length)
			{
				continue;
			}
			do
			{
				if (item.PropertyID.StartsWith(containsPropertyIDs[idIndex]))
				{
					GC.KeepAlive(this);
					return true;
				}
				idIndex++;
			}
			while (idIndex < containsPropertyIDs.Length);
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool ContainsFormatComponentPropertyIDs(string[] containsPropertyIDs)
	{
		return ContainsFormatComponentPropertyIDs(null, containsPropertyIDs);
	}

	public int CountLinkageItemWithExternal()
	{
		// The total counts internal linkage items plus every item inside the external-ID groups.
		int count = CountLinkageItem();
		if (externalLinkageItemDict != null)
		{
			count += externalLinkageItemDict.Values.Sum(list => list.Count);
		}
		GC.KeepAlive(this);
		return count;
	}

	/// <summary>
	/// Maps one flat index onto internal items, then onto external groups sorted by ID, matching
	/// CountLinkageItemWithExternal. For example, with 2 internal items and groups {5: 3 items, 9:
	/// 1 item}, index 4 gives item 2 of group 5, and index 5 gives item 0 of group 9. External
	/// items are returned as new LinkageItem copies. An index past the end returns null and leaves
	/// externalID as it was passed.
	/// </summary>
	public LinkageItem GetLinkageItemWithExternal(int index, ref uint externalID)
	{
		if (index < 0)
		{
			return null;
		}
		int internalCount = CountLinkageItem();
		Dictionary<uint, List<LinkageItem>> dictionary;
		if (index < internalCount)
		{
			externalID = 0u;
			return GetLinkageItem(index);
		}
		if ((dictionary = externalLinkageItemDict) != null)
		{
			index -= internalCount;
			List<uint> externalIds = new List<uint>(dictionary.Keys);
			externalIds.Sort();
			int groupStart = 0;
			foreach (uint item in externalIds)
			{
				List<LinkageItem> groupItems = externalLinkageItemDict[item];
				int groupEnd = groupItems.Count + groupStart;
				if (index < groupEnd)
				{
					externalID = item;
					LinkageItem result = new LinkageItem(groupItems[index - groupStart]);
					GC.KeepAlive(this);
					return result;
				}
				groupStart = groupEnd;
			}
		}
		GC.KeepAlive(this);
		return null;
	}

	/// <summary>
	/// External groups are searched first, in dictionary order, and the first item with that name
	/// is returned as a copy of its four fields. Otherwise externalID is reset to 0 and the
	/// internal item with that name is returned.
	/// </summary>
	public LinkageItem GetLinkageItemWithExternal(string linkageName, ref uint externalID)
	{
		Dictionary<uint, List<LinkageItem>> dictionary;
		if ((dictionary = externalLinkageItemDict) != null)
		{
			foreach (uint key in dictionary.Keys)
			{
				foreach (LinkageItem current in externalLinkageItemDict[key])
				{
					if (!(current.Name == linkageName))
					{
						continue;
					}
					externalID = key;
					LinkageItem result = new LinkageItem
					{
						Name = current.Name,
						ID = current.ID,
						Parameter1 = current.Parameter1,
						Parameter2 = current.Parameter2
					};
					GC.KeepAlive(this);
					return result;
				}
			}
		}
		externalID = 0u;
		return GetLinkageItem(linkageName);
	}

	/// <summary>
	/// Backup runs before the lead-line points are cleared, and only for polyline texts.
	/// </summary>
	public void ClearPolyline()
	{
		if (Polyline)
		{
			Backup();
			leadLinePoints.Clear();
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	///  引数 trackerName より該当する行を削除する。
	///  削除した行の文字列を返却する
	/// </summary>
	public string DeleteTextLine(string trackerName)
	{
		// The tracker number is 1-based, and 0 means no line. For example, a parsed number of 2
		// removes and returns the second line. An out-of-range number returns null and leaves the
		// format unchanged.
		if (!trackerName.StartsWith("ReplacementTextPoint"))
		{
			GC.KeepAlive(this);
			return null;
		}
		int parameterParenthesisToInt = StringConvert.GetParameterParenthesisToInt(trackerName, 0);
		if (parameterParenthesisToInt == 0)
		{
			GC.KeepAlive(this);
			return null;
		}
		parameterParenthesisToInt--;
		string[] array = OriginFormat.Replace("\r\n", "\n").Split('\n');
		string result = null;
		if (parameterParenthesisToInt >= 0 && parameterParenthesisToInt < array.Length)
		{
			List<string> list = new List<string>();
			int lineIndex = 0;
			if (0 < array.Length)
			{
				do
				{
					if (lineIndex == parameterParenthesisToInt)
					{
						result = array[lineIndex];
					}
					else
					{
						list.Add(array[lineIndex]);
					}
					lineIndex++;
				}
				while (lineIndex < array.Length);
			}
			// Lines are split after turning CRLF into LF. They are rejoined with CRLF if the
			// original contained any CRLF, and with LF otherwise.
			OriginFormat = string.Join((!OriginFormat.Contains("\r\n")) ? "\n" : "\r\n", list);
		}
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>  
	///      対象器具から既に存在する同種で同じ挿入先の文書欄を削除する
	/// </summary>
	public void RemoveOtherRouteInfomationByBasePoint(DbEntity ent)
	{
		// External entities are skipped entirely.
		if (ent.IsExternal)
		{
			GC.KeepAlive(this);
		}
		else
		{
			List<uint> linkedList = ent.GetLinkedList();
			if (linkedList == null)
			{
				GC.KeepAlive(this);
			}
			else
			{
				uint externalID = default(uint);
				// Every other text linked to ent that has a RouteInfomationLink item is deleted
				// when it matches this text on offset, fabricate and cell-number kind, viewport
				// name and a near base point. The break stops examining that text's remaining
				// items once it has been deleted.
				foreach (uint item in linkedList)
				{
					if (item == ID)
					{
						continue;
					}
					RouteInfomationText routeInfomationText = FindEntity(item) as RouteInfomationText;
					if (routeInfomationText == null)
					{
						continue;
					}
					for (int linkIndex = routeInfomationText.CountLinkageItemWithExternal() - 1; linkIndex >= 0; linkIndex--)
					{
						LinkageItem linkageItemWithExternal;
						if ((linkageItemWithExternal = routeInfomationText.GetLinkageItemWithExternal(linkIndex, ref externalID)) != null && linkageItemWithExternal.Name.StartsWith("RouteInfomationLink"))
						{
							Point offset = Offset;
							if (routeInfomationText.Offset == offset && routeInfomationText.IsFabricateText() == IsFabricateText() && routeInfomationText.IsCellNumberText() == IsCellNumberText() && ViewportName == routeInfomationText.ViewportName)
							{
								Point basePoint = routeInfomationText.BasePoint;
								Point basePoint2 = BasePoint;
								if (basePoint2.IsNear(basePoint))
								{
									routeInfomationText.Delete();
									break;
								}
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
		}
	}

	public void UpdateLink(ElectricWire wire)
	{
		uint by = 0u;
		LinkageItem linkageItemWithExternal = GetLinkageItemWithExternal("RouteInfomationLink", ref by);
		// Relinks only when an existing RouteInfomationLink has Parameter1 set and it differs from
		// the wire's pass-linked center points.
		if (linkageItemWithExternal != null && !string.IsNullOrEmpty(linkageItemWithExternal.Parameter1))
		{
			string passLinkedCenterPoints = PrmName.GetPassLinkedCenterPoints(GetElectricWireLinkNo(wire));
			if (linkageItemWithExternal.Parameter1 != passLinkedCenterPoints)
			{
				// Absolute positions are captured before relinking because UpdateRouteData may
				// move BasePoint. Offsets are then recomputed so the text stays where it was. For
				// example, base (10,0) with offset (2,3) gives (12,3); if the base moves to
				// (11,0), the offset becomes (1,3).
				Point? value = null;
				Point? value2 = null;
				Point offset = Offset;
				Point value3 = BasePoint + offset;
				value = value3;
				// The lead-line point is captured only when there is a line and Offset is
				// non-empty.
				if (HaveLine)
				{
					Point offset2 = Offset;
					if (!offset2.IsEmpty())
					{
						offset2 = LeadLineOffset;
						Point value4 = BasePoint + offset2;
						value2 = value4;
					}
				}
				// Polyline points are saved here and restored after relinking.
				PointArray pointArray = null;
				if (Polyline)
				{
					pointArray = LinePoints;
				}
				AddLinkageItemWithExternal("RouteInfomationLink", wire, passLinkedCenterPoints, null);
				UpdateRouteData();
				if (value.HasValue)
				{
					var basePoint = BasePoint;
					var value5 = value.Value - basePoint;
					Offset = value5;
				}
				if (value2.HasValue)
				{
					var basePoint2 = BasePoint;
					var value6 = value2.Value - basePoint2;
					LeadLineOffset = value6;
				}
				if (Polyline)
				{
					LinePoints = pointArray;
				}
			}
		}
	}

	/// <summary>
	/// Overwrites this entity with baseText's state, scales the primitive to the surface, orients
	/// it to the display vector and normal, and returns the resulting bounding box.
	/// </summary>
	public Box GetUnifiedBoundingBox(IDrawingSurface drawingSurface, RouteInfomationText baseText)
	{
		Copy(baseText);
		primitive.UnifyScale(drawingSurface);
		Point viewVector = default(Point);
		Point viewNormal = default(Point);
		GetDispVector(drawingSurface, ref viewVector, ref viewNormal);
		primitive.Vector = viewVector;
		primitive.Normal = viewNormal;
		Box boundingBox = primitive.GetBoundingBox();
		GC.KeepAlive(this);
		return boundingBox;
	}
}
