/*
 * A Windows Forms control for a cardboard polygon duct part: two numeric combo boxes hold the
 * diameter and the length, and three radio buttons choose six, eight or twelve sides. DuctShape
 * turns the radio selection into 0, 1 or 2, and that number picks both the parts folder in
 * GetPartsItem and the suffix in GetImagePath. Values move through SettingsProvider in two ways:
 * the spot-part pair carries only diameter and length under fixed keys, while AcquireParameters
 * and UpdateParameters carry all three under a key prefix given by the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// DuctCtrlCardboardPolygonDuct の概要の説明です。
	/// </summary>
	public class DuctCtrlCardboardPolygonDuct : SpotPartsControl, IMoveFocusByEnterKey
	{
		#region Windowsフォーム デザイナで生成されたコード
		private System.Windows.Forms.GroupBox groupBoxSize;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxDiameter;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.RadioButton radioButtonTwelve;
		private System.Windows.Forms.RadioButton radioButtonEight;
		private System.Windows.Forms.RadioButton radioButtonSix;
		private System.ComponentModel.Container components;

		#region Constructor & Destructor
		public DuctCtrlCardboardPolygonDuct()
		{
			// この呼び出しは、Windowsフォーム デザイナで必要とされます。
			InitializeComponent();
			// This runs after InitializeComponent so that it acts on controls that already exist.
			DpiHelper.SetupDefaultFont(this);
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCardboardPolygonDuct));
            this.groupBoxSize = new System.Windows.Forms.GroupBox();
            this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxDiameter = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.radioButtonTwelve = new System.Windows.Forms.RadioButton();
            this.radioButtonEight = new System.Windows.Forms.RadioButton();
            this.radioButtonSix = new System.Windows.Forms.RadioButton();
            this.groupBoxSize.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSize
            // 
            resources.ApplyResources(this.groupBoxSize, "groupBoxSize");
            this.groupBoxSize.Controls.Add(this.comboBoxLength);
            this.groupBoxSize.Controls.Add(this.comboBoxDiameter);
            this.groupBoxSize.Name = "groupBoxSize";
            this.groupBoxSize.TabStop = false;
            // 
            // comboBoxLength
            // 
            resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
            this.comboBoxLength.Name = "comboBoxLength";
            this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxDiameter
            // 
            resources.ApplyResources(this.comboBoxDiameter, "comboBoxDiameter");
            this.comboBoxDiameter.CausesValidation = false;
            this.comboBoxDiameter.Name = "comboBoxDiameter";
            this.comboBoxDiameter.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.radioButtonTwelve);
            this.panel1.Controls.Add(this.radioButtonEight);
            this.panel1.Controls.Add(this.radioButtonSix);
            this.panel1.Name = "panel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // radioButtonTwelve
            // 
            resources.ApplyResources(this.radioButtonTwelve, "radioButtonTwelve");
            this.radioButtonTwelve.Name = "radioButtonTwelve";
            this.radioButtonTwelve.TabStop = true;
            this.radioButtonTwelve.UseVisualStyleBackColor = true;
            this.radioButtonTwelve.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonEight
            // 
            resources.ApplyResources(this.radioButtonEight, "radioButtonEight");
            this.radioButtonEight.Name = "radioButtonEight";
            this.radioButtonEight.TabStop = true;
            this.radioButtonEight.UseVisualStyleBackColor = true;
            this.radioButtonEight.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // radioButtonSix
            // 
            resources.ApplyResources(this.radioButtonSix, "radioButtonSix");
            this.radioButtonSix.Name = "radioButtonSix";
            this.radioButtonSix.TabStop = true;
            this.radioButtonSix.UseVisualStyleBackColor = true;
            this.radioButtonSix.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // DuctCtrlCardboardPolygonDuct
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBoxSize);
            this.Name = "DuctCtrlCardboardPolygonDuct";
            this.groupBoxSize.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region Properties
		/// <summary>
		/// The getter maps Eight to 1 and Twelve to 2, and anything else to 0, including the case
		/// where no button is checked. The setter ignores values outside 0 to 2 and leaves the
		/// selection unchanged.
		/// </summary>
		public int DuctShape
		{
			get
			{
				if (radioButtonEight.Checked)
				{ return 1; }
				else if (radioButtonTwelve.Checked)
				{ return 2; }
				else
				{ return 0; }
			}
			set
			{
				switch (value)
				{
					case 0: radioButtonSix.Checked = true; break;
					case 1: radioButtonEight.Checked = true; break;
					case 2: radioButtonTwelve.Checked = true; break;
				}
			}
		}
		#endregion

		#region Method
		#region SpotPartsControl メンバ
		public override void OnInitializeCtrl()
		{
			// If filling the diameter list throws, the exception is discarded and the length list
			// is not filled either.
			try
			{
				SetComboBoxItem(comboBoxDiameter, "CardboardPolygonDuct.Diameter");
				SetComboBoxItem(comboBoxLength, "CardboardPolygonDuct.Length");
			}
			catch (System.Exception) { }
		}

		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider result = new SettingsProvider();
			// 直径
			result.set_Double("Duct_D", comboBoxDiameter.ValueDouble);
			// 長さ
			result.set_Double("LengthRealLines", comboBoxLength.ValueDouble);
			return (result);
		}

		/// <summary>
		/// Each missing key falls back to the combo's current value, so absent settings leave the
		/// control as it is. The shape is not read here.
		/// </summary>
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			// 直径
			comboBoxDiameter.ValueDouble = @params.GetDouble("Duct_D", comboBoxDiameter.ValueDouble);
			// 長さ
			comboBoxLength.ValueDouble = @params.GetDouble("LengthRealLines", comboBoxLength.ValueDouble);
		}

		public override PartsItem GetPartsItem()
		{
			PartsFolder folder;
			switch (DuctShape)
			{
				case 0:	// 六角の場合
					// The folder ID depends on Arg.SelectedLanguage, so each language can resolve
					// to a different folder.
					folder = Arg.LoadPartsSheets.GetPartsFolder(PartsID.GetDuctHexagonCardboardDuctFolderPartsID(Arg.SelectedLanguage));
					break;
				case 1:	// 八角の場合
					folder = Arg.LoadPartsSheets.GetPartsFolder(PartsID.GetDuctOctagonCardboardDuctFolderPartsID(Arg.SelectedLanguage));
					break;
				case 2:	// 十二角の場合
					folder = Arg.LoadPartsSheets.GetPartsFolder(PartsID.GetDuctDodecagonCardboardDuctFolderPartsID(Arg.SelectedLanguage));
					break;
				default:
					folder = null;
					break;
			}
			// Only the diameter is passed as a constant; the length is not part of the parts item.
			List<double> constantList = new List<double>();
			// 直径
			constantList.Add(comboBoxDiameter.ValueDouble);
			return (GetPartsItem(folder, constantList.ToArray()));
		}

		public override void AcquireParameters(string prmKey)
		{
			// 直径
			string duct_D = "Diameter";
			comboBoxDiameter.ValueDouble = Parameters.GetDouble(prmKey + duct_D, comboBoxDiameter.ValueDouble );

			// 長さ
			string srcLengthRealLines = "Length";
			comboBoxLength.ValueDouble = Parameters.GetDouble(prmKey + srcLengthRealLines, comboBoxLength.ValueDouble );

			// ダクト形状
			string strShape = "DuctShape";
			// A missing shape key defaults to 2, which selects twelve sides. With prmKey "P.", the
			// keys read are "P.Diameter", "P.Length" and "P.DuctShape".
			DuctShape = Parameters.GetInt32( prmKey + strShape, 2 );
		}

		public override void UpdateParameters(string prmKey)
		{
			// 直径
			string duct_D = "Diameter";
			Parameters.set_Double(prmKey + duct_D, comboBoxDiameter.ValueDouble );

			// 長さ
			string srcLengthRealLines = "Length";
			Parameters.set_Double(prmKey + srcLengthRealLines, comboBoxLength.ValueDouble );

			// ダクト形状
			string strShape = "DuctShape";
			// These are the same three keys that AcquireParameters reads, so a save followed by a
			// load restores the control.
			Parameters.set_Int32( prmKey + strShape, DuctShape );
		}

		/// <summary>
		/// Enter moves focus from diameter to length, both in group 0. The radio buttons are not in
		/// the list.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(comboBoxDiameter, 0);
			list.Add(comboBoxLength, 0);
		}

		public override StringCollection IsValid()
		{
			StringCollection nameCollection = new StringCollection();
			// A field fails when its text is empty or its value is zero or less. For example, a
			// diameter of 0 adds "D(直径)". An empty collection means the input is valid.
			if (String.IsNullOrEmpty(comboBoxDiameter.Text) || comboBoxDiameter.ValueDouble <= 0.0)
			{
				nameCollection.Add("D(直径)");
			}
			if (String.IsNullOrEmpty(comboBoxLength.Text) || comboBoxLength.ValueDouble <= 0.0)
			{
				nameCollection.Add("L(長さ)");
			}
			return (nameCollection);
		}

		public override string GetImagePath()
		{
			string path = base.GetImagePath();
			// The suffix is added to the base path. For example, an octagon gives the base path
			// followed by ".Eight".
			switch (DuctShape)
			{
				case 0:	// 六角の場合
					path += ".Six";
					break;
				case 1:	// 八角の場合
					path += ".Eight";
					break;
				case 2:	// 十二角の場合
					path += ".Twelve";
					break;
			}
			return (path);
		}
		#endregion

		#region Event Method
		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged fires on both the button that loses the check and the one that gains
			// it, so one change of shape raises this event twice.
			raise_ImageChanged(null, null);
		}
		#endregion

		#endregion
    }
}
