using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia.Commands
{
	/// <summary>
	/// Helpers of the interference commands (and of the document's beam penetration area check):
	/// the sleeves among the searched entities.
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// The sleeves among entities, in their order.
		/// </summary>
		public static List<ISleeve> GetSleeves(DbEntities entities)
		{
			List<ISleeve> sleeves = new List<ISleeve>();
			foreach (DbEntity entity in entities) {
				ISleeve sleeve = entity as ISleeve;
				if (sleeve != null)
					sleeves.Add(sleeve);
			}
			return sleeves;
		}

		/// <summary>
		/// The keys (external ID, entity ID) of every sleeve in the lists, own drawing and external
		/// drawings alike, for the beam penetration area check; each sleeve once.
		/// </summary>
		public static EntityKeys GetSleevesForInterferenceBeamPenetrationArea(List<DbEntities> dbEntitiesList)
		{
			EntityKeys keys = new EntityKeys();
			HashSet<EntityKey> added = new HashSet<EntityKey>();
			foreach (DbEntities entities in dbEntitiesList) {
				foreach (DbEntity entity in entities) {
					if (!(entity is ISleeve))
						continue;
					EntityKey key = new EntityKey(entity.ExternalID, entity.ID);
					if (added.Add(key))
						keys.Add(key);
				}
			}
			return keys;
		}
	}
}
