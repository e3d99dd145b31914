/*
 * A Windows Forms panel where the user picks how a wire route is drawn: free drawing, or a hill,
 * half or crank shape, each with a rounded-corner variant and one of two directions. In free
 * drawing it also offers a wire count and a paper or model pitch, and it holds detail values that
 * a detail dialog edits. Most of the selection lives only in the Checked flags of seven pattern
 * buttons and two direction buttons. WiringPattern, WiringShape, DirectionName and the index
 * properties are all computed from those flags. AcquireParameters loads the stored values and
 * UpdateParameters writes them back, some to the global database settings and some to the
 * command's own stores. Changes are reported through RadioChanged when the pattern moves into or
 * out of Free, and through ParamChanged for everything else. A parts-connect mode fixed at
 * construction hides the half, crank, count and pitch controls and saves its shape index and mark
 * flag under separate keys.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using static ValleLia.Entities.Facility.Machine;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric {
    /// <summary>
    /// 描画方法選択パネルクラス
    /// </summary>
    public class WiringCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel {
        /// <summary>
        /// Raised by PatternButton_ButtonClick and the WiringPattern setter only when the pattern
        /// changes between Free and a non-Free shape, in either direction.
        /// </summary>
        public event EventHandler RadioChanged;

        /// <summary>
        /// Raised for every other change: a switch between two non-Free patterns, a direction
        /// click, a scale or pitch edit, and any change reported by the detail dialog.
        /// </summary>
        public event EventHandler ParamChanged;

        private void RaiseRadioChanged() {
            // The delegate is copied to a local before the null test, so a handler removed between
            // the test and the call cannot cause a null invocation. The event arguments are passed
            // as null, so handlers must not read them.
            var handler = RadioChanged;
            if (handler != null) {
                handler(this, null);
            }
        }

        private void RaiseParamChanged() {
            var handler = ParamChanged;
            if (handler != null) {
                handler(this, null);
            }
        }

        // 配線経路の形状 
        public enum WiringPatterns {
            /// <summary>
            /// The WiringPattern getter builds these names by joining a button prefix to
            /// DirectionName and parsing the result with StringConvert.ToEnum. Every prefix plus
            /// suffix it can produce, such as "Hill" + "TopRight" or "CurveCrank" + "Y", must
            /// therefore remain a member name exactly as spelled.
            /// </summary>
            Free,
            HillTop,                                        // ヘアピン
            HillBottom,
            HillRight,
            HillLeft,
            HalfTop,                                        // ハーフ
            HalfBottom,
            HalfRight,
            HalfLeft,
            CrankX,                                         // クランク
            CrankY,
            CurveHillTop,                                   // 角まるめヘアピン
            CurveHillBottom,
            CurveHillRight,
            CurveHillLeft,
            CurveHalfTop,                                   // 角丸めハーフ
            CurveHalfBottom,
            CurveHalfRight,
            CurveHalfLeft,
            CurveCrankX,                                    // 角まるめクランク
            CurveCrankY,

            /// <summary>
            /// These two-direction names, together with CrankX/CrankY and their Curve forms, are
            /// the values the getter returns and the only ones the setter maps back onto a pattern
            /// button and a direction button.
            /// </summary>
            HillTopRight,
            HillBottomLeft,
            HalfTopLeft,
            HalfBottomRight,
            Crank,
            CurveHillTopRight,
            CurveHillBottomLeft,
            CurveHalfTopLeft,
            CurveHalfBottomRight,
            CurveCrank

        }

        /// <summary>
        /// Used without direction. Its member names are also spliced into image keys by
        /// SetDirectionButton, e.g. "Wiring" + "CurveHill" + "TopRight", so renaming a member
        /// changes which image is looked up.
        /// </summary>
        public enum WiringShapes {                  // 配線経路の形状
            Free,
            Hill,
            Half,
            Crank,
            CurveHill,
            CurveHalf,
            CurveCrank
        }

        /// <summary>
        /// The numeric values are used directly as indexes into flatComboBoxPaperScale.Selected:
        /// Paper is 0 and Model is 1. The combo's item order must match this order.
        /// </summary>
        public enum PaperScale {                    // 紙縮尺サイズ　（呼び名が 用紙縮尺に対し 実寸ってなんか違和感）
            Paper,                                  // 用紙縮尺
            Model                                   // 実寸縮尺
        }

        /// <summary>
        /// SE counts as both S and E in IsEndOfUseS and IsEndOfUseE, but the omit-mark getters
        /// OmitMarkTypeS/OmitMarkTypeE test only for exact S or E.
        /// </summary>
        public enum EdgePointTypes {                // 終端線末描画位置列挙型
            S,
            E,
            SE
        }

        /// <summary>
        /// Kept twice, once for free drawing and once for the other shapes. The EdgeType property
        /// picks the copy from the current pattern.
        /// </summary>
        public enum EdgeTypes {                     // 終端処理タイプ
            None,                                   // なし
            Omit,                                   // 省略
            EndOfUse                                // 使用終了　
        }

        /// <summary>
        /// SingleEndOfUseType folds each reverse variant onto its base shape and IsEndOfUseReverse
        /// reports the reverse part separately. None falls through to SingleEndOfUseTypes.None.
        /// </summary>
        public enum EndOfUseTypes {                 // 使用終了形状タイプ
            Circle,                                 // 円
            Rect,                                   // 矩形
            CircleReverse,                          // 反転円
            RectReverse,                            // 反転矩形
            None                                    // 使用(終了マークなし)
        }

        /// <summary>
        /// Bend radius, distance, angle and isAngle are loaded from and saved to databaseSetting
        /// rather than the per-user Parameters store, so they follow the drawing database.
        /// </summary>
        double bendRadius;                          // 曲げ半径
        double distance;                            // ツルベ間隔
        double angle;                               // ツルベ傾斜角
        /// <summary>
        /// Set from outside or through CircuitNumberInfo, and exchanged with the detail dialog as
        /// part of that bundle.
        /// </summary>
        string boardName;                           // 盤名称(途中で変更した名称になることがある)
        string circuitNumberName;                   // 回路番号漢字名称
        string circuitNumberSubScript;              // 配線部分の回路番号のサブ文字
        string circuitNumberSubScript2;             // グループタイトルの回路番号のサブ文字
        string circuitNumberSubScript3;             // グループラベルの回路番号のサブ文字
        ElectricCircuitType circuitType;            // 回路種別
        bool isAngle;                               // かど形状ラジオボタンがオン
        /// <summary>
        /// Backing field of IsCurveMode. The WiringShape setter writes it directly, which does not
        /// refresh which button set is visible.
        /// </summary>
        bool isCurve;                               // 角まるめしてる　かどが丸くなってるみたい
        /// <summary>
        /// Three separate "mark" flags. DetailButton_Click and OnParamChanged choose which one the
        /// dialog edits: the parts-connect flag in parts-connect mode, otherwise the free or
        /// non-free flag according to the current pattern.
        /// </summary>
        bool setArticleMarkFree;                    // 自由描画での記号あり
        bool setArticleMark;                        // 自由描画以外での記号あり
        bool setArticleMarkPartsConnect;            // パーツコネクトでの記号あり

        /// <summary>
        /// Kept newest first and capped at 20 entries by AddCircuiteNumberNameHistory.
        /// UpdateParameters writes at most 20, and AcquireParameters appends stored entries to
        /// whatever the list already holds.
        /// </summary>
        List<string> circuitNumberNameHistories;    // （覚えておく）配線部回路番号　履歴
        /// <summary>
        /// Stays null until a caller assigns it. It is only handed on to the detail dialog.
        /// </summary>
        List<string> boardNameList;                 // 再描画パネルで取得した盤名リスト

        /// <summary>
        /// Supplies the database settings, command.Parameters, command.Settings and
        /// ArticleMarkSetting used when loading and saving. The constructor reads command.Database
        /// at once, so it must not be null.
        /// </summary>
        ElectricCommand command;                    // ElectricCommandクラスのインスタンス

        ElectricWireMark.Type omitMarkType;         // 記号種類
        EdgePointTypes omitMarkPoint;               // 省略記号描画位置
        EdgePointTypes endOfUsePoint;               // 使用終了指定である場合S,E,SE
        /// <summary>
        /// Both edge-type fields are read and written through command.Parameters, unlike most other
        /// keys, which use the unqualified Parameters store.
        /// </summary>
        EdgeTypes edgeTypeFree;                     // 線末処理（自由描画）
        EdgeTypes edgeTypeNotFree;                  // 線末処理（自由描画以外）
        bool connectEdgeToBoard;                    // 線末処理を盤の端まで延長する
        EndOfUseTypes endOfUseType;                 // 使用終了線種別
        double endOfUseDistance;                    // 使用終了距離
        /// <summary>
        /// Its value is appended to the key under which the next article-mark ID is saved, so every
        /// division ID has its own stored next ID.
        /// </summary>
        uint nextConstructDivisionID;               // 次回の構図の設定ID
        bool nextSetArticleMark;                    // 次回の連番ID付復元
        uint nextArticleMarkID;                     // 次回の連番ID

        bool curveMode;                             // カーブモードかどうか
        
        // パーツコネクト関連
        bool partsConnectCmd;                       // これが true ならここからはパーツコネクト
        SettingsProvider databaseSetting;           // 設定情報(グローバル)
        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        private ValleLia.Forms.Controls.FlatButton patternHillButton;
        private ValleLia.Forms.Controls.FlatButton patternCurveHillButton;
        private ValleLia.Forms.Controls.FlatButton patternCurveHalfButton;
        private ValleLia.Forms.Controls.FlatButton patternHalfButton;
        private ValleLia.Forms.Controls.FlatButton patternCrankButton;
        private ValleLia.Forms.Controls.FlatButton patternCurveCrankButton;
        private ValleLia.Forms.Controls.FlatButton patternFreeButton;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.FlatButton direction1Button;
        private ValleLia.Forms.Controls.FlatButton direction2Button;
        private ValleLia.Forms.Controls.ValueBox valueBoxWiringCount;
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxPaperScale;
        private ValleLia.Forms.Controls.ValueBox valueBoxPitchOfPaper;
        private System.Windows.Forms.Label dummyLabelDetailButton;
        private ValleLia.Forms.Controls.ValueBox valueBoxPitchOfModel;
        private ValleLia.Forms.Controls.FlatButton detailButton;

        public WiringCreatePanel(ElectricCommand command, bool isPartsConnectCmd) :
            base() {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();          // InitializeComponent 呼び出しは、初期化の処理を行う為
                                            // ここを変えるとかなりヤバいです

            // デザイナ出力済みのコードが指定フォントを削除するのでこのタイミングでフォントを設定
            DpiHelper.SetupDefaultFont(this);
            Text = "Drawing method";

            // Database.Settingsのタグプロバイダを保持
            databaseSetting = command.Database.Settings;

            // The settings provider is taken from command before the field is assigned, so later
            // methods use the same databaseSetting instance for the panel's lifetime.
            this.command = command;

            // Starts empty. AcquireParameters fills it from the stored history keys.
            circuitNumberNameHistories = new List<string>();

            partsConnectCmd = false;
            // Parts-connect layout: the detail button moves to the placeholder label's position,
            // and the width is cut to end 2 pixels past that label, so the controls to its right
            // fall outside the visible area.
            if( isPartsConnectCmd ) {
                // パーツコネクト配線描画の場合は添字を付けない
                partsConnectCmd = true;
                // ボタンの開始位置は今までどおり
                detailButton.Location = dummyLabelDetailButton.Location;
                // 天井配線描画パネル全体の横幅同様に分割設定より右の部分は見せない
                Width = dummyLabelDetailButton.Location.X + dummyLabelDetailButton.Width + 2;  /* tweak */

                // Replaces the free-drawing image that InitializeComponent assigned.
                patternFreeButton.ButtonImageKey = "WiringStraight";

                // 本数から用紙縮尺までのボタンは非表示とする
                patternHalfButton.Visible = false;
                // Hidden here once. The IsCurveMode setter and the WiringPattern setter keep them
                // hidden afterwards by testing partsConnectCmd. SetVisibleOfMultipleButtons is
                // never called in this mode, so the count and pitch controls stay hidden.
                patternCrankButton.Visible = false;
                valueBoxWiringCount.Visible = false;
                valueBoxPitchOfPaper.Visible = false;
                valueBoxPitchOfModel.Visible = false;
                flatComboBoxPaperScale.Visible = false;

            } else {
                // 空中配線の場合は元のまま

                // 本数
                for(int ii = 0; ii < 10; ++ii) {
                    // Fills the count dropdown with 1 to 10: ii runs 0..9 and each step adds ii +
                    // 1.
                    int jj = ii + 1;
                    valueBoxWiringCount.Items.Add(jj);
                }

                // 用紙/実寸の状態
                if(!IsPaperScale) {
                    // Re-applies the combo's current state as an enum index. Any selection other
                    // than Paper, including no selection, ends up as Model.
                    flatComboBoxPaperScale.Selected = (int)PaperScale.Model;
                } else {
                    flatComboBoxPaperScale.Selected = (int)PaperScale.Paper;
                }

                // 用紙
                {
                    string key = "ElectricWireRearrangePitchOfPaper";
                    // When no value list is registered under the key, the pitch dropdown gets no
                    // preset items.
                    ValueList values = Application.ValueLists[key];
                    if(values != null) {
                        valueBoxPitchOfPaper.Items.AddRange(values.GetValueArray());
                    }
                }
                // 実寸
                {
                    string key = "ElectricWireRearrangePitchOfModel";
                    ValueList values = Application.ValueLists[key];
                    if(values != null) {
                        valueBoxPitchOfModel.Items.AddRange(values.GetValueArray());
                    }
                }

            }

            GC.KeepAlive(this);
        }

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing ) {
            // The finally block makes sure base.Dispose runs even if disposing the component
            // container throws.
            try {
                if (disposing)
                {
                    if (components != null) {
                        components.Dispose();
                    }
                }
            } finally {
                base.Dispose( disposing );
            }
        }

        // 必要なコード

        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WiringCreatePanel));
            this.patternHillButton = new ValleLia.Forms.Controls.FlatButton();
            this.patternCurveHillButton = new ValleLia.Forms.Controls.FlatButton();
            this.patternCurveHalfButton = new ValleLia.Forms.Controls.FlatButton();
            this.patternHalfButton = new ValleLia.Forms.Controls.FlatButton();
            this.patternCrankButton = new ValleLia.Forms.Controls.FlatButton();
            this.patternCurveCrankButton = new ValleLia.Forms.Controls.FlatButton();
            this.detailButton = new ValleLia.Forms.Controls.FlatButton();
            this.patternFreeButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.direction1Button = new ValleLia.Forms.Controls.FlatButton();
            this.direction2Button = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxWiringCount = new ValleLia.Forms.Controls.ValueBox();
            this.flatComboBoxPaperScale = new ValleLia.Forms.Controls.FlatComboBox();
            this.valueBoxPitchOfPaper = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxPitchOfModel = new ValleLia.Forms.Controls.ValueBox();
            this.dummyLabelDetailButton = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // patternHillButton
            // 
            this.patternHillButton.ButtonImageKey = "WiringHillTop";
            this.patternHillButton.LargeImage = true;
            resources.ApplyResources(this.patternHillButton, "patternHillButton");
            this.patternHillButton.Name = "patternHillButton";
            this.patternHillButton.ShowImage = true;
            this.patternHillButton.ShowText = false;
            this.patternHillButton.ButtonClick += new System.EventHandler(this.PatternButton_ButtonClick);
            // 
            // patternCurveHillButton
            // 
            this.patternCurveHillButton.ButtonImageKey = "WiringCurveHillTop";
            this.patternCurveHillButton.LargeImage = true;
            resources.ApplyResources(this.patternCurveHillButton, "patternCurveHillButton");
            this.patternCurveHillButton.Name = "patternCurveHillButton";
            this.patternCurveHillButton.ShowImage = true;
            this.patternCurveHillButton.ShowText = false;
            this.patternCurveHillButton.ButtonClick += new System.EventHandler(this.PatternButton_ButtonClick);
            // 
            // patternCurveHalfButton
            // 
            this.patternCurveHalfButton.ButtonImageKey = "WiringCurveHalfTop";
            this.patternCurveHalfButton.LargeImage = true;
            resources.ApplyResources(this.patternCurveHalfButton, "patternCurveHalfButton");
            this.patternCurveHalfButton.Name = "patternCurveHalfButton";
            this.patternCurveHalfButton.ShowImage = true;
            this.patternCurveHalfButton.ShowText = false;
            this.patternCurveHalfButton.ButtonClick += new System.EventHandler(this.PatternButton_ButtonClick);
            // 
            // patternHalfButton
            // 
            this.patternHalfButton.ButtonImageKey = "WiringHalfTop";
            this.patternHalfButton.LargeImage = true;
            resources.ApplyResources(this.patternHalfButton, "patternHalfButton");
            this.patternHalfButton.Name = "patternHalfButton";
            this.patternHalfButton.ShowImage = true;
            this.patternHalfButton.ShowText = false;
            this.patternHalfButton.ButtonClick += new System.EventHandler(this.PatternButton_ButtonClick);
            // 
            // patternCrankButton
            // 
            this.patternCrankButton.ButtonImageKey = "WiringCrank";
            this.patternCrankButton.LargeImage = true;
            resources.ApplyResources(this.patternCrankButton, "patternCrankButton");
            this.patternCrankButton.Name = "patternCrankButton";
            this.patternCrankButton.ShowImage = true;
            this.patternCrankButton.ShowText = false;
            this.patternCrankButton.ButtonClick += new System.EventHandler(this.PatternButton_ButtonClick);
            // 
            // patternCurveCrankButton
            // 
            this.patternCurveCrankButton.ButtonImageKey = "WiringCurveCrank";
            this.patternCurveCrankButton.LargeImage = true;
            resources.ApplyResources(this.patternCurveCrankButton, "patternCurveCrankButton");
            this.patternCurveCrankButton.Name = "patternCurveCrankButton";
            this.patternCurveCrankButton.ShowImage = true;
            this.patternCurveCrankButton.ShowText = false;
            this.patternCurveCrankButton.ButtonClick += new System.EventHandler(this.PatternButton_ButtonClick);
            // 
            // detailButton
            // 
            resources.ApplyResources(this.detailButton, "detailButton");
            this.detailButton.DropDownButton = true;
            this.detailButton.FlatStyle = false;
            this.detailButton.Name = "detailButton";
            this.detailButton.ButtonClick += new System.EventHandler(this.DetailButton_Click);
            // 
            // patternFreeButton
            // 
            this.patternFreeButton.ButtonImageKey = "WiringFree2";
            this.patternFreeButton.LargeImage = true;
            resources.ApplyResources(this.patternFreeButton, "patternFreeButton");
            this.patternFreeButton.Name = "patternFreeButton";
            this.patternFreeButton.ShowImage = true;
            this.patternFreeButton.ShowText = false;
            this.patternFreeButton.ButtonClick += new System.EventHandler(this.PatternButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // direction1Button
            // 
            this.direction1Button.ButtonImageKey = "ElWiringValley";
            resources.ApplyResources(this.direction1Button, "direction1Button");
            this.direction1Button.LargeImage = true;
            this.direction1Button.Name = "direction1Button";
            this.direction1Button.ShowImage = true;
            this.direction1Button.ShowText = false;
            this.direction1Button.ButtonClick += new System.EventHandler(this.DirectionButton_ButtonClick);
            // 
            // direction2Button
            // 
            this.direction2Button.ButtonImageKey = "ElWiringReverseCrank";
            resources.ApplyResources(this.direction2Button, "direction2Button");
            this.direction2Button.LargeImage = true;
            this.direction2Button.Name = "direction2Button";
            this.direction2Button.ShowImage = true;
            this.direction2Button.ShowText = false;
            this.direction2Button.ButtonClick += new System.EventHandler(this.DirectionButton_ButtonClick);
            // 
            // valueBoxWiringCount
            // 
            resources.ApplyResources(this.valueBoxWiringCount, "valueBoxWiringCount");
            this.valueBoxWiringCount.Name = "valueBoxWiringCount";
            this.valueBoxWiringCount.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.valueBoxWiringCount.ValueType = ValleLia.Forms.Controls.ValueType.Int;
            // 
            // flatComboBoxPaperScale
            // 
            this.flatComboBoxPaperScale.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.flatComboBoxPaperScale.FlatStyle = false;
            resources.ApplyResources(this.flatComboBoxPaperScale, "flatComboBoxPaperScale");
            this.flatComboBoxPaperScale.ItemImageKeyArray = new string[0];
            this.flatComboBoxPaperScale.ItemWidth = 60;
            this.flatComboBoxPaperScale.Name = "flatComboBoxPaperScale";
            this.flatComboBoxPaperScale.SelectedChanged += new System.EventHandler(this.FlatComboBoxScaleSize_SelectedChanged);
            // 
            // valueBoxPitchOfPaper
            // 
            resources.ApplyResources(this.valueBoxPitchOfPaper, "valueBoxPitchOfPaper");
            this.valueBoxPitchOfPaper.Name = "valueBoxPitchOfPaper";
            this.valueBoxPitchOfPaper.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.valueBoxPitchOfPaper.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxPitchOfPaper.TextChanged += new System.EventHandler(this.ValueBoxPitchOfPaper_TextChanged);
            // 
            // valueBoxPitchOfModel
            // 
            resources.ApplyResources(this.valueBoxPitchOfModel, "valueBoxPitchOfModel");
            this.valueBoxPitchOfModel.Name = "valueBoxPitchOfModel";
            this.valueBoxPitchOfModel.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
            this.valueBoxPitchOfModel.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxPitchOfModel.TextChanged += new System.EventHandler(this.ValueBoxPitchOfModel_TextChanged);
            // 
            // dummyLabelDetailButton
            // 
            resources.ApplyResources(this.dummyLabelDetailButton, "dummyLabelDetailButton");
            this.dummyLabelDetailButton.Name = "dummyLabelDetailButton";
            // 
            // WiringCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.valueBoxWiringCount);
            this.Controls.Add(this.valueBoxPitchOfModel);
            this.Controls.Add(this.valueBoxPitchOfPaper);
            this.Controls.Add(this.flatComboBoxPaperScale);
            this.Controls.Add(this.direction2Button);
            this.Controls.Add(this.direction1Button);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.patternFreeButton);
            this.Controls.Add(this.patternHillButton);
            this.Controls.Add(this.patternCurveHillButton);
            this.Controls.Add(this.patternHalfButton);
            this.Controls.Add(this.patternCurveHalfButton);
            this.Controls.Add(this.patternCrankButton);
            this.Controls.Add(this.patternCurveCrankButton);
            this.Controls.Add(this.detailButton);
            this.Controls.Add(this.dummyLabelDetailButton);
            this.Name = "WiringCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// 曲げ半径
        /// </summary>
        public double BendRadius {
            // Plain storage. The value reaches the detail dialog in DetailButton_Click, comes back
            // in OnParamChanged, and is persisted by UpdateParameters.
            get {
                return bendRadius;
            } set {
                bendRadius = value;
            }
        }

        /// <summary>
        /// ツルベ間隔
        /// </summary>
        public double Distance {
            get {
                return distance;
            } set {
                distance = value;
            }
        }

        /// <summary>
        /// つるべ角度
        /// </summary>
        public double Angle {
            get {
                return angle;
            } set {
                angle = value;
            }
        }

        /// <summary>
        /// 盤名称
        /// </summary>
        public string BoardName {
            get {
                return boardName;
            } set {
                boardName = value;
            }
        }

        /// <summary>
        /// 回路番号漢字名称
        /// </summary>
        public string CircuitNumberName {
            get {
                return circuitNumberName;
            } set {
                circuitNumberName = value;
            }
        }

        /// <summary>
        /// 配線部分の回路番号のサブ文字
        /// </summary>
        public string CircuitNumberSubScript {
            get {
                return circuitNumberSubScript;
            } set {
                circuitNumberSubScript = value;
            }
        }

        /// <summary>
        /// グループタイトルの回路番号のサブ文字
        /// </summary>
        public string CircuitNumberSubScript2 {
            get {
                return circuitNumberSubScript2;
            } set {
                circuitNumberSubScript2 = value;
            }
        }

        /// <summary>
        /// グループラベルの回路番号のサブ文字
        /// </summary>
        public string CircuitNumberSubScript3 {
            get {
                return circuitNumberSubScript3;
            } set {
                circuitNumberSubScript3 = value;
            }
        }

        /// <summary>
        /// 回路種別
        /// </summary>
        public ElectricCircuitType CircuitType {
            get {
                return circuitType;
            } set {
                circuitType = value;
            }
        }

        /// <summary>
        /// The getter builds a new object on every read, so editing the returned object does not
        /// change the panel. The setter copies the six fields one by one and dereferences value, so
        /// it must not be null.
        /// </summary>
        public ElectricCircuitNumberInfoEx CircuitNumberInfo {
            get {
                var ret = new ElectricCircuitNumberInfoEx();
                ret.ParentBoardName = BoardName;
                ret.CircuitType = CircuitType;
                ret.CircuitNumberName = CircuitNumberName;
                ret.CircuitNumberSubScript = CircuitNumberSubScript;
                ret.CircuitNumberSubScript2 = CircuitNumberSubScript2;
                ret.CircuitNumberSubScript3 = CircuitNumberSubScript3;
                return ret;
            }
            set {
                BoardName = value.ParentBoardName;
                CircuitType = value.CircuitType;
                CircuitNumberName = value.CircuitNumberName;
                CircuitNumberSubScript = value.CircuitNumberSubScript;
                CircuitNumberSubScript2 = value.CircuitNumberSubScript2;
                CircuitNumberSubScript3 = value.CircuitNumberSubScript3;
            }
        }

        /// <summary>
        /// 配線部回路番号　履歴
        /// </summary>
        public List<string> CircuitNumberNameHistories {
            get {
                // Returns the live list, not a copy. DetailButton_Click hands this same instance
                // to the dialog. The setter replaces the reference, and
                // AddCircuiteNumberNameHistory and UpdateParameters both dereference it, so it
                // must not be set to null.
                return circuitNumberNameHistories;
            } set {
                circuitNumberNameHistories = value;
            }
        }

        /// <summary>
        /// 再描画パネルで取得した盤名リスト
        /// </summary>
        public List<string> BoardNameList {
            get {
                return boardNameList;
            } set {
                boardNameList = value;
            }
        }

        /// <summary>
        /// 現在の配線経路パターンが角丸めかどうか
        /// </summary>
        public bool IsCurve {
            get {
                // Computed from the enum name of the current pattern, e.g. CurveHalfTopLeft gives
                // true and Free gives false. It is independent of the stored IsCurveMode flag.
                return WiringPattern.ToString().StartsWith("Curve");
            }
        }

        /// <summary>
        /// 角丸めモードかどうかを判断するプロパティ
        /// </summary>
        public bool IsCurveMode {
            // The getter returns only the stored flag. The setter swaps which set of three shape
            // buttons is visible but leaves their Checked state alone, so a checked button can
            // become hidden. Callers follow it with ChangeCurveMode to move the check onto the
            // matching variant.
            get {
                return isCurve;
            }
            set {
                isCurve = value;

                if(value) {
                    // 角丸めモード用のボタンを表示
                    patternHillButton.Visible = false;
                    patternHalfButton.Visible = false;
                    patternCrankButton.Visible = false;

                    // パーツコネクト時はツルベ隠しとクランク隠しはしない
                    patternCurveHillButton.Visible = true;
                    // In parts-connect mode only the rounded hill button is shown of the three
                    // rounded shapes.
                    patternCurveHalfButton.Visible = (!partsConnectCmd) ? true : false;
                    patternCurveCrankButton.Visible = (!partsConnectCmd) ? true : false;

                } else {
                    // 通常モードのボタンを表示
                    patternHillButton.Visible = true;
                    patternHalfButton.Visible = (!partsConnectCmd) ? true : false;
                    patternCrankButton.Visible = (!partsConnectCmd) ? true : false;

                    patternCurveHillButton.Visible = false;
                    patternCurveHalfButton.Visible = false;
                    patternCurveCrankButton.Visible = false;
                }
            }
        }

        /// <summary>
        /// 本数の値
        /// </summary>
        public int WiringCount {
            get {
                // Values below 1, such as 0 from an empty box, read as 1. The setter passes its
                // value to the box unchanged.
                if(valueBoxWiringCount.ValueInteger < 1) {
                    return 1;
                } else {
                    return valueBoxWiringCount.ValueInteger;
                }
            }
            set {
                valueBoxWiringCount.ValueInteger = value;
            }
        }

        /// <summary>
        /// 縮尺サイズメニューの状態
        /// </summary>
        public bool IsPaperScale {
            get {
                // True only when the combo's index equals Paper. The setter writes only when the
                // state actually differs, so assigning the current state does nothing.
                return flatComboBoxPaperScale.Selected == (int)PaperScale.Paper;
            }
            set {
                if(IsPaperScale != value) {
                    if(value == false) {
                        flatComboBoxPaperScale.Selected = (int)PaperScale.Model;
                    } else {
                        flatComboBoxPaperScale.Selected = (int)PaperScale.Paper;
                    }
                }
            }
        }

        /// <summary>
        /// 用紙縮尺ピッチ
        /// </summary>
        public double PitchOfPaper {
            get {
                return valueBoxPitchOfPaper.ValueDouble;
            }
            set {
                valueBoxPitchOfPaper.ValueDouble = value;
            }
        }

        /// <summary>
        /// 実寸縮尺ピッチ
        /// </summary>
        public double PitchOfModel {
            get {
                return valueBoxPitchOfModel.ValueDouble;
            }
            set {
                valueBoxPitchOfModel.ValueDouble = value;
            }
        }

        /// <summary>
        /// ディレクトンが角形状に変化したかどうか
        /// </summary>
        public bool IsAngle {
            get {
                return isAngle;
            }
            set {
                isAngle = value;
            }
        }

        /// <summary>
        /// 配線線 自由描画での記号あり
        /// </summary>
        public bool SetArticleMarkFree {
            get {
                return setArticleMarkFree;
            }
            set {
                setArticleMarkFree = value;
            }
        }

        /// <summary>
        /// 配線線 自由描画以外での記号あり
        /// </summary>
        public bool SetArticleMark {
            get {
                return setArticleMark;
            }
            set {
                setArticleMark = value;
            }
        }

        /// <summary>
        /// パーツコネクト配線線　での記号あり
        /// </summary>
        public bool SetArticleMarkPartsConnect {
            get {
                return setArticleMarkPartsConnect;
            }
            set {
                setArticleMarkPartsConnect = value;
            }
        }

        /// <summary>
        /// 配線経路パターン
        /// </summary>
        public WiringPatterns WiringPattern {
            get {
                // The first checked button in this fixed order decides the pattern. Its prefix is
                // joined to DirectionName, e.g. hill checked with direction2 gives
                // "HillBottomLeft" and crank with direction1 gives "CrankX". With no button
                // checked the result is Free.
                if(patternFreeButton.Checked) {
                    return WiringPatterns.Free;

                } else if(patternHillButton.Checked) {
                    return StringConvert.ToEnum<WiringPatterns>("Hill" + DirectionName);

                } else if(patternHalfButton.Checked) {
                    return StringConvert.ToEnum<WiringPatterns>("Half" + DirectionName);

                } else if(patternCrankButton.Checked) {
                    return StringConvert.ToEnum<WiringPatterns>("Crank" + DirectionName);

                } else if (patternCurveHillButton.Checked) {
                    return StringConvert.ToEnum<WiringPatterns>("CurveHill" + DirectionName);

                } else if (patternCurveHalfButton.Checked) {
                    return StringConvert.ToEnum<WiringPatterns>("CurveHalf" + DirectionName);

                } else if (patternCurveCrankButton.Checked) {
                    return StringConvert.ToEnum<WiringPatterns>("CurveCrank" + DirectionName);
                }
                return WiringPatterns.Free;
            }

            set {
                // Captured before any button is cleared, so the event choice at the end compares
                // the old pattern with the new one.
                var beforeValue = this.WiringPattern;

                // All seven buttons are cleared first, so at most one remains checked after the
                // switch below.
                this.patternFreeButton.Checked = false; 
                this.patternHillButton.Checked = false;
                this.patternHalfButton.Checked = false;
                this.patternCrankButton.Checked = false;
                this.patternCurveHillButton.Checked = false;
                this.patternCurveHalfButton.Checked = false;
                this.patternCurveCrankButton.Checked = false;

                switch (value) {
                case WiringPatterns.Free:
                    this.patternFreeButton.Checked = true;                  // 自由描画
                    break;

                // These four-way names select no pattern button. Only the names the getter
                // produces, plus the crank X/Y forms, map back onto a button.
                case WiringPatterns.HillTop:
                case WiringPatterns.HillBottom:
                case WiringPatterns.HillRight:
                case WiringPatterns.HillLeft:
                    break;

                case WiringPatterns.HalfTop:
                case WiringPatterns.HalfBottom:
                case WiringPatterns.HalfRight:
                case WiringPatterns.HalfLeft:
                    break;

                case WiringPatterns.CrankX:
                case WiringPatterns.CrankY:
                    this.patternCrankButton.Checked = true;                 // クランク
                    break;

                case WiringPatterns.CurveHillTop:
                case WiringPatterns.CurveHillBottom:
                case WiringPatterns.CurveHillRight:
                case WiringPatterns.CurveHillLeft:
                    break;

                case WiringPatterns.CurveHalfTop:
                case WiringPatterns.CurveHalfBottom:
                case WiringPatterns.CurveHalfRight:
                case WiringPatterns.CurveHalfLeft:
                    break;

                case WiringPatterns.CurveCrankX:
                case WiringPatterns.CurveCrankY:
                    this.patternCurveCrankButton.Checked = true;            // 角まるめクランク
                    break;

                case WiringPatterns.HillTopRight:
                case WiringPatterns.HillBottomLeft:
                    this.patternHillButton.Checked = true;                  //ヘアピン
                    break;

                case WiringPatterns.HalfTopLeft:
                case WiringPatterns.HalfBottomRight:
                    this.patternHalfButton.Checked = true;                  //ハーフ
                    break;


                case WiringPatterns.CurveHillTopRight:
                case WiringPatterns.CurveHillBottomLeft:
                    this.patternCurveHillButton.Checked = true;             // 角まるめヘアピン
                    break;

                case WiringPatterns.CurveHalfTopLeft:
                case WiringPatterns.CurveHalfBottomRight:
                    this.patternCurveHalfButton.Checked = true;             // 角まるめハーフ
                    break;

                }

                // Direction is reset and set from the same value. Free checks direction1 even
                // though SetDirectionButton then hides both direction buttons. Values in neither
                // list leave both unchecked, so DirectionName returns "".
                this.direction1Button.Checked = false;
                this.direction2Button.Checked = false;

                switch (value) {
                case WiringPatterns.Free:
                case WiringPatterns.HillTopRight:
                case WiringPatterns.HalfTopLeft:
                case WiringPatterns.CrankX:
                case WiringPatterns.CurveHillTopRight:
                case WiringPatterns.CurveHalfTopLeft:
                case WiringPatterns.CurveCrankX:
                    this.direction1Button.Checked = true;
                    break;

                case WiringPatterns.HillBottomLeft:
                case WiringPatterns.HalfBottomRight:
                case WiringPatterns.CrankY:
                case WiringPatterns.CurveHillBottomLeft:
                case WiringPatterns.CurveHalfBottomRight:
                case WiringPatterns.CurveCrankY:
                    this.direction2Button.Checked = true;
                    break;

                }

                // Same visibility rule as the IsCurveMode setter, repeated here because setting a
                // pattern can follow a mode change without that setter having run.
                if (this.IsCurveMode) {
                    // 角丸めモード用のボタンを表示
                    this.patternHillButton.Visible = false;
                    this.patternHalfButton.Visible = false;
                    this.patternCrankButton.Visible = false;

                    // パーツコネクト時はツルベ隠しとクランク隠しはしない
                    this.patternCurveHillButton.Visible = true;
                    this.patternCurveHalfButton.Visible = (!partsConnectCmd) ? true : false;
                    this.patternCurveCrankButton.Visible = (!partsConnectCmd) ? true : false;

                } else {
                    // 通常モードのボタンを表示
                    this.patternHillButton.Visible = true;
                    this.patternHalfButton.Visible = (!partsConnectCmd) ? true : false;
                    this.patternCrankButton.Visible = (!partsConnectCmd) ? true : false;

                    this.patternCurveHillButton.Visible = false;
                    this.patternCurveHalfButton.Visible = false;
                    this.patternCurveCrankButton.Visible = false;
                }

                // Uses the newly checked buttons: shows or hides the direction buttons and swaps
                // their images for the new shape.
                this.SetDirectionButton(this.WiringShape);
                // パーツコネクトの場合は本数から始まるパネル部分は表示しない
                if( !partsConnectCmd ) {
                    this.SetVisibleOfMultipleButtons(this.WiringShape == WiringShapes.Free);
                }


                // RadioChanged needs a real change with Free on one side, e.g. Free to
                // HillTopRight. HillTopRight to CrankX, or assigning the current value again,
                // raises ParamChanged instead.
                if (beforeValue != this.WiringPattern && (beforeValue == WiringPatterns.Free || this.WiringPattern == WiringPatterns.Free)) {
                    this.RaiseRadioChanged();
                } else {
                    this.RaiseParamChanged();
                }
            }
        }

        /// <summary>
        /// 配線経路形状
        /// </summary>
        public WiringShapes WiringShape {
            get {
                // Ignores direction and curve mode beyond which button is checked. Free is
                // returned both when the free button is checked and when no button is checked.
                if(patternHillButton.Checked) {
                    return WiringShapes.Hill;

                } else if(patternHalfButton.Checked) {
                    return WiringShapes.Half;

                } else if(patternCrankButton.Checked) {
                    return WiringShapes.Crank;

                } else if (patternCurveHillButton.Checked) {
                    return WiringShapes.CurveHill;

                } else if (patternCurveHalfButton.Checked) {
                    return WiringShapes.CurveHalf;

                } else if (patternCurveCrankButton.Checked) {
                    return WiringShapes.CurveCrank;
                }
                return WiringShapes.Free;
            }

            set {

                // Unlike WiringPattern, this setter leaves the direction buttons alone, so a shape
                // change keeps the chosen side: hill with direction2 becomes rounded hill with
                // direction2, i.e. CurveHillBottomLeft. It raises no event.
                this.patternFreeButton.Checked = false; 
                this.patternHillButton.Checked = false;
                this.patternHalfButton.Checked = false;
                this.patternCrankButton.Checked = false;
                this.patternCurveHillButton.Checked = false;
                this.patternCurveHalfButton.Checked = false;
                this.patternCurveCrankButton.Checked = false;
                
                switch (value) {
                    case WiringShapes.Free:
                        this.patternFreeButton.Checked = true;           //自由描画
                        // Writes the backing field rather than IsCurveMode, so the visible button
                        // set is not switched here. IsCurveMode is assigned separately by the
                        // callers.
                        this.isCurve = false;
                        break;

                    case WiringShapes.Hill:
                        this.patternHillButton.Checked = true;           //ヘアピン
                        this.isCurve = false;
                        break;

                    case WiringShapes.Half:
                        this.patternHalfButton.Checked = true;           //ハーフ
                        this.isCurve = false;
                        break;

                    case WiringShapes.Crank:
                        this.patternCrankButton.Checked = true;          //クランク
                        this.isCurve = false;
                        break;

                    case WiringShapes.CurveHill:
                        this.patternCurveHillButton.Checked = true;      //ヘアピン
                        this.isCurve = true;
                        break;

                    case WiringShapes.CurveHalf:
                        this.patternCurveHalfButton.Checked = true;      //ハーフ
                        this.isCurve = true;
                        break;

                    case WiringShapes.CurveCrank:
                        this.patternCurveCrankButton.Checked = true;     //クランク
                        this.isCurve = true;
                        break;

                }
                // Refreshes direction visibility and images from the shape just checked.
                this.SetDirectionButton(this.WiringShape);
            }
        }

        /// <summary>
        /// 配線経路の向き
        /// </summary>
        public string DirectionName {
            get {
                // Maps the checked direction button and shape to the suffix the WiringPattern
                // getter appends. Direction1 gives TopRight, TopLeft or X. Direction2 gives
                // BottomLeft, BottomRight or Y.
                if (direction1Button.Checked) {
                    if (patternHillButton.Checked || patternCurveHillButton.Checked) {
                        return "TopRight";

                    } else if (patternHalfButton.Checked || patternCurveHalfButton.Checked) {
                        return "TopLeft";

                    } else if (patternCrankButton.Checked || patternCurveCrankButton.Checked) {
                        return "X";

                    }
                }
                if (direction2Button.Checked) {
                    if (patternHillButton.Checked || patternCurveHillButton.Checked) {
                        return "BottomLeft";

                    } else if (patternHalfButton.Checked || patternCurveHalfButton.Checked) {
                        return "BottomRight";

                    } else if (patternCrankButton.Checked || patternCurveCrankButton.Checked) {
                        return "Y";

                    }
                }
                // Reached when no direction button is checked or the free pattern is active.
                return "";
            }
        }

        /// <summary>
        /// 途中配線形状
        /// </summary>
        public int WiringShapeIndex {
            get {
                // Shape as a persisted index: 0 free, 1 hill, 2 half, 3 crank. The plain and
                // rounded variants share an index, and IsCurveMode records which variant applies.
                if(patternHillButton.Checked || patternCurveHillButton.Checked) {
                    return 1;

                } else if(patternHalfButton.Checked || patternCurveHalfButton.Checked) {
                    return 2;

                } else if(patternCrankButton.Checked || patternCurveCrankButton.Checked) {
                    return 3;

                }

                return 0;
            }
            set {
                // The button set chosen here follows IsCurveMode, so that flag must be set before
                // this index. AcquireParameters does this in that order. The setter raises no
                // events and does not touch the direction buttons, so callers refresh them with
                // SetDirectionButton afterwards.
                this.patternFreeButton.Checked = (value == 0);
                if (IsCurveMode) {
                    this.patternHillButton.Checked = false;
                    this.patternHalfButton.Checked = false;
                    this.patternCrankButton.Checked = false;
                    this.patternCurveHillButton.Checked = (value == 1);

                    //パーツコネクトのときは、クランク、ツルベ隠し廃止
                    if( !partsConnectCmd ) {
                        // In parts-connect mode the half and crank buttons are left as they are,
                        // so an index of 2 or 3 checks no shape button there.
                        this.patternCurveHalfButton.Checked = (value == 2);
                        this.patternCurveCrankButton.Checked = (value == 3);
                    }

                } else {
                    this.patternHillButton.Checked = (value == 1);
                    //パーツコネクトのときは、クランク、ツルベ隠し廃止
                    if( !partsConnectCmd ) {
                        this.patternHalfButton.Checked = (value == 2);
                        this.patternCrankButton.Checked = (value == 3);
                    }
                    this.patternCurveHillButton.Checked = false;
                    this.patternCurveHalfButton.Checked = false;
                    this.patternCurveCrankButton.Checked = false;
                }
                
            }
        }

        /// <summary>
        /// 途中配線向き
        /// </summary>
        public int WiringDirIndex {
            get {
                // 1 when the second direction button is checked, otherwise 0. The setter checks
                // direction1 for 0 and direction2 for 1, and any other value unchecks both.
                if(direction2Button.Checked) {
                    return 1;

                }
                return 0;

            }
            set {
                direction1Button.Checked = (value == 0);

                direction2Button.Checked = (value == 1);

            }
        }

        /// <summary>
        /// 記号種類
        /// </summary>
        public ElectricWireMark.Type OmitMarkType {
            get {
                return omitMarkType;
            }
            set {
                omitMarkType = value;
            }
        }

        /// <summary>
        /// 記号種類
        /// </summary>
        public ElectricWireMark.Type OmitMarkTypeS {
            get {
                // Reports the mark only when the current edge type is Omit and the stored point is
                // exactly S. SE or E give None here.
                var markType = ElectricWireMark.Type.None;
                if (this.EdgeType == EdgeTypes.Omit && this.OmitMarkPoint == EdgePointTypes.S) {
                    markType = this.OmitMarkType;
                }
                return markType;
            }
        }

        /// <summary>
        /// 記号種類
        /// </summary>
        public ElectricWireMark.Type OmitMarkTypeE {
            get {
                // Same rule for the E end: only an exact E point with Omit edge type yields the
                // stored mark type.
                var markType = ElectricWireMark.Type.None;
                if (this.EdgeType == EdgeTypes.Omit && this.OmitMarkPoint == EdgePointTypes.E) {
                    markType = this.OmitMarkType;
                }
                return markType;
            }
        }

        /// <summary>
        /// 省略記号描画位置
        /// </summary>
        public EdgePointTypes OmitMarkPoint {
            get {
                return this.omitMarkPoint;
            }
            set {
                this.omitMarkPoint = value;
            }
        }

        /// <summary>
        /// 使用終了指定　EndOfuse or SE
        /// </summary>
        public EdgePointTypes EndOfUsePoint {
            get {
                return this.endOfUsePoint;
            }
            set {
                this.endOfUsePoint = value;
            }
        }

        /// <summary>
        /// 線末処理
        /// </summary>
        public EdgeTypes EdgeType {
            get {
                // Reads and writes one of two fields depending on the current pattern. For
                // example, setting Omit while Free is selected and then switching to a hill shape
                // makes this read edgeTypeNotFree instead.
                if(WiringPattern == WiringPatterns.Free) {
                    return edgeTypeFree;
                } else {
                    return edgeTypeNotFree;
                }
            }
            set {
                if(WiringPattern == WiringPatterns.Free) {
                    edgeTypeFree = value;
                } else {
                    edgeTypeNotFree = value;
                }
            }
        }

        /// <summary>
        /// 終端線 盤の端まで延長
        /// </summary>
        public bool ConnectEdgeToBoard {
            get {
                return this.connectEdgeToBoard;
            }
            set {
                this.connectEdgeToBoard = value;
            }
        }

        /// <summary>
        /// 使用終了形状タイプ
        /// </summary>
        public EndOfUseTypes EndOfUseType {
            get {
                return this.endOfUseType;
            }
            set {
                this.endOfUseType = value;
            }
        }

        /// <summary>
        /// 使用終了作成位置
        /// </summary>
        public bool IsEndOfUseS {
            get {
                // True only for the EndOfUse edge type with point S or SE. IsEndOfUseE below does
                // the same for E or SE, so SE makes both true.
                if (EdgeType == EdgeTypes.EndOfUse) {
                    if (this.endOfUsePoint == EdgePointTypes.S || this.endOfUsePoint == EdgePointTypes.SE) {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 使用終了作成位置
        /// </summary>
        public bool IsEndOfUseE {
            get {
                if (EdgeType == EdgeTypes.EndOfUse) {
                    if (this.endOfUsePoint == EdgePointTypes.E || this.endOfUsePoint == EdgePointTypes.SE) {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 使用終了図形
        /// </summary>
        public SingleEndOfUseTypes SingleEndOfUseType {
            get {
                // Collapses the reverse variants: Circle and CircleReverse give Circle, Rect and
                // RectReverse give Rect, and None falls to the default.
                switch (this.endOfUseType) {
                    case EndOfUseTypes.Circle:
                    case EndOfUseTypes.CircleReverse:
                        return SingleEndOfUseTypes.Circle;
                    case EndOfUseTypes.Rect:
                    case EndOfUseTypes.RectReverse:
                        return SingleEndOfUseTypes.Rect;
                    default:
                        return SingleEndOfUseTypes.None;
                }
            }
        }

        /// <summary>
        /// 使用終了反転
        /// </summary>
        public bool IsEndOfUseReverse {
            get {
                // The reverse flag that SingleEndOfUseType drops; both reverse variants yield
                // true.
                if (this.endOfUseType == EndOfUseTypes.RectReverse || this.endOfUseType == EndOfUseTypes.CircleReverse) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 使用終了距離
        /// </summary>
        public double EndOfUseDistance {
            get {
                return endOfUseDistance;
            }
            set {
                endOfUseDistance = value;
            }
        }

        /// <summary>
        /// 次回の構図の設定ID
        /// </summary>
        public uint NextConstructDivisionID {
            // Changing this before AcquireParameterOfNextArticleMark or
            // UpdateParameterOfNextArticleMark switches which per-division key they use.
            get {
                return this.nextConstructDivisionID;
            }
            set {
                this.nextConstructDivisionID = value;
            }
        }

        /// <summary>
        /// 次回の連番ID付設定
        /// </summary>
        public bool NextSetArticleMark {
            get {
                return this.nextSetArticleMark;
            }
            set {
                this.nextSetArticleMark = value;
            }
        }

        /// <summary>
        /// 次回の連番ID
        /// </summary>
        public uint NextArticleMarkID {
            get {
                return this.nextArticleMarkID;
            }
            set {
                this.nextArticleMarkID = value;
            }
        }

        /// <summary>
        /// パラメータを取得する
        /// </summary>
        public virtual void AcquireParameters() {

            // Curve mode is loaded before the shape index because the WiringShapeIndex setter
            // picks the plain or rounded buttons from it. Parts-connect keeps its own index key
            // with default 1 (hill), while the normal panel defaults to 0 (free).
            IsCurveMode = Parameters.GetBoolean("CmdPanel.Electric.WiringPanel.IsCurve", false);

            // 配線経路
            // 配線経路はパーツコネクトだけやり方が違う。
            if( partsConnectCmd ) {
                WiringShapeIndex = Parameters.GetInt32("CmdPanel.Electric.WiringPanel.WiringShapeIndex.PartsConnect", 1);
            } else {
                WiringShapeIndex = Parameters.GetInt32("CmdPanel.Electric.WiringPanel.WiringShapeIndex", 0);
            }
            // The direction is stored as its own index, because the shape index carries no
            // direction.
            WiringDirIndex = Parameters.GetInt32("CmdPanel.Electric.WiringPanel.WiringDirIndex", 0);

            // 配線経路別の設定がされているのでわかりにくい
            SetArticleMarkFree = Parameters.GetBoolean("CmdPanel.Electric.WiringPanel.SetArticleMarkFree", true);
            SetArticleMark = Parameters.GetBoolean("CmdPanel.Electric.WiringPanel.SetArticleMark", false);
            SetArticleMarkPartsConnect = Parameters.GetBoolean("CmdPanel.Electric.WiringPanel.PartsConnect.SetArticleMark", true);


            // 配線線詳細

            // つるべの傾斜角の記憶 グローバル
            this.IsAngle = databaseSetting.GetBoolean("CmdPanel.Electric.WiringPanel.IsAngle", false);
            // These defaults (45 for the angle, 10 for the distance, 3 for the bend radius) come
            // from the global database settings, not from the per-user Parameters store.
            this.Angle = databaseSetting.GetDouble("CmdPanel.Electric.WiringPanel.Angle", 45.0);
            this.Distance = databaseSetting.GetDouble("CmdPanel.Electric.WiringPanel.Distance", 10.0);
            this.BendRadius = databaseSetting.GetDouble("CmdPanel.Electric.WiringPanel.BendRadius", 3.0);

            // DrawingTagProvider から取れないパラメータ
            // 回路番号
            {
                string defaultValue = "";
                // Missing circuit-number keys give empty strings, and the circuit type defaults to
                // Circuit.
                this.BoardName = Parameters.GetString("CmdPanel.Electric.WiringPanel.BoardName", defaultValue);
                this.CircuitNumberName = Parameters.GetString("CmdPanel.Electric.WiringPanel.CircuitNumberName", defaultValue);
                this.CircuitNumberSubScript = Parameters.GetString("CmdPanel.Electric.WiringPanel.CircuitNumberSubScript", defaultValue);
                this.CircuitNumberSubScript2 = Parameters.GetString("CmdPanel.Electric.WiringPanel.CircuitNumberSubScript2", defaultValue);
                this.CircuitNumberSubScript3 = Parameters.GetString("CmdPanel.Electric.WiringPanel.CircuitNumberSubScript3", defaultValue);
                this.CircuitType = Parameters.GetEnum<ElectricCircuitType>("CmdPanel.Electric.WiringPanel.CircuitType", ElectricCircuitType.Circuit);
            }

            // 配線連数
            this.WiringCount = Parameters.GetInt32("CmdPanel.Electric.WiringPanel.WiringCount", 1);

            // 用紙縮尺
            this.IsPaperScale = Parameters.GetBoolean("CmdPanel.Electric.WiringPanel.IsPaperScale", true);
            // Defaults are a paper pitch of 2.0 and a model pitch of 100.0. Both boxes are loaded
            // whatever the scale, and only their visibility depends on IsPaperScale.
            this.PitchOfPaper = Parameters.GetDouble("CmdPanel.Electric.WiringPanel.PitchOfPaper", 2.0);
            this.PitchOfModel = Parameters.GetDouble("CmdPanel.Electric.WiringPanel.PitchOfModel", 100.0);

            // 配線部回路番号履歴
            {
                // The history is stored as a count plus indexed keys ending in ".0", ".1" and so
                // on. With a stored count of 3, keys 0 to 2 are read and appended in order.
                int count = Parameters.GetInt32("CmdPanel.Electric.WiringPanel.CircuitNumberNameHistoriesCount", 0);
                for (int ii = 0; ii < count; ++ii) {
                    string defaultValue = "";
                    string circuitNumberNameHistory = Parameters.GetString("CmdPanel.Electric.WiringPanel.CircuitNumberNameHistory." + ii, defaultValue);
                    circuitNumberNameHistories.Add(circuitNumberNameHistory);
                }
            }

            // 記号種類
            this.OmitMarkType = Parameters.GetEnum<ElectricWireMark.Type>("CmdPanel.Electric.WiringPanel.OmitMarkType", ElectricWireMark.Type.AddCircle);

            // 線末処理
            this.OmitMarkPoint = Parameters.GetEnum<EdgePointTypes>("CmdPanel.Electric.WiringPanel.OmitMarkPoint", EdgePointTypes.E);
            this.EndOfUsePoint = Parameters.GetEnum<EdgePointTypes>("CmdPanel.Electric.WiringPanel.EndOfUsePoint", EdgePointTypes.E);

            // Both edge types are loaded straight into the fields, bypassing EdgeType, which would
            // store only one of them depending on the pattern.
            this.edgeTypeFree = this.command.Parameters.GetEnum<EdgeTypes>("CmdPanel.Electric.WiringPanel.EdgeTypeFree", EdgeTypes.None);
            this.edgeTypeNotFree = this.command.Parameters.GetEnum<EdgeTypes>("CmdPanel.Electric.WiringPanel.EdgeTypeNotFree", EdgeTypes.None);

            // Connecting to the board edge defaults to true. The end-of-use distance defaults to
            // 500; the float literal is widened to double.
            this.ConnectEdgeToBoard = Parameters.GetBoolean("CmdPanel.Electric.WiringPanel.ConnectEdgeToBoard", true);
            this.EndOfUseType = Parameters.GetEnum<EndOfUseTypes>("CmdPanel.Electric.WiringPanel.EndOfUseType", EndOfUseTypes.Circle);
            this.EndOfUseDistance = Parameters.GetDouble("CmdPanel.Electric.WiringPanel.EndOfUseDistance", 500.0f);

            // 次回の構図の設定ID
            this.NextConstructDivisionID = this.command.Settings.GetUInt32("CmdPanel.Electric.WiringPanel.NextConstructDivisionID", 0);

            // 連番ID付復元
            this.NextSetArticleMark = Parameters.GetBoolean("CmdPanel.Electric.WiringPanel.NextSetArticleMark", false);
            // Must follow the NextConstructDivisionID load a few statements earlier, because the
            // stored next ID is looked up under a key that ends with that division ID.
            this.AcquireParameterOfNextArticleMark();

            // The index setters above do not refresh the direction buttons, so they are updated
            // here from the final shape.
            this.SetDirectionButton(this.WiringShape);

            //ツルベ隠しパーツコネクトで使わないので分岐
            if( !partsConnectCmd ) {
                // ラジオボタンの配線方法がFreeのときだけ本数以降を表示する
                this.SetVisibleOfMultipleButtons(this.WiringShape == WiringShapes.Free);
            }
        }

        /// <summary>
        /// パラメータを更新する
        /// </summary>
        public virtual void UpdateParameters() {

            // 配線経路
            if( partsConnectCmd ) {
                // Mirrors AcquireParameters key for key, including the separate parts-connect
                // index key, so a value saved here is read back under the same name.
                Parameters.set_Int32("CmdPanel.Electric.WiringPanel.WiringShapeIndex.PartsConnect", WiringShapeIndex);
            } else {
                Parameters.set_Int32("CmdPanel.Electric.WiringPanel.WiringShapeIndex", WiringShapeIndex);
            }
            Parameters.set_Int32("CmdPanel.Electric.WiringPanel.WiringDirIndex", WiringDirIndex);
            // Saved next to the shape index because the index alone cannot tell plain from rounded
            // shapes.
            Parameters.set_Boolean("CmdPanel.Electric.WiringPanel.IsCurve", this.IsCurveMode);
            // 配線線
            // ラジオボタンが配線方法により変更されることがあるので、Free以外はFree以外で保存
            Parameters.set_Boolean("CmdPanel.Electric.WiringPanel.SetArticleMarkFree", SetArticleMarkFree);
            Parameters.set_Boolean("CmdPanel.Electric.WiringPanel.SetArticleMark", SetArticleMark);
            Parameters.set_Boolean("CmdPanel.Electric.WiringPanel.PartsConnect.SetArticleMark", SetArticleMarkPartsConnect);

            // 配線線詳細
            databaseSetting.set_Boolean("CmdPanel.Electric.WiringPanel.IsAngle", this.IsAngle);
            databaseSetting.set_Double("CmdPanel.Electric.WiringPanel.Angle", this.Angle);
            databaseSetting.set_Double("CmdPanel.Electric.WiringPanel.Distance", this.Distance);
            databaseSetting.set_Double("CmdPanel.Electric.WiringPanel.BendRadius", this.BendRadius);

            // DrawingTagProvider から取れないパラメータ
            // 回路番号
            Parameters.set_String("CmdPanel.Electric.WiringPanel.BoardName", this.BoardName);
            Parameters.set_String("CmdPanel.Electric.WiringPanel.CircuitNumberName", this.CircuitNumberName);
            Parameters.set_String("CmdPanel.Electric.WiringPanel.CircuitNumberSubScript", this.CircuitNumberSubScript);
            Parameters.set_String("CmdPanel.Electric.WiringPanel.CircuitNumberSubScript2", this.CircuitNumberSubScript2);
            Parameters.set_String("CmdPanel.Electric.WiringPanel.CircuitNumberSubScript3", this.CircuitNumberSubScript3);
            Parameters.SetValue("CmdPanel.Electric.WiringPanel.CircuitType", this.CircuitType);

            // 配線連数
            Parameters.set_Int32("CmdPanel.Electric.WiringPanel.WiringCount", this.WiringCount);

            // 用紙縮尺
            Parameters.set_Boolean("CmdPanel.Electric.WiringPanel.IsPaperScale", this.IsPaperScale);
            Parameters.set_Double("CmdPanel.Electric.WiringPanel.PitchOfPaper", this.PitchOfPaper);
            Parameters.set_Double("CmdPanel.Electric.WiringPanel.PitchOfModel", this.PitchOfModel);

            // 配線部回路番号履歴
            {
                int count = circuitNumberNameHistories.Count;
                // At most 20 entries are written, e.g. a list of 25 stores a count of 20 and keys
                // 0 to 19, matching the cap in AddCircuiteNumberNameHistory.
                if (count > 20) {   //ElectricCircuitNumberApplyCommand.MaxCircuitNumberNameHistories
                    count = 20;
                }
                Parameters.set_Int32("CmdPanel.Electric.WiringPanel.CircuitNumberNameHistoriesCount", count);
                for (int ii = 0; ii < count; ++ii) {
                    Parameters.set_String("CmdPanel.Electric.WiringPanel.CircuitNumberNameHistory." + ii, circuitNumberNameHistories[ii]);
                }
            }

            // 記号種類
            Parameters.SetValue("CmdPanel.Electric.WiringPanel.OmitMarkType", this.OmitMarkType);

            // 記号描画位置
            Parameters.SetValue("CmdPanel.Electric.WiringPanel.OmitMarkPoint", this.OmitMarkPoint);
            Parameters.SetValue("CmdPanel.Electric.WiringPanel.EndOfUsePoint", this.EndOfUsePoint);
            // Written through command.Parameters, the same store AcquireParameters reads them
            // from, and saved as the raw fields so that both the free and non-free values are
            // kept.
            this.command.Parameters.SetValue("CmdPanel.Electric.WiringPanel.EdgeTypeFree", this.edgeTypeFree);
            this.command.Parameters.SetValue("CmdPanel.Electric.WiringPanel.EdgeTypeNotFree", this.edgeTypeNotFree);

            Parameters.SetValue("CmdPanel.Electric.WiringPanel.EndOfUseType", this.EndOfUseType);
            Parameters.set_Boolean("CmdPanel.Electric.WiringPanel.ConnectEdgeToBoard", this.ConnectEdgeToBoard);
            Parameters.set_Double("CmdPanel.Electric.WiringPanel.EndOfUseDistance", this.EndOfUseDistance);

            // 次回の構図の設定ID
            this.command.Settings.set_UInt32("CmdPanel.Electric.WiringPanel.NextConstructDivisionID", this.NextConstructDivisionID);

            // 連番ID
            Parameters.set_Boolean("CmdPanel.Electric.WiringPanel.NextSetArticleMark", this.NextSetArticleMark);
            // 連番IDはLogToolで更新するので更新しない
        }

        /// <summary>
        /// 次回の連番
        /// </summary>
        public void AcquireParameterOfNextArticleMark() {

            // 状管の先頭のIDを取得
            uint firstID = 0;
            {
                // Finds the first ID of the first group that has any info entry. If no group has
                // one, firstID stays 0.
                var groups = this.command.ArticleMarkSetting.GetGroupList();
                foreach(var group in groups) {
                    var infos = this.command.ArticleMarkSetting.GetInfoList(group.ID);
                    if (infos.Count > 0) {
                        firstID = infos[0].ID;
                        break;
                    }
                }
            }

            // 状管に設定があるかチェック
            int id = (int)this.command.Settings.get_UInt32("CmdPanel.Electric.WiringPanel.NextArticleMarkID." + this.NextConstructDivisionID);
            // The stored ID is used only if its per-division key exists and the ID is still listed
            // in ArticleMarkSetting.Infos. For example, if the key for division 3 holds an ID no
            // longer listed, the first ID found above is used instead.
            if (this.command.Settings.ContainsKey( "CmdPanel.Electric.WiringPanel.NextArticleMarkID." + this.NextConstructDivisionID )
                && this.command.ArticleMarkSetting.Infos.Contains( (uint)id )) {
                this.NextArticleMarkID = (uint)id;
            } else {
                this.NextArticleMarkID = firstID;
            }
        }

        /// <summary>
        /// 次回の連番を更新
        /// </summary>
        public void UpdateParameterOfNextArticleMark() {
            // Written under the key for the current NextConstructDivisionID, so other divisions
            // keep their own next IDs.
            this.command.Settings.set_UInt32("CmdPanel.Electric.WiringPanel.NextArticleMarkID." + this.NextConstructDivisionID, this.NextArticleMarkID);
        }

        /// <summary>
        /// 回路番号の履歴に追加する
        /// </summary>
        public void AddCircuiteNumberNameHistory() {
            string historyKey = this.CircuitNumberName;
            // Null or empty names are not recorded.
            if (string.IsNullOrEmpty(historyKey)) {
                return;
            }
            // 既にあったら削除
            if (this.CircuitNumberNameHistories.Contains(historyKey)) {
                // An existing entry is removed so that re-adding a name moves it to the front
                // instead of duplicating it.
                this.circuitNumberNameHistories.Remove(historyKey);
            }
            this.circuitNumberNameHistories.Insert(0, historyKey);
            // After inserting at index 0, anything past 20 entries is dropped from the tail, e.g.
            // 21 entries lose the one at index 20.
            if (this.circuitNumberNameHistories.Count > 20) {
                int remove = this.circuitNumberNameHistories.Count - 20;
                this.circuitNumberNameHistories.RemoveRange(20, remove);
            }
            return;
        }

        /// <summary>
        /// ディレクトボタン設定
        /// </summary>
        public void SetDirectionButton(WiringShapes wiringShape) {
            string direction1 = null;
            string direction2 = null;
            // Hill, half and crank and their rounded forms show both direction buttons and the
            // label and choose the two suffixes. Any other shape, i.e. Free, hides them and leaves
            // the suffixes null.
            switch (wiringShape) {
                case WiringShapes.Hill:
                case WiringShapes.CurveHill:
                    this.direction1Button.Visible = true;
                    this.direction2Button.Visible = true;
                    this.label1.Visible = true;
                    direction1 = "TopRight";
                    direction2 = "BottomLeft";
                    break;
                case WiringShapes.Half:
                case WiringShapes.CurveHalf:
                    this.direction1Button.Visible = true;
                    this.direction2Button.Visible = true;
                    this.label1.Visible = true;
                    direction1 = "TopLeft";
                    direction2 = "BottomRight";
                    break;
                case WiringShapes.Crank:
                case WiringShapes.CurveCrank:
                    this.direction1Button.Visible = true;
                    this.direction2Button.Visible = true;
                    this.label1.Visible = true;
                    direction1 = "X";
                    direction2 = "Y";
                    break;
                default:
                    this.direction1Button.Visible = false;
                    this.direction2Button.Visible = false;
                    this.label1.Visible = false;
                    break;
            }
            string str1 = "Wiring";

            // 文字列同士の結合、大きくなると重そうだから気を付けて、、！！
            this.direction1Button.ButtonImageKey = str1 + wiringShape.ToString() + direction1;
            this.direction2Button.ButtonImageKey = str1 + wiringShape.ToString() + direction2;
        }

        /// <summary>
        /// 角丸め/通常 状態 に応じて線形状変更（クランク、半、ヘアピン相互変換行う）
        /// 
        /// </summary>
        public void ChangeCurveMode() {
            // Toggles between each shape and its rounded counterpart based only on the current
            // shape, not on IsCurveMode, so it must run once per mode change. The callers
            // guarantee this by calling it only after IsCurveMode actually changes. Direction
            // survives because the WiringShape setter leaves the direction buttons alone. Free
            // stays as it is.
            switch (this.WiringShape) {
            case WiringShapes.Hill:
                this.WiringShape = WiringShapes.CurveHill;
                break;
            case WiringShapes.Half:
                this.WiringShape = WiringShapes.CurveHalf;
                break;
            case WiringShapes.Crank:
                this.WiringShape = WiringShapes.CurveCrank;
                break;
            case WiringShapes.CurveHill:
                this.WiringShape = WiringShapes.Hill;
                break;
            case WiringShapes.CurveHalf:
                this.WiringShape = WiringShapes.Half;
                break;
            case WiringShapes.CurveCrank:
                this.WiringShape = WiringShapes.Crank;
                break;
            default:
                break;      // 自由描画の場合
            }
        }

        /// <summary>
        /// スライダー付近の表示を切り替える
        /// </summary>
        /// <param name="isVisible"></param>
        public void SetVisibleOfMultipleButtons(System.Boolean isVisible) {

            // When shown, only one pitch box appears, chosen by the current scale: paper pitch for
            // Paper, model pitch otherwise.
            if(isVisible) {
                this.valueBoxWiringCount.Visible = true;
                this.flatComboBoxPaperScale.Visible = true;
                this.valueBoxPitchOfPaper.Visible = IsPaperScale;
                this.valueBoxPitchOfModel.Visible = (!IsPaperScale);
            } else {
                this.valueBoxWiringCount.Visible = false;
                this.flatComboBoxPaperScale.Visible = false;
                this.valueBoxPitchOfPaper.Visible = false;
                this.valueBoxPitchOfModel.Visible = false;
            }
        }

        /// <summary>
        /// 配線パターンボタンクリック
        /// </summary>
        private void PatternButton_ButtonClick( object sender, System.EventArgs e ) {
            // Captured before any button changes so the event choice at the end can compare old
            // and new patterns.
            var beforeValue = this.WiringPattern;

            var flatButton = (ValleLia.Forms.Controls.FlatButton) sender;
            // Clicking the already checked button returns without raising anything, so a pattern
            // button can never be unchecked by clicking it. The sender cast assumes only
            // FlatButtons are wired to this handler.
            if (flatButton.Checked) {
                return;
            }
            this.patternFreeButton.Checked = false;
            this.patternHillButton.Checked = false;
            this.patternHalfButton.Checked = false;
            this.patternCrankButton.Checked = false;
            this.patternCurveHillButton.Checked = false;
            this.patternCurveHalfButton.Checked = false;
            this.patternCurveCrankButton.Checked = false;

            flatButton.Checked = true;
            // Same refresh as in the WiringPattern setter: direction buttons follow the new shape,
            // and the count/pitch area is shown only for Free.
            this.SetDirectionButton(this.WiringShape);
            // パーツコネクト配線描画の場合は本数から始まるパネル部分は表示しない
            if( !partsConnectCmd ) {
                this.SetVisibleOfMultipleButtons(this.WiringShape == WiringShapes.Free);
            }

            // Because clicking the checked button returns early, one side here always differs.
            // RadioChanged fires whenever Free is the old or the new pattern, and ParamChanged
            // fires for a switch between two shaped patterns.
            if (beforeValue != WiringPatterns.Free && this.WiringPattern != WiringPatterns.Free) {
                this.RaiseParamChanged();
            } else {
                this.RaiseRadioChanged();
            }
        }

        /// <summary>
        /// ディレクトボタンクリック
        /// </summary>
        private void DirectionButton_ButtonClick( object sender, System.EventArgs e ) {
            // Makes the two direction buttons act as a radio pair. ParamChanged is raised even
            // when the clicked button was already checked.
            var flatButton = (ValleLia.Forms.Controls.FlatButton) sender;
            this.direction1Button.Checked = false;
            this.direction2Button.Checked = false;
            flatButton.Checked = true;
            this.RaiseParamChanged();
        }

        /// <summary>
        /// 詳細設定ボタンのクリック
        /// </summary>
        private void DetailButton_Click( object sender, System.EventArgs e ) {
            // 再描画処理で旧線で新しいつるべをコピーしているからインスタンスにあるパラメータで良い
            ElectricCommand command = this.command;
            //使用終了ダイアログ表示
            var dialog = new WiringCreateDetailDialog(this.WiringShape, command);
            // Places the dialog as a drop-down below the detail button: the button's bounds are
            // converted to screen coordinates and combined with the dialog's own size.
            var size = dialog.Size;
            var rect = this.detailButton.Bounds;
            System.Drawing.Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(rect), size);
            dialog.Bounds = bounds;

            // 記号ありチェック
            if( !partsConnectCmd ) {
                // 通常
                if( this.WiringPattern == WiringPatterns.Free ) {
                    // The dialog edits only one mark flag, chosen by mode and by whether free
                    // drawing is selected at the moment the dialog opens. OnParamChanged applies
                    // the same rule, using the pattern current at that time.
                    dialog.SetArticleMarkChecked = SetArticleMarkFree;
                } else {
                    dialog.SetArticleMarkChecked = SetArticleMark;
                }
            } else {
                // パーツコネクト配線描画の場合
                dialog.SetArticleMarkChecked = SetArticleMarkPartsConnect;
            }
            // ディレクトにも共通情報を反映
            dialog.Angle = this.Angle;
            // Copies the shared values into the dialog; OnParamChanged copies them back whenever
            // the dialog reports a change.
            dialog.BendRadius = this.BendRadius;
            dialog.Distance = this.Distance;
            dialog.IsAngle = this.IsAngle;
            dialog.CircuitNumberInfo = this.CircuitNumberInfo;

            var list = this.CircuitNumberNameHistories;
            // The dialog gets the panel's own list instance, not a copy.
            dialog.CircuitNumberNameHistories = list;
            dialog.BoardNameList = this.BoardNameList;

            dialog.CurveMode = this.IsCurveMode;
            // Bend radius is editable only while the rounded hill button is enabled.
            // OnConstructDivisionLinesFlag_Changed disables that button. The curve-mode switch
            // also requires a non-free pattern.
            dialog.EnableBendRadius(this.patternCurveHillButton.Enabled);
            dialog.EnableCurveMode(!this.patternFreeButton.Checked && this.patternCurveHillButton.Enabled);

            // Every click creates a new dialog and subscribes this panel's handler to it.
            dialog.ParamChanged += this.OnParamChanged;
            dialog.Show( this );
        }

        /// <summary>
        /// 詳細設定ダイアログのパラメータが変更された
        /// </summary>
        private void OnParamChanged( object sender, System.EventArgs e ) {
            // If the sender is not a detail dialog, nothing is copied but ParamChanged is still
            // raised.
            var dialog = sender as WiringCreateDetailDialog;
            if (dialog != null) {
                // The mode is applied only when it actually differs, because ChangeCurveMode
                // toggles the shape unconditionally. Setting IsCurveMode swaps which buttons are
                // visible, and ChangeCurveMode then moves the check onto the matching variant.
                if (dialog.CurveMode != this.IsCurveMode) {
                    this.IsCurveMode = dialog.CurveMode;
                    this.ChangeCurveMode();
                }
                // 角度の共通
                this.IsAngle = dialog.IsAngle;
                this.Angle = dialog.Angle;
                this.BendRadius = dialog.BendRadius;
                this.Distance = dialog.Distance;

                // Replaces all six circuit-number fields from the dialog's bundle, including the
                // board name.
                this.CircuitNumberInfo = dialog.CircuitNumberInfo;

                // 記号ありチェック
                if( !partsConnectCmd ) {
                    // 通常配線描画の場合
                    if( this.WiringPattern == WiringPatterns.Free ) {
                        this.SetArticleMarkFree = dialog.SetArticleMarkChecked;
                    } else {
                        this.SetArticleMark = dialog.SetArticleMarkChecked;
                    }
                } else {
                    this.SetArticleMarkPartsConnect = dialog.SetArticleMarkChecked;
                }
                
            }
            this.RaiseParamChanged();
        }

        /// <summary>
        /// 用紙/実寸が変更された
        /// </summary>
        private void FlatComboBoxScaleSize_SelectedChanged( object sender, System.EventArgs e ) {
            // パーツコネクトの場合は本数から始まるパネル部分は表示しない
            if( !partsConnectCmd ) {
                // ピッチ欄も変更
                this.valueBoxPitchOfModel.Visible = (!IsPaperScale);
                // Only the pitch box matching the new scale stays visible. This runs outside
                // parts-connect mode without checking whether free drawing is selected.
                this.valueBoxPitchOfPaper.Visible = IsPaperScale;
            }

            this.RaiseParamChanged();
        }

        /// <summary>
        /// 用紙ピッチが変更された
        /// </summary>
        private void ValueBoxPitchOfPaper_TextChanged( object sender, System.EventArgs e ) {
            // 認識できない文字のチェック
            if (this.PitchOfPaper < 0) {
                // A negative pitch is forced back to 0, e.g. -5 becomes 0. ParamChanged is raised
                // whether or not a correction was made.
                this.PitchOfPaper = 0;
            }
            this.RaiseParamChanged();
        }

        /// <summary>
        /// 実寸ピッチが変更された
        /// </summary>
        private void ValueBoxPitchOfModel_TextChanged( object sender, System.EventArgs e ) {
            // 認識できない文字のチェック
            if (this.PitchOfModel < 0) {
                // Same clamp for the model pitch: negatives become 0 before listeners are told of
                // the change.
                this.PitchOfModel = 0;
            }
            this.RaiseParamChanged();
        }
        

        /// <summary>
        /// 構図設定完了フラグ変更時（WiringCreateFloorPanelのイベント）
        /// </summary>
        public void OnConstructDivisionLinesFlag_Changed( object sender, System.EventArgs e ) {
            // 構図の設定が完了している場合は角丸めモードの切り替えボタンのEnabledを変更
            WiringCreateFloorPanel panel = sender as WiringCreateFloorPanel;
            // Only a WiringCreateFloorPanel sender is acted on; for any other sender the method
            // does nothing.
            if( panel != null ) {
                var flag = panel.IsLinesConstructDivision;
                if( flag ) {
                    // 角丸めができなくなるので通常のパターンに戻す
                    if( IsCurveMode ) {
                        // When the flag is set while rounded mode is on, the panel first leaves
                        // rounded mode, so the check moves to the plain shape before the rounded
                        // buttons are disabled. No event is raised for this change.
                        this.IsCurveMode = false;
                        this.ChangeCurveMode();         

                    }
                }
                // Clearing the flag re-enables the rounded buttons. Their Enabled state also
                // decides whether the next detail dialog allows a bend radius and the curve-mode
                // switch.
                this.patternCurveHillButton.Enabled = !flag;
                this.patternCurveHalfButton.Enabled = !flag;
                this.patternCurveCrankButton.Enabled = !flag;
            }
            return;
        }

    }
}
