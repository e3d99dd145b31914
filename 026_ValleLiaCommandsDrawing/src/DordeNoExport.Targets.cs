using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using EntityKey = ValleLia.Tools.EntityKey;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The targets of one export type, gathered as the fire-penetration check gathers its own: the
	/// current view (with the referenced drawings when asked) or the selection, then only what the
	/// export viewport draws.
	/// </summary>
	public partial class DordeNoExport
	{
		private List<DbEntity> GetEntities(DordeNoExportType type)
		{
			var targets = new List<DbEntity>();
			targets.AddRange(this.GetTargetEntities(type, null));
			if (this.exportPanel.IsExternal)
			{
				foreach (ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases)
					targets.AddRange(this.GetTargetEntities(type, item.Database));
			}

			List<DbEntity> entityList;
			if (this.exportPanel.IsCurrentView)
			{
				entityList = targets;
			}
			else
			{
				// The selection keeps only the entities the type's rules take.
				var targetKeys = new HashSet<EntityKey>();
				foreach (DbEntity entity in targets)
					targetKeys.Add(entity.EntityKey);
				entityList = new List<DbEntity>();
				foreach (DbEntity entity in this.selectEntities.GetEntities())
				{
					if (targetKeys.Contains(entity.EntityKey))
						entityList.Add(entity);
				}
				if (this.exportPanel.IsExternal)
				{
					foreach (DbEntities entities in this.selectEntities.GetExternalEntities().Values)
					{
						foreach (DbEntity entity in entities)
						{
							if (targetKeys.Contains(entity.EntityKey))
								entityList.Add(entity);
						}
					}
				}
			}

			if (this.ExportViewport == null)
				return entityList;
			var result = new List<DbEntity>();
			foreach (DbEntity entity in entityList)
			{
				if (this.IsDrawCheck(entity))
					result.Add(entity);
			}
			return result;
		}

		/// <summary>
		/// The type's targets in one database; null means this drawing.
		/// </summary>
		private List<DbEntity> GetTargetEntities(DordeNoExportType type, Database database)
		{
			switch (type)
			{
				case DordeNoExportType.AirVolumTest:
					return database == null ? this.GetTargetEntitiesForAirVolumTest() : this.GetTargetEntitiesForAirVolumTest(database);
				case DordeNoExportType.ConsentTest:
					return database == null ? this.GetTargetEntitiesForConsentTest() : this.GetTargetEntitiesForConsentTest(database);
				case DordeNoExportType.TrunkLineEquipmentTest:
					return database == null ? this.GetTargetEntitiesForTrunkLineEquipmentTest() : this.GetTargetEntitiesForTrunkLineEquipmentTest(database);
				case DordeNoExportType.FirePenetrationCheck:
					return database == null ? this.GetTargetEntitiesForFirePenetrationCheck() : this.GetTargetEntitiesForFirePenetrationCheck(database);
				case DordeNoExportType.IlluminanceTest:
					return database == null ? this.GetTargetEntitiesForIlluminanceTest() : this.GetTargetEntitiesForIlluminanceTest(database);
				case DordeNoExportType.SleeveCheck:
					return database == null ? this.GetTargetEntitiesForSleeveCheck() : this.GetTargetEntitiesForSleeveCheck(database);
				case DordeNoExportType.PressureTest:
					{
						var list = new List<DbEntity>();
						var entities = database == null ? this.get_Entities(typeof(FacilityEntity)) : database.get_Entities(typeof(FacilityEntity));
						foreach (FacilityEntity entity in entities)
						{
							if (this.IsTargetEntityForPressureTest(entity))
								list.Add(entity);
						}
						return list;
					}
			}
			return new List<DbEntity>();
		}

		/// <summary>
		/// The penetrations of the fire-penetration check with their floors (the floor whose level
		/// the crossing point stands on), as the setting dialog lists them.
		/// </summary>
		private List<KeyValuePair<Tuple<string, DbEntity, Point, DbEntity>, string>> GetFirePenetrationDbEntitiesWithFloor()
		{
			var result = new List<KeyValuePair<Tuple<string, DbEntity, Point, DbEntity>, string>>();
			foreach (Tuple<string, DbEntity, Point, DbEntity> item in this.GetEntitiesForFirePenetrationCheck())
				result.Add(new KeyValuePair<Tuple<string, DbEntity, Point, DbEntity>, string>(item, this.FloorHeightSetting.GetNearFloorName(item.Item3.Z)));
			return result;
		}

		/// <summary>
		/// The penetrations to write: those of floors and entities the setting dialog left checked
		/// for the export viewport ("DordeNoExportDialog.FirePenetration.&lt;viewport id&gt;.").
		/// </summary>
		private List<Tuple<string, EntityKey, Point, EntityKey>> GetOutputDBEntitiesForFirePenetrationCheck()
		{
			var result = new List<Tuple<string, EntityKey, Point, EntityKey>>();
			string baseKey = "DordeNoExportDialog.FirePenetration." + this.ExportViewport.ID + ".";

			var unCheckedFloors = new HashSet<string>();
			int floorCount = this.Settings.GetInt16(baseKey + "UnCheckedFloor.Count", 0);
			for (int i = 0; i < floorCount; i++)
				unCheckedFloors.Add(this.Settings.GetString(baseKey + "UnCheckedFloor." + i, ""));

			foreach (KeyValuePair<Tuple<string, DbEntity, Point, DbEntity>, string> pair in this.GetFirePenetrationDbEntitiesWithFloor())
			{
				Tuple<string, DbEntity, Point, DbEntity> item = pair.Key;
				if (unCheckedFloors.Contains(pair.Value) || this.IsUnCheckedFirePenetration(baseKey, item))
					continue;
				result.Add(new Tuple<string, EntityKey, Point, EntityKey>(item.Item1, item.Item2.EntityKey, item.Item3, item.Item4.EntityKey));
			}
			return result;
		}

		/// <summary>
		/// Whether the dialog stored this entity at this crossing point as unchecked under its fire
		/// compartment type.
		/// </summary>
		private bool IsUnCheckedFirePenetration(string baseKey, Tuple<string, DbEntity, Point, DbEntity> item)
		{
			DbEntity entity = item.Item2;
			int count = this.Settings.GetInt32(baseKey + item.Item1 + "Count", 0);
			for (int i = 0; i < count; i++)
			{
				string regionBaseKey = baseKey + item.Item1 + "." + i + ".";
				if (this.Settings.GetUInt32(regionBaseKey + "ExternalID", 0u) != entity.ExternalID)
					continue;
				if (this.Settings.GetUInt32(regionBaseKey + "EntityID", 0u) != entity.ID)
					continue;
				Point point = this.Settings.GetPoint(regionBaseKey + entity.ExternalID + "." + entity.ID, item.Item3);
				if (point.IsNear(item.Item3))
					return true;
			}
			return false;
		}
	}
}
