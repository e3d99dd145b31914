using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Parts
{
	public partial class PartsReplace
	{
		/// <summary>
		/// The other parts of the drawing that are the same parts (same parts ID) as one of the
		/// selected ones, for "replace the same parts too". The selected ones are not repeated.
		/// </summary>
		private DbEntities GetSamePartsEntities(DbEntities items)
		{
			DbEntities result = new DbEntities();
			HashSet<uint> selectedIDs = new HashSet<uint>();
			HashSet<string> partsIDs = new HashSet<string>();
			foreach (DbEntity entity in items.Values)
			{
				selectedIDs.Add(entity.ID);
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity != null && facilityEntity.PartsID != null)
					partsIDs.Add(facilityEntity.PartsID.FullID);
			}
			if (partsIDs.Count == 0)
				return result;
			foreach (DbEntity entity in FindEntities(typeof(FacilityEntity)).Values)
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity == null || selectedIDs.Contains(entity.ID) || facilityEntity.PartsID == null)
					continue;
				if (partsIDs.Contains(facilityEntity.PartsID.FullID))
					result.Add(facilityEntity);
			}
			return result;
		}
	}
}
