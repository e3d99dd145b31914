/*
 * Provides the input panel for an S-shaped cardboard rectangular duct part. Its inputs are width,
 * height, end straight length L1, an offset, and either a total length or an angle, plus plane and
 * section alignment radio groups. The host calls OnInitializeCtrl to load combo defaults and
 * button images. Values then move through SetSpotPartsParameters/GetSpotPartsParameters for
 * per-part settings, and through AcquireParameters/UpdateParameters for application parameters
 * under a key prefix. When one alignment axis is set off center, the radio handlers move the other
 * axis back to center, enable or disable the offset box, and raise ImageChanged through
 * UpdateEnabled. In edit mode all alignment inputs are locked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Math;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 段ボールダクト直線配管用パーツ（S字スロープ）のダイアログクラスです。
	/// </summary>
	public class DuctCtrlCardboardRectSCurve : SpotPartsControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// 必須のデザイナ変数です
		/// </summary>
		private System.ComponentModel.Container components = null;
       
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxL1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxOffsetY;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineLength;
		private System.Windows.Forms.Panel panelArrangePlane;
		private System.Windows.Forms.Label labelArrangePlane;
		private System.Windows.Forms.Label labelArrangeSection;
		private System.Windows.Forms.RadioButton radioButtonArrangePlaneLeft;
		private System.Windows.Forms.RadioButton radioButtonArrangePlaneRight;
		private System.Windows.Forms.RadioButton radioButtonArrangePlaneCenter;
		private System.Windows.Forms.RadioButton radioButtonArrangeSectionLower;
		private System.Windows.Forms.RadioButton radioButtonArrangeSectionUpper;
		private System.Windows.Forms.RadioButton radioButtonArrangeSectionCenter;
		private System.Windows.Forms.RadioButton radioButtonAngle;
		private System.Windows.Forms.RadioButton radioButtonLength;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineAngle;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// While true, RadioButtonArrange_CheckedChanged and UpdateEnabled do nothing, so radio
		/// changes made during bulk loading in OnInitializeCtrl and AcquireParameters do not
		/// cascade into other buttons.
		/// </summary>
		private bool isInit = false;
		/// <summary>
		/// 段ボールダクト配管用パーツ（S字スロープ）のコンストラクタです。
		/// </summary>
		public DuctCtrlCardboardRectSCurve()
		{
			// この呼び出しはデザイナで必要です。
			//
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		///  使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの
		/// 内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCardboardRectSCurve));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBoxW = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxH = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxL1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.panelArrangePlane = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.labelArrangePlane = new System.Windows.Forms.Label();
			this.radioButtonArrangePlaneCenter = new System.Windows.Forms.RadioButton();
			this.radioButtonArrangePlaneLeft = new System.Windows.Forms.RadioButton();
			this.radioButtonArrangePlaneRight = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelArrangeSection = new System.Windows.Forms.Label();
			this.radioButtonArrangeSectionCenter = new System.Windows.Forms.RadioButton();
			this.radioButtonArrangeSectionUpper = new System.Windows.Forms.RadioButton();
			this.radioButtonArrangeSectionLower = new System.Windows.Forms.RadioButton();
			this.comboBoxWithHeadlineAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadlineLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.radioButtonAngle = new System.Windows.Forms.RadioButton();
			this.radioButtonLength = new System.Windows.Forms.RadioButton();
			this.comboBoxOffsetY = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1.SuspendLayout();
			this.panelArrangePlane.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxW);
			this.groupBox1.Controls.Add(this.comboBoxH);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// comboBoxW
			// 
			resources.ApplyResources(this.comboBoxW, "comboBoxW");
			this.comboBoxW.Name = "comboBoxW";
			this.comboBoxW.ValueType = ValleLia.Forms.Controls.ValueType.Socket;
			// 
			// comboBoxH
			// 
			resources.ApplyResources(this.comboBoxH, "comboBoxH");
			this.comboBoxH.Name = "comboBoxH";
			this.comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Socket;
			// 
			// comboBoxL1
			// 
			resources.ApplyResources(this.comboBoxL1, "comboBoxL1");
			this.comboBoxL1.Name = "comboBoxL1";
			this.comboBoxL1.ValueType = ValleLia.Forms.Controls.ValueType.Socket;
			// 
			// panelArrangePlane
			// 
			resources.ApplyResources(this.panelArrangePlane, "panelArrangePlane");
			this.panelArrangePlane.Controls.Add(this.panel2);
			this.panelArrangePlane.Controls.Add(this.panel1);
			this.panelArrangePlane.Controls.Add(this.comboBoxWithHeadlineAngle);
			this.panelArrangePlane.Controls.Add(this.comboBoxWithHeadlineLength);
			this.panelArrangePlane.Controls.Add(this.radioButtonAngle);
			this.panelArrangePlane.Controls.Add(this.radioButtonLength);
			this.panelArrangePlane.Controls.Add(this.comboBoxL1);
			this.panelArrangePlane.Controls.Add(this.comboBoxOffsetY);
			this.panelArrangePlane.Name = "panelArrangePlane";
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.labelArrangePlane);
			this.panel2.Controls.Add(this.radioButtonArrangePlaneCenter);
			this.panel2.Controls.Add(this.radioButtonArrangePlaneLeft);
			this.panel2.Controls.Add(this.radioButtonArrangePlaneRight);
			this.panel2.Name = "panel2";
			// 
			// labelArrangePlane
			// 
			resources.ApplyResources(this.labelArrangePlane, "labelArrangePlane");
			this.labelArrangePlane.Name = "labelArrangePlane";
			// 
			// radioButtonArrangePlaneCenter
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneCenter, "radioButtonArrangePlaneCenter");
			this.radioButtonArrangePlaneCenter.Name = "radioButtonArrangePlaneCenter";
			this.radioButtonArrangePlaneCenter.UseVisualStyleBackColor = true;
			this.radioButtonArrangePlaneCenter.CheckedChanged += new System.EventHandler(this.RadioButtonArrangeCenter_CheckedChanged);
			// 
			// radioButtonArrangePlaneLeft
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneLeft, "radioButtonArrangePlaneLeft");
			this.radioButtonArrangePlaneLeft.Name = "radioButtonArrangePlaneLeft";
			this.radioButtonArrangePlaneLeft.UseVisualStyleBackColor = true;
			this.radioButtonArrangePlaneLeft.CheckedChanged += new System.EventHandler(this.RadioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangePlaneRight
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneRight, "radioButtonArrangePlaneRight");
			this.radioButtonArrangePlaneRight.Checked = true;
			this.radioButtonArrangePlaneRight.Name = "radioButtonArrangePlaneRight";
			this.radioButtonArrangePlaneRight.TabStop = true;
			this.radioButtonArrangePlaneRight.UseVisualStyleBackColor = true;
			this.radioButtonArrangePlaneRight.CheckedChanged += new System.EventHandler(this.RadioButtonArrange_CheckedChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.labelArrangeSection);
			this.panel1.Controls.Add(this.radioButtonArrangeSectionCenter);
			this.panel1.Controls.Add(this.radioButtonArrangeSectionUpper);
			this.panel1.Controls.Add(this.radioButtonArrangeSectionLower);
			this.panel1.Name = "panel1";
			// 
			// labelArrangeSection
			// 
			resources.ApplyResources(this.labelArrangeSection, "labelArrangeSection");
			this.labelArrangeSection.Name = "labelArrangeSection";
			// 
			// radioButtonArrangeSectionCenter
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionCenter, "radioButtonArrangeSectionCenter");
			this.radioButtonArrangeSectionCenter.Name = "radioButtonArrangeSectionCenter";
			this.radioButtonArrangeSectionCenter.UseVisualStyleBackColor = true;
			this.radioButtonArrangeSectionCenter.CheckedChanged += new System.EventHandler(this.RadioButtonArrangeCenter_CheckedChanged);
			// 
			// radioButtonArrangeSectionUpper
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionUpper, "radioButtonArrangeSectionUpper");
			this.radioButtonArrangeSectionUpper.Name = "radioButtonArrangeSectionUpper";
			this.radioButtonArrangeSectionUpper.UseVisualStyleBackColor = true;
			this.radioButtonArrangeSectionUpper.CheckedChanged += new System.EventHandler(this.RadioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangeSectionLower
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionLower, "radioButtonArrangeSectionLower");
			this.radioButtonArrangeSectionLower.Checked = true;
			this.radioButtonArrangeSectionLower.Name = "radioButtonArrangeSectionLower";
			this.radioButtonArrangeSectionLower.TabStop = true;
			this.radioButtonArrangeSectionLower.UseVisualStyleBackColor = true;
			this.radioButtonArrangeSectionLower.CheckedChanged += new System.EventHandler(this.RadioButtonArrange_CheckedChanged);
			// 
			// comboBoxWithHeadlineAngle
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineAngle, "comboBoxWithHeadlineAngle");
			this.comboBoxWithHeadlineAngle.Name = "comboBoxWithHeadlineAngle";
			this.comboBoxWithHeadlineAngle.ValueType = ValleLia.Forms.Controls.ValueType.Socket;
			// 
			// comboBoxWithHeadlineLength
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineLength, "comboBoxWithHeadlineLength");
			this.comboBoxWithHeadlineLength.Name = "comboBoxWithHeadlineLength";
			this.comboBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Socket;
			// 
			// radioButtonAngle
			// 
			resources.ApplyResources(this.radioButtonAngle, "radioButtonAngle");
			this.radioButtonAngle.Name = "radioButtonAngle";
			this.radioButtonAngle.UseVisualStyleBackColor = true;
			this.radioButtonAngle.CheckedChanged += new System.EventHandler(this.RadioButtonAngle_CheckedChanged);
			// 
			// radioButtonLength
			// 
			resources.ApplyResources(this.radioButtonLength, "radioButtonLength");
			this.radioButtonLength.Name = "radioButtonLength";
			this.radioButtonLength.UseVisualStyleBackColor = true;
			this.radioButtonLength.CheckedChanged += new System.EventHandler(this.RadioButtonLength_CheckedChanged);
			// 
			// comboBoxOffsetY
			// 
			resources.ApplyResources(this.comboBoxOffsetY, "comboBoxOffsetY");
			this.comboBoxOffsetY.Name = "comboBoxOffsetY";
			this.comboBoxOffsetY.ValueType = ValleLia.Forms.Controls.ValueType.Socket;
			// 
			// DuctCtrlCardboardRectSCurve
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panelArrangePlane);
			this.Controls.Add(this.groupBox1);
			this.Name = "DuctCtrlCardboardRectSCurve";
			this.groupBox1.ResumeLayout(false);
			this.panelArrangePlane.ResumeLayout(false);
			this.panelArrangePlane.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		#region パブリックプロパティ

		/// <summary>
		/// True when the length mode is chosen and false when the angle mode is chosen; this
		/// decides which of the two boxes GetSpotPartsParameters writes out.
		/// </summary>
		public bool IsSetLength
		{
			get
			{
				bool ret = radioButtonLength.Checked;
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				// Both buttons are set explicitly, and the CheckedChanged handler of whichever
				// becomes checked enables its own box and disables the other.
				if (value)
				{
					radioButtonLength.Checked = true;
					radioButtonAngle.Checked = false;
				}
				else
				{
					radioButtonLength.Checked = false;
					radioButtonAngle.Checked = true;
				}
				GC.KeepAlive(this);
			}
		}
		#endregion
		#region パブリックメソッド

		/// <summary>
		/// パーツコントロールを初期化する時に利用します。
		/// </summary>
		public override void OnInitializeCtrl()
		{
			// Setting isInit first keeps radio handlers quiet while defaults and images are
			// applied.
			isInit = true;
			try
			{
				//編集用パーツのみ以下の制限を追加
				if (Arg.IsEdit)
				{
					// When editing an existing part, alignment and offset cannot be changed here;
					// UpdateEnabled applies the same lock again later.
					labelArrangePlane.Enabled = false;
					radioButtonArrangePlaneRight.Enabled = false;
					radioButtonArrangePlaneCenter.Enabled = false;
					radioButtonArrangePlaneLeft.Enabled = false;
					labelArrangeSection.Enabled = false;
					radioButtonArrangeSectionLower.Enabled = false;
					radioButtonArrangeSectionCenter.Enabled = false;
					radioButtonArrangeSectionUpper.Enabled = false;
					comboBoxOffsetY.Enabled = false;
				}

				//コンボボックスに規定値の設定
				SetComboBoxItem(comboBoxW, "Cardboard.Width", 300);
				SetComboBoxItem(comboBoxH, "Cardboard.Height", 250);
				SetComboBoxItem(comboBoxL1, "CardboardRectSCurve.StraightLength", 200);
				SetComboBoxItem(comboBoxOffsetY, "Duct.Offset");
				SetComboBoxItem(comboBoxWithHeadlineLength, "Duct.Length", 800);
				SetComboBoxItem(comboBoxWithHeadlineAngle, "CardboardRectSCurve.Angle", 30);

				//イメージの割り当て
				string prmBase = "Cmd.Parts." + Name + ".";
				// Image keys are built from the control's Name, e.g. "Cmd.Parts." + Name +
				// ".ArrangePlaneLeft"; a failure here is swallowed by the empty catch below.
				radioButtonArrangePlaneCenter.Image = ValleLia.Application.SmallImages[prmBase + "ArrangePlaneCenter"];
				radioButtonArrangePlaneLeft.Image = ValleLia.Application.SmallImages[prmBase + "ArrangePlaneLeft"];
				radioButtonArrangePlaneRight.Image = ValleLia.Application.SmallImages[prmBase + "ArrangePlaneRight"];
				radioButtonArrangeSectionCenter.Image = ValleLia.Application.SmallImages[prmBase + "ArrangeSectionCenter"];
				radioButtonArrangeSectionUpper.Image = ValleLia.Application.SmallImages[prmBase + "ArrangeSectionUpper"];
				radioButtonArrangeSectionLower.Image = ValleLia.Application.SmallImages[prmBase + "ArrangeSectionLower"];

			}
			catch (Exception)
			{
			}
			// Reached even after an exception because the catch swallows it, so isInit is never
			// left stuck at true.
			isInit = false;
		}

		/// <summary>
		/// 入力されたデータを保存する時に利用します。
		/// </summary>
		/// <returns>入力データを返します。</returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			// Builds the per-part settings that SetSpotPartsParameters reads back; alignment is
			// stored as the text values 左端/右端/中心 and 下端/天端/中心.
			SettingsProvider prms = new SettingsProvider();

			// comboBoxH's value goes under Duct_W and comboBoxW's under Duct_H;
			// SetSpotPartsParameters reads them back crosswise the same way, so a round trip
			// restores each box.
			prms.set_Double("Duct_W", comboBoxH.ValueDouble);
			prms.set_Double("Duct_H", comboBoxW.ValueDouble);
			// L1 is stored as the box text, while SetSpotPartsParameters reads this key back with
			// GetDouble.
			prms.set_String("StraightLength1", comboBoxL1.Text);
		   
			if (radioButtonArrangePlaneLeft.Checked)
			{
				prms.set_String("揃え(平面)(Ctrl)", "左端");
			}
			else if (radioButtonArrangePlaneRight.Checked)
			{
				prms.set_String("揃え(平面)(Ctrl)", "右端");
			}
			else
			{
				prms.set_String("揃え(平面)(Ctrl)", "中心");
			}

			if (radioButtonArrangeSectionLower.Checked)
			{
				prms.set_String("揃え(断面)(Ctrl)", "下端");
			}
			else if (radioButtonArrangeSectionUpper.Checked)
			{
				prms.set_String("揃え(断面)(Ctrl)", "天端");
			}
			else
			{
				prms.set_String("揃え(断面)(Ctrl)", "中心");
			}

			// The offset is written as the Z offset only when the section is Lower or Upper; with
			// the section at Center the Z offset is 0.
			if (!radioButtonArrangeSectionLower.Checked && !radioButtonArrangeSectionUpper.Checked)
			{
				prms.set_Double("OffsetZ_Ctrl", 0.0);
			}
			else
			{
				prms.set_Double("OffsetZ_Ctrl", comboBoxOffsetY.ValueDouble);
			}

			// Likewise the offset is written as the Y offset only for plane Left or Right.
			// Example: plane Right, section Center, offset 50 gives OffsetY_Ctrl 50 and
			// OffsetZ_Ctrl 0.
			if (radioButtonArrangePlaneLeft.Checked)
			{
				prms.set_Double("OffsetY_Ctrl", comboBoxOffsetY.ValueDouble);
			}
			else if (radioButtonArrangePlaneRight.Checked)
			{
				prms.set_Double("OffsetY_Ctrl", comboBoxOffsetY.ValueDouble);
			}
			else
			{
				prms.set_Double("OffsetY_Ctrl", 0);
			}

			prms.set_Boolean("IsSetLength", IsSetLength);
			// Only the value for the active mode is written: CardboardLength in length mode, Angle
			// in angle mode.
			if(IsSetLength)
			{
				prms.set_Double("CardboardLength", comboBoxWithHeadlineLength.ValueDouble);
			}
			else
			{
				prms.set_Double("Angle", comboBoxWithHeadlineAngle.ValueDouble);
			}
		 
			GC.KeepAlive(this);
			return prms;
		}

		/// <summary>
		/// パーツコンポに保存されたデータを書き戻す時に利用します。
		/// </summary>
		/// <param name="params">パーツのパラメータを指定します。</param>
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			string s = null;
			string prePlane = null;
			string preSection = null;

			// Each GetDouble falls back to the box's current value, so a missing key leaves that
			// box unchanged.
			comboBoxW.ValueDouble = @params.GetDouble("Duct_H", comboBoxW.ValueDouble);
			comboBoxH.ValueDouble = @params.GetDouble("Duct_W", comboBoxH.ValueDouble);
			comboBoxL1.ValueDouble = @params.GetDouble("StraightLength1", comboBoxL1.ValueDouble); 
			comboBoxWithHeadlineLength.ValueDouble = @params.GetDouble("CardboardLength", comboBoxWithHeadlineLength.ValueDouble);

			// Alignment and offset are restored only for new parts. An unknown or missing
			// alignment text maps to Center, and a Center/Center pair ends up as Right/Center
			// inside SetRadioButtonArrange.
			if (!Arg.IsEdit)
			{
				//前回値設定取得
				s = @params.GetString("揃え(平面)", null);
				prePlane = @params.GetString("揃え(平面)(Ctrl)", prePlane);
				ButtonArrangePlane plane;
				if (prePlane == "左端")
				{
					plane = ButtonArrangePlane.Left;
				}
				else if (prePlane == "右端")
				{
					plane = ButtonArrangePlane.Right;
				}
				else
				{
					plane = ButtonArrangePlane.Center;
				}

				preSection = @params.GetString("揃え(断面)(Ctrl)", preSection);
				ButtonArrangeSection section;
				if (preSection == "下端")
				{
					section = ButtonArrangeSection.Lower;
				}
				else if (preSection == "天端")
				{
					section = ButtonArrangeSection.Upper;
				}
				else
				{
					section = ButtonArrangeSection.Center; //中心(デフォルト)
				}
				SetRadioButtonArrange(plane, section);

				// Whichever offset is nonzero is shown. Example: OffsetY_Ctrl 0 and OffsetZ_Ctrl
				// 50 leads to the fallback and shows 50, while OffsetY_Ctrl 50 is shown directly.
				double offsetY = @params.GetDouble("OffsetY_Ctrl", 0.0);
				if (!Calc.IsNearZero(offsetY))
				{
					comboBoxOffsetY.ValueDouble = offsetY;
				}
				else 
				{
					double offsetZ = @params.GetDouble("OffsetZ_Ctrl", 0.0);
					comboBoxOffsetY.ValueDouble = offsetZ;
				}
			}

			// Setting this fires the radio CheckedChanged handlers, which enable the box for the
			// saved mode and disable the other.
			IsSetLength = @params.GetBoolean("IsSetLength", true);
			double length = @params.GetDouble("Length", 2000.0);
			// Defaults to 30 when no Angle key is present, as in settings saved in length mode.
			comboBoxWithHeadlineAngle.ValueDouble = @params.GetDouble("Angle", 30.0);

			// Recomputes offset enabling and the edit lock, then raises ImageChanged, provided Arg
			// is set.
			UpdateEnabled();
		}

		/// <summary>
		/// Hands width then height, in that order, to the base GetPartsItem overload.
		/// </summary>
		public override PartsItem GetPartsItem()
		{
			List<double> nums = new List<double>();
			nums.Add(comboBoxW.ValueDouble);
			nums.Add(comboBoxH.ValueDouble);
			PartsItem ret = GetPartsItem(nums.ToArray());
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// パーツコントロールの入力データを読み取ります。
		/// </summary>
		/// <param name="prmKey">パラメータのキー</param>
		public override void AcquireParameters(string prmKey)
		{
			// isInit stays true until all radios are set so the arrangement handlers do not
			// override the loaded plane/section pair.
			isInit = true;
			comboBoxW.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "W", comboBoxW.ValueDouble);
			comboBoxH.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "H", comboBoxH.ValueDouble);
			comboBoxL1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "L1", comboBoxL1.ValueDouble);
			// Application-parameter defaults differ from SetSpotPartsParameters: angle mode when
			// absent, length 2000, angle 30.
			IsSetLength = ValleLia.Application.Parameters.GetBoolean(prmKey + "IsSetLength", false);
			comboBoxWithHeadlineLength.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Length", 2000.0);
			comboBoxWithHeadlineAngle.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Angle", 30.0);

			if (!Arg.IsEdit)
			{
				string str = prmKey + "ArrangePlane";
				// Missing entries default to plane Right and section Center.
				ButtonArrangePlane Plane = ValleLia.Application.Parameters.GetEnum<ButtonArrangePlane>(str, ButtonArrangePlane.Right);
				str = prmKey + "ArrangeSection";
				ButtonArrangeSection Sctn = ValleLia.Application.Parameters.GetEnum<ButtonArrangeSection>(str, ButtonArrangeSection.Center);
				SetRadioButtonArrange(Plane, Sctn);
				str = prmKey + "OffY";
				comboBoxOffsetY.ValueDouble = ValleLia.Application.Parameters.GetDouble(str, comboBoxOffsetY.ValueDouble);
			}
			// Reset before UpdateEnabled, which would otherwise skip its work.
			isInit = false;
			UpdateEnabled();
		}

		/// <summary>
		/// パーツコントロールの入力データを書き込みます。
		/// </summary>
		/// <param name="prmKey">パラメータのキー</param>
		public override void UpdateParameters(string prmKey)
		{
            // Writes the same prefixed keys AcquireParameters reads: W, H, L1, IsSetLength,
            // Length, Angle, and for new parts ArrangePlane, ArrangeSection and OffY.
            ValleLia.Application.Parameters.set_Double(prmKey + "W", comboBoxW.ValueDouble);
            ValleLia.Application.Parameters.set_Double(prmKey + "H", comboBoxH.ValueDouble);
            ValleLia.Application.Parameters.set_Double(prmKey + "L1", comboBoxL1.ValueDouble);
            ValleLia.Application.Parameters.set_Boolean(prmKey + "IsSetLength", IsSetLength);
            ValleLia.Application.Parameters.set_Double(prmKey + "Length", comboBoxWithHeadlineLength.ValueDouble);
            ValleLia.Application.Parameters.set_Double(prmKey + "Angle", comboBoxWithHeadlineAngle.ValueDouble);

            if (!Arg.IsEdit)
			{
				// The checked buttons are turned back into enum values. Anything other than Left
				// or Right counts as plane Center, and anything other than Lower or Upper counts
				// as section Center.
				ButtonArrangePlane plane;
				if (radioButtonArrangePlaneLeft.Checked)
				{
					plane = ButtonArrangePlane.Left;
				}
				else
				{
					plane = radioButtonArrangePlaneRight.Checked ? ButtonArrangePlane.Right : ButtonArrangePlane.Center;
				}
				string str = prmKey + "ArrangePlane";
                ValleLia.Application.Parameters.SetValue<ButtonArrangePlane>(str, plane);

				ButtonArrangeSection section;
				if (radioButtonArrangeSectionLower.Checked)
				{
					section = ButtonArrangeSection.Lower;
				}
				else
				{
					section = radioButtonArrangeSectionUpper.Checked ? ButtonArrangeSection.Upper : ButtonArrangeSection.Center;
				}

				str = prmKey + "ArrangeSection";
                ValleLia.Application.Parameters.SetValue<ButtonArrangeSection>(str, section);

				str = prmKey + "OffY";
                ValleLia.Application.Parameters.set_Double(str, comboBoxOffsetY.ValueDouble);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// パーツコントロールのレイアウトが正しいか検証を行います。
		/// </summary>
		/// <returns>レイアウトが正しくない場合は理由を返します。</returns>
		public override StringCollection IsValid()
		{
			// Returns the labels of every invalid input; an empty collection means the layout is
			// accepted.
			StringCollection reason = new StringCollection();

			//入力が必要な項目に対する個別チェック
			if (string.IsNullOrEmpty(comboBoxW.Text) || comboBoxW.ValueDouble <= 0)
			{
				reason.Add("W1(幅)");
			}
			if (string.IsNullOrEmpty(comboBoxH.Text) || comboBoxH.ValueDouble <= 0)
			{
				reason.Add("H1(厚み)");
			}
			if (string.IsNullOrEmpty(comboBoxL1.Text) || comboBoxL1.ValueDouble < 0)
			{
				reason.Add("L1(端部長さ)");
			}
			// The offset text is required only when the box is enabled and neither the plane nor
			// the section center button is checked.
			if(comboBoxOffsetY.Enabled)
			{
				if(!radioButtonArrangePlaneCenter.Checked)
				{
					if(!radioButtonArrangeSectionCenter.Checked)
					{
						if (string.IsNullOrEmpty(comboBoxOffsetY.Text) )
						{
							reason.Add("Y(振り幅)");
						}
					}
					
				}
			}
			//長さと角度
			if(comboBoxWithHeadlineLength.Enabled)
			{
				if (string.IsNullOrEmpty(comboBoxWithHeadlineLength.Text) || comboBoxWithHeadlineLength.ValueDouble <= 0)
				{
					reason.Add("L(長さ)");
				}
			}
			if(comboBoxWithHeadlineAngle.Enabled)
			{
				if (string.IsNullOrEmpty(comboBoxWithHeadlineAngle.Text) || comboBoxWithHeadlineAngle.ValueDouble <= 0)
				{
					reason.Add("A(角度)");
				}
			}

			//入力がある項目に対してそれぞれの関係を考慮したチェック 
			if (!reason.Contains("L(長さ)") && !reason.Contains("L1(端部長さ)") )
			{
				// The two end straights must fit inside the total length. Example: L1 200 gives
				// 400, which fails when L is 400 and passes when L is 800. This also runs in angle
				// mode, using whatever the disabled length box holds.
				double l = comboBoxL1.ValueDouble * 2;
				if (l >= comboBoxWithHeadlineLength.ValueDouble)
				{
					reason.Add("L1(端部長さ)");
					reason.Add("L(長さ)");
				}
			}
			// Checks the value of the inactive mode's box. In length mode an angle of 0 or less
			// flags L, and in angle mode a length of 0 or less flags L.
			if (!reason.Contains("L(長さ)") && !reason.Contains("A(角度)") )
			{
				if(comboBoxWithHeadlineLength.Enabled)
				{
					if(comboBoxWithHeadlineAngle.ValueDouble <= 0.0)
					{
						reason.Add("L(長さ)");
					}
				}
				if(comboBoxWithHeadlineAngle.Enabled)
				{
					if(comboBoxWithHeadlineLength.ValueDouble <= 0.0)
					{
						reason.Add("L(長さ)");
					}
				}
			}
			GC.KeepAlive(this);
			return reason;
		}

		/// <summary>
		/// Enterキーによるカーソルの移動リスト
		/// </summary>
		/// <param name="list"></param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Enter moves through the inputs in this order, all in group 0.
			list.Add(comboBoxW, 0);
			list.Add(comboBoxH, 0);
			list.Add (comboBoxL1, 0);
			list.Add(comboBoxOffsetY, 0);
			list.Add(comboBoxWithHeadlineLength, 0);
			list.Add(comboBoxWithHeadlineAngle, 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 配置図の画像パスを返します。
		/// </summary>
		/// <returns></returns>
		public override string GetImagePath()
		{
			bool boolTrue = true;
			// The plane choice wins: Right or Left picks its suffix. Otherwise the section
			// decides, and section Center also falls through to the last suffix.
			string ret = base.GetImagePath();
			if (this.radioButtonArrangePlaneRight.Checked == boolTrue)
			{
				ret += ".Arrange.PRSC";
			}
			else if (this.radioButtonArrangePlaneLeft.Checked == boolTrue)
			{
				ret += ".Arrange.PLSC";
			}
			else if (this.radioButtonArrangeSectionUpper.Checked == boolTrue)
			{
				ret += ".Arrange.PCSU";
			}
			else
			{
				ret += ".Arrange.PCSL";
			}
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>
		/// Applies the edit-mode lock or offset enabling, then notifies the dialog. It does nothing
		/// while isInit is set or when Arg is null.
		/// </summary>
		private void UpdateEnabled()
		{
			if (!isInit)
			{
				//画像変更のみ替えて他を変えない場合に備え事前にチェックを行う

				SpotPartsCommandArg cmdArg = Arg; //null対策
				if (cmdArg != null)
				{
					// Editing forces plane Right and section Center, clears the offset text and
					// disables every alignment control.
					if (cmdArg.IsEdit)
					{
						radioButtonArrangePlaneRight.Checked = true;
						radioButtonArrangeSectionCenter.Checked = true;
						comboBoxOffsetY.Text = "";

						labelArrangePlane.Enabled = false;
						radioButtonArrangePlaneRight.Enabled = false;
						radioButtonArrangePlaneCenter.Enabled = false;
						radioButtonArrangePlaneLeft.Enabled = false;
						labelArrangeSection.Enabled = false;
						radioButtonArrangeSectionLower.Enabled = false;
						radioButtonArrangeSectionCenter.Enabled = false;
						radioButtonArrangeSectionUpper.Enabled = false;
						comboBoxOffsetY.Enabled = false;
					}
					else if (radioButtonArrangePlaneCenter.Checked || radioButtonArrangeSectionCenter.Checked)
					{
						// The offset box is usable whenever at least one axis is at center.
						comboBoxOffsetY.Enabled = true;
					}
					else
					{
						comboBoxOffsetY.Enabled = false;
					}
					// Raised on every pass that gets past the isInit and null-Arg checks, so the
					// dialog refreshes even if nothing else changed.
					this.raise_ImageChanged(this, null); //ダイアログ側にトリガ通知する
				}
			}
		}

		/// <summary>
		/// パーツの最後に選択した配置を配置ボタンにセットします。
		/// </summary>
		/// <param name="selectPlaneButton">配置面積選択</param>
		/// <param name="selectSectionButton">配置断面選択</param>
		private void SetRadioButtonArrange(ButtonArrangePlane selectPlaneButton, ButtonArrangeSection selectSectionButton)
		{
			// Applies a stored plane/section pair. A non-center plane forces section Center, a
			// non-center section forces plane Center, and a Center/Center pair becomes
			// Right/Center.
			if (selectPlaneButton != ButtonArrangePlane.Center)
			{
				if (selectPlaneButton == ButtonArrangePlane.Left)
				{
					radioButtonArrangePlaneLeft.Checked = true;
				}
				else
				{
					radioButtonArrangePlaneRight.Checked = true;
				}
				// Runs only when the section is not already Center. The section's center button is
				// re-enabled before it is checked, and the plane's center is disabled so it cannot
				// be picked while the plane is off center.
				if (radioButtonArrangeSectionLower.Checked || radioButtonArrangeSectionUpper.Checked ||
					!radioButtonArrangeSectionCenter.Checked)
				{
					radioButtonArrangeSectionCenter.Enabled = true;
					radioButtonArrangeSectionCenter.Checked = true;
					radioButtonArrangePlaneCenter.Enabled = false;
				}
			}
			else if (selectSectionButton != ButtonArrangeSection.Center)
			{
				if (selectSectionButton == ButtonArrangeSection.Lower)
				{
					radioButtonArrangeSectionLower.Checked = true;
				}
				else
				{
					radioButtonArrangeSectionUpper.Checked = true;
				}
				if (radioButtonArrangePlaneLeft.Checked || radioButtonArrangePlaneRight.Checked ||
					!radioButtonArrangePlaneCenter.Checked)
				{
					radioButtonArrangePlaneCenter.Enabled = true;
					radioButtonArrangePlaneCenter.Checked = true;
					radioButtonArrangeSectionCenter.Enabled = false;
				}
			}
			else
			{   //中心を選択
				// Plane Center is disabled here as well, matching the state left by the non-center
				// plane branch.
				radioButtonArrangePlaneRight.Checked = true;
				radioButtonArrangePlaneCenter.Enabled = false;
				radioButtonArrangeSectionCenter.Checked = true;
			}
			GC.KeepAlive(this);
		}

		#endregion;

		#region イベント処理
		/// <summary>
		/// 長さ・角度ラジオボタンがチェックされたときイベント処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RadioButtonLength_CheckedChanged(object sender, EventArgs e)
		{
			// Only reacts when this button becomes checked; radioButtonAngle_CheckedChanged
			// handles the opposite case.
			if (radioButtonLength.Checked)
			{
				comboBoxWithHeadlineLength.Enabled = true;
				comboBoxWithHeadlineAngle.Enabled = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 長さ・角度ラジオボタンがチェックされたときイベント処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RadioButtonAngle_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonAngle.Checked)
			{
				comboBoxWithHeadlineLength.Enabled = false;
				comboBoxWithHeadlineAngle.Enabled = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///揃えボタンでの「中心」をクリックしたときの処置 
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RadioButtonArrangeCenter_CheckedChanged(object sender, EventArgs e)
		{
			//どちらかをクリックされ、他方は中心ボタンのまま中心以外をクリックされたときX寸法を編集する
			if (radioButtonArrangePlaneCenter.Checked && radioButtonArrangeSectionCenter.Checked)
			{   //直前に中心ボタンをクリックされたときの処理
				// Both centers are now checked, so the center just clicked keeps its axis centered
				// and the other axis is moved off center. Clicking plane center picks section
				// Lower, and clicking section center picks plane Right.
				RadioButton rb = sender as RadioButton;
				if (rb != null)
				{
					if (rb.Checked)
					{
						if (rb.Name == "radioButtonArrangePlaneCenter")
						{ //Y方向は中心のまま
							radioButtonArrangeSectionLower.Checked = true;
						}
						else
						{ //X方向は中心のまま
							radioButtonArrangePlaneRight.Checked = true;
						}
						UpdateEnabled(); //入力可能X方向のみ
					}
				}
				GC.KeepAlive(this);
				return;
			}
			//以下、中心ボタンをセットしたときの処理
			SpotPartsCommandArg cmdArg = Arg; //null対策
			if (null == cmdArg || cmdArg.IsEdit)
			{  //編集時の表示は入力可
				comboBoxOffsetY.Enabled = true;
			}
			radioButtonAngle.Enabled = true; //角度選択を可能にする
			UpdateEnabled();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 揃えボタンでの中心以外のラジオボタンをクリックしたときの処置
		///   この処理は中心ボタンを含めて揃えのラジオボタンが選択されているときの処理を行う。
		///   （最初の段階では中心はenable=falseのためクリック出来無い）
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RadioButtonArrange_CheckedChanged(object sender, EventArgs e)
		{
			// Only the newly checked button acts. Upper or Lower forces plane Center, and Left or
			// Right forces section Center. In each case the forced axis's center stays enabled,
			// and the other center button is disabled.
			if (!isInit)
			{
				RadioButton rb = sender as RadioButton;
				if (rb != null && rb.Checked)
				{   //中心以外をクリックしたときの処理
					if (rb.Name == "radioButtonArrangeSectionUpper" || rb.Name == "radioButtonArrangeSectionLower")
					{   //断面が天端or下端の時、断面の中心は選択不可
						radioButtonArrangePlaneCenter.Enabled = true;
						radioButtonArrangePlaneCenter.Checked = true;
						radioButtonArrangeSectionCenter.Enabled = false;
					}
					else if (rb.Name == "radioButtonArrangePlaneLeft" || rb.Name == "radioButtonArrangePlaneRight")
					{   //平面左右の時、平面の中心は選択不可
						radioButtonArrangeSectionCenter.Enabled = true;
						radioButtonArrangeSectionCenter.Checked = true;
						radioButtonArrangePlaneCenter.Enabled = false;

					}
					UpdateEnabled();  //入力可能項目の更新
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
		}


		#endregion

	}
}
