/*
 * Loads the automatic connection settings from a local XML file and builds a process panel that
 * shows only the setting types chosen by the command's second argument. It then hands control to
 * the command that matches the panel's selected setting. On start, and on each selection change
 * raised by the panel, a command ID is built from the selected setting's class type name. If that
 * ID is this command's own ID, the virtual OnAutomaticConnectionSettingChanged hook runs.
 * Otherwise the main form is asked to run the other command. The phase methods do nothing here.
 */
using System;
using System.Collections.Generic;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// AutomaticConnectionCreate の概要の説明です。
	/// </summary>
	public class AutomaticConnectionCreate : FacilityCommand
	{

		public AutomaticConnectionCreate()
		{
		}

        #region プロパティ

        /// <summary>
        /// 選択されている自動構築の設定
        /// </summary>
        protected AutomaticConnectionSetting SelectedAutomaticConnectionSetting => this.processPanel.SelectedSetting;
        #endregion


        #region メンバ

        #region グローバル

        /// <summary>
        /// 自動構築設定
        /// </summary>
        private AutomaticConnectionSettings automaticConnectionSettings;

        /// <summary>
        /// パネル
        /// </summary>
        AutomaticConnectionProcessPanel processPanel;
        #endregion

        #region グローバルメソッド

        #endregion

        #endregion

        #region イベント


        #region ライフサイクル関係

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 自動構築設定を取得
            automaticConnectionSettings = new AutomaticConnectionSettings();
            // The file name is appended directly to the directory value, so no separator is added
            // between them.
            string path = ValleLia.Application.Directories.LocalDataFiles;
            path += "AutomaticConnectionSettings.xml";
            automaticConnectionSettings.Load(path);

            // 表示するタイプ
            // β
            bool isBeta = args.Length >= 2 && args[1] == "Beta";

            // With "Beta" as the second argument only Pattern settings are listed, otherwise the
            // four non-pattern types are listed. Argument arrays with fewer than two entries take
            // the non-beta branch.
            HashSet<AutomaticConnectionSettingType> filterTypes;

            if (isBeta)
            {
                filterTypes = new HashSet<AutomaticConnectionSettingType>();
                filterTypes.Add(AutomaticConnectionSettingType.Pattern);
            }
            else
            {
                filterTypes = new HashSet<AutomaticConnectionSettingType>();
                filterTypes.Add(AutomaticConnectionSettingType.ChangeDiameter);
                filterTypes.Add(AutomaticConnectionSettingType.ExtendFromCenter);
                filterTypes.Add(AutomaticConnectionSettingType.InsertCross);
                filterTypes.Add(AutomaticConnectionSettingType.InsertElbow);

            }

            // The panel gets the command parameters, the loaded settings, the type filter and the
            // beta flag. It fills its list in its constructor, before the handler below is
            // attached.
            this.processPanel = new AutomaticConnectionProcessPanel(this.Parameters, this.automaticConnectionSettings, filterTypes, isBeta);


            AddPanel(this.processPanel, 20);

            // Subscribing after construction means the list filled in the panel's constructor
            // raises nothing here. Only later user or code selections reach
            // OnSettingSelectChanged.
            processPanel.SettingSelectChanged += OnSettingSelectChanged;

            return true;
        }


        /// <summary>
        /// 開始
        /// </summary>
        public override void OnStart()
        {
            // Dispatches once for whatever selection the panel holds at start, using the same path
            // as a user selection change.
            this.OnSettingSelectChanged(this, null);
        }

        /// <summary>
        /// 終了
        /// </summary>
        public override void OnEnd()
        {
        }

        /// <summary>
        /// フェーズが進む
        /// </summary>
        public override void OnEnter()
        {
        }

        /// <summary>
        /// ステータスを使って処理を依頼
        /// </summary>
        public override void OnEnterStatus(CommandStatus status)
        {
        }

        /// <summary>
        /// フェーズが戻る
        /// </summary>
        public override void OnBack()
        {
        }

        /// <summary>
        /// フェーズが戻る
        /// </summary>
        public override void OnBackStatus(CommandStatus status)
        {
        }


        /// <summary>
        /// 自動構築設定が変更された時
        /// </summary>
        public virtual void OnAutomaticConnectionSettingChanged()
        {
        }

        /// <summary>
        /// 自動構築設定変更
        /// </summary>
        private void OnSettingSelectChanged(object sender, EventArgs e)
        {
            AutomaticConnectionSetting setting = processPanel.SelectedSetting;
            // SelectedSetting is null when the combo index is out of range, for example -1 on an
            // empty list, and then nothing happens.
            if (setting != null)
            {
                // コマンド名は "Cmd.Facility.AutomaticConnection + *** + Create" で入れてある
                string commandName = "Cmd.Facility.AutomaticConnection" + setting.SettingClassTypeName + "Create";

                // For a class type name X the ID is "Cmd.Facility.AutomaticConnectionXCreate". A
                // match means this command already handles the setting, so only the hook runs.
                if (this.ID == commandName)
                {
                    OnAutomaticConnectionSettingChanged();
                }
                else
                {
                    // A different ID switches to the command registered under that name.
                    Application.MainForm.OnCommand(commandName);
                }
            }
        }
		#endregion


        #endregion

	}
}
