/*
 * A panel that holds the pen settings (color, width, pattern) for sprinkler heads and for their
 * spray water circle, plus whether an area is created and on which layer, and stores them in
 * Parameters under keys of the form "DesignPanel.<value type>.<name>". Changing ValueType saves
 * the current values under the old type's keys and then loads the new type's values. Two drop-down
 * buttons open modeless dialogs. The design dialog is filled from this panel and its values come
 * back through DropDown_Closed, and the area dialog works the same way through
 * AreaDropDown_Closed. Only the Paint value lives in a control, the checkbox; every other value is
 * kept in a field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Parts {
	public partial class SpotPartsCreateSprinklerDesignPanel : UserControl, ICommandChildPanel {
		private CheckBox paintCheckBox;
		private FlatButton flatButtonDlg;
		private FlatButton flatButtonArea;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Selects the Parameters key prefix, so each value type keeps its own saved settings.
		/// </summary>
		DesignPanelValueType valueType;
		/// <summary>
		/// The six collections are never read by the panel itself; they are only handed to the
		/// design dialog.
		/// </summary>
		Colors panelColors;
		Widths panelWidths;
		PatternsEx panelPatterns;
		Colors panelSprayWaterCircleColors;
		Widths panelSprayWaterCircleWidths;
		PatternsEx panelSprayWaterCirclePatterns;
		/// <summary>
		/// The layer values are not saved or loaded; they serve as the fallback shown in the dialog
		/// when the matching entity value is 0.
		/// </summary>
		short panelLayerColor;
		short panelLayerWidth;
		short panelLayerPattern;
		short panelColor;
		short panelWidth;
		short panelPattern;
		short panelSprayWaterCircleColor;
		short panelSprayWaterCircleWidth;
		short panelSprayWaterCirclePattern;
		bool panelUseDisplayDesign;
		PaintFlags panelSprayWaterCirclePaint;
		
		/// <summary>
		/// Mirrors the Checked state of the dialog's spuit button, so that the next dialog opens
		/// with the same state.
		/// </summary>
		bool spuitButtonChecked;
		bool areaCreate;
		string areaLayerName;

		/// <summary>
		/// <para>このクラスの新しいインスタンスを初期化します。</para>
		/// </summary>		
		public SpotPartsCreateSprinklerDesignPanel() {
			// The flag is set only after designer setup and font setup have both succeeded. If
			// either throws, it stays false, and the finally block disposes the base control
			// before the exception propagates.
			bool disposing = false;
			try {
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.Text = "表示";
				disposing = true;
			}
			finally { if (!disposing) base.Dispose(true); }
		}

		/// <summary>
		/// 使用されているすべてのリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose ( bool disposing ) {
			// The finally block makes sure the base control is disposed even if disposing the
			// designer components throws; GC.KeepAlive keeps the panel reachable until that point.
			if (disposing) {
				try {
					if (components != null) components.Dispose ( );
					System.GC.KeepAlive ( this );
				}
				finally { base.Dispose ( true ); }
			}
			else base.Dispose ( false );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// Layout is suspended while the three child controls take their resources. Both drop-down
		/// buttons are wired through their ButtonClick event to the handlers that open the dialogs.
		/// </summary>
		private void InitializeComponent ( ) {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager ( typeof ( SpotPartsCreateSprinklerDesignPanel ) );
			this.paintCheckBox = new System.Windows.Forms.CheckBox ( );
			this.flatButtonDlg = new ValleLia.Forms.Controls.FlatButton ( );
			this.flatButtonArea = new ValleLia.Forms.Controls.FlatButton ( );
			this.SuspendLayout ( );
			// 
			// paintCheckBox
			// 
			resources.ApplyResources ( this.paintCheckBox, "paintCheckBox" );
			this.paintCheckBox.Name = "paintCheckBox";
			this.paintCheckBox.UseVisualStyleBackColor = true;
			// 
			// flatButtonDlg
			// 
			resources.ApplyResources ( this.flatButtonDlg, "flatButtonDlg" );
			this.flatButtonDlg.DropDownButton = true;
			this.flatButtonDlg.FlatStyle = false;
			this.flatButtonDlg.Name = "flatButtonDlg";
			this.flatButtonDlg.ButtonClick += new System.EventHandler ( this.FlatButtonDlg_Click );
			// 
			// flatButtonArea
			// 
			resources.ApplyResources ( this.flatButtonArea, "flatButtonArea" );
			this.flatButtonArea.DropDownButton = true;
			this.flatButtonArea.FlatStyle = false;
			this.flatButtonArea.Name = "flatButtonArea";
			this.flatButtonArea.ButtonClick += new System.EventHandler ( this.FlatButtonArea_Click );
			// 
			// SpotPartsCreateSprinklerDesignPanel
			// 
			resources.ApplyResources ( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add ( this.flatButtonArea );
			this.Controls.Add ( this.flatButtonDlg );
			this.Controls.Add ( this.paintCheckBox );
			this.Name = "SpotPartsCreateSprinklerDesignPanel";
			this.ResumeLayout ( false );

		}
		#endregion

		/// <summary>
		/// DesignPanel.ValueType
		/// </summary>
		public DesignPanelValueType ValueType {
			get { return valueType; }
			// The order matters. UpdateParameters writes the current values under the old type's
			// keys, and only then is valueType switched and the new type's values read. Swapping
			// the two calls would store the old type's values under the new type's keys.
			set {
				// 設定パネルの値を記憶
				this.UpdateParameters ( );
				valueType = value;
				// 記憶された値を表示
				this.AcquireParameters ( );
			}
		}

		/// <summary>
		/// 色のコレクションを取得/設定を行います
		/// </summary>
		public Colors Colors {
			get { return panelColors; }
			set { panelColors = value; }
		}

		/// <summary>
		/// 実線幅のコレクションを取得/設定を行います
		/// </summary>
		public Widths Widths {
			get { return panelWidths; }
			set { panelWidths = value; }
		}

		/// <summary>
		/// 線種のコレクションを取得/設定を行います
		/// </summary>
		public PatternsEx Patterns {
			get { return panelPatterns; }
			set { panelPatterns = value; }
		}

		/// <summary>
		/// 色のコレクションを取得/設定を行います
		/// </summary>
		public Colors SprayWaterCircleColors {
			get { return panelSprayWaterCircleColors; }
			set { panelSprayWaterCircleColors = value; }
		}

		/// <summary>
		/// 実線幅のコレクションを取得/設定を行います
		/// </summary>
		public Widths SprayWaterCircleWidths {
			get { return panelSprayWaterCircleWidths; }
			set { panelSprayWaterCircleWidths = value; }
		}

		/// <summary>
		/// 線種のコレクションを取得/設定を行います
		/// </summary>
		public PatternsEx SprayWaterCirclePatterns {
			get { return panelSprayWaterCirclePatterns; }
			set { panelSprayWaterCirclePatterns = value; }
		}

		public short LayerColor {
			get { return panelLayerColor; }
			set { panelLayerColor = value; }
		}

		public short LayerWidth {
			get { return panelLayerWidth; }
			set { panelLayerWidth = value; }
		}

		/// <summary>
		/// 線種を取得/設定を行います
		/// </summary>
		public short LayerPattern {
			get { return panelLayerPattern; }
			set { panelLayerPattern = value; }
		}

		public short Color {
			get { return panelColor; }
			set { panelColor = value; }
		}

		public short Width {
			get { return panelWidth; }
			set { panelWidth = value; }
		}

		/// <summary>
		/// 線種を取得/設定を行います
		/// </summary>
		public short Pattern {
			get { return panelPattern; }
			set { panelPattern = value; }
		}

		public short SprayWaterCircleColor {
			get { return panelSprayWaterCircleColor; }
			set { panelSprayWaterCircleColor = value; }
		}

		public short SprayWaterCircleWidth {
			get { return panelSprayWaterCircleWidth; }
			set { panelSprayWaterCircleWidth = value; }
		}

		/// <summary>
		/// 線種を取得/設定を行います
		/// </summary>
		public short SprayWaterCirclePattern {
			get { return panelSprayWaterCirclePattern; }
			set { panelSprayWaterCirclePattern = value; }
		}

		/// <summary>
		/// PaintFlagを取得/設定を行います(円の塗りつぶし)
		/// </summary>
		public PaintFlags SprayWaterCirclePaint {
			get { return panelSprayWaterCirclePaint; }
			set { panelSprayWaterCirclePaint = value; }
		}

		/// <summary>
		/// PaintFlagを取得/設定を行います(幅の塗りつぶし)
		/// </summary>
		public PaintFlags Paint {
			// Reads the checkbox directly, so the result reflects the user's latest click rather
			// than a stored field.
			get {
				return paintCheckBox.Checked ? PaintFlags.On : PaintFlags.Off;

			}
			set {
				// Any value other than Off checks the box, and the getter then reports On.
				paintCheckBox.Checked = (value != PaintFlags.Off);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 表示設計を使用するかを設定します
		/// </summary>
		public bool UseDisplayDesign {
			get { return panelUseDisplayDesign; }
			set { panelUseDisplayDesign = value; }
		}

		/// <summary>
		/// PaintFlagのCheckBoxの有効／無効
		/// </summary>
		public bool EnabledPaint {
			get {bool r = paintCheckBox.Enabled; GC.KeepAlive(this); return r; }
			set { paintCheckBox.Enabled = value; GC.KeepAlive(this); }
		}

		/// <summary>
		/// PaintFlagのCheckBoxの表示／非表示
		/// </summary>
		public bool VisiblePaint {
			get { bool r = paintCheckBox.Visible; GC.KeepAlive(this); return r; }
			set { paintCheckBox.Visible = value; GC.KeepAlive(this); }
		}

		public bool SpuitButtonChecked {
			get { return spuitButtonChecked; }
			set { spuitButtonChecked = value; }
		}

		/// <summary>
		/// エリアを生成するかを設定する
		/// </summary>
		public bool AreaCreate {
			get { return areaCreate; }
			set { areaCreate = value ; }
		}

		/// <summary>
		/// エリアのレイヤー名
		/// </summary>
		public string AreaLayerName {
			get { return areaLayerName; }
			set { areaLayerName = value; }
		}

		/// <summary>
		/// ボタンの有効／無効
		/// </summary>
		public bool EnabledAreaCreate {
			// Only enables or disables the button; it leaves AreaCreate and the layer name
			// unchanged.
			get { bool r = flatButtonArea.Enabled; GC.KeepAlive(this); return r; }
			set { flatButtonArea.Enabled = value; GC.KeepAlive(this); }
		}

		/// <summary>
		/// Raised from SpuitButton_Click with the dialog's button as sender.
		/// </summary>
		public event EventHandler DesignSpuitClicked;

		/// <summary>
		/// レジストリよりパラメータを取得します
		/// </summary>
		public virtual void AcquireParameters ( ) {
			// Every key is built from the current valueType's name plus a fixed suffix. Missing
			// keys fall back to their defaults: 0 for the pen values except SprayWaterCircleWidth,
			// which defaults to 1; Off for both paint flags; true for UseDisplayDesign; false for
			// AreaCreate; and the fixed area layer name.
			this.Color = Parameters.GetInt16("DesignPanel." + this.valueType.ToString() + ".PenColor", 0);
			this.Width = Parameters.GetInt16("DesignPanel." + this.valueType.ToString() + ".PenWidth", 0);
			this.Pattern = Parameters.GetInt16("DesignPanel." + this.valueType.ToString() + ".PenPattern", 0);
			// Goes through the Paint setter, so loading also checks or clears the checkbox.
			this.Paint = Parameters.GetEnum("DesignPanel." + this.valueType.ToString() + ".Paint", PaintFlags.Off);
			this.SprayWaterCircleColor = Parameters.GetInt16("DesignPanel." + this.valueType.ToString() + ".SprayWaterCircleColor", 0);
			this.SprayWaterCircleWidth = Parameters.GetInt16("DesignPanel." + this.valueType.ToString() + ".SprayWaterCircleWidth", 1);
			this.SprayWaterCirclePattern = Parameters.GetInt16("DesignPanel." + this.valueType.ToString() + ".SprayWaterCirclePattern", 0);
			this.SprayWaterCirclePaint = Parameters.GetEnum("DesignPanel." + this.valueType.ToString() + ".SprayWaterCirclePaint", PaintFlags.Off);
			this.UseDisplayDesign = Parameters.GetBoolean ( "DesignPanel." + this.valueType.ToString ( ) + ".UseDisplayDesign", true );
			this.AreaCreate = Parameters.GetBoolean ( "DesignPanel." + this.valueType.ToString ( ) + ".AreaCreate", false );
			this.AreaLayerName = Parameters.GetString ( "DesignPanel." + this.valueType.ToString ( ) + ".AreaLayerName", "エリア(スプリンクラー)" );

			GC.KeepAlive ( this );
		}

		/// <summary>
		/// 画面の情報をレジストリに記憶します
		/// </summary>
		public virtual void UpdateParameters ( ) {
			// The key suffixes must match those in AcquireParameters exactly, or saved values will
			// not be found again. The layer values, the collections and the spuit state are not
			// stored.
			Parameters.set_Int16("DesignPanel." + this.valueType.ToString() + ".PenColor", this.Color);
			Parameters.set_Int16("DesignPanel." + this.valueType.ToString() + ".PenWidth", this.Width);
			Parameters.set_Int16("DesignPanel." + this.valueType.ToString() + ".PenPattern", this.Pattern);
			Parameters.SetValue<PaintFlags>("DesignPanel." + this.valueType.ToString() + ".Paint", this.Paint);
			Parameters.set_Int16("DesignPanel." + this.valueType.ToString() + ".SprayWaterCircleColor", this.SprayWaterCircleColor);
			Parameters.set_Int16("DesignPanel." + this.valueType.ToString() + ".SprayWaterCircleWidth", this.SprayWaterCircleWidth);
			Parameters.set_Int16("DesignPanel." + this.valueType.ToString() + ".SprayWaterCirclePattern", this.SprayWaterCirclePattern);
			Parameters.SetValue<PaintFlags>("DesignPanel." + this.valueType.ToString() + ".SprayWaterCirclePaint", this.SprayWaterCirclePaint);
			Parameters.set_Boolean("DesignPanel." + this.valueType.ToString() + ".UseDisplayDesign", this.UseDisplayDesign);
			Parameters.set_Boolean ("DesignPanel." + this.valueType.ToString ( ) + ".AreaCreate", this.AreaCreate);
			Parameters.set_String ("DesignPanel." + this.valueType.ToString ( ) + ".AreaLayerName", this.AreaLayerName);

			GC.KeepAlive ( this );
		}

		/// <summary>
		/// 指定された DropDown を IWind32Window にぶら下げて表示します
		/// </summary>
		public void ShowDropDown ( ) {
			// A new dialog is created on every call. Its size is kept, and GetDropDownBounds
			// places it next to the button's bounds, which are first converted from panel
			// coordinates to screen coordinates.
			SprinklerDesignDialog clone = new SprinklerDesignDialog ( );

			Size size = clone.Size;
			Rectangle bounds = this.flatButtonDlg.Bounds;
			Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds ( RectangleToScreen ( bounds ), size );
			clone.Bounds = rect;

			clone.Colors = this.Colors;
			clone.Widths = this.Widths;
			clone.Patterns = this.Patterns;
			clone.SprayWaterCircleColors = this.SprayWaterCircleColors;
			clone.SprayWaterCircleWidths = this.SprayWaterCircleWidths;
			clone.SprayWaterCirclePatterns = this.SprayWaterCirclePatterns;
			clone.LayerColor = this.LayerColor;
			clone.LayerWidth = this.LayerWidth;
			clone.LayerPattern = this.LayerPattern;

			// A panel value of 0 means the value follows the layer, so the dialog is shown the
			// value that takes effect. For example, with Color 0 and LayerColor 5, EntityColor
			// becomes 5, while clone.Color stays 0 so the layer choice is kept.
			if (this.Color == 0) clone.EntityColor = this.LayerColor;
			else clone.EntityColor = this.Color;
			if (this.Width == 0) clone.EntityWidth = this.LayerWidth;
			else clone.EntityWidth = this.Width;
			if (this.Pattern == 0) clone.EntityPattern = this.LayerPattern;
			else clone.EntityPattern = this.Pattern;
			clone.Color = this.Color;
			clone.Width = this.Width;
			clone.Pattern = this.Pattern;

			clone.SprayWaterCircleColor = this.SprayWaterCircleColor;
			clone.SprayWaterCircleWidth = this.SprayWaterCircleWidth;
			clone.SprayWaterCirclePattern = this.SprayWaterCirclePattern;
			clone.SprayWaterCirclePaint = this.SprayWaterCirclePaint;

			clone.UseDisplayDesign = this.UseDisplayDesign;

			// Every item of the dialog is enabled and made visible, whatever the state of this
			// panel's own controls.
			clone.EnabledColor = true;
			clone.EnabledWidth = true;
			clone.EnabledPattern = true;
			clone.EnabledSprayWaterCircleColor = true;
			clone.EnabledSprayWaterCircleWidth = true;
			clone.EnabledSprayWaterCirclePattern = true;
			clone.EnabledSprayWaterCirclePaint = true;
			clone.VisibleColor = true;
			clone.VisibleWidth = true;
			clone.VisiblePattern = true;
			clone.VisibleSprayWaterCircleColor = true;
			clone.VisibleSprayWaterCircleWidth = true;
			clone.VisibleSprayWaterCirclePattern = true;
			clone.VisibleSprayWaterCirclePaint = true;

			clone.SpuitButtonChecked = this.spuitButtonChecked;
			// The dialog is shown modeless and owned by the panel, so its results arrive only
			// through the Closed handler, not as a return value.
			clone.SpuitButtonClick += new System.EventHandler ( this.SpuitButton_Click );
			clone.Closed += new EventHandler(this.DropDown_Closed);
			clone.Show(this);
		}

		public void ShowAreaDropDown ( ) {
			// Placed the same way as the design dialog, but anchored to the area button, and given
			// only the two area values.
			SprinklerDesignAreaDialog clone = new SprinklerDesignAreaDialog ( );

			Size size = clone.Size;
			Rectangle bounds = this.flatButtonArea.Bounds;
			Rectangle rect = ValleLia.Forms.ControlPaint.GetDropDownBounds ( RectangleToScreen ( bounds ), size );
			clone.Bounds = rect;

			clone.AreaCreate = this.AreaCreate;
			clone.AreaLayerName = this.AreaLayerName;

			clone.Closed += new EventHandler ( this.AreaDropDown_Closed );
			clone.Show ( this );
		}

		/// <summary>
		/// Runs on the button's ButtonClick event, as wired in InitializeComponent.
		/// </summary>
		private void FlatButtonDlg_Click ( object sender, EventArgs e ) {
			// 指定された DropDown を IWind32Window にぶら下げて表示します
			this.ShowDropDown ( );
		}

		private void FlatButtonArea_Click ( object sender, EventArgs e ) {
			// 指定された DropDown を IWind32Window にぶら下げて表示します
			this.ShowAreaDropDown ( );
		}

		/// <summary>
		/// Takes the design values back when the design dialog closes: the pen of the heads and
		/// of the spray water circle, and whether the display design is used. Any other sender is
		/// ignored.
		/// </summary>
		private void DropDown_Closed ( object sender, EventArgs e ) {
			SprinklerDesignDialog dropdown = sender as SprinklerDesignDialog;
			if (dropdown != null) {
				// Nothing is saved here; the values reach Parameters only on the next
				// UpdateParameters call, for example when ValueType changes.
				this.Color = dropdown.Color;
				this.Width = dropdown.Width;
				this.Pattern = dropdown.Pattern;
				this.SprayWaterCircleColor = dropdown.SprayWaterCircleColor;
				this.SprayWaterCircleWidth = dropdown.SprayWaterCircleWidth;
				this.SprayWaterCirclePattern = dropdown.SprayWaterCirclePattern;
				this.SprayWaterCirclePaint = dropdown.SprayWaterCirclePaint;
				this.UseDisplayDesign = dropdown.UseDisplayDesign;
				GC.KeepAlive ( this );
			}
		}

		/// <summary>
		/// Copies the area settings back when the area dialog closes, and ignores any other sender.
		/// </summary>
		private void AreaDropDown_Closed ( object sender, EventArgs e ) {
			SprinklerDesignAreaDialog dropdown = sender as SprinklerDesignAreaDialog;
			if (dropdown != null) {
				// The string comparison is by value. Assigning both fields only when one differs
				// gives the same result as assigning them every time.
				if ( this.areaCreate != dropdown.AreaCreate ||
					 this.areaLayerName != dropdown.AreaLayerName ) {
					this.areaCreate = dropdown.AreaCreate;
					this.areaLayerName = dropdown.AreaLayerName;
				}
				GC.KeepAlive ( this );
			}
		}

		/// <summary>
		/// The sender must be a FlatButton (the dialog's spuit button); for any other sender
		/// nothing happens. Its Checked state is remembered, and the click is passed on unchanged
		/// to DesignSpuitClicked, which is a no-op when there are no subscribers.
		/// </summary>
		private void SpuitButton_Click ( object sender, EventArgs e ) {
			FlatButton button = sender as FlatButton;
			if (button != null) {
				this.spuitButtonChecked = button.Checked;
				if (DesignSpuitClicked != null) DesignSpuitClicked ( sender, e );
			}
		}

	}// SpotPartsCreateSprinklerDesignPanel
}// ValleLia.Commands.Parts
