/*
 * Runs the external property settings command. It shows a settings dialog, saves the result into
 * the drawing's settings entity, and can hand control to an entity-picking step and then come
 * back. When started with at least three arguments, it first registers or refreshes a URL setting
 * from the second and third arguments. ShowDialog is the hub: OK saves the settings, drops the
 * data of categories no longer enabled and reloads. Abort keeps the dialog in abortForm and starts
 * picking; when picking finishes or is cancelled, ShowDialog runs again with the same dialog. Any
 * other result ends the command.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 外部プロパティコマンド
    /// </summary>
    public class ExternalProperty : Command
    {
        /// <summary>
        /// Holds the settings dialog while the user picks an entity, so its unsaved edits survive
        /// the round trip. Once set it stays set, so every later ShowDialog call reuses this
        /// instance.
        /// </summary>
        private System.Windows.Forms.Form abortForm = null;
		/// <summary>
		/// Command arguments kept from OnInitialize for OnStart; index 1 is read as a setting name
		/// and index 2 as a file path.
		/// </summary>
		private String[] commandArgs;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExternalProperty()
		{
        }
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd">コマンド名</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">選択エンティティ</param>
        /// <returns></returns>
		public override bool OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
		{
			// Starts the command with an empty selection so leftover selected entities do not
			// carry into it.
			selectEntity.Clear();
			this.commandArgs = args;
			return true;
		}
        /// <summary>
        /// スタートイベント
        /// </summary>
        public override void OnStart()
        {
			// With fewer than three arguments there is no name/path pair, so the dialog opens
			// without registering anything first.
			if (this.commandArgs.Length >= 3)
			{
				this.CreateExternalPropertySettingsForBimXd(this.GetExternalPropertySettingsEntity());
			}
			this.ShowDialog();
        }
        /// <summary>
        /// エンドイベント
        /// </summary>
        public override void OnEnd()
        {
        }
        /// <summary>
        /// エンティティを吸い上げ開始イベント
        /// </summary>
        /// <param name="key">ユーザ入力</param>
        /// <param name="entity">エンティティ</param>
        /// <returns>その他の入力があったら保存</returns>
        public override bool OnSpuitingEntity(String key, DbEntity entity)
        {
            return true;
        }
        /// <summary>
        /// エンティティを吸い上げるイベント
        /// </summary>
        /// <param name="key">ユーザ入力</param>
        /// <param name="entity">エンティティ</param>
        public override void OnSpuitedEntity(String key, DbEntity entity)
		{
            // Lets the user choose one property of the picked entity, with each property's
            // exported text shown beside its ID.
            ValleLia.Commands.PropertyExportPropertySelectDialog dialog = new ValleLia.Commands.PropertyExportPropertySelectDialog();
            dialog.AddPropertyValueColumn();
            dialog.OneSelectMode = true;
            dialog.DbEntity = entity;
            dialog.PropertyValues = this.GetPropertyValues(entity);
            if (ValleLia.Application.ModalDialog.Show(dialog) == System.Windows.Forms.DialogResult.OK)
            {
                // The as check also covers a null abortForm, so a selection is forwarded only when
                // a retained settings dialog exists.
                if (this.abortForm as ExternalPropertyDialog != null)
                {
                    ((ExternalPropertyDialog)this.abortForm).SpuitedProperty(dialog.GetSelectPropertyIDs());
                }
            }
			// Reopens the settings dialog, which reuses abortForm and so shows the edits made
			// before picking plus the added property.
			this.ShowDialog();
		}
		/// <summary>
		/// エンティティの吸い上げキャンセルイベント
		/// </summary>
		/// <param name="key">ユーザ入力</param>
		public override void OnCancelSpuitEntity(String key)
		{
			// Cancelling the pick returns to the retained settings dialog unchanged.
			this.ShowDialog();
		}
		private void ShowDialog()
		{
            ValleLia.Entities.Drawing.ExternalPropertySettings externalPropertySettings = this.GetExternalPropertySettingsEntity();
            // The stored settings are read again on every call, so the category comparison after
            // OK is made against what is saved, not against the retained dialog's state.
            ValleLia.Tools.ExternalPropertySettings oldSettings = externalPropertySettings.GetExternalPropertySettings();
            ExternalPropertyDialog dialog = (this.abortForm as ExternalPropertyDialog);
			// Only a new dialog is configured; a retained one keeps its base path, lists and
			// edited settings from the earlier display.
			if (this.abortForm == null)
			{
				dialog = new ExternalPropertyDialog();
				dialog.Text = this.Name;
				string basePath;
				if (this.DocumentIsCloudStorageFile)
				{
					basePath = this.DocumentCloudStoragePath;
				}
				else
				{
					basePath = this.DocumentFileName;
				}
				// Relative setting paths are resolved against the cloud path when the drawing is
				// stored in the cloud, otherwise against its local file name.
				dialog.BasePath = StringConvert.MakeBasePath(basePath);
				dialog.CloudStorageService = this.DocumentCloudStorageService;
				dialog.Document = this.Document;
				dialog.ZoneCategories = this.GetCategoryNamesWithExternal();
				dialog.CustomPropertySettings = this.CustomPropertySettings;
				dialog.EntityTreeSettingNames = this.EntityTreePanel.Settings.GetSettingNames();
				// The dialog gets a clone, and the entity is updated only through
				// SetExternalPropertySettings on OK, so a cancelled dialog leaves the stored
				// settings as they were.
				dialog.SetExternalPropertySettings(oldSettings.Clone());
			}
            System.Windows.Forms.DialogResult result = ValleLia.Application.ModalDialog.Show(dialog);
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				ValleLia.Tools.ExternalPropertySettings newSettings = dialog.GetExternalPropertySettings();
				externalPropertySettings.SetExternalPropertySettings(newSettings);
				//無効になったカテゴリのデータを削除
				HashSet<String> removedNames = new HashSet<String>(oldSettings.GetEnabledNames(null));
				removedNames.ExceptWith(newSettings.GetEnabledNames(null));
				if (removedNames.Count > 0)
				{
					ValleLia.Tools.ExternalPropertyData propertyData = externalPropertySettings.GetExternalPropertyData();
					foreach (String categoryName in removedNames)
					{
						propertyData.RemoveCategory(categoryName);
					}
					// The edited data object is written back to the entity; it is written only
					// when at least one category was removed.
					externalPropertySettings.SetExternalPropertyData(propertyData);
				}
				StringCollection errorFiles = new StringCollection();
				// Failed files are collected instead of stopping the load, then reported together
				// after the updated entities are flushed.
				this.LoadExternalProperty(false, errorFiles);
				this.FlushUpdateEntities();
				if (errorFiles.Count > 0)
				{
					// A header line is put before the file names so the error shows as one
					// message.
					errorFiles.Insert(0, "以下のファイルにキーが設定されていないため参照できません。");
					ValleLia.Application.Message.Error(errorFiles);
				}
			}
			else if (result == System.Windows.Forms.DialogResult.Abort)
			{
                this.abortForm = dialog;
                // Returning here skips CommandEnd; the command stays active until the pick
                // completes or is cancelled and ShowDialog runs again.
                this.StartSpuit("Property", "追加するプロパティを参照する要素を選択します", "Dropper", true);
                return;
            }
			// Reached on OK and on any result other than Abort, such as Cancel.
			this.CommandEnd();
        }
		/// <summary>
        /// BimXd用ExternalPropertySettings追加
        /// </summary>
        /// <param name="entity">ExternalPropertySettings</param>
		private void CreateExternalPropertySettingsForBimXd(ValleLia.Entities.Drawing.ExternalPropertySettings entity)
		{
            ValleLia.Tools.ExternalPropertySettings settings = entity.GetExternalPropertySettings();
            string name = this.commandArgs[1];
            string filePath = this.commandArgs[2];
            ExternalPropertySetting targetSetting = null;
            // Looks for an existing setting that is flagged as a URL, flagged by IsBimXdURL, and
            // has exactly the same path; the first match wins.
            for (int i = 0; i < settings.GetSettings(null).Length; i++)
            {
                ExternalPropertySetting setting = settings.GetSettings(null)[i];
                if (setting.IsURL && setting.IsBimXdURL && setting.Path == filePath)
                {
                    targetSetting = setting;
                    break;
                }
            }
            if (targetSetting == null)
            {
                //未登録の場合は新規追加
                name = StringConvert.GetUniqueName(name, new System.Collections.Generic.List<String>(settings.GetNames(null)));
                ExternalPropertySetting setting = new ExternalPropertySetting();
                setting.Name = name;
                setting.Path = filePath;
                // The path is stored as absolute, so it is not resolved against the drawing's base
                // path.
                setting.PathType = ExternalPropertySetting.PathTypes.Absolute;
                settings.Add(setting);
            }
            else
            {
                //登録済みの場合は情報更新
                targetSetting.Status = ExternalPropertySetting.ReferenceStatus.Unknown;
                if (targetSetting.Name != name)
                {
                    // A changed name is made unique against every current name, including this
                    // setting's own old name.
                    targetSetting.Name = StringConvert.GetUniqueName(name, new System.Collections.Generic.List<String>(settings.GetNames(null)));
                }
            }
            // The modified settings are written back whether a setting was added or updated, so
            // the change takes effect on the entity.
            entity.SetExternalPropertySettings(settings);
		}
		/// <summary>
        /// エンティティからプロパティ値の一覧を取得する
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>プロパティ値の一覧</returns>
        private System.Collections.Generic.Dictionary<String, String> GetPropertyValues(DbEntity entity)
        {

            // Keyed by property ID, with the CSV export text as value; a repeated ID keeps only
            // its last text.
            System.Collections.Generic.Dictionary<String, String> dataList = new System.Collections.Generic.Dictionary<String, String>();
            foreach (String key in entity.GetPropertyIDs())
            {
                dataList[key] = entity.GetPropertyTextForCSVExport(key);
            }
            return dataList;
        }
    }
}
