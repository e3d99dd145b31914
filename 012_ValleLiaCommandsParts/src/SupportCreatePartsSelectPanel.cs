/*
 * A WinForms user control lets the user pick a support part from an icon list and edit its
 * parameters, and it keeps the choices in the shared SupportCommandArg. The constructor builds the
 * part icon list and places the width, material and detail sub-panels inside nested split
 * containers. SetSupportPartsGroup chooses between a bare list view and class tabs. Each tab
 * change sets arg.AntiseismicClass and rebuilds the list through SetPartsList, which then
 * reselects arg.Key. Selecting an item writes its key to arg and calls AcquireParameters to reload
 * every sub-panel, and UpdateParameters writes the panel values back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Shading;
using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 設備パーツ下部パネル（パーツ部）
	/// </summary>
	public class SupportCreatePartsSelectPanel : UserControl
	{

		#region Controls

		private Forms.Controls.SplitContainer partsSplitContainer;
        private Forms.Controls.SplitContainer wholeSplitContainer;
        private Forms.Controls.SplitContainer partsAllSplitContainer;
		private Forms.Controls.ValueBox placeValueBox;
		private Forms.Controls.ValueBox classValueBox;
		private System.Windows.Forms.PictureBox partsPictureBox;
        private System.Windows.Forms.TabControl classTabControl;
		/// <summary>
		/// There is only one list view instance, and it is moved into whichever container or tab
		/// page is currently active.
		/// </summary>
		private Forms.Controls.NormalListView supportPartsListView;
		private System.Windows.Forms.TabPage SAListTabPage;
		private System.Windows.Forms.TabPage AListTabPage;
		private System.Windows.Forms.TabPage BListTabPage;
		private Forms.Controls.SplitContainer partsParameterSplitContainer;
		private Forms.Controls.SplitContainer parameterDetailSplitContainer;
        private System.ComponentModel.Container components = null;

        #endregion

		#region Fields

		/// <summary>
		/// 引数
		/// </summary>
		private SupportCommandArg arg;

		/// <summary>
		/// 幅パネル
		/// </summary>
		private SupportCreateWidthPanel supportCreateWidthPanel;

		/// <summary>
		/// 材料パラメータパネル
		/// </summary>
		private SupportCreatePartsMaterialParameterPanel materialParameterPanel;

		/// <summary>
		/// 詳細パラメータパネル
		/// </summary>
		private SupportCreatePartsDetailParameterPanel detailParameterPanel;

		#endregion

        #region Events

        /// <summary>
        /// サポートパーツ作成部品パネルダブルクリック時
        /// </summary>
        public event EventHandler SupportCreatePartsSelectPanelDoubleClick;

        #endregion

        #region 初期化

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="arg">引数</param>
        public SupportCreatePartsSelectPanel( SupportCommandArg arg )
		{
            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont( this );

            this.arg = arg;

			// The icons are 64×64, which matches the list view TileSize, and each icon is keyed by
			// the part key. Because SetPartsList passes that key as the image key,
			// SelectedPartsType and the Leave handler can match items against arg.Key.
			Size RackListImageSize = new Size( 64, 64 );
			ImageList RackListImage = ValleLia.Application.Images.CreateOtherList( RackListImageSize );
			foreach( SupportPartsItem spi in this.arg.SupportPartsItems )
			{
				// Only parts that have an icon resource are added to the image list; other parts
				// still get list items, but with no image.
				if( ValleLia.Application.OtherImages[ "Cmd.Parts.SupportParts." + spi.Key ] != null )
				{
					RackListImage.Images.Add( spi.Key, ValleLia.Application.Images.GetOther( "Cmd.Parts.SupportParts." + spi.Key ) );
				}
			}
			supportPartsListView.LargeImageList = RackListImage;

			// ClassSelect_ValueChangd compares these display strings literally, so renaming any of
			// them means changing that handler as well.
			classValueBox.Items.Add( "S" );
			classValueBox.Items.Add( "A・B" );
			classValueBox.SelectedIndex = 0;

			placeValueBox.Items.Add( "上層階、屋上、塔屋" );
			placeValueBox.Items.Add( "中間階" );
			placeValueBox.Items.Add( "地階、1階" );
			placeValueBox.SelectedIndex = 0;

			supportCreateWidthPanel = new SupportCreateWidthPanel( this.arg,true );
			{
				supportCreateWidthPanel.ClientSize = this.partsParameterSplitContainer.Panel1.ClientSize;
				supportCreateWidthPanel.Dock = DockStyle.Fill;
				partsParameterSplitContainer.Panel1.Controls.Add( supportCreateWidthPanel );
			}

			materialParameterPanel = new SupportCreatePartsMaterialParameterPanel( this.arg );
			{
				materialParameterPanel.ClientSize = this.parameterDetailSplitContainer.Panel1.ClientSize;
				// The material panel is anchored rather than filled, because AcquireParameters
				// sets the splitter distance from this panel's height.
				materialParameterPanel.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
				parameterDetailSplitContainer.Panel1.Controls.Add( materialParameterPanel );
			}

			detailParameterPanel = new SupportCreatePartsDetailParameterPanel( this.arg );
			{
				detailParameterPanel.ClientSize = this.parameterDetailSplitContainer.Panel2.ClientSize;
				detailParameterPanel.Dock = DockStyle.Fill;
				parameterDetailSplitContainer.Panel2.Controls.Add( detailParameterPanel );
			}

		}

		/// <summary>
		/// 使用中のリソースを解放する
		/// </summary>
		/// <param name="disposing">マネージリソースを解放する場合は true</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// コントロールを初期化する
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SupportCreatePartsSelectPanel ) );
			this.wholeSplitContainer = new Forms.Controls.SplitContainer();
			this.placeValueBox = new Forms.Controls.ValueBox();
			this.classValueBox = new Forms.Controls.ValueBox();
			this.partsAllSplitContainer = new Forms.Controls.SplitContainer();
			this.partsSplitContainer = new Forms.Controls.SplitContainer();
			this.classTabControl = new System.Windows.Forms.TabControl();
			this.SAListTabPage = new System.Windows.Forms.TabPage();
			this.supportPartsListView = new Forms.Controls.NormalListView();
			this.AListTabPage = new System.Windows.Forms.TabPage();
			this.BListTabPage = new System.Windows.Forms.TabPage();
			this.partsParameterSplitContainer = new Forms.Controls.SplitContainer();
			this.parameterDetailSplitContainer = new Forms.Controls.SplitContainer();
			this.partsPictureBox = new System.Windows.Forms.PictureBox();
			( ( System.ComponentModel.ISupportInitialize )( this.wholeSplitContainer ) ).BeginInit();
			this.wholeSplitContainer.Panel1.SuspendLayout();
			this.wholeSplitContainer.Panel2.SuspendLayout();
			this.wholeSplitContainer.SuspendLayout();
			( ( System.ComponentModel.ISupportInitialize )( this.partsAllSplitContainer ) ).BeginInit();
			this.partsAllSplitContainer.Panel1.SuspendLayout();
			this.partsAllSplitContainer.Panel2.SuspendLayout();
			this.partsAllSplitContainer.SuspendLayout();
			( ( System.ComponentModel.ISupportInitialize )( this.partsSplitContainer ) ).BeginInit();
			this.partsSplitContainer.Panel1.SuspendLayout();
			this.partsSplitContainer.Panel2.SuspendLayout();
			this.partsSplitContainer.SuspendLayout();
			this.classTabControl.SuspendLayout();
			this.SAListTabPage.SuspendLayout();
			( ( System.ComponentModel.ISupportInitialize )( this.partsParameterSplitContainer ) ).BeginInit();
			this.partsParameterSplitContainer.Panel2.SuspendLayout();
			this.partsParameterSplitContainer.SuspendLayout();
			( ( System.ComponentModel.ISupportInitialize )( this.parameterDetailSplitContainer ) ).BeginInit();
			this.parameterDetailSplitContainer.SuspendLayout();
			( ( System.ComponentModel.ISupportInitialize )( this.partsPictureBox ) ).BeginInit();
			this.SuspendLayout();
			// 
			// wholeSplitContainer
			// 
			resources.ApplyResources( this.wholeSplitContainer, "wholeSplitContainer" );
			this.wholeSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.wholeSplitContainer.Name = "wholeSplitContainer";
			// 
			// wholeSplitContainer.Panel1
			// 
			resources.ApplyResources( this.wholeSplitContainer.Panel1, "wholeSplitContainer.Panel1" );
			this.wholeSplitContainer.Panel1.Controls.Add( this.placeValueBox );
			this.wholeSplitContainer.Panel1.Controls.Add( this.classValueBox );
			// 
			// wholeSplitContainer.Panel2
			// 
			resources.ApplyResources( this.wholeSplitContainer.Panel2, "wholeSplitContainer.Panel2" );
			this.wholeSplitContainer.Panel2.Controls.Add( this.partsAllSplitContainer );
			// 
			// placeValueBox
			// 
			resources.ApplyResources( this.placeValueBox, "placeValueBox" );
			this.placeValueBox.Name = "placeValueBox";
			this.placeValueBox.Style = Forms.Controls.ValueBoxStyle.DropDownList;
			this.placeValueBox.ValueChanged += new System.EventHandler( this.ClassSelect_ValueChangd );
			// 
			// classValueBox
			// 
			resources.ApplyResources( this.classValueBox, "classValueBox" );
			this.classValueBox.Name = "classValueBox";
			this.classValueBox.Style = Forms.Controls.ValueBoxStyle.DropDownList;
			this.classValueBox.ValueChanged += new System.EventHandler( this.ClassSelect_ValueChangd );
			// 
			// partsAllSplitContainer
			// 
			resources.ApplyResources( this.partsAllSplitContainer, "partsAllSplitContainer" );
			this.partsAllSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.partsAllSplitContainer.Name = "partsAllSplitContainer";
			// 
			// partsAllSplitContainer.Panel1
			// 
			resources.ApplyResources( this.partsAllSplitContainer.Panel1, "partsAllSplitContainer.Panel1" );
			this.partsAllSplitContainer.Panel1.Controls.Add( this.partsSplitContainer );
			// 
			// partsAllSplitContainer.Panel2
			// 
			resources.ApplyResources( this.partsAllSplitContainer.Panel2, "partsAllSplitContainer.Panel2" );
			this.partsAllSplitContainer.Panel2.Controls.Add( this.partsPictureBox );
			// 
			// partsSplitContainer
			// 
			resources.ApplyResources( this.partsSplitContainer, "partsSplitContainer" );
			this.partsSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.partsSplitContainer.Name = "partsSplitContainer";
			// 
			// partsSplitContainer.Panel1
			// 
			resources.ApplyResources( this.partsSplitContainer.Panel1, "partsSplitContainer.Panel1" );
			this.partsSplitContainer.Panel1.Controls.Add( this.classTabControl );
			// 
			// partsSplitContainer.Panel2
			// 
			resources.ApplyResources( this.partsSplitContainer.Panel2, "partsSplitContainer.Panel2" );
			this.partsSplitContainer.Panel2.Controls.Add( this.partsParameterSplitContainer );
			// 
			// classTabControl
			// 
			resources.ApplyResources( this.classTabControl, "classTabControl" );
			this.classTabControl.Controls.Add( this.SAListTabPage );
			this.classTabControl.Controls.Add( this.AListTabPage );
			this.classTabControl.Controls.Add( this.BListTabPage );
			this.classTabControl.Name = "classTabControl";
			this.classTabControl.SelectedIndex = 0;
			this.classTabControl.SelectedIndexChanged += new System.EventHandler( this.ClassTabControl_SelectedIndexChanged );
			// 
			// SAListTabPage
			// 
			resources.ApplyResources( this.SAListTabPage, "SAListTabPage" );
			this.SAListTabPage.Controls.Add( this.supportPartsListView );
			this.SAListTabPage.Name = "SAListTabPage";
			this.SAListTabPage.UseVisualStyleBackColor = true;
			// 
			// supportPartsListView
			// 
			resources.ApplyResources( this.supportPartsListView, "supportPartsListView" );
			this.supportPartsListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.supportPartsListView.HideSelection = false;
			this.supportPartsListView.MultiSelect = false;
			this.supportPartsListView.Name = "supportPartsListView";
			this.supportPartsListView.TileSize = new System.Drawing.Size( 64, 64 );
			this.supportPartsListView.UseCompatibleStateImageBehavior = false;
			this.supportPartsListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler( this.SupportPartsListView_ItemSelectionChanged );
			this.supportPartsListView.DoubleClick += new System.EventHandler( this.SupportPartsListView_DoubleClick );
			this.supportPartsListView.Enter += new System.EventHandler( this.SupportPartsListView_Enter );
			this.supportPartsListView.Leave += new System.EventHandler( this.SupportPartsListView_Leave );
			// 
			// AListTabPage
			// 
			resources.ApplyResources( this.AListTabPage, "AListTabPage" );
			this.AListTabPage.Name = "AListTabPage";
			this.AListTabPage.UseVisualStyleBackColor = true;
			// 
			// BListTabPage
			// 
			resources.ApplyResources( this.BListTabPage, "BListTabPage" );
			this.BListTabPage.Name = "BListTabPage";
			this.BListTabPage.UseVisualStyleBackColor = true;
			// 
			// partsParameterSplitContainer
			// 
			resources.ApplyResources( this.partsParameterSplitContainer, "partsParameterSplitContainer" );
			this.partsParameterSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.partsParameterSplitContainer.Name = "partsParameterSplitContainer";
			// 
			// partsParameterSplitContainer.Panel1
			// 
			resources.ApplyResources( this.partsParameterSplitContainer.Panel1, "partsParameterSplitContainer.Panel1" );
			// 
			// partsParameterSplitContainer.Panel2
			// 
			resources.ApplyResources( this.partsParameterSplitContainer.Panel2, "partsParameterSplitContainer.Panel2" );
			this.partsParameterSplitContainer.Panel2.Controls.Add( this.parameterDetailSplitContainer );
			// 
			// parameterDetailSplitContainer
			// 
			resources.ApplyResources( this.parameterDetailSplitContainer, "parameterDetailSplitContainer" );
			this.parameterDetailSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.parameterDetailSplitContainer.Name = "parameterDetailSplitContainer";
			// 
			// parameterDetailSplitContainer.Panel1
			// 
			resources.ApplyResources( this.parameterDetailSplitContainer.Panel1, "parameterDetailSplitContainer.Panel1" );
			// 
			// parameterDetailSplitContainer.Panel2
			// 
			resources.ApplyResources( this.parameterDetailSplitContainer.Panel2, "parameterDetailSplitContainer.Panel2" );
			// 
			// partsPictureBox
			// 
			resources.ApplyResources( this.partsPictureBox, "partsPictureBox" );
			this.partsPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.partsPictureBox.Name = "partsPictureBox";
			this.partsPictureBox.TabStop = false;
			// 
			// SupportCreatePartsSelectPanel
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add( this.wholeSplitContainer );
			this.Name = "SupportCreatePartsSelectPanel";
			this.wholeSplitContainer.Panel1.ResumeLayout( false );
			this.wholeSplitContainer.Panel2.ResumeLayout( false );
			( ( System.ComponentModel.ISupportInitialize )( this.wholeSplitContainer ) ).EndInit();
			this.wholeSplitContainer.ResumeLayout( false );
			this.partsAllSplitContainer.Panel1.ResumeLayout( false );
			this.partsAllSplitContainer.Panel2.ResumeLayout( false );
			( ( System.ComponentModel.ISupportInitialize )( this.partsAllSplitContainer ) ).EndInit();
			this.partsAllSplitContainer.ResumeLayout( false );
			this.partsSplitContainer.Panel1.ResumeLayout( false );
			this.partsSplitContainer.Panel2.ResumeLayout( false );
			( ( System.ComponentModel.ISupportInitialize )( this.partsSplitContainer ) ).EndInit();
			this.partsSplitContainer.ResumeLayout( false );
			this.classTabControl.ResumeLayout( false );
			this.SAListTabPage.ResumeLayout( false );
			this.partsParameterSplitContainer.Panel2.ResumeLayout( false );
			( ( System.ComponentModel.ISupportInitialize )( this.partsParameterSplitContainer ) ).EndInit();
			this.partsParameterSplitContainer.ResumeLayout( false );
			( ( System.ComponentModel.ISupportInitialize )( this.parameterDetailSplitContainer ) ).EndInit();
			this.parameterDetailSplitContainer.ResumeLayout( false );
			( ( System.ComponentModel.ISupportInitialize )( this.partsPictureBox ) ).EndInit();
			this.ResumeLayout( false );
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 部材種類名を設定する
		/// </summary>
		public string SelectedPartsType
		{
			// This is setter-only. It selects the first item whose ImageKey equals value and falls
			// back to item 0 if there is no match. Either selection raises ItemSelectionChanged,
			// which rewrites arg.Key. For example, if the current tab filtered out the part in
			// arg.Key, arg.Key becomes the key of the first listed part. An empty list is left
			// untouched.
			set
			{
				if( supportPartsListView.Items.Count <= 0 )
				{
					return;
				}

				bool found = false;
				foreach( ListViewItem p in supportPartsListView.Items )
				{
					if( p.ImageKey == value )
					{
						p.Selected = true;
						found = true;
						break;
					}
				}
				if( !found )
				{
					supportPartsListView.Items[ 0 ].Selected = true;
				}
				// If the list view was not already focused, focusing it raises Enter, which clears
				// the highlight colours painted by Leave.
				supportPartsListView.Focus();
			}
		}

		/// <summary>
		/// パーツスプリットコンテナ・スプリッタ距離
		/// </summary>
		public int PartsSplitContainerSplitterDistance
		{
			get
			{
				return partsSplitContainer.SplitterDistance;
			}
			set
			{
				partsSplitContainer.SplitterDistance = value;
			}
		}

		#endregion

		#region PUBLIC

		/// <summary>
		/// 設定値をパラメータに反映する
		/// </summary>
		public void AcquireParameters()
		{
			// The order matters here. The material panel design is rebuilt before its height is
			// used as the splitter distance, so the distance reflects the new layout. The preview
			// image is then looked up under the current arg.Key.
			this.supportCreateWidthPanel.AcquireParameters();

			this.materialParameterPanel.InitPanelDesign( false );
			this.parameterDetailSplitContainer.SplitterDistance = this.materialParameterPanel.Height;
			this.materialParameterPanel.AcquireParameters();

			this.detailParameterPanel.InitPanelDesign();
			this.detailParameterPanel.AcquireParameters();

			this.partsPictureBox.Image = ValleLia.Application.Images.GetOtherLanguage( "Cmd.Parts.SupportParts.Parameter." + this.arg.Key );

			//サポートパーツ取得
			PartsItem pi = this.arg.GetPartsItem();
			if( pi != null )
			{
				// The width panel area is collapsed when the part does not support multiple
				// routes. A null part leaves the collapsed state as it was.
				this.partsParameterSplitContainer.Panel1Collapsed = pi.IsSupportMultiRoute() == false;
			}
		}

		/// <summary>
		/// パラメータを設定値に反映する
		/// </summary>
		public void UpdateParameters()
		{
			// This is the reverse of AcquireParameters. It only pushes panel values into arg and
			// leaves the preview image and collapse state alone.
			this.supportCreateWidthPanel.UpdateParameters();

			this.materialParameterPanel.UpdateParameters();

			this.detailParameterPanel.UpdateParameters();
		}

		#endregion

		#region イベント処理

		/// <summary>
		/// サポートパーツグループを設定する
		/// </summary>
		/// <param name="groupKey">グループキー</param>
		public void SetSupportPartsGroup( string groupKey )
        {
			// Clearing Panel1 removes whichever host was there before, either the bare list view
			// or the tab control.
			this.partsSplitContainer.Panel1.Controls.Clear();
			
			// The SH and SV groups show a bare list with no class tabs, reset the class to None,
			// and hide the class and place dropdowns.
			if( groupKey.Equals( "Support_SH" )
				|| groupKey.Equals( "Support_SV" ) )
            {
                //サポートパーツ下部パラメータ表示
                this.arg.AntiseismicClass = ValleLia.Tools.SupportSelectionAntiseismicClass.None;

				this.wholeSplitContainer.Panel1Collapsed = true;

                this.partsSplitContainer.Panel1.Controls.Add( this.supportPartsListView );

                SetPartsList( groupKey );
            }
			else
            {
				this.partsSplitContainer.Panel1.Controls.Add( this.classTabControl );

				this.classTabControl.TabPages.Clear();

				if( groupKey.Equals( "Support_AH" ) )
				{
					this.wholeSplitContainer.Panel1Collapsed = false;
					// The splitter distance is 22 logical pixels, scaled to the device DPI.
					this.wholeSplitContainer.SplitterDistance = DpiHelper.ToDevice( 22 );

					this.classTabControl.TabPages.Add( this.SAListTabPage );
					this.classTabControl.TabPages.Add( this.AListTabPage );
					this.classTabControl.TabPages.Add( this.BListTabPage );
				}
				else
				{
					this.wholeSplitContainer.Panel1Collapsed = true;

					this.classTabControl.TabPages.Add( this.SAListTabPage );
					this.classTabControl.TabPages.Add( this.AListTabPage );
				}

				foreach( TabPage i in this.classTabControl.TabPages )
				{
					i.Padding = DpiHelper.ToDevice( new Padding( 1, 3, 1, 2 ) );
					i.BackColor = SystemColors.Window;
				}

				// The stored class is mapped back to a tab index: B gives 2, A gives 1, and
				// anything else (None, AAndB) gives 0.
				int selectedIndex;
				switch( this.arg.AntiseismicClass )
				{
					case ValleLia.Tools.SupportSelectionAntiseismicClass.B:
						selectedIndex = 2;
						break;
					case ValleLia.Tools.SupportSelectionAntiseismicClass.A:
						selectedIndex = 1;
						break;
					default:
						selectedIndex = 0;
						break;
				}
				// Assigning an unchanged SelectedIndex raises no SelectedIndexChanged, so the
				// handler is called directly to rehost and rebuild the list. Passing null is fine
				// because the handler does not read its arguments.
				if( this.classTabControl.SelectedIndex == selectedIndex )
				{
					ClassTabControl_SelectedIndexChanged( null, null );
				}
				else
				{
					this.classTabControl.SelectedIndex = selectedIndex;
				}
			}
		}

		/// <summary>
		/// サポート部品一覧を作成
		/// </summary>
		/// <param name="groupKey">グループキー</param>
		private void SetPartsList( string groupKey )
		{
			this.supportPartsListView.Clear();

			foreach( SupportPartsItem spi in this.arg.SupportPartsItems )
			{
				// Parts with no support classes never appear in any group.
				if( spi.SupportClasses.Count <= 0 )
				{
					continue;
				}

				string key = spi.Key;
				string name = spi.Name;
				bool isVertical = spi.Key.Contains( "VerticalBand" ) || spi.Key.Contains( "SupportSteelVertical" );
				bool isSClass = spi.SupportClasses.Contains( ValleLia.Tools.SupportSelectionAntiseismicClass.None );
				bool isABClass = spi.SupportClasses.Contains( ValleLia.Tools.SupportSelectionAntiseismicClass.AAndB )
					|| spi.SupportClasses.Contains( ValleLia.Tools.SupportSelectionAntiseismicClass.A )
					|| spi.SupportClasses.Contains( ValleLia.Tools.SupportSelectionAntiseismicClass.B );

				// This is the orientation filter. SH and AH keep only parts that are not vertical,
				// and every other group keeps only vertical ones. For example, a key containing
				// "VerticalBand" under Support_SH is skipped.
				if( ( ( groupKey.Equals( "Support_SH" ) || groupKey.Equals( "Support_AH" ) ) && isVertical )
					|| ( !( groupKey.Equals( "Support_SH" ) || groupKey.Equals( "Support_AH" ) ) && !isVertical ) )
				{
					continue;
				}

				// A part is skipped only when it fails both class tests. Under Support_SH, a part
				// whose only class is A gives (true != false) and (false != true), so it is
				// dropped. A part with class None gives false for the first test and is kept.
				if( ( ( groupKey.Equals( "Support_SH" ) || groupKey.Equals( "Support_SV" ) ) != isSClass )
						&& ( ( groupKey.Equals( "Support_AH" ) || groupKey.Equals( "Support_AV" ) ) != isABClass ) )
                {
					continue;
                }

				// For AH only, the part must also match the selected tab. The first run of ASCII
				// letters in the tab's text is compared with each class's enum name, so this
				// depends on the tab captions containing those names.
				if ( groupKey.Equals( "Support_AH" ) )
				{
					System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex( "[A-Za-z]+" );
					bool filter = false;
					foreach( ValleLia.Tools.SupportSelectionAntiseismicClass cls in spi.SupportClasses )
					{
						System.Text.RegularExpressions.Match m = regex.Match( this.classTabControl.SelectedTab.Text );
						if( m.Success && m.ToString() == cls.ToString() )
						{
							filter = true;
							break;
						}
					}
					if( !filter )
					{
						continue;
					}
				}

				// The part key is used as both the item name and the image key, with the part name
				// as the display text.
				this.supportPartsListView.Items.Add( key, name, key );
			}

			// This reselects the part held in arg, or the first item if that part is not listed.
			this.SelectedPartsType = this.arg.Key;
		}

		/// <summary>
		/// 設備盤クラスタブを選択した時の処理
		/// </summary>
		private void ClassTabControl_SelectedIndexChanged( object sender, EventArgs e )
		{
			// This guards against SelectedIndex being -1 or past the end, both of which can happen
			// while TabPages is being cleared and refilled.
			if( this.classTabControl.TabCount > this.classTabControl.SelectedIndex
				&& this.classTabControl.SelectedIndex != -1 )
			{
				// Adding the list view to another parent's Controls detaches it from its previous
				// tab page.
				this.classTabControl.TabPages[ this.classTabControl.SelectedIndex ].Controls.Add( this.supportPartsListView );
				switch( this.classTabControl.SelectedIndex )
				{
					// Tab 0 stores AAndB, which SetSupportPartsGroup maps back to tab 0 through
					// its default case.
					case 0:
						this.arg.AntiseismicClass = ValleLia.Tools.SupportSelectionAntiseismicClass.AAndB;
						break;
					case 1:
						this.arg.AntiseismicClass = ValleLia.Tools.SupportSelectionAntiseismicClass.A;
						break;
					case 2:
						this.arg.AntiseismicClass = ValleLia.Tools.SupportSelectionAntiseismicClass.B;
						break;
				}
				// The group key used for the rebuild comes from arg.SupportTab's string form, not
				// from the key passed to SetSupportPartsGroup. The filters in SetPartsList
				// therefore depend on that string being one of the group key literals.
				this.SetPartsList( this.arg.SupportTab.ToString() );
			}
		}

		/// <summary>
		/// サポートパーツ・ListView 項目選択時の処理
		/// </summary>
		private void SupportPartsListView_ItemSelectionChanged( object sender, ListViewItemSelectionChangedEventArgs e )
		{
			// The handler does not check e.IsSelected, so a deselection event also writes that
			// item's key and reloads the parameters.
			if( e.Item != null
				&& !string.IsNullOrEmpty( e.Item.ImageKey ) )
			{
				this.arg.Key = e.Item.ImageKey;

				AcquireParameters();
			}
		}

		/// <summary>
		/// サポートパーツ・分類プルダウン変更時の処理
		/// </summary>
		private void ClassSelect_ValueChangd( object sender, EventArgs e )
		{
			// Examples: S with "地階、1階" selects tab 1, S with any other place selects tab 0, and
			// "A・B" always selects tab 1.
			if( this.classValueBox.Value == "S" )
			{
				if( this.placeValueBox.Value == "地階、1階" )
				{
					this.classTabControl.SelectedIndex = 1;
				}
				else
				{
					this.classTabControl.SelectedIndex = 0;
				}
			}
			else
			{
				this.classTabControl.SelectedIndex = 1;
			}
		}

		/// <summary>
		/// サポートパーツ・ListView ダブルクリック時の処理
		/// </summary>
		private void SupportPartsListView_DoubleClick( object sender, EventArgs e )
		{
			// The double-click is forwarded only when an item is selected, so subscribers can rely
			// on a current selection.
			if( this.supportPartsListView.SelectedItems.Count <= 0 )
			{
				return;
			}
			if( this.SupportCreatePartsSelectPanelDoubleClick != null )
			{
				this.SupportCreatePartsSelectPanelDoubleClick( this, e );
			}
		}

		/// <summary>
		/// サポートパーツ・ListView Enter 時の処理
		/// </summary>
		private void SupportPartsListView_Enter( object sender, EventArgs e )
		{
			// This resets every item to the normal window colours, undoing the highlight that
			// Leave paints.
			if( this.supportPartsListView.Items.Count <= 0 )
			{
				return;
			}

			foreach( ListViewItem p in supportPartsListView.Items )
			{
				p.BackColor = SystemColors.Window;
				p.ForeColor = SystemColors.WindowText;
			}
		}

		/// <summary>
		/// サポートパーツ・ListView Leave 時の処理
		/// </summary>
		private void SupportPartsListView_Leave( object sender, EventArgs e )
		{
			if( this.supportPartsListView.Items.Count <= 0 )
			{
				return;
			}

			// Only the first item whose key equals arg.Key is painted with highlight colours, so
			// the chosen part stays marked while another control has focus.
			foreach( ListViewItem p in supportPartsListView.Items )
			{
				if( p.ImageKey == this.arg.Key )
				{
					p.BackColor = SystemColors.Highlight;
					p.ForeColor = SystemColors.HighlightText;
					break;
				}
			}
		}

		#endregion
	}
}
