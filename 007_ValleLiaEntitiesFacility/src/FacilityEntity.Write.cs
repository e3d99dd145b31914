/*
 * Saves a facility part's state through a DictionaryWriter as named key/value entries, after the
 * fields the base type writes. Optional data is guarded in one of three ways: a Boolean presence
 * flag followed by the data, a count of 0 standing for nothing, or keys simply left out when the
 * value is null. Lists and dictionaries are flattened into numbered keys (name.0, name.1, and so
 * on) behind a count. Nested objects write themselves under a key prefix passed in. The helper
 * WriteIDList gives the three ID lists one shared layout.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// 機器類線図エンティティ: saving.
	/// </summary>
	public abstract partial class FacilityEntity
	{
		/// <summary>
		/// Saves the part's properties to a drawing file after the base fields, under the keys Read
		/// takes them back from (FacilityEntity.CopyAndRead.cs): each list behind its flag and count, each
		/// optional setting behind its Exist flag, the sub-scripts always in the counted layout.
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			writer.WriteInt16("PenColor", this.penColor);
			writer.WriteInt16("PenWidth", this.penWidth);
			writer.WriteInt16("PenPattern", this.penPattern);
			writer.WriteUInt32("CGColor", this.cgColor);

			writer.WriteID("ContainerID", this.containerID);
			writer.WriteBoolean("Single", this.single);

			WriteIDList(writer, "ViewportIDs", this.viewportIDs);
			WriteIDList(writer, "HideViewportIDs", this.hideViewportIDs);

			writer.WriteBoolean("InsulationFlag", this.insulationFlag);
			writer.WriteBoolean("AutoInsulation", this.isAutoInsulation);
			writer.WriteDouble("InsulationThickness", this.insulationThickness);
			writer.WriteBoolean("InsulationBasicNotDisp", this.insulationBasicNotDisp);

			WriteIDList(writer, "InsulationDispViewportIDs", this.insulationDispViewportIDs);

			// A null dictionary writes only SingleScales = false. An empty one writes true and a
			// count of 0, so the two cases stay distinct in the file.
			writer.WriteBoolean("SingleScales", this.singleScales != null);
			if (this.singleScales != null)
			{
				writer.WriteInt32("SingleScalesCount", this.singleScales.Count);
				// The index pairs each ID with its value in the dictionary's enumeration order.
				// The first entry goes to SingleScaleID.0 and SingleScale.0, the second to the .1
				// keys.
				int no = 0;
				foreach (KeyValuePair<uint, double> pair in this.singleScales)
				{
					writer.WriteID("SingleScaleID." + no, pair.Key);
					writer.WriteDouble("SingleScale." + no, pair.Value);
					++no;
				}
			}

			writer.WriteDouble("SingleScale", this.singleScale);
			writer.WriteDouble("SingleScaleVerticalPipe", this.singleScaleVerticalPipe);
			writer.WriteDouble("SingleScaleVerticalDuctW", this.singleScaleVerticalDuctW);
			writer.WriteDouble("SingleScaleVerticalDuctH", this.singleScaleVerticalDuctH);

			writer.WriteString("DesignSymbolPartsID", this.designSymbolPartsID);
			writer.WriteString("DesignSymbolPartsRevID", this.designSymbolPartsRevID);

			writer.WriteBoolean("SingleHides", this.singleHides != null);
			if (this.singleHides != null)
			{
				writer.WriteInt32("SingleHidesCount", this.singleHides.Count);
				int no = 0;
				foreach (KeyValuePair<uint, bool> pair in this.singleHides)
				{
					writer.WriteID("SingleHideID." + no, pair.Key);
					writer.WriteBoolean("SingleHide." + no, pair.Value);
					++no;
				}
			}

			// Flange types and display levels carry no presence flag: a count of 0 reads back as null.
			int flangeTypesCount = (this.flangeTypes != null) ? this.flangeTypes.Count : 0;
			writer.WriteInt32("FlangeTypesCount", flangeTypesCount);
			if (flangeTypesCount > 0)
			{
				int no = 0;
				// Uses the same numbering as the scales above: FlangeTypeID.n sits beside
				// FlangeType.n, and the enum is written through WriteEnum.
				foreach (KeyValuePair<uint, FlangeTypeFlag> pair in this.flangeTypes)
				{
					writer.WriteID("FlangeTypeID." + no, pair.Key);
					writer.WriteEnum<FlangeTypeFlag>("FlangeType." + no, pair.Value);
					++no;
				}
			}

			int displayLevelsCount = (this.displayLevels != null) ? this.displayLevels.Count : 0;
			writer.WriteInt32("DisplayLevelsCount", displayLevelsCount);
			if (displayLevelsCount > 0)
			{
				int no = 0;
				foreach (KeyValuePair<uint, DisplayLevelFlag> pair in this.displayLevels)
				{
					writer.WriteID("DisplayLevelID." + no, pair.Key);
					writer.WriteEnum<DisplayLevelFlag>("DisplayLevel." + no, pair.Value);
					++no;
				}
			}

			// The counted layout; a file without SymbolSubScriptCount is read as the old one.
			int symbolSubScriptCount = (this.symbolSubScriptItems != null) ? this.symbolSubScriptItems.Count : 0;
			writer.WriteInt32("SymbolSubScriptCount", symbolSubScriptCount);
			for (int no = 0; no < symbolSubScriptCount; no++)
			{
				// Each item writes its own keys and is handed its index so they stay apart. The
				// loop indexes the list directly, so items are saved in list order.
				this.symbolSubScriptItems[no].Write(writer, no);
			}

			writer.WriteDouble("SymbolSubscriptStandardScale", this.symbolSubscriptStandardScale);

			writer.WriteString("BaseFloorName", this.baseFloorName);

			writer.WriteBoolean("FlowDisp", this.flowDisp);
			writer.WriteBoolean("UnfixedSize", this.unfixedSize);
			writer.WriteBoolean("SingleUnContinuumDisp", this.singleUnContinuumDisp);

			writer.WriteInt16("SinglePenWidth", this.singlePenWidth);
			writer.WriteInt16("SinglePenPattern", this.singlePenPattern);

			writer.WriteID("PurposeID", this.purposeID);

			writer.WriteBoolean("FabricateData", this.yFabricateDatas != null);
			if (this.yFabricateDatas != null)
			{
				// One entry per numbering type, under the keys Read looks for.
				YFabricateData.NumberingTypeFlag[] types = { YFabricateData.NumberingTypeFlag.NoSet, YFabricateData.NumberingTypeFlag.PipeGroup, YFabricateData.NumberingTypeFlag.PipeSingle };
				foreach (YFabricateData.NumberingTypeFlag type in types)
				{
					string keyName = YFabricateData.get_SystematicDicKey(type);
					YFabricateData data;
					// A numbering type with no entry, or with a null one, writes no keys at all,
					// even though the FabricateData flag above is already true.
					if (!this.yFabricateDatas.TryGetValue(keyName, out data) || data == null)
					{
						continue;
					}
					// Every field key is the type's dictionary key plus a suffix, so the data of
					// the three types never share a key.
					writer.WriteString(keyName + "SystematicName", data.SystematicName);
					writer.WriteString(keyName + "SystematicSubCode", data.SystematicSubCode);
					writer.WriteInt16(keyName + "SystematicNumber", data.SystematicNumber);
					writer.WriteInt16(keyName + "SystematicJointNumber", data.SystematicJointNumber);
					writer.WriteEnum<YFabricateData.NumberingTypeFlag>(keyName + "PipeNumberingType", data.PipeNumberingType);
					writer.WriteEnum<YFabricateData.UnitChartFlag>(keyName + "UnitChartUse", data.UnitChartUse);
					writer.WriteBoolean(keyName + "FablicateDuctUnit", data.DuctUnit);
					writer.WriteBoolean(keyName + "FablicateSpiralDuctUnit", data.SpiralDuctFabricate);
					data.Settings.Write(writer, keyName + "FabricateSetting.");
				}
			}

			// Written with no null check and no flag, so fabricateNumbering must be set whenever
			// Write runs.
			this.fabricateNumbering.Write(writer, "FabricateNumbering.");

			// There is no flag here. When methodDB is null none of the Method keys are written,
			// and their absence is all that marks it.
			if (this.methodDB != null)
			{
				writer.WriteString("MethodWeld", this.methodDB.Weld);
				writer.WriteString("MethodFlare", this.methodDB.Flare);
				writer.WriteString("MethodGrooving", this.methodDB.Grooving);
				writer.WriteString("MethodExpansion", this.methodDB.Expansion);
				writer.WriteString("MethodClincher", this.methodDB.Clincher);
				writer.WriteString("MethodBend", this.methodDB.Bend);
				writer.WriteString("MethodBurring", this.methodDB.Burring);
			}

			writer.WriteDouble("FlowVolume", this.flowVolume);
			writer.WriteDouble("AirVolume", this.airVolume);
			writer.WriteDouble("FlowVolumeDistribution", this.flowVolumeDistribution);
			writer.WriteDouble("FlowVolumeInput", this.flowVolumeInput);
			writer.WriteDouble("AirVolumeInput", this.airVolumeInput);
			writer.WriteBoolean("AutoDistributeCalcVolume", this.autoDistributeCalcVolume);
			writer.WriteBoolean("ReverseFlowDirectionDisplay", this.reverseFlowDirectionDisplay);

			writer.WriteString("ViewportName", this.viewportName);
			// Likewise, SharedViewportNames is left out entirely when the array is null.
			if (this.sharedViewportNames != null)
			{
				writer.WriteStringArray("SharedViewportNames", this.sharedViewportNames);
			}

			writer.WriteDouble("SingleScaleX", this.singleScaleX);
			writer.WriteDouble("SingleScaleY", this.singleScaleY);
			writer.WriteDouble("SingleScaleZ", this.singleScaleZ);

			writer.WriteByte("FloorDisplayCheckType", this.floorDisplayCheckType);

			// The settings that name views drop the views the drawing no longer has.
			var viewports = (this.Database != null) ? this.Database.Viewports : null;

			// When Database is null, viewports is null and is passed on as null to the emergency
			// lighting and speaker writers.
			writer.WriteBoolean("ExistEmergencyLightingSetting", this.emergencyLightingSetting != null);
			if (this.emergencyLightingSetting != null)
			{
				this.emergencyLightingSetting.Write(writer, viewports, "EmergencyLightingSetting");
			}

			writer.WriteBoolean("ExistCircuitNumberInfo", this.elCircuitNumberInfo != null);
			if (this.elCircuitNumberInfo != null)
			{
				this.elCircuitNumberInfo.Write(writer, "CircuitNumberInfo.");
			}

			writer.WriteBoolean("ExistBoardManagementInfo", this.elBoardManagementInfo_Old != null);
			if (this.elBoardManagementInfo_Old != null)
			{
				this.elBoardManagementInfo_Old.Write(writer, "BoardManagementInfo.");
			}

			// items is written without a presence flag or null check, so it must exist when Write
			// runs.
			this.items.Write(writer, "Items.");

			writer.WriteBoolean("ExistSpeakerSetting", this.speakerSetting != null);
			if (this.speakerSetting != null)
			{
				this.speakerSetting.Write(writer, viewports, "SpeakerSetting");
			}

			// Unlike the lists above, there is no dot before the index. The second pair, for
			// example, goes to OverWriteMethod.Key1 and OverWriteMethod.Value1.
			int overWriteMethodCount = (this.overWriteMethodDic != null) ? this.overWriteMethodDic.Count : 0;
			writer.WriteInt32("OverWriteMethodCount", overWriteMethodCount);
			if (overWriteMethodCount > 0)
			{
				int no = 0;
				foreach (KeyValuePair<string, string> pair in this.overWriteMethodDic)
				{
					writer.WriteString("OverWriteMethod.Key" + no, pair.Key);
					writer.WriteString("OverWriteMethod.Value" + no, pair.Value);
					++no;
				}
			}

			writer.WriteString("TargetRooms", this.targetRooms);

			// Keeps this object reachable until every write above has finished.
			GC.KeepAlive(this);
		}

		/// <summary>An ID list as Read takes it back: its flag, then (when there is one) its count and IDs.</summary>
		private static void WriteIDList(DictionaryWriter writer, string key, List<uint> ids)
		{
			writer.WriteBoolean(key, ids != null);
			if (ids != null)
			{
				// For example, two IDs under ViewportIDs write ViewportIDs = true,
				// ViewportIDsCount = 2, then ViewportIDs.0 and ViewportIDs.1. A null list writes
				// only the false flag, and an empty one writes true with a count of 0.
				writer.WriteInt32(key + "Count", ids.Count);
				for (int no = 0; no < ids.Count; no++)
				{
					writer.WriteID(key + "." + no, ids[no]);
				}
			}
		}
	}
}
