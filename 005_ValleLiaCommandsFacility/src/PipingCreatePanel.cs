/*
 * Declares the fields of a piping panel, a WinForms UserControl that also implements
 * ICommandChildPanel and IMoveFocusByEnterKey. Because the class is partial, its methods live in
 * other parts, and this part holds only state. The private state falls into mode values, boolean
 * guard flags that start false, settings objects and a cable list that start null, and saved
 * layout coordinates. The public members are plain fields, so other code can read and write them
 * directly and no change is signalled. The rest are the panel's controls and stored handler
 * references.
 */
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using System.ComponentModel;
using static ValleLia.Application;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 配管Panelです
	/// </summary>
	public partial class PipingCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
	{
        /// <summary>
        /// 材質指定がすべてにあたるモード
        /// </summary>
        private int materialMode = 0;

        /// <summary>
        /// 図面種別
        /// </summary>
        private int drawingMode = 0;

        /// <summary>
        /// 平面表示かどうか
        /// </summary>
        private bool planMode;

        /// <summary>
        /// サイズの接続方法 (直径 or 呼び)
        /// </summary>
        private string sizeType;

        /// <summary>
        /// 同材質内径計算機で設定された配管サイズ
        /// </summary>
        private Tools.RefrigerantSizeSetting refrigerantSizeSetting = null;

        /// <summary>
        /// ボタンを押して配管の単線状態が変更された時に"true"
        /// SizeComboxのSelectedIndexChangedイベント中で処理をスキップするためにつかっている
        /// </summary>
		private bool notUserOperationSingleModeChanged = false;

        /// <summary>
        /// 結ぶボックスに"true"が設定されている時だけ接続方法ボックスを切り替えないように
        /// 元々接続方法は以下の3種類しかないので、これのみ切り替えないようにしてる
        /// </summary>
        private bool notChangeConnectSizeMode = false;

        /// <summary>
        /// partsSubSetComboBoxが選択された時だけ処理させるため
        /// </summary>
        private bool notEventPartsSubSetSelectedChanged = false;

        /// <summary>
        /// size1ComboBoxとsize2ComboBox(とsize3ComboBox)の値が決まると処理を走らせる
        /// </summary>
        private bool notEventSizeTextChanged = false;

        /// <summary>
        /// ダクトラックの寸法がリストから選択されるタイミングで処理を走らせるためのフラグ
        /// </summary>
        private bool notEventBusductSelectedChanged = false;

        /// <summary>
        /// ダクトラックの背景が白抜きかどうか、寸法とアイテムのサイズの並びを設定する
        /// </summary>
        private DropDownBusductSetting dropDownBusductSetting = null;

        /// <summary>
        /// ダクトラックの指定した内だけディッスプレイするパレットを出すための変数
        /// 内だけしか表示しないアイテムが選択された時、ダクトラックのパレットと関係していたら
        /// このボックスにsubsetidを格納する
        /// </summary>
        private uint busductSubsetID = 0;

        /// <summary>
        /// 現在選択中のパーツサブセットのレイヤー名
        /// パーツサブセットテーブルに登録
        /// </summary>
        private string layerName;

        /// <summary>
        /// ケーブル情報のリスト
        /// </summary>
        private List<Tuple<Tools.WiringMaterialInfo, string>> cables;

        // コントロールの配置を戻すために保持する位置とサイズ
        private int keepPartsSubSetLabelLocationY;
        /// <summary>
        /// Like the other keep fields, this int holds the default 0 until something assigns it, so
        /// restoring from it before it is captured would place the combo box at Y = 0.
        /// </summary>
        private int keepPartsSubSetComboBoxLocationY;
        /// <summary>
        /// Holds the combo box width next to its Y position, so the control's size can be put back
        /// as well as its location.
        /// </summary>
        private int keepPartsSubSetComboBoxWidth;
        /// <summary>
        /// The cable label is the only control whose X position is saved; the other saved positions
        /// are Y values.
        /// </summary>
        private int keepLabelCableLocationX;
        private int keepLabelCableWidth;
        /// <summary>
        /// Y position of spoitButton, paired with the parts subset label and combo box values
        /// above.
        /// </summary>
        private int keepSpoitButtonLocationY;

        /// <summary>
        /// 窓口
        /// </summary>
        public bool NotSaveSize = false;

        /// <summary>
        /// 呼びの結ぶ
        /// </summary>
        public bool NotSaveConnectSizeMode = false;

        /// <summary>
        /// 呼びの結ぶ
        /// </summary>
        public bool ConnectSizeMode;

        /// <summary>
        /// 3.2m～6.4mの冷媒配管20サイズの変更を除く
        /// </summary>
        public bool notChangeRefrigerantPipeCategory;

        /// <summary>
        /// ダクトの空調空気使用用フラグ
        /// </summary>
        public bool IsTrackerOrBranch;

        /// <summary>
        /// ダクトの強制勾配を使用して作図したかのフラグ
        /// </summary>
        public int SameAsMainControl = 0;

        /// <summary>
        /// 配管筆記のパレットで作図したときに、記号や文字を記録、できればパレット閉じたら消してもいい
        /// </summary>
        public ArticleMarkSetting ArticleMarkSetting;

        /// <summary>
        /// ケーブルの禁止リストを表示させるパネルのサイズ
        /// </summary>
        public Size WiringMaterialDropSize;

        /// <summary>
        /// Container for the panel's components; it has no initializer, so it stays null until
        /// another part of the class assigns it.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// This is the first of three ValueBox size inputs, alongside size2ComboBox and
        /// size3ComboBox. The notEventSizeTextChanged flag refers to these boxes by name.
        /// </summary>
        private Forms.Controls.ValueBox size1ComboBox;
        
        /// <summary>
        /// ボックスリストラベル
        /// </summary>
        private System.Windows.Forms.Label size2Label;
        
        /// <summary>
        /// ボックスリスト
        /// </summary>
        private Forms.Controls.ValueBox size2ComboBox;
        
        /// <summary>
        /// ボックスリストラベル
        /// </summary>
        private System.Windows.Forms.Label size1Label;
        
        /// <summary>
        /// はりかえるボタン
        /// </summary>
        private Forms.Controls.FlatButton whChangeButton;

        /// <summary>
        /// サイズ
        /// </summary>
        private Forms.Controls.FlatButton spoitButton;
        
        // ラベル名
        private System.Windows.Forms.Label partsSubSetLabel;

        //ヘルプ
        private Forms.Controls.HelpIcon helpIcon1;

        // ラジオボタン table17.2
        private System.Windows.Forms.RadioButton autoRadioButton;
        
        // ラジオボタン paint
        private System.Windows.Forms.RadioButton doubleRadioButton;
        
        //ラジオボタン select
        private System.Windows.Forms.RadioButton singleRadioButton;

        // 単線複線ボタン
        private Forms.Controls.FlatButton partsSubSetConfigureButton;
        
        // 配管サイズ
        private PartsSubsetTreeComboBox partsSubSetComboBox;

        /// <summary>
        /// ボックスリストラベル
        /// </summary>
        private System.Windows.Forms.Label size3Label;
        
        /// <summary>
        /// ボックスリスト
        /// </summary>
        private Forms.Controls.ValueBox size3ComboBox;
        
        // 風速計算機へボタン
        private Forms.Controls.FlatButton ductulatorButton;
       

        // ダクトラックの背景や並び順を設定するボタン
        private Forms.Controls.FlatButton busductSettingButton;

        /// <summary>
        /// 被覆厚さボックス
        /// </summary>
        private Forms.Controls.ValueBox sideCoverVectorComboBox;

        //主枝の垂直配管を編集するための垂直ベクトルを反転するかどうか
        private System.Windows.Forms.CheckBox reverseVerticalVectorCheckBox;


        //true:snRSより後に作成された図面には、入力したサイズが使えないので、一番近いサイズを作成する
        private System.Windows.Forms.CheckBox sizeCheckBox;

        // F3配管と弾4ボタン
        private Forms.Controls.FlatButton buttonAlignmentF3;
        
        // F0配管ボタン
        private Forms.Controls.FlatButton buttonAlignmentF0;
        
        // F1配管ボタン
        private Forms.Controls.FlatButton buttonAlignmentF1;
        
        // 新しい冷媒配管
        private Forms.Controls.ValueBox comboBoxWithHeadlinePlanSubset;

        // 冷媒配管の寸法
        private Forms.Controls.ValueBox sizeRefrigerantPipeComboBox;

        // 普通のボタン
        private Forms.Controls.FlatButton buttonElBeamNormal;

        // もう少しシンプルに
        // (以前のシンプルになっていたものを再び昇格)
        private Forms.Controls.FlatButton buttonElBeamMoreSimple;

        // 最低限必要なもの
        // (以前シンプルだった)
        private Forms.Controls.FlatButton buttonElBeamSimple;

        /// <summary>
        /// This label sits with the three ElBeam display buttons declared just above it.
        /// </summary>
        private Label labelElBeamDisplayLevel;
        private CheckBox checkBoxPurposeMark;
        /// <summary>
        /// The cable controls (flatButtonCableSelect, labelCable, flatButtonCableCalc) sit beside
        /// the cables list field. labelCable's X position and width are the values kept in
        /// keepLabelCableLocationX and keepLabelCableWidth.
        /// </summary>
        private Forms.Controls.FlatButton flatButtonCableSelect;
        private Label labelCable;
        private Forms.Controls.FlatButton flatButtonCableCalc;
        //ケーブルの材質を確認するようにする。
        private Forms.Controls.ValueBox wiringMaterialValueBox;
        /// <summary>
        /// This configure button is declared next to wiringMaterialValueBox. Its name mirrors
        /// partsSubSetConfigureButton for the parts subset combo box.
        /// </summary>
        private Forms.Controls.FlatButton wiringMaterialConfigureButton;
        private CheckBox rackBothSidescheckBox;
        /// <summary>
        /// This is the busduct size input. The field names notEventBusductSelectedChanged and
        /// busductSubsetID refer to the same busduct selection.
        /// </summary>
        private Forms.Controls.ValueBox sizeBusductComboBox;
        private CheckBox checkBoxT16;
        /// <summary>
        /// This select button pairs by name with whChangeButton declared earlier.
        /// </summary>
        private Forms.Controls.FlatButton whSelectButton;
        private Forms.Controls.ValueBox rackCoverTypeComboBox;
        /// <summary>
        /// Its name matches the refrigerantSizeSetting field and the sizeRefrigerantPipeComboBox
        /// input, both of which deal with refrigerant pipe sizes.
        /// </summary>
        private Forms.Controls.FlatButton refrigerantPipeSizeflatButton;
        /// <summary>
        /// Unlike the other value inputs in this class, which are ValueBox controls, this one is a
        /// FlatComboBox.
        /// </summary>
        private Forms.Controls.FlatComboBox flatComboBoxPipeOrDuct;

        // 変更を通知するハンドラ
        private UserOperationEventHandler userOperationEventHandler;
        /// <summary>
        /// Fifteen EventHandler fields, numbered 1 to 15, are declared with no initializer, so each
        /// one is null until assigned. Their names do not say which control or event each one
        /// belongs to.
        /// </summary>
        private EventHandler changedEventHandler1;
        private EventHandler changedEventHandler2;
        private EventHandler changedEventHandler3;
        private EventHandler changedEventHandler4;
        private EventHandler changedEventHandler5;
        private EventHandler changedEventHandler6;
        private EventHandler changedEventHandler7;
        private EventHandler changedEventHandler8;
        private EventHandler changedEventHandler9;
        private EventHandler changedEventHandler10;
        private EventHandler changedEventHandler11;
        private EventHandler changedEventHandler12;
        private EventHandler changedEventHandler13;
        private EventHandler changedEventHandler14;
        /// <summary>
        /// This is the last of the numbered handlers. Together with userOperationEventHandler, it
        /// makes sixteen stored delegate fields in total.
        /// </summary>
        private EventHandler changedEventHandler15;
    }
}
