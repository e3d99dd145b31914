/*
 * Provides a command panel for scaling. A method selector chooses between a three-point scale and
 * a scale picked from a list, with one value box visible per method, plus two check boxes for
 * parts and symbol scaling. AcquireParameters and UpdateParameters load and store these settings
 * under keys prefixed "CmdPanel.Common.ReversePanel.". A copy shown in a context form is linked to
 * the main panel through InitContextPanel, after which the copy's change handlers write each edit
 * back to the main panel. ScaleMethodChanged and ScaleChanged let the owning command react to
 * edits.
 */
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Common
{
	public class ScalePanel : UserControl, ICommandChildPanel
	{
		public enum ScaleMethodType
		{
			Select3Poiints,
			SelectScale
		}

		ComboBoxWithHeadline comboBoxScale;
		CheckBox checkBoxPartsScale;
		CheckBox checkBoxSymbolScale;
		FlatComboBox comboBoxScaleMethod;
		Panel panelCheckBox;
		ComboBoxWithHeadline comboBox3PointsScale;
		IContainer components;

		public ScalePanel()
		{
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.Text = "編集方法";

				System.String lk;
				ValueList a;
				lk = "Scale";
				// Fills the list-based scale box from the value list named "Scale" when one
				// exists; if setup throws, the partly built control is disposed and the exception
				// rethrown.
				a = Application.ValueLists[lk];
				if (a != null)
					this.comboBoxScale.Items.AddRange(a.GetValueArray());
				GC.KeepAlive(this);

			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ScalePanel));
			this.comboBoxScale = new ComboBoxWithHeadline();
			this.checkBoxPartsScale = new CheckBox();
			this.checkBoxSymbolScale = new CheckBox();
			this.comboBoxScaleMethod = new FlatComboBox();
			this.panelCheckBox = new Panel();
			this.comboBox3PointsScale = new ComboBoxWithHeadline();
			this.panelCheckBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxScale
			// 
			resources.ApplyResources(this.comboBoxScale, "comboBoxScale");
			this.comboBoxScale.Name = "comboBoxScale";
			this.comboBoxScale.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxScale.TextChanged += new EventHandler(this.Scale_TextChanged);
			// 
			// checkBoxPartsScale
			// 
			resources.ApplyResources(this.checkBoxPartsScale, "checkBoxPartsScale");
			this.checkBoxPartsScale.Name = "checkBoxPartsScale";
			this.checkBoxPartsScale.UseVisualStyleBackColor = true;
			this.checkBoxPartsScale.CheckedChanged += new EventHandler(this.CheckBox_CheckedChanged);
			// 
			// checkBoxSymbolScale
			// 
			resources.ApplyResources(this.checkBoxSymbolScale, "checkBoxSymbolScale");
			this.checkBoxSymbolScale.Name = "checkBoxSymbolScale";
			this.checkBoxSymbolScale.UseVisualStyleBackColor = true;
			this.checkBoxSymbolScale.CheckedChanged += new EventHandler(this.CheckBox_CheckedChanged);
			// 
			// comboBoxScaleMethod
			// 
			resources.ApplyResources(this.comboBoxScaleMethod, "comboBoxScaleMethod");
			this.comboBoxScaleMethod.DropDownStyle = FlatComboBox.DropDownStyleFlags.DropDownList;
			this.comboBoxScaleMethod.FlatStyle = false;
			this.comboBoxScaleMethod.ItemImageKeyArray = new string[] {
				"ScaleThreePoints",
				"ScaleOnePoint"};
			this.comboBoxScaleMethod.ItemWidth = 60;
			this.comboBoxScaleMethod.Name = "comboBoxScaleMethod";
			this.comboBoxScaleMethod.Selected = 1;
			this.comboBoxScaleMethod.ShowImage = true;
			this.comboBoxScaleMethod.SelectedChanged += new EventHandler(this.ComboBoxScaleMethod_SelectedChanged);
			// 
			// panelCheckBox
			// 
			resources.ApplyResources(this.panelCheckBox, "panelCheckBox");
			this.panelCheckBox.Controls.Add(this.checkBoxPartsScale);
			this.panelCheckBox.Controls.Add(this.checkBoxSymbolScale);
			this.panelCheckBox.Name = "panelCheckBox";
			// 
			// comboBox3PointsScale
			// 
			resources.ApplyResources(this.comboBox3PointsScale, "comboBox3PointsScale");
			this.comboBox3PointsScale.Name = "comboBox3PointsScale";
			this.comboBox3PointsScale.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// ScalePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.comboBox3PointsScale);
			this.Controls.Add(this.panelCheckBox);
			this.Controls.Add(this.comboBoxScaleMethod);
			this.Controls.Add(this.comboBoxScale);
			this.Name = "ScalePanel";
			this.panelCheckBox.ResumeLayout(false);
			this.panelCheckBox.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Main panel that this context copy mirrors its edits into; null for the main panel
		/// itself, so its handlers only raise events.
		/// </summary>
		ScalePanel panel;

		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event EventHandler ScaleMethodChanged;
		protected void raise_ScaleMethodChanged(object value0, EventArgs value1)
		{
			EventHandler eh;
			// The handler is copied to a local before the null test, so an unsubscription between
			// the test and the call cannot leave a null delegate to invoke.
			eh = ScaleMethodChanged;
			if (eh != null)
				eh(value0, value1);
			else
				return;
		}

		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event EventHandler ScaleChanged;
		protected void raise_ScaleChanged(object value0, EventArgs value1)
		{
			EventHandler eh;
			eh = ScaleChanged;
			if (eh != null)
				eh(value0, value1);
			else
				return;
		}

		public ScaleMethodType ScaleMethod
		{
			get
			{
				var vret = ScaleMethodType.Select3Poiints;
				// Selector index 1, the one-point image, means SelectScale; any other index,
				// including 0, means the three-point method.
				vret = (comboBoxScaleMethod.Selected == 1 ? ScaleMethodType.SelectScale : vret);
				GC.KeepAlive(this);
				return vret;
			}
			set
			{
				if (value == ScaleMethodType.SelectScale)
					comboBoxScaleMethod.Selected = 1;
				else
					comboBoxScaleMethod.Selected = 0;
				// Refreshes which value box is shown so it matches the new method.
				ChangeVisibleComboBoxScale();
			}
		}
		public Double Scale
		{
			get
			{
				// Reads and writes go to whichever box matches the current method, leaving the
				// other box's value untouched.
				if (ScaleMethod == ScaleMethodType.SelectScale)
				{
					var vret = comboBoxScale.ValueDouble;
					GC.KeepAlive(this);
					return vret;
				}
				else
				{
					var vret2 = comboBox3PointsScale.ValueDouble;
					GC.KeepAlive(this);
					return vret2;
				}
			}
			set
			{
				if (ScaleMethod == ScaleMethodType.SelectScale)
				{
					// Values are rounded with Calc.Round(value, 2), and Update redraws the box at
					// once.
					comboBoxScale.ValueDouble = Calc.Round(value, 2);
					comboBoxScale.Update();
				}
				else
				{
					comboBox3PointsScale.ValueDouble = Calc.Round(value, 2);
					comboBox3PointsScale.Update();
				}

				GC.KeepAlive(this);
			}
		}
		public bool PartsScale
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				var vret = checkBoxPartsScale.Checked;
				GC.KeepAlive(this);
				return vret;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxPartsScale.Checked = value;
				GC.KeepAlive(this);
			}
		}
		public bool SymbolScale
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				var vret = checkBoxSymbolScale.Checked;
				GC.KeepAlive(this);
				return vret;
			}

			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				checkBoxSymbolScale.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public void InitContextPanel(ScalePanel control)
		{
			this.ScaleMethod = control.ScaleMethod;
			comboBoxScale.ValueDouble = control.comboBoxScale.ValueDouble;
			comboBox3PointsScale.ValueDouble = control.comboBox3PointsScale.ValueDouble;
			this.PartsScale = control.PartsScale;
			this.SymbolScale = control.SymbolScale;

			// The copy is narrowed by the check-box panel's width and made taller by that panel's
			// height plus 3, and the check-box panel moves below the list-based scale box with a
			// 3-pixel gap. For a 300×60 panel with a 100×40 check-box panel, the copy becomes
			// 200×103.
			var offy = this.panelCheckBox.Width; 
			var offx = this.Width - offy;
			int w = panelCheckBox.Height;
			int h = this.Height + w + 3;
			Size = new System.Drawing.Size(offx, h);
			var li = comboBoxScale.Location;
			int y = li.Y + comboBoxScale.Height + 3;
			System.Drawing.Point z = new System.Drawing.Point(li.X, y);
			panelCheckBox.Location = z;

			// On a fresh copy, panel is still null while the values above are copied, so the
			// change handlers they fire do not write back into the source panel.
			this.panel = control;
		}

		public virtual void AcquireParameters()
		{
			System.String zz = "CmdPanel.Common.ReversePanel.";
			System.String l;
			l = "ScaleMethod";
			// When nothing is stored, the defaults are the three-point method, a scale of 1.0 and
			// both check boxes off; the stored scale goes only into the list-based box.
			this.ScaleMethod = Parameters.GetEnum<ScaleMethodType>(zz + l, ScaleMethodType.Select3Poiints);
			System.String q;
			System.String i;
			i = "Scale";
			comboBoxScale.ValueDouble = (Double)Parameters.GetDouble(zz + i, (Double)1.0);
			q = "PartsScale";
			this.PartsScale = (Boolean)Parameters.GetBoolean(zz + q, (Boolean)false);
			System.String y;
			y = "SymbolScale";
			this.SymbolScale = (Boolean)Parameters.GetBoolean(zz + y, (Boolean)false);
			ChangeVisibleComboBoxScale();
		}
		public virtual void UpdateParameters()
		{
			System.String r = "CmdPanel.Common.ReversePanel.";
			System.String b;
			b = "ScaleMethod";
			Parameters.SetValue<ScaleMethodType>(r + b, (ScaleMethodType)this.ScaleMethod);
			// The scale is stored only in SelectScale mode; the three-point value is never saved.
			if (ScaleMethod == ScaleMethodType.SelectScale)
			{
				System.String a;
				a = "Scale";
				Parameters.SetValue(r + a, (Double)comboBoxScale.ValueDouble);	
			}
			System.String u;
			u = "PartsScale";
			Parameters.SetValue(r + u, (Boolean)this.PartsScale);
			System.String t;
			t = "SymbolScale";
			Parameters.SetValue(r + t, (Boolean)this.SymbolScale);
			GC.KeepAlive(this);
		}
		private void ChangeVisibleComboBoxScale()
		{
			var b1 = (ScaleMethod == ScaleMethodType.Select3Poiints ? true : false);
			// The list-based box is shown exactly when the method is not three-point, so only one
			// of the two boxes is visible at a time.
			byte b2; comboBoxScale.Visible = ((b2 = (byte)(!b1 ? 1 : 0)) != 0);
			comboBox3PointsScale.Visible = b1;
			GC.KeepAlive(this);
		}
		private void ComboBoxScaleMethod_SelectedChanged(object sender, EventArgs e)
		{
			// On a context copy the new method is pushed to the main panel, whose ScaleMethod
			// setter also updates which box it shows.
			if (panel != null)
				panel.ScaleMethod = ScaleMethod;
			ChangeVisibleComboBoxScale();
			raise_ScaleMethodChanged(this, e);
		}
		private void Scale_TextChanged(object sender, EventArgs e)
		{
			if (panel != null)
				panel.comboBoxScale.ValueDouble = this.comboBoxScale.ValueDouble;
			// A typed value is mirrored to the main panel in either mode, but ScaleChanged is
			// raised only in SelectScale mode.
			if (ScaleMethod == ScaleMethodType.SelectScale)
				raise_ScaleChanged(this, e);
		}
		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (panel != null)
			{
				panel.PartsScale = this.PartsScale;
				panel.SymbolScale = this.SymbolScale;
			}
			// Either check box mirrors both states to the main panel and raises ScaleChanged
			// whatever the method.
			raise_ScaleChanged(this, e);
		}
	}
}
