using System;
using System.Collections.Generic;
using System.IO;

using ValleLia.CommandParameters;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Web.CloudStorage;
using Point = ValleLia.Math.Point;

namespace ValleLia
{
	/// <summary>
	/// Thrown into the running command's mouse handling once the idle check has found the drawing
	/// to come from a cracked copy (Document.Idle sets the flag).
	/// </summary>
	[Serializable]
	public class CrackingException : Exception
	{
		public CrackingException() : base("不正なコピーで作成された図面です。") { }
	}

	public partial class Document
	{
		/// <summary>
		/// The smoke exhaust diffusers of the drawing (facility entities of the main database), all
		/// of them or, with enabledOnly, those whose smoke exhaust area is on.
		/// </summary>
		public override EntityKeys GetSmokeExhaustEdgeEntityKeys(bool enabledOnly)
		{
			if (enabledOnly)
				return GetSmokeExhaustEdgeEntityKeys();
			EntityKeys entityKeys = new EntityKeys();
			foreach (DbEntity item in Database.get_Entities(typeof(FacilityEntity)))
			{
				if (item is Entities.ISmokeExhaustDiffuser)
					entityKeys.Add(item.EntityKey);
			}
			return entityKeys;
		}

		/// <summary>
		/// The drawing markers with their titles, for the choice of the DordeNo export.
		/// </summary>
		public override List<Tuple<EntityKey, string>> GetMarkerTitleForDordeNo()
		{
			var result = new List<Tuple<EntityKey, string>>();
			foreach (EntityKey key in database.MarkerManagementInfos.GetAllMarker())
			{
				Marker marker = database.FindEntity(key.ExternalID, key.EntityID) as Marker;
				if (marker != null)
					result.Add(Tuple.Create(key, marker.Title));
			}
			return result;
		}

		/// <summary>
		/// The first (start) or last (end) point of the virtual wire's route as the drawing gives it.
		/// </summary>
		private bool TryGetVirtualElectricWireEdgePoint(uint externalID, IVirtualElectricWire virtualWire, bool start, ref Point p)
		{
			ValleLia.Math.PointArray points = this.GetVirtualElectricWirePoints(externalID, virtualWire, false);
			if (points == null || points.Count == 0)
				return false;
			p = start ? points[0] : points[points.Count - 1];
			return true;
		}

		/// <summary>
		/// The values each loaded external property takes on the entities of the drawing and of
		/// its references, for the colour check by external property (as GetColorSettings gathers
		/// the custom properties' values).
		/// </summary>
		public CheckCustomPropertyColorSettings GetExternalPropertyColorSettings(LoadedExternalPropertyNames loadedExternalPropertyNames)
		{
			var result = new CheckCustomPropertyColorSettings();
			if (loadedExternalPropertyNames == null)
				return result;
			var databases = new List<Database> { database };
			foreach (ExternalReferenceDatabases.Item item in database.ExternalReferenceDatabases)
				databases.Add(item.Database);
			foreach (KeyValuePair<string, StringCollection> pair in loadedExternalPropertyNames)
			{
				foreach (string name in pair.Value)
				{
					var setting = new CheckCustomPropertyColorSetting(ExternalProperties.ToParameter(pair.Key, name));
					foreach (Database db in databases)
					{
						foreach (Entities.Entity entity in db.get_Entities(typeof(Entities.Entity)))
						{
							string value = entity.get_ExternalProperty(pair.Key, name);
							if (!string.IsNullOrEmpty(value))
								setting.Add(new CheckCustomPropertyColorData { Name = value });
						}
					}
					result.Marge(setting, false);
				}
			}
			return result;
		}

		/// <summary>
		/// The order the entity tree lists each property's groups in: for "CustomProperty" the
		/// custom properties of the drawing the tree shows (the reference's with isExternal), in
		/// their settings' order; for a property with a value list, the list's names. Properties
		/// without either have no entry (their groups follow in the order found).
		/// </summary>
		private Dictionary<string, List<string>> GetPropertyValueDic(string[] paramKeys, bool isExternal, uint externalID, ElectricCircuitTypeSetting electricCircuitTypeSetting)
		{
			var result = new Dictionary<string, List<string>>();
			Database target = database;
			if (isExternal)
			{
				Database external;
				if (database.ExternalReferenceDatabases.GetDatabases().TryGetValue(externalID, out external))
					target = external;
			}
			var customTitles = new List<string>();
			if (target.CustomPropertySettings != null)
			{
				foreach (CustomPropertySetting setting in target.CustomPropertySettings)
					customTitles.Add(setting.UniqueKey);
			}
			result["CustomProperty"] = customTitles;

			foreach (string key in paramKeys)
			{
				if (string.IsNullOrEmpty(key) || result.ContainsKey(key))
					continue;
				PropertyInfo info = Application.PropertyInfos.FindInfo(key);
				if (info == null || string.IsNullOrEmpty(info.ValueListID))
					continue;
				ValueList valueList = Application.ValueLists[info.ValueListID];
				if (valueList == null)
					continue;
				var names = new List<string>(valueList.Count);
				foreach (ValueListItem item in valueList)
					names.Add(item.Name);
				result[key] = names;
			}
			return result;
		}

		/// <summary>
		/// Check mode on or off (the kind of check stays as set).
		/// </summary>
		public void OnCheckModeChanged(string[] cmd, string[] args)
		{
			Database.CheckMode = !Database.CheckMode;
			progressManagementPanel.SetMainCheck(Database.CheckMode && database.CheckModeSetting.CheckModeType == CheckModeSetting.CheckModeTypes.ProgressManagement);
			this.mainForm.UpdateStatusBar();
			SetUpdateDrawEntity();
			UpdateShadingEntity();
			RedrawShading();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The last step of an export to cloud storage (ExportToCloud queues it): the exported
		/// temporary file is uploaded to the chosen folder under the chosen name, then removed.
		/// </summary>
		private void UploadToCloudDocument()
		{
			object obj = null;
			if (!TryGetCommandParam("Doc.UploadToCloudDocument", ref obj) || !(obj is UploadToCloudParameters parameters))
				return;
			if (string.IsNullOrEmpty(parameters.TempFileName) || !File.Exists(parameters.TempFileName))
				return;
			try
			{
				if (parameters.TargetFile != null && parameters.ModifiedFileNameExists != FileExistsMode.NameCountUp)
				{
					this.CloudStorageFileManager.UploadFile(parameters.TargetFile, parameters.TempFileName);
				}
				else if (parameters.TargetDirectory != null)
				{
					string name = Path.GetFileName(parameters.OutputPath);
					if (parameters.ModifiedFileNameExists == FileExistsMode.NameCountUp)
						name = GetFreeCloudFileName(name, parameters.CurrentDirectoryFiles);
					this.CloudStorageFileManager.UploadFile(parameters.TargetDirectory, name, parameters.TempFileName);
				}
				else
				{
					this.CloudStorageFileManager.UploadFile(parameters.CloudStorageKey, parameters.OutputPath, false, parameters.TempFileName);
				}
			}
			finally
			{
				File.Delete(parameters.TempFileName);
			}
		}

		/// <summary>
		/// "name (2).ext", "name (3).ext", ... the first that the folder does not hold.
		/// </summary>
		private static string GetFreeCloudFileName(string name, IFile[] files)
		{
			var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			if (files != null)
			{
				foreach (IFile file in files)
					names.Add(file.Name);
			}
			string result = name;
			for (int i = 2; names.Contains(result); i++)
				result = string.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(name), i, Path.GetExtension(name));
			return result;
		}
	}
}
