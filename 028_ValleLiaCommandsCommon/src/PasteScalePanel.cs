/*
 * A scale option panel with a check box that turns scaling on and a combo box that holds the
 * factor, the combo being enabled only while the box is checked. The combo's preset items come
 * from the "Scale" value list, and the factor is loaded from and saved to a named application
 * parameter. The check state is not saved and is reset to false on every load. A panel linked to a
 * ribbon instance through SetRibbonPanel pushes each edit into that instance; an unlinked panel
 * raises PanelChanged instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
    /// <summary>
    /// 新アーキペインテル配管［拡大／縮小］パネル
    /// </summary>
    public partial class PasteScalePanel : UserControl, ICommandChildPanel
    {
        #region フィールド

        /// <summary>
        /// 拡大／縮小パネルのインスタンス
        /// </summary>
        private PasteScalePanel ribbonPanel;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// PasteScalePanelクラスの新しいインスタンスを生成します。
        /// </summary>
        public PasteScalePanel() {

            // This has to run first, since it creates the check box and combo used below.
            this.InitializeComponent();

            // フォント設定（DPI対応）
            Application.DpiHelper.SetupDefaultFont(this);

            // リボンパネル設定
            this.ribbonPanel = null;

            // UI制御設定
            this.Text = "拡大";
            {
                // 値セットの取得
                ValueList valueList;
                string valueListName = "Scale";
                valueList = Application.ValueLists[valueListName];
                // When no "Scale" value list exists, the combo is left without preset items.
                if (valueList != null) {

                    // コンボボックスアイテム追加
                    this.comboBoxWithHeadlineScale.Items.AddRange(valueList.GetValueArray());
                }
            }
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 拡大／縮小の有無を設定します。
        /// </summary>
        public bool IsScale {
            get {
                bool value = this.checkBoxScale.Checked;
                return value;
            }
            // Setting Checked raises CheckBoxScale_CheckedChanged when the value differs, so this
            // also updates the enabled state and the ribbon panel or listeners.
            set {
                // チェック・ボックス設定
                this.checkBoxScale.Checked = value;
            }
        }
        /// <summary>
        /// 倍率を設定します
        /// </summary>
        public double Scale {
            get {
                double value = this.comboBoxWithHeadlineScale.ValueDouble;
                return value;
            }
            set {
                // コンボボックス設定
                this.comboBoxWithHeadlineScale.ValueDouble = value;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// SetupRibbonPanel()時に、入力データを取り込みます。
        /// </summary>
        public virtual void AcquireParameters() {
            // チェックボックス
            this.IsScale = false;
            // 倍率
            {
                string paramName = "CmdPanel.Common.PasteScalePanel.Scale";
                // 1.5 is passed as the fallback for the factor; this key must stay identical to
                // the one in UpdateParameters.
                this.Scale = Application.Parameters.GetDouble(paramName, 1.5);
            }
            // コンポーネント操作
            this.SetEnable();
        }

        /// <summary>
        /// 入力データを格納します。
        /// </summary>
        public virtual void UpdateParameters() {
            // 倍率
            {
                string paramName = "CmdPanel.Common.PasteScalePanel.Scale";
                // Only the factor is written back; IsScale is not stored.
                Application.Parameters.set_Double(paramName, this.Scale);
            }
        }

        /// <summary>
        /// リボンに表示されている拡大／縮小パネルを設定する。
        /// </summary>
        /// <param name="panel"></param>
        public void SetRibbonPanel(PasteScalePanel panel) {
            // A null panel is ignored, leaving no link and no copied values.
            if (panel != null) {
                // リボン表示パネルの登録
                this.ribbonPanel = panel;

                // コンポーネント値設定
                this.IsScale = panel.IsScale;
                // The ribbon panel is registered before values are copied, so any change events
                // raised here write the same values back to it instead of raising PanelChanged.
                this.Scale = panel.Scale;

                // コンポーネント操作
                this.SetEnable();

                // コンポーネント操作
                this.Height = Application.DpiHelper.ToDevice(21 + 1);
            }
        }

        /// <summary>
        /// Called after any change to the check state so the combo is usable only while scaling is
        /// on.
        /// </summary>
        public void SetEnable() {
            this.comboBoxWithHeadlineScale.Enabled = this.checkBoxScale.Checked;
        }

        #endregion

        #region イベント

        /// <summary>
        /// Raised only while no ribbon panel is linked.
        /// </summary>
        public event EventHandler PanelChanged;

        /// <summary>
        /// 拡大／縮小チェックボックスが変更されたときの処理です。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxScale_CheckedChanged(object sender, EventArgs e) {
            // コンポーネント操作
            this.SetEnable();

            // コンポーネント値設定
            if (this.ribbonPanel != null) {
                // This assignment runs the ribbon panel's own check handler when its value
                // differs.
                this.ribbonPanel.IsScale = this.IsScale;
            } else {
                if (this.PanelChanged != null) {
                    this.PanelChanged(this, e);
                }
            }
        }

        /// <summary>
        /// 倍率変更コンボボックスにおいて選択インデックスが変更されたときの処理です。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxWithHeadlineScale_SelectedIndexChanged(object sender, EventArgs e) {
            // コンポーネント値設定
            if (this.ribbonPanel != null) {
                // The same work as the value-changed handler, so a factor picked from the list
                // also reaches the ribbon panel or listeners.
                this.ribbonPanel.Scale = this.Scale;
            } else {
                if (this.PanelChanged != null) {
                    this.PanelChanged(this, e);
                }
            }
        }

        /// <summary>
        /// 倍率変更コンボボックスにおいてコンボボックス値が変更されたときの処理です。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxWithHeadlineScale_ValueChanged(object sender, EventArgs e) {
            // コンポーネント値設定
            if (this.ribbonPanel != null) {
                // This covers a factor typed in rather than picked from the list.
                this.ribbonPanel.Scale = this.Scale;
            } else {
                if (this.PanelChanged != null) {
                    this.PanelChanged(this, e);
                }
            }
        }

        #endregion

    }
}
