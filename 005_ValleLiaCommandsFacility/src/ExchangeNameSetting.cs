/*
 * Shows a modal dialog for the document's 呼び変換 settings and, on OK, writes them into the
 * DocumentSettings entity, creating that entity if none exists. When the dialog reports edits,
 * each RouteInfomationText and Text entity has its TextLink linkages notified again. All work
 * happens inside OnStart, which ends the command on every path; OnInitialize only clears the
 * selection.
 */
using System;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility {
	//--------------------------------------------------------------------------------
	// 呼び変換設定
	//--------------------------------------------------------------------------------
	public class ExchangeNameSetting : Command {

		//--------------------------------------------------------------------------------
		public ExchangeNameSetting() {
		}

		//--------------------------------------------------------------------------------
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			selectEntity.Clear();
			GC.KeepAlive(this);
			return true;
		}

		//--------------------------------------------------------------------------------
		public override void OnStart() {
			ExchangeNameSettingDialog dialog = new ExchangeNameSettingDialog();

			dialog.ImportSettings(this.DocumentSettings);

			if (Application.ModalDialog.Show(dialog) == DialogResult.OK) {

				DocumentSettings documentSettings = FindEntity(typeof(DocumentSettings)) as DocumentSettings;
				if (documentSettings == null) {
					documentSettings = CreateEntity(typeof(DocumentSettings)) as DocumentSettings;
				}
				if (documentSettings != null) {
					// The provider is read, filled by the dialog and then assigned back to the
					// entity's Settings property.
					SettingsProvider settings = documentSettings.Settings;

					dialog.ExportSettings(settings);

					documentSettings.Settings = settings;
				}

				if (dialog.IsEdited()) {
					// Merges both text types into one collection; if the first lookup returns
					// null, the Text lookup is used alone.
					DbEntities texts = FindEntities(typeof(RouteInfomationText));
					if (texts != null) {
						texts.Add(FindEntities(typeof(Text)));
					} else {
						texts = FindEntities(typeof(Text));
					}

					if (texts != null && texts.Count != 0) {
						foreach (DbEntity text in texts.Values) {
							for (int iLinkageItem = 0; iLinkageItem < text.CountLinkageItem(); iLinkageItem++) {
								LinkageItem item = text.GetLinkageItem(iLinkageItem);
								// Only linkages whose name starts with TextLink are replayed,
								// passing the entity found by the stored ID along with both stored
								// parameters.
								if (item.Name.StartsWith("TextLink")) {
									DbEntity link = FindEntity(item.ID);
									text.NotifyLinkage(item.Name, link, item.Parameter1, item.Parameter2);
								}
							}
						}
					} else {
						// With no texts, updates are flushed and the command ends early, as on the
						// normal path.
						FlushUpdateEntities();
						CommandEnd();
						return;
					}

				}
				this.FlushUpdateEntities();
			}

			CommandEnd();
		}

		//--------------------------------------------------------------------------------
		public override void OnEnd() {
		}

		//--------------------------------------------------------------------------------
		public override void OnModeChanged() {
		}

	}
}
