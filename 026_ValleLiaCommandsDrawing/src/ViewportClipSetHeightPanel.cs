/*
 * A Windows Forms panel that edits the lower and upper heights and floors of a viewport clip and,
 * in edit mode, the clip box's width, height, depth and base point through a drop-down. Initialize
 * fills both floor combo boxes from a floor height setting, after which SetHeight, SetDetail and
 * AcquireParameters push values in while skipEvent keeps the handlers quiet. User input reaches
 * the owner only through events: each keystroke raises ParamTextChanged, a finished edit that
 * differs from the bakHeight copies raises ParamChanged, and drop-down edits raise the detail
 * events. Outside edit mode the heights and the floor-2 offset are written to shared Parameters
 * keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// ビューポートクリップ高さ設定パネルです。
    /// </summary>
    public class ViewportClipSetHeightPanel :
        UserControl, ICommandChildPanel, IBaseFloorOfCommandChildPanel, IMoveFocusByEnterKey
    {
        #region フィールド
        private ValueBox height2TextBox;
        private ValueBox height1TextBox;
        private FlatComboBox floor2FlatComboBox;
        private FlatComboBox floor1FlatComboBox;
        private FlatButton detailButton;
        private FlatButton viewportBarButton;
        private Container components;
        /// <summary>
        /// Set when the detail button opens a drop-down and cleared by DropDownClosed; SetDetail
        /// and the drop-down handlers skip their drop-down work while it is null.
        /// </summary>
        private ViewportClipSetHeightDetailDropDown detailDropDown;
        /// <summary>
        /// Supplies floor names, the current floor and floor offsets; it stays null until
        /// Initialize, and SetHeight does nothing while it is null.
        /// </summary>
        private ValleLia.Tools.FloorHeightSetting floorSetting;
        private SettingsProvider documentSettings;
        /// <summary>
        /// Fixed by the constructor; when true the detail button is shown, and UpdateParameters,
        /// AcquireBaseFloor, UpdateBaseFloor and Floor2FlatComboBox_DropDownSelected do nothing,
        /// and picking floor 1 no longer moves floor 2.
        /// </summary>
        private bool editMode;
        /// <summary>
        /// Raised to true around code-driven updates and reset to false afterwards, so the change
        /// handlers ignore the events those updates cause instead of reporting them to the owner as
        /// user edits.
        /// </summary>
        private bool skipEvent;
        /// <summary>
        /// Last committed height values; the edit-end handlers and the detail button compare the
        /// text boxes against these, so ending an edit without changing the number raises no
        /// ParamChanged.
        /// </summary>
        private double bakHeight1;
        private double bakHeight2;
        /// <summary>クリップの幅です。</summary>
        public double ClipWidth;
        /// <summary>クリップの高さです。</summary>
        public double ClipHeight;
        /// <summary>クリップの奥行きです。</summary>
        public double ClipDepth;
        /// <summary>クリップの基点です。</summary>
        public ValleLia.Math.Point ClipBasePoint;
        #endregion

        #region コンストラクタ

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="editMode">編集モードかどうか</param>
        public ViewportClipSetHeightPanel( bool editMode )
        {
            try
            {
                // この呼び出しは、デザイナーで必要です。
                this.InitializeComponent();
                // フォントの設定
                DpiHelper.SetupDefaultFont( this );

                // The caption is set after InitializeComponent so it replaces whatever the
                // resources applied; the detail button is shown only in edit mode.
                this.Text = "高さ";
                this.editMode = editMode;
                this.detailButton.Visible = editMode;
            }
            finally
            {
                // Keeps the panel reachable until construction finishes even if setup throws; the
                // same call closes most members below.
                GC.KeepAlive( this );
            }
        }
        #endregion

        #region デザイナー

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージリソースを破棄する場合は true</param>
        protected override void Dispose( bool disposing )
        {
            try
            {
                // The designer container is disposed only on an explicit Dispose, and the finally
                // block lets the base class release the window even if that throws.
                if( disposing && this.components != null )
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose( disposing );
            }
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager( typeof( ViewportClipSetHeightPanel ) );
            this.height2TextBox = new ValueBox();
            this.height1TextBox = new ValueBox();
            this.floor2FlatComboBox = new FlatComboBox();
            this.floor1FlatComboBox = new FlatComboBox();
            this.detailButton = new FlatButton();
            this.viewportBarButton = new FlatButton();
            this.SuspendLayout();
            //
            // height2TextBox
            //
            resources.ApplyResources( this.height2TextBox, "height2TextBox" );
            this.height2TextBox.Name = "height2TextBox";
            this.height2TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.height2TextBox.ValueEditEnd += new EventHandler( this.Height2TextBox_ValueEditEnd );
            this.height2TextBox.ValueChanged += new EventHandler( this.Height2TextBox_ValueChanged );
            //
            // height1TextBox
            //
            resources.ApplyResources( this.height1TextBox, "height1TextBox" );
            this.height1TextBox.Name = "height1TextBox";
            this.height1TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.height1TextBox.ValueEditEnd += new EventHandler( this.Height1TextBox_ValueEditEnd );
            this.height1TextBox.ValueChanged += new EventHandler( this.Height1TextBox_ValueChanged );
            //
            // floor2FlatComboBox
            //
            resources.ApplyResources( this.floor2FlatComboBox, "floor2FlatComboBox" );
            this.floor2FlatComboBox.ItemImageKeyArray = new string[0];
            this.floor2FlatComboBox.ItemWidth = 60;
            this.floor2FlatComboBox.Name = "floor2FlatComboBox";
            this.floor2FlatComboBox.DropDownSelected += new EventHandler( this.Floor2FlatComboBox_DropDownSelected );
            this.floor2FlatComboBox.SelectedChanged += new EventHandler( this.FloorFlatComboBox_SelectedChanged );
            //
            // floor1FlatComboBox
            //
            resources.ApplyResources( this.floor1FlatComboBox, "floor1FlatComboBox" );
            this.floor1FlatComboBox.ItemImageKeyArray = new string[0];
            this.floor1FlatComboBox.ItemWidth = 60;
            this.floor1FlatComboBox.Name = "floor1FlatComboBox";
            this.floor1FlatComboBox.SelectedChanged += new EventHandler( this.FloorFlatComboBox_SelectedChanged );
            //
            // detailButton
            //
            resources.ApplyResources( this.detailButton, "detailButton" );
            this.detailButton.DropDownButton = true;
            this.detailButton.FlatStyle = false;
            this.detailButton.Name = "detailButton";
            this.detailButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.detailButton.ButtonClick += new EventHandler( this.DetailButton_ButtonClick );
            //
            // viewportBarButton
            //
            resources.ApplyResources( this.viewportBarButton, "viewportBarButton" );
            this.viewportBarButton.FlatStyle = false;
            this.viewportBarButton.Name = "viewportBarButton";
            this.viewportBarButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.viewportBarButton.ButtonClick += new EventHandler( this.ViewportBarButton_ButtonClick );
            //
            // ViewportClipSetHeightPanel
            //
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add( this.viewportBarButton );
            this.Controls.Add( this.detailButton );
            this.Controls.Add( this.height2TextBox );
            this.Controls.Add( this.height1TextBox );
            this.Controls.Add( this.floor2FlatComboBox );
            this.Controls.Add( this.floor1FlatComboBox );
            this.Name = "ViewportClipSetHeightPanel";
            this.ResumeLayout( false );
        }
        #endregion

        #region イベント
        /// <summary>
        /// パラメータが変更された時に起こるイベントです。
        /// </summary>
        public event EventHandler ParamChanged;
        /// <summary>
        /// パラメータが変更された時に起こるイベントです。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        protected void raise_ParamChanged( object sender, EventArgs e )
        {
            // The null-conditional call makes raising an event with no subscribers a no-op; the
            // other raisers below follow the same pattern.
            ParamChanged?.Invoke( sender, e );
        }
        /// <summary>
        /// 詳細のパラメータが変更された時に起こるイベントです。
        /// </summary>
        public event EventHandler ParamDetailChanged;
        /// <summary>
        /// 詳細のパラメータが変更された時に起こるイベントです。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        protected void raise_ParamDetailChanged( object sender, EventArgs e )
        {
            ParamDetailChanged?.Invoke( sender, e );
        }
        /// <summary>
        /// パラメータテキストが変更された時に起きるイベントです。
        /// </summary>
        public event EventHandler ParamTextChanged;
        /// <summary>
        /// パラメータテキストが変更された時に起きるイベントです。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        protected void raise_ParamTextChanged( object sender, EventArgs e )
        {
            ParamTextChanged?.Invoke( sender, e );
        }
        /// <summary>
        /// 詳細のパラメータテキストが変更された時に起きるイベントです。
        /// </summary>
        public event EventHandler ParamTextDetailChanged;
        /// <summary>
        /// 詳細のパラメータテキストが変更された時に起きるイベントです。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        protected void raise_ParamTextDetailChanged( object sender, EventArgs e )
        {
            ParamTextDetailChanged?.Invoke( sender, e );
        }
        /// <summary>
        /// 全般ボタンを押した時に起きるイベントです。
        /// </summary>
        public event EventHandler ViewportBarButtonClick;
        /// <summary>
        /// 全般ボタンを押した時に起きるイベントです。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        protected void raise_ViewportBarButtonClick( object sender, EventArgs e )
        {
            ViewportBarButtonClick?.Invoke( sender, e );
        }
        #endregion

        #region プロパティ
        /// <summary>床名1を取得または設定します。</summary>
        public string FloorName1
        {
            get
            {
                try
                {
                    // Returns the name shown on the combo button rather than looking it up by
                    // index.
                    return this.floor1FlatComboBox.GetButtonText();
                }
                finally
                {
                    GC.KeepAlive( this );
                }
            }
            set
            {
                // An unknown or null name gives an index of -1 and leaves the current selection as
                // it was.
                int index = this.floor1FlatComboBox.Items.IndexOf( value );

                if( index >= 0 )
                {
                    this.floor1FlatComboBox.Selected = index;
                }
                GC.KeepAlive( this );
            }
        }
        /// <summary>床名2を取得または設定します。</summary>
        public string FloorName2
        {
            get
            {
                try
                {
                    return this.floor2FlatComboBox.GetButtonText();
                }
                finally
                {
                    GC.KeepAlive( this );
                }
            }
            set
            {
                int index = this.floor2FlatComboBox.Items.IndexOf( value );

                if( index >= 0 )
                {
                    this.floor2FlatComboBox.Selected = index;
                }
                GC.KeepAlive( this );
            }
        }
        /// <summary>高さ1を取得します。</summary>
        public double Height1
        {
            // Reads the same text box as HeightValue1 but offers no setter.
            get
            {
                try
                {
                    return this.height1TextBox.ValueDouble;
                }
                finally
                {
                    GC.KeepAlive( this );
                }
            }
        }
        /// <summary>高さ2を取得します。</summary>
        public double Height2
        {
            get
            {
                try
                {
                    return this.height2TextBox.ValueDouble;
                }
                finally
                {
                    GC.KeepAlive( this );
                }
            }
        }
        /// <summary>高さ値1を取得または設定します。</summary>
        public double HeightValue1
        {
            get
            {
                try
                {
                    return this.height1TextBox.ValueDouble;
                }
                finally
                {
                    GC.KeepAlive( this );
                }
            }
            set
            {
                this.height1TextBox.ValueDouble = value;
                GC.KeepAlive( this );
            }
        }
        /// <summary>高さ値2を取得または設定します。</summary>
        public double HeightValue2
        {
            get
            {
                try
                {
                    return this.height2TextBox.ValueDouble;
                }
                finally
                {
                    GC.KeepAlive( this );
                }
            }
            set
            {
                this.height2TextBox.ValueDouble = value;
                GC.KeepAlive( this );
            }
        }
        /// <summary>選択されている床1を取得または設定します。</summary>
        public int SelectedFloor1
        {
            get
            {
                try
                {
                    return this.floor1FlatComboBox.Selected;
                }
                finally
                {
                    GC.KeepAlive( this );
                }
            }
            set
            {
                this.floor1FlatComboBox.Selected = value;
                GC.KeepAlive( this );
            }
        }
        /// <summary>選択されている床2を取得または設定します。</summary>
        public int SelectedFloor2
        {
            get
            {
                try
                {
                    return this.floor2FlatComboBox.Selected;
                }
                finally
                {
                    GC.KeepAlive( this );
                }
            }
            set
            {
                this.floor2FlatComboBox.Selected = value;
                GC.KeepAlive( this );
            }
        }
        /// <summary>床高さの設定を取得します。</summary>
        public ValleLia.Tools.FloorHeightSetting FloorSetting
        {
            get
            {
                // Null until Initialize has been called.
                return this.floorSetting;
            }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// 初期化します。
        /// </summary>
        /// <param name="floorSetting">床高さの設定</param>
        /// <param name="documentSettings">ドキュメントの設定プロバイダ</param>
        public void Initialize( ValleLia.Tools.FloorHeightSetting floorSetting, SettingsProvider documentSettings )
        {
            // skipEvent stays true while the lists fill, so no selection change reaches the
            // handlers during setup.
            this.skipEvent = true;
            this.floorSetting = floorSetting;
            this.documentSettings = documentSettings;
            // Both boxes get the same names in the same order, so one index means the same floor
            // in either box; AddRange appends, so a second call would list each name twice.
            this.floor1FlatComboBox.Items.AddRange( floorSetting.GetNamesArray() );
            this.floor2FlatComboBox.Items.AddRange( floorSetting.GetNamesArray() );
            this.skipEvent = false;
        }

        /// <summary>
        /// 高さ、床名、床番号を設定します。
        /// </summary>
        /// <param name="floorName1">床名1</param>
        /// <param name="floorName2">床名2</param>
        /// <param name="height1">足元からの高さ</param>
        /// <param name="height2">足元からの高さ</param>
        public void SetHeight(
            string floorName1, string floorName2,
            double height1, double height2
        )
        {
            // Without a floor setting there are no names to choose from, so the call is ignored.
            if( this.floorSetting != null )
            {
                this.skipEvent = true;

                // An empty or null name falls back to the current floor, and so does a name
                // missing from the list; if the current floor is missing too, the index stays -1.
                // For example, with items "1F","2F" and current floor "2F", an empty floorName1
                // selects index 1.
                if( string.IsNullOrEmpty( floorName1 ) )
                {
                    floorName1 = this.floorSetting.CurrentFloorName;
                }
                int floorNumber1 = this.floor1FlatComboBox.Items.IndexOf( floorName1 );

                if( floorNumber1 < 0 )
                {
                    floorNumber1 = this.floor1FlatComboBox.Items.IndexOf( this.floorSetting.CurrentFloorName );
                }
                if( string.IsNullOrEmpty( floorName2 ) )
                {
                    floorName2 = this.floorSetting.CurrentFloorName;
                }
                int floorNumber2 = this.floor1FlatComboBox.Items.IndexOf( floorName2 );

                if( floorNumber2 < 0 )
                {
                    floorNumber2 = this.floor1FlatComboBox.Items.IndexOf( this.floorSetting.CurrentFloorName );
                }
                this.floor1FlatComboBox.Selected = floorNumber1;
                this.floor2FlatComboBox.Selected = floorNumber2;
                // Heights are rounded to two decimals before display, e.g. 3.14159 becomes 3.14.
                this.height1TextBox.ValueDouble = Calc.Round( height1, 2 );
                this.height2TextBox.ValueDouble = Calc.Round( height2, 2 );
                // The backups are taken from the boxes after rounding, so the next edit-end
                // compares against exactly what is shown and does not raise ParamChanged for the
                // rounding alone.
                this.bakHeight1 = this.height1TextBox.ValueDouble;
                this.bakHeight2 = this.height2TextBox.ValueDouble;
                this.skipEvent = false;
            }
        }
        /// <summary>
        /// 詳細を設定します。
        /// </summary>
        /// <param name="box">箱領域</param>
        public void SetDetail( Box box )
        {
            // skipEvent stays true while the open drop-down is reseeded, so any change event it
            // raises is ignored by DropDownValueChanged and DropDownValueEditEnd.
            this.skipEvent = true;
            this.ClipWidth = Calc.Round( box.Width, 2 );
            this.ClipHeight = Calc.Round( box.Height, 2 );
            this.ClipDepth = Calc.Round( box.Depth, 2 );
            // The base point is the box centre, rounded to two places like the sizes.
            this.ClipBasePoint = box.Center;
            this.ClipBasePoint.Round( 2 );
            // An open drop-down is updated so it shows the same box as the panel's public fields.
            if( this.detailDropDown != null )
            {
                this.detailDropDown.ClipWidth = this.ClipWidth;
                this.detailDropDown.ClipHeight = this.ClipHeight;
                this.detailDropDown.ClipDepth = this.ClipDepth;
                this.detailDropDown.ClipBasePoint = this.ClipBasePoint;
            }
            this.skipEvent = false;
        }
        /// <summary>
        /// パラメータを取得します。
        /// </summary>
        public virtual void AcquireParameters()
        {
            this.skipEvent = true;
            double height1;
            double height2;

            // Stored heights are read back with 0 as the fallback; unlike UpdateParameters this
            // does not check editMode.
            height1 = Parameters.GetDouble( "Cmd.Drawing.ViewportClipSetPanel.HeightValue1", 0 );
            this.height1TextBox.ValueDouble = height1;
            height2 = Parameters.GetDouble( "Cmd.Drawing.ViewportClipSetPanel.HeightValue2", 0 );
            this.height2TextBox.ValueDouble = height2;
            // The loaded values become the backups, so they count as already committed.
            this.bakHeight1 = this.height1TextBox.ValueDouble;
            this.bakHeight2 = this.height2TextBox.ValueDouble;
            this.skipEvent = false;
        }
        /// <summary>
        /// パラメータを更新します。
        /// </summary>
        public virtual void UpdateParameters()
        {
            // Writes to the same keys AcquireParameters reads, only outside edit mode.
            if( !this.editMode )
            {
                Parameters.set_Double( "Cmd.Drawing.ViewportClipSetPanel.HeightValue1", this.height1TextBox.ValueDouble );
                Parameters.set_Double( "Cmd.Drawing.ViewportClipSetPanel.HeightValue2", this.height2TextBox.ValueDouble );
                GC.KeepAlive( this );
            }
        }

        /// <summary>
        /// 基準床を取得します。
        /// </summary>
        /// <param name="baseFloor">基準床</param>
        public virtual void AcquireBaseFloor( string baseFloor )
        {
            if( !this.editMode )
            {
                // Goes through the FloorName1 setter, so a name not in the list leaves floor 1
                // unchanged.
                this.FloorName1 = baseFloor;
            }
        }
        /// <summary>基準床を更新します。</summary>
        public virtual void UpdateBaseFloor( ref string baseFloor )
        {
            if( !this.editMode )
            {
                // In edit mode the caller's ref value is left as it was.
                baseFloor = this.FloorName1;
            }
        }
        /// <summary>
        /// エンターキーのフォーカスの移動を設定します。
        /// </summary>
        /// <param name="list">コントロールグループリスト</param>
        public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
        {
            // Both height boxes join group 0, height 1 before height 2; the floor boxes are not
            // added.
            list.Add( this.height1TextBox, 0 );
            list.Add( this.height2TextBox, 0 );
            GC.KeepAlive( this );
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// ドロップダウンの値編集で起きるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void DropDownValueEditEnd( object sender, EventArgs e )
        {
            // A finished edit in the drop-down copies all four values into the public fields and
            // then raises ParamDetailChanged, the detail counterpart of ParamChanged.
            if( !this.skipEvent )
            {
                if( this.detailDropDown != null )
                {
                    this.ClipWidth = this.detailDropDown.ClipWidth;
                    this.ClipHeight = this.detailDropDown.ClipHeight;
                    this.ClipDepth = this.detailDropDown.ClipDepth;
                    this.ClipBasePoint = this.detailDropDown.ClipBasePoint;
                    raise_ParamDetailChanged( this, e );
                }
            }
        }
        /// <summary>
        /// ドロップダウンの値変更で起きるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void DropDownValueChanged( object sender, EventArgs e )
        {
            // Live changes in the drop-down copy the same values but raise ParamTextDetailChanged,
            // mirroring how the height boxes split text changes from finished edits.
            if( !this.skipEvent )
            {
                if( this.detailDropDown != null )
                {
                    this.ClipWidth = this.detailDropDown.ClipWidth;
                    this.ClipHeight = this.detailDropDown.ClipHeight;
                    this.ClipDepth = this.detailDropDown.ClipDepth;
                    this.ClipBasePoint = this.detailDropDown.ClipBasePoint;
                    raise_ParamTextDetailChanged( this, e );
                }
            }
        }
        /// <summary>
        /// ドロップダウンが閉じた時に起きるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void DropDownClosed( object sender, EventArgs e )
        {
            // The last values from the drop-down are kept before the reference is cleared, so
            // later SetDetail calls no longer touch it.
            ViewportClipSetHeightDetailDropDown dropDown = this.detailDropDown;

            if( dropDown != null )
            {
                this.ClipWidth = dropDown.ClipWidth;
                this.ClipHeight = dropDown.ClipHeight;
                this.ClipDepth = dropDown.ClipDepth;
                this.ClipBasePoint = dropDown.ClipBasePoint;
                this.detailDropDown = null;
            }
        }
        /// <summary>
        /// 詳細を押した時に起きるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void DetailButton_ButtonClick( object sender, EventArgs e )
        {
            // Pending height edits are committed before the drop-down opens: with bakHeight1 1.5
            // and the box showing 2.0, bakHeight1 becomes 2.0 and ParamChanged is raised once for
            // both heights together.
            if( this.height1TextBox.ValueDouble != this.bakHeight1
             || this.height2TextBox.ValueDouble != this.bakHeight2
            )
            {
                this.bakHeight1 = this.height1TextBox.ValueDouble;
                this.bakHeight2 = this.height2TextBox.ValueDouble;
                raise_ParamChanged( this, null );
            }
            // A new drop-down is made on every click and seeded from the public fields before its
            // handlers are attached, so seeding cannot fire DropDownValueChanged or
            // DropDownValueEditEnd.
            ViewportClipSetHeightDetailDropDown dropDown = new ViewportClipSetHeightDetailDropDown();

            this.detailDropDown = dropDown;
            dropDown.ClipWidth = this.ClipWidth;
            dropDown.ClipHeight = this.ClipHeight;
            dropDown.ClipDepth = this.ClipDepth;
            dropDown.ClipBasePoint = this.ClipBasePoint;
            dropDown.ValueEditEnd += this.DropDownValueEditEnd;
            dropDown.ValueChanged += this.DropDownValueChanged;
            Size dropDownSize = dropDown.Size;
            Rectangle buttonBounds = this.detailButton.Bounds;
            // The button bounds are converted to screen coordinates, because the drop-down is
            // placed in screen space next to the button with its own preferred size.
            Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.
                GetDropDownBounds( this.RectangleToScreen( buttonBounds ), dropDownSize, true );

            dropDown.Bounds = dropDownBounds;
            dropDown.Show( this );
        }
        /// <summary>
        /// 高さ1値が変更された時に起こるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void Height1TextBox_ValueChanged( object sender, EventArgs e )
        {
            // Every text change is forwarded as a text event, even if the number is not final;
            // committing is left to ValueEditEnd.
            if( !this.skipEvent )
            {
                raise_ParamTextChanged( this, null );
            }
        }
        /// <summary>
        /// 高さ1値編集終了て起こるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void Height1TextBox_ValueEditEnd( object sender, EventArgs e )
        {
            if( !this.skipEvent )
            {
                // ParamChanged is raised only when the value differs from the last committed one:
                // ending an edit on 2.5 with bakHeight1 at 2.5 raises nothing, and on 3.0 it
                // updates the backup and raises once.
                if( this.height1TextBox.ValueDouble != this.bakHeight1 )
                {
                    this.bakHeight1 = this.height1TextBox.ValueDouble;
                    raise_ParamChanged( this, null );
                }
            }
        }
        /// <summary>
        /// 高さ2値が変更された時に起こるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void Height2TextBox_ValueChanged( object sender, EventArgs e )
        {
            if( !this.skipEvent )
            {
                raise_ParamTextChanged( this, null );
            }
        }
        /// <summary>
        /// 高さ2値編集終了て起こるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void Height2TextBox_ValueEditEnd( object sender, EventArgs e )
        {
            if( !this.skipEvent )
            {
                // Same commit rule as height 1, using bakHeight2.
                if( this.height2TextBox.ValueDouble != this.bakHeight2 )
                {
                    this.bakHeight2 = this.height2TextBox.ValueDouble;
                    raise_ParamChanged( this, null );
                }
            }
        }
        /// <summary>
        /// 床コンボボックスの選択が変更された時に起こるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void FloorFlatComboBox_SelectedChanged( object sender, EventArgs e )
        {
            if( !this.skipEvent )
            {
                // Outside edit mode, picking floor 1 moves floor 2 to the name GetFloorName
                // returns for FloorName1 and the stored OffsetFloor2, which is 0 when never set,
                // so the two floors keep their last chosen relation.
                if( !this.editMode && sender == this.floor1FlatComboBox )
                {
                    this.floor2FlatComboBox.SelectedText = this.floorSetting.
                        GetFloorName( this.FloorName1, Parameters.GetInt32( "Cmd.Drawing.ViewportClipSetPanel.OffsetFloor2", 0 ) );
                }
                // Raised for a change in either combo box, after floor 2 has been moved.
                raise_ParamChanged( this, null );
            }
        }
        /// <summary>
        /// 床2コンボボックスのドロップダウンが選択された時に起こるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void Floor2FlatComboBox_DropDownSelected( object sender, EventArgs e )
        {
            // When the user picks floor 2 from its list, its offset from floor 1 is stored;
            // FloorFlatComboBox_SelectedChanged reads this value to place floor 2 the next time
            // floor 1 changes.
            if( !this.editMode )
            {
                Parameters.set_Int32( "Cmd.Drawing.ViewportClipSetPanel.OffsetFloor2", this.floorSetting.GetOffset( this.FloorName1, this.FloorName2 ) );
            }
            GC.KeepAlive( this );
        }
        /// <summary>
        /// 全般ボタンが押された時に起こるイベントを処理します。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void ViewportBarButton_ButtonClick( object sender, EventArgs e )
        {
            // The click is forwarded with the panel as sender, not the button.
            raise_ViewportBarButtonClick( this, null );
        }
        #endregion
    }
}
