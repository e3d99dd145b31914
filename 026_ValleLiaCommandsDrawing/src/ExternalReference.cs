/*
 * Shows the external reference dialog and applies the settings it returns. After the user
 * confirms, files marked for embedding are copied into the document's embedded-files folder, the
 * reference databases are updated, and the result kind decides how much derived data is rebuilt.
 * Panels, zones and document settings are then refreshed in every confirmed case. Once the command
 * has ended, two follow-up commands are issued to update linked annotations and room
 * specifications.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Drawing;
using ValleLia.Math;
using SmokeExhaustAreaSetting = ValleLia.Entities.Facility.SmokeExhaustAreaSetting;

namespace ValleLia.Commands.Drawing {
	/// <summary>
	/// 外部参照コマンドクラスです。
	/// </summary>
	public class ExternalReference : Command {
		/// <summary>
		/// コマンドクラスのコンストラクタです。
		/// </summary>
		public ExternalReference()
			: base() {
		}

		/// <inheritdoc/>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			// Starts with an empty selection so that no earlier selection carries into this
			// command.
			selectEntity.Clear();
			return true;
		}

		/// <inheritdoc/>
		public override void OnStart() {
			OperationMessage = "外部参照の設定を行います";			
			var dialog = new ExternalReferenceDialog(this);
			dialog.RestoreDialogState();
			// Relative paths in the dialog are resolved against the cloud storage path when the
			// document lives in cloud storage, and against the local file name otherwise.
			dialog.BasePath = StringConvert.MakeBasePath(DocumentIsCloudStorageFile ? DocumentCloudStoragePath : DocumentFileName);
			dialog.CloudStorageService = DocumentCloudStorageService;
			dialog.ViewNames = GetViewportNames(false);
			if (CurrentViewport != null) {
				dialog.CurrentViewName = CurrentViewport.Name;
			}
			dialog.SetExternalReferenceSetting(ExternalReferenceSetting);
			bool isOK = false;
			string cmd, cmds;
			if (ModalDialog.Show(dialog) == DialogResult.OK) {
				isOK = true;
				var externalMask = new ExternalMask();
				var mask = new Mask();
				var externalID1033s = new List<uint>();
				var externalID1035s = new List<uint>();
				// The dialog writes the chosen settings, the masks and the two ID lists, and its
				// result chooses between a full update, a redraw only, or marking the document
				// dirty.
				var result = dialog.GetExternalReferenceSetting(ExternalReferenceSetting, externalMask, mask, ref externalID1033s, ref externalID1035s);
				// This runs before the databases are updated, because it rewrites the file names
				// of embedded items to their copied location.
				CopyEmbedFiles(ExternalReferenceSetting);
				bool isError = false;
				UpdateExternalReferenceDatabases(ref isError);
				// A database error takes the same full path as an Update result, so masks,
				// simulation, drawing and cached check data are all rebuilt.
				if ((isError) || (result == ExternalReferenceDialog.GetExternalReferenceSettingResult.Update)) {
					UpdateExternalMask(externalMask, mask);

					UpdateExternalDoubleSingleStatus();
					Calc_UpdateSimulationPanel(CalcType.ExternalReference);

					SetUpdateDrawEntity();
					SetUpdateShadingEntity();

					SetDirty(false, true);
					// スリーブ判定用の集計データのキャッシュをクリアする
					Database.Document.ClearCacheSleevePurposeDatas();
					Database.Document.ClearFireCompartmentPenetrationInfo();
					var smokeExhaustAreaSetting = FindEntity(typeof(SmokeExhaustAreaSetting)) as SmokeExhaustAreaSetting;
					if (smokeExhaustAreaSetting != null) {
						smokeExhaustAreaSetting.UpdateSmokeExhaustAreas();
					}
				} else if (result == ExternalReferenceDialog.GetExternalReferenceSettingResult.Redraw) {
					Database.SortExternalDrawEntitiesToViewports();
					SetRedrawLayout();
					SetDirty(false, true);
					// スリーブ判定用の集計データのキャッシュをクリアする
					Database.Document.ClearCacheSleevePurposeDatas();
					Database.Document.ClearFireCompartmentPenetrationInfo();
				} else if (result == ExternalReferenceDialog.GetExternalReferenceSettingResult.SaveOnly) {
					SetDirty(false, true);
				}

				Database.UpdateExternalFloorHeightSetting();
				EntityTreePanel.UpdateExternalReference();
				// The 1033 IDs are merged into the 1035 list so that the search panels see both
				// sets. The 1033 list itself stays separate for the beam-confirmation step below.
				externalID1035s.AddRange(externalID1033s);
				PartsSearchPanel.SetUpdateSearchItemOfSleeveChecksInIdleByExternalID(externalID1035s);
				PartsSearchPanel.SetUpdateSearchItemOfFireCompartmentChecksInIdleByExternalID(externalID1035s);
				UpdateExternalZone();
				// DocumentSettings is created if it is missing, so removing confirmed beams never
				// runs on null.
				var documentSetting = (DocumentSettings)FindEntity(typeof(DocumentSettings));
				if (documentSetting == null) {
					documentSetting = (DocumentSettings)CreateEntity(typeof(DocumentSettings));
				}
				documentSetting.RemoveExternalBeamComfirmed(externalID1033s);
				DeleteNotUsedInterferenceExclude();
				FlushUpdateEntities();
				Database.ShowErrorMessageOfCannotReferenceFile();
			}
			// Dialog state is saved even when the dialog was cancelled.
			dialog.SaveDialogState();
			if (LayersPanel.IsExternal) {
				LayersPanel.UpdateDivision();
			}
			CommandEnd();
			// The follow-up commands are issued only after CommandEnd, and only when the dialog
			// was confirmed.
			if (isOK) {
				cmd = "Cmd.Drawing.UpdateAnnotationEntitiesLinkedExternal";
				Application.MainForm.OnCommand(cmd);
				cmds = "Cmd.Drawing.RoomSpecification.UpdateRoomSpecificationByExternalReferenceChanged";
				Application.MainForm.OnCommand(cmds);
			}
		}

		/// <inheritdoc/>
		public override void OnEnd() {
		}

		private void CopyEmbedFiles(ExternalReferenceSetting setting) {
			if (setting != null) {
				string folderPath = Document.EmbeddedFilesFolderPath;
				// Groups embed items by source identity, ignoring case, so each distinct file is
				// copied once even when several items reference it.
				var items = new Dictionary<string, List<ExternalReferenceSetting.Item>>(StringComparer.OrdinalIgnoreCase);
				foreach (ExternalReferenceSetting.Item item in setting) {
					if (item.IsEmbed) {
						// Items already marked "Success", or already inside the embedded folder,
						// are skipped as already embedded.
						if (item.ErrorMessage == "Success") {
							continue;
						}
						if (item.FileName.StartsWith(folderPath)) {
							continue;
						}
						string id;
						if (item.IsCloudStorageFile) {
							string path = item.FileName;
							// For cloud files the service is prefixed, so the same path on
							// different services forms separate groups.
							id = item.CloudStorageService + ":" + path;
						} else {
							id = item.FileName;
						}
						List<ExternalReferenceSetting.Item> values = null;
						if (!items.TryGetValue(id, out values)) {
							values = new List<ExternalReferenceSetting.Item>();
							items.Add(id, values);
						}
						values.Add(item);
					}
				}
				if (items.Count == 0) {
					return;
				}
				if (!Directory.Exists(folderPath)) {
					Directory.CreateDirectory(folderPath);
				}
				int num = items.Count;
				// The early return guarantees num is at least 1 here. With 3 files the step is 33,
				// so the progress ranges are 0–33, 33–66 and finally 66–100, because the last
				// range is stretched to reach 100.
				int progressStep = 100 / num;
				int progressBegin = 0;
				int progressEnd = progressStep;
				Document.CloudStorageFileManager.BeginBatchAccess();
				foreach (var kv in items) {
					try {
						string fileName = kv.Value[0].FileName;
						if (kv.Value[0].IsCloudStorageFile) {
							string csfileName = kv.Value[0].FileName;
							string csservice = kv.Value[0].CloudStorageService;
							fileName = Document.CloudStorageFileManager.DownloadFile(csservice, csfileName, false);
						}
						string onlyName = Path.GetFileNameWithoutExtension(fileName);
						string onlyExtension = Path.GetExtension(fileName).TrimStart('.');
						// A unique name inside the folder keeps an existing embedded file from
						// being overwritten.
						string cpname = StringConvert.GetUniqueFileName(folderPath, onlyName, onlyExtension);
						string destFileName = cpname + "." + onlyExtension;
						string destName = Path.Combine(folderPath, destFileName);
						ValleLia.Application.Tools.FileCopy(fileName, destName, "取り込み中", false, progressBegin, progressEnd);
						foreach (var item in kv.Value) {
							// Every item in the group takes the first item's name and the copied
							// path, and its cloud service is cleared because the file is now
							// local.
							item.Name = kv.Value[0].Name;
							item.FileName = destName;
							item.CloudStorageService = "";
						}
					} catch (Exception) {
						// If the copy fails, the group's items are turned back into plain
						// references and their error message is cleared.
						foreach (var item in kv.Value) {
							item.ErrorMessage = null;
							item.IsEmbed = false;
						}
					}
					num--;
					progressBegin = progressEnd;
					progressEnd = (num != 1) ? (progressEnd + progressStep) : 100;
				}
				// Closes the batch access that was opened before the copy loop.
				Document.CloudStorageFileManager.EndBatchAccess();
			}
		}
	}
}
