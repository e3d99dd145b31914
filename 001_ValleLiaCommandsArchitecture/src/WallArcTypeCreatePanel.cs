/*
 * A Windows Forms panel that collects the inputs for drawing an arc-shaped wall: base floor,
 * drawing method, left/center/right alignment, thickness, depth, arc offset, distance from the
 * floor, fire resistance and an optional wall material. AcquireParameters fills the floor and
 * material lists, then restores earlier values from two static fields and the application
 * Parameters store. UpdateParameters writes the same values back, so a command is expected to call
 * Acquire before showing the panel and Update afterwards. The three alignment buttons behave as
 * one exclusive group, kept that way by Position and the click handlers. Choosing drawing method 1
 * enables the arc-offset box and raises RadioChanged. Choosing a material copies its
 * fire-resistance type into the fire-resistance box, whose changes raise FireProofChanged.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// WallArcTypeCreatePanel の概要の説明です。
    /// </summary>
    public class WallArcTypeCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel
    ,IMoveFocusByEnterKey

    {

        /// <summary>
        /// Floor list filled by SetFloorComboBox from floorHeightSetting; its index is what
        /// SelectedFloor reads and writes.
        /// </summary>
        private ValleLia.Forms.Controls.FlatComboBox flatComboBoxFL;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;
        private ValleLia.Forms.Controls.ValueBox textBoxDepth;
        private ValleLia.Forms.Controls.ValueBox textBoxIntervalFromBottom;
        private ValleLia.Forms.Controls.ValueBox textBoxOffsetOfArc;
        /// <summary>
        /// Drawing method index 0 to 2, in the same order as the image keys given in
        /// InitializeComponent.
        /// </summary>
        private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
        private ValleLia.Forms.Controls.ValueBox textBoxThickness;
        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.FlatButton buttonAlignmentRight;
        private ValleLia.Forms.Controls.FlatButton buttonAlignmentCenter;
        /// <summary>
        /// Fire-resistance choice: index 0 is Fireproof, 1 is QuasiFireProof and 2 is None, as
        /// mapped by the FireProof property.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox valueBoxFireProof;
        /// <summary>
        /// Items holds each wall entry's FireProofType, and DispleyTexts holds the material name at
        /// the same index; both are filled by SetWallTypeComboBox.
        /// </summary>
        private ValleLia.Forms.Controls.ValueBox valueBoxWallMaterialName;
        private System.Windows.Forms.CheckBox wallMaterialNameCheckBox;

        /// <summary>
        /// Static, so the last drawing method is shared by every instance and survives re-creating
        /// the panel; UpdateParameters writes it and AcquireParameters reads it.
        /// </summary>
        static private int radioTypeBackup = 0;
        /// <summary>
        /// Static alignment backup; its default of 1 restores center alignment the first time
        /// AcquireParameters runs.
        /// </summary>
        static private int positionBak = 1;
        /// <summary>
        /// While false, ValueBoxWallMaterialName_SelectedIndexChanged copies the chosen material's
        /// fire resistance into valueBoxFireProof.
        /// </summary>
        private bool isInitialize = false;

        /// <summary>
        /// Source of floor names and of the fallback floor; if it is still null when
        /// SetFloorComboBox runs, the floor list stays empty.
        /// </summary>
        public FloorHeightSetting floorHeightSetting = null;

        public SettingsProvider documentSettings = null;
        private ValleLia.Forms.Controls.FlatButton buttonAlignmentLeft;

        public WallArcTypeCreatePanel()
        {
            // Any failure while building the control disposes it before rethrowing, so the caller
            // never receives a half-built panel.
            try
            {
                // 現在はパネルのフォントサイズがフォームに追随しのようなのでFormよりユーザコントロールのフォントサイズを変更。
                // 利用側で、リサイズが必要なフォームの場合はRestoreWindowSize( pl );を呼ぶと直りますが リサイズ不要なフォームの場合は
                // x,y座標がかわって問題がある。

                //
                // Windows フォーム デザイナ サポートに必要です。
                //
                InitializeComponent();
                // Must come after InitializeComponent, because the child controls have to exist
                // before their font is set.
                DpiHelper.SetupDefaultFont(this);

                Text = "Drawing method";
                // Syncs the arc-offset box with the initial selection 0, which disables it; no
                // handler can be attached to RadioChanged inside the constructor, so nothing is
                // raised here.
                RadioTypeComboBox_SelectedChanged(null, null);
            }
            catch { Dispose(); throw; }
        }
#pragma warning disable RCS1252 // Normalize unused parameter.
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The empty try still guarantees that base.Dispose(true) runs in the finally block.
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
#pragma warning restore RCS1252 // Normalize unused parameter.

        /// <summary>
        ///// デザイナ サポートに必要なメソッドです。
        ///// このメソッドの内容をコード エディタで変更しないでください。
        ///// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WallArcTypeCreatePanel));
            this.flatComboBoxFL = new ValleLia.Forms.Controls.FlatComboBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.textBoxDepth = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxIntervalFromBottom = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxThickness = new ValleLia.Forms.Controls.ValueBox();
            this.textBoxOffsetOfArc = new ValleLia.Forms.Controls.ValueBox();
            this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxFireProof = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxWallMaterialName = new ValleLia.Forms.Controls.ValueBox();
            this.wallMaterialNameCheckBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // flatComboBoxFL
            // 
            resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
            this.flatComboBoxFL.ItemImageKeyArray = new string[0];
            this.flatComboBoxFL.ItemWidth = 60;
            this.flatComboBoxFL.Name = "flatComboBoxFL";
            this.flatComboBoxFL.Selected = 0;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "WallCreatePanel1";
            // 
            // textBoxDepth
            // 
            resources.ApplyResources(this.textBoxDepth, "textBoxDepth");
            this.textBoxDepth.Name = "textBoxDepth";
            this.textBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // textBoxIntervalFromBottom
            // 
            resources.ApplyResources(this.textBoxIntervalFromBottom, "textBoxIntervalFromBottom");
            this.textBoxIntervalFromBottom.Name = "textBoxIntervalFromBottom";
            this.textBoxIntervalFromBottom.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // textBoxThickness
            // 
            resources.ApplyResources(this.textBoxThickness, "textBoxThickness");
            this.textBoxThickness.Name = "textBoxThickness";
            this.textBoxThickness.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // textBoxOffsetOfArc
            // 
            resources.ApplyResources( this.textBoxOffsetOfArc, "textBoxOffsetOfArc" );
            this.textBoxOffsetOfArc.Name = "textBoxOffsetOfArc";
            this.textBoxOffsetOfArc.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            // 
            // radioTypeComboBox
            // 
            this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
            this.radioTypeComboBox.FlatStyle = false;
            resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
            this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "ArcCenterAndPoints",
        "LeftRightPoints",
        "ArcPoints"};
            this.radioTypeComboBox.ItemWidth = 60;
            this.radioTypeComboBox.Name = "radioTypeComboBox";
            this.radioTypeComboBox.Selected = 0;
            this.radioTypeComboBox.ShowImage = true;
            this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.RadioTypeComboBox_SelectedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonAlignmentRight
            // 
            this.buttonAlignmentRight.ButtonImageKey = "SteelAlignRight";
            resources.ApplyResources(this.buttonAlignmentRight, "buttonAlignmentRight");
            this.buttonAlignmentRight.Name = "buttonAlignmentRight";
            this.buttonAlignmentRight.ShowImage = true;
            this.buttonAlignmentRight.ShowText = false;
            this.buttonAlignmentRight.ButtonClick += new System.EventHandler(this.ButtonAlignmentRight_Click);
            // 
            // buttonAlignmentCenter
            // 
            this.buttonAlignmentCenter.ButtonImageKey = "SteelAlignCenter";
            resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
            this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
            this.buttonAlignmentCenter.ShowImage = true;
            this.buttonAlignmentCenter.ShowText = false;
            this.buttonAlignmentCenter.ButtonClick += new System.EventHandler(this.ButtonAlignmentCenter_Click);
            // 
            // buttonAlignmentLeft
            // 
            this.buttonAlignmentLeft.ButtonImageKey = "SteelAlignLeft";
            resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
            this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
            this.buttonAlignmentLeft.ShowImage = true;
            this.buttonAlignmentLeft.ShowText = false;
            this.buttonAlignmentLeft.ButtonClick += new System.EventHandler(this.ButtonAlignmentLeft_Click);
            // 
            // valueBoxFireProof
            // 
            resources.ApplyResources(this.valueBoxFireProof, "valueBoxFireProof");
            this.valueBoxFireProof.Items.AddRange(new object[] {
            resources.GetString("valueBoxFireProof.Items"),
            resources.GetString("valueBoxFireProof.Items1"),
            resources.GetString("valueBoxFireProof.Items2")});
            this.valueBoxFireProof.Name = "valueBoxFireProof";
            this.valueBoxFireProof.SelectedIndex = 2;
            this.valueBoxFireProof.Style = ValleLia.Forms.Controls.ValueBoxStyle.Label;
            this.valueBoxFireProof.SelectedIndexChanged += new System.EventHandler(this.ValueBoxFireProof_SelectedIndexChanged);
            // 
            // valueBoxWallMaterialName
            // 
            resources.ApplyResources(this.valueBoxWallMaterialName, "valueBoxWallMaterialName");
            this.valueBoxWallMaterialName.Name = "valueBoxWallMaterialName";
            this.valueBoxWallMaterialName.Style = ValleLia.Forms.Controls.ValueBoxStyle.Label;
            this.valueBoxWallMaterialName.SelectedIndexChanged += new System.EventHandler(this.ValueBoxWallMaterialName_SelectedIndexChanged);
            // 
            // wallMaterialNameCheckBox
            // 
            resources.ApplyResources(this.wallMaterialNameCheckBox, "wallMaterialNameCheckBox");
            this.wallMaterialNameCheckBox.Name = "wallMaterialNameCheckBox";
            this.wallMaterialNameCheckBox.UseVisualStyleBackColor = true;
            this.wallMaterialNameCheckBox.CheckedChanged += new System.EventHandler(this.WallMaterialNameCheckBox_CheckedChanged);
            // 
            // WallArcTypeCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.wallMaterialNameCheckBox);
            this.Controls.Add(this.valueBoxWallMaterialName);
            this.Controls.Add(this.valueBoxFireProof);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonAlignmentRight);
            this.Controls.Add(this.buttonAlignmentCenter);
            this.Controls.Add(this.buttonAlignmentLeft);
            this.Controls.Add(this.textBoxOffsetOfArc);
            this.Controls.Add(this.radioTypeComboBox);
            this.Controls.Add(this.textBoxDepth);
            this.Controls.Add(this.textBoxIntervalFromBottom);
            this.Controls.Add(this.textBoxThickness);
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.flatComboBoxFL);
            this.Name = "WallArcTypeCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        //-----------------------------------------------------------------
        /// <summary>
        /// ラジオボタンタイプが変更された時にだけイベント発生
        /// </summary>
        public event System.EventHandler RadioChanged;


        /// <summary>
        /// 耐火構造が変更された時にイベント発生
        /// </summary>
        public event EventHandler FireProofChanged;

        

        /// <summary>
        /// 描画位置(左,中心,右)を取得/設定する
        /// </summary>
        public int Position
        {
            // Checks left, center and right in that order, so if several buttons are checked the
            // first one wins, and if none is checked the result is 0 (left).
            get
            {
                if ( buttonAlignmentLeft.Checked )
                {
                    return 0;
                }

                if ( buttonAlignmentCenter.Checked )
                {
                    return 1;
                }

                if ( buttonAlignmentRight.Checked )
                {
                    return 2;
                }
                return 0;

            }

            set
            {
                // Values outside 0 to 2 leave all three buttons unchanged.
                if ( value == 0 )
                {
                    buttonAlignmentLeft.Checked = true;
                    buttonAlignmentCenter.Checked = false;
                    buttonAlignmentRight.Checked = false;
                }
                else if ( value == 1 )
                {
                    buttonAlignmentLeft.Checked = false;
                    buttonAlignmentCenter.Checked = true;
                    buttonAlignmentRight.Checked = false;
                }
                else if ( value == 2 )
                {
                    buttonAlignmentLeft.Checked = false;
                    buttonAlignmentCenter.Checked = false;
                    buttonAlignmentRight.Checked = true;
                }
            }
        }
        
        /// <summary>
        /// 壁厚を取得/設定する
        /// </summary>
        public double Thickness
        {
            get
            {
                return textBoxThickness.ValueDouble;
            }

            set
            {
                textBoxThickness.ValueDouble = value;
            }
        }

        public double Depth
        {
            get
            {
                return textBoxDepth.ValueDouble;
            }

            set
            {
                textBoxDepth.ValueDouble = value;
            }
        }


        public double OffsetOfArc
        {
            get
            {
                return textBoxOffsetOfArc.ValueDouble;
            }

            set
            {
                textBoxOffsetOfArc.ValueDouble = value;
            }
        }

        public double IntervalFromBottom
        {
            get
            {
                return textBoxIntervalFromBottom.ValueDouble;
            }

            set
            {
                textBoxIntervalFromBottom.ValueDouble = value;
            }

        }

        public int RadioType
        {
            get
            {
                return radioTypeComboBox.Selected;
            }

            set
            {
                radioTypeComboBox.Selected = value;
            }

        }

        /// <summary>
        /// 階ボックスのDropDownListの値を取得/設定する
        /// 設定値が-1なら何もアクティブでない
        /// </summary>
        public int SelectedFloor
        {
            get
            {
                return flatComboBoxFL.Selected;
            }

            set
            {
                // An index at or past the item count falls back to 0; with 5 floors, a value of 5
                // selects floor 0. Negative values pass through unchanged, and -1 means nothing is
                // selected.
                if ( flatComboBoxFL.Items.Count <= value )
                {
                    flatComboBoxFL.Selected = 0;
                }
                else
                {
                    flatComboBoxFL.Selected = value;
                }
            }
        }

        public string SelectedFloorName
        {
            get
            {
                // Returns null when nothing is selected (-1) or when the floor list is empty.
                if ( SelectedFloor >= 0 && flatComboBoxFL.Items.Count > SelectedFloor )
                {
                    return flatComboBoxFL.Items[ SelectedFloor ];
                }
                else
                {
                    return null;
                }
            }

            set
            {
                // Selects the floor by name; per the comment below, a name that does not match
                // leaves Selected negative.
                flatComboBoxFL.SelectedText = value;

                //マッチしない場合なので、デフォルト階の採用
                if ( flatComboBoxFL.Selected < 0 )
                {
                    // The fallback is the current floor name from floorHeightSetting. If that name
                    // also fails to match, the code does not check again.
                    FloorHeightSetting info = floorHeightSetting;

                    if ( info != null )
                    {
                        flatComboBoxFL.SelectedText = info.CurrentFloorName;
                    }
                    else if ( flatComboBoxFL.Items.Count > 0 )
                    {
                        // Used only without floorHeightSetting, and only when there is at least
                        // one floor to select.
                        flatComboBoxFL.Selected = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 耐火構造を取得/設定する
        /// </summary>
        public FireProofStructure FireProof
        {
            get
            {
                // Any other index, including -1, reads as None.
                if ( valueBoxFireProof.SelectedIndex == 0 )
                {
                    return FireProofStructure.Fireproof;
                }
                else if ( valueBoxFireProof.SelectedIndex == 1 )
                {
                    return FireProofStructure.QuasiFireProof;
                }
                else
                {
                    return FireProofStructure.None;
                }
            }

            set
            {
                // Any value other than Fireproof or QuasiFireProof selects index 2 (None).
                if ( value == FireProofStructure.Fireproof )
                {
                    valueBoxFireProof.SelectedIndex = 0;
                }
                else if ( value == FireProofStructure.QuasiFireProof )
                {
                    valueBoxFireProof.SelectedIndex = 1;
                }
                else
                {
                    valueBoxFireProof.SelectedIndex = 2;
                }
            }
        }

        /// <summary>
        /// 床上アンカーの[アンカーから床レベルまでの距離]、壁の[長さ]の値を一緒に設定する
        /// </summary>
        /// <param name="intervalFromBottom">床からの垂直距離</param>
        /// <param name="depth">壁の長さ</param>
        public void SetIntervalFromBottomAndDepth( double intervalFromBottom , double depth )
        {
            IntervalFromBottom = intervalFromBottom;
            Depth = depth;
        }


        /// <summary>
        /// フロアのComboBoxを登録する
        /// </summary>
        public void SetFloorComboBox()
        {
            // Cleared first so that repeated calls do not add the floor names twice.
            flatComboBoxFL.Items.Clear();


            FloorHeightSetting info = floorHeightSetting;
    
            // With no setting or zero floors the list stays empty, and SelectedFloorName then
            // returns null.
            if ( info != null && info.FloorCount > 0 )
            {
                flatComboBoxFL.Items.AddRange( info.GetNamesArray() );
            }
        }

        /// <summary>
        /// 壁の種類のComboBoxを登録する
        /// </summary>
        public void SetWallTypeComboBox()
        {
            valueBoxWallMaterialName.Items.Clear();

            // Wall entries are reloaded from application settings on every call.
            WallInfos infos = new WallInfos();
            infos.Load(ValleLia.Application.Settings);

            int count = infos.Infos.Count;

            // With no wall entries, the material option is disabled and forced off.
            if ( count == 0 )
            {
                wallMaterialNameCheckBox.Enabled = false;
                IsUseMaterialName = false;
            }
            else
            {
                wallMaterialNameCheckBox.Enabled = true;
                // Builds parallel lists: Items[i] gets entry i's fire-resistance type and wts[i]
                // its material name. The name lookup and the selection handler both rely on these
                // indexes matching.
                string[] wts = new string[ count ];

                for ( int i = 0; i < count; i++ )
                {
                    valueBoxWallMaterialName.Items.Add( infos.Infos[i].FireProofType );
                    wts[i] = infos.Infos[i].WallMaterialName;
                }

                valueBoxWallMaterialName.DispleyTexts = wts;

                // The getter returns an empty string when no entry is selected, so in that case
                // the first entry is selected.
                if ( SelectedWallMaterialName == string.Empty )
                {
                    valueBoxWallMaterialName.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// 壁の材料名を使用するかどうかを取得/設定する
        /// </summary>
        public bool IsUseMaterialName
        {
            get
            {
                return wallMaterialNameCheckBox.Checked;
            }

            set
            {
                // Assigns only when the value differs from the current state.
                if ( value != wallMaterialNameCheckBox.Checked )
                {
                    wallMaterialNameCheckBox.Checked = value;
                }
            }
        }

        /// <summary>
        /// 現在選択中の壁の材料名を取得・設定する
        /// </summary>
        public string SelectedWallMaterialName
        {
            get
            {
                // Empty string when the list is empty or nothing is selected.
                if ( valueBoxWallMaterialName.Items.Count != 0 && valueBoxWallMaterialName.SelectedIndex >= 0 )
                {
                    return valueBoxWallMaterialName.DispleyTexts[valueBoxWallMaterialName.SelectedIndex];
                }
                else
                {
                    return string.Empty;
                }
            }

            set
            {
                // With no materials loaded, setting a name does nothing.
                if ( valueBoxWallMaterialName.Items.Count == 0 )
                {
                    return;
                }

                // Exact match against the material names; the first match wins if names repeat.
                // With names {"A","B"}, "B" selects 1 and "C" falls through to select 0.
                for ( int i = 0; i < valueBoxWallMaterialName.DispleyTexts.Length; ++i )
                {
                    if ( value == valueBoxWallMaterialName.DispleyTexts[i] )
                    {
                        valueBoxWallMaterialName.SelectedIndex = i;
                        return;
                    }
                }
                valueBoxWallMaterialName.SelectedIndex = 0;
            }
        }

        // UI設定 -------------------------------------------------------------------------

        public ValleLia.Forms.Controls.ValueBoxItems GetWallTypeItems()
        {
            return valueBoxWallMaterialName.Items;
        }

        public string[] GetWallMaterialNameDispleyTexts()
        {
            return valueBoxWallMaterialName.DispleyTexts;
        }

        // **************************************************************ICommandChildPanel
        #region ICommandChildPanelメンバ

        public virtual void AcquireParameters()
        {
            // ComboBoxを設定する
            SetFloorComboBox();
            // Both lists are filled before values are restored, so SelectedWallMaterialName below
            // has names to match against. The floor itself is restored separately through
            // AcquireBaseFloor.
            SetWallTypeComboBox();

            // 前回値を読み込む
            Position =  WallArcTypeCreatePanel.positionBak;
            RadioType = WallArcTypeCreatePanel.radioTypeBackup;

            // 120.0, 3200.0 and 500.0 are passed as the defaults for these keys.
            Thickness = Parameters.GetDouble("CmdPanel.General.WallArcTypeCreatePanel.Thickness", 120.0);
            Depth = Parameters.GetDouble("CmdPanel.General.WallArcTypeCreatePanel.Depth", 3200.0);
            OffsetOfArc = Parameters.GetDouble("CmdPanel.General.WallArcTypeCreatePanel.OffsetOfArc", 500.0);
            // This key has no panel-specific prefix, so it is shared with any other code that uses
            // CmdPanel.General.IntervalFromBottom.
            IntervalFromBottom = Parameters.get_Double( "CmdPanel.General.IntervalFromBottom" );
            IsUseMaterialName = Parameters.GetBoolean( "CmdPanel.General.WallArcTypeCreatePanel.IsUseMaterialName", false );
            SelectedWallMaterialName = Parameters.GetString( "CmdPanel.General.WallArcTypeCreatePanel.WallMaterialName", "" );
            // Restored after the material, so the saved fire resistance stands even if selecting
            // the material changed the fire-resistance box through its handler.
            FireProof = Parameters.GetEnum( "CmdPanel.General.WallArcTypeCreatePanel.FireProof", FireProofStructure.None );

            // Same rule as RadioTypeComboBox_SelectedChanged, applied again so the offset box
            // matches the restored method; for example, method 1 enables it.
            switch ( radioTypeComboBox.Selected )
            {
                case 0:
                case 2:
                    textBoxOffsetOfArc.Enabled = false;
                    break;
                case 1:
                    textBoxOffsetOfArc.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Mirrors AcquireParameters: alignment and drawing method go to the static fields, and
        /// everything else goes to Parameters under the same keys that are read there.
        /// </summary>
        public virtual void UpdateParameters()
        {
            // 前回値を保存する
            WallArcTypeCreatePanel.positionBak = Position;
            WallArcTypeCreatePanel.radioTypeBackup = RadioType;

            Parameters.set_Double("CmdPanel.General.WallArcTypeCreatePanel.Thickness", Thickness);
            Parameters.set_Double("CmdPanel.General.WallArcTypeCreatePanel.Depth", Depth);
            Parameters.set_Double("CmdPanel.General.WallArcTypeCreatePanel.OffsetOfArc", this.OffsetOfArc);
            Parameters.set_Double( "CmdPanel.General.IntervalFromBottom", IntervalFromBottom );
            Parameters.SetValue("CmdPanel.General.WallArcTypeCreatePanel.FireProof", FireProof);
            Parameters.set_Boolean( "CmdPanel.General.WallArcTypeCreatePanel.IsUseMaterialName", IsUseMaterialName );
            Parameters.set_String( "CmdPanel.General.WallArcTypeCreatePanel.WallMaterialName", SelectedWallMaterialName );
        }

        #endregion
        // ************************************************************** : IBaseFloorOfCommandChildPanel

        public virtual void AcquireBaseFloor( string baseFloor )
        {
            // A name that does not match falls back to the current floor or to the first floor,
            // through the SelectedFloorName setter.
            SelectedFloorName = baseFloor;
        }

        public virtual void UpdateBaseFloor( ref string baseFloor )
        {
            // Writes null when the floor list is empty or nothing is selected.
            baseFloor = SelectedFloorName;
        }




        #region IMoveFocusByEnterKey メンバ

        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // All three boxes are in group 0, so Enter moves through thickness, depth and arc
            // offset in that order; the floor-distance box is not in the list.
            list.Add(this.textBoxThickness, 0);
            list.Add(this.textBoxDepth, 0);
            list.Add(this.textBoxOffsetOfArc, 0);
        }

        #endregion

        private void RadioTypeComboBox_SelectedChanged( object sender , System.EventArgs e )
        {
            // Only method 1 uses the arc offset; any value outside 0 to 2 leaves the box as it is.
            switch ( radioTypeComboBox.Selected )
            {
                case 0:
                case 2:
                    textBoxOffsetOfArc.Enabled = false;
                    break;
                case 1:
                    textBoxOffsetOfArc.Enabled = true;
                    break;
            }

            //親にラジオボタンが押されたことを伝える
            if ( RadioChanged != null )
            {
                // Forwards e unchanged, which is null when called from the constructor or by code.
                RadioChanged( this, e );
            }
        }


        /////////////////////////////////////////////////////////////////////////////////////////////////////
        // アラインメント

        private void ButtonAlignmentCenter_Click( object sender, System.EventArgs e )
        {
            // Each click handler leaves exactly one alignment button checked, matching what the
            // Position setter does.
            buttonAlignmentLeft.Checked = false;
            buttonAlignmentCenter.Checked = true;
            buttonAlignmentRight.Checked = false;
        }

        private void ButtonAlignmentLeft_Click( object sender, System.EventArgs e )
        {
            buttonAlignmentLeft.Checked = true;
            buttonAlignmentCenter.Checked = false;
            buttonAlignmentRight.Checked = false;
        }

        private void ButtonAlignmentRight_Click( object sender, System.EventArgs e )
        {
            buttonAlignmentLeft.Checked = false;
            buttonAlignmentCenter.Checked = false;
            buttonAlignmentRight.Checked = true;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////
        // 耐火構造

        private void ValueBoxFireProof_SelectedIndexChanged( object sender, EventArgs e )
        {
            //親にたいかこうぞうが変更されたことを伝える
            if ( FireProofChanged != null )
            {
                // Notifies the owner with the same EventArgs that the fire-resistance box passed
                // in.
                FireProofChanged( this, e );
            }
        }

        /////////////////////////////////////////////////////////////////////////////////////////////////////
        // ①壁の材料名変更時の処理

        /// <summary>
        /// 壁の材料名が選択されたら呼ばれるイベントハンドラ
        /// </summary>
        private void ValueBoxWallMaterialName_SelectedIndexChanged( object sender, EventArgs e )
        {
            if ( this.isInitialize == false )
            {
                // Items hold FireProofStructure values added by SetWallTypeComboBox, so the cast
                // expects an item of that type. Values outside the three cases leave the
                // fire-resistance box untouched.
                FireProofStructure fps = ( FireProofStructure ) valueBoxWallMaterialName.SelectedItem;
                switch ( fps )
                {
                    case FireProofStructure.Fireproof:
                        valueBoxFireProof.SelectedIndex = 0;
                        break;
                    case FireProofStructure.QuasiFireProof:
                        valueBoxFireProof.SelectedIndex = 1;
                        break;
                    case FireProofStructure.None:
                        valueBoxFireProof.SelectedIndex = 2;
                        break;
                }
            }
        }


        private void WallMaterialNameCheckBox_CheckedChanged( object sender, System.EventArgs e )
        {
            // With an empty material list, the box's Enabled state is left unchanged.
            if ( valueBoxWallMaterialName.Items.Count > 0 )
            {
                valueBoxWallMaterialName.Enabled = wallMaterialNameCheckBox.Checked;
            }
        }
    }
}
