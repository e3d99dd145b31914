/*
 * Moves settings between a LocalSettingsData passed in and the dialog's own data field, and resets
 * them to defaults. The Load methods copy from the passed data into this.data or into files under
 * the local data folder, and the Save methods go the other way. The Clear methods reset this.data
 * by key prefix and zero counts, copy default files into the local data folder, or do both.
 * List-shaped settings are a Count key plus one key per index, so every copy reads the count first
 * and then walks indices 0 to count minus one. Other methods convert older route-information keys
 * into per-category keys, load layout and frame lists from a local or shared folder, and pass page
 * arguments to the settings panels in the tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Forms.Properties;
using ValleLia.Tools;
using ValleLia.Tools.IFCdirect;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Forms
{
	public partial class LocalSettingsDialog : Form, ILocalSettingsDialog, IHelpTopic
	{
		/// <summary>
		/// Loads layoutInfos and frameInfos, each sorted by its own order file. It returns false
		/// without replacing either list when sharing mode is on and ReadStartDocument fails, and
		/// returns true otherwise.
		/// </summary>
		private bool UpdateLayoutsAndFrames()
		{
			bool documentOpened = false;
			// In sharing mode the shared document must be opened before any file is read, so a
			// failed open ends the method before either field changes.
			if (this.SharingModeChecked && !Application.SharingSettings.ReadStartDocument())
			{
				// GC.KeepAlive keeps the dialog reachable up to this call and has no other effect;
				// the same call ends most methods here.
				GC.KeepAlive(this);
				return false;
			}
			// documentOpened records that ReadStartDocument succeeded, so the matching
			// ReadEndDocument at the end runs only in that case.
			if (this.SharingModeChecked)
			{
				documentOpened = true;
			}
			// The folder path is joined to sub-paths by plain concatenation, so it must already
			// end with a separator. For example, a folder ending in a backslash gives a path
			// ending in Layouts\layoutOrder.xml.
			string fullPathDocument;
			if (this.SharingModeChecked)
			{
				fullPathDocument = Application.SharingSettings.FullPathDocument;
			}
			else
			{
				fullPathDocument = Application.Directories.LocalDataFiles;
			}
			// The order file is loaded before the infos because Sort needs it; frames then follow
			// the same three steps.
			LayoutOrder layoutOrder = new LayoutOrder();
			layoutOrder.Load(fullPathDocument + "Layouts\\layoutOrder.xml");
			this.layoutInfos = new LayoutInfos();
			this.layoutInfos.Load(fullPathDocument + "Layouts\\");
			this.layoutInfos.Sort(layoutOrder);
			FrameOrder frameOrder = new FrameOrder();
			frameOrder.Load(fullPathDocument + "Frames\\frameOrder.xml");
			this.frameInfos = new FrameInfos();
			this.frameInfos.Load(fullPathDocument + "Frames\\");
			this.frameInfos.Sort(frameOrder);
			if (documentOpened)
			{
				Application.SharingSettings.ReadEndDocument();
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Copies legacy route-information format lists into per-category keys. Pipe, Duct and
		/// Electric all read the same legacy keys, so each of the three gets its own copy of one
		/// shared list, while Sleeve reads its own. For "Pipe" the count moves from
		/// StaticSettings.Facility.RouteInfomationFormatCount to
		/// StaticSettings.Facility.RouteInfomationPipeFormatCount. For "Sleeve" it moves from
		/// StaticSettings.Facility.SleeveFormatCount to
		/// StaticSettings.Facility.RouteInfomationSleeveFormatCount.
		/// </summary>
		private void ConvertRouteInfomationFormatKeys(SettingsProvider localSettings)
		{
			foreach (string text in new string[]
			{
				"Pipe",
				"Duct",
				"Electric",
				"Sleeve"
			})
			{
				string legacyPrefix;
				string panelName;
				if (text == "Sleeve")
				{
					legacyPrefix = "Sleeve";
					panelName = "SleeveAutoCreatePanel";
				}
				else
				{
					legacyPrefix = "RouteInfomation";
					panelName = "RouteInfomationTextCreatePanel";
				}
				string countSuffix = "FormatCount";
				int legacyCount = localSettings.GetInt32(string.Concat(new string[] { "StaticSettings.Facility.", legacyPrefix, countSuffix }), 0);
				// A legacy count of 0, or a missing count key, leaves the category untouched, and
				// not even the new count is written. A negative count skips the copy loop but
				// still writes a new count of 0.
				if (legacyCount != 0)
				{
					int writtenCount = 0;
					// stringCollection is seeded with the formats already in the application's
					// list for this category, so a legacy format equal to one of them is not
					// copied again.
					StringCollection stringCollection = new StringCollection();
					RouteInfomationFormatList routeInfomationFormatList = null;
					if (ValleLia.Application.RouteInfomationFormats != null)
					{
						routeInfomationFormatList = ValleLia.Application.RouteInfomationFormats.get_Item(text);
					}
					if (routeInfomationFormatList != null && routeInfomationFormatList.Count > 0)
					{
						foreach (RouteInfomationFormat routeInfomationFormat in routeInfomationFormatList)
						{
							stringCollection.Add(routeInfomationFormat.Format);
						}
					}
					int legacyIndex = 0;
					if (0 < legacyCount)
					{
						for (;;)
						{
							// A missing legacy format key yields this placeholder, which then goes
							// through ToLegitimateFormat like any stored value.
							string placeholder = "未設定";
							string formatSuffix = "FormatFormat";
							string legacyFormat = localSettings.GetString("StaticSettings.Facility." + legacyPrefix + formatSuffix + legacyIndex, placeholder);
							// ToLegitimateFormat may return null, and a null result is dropped
							// without taking a new slot.
							legacyFormat = ValleLia.Application.RouteInfomationFormats.ToLegitimateFormat(text, legacyFormat);
							if (!(legacyFormat == null))
							{
								// Formats already present in the current list, or already copied
								// in this pass, are skipped, so a duplicate never gets its own
								// slot and writtenCount counts only the ones written.
								if (!stringCollection.Contains(legacyFormat))
								{
									// The new format key includes the category. For example, the
									// third kept Duct format goes to
									// StaticSettings.Facility.RouteInfomationDuctFormatFormat2,
									// and its placement goes to
									// CmdPanel.RouteInfomationTextCreatePanel.Duct.Placement.2,
									// with LeftTop written when the legacy placement is missing.
									string newFormatSuffix = "FormatFormat";
									localSettings.set_String("StaticSettings.Facility.RouteInfomation" + text + newFormatSuffix + writtenCount, legacyFormat);
									string defaultPlacement = "LeftTop";
									string placementSuffix = ".Placement.";
									string panelPrefix = "CmdPanel.";
									string newPlacementSuffix = ".Placement.";
									string newPanelPrefix = "CmdPanel.RouteInfomationTextCreatePanel.";
									// The legacy placement key is read at legacyIndex + 1 and written at
									// writtenCount, so the old placement slots are one-based while the new
									// ones are zero-based and compacted. For example, legacy slot
									// 0 takes its placement from index 1 and, if kept, lands at
									// new index 0.
									localSettings.SetValue(newPanelPrefix + text + newPlacementSuffix + writtenCount, localSettings.GetString(panelPrefix + panelName + placementSuffix + (legacyIndex + 1), defaultPlacement));
									stringCollection.Add(legacyFormat);
									writtenCount++;
								}
							}
							legacyIndex++;
							if (legacyIndex >= legacyCount)
							{
								break;
							}
						}
					}
					string newCountSuffix = "FormatCount";
					// The new count is writtenCount, the number of entries actually written, not the
					// legacy count. If every legacy format was null or a duplicate, it is stored
					// as 0.
					localSettings.set_Int32("StaticSettings.Facility.RouteInfomation" + text + newCountSuffix, writtenCount);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Does nothing when RouteInformationSettings is null. When the settings have not been
		/// read, they are converted only if NeedtoConvertFrom2022 reports a need. When they have
		/// been read, Reset2022Setting is applied to the local settings instead.
		/// </summary>
		private void ConvertRouteInfomationFormatSettings(LocalSettingsData data)
		{
			RouteInformationLocalSettings routeInformationSettings = data.RouteInformationSettings;
			if (routeInformationSettings != null)
			{
				if (!routeInformationSettings.IsRead)
				{
					if (data.RouteInformationSettings.NeedtoConvertFrom2022(data.LocalSettings))
					{
						SettingsProvider localSettings = data.LocalSettings;
						data.RouteInformationSettings.ConvertFrom2022(localSettings, ValleLia.Application.RouteInfomationFormats);
					}
				}
				else
				{
					RouteInformationLocalSettings.Reset2022Setting(data.LocalSettings);
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Upgrades only toolbar info at SettingVersion 1 or lower. The default
		/// QuickAccessToolBarInfo.xml is loaded from the default data folder, and its floating
		/// setting is imported into the user's toolbar info. Null toolbar info is left alone.
		/// </summary>
		private void AddFloatingQuickAccessToolBarSetting(LocalSettingsData data)
		{
			ToolBarInfo quickAccessToolBarInfo = data.QuickAccessToolBarInfo;
			if (quickAccessToolBarInfo != null && quickAccessToolBarInfo.SettingVersion <= 1)
			{
				ToolBarInfo toolBarInfo = new ToolBarInfo();
				string text = "QuickAccessToolBarInfo.xml";
				toolBarInfo.Load(ValleLia.Application.Directories.DefaultLocalDataFiles + text);
				data.QuickAccessToolBarInfo.ImportFloatingSetting(toolBarInfo);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns true for exactly the two panel IDs listed, and false for every other ID.
		/// </summary>
		private bool SkipPanelToTreeView(string panelID)
		{
			return panelID == "Forms.InternetSettingPanel" || panelID == "Commands.Parts.PartsPackSettingPanel";
		}

		/// <summary>
		/// Returns the page's IsReflect flag, or false when the infos lookup for panelID yields
		/// null.
		/// </summary>
		private bool IsAddReflectTree(string panelID)
		{
			SettingsPageInfo settingsPageInfo = this.infos[panelID];
			if (settingsPageInfo != null)
			{
				GC.KeepAlive(this);
				return settingsPageInfo.IsReflect;
			}
			return false;
		}

		/// <summary>
		/// Sends pageArgs to the panel behind node. Null or empty pageArgs do nothing, and a panel
		/// that does not implement ILocalSettingsPanel receives no message.
		/// </summary>
		private void NotifyPageArgs(TreeNode node, string[] pageArgs)
		{
			if (pageArgs != null && pageArgs.Length != 0)
			{
				// node.Tag holds the panel once it has been created. A null or non-Control tag
				// makes DelayCreatePanel build the panel, and its result is used in the tag's
				// place.
				Control control = node.Tag as Control;
				if (control == null)
				{
					control = this.DelayCreatePanel(node);
				}
				ILocalSettingsPanel localSettingsPanel = control as ILocalSettingsPanel;
				if (localSettingsPanel != null)
				{
					localSettingsPanel.OnActionMessage(new LocalSettingsPanelActionMessageArgs(this, pageArgs));
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Copies the excluded-room list from the passed data into this.data, writing the count
		/// first and then RoomName.0 to RoomName.(count-1). Empty names are not written, so
		/// this.data keeps whatever it already held at that index. With Count 3 and RoomName.1
		/// empty, only indices 0 and 2 are written, yet Count becomes 3.
		/// </summary>
		private void LoadExcludeRoomSettings(LocalSettingsData data)
		{
			int roomCount = data.LocalSettings.GetInt32("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.Count", 0);
			this.data.LocalSettings.set_Int32("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.Count", roomCount);
			int roomIndex = 0;
			if (0 < roomCount)
			{
				do
				{
					string text = "";
					string @string = data.LocalSettings.GetString("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.RoomName." + roomIndex, text);
					if (!string.IsNullOrEmpty(@string))
					{
						this.data.LocalSettings.set_String("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.RoomName." + roomIndex, @string);
					}
					roomIndex++;
				}
				while (roomIndex < roomCount);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Mirrors LoadExcludeRoomSettings, copying from this.data into the passed data under the
		/// same keys and skipping empty names the same way.
		/// </summary>
		private void SaveExcludeRoomSettings(LocalSettingsData data)
		{
			int roomCount = this.data.LocalSettings.GetInt32("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.Count", 0);
			data.LocalSettings.set_Int32("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.Count", roomCount);
			int roomIndex = 0;
			if (0 < roomCount)
			{
				do
				{
					string text = "";
					string @string = this.data.LocalSettings.GetString("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.RoomName." + roomIndex, text);
					if (!string.IsNullOrEmpty(@string))
					{
						data.LocalSettings.set_String("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.RoomName." + roomIndex, @string);
					}
					roomIndex++;
				}
				while (roomIndex < roomCount);
			}
			GC.KeepAlive(this);
		}

		private void ClearExcludeRoomSettings()
		{
			this.data.LocalSettings.RemoveStartsWith("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.");
			// RemoveStartsWith also removes the Count key, so Count is written back as 0 to leave
			// an explicit empty list.
			this.data.LocalSettings.set_Int32("Cmd.Architecture.FireCompartmentExcludeRoomListDialog.Count", 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Restores the mapping file from the stream, then copies four indexed groups from the
		/// passed data into this.data. Unlike the excluded-room copy, empty strings are written
		/// too, so every index below each count is overwritten.
		/// </summary>
		private void LoadRevitSettings(LocalSettingsData data)
		{
			// The position is set back to 0 so the reader starts at the beginning of the stream,
			// whatever was read from or written to it before.
			data.RevitMEPMappingsStream.Position = 0L;
			string text = "RevitMEPMappings.xml";
			SectionFileReader.ReadFile(data.RevitMEPMappingsStream, ValleLia.Application.Directories.LocalDataFiles + text);
			// text now holds the shared key prefix, so text + "WallInfo.Name.2" is the name of the
			// third wall entry.
			text = "CmdPanel.RebroLink.RevitImportSettingsDialog.";
			// Each group is a Count key plus per-index fields. FireProofStructure has Group, Name,
			// Value and FireProofStructure, and FireCompartment has Group, Name and Value.
			// WallInfo and FloorMaterialInfo add WallMaterialName and FloorMaterialName to Group,
			// Name and Value. A count of 0 or less copies only the count.
			int structureCount = data.LocalSettings.GetInt32(text + "FireProofStructure.Count", 0);
			this.data.LocalSettings.set_Int32(text + "FireProofStructure.Count", structureCount);
			int structureIndex = 0;
			if (0 < structureCount)
			{
				do
				{
					string structureDefault = "";
					this.data.LocalSettings.set_String(text + "FireProofStructure.Group." + structureIndex, data.LocalSettings.GetString(text + "FireProofStructure.Group." + structureIndex, structureDefault));
					structureDefault = "";
					this.data.LocalSettings.set_String(text + "FireProofStructure.Name." + structureIndex, data.LocalSettings.GetString(text + "FireProofStructure.Name." + structureIndex, structureDefault));
					structureDefault = "";
					this.data.LocalSettings.set_String(text + "FireProofStructure.Value." + structureIndex, data.LocalSettings.GetString(text + "FireProofStructure.Value." + structureIndex, structureDefault));
					structureDefault = "";
					this.data.LocalSettings.set_String(text + "FireProofStructure.FireProofStructure." + structureIndex, data.LocalSettings.GetString(text + "FireProofStructure.FireProofStructure." + structureIndex, structureDefault));
					structureIndex++;
				}
				while (structureIndex < structureCount);
			}
			int compartmentCount = data.LocalSettings.GetInt32(text + "FireCompartment.Count", 0);
			this.data.LocalSettings.set_Int32(text + "FireCompartment.Count", compartmentCount);
			int compartmentIndex = 0;
			if (0 < compartmentCount)
			{
				do
				{
					string compartmentDefault = "";
					this.data.LocalSettings.set_String(text + "FireCompartment.Group." + compartmentIndex, data.LocalSettings.GetString(text + "FireCompartment.Group." + compartmentIndex, compartmentDefault));
					compartmentDefault = "";
					this.data.LocalSettings.set_String(text + "FireCompartment.Name." + compartmentIndex, data.LocalSettings.GetString(text + "FireCompartment.Name." + compartmentIndex, compartmentDefault));
					compartmentDefault = "";
					this.data.LocalSettings.set_String(text + "FireCompartment.Value." + compartmentIndex, data.LocalSettings.GetString(text + "FireCompartment.Value." + compartmentIndex, compartmentDefault));
					compartmentIndex++;
				}
				while (compartmentIndex < compartmentCount);
			}
			int wallCount = data.LocalSettings.GetInt32(text + "WallInfo.Count", 0);
			this.data.LocalSettings.set_Int32(text + "WallInfo.Count", wallCount);
			int wallIndex = 0;
			if (0 < wallCount)
			{
				do
				{
					string wallDefault = "";
					this.data.LocalSettings.set_String(text + "WallInfo.Group." + wallIndex, data.LocalSettings.GetString(text + "WallInfo.Group." + wallIndex, wallDefault));
					wallDefault = "";
					this.data.LocalSettings.set_String(text + "WallInfo.Name." + wallIndex, data.LocalSettings.GetString(text + "WallInfo.Name." + wallIndex, wallDefault));
					wallDefault = "";
					this.data.LocalSettings.set_String(text + "WallInfo.Value." + wallIndex, data.LocalSettings.GetString(text + "WallInfo.Value." + wallIndex, wallDefault));
					wallDefault = "";
					this.data.LocalSettings.set_String(text + "WallInfo.WallMaterialName." + wallIndex, data.LocalSettings.GetString(text + "WallInfo.WallMaterialName." + wallIndex, wallDefault));
					wallIndex++;
				}
				while (wallIndex < wallCount);
			}
			int floorMaterialCount = data.LocalSettings.GetInt32(text + "FloorMaterialInfo.Count", 0);
			this.data.LocalSettings.set_Int32(text + "FloorMaterialInfo.Count", floorMaterialCount);
			int floorMaterialIndex = 0;
			if (0 < floorMaterialCount)
			{
				do
				{
					string floorMaterialDefault = "";
					this.data.LocalSettings.set_String(text + "FloorMaterialInfo.Group." + floorMaterialIndex, data.LocalSettings.GetString(text + "FloorMaterialInfo.Group." + floorMaterialIndex, floorMaterialDefault));
					floorMaterialDefault = "";
					this.data.LocalSettings.set_String(text + "FloorMaterialInfo.Name." + floorMaterialIndex, data.LocalSettings.GetString(text + "FloorMaterialInfo.Name." + floorMaterialIndex, floorMaterialDefault));
					floorMaterialDefault = "";
					this.data.LocalSettings.set_String(text + "FloorMaterialInfo.Value." + floorMaterialIndex, data.LocalSettings.GetString(text + "FloorMaterialInfo.Value." + floorMaterialIndex, floorMaterialDefault));
					floorMaterialDefault = "";
					this.data.LocalSettings.set_String(text + "FloorMaterialInfo.FloorMaterialName." + floorMaterialIndex, data.LocalSettings.GetString(text + "FloorMaterialInfo.FloorMaterialName." + floorMaterialIndex, floorMaterialDefault));
					floorMaterialIndex++;
				}
				while (floorMaterialIndex < floorMaterialCount);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Reverses LoadRevitSettings: it writes the mapping file into a new stream and copies the
		/// same four groups and fields from this.data into the passed data.
		/// </summary>
		private void SaveRevitSettings(LocalSettingsData data)
		{
			// A fresh MemoryStream replaces any earlier one, so each save holds only the file as
			// it is now.
			data.RevitMEPMappingsStream = new MemoryStream();
			string text = "RevitMEPMappings.xml";
			SectionFileWriter.WriteFile(data.RevitMEPMappingsStream, ValleLia.Application.Directories.LocalDataFiles + text);
			text = "CmdPanel.RebroLink.RevitImportSettingsDialog.";
			int structureCount = this.data.LocalSettings.GetInt32(text + "FireProofStructure.Count", 0);
			data.LocalSettings.set_Int32(text + "FireProofStructure.Count", structureCount);
			int structureIndex = 0;
			if (0 < structureCount)
			{
				do
				{
					string structureDefault = "";
					data.LocalSettings.set_String(text + "FireProofStructure.Group." + structureIndex, this.data.LocalSettings.GetString(text + "FireProofStructure.Group." + structureIndex, structureDefault));
					structureDefault = "";
					data.LocalSettings.set_String(text + "FireProofStructure.Name." + structureIndex, this.data.LocalSettings.GetString(text + "FireProofStructure.Name." + structureIndex, structureDefault));
					structureDefault = "";
					data.LocalSettings.set_String(text + "FireProofStructure.Value." + structureIndex, this.data.LocalSettings.GetString(text + "FireProofStructure.Value." + structureIndex, structureDefault));
					structureDefault = "";
					data.LocalSettings.set_String(text + "FireProofStructure.FireProofStructure." + structureIndex, this.data.LocalSettings.GetString(text + "FireProofStructure.FireProofStructure." + structureIndex, structureDefault));
					structureIndex++;
				}
				while (structureIndex < structureCount);
			}
			int compartmentCount = this.data.LocalSettings.GetInt32(text + "FireCompartment.Count", 0);
			data.LocalSettings.set_Int32(text + "FireCompartment.Count", compartmentCount);
			int compartmentIndex = 0;
			if (0 < compartmentCount)
			{
				do
				{
					string compartmentDefault = "";
					data.LocalSettings.set_String(text + "FireCompartment.Group." + compartmentIndex, this.data.LocalSettings.GetString(text + "FireCompartment.Group." + compartmentIndex, compartmentDefault));
					compartmentDefault = "";
					data.LocalSettings.set_String(text + "FireCompartment.Name." + compartmentIndex, this.data.LocalSettings.GetString(text + "FireCompartment.Name." + compartmentIndex, compartmentDefault));
					compartmentDefault = "";
					data.LocalSettings.set_String(text + "FireCompartment.Value." + compartmentIndex, this.data.LocalSettings.GetString(text + "FireCompartment.Value." + compartmentIndex, compartmentDefault));
					compartmentIndex++;
				}
				while (compartmentIndex < compartmentCount);
			}
			int wallCount = this.data.LocalSettings.GetInt32(text + "WallInfo.Count", 0);
			data.LocalSettings.set_Int32(text + "WallInfo.Count", wallCount);
			int wallIndex = 0;
			if (0 < wallCount)
			{
				do
				{
					string wallDefault = "";
					data.LocalSettings.set_String(text + "WallInfo.Group." + wallIndex, this.data.LocalSettings.GetString(text + "WallInfo.Group." + wallIndex, wallDefault));
					wallDefault = "";
					data.LocalSettings.set_String(text + "WallInfo.Name." + wallIndex, this.data.LocalSettings.GetString(text + "WallInfo.Name." + wallIndex, wallDefault));
					wallDefault = "";
					data.LocalSettings.set_String(text + "WallInfo.Value." + wallIndex, this.data.LocalSettings.GetString(text + "WallInfo.Value." + wallIndex, wallDefault));
					wallDefault = "";
					data.LocalSettings.set_String(text + "WallInfo.WallMaterialName." + wallIndex, this.data.LocalSettings.GetString(text + "WallInfo.WallMaterialName." + wallIndex, wallDefault));
					wallIndex++;
				}
				while (wallIndex < wallCount);
			}
			int floorMaterialCount = this.data.LocalSettings.GetInt32(text + "FloorMaterialInfo.Count", 0);
			data.LocalSettings.set_Int32(text + "FloorMaterialInfo.Count", floorMaterialCount);
			int floorMaterialIndex = 0;
			if (0 < floorMaterialCount)
			{
				do
				{
					string floorMaterialDefault = "";
					data.LocalSettings.set_String(text + "FloorMaterialInfo.Group." + floorMaterialIndex, this.data.LocalSettings.GetString(text + "FloorMaterialInfo.Group." + floorMaterialIndex, floorMaterialDefault));
					floorMaterialDefault = "";
					data.LocalSettings.set_String(text + "FloorMaterialInfo.Name." + floorMaterialIndex, this.data.LocalSettings.GetString(text + "FloorMaterialInfo.Name." + floorMaterialIndex, floorMaterialDefault));
					floorMaterialDefault = "";
					data.LocalSettings.set_String(text + "FloorMaterialInfo.Value." + floorMaterialIndex, this.data.LocalSettings.GetString(text + "FloorMaterialInfo.Value." + floorMaterialIndex, floorMaterialDefault));
					floorMaterialDefault = "";
					data.LocalSettings.set_String(text + "FloorMaterialInfo.FloorMaterialName." + floorMaterialIndex, this.data.LocalSettings.GetString(text + "FloorMaterialInfo.FloorMaterialName." + floorMaterialIndex, floorMaterialDefault));
					floorMaterialIndex++;
				}
				while (floorMaterialIndex < floorMaterialCount);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copies the default mapping file over the local one, then clears each of the four groups
		/// by prefix. Each group's Count is written back as 0 because the prefix also removes the
		/// Count key.
		/// </summary>
		private void ClearRevitSettings()
		{
			string[] array = new string[] { "RevitMEPMappings.xml" };
			ValleLia.Application.Directories.FileCopy(ValleLia.Application.Directories.DefaultLocalDataFiles, ValleLia.Application.Directories.LocalDataFiles, array);
			this.data.LocalSettings.RemoveStartsWith("CmdPanel.RebroLink.RevitImportSettingsDialog.FireProofStructure.");
			this.data.LocalSettings.set_Int32("CmdPanel.RebroLink.RevitImportSettingsDialog.FireProofStructure.Count", 0);
			this.data.LocalSettings.RemoveStartsWith("CmdPanel.RebroLink.RevitImportSettingsDialog.FireCompartment.");
			this.data.LocalSettings.set_Int32("CmdPanel.RebroLink.RevitImportSettingsDialog.FireCompartment.Count", 0);
			this.data.LocalSettings.RemoveStartsWith("CmdPanel.RebroLink.RevitImportSettingsDialog.WallInfo.");
			this.data.LocalSettings.set_Int32("CmdPanel.RebroLink.RevitImportSettingsDialog.WallInfo.Count", 0);
			this.data.LocalSettings.RemoveStartsWith("CmdPanel.RebroLink.RevitImportSettingsDialog.FloorMaterialInfo.");
			this.data.LocalSettings.set_Int32("CmdPanel.RebroLink.RevitImportSettingsDialog.FloorMaterialInfo.Count", 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Load and Save differ only in direction. Load copies from the passed data into this.data,
		/// and Save copies from this.data into the passed data.
		/// </summary>
		private void LoadFabricateDuctFilterSettings(LocalSettingsData data)
		{
			CopyFabricateDuctFilterSettings(data.LocalSettings, this.data.LocalSettings);
		}

		private void SaveFabricateDuctFilterSettings(LocalSettingsData data)
		{
			CopyFabricateDuctFilterSettings(this.data.LocalSettings, data.LocalSettings);
		}

		/// <summary>
		/// For each export mode, loads the output filter settings stored in src under that mode's
		/// key and saves them to dst under the same key. The key is
		/// Cmd.Drawing.FabricateDuctExportDialog, then the mode's name, then .OutputFilterSettings.
		/// Loading always uses the numbering duct types, while saving uses a type list chosen by
		/// mode.
		/// </summary>
		private void CopyFabricateDuctFilterSettings(SettingsProvider src, SettingsProvider dst)
		{
			foreach (object obj in Enum.GetValues(typeof(FabricateDuctExportSettings.ExportModes)))
			{
				FabricateDuctExportSettings.ExportModes exportModes = (FabricateDuctExportSettings.ExportModes)obj;
				string text = "Cmd.Drawing.FabricateDuctExportDialog." + exportModes.ToString() + ".OutputFilterSettings";
				FabricateDuctExportSettings.OutputFilterSettings outputFilterSettings = new FabricateDuctExportSettings.OutputFilterSettings();
				outputFilterSettings.Load(src, text, exportModes, ValleLia.Application.EntityInfos.GetNumberingDuctTypes());
				// A mode other than the three named below is saved with this empty type list.
				List<string> list = new List<string>();
				if (exportModes == FabricateDuctExportSettings.ExportModes.イメージ)
				{
					list = ValleLia.Application.EntityInfos.GetFabricateDuctFPCExportTypes();
				}
				else if (exportModes == FabricateDuctExportSettings.ExportModes.板金加工)
				{
					list = ValleLia.Application.EntityInfos.GetFabricateDuctChartTypes();
				}
				else if (exportModes == FabricateDuctExportSettings.ExportModes.フランジ管理表)
				{
					list = ValleLia.Application.EntityInfos.GetFabricateDuctFlangeListTypes();
				}
				outputFilterSettings.Save(dst, text, exportModes, list);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Resets each export mode's filter keys in this.data, then refills them all from
		/// defaultData through the same copy used by Load and Save.
		/// </summary>
		private void ClearFabricateDuctFilterSettings(SettingsProvider defaultData)
		{
			foreach (object obj in Enum.GetValues(typeof(FabricateDuctExportSettings.ExportModes)))
			{
				FabricateDuctExportSettings.ExportModes exportModes = (FabricateDuctExportSettings.ExportModes)obj;
				string text = "Cmd.Drawing.FabricateDuctExportDialog." + exportModes.ToString() + ".OutputFilterSettings";
				// The prefix has no trailing dot, so every key that starts with it is removed,
				// including the Count key that is written back as 0 next.
				this.data.LocalSettings.RemoveStartsWith(text);
				this.data.LocalSettings.set_Int32(text + ".Count", 0);
			}
			CopyFabricateDuctFilterSettings(defaultData, this.data.LocalSettings);
		}

		/// <summary>
		/// Rewinds the stream to 0 before handing it, with the target path under the local data
		/// folder, to the reader, as LoadRevitSettings does for its mapping file.
		/// </summary>
		private void LoadSmokeExhaustDiffuserSelectionTableSettings(LocalSettingsData data)
		{
			data.SmokeExhaustDiffuserSelectionTableStream.Position = 0L;
			string text = "SmokeExhaustDiffuserSelectionTable.xlsx";
			SectionFileReader.ReadFile(data.SmokeExhaustDiffuserSelectionTableStream, ValleLia.Application.Directories.LocalDataFiles + text);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each save replaces the stream with a new MemoryStream and hands it, with the local file
		/// path, to the writer.
		/// </summary>
		private void SaveSmokeExhaustDiffuserSelectionTableSettings(LocalSettingsData data)
		{
			data.SmokeExhaustDiffuserSelectionTableStream = new MemoryStream();
			string text = "SmokeExhaustDiffuserSelectionTable.xlsx";
			SectionFileWriter.WriteFile(data.SmokeExhaustDiffuserSelectionTableStream, ValleLia.Application.Directories.LocalDataFiles + text);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Restores the local table by copying that one file from the default data folder into the
		/// local data folder.
		/// </summary>
		private void ClearSmokeExhaustDiffuserSelectionTableSettings(SettingsProvider defaultData)
		{
			string[] array = new string[] { "SmokeExhaustDiffuserSelectionTable.xlsx" };
			ValleLia.Application.Directories.FileCopy(ValleLia.Application.Directories.DefaultLocalDataFiles, ValleLia.Application.Directories.LocalDataFiles, array);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Loads the export save sets stored under Cmd.IFCdirect.ExportSettingsDialog in the passed
		/// data, and saves them under the same key into this.data.
		/// </summary>
		private void LoadIFCExportSettings(LocalSettingsData data)
		{
			ExportSaveSets exportSaveSets = new ExportSaveSets();
			exportSaveSets.Load("Cmd.IFCdirect.ExportSettingsDialog", data.LocalSettings);
			exportSaveSets.Save("Cmd.IFCdirect.ExportSettingsDialog", this.data.LocalSettings);
			GC.KeepAlive(this);
		}
	}
}
