/*
 * A Windows Forms panel for the height settings of piping and duct routes. It holds a base floor,
 * a route height relative to that floor or a connect height, a level-up offset with its alignment,
 * and a step pitch for the up and down buttons. AcquireParameters loads these from
 * Application.Parameters under keys chosen by pipeKind, and UpdateParameters writes them back
 * under the same keys. Two flags mute the control handlers while code sets values:
 * notEventHeightChanged for the height and offset text, and noEventLevelUpHeight for the alignment
 * and offset events. User edits become the panel's own events, and the CopyTo and ResetTo methods
 * mirror its state into other controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using System.Collections.Specialized;
using ValleLia.Primitives;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// The level-up controls (label1, helpIcon1 and the two offset controls) are shown only for
    /// kinds 1 to 3 outside plan mode. Members test label1's Visible and Enabled state to decide
    /// whether level-up is shown and usable.
    /// </summary>
    public class PipingCreateSettingPanel : System.Windows.Forms.UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
    {

        private ValleLia.Forms.Controls.FlatComboBox baseFloorComboBox;
        private ValleLia.Forms.Controls.HeightComboBox heightComboBox;
        private ValleLia.Forms.Controls.FlatComboBox offSetHeightFlatComboBox;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;
        private ValleLia.Forms.Controls.TextBoxWithHeadline offSetHeightTextBoxWithHeadline;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Picks the key prefix in GetHeightParameterName. Kinds 1 to 3 get level-up values, kind 1
        /// defaults the offset flag to 2 where other kinds use 1, and kinds 4 and up never use plan
        /// mode.
        /// </summary>
        private int pipeKind;
        /// <summary>
        /// Supplies the floor names shown in baseFloorComboBox and the level that BaseFloorHeight
        /// adds to the route height.
        /// </summary>
        private ValleLia.Tools.FloorHeightSetting floorSetting;
        private ValleLia.Tools.SettingsProvider documentSettings;		// 図面設定へアクセスするためのプロバイダ
        /// <summary>
        /// Only a typed floor-relative height in HeightComboBox_TextChanged sets this true, and the
        /// Height setter clears it. AddHeightHistory therefore records heights the user entered and
        /// skips heights set from code.
        /// </summary>
        private bool addHeightHistoty;		// 履歴をバックアップするかどうかのフラグ
        /// <summary>
        /// Handlers proceed while this is true. Code that writes the height or offset text clears
        /// it first and sets it back afterwards, so both text handlers ignore those writes.
        /// </summary>
        private bool notEventHeightChanged;		// 設定値の変更の時はイベントを発行しないのフラグ
        /// <summary>
        /// Filled by BackupHeight together with backupHeightHistories; RestoreHeight treats a null
        /// history array as no backup taken.
        /// </summary>
        private double backupHeight;		// バグアップ用の高さ
        private double[] backupHeightHistories;		// バグアップ用の履歴
        private FlatButton flatButtonDn;
        private FlatButton flatButtonUp;
        private ComboBoxWithHeadline intervalComboBox;
        /// <summary>
        /// True only when the caller asked for plan mode and the kind is below 4. It hides level-up
        /// and skips all saving in UpdateParameters.
        /// </summary>
        private bool planMode;		// 平面図表示時は高さ入力しないかどうか
        private bool ductORBox;		// ダクトかボックス要素か
        private PipingCreateSettingPanel.DuctTargetType targetType;		// レベルアップ量の設定を受け付ける要素タイプ
        private bool connectEntity;		// 接続するかどうか
        private double backupLevelUpHeight;		// ボックスの下地のレベルアップの量
        private FlatButton spoitButton;
        private bool linkOff;

        /// <summary>
        /// While true, VerticalAlignmentChanged is not forwarded and the offset handlers do not
        /// mark the offset as edited. AcquireLevelUpHeight and SetVerticalAlignmentNoEvent set it
        /// around their own writes.
        /// </summary>
        private bool noEventLevelUpHeight;		// レベルアップのイベント発行を抑制する
        /// <summary>
        /// Interval history in insertion order, oldest first, at most ten values; intervalComboBox
        /// shows the same values largest first. After SetIntervalHistories it always holds at least
        /// one value.
        /// </summary>
        private List<double> historiesBuckup;		// 間隔コンボボックスの状態をバグアップ用の履歴

        /// <summary>
        /// When true, UpdateParameters keeps the stored route height, offset and connect flag
        /// unchanged, but it still writes the height and interval histories.
        /// </summary>
        public bool NotSaveHeight;
        /// <summary>
        /// When true, UpdateParameters leaves the stored connect-height flag alone. While
        /// ConnectHeightMode is also true, it saves the offset controls' raw values instead of
        /// LevelUpAlignment and LevelUpHeight.
        /// </summary>
        public bool NotSaveConnectHeightMode;
        /// <summary>
        /// When false, LevelUpHeight reads 0, LevelUpAlignment returns a fixed value and
        /// EnableLevelUpControl disables the offset controls. It goes false when a floor-relative
        /// height is typed or loaded, and true when a connect height is chosen.
        /// </summary>
        public bool ConnectHeightMode;
        /// <summary>
        /// Set true when the height text changes for kinds 1 to 3. A chosen connect height, an
        /// offset edit or UpdateSelectedConnectHeight clears it.
        /// </summary>
        public bool HeightControlChange;
        /// <summary>
        /// After an offset edit sets this true, AcquireLevelUpHeight no longer overwrites the
        /// offset controls; UpdateLevelUpHeight clears it after saving.
        /// </summary>
        public bool EditLevelUpHeight;		// レベルアップ量を変更する

        /// <summary>
        /// InitializeComponent must create the controls before any property below touches them. The
        /// DuctORBox, ConnectEntity and BackupLevelUpHeight setters store a value only while label1
        /// is visible.
        /// </summary>
        public PipingCreateSettingPanel(int kind, FloorHeightSetting setting, SettingsProvider documentsettings, bool planMode, bool visibleSpoitButton)
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);

            // Item names for the offset alignment combo come from a shared value list; when the
            // list is absent the combo stays empty.
            var valueList = ValleLia.Application.ValueLists["PipingCreateContextPanel2.offSetHeightFlatComboBox"];
            if (valueList != null)
            {
                this.offSetHeightFlatComboBox.Items.AddRange(valueList.GetNameArray());
            }

            this.Text = "高さ";
            this.historiesBuckup = new List<double>();
            this.pipeKind = kind;
            this.floorSetting = setting;
            this.documentSettings = documentsettings;
            // Plan mode is dropped for kinds 4 and above, so those kinds always load and save
            // height.
            this.planMode = (planMode && kind < 4);		//平面図表示の場合
            this.baseFloorComboBox.Items.AddRange(setting.GetNamesArray());
            this.ConnectHeightMode = true;
            // Height handlers run from here on; AcquireParameters clears this flag again while it
            // loads values.
            this.notEventHeightChanged = true;
            this.DuctORBox = false;
            this.ConnectEntity = false;
            this.BackupLevelUpHeight = 0;
            this.HeightControlChange = false;
            this.LinkOff = false;
            this.TargetType = PipingCreateSettingPanel.DuctTargetType.None;
            this.noEventLevelUpHeight = false;
            this.EditLevelUpHeight = false;
            // Without the spoit button the panel is narrowed by that button's width. With the
            // button, only its tooltip is set up.
            if(!visibleSpoitButton)
            {
				this.spoitButton.Visible = false;
				int buttonWidth = this.spoitButton.Width;
				this.Width = this.Width - buttonWidth;

            }
            else
            {
                Application.ToolTip.Set(this.spoitButton, "PipingCreateFromLines.SpoitHeight", 2);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 高さが変更されたことを通知するイベント
        /// </summary>
        public event EventHandler HeightTextChanged;

        /// <summary>
        /// 高さの基準線が変更されたことを通知するイベント
        /// </summary>
        public event EventHandler VerticalAlignmentChanged;

        /// <summary>
        /// 接続高さが選択されたことを通知するイベント
        /// </summary>
        public event EventHandler ConnectHeightSelected;

        /// <summary>
        /// 基準床が変更されたことを通知するイベント
        /// </summary>
        public event EventHandler BaseFloorComboBoxSelectedChanged;

        /// <summary>
        /// スポイトボタンクリックが通知するイベント
        /// </summary>
        public event EventHandler SpoitButtonClick;

        #region プロパティの記述体

        /// <summary>
        /// Changing the kind recomputes whether the offset controls are enabled and reloads the
        /// stored offset for the current TargetType. Setting the same kind again does nothing.
        /// Later loads and saves use the new kind's key prefix.
        /// </summary>
        public int PipeKind
        {
            get { return this.pipeKind; }
            set
            {
                if (this.pipeKind != value)
                {
                    this.pipeKind = value;
                    this.EnableLevelUpControl();
                    this.AcquireLevelUpHeight();
                }
            }
        }

        /// <summary>
        /// 図面のFloorHeightSetting
        /// </summary>
        public FloorHeightSetting FloorSetting
        {
            get { return this.floorSetting; }
        }

        /// <summary>
        /// 基準床名
        /// </summary>
        public string BaseFloorName
        {
            // Returns the displayed floor name, which is also the text BaseFloorHeight uses to
            // look up the level.
            get { return this.baseFloorComboBox.SelectedText; }
            set
            {
                // Empty names and names not in the list are ignored, and the current selection
                // stays.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                int selected = this.baseFloorComboBox.Items.IndexOf(value);
                if (0 <= selected)
                {
                    this.baseFloorComboBox.Selected = selected;
                }
            }
        }

        /// <summary>
        /// 基準床名から求められる高さ
        /// </summary>
        public double BaseFloorHeight
        {
            get
            {
                double height = 0.0;
                if (this.floorSetting != null)
                {
                    this.floorSetting.GetFloorLevel(this.baseFloorComboBox.SelectedText, ref height);
                }
                return height;
            }
        }

        /// <summary>
        /// 高さの基準
        /// </summary>
        public int VerticalAlignment
        {
            get { return this.heightComboBox.VerticalAlignment; }
            set { this.heightComboBox.VerticalAlignment = value; }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        public double Height
        {
            get
            {
                // Absolute height is the floor level plus the relative route height; for example,
                // a floor at 3000 with route height 2400 gives 5400.
                double ret;
                double routeHeight = this.heightComboBox.RouteHeight;
                ret = this.BaseFloorHeight + routeHeight;
                return ret;
            }
            set
            {
                // Converts back to floor-relative before writing, so 5400 on a 3000 floor stores
                // 2400. It mutes the text handler and switches off history recording, so a height
                // set from code is not treated as a user entry.
                value = ValleLia.Math.Calc.BasePointRound(value - this.BaseFloorHeight);
                this.addHeightHistoty = false;
                this.notEventHeightChanged = false;
                this.heightComboBox.RouteHeight = value;
                this.notEventHeightChanged = true;
            }
        }

        /// <summary>
        /// 経路の高さ
        /// </summary>
        public double RouteHeight
        {
            get { return this.heightComboBox.RouteHeight; }
            // Unlike Height, this setter does not clear notEventHeightChanged. Any text change the
            // combo reports goes through HeightComboBox_TextChanged like a user edit, and the up
            // and down buttons use this path.
            set { this.heightComboBox.RouteHeight = value; }
        }

        /// <summary>
        /// 経路の高さ（表示文字列　算出式の場合もある）
        /// </summary>
        public string RouteHeightText
        {
            get { return this.heightComboBox.RouteHeightText; }
            set { this.heightComboBox.RouteHeightText = value; }
        }

        /// <summary>
        /// オフセット量
        /// </summary>
        public double LevelUpHeight
        {
            get
            {
                // && binds before ||, so the result is 0 when a non-duct element is being
                // connected or when connect mode is off. For example, ConnectEntity true and
                // DuctORBox false give 0 whatever the box shows. While label1 is visible, these
                // are exactly the cases in which EnableLevelUpControl disables the box.
                if (this.ConnectEntity && !this.DuctORBox ||
                    !this.ConnectHeightMode)
                {
                    return 0;
                }
                else
                {
                    return this.offSetHeightTextBoxWithHeadline.ValueDouble;
                }
            }
            set { this.offSetHeightTextBoxWithHeadline.ValueDouble = value; }
        }

        /// <summary>
        /// オフセット方法
        /// </summary>
        public int LevelUpAlignment
        {
            get
            {
                if (this.ConnectEntity && !this.DuctORBox ||
                    !this.ConnectHeightMode)
                {
                    // In those same cases a fixed alignment is returned: 2 for kind 1 and 1 for
                    // every other kind, matching the defaults AcquireParameters uses.
                    return this.pipeKind != 1 ? 1 : 2;
                }
                else
                {
                    return this.offSetHeightFlatComboBox.Selected;
                }
            }
            set { this.offSetHeightFlatComboBox.Selected = value; }
        }

        /// <summary>
        /// 分布するのがダクトかボックス要素かどうか
        /// </summary>
        public bool DuctORBox
        {
            get { return this.ductORBox; }
            set
            {
                // Ignored while label1 is hidden, so the field keeps its earlier value. When
                // stored, the offset controls' enabled state is recomputed.
                if (this.label1.Visible)
                {
                    this.ductORBox = value;
                    this.EnableLevelUpControl();
                }
            }
        }

        /// <summary>
        /// レベルアップ量の設定を受け付ける要素タイプ
        /// </summary>
        public PipingCreateSettingPanel.DuctTargetType TargetType
        {
            get { return this.targetType; }
            set
            {
                // A new target type reloads that type's stored offset. Switching back to None
                // loads nothing, because AcquireLevelUpHeight requires a type.
                if (this.targetType != value)
                {
                    this.targetType = value;
                    this.AcquireLevelUpHeight();
                }
            }
        }

        /// <summary>
        /// 接続するかどうか
        /// </summary>
        public bool ConnectEntity
        {
            get { return this.connectEntity; }
            set
            {
                // Same rule as DuctORBox: stored only while label1 is visible, followed by
                // recomputing the enabled state.
                if (this.label1.Visible)
                {
                    this.connectEntity = value;
                    this.EnableLevelUpControl();
                }
            }
        }

        /// <summary>
        /// レベルアップのコントロールが可視状態かどうか
        /// </summary>
        public bool VisibleLevelUpControl
        {
            get { return this.label1.Visible; }
            set
            {
                // Visible and Enabled are set together, so showing the controls enables all four
                // regardless of ConnectHeightMode until EnableLevelUpControl runs again.
                this.label1.Visible = value;
                this.helpIcon1.Visible = value;
                this.offSetHeightFlatComboBox.Visible = value;
                this.offSetHeightTextBoxWithHeadline.Visible = value;
                this.label1.Enabled = value;
                this.helpIcon1.Enabled = value;
                this.offSetHeightFlatComboBox.Enabled = value;
                this.offSetHeightTextBoxWithHeadline.Enabled = value;
            }
        }

        /// <summary>
        /// ボックスの下地のレベルアップの量
        /// </summary>
        public double BackupLevelUpHeight
        {
            get { return this.backupLevelUpHeight; }
            set
            {
                // Stored only while label1 is visible; each handled height text change resets it
                // to 0.
                if (this.label1.Visible)
                {
                    this.backupLevelUpHeight = value;
                }
            }
        }

        /// <summary>
        /// レベルアップのコントロールが使用可能状態かどうか
        /// </summary>
        public bool EnabledLevelUpControl
        {
            // Gate for UpdateLevelUpHeight and AcquireLevelUpHeight; setting VisibleLevelUpControl
            // to false makes this false too.
            get { return this.label1.Enabled; }
        }
        /// <summary>
        /// 高さダイアログで、自動天井ボタンがオフになったかどうか
        /// </summary>
        public bool LinkOff
        {
            get { return this.linkOff; }
            set { this.linkOff = value; }
        }

        /// <summary>
        /// 接続高さが選択されたかどうか
        /// </summary>
        public bool IsConnectHeight
        {
            get { return this.heightComboBox.ConnectHeight; }
        }

        public double Interval
        {
            get { return this.intervalComboBox.ValueDouble; }
            // Values are rounded with Calc.Round before they reach the box.
            set { this.intervalComboBox.ValueDouble = ValleLia.Math.Calc.Round(value); }
        }

        /// <summary>
        /// 接続高さが使用できるかどうか
        /// </summary>
        public bool UseConnectHeight
        {
            get { return this.heightComboBox.UseConnectHeight; }
            set { this.heightComboBox.UseConnectHeight = value; }
        }

        /// <summary>
        /// スポイトボタンがチェックされているかどうか
        /// </summary>
        public bool SpoitButtonChecked
        {
            get { return this.spoitButton.Checked; }
            set { this.spoitButton.Checked = value; }
        }

        #endregion

        /// <summary>
        /// Member names are part of stored parameter keys, because UpdateLevelUpHeight and
        /// AcquireLevelUpHeight append TargetType.ToString() to the height key. Renaming a member
        /// therefore moves where its offset is saved.
        /// </summary>
        public enum DuctTargetType
        {
            None = 0,
            Box = 1,
            Chamber = 2,
            Hood = 3,
            DuctBranch = 4,
            DuctBump = 5,
            /// <summary>平面図の作図対象（PipingCreate が平面図の位置合わせを選ぶときに比べます。ここで設定するものはありません）</summary>
            Plan = 6,
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit Dispose, not from a finalizer.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipingCreateSettingPanel));
            this.baseFloorComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.heightComboBox = new ValleLia.Forms.Controls.HeightComboBox();
            this.offSetHeightFlatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.offSetHeightTextBoxWithHeadline = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.label1 = new System.Windows.Forms.Label();
            this.flatButtonDn = new ValleLia.Forms.Controls.FlatButton();
            this.flatButtonUp = new ValleLia.Forms.Controls.FlatButton();
            this.intervalComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.spoitButton = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // baseFloorComboBox
            // 
            resources.ApplyResources(this.baseFloorComboBox, "baseFloorComboBox");
            this.baseFloorComboBox.ItemImageKeyArray = new string[0];
            this.baseFloorComboBox.ItemWidth = 60;
            this.baseFloorComboBox.Name = "baseFloorComboBox";
            this.baseFloorComboBox.SelectedChanged += new System.EventHandler(this.BaseFloorComboBox_SelectedChanged);
            // 
            // heightComboBox
            // 
            resources.ApplyResources(this.heightComboBox, "heightComboBox");
            this.heightComboBox.Name = "heightComboBox";
            this.heightComboBox.UseConnectHeight = true;
            this.heightComboBox.VerticalAlignmentChanged += new System.EventHandler(this.HeightComboBox_VerticalAlignmentChanged);
            this.heightComboBox.TextChanged += new System.EventHandler(this.HeightComboBox_TextChanged);
            // 
            // offSetHeightFlatComboBox
            // 
            resources.ApplyResources(this.offSetHeightFlatComboBox, "offSetHeightFlatComboBox");
            this.offSetHeightFlatComboBox.ItemImageKeyArray = new string[0];
            this.offSetHeightFlatComboBox.ItemWidth = 65;
            this.offSetHeightFlatComboBox.Name = "offSetHeightFlatComboBox";
            this.offSetHeightFlatComboBox.SelectedChanged += new System.EventHandler(this.offSetHeightFlatComboBox_SelectedChanged);
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "PipingCreateSettingPanel1";
            // 
            // offSetHeightTextBoxWithHeadline
            // 
            resources.ApplyResources(this.offSetHeightTextBoxWithHeadline, "offSetHeightTextBoxWithHeadline");
            this.offSetHeightTextBoxWithHeadline.MaxLength = 23;
            this.offSetHeightTextBoxWithHeadline.Name = "offSetHeightTextBoxWithHeadline";
            this.offSetHeightTextBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.offSetHeightTextBoxWithHeadline.TextChanged += new System.EventHandler(this.offSetHeightTextBoxWithHeadline_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // flatButtonDn
            // 
            resources.ApplyResources(this.flatButtonDn, "flatButtonDn");
            this.flatButtonDn.ButtonImageKey = "HeightDn";
            this.flatButtonDn.FlatStyle = false;
            this.flatButtonDn.Name = "flatButtonDn";
            this.flatButtonDn.ShowImage = true;
            this.flatButtonDn.ShowText = false;
            this.flatButtonDn.ButtonClick += new System.EventHandler(this.FlatButtonDn_ButtonClick);
            // 
            // flatButtonUp
            // 
            resources.ApplyResources(this.flatButtonUp, "flatButtonUp");
            this.flatButtonUp.ButtonImageKey = "HeightUp";
            this.flatButtonUp.FlatStyle = false;
            this.flatButtonUp.Name = "flatButtonUp";
            this.flatButtonUp.ShowImage = true;
            this.flatButtonUp.ShowText = false;
            this.flatButtonUp.ButtonClick += new System.EventHandler(this.FlatButtonUp_ButtonClick);
            // 
            // intervalComboBox
            // 
            resources.ApplyResources(this.intervalComboBox, "intervalComboBox");
            this.intervalComboBox.MaxLength = 23;
            this.intervalComboBox.Name = "intervalComboBox";
            this.intervalComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.intervalComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // spoitButton
            // 
            resources.ApplyResources(this.spoitButton, "spoitButton");
            this.spoitButton.ButtonImageKey = "TextDropper";
            this.spoitButton.FlatStyle = false;
            this.spoitButton.Name = "spoitButton";
            this.spoitButton.ShowImage = true;
            this.spoitButton.ShowText = false;
            this.spoitButton.ButtonClick += new System.EventHandler(this.SpoitButton_ButtonClick);
            // 
            // PipingCreateSettingPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.spoitButton);
            this.Controls.Add(this.intervalComboBox);
            this.Controls.Add(this.flatButtonDn);
            this.Controls.Add(this.flatButtonUp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.offSetHeightTextBoxWithHeadline);
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.offSetHeightFlatComboBox);
            this.Controls.Add(this.baseFloorComboBox);
            this.Controls.Add(this.heightComboBox);
            this.Name = "PipingCreateSettingPanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Key names and visibility come from pipeKind and planMode, so this uses whatever values
        /// they hold when it is called.
        /// </summary>
        public virtual void AcquireParameters()
        {
            // 高さ
            string heightParameterName = this.GetHeightParameterName();
            // Mutes the text handlers while loaded values are written; they are switched back on
            // before the connect-height state is applied.
            this.notEventHeightChanged = false;
            int i;

            //高さの履歴を取得
            List<double> heightHistories = new List<double>();
            int length = 0;
            // Reads up to ten history slots with suffixes 0 to 9 and skips missing ones; for
            // example, stored slots 0, 1 and 5 give a three-item history.
            do
            {
                if (Application.Parameters.ContainsKey(heightParameterName + length))
                {
                    heightHistories.Add(Application.Parameters.GetDouble(heightParameterName + length, 0));
                }
                length++;
            }
            while (length < 10);

            this.heightComboBox.SetHistories(heightHistories.ToArray());
            //高さピッチの履歴を取得
            List<double> intervalHistories = new List<double>();
            length = 0;

            do
            {
                if (Application.Parameters.ContainsKey("CmdPanel.Facility.PipingCreateSettingPanel.Interval." + length))
                {
                    intervalHistories.Add(Application.Parameters.GetDouble("CmdPanel.Facility.PipingCreateSettingPanel.Interval." + length, 0));
                }
                length++;
            }
            while (length < 10);

            // Rebuilds historiesBuckup and the interval items, rounding each value and falling
            // back to a single 100 when nothing is stored.
            this.SetIntervalHistories(intervalHistories);
            //最後に使用した高さピッチを取得
            double interval = Application.Parameters.GetDouble("CmdPanel.Facility.PipingCreateSettingPanel.IntervalPitch", 100);

            // Selects the saved pitch only if some listed item is near it. The saved value itself
            // is written, not the item's text.
            for (i = 0; i < this.intervalComboBox.Items.Count; i++)
            {
                double itemInterval = ValleLia.Math.StringConvert.ToDouble(this.intervalComboBox.Items[i].ToString());
                if (Calc.IsNearValue(interval, itemInterval))
                {
                    this.intervalComboBox.ValueDouble = interval;
                    break;
                }
            }

            //前回保存した高さピッチが存在しない場合
            if (this.intervalComboBox.ValueDouble != interval)
            {
                double minInterval = 0;
                int headKey = 0;

                // Picks the history value closest to the saved pitch, and the strict < keeps the
                // earlier value on a tie: history [50, 100, 200] with a saved 150 gives 100.
                // historiesBuckup is never empty here, so index 0 exists.
                for (i = 0; i < this.historiesBuckup.Count; i++)
                {
                    //最も近い履歴値を探す
                    if (i == 0 || System.Math.Abs(this.historiesBuckup[i] - interval) < minInterval)
                    {
                        minInterval = System.Math.Abs(this.historiesBuckup[i] - interval);
                        headKey = i;
                    }

                }
                this.intervalComboBox.ValueDouble = this.historiesBuckup[headKey];
            }

            // 平面表示モードの場合は高さは入力しない
            if (!this.planMode)
            {

                // レベルアップ
                if (1 <= this.pipeKind && this.pipeKind <= 3)
                {
                    // Default offset alignment is 2 for kind 1 and 1 for kinds 2 and 3; the offset
                    // amount defaults to 0.
                    if (this.pipeKind == 1)
                    {
                        // 天井レベルから
                        this.offSetHeightFlatComboBox.Selected = Application.Parameters.GetInt32(heightParameterName + "offSetFlag", 2);
                    }
                    else
                    {
                        // 下地レベルから
                        this.offSetHeightFlatComboBox.Selected = Application.Parameters.GetInt32(heightParameterName + "offSetFlag", 1);
                    }
                    this.offSetHeightTextBoxWithHeadline.ValueDouble = Application.Parameters.GetDouble(heightParameterName + "offSetHeight", 0);
                }
            }


            // Handlers are live again here, so if setting ConnectHeight below makes the combo
            // report a text change, the normal connect path in HeightComboBox_TextChanged runs.
            this.notEventHeightChanged = true;
            // 高さの算出方法
            if (Application.Parameters.GetBoolean("CmdPanel.Facility.PipingCreateSettingPanel.ConnectHeight", false))
            {
                this.heightComboBox.ConnectHeight = true;
            }

            // 階からの高さ
            else
            {
                // Floor-relative mode writes the stored route height rounded with BasePointRound,
                // with the handler muted. It then turns ConnectHeightMode off, so the offset reads
                // as 0.
                double routeHeight = Application.Parameters.get_Double(heightParameterName);
                this.notEventHeightChanged = false;
                this.heightComboBox.RouteHeight = ValleLia.Math.Calc.BasePointRound(routeHeight);
                this.notEventHeightChanged = true;

                // 接続モードはオフにする
                this.ConnectHeightMode = false;
            }
            // Visibility is applied last. Kinds outside 1 to 3 and plan mode hide and disable the
            // level-up controls, which also makes EnabledLevelUpControl false.
            if (this.pipeKind < 1 || 3 < this.pipeKind)
            {
                this.VisibleLevelUpControl = false;
            }

            if (this.planMode)					//平面図表示の場合レベルアップを表示しない
            {
                this.VisibleLevelUpControl = false;
            }
        }

        /// <summary>
        /// Writes the panel state back under the keys AcquireParameters reads; in plan mode nothing
        /// is saved.
        /// </summary>
        public virtual void UpdateParameters()
        {
            if (!this.planMode)
            {
                string heightParameterName = this.GetHeightParameterName();
                if (!this.NotSaveHeight && !this.NotSaveConnectHeightMode)
                {
                    Application.Parameters.set_Boolean("CmdPanel.Facility.PipingCreateSettingPanel.ConnectHeight", this.IsSelectedConnectHeight());
                }
                if (!this.NotSaveHeight)
                {
                    // 高さ
                    Application.Parameters.set_Double(heightParameterName, this.RouteHeight);
                    //オフセット高さをパラメータに保存
                    if (1 <= this.pipeKind && 3 >= this.pipeKind)
                    {
                        // With the connect flag not being saved and connect mode on, the raw
                        // offset controls are saved. Otherwise the effective values are saved,
                        // which are 0 and the fixed alignment when connect mode is off.
                        if (this.NotSaveConnectHeightMode && this.ConnectHeightMode)
                        {
                            Application.Parameters.set_Int32(heightParameterName + "offSetFlag", this.offSetHeightFlatComboBox.Selected);
                            Application.Parameters.set_Double(heightParameterName + "offSetHeight", this.offSetHeightTextBoxWithHeadline.ValueDouble);
                        }
                        else
                        {
                            Application.Parameters.set_Int32(heightParameterName + "offSetFlag", this.LevelUpAlignment);
                            Application.Parameters.set_Double(heightParameterName + "offSetHeight", this.LevelUpHeight);
                        }
                        
                    }
                }

                //高さの履歴を最大で１０登録する
                double[] histories = this.heightComboBox.GetHistories();
                // Keeps only the last ten heights, renumbered from 0. A 12-item history gives
                // start 2, so items 2 to 11 go to slots 0 to 9.
                int start = 0;
                if (histories.Length > 10)
                {
                    start = histories.Length - 10;
                }
                for (int index = start; index < histories.Length; index++)
                {
                    Application.Parameters.set_Double(heightParameterName + (index - start).ToString(), histories[index]);
                }

                // The current interval text joins the history first, so the saved list ends with
                // it. The list is written oldest first, and the selected pitch is saved
                // separately.
                this.AddIntervalHistory((double)ValleLia.Math.StringConvert.ToDouble(this.intervalComboBox.Text));
                for (int i = 0; i < this.historiesBuckup.Count; i++)
                {
                    Application.Parameters.set_Double("CmdPanel.Facility.PipingCreateSettingPanel.Interval." + i.ToString(), this.historiesBuckup[i]);
                }
                Application.Parameters.set_Double("CmdPanel.Facility.PipingCreateSettingPanel.IntervalPitch", this.intervalComboBox.ValueDouble);
            }
        }

        /// <summary>
        /// 選択されたエンティティの階から基準階名を求める
        /// </summary>
        public virtual void AcquireBaseFloor(string baseFloor)
        {
            // Goes through BaseFloorName, so an empty or unknown name leaves the selection
            // unchanged.
            this.BaseFloorName = baseFloor;
        }

        /// <summary>
        /// 選択されたエンティティの階から基準階名を求める
        /// </summary>
        public virtual void UpdateBaseFloor(ref string baseFloor)
        {
            // Hands the displayed floor name back through the ref parameter.
            baseFloor = this.BaseFloorName;
        }

        public void AddHeightHistory(double height)
        {
            // Records only heights the user entered in floor-relative mode, and never in plan
            // mode.
            if (this.addHeightHistoty && !this.planMode)
            {
                // Only whole numbers are kept: 2500.0 is stored and 2500.5 is skipped. The stored
                // value is relative to the base floor, so 5400 on a 3000 floor becomes 2400.
                if (height == (double)((int)height))
                {
                    double relativeHeight = height - this.BaseFloorHeight;
                    this.heightComboBox.AddHistory(Calc.BasePointRound(relativeHeight));
                }
            }
        }

        public double[] GetHeightHistories()
        {
            return this.heightComboBox.GetHistories();
        }

        public bool IsSelectedConnectHeight()
        {
            return this.heightComboBox.ConnectHeight;
        }

        /// <summary>
        /// 接続有無を更新
        /// </summary>
        public void UpdateSelectedConnectHeight()
        {
            // Plan mode always ends in connect-height mode.
            if (planMode)
            {
                ConnectHeightMode = true;
            }

            // This only turns connect height on; when ConnectHeightMode is false, the combo is
            // left as it is.
            if (ConnectHeightMode)
            {
                // 高さの算出方法
                heightComboBox.ConnectHeight = true;
            }
            // Resets per-element state. DuctORBox, ConnectEntity and BackupLevelUpHeight change
            // only while label1 is visible.
            DuctORBox = false;
            ConnectEntity = false;
            this.HeightControlChange = false;
            this.BackupLevelUpHeight = 0;
            this.LinkOff = false;
        }

        public void UpdateLevelUpHeight()
        {
            // レベルアップコントロールが有効な場合
            if (this.EnabledLevelUpControl && !this.planMode && this.pipeKind < 4)
            {
                if (this.TargetType != DuctTargetType.None)
                {
                    // KeyをTargetTypeに応じて作成
                    string existKey = GetHeightParameterName() + ((PipingCreateSettingPanel.DuctTargetType)this.TargetType).ToString();
                    double offsetAlignment = this.LevelUpAlignment;
                    Application.Parameters.set_Double(existKey + "offSetFlag", offsetAlignment);
                    Application.Parameters.set_Double(existKey + "offSetHeight", this.LevelUpHeight);
                }
                // Resetting to None goes through the TargetType setter, whose reload finds no type
                // and loads nothing. EditLevelUpHeight is cleared afterwards, so the next target
                // type can load its values.
                this.TargetType = PipingCreateSettingPanel.DuctTargetType.None;		//最後に無しにしておく
                this.EditLevelUpHeight = false;
            }

        }

        public void AcquireLevelUpHeight()
        {
            // A user-edited offset is left alone; stored values load again only after
            // UpdateLevelUpHeight clears EditLevelUpHeight.
            if (this.EnabledLevelUpControl && !this.EditLevelUpHeight)		// 帯状モードの場合は以下を変更しない
            {
                if (this.pipeKind < 4)
                {

                    if (this.TargetType != DuctTargetType.None)
                    {
                        // KeyをTargetTypeに応じて作成
                        string existKey = GetHeightParameterName() + ((PipingCreateSettingPanel.DuctTargetType)this.TargetType).ToString();

                        // Plan mode reads separate keys ending in .plan.
                        if (this.planMode)
                        {
                            existKey += ".plan";
                        }
                        // Mutes the alignment and offset handlers so that loading is not seen as
                        // an edit.
                        this.noEventLevelUpHeight = true;

                        // Defaults by kind and type: kinds 2 and 3 use flag 1 and amount 0. For
                        // other kinds, DuctBump uses flag 2 and amount 50, DuctBranch uses flag 2
                        // and amount 0, and other types use flag 1 and amount 0.
                        if (this.pipeKind > 1)
                        {
                            // 階の基準高さから
                            this.offSetHeightFlatComboBox.Selected = Application.Parameters.GetInt32(existKey + "offSetFlag", 1);
                            this.offSetHeightTextBoxWithHeadline.ValueDouble = Application.Parameters.GetDouble(existKey + "offSetHeight", 0);
                        }
                        else if (this.TargetType == DuctTargetType.DuctBump)
                        {
                            // 天井レベルから
                            this.offSetHeightFlatComboBox.Selected = Application.Parameters.GetInt32(existKey + "offSetFlag", 2);
                            this.offSetHeightTextBoxWithHeadline.ValueDouble = Application.Parameters.GetDouble(existKey + "offSetHeight", 50);
                        }
                        else if (this.TargetType == DuctTargetType.DuctBranch)
                        {
                            // 天井レベルから
                            this.offSetHeightFlatComboBox.Selected = Application.Parameters.GetInt32(existKey + "offSetFlag", 2);
                            this.offSetHeightTextBoxWithHeadline.ValueDouble = Application.Parameters.GetDouble(existKey + "offSetHeight", 0);
                        }
                        else
                        {
                            // 階の基準高さから
                            this.offSetHeightFlatComboBox.Selected = Application.Parameters.GetInt32(existKey + "offSetFlag", 1);
                            this.offSetHeightTextBoxWithHeadline.ValueDouble = Application.Parameters.GetDouble(existKey + "offSetHeight", 0);
                        }

                        // Maps the offset alignment to the height combo's alignment: 0 gives 1, 1
                        // gives 0, and any other value gives 2. When connect mode is off,
                        // LevelUpAlignment returns the fixed value rather than the combo's
                        // selection.
                        switch (this.LevelUpAlignment)
                        {
                            case 0:
                                this.heightComboBox.VerticalAlignment = 1;
                                break;
                            case 1:
                                this.heightComboBox.VerticalAlignment = 0;
                                break;
                            default:
                                this.heightComboBox.VerticalAlignment = 2;
                                break;
                        }
                        this.noEventLevelUpHeight = false;
                        // Raised with a null sender and null args, so handlers cannot rely on
                        // either.
                        this.ConnectHeightSelected?.Invoke(null, null);
                    }
                }
            }
        }

        public void SetVerticalAlignmentNoEvent(int no)
        {
            this.noEventLevelUpHeight = true;

            // Same mapping as in AcquireLevelUpHeight, applied muted so VerticalAlignmentChanged
            // is not forwarded; for example, no = 1 sets alignment 0.
            switch (no)
            {
                case 0:
                    this.heightComboBox.VerticalAlignment = 1;
                    break;
                case 1:
                    this.heightComboBox.VerticalAlignment = 0;
                    break;
                default:
                    this.heightComboBox.VerticalAlignment = 2;
                    break;
            }
            this.noEventLevelUpHeight = false;
        }

        public void BackupHeight()
        {
            // Snapshot read back by RestoreHeight.
            this.backupHeight = this.heightComboBox.RouteHeight;
            this.backupHeightHistories = this.heightComboBox.GetHistories();
        }

        public void RestoreHeight()
        {
            // Nothing is restored until BackupHeight has run once. The route height is written
            // without clearing notEventHeightChanged.
            if (this.backupHeightHistories != null)
            {
                this.heightComboBox.SetHistories(this.backupHeightHistories);
                this.heightComboBox.RouteHeight = this.backupHeight;
            }
        }

        public void CopyToHeightComboBox(ValleLia.Forms.Controls.HeightComboBox comboBox)
        {
            // Mirrors histories, text and alignment into another combo; the copy is hidden in plan
            // mode.
            double[] histories = this.heightComboBox.GetHistories();
            comboBox.SetHistories(histories);
            comboBox.RouteHeightText = this.heightComboBox.RouteHeightText;
            comboBox.VerticalAlignment = this.heightComboBox.VerticalAlignment;
            comboBox.Visible = !this.planMode;
        }

        public void CopyToBaseFloorComboBox(ValleLia.Forms.Controls.FlatComboBox comboBox)
        {
            // Replaces the target's items with this panel's floor names and then selects by index,
            // which matches because the items were copied in order.
            comboBox.Items.Clear();
            StringEnumerator enumerator = this.baseFloorComboBox.Items.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    string value = enumerator.Current;
                    comboBox.Items.Add(value);
                }
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }
            comboBox.Selected = this.baseFloorComboBox.Selected;
            comboBox.Visible = !this.planMode;
        }

        public void CopyToIntervalComboBox(ValleLia.Forms.Controls.ValueBox comboBox)
        {
            // Items are copied in their displayed order, largest first; the target's visibility is
            // not touched.
            comboBox.Items.Clear();
            ComboBoxWithHeadline comboBoxWithHeadline = this.intervalComboBox;
            comboBox.Items.AddRange(comboBoxWithHeadline.Items.ToArray());
            comboBox.ValueDouble = this.intervalComboBox.ValueDouble;
        }
        public void CopyToOffSetHeightTextBoxWithHeadline(ValleLia.Forms.Controls.ValueBox textBox)
        {
            // Enabled follows this panel's offset box, so the copy is disabled in the same cases.
            textBox.ValueDouble = this.offSetHeightTextBoxWithHeadline.ValueDouble;
            textBox.Visible = !this.planMode;
            textBox.Enabled = this.offSetHeightTextBoxWithHeadline.Enabled;
        }
        public void CopyToOffSetHeightFlatComboBox(ValleLia.Forms.Controls.FlatComboBox comboBox)
        {
            // Enabled follows this panel's alignment combo, as in
            // CopyToOffSetHeightTextBoxWithHeadline.
            comboBox.Selected = this.offSetHeightFlatComboBox.Selected;
            comboBox.Visible = !this.planMode;
            comboBox.Enabled = this.offSetHeightFlatComboBox.Enabled;
        }

        /// <summary>
        /// Compares the route height text before copying the height
        /// text.
        /// </summary>
        public void ResetToHeightComboBox(ValleLia.Forms.Controls.HeightComboBox comboBox)
        {
            string routeHeightText = this.heightComboBox.RouteHeightText;
            // Assigns only when the values differ, which avoids a needless write and any change
            // event the target raises for it.
            if (comboBox.RouteHeightText != routeHeightText)
            {
                comboBox.RouteHeightText = this.heightComboBox.RouteHeightText;
            }
            int verticalAlignment = this.heightComboBox.VerticalAlignment;
            if (comboBox.VerticalAlignment != verticalAlignment)
            {
                comboBox.VerticalAlignment = this.heightComboBox.VerticalAlignment;
            }
        }

        public void ResetToBaseFloorComboBox(ValleLia.Forms.Controls.FlatComboBox comboBox)
        {
            // Same compare-then-assign rule, applied to the selected floor index.
            int selected = this.baseFloorComboBox.Selected;
            if (comboBox.Selected != selected)
            {
                comboBox.Selected = this.baseFloorComboBox.Selected;
            }
        }

        public void ResetToIntervalComboBox(ValleLia.Forms.Controls.ValueBox comboBox)
        {
            // Unlike the other ResetTo methods, this one always rebuilds, exactly as
            // CopyToIntervalComboBox does.
            comboBox.Items.Clear();
            ComboBoxWithHeadline comboBoxWithHeadline = this.intervalComboBox;
            comboBox.Items.AddRange(comboBoxWithHeadline.Items.ToArray());
            comboBox.ValueDouble = this.intervalComboBox.ValueDouble;
        }

        public void ResetToOffSetHeightTextBoxWithHeadline(ValleLia.Forms.Controls.ValueBox textBox)
        {
            double valueDouble = this.offSetHeightTextBoxWithHeadline.ValueDouble;
            // The compare is exact on doubles, so any difference at all is copied.
            if (textBox.ValueDouble != valueDouble)
            {
                textBox.ValueDouble = this.offSetHeightTextBoxWithHeadline.ValueDouble;
            }
        }

        public void ResetToOffSetHeightFlatComboBox(ValleLia.Forms.Controls.FlatComboBox comboBox)
        {
            // Same compare-then-assign rule, applied to the offset alignment.
            int selected = this.offSetHeightFlatComboBox.Selected;
            if (comboBox.Selected != selected)
            {
                comboBox.Selected = this.offSetHeightFlatComboBox.Selected;
            }
        }

        /// <summary>
        /// レベルアップのコントロールが使用可能状態にするかどうかを決定する
        /// </summary>
        private void EnableLevelUpControl()
        {
            // Does nothing while hidden, so the state set by VisibleLevelUpControl stands.
            if (this.label1.Visible)
            {
                // 分布対象が接続の場合は使用不可
                if (this.ConnectEntity && !this.DuctORBox)
                {
                    this.label1.Enabled = false;
                    this.helpIcon1.Enabled = false;
                    this.offSetHeightFlatComboBox.Enabled = false;
                    this.offSetHeightTextBoxWithHeadline.Enabled = false;
                }
                else
                {
                    this.label1.Enabled = this.ConnectHeightMode;
                    this.helpIcon1.Enabled = this.ConnectHeightMode;
                    this.offSetHeightFlatComboBox.Enabled = this.ConnectHeightMode;
                    this.offSetHeightTextBoxWithHeadline.Enabled = this.ConnectHeightMode;
                }
            }
        }

        /// <summary>
        /// 高さのパラメータ名を取得する
        /// </summary>
        /// <returns></returns>
        private string GetHeightParameterName()
        {
            // 種類
            switch (this.pipeKind)
            {
                // 配管
                case 0:
                    break;
                // ダクト
                case 1:
                    return "CmdPanel.Facility.PipingCreateSettingPanel.DuctHeight";
                // 帯状配管
                case 2:
                case 3:
                    return "CmdPanel.Facility.PipingCreateSettingPanel.SpiralHeight";
                // 換気口・チャンバー・排気口・レンジフード・
                case 4:
                case 5:
                case 6:
                case 7:
                    return "CmdPanel.Facility.PipingCreateSettingPanel.ElHeight";
                // 電気配管・制御配管・ケーブルラック
                case 8:
                case 9:
                case 10:
                    return "CmdPanel.Facility.PipingCreateSettingPanel.ElPipeHeight";
                // 導管コンジョイントボックス
                case 11:
                    return "CmdPanel.Facility.PipingCreateSettingPanel.ElCablePipeHeight";
            }
            return "CmdPanel.Facility.PipingCreateSettingPanel.PipeHeight";
        }

        /// <summary>
        /// 接続高さが選択されたことを通知する
        /// </summary>
        private void OnConnectHeightSelected()
        {
            // Target of the deferred call in HeightComboBox_TextChanged; unlike
            // AcquireLevelUpHeight, it passes this as the sender.
            this.ConnectHeightSelected?.Invoke(this, System.EventArgs.Empty);
        }

        // コンポボックスに履歴値を登録します
        private void AddIntervalHistory(double height)
        {
            // An equal value is moved to the end instead of duplicated, using exact equality; for
            // example, [50, 100, 200] plus 100 gives [50, 200, 100].
            if (this.historiesBuckup.Contains(height))
            {
                this.historiesBuckup.Remove(height);
            }
            this.historiesBuckup.Add(height);

            // Drops the oldest entries from the front so that ten remain.
            if (this.historiesBuckup.Count > 10)
            {
                int excess = this.historiesBuckup.Count - 10;
                this.historiesBuckup.RemoveRange(0, excess);
            }
            // The box lists values largest first, such as 200, 100, 50, whatever the insertion
            // order.
            this.intervalComboBox.Items.Clear();
            List<double> list = new List<double>();
            list.AddRange(this.historiesBuckup);
            list.Sort();
            list.Reverse();
            foreach (double history in list)
            {
                this.intervalComboBox.Items.Add(history);
            }
        }

        // コンポボックスに履歴値を登録します
        private void SetIntervalHistories(List<double> heights)
        {
            this.historiesBuckup.Clear();

            // Unlike AddIntervalHistory, duplicates are kept here, and each value is rounded with
            // Calc.Round.
            for (int i = 0; i < heights.Count; i++)
            {
                double value = Calc.Round(heights[i]);
                this.historiesBuckup.Add(value);
            }

            // An empty store yields a single 100, so the box and the nearest-value search in
            // AcquireParameters always have an item.
            if (this.historiesBuckup.Count == 0)
            {
                this.historiesBuckup.Add(100);
            }
            else if (this.historiesBuckup.Count > 10)
            {
                int excess = this.historiesBuckup.Count - 10;
                this.historiesBuckup.RemoveRange(0, excess);
            }
            this.intervalComboBox.Items.Clear();
            List<double> list = new List<double>();
            list.AddRange(this.historiesBuckup);
            list.Sort();
            list.Reverse();
            foreach (double history in list)
            {
                this.intervalComboBox.Items.Add(history);
            }
        }

        public void FlatButtonUp_ButtonClick(object sender, System.EventArgs e)
        {
            // Recording the pitch rebuilds the items; ValueDouble is then read and written back
            // before it is used.
            AddIntervalHistory(ValleLia.Math.StringConvert.ToDouble(this.intervalComboBox.Text));	//クリックされたので高さを登録
            double valueDouble = this.intervalComboBox.ValueDouble;		//基準化
            this.intervalComboBox.ValueDouble = valueDouble;			//基準化
            // Raises the route height by the rounded pitch, so 2400 with pitch 100 becomes 2500.
            // The unmuted RouteHeight setter lets the handler treat this as a user edit.
            this.RouteHeight = ValleLia.Math.Calc.Round(this.intervalComboBox.ValueDouble) + this.RouteHeight;		//高さ基準化
        }

        public void FlatButtonDn_ButtonClick(object sender, System.EventArgs e)
        {
            AddIntervalHistory(ValleLia.Math.StringConvert.ToDouble(this.intervalComboBox.Text));	//クリックされたので高さを登録
            double valueDouble = this.intervalComboBox.ValueDouble;		//基準化
            this.intervalComboBox.ValueDouble = valueDouble;		//基準化 
            // Lowers the route height by the rounded pitch, so 2400 with pitch 100 becomes 2300;
            // no lower bound is applied.
            this.RouteHeight = this.RouteHeight - ValleLia.Math.Calc.Round(this.intervalComboBox.ValueDouble);		//高さ基準化
        }

        private void BaseFloorComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // Re-syncs ConnectHeightMode from the combo's connect-height state before the event is
            // forwarded.
            this.ConnectHeightMode = this.IsSelectedConnectHeight();
            this.BaseFloorComboBoxSelectedChanged?.Invoke(this, e);
        }

        private void HeightComboBox_TextChanged(object sender, EventArgs e)
        {
            // Skipped while a value is being set from code.
            if (this.notEventHeightChanged)
            {
                this.BackupLevelUpHeight = 0;
                // Only kinds 1 to 3 track that the height was changed.
                if (this.pipeKind == 1 || this.pipeKind == 2 || this.pipeKind == 3)
                {
                    this.HeightControlChange = true;
                }
                // The floor-relative path is taken when no connect height is chosen, unless a duct
                // or box element is being connected. With ConnectEntity and DuctORBox both true,
                // even a typed height keeps connect mode.
                if (!this.IsSelectedConnectHeight() &&
                    (!this.ConnectEntity || !this.DuctORBox))
                {
                    // Turning connect mode off disables the offset, enables history recording and
                    // tells the host the height text changed.
                    this.ConnectHeightMode = false;
                    this.EnableLevelUpControl();
                    this.addHeightHistoty = true;
                    this.HeightTextChanged?.Invoke(this, e);
                }
                else
                {
                    // A chosen connect height clears the change and link-off markers, while a
                    // typed height on a connected duct or box keeps them.
                    if (this.IsSelectedConnectHeight())
                    {
                        this.HeightControlChange = false;
                        this.LinkOff = false;
                    }
                    this.ConnectHeightMode = true;
                    this.EnableLevelUpControl();


                    // While the height combo has focus, the event is posted with BeginInvoke so it
                    // runs after the current message is handled; otherwise it runs at once.
                    if (this.heightComboBox.ContainsFocus)
                    {
                        this.BeginInvoke(new InvokeDelegate(this.OnConnectHeightSelected));
                    }
                    else
                    {
                        this.OnConnectHeightSelected();
                    }
                }
            }
        }

        private void HeightComboBox_VerticalAlignmentChanged(object sender, EventArgs e)
        {
            // Forwarded only when the change did not come from AcquireLevelUpHeight or
            // SetVerticalAlignmentNoEvent.
            if (!this.noEventLevelUpHeight)
            {
                this.VerticalAlignmentChanged?.Invoke(this, e);
            }

        }

        private void offSetHeightFlatComboBox_SelectedChanged(object sender, EventArgs e)
        {
            // A user change of the offset alignment marks the offset as edited, which stops
            // AcquireLevelUpHeight from overwriting it, and is reported as ConnectHeightSelected
            // with the combo as sender. Only noEventLevelUpHeight mutes this handler, not
            // notEventHeightChanged.
            if (!this.noEventLevelUpHeight)
            {
                this.HeightControlChange = false;
                this.EditLevelUpHeight = true;
                this.ConnectHeightSelected?.Invoke(sender, e);
            }
        }

        private void offSetHeightTextBoxWithHeadline_TextChanged(object sender, EventArgs e)
        {
            // Muted by either flag, so offset text written during AcquireParameters or
            // AcquireLevelUpHeight is not taken as an edit.
            if (!this.noEventLevelUpHeight && this.notEventHeightChanged)
            {
                this.HeightControlChange = false;
                this.EditLevelUpHeight = true;
                this.ConnectHeightSelected?.Invoke(sender, e);
            }
        }

        private void SpoitButton_ButtonClick(object sender, EventArgs e)
        {
            // Forwards the spoit click with the panel as sender; SpoitButtonChecked reports the
            // button's state.
            this.SpoitButtonClick?.Invoke(this, e);
        }
    }
}
