/*
 * Gathers the entities referenced by every block of a chart-creation document, together with what
 * they depend on, and writes them to a new drawing file. Three sets are filled: the entities with
 * their containers, their layers, and facility records such as purposes and parts subsets. The
 * sets are merged into one database file in that order. Every lookup goes through FindEntity and
 * skips zero IDs, missing entities and IDs already held, so a shared dependency is written only
 * once.
 */
using System.IO;
using ValleLia.Commands.Fabricate;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using Layer = ValleLia.Entities.Drawing.Layer;

namespace ValleLia.Commands.Common
{
	/// <summary>
	/// 図形を図面ファイルへ複写するコマンドの基底です。作図の保存コマンドは、作成ドキュメントの図形を
	/// 一時フォルダの図面ファイルへ書き出し、読込みコマンドがそれを強制複写として取り込みます。
	/// </summary>
	public abstract class Copy : CommandCommon
	{
		public Copy()
		{
		}

		/// <summary>
		/// 作成ドキュメントの全ブロックの図形を、それらが使うレイヤ、用途、部品セット、コンテナとともに
		/// 図面ファイルへ書き出します。
		/// </summary>
		/// <param name="filename">書き出す図面ファイル名</param>
		/// <param name="chartCreateDocument">作成ドキュメント</param>
		protected void SaveRebroFile(string filename, ChartCreateDocument chartCreateDocument)
		{
			DbEntities entities = new DbEntities();
			DbEntities layerEntities = new DbEntities();
			DbEntities facilityEntities = new DbEntities();
			foreach (ChartCreateBlock block in chartCreateDocument)
			{
				foreach (EntityKey key in block.EntityKeySet)
				{
					DbEntity dbEntity = this.FindEntity(key);
					// Entities of another drawing may carry the same ID; the first one is kept.
					if (dbEntity == null || dbEntity.IsStatusDelete || entities.Contains(dbEntity.ID))
					{
						continue;
					}
					entities.Add(dbEntity);
					// Dependencies are gathered only for entities that were kept, so a skipped
					// duplicate adds no layer or purpose.
					this.AddRelatedEntity(dbEntity, entities, layerEntities, facilityEntities);
				}
			}

			DatabaseFile databaseFile = ((ValleLia.Databases.ProtectedClassManager)Application.ProtectedClassManager).NewDatabaseFile();
			databaseFile.Entities = new DbEntities();
			databaseFile.Entities.Add(entities);
			databaseFile.Entities.Add(layerEntities);
			databaseFile.Entities.Add(facilityEntities);
			// FileMode.Create overwrites an existing file of the same name.
			using (FileStream stream = new FileStream(filename, FileMode.Create))
			{
				databaseFile.Write(stream, false, null, false);
			}
		}

		private void AddRelatedEntity(DbEntity dbEntity, DbEntities entities, DbEntities layerEntities, DbEntities facilityEntities)
		{
			var entity = dbEntity as ValleLia.Entities.Entity;
			if (entity != null && entity.LayerID != 0 && !layerEntities.Contains(entity.LayerID))
			{
				Layer layer = this.FindEntity(entity.LayerID) as Layer;
				if (layer != null)
				{
					layerEntities.Add(layer);
					// The layer's purpose and parts subset go to the facility set, not the layer
					// set.
					this.AddEntity(layer.PurposeID, facilityEntities);
					this.AddEntity(layer.PartsSubSetID, facilityEntities);
				}
			}
			var facilityEntity = dbEntity as FacilityEntity;
			if (facilityEntity != null)
			{
				this.AddEntity(facilityEntity.ContainerID, entities);
				// A purpose is looked up only when its ID is non-zero and not already held. The as
				// cast leaves null for anything that is not a Purpose.
				Purpose purpose = (facilityEntity.PurposeID != 0 && !facilityEntities.Contains(facilityEntity.PurposeID)) ? this.FindEntity(facilityEntity.PurposeID) as Purpose : null;
				if (purpose != null)
				{
					facilityEntities.Add(purpose);
					this.AddEntity(purpose.SubSetID, facilityEntities);
				}
			}
		}

		private void AddEntity(uint id, DbEntities entities)
		{
			if (id == 0 || entities.Contains(id))
			{
				return;
			}
			DbEntity dbEntity = this.FindEntity(id);
			if (dbEntity != null)
			{
				entities.Add(dbEntity);
			}
		}
	}
}
