/*
 * Wraps a base path and a service name, and converts implicitly into a
 * Databases.UpdateExternalReferenceDatabasesCallback. The callback edits updateExternalIDs in
 * place according to the application setting ExternalReferenceFileSetting.LoadMethod. It returns
 * false only when the selection dialog is not confirmed with OK.
 */
using System;
using System.Collections.Generic;

namespace ValleLia
{
	public class UpdateExternalReferenceDatabasesCallbackAction
	{
		private string basePath;

		private string service;

		public UpdateExternalReferenceDatabasesCallbackAction(string path, string service)
		{
			this.basePath = Math.StringConvert.MakeBasePath(path);
			this.service = service;
		}

		public static implicit operator Databases.UpdateExternalReferenceDatabasesCallback(UpdateExternalReferenceDatabasesCallbackAction action)
		{
			return action.Callback;
		}

		private bool Callback(Databases.Database database, HashSet<uint> updateExternalIDs)
		{
			Tools.ExternalReferenceLoadMethod loadMethod = Application.Settings.GetEnum("ExternalReferenceFileSetting.LoadMethod", Tools.ExternalReferenceLoadMethod.Nothing);
			uint[] loadSkipIds = database.Settings.GetUInt32Array("ExternalReferenceFileSetting.LoadSkipIds", new uint[0]);
			// Choice shows the dialog only outside batch runs and batch opens, offering the
			// requested IDs minus the stored skip list: requested {1,2,3} with skip {2} offers
			// {1,3}. On OK the set keeps only the selected IDs, and every drawing ID not kept
			// becomes the new skip list. AllLoadSkip empties the set, while Nothing and any other
			// value leave it unchanged.
			if (loadMethod == Tools.ExternalReferenceLoadMethod.Choice)
			{
				if (!Application.Info.RunModeIsBatch && !database.IsBatchOpen)
				{
					Forms.ExternalReferenceSelectDialog externalReferenceSelectDialog = new Forms.ExternalReferenceSelectDialog();
					string path = basePath;
					string service = this.service;
					externalReferenceSelectDialog.Initialize(database.ExternalReferenceSetting, service, path, System.Linq.Enumerable.ToHashSet<uint>(System.Linq.Enumerable.Except<uint>(updateExternalIDs, loadSkipIds)), ((Tools.Document)database.Document).Name);
					// Any result other than OK returns false without touching the set or the
					// stored skip list.
					if (Application.ModalDialog.Show(externalReferenceSelectDialog) != System.Windows.Forms.DialogResult.OK)
					{
						GC.KeepAlive(this);
						return false;
					}
					updateExternalIDs.IntersectWith(externalReferenceSelectDialog.GetSelectedExternalIDs());
					string key = "ExternalReferenceFileSetting.LoadSkipIds";
					database.Settings.set_UInt32Array(key, System.Linq.Enumerable.ToArray<uint>(System.Linq.Enumerable.Except<uint>(externalReferenceSelectDialog.GetAllDrawingIDs(), updateExternalIDs)));
				}
			}
			else if (loadMethod == Tools.ExternalReferenceLoadMethod.AllLoadSkip)
			{
				updateExternalIDs.Clear();
			}

			GC.KeepAlive(this);
			return true;
		}
	}
}
