using System;
using ValleLia.Databases;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		/// <summary>
		/// The drawing's one entity of a system type (settings held in the drawing), made when the
		/// drawing has none yet, as GetCustomPropertySettingsEntity does.
		/// </summary>
		private T GetSystemEntity<T>() where T : DbEntity
		{
			T entity = database.FindEntity(typeof(T)) as T;
			if (entity == null)
			{
				entity = database.CreateEntity(typeof(T)) as T;
			}
			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>The drawing's document settings, or null when it has none (nothing is made).</summary>
		public ValleLia.Entities.Drawing.DocumentSettings FindDocumentSettingsEntity()
		{
			return this.Database.FindDocumentSettingsEntity() as ValleLia.Entities.Drawing.DocumentSettings;
		}

		public ValleLia.Entities.Drawing.DocumentSettings GetDocumentSettingsEntity()
		{
			return GetSystemEntity<ValleLia.Entities.Drawing.DocumentSettings>();
		}

		public ValleLia.Entities.General.ZoneSetting GetZoneSettingsEntity()
		{
			return GetSystemEntity<ValleLia.Entities.General.ZoneSetting>();
		}

		public ValleLia.Entities.Drawing.RoomSpecification GetRoomSpecificationEntity()
		{
			return GetSystemEntity<ValleLia.Entities.Drawing.RoomSpecification>();
		}

		public ValleLia.Entities.Drawing.MarkerManagement GetMarkerManagementEntity()
		{
			return GetSystemEntity<ValleLia.Entities.Drawing.MarkerManagement>();
		}

		public ValleLia.Entities.Facility.ElectricBoardManagementInfo GetElectricBoardManagementInfoEntity()
		{
			return GetSystemEntity<ValleLia.Entities.Facility.ElectricBoardManagementInfo>();
		}
	}
}
