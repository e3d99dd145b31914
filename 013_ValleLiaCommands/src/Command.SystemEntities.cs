using System;
using ValleLia.Databases;

namespace ValleLia.Commands
{
	public abstract partial class Command
	{
		/// <summary>
		/// The drawing's one entity of a system type (settings held in the drawing): the first of
		/// that type that is not deleted, or null when the drawing has none.
		/// </summary>
		private T FindSystemEntity<T>() where T : DbEntity
		{
			foreach (DbEntity entity in this.Database.get_Entities(typeof(T)))
			{
				if (!entity.IsStatusDelete)
					return (T)entity;
			}
			return null;
		}

		/// <summary>The drawing's document settings.</summary>
		public ValleLia.Entities.Drawing.DocumentSettings FindDocumentSettingsEntity()
		{
			return this.Database.FindDocumentSettingsEntity() as ValleLia.Entities.Drawing.DocumentSettings;
		}

		public ValleLia.Entities.Drawing.DocumentSettings GetDocumentSettingsEntity()
		{
			return FindDocumentSettingsEntity();
		}

		public ValleLia.Entities.General.ZoneSetting GetZoneSettingsEntity()
		{
			return FindSystemEntity<ValleLia.Entities.General.ZoneSetting>();
		}

		public ValleLia.Entities.Drawing.RoomSpecification GetRoomSpecificationEntity()
		{
			return FindSystemEntity<ValleLia.Entities.Drawing.RoomSpecification>();
		}

		public ValleLia.Entities.Drawing.MarkerManagement GetMarkerManagementEntity()
		{
			return FindSystemEntity<ValleLia.Entities.Drawing.MarkerManagement>();
		}

		public ValleLia.Entities.Facility.ElectricBoardManagementInfo GetElectricBoardManagementInfoEntity()
		{
			return FindSystemEntity<ValleLia.Entities.Facility.ElectricBoardManagementInfo>();
		}
	}
}
