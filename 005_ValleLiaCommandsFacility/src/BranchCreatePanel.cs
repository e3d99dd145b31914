/*
 * Provides a Windows Forms panel where the user picks a branch route shape, a length, a slope, a
 * flex length and a connection method, and stores these choices in the application Parameters
 * store. All keys start with "CmdPanel.General.BranchCreatePanel." and end with ".Plan" in plan
 * mode. The constructor picks a pipe or duct layout and assigns Mode. The Mode setter saves the
 * outgoing mode's route type, rebuilds the route buttons and reloads the incoming mode's saved
 * route type. RouteType is the selected button index, which RouteNo, VerticalPoint and UseTracker
 * interpret per mode. AcquireParameters loads the stored values, UpdateParameters saves them, and
 * each control change raises SettingChanged.
 */
using ValleLia.Math;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility {
	/// <summary>
	/// CreatePanel の概要の説明です。
	/// </summary>
	public class BranchCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel {
		/// <summary>
		/// Auto-slope switch; in Pipe mode checking it disables the manual slope box.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxSlope;
		/// <summary>
		/// Manual slope box, filled from the "Slope" value list in the pipe layout; Slope reads it
		/// back by evaluating its text.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineSlope;
		/// <summary>
		/// Distance box read by Length; it is disabled whenever RouteNo is 1.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineLength;
		/// <summary>
		/// Route button strip whose Selected index is RouteType; its buttons are cleared and
		/// re-added on every Mode assignment and connection change.
		/// </summary>
		private ValleLia.Forms.Controls.FlatComboBox flatComboBox;
		private System.Windows.Forms.CheckBox checkBoxFlexLength;
		/// <summary>
		/// Flex length box, enabled only while checkBoxFlexLength is checked and the mode is Flex.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox comboBoxWithUnitFlexLength;
		/// <summary>
		/// Connection method list; in RectDuct its item index 0..2 maps to ConnectShapeType 1..3.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineConnect;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// 現在のモード画面によって表示するラインの種類が異なるので、該当のバージョンの
		/// RouteType を設定する。
		/// </summary>
		public enum PanelMode{
			/// <summary>
			/// Each of the first six values has its own button set and its own persisted key
			/// "&lt;Name&gt;.RouteType".
			/// </summary>
			Pipe, Spiral, Flex, PipeDuct, RectDuct, RectCardboardDuct,
			// 電気 (busducts, racks): a sliding branch keeps its side approach
			Electric
		}
		/// <summary>
		/// Backing field for Mode; it starts as Pipe (0), so the first Mode assignment saves
		/// RouteType under the Pipe key.
		/// </summary>
		private PanelMode mode;
		/// <summary>
		/// When true, Length returns the negated distance; every Mode assignment resets it to
		/// false.
		/// </summary>
		private bool revTracker;
		private string key;
		/// <summary>
		/// ".Plan" in plan mode, otherwise empty; appending it to every Parameters key keeps plan
		/// and non-plan settings apart.
		/// </summary>
		private string keyPlan;

		/// <summary>
		/// コンバインを生成する際の画面モードを設定する
		/// </summary>
		/// <param name="ductMode">ダクトモードか</param>
		/// <param name="planMode">平面作成モードか</param>
		public BranchCreatePanel(bool ductMode, bool planMode) {
            // If any step throws, base.Dispose(true) releases the partly built control before the
            // exception is rethrown.
            try {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //
                InitializeComponent();
                //
                Application.DpiHelper.SetupDefaultFont(this);
            //
            this.Text = "結合方法";
            key = "CmdPanel.General.BranchCreatePanel.";
            keyPlan = "";
            // In plan mode the distance box gets a paper-size title, and its title width is
            // doubled and rounded up when the title exceeds 16 characters, e.g. a device width of
            // 95 becomes 190.
            if (planMode) {
                keyPlan = ".Plan";
                this.textBoxWithHeadlineLength.Title = "距離(用紙サイズ)";
                this.textBoxWithHeadlineLength.TitleWidth = Application.DpiHelper.ToDevice(95);
                if (this.textBoxWithHeadlineLength.Title.Length > 16) {
                    this.textBoxWithHeadlineLength.TitleWidth = (int)Math.Calc.RoundUp(this.textBoxWithHeadlineLength.TitleWidth * 2, 0);
                }
            }
            // The Pipe key is read whatever ductMode is; the Mode assignment below then stores
            // this value and loads the chosen mode's own saved route type.
            string KEY = keyPlan;
            string name = "CmdPanel.General.BranchCreatePanel.Pipe.RouteType";
            RouteType = Parameters.GetInt32(name + KEY, 0);
            // Duct layout: starts in Spiral, fills flex lengths from the "FlexLength" value list
            // when one exists, adds the connection items and hides the slope controls.
            if (ductMode) {
                this.Mode = PanelMode.Spiral;
                string val = "FlexLength";
                ValueList flexLengths = Application.ValueLists[val];
                if (flexLengths != null) {
                    comboBoxWithUnitFlexLength.Items.AddRange(flexLengths.GetValueArray());
                }
                // The item order matters: ConnectShapeType converts the selected index by
                // position.
                string key = "直付け";
                comboBoxWithHeadlineConnect.Items.Add(key);
                key = "直付け(ホッパー)";
                comboBoxWithHeadlineConnect.Items.Add(key);
                key = "割込み";
                comboBoxWithHeadlineConnect.Items.Add(key);
                comboBoxWithHeadlineSlope.Visible = false;
                checkBoxSlope.Visible = false;
            } else {
                // Pipe layout: fills slopes from the "Slope" value list and hides the flex and
                // connection controls; plan mode hides the slope controls too.
                this.Mode = PanelMode.Pipe;
                string val = "Slope";
                ValueList slopes = Application.ValueLists[val];
                if (slopes != null) {
                    comboBoxWithHeadlineSlope.Items.AddRange(slopes.GetValueArray());
                }
                checkBoxFlexLength.Visible = false;
                comboBoxWithUnitFlexLength.Visible = false;
                comboBoxWithHeadlineConnect.Visible = false;
                if (planMode) {
                    comboBoxWithHeadlineSlope.Visible = false;
                    checkBoxSlope.Visible = false;
                }
            }
            // Keeps the panel reachable until construction has finished; the same call ends most
            // members below.
            System.GC.KeepAlive(this);
            } catch { base.Dispose(true); throw; }
        }

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Designer components are disposed first, and the finally block makes sure
			// base.Dispose(true) still runs if that throws.
			if ( disposing ) {
				try {
					this.DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				// On the finalizer path no managed components are touched.
				base.Dispose(false);
			}
		}
        private void DisposeComponents() {
            if (components != null) {
                components.Dispose();
            }
            System.GC.KeepAlive(this);
	}
		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容は
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BranchCreatePanel));
			this.checkBoxSlope = new System.Windows.Forms.CheckBox();
			this.comboBoxWithHeadlineSlope = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxWithHeadlineLength = new ValleLia.Forms.Controls.ValueBox();
			this.flatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.checkBoxFlexLength = new System.Windows.Forms.CheckBox();
			this.comboBoxWithUnitFlexLength = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWithHeadlineConnect = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// checkBoxSlope
			// 
			resources.ApplyResources(this.checkBoxSlope, "checkBoxSlope");
			this.checkBoxSlope.Name = "checkBoxSlope";
			this.checkBoxSlope.UseVisualStyleBackColor = true;
			this.checkBoxSlope.CheckedChanged += new System.EventHandler(this.checkBoxSlope_CheckedChanged);
			// 
			// comboBoxWithHeadlineSlope
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineSlope, "comboBoxWithHeadlineSlope");
			this.comboBoxWithHeadlineSlope.Name = "comboBoxWithHeadlineSlope";
			this.comboBoxWithHeadlineSlope.Style = ValleLia.Forms.Controls.ValueBoxStyle.NoValidation;
			this.comboBoxWithHeadlineSlope.ValueType = ValleLia.Forms.Controls.ValueType.Calculate;
			this.comboBoxWithHeadlineSlope.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineSlope_TextChanged);
			// 
			// textBoxWithHeadlineLength
			// 
			resources.ApplyResources(this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
			this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
			this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Calculate;
			this.textBoxWithHeadlineLength.TextChanged += new System.EventHandler(this.textBoxWithHeadlineLength_TextChanged);
			// 
			// flatComboBox
			// 
			resources.ApplyResources(this.flatComboBox, "flatComboBox");
			this.flatComboBox.DropDownStyle = ((ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags)((ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Shown | ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Focus)));
			this.flatComboBox.FlatStyle = false;
			this.flatComboBox.ItemImageKeyArray = new string[0];
			this.flatComboBox.ItemWidth = 60;
			this.flatComboBox.LargeImage = true;
			this.flatComboBox.Name = "flatComboBox";
			this.flatComboBox.Selected = 0;
			this.flatComboBox.ShowImage = true;
			this.flatComboBox.ShowText = false;
			this.flatComboBox.Vertical = true;
			this.flatComboBox.SelectedChanged += new System.EventHandler(this.flatComboBox_SelectedChanged);
			// 
			// checkBoxFlexLength
			// 
			resources.ApplyResources(this.checkBoxFlexLength, "checkBoxFlexLength");
			this.checkBoxFlexLength.Name = "checkBoxFlexLength";
			this.checkBoxFlexLength.UseVisualStyleBackColor = true;
			this.checkBoxFlexLength.CheckedChanged += new System.EventHandler(this.checkBoxFlexLength_CheckedChanged);
			// 
			// comboBoxWithUnitFlexLength
			// 
			resources.ApplyResources(this.comboBoxWithUnitFlexLength, "comboBoxWithUnitFlexLength");
			this.comboBoxWithUnitFlexLength.BoxOnly = true;
			this.comboBoxWithUnitFlexLength.Name = "comboBoxWithUnitFlexLength";
			this.comboBoxWithUnitFlexLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.NoValidation;
			this.comboBoxWithUnitFlexLength.ValueType = ValleLia.Forms.Controls.ValueType.Calculate;
			this.comboBoxWithUnitFlexLength.TextChanged += new System.EventHandler(this.comboBoxWithUnitFlexLength_TextChanged);
			// 
			// comboBoxWithHeadlineConnect
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineConnect, "comboBoxWithHeadlineConnect");
			this.comboBoxWithHeadlineConnect.Name = "comboBoxWithHeadlineConnect";
			this.comboBoxWithHeadlineConnect.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBoxOnly;
			this.comboBoxWithHeadlineConnect.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineConnect_SelectedIndexChanged);
			// 
			// BranchCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBoxWithHeadlineConnect);
			this.Controls.Add(this.comboBoxWithUnitFlexLength);
			this.Controls.Add(this.checkBoxFlexLength);
			this.Controls.Add(this.flatComboBox);
			this.Controls.Add(this.textBoxWithHeadlineLength);
			this.Controls.Add(this.checkBoxSlope);
			this.Controls.Add(this.comboBoxWithHeadlineSlope);
			this.Name = "BranchCreatePanel";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 現在のモード画面
		/// </summary>
		public PanelMode Mode {
			get {
				return this.mode;
			}

			// Order matters: the old mode's route type is saved, the connection type is captured,
			// then the mode changes and the new button set and saved route type are loaded.
			set {
				string _key;
				// The switch uses the old mode, so the current selection goes to the old mode's
				// key; a mode without a case here saves nothing.
				switch(this.mode) {
				case PanelMode.Pipe:
					_key = this.keyPlan;
					ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "Pipe.RouteType" + _key, this.RouteType);
					break;
				case PanelMode.Spiral:
						_key = this.keyPlan;
						ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "Spiral.RouteType" + _key, this.RouteType);
					break;
				case PanelMode.Flex:
					_key = this.keyPlan;
					ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "Flex.RouteType" + _key, this.RouteType);
					break;
        case PanelMode.PipeDuct:
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "PipeDuct.RouteType" + _key, this.RouteType);
		          break;
        case PanelMode.RectDuct:
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "RectDuct.RouteType" + _key, this.RouteType);
		          break;
        case PanelMode.RectCardboardDuct:
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "RectCardboardDuct.RouteType" + _key, this.RouteType);
		  break;
        }

				// Captured before the mode changes because the getter depends on mode; the rect
				// cases restore it after rebuilding the list. E.g. RectDuct index 2 gives 3, and
				// switching to RectCardboardDuct turns 3 into index 1.
				int connectType = this.ConnectShapeType;

				this.mode = value;
				this.revTracker=false;
					
				// Old buttons are removed so that only the new mode's set remains.
				this.flatComboBox.ClearButtonItem();
				switch(this.mode) {
				case PanelMode.Pipe:
					this.flatComboBox.AddButtonItem(0, 0, "", "BranchRoute13");
					this.flatComboBox.AddButtonItem(0, 1, "", "BranchRoute11");
					this.flatComboBox.AddButtonItem(1, 0, "", "BranchRoute23");
					this.flatComboBox.AddButtonItem(1, 1, "", "BranchRoute21");
					this.flatComboBox.AddButtonItem(1, 2, "", "BranchRoute22");
					this.flatComboBox.AddButtonItem(2, 0, "", "BranchRoute33");
					this.flatComboBox.AddButtonItem(2, 1, "", "BranchRoute31");
					_key = this.keyPlan;
					// If the restored index maps to no route (RouteNo 0), the selection falls back
					// to 0.
					this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "Pipe.RouteType" + _key, 0);
					if (this.RouteNo == 0) this.RouteType = 0;
					break;
				case PanelMode.Spiral:
					this.flatComboBox.AddButtonItem(0, 0, "", "BranchRouteDuct11");
					this.flatComboBox.AddButtonItem(0, 1, "", "BranchRouteDuct12");
					this.flatComboBox.AddButtonItem(1, 0, "", "BranchRouteDuct31");
					this.flatComboBox.AddButtonItem(1, 1, "", "BranchRouteDuct32");
					_key = this.keyPlan;
					this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "Spiral.RouteType" + _key, 0);
					if (this.RouteNo == 0) this.RouteType = 0;
					// Spiral uses no flex length or connection method, so those controls are
					// disabled.
					this.checkBoxFlexLength.Enabled=false;
					this.comboBoxWithUnitFlexLength.Enabled=false;
					this.comboBoxWithHeadlineConnect.Enabled=false;
					break;
				case PanelMode.PipeDuct:
					this.flatComboBox.AddButtonItem(0, 0, "", "BranchRouteDuct13");
					this.flatComboBox.AddButtonItem(0, 1, "", "BranchRouteDuct12");
					this.flatComboBox.AddButtonItem(1, 0, "", "BranchRouteDuct33");
					this.flatComboBox.AddButtonItem(1, 1, "", "BranchRouteDuct32");
					this.flatComboBox.AddButtonItem(1, 2, "", "BranchRouteDuct31");
					_key = this.keyPlan;
					this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "PipeDuct.RouteType" + _key, 0);
					if (this.RouteNo == 0) this.RouteType = 0;

					this.checkBoxFlexLength.Enabled=false;
					this.comboBoxWithUnitFlexLength.Enabled=false;
					this.comboBoxWithHeadlineConnect.Enabled=false;

					break;
				case PanelMode.RectDuct:

					// The button pair depends on the current connection selection, which is read
					// here before the list items are rebuilt.
					this.SetRectDuctflatComboBox();
					_key = this.keyPlan;
					this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "RectDuct.RouteType" + _key, 0);
					if (this.RouteNo == 0) this.RouteType = 0;
					this.checkBoxFlexLength.Enabled=false;
					this.comboBoxWithUnitFlexLength.Enabled=false;
					this.comboBoxWithHeadlineConnect.Enabled=true;
					// The list is refilled for this mode and the captured connection type is
					// reselected, so the choice carries across modes.
					comboBoxWithHeadlineConnect.Items.Clear();
					string key = "直付け";
					comboBoxWithHeadlineConnect.Items.Add(key);
					key = "直付け(ホッパー)";
					comboBoxWithHeadlineConnect.Items.Add(key);
					key = "割込み";
					comboBoxWithHeadlineConnect.Items.Add(key);
					this.ConnectShapeType = connectType;

					break;
				// Cardboard duct offers only two connection items; index 1 maps to
				// ConnectShapeType 3.
				case PanelMode.RectCardboardDuct:
					this.SetRectDuctflatComboBox();
					_key = this.keyPlan;
					this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "RectCardboardDuct.RouteType" + _key, 0);
					if (this.RouteNo == 0) this.RouteType = 0;
					this.checkBoxFlexLength.Enabled=false;
					this.comboBoxWithUnitFlexLength.Enabled=false;
					this.comboBoxWithHeadlineConnect.Enabled=true;
					comboBoxWithHeadlineConnect.Items.Clear();
					key = "直付け";
					comboBoxWithHeadlineConnect.Items.Add(key);
					key = "割込み";
					comboBoxWithHeadlineConnect.Items.Add(key);
					this.ConnectShapeType=connectType;
					break;
				case PanelMode.Flex:
					this.flatComboBox.AddButtonItem(0, 0, "", "BranchRouteFlex1");
					this.flatComboBox.AddButtonItem(1, 0, "", "BranchRouteFlex2");
					this.flatComboBox.AddButtonItem(2, 0, "", "BranchRouteFlex4");
					_key = this.keyPlan;
					this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "Flex.RouteType" + _key, 0);
					if (this.RouteNo == 0) this.RouteType = 0;
					this.checkBoxFlexLength.Enabled=true;
					this.comboBoxWithUnitFlexLength.Enabled=true;
					// Overrides the line above: the flex length box stays enabled only if its
					// checkbox is checked.
					this.comboBoxWithUnitFlexLength.Enabled =(this.checkBoxFlexLength.Checked && this.mode==PanelMode.Flex ) ? true : false ;
					this.comboBoxWithHeadlineConnect.Enabled=false;
					break;
				}

				// Repaints the strip with the new buttons.
				this.flatComboBox.Invalidate();
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 配管経路の選択形状を返す（RouteType)
		/// </summary>
		/// <example>
		/// 0 エラー
		/// 1 つ
		/// 2 直線
		/// 3 Ｌ
		/// </example>
		public int RouteNo {
			// Maps RouteType per mode to 1, 2 or 3; indexes or modes with no case give 0. E.g.
			// Pipe 4 gives 2, Spiral 3 gives 3 and RectDuct 1 gives 3.
			get {
				int routeNo = 0;
				switch(this.mode) {
				case PanelMode.Pipe:
					switch(this.RouteType) {
					case 0: case 1:
						routeNo = 1;
						break;
					case 2: case 3: case 4:
						routeNo = 2;
						break;
					case 5: case 6:
						routeNo = 3;
						break;
					}
					break;
				case PanelMode.Spiral:
					switch(this.RouteType) {
					case 0: case 1:
						routeNo = 1;
						break;
					case 2: case 3:
						routeNo = 3;
						break;
					}
					break;
				case PanelMode.PipeDuct:
					switch(this.RouteType) {
					case 0: case 1:
						routeNo = 1;
						break;
					case 2: case 3: case 4:
						routeNo = 3;
						break;
					}
					break;
				case PanelMode.Flex:
					switch(this.RouteType) {
					case 0:
						routeNo = 1;
						break;
					case 1:
						routeNo = 2;
						break;
					case 2:
						routeNo = 3;
						break;
					}
					break;
				case PanelMode.RectDuct:
					switch(this.RouteType) {
					case 0:
						routeNo = 1;
						break;
					case 1:
						routeNo = 3;
						break;
					}
					break;
				case PanelMode.RectCardboardDuct:
					switch(this.RouteType) {
					case 0:
						routeNo = 1;
						break;
					case 1:
						routeNo = 3;
						break;
					}
					break;
				}
				return routeNo;
			}
		}

		/// <summary>
		/// 配管経路を直線を使用時の寸法を返す（ToPointの高さ寸法）
		/// </summary>
		public double Length {
			get {
				// Route number 1 has no distance, so it always returns 0 whatever the box holds.
				if ( this.RouteNo == 1 ) return 0;
				// With the reverse tracker set, a box value of 500 is returned as -500.
				if ( this.revTracker ) {
					double res = -this.textBoxWithHeadlineLength.ValueDouble;
					System.GC.KeepAlive(this);
					return res;
				} else {
					double res = this.textBoxWithHeadlineLength.ValueDouble;
					System.GC.KeepAlive(this);
					return res;
				}
			}
			set {
				// Writes the raw value; no negation is applied here.
				this.textBoxWithHeadlineLength.ValueDouble = value;
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// L字の時に垂直を入力する箇所を返す
		/// </summary>
		/// <example>
		/// 0 入力状態ではない
		/// 1 始点寄り
		/// 2 中間
		/// 3 終点寄り
		/// </example>
		public int VerticalPoint {
			// Per-mode map from RouteType to the position of the vertical leg; modes with no case,
			// such as Flex, give 0. E.g. Pipe 4 gives 2, and RectDuct always gives 1.
			get {
				int pos = 0;
				switch(this.mode) {
				case PanelMode.Pipe:
					switch(this.RouteType) {
					case 1: case 3: case 6:
						pos = 1;
						break;
					case 0: case 2: case 5:
						pos = 3;
						break;
					case 4:
						pos = 2;
						break;
					}
					break;
				case PanelMode.Spiral:
					switch(this.RouteType) {
					case 0: case 2:
						pos = 1;
						break;
					case 1: case 3:
						pos = 2;
						break;
					}
					break;
				case PanelMode.PipeDuct:
					switch(this.RouteType) {
					case 0: case 2:
						pos = 3;
						break;
					case 1: case 3:
						pos = 2;
						break;
					case 4:
						pos = 1;
						break;
					}
					break;
				case PanelMode.RectDuct:
					pos = 1;
					break;
				case PanelMode.RectCardboardDuct:
					pos = 1;
					break;
				}
				return pos;
			}
		}

		/// <summary>
		/// 結合方法を返す
		/// </summary>
		/// <example>
		/// 1 直付け
		/// 2 直付け(ホッパー)
		/// 3 割込み
		/// </example>
		public int ConnectShapeType {
			get {
				// RectDuct: index 0..2 gives 1..3, and no selection (-1) gives 1.
				if ( this.mode == PanelMode.RectDuct ) {
					int res = this.comboBoxWithHeadlineConnect.SelectedIndex;
					if ( res >= 0 && res <=2) {
						return res + 1;
					} else {
						System.GC.KeepAlive(this);
						return 1;
					}
				} else if ( this.mode == PanelMode.RectCardboardDuct ) {
					int res = this.comboBoxWithHeadlineConnect.SelectedIndex;
					if ( res >= 0 && res <=2) {
						return res != 0 ? 3 : 1;
					} else {
						System.GC.KeepAlive(this);
						return 1;
					}
				}
				// The other modes have no connection choice, so they report 1.
				return 1;
			}
			set {
				// Converts back to the two-item list, e.g. 3 becomes 2 and then index 1.
				if (this.mode == PanelMode.RectCardboardDuct && value > 1) value = value - 1;
				if ( this.comboBoxWithHeadlineConnect.Items != null ) {
					int index = value - 1;
					// A value past the last item leaves the selection unchanged.
					if ( this.comboBoxWithHeadlineConnect.Items.Count > index ) {
						this.comboBoxWithHeadlineConnect.SelectedIndex = index;
					}
				}
				System.GC.KeepAlive(this);
			}
		}



		/// <summary>
		/// Reads the slope by evaluating the box text with StringConvert.Calculate; the setter
		/// writes through ValueDouble.
		/// </summary>
		public double Slope {
			get {
				double res = ValleLia.Math.StringConvert.Calculate(this.comboBoxWithHeadlineSlope.Text);
				System.GC.KeepAlive(this);
				return res;
			}
			set {
				this.comboBoxWithHeadlineSlope.ValueDouble = value ;
				System.GC.KeepAlive(this);
			}
		}

		public bool AutoSlope {
			get {

				bool res = this.checkBoxSlope.Checked;
				System.GC.KeepAlive(this);
				return res;
			}
			set {
				this.checkBoxSlope.Checked = value;
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ルートタブ全体で使用するRouteType
		/// </summary>
		public int RouteType {
			// The route type is simply the selected button index.
			get {
				int selected = this.flatComboBox.Selected;
				System.GC.KeepAlive(this);
				return selected;
			}
			// Keeps the distance box in step with the selection, by the same rule as
			// flatComboBox_SelectedChanged.
			set {
				this.flatComboBox.Selected = value;
				if (this.RouteNo == 1) {
					this.textBoxWithHeadlineLength.Enabled = false;
				} else {
					this.textBoxWithHeadlineLength.Enabled = true;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// トラッカーを使用するかを返す
		/// </summary>
		public bool UseTracker {
			// A zero Length, which RouteNo 1 always gives, means no tracker. E.g. Pipe 3 with
			// length 500 gives true, while Pipe 5 gives false.
			get {
				if(this.Length == 0) return false;
				switch(this.mode) {
				case PanelMode.Pipe:
					if(this.RouteType == 2 || this.RouteType == 3 || this.RouteType == 4) return true;
					   break;
				case PanelMode.Spiral:
					if(this.RouteType == 2 || this.RouteType == 3) return true;
					break;
				case PanelMode.PipeDuct:
					if(this.RouteType == 2 || this.RouteType == 3 || this.RouteType == 4) return true;
					break;
				case PanelMode.Flex:
					if(this.RouteType == 1 || this.RouteType == 2) return true;
					break;
				case PanelMode.RectDuct:
					if(this.RouteType == 1) return true;
					break;
				case PanelMode.RectCardboardDuct:
					if(this.RouteType == 1) return true;
					break;
				}
				return false;
			}
		}

		/// <summary>
		/// 逆トラッカーを使用するか
		/// </summary>
		public bool RevTracker {
			get {
				return this.revTracker;
			}
			// Read by Length to negate the distance; reset by every Mode assignment.
			set {
				this.revTracker = value;
			}
		}

    /// <summary>
    /// フレキシブルの長さ
    /// </summary>
    public double FlexLength {
		// Flex length value, stored only by UpdateParameters in Flex mode.
		get {
			double res = this.comboBoxWithUnitFlexLength.ValueDouble;
			System.GC.KeepAlive(this);
			return res;
		}
		set {
			this.comboBoxWithUnitFlexLength.ValueDouble = value;
			System.GC.KeepAlive(this);
		}
	}

	/// <summary>
	/// Flex length switch; its change handler enables the flex length box in Flex mode only.
	/// </summary>
	public bool UseFlexLength {
		get {

			bool res = this.checkBoxFlexLength.Checked;
			System.GC.KeepAlive(this);
			return res;
		}
		set {
			this.checkBoxFlexLength.Checked = value;
			System.GC.KeepAlive(this);
		}
	}




		/// <summary>
		/// 設定が変更されたというイベント
		/// </summary>
		public event System.EventHandler SettingChanged;

		protected void raise_SettingChanged(System.Object value0, System.EventArgs value1) {
			// Copying to a local means a handler removed between the null check and the call
			// cannot cause a null invocation.
			System.EventHandler fk = this.SettingChanged;
			if ( (object)fk != null ) fk(value0,value1);
		}

		/// <summary>
		/// 現在のべんと形状によって、ボタンを設定する。
		/// </summary>
		private void SetRectDuctflatComboBox() {
			// Chooses the button pair from ConnectShapeType: 1, then 2, and any other value uses
			// the third pair. Other modes keep their buttons.
			if ( this.mode == PanelMode.RectDuct) {
				this.flatComboBox.ClearButtonItem();
				if ( this.ConnectShapeType == 1) {
					this.flatComboBox.AddButtonItem(0, 0, "", "BranchRouteRectDuct11");
					this.flatComboBox.AddButtonItem(1, 0, "", "BranchRouteRectDuct31");
				} else if (this.ConnectShapeType == 2) {
					this.flatComboBox.AddButtonItem(0, 0, "", "BranchRouteRectDuct12");
					this.flatComboBox.AddButtonItem(1, 0, "", "BranchRouteRectDuct32");
				} else {
					this.flatComboBox.AddButtonItem(0, 0, "", "BranchRouteRectDuct13");
					this.flatComboBox.AddButtonItem(1, 0, "", "BranchRouteRectDuct33");
				}
				// Hiding and showing the strip makes it redraw with the new buttons.
				this.flatComboBox.Visible=false;
				this.flatComboBox.Visible=true;
			}else if ( this.mode == PanelMode.RectCardboardDuct) {
				this.flatComboBox.ClearButtonItem();
				if ( this.ConnectShapeType == 1) {
					this.flatComboBox.AddButtonItem(0, 0, "", "BranchRouteRectDuct11");
					this.flatComboBox.AddButtonItem(1, 0, "", "BranchRouteRectDuct31");
				} else if (this.ConnectShapeType == 2) {
					this.flatComboBox.AddButtonItem(0, 0, "", "BranchRouteRectDuct12");
					this.flatComboBox.AddButtonItem(1, 0, "", "BranchRouteRectDuct32");
				} else {
					this.flatComboBox.AddButtonItem(0, 0, "", "BranchRouteRectDuct13");
					this.flatComboBox.AddButtonItem(1, 0, "", "BranchRouteRectDuct33");
				}
				this.flatComboBox.Visible=false;
				this.flatComboBox.Visible=true;
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 値を取得する
		/// </summary>
		public virtual void AcquireParameters() {
			// Loads in a fixed order: length (default 0), auto slope (default true), the current
			// mode's route type, the flex settings, then the connection type (default 1).
			string _key = this.keyPlan;
			// Goes through the Length setter, so the stored value lands in the box unchanged.
			this.Length = Parameters.GetDouble("CmdPanel.General.BranchCreatePanel.Length" + _key, 0);
				_key = this.keyPlan;
				this.AutoSlope = Parameters.GetBoolean("CmdPanel.General.BranchCreatePanel.AutoSlope" + _key, true);
				switch(this.Mode) {
				case PanelMode.Pipe:
					_key = this.keyPlan;
					this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "Pipe.RouteType" + _key, 0);
					break;
				case PanelMode.Spiral:
					_key = this.keyPlan;
					this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "Spiral.RouteType" + _key, 0);
					break;
				case PanelMode.Flex:
					_key = this.keyPlan;
					this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "Flex.RouteType" + _key, 0);
					break;
     case PanelMode.PipeDuct:
          _key = this.keyPlan;
         this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "PipeDuct.RouteType" + _key, 0);
		          break;
     case PanelMode.RectDuct:
          _key = this.keyPlan;
         this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "RectDuct.RouteType" + _key, 0);
		          break;
     case PanelMode.RectCardboardDuct:
          _key = this.keyPlan;
         this.RouteType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "RectCardboardDuct.RouteType" + _key, 0);
		          break;
		}

				// The flex and connection values are loaded whatever the mode, even though they
				// are saved only in Flex and rect modes.
				_key = this.keyPlan;
				this.UseFlexLength = Parameters.GetBoolean("CmdPanel.General.BranchCreatePanel." + "UseFlexLength" + _key, false);
				_key = this.keyPlan;
				this.FlexLength = Parameters.GetDouble("CmdPanel.General.BranchCreatePanel." + "FlexLength" + _key, 0);
				_key = this.keyPlan;
				this.ConnectShapeType = Parameters.GetInt32("CmdPanel.General.BranchCreatePanel." + "ConnectType" + _key, 1);

			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 値を更新する
		/// </summary>
		public virtual void UpdateParameters() {
      string _key = this.keyPlan;
      // Saves the raw box value rather than Length, so a zeroed or negated reading is never
      // stored.
      ValleLia.Application.Parameters.set_Double("CmdPanel.General.BranchCreatePanel." + "Length" + _key, this.textBoxWithHeadlineLength.ValueDouble);
      _key = this.keyPlan;
      ValleLia.Application.Parameters.set_Boolean("CmdPanel.General.BranchCreatePanel." + "AutoSlope" + _key, this.AutoSlope);
      switch (this.Mode) {
        case PanelMode.Pipe:
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "Pipe.RouteType" + _key, this.RouteType);
          break;
        case PanelMode.Spiral:
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "Spiral.RouteType" + _key, this.RouteType);
          break;
        // Flex also saves its flex length and flex switch.
        case PanelMode.Flex:
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "Flex.RouteType" + _key, this.RouteType);
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Double("CmdPanel.General.BranchCreatePanel." + "FlexLength" + _key, this.FlexLength);
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Boolean("CmdPanel.General.BranchCreatePanel." + "UseFlexLength" + _key, this.UseFlexLength);
          break;
        case PanelMode.PipeDuct:
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "PipeDuct.RouteType" + _key, this.RouteType);
          break;
        // Both rect modes share the "ConnectType" key, which holds values on the 1..3 scale that
        // the ConnectShapeType setter accepts.
        case PanelMode.RectDuct:
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "RectDuct.RouteType" + _key, this.RouteType);
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "ConnectType" + _key, this.ConnectShapeType);
          break;
        case PanelMode.RectCardboardDuct:
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "RectCardboardDuct.RouteType" + _key, this.RouteType);
          _key = this.keyPlan;
          ValleLia.Application.Parameters.set_Int32("CmdPanel.General.BranchCreatePanel." + "ConnectType" + _key, this.ConnectShapeType);
          break;
      }
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// 自動勾配変更
		/// </summary>
		private void checkBoxSlope_CheckedChanged(object sender, System.EventArgs e) {
			// Only Pipe mode ties the manual slope box to the checkbox.
			if(this.mode == PanelMode.Pipe) {
				this.comboBoxWithHeadlineSlope.Enabled = !this.checkBoxSlope.Checked;
			}
			this.raise_SettingChanged(this, e);
		}

		/// <summary>
		/// 勾配変更
		/// </summary>
		private void comboBoxWithHeadlineSlope_TextChanged(object sender, System.EventArgs e) {
			this.raise_SettingChanged(this, e);
		}
		/// <summary>
		/// 距離に関するコントロールに使用するイベントの実装
		/// </summary>
		private void textBoxWithHeadlineLength_TextChanged (object sender, System.EventArgs e) {
			raise_SettingChanged (this, e);
		}

		/// <summary>
		/// ラインタイプ変更
		/// </summary>
		private void flatComboBox_SelectedChanged(object sender, System.EventArgs e) {
			this.raise_SettingChanged(this, e);
			// Disables the distance box for route number 1, which takes no distance.
			if (this.RouteNo == 1) {
				this.textBoxWithHeadlineLength.Enabled = false;
			} else {
				this.textBoxWithHeadlineLength.Enabled = true;
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// フレキシブル変更
		/// </summary>
		private void checkBoxFlexLength_CheckedChanged(object sender, System.EventArgs e) {
			this.raise_SettingChanged(this, e);
			// The flex length box follows the checkbox, but only in Flex mode.
			this.comboBoxWithUnitFlexLength.Enabled =(this.checkBoxFlexLength.Checked && this.mode==PanelMode.Flex ) ? true : false ;
			System.GC.KeepAlive(this);
		}
		/// <summary>
		/// 距離に関するコントロールに使用するイベントの実装
		/// </summary>
		private void comboBoxWithUnitFlexLength_TextChanged(object sender, System.EventArgs e) {
			raise_SettingChanged(this, e);
		}

		/// <summary>
		/// 矩形の結合仕方を変更したとき
		/// </summary>
		private void comboBoxWithHeadlineConnect_SelectedIndexChanged(object sender, System.EventArgs e) {
			raise_SettingChanged(this, e);
			// A new connection method changes the route button pictures, so the button set is
			// rebuilt.
			this.SetRectDuctflatComboBox();
		}
		
	}
}
