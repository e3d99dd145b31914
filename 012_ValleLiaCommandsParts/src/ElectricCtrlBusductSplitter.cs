/*
 * Provides the option panel for a busduct splitter part: the user picks one of two placements with
 * radio buttons and enters width and thickness, with optional second values W2 and H2 switched on
 * by check boxes. The radio choice drives the rest: which second-size check box is usable, whether
 * width and thickness are swapped when written to the part's H, W1 and W2 settings, the default
 * rotation and the preview image name. SetSpotPartsParameters reverses that swap when an existing
 * part is edited, and AcquireParameters and UpdateParameters store the panel state under keys
 * built from one prefix.
 */
using System;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using static ValleLia.Application;
using System.Collections.Generic;

namespace ValleLia.Commands.Parts 
{
	/// <summary>
	/// ElectricCtrlBusductSplitter の概要の説明です。
	/// </summary>
	public class ElectricCtrlBusductSplitter : ValleLia.Commands.Parts.SpotPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
		{
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// radioButtonHaiti and radioButtonHaitiUp are the two placements; exactly one is meant to
		/// be checked, and AcquireParameters sets the second from the first.
		/// </summary>
		private System.Windows.Forms.RadioButton radioButtonHaiti;
		private System.Windows.Forms.RadioButton radioButtonHaitiUp;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRadius;
		/// <summary>
		/// When checked, H2 gives a second thickness; when clear, H1 is used for both ends.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxSizeH;
		private System.Windows.Forms.CheckBox checkBoxSizeW;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH1;

		/// <summary> 必要なデザイナ変数です。 </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// If InitializeComponent or the font setup throws, the finally block disposes the
		/// half-built control before the exception propagates.
		/// </summary>
		public ElectricCtrlBusductSplitter()
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				initialized = true;
			}
			finally
			{
				if(!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// GC.KeepAlive keeps this instance reachable until the designer container has been
		/// disposed.
		/// </summary>
		private void ReleaseComponents()
		{
			System.ComponentModel.IContainer container = components;
			if(container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary> 使用されているリソースに後処理を実行します。 </summary>
		protected override void Dispose(bool disposing)
		{
			// The finally block makes sure the base control is disposed even if releasing the
			// designer components throws.
			if(disposing)
			{
				try
				{
					ReleaseComponents();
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

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricCtrlBusductSplitter));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButtonHaiti = new System.Windows.Forms.RadioButton();
			this.radioButtonHaitiUp = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBoxSizeH = new System.Windows.Forms.CheckBox();
			this.checkBoxSizeW = new System.Windows.Forms.CheckBox();
			this.comboBoxW1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxH2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxW2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxH1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.groupBox1, "groupBox1");
			System.Windows.Forms.GroupBox groupBox1_ = this.groupBox1;
			System.Windows.Forms.GroupBox groupBox2_ = this.groupBox2;
			ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH1_ = this.comboBoxH1;
			ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH2_ = this.comboBoxH2;
			ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1_ = this.comboBoxW1;
			ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2_ = this.comboBoxW2;
			System.Windows.Forms.CheckBox checkBoxSizeH_ = this.checkBoxSizeH;
			System.Windows.Forms.CheckBox checkBoxSizeW_ = this.checkBoxSizeW;
			System.Windows.Forms.RadioButton radioButtonHaiti_ = this.radioButtonHaiti;
			System.Windows.Forms.RadioButton radioButtonHaitiUp_ = this.radioButtonHaitiUp;
			groupBox1_.Controls.Add(radioButtonHaiti_);
			groupBox1_.Controls.Add(radioButtonHaitiUp_);
			groupBox1_.Name = "groupBox1";
			groupBox1_.TabStop = false;
			resources.ApplyResources(this.radioButtonHaiti, "radioButtonHaiti");
			this.radioButtonHaiti.Name = "radioButtonHaiti";
			this.radioButtonHaiti.UseVisualStyleBackColor = true;
			this.radioButtonHaiti.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
			resources.ApplyResources(this.radioButtonHaitiUp, "radioButtonHaitiUp");
			this.radioButtonHaitiUp.Name = "radioButtonHaitiUp";
			this.radioButtonHaitiUp.UseVisualStyleBackColor = true;
			this.radioButtonHaitiUp.CheckedChanged += new System.EventHandler(this.radioButtonHaiti_CheckedChanged);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			groupBox2_.Controls.Add(checkBoxSizeH_);
			groupBox2_.Controls.Add(checkBoxSizeW_);
			groupBox2_.Controls.Add(comboBoxW1_);
			groupBox2_.Controls.Add(comboBoxH2_);
			groupBox2_.Controls.Add(comboBoxW2_);
			groupBox2_.Controls.Add(comboBoxH1_);
			groupBox2_.Name = "groupBox2";
			groupBox2_.TabStop = false;
			resources.ApplyResources(this.checkBoxSizeH, "checkBoxSizeH");
			this.checkBoxSizeH.Name = "checkBoxSizeH";
			this.checkBoxSizeH.UseVisualStyleBackColor = true;
			this.checkBoxSizeH.CheckedChanged += new System.EventHandler(this.checkBoxSizeH_CheckedChanged);
			resources.ApplyResources(this.checkBoxSizeW, "checkBoxSizeW");
			this.checkBoxSizeW.Name = "checkBoxSizeW";
			this.checkBoxSizeW.UseVisualStyleBackColor = true;
			this.checkBoxSizeW.CheckedChanged += new System.EventHandler(this.checkBoxSizeW_CheckedChanged);
			resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
			this.comboBoxW1.Name = "comboBoxW1";
			this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
			resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
			this.comboBoxH2.Name = "comboBoxH2";
			this.comboBoxH2.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
			resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
			this.comboBoxW2.Name = "comboBoxW2";
			this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
			resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
			this.comboBoxH1.Name = "comboBoxH1";
			this.comboBoxH1.ValueType = ValleLia.Forms.Controls.ValueType.PositiveDouble;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			System.Windows.Forms.GroupBox groupBox = this.groupBox2;
			this.Controls.Add(groupBox);
			System.Windows.Forms.GroupBox groupBox_ = this.groupBox1;
			this.Controls.Add(groupBox_);
			this.Name = "ElectricCtrlBusductSplitter";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		public override void OnInitializeCtrl()
		{
			try
			{
				// When editing an existing part the placement is fixed, so both radio buttons are
				// disabled.
				if(this.Arg.IsEdit)
				{
					this.radioButtonHaitiUp.Enabled = false;
					this.radioButtonHaiti.Enabled = false;
				}

                string type = "バスダクト系";
                // All four size boxes get the same list of standard sizes from the size table.
                double[] sizes = Application.SizeTable.GetSizeArray(type);
                double size;
                foreach (double work in sizes)
                {
                    size = work;
                    comboBoxW1.Items.Add(size);
                    comboBoxH1.Items.Add(size);
                    comboBoxW2.Items.Add(size);
                    comboBoxH2.Items.Add(size);
                }
			}
			catch(Exception)
			{
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Second sizes fall back to the first ones when their check box is clear; in the HaitiUp
		/// placement width and thickness swap roles. Example: W1=400, H1=200, H2=150 with SizeH
		/// checked and HaitiUp chosen gives H=400, W1=200, W2=150.
		/// </summary>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider parameters;
            double size1_W;
            double size2_W;
            double size2_H;

            double size1_H = comboBoxH1.ValueDouble;
			if(this.checkBoxSizeH.Checked)
			{
				size2_H = this.comboBoxH2.ValueDouble;
			}
			else
			{
				size2_H = this.comboBoxH1.ValueDouble;
			}
			size1_W = this.comboBoxW1.ValueDouble;
			if(this.checkBoxSizeW.Checked)
			{
				size2_W = this.comboBoxW2.ValueDouble;
			}
			else
			{
				size2_W = this.comboBoxW1.ValueDouble;
			}

			parameters = new SettingsProvider();

			if(this.radioButtonHaiti.Checked)
			{
				parameters.set_String("H", (size1_H).ToString());
				parameters.set_String("W1", (size1_W).ToString());
				parameters.set_String("W2", (size2_W).ToString());
			}
			else
			{
				parameters.set_String("H", (size1_W).ToString());
				parameters.set_String("W1", (size1_H).ToString());
				parameters.set_String("W2", (size2_H).ToString());
			}
			GC.KeepAlive(this);
			return parameters;
		}

		public override void SetSpotPartsParameters(SettingsProvider parameters)
		{
            // The placement is inferred from the edited part: a normal parallel to the Z axis
            // means the Haiti placement.
            Point normal = ((PartsEntity)(this.Arg.EditSelectEntityBase)).Normal;
            if (ValleLia.Math.Point.IsParallel(Point.ZVector, normal))
			{
				this.radioButtonHaiti.Checked = true;
			}
			else
			{
				this.radioButtonHaitiUp.Checked = true;
			}
			if(this.radioButtonHaiti.Checked)
			{
				// The stored settings hold a single H, so in this placement both thickness boxes
				// read H; the current box value is passed as the default.
				this.comboBoxW1.ValueDouble = parameters.GetDouble("W1", this.comboBoxW1.ValueDouble);
				this.comboBoxW2.ValueDouble = parameters.GetDouble("W2", this.comboBoxW2.ValueDouble);
				this.comboBoxH1.ValueDouble = parameters.GetDouble("H", this.comboBoxH1.ValueDouble);
				this.comboBoxH2.ValueDouble = parameters.GetDouble("H", this.comboBoxH2.ValueDouble);
			}
			else
			{
				// Mirror of GetSpotPartsParameters: in the HaitiUp placement the stored H is the
				// width and W1 and W2 are the thicknesses.
				this.comboBoxW1.ValueDouble = parameters.GetDouble("H", this.comboBoxW1.ValueDouble);
				this.comboBoxW2.ValueDouble = parameters.GetDouble("H", this.comboBoxW2.ValueDouble);
				this.comboBoxH1.ValueDouble = parameters.GetDouble("W1", this.comboBoxH1.ValueDouble);
				this.comboBoxH2.ValueDouble = parameters.GetDouble("W2", this.comboBoxH2.ValueDouble);
			}
			// A second-size check box ends up checked only when its two values differ, e.g. W1=400
			// and W2=300 checks SizeW.
			this.checkBoxSizeW.Checked = (this.comboBoxW1.ValueDouble != this.comboBoxW2.ValueDouble);
			this.checkBoxSizeH.Checked = (this.comboBoxH1.ValueDouble != this.comboBoxH2.ValueDouble);
			// The check box handlers ignore their arguments, so calling them directly syncs the W2
			// and H2 boxes' enabled state with the restored check boxes.
			this.checkBoxSizeW_CheckedChanged(null, null);
			this.checkBoxSizeH_CheckedChanged(null, null);
			this.radioButtonHaiti_CheckedChanged(null, null);
		}

		public override Matrix GetDefaultMatrix()
		{
			Matrix mat = Matrix.Identity;
			// The HaitiUp placement is the Haiti shape rotated 90 degrees about the X axis.
			if(!this.radioButtonHaiti.Checked)
			{
				mat = Matrix.RotationX(90);
			}
			GC.KeepAlive(this);
			return mat;
		}

		/// <summary>
		/// Size list order is W1, H1, then H2 and W2 only when their check box is both checked and
		/// enabled, so the array holds two to four values.
		/// </summary>
		public override PartsItem GetPartsItem()
		{
			List<double> work = new List<double>();
			work.Add(comboBoxW1.ValueDouble);
			work.Add(comboBoxH1.ValueDouble);
			if(this.checkBoxSizeH.Checked && this.checkBoxSizeH.Enabled)
			{
				work.Add(comboBoxH2.ValueDouble);
			}
			if(this.checkBoxSizeW.Checked && this.checkBoxSizeW.Enabled)
			{
				work.Add(comboBoxW2.ValueDouble);
			}

			PartsItem item = this.GetPartsItem(work.ToArray());
			GC.KeepAlive(this);
			return item;
		}

		public override void AcquireParameters(string prmKey)
		{
			// Defaults when nothing is stored: width 400, thickness 200, separate sizes off, Haiti
			// placement; the keys match those written by UpdateParameters.
			this.comboBoxW1.ValueDouble = Parameters.GetDouble(prmKey + "W1", 400);
			this.comboBoxH1.ValueDouble = Parameters.GetDouble(prmKey + "H1", 200);
			this.comboBoxW2.ValueDouble = Parameters.GetDouble(prmKey + "W2", 400);
			this.comboBoxH2.ValueDouble = Parameters.GetDouble(prmKey + "H2", 200);
			this.checkBoxSizeH.Checked = Parameters.GetBoolean(prmKey + "SizeH", false);
			this.checkBoxSizeW.Checked = Parameters.GetBoolean(prmKey + "SizeW", false);
			this.radioButtonHaiti.Checked = Parameters.GetBoolean(prmKey + "Haiti", true);
			this.radioButtonHaitiUp.Checked = (! this.radioButtonHaiti.Checked);
			GC.KeepAlive(this);
		}

		public override void UpdateParameters(string prmKey)
		{
			Parameters.set_Double(prmKey + "W1", this.comboBoxW1.ValueDouble);
			Parameters.set_Double(prmKey + "H1", this.comboBoxH1.ValueDouble);
			Parameters.set_Double(prmKey + "W2", this.comboBoxW2.ValueDouble);
			Parameters.set_Double(prmKey + "H2", this.comboBoxH2.ValueDouble);
			Parameters.set_Boolean(prmKey + "SizeH", this.checkBoxSizeH.Checked);
			Parameters.set_Boolean(prmKey + "SizeW", this.checkBoxSizeW.Checked);
			Parameters.set_Boolean(prmKey + "Haiti", this.radioButtonHaiti.Checked);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns the labels of fields that are empty or not positive; an empty collection means
		/// the input is acceptable. W2 and H2 are checked only while their check box is checked and
		/// enabled.
		/// </summary>
		public override StringCollection IsValid()
		{
			StringCollection collection = new StringCollection();

			if(string.IsNullOrEmpty(this.comboBoxW1.Text) || this.comboBoxW1.ValueDouble <= 0)
			{
				collection.Add("W1(幅)");
			}

			if(string.IsNullOrEmpty(this.comboBoxH1.Text) || this.comboBoxH1.ValueDouble <= 0)
			{
				collection.Add("H1(厚み)");
			}

			if(this.checkBoxSizeW.Checked && this.checkBoxSizeW.Enabled && (string.IsNullOrEmpty(this.comboBoxW2.Text) || this.comboBoxW2.ValueDouble <= 0))
			{
				collection.Add("W2(幅)");
			}

			if(this.checkBoxSizeH.Checked && this.checkBoxSizeH.Enabled && (string.IsNullOrEmpty(this.comboBoxH2.Text) || this.comboBoxH2.ValueDouble <= 0))
			{
				collection.Add("H2(厚み)");
			}
			
			GC.KeepAlive(this);
			return collection;
		}

		public override string GetImagePath()
		{
			string imagePath = base.GetImagePath();
			if(this.radioButtonHaitiUp.Checked)
			{
				// The HaitiUp placement uses a separate preview image named with the ".Upper"
				// suffix.
				imagePath = imagePath + ".Upper";
			}
			GC.KeepAlive(this);
			return imagePath;
		}

	        public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			// All four size boxes share group 0, and Enter moves through them in the order W1, W2,
			// H1, H2.
			list.Add(this.comboBoxW1, 0);
			list.Add(this.comboBoxW2, 0);
			list.Add(this.comboBoxH1, 0);
			list.Add(this.comboBoxH2, 0);
			GC.KeepAlive(this);
		}

        private void radioButtonHaiti_CheckedChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.RadioButton work = sender as System.Windows.Forms.RadioButton;

            // Switching placement raises CheckedChanged on both buttons; acting only for the newly
            // checked one runs this block once per switch.
            if (work != null && work.Checked)
            {
                // Only the second width is usable in the Haiti placement and only the second
                // thickness in HaitiUp, matching which second size GetSpotPartsParameters writes.
                this.checkBoxSizeH.Enabled = (!this.radioButtonHaiti.Checked);
                this.checkBoxSizeW.Enabled = this.radioButtonHaiti.Checked;
                this.comboBoxH2.Enabled = this.checkBoxSizeH.Enabled && this.checkBoxSizeH.Checked;
                this.comboBoxW2.Enabled = this.checkBoxSizeW.Enabled && this.checkBoxSizeW.Checked;

                // Placement changes the image path and default matrix, so the image change is
                // announced and the matrix is reset.
                this.raise_ImageChanged(this, null);

                this.ResetMatrix();
            }
        }

        private void checkBoxSizeW_CheckedChanged(object sender, EventArgs e)
        {
            // Unlike the radio handler, this enables W2 from the check box alone, without looking
            // at whether the check box itself is enabled.
            this.comboBoxW2.Enabled = this.checkBoxSizeW.Checked;
            GC.KeepAlive(this);
        }

		private void checkBoxSizeH_CheckedChanged(object sender, EventArgs e)
		{
			this.comboBoxH2.Enabled = this.checkBoxSizeH.Checked;
			GC.KeepAlive(this);
		}
    }
}
