namespace ValleLia.Commands.RebroLink
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using ValleLia.Databases;
	using ValleLia.Entities;
	using ValleLia.Entities.Facility;
	using ValleLia.Entities.FacilityItems;
	using ValleLia.Primitives;
	using ValleLia.Tools;

	public partial class RevitExport
	{
		/// <summary>
		/// Writes the parts cache to its file (GetExportPartsCacheFileName) in the drawing's entity
		/// format, so later exports of other drawings can take the same parts from it.
		/// </summary>
		private static void SaveExportPartsCache(Entity entity, RevitExportPartsCache exportPartsCache)
		{
			string fileName = GetExportPartsCacheFileName(entity, exportPartsCache);
			try
			{
				using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
				{
					DbEntities entities = new DbEntities();
					entities.Add(exportPartsCache);
					new EntityWriter(stream).Write(entities, false);
				}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}

		/// <summary>
		/// Looks through the cache files of the entity's parts (same file name base) for parts equal
		/// to the entity's; a match is copied into a new cache of this drawing, which is returned.
		/// Null when no file matches.
		/// </summary>
		private RevitExportPartsCache LoadExportPartsCache(Entity entity, Primitives entityPrimitives, ChainedItems entityChainedItems, Dictionary<string, string> propertyDictionary)
		{
			string directory = GetExportPartsCacheFileDirectory();
			if (!Directory.Exists(directory))
				return null;

			AggregateData aggregateData = RevitExportContents.GetAggregateData(entity, this);
			foreach (string fileName in Directory.GetFiles(directory, GetExportPartsCacheFileNameBase(entity) + "_*.dat"))
			{
				DbEntities entities = null;
				try
				{
					using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
					{
						entities = new EntityReader(stream).Read(false);
					}
				}
				catch (Exception)
				{
					continue;
				}
				if (entities == null)
					continue;
				foreach (DbEntity dbEntity in entities)
				{
					RevitExportPartsCache fileCache = dbEntity as RevitExportPartsCache;
					if (fileCache != null && fileCache.IsSameParts(entity, aggregateData, entityPrimitives, entityChainedItems, propertyDictionary, 0.01))
					{
						RevitExportPartsCache result = CreateNewExportPartsCache();
						result.Copy(fileCache);
						return result;
					}
				}
			}
			return null;
		}
	}
}
