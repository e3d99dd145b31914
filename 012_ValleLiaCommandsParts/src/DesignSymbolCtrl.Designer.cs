using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Commands;

namespace ValleLia.Commands.Parts
{
    public partial class DesignSymbolCtrl : SpotPartsControl, IMoveFocusByEnterKey
    {
        #region ==================================================フィールド
        #region --------------------コントロール

        private IAsyncResult resultSelectedIndex;
        private ValleLia.Forms.Controls.SplitContainer mainSplitContainer;
        private System.Windows.Forms.TabControl tabControlDetail;
        private System.Windows.Forms.TabPage tabPagePreview;
        private ValleLia.Forms.Controls.SplitContainer splitContainerPreview;
        private System.Windows.Forms.Panel panelSymbolInfos;
        private System.Windows.Forms.RichTextBox richTextBoxPartsCodeAssignedComponent;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPreviewImage;
        private System.Windows.Forms.CheckBox checkBoxHidden;
        private System.Windows.Forms.Panel borderPanel1;
        private System.Windows.Forms.Panel panelPreviewImage;
        private System.Windows.Forms.PictureBox pictureBoxImg2;
        private System.Windows.Forms.TabPage tabPageLightData;
        private ValleLia.Forms.Controls.ListView listView;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripDesignSymbol;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAdd;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCopy;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemEdit;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMove;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemDelete;
        private System.Windows.Forms.Panel panelFooter;
        private System.Windows.Forms.Panel panelFooterUpDown;
        private ValleLia.Forms.Controls.ValueBox valueBoxView;
        private System.Windows.Forms.TabPage tabPageAggregate;
        private System.Windows.Forms.TabPage tabPageRepresentation;
        private System.Windows.Forms.TabPage tabPageElectricProperty;
        private ValleLia.Forms.Controls.FlatButton buttonItemDataReset;
        private ValleLia.Forms.Controls.FlatButton buttonSymbolRatio;
        private System.Windows.Forms.TabPage tabPageHeight;
        private ValleLia.Forms.Controls.FlatButton buttonDesignSymbolDown;
        private ValleLia.Forms.Controls.SplitFlatButton splitFlatButtonDesignSymbolAdd;
        private ValleLia.Forms.Controls.FlatButton buttonDesignSymbolUp;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripAdd;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemCopy2;
        private ValleLia.Forms.Controls.ValueBox valueBoxName;
        private System.Windows.Forms.CheckBox checkBoxTypeNumber;
        private ValleLia.Forms.Controls.ValueBox valueBoxTypeNumber;
        private ValleLia.Forms.Controls.ValueBox valueBoxAggregateGroupKey;
        private System.Windows.Forms.RadioButton radioButtonNonAggregate;
        private System.Windows.Forms.RadioButton radioButtonAggregate;
        private ValleLia.Forms.Controls.ValueBox valueBoxAggregateGroup3;
        private ValleLia.Forms.Controls.ValueBox valueBoxAggregateGroup2;
        private ValleLia.Forms.Controls.ValueBox valueBoxAggregateGroup1;
        private ValleLia.Forms.Controls.ValueBox valueBoxHeight;
        private ValleLia.Forms.Controls.ValueBox valueBoxElLoadCapacityVA;
        private ValleLia.Forms.Controls.ValueBox valueBoxElLoadCapacityKW;
        private ValleLia.Forms.Controls.ValueBox valueBoxElOpeMaxCurrent;
        private ValleLia.Forms.Controls.ValueBox valueBoxElOpeRatedCurrent;
        private ValleLia.Forms.Controls.ValueBox valueBoxElVoltage;
        private ValleLia.Forms.Controls.ValueBox valueBoxElPhase;
        private ValleLia.Forms.Controls.ValueBox valueBoxElStartMethod;
        private ValleLia.Forms.Controls.ValueBox valueBoxElConstructionSection;
        private ValleLia.Forms.Controls.ValueBox valueBoxElExtraLength;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxUseElLoadCapacityKVA;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxUseElLoadCapacityW;
        private System.Windows.Forms.CheckBox checkBoxIsAutoOffsetForElectricWire;
        private System.Windows.Forms.CheckBox checkBoxMoveWithWire;
        private System.Windows.Forms.Panel panelDiffuserMarkInfo;
        private ValleLia.Forms.Controls.FlatButton buttonDiffuserDetailed;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioButtonDiffuserMarkIsSuction;
        private System.Windows.Forms.RadioButton radioButtonDiffuserMarkIsBalloon;
        private ValleLia.Forms.Controls.FlatButton buttonMarkDetailed;
        private System.Windows.Forms.CheckBox checkBoxIsDiffuserMark;
        private System.Windows.Forms.CheckBox checkBoxIsDiffuserWithBox;
        private System.Windows.Forms.CheckBox checkBoxAddMark;
        private ValleLia.Forms.Controls.HelpIcon helpIconIsDiffuserMark;
        private ValleLia.Forms.Controls.HelpIcon helpIcon3;
        private ValleLia.Forms.Controls.ValueBox valueBoxDiffuserMarkAirDirection;
        private System.ComponentModel.IContainer components;
        #endregion

        #region --------------------フィールド
        private DesignSymbolCopyEventHandler designSymbolCopyEventHandler;

        /// <summary>
        /// 配光詳細設定画面の参照を保持する変数
        /// </summary>
        private LightDistributionDataPanel lightPanel;
        private string itemNameBefore;
        /// <summary>
        /// 処理中にイベントを起こさないように制御するフラグ
        /// </summary>
        private bool skipEvent;
        private bool NoChangedListViewSelectedIndex;
        /// <summary>
        /// 現在のリスト選択状態のバックアップ
        /// </summary>
        private int backupListViewSelectedIndex;
        /// <summary>
        ///  電力計算タブの消費電力設定の前回の位置を保持。
        /// </summary>
        private int flatComboBoxUseElLoadCapacityW_Selected;
        /// <summary>
        ///  電力計算タブの消費電力(KVA)設定の前回の位置を保持。
        /// </summary>
        private int flatComboBoxUseElLoadCapacityKVA_Selected;
        private double addMarkWidthLocation;
        private double addMarkHeightLocation;
        private bool addMarkIsNoPrint;
        private double diffuserMarkSize;
        private bool diffuserMarkDrawMarkFlag;
        private double diffuserMarkSeparation;
        private short diffuserMarkLayerWidth;
        private short diffuserMarkLineThickness;
        /// <summary>
        ///  風向を保持。
        /// </summary>
        private DesignSymbolAirDirection diffuserMarkAirDirection;
        /// <summary>
        ///  図記号比情報を保持。
        /// </summary>
        private SymbolRatioByViewScale symbolRatioByViewScale;
        private SymbolRatioByViewScale symbolRatioByViewScaleH;
        #endregion

        #region --------------------アイコン作成用のインスタンス
        /// <summary>
        /// アイコン作成処理を停止するトークン
        /// </summary>
        private System.Threading.CancellationTokenSource createTreeIconCancelTokenSource;
        /// <summary>
        /// リストビューに追加済みのアイテム
        /// </summary>
        private Dictionary<PartsItem, ListViewItem> addedListItems;
        /// <summary>
        /// アイコン作成処理のウェイトハンドル
        /// </summary>
        private System.Threading.EventWaitHandle createTreeIconWaitHandle;
        /// <summary>
        /// スレッド処理時のロック用のオブジェクト
        /// </summary>
        private object mLockObject;
        #endregion
        #endregion

        #region ==================================================コンストラクタ
        public DesignSymbolCtrl()
        {
            try
            {
                InitializeComponent();

                //ビューの一覧の要素を取りだし追加する。
                string key = "View";
                ValueList valueList = Application.ValueLists[key];
                this.valueBoxView.Items.Clear();
                foreach (ValueListItem item in valueList)
                    this.valueBoxView.Items.Add(item);
                this.valueBoxView.SelectedIndex = 0;

                //分類グループの取出しと初期化処理
                string machine = "Machine";

                AggregateInfosBunrui aggregateInfosBunrui = Application.AggregateInfos.get_Bunrui(machine);

                for (int i = 0; i < aggregateInfosBunrui.GroupCount; i++)
                {
                    AggregateInfosGroup group = aggregateInfosBunrui.get_Group(i);
                    this.valueBoxAggregateGroupKey.Items.Add(group);
                }
                int index = this.valueBoxAggregateGroupKey.Items.Count - 1;
                this.valueBoxAggregateGroupKey.SelectedIndex = index;

                // 高さの一覧の要素を取りだし追加する。
                string keyHeight = "HeightTitlePlan";
                ValueList valueListHiehgt = Application.ValueLists[keyHeight];
                if (valueListHiehgt != null)
                    this.valueBoxHeight.Items.AddRange(valueListHiehgt.ToArray());

                // 電力計算の一覧の要素を取りだし追加する。
                // 相の一覧
                string keyElPhaseType = "ElPhaseType";
                ValueList valueListElPhaseType = Application.ValueLists[keyElPhaseType];
                if (valueListElPhaseType != null)
                    this.valueBoxElPhase.Items.AddRange(valueListElPhaseType.ToArray());

                // 電圧の一覧
                string keyElVoltageType = "ElVoltageType";
                ValueList valueListElVoltageType = Application.ValueLists[keyElVoltageType];
                if (valueListElVoltageType != null)
                    this.valueBoxElVoltage.Items.AddRange(valueListElVoltageType.ToArray());

                // 工種の一覧
                string keyElConstructionSectionType = "ElConstructionSectionType";
                ValueList valueListElConstructionSectionType = Application.ValueLists[keyElConstructionSectionType];
                if (valueListElConstructionSectionType != null)
                    this.valueBoxElConstructionSection.Items.AddRange(valueListElConstructionSectionType.ToArray());

                this.mLockObject = new object();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        #endregion

        #region ==================================================メソッド
        /// <summary>
        /// リストビューの項目とコンポーネントを破棄する。
        /// </summary>
        private void ReleaseResources()
        {
            ClearListViewItems();
            if (this.components != null)
                this.components.Dispose();
        }
        #endregion
    }
}
