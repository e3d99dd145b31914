/*
 * Collects drawing entities for one of several inspection types and either makes them blink in the
 * current document or writes them to a file the user picks. Each highlight method gets its
 * entities via GetEntities and passes their keys to SetBlinkEntities. Each export method follows
 * one sequence: gather candidates, show an error and return false if there are none, ask for a
 * file name and store it in saveFileName, sort, write with an output routine, then show a success
 * message. Settings entries supply a per-viewport exclusion list for air-volume tests and a saved
 * marker list for pressure tests.
 */
using System;
using System.Collections.Generic;

using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Tools;

using _Drawing = ValleLia.Drawing;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	public partial class DordeNoExport : Command
	{
		/// <summary>
		/// Builds a set of (ExternalID, EntityID) pairs so an entity found twice is added only
		/// once; for example two hits on key (0, 42) yield one entry. With no entities,
		/// SetBlinkEntities is not called at all, so whatever is blinking stays as it was.
		/// </summary>
		private void HighlightTargetEntitiesForConsentTest()
		{
			UInt32CollectionDictionary uint32CollectionDictionary;
			List<DbEntity> entities = this.GetEntities(DordeNoExport.DordeNoExportType.ConsentTest);
			if (entities.Count != 0)
			{
				uint32CollectionDictionary = new UInt32CollectionDictionary();
				foreach (DbEntity dbEntity1 in entities)
				{
					EntityKey entityKey1;
					EntityKey entityKey = dbEntity1.EntityKey;
					entityKey1 = dbEntity1.EntityKey;
					if (uint32CollectionDictionary.Contains(entityKey1.ExternalID, entityKey.EntityID))
					{
						continue;
					}
					EntityKey entityKey2 = dbEntity1.EntityKey;
					entityKey1 = dbEntity1.EntityKey;
					uint32CollectionDictionary.Add(entityKey1.ExternalID, entityKey2.EntityID);
				}
				((_Drawing.Document)this.Document).SetBlinkEntities(uint32CollectionDictionary, true);
				// GC.KeepAlive keeps this command object reachable up to this point; every exit
				// path in this file calls it before returning.
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// Same pair-deduplication and blink step as the consent-test version, but over the
		/// illuminance-test entities.
		/// </summary>
		private void HighlightTargetEntitiesForIlluminanceTest()
		{
			UInt32CollectionDictionary uint32CollectionDictionary;
			List<DbEntity> entities = this.GetEntities(DordeNoExport.DordeNoExportType.IlluminanceTest);
			if (entities.Count != 0)
			{
				uint32CollectionDictionary = new UInt32CollectionDictionary();
				foreach (DbEntity dbEntity1 in entities)
				{
					EntityKey entityKey1;
					EntityKey entityKey = dbEntity1.EntityKey;
					entityKey1 = dbEntity1.EntityKey;
					if (uint32CollectionDictionary.Contains(entityKey1.ExternalID, entityKey.EntityID))
					{
						continue;
					}
					EntityKey entityKey2 = dbEntity1.EntityKey;
					entityKey1 = dbEntity1.EntityKey;
					uint32CollectionDictionary.Add(entityKey1.ExternalID, entityKey2.EntityID);
				}
				((_Drawing.Document)this.Document).SetBlinkEntities(uint32CollectionDictionary, true);
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// Same pair-deduplication and blink step, over the trunk-line equipment entities.
		/// </summary>
		private void HighlightTargetEntitiesForTrunkLineEquipmentTest()
		{
			UInt32CollectionDictionary uint32CollectionDictionary;
			List<DbEntity> entities = this.GetEntities(DordeNoExport.DordeNoExportType.TrunkLineEquipmentTest);
			if (entities.Count != 0)
			{
				uint32CollectionDictionary = new UInt32CollectionDictionary();
				foreach (DbEntity dbEntity1 in entities)
				{
					EntityKey entityKey1;
					EntityKey entityKey = dbEntity1.EntityKey;
					entityKey1 = dbEntity1.EntityKey;
					if (uint32CollectionDictionary.Contains(entityKey1.ExternalID, entityKey.EntityID))
					{
						continue;
					}
					EntityKey entityKey2 = dbEntity1.EntityKey;
					entityKey1 = dbEntity1.EntityKey;
					uint32CollectionDictionary.Add(entityKey1.ExternalID, entityKey2.EntityID);
				}
				((_Drawing.Document)this.Document).SetBlinkEntities(uint32CollectionDictionary, true);
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>
		/// Unlike most export methods here, the candidates come through the viewport exclusion
		/// filter, and null is treated like an empty list. Sorting uses the same SortEntities as
		/// the trunk-line export.
		/// </summary>
		private bool ExportForAirVolumTest()
		{
			List<DbEntity> outputDBEntitiesForAirVolumTest = this.GetOutputDBEntitiesForAirVolumTest();
			if (outputDBEntitiesForAirVolumTest == null || outputDBEntitiesForAirVolumTest.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError("風量測定に出力する情報がありません。", "SPIDER+連携");
				GC.KeepAlive(this);
				return false;
			}
			// saveFileName is set even when the name is empty, so a cancelled dialog leaves it
			// empty rather than keeping an earlier name.
			string str = this.GetFileName();
			this.saveFileName = str;
			if (string.IsNullOrEmpty(str))
			{
				GC.KeepAlive(this);
				return false;
			}
			List<DbEntity> dbEntities = this.SortEntities(outputDBEntitiesForAirVolumTest);
			bool succeeded = this.OutputFile(dbEntities);
			if (succeeded)
			{
				ValleLia.Application.MessageBox.ShowInformation("風量測定を出力しました。", "SPIDER+連携");
			}
			GC.KeepAlive(this);
			return succeeded;
		}

		/// <summary>
		/// Markers are written directly with no sorting step, through a dedicated output routine
		/// rather than OutputFile. The error text tells the user to check the output-target setting
		/// when only the current view is selected, because that mode takes its markers from saved
		/// settings.
		/// </summary>
		private bool ExportForPressureTest()
		{
			bool succeeded;
			List<ValleLia.Entities.Drawing.Marker> outputMarkerEntitiesForPressureTest = this.GetOutputMarkerEntitiesForPressureTest();
			// Only Count is checked; the shown getter always returns a list, never null.
			if (outputMarkerEntitiesForPressureTest.Count <= 0)
			{
				ValleLia.Application.MessageBox.ShowError("圧力試験に出力する情報がありません。\nカレントビューのみ対象とするを選択している場合、「出力対象の設定」を確認してください。", "SPIDER+連携");
				GC.KeepAlive(this);
				return false;
			}
			string str = this.GetFileName();
			this.saveFileName = str;
			if (string.IsNullOrEmpty(str))
			{
				GC.KeepAlive(this);
				return false;
			}
			succeeded = this.OutputFileForPressureTest(outputMarkerEntitiesForPressureTest);
			if (succeeded)
			{
				ValleLia.Application.MessageBox.ShowInformation("圧力試験を出力しました。", "SPIDER+連携");
			}
			GC.KeepAlive(this);
			return succeeded;
		}

		/// <summary>
		/// Works on tuples (a string, an entity key, a point and a second key) rather than plain
		/// entities, so it uses its own sort and output routines.
		/// </summary>
		private bool ExportForFirePenetrationCheck()
		{
			List<Tuple<string, EntityKey, Point, EntityKey>> outputDBEntitiesForFirePenetrationCheck = this.GetOutputDBEntitiesForFirePenetrationCheck();
			if (outputDBEntitiesForFirePenetrationCheck == null || outputDBEntitiesForFirePenetrationCheck.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError("防火区画貫通部の確認(カメラアイコン)に出力する情報がありません。", "SPIDER+連携");
				GC.KeepAlive(this);
				return false;
			}
			string str = this.GetFileName();
			this.saveFileName = str;
			if (string.IsNullOrEmpty(str))
			{
				GC.KeepAlive(this);
				return false;
			}
			List<Tuple<string, EntityKey, Point, EntityKey>> tuples = this.SortEntitiesForFirePenetration(outputDBEntitiesForFirePenetrationCheck);
			bool succeeded = this.OutputFileForFirePenetration(tuples);
			if (succeeded)
			{
				ValleLia.Application.MessageBox.ShowInformation("防火区画貫通部の確認(カメラアイコン)を出力しました。", "SPIDER+連携");
			}
			GC.KeepAlive(this);
			return succeeded;
		}

		/// <summary>
		/// Takes entities straight from GetEntities with no exclusion filter, then applies the
		/// sleeve-check ordering before the shared OutputFile.
		/// </summary>
		private bool ExportForSleeveCheck()
		{
			List<DbEntity> entities = this.GetEntities(DordeNoExport.DordeNoExportType.SleeveCheck);
			if (entities.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError("スリーブの確認(カメラアイコン)に出力する情報がありません。", "SPIDER+連携");
				GC.KeepAlive(this);
				return false;
			}
			string str = this.GetFileName();
			this.saveFileName = str;
			if (string.IsNullOrEmpty(str))
			{
				GC.KeepAlive(this);
				return false;
			}
			List<DbEntity> dbEntities = this.SortEntitiesForSleeveCheck(entities);
			bool succeeded = this.OutputFile(dbEntities);
			if (succeeded)
			{
				ValleLia.Application.MessageBox.ShowInformation("スリーブの確認(カメラアイコン)を出力しました。", "SPIDER+連携");
			}
			GC.KeepAlive(this);
			return succeeded;
		}

		/// <summary>
		/// Same flow as the sleeve check, using the consent-test ordering.
		/// </summary>
		private bool ExportForConsentTest()
		{
			List<DbEntity> entities = this.GetEntities(DordeNoExport.DordeNoExportType.ConsentTest);
			if (entities.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError("コンセント試験に出力する情報がありません。", "SPIDER+連携");
				GC.KeepAlive(this);
				return false;
			}
			string str = this.GetFileName();
			this.saveFileName = str;
			if (string.IsNullOrEmpty(str))
			{
				GC.KeepAlive(this);
				return false;
			}
			List<DbEntity> dbEntities = this.SortEntitiesForConsentTest(entities);
			bool succeeded = this.OutputFile(dbEntities);
			if (succeeded)
			{
				ValleLia.Application.MessageBox.ShowInformation("コンセント試験を出力しました。", "SPIDER+連携");
			}
			GC.KeepAlive(this);
			return succeeded;
		}

		/// <summary>
		/// Same flow, using the illuminance-test ordering.
		/// </summary>
		private bool ExportForIlluminanceTest()
		{
			List<DbEntity> entities = this.GetEntities(DordeNoExport.DordeNoExportType.IlluminanceTest);
			if (entities.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError("照度測定(非常照明)に出力する情報がありません。", "SPIDER+連携");
				GC.KeepAlive(this);
				return false;
			}
			string str = this.GetFileName();
			this.saveFileName = str;
			if (string.IsNullOrEmpty(str))
			{
				GC.KeepAlive(this);
				return false;
			}
			List<DbEntity> dbEntities = this.SortEntitiesForIlluminanceTest(entities);
			bool succeeded = this.OutputFile(dbEntities);
			if (succeeded)
			{
				ValleLia.Application.MessageBox.ShowInformation("照度測定(非常照明)を出力しました。", "SPIDER+連携");
			}
			GC.KeepAlive(this);
			return succeeded;
		}

		/// <summary>
		/// Same flow, but ordered by the generic SortEntities.
		/// </summary>
		private bool ExportForTrunkLineEquipmentTest()
		{
			List<DbEntity> entities = this.GetEntities(DordeNoExport.DordeNoExportType.TrunkLineEquipmentTest);
			if (entities.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError("幹線設備試験に出力する情報がありません。", "SPIDER+連携");
				GC.KeepAlive(this);
				return false;
			}
			string str = this.GetFileName();
			this.saveFileName = str;
			if (string.IsNullOrEmpty(str))
			{
				GC.KeepAlive(this);
				return false;
			}
			List<DbEntity> dbEntities = this.SortEntities(entities);
			bool succeeded = this.OutputFile(dbEntities);
			if (succeeded)
			{
				ValleLia.Application.MessageBox.ShowInformation("幹線設備試験を出力しました。", "SPIDER+連携");
			}
			GC.KeepAlive(this);
			return succeeded;
		}

		/// <summary>
		/// Returns the air-volume candidates unchanged when the saved count is 0 or missing.
		/// Otherwise it builds the exclusion key set and keeps every candidate not in it.
		/// </summary>
		private List<DbEntity> GetOutputDBEntitiesForAirVolumTest()
		{
			int entryIndex;
			uint entityID;
			EntityKeys entityKeys;
			// Settings hold an exclusion list per viewport: "DordeNoExportDialog.<viewport
			// id>.Count" and, for each index i, "...<i>.ExternalID" and "...<i>.EntityID". Listed
			// entities are left out of the export.
			uint external = 0;
			// The prefix includes the export viewport's ID, so each viewport keeps its own
			// exclusion list.
			string str = string.Concat("DordeNoExportDialog.", this.ExportViewport.ID, ".");
			string str1 = str;
			int int32 = base.Settings.GetInt32(string.Concat(str1, "Count"), 0);
			List<DbEntity> entities = this.GetEntities(DordeNoExport.DordeNoExportType.AirVolumTest);
			if (int32 == 0)
			{
				GC.KeepAlive(this);
				return entities;
			}
			entityKeys = new EntityKeys();
			entryIndex = 0;
			if (0 < int32)
			{
				do
				{
					string str2 = ".ExternalID";
					// A missing entry reads as 0 because of the default passed here.
					external = base.Settings.GetUInt32(string.Concat(string.Concat(str1, entryIndex), str2), 0u);
					string str3 = ".EntityID";
					entityID = base.Settings.GetUInt32(string.Concat(string.Concat(str1, entryIndex), str3), 0u);
					// Entries with EntityID 0 are dropped, and repeated pairs are stored once.
					// Example: Count 3 with entries (0, 15), (0, 0), (0, 15) leaves only (0, 15).
					if (entityID != 0 && entityKeys.IndexOf(external, entityID) == -1)
					{
						entityKeys.Add(external, entityID);
					}
					entryIndex++;
				}
				while (entryIndex < int32);
			}
			List<DbEntity> dbEntities = new List<DbEntity>();
			foreach (DbEntity item in entities)
			{
				// Candidates are matched on their ExternalID and ID properties against the pairs
				// read above.
				if (entityKeys.IndexOf(item.ExternalID, item.ID) != -1)
				{
					continue;
				}
				dbEntities.Add(item);
			}
			GC.KeepAlive(this);
			return dbEntities;
		}

		/// <summary>
		/// Two sources are used. In current-view mode, marker IDs come from settings or the
		/// document, and any ID that does not resolve to a Marker is skipped. Otherwise, the
		/// selected entities are scanned (plus external ones when IsExternal is set), and each Pin
		/// contributes its linked marker.
		/// </summary>
		private List<ValleLia.Entities.Drawing.Marker> GetOutputMarkerEntitiesForPressureTest()
		{
			List<ValleLia.Entities.Drawing.Marker> markers = new List<ValleLia.Entities.Drawing.Marker>();
			if (this.exportPanel.IsCurrentView)
			{
				foreach (uint markerID in this.GetOutputMarkerEntityIDsForPressureTest())
				{
					// The "as" cast turns a missing or non-Marker entity into null, which the next
					// check skips.
					ValleLia.Entities.Drawing.Marker item = base.FindEntity(markerID) as ValleLia.Entities.Drawing.Marker;
					if (item == null)
					{
						continue;
					}
					markers.Add(item);
				}
			}
			else
			{
				List<DbEntity> dbEntities = new List<DbEntity>();
				foreach (DbEntity current in this.selectEntities.GetEntities())
				{
					dbEntities.Add(current);
				}
				if (this.exportPanel.IsExternal)
				{
					// External entities are grouped by key; every group is flattened into the same
					// list as the local selection.
					Dictionary<uint, DbEntities> externalEntities = this.selectEntities.GetExternalEntities();
					foreach (uint key in externalEntities.Keys)
					{
						foreach (DbEntity current1 in externalEntities[key])
						{
							dbEntities.Add(current1);
						}
					}
				}
				foreach (DbEntity dbEntity in dbEntities)
				{
					// Entities that are not Pins are ignored.
					Pin item1 = dbEntity as Pin;
					if (item1 == null)
					{
						continue;
					}
					// This is a direct cast, not "as": a null lookup passes through to the null
					// check below, but a found entity that is not a Marker throws
					// InvalidCastException.
					ValleLia.Entities.Drawing.Marker marker = (ValleLia.Entities.Drawing.Marker)base.FindEntity(item1.GetLinkageMarkerID());
					if (marker == null)
					{
						continue;
					}
					markers.Add(marker);
				}
			}
			GC.KeepAlive(this);
			return markers;
		}

		/// <summary>
		/// Returns marker IDs in saved order when the count key exists, and IDs are not
		/// deduplicated. A present count of 0 yields an empty list rather than falling back to the
		/// document.
		/// </summary>
		private List<uint> GetOutputMarkerEntityIDsForPressureTest()
		{
			int item;
			List<uint> entityIDs = new List<uint>();
			string str = "DordeNoExportTargetDialog.Marker.Count";
			if (base.Settings.ContainsKey(str))
			{
				int int32 = base.Settings.GetInt32("DordeNoExportTargetDialog.Marker.Count", 0);
				item = 0;
				if (0 < int32)
				{
					do
					{
						string str1 = ".EntityID";
						// A missing entry is added as ID 0; FindEntity is then expected to return
						// nothing for it, so it is skipped.
						uint entityID = base.Settings.GetUInt32(string.Concat("DordeNoExportTargetDialog.Marker.", item, str1), 0u);
						entityIDs.Add(entityID);
						item++;
					}
					while (item < int32);
				}
			}
			else
			{
				// With no saved list, every marker the document lists through
				// GetMarkerTitleForDordeNo is included; only the key's EntityID is kept, and the
				// title is ignored.
				foreach (Tuple<EntityKey, string> markerTitle in ((_Drawing.Document)this.Document).GetMarkerTitleForDordeNo())
				{
					EntityKey item1 = markerTitle.Item1;
					entityIDs.Add(item1.EntityID);
				}
			}
			GC.KeepAlive(this);
			return entityIDs;
		}
	}
}
