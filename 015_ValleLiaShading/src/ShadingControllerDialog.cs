/*
 * Drives a shading view's camera from a floating tool window: walking, turning, elevation, height,
 * a speed multiplier and a floor-height picker, plus screenshot, print, sweep and measure buttons
 * whose clicks are re-raised as events. Each motion button works in two modes that share the
 * actionType, actionStart, lastTime and move* budget fields. Pressing starts timerAction, which
 * after a 0.5 s hold moves the view continuously in proportion to elapsed time. Releasing before
 * that turns the press into a click: a fixed amount is added to a budget that timerClick then
 * spends at triple speed until it reaches zero. View changes made elsewhere come back through the
 * public On...Changed methods, which set the event* flags while they update the slider, dial or
 * combo box. Every motion path reads and writes ShadingPanel.View, so the owner assigns
 * ShadingPanel before any of these handlers can run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Shading {

	/// <summary>
	/// CGコントローラのダイアログです。
	/// </summary>
	public class ShadingControllerDialog : Form, IHelpTopic {

		#region メンバー変数の定義

		/// <summary>
		/// 上矢印ボタンです。
		/// </summary>
		private ImageButton buttonHeightUp;

		/// <summary>
		/// 下矢印ボタンです。
		/// </summary>
		private ImageButton buttonHeightDown;

		/// <summary>
		/// スクリーンショットボタンです。
		/// </summary>
		private ImageButton buttonScreen;

		/// <summary>
		/// CGコントローラボタンです。
		/// </summary>
		private ShadingControllerButton buttonController;

		/// <summary>
		/// Shows the per-click walk step already multiplied by ShadingSettings.Speed, so every
		/// reader divides by Speed to recover the base length and every writer multiplies by it.
		/// </summary>
		private TextBoxWithHeadline textBoxClickLength;

		/// <summary>
		/// リセットボタンです。
		/// </summary>
		private ImageButton buttonElevationReset;

		/// <summary>
		/// 上矢印ボタンです（仰角）。
		/// </summary>
		private ImageButton buttonElevationUp;

		/// <summary>
		/// 下矢印ボタンです（仰角）。
		/// </summary>
		private ImageButton buttonElevationDown;

		/// <summary>
		/// 速度ラベルです。
		/// </summary>
		private Label labelSpeed;

		/// <summary>
		/// 移動ラベルです。
		/// </summary>
		private Label label1;

		/// <summary>
		/// 高さ移動ラベルです。
		/// </summary>
		private Label label4;

		/// <summary>
		/// Per-click height step, kept without any speed factor; buttonHeight_MouseUp adds its
		/// value to moveHeight and GetHeightPitch returns it unchanged.
		/// </summary>
		private TextBoxWithUnit textBoxHeightPitch;

		/// <summary>
		/// ボタン押下中の動作タイマーです。
		/// </summary>
		private System.Windows.Forms.Timer timerAction;

		/// <summary>
		/// クリック時の動作タイマーです。
		/// </summary>
		private System.Windows.Forms.Timer timerClick;

		/// <summary>
		/// 最終実行日です。
		/// </summary>
		private DateTime lastTime;

		/// <summary>
		/// 動作タイプです。
		/// </summary>
		private ActionTypes actionType = ActionTypes.None;

		/// <summary>
		/// ボタン動作中のフラグです。
		/// </summary>
		private bool actionStart;

		/// <summary>
		/// クリック時の移動の移動量です。
		/// </summary>
		private double moveLength;

		/// <summary>
		/// クリック時の回転量です。
		/// </summary>
		private double moveAngle;

		/// <summary>
		/// クリック時の仰角の移動量です。
		/// </summary>
		private double moveElevation;

		/// <summary>
		/// クリック時の高さの移動量です。
		/// </summary>
		private double moveHeight;

		/// <summary>
		/// 画面から変更イベントかを取得するためのフラグです。
		/// </summary>
		private bool eventElevation;

		/// <summary>
		/// 画面から変更イベントかを取得するためのフラグです。
		/// </summary>
		private bool eventPositionZ;

		/// <summary>
		/// 画面から変更イベントかを取得するためのフラグです。
		/// </summary>
		private bool eventDirection;

		/// <summary>
		/// 基準高さ項目がフォーカス中フラグです。
		/// </summary>
		private bool isFocusFloorHeight;

		/// <summary>
		/// CGパネルです。
		/// </summary>
		public ShadingPanel ShadingPanel;

		/// <summary>
		/// スライドコントロールです。
		/// </summary>
		private ImageTrackBar trackBarElevation;

		/// <summary>
		/// 速度のスライドバーです。
		/// </summary>
		private ImageTrackBar imageTrackBar1;

		/// <summary>
		/// 速度のホームボタンです。
		/// </summary>
		private ImageButton imageButton1;

		/// <summary>
		/// フォーカスのダミーボタンです。
		/// </summary>
		private Button buttonDumy;

		/// <summary>
		/// Height-lock check box; its CheckedChanged handler copies the state into
		/// ShadingPanel.IsHeightLock, and the IsHeightLock property reads and writes it.
		/// </summary>
		private CheckBox checkBoxFloorHeight;

		/// <summary>
		/// Floor-height picker; updates made from the view run with eventPositionZ set so its
		/// SelectedChanged handler does not start a height animation, while user selections animate
		/// the view to the chosen BaseHeight.
		/// </summary>
		private FloorHeightComboBox comboBoxFloorHeight;

		private Label label2;

		/// <summary>
		/// Sweep toggle; its check change is re-raised as SweepCheckChanged with this dialog as
		/// sender.
		/// </summary>
		private ImageCheckButton checkBoxSweep;

		/// <summary>
		/// Parent of every interactive control, so EnabledControls enables or disables all of them
		/// at once through this panel.
		/// </summary>
		private Panel panel1;

		/// <summary>
		/// Measure toggle; its check change is re-raised as MeasureCheckChanged.
		/// </summary>
		private ImageCheckButton buttonMeasure;

		/// <summary>
		/// Print button; its click is re-raised as PrintClick.
		/// </summary>
		private ImageButton buttonPrint;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region 列挙型の定義

		/// <summary>
		/// CGコントローラのボタンタイプを表します。
		/// </summary>
		public enum ActionTypes {
			/// <summary>
			/// 動作しない。
			/// </summary>
			None,
			/// <summary>
			/// 前に進む。
			/// </summary>
			MoveFront,
			/// <summary>
			/// 後ろに下がる。
			/// </summary>
			MoveBack,
			/// <summary>
			/// 左移動する。
			/// </summary>
			MoveLeft,
			/// <summary>
			/// 右移動する。
			/// </summary>
			MoveRight,
			/// <summary>
			/// 左90度回転する。
			/// </summary>
			RouteLeft90,
			/// <summary>
			/// 右90度回転する。
			/// </summary>
			RouteRight90,
			/// <summary>
			/// アナログ歩く、方向を変更する。
			/// </summary>
			MoveAnalog,
			/// <summary>
			/// 仰角上矢印ボタンを表します。
			/// </summary>
			ElevationUp,
			/// <summary>
			/// 仰角下矢印ボタンを表します。
			/// </summary>
			ElevationDown,
			/// <summary>
			/// 上矢印ボタンを表します。
			/// </summary>
			HeightUp,
			/// <summary>
			/// 下矢印ボタンを表します。
			/// </summary>
			HeightDown,
			/// <summary>
			/// 高さ編集上矢印ボタンを表します。
			/// </summary>
			HeightEditUp,
			/// <summary>
			/// 高さ編集下矢印ボタンを表します。
			/// </summary>
			HeightEditDown,
		}
		#endregion

		#region コンストラクタ・デストラクタ

		/// <summary>
		/// 新しいインスタンスを初期化します。
		/// </summary>
		public ShadingControllerDialog() {
			// If any setup step throws, the catch disposes the partly built form and rethrows, so
			// no half-initialised window with live controls is left behind.
			try {
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// 開始前の一度だけフォーカスする。
				this.buttonDumy.Focus();

				// The controller reports each region as its own event: motion regions go through
				// TimerStart, the compass events turn by animation or jump, and ButtonUp decides
				// between continuous motion and a single click step.
				this.buttonController.ButtonClickFront += new EventHandler(this.OnButtonClickFront);
				this.buttonController.ButtonClickBack += new EventHandler(this.OnButtonClickBack);
				this.buttonController.ButtonClickMoveLeft += new EventHandler(this.OnButtonClickMoveLeft);
				this.buttonController.ButtonClickMoveRight += new EventHandler(this.OnButtonClickMoveRight);
				this.buttonController.ButtonClickLeft90 += new EventHandler(this.OnButtonClickLeft90);
				this.buttonController.ButtonClickRight90 += new EventHandler(this.OnButtonClickRight90);
				this.buttonController.ButtonClickAnalog += new EventHandler(this.OnButtonClickAnalog);
				// Both compass events pass the target direction as a boxed double in the sender
				// argument, which their handlers unbox instead of treating it as a control.
				this.buttonController.ButtonClickNews += new EventHandler(this.OnButtonClickNews);
				this.buttonController.ButtonClickAnalogNews += new EventHandler(this.OnButtonClickAnalogNews);
				this.buttonController.ButtonClickNone += new EventHandler(this.OnButtonClickNone);
				this.buttonController.ButtonUp += new EventHandler(this.OnButtonUp);

				// The elevation slider spans 0 to 180 with 90 in the middle; the slider value and
				// view.Elevation are used as the same number in both directions, and
				// buttonElevationReset_Click animates back to 90.
				this.trackBarElevation.Maximum = 90 * 2;
				this.trackBarElevation.Minimum = 0;
				this.trackBarElevation.BarValue = 90;
				// Pixel sizes here, as everywhere in this constructor, pass through
				// DpiHelper.ToDevice before use.
				this.trackBarElevation.TrackSize = new Rectangle(
					Application.DpiHelper.ToDevice(3),
					0,
					Application.DpiHelper.ToDevice(19),
					Application.DpiHelper.ToDevice(10));
				// Each image is looked up by a fixed key from Application.Images; the four images
				// give the normal and hover states of the track and of the thumb.
				this.trackBarElevation.ImageBack = Application.Images.GetOther("CG\\Elevation-n");
				this.trackBarElevation.ImageVal = Application.Images.GetOther("CG\\Elevation-btn");
				this.trackBarElevation.ImageBackHover = Application.Images.GetOther("CG\\Elevation-h");
				this.trackBarElevation.ImageValHover = Application.Images.GetOther("CG\\Elevation-btn-h");

				this.buttonElevationReset.ImageUp = Application.Images.GetOther("CG\\btn-Elevation-zero");
				this.buttonElevationReset.ImageHover = Application.Images.GetOther("CG\\btn-Elevation-zero-h");
				// Each image button gets one pressed image together with its rectangle, added to
				// the parallel ImageDowns and RectDowns lists.
				this.buttonElevationReset.ImageDowns.Add(Application.Images.GetOther("CG\\btn-Elevation-zero-d"));
				this.buttonElevationReset.RectDowns.Add(new Rectangle(0, 0, Application.DpiHelper.ToDevice(15), Application.DpiHelper.ToDevice(15)));

				this.imageTrackBar1.IsHorizontal = true;
				// The speed slider runs from -9 to 9 with 0 as neutral;
				// imageTrackBar1_ValueChanged maps a position to a multiplier between 0.1 and 10.
				this.imageTrackBar1.Maximum = 9;
				this.imageTrackBar1.Minimum = -9;
				this.imageTrackBar1.BarValue = 0;
				this.imageTrackBar1.TrackSize = new Rectangle(0, 0, Application.DpiHelper.ToDevice(10), Application.DpiHelper.ToDevice(18));
				this.imageTrackBar1.ImageBack = Application.Images.GetOther("CG\\speed-n");
				this.imageTrackBar1.ImageVal = Application.Images.GetOther("CG\\speed-btn");
				this.imageTrackBar1.ImageBackHover = Application.Images.GetOther("CG\\speed-h");
				this.imageTrackBar1.ImageValHover = Application.Images.GetOther("CG\\speed-btn-h");

				this.imageButton1.ImageUp = Application.Images.GetOther("CG\\btn-speed-reset-n");
				this.imageButton1.ImageHover = Application.Images.GetOther("CG\\btn-speed-reset-h");
				this.imageButton1.ImageDowns.Add(Application.Images.GetOther("CG\\btn-speed-reset-d"));
				this.imageButton1.RectDowns.Add(new Rectangle(0, 0, Application.DpiHelper.ToDevice(14), Application.DpiHelper.ToDevice(14)));

				this.buttonElevationUp.ImageUp = Application.Images.GetOther("CG\\btn-Elevation-up");
				this.buttonElevationUp.ImageHover = Application.Images.GetOther("CG\\btn-Elevation-up-h");
				this.buttonElevationUp.ImageDowns.Add(Application.Images.GetOther("CG\\btn-Elevation-up-d"));
				this.buttonElevationUp.RectDowns.Add(new Rectangle(0, 0, Application.DpiHelper.ToDevice(35), Application.DpiHelper.ToDevice(23)));

				this.buttonElevationDown.ImageUp = Application.Images.GetOther("CG\\btn-Elevation-down");
				this.buttonElevationDown.ImageHover = Application.Images.GetOther("CG\\btn-Elevation-down-h");
				this.buttonElevationDown.ImageDowns.Add(Application.Images.GetOther("CG\\btn-Elevation-down-d"));
				this.buttonElevationDown.RectDowns.Add(new Rectangle(0, 0, Application.DpiHelper.ToDevice(35), Application.DpiHelper.ToDevice(23)));

				this.buttonHeightUp.ImageUp = Application.Images.GetOther("CG\\btn-Height-up");
				this.buttonHeightUp.ImageHover = Application.Images.GetOther("CG\\btn-Height-up-h");
				this.buttonHeightUp.ImageDowns.Add(Application.Images.GetOther("CG\\btn-Height-up-d"));
				this.buttonHeightUp.RectDowns.Add(new Rectangle(0, 0, Application.DpiHelper.ToDevice(75), Application.DpiHelper.ToDevice(24)));

				this.buttonHeightDown.ImageUp = Application.Images.GetOther("CG\\btn-Height-down");
				this.buttonHeightDown.ImageHover = Application.Images.GetOther("CG\\btn-Height-down-h");
				this.buttonHeightDown.ImageDowns.Add(Application.Images.GetOther("CG\\btn-Height-down-d"));
				this.buttonHeightDown.RectDowns.Add(new Rectangle(0, 0, Application.DpiHelper.ToDevice(75), Application.DpiHelper.ToDevice(24)));

				this.checkBoxSweep.ImageUp = Application.Images.GetOther("CG\\btn-sweep");
				this.checkBoxSweep.ImageHover = Application.Images.GetOther("CG\\btn-sweep-h");
				this.checkBoxSweep.ImageDown = Application.Images.GetOther("CG\\btn-sweep-d");
				this.checkBoxSweep.ImageCheckUp = Application.Images.GetOther("CG\\btn-sweep-check");
				this.checkBoxSweep.ImageCheckHover = Application.Images.GetOther("CG\\btn-sweep-check-h");
				this.checkBoxSweep.ImageCheckDown = Application.Images.GetOther("CG\\btn-sweep-d");

				// Sweep and measure are toggle buttons whose CheckChanged events are wired here
				// rather than in InitializeComponent.
				this.checkBoxSweep.CheckChanged += new EventHandler(this.checkBoxSweep_CheckedChanged);

				this.buttonScreen.ImageUp = Application.Images.GetOther("CG\\btn-bmp");
				this.buttonScreen.ImageHover = Application.Images.GetOther("CG\\btn-bmp-h");
				this.buttonScreen.ImageDowns.Add(Application.Images.GetOther("CG\\btn-bmp-d"));
				this.buttonScreen.RectDowns.Add(new Rectangle(0, 0, Application.DpiHelper.ToDevice(35), Application.DpiHelper.ToDevice(30)));

				this.buttonPrint.ImageUp = Application.Images.GetOther("CG\\btn-print");
				this.buttonPrint.ImageHover = Application.Images.GetOther("CG\\btn-print-h");
				this.buttonPrint.ImageDowns.Add(Application.Images.GetOther("CG\\btn-print-d"));
				this.buttonPrint.RectDowns.Add(new Rectangle(0, 0, Application.DpiHelper.ToDevice(35), Application.DpiHelper.ToDevice(30)));

				this.buttonMeasure.ImageUp = Application.Images.GetOther("CG\\btn-measure");
				this.buttonMeasure.ImageHover = Application.Images.GetOther("CG\\btn-measure-h");
				this.buttonMeasure.ImageDown = Application.Images.GetOther("CG\\btn-measure-d");
				this.buttonMeasure.ImageCheckUp = Application.Images.GetOther("CG\\btn-measure-check");
				this.buttonMeasure.ImageCheckHover = Application.Images.GetOther("CG\\btn-measure-check-h");
				this.buttonMeasure.ImageCheckDown = Application.Images.GetOther("CG\\btn-measure-d");
				this.buttonMeasure.CheckChanged += new EventHandler(this.buttonMeasure_CheckedChanged);

				// The click-length box shows the base click length times the current speed, e.g. a
				// base of 0.5 at speed 2 shows 1.0; GetClickLength reverses the multiplication.
				double speed = Application.ShadingSettings.Speed;
				double length = Application.ShadingSettings.ControllerClickLength * speed;
				this.textBoxClickLength.ValueDouble = Calc.Round(length, 2);
				// The height step carries no speed factor and is shown as stored in settings.
				double pitch = Application.ShadingSettings.ControllerClickHeight;
				this.textBoxHeightPitch.ValueDouble = Calc.Round(pitch, 2);

				// CGパネル初期化のためシンクロ
				this.imageTrackBar1_ValueChanged(this, null);

				// タイマーの作成
				// ボタン押下後も動作する様にタイマーを作成。
				System.Windows.Forms.Timer tim;
				// The speed sync just above runs with the bar at 0, so it resets
				// ShadingSettings.Speed to 1 and rescales the click-length box, e.g. 1.0 shown at
				// speed 2 becomes 0.5.
				tim = new System.Windows.Forms.Timer();
				this.timerAction = tim;
				// timerAction ticks every 10 ms and drives held-button motion; each tick moves by
				// the real elapsed time rather than a fixed step, so uneven tick spacing does not
				// change the speed.
				tim.Interval = 10;
				this.timerAction.Tick += new EventHandler(this.TimerAction);

				// クリック時、単体移動する様にタイマーを作成。
				tim = new System.Windows.Forms.Timer();
				this.timerClick = tim;
				// timerClick also ticks every 10 ms; it spends the move* budgets set by a short
				// click and stops itself once the relevant budget reaches zero.
				tim.Interval = 10;
				this.timerClick.Tick += new EventHandler(this.ClickTimerAction);
				// GC.KeepAlive(this), used throughout this class after control access, only keeps
				// this form reachable up to that point and has no other effect.
				GC.KeepAlive(this);
			}
			catch {
				// Calls the base implementation directly, so this class's override, which disposes
				// the timers, is not run on this path.
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// 使用中のすべてのリソースをクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合はtrue、破棄されない場合はfalse。</param>
		protected override void Dispose(bool disposing) {
			// Managed cleanup disposes the two timers, which were created outside the designer
			// container, and then the container; the finally block makes the base form dispose
			// even if one of them throws.
			if (disposing) {
				try {
					Timer tim = this.timerAction;
					if (tim != null) {
						tim.Dispose();
					}
					tim = this.timerClick;
					if (tim != null) {
						tim.Dispose();
					}
					IContainer container = this.components;
					if (container != null) {
						container.Dispose();
					}
					GC.KeepAlive(this);
				}
				finally {
					base.Dispose(disposing);
				}
			}
			else {
				// The finalizer path touches no managed members and only lets the base class clean
				// up.
				base.Dispose(false);
			}
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShadingControllerDialog));
            this.labelSpeed = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxFloorHeight = new System.Windows.Forms.CheckBox();
            this.trackBarElevation = new ValleLia.Forms.Controls.ImageTrackBar();
            this.comboBoxFloorHeight = new ValleLia.Forms.Controls.FloorHeightComboBox();
            this.checkBoxSweep = new ValleLia.Forms.Controls.ImageCheckButton();
            this.textBoxHeightPitch = new ValleLia.Forms.Controls.TextBoxWithUnit();
            this.textBoxClickLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.buttonScreen = new ValleLia.Forms.Controls.ImageButton();
            this.buttonHeightDown = new ValleLia.Forms.Controls.ImageButton();
            this.buttonElevationDown = new ValleLia.Forms.Controls.ImageButton();
            this.buttonElevationUp = new ValleLia.Forms.Controls.ImageButton();
            this.buttonElevationReset = new ValleLia.Forms.Controls.ImageButton();
            this.buttonHeightUp = new ValleLia.Forms.Controls.ImageButton();
            this.imageTrackBar1 = new ValleLia.Forms.Controls.ImageTrackBar();
            this.imageButton1 = new ValleLia.Forms.Controls.ImageButton();
            this.buttonDumy = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonPrint = new ValleLia.Forms.Controls.ImageButton();
            this.buttonMeasure = new ValleLia.Forms.Controls.ImageCheckButton();
            this.buttonController = new ValleLia.Shading.ShadingControllerButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelSpeed
            // 
            resources.ApplyResources(this.labelSpeed, "labelSpeed");
            this.labelSpeed.Name = "labelSpeed";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // checkBoxFloorHeight
            // 
            resources.ApplyResources(this.checkBoxFloorHeight, "checkBoxFloorHeight");
            this.checkBoxFloorHeight.Name = "checkBoxFloorHeight";
            this.checkBoxFloorHeight.UseVisualStyleBackColor = true;
            this.checkBoxFloorHeight.CheckedChanged += new System.EventHandler(this.checkBoxFloorHeight_CheckedChanged);
            // 
            // trackBarElevation
            // 
            resources.ApplyResources(this.trackBarElevation, "trackBarElevation");
            this.trackBarElevation.BarValue = 0D;
            this.trackBarElevation.Name = "trackBarElevation";
            this.trackBarElevation.ValueChanged += new System.EventHandler(this.trackBarElevation_ValueChanged);
            // 
            // comboBoxFloorHeight
            // 
            resources.ApplyResources(this.comboBoxFloorHeight, "comboBoxFloorHeight");
            this.comboBoxFloorHeight.BaseHeight = 0D;
            this.comboBoxFloorHeight.FloorHeight = 0D;
            this.comboBoxFloorHeight.FloorName = "";
            this.comboBoxFloorHeight.Name = "comboBoxFloorHeight";
            this.comboBoxFloorHeight.SelectedChanged += new System.EventHandler(this.comboBoxFloorHeight_SelectedChanged);
            this.comboBoxFloorHeight.Leave += new System.EventHandler(this.comboBoxFloorHeight_Leave);
            this.comboBoxFloorHeight.Enter += new System.EventHandler(this.comboBoxFloorHeight_Enter);
            // 
            // checkBoxSweep
            // 
            resources.ApplyResources(this.checkBoxSweep, "checkBoxSweep");
            this.checkBoxSweep.Checked = false;
            this.checkBoxSweep.Name = "checkBoxSweep";
            // 
            // textBoxHeightPitch
            // 
            resources.ApplyResources(this.textBoxHeightPitch, "textBoxHeightPitch");
            this.textBoxHeightPitch.Name = "textBoxHeightPitch";
            this.textBoxHeightPitch.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // textBoxClickLength
            // 
            resources.ApplyResources(this.textBoxClickLength, "textBoxClickLength");
            this.textBoxClickLength.Name = "textBoxClickLength";
            this.textBoxClickLength.TextChanged += new System.EventHandler(this.textBoxClickLength_TextChanged);
            this.textBoxClickLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // buttonScreen
            // 
            resources.ApplyResources(this.buttonScreen, "buttonScreen");
            this.buttonScreen.Name = "buttonScreen";
            this.buttonScreen.ButtonClick += new System.EventHandler(this.buttonScreen_Click);
            // 
            // buttonHeightDown
            // 
            resources.ApplyResources(this.buttonHeightDown, "buttonHeightDown");
            this.buttonHeightDown.Name = "buttonHeightDown";
            this.buttonHeightDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonHeightDown_MouseDown);
            this.buttonHeightDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonHeight_MouseUp);
            // 
            // buttonElevationDown
            // 
            resources.ApplyResources(this.buttonElevationDown, "buttonElevationDown");
            this.buttonElevationDown.Name = "buttonElevationDown";
            this.buttonElevationDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonElevationDown_MouseDown);
            this.buttonElevationDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonElevation_MouseUp);
            // 
            // buttonElevationUp
            // 
            resources.ApplyResources(this.buttonElevationUp, "buttonElevationUp");
            this.buttonElevationUp.Name = "buttonElevationUp";
            this.buttonElevationUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonElevationUp_MouseDown);
            this.buttonElevationUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonElevation_MouseUp);
            // 
            // buttonElevationReset
            // 
            resources.ApplyResources(this.buttonElevationReset, "buttonElevationReset");
            this.buttonElevationReset.Name = "buttonElevationReset";
            this.buttonElevationReset.ButtonClick += new System.EventHandler(this.buttonElevationReset_Click);
            // 
            // buttonHeightUp
            // 
            resources.ApplyResources(this.buttonHeightUp, "buttonHeightUp");
            this.buttonHeightUp.Name = "buttonHeightUp";
            this.buttonHeightUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.buttonHeightUp_MouseDown);
            this.buttonHeightUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.buttonHeight_MouseUp);
            // 
            // imageTrackBar1
            // 
            resources.ApplyResources(this.imageTrackBar1, "imageTrackBar1");
            this.imageTrackBar1.BarValue = 0D;
            this.imageTrackBar1.Name = "imageTrackBar1";
            this.imageTrackBar1.ValueChanged += new System.EventHandler(this.imageTrackBar1_ValueChanged);
            // 
            // imageButton1
            // 
            resources.ApplyResources(this.imageButton1, "imageButton1");
            this.imageButton1.Name = "imageButton1";
            this.imageButton1.ButtonClick += new System.EventHandler(this.imageButton1_Click);
            // 
            // buttonDumy
            // 
            resources.ApplyResources(this.buttonDumy, "buttonDumy");
            this.buttonDumy.Name = "buttonDumy";
            this.buttonDumy.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.buttonPrint);
            this.panel1.Controls.Add(this.buttonMeasure);
            this.panel1.Controls.Add(this.buttonElevationUp);
            this.panel1.Controls.Add(this.buttonDumy);
            this.panel1.Controls.Add(this.buttonHeightUp);
            this.panel1.Controls.Add(this.imageTrackBar1);
            this.panel1.Controls.Add(this.buttonElevationReset);
            this.panel1.Controls.Add(this.trackBarElevation);
            this.panel1.Controls.Add(this.imageButton1);
            this.panel1.Controls.Add(this.comboBoxFloorHeight);
            this.panel1.Controls.Add(this.buttonElevationDown);
            this.panel1.Controls.Add(this.checkBoxFloorHeight);
            this.panel1.Controls.Add(this.buttonHeightDown);
            this.panel1.Controls.Add(this.checkBoxSweep);
            this.panel1.Controls.Add(this.buttonScreen);
            this.panel1.Controls.Add(this.textBoxHeightPitch);
            this.panel1.Controls.Add(this.buttonController);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.textBoxClickLength);
            this.panel1.Controls.Add(this.labelSpeed);
            this.panel1.Name = "panel1";
            // 
            // buttonPrint
            // 
            resources.ApplyResources(this.buttonPrint, "buttonPrint");
            this.buttonPrint.Name = "buttonPrint";
            this.buttonPrint.ButtonClick += new System.EventHandler(this.buttonPrint_Click);
            // 
            // buttonMeasure
            // 
            resources.ApplyResources(this.buttonMeasure, "buttonMeasure");
            this.buttonMeasure.Checked = false;
            this.buttonMeasure.Name = "buttonMeasure";
            // 
            // buttonController
            // 
            resources.ApplyResources(this.buttonController, "buttonController");
            this.buttonController.DirectionAngle = 0D;
            this.buttonController.Name = "buttonController";
            // 
            // ShadingControllerDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShadingControllerDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Activated += new System.EventHandler(this.ShadingControllerDialog_Activated);
            this.Deactivate += new System.EventHandler(this.ShadingControllerDialog_Deactivate);
            this.Click += new System.EventHandler(this.ShadingControllerDialog_Click);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		#region プロパティの定義

		/// <summary>
		/// アクティブになっても親ウインドウが使用不可にならないためにフォーカスになっても親ウインドウをアクティブしようとしない・getonly。
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			// Returning true lets the tool window appear without taking activation from the window
			// that owns it.
			get {
				return true;
			}
		}

		/// <summary>
		/// 基準高さ用チェックボックスのチェックフラグを取得・設定します。
		/// </summary>
		public bool IsHeightLock
		{
			get {
				bool ret = this.checkBoxFloorHeight.Checked;
				GC.KeepAlive(this);
				return ret;
			}
			set {
				// A change of Checked raises CheckedChanged, which pushes the new state into
				// ShadingPanel.IsHeightLock.
				this.checkBoxFloorHeight.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// スイープチェックボタンのチェックフラグを取得・設定する。
		/// </summary>
		public bool SweepChecked
		{
			get {
				bool ret = this.checkBoxSweep.Checked;
				GC.KeepAlive(this);
				return ret;
			}
			set {
				this.checkBoxSweep.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 計測チェックボタンのチェックフラグを取得・設定する。
		/// </summary>
		public bool MeasureChecked
		{
			get {
				bool ret = this.buttonMeasure.Checked;
				GC.KeepAlive(this);
				return ret;
			}
			set {
				// The button is assigned only when the value really differs from its current
				// state.
				if (this.buttonMeasure.Checked != value) {
					this.buttonMeasure.Checked = value;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// CGコントローラのボタンが動作中かを取得します・getonly。
		/// </summary>
		public bool WorkingAction
		{
			get {
				// True whenever actionType is not None; only TimerStop resets it to None, and
				// ClickTimerStop leaves it, so the type of the last click step stays recorded
				// after its animation ends.
				return this.actionType != ActionTypes.None;

			}
		}

		/// <summary>
		/// 操作可否を取得・設定する。
		/// </summary>
		public bool EnabledControls
		{
			get {
				bool ret = this.panel1.Enabled;
				GC.KeepAlive(this);
				return ret;
			}
			set {
				// Disabling the panel disables every child control at once while the window itself
				// stays enabled.
				this.panel1.Enabled = value;
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region メソッドの定義

		/// <summary>
		/// FIなどのドキュメントをデザインモードのときにF1で開くようにするトピック名を参照文字列で返す。
		/// </summary>
		/// <returns>トピック名を参照文字列が返る。</returns>
		public virtual string GetHelpTopic() {
			// Fixed topic key returned through IHelpTopic.
			return "Main.ShadingForm#CG_control";
		}

		#region 他クラスから呼出されるメソッド

		/// <summary>
		/// 仰角の変更を受ける。
		/// </summary>
		/// <param name="sender">イベントセンダ。</param>
		/// <param name="e">イベント引数。</param>
		public void OnViewElevationChanged(object sender, System.EventArgs e) {
			// eventElevation is held true while the slider is updated, so
			// trackBarElevation_ValueChanged skips writing the rounded value back; e.g. a view
			// elevation of 45.6 shows as 46 without the view being moved to 46.
			this.eventElevation = true;
			int elevation;
			ShadingView view = this.ShadingPanel.View;
			elevation = (int)Calc.Round(view.Elevation, 0);
			this.trackBarElevation.BarValue = elevation;

			// 再描画されないのでCGダイアログに再描画を依頼する。
			this.trackBarElevation.Refresh();
			this.eventElevation = false;
		}

		/// <summary>
		/// 高さの変更を受ける。
		/// </summary>
		/// <param name="sender">イベントセンダ。</param>
		/// <param name="e">イベント引数。</param>
		public void OnViewPositionZChanged(object sender, System.EventArgs e) {
			// Height changes produced by a floor-height animation are not copied back, so the
			// combo box's chosen base height is not rewritten while the view moves toward it.
			if ((this.actionType != ActionTypes.HeightEditUp) && (this.actionType != ActionTypes.HeightEditDown)) {
				// The flag blocks re-entry and tells comboBoxFloorHeight_SelectedChanged that this
				// change came from the view, not from the user.
				if (!this.eventPositionZ) {
					this.eventPositionZ = true;
					ShadingView view = this.ShadingPanel.View;
					this.comboBoxFloorHeight.BaseHeightFloorLock = Calc.Round(view.Position.Z, 0);
					this.eventPositionZ = false;
				}
			}
		}

		/// <summary>
		/// 方向変更を受ける。
		/// </summary>
		/// <param name="sender">イベントセンダ。</param>
		/// <param name="e">イベント引数。</param>
		public void OnViewDirectionAngleChanged(object sender, System.EventArgs e) {
			// Same guard pattern as the elevation path, for the controller dial; e.g. a direction
			// of 123.4 is shown as 123.
			this.eventDirection = true;
			double angle = this.ShadingPanel.Direction;
			this.buttonController.DirectionAngle = Calc.Round(angle, 0);
			this.eventDirection = false;
		}

		/// <summary>
		/// 画面マウスクリック受ける。
		/// </summary>
		/// <param name="sender">イベントセンダ。</param>
		/// <param name="e">イベント引数。</param>
		public void OnPanelMouseClick(object sender, System.EventArgs e) {
			// A click in the view cancels any held or click motion and clears all three guard
			// flags.
			this.eventElevation = false;
			this.eventPositionZ = false;
			this.eventDirection = false;
			this.TimerStop();
			this.ClickTimerStop();
		}

		/// <summary>
		/// スクリーンクリックイベントです。
		/// </summary>
		public event EventHandler ScreenClick;

		/// <summary>
		/// 印刷クリックイベントです。
		/// </summary>
		public event EventHandler PrintClick;

		/// <summary>
		/// スイープクリックイベントです。
		/// </summary>
		public event EventHandler SweepCheckChanged;

		/// <summary>
		/// 計測クリックイベントです。
		/// </summary>
		public event EventHandler MeasureCheckChanged;
		#endregion

		#region イベント ハンドラ

		/// <summary>
		/// ウィンドウが表示されるときに呼び出されるメソッド。
		/// </summary>
		/// <param name="e">イベントデータを格納する EventArgs。</param>
		protected override void OnShown(EventArgs e) {
			// Moving the window one pixel and back leaves its position unchanged but takes it
			// through two location changes after it is first shown; this is skipped when minimized
			// or maximized.
			base.OnShown(e);
			if (this.WindowState == FormWindowState.Normal) {
				this.Left++;
				this.Left--;
			}
		}

		/// <summary>
		/// アクティブでなくなったときに呼び出されるメソッド。
		/// </summary>
		/// <param name="e">空のイベントデータを格納する EventArgs。</param>
		protected override void OnDeactivate(EventArgs e) {
			base.OnDeactivate(e);

			// 状態を継続するウィジットをマウスでリセットする。
			this.buttonController.ResetRefresh();
			this.buttonHeightUp.ResetRefresh();
			this.buttonHeightDown.ResetRefresh();
			this.buttonScreen.ResetRefresh();
			this.buttonElevationReset.ResetRefresh();
			this.buttonElevationUp.ResetRefresh();
			this.buttonElevationDown.ResetRefresh();
			this.trackBarElevation.ResetRefresh();
			this.imageTrackBar1.ResetRefresh();
			this.imageButton1.ResetRefresh();
			this.buttonPrint.ResetRefresh();
			this.checkBoxSweep.ResetRefresh();
			this.buttonMeasure.ResetRefresh();

			// Motion timers otherwise stop only on a release, so losing activation also stops both
			// of them and clears the guards, which keeps a button released outside the window from
			// leaving the view moving.
			this.eventElevation = false;
			this.eventPositionZ = false;
			this.eventDirection = false;
			this.TimerStop();
			this.ClickTimerStop();
		}

		/// <summary>
		/// キーを押下したときに親で処理をする。
		/// </summary>
		/// <param name="msg">Windows メッセージです。</param>
		/// <param name="keyData">キーを表します。</param>
		/// <returns>成功したらtrueが返る。</returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// Enter while focus is inside the dialog is consumed and moves focus to the dummy
			// button, so an edited box loses focus instead of receiving the key; all other keys go
			// to the base handling.
			if (keyData.Equals(Keys.Enter) && this.ContainsFocus) {
				this.buttonDumy.Focus();
				GC.KeepAlive(this);
				return true;
			}
			else {
				return base.ProcessCmdKey(ref msg, keyData);
			}
		}

		/// <summary>
		/// ボタン操作スタートイベントハンドラです。
		/// </summary>
		/// <param name="type">操作スタートTypeです。</param>
		private void TimerStart(ActionTypes type) {
			// Switching to a different action discards unspent budgets and stops any click
			// animation; pressing the same action again keeps them, so two quick front clicks with
			// a step of 1.0 move 2.0 in total.
			if (this.actionType != type) {
				this.moveLength = 0;
				this.moveAngle = 0;
				this.moveElevation = 0;
				this.moveHeight = 0;
				this.ClickTimerStop();
			}
			// The hold timer is stopped and restarted so its next tick is measured from the new
			// lastTime.
			this.TimerStop();
			DateTime dt = DateTime.Now;
			this.lastTime = dt;
			this.actionType = type;
			// actionStart marks a press that has not yet passed the 0.5 s hold threshold; the
			// release handlers use it to tell a click from a hold.
			this.actionStart = true;
			this.timerAction.Start();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// ボタン動作中止イベントハンドラです。
		/// </summary>
		private void TimerStop() {
			// Stops only the hold timer and resets actionType to None; callers that must halt
			// everything also call ClickTimerStop.
			this.timerAction.Stop();
			this.actionType = ActionTypes.None;
		}

		/// <summary>
		/// タイマー動作中イベントハンドラです。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void TimerAction(object sender, EventArgs e) {
			if (Application.Debug) {
				// With Application.Debug on, each tick is logged with the current millisecond,
				// which shows the tick spacing.
				Application.Message.Debug("CGのデバッグ", "ShadingControllerDialog::TimerAction " + DateTime.Now.Millisecond);
			}
			DateTime dt = DateTime.Now;
			TimeSpan span = dt - this.lastTime;
			// Elapsed seconds since the last applied step, or since the press on the first ticks.
			double msec = span.TotalMilliseconds / 1000;
			// Analog drags skip the hold delay: actionStart is cleared on the first tick, so
			// motion starts at once.
			if (this.actionType == ActionTypes.MoveAnalog) {
				this.actionStart = false;
			}
			else {
				if (this.actionStart) {
					// Other actions produce nothing for 0.5 s after the press; a tick 0.3 s in
					// gives -0.2 and is skipped, while one at 0.52 s gives 0.02 s of motion and
					// ends the click phase.
					msec -= 0.5;
				}
			}
			if (!this.actionStart || msec >= 0) {
				// Once holding starts, any click animation still running is stopped so the hold
				// motion does not overlap it.
				timerClick.Stop();
				this.actionStart = false;
				this.lastTime = dt;
				// Walk and height distances share one formula, ControllerSecLength per second
				// times elapsed seconds times Speed; e.g. 2 per second over 0.01 s at speed 3
				// gives 0.06. Angle and elevation use their own per-second rates and ignore Speed.
				double cwl = Application.ShadingSettings.ControllerSecLength * msec;
				float length = (float)(Application.ShadingSettings.Speed * cwl);
				double csl = Application.ShadingSettings.ControllerSecLength * msec;
				float cspd = (float)(Application.ShadingSettings.Speed * csl);
				float angle = (float)(Application.ShadingSettings.ControllerSecAngle * msec);
				float elevation = (float)(Application.ShadingSettings.ControllerSecElevation * msec);
				ShadingView view = this.ShadingPanel.View;
				switch (this.actionType) {
					case ActionTypes.MoveFront:
						view.Walk(0, length, 0);
						break;
					case ActionTypes.MoveBack:
						view.Walk(0, -length, 0);
						break;
					case ActionTypes.MoveLeft:
						view.Walk(-length, 0, 0);
						break;
					case ActionTypes.MoveRight:
						view.Walk(length, 0, 0);
						break;
					case ActionTypes.RouteLeft90:
						view.Rotate(-angle, 0);
						break;
					case ActionTypes.RouteRight90:
						view.Rotate(angle, 0);
						break;
					case ActionTypes.MoveAnalog:
						// AnalogValue scales both motions in the same tick: Y sets the forward
						// share of the step and X the turning share.
						PointF value = this.buttonController.AnalogValue;
						view.Walk(0, (float)(value.Y * length), 0);
						view.Rotate((float)(value.X * angle), 0);
						break;
					case ActionTypes.ElevationUp:
						view.Rotate(0, -elevation);
						break;
					case ActionTypes.ElevationDown:
						view.Rotate(0, elevation);
						break;
					case ActionTypes.HeightUp:
						view.Walk(0, 0, cspd);
						break;
					case ActionTypes.HeightDown:
						view.Walk(0, 0, -cspd);
						break;
				}
				// The modified view is assigned back to ShadingPanel.View after every step.
				this.ShadingPanel.View = view;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// クリックタイマー動作スタートイベントハンドラです。
		/// </summary>
		/// <param name="type">動作Typeを表します。</param>
		private void ClickTimerStart(ActionTypes type) {
			// A click step replaces hold motion: the hold timer stops, and lastTime is reset so
			// the first click tick measures from now.
			this.timerAction.Stop();
			this.ClickTimerStop();
			DateTime dt = DateTime.Now;
			this.lastTime = dt;
			this.actionType = type;
			this.timerClick.Start();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// クリックタイマー動作中止イベントハンドラです。
		/// </summary>
		private void ClickTimerStop() {
			this.timerClick.Stop();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// クリックタイマー動作中イベントハンドラです。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void ClickTimerAction(object sender, EventArgs e) {
			if (Application.Debug) {
				Application.Message.Debug("CGのデバッグ", "ShadingControllerDialog::ClickTimerAction " + DateTime.Now.Millisecond);
			}
			// クリック時の処理は
			// 基礎量分だけ移動し、基礎量が0になるとタイマーストップ。
			DateTime dt = DateTime.Now;
			TimeSpan span = dt - this.lastTime;
			// Elapsed seconds since the previous click tick; lastTime moves forward on every tick.
			double timeLength = span.TotalMilliseconds / 1000;
			this.lastTime = dt;

			// クリック時の処理は3倍速に見える様なスピードの処理
			// 3倍速に見える様に経過時間を3倍にする
			timeLength *= 3;
			// Click steps run at three times the hold rate; with 0.01 s elapsed, 2 per second and
			// speed 1 the step is 0.06 instead of 0.02.
			double length = Application.ShadingSettings.ControllerSecLength * timeLength;
			double speed = Application.ShadingSettings.Speed * length;
			double clsl = Application.ShadingSettings.ControllerSecLength * timeLength;
			double clsp = Application.ShadingSettings.Speed * clsl;
			double cag = Application.ShadingSettings.ControllerSecAngle * timeLength;
			double elevation = Application.ShadingSettings.ControllerSecElevation * timeLength;
			// Each step is clamped to its remaining budget so the total never overshoots; with
			// 0.05 left and a computed step of 0.06, only 0.05 is moved and the budget reaches 0.
			double maxLength = this.moveLength;
			if (speed > maxLength) {
				speed = maxLength;
			}
			double maxAngle = this.moveAngle;
			if (cag > maxAngle) {
				cag = maxAngle;
			}
			double maxHeight = this.moveHeight;
			if (clsp > maxHeight) {
				clsp = maxHeight;
			}
			double maxElevation = this.moveElevation;
			if (elevation > maxElevation) {
				elevation = maxElevation;
			}

			ShadingView view = this.ShadingPanel.View;
			switch (this.actionType) {
				case ActionTypes.MoveFront:
					view.Walk(0, (float)speed, 0);
					break;
				case ActionTypes.MoveBack:
					view.Walk(0, (float)-speed, 0);
					break;
				case ActionTypes.MoveLeft:
					view.Walk((float)-speed, 0, 0);
					break;
				case ActionTypes.MoveRight:
					view.Walk((float)speed, 0, 0);
					break;
				case ActionTypes.RouteLeft90:
					view.Rotate((float)-cag, 0);
					break;
				case ActionTypes.RouteRight90:
					view.Rotate((float)cag, 0);
					break;
				// Analog has no click step, so nothing is moved for it.
				case ActionTypes.MoveAnalog:
					break;
				case ActionTypes.ElevationUp:
					view.Rotate(0, (float)-elevation);
					break;
				case ActionTypes.ElevationDown:
					view.Rotate(0, (float)elevation);
					break;
				case ActionTypes.HeightUp:
				// Floor-height animations use the same height step as the height buttons.
				case ActionTypes.HeightEditUp:
					view.Walk(0, 0, (float)clsp);
					break;
				case ActionTypes.HeightDown:
				case ActionTypes.HeightEditDown:
					view.Walk(0, 0, (float)-clsp);
					break;
			}
			this.ShadingPanel.View = view;

			// クリック時、基礎単位量移動したらタイマーをストップさせる
			switch (this.actionType) {
				case ActionTypes.MoveFront:
				case ActionTypes.MoveBack:
				case ActionTypes.MoveLeft:
				case ActionTypes.MoveRight:
					{
						// The budget decreases by what was actually moved; reaching zero or below
						// stops only the click timer and leaves actionType set.
						double ml = this.moveLength - speed;
						this.moveLength = ml;
						if (ml <= 0) {
							this.ClickTimerStop();
						}
					}
					break;
				case ActionTypes.RouteLeft90:
				case ActionTypes.RouteRight90:
					{
						double ml = this.moveAngle - cag;
						this.moveAngle = ml;
						if (ml <= 0) {
							this.ClickTimerStop();
						}
					}
					break;
				case ActionTypes.MoveAnalog:
					break;
				case ActionTypes.ElevationUp:
				case ActionTypes.ElevationDown:
					{
						double ml = this.moveElevation - elevation;
						this.moveElevation = ml;
						if (ml <= 0) {
							this.ClickTimerStop();
						}
					}
					break;
				case ActionTypes.HeightUp:
				case ActionTypes.HeightDown:
				case ActionTypes.HeightEditUp:
				case ActionTypes.HeightEditDown:
					{
						double ml = this.moveHeight - clsp;
						this.moveHeight = ml;
						if (ml <= 0) {
							this.ClickTimerStop();
						}
					}
					break;
			}
		}

		#region パブリックメソッド

		/// <summary>
		/// 基準高さを設定し、画面へ反映します。
		/// </summary>
		public void SetFloorHeight() {
			// Does nothing until the panel, its shading document and that document's Document are
			// all present.
			if (null != this.ShadingPanel && null != this.ShadingPanel.ShadingDocument && null != this.ShadingPanel.ShadingDocument.Document) {
				// The guard keeps selection changes raised while the combo box is refilled from
				// starting a height animation.
				this.eventPositionZ = true;
				this.comboBoxFloorHeight.SetFloorHeightSetting(this.ShadingPanel.ShadingDocument.Document.FloorHeightSetting);
				this.comboBoxFloorHeight.FloorName = this.ShadingPanel.ShadingDocument.FloorName;
				ShadingView view = this.ShadingPanel.View;
				this.comboBoxFloorHeight.BaseHeightFloorLock = Calc.Round(view.Position.Z, 0);
				// A document without a floor name takes the name the combo box settled on, so both
				// agree afterwards.
				if (string.IsNullOrEmpty(this.ShadingPanel.ShadingDocument.FloorName)) {
					FloorHeightComboBox combo = this.comboBoxFloorHeight;
					this.ShadingPanel.ShadingDocument.FloorName = combo.FloorName;
				}
				this.eventPositionZ = false;
			}
		}

		/// <summary>
		/// CG画面へ反映します。
		/// </summary>
		public void SetShadingView() {
			// Pulls the panel's lock state and refreshes the dial and the elevation slider from
			// the current view; the null sender and arguments are not read by those handlers.
			this.IsHeightLock = ShadingPanel.IsHeightLock;
			this.OnViewDirectionAngleChanged(null, null);
			this.OnViewElevationChanged(null, null);
		}

		/// <summary>
		/// オプション設定が変更された時に呼出されます。
		/// </summary>
		public void OptionSettingsChanged() {
			// Rebuilds both step boxes from settings as the constructor does, with the click
			// length scaled by the current Speed.
			double speed = Application.ShadingSettings.Speed;
			double length = Application.ShadingSettings.ControllerClickLength * speed;
			this.textBoxClickLength.ValueDouble = Calc.Round(length, 2);
			double pitch = Application.ShadingSettings.ControllerClickHeight;
			this.textBoxHeightPitch.ValueDouble = Calc.Round(pitch, 2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 各値を設定する。
		/// </summary>
		/// <param name="speed">速さ(実サイズを1.0として基準から +-99)を表します。</param>
		/// <param name="length">マウスで移動する時の移動量です。</param>
		/// <param name="pitch">上下移動する時の移動量です。</param>
		public void SetValue(double speed, double length, double pitch) {
			// The speed handler runs first so ShadingSettings.Speed holds the new multiplier
			// before the length is scaled; e.g. speed 1, length 0.5 and pitch 0.25 give ×2, a box
			// of 1.0 and a pitch of 0.25.
			this.imageTrackBar1.BarValue = speed;
			this.imageTrackBar1_ValueChanged(null, null);
			double baseLength = Application.ShadingSettings.Speed * length;
			this.textBoxClickLength.ValueDouble = Calc.Round(baseLength, 2);
			this.textBoxHeightPitch.ValueDouble = Calc.Round(pitch, 2);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// スライドバーの値を取得する。
		/// </summary>
		/// <returns>速さ(実サイズを1.0として基準から +-99)が返る。</returns>
		public double GetSppedBarValue() {
			// Returns the raw slider position from -9 to 9, not the multiplier, matching the speed
			// argument of SetValue.
			double ret = this.imageTrackBar1.BarValue;
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 左右移動量を値で取得する。
		/// </summary>
		/// <returns>左右移動量が返る。</returns>
		public double GetClickLength() {
			double ret;
			double basePluseLength = this.textBoxClickLength.ValueDouble;
			// Removes the speed scaling of the box, e.g. 1.0 shown at ×2 returns 0.5, the form
			// SetValue takes as its length.
			ret = basePluseLength / Application.ShadingSettings.Speed;
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// 上下移動量を値で取得する。
		/// </summary>
		/// <returns>上下移動量が返る。</returns>
		public double GetHeightPitch() {
			double ret;
			double basePluseLength = this.textBoxHeightPitch.ValueDouble;
			ret = basePluseLength;
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// プルダウンに基準高さリスト登録メソッドです。
		/// </summary>
		/// <param name="heights">高さリストを表します。</param>
		public void SetHeightHistory(double[] heights) {
			this.comboBoxFloorHeight.SetHeightHistory(heights);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// プルダウンの基準高さリストを取得メソッドです。
		/// </summary>
		/// <returns>高さリストが返る。</returns>
		public double[] GetHeightHistory() {
			double[] ret = this.comboBoxFloorHeight.GetHeightHistory();
			GC.KeepAlive(this);
			return ret;
		}
		#endregion
		#region CGパネルボタンクリック

		/// <summary>
		/// CGボタンクリックイベントハンドラ(前)。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonClickFront(object sender, EventArgs e) {
			// Every motion handler first parks focus on the dummy button so no text box or combo
			// box keeps it during camera motion.
			this.buttonDumy.Focus();
			// Whether this press becomes continuous motion or a single step is decided by the 0.5
			// s threshold in TimerAction and by OnButtonUp.
			this.TimerStart(ActionTypes.MoveFront);
		}

		/// <summary>
		/// CGボタンクリックイベントハンドラ(後)。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonClickBack(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			this.TimerStart(ActionTypes.MoveBack);
		}

		/// <summary>
		/// CGボタンクリックイベントハンドラ(左移動)。
		/// </summary>
		/// <param name="sender">イベントオブジェクトです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonClickMoveLeft(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			this.TimerStart(ActionTypes.MoveLeft);
		}

		/// <summary>
		/// CGボタンクリックイベントハンドラ(右移動)。
		/// </summary>
		/// <param name="sender">イベントオブジェクトです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonClickMoveRight(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			this.TimerStart(ActionTypes.MoveRight);
		}

		/// <summary>
		/// CGボタンクリックイベントハンドラ(左90度回転)。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonClickLeft90(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			this.TimerStart(ActionTypes.RouteLeft90);
		}

		/// <summary>
		/// CGボタンクリックイベントハンドラ(右90度回転)。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonClickRight90(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			this.TimerStart(ActionTypes.RouteRight90);
		}

		/// <summary>
		/// CGボタンクリックイベントハンドラ(アナログ移動)。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonClickAnalog(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			this.TimerStart(ActionTypes.MoveAnalog);
		}

		/// <summary>
		/// CGボタンクリックイベントハンドラ(東西南北固定ボタン)。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonClickNews(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			this.TimerStop();
			this.ClickTimerStop();
			// The difference to the current direction is brought into -180 to 180 so the turn
			// takes the shorter way; e.g. target 350 from 10 gives 340, then -20, a left turn of
			// 20.
			double move = (double)sender;
			ShadingView view = this.ShadingPanel.View;
			double myAngle = move - view.Direction;
			this.moveAngle = myAngle;
			if (myAngle > 0) {
				if (myAngle > 180) {
					this.moveAngle = myAngle - 360;
				}
			}
			else {
				if (myAngle < -180) {
					this.moveAngle = myAngle + 360;
				}
			}
			double ma = this.moveAngle;
			// The budget is stored as a positive amount and the sign is carried by the action
			// type: left for a negative difference, right otherwise.
			if (ma < 0) {
				this.moveAngle = -ma;
				this.ClickTimerStart(ActionTypes.RouteLeft90);
			}
			else {
				this.ClickTimerStart(ActionTypes.RouteRight90);
			}
		}

		/// <summary>
		/// CGボタンクリックイベントハンドラ(東西南北方位差分ゼロボタン)。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonClickAnalogNews(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			this.TimerStop();
			this.ClickTimerStop();
			double move = (double)sender;
			ShadingView view = this.ShadingPanel.View;
			// Sets the direction in one step, without a click animation.
			view.Direction = (float)move;
			this.ShadingPanel.View = view;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// CGボタンクリックイベントハンドラ(クリア)。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonClickNone(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			this.TimerStop();
			this.ClickTimerStop();
		}

		/// <summary>
		/// CGボタンクリックイベントハンドラ(リリース)。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void OnButtonUp(object sender, EventArgs e) {
			// actionStart still true means the release came before the hold threshold, so the
			// press counts as a click and adds a step to the budget.
			if (this.actionStart) {
				ActionTypes type = this.actionType;
				switch (type) {
					case ActionTypes.MoveFront:
					case ActionTypes.MoveBack:
					case ActionTypes.MoveLeft:
					case ActionTypes.MoveRight:
						{
							double val = this.moveLength;
							// Uses the box value, already scaled by Speed, added to any budget
							// left from an earlier click.
							this.moveLength = this.textBoxClickLength.ValueDouble + val;
						}
						this.ClickTimerStart(this.actionType);
						break;
					case ActionTypes.RouteLeft90:
					case ActionTypes.RouteRight90:
						{
							// Turn clicks add ControllerClickAngle from settings rather than a box
							// value.
							double val = Application.ShadingSettings.ControllerClickAngle;
							this.moveAngle += val;
						}
						this.ClickTimerStart(this.actionType);
						break;
					case ActionTypes.MoveAnalog:
					case ActionTypes.None:
						// An analog drag ends on release without any step.
						this.TimerStop();
						break;
					default:
						// Other action types restart the click timer with whatever budget they
						// already hold.
						this.ClickTimerStart(this.actionType);
						break;
				}
			}
			else {
				// After a hold, release only stops the motion.
				this.TimerStop();
			}
		}
		#endregion

		#region 仰角ボタンクリック

		/// <summary>
		/// 仰角上矢印マウスダウンハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void buttonElevationUp_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// 左ボタンか
			if (e.Button == MouseButtons.Left) {
				this.buttonDumy.Focus();
				// Only the left button starts elevation motion, with the same hold and click rules
				// as the controller.
				this.TimerStart(ActionTypes.ElevationUp);
			}
		}

		/// <summary>
		/// 仰角下矢印マウスダウンハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void buttonElevationDown_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// 左ボタンか
			if (e.Button == MouseButtons.Left) {
				this.buttonDumy.Focus();
				this.TimerStart(ActionTypes.ElevationDown);
			}
		}
		/// <summary>
		/// ボタンリリースハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void buttonElevation_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			// 左ボタンか
			if (e.Button == MouseButtons.Left) {
				if (this.actionStart) {
					// Elevation clicks add ControllerClickElevation to the remaining budget.
					double val = Application.ShadingSettings.ControllerClickElevation;
					this.moveElevation += val;
					this.ClickTimerStart(this.actionType);
				}
				else {
					this.TimerStop();
				}
			}
		}

		/// <summary>
		/// リセットボタンクリックイベントハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void buttonElevationReset_Click(object sender, System.EventArgs e) {
			this.buttonDumy.Focus();
			this.TimerStop();
			double var;
			ShadingView view = this.ShadingPanel.View;
			// Animates toward the slider's middle value 90; elevation 60 gives 30 and ElevationUp,
			// while 120 gives -30 and ElevationDown with a budget of 30.
			var = 90 - view.Elevation;
			this.moveElevation = var;
			if (var > 0) {
				this.ClickTimerStart(ActionTypes.ElevationUp);
			}
			else {
				this.moveElevation = -var;
				this.ClickTimerStart(ActionTypes.ElevationDown);
			}
		}
		#endregion

		#region 高さボタンクリック

		/// <summary>
		/// 高さ上矢印マウスダウンハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void buttonHeightUp_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// 左ボタンか
			if (e.Button == MouseButtons.Left) {
				this.buttonDumy.Focus();
				this.TimerStart(ActionTypes.HeightUp);
			}
		}

		/// <summary>
		/// 高さ下矢印マウスダウンハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void buttonHeightDown_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			// 左ボタンか
			if (e.Button == MouseButtons.Left) {
				this.buttonDumy.Focus();
				this.TimerStart(ActionTypes.HeightDown);
			}
		}
		/// <summary>
		/// 高さボタンリリースハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void buttonHeight_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			// 左ボタンか
			if (e.Button == MouseButtons.Left) {
				if (this.actionStart) {
					double val = this.moveHeight;
					// Height clicks add the pitch box value to whatever budget remains.
					this.moveHeight = this.textBoxHeightPitch.ValueDouble + val;
					this.ClickTimerStart(this.actionType);
				}
				else {
					this.TimerStop();
				}
			}
		}
		#endregion
		#region 仰角スライドコントロール

		/// <summary>
		/// 仰角コントロール値変更ハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void trackBarElevation_ValueChanged(object sender, System.EventArgs e) {
			this.buttonDumy.Focus();
			// Skipped while eventElevation is set; otherwise the slider value, rounded to a whole
			// number, becomes the view elevation and the panel repaints at once through Update.
			if (!this.eventElevation) {
				ShadingView view = this.ShadingPanel.View;
				view.Elevation = (float)Calc.Round(this.trackBarElevation.BarValue, 0);
				this.ShadingPanel.View = view;
				this.ShadingPanel.Update();
				GC.KeepAlive(this);
			}
		}
		#endregion
		#region 速度スライドコントロール

		/// <summary>
		/// 速度のスライドバー値変更ハンドラ（所謂イベントハンドラ）。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void imageTrackBar1_ValueChanged(object sender, System.EventArgs e) {
			this.buttonDumy.Focus();
			double ret = this.imageTrackBar1.BarValue;
			// Positive positions give whole multipliers and negative ones tenths: 0 gives ×1, 3
			// gives ×4, 9 gives ×10, -5 gives ×0.5, -9 gives ×0.1.
			if (ret >= 0) {
				ret = Calc.Round(ret + 1, 0);
			}
			else {
				ret = Calc.Round(ret * 0.1 + 1, 1);
			}
			this.labelSpeed.Text = "×" + ret;
			// The box is rescaled from the old speed to the new one before the new speed is
			// stored, e.g. 1.0 at ×2 becomes 2.0 at ×4; storing Speed first would divide by the
			// new multiplier instead.
			double val = this.textBoxClickLength.ValueDouble;
			double cwl = val / Application.ShadingSettings.Speed;
			this.textBoxClickLength.ValueDouble = Calc.Round(cwl * ret, 2);
			Application.ShadingSettings.Speed = (float)ret;
			this.labelSpeed.Update();
			this.textBoxClickLength.Update();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 速度のホームボタンクリックハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void imageButton1_Click(object sender, System.EventArgs e) {
			this.buttonDumy.Focus();
			// The handler is called directly after the reset so the label, the box and Speed
			// follow the new position.
			this.imageTrackBar1.BarValue = 0;
			this.imageTrackBar1_ValueChanged(null, null);
		}
		#endregion
		#region 基準高さコンボボックス

		/// <summary>
		/// 基準高さチェックボックスチェック変更イベントハンドラです。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void checkBoxFloorHeight_CheckedChanged(object sender, EventArgs e) {
			// Copies the check state into the panel on every change.
			ShadingPanel.IsHeightLock = this.IsHeightLock;
		}

		/// <summary>
		/// 基準高さコンボボックス選択変更ハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void comboBoxFloorHeight_SelectedChanged(object sender, System.EventArgs e) {
			// Only user selections animate; changes made while eventPositionZ is set are ignored.
			if (!this.eventPositionZ) {
				this.TimerStop();
				double val;
				ActionTypes ret;
				FloorHeightComboBox combo = this.comboBoxFloorHeight;
				// The selected floor name is stored in the document before the animation starts.
				this.ShadingPanel.ShadingDocument.FloorName = combo.FloorName;
				ShadingView view = this.ShadingPanel.View;
				// The sign of the difference picks the direction and its absolute value becomes
				// the budget; base 300 from 120 gives HeightEditUp with 180, base 0 from 120 gives
				// HeightEditDown with 120.
				val = this.comboBoxFloorHeight.BaseHeight - view.Position.Z;
				this.moveHeight = val;
				if (val > 0) {
					ret = ActionTypes.HeightEditUp;
				}
				else {
					ret = ActionTypes.HeightEditDown;
				}
				this.actionType = ret;
				this.moveHeight = System.Math.Abs(val);
				// ClickTimerStart stops any hold motion and animates with the type chosen above.
				this.ClickTimerStart(this.actionType);
			}
		}
		#endregion
		/// <summary>
		/// スイープチェックボックス状態変更ハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void checkBoxSweep_CheckedChanged(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			// The handler is read into a local before the null check and raised with this dialog
			// as sender and null arguments.
			EventHandler handler = this.SweepCheckChanged;
			if (handler != null) {
				handler(this, null);
			}
		}

		/// <summary>
		/// スクリーンボタンクリックイベントハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void buttonScreen_Click(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			EventHandler handler = this.ScreenClick;
			if (handler != null) {
				handler(this, null);
			}
		}

		/// <summary>
		/// 印刷ボタンクリックイベントハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void buttonPrint_Click(object sender, EventArgs e) {
			// Releases mouse capture held by the print button before listeners run.
			this.buttonPrint.Capture = false;
			this.buttonDumy.Focus();
			EventHandler handler = this.PrintClick;
			if (handler != null) {
				handler(this, null);
			}
		}

		/// <summary>
		/// 計測チェックボックス状態変更ハンドラ。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void buttonMeasure_CheckedChanged(object sender, EventArgs e) {
			this.buttonDumy.Focus();
			EventHandler handler = this.MeasureCheckChanged;
			if (handler != null) {
				handler(this, null);
			}
		}

		/// <summary>
		/// クリック時移動量テキスト変更イベントです。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void textBoxClickLength_TextChanged(object sender, EventArgs e) {
		}

		/// <summary>
		/// クリックイベントです。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void ShadingControllerDialog_Click(object sender, EventArgs e) {
			// Clicking empty form area also parks focus on the dummy button.
			this.buttonDumy.Focus();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// フォーカスを失った時イベントです。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void comboBoxFloorHeight_Leave(object sender, EventArgs e) {
			// 基準高さ設定フォーカス選択中にフォーカスが外れた時に記録する。
			if (this.isFocusFloorHeight && !this.comboBoxFloorHeight.Focused) {
				// Records at most once per focus visit: Enter sets the flag, and leaving with the
				// combo box no longer focused adds its current FloorHeight to the history and
				// clears the flag.
				this.isFocusFloorHeight = false;
				this.comboBoxFloorHeight.AddHeightHistory(this.comboBoxFloorHeight.FloorHeight);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// フォーカスを失ったイベントです。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void ShadingControllerDialog_Deactivate(object sender, EventArgs e) {
			// 基準高さ設定フォーカス選択中にフォーカスが外れた時に記録する。
			if (this.isFocusFloorHeight) {

				// Deactivation can come without a Leave, so the combo box and the form's direct
				// children are checked for focus, and the height is recorded through
				// comboBoxFloorHeight_Leave only when none of them has it.
				int index = 0;
				bool isFocus = false;
				if (this.comboBoxFloorHeight.Focused) {
					isFocus = true;
				}
				while (index < this.Controls.Count) {
					if (this.Controls[index].Focused) {
						isFocus = true;
						break;
					}
					++index;
				}
				if (!isFocus) {
					this.comboBoxFloorHeight_Leave(null, null);
				}
			}
		}

		/// <summary>
		/// フォーカスを受けた時イベントです。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void comboBoxFloorHeight_Enter(object sender, EventArgs e) {
			// Arms the one-time history record done by comboBoxFloorHeight_Leave.
			this.isFocusFloorHeight = true;
		}

		/// <summary>
		/// アクティベイトした時イベントです。
		/// </summary>
		/// <param name="sender">イベントセンダです。</param>
		/// <param name="e">イベントデータです。</param>
		private void ShadingControllerDialog_Activated(object sender, EventArgs e) {
			// On activation focus moves to the dummy button so no input control starts out
			// focused.
			this.buttonDumy.Focus();
			GC.KeepAlive(this);
		}
		#endregion
		#endregion
	}
}
