/*
 * Computes tree parameters for many entities in parallel and gathers them into one keyed
 * collection. Each worker calls Document.GetEntityTreeParameters for its own entity and parks the
 * result in that entity's ParallelBuffer, so no shared collection is written in parallel. A
 * sequential loop then moves each SettingsProvider result into the target under the key
 * (ExternalID, ID) and clears the buffer. The constructor's settings are passed unchanged to every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValleLia
{
	public class EntityTreeParallel
	{
		private Document document;

		private bool settingToExternal;

		private string[] paramKeys;

		private Tools.MatchingExpressions.MatchingExpression[] filters;

		private Tools.ElectricCircuitTypeSetting circuitTypeSetting;

		private Entities.SleeveCreatePurposeDataArg sleeveCreatePurposeDataArg;

		private bool progress;

		public EntityTreeParallel(Document document, bool settingToExternal, string[] paramKeys, Tools.MatchingExpressions.MatchingExpression[] filters, Tools.ElectricCircuitTypeSetting circuitTypeSetting, Entities.SleeveCreatePurposeDataArg sleeveCreatePurposeDataArg, bool progress)
		{
			this.document = document;
			this.settingToExternal = settingToExternal;
			this.paramKeys = paramKeys;
			this.filters = filters;
			this.circuitTypeSetting = circuitTypeSetting;
			this.sleeveCreatePurposeDataArg = sleeveCreatePurposeDataArg;
			this.progress = progress;
		}

		public void SetEntityTreeParameters(Databases.DbEntities entities, Dictionary<Tools.EntityKey, Tools.SettingsProvider> dictionary)
		{
			Action<Databases.DbEntity> body = SetEntityTreeParametersToParallelBuffer;
			Parallel.ForEach(entities.Values, body);
			GC.KeepAlive(this);
			foreach (Databases.DbEntity value in entities.Values)
			{
				if (value.ParallelBuffer is Tools.SettingsProvider settingsProvider)
				{
					Tools.EntityKey key = new Tools.EntityKey(value.ExternalID, value.ID);
					// Dictionary.Add throws on a key that is already present, so two entities with
					// the same ExternalID and ID end the loop with an exception. Buffers holding
					// anything other than a SettingsProvider, null included, are skipped and left
					// as they are.
					dictionary.Add(key, settingsProvider);
					value.ParallelBuffer = null;
				}
			}
			GC.KeepAlive(this);
		}

		public void SetEntityTreeParameters(Databases.DbEntities entities, Tools.EntityTreePropertyValues values)
		{
			Action<Databases.DbEntity> body = SetEntityTreeParametersToParallelBuffer;
			Parallel.ForEach(entities.Values, body);
			GC.KeepAlive(this);
			foreach (Databases.DbEntity value in entities.Values)
			{
				if (value.ParallelBuffer is Tools.SettingsProvider settingsProvider)
				{
					Tools.EntityKey key = new Tools.EntityKey(value.ExternalID, value.ID);
					values.Add(key, settingsProvider);
					value.ParallelBuffer = null;
				}
			}
			GC.KeepAlive(this);
		}

		private void SetEntityTreeParametersToParallelBuffer(Databases.DbEntity entity)
		{
			Entities.SleeveCreatePurposeDataArg sleeveCreatePurposeDataArg = this.sleeveCreatePurposeDataArg;
			// Sleeve purpose data is cached before the parameters are read, and only when a
			// sleeveCreatePurposeDataArg was given.
			if (sleeveCreatePurposeDataArg != null && entity is Entities.ISleeve sleeve)
			{
				sleeve.CreateCachePurposeData(sleeveCreatePurposeDataArg);
			}
			entity.ParallelBuffer = document.GetEntityTreeParameters(settingToExternal, entity, paramKeys, filters, circuitTypeSetting);
			if (progress)
			{
				// Takes one progress step per entity, using the step method named for parallel
				// use.
				Application.ProgressBar.PerformStepForParallel();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Fills the buffers only; collecting and clearing them is left to the caller.
		/// </summary>
		private void SetEntityTreeParametersToParallelBuffer(Databases.DbEntities entities)
		{
			Action<Databases.DbEntity> body = SetEntityTreeParametersToParallelBuffer;
			Parallel.ForEach(entities.Values, body);
			GC.KeepAlive(this);
		}
	}
}
