/*
 * Edits the settings of a FootingCubeLeanCreatePanel through a WinForms context panel. The
 * constructor builds the controls, and then InitParam copies the panel's current values into them
 * and sets bStarted. After that, each change handler writes its edited value back to the panel,
 * but only while bStarted is true and the panel is not null. The shape combo box selects which
 * inputs are enabled, through SetControlEnabled. The nine alignment buttons work as one exclusive
 * group by hand: each click handler checks its own button, unchecks the other eight and stores the
 * matching Alignment.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValueType = ValleLia.Forms.Controls.ValueType;

namespace ValleLia.Commands.Architecture
{
    public class FootingCubeLeanCreateContextPanel : UserControl, IMoveFocusByEnterKey
	{
		private FlatComboBox radioTypeComboBox;
		private TextBoxWithHeadline textBoxHeight1;
		private TextBoxWithHeadline textBoxWidth1;
		private TextBoxWithHeadline textBoxDepth1;
		private TextBoxWithHeadline textBoxIntervalFromTop;
		private FlatComboBox flatComboBoxFL;
		private GroupBox groupBox1;
		private FlatButton buttonAlignVRightBottom;
		private FlatButton buttonAlignVCenter;
		private FlatButton buttonAlignVBottom;
		private FlatButton buttonAlignVLeftTop;
		private FlatButton buttonAlignVLeftBottom;
		private FlatButton buttonAlignVTop;
		private FlatButton buttonAlignVRight;
		private FlatButton buttonAlignVRightTop;
		private FlatButton buttonAlignVLeft;
		private TextBoxWithHeadline textBoxDepth2;
		private TextBoxWithHeadline textBoxWidth2;
		private TextBoxWithHeadline textBoxHeight2;
		private System.ComponentModel.Container components;

		/// <summary>
		/// This is the shared settings object that every handler reads from and writes to. It may
		/// be null, and every use checks for that before touching it.
		/// </summary>
		private FootingCubeLeanCreatePanel panel;//部材作成パネル
		/// <summary>
		/// This stays false until InitParam has filled the controls. Any change event raised during
		/// construction therefore never writes a value back into the panel.
		/// </summary>
		private bool bStarted;

		public FootingCubeLeanCreateContextPanel(FootingCubeLeanCreatePanel panel)
		{
			try
			{
				// DpiHelper runs only after the controls exist, so its font setup reaches every
				// child control.
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				bStarted = false;

				this.panel = panel;

				InitParam();
			}
			catch
			{
				// If any setup step throws, the partly built control is disposed and the exception
				// is rethrown to the caller.
				base.Dispose(true);
				throw;
			}
		}

		private void DisposeComponents()
		{
			// The null check lets disposal run whether or not a container was ever assigned.
			if (components != null)
			{
				components.Dispose();
			}
		}

		/// <summary>
		/// Layout is suspended on the group box and on this control while the children are created
		/// and added, and resumed at the end. Each ApplyResources call takes localized size,
		/// position and text from resources keyed by the control's name. The order of the
		/// radioTypeComboBox image keys sets the index meaning (0, 1, 2) that SetControlEnabled
		/// relies on.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FootingCubeLeanCreateContextPanel));
			this.radioTypeComboBox = new FlatComboBox();
			this.textBoxHeight1 = new TextBoxWithHeadline();
			this.textBoxWidth1 = new TextBoxWithHeadline();
			this.textBoxDepth1 = new TextBoxWithHeadline();
			this.textBoxIntervalFromTop = new TextBoxWithHeadline();
			this.flatComboBoxFL = new FlatComboBox();
			this.groupBox1 = new GroupBox();
			this.buttonAlignVRightBottom = new FlatButton();
			this.buttonAlignVCenter = new FlatButton();
			this.buttonAlignVBottom = new FlatButton();
			this.buttonAlignVLeftTop = new FlatButton();
			this.buttonAlignVLeftBottom = new FlatButton();
			this.buttonAlignVTop = new FlatButton();
			this.buttonAlignVRight = new FlatButton();
			this.buttonAlignVRightTop = new FlatButton();
			this.buttonAlignVLeft = new FlatButton();
			this.textBoxDepth2 = new TextBoxWithHeadline();
			this.textBoxWidth2 = new TextBoxWithHeadline();
			this.textBoxHeight2 = new TextBoxWithHeadline();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();

			resources.ApplyResources(this.radioTypeComboBox, "radioTypeComboBox");
			this.radioTypeComboBox.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
			this.radioTypeComboBox.FlatStyle = false;
			this.radioTypeComboBox.ItemImageKeyArray = new string[]
			{
				"RectangleTwoPoints",
				"CubeCenter",
				"RectangleFourPoints"
			};
			this.radioTypeComboBox.ItemWidth = 60;
			this.radioTypeComboBox.Name = "radioTypeComboBox";
			this.radioTypeComboBox.Selected = 0;
			this.radioTypeComboBox.ShowImage = true;
			this.radioTypeComboBox.SelectedChanged += new EventHandler(this.radioTypeComboBox_SelectedChanged);

			resources.ApplyResources(this.textBoxHeight1, "textBoxHeight1");
			this.textBoxHeight1.Name = "textBoxHeight1";
			this.textBoxHeight1.ValueType = ValueType.PositiveNumber;
			this.textBoxHeight1.TextChanged += new EventHandler(this.textBoxHeight1_TextChanged);

			resources.ApplyResources(this.textBoxWidth1, "textBoxWidth1");
			this.textBoxWidth1.Name = "textBoxWidth1";
			this.textBoxWidth1.ValueType = ValueType.PositiveNumber;
			this.textBoxWidth1.TextChanged += new EventHandler(this.textBoxWidth1_TextChanged);

			resources.ApplyResources(this.textBoxDepth1, "textBoxDepth1");
			this.textBoxDepth1.Name = "textBoxDepth1";
			this.textBoxDepth1.ValueType = ValueType.PositiveNumber;
			this.textBoxDepth1.TextChanged += new EventHandler(this.textBoxDepth1_TextChanged);

			resources.ApplyResources(this.textBoxIntervalFromTop, "textBoxIntervalFromTop");
			this.textBoxIntervalFromTop.Name = "textBoxIntervalFromTop";
			this.textBoxIntervalFromTop.ValueType = ValueType.PositiveNumber;
			this.textBoxIntervalFromTop.TextChanged += new EventHandler(this.textBoxIntervalFromTop_TextChanged);

			resources.ApplyResources(this.flatComboBoxFL, "flatComboBoxFL");
			this.flatComboBoxFL.ItemImageKeyArray = new string[0];
			this.flatComboBoxFL.ItemWidth = 60;
			this.flatComboBoxFL.Name = "flatComboBoxFL";
			this.flatComboBoxFL.Selected = 0;
			this.flatComboBoxFL.SelectedChanged += new EventHandler(this.flatComboBoxFL_SelectedChanged);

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

			resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.Click += new EventHandler(this.buttonAlignVRightBottom_Click);

			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.Click += new EventHandler(this.buttonAlignVCenter_Click);

			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.Click += new EventHandler(this.buttonAlignVBottom_Click);

			resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.Click += new EventHandler(this.buttonAlignVLeftTop_Click);

			resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.Click += new EventHandler(this.buttonAlignVLeftBottom_Click);

			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.Click += new EventHandler(this.buttonAlignVTop_Click);

			resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.Click += new EventHandler(this.buttonAlignVRight_Click);

			resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.Click += new EventHandler(this.buttonAlignVRightTop_Click);

			resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.Click += new EventHandler(this.buttonAlignVLeft_Click);

			resources.ApplyResources(this.textBoxDepth2, "textBoxDepth2");
			this.textBoxDepth2.Name = "textBoxDepth2";
			this.textBoxDepth2.ValueType = ValueType.PositiveNumber;
			this.textBoxDepth2.TextChanged += new EventHandler(this.textBoxDepth2_TextChanged);

			resources.ApplyResources(this.textBoxWidth2, "textBoxWidth2");
			this.textBoxWidth2.Name = "textBoxWidth2";
			this.textBoxWidth2.ValueType = ValueType.PositiveNumber;
			this.textBoxWidth2.TextChanged += new EventHandler(this.textBoxWidth2_TextChanged);

			resources.ApplyResources(this.textBoxHeight2, "textBoxHeight2");
			this.textBoxHeight2.Name = "textBoxHeight2";
			this.textBoxHeight2.ValueType = ValueType.PositiveNumber;
			this.textBoxHeight2.TextChanged += new EventHandler(this.textBoxHeight2_TextChanged);

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBoxDepth2);
			this.Controls.Add(this.textBoxWidth2);
			this.Controls.Add(this.textBoxHeight2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.textBoxIntervalFromTop);
			this.Controls.Add(this.flatComboBoxFL);
			this.Controls.Add(this.textBoxDepth1);
			this.Controls.Add(this.textBoxWidth1);
			this.Controls.Add(this.textBoxHeight1);
			this.Controls.Add(this.radioTypeComboBox);
			this.Name = "FootingCubeLeanCreateContextPanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// This registers only the six dimension text boxes, all in group 0, in the order Enter
		/// moves through them. The interval box and both combo boxes are left out of Enter-key
		/// navigation.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(textBoxHeight1, 0);
			list.Add(textBoxWidth1, 0);
			list.Add(textBoxDepth1, 0);
			list.Add(textBoxHeight2, 0);
			list.Add(textBoxWidth2, 0);
			list.Add(textBoxDepth2, 0);
		}

		/// <summary>
		///パネルの部材の設定を表示
		/// </summary>
		private void InitParam()
		{
			// With a null panel the controls keep their designer defaults, but bStarted is still
			// set at the end.
			if (panel != null)
			{
				// Floor names are loaded only when a floor setting exists with at least one floor.
				// Otherwise the floor combo box stays empty.
				if (panel.floorHeightSetting != null && panel.floorHeightSetting.FloorCount > 0)
				{
					FloorHeightSetting setting = panel.floorHeightSetting;//高さの設定
					flatComboBoxFL.Items.AddRange(setting.GetNamesArray());

					// This counts back from the end of the list: index = FloorCount - 2 -
					// CurrentFloorNo. For example, 5 floors with current floor 1 gives 5 - 2 - 1 =
					// 2. With 3 floors and current floor 2 the result is -1, which is clamped to
					// 0.
					int index = (-2) - panel.floorHeightSetting.CurrentFloorNo;
					index = panel.floorHeightSetting.FloorCount + index;
					index = (index >= 0) ? index : 0;
					flatComboBoxFL.Selected = index;//基礎面以上
				}

				// RadioType is applied before SetControlEnabled runs below, so the enabled state
				// matches the stored shape.
				radioTypeComboBox.Selected = panel.RadioType;
				textBoxHeight1.ValueDouble = panel.Height1;
				textBoxWidth1.ValueDouble = panel.Width1;
				textBoxDepth1.ValueDouble = panel.Depth1;
				textBoxHeight2.ValueDouble = panel.Height2;
				textBoxWidth2.ValueDouble = panel.Width2;
				textBoxDepth2.ValueDouble = panel.Depth2;
				textBoxIntervalFromTop.ValueDouble = panel.IntervalFromTop;
				// This assignment from panel.SelectedFloor takes the place of the index computed
				// above.
				flatComboBoxFL.Selected = panel.SelectedFloor;

				// All nine buttons are cleared first, so exactly one ends up checked after the
				// switch.
				buttonAlignVLeftTop.Checked = false;
				buttonAlignVTop.Checked = false;
				buttonAlignVRightTop.Checked = false;
				buttonAlignVLeft.Checked = false;
				buttonAlignVCenter.Checked = false;
				buttonAlignVRight.Checked = false;
				buttonAlignVLeftBottom.Checked = false;
				buttonAlignVBottom.Checked = false;
				buttonAlignVRightBottom.Checked = false;
				switch (panel.Position)
				{
					case Alignment.LeftBottom: buttonAlignVLeftBottom.Checked = true; break;
					case Alignment.Bottom: buttonAlignVBottom.Checked = true; break;
					case Alignment.RightBottom: buttonAlignVRightBottom.Checked = true; break;
					case Alignment.Left: buttonAlignVLeft.Checked = true; break;
					case Alignment.Center: buttonAlignVCenter.Checked = true; break;
					case Alignment.Right: buttonAlignVRight.Checked = true; break;
					// LeftTop also serves as the default, so any Alignment value not listed here
					// checks the left-top button.
					case Alignment.LeftTop: default: buttonAlignVLeftTop.Checked = true; break;
					case Alignment.Top: buttonAlignVTop.Checked = true; break;
					case Alignment.RightTop: buttonAlignVRightTop.Checked = true; break;
				}

				// This runs while bStarted is still false; enabling controls does not write
				// anything to the panel.
				this.SetControlEnabled();
			}
			bStarted = true;
		}

		/// <summary>
		/// 部材によって切り替える
		/// </summary>
		private void SetControlEnabled()
		{
			// Shapes 0 and 2 disable the first height, the first width and the alignment group,
			// while shape 1 enables them. Any other index leaves the current enabled states
			// unchanged. The first depth box, all second-set boxes and the interval box are never
			// switched here.
			int type = radioTypeComboBox.Selected;
			switch (type)
			{
				case 0:
					textBoxHeight1.Enabled = false;
					textBoxWidth1.Enabled = false;
					groupBox1.Enabled = false;
					break;
				case 1:
					textBoxHeight1.Enabled = true;
					textBoxWidth1.Enabled = true;
					groupBox1.Enabled = true;
					break;
				case 2:
					textBoxHeight1.Enabled = false;
					textBoxWidth1.Enabled = false;
					groupBox1.Enabled = false;
					break;
			}
		}

		#region イベント処理
		/// <summary>
		/// [形状]　
		/// </summary>
		private void radioTypeComboBox_SelectedChanged(object sender, EventArgs e)
		{
			// The new shape is stored before SetControlEnabled runs, so the panel and the enabled
			// inputs stay in step.
			if (bStarted && panel != null)
			{
				panel.RadioType = radioTypeComboBox.Selected;

				SetControlEnabled();
			}
		}

		/// <summary>
		/// [高さ]　
		/// </summary>
		private void textBoxHeight1_TextChanged(object sender, EventArgs e)
		{
			// This is the same pattern as every text handler below: the parsed ValueDouble is
			// copied straight to the panel on each text change, with no further checking here.
			if (bStarted)
			{
				if (panel != null)
				{
					panel.Height1 = textBoxHeight1.ValueDouble;
				}
			}
		}

		/// <summary>
		/// [幅]　
		/// </summary>
		private void textBoxWidth1_TextChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				if (panel != null)
				{
					panel.Width1 = textBoxWidth1.ValueDouble;
				}
			}
		}

		/// <summary>
		/// [奥行き]　
		/// </summary>
		private void textBoxDepth1_TextChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				if (panel != null)
				{
					panel.Depth1 = textBoxDepth1.ValueDouble;
				}
			}
		}

		/// <summary>
		/// [上部間隔]　
		/// </summary>
		private void textBoxIntervalFromTop_TextChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				if (panel != null)
				{
					panel.IntervalFromTop = textBoxIntervalFromTop.ValueDouble;
				}
			}
		}


		/// <summary>
		/// [面]　部材作成階
		/// </summary>
		private void flatComboBoxFL_SelectedChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				if (panel != null)
				{
					// The stored value is the combo box index, not the floor name.
					panel.SelectedFloor = flatComboBoxFL.Selected;
				}
			}
		}

		/// <summary>
		/// The checked states change even before bStarted is set. Only the write to the panel is
		/// guarded.
		/// </summary>
		private void buttonAlignVLeftTop_Click(object sender, EventArgs e)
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

			if (bStarted)
			{
				if (panel != null)
				{
					panel.Position = Alignment.LeftTop;
				}
			}
		}

		/// <summary>
		/// This has the same exclusive-check pattern as the left-top handler, with Alignment.Top
		/// stored.
		/// </summary>
		private void buttonAlignVTop_Click(object sender, EventArgs e)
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

			if (bStarted)
			{
				if (panel != null)
				{
					panel.Position = Alignment.Top;
				}
			}
		}

		/// <summary>
		/// This has the same exclusive-check pattern, storing Alignment.RightTop.
		/// </summary>
		private void buttonAlignVRightTop_Click(object sender, EventArgs e)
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

			if (bStarted)
			{
				if (panel != null)
				{
					panel.Position = Alignment.RightTop;
				}
			}
		}

		/// <summary>
		/// This has the same exclusive-check pattern, storing Alignment.Left.
		/// </summary>
		private void buttonAlignVLeft_Click(object sender, EventArgs e)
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

			if (bStarted)
			{
				if (panel != null)
				{
					panel.Position = Alignment.Left;
				}
			}
		}

		/// <summary>
		/// This has the same exclusive-check pattern, storing Alignment.Center.
		/// </summary>
		private void buttonAlignVCenter_Click(object sender, EventArgs e)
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

			if (bStarted)
			{
				if (panel != null)
				{
					panel.Position = Alignment.Center;
				}
			}
		}

		/// <summary>
		/// This has the same exclusive-check pattern, storing Alignment.Right.
		/// </summary>
		private void buttonAlignVRight_Click(object sender, EventArgs e)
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

			if (bStarted)
			{
				if (panel != null)
				{
					panel.Position = Alignment.Right;
				}
			}
		}

		/// <summary>
		/// This has the same exclusive-check pattern, storing Alignment.LeftBottom.
		/// </summary>
		private void buttonAlignVLeftBottom_Click(object sender, EventArgs e)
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

			if (bStarted)
			{
				if (panel != null)
				{
					panel.Position = Alignment.LeftBottom;
				}
			}
		}

		/// <summary>
		/// This has the same exclusive-check pattern, storing Alignment.Bottom.
		/// </summary>
		private void buttonAlignVBottom_Click(object sender, EventArgs e)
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

			if (bStarted)
			{
				if (panel != null)
				{
					panel.Position = Alignment.Bottom;
				}
			}
		}

		/// <summary>
		/// This has the same exclusive-check pattern, storing Alignment.RightBottom.
		/// </summary>
		private void buttonAlignVRightBottom_Click(object sender, EventArgs e)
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

			if (bStarted)
			{
				if (panel != null)
				{
					panel.Position = Alignment.RightBottom;
				}
			}
		}


		/// <summary>
		/// [L2 高さ]　
		/// </summary>
		private void textBoxHeight2_TextChanged(object sender, EventArgs e)
		{
			// The second-set text boxes feed Height2, Width2 and Depth2 in the same way as the
			// first set. They stay enabled for every shape.
			if (bStarted)
			{
				if (panel != null)
				{
					panel.Height2 = textBoxHeight2.ValueDouble;
				}
			}
		}

		/// <summary>
		/// [L2 幅]　
		/// </summary>
		private void textBoxWidth2_TextChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				if (panel != null)
				{
					panel.Width2 = textBoxWidth2.ValueDouble;
				}
			}
		}

		/// <summary>
		/// [L2 奥行き]　
		/// </summary>
		private void textBoxDepth2_TextChanged(object sender, EventArgs e)
		{
			if (bStarted)
			{
				if (panel != null)
				{
					panel.Depth2 = textBoxDepth2.ValueDouble;
				}
			}
		}
		#endregion
		/// <summary>
		/// On the disposing path the components go first. The base disposal sits in finally, so it
		/// still runs if releasing the components throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// The finalizer path passes false, so only the base class's own cleanup runs and
				// the managed components are not touched.
				base.Dispose(false);
			}
		}
	}
}
