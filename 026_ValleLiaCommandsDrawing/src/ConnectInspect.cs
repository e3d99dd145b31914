/*
 * Sets up the end-connection inspection command and decides how it runs. OnInitialize stores the
 * shared selection, creates the main, target and setting panels and hooks their events, then reads
 * the argument words into three mode flags. OnStart acts on these flags: it either runs
 * AddExclude, the exclusion dialog or Inspect at once and ends the command, or waits for a
 * selection and Start. The fields hold the panels, the mode flags and the lazily loaded exclusion
 * sets used by the other parts of the class.
 */
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// 端部チェッククラス
    /// </summary>
    public partial class ConnectInspect : Command
    {
        /// <summary>選択エンテティ</summary>
        private SelectEntity selectEntity;
        /// <summary>メインパネル</summary>
        private ConnectInspectPanel panel;
        /// <summary>検査対象パネル</summary>
        private ConnectInspectTargetPanel targetPanel;
        /// <summary>許可設定パネル</summary>
        private ConnectInspectSettingPanel settingPanel;

        /// <summary>除外登録処理のみを行うかどうか（コマンドの引数による）</summary>
        private bool addExclude;
        /// <summary>除外登録一覧の表示のみを行うかどうか（コマンドの引数による）</summary>
        private bool showExclude;
        /// <summary>起動直ぐをチェックを行うかどうか（コマンドの引数による）</summary>
        private bool immediateMode;

        /// <summary>除外する用途一覧</summary>
        private HashSet<string> excludePurposes;

        /// <summary>除外するエンティティキーペア一覧</summary>
        private HashSet<EntityKeyPair> excludeEntityKeys;

        /// <summary>認識できない外部ファイルIDのリスト</summary>
        private HashSet<uint> unknownExternalIDs;

        /// <summary>コンストラクタ</summary>
        public ConnectInspect()
        {
            // Set when the command is built, before any selection begins.
            this.EnabledSelectExternal = true;
        }

        /// <summary>初期化通知</summary>
        /// <param name="cmd">入力されたコマンド</param>
        /// <param name="args">引数のリスト</param>
        /// <returns>true :成功, false :失敗</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // The selection object is kept for the selection scope and the panel handlers, and
            // cleared so that each run starts with nothing selected.
            this.selectEntity = selectEntity;

            selectEntity.Clear();

            panel = new ConnectInspectPanel();
            panel.PanelChanged += PanelChanged;
            panel.StartButtonClick += StartButtonClicked;

            targetPanel = new ConnectInspectTargetPanel(this);

            settingPanel = new ConnectInspectSettingPanel(this);
            settingPanel.PurposeSettingButtonClicked += PurposeSettingButtonClicked;
            settingPanel.ExcludeSettingButtonClicked += ExcludeSettingButtonClicked;

            AddPanel(panel);
            AddPanel(targetPanel);
            AddPanel(settingPanel);

            addExclude = false;
            showExclude = false;
            immediateMode = false;

            // Scanning starts at index 1, so args[0] is never read as a mode. Unknown words are
            // ignored, and several modes may be set at once, with OnStart picking one.
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "AddExclude")
                {
                    addExclude = true;
                }
                else if (args[i] == "ShowExclude")
                {
                    showExclude = true;
                }
                else if (args[i] == "Immediate")
                {
                    immediateMode = true;
                }
            }

            return true;
        }

        /// <summary>開始通知</summary>
        public override void OnStart()
        {
            // Priority is AddExclude, then ShowExclude, then Immediate. Each of these runs at once
            // and ends the command, while the last branch waits for the user to select and press
            // Start.
            if (addExclude)
            {
                AddExclude();
                this.CommandEnd();
            }
            else if (showExclude)
            {
                ShowExcludeEntityDialog();
                this.CommandEnd();
            }
            else if (immediateMode)
            {
                Inspect();
                this.CommandEnd();
            }
            else
            {
                SelectItem = selectEntity;
                SetOperationMessage();
            }
        }

        /// <summary>終了通知</summary>
        public override void OnEnd()
        {
        }

        /// <summary>開始通知</summary>
        public override void OnEnter()
        {
            // Runs the same inspection as the Start button and then ends the command.
            Inspect();
            this.CommandEnd();
        }

        /// <summary>ステータス参照通知</summary>
        /// <param name="status">コマンドのステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // Follows the panel's Start button, so both ways of starting share one rule.
            status.Enabled = panel.StartButtonEnabled;
            GC.KeepAlive(this);
        }

        /// <summary>アンドゥ通知</summary>
        public override void OnBack()
        {
        }

        /// <summary>ステータス参照通知</summary>
        /// <param name="status">コマンドのステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
        }

        /// <summary>エンティティ選択追加イベント時.</summary>
        public override void OnSelectChangedEntity()
        {
            // Any selection switches the panel to selection mode and enables Start; an empty
            // selection leaves both as they are.
            if (selectEntity.TotalCount >= 1)
            {
                panel.StartButtonEnabled = true;
                panel.IsSelectEntities = true;
            }
            GC.KeepAlive(this);
        }
    }
}
