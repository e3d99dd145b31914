/*
 * A WinForms user control that shows and edits the drawing settings stored on a
 * FootingHTypeCreatePanel. The constructor builds the child controls, then InitParam copies the
 * panel's values into the text boxes, combo boxes and toggle buttons and finally sets bStarted.
 * From then on, each change or click handler writes its control's value straight back to the
 * matching panel property, so the panel holds the state and this control only reflects it.
 * bStarted gates every write-back, so values assigned while loading are not echoed to the panel.
 * The nine alignment buttons and the two rotation buttons are kept mutually exclusive by hand, and
 * SetControlEnabled switches the size inputs by creation mode.
 */
using System.Windows.Forms ;
using ValleLia.Forms;
using ValleLia.Forms.Controls ;
using ValleLia.Tools ;

namespace ValleLia.Commands.Architecture {
	/// <summary>
	/// Footing タイプ作図のパネル
	/// </summary>
	public class FootingHTypeCreateContextPanel : System.Windows.Forms.UserControl, ValleLia.Forms.IMoveFocusByEnterKey {
		/// <summary>
		/// Source and target of every value shown here. It may be null: InitParam then loads
		/// nothing, every handler skips its write-back, and bStarted still becomes true.
		/// </summary>
		private FootingHTypeCreatePanel panel ;	// FootingHTypeCreatePanelへの参照
		/// <summary>
		/// Stays false while InitParam assigns control values, because those assignments can raise
		/// TextChanged, SelectedChanged or CheckedChanged and the handlers would otherwise write
		/// the half-loaded values back into the panel.
		/// </summary>
		private bool bStarted = false ;		// 初期化されたらtrue、完了するまで値の保持のみ

		/// <summary>
		/// FootingタイプのFootingHTypeCreateContextPanelのコンストラクタ
		/// </summary>
		/// <param name="panel">Footingタイプの作図パネル</param>
		public FootingHTypeCreateContextPanel(FootingHTypeCreatePanel panel ) {
			// If initialization throws, the partly built control is disposed and the exception is
			// rethrown, so the caller never receives the instance.
			try {
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont( this ) ;

				// Reset before InitParam so that events raised during loading are ignored; the
				// panel must be assigned first because InitParam reads all its values from it.
				bStarted = false ;
				this.panel = panel ;
				InitParam ( ) ;

			}
			catch {
				this.Dispose() ;
				throw ;
			}
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing ) {
			try {
				// The designer container is released only on the explicit Dispose path, and
				// base.Dispose runs in the finally block even if that release throws.
				if ( disposing ) {
					if (components != null) {
						components.Dispose();
					}
				}

			}
			finally {
				base.Dispose( disposing );

			}
			
			// Keeps this instance reachable until the method ends; most handlers below end with
			// the same call.
			System.GC.KeepAlive( this ) ;
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// Selected is the creation mode read by SetControlEnabled: 0 and 2 are the two
		/// area-picking modes, and 1 is the centre-point mode. The three image keys follow that
		/// same order.
		/// </summary>
		private FlatComboBox radioTypeComboBox;
		private TextBoxWithHeadline textBoxHeight1;
		private TextBoxWithHeadline textBoxWidth1;
		private TextBoxWithHeadline textBoxDepth1;
		private TextBoxWithHeadline textBoxIntervalFromTop;
		/// <summary>
		/// Starts with no items; InitParam fills it with floor names when the panel has floors.
		/// </summary>
		private FlatComboBox flatComboBoxFL;
		private TextBoxWithHeadline textBoxFlangeThickness;
		private TextBoxWithHeadline textBoxWebThickness;
		private ValleLia.Forms.Controls.FlatButton buttonRotate90;
		private ValleLia.Forms.Controls.FlatButton buttonRotate0;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightBottom ;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVCenter ;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVBottom ;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftTop ;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftBottom ;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVTop ;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRight ;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightTop ;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeft ;
		/// <summary>
		/// Checked state mirrors panel.HaveBrokenLine in both directions.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxHaveBrokenLine ;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		

		/// <summary>
		/// Creates the controls, applies their localized layout from the resources, and wires each
		/// control's event to its handler in this class. The wiring happens while bStarted is still
		/// false.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FootingHTypeCreateContextPanel));
			this.radioTypeComboBox = new FlatComboBox();
			this.textBoxHeight1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWidth1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxDepth1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxIntervalFromTop = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.flatComboBoxFL = new FlatComboBox();
			this.textBoxFlangeThickness = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWebThickness = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.buttonRotate90 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRotate0 = new ValleLia.Forms.Controls.FlatButton();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
			this.checkBoxHaveBrokenLine = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioTypeComboBox
			// 
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.Dropdownlist;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenter",
        "RectangleFourPoints"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
			// 
			// textBoxHeight1
			// 
			resources.ApplyResources(this.textBoxHeight1, "textBoxHeight1");
			this.textBoxHeight1.Name = "textBoxHeight1";
			this.textBoxHeight1.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.textBoxHeight1.TextChanged += new System.EventHandler(this.textBoxHeight1_TextChanged);
			// 
			// textBoxWidth1
			// 
			resources.ApplyResources(this.textBoxWidth1, "textBoxWidth1");
			this.textBoxWidth1.Name = "textBoxWidth1";
			this.textBoxWidth1.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.textBoxWidth1.TextChanged += new System.EventHandler(this.textBoxWidth1_TextChanged);
			// 
			// textBoxDepth1
			// 
			resources.ApplyResources(this.textBoxDepth1, "textBoxDepth1");
			this.textBoxDepth1.Name = "textBoxDepth1";
			this.textBoxDepth1.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.textBoxDepth1.TextChanged += new System.EventHandler(this.textBoxDepth1_TextChanged);
			// 
			// textBoxIntervalFromTop
			// 
			resources.ApplyResources(this.textBoxIntervalFromTop, "textBoxIntervalFromTop");
			this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
			this.textBoxIntervalFromTop.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.textBoxIntervalFromTop.TextChanged += new System.EventHandler(this.textBoxIntervalFromTop_TextChanged);
			// 
			// flatComboBoxFL
			// 
			resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[0];
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.SelectedChanged += new System.EventHandler(this.flatComboBoxFL_SelectedChanged);
			// 
			// textBoxFlangeThickness
			// 
			resources.ApplyResources(this.textBoxFlangeThickness, "textBoxFlangeThickness");
			this.textBoxFlangeThickness.Name = "textBoxFlangeThickness";
			this.textBoxFlangeThickness.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.textBoxFlangeThickness.TextChanged += new System.EventHandler(this.textBoxFlangeThickness_TextChanged);
			// 
			// textBoxWebThickness
			// 
			resources.ApplyResources(this.textBoxWebThickness, "textBoxWebThickness");
			this.textBoxWebThickness.Name = "textBoxWebThickness";
			this.textBoxWebThickness.ValueType = ValleLia.Forms.Controls.ValueType.UnsignedDouble;
			this.textBoxWebThickness.TextChanged += new System.EventHandler(this.textBoxWebThickness_TextChanged);
			// 
			// buttonRotate90
			// 
			resources.ApplyResources(this.buttonRotate90, "buttonRotate90");
			this.buttonRotate90.ButtonImageKey = "SteelAngleHType90";
			this.buttonRotate90.Name = "buttonRotate90";
			this.buttonRotate90.ShowImage = true;
			this.buttonRotate90.ShowText = false;
			this.buttonRotate90.Click += new System.EventHandler(this.buttonRotate90_Click);
			// 
			// buttonRotate0
			// 
			resources.ApplyResources(this.buttonRotate0, "buttonRotate0");
			this.buttonRotate0.ButtonImageKey = "SteelAngleHType0";
			this.buttonRotate0.Name = "buttonRotate0";
			this.buttonRotate0.ShowImage = true;
			this.buttonRotate0.ShowText = false;
			this.buttonRotate0.Click += new System.EventHandler(this.buttonRotate0_Click);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVCenter);
			this.groupBox1.Controls.Add(this.buttonAlignVBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVTop);
			this.groupBox1.Controls.Add(this.buttonAlignVRight);
			this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeft);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// buttonAlignVRightBottom
			// 
			resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.Click += new System.EventHandler(this.buttonAlignVRightBottom_Click);
			// 
			// buttonAlignVCenter
			// 
			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.Click += new System.EventHandler(this.buttonAlignVCenter_Click);
			// 
			// buttonAlignVBottom
			// 
			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.Click += new System.EventHandler(this.buttonAlignVBottom_Click);
			// 
			// buttonAlignVLeftTop
			// 
			resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.Click += new System.EventHandler(this.buttonAlignVLeftTop_Click);
			// 
			// buttonAlignVLeftBottom
			// 
			resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.Click += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
			// 
			// buttonAlignVTop
			// 
			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.Click += new System.EventHandler(this.buttonAlignVTop_Click);
			// 
			// buttonAlignVRight
			// 
			resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.Click += new System.EventHandler(this.buttonAlignVRight_Click);
			// 
			// buttonAlignVRightTop
			// 
			resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.Click += new System.EventHandler(this.buttonAlignVRightTop_Click);
			// 
			// buttonAlignVLeft
			// 
			resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.Click += new System.EventHandler(this.buttonAlignVLeft_Click);
			// 
			// checkBoxHaveBrokenLine
			// 
			resources.ApplyResources(this.checkBoxHaveBrokenLine, "checkBoxHaveBrokenLine");
			this.checkBoxHaveBrokenLine.Name = "checkBoxHaveBrokenLine";
			this.checkBoxHaveBrokenLine.UseVisualStyleBackColor = true;
			this.checkBoxHaveBrokenLine.CheckedChanged += new System.EventHandler(this.checkBoxHaveBrokenLine_CheckedChanged);
			// 
			// FootingHTypeCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxHaveBrokenLine);
			this.Controls.Add(this.buttonRotate90);
			this.Controls.Add(this.buttonRotate0);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.textBoxFlangeThickness);
			this.Controls.Add(this.textBoxWebThickness);
			this.Controls.Add(this.textBoxIntervalFromTop);
			this.Controls.Add(this.flatComboBoxFL);
			this.Controls.Add(this.textBoxDepth1);
			this.Controls.Add(this.textBoxWidth1);
			this.Controls.Add(this.textBoxHeight1);
			this.Controls.Add(this.radioTypeComboBox);
			this.Name = "FootingHTypeCreateContextPanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion



		#region IMoveFocusByEnterKey member
		/// <summary>
		/// Enter キー移転フォーカスグループ設定
		/// </summary>
		/// <param name="list">Enterキー移転フォーカスグループリスト</param>
		public virtual void MoveFocusByEnterKey( ValleLia.Forms.MoveFocusByEnterKeyGroupList list ) {
			// Only the five section-size boxes join Enter-key group 0, and in this order; the
			// interval box and both combo boxes are not part of the group.
			list.Add( this.textBoxHeight1, 0 ) ;
			list.Add( this.textBoxWidth1, 0 ) ;
			list.Add( this.textBoxDepth1, 0 ) ;
			list.Add( this.textBoxWebThickness, 0 ) ;
			list.Add( this.textBoxFlangeThickness, 0 ) ;

			System.GC.KeepAlive( this ) ;
		}
		#endregion
		
			

		#region 各機能の実装
		/// <summary>
		/// パネルの情報を作成するパネルから取得する
		/// </summary>
		private void InitParam ( ) {
			// 階リスト作成
			try {
				// With no panel, all loading is skipped and the controls keep their designer
				// defaults.
				if (null != panel) {
					FloorHeightSetting	floor	= panel.floorHeightSetting ;
					// The floor list is filled only when at least one floor exists; otherwise the
					// combo box stays empty.
					if (null != floor && 0 < floor.FloorCount) {
						flatComboBoxFL.Items.AddRange(floor.GetNamesArray()) ;

						// Worked example: with FloorCount 5 and CurrentFloorNo 1, ifloorSelect is
						// -3 and ifloor is 2. With CurrentFloorNo 4, ifloor would be -1, which the
						// check below clamps to 0.
						int		ifloorSelect	= -2 - panel.floorHeightSetting.CurrentFloorNo;
						int		ifloor		= panel.floorHeightSetting.FloorCount + ifloorSelect;
						// Only the lower bound is clamped here.
						if (0 > ifloor) {
							ifloor = 0 ;
						}
						flatComboBoxFL.Selected = ifloor ;
					}

					// This can raise SelectedChanged, but bStarted is still false, so the handler
					// does nothing and SetControlEnabled is called explicitly at the end of this
					// block instead.
					radioTypeComboBox.Selected = panel.RadioType ;
					textBoxHeight1.ValueDouble = panel.Height1 ;
					textBoxWidth1.ValueDouble = panel.Width1 ;
					textBoxDepth1.ValueDouble = panel.Depth1 ;
					textBoxWebThickness.ValueDouble = panel.WebThickness ;
					textBoxFlangeThickness.ValueDouble = panel.FlangeThickness ;
					textBoxIntervalFromTop.ValueDouble = panel.IntervalFromTop ;
					// Replaces the floor index computed above with the panel's stored selection;
					// neither assignment reaches the panel, because bStarted is false.
					flatComboBoxFL.Selected = panel.SelectedFloor ;

					checkBoxHaveBrokenLine.Checked = panel.HaveBrokenLine ;
					// The two rotation buttons are set as complements, so exactly one of them
					// starts checked.
					buttonRotate0.Checked = !panel.IsRotate90 ;
					buttonRotate90.Checked = panel.IsRotate90 ;
					// All nine alignment buttons are cleared first, so the switch below leaves
					// exactly one checked.
					buttonAlignVLeftTop.Checked = false ;
					buttonAlignVTop.Checked = false ;
					buttonAlignVRightTop.Checked = false ;
					buttonAlignVLeft.Checked = false ;
					buttonAlignVCenter.Checked = false ;
					buttonAlignVRight.Checked = false ;
					buttonAlignVLeftBottom.Checked = false ;
					buttonAlignVBottom.Checked = false ;
					buttonAlignVRightBottom.Checked = false ;
					// Any Position not matched by an earlier case, including LeftTop itself,
					// checks the left-top button.
					switch(panel.Position)  {
					case ValleLia.Drawing.Text.Alignment.LeftBottom :
						buttonAlignVLeftBottom.Checked = true ;
						break;
					case ValleLia.Drawing.Text.Alignment.Bottom :
						buttonAlignVBottom.Checked = true ;
						break;
					case ValleLia.Drawing.Text.Alignment.RightBottom :
						buttonAlignVRightBottom.Checked = true ;
						break;
					case ValleLia.Drawing.Text.Alignment.Left :
						buttonAlignVLeft.Checked = true ;
						break;
					case ValleLia.Drawing.Text.Alignment.Center :
						buttonAlignVCenter.Checked = true ;
						break;
					case ValleLia.Drawing.Text.Alignment.Right :
						buttonAlignVRight.Checked = true ;
						break;
					case ValleLia.Drawing.Text.Alignment.Top :
						buttonAlignVTop.Checked = true ;
						break;
					case ValleLia.Drawing.Text.Alignment.RightTop :
						buttonAlignVRightTop.Checked = true ;
						break;
					case ValleLia.Drawing.Text.Alignment.LeftTop :
					default :
						buttonAlignVLeftTop.Checked = true ;
						break;
					}
				
					// コントロールの有効無効を制御する
					SetControlEnabled() ;
				}
				// Set even when the panel is null. From here on, control events write through to
				// the panel.
				bStarted = true ;
			}
			finally {
			}
		}

		/// <summary>
		/// コントロールの有効無効を制御する
		/// </summary>
		private void SetControlEnabled ( ) {
			// Depth, thicknesses and interval are never touched here and stay enabled in every
			// mode.
			int nType = radioTypeComboBox.Selected ;
			switch (nType) {
				// In the area-picking modes, height, width and the alignment group are disabled.
				case 0 :		// 2点範囲指定
				case 2 :		// 4点範囲指定
					textBoxHeight1.Enabled = false ;
					textBoxWidth1.Enabled = false ;
					groupBox1.Enabled = false ;
					break;
				// Centre-point mode enables height, width and the alignment buttons. Any other
				// Selected value leaves the current Enabled states unchanged.
				case 1 :		// モデル中心指定
					textBoxHeight1.Enabled = true ;
					textBoxWidth1.Enabled = true ;
					groupBox1.Enabled = true ;
					break;
			}
			System.GC.KeepAlive( this ) ;
		}

	
		#region 形状作成形式

		/// <summary>
		/// 形状作成形式が変更された場合
		/// </summary>
		private void radioTypeComboBox_SelectedChanged(object sender, System.EventArgs e) {
			// The mode is stored on the panel before SetControlEnabled re-evaluates the inputs for
			// the new mode.
			if (this.bStarted) {
				if (null != panel) {
					panel.RadioType = radioTypeComboBox.Selected ;
					// コントロールの有効無効を制御する
					SetControlEnabled() ;
				}
			}
		}
		#endregion

		#region 断面寸法
		/// <summary>
		/// High (H) が変更された場合
		/// </summary>
		private void textBoxHeight1_TextChanged(object sender, System.EventArgs e) {
			// TextChanged fires on every edit, so panel.Height1 receives whatever ValueDouble
			// yields for the text at that moment, not only the final value.
			if (this.bStarted) {
				if (null != panel) {
					panel.Height1 = this.textBoxHeight1.ValueDouble ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// Width (B) が変更された場合
		/// </summary>
		private void textBoxWidth1_TextChanged(object sender, System.EventArgs e) {
			// Same write-through as the height box, feeding panel.Width1.
			if (this.bStarted) {
				if (null != panel) {
					panel.Width1 = this.textBoxWidth1.ValueDouble ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// Depth が変更された場合
		/// </summary>
		private void textBoxDepth1_TextChanged(object sender, System.EventArgs e) {
			// Depth stays editable in every creation mode, so this write-back can happen in any
			// mode.
			if (this.bStarted) {
				if (null != panel) {
					panel.Depth1 = this.textBoxDepth1.ValueDouble ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}
		#endregion

		#region 上端間隔
		/// <summary>
		/// 上端間隔が変更された場合
		/// </summary>
		private void textBoxIntervalFromTop_TextChanged(object sender, System.EventArgs e ) {
			// Writes the distance from the top to the panel on each text change once loading has
			// finished.
			if (bStarted) {
				if (null != panel) {
					panel.IntervalFromTop = textBoxIntervalFromTop.ValueDouble ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}
		#endregion

		#region 階選択
		/// <summary>
		/// 階が変更された場合
		/// </summary>
		private void flatComboBoxFL_SelectedChanged(object sender, System.EventArgs e ) {
			// Stores the combo box index, the same value InitParam assigns back from
			// panel.SelectedFloor.
			if (bStarted) {
				if (null != panel) {
					panel.SelectedFloor = flatComboBoxFL.Selected ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}
		#endregion

		#region 厚さ
		/// <summary>
		/// ウェブ厚さが変更された場合
		/// </summary>
		private void textBoxWebThickness_TextChanged(object sender, System.EventArgs e) {
			// Web and flange thickness are written independently. Nothing here checks them against
			// height or width.
			if (this.bStarted) {
				if (null != panel) {
					panel.WebThickness = this.textBoxWebThickness.ValueDouble ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// フランジ厚さが変更された場合
		/// </summary>
		private void textBoxFlangeThickness_TextChanged(object sender, System.EventArgs e) {
			if (this.bStarted) {
				if (null != panel) {
					panel.FlangeThickness = this.textBoxFlangeThickness.ValueDouble ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}
		#endregion

		#region 配置位置
		/// <summary>
		/// 「左上」が選択された場合
		/// </summary>
		private void buttonAlignVLeftTop_Click(object sender, System.EventArgs e) {
			// The visual radio behaviour (check this button, clear the other eight) runs even
			// before bStarted; only the panel update is gated. These buttons sit inside groupBox1,
			// so they are disabled in creation modes 0 and 2.
			this.buttonAlignVLeftTop.Checked = true ;
			this.buttonAlignVTop.Checked = false ;
			this.buttonAlignVRightTop.Checked = false ;
			this.buttonAlignVLeft.Checked = false ;
			this.buttonAlignVCenter.Checked = false ;
			this.buttonAlignVRight.Checked = false ;
			this.buttonAlignVLeftBottom.Checked = false ;
			this.buttonAlignVBottom.Checked = false ;
			this.buttonAlignVRightBottom.Checked = false ;

			if (this.bStarted) {
				if (null != panel) {
					panel.Position = ValleLia.Drawing.Text.Alignment.LeftTop ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// 「上中央」が選択された場合
		/// </summary>
		private void buttonAlignVTop_Click(object sender, System.EventArgs e) {
			// Same pattern as the left-top handler, with Alignment.Top as the stored value.
			this.buttonAlignVLeftTop.Checked = false ;
			this.buttonAlignVTop.Checked = true ;
			this.buttonAlignVRightTop.Checked = false ;
			this.buttonAlignVLeft.Checked = false ;
			this.buttonAlignVCenter.Checked = false ;
			this.buttonAlignVRight.Checked = false ;
			this.buttonAlignVLeftBottom.Checked = false ;
			this.buttonAlignVBottom.Checked = false ;
			this.buttonAlignVRightBottom.Checked = false ;

			if (this.bStarted) {
				if (null != panel) {
					panel.Position = ValleLia.Drawing.Text.Alignment.Top ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// 「右上」が選択された場合
		/// </summary>
		private void buttonAlignVRightTop_Click(object sender, System.EventArgs e) {
			this.buttonAlignVLeftTop.Checked = false ;
			this.buttonAlignVTop.Checked = false ;
			this.buttonAlignVRightTop.Checked = true ;
			this.buttonAlignVLeft.Checked = false ;
			this.buttonAlignVCenter.Checked = false ;
			this.buttonAlignVRight.Checked = false ;
			this.buttonAlignVLeftBottom.Checked = false ;
			this.buttonAlignVBottom.Checked = false ;
			this.buttonAlignVRightBottom.Checked = false ;

			if (this.bStarted) {
				if (null != panel) {
					panel.Position = ValleLia.Drawing.Text.Alignment.RightTop ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// 「中段左」が選択された場合
		/// </summary>
		private void buttonAlignVLeft_Click(object sender, System.EventArgs e) {
			this.buttonAlignVLeftTop.Checked = false ;
			this.buttonAlignVTop.Checked = false ;
			this.buttonAlignVRightTop.Checked = false ;
			this.buttonAlignVLeft.Checked = true ;
			this.buttonAlignVCenter.Checked = false ;
			this.buttonAlignVRight.Checked = false ;
			this.buttonAlignVLeftBottom.Checked = false ;
			this.buttonAlignVBottom.Checked = false ;
			this.buttonAlignVRightBottom.Checked = false ;

			if (this.bStarted) {
				if (null != panel) {
					panel.Position = ValleLia.Drawing.Text.Alignment.Left ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// 「中央」が選択された場合
		/// </summary>
		private void buttonAlignVCenter_Click(object sender, System.EventArgs e) {
			// Centre alignment. The same nine-button reset keeps the group consistent with
			// InitParam's mapping.
			this.buttonAlignVLeftTop.Checked = false ;
			this.buttonAlignVTop.Checked = false ;
			this.buttonAlignVRightTop.Checked = false ;
			this.buttonAlignVLeft.Checked = false ;
			this.buttonAlignVCenter.Checked = true ;
			this.buttonAlignVRight.Checked = false ;
			this.buttonAlignVLeftBottom.Checked = false ;
			this.buttonAlignVBottom.Checked = false ;
			this.buttonAlignVRightBottom.Checked = false ;

			if (this.bStarted) {
				if (null != panel) {
					panel.Position = ValleLia.Drawing.Text.Alignment.Center ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// 「中段右」が選択された場合
		/// </summary>
		private void buttonAlignVRight_Click(object sender, System.EventArgs e) {
			this.buttonAlignVLeftTop.Checked = false ;
			this.buttonAlignVTop.Checked = false ;
			this.buttonAlignVRightTop.Checked = false ;
			this.buttonAlignVLeft.Checked = false ;
			this.buttonAlignVCenter.Checked = false ;
			this.buttonAlignVRight.Checked = true ;
			this.buttonAlignVLeftBottom.Checked = false ;
			this.buttonAlignVBottom.Checked = false ;
			this.buttonAlignVRightBottom.Checked = false ;

			if (this.bStarted) {
				if (null != panel) {
					panel.Position = ValleLia.Drawing.Text.Alignment.Right ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// 「左下」が選択された場合
		/// </summary>
		private void buttonAlignVLeftBottom_Click(object sender, System.EventArgs e) {
			this.buttonAlignVLeftTop.Checked = false ;
			this.buttonAlignVTop.Checked = false ;
			this.buttonAlignVRightTop.Checked = false ;
			this.buttonAlignVLeft.Checked = false ;
			this.buttonAlignVCenter.Checked = false ;
			this.buttonAlignVRight.Checked = false ;
			this.buttonAlignVLeftBottom.Checked = true ;
			this.buttonAlignVBottom.Checked = false ;
			this.buttonAlignVRightBottom.Checked = false ;

			if (this.bStarted) {
				if (null != panel) {
					panel.Position = ValleLia.Drawing.Text.Alignment.LeftBottom ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// 「下中段」が選択された場合
		/// </summary>
		private void buttonAlignVBottom_Click(object sender, System.EventArgs e) {
			this.buttonAlignVLeftTop.Checked = false ;
			this.buttonAlignVTop.Checked = false ;
			this.buttonAlignVRightTop.Checked = false ;
			this.buttonAlignVLeft.Checked = false ;
			this.buttonAlignVCenter.Checked = false ;
			this.buttonAlignVRight.Checked = false ;
			this.buttonAlignVLeftBottom.Checked = false ;
			this.buttonAlignVBottom.Checked = true ;
			this.buttonAlignVRightBottom.Checked = false ;

			if (this.bStarted) {
				if (null != panel) {
					panel.Position = ValleLia.Drawing.Text.Alignment.Bottom ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// 「右下」が選択された場合
		/// </summary>
		private void buttonAlignVRightBottom_Click(object sender, System.EventArgs e) {
			// The last of the nine alignment handlers; each one sets the single Alignment value
			// that InitParam maps back to this button.
			this.buttonAlignVLeftTop.Checked = false ;
			this.buttonAlignVTop.Checked = false ;
			this.buttonAlignVRightTop.Checked = false ;
			this.buttonAlignVLeft.Checked = false ;
			this.buttonAlignVCenter.Checked = false ;
			this.buttonAlignVRight.Checked = false ;
			this.buttonAlignVLeftBottom.Checked = false ;
			this.buttonAlignVBottom.Checked = false ;
			this.buttonAlignVRightBottom.Checked = true ;

			if (this.bStarted) {
				if (null != panel) {
					panel.Position = ValleLia.Drawing.Text.Alignment.RightBottom ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}
		#endregion

		#region 向き
		/// <summary>
		/// 「Rotate 0」が選択された場合
		/// </summary>
		private void buttonRotate0_Click(object sender, System.EventArgs e) {
			// The two rotation buttons act as a radio pair: the panel keeps only the IsRotate90
			// flag, so 0 degrees is stored as false.
			this.buttonRotate0.Checked = true ;
			this.buttonRotate90.Checked = false ;

			if (this.bStarted) {
				if (null != panel) {
					panel.IsRotate90 = false ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}

		/// <summary>
		/// 「Rotate 90」が選択された場合
		/// </summary>
		private void buttonRotate90_Click(object sender, System.EventArgs e) {
			// Mirrors the 0-degree handler, storing true for the 90-degree orientation.
			this.buttonRotate0.Checked = false ;
			this.buttonRotate90.Checked = true ;

			if (this.bStarted) {
				if (null != panel) {
					panel.IsRotate90 = true ;
				}

				System.GC.KeepAlive( this ) ;
			}
		}
		#endregion

		#region モデルを途中で切る
		/// <summary>
		/// モデルを途中で切る が変更された場合
		/// </summary>
		private void checkBoxHaveBrokenLine_CheckedChanged(object sender, System.EventArgs e) {
			// Copies the check state to panel.HaveBrokenLine. The assignment made in InitParam
			// does not echo back, because bStarted is still false at that point.
			if (bStarted) {
				if (null != panel) {
					panel.HaveBrokenLine = this.checkBoxHaveBrokenLine.Checked ;
				}
				System.GC.KeepAlive( this ) ;
			}
		}
		#endregion

		#endregion
	}
}
