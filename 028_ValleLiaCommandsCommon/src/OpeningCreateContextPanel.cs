/*
 * Builds a WinForms panel that shows and edits the settings of an OpeningCreatePanel object. The
 * settings are a shape type, height, width, angle, radius or diameter, and a nine-position
 * alignment choice. The constructor creates the controls, fills the angle list from the
 * application value list "Angle", stores the panel and then calls InitParam. InitParam copies the
 * panel's values into the controls and only then sets bStarted. Each change handler writes back to
 * the panel only when bStarted is true and the panel is not null, so filling the controls never
 * writes back. SetControlEnabled turns inputs on or off according to the selected shape index.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Commands;

using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;


namespace ValleLia.Commands.Common
{
	/// <summary>
	/// Implements IMoveFocusByEnterKey so that the Enter key can move focus between the size text
	/// boxes registered in MoveFocusByEnterKey.
	/// </summary>
	public class OpeningCreateContextPanel : System.Windows.Forms.UserControl, IMoveFocusByEnterKey
	{
		private ValleLia.Forms.Controls.FlatComboBox radioTypeComboBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxHeight;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWidth;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// The nine alignment buttons form a radio group kept by hand: InitParam and every click
		/// handler set exactly one of them to Checked and clear the other eight.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVCenter;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRight;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeft;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline angleComboBox;
		private ValleLia.Forms.Controls.RadiusTextBox radiusTextBox;
		/// <summary> 必要なデザイナ変数です。</summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Settings object that InitParam reads from and the handlers write to; it may be null, and
		/// then the controls keep their designer defaults and no handler writes anything.
		/// </summary>
		private OpeningCreatePanel panel;
		/// <summary>
		/// Stays false until InitParam has finished, so change events raised while the controls are
		/// being filled from the panel are not copied back into it.
		/// </summary>
		private bool bStarted;

		public OpeningCreateContextPanel(OpeningCreatePanel panel)
		{
			// If any step throws, the partly built control is disposed and the exception is
			// rethrown, so the caller never receives a half-initialised panel.
			try	{

				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// コンボボックスの内容を追加する（アプリケーション初期化ファイルから得る） 
				ValueList varray = null;
				String key = "Angle";
				// When the key has no value list, the angle combo box starts with no items but
				// still accepts typed positive values.
				varray = Application.ValueLists[key];
				if(varray != null) {
					angleComboBox.Items.AddRange(varray.GetValueArray());
				}

				// Must be false before InitParam, because InitParam sets control values that raise
				// the change events guarded by this flag.
				bStarted = false;

				// Assigned before InitParam, which reads its values.
				this.panel = panel;

				InitParam();
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose, not from the
			// finalizer.
			if( disposing )
			{
			    components?.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Windows フォーム デザイナ で生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpeningCreateContextPanel));
			this.radioTypeComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.textBoxHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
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
			this.angleComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.radiusTextBox = new ValleLia.Forms.Controls.RadiusTextBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioTypeComboBox
			// 
			this.radioTypeComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Fixed;
			this.radioTypeComboBox.FlatStyle = false;
			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenter",
        "PolyfaceFreePoints",
        "CircleCenter"};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new System.EventHandler(this.radioTypeComboBox_SelectedChanged);
			// 
			// textBoxHeight
			// 
			resources.ApplyResources(this.textBoxHeight, "textBoxHeight");
			this.textBoxHeight.MaxLength = 23;
			this.textBoxHeight.Name = "textBoxHeight";
			this.textBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.textBoxHeight.ValueChanged += new System.EventHandler(this.textBoxHeight_TextChanged);
			// 
			// textBoxWidth
			// 
			resources.ApplyResources(this.textBoxWidth, "textBoxWidth");
			this.textBoxWidth.MaxLength = 23;
			this.textBoxWidth.Name = "textBoxWidth";
			this.textBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.textBoxWidth.ValueChanged += new System.EventHandler(this.textBoxWidth_TextChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVCenter);
			this.groupBox1.Controls.Add(this.buttonAlignVBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVTop);
			this.groupBox1.Controls.Add(this.buttonAlignVRight);
			this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeft);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// buttonAlignVRightBottom
			// 
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.ButtonClick += new System.EventHandler(this.buttonAlignVRightBottom_Click);
			// 
			// buttonAlignVCenter
			// 
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.ButtonClick += new System.EventHandler(this.buttonAlignVCenter_Click);
			// 
			// buttonAlignVBottom
			// 
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.ButtonClick += new System.EventHandler(this.buttonAlignVBottom_Click);
			// 
			// buttonAlignVLeftTop
			// 
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.ButtonClick += new System.EventHandler(this.buttonAlignVLeftTop_Click);
			// 
			// buttonAlignVLeftBottom
			// 
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.ButtonClick += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
			// 
			// buttonAlignVTop
			// 
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.ButtonClick += new System.EventHandler(this.buttonAlignVTop_Click);
			// 
			// buttonAlignVRight
			// 
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.ButtonClick += new System.EventHandler(this.buttonAlignVRight_Click);
			// 
			// buttonAlignVRightTop
			// 
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.ButtonClick += new System.EventHandler(this.buttonAlignVRightTop_Click);
			// 
			// buttonAlignVLeft
			// 
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.ButtonClick += new System.EventHandler(this.buttonAlignVLeft_Click);
			// 
			// angleComboBox
			// 
			this.angleComboBox.DropDownMaximumHeight = 350;
			resources.ApplyResources(this.angleComboBox, "angleComboBox");
			this.angleComboBox.MaxLength = 23;
			this.angleComboBox.Name = "angleComboBox";
			this.angleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.SetableValueList;
			this.angleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Positive;
			this.angleComboBox.ValueChanged += new System.EventHandler(this.angleComboBox_TextChanged);
			// 
			// radiusTextBox
			// 
			resources.ApplyResources(this.radiusTextBox, "radiusTextBox");
			this.radiusTextBox.Name = "radiusTextBox";
			this.radiusTextBox.SelectedChanged += new System.EventHandler(this.radiusTextBox_SelectedChanged);
			this.radiusTextBox.TextChanged += new System.EventHandler(this.radiusTextBox_TextChanged);
			// 
			// OpeningCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.radiusTextBox);
			this.Controls.Add(this.angleComboBox);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.textBoxWidth);
			this.Controls.Add(this.textBoxHeight);
			this.Controls.Add(this.radioTypeComboBox);
			this.Name = "OpeningCreateContextPanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Registers the height and width boxes, in that order, both with the group value 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxHeight, 0);
			list.Add(this.textBoxWidth, 0);
		}


		#region アプリケーション独自コード ***************************************

		/// <summary>
		/// Setting Selected and ValueDouble here can raise change events, but those handlers do
		/// nothing while bStarted is false, so the panel's values are not rewritten with what was
		/// just read from it.
		/// </summary>
		private void InitParam()
		{
			if(this.panel != null) {
				radioTypeComboBox.Selected = panel.RadioType;
				textBoxHeight.ValueDouble = panel.Height;
				textBoxWidth.ValueDouble = panel.Width;;
				angleComboBox.ValueDouble = panel.Angle;

				radiusTextBox.Radius = panel.Radius;
				radiusTextBox.IsDiameter = panel.IsDiameter;

				// All nine buttons are cleared first, so exactly one ends up checked whatever the
				// designer state was.
				buttonAlignVLeftTop.Checked = false;
				buttonAlignVTop.Checked = false;
				buttonAlignVRightTop.Checked = false;
				buttonAlignVLeft.Checked = false;
				buttonAlignVCenter.Checked = false;
				buttonAlignVRight.Checked = false;
				buttonAlignVLeftBottom.Checked = false;
				buttonAlignVBottom.Checked = false;
				buttonAlignVRightBottom.Checked = false;
				// Maps panel.Position to its button; any value not listed checks LeftTop on screen
				// only, and panel.Position itself is left unchanged.
				if(this.panel.Position == Alignment.LeftTop) buttonAlignVLeftTop.Checked = true;
				else if(this.panel.Position == Alignment.Top) buttonAlignVTop.Checked = true;
				else if(this.panel.Position == Alignment.RightTop) buttonAlignVRightTop.Checked = true;
				else if(this.panel.Position == Alignment.Left) buttonAlignVLeft.Checked = true;
				else if(this.panel.Position == Alignment.Center) buttonAlignVCenter.Checked = true;
				else if(this.panel.Position == Alignment.Right) buttonAlignVRight.Checked = true;
				else if(this.panel.Position == Alignment.LeftBottom) buttonAlignVLeftBottom.Checked = true;
				else if(this.panel.Position == Alignment.Bottom) buttonAlignVBottom.Checked = true;
				else if(this.panel.Position == Alignment.RightBottom) buttonAlignVRightBottom.Checked = true;
				else buttonAlignVLeftTop.Checked = true;

				// Called directly because radioTypeComboBox_SelectedChanged is suppressed during
				// initialisation and would not refresh the enabled states.
				SetControlEnabled();
			}

			// Set even when panel is null; the handlers still check the panel, so nothing is
			// written in that case.
			bStarted = true;
		}

		/// <summary>
		/// The index follows the order of ItemImageKeyArray. Indexes 0 and 2 disable every input.
		/// Index 1 enables height, width, the alignment group and the angle box. Index 3 enables
		/// only the radius box, so selecting it greys out everything except radius. Any other index
		/// leaves the enabled states as they were.
		/// </summary>
		private void SetControlEnabled()
		{
			switch(radioTypeComboBox.Selected) {
				case 0:			// RectangleTwoPoints
					textBoxHeight.Enabled = false;
					textBoxWidth.Enabled = false;
					groupBox1.Enabled = false;
					angleComboBox.Enabled = false;
					radiusTextBox.Enabled = false;
					break;
				case 1:			// CubeCenter
					textBoxHeight.Enabled = true;
					textBoxWidth.Enabled = true;
					groupBox1.Enabled = true;
					angleComboBox.Enabled = true;
					radiusTextBox.Enabled = false;
					break;
				case 2:			// PolyfaceFreePoints
					textBoxHeight.Enabled = false;
					textBoxWidth.Enabled = false;
					groupBox1.Enabled = false;
					angleComboBox.Enabled = false;
					radiusTextBox.Enabled = false;
					break;
				case 3:
					textBoxHeight.Enabled = false;
					textBoxWidth.Enabled = false;
					groupBox1.Enabled = false;
					angleComboBox.Enabled = false;
					radiusTextBox.Enabled = true;
					break;
				default:
					break;
			}
		}


		/// <summary>
		/// Stores the new shape index and then refreshes which inputs are enabled; during
		/// initialisation neither step runs.
		/// </summary>
		private void radioTypeComboBox_SelectedChanged(object sender, System.EventArgs e)
		{
			if(bStarted && panel != null) {
				panel.RadioType = radioTypeComboBox.Selected;
				SetControlEnabled();
			}
		}

		/// <summary>
		/// Attached to the ValueChanged event; the box only accepts positive values.
		/// </summary>
		private void textBoxHeight_TextChanged(object sender, System.EventArgs e)
		{
			if(bStarted) {
				if(panel != null) panel.Height = textBoxHeight.ValueDouble;
			}
		}

		private void textBoxWidth_TextChanged(object sender, System.EventArgs e)
		{
			if(bStarted) {
				if(panel != null) panel.Width = textBoxWidth.ValueDouble;
			}
		}

		/// <summary>
		/// Picking a list item or typing a value both reach the panel through ValueChanged.
		/// </summary>
		private void angleComboBox_TextChanged(object sender, EventArgs e)
		{
			if(bStarted) {
				if(panel != null) panel.Angle = angleComboBox.ValueDouble;
			}
		}

		/// <summary>
		/// The radius box raises two separate events: TextChanged carries the numeric value, and
		/// SelectedChanged below carries the radius or diameter mode.
		/// </summary>
		private void radiusTextBox_TextChanged(object sender, EventArgs e)
		{
			if(bStarted) {
				if(panel != null) panel.Radius = radiusTextBox.Radius;
			}
		}

		/// <summary>
		/// Updates only the mode flag; the stored Radius is changed by the text handler, not here.
		/// </summary>
		private void radiusTextBox_SelectedChanged(object sender, EventArgs e)
		{
			if(bStarted) {
				if(panel != null) panel.IsDiameter = radiusTextBox.IsDiameter;
			}
		}

		/// <summary>
		/// The Checked states change even before bStarted is set; only the write of panel.Position
		/// is guarded.
		/// </summary>
		private void buttonAlignVLeftTop_Click(object sender, System.EventArgs e)
		{
			buttonAlignVLeftTop.Checked = true;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;

			if(bStarted) {
				if(panel != null) panel.Position = Alignment.LeftTop;
			}
		}

		/// <summary>
		/// Same pattern as the other eight alignment handlers: check this button, clear the rest,
		/// then store Alignment.Top.
		/// </summary>
		private void buttonAlignVTop_Click(object sender, System.EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = true;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;

			if(bStarted) {
				if(panel != null) panel.Position = Alignment.Top;
			}
		}

		private void buttonAlignVRightTop_Click(object sender, System.EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = true;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;

			if(bStarted) {
				if(panel != null) panel.Position = Alignment.RightTop;
			}
		}

		/// <summary>
		/// Left stands for the middle row of the left column in the three-by-three grid.
		/// </summary>
		private void buttonAlignVLeft_Click(object sender, System.EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = true;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;

			if(bStarted) {
				if(panel != null) panel.Position = Alignment.Left;
			}
		}

		/// <summary>
		/// Center is the middle cell of the grid.
		/// </summary>
		private void buttonAlignVCenter_Click(object sender, System.EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = true;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;

			if(bStarted) {
				if(panel != null) panel.Position = Alignment.Center;
			}
		}

		private void buttonAlignVRight_Click(object sender, System.EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = true;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;

			if(bStarted) {
				if(panel != null) panel.Position = Alignment.Right;
			}
		}

		/// <summary>
		/// The bottom-row handlers follow the same clear-then-check order, so exactly one button
		/// stays checked.
		/// </summary>
		private void buttonAlignVLeftBottom_Click(object sender, System.EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = true;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = false;

			if(bStarted) {
				if(panel != null) panel.Position = Alignment.LeftBottom;
			}
		}

		private void buttonAlignVBottom_Click(object sender, System.EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = true;
			buttonAlignVRightBottom.Checked = false;

			if(bStarted) {
				if(panel != null) panel.Position = Alignment.Bottom;
			}
		}

		/// <summary>
		/// Last of the nine handlers; adding a tenth alignment would need a new clear line in every
		/// handler and a new branch in InitParam.
		/// </summary>
		private void buttonAlignVRightBottom_Click(object sender, System.EventArgs e)
		{
			buttonAlignVLeftTop.Checked = false;
			buttonAlignVTop.Checked = false;
			buttonAlignVRightTop.Checked = false;
			buttonAlignVLeft.Checked = false;
			buttonAlignVCenter.Checked = false;
			buttonAlignVRight.Checked = false;
			buttonAlignVLeftBottom.Checked = false;
			buttonAlignVBottom.Checked = false;
			buttonAlignVRightBottom.Checked = true;

			if(bStarted) {
				if(panel != null) panel.Position = Alignment.RightBottom;
			}
		}
		#endregion
	}
}
