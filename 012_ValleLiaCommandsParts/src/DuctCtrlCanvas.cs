/*
 * Provides the input panel for placing a rectangular duct part: inlet size W1/H1, an optional
 * separate outlet size W2/H2, a length, and plane and height alignment with offsets.
 * AcquireParameters and UpdateParameters load and save these inputs in Application.Parameters
 * under a caller-given key prefix. GetSpotPartsParameters turns them into the SettingsProvider
 * keys used for creation, and SetSpotPartsParameters fills the controls back from such a provider.
 * In entity mode, SelectedEntity records sizes for each pick into the shared ductParam, including
 * the "Connected2" flag that SelectedConnectPoints later reads to decide how the height offset is
 * derived. UpdateEnabled keeps the enabled state of the inputs consistent and runs after every
 * load and every checkbox or radio change; when Arg.IsEdit is set, the placement choices are
 * locked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts {
	public class DuctCtrlCanvas : SpotPartsControl, IMoveFocusByEnterKey {
		private System.Windows.Forms.RadioButton radioButtonPoint;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.RadioButton radioButtonEntity;
		private System.Windows.Forms.CheckBox checkBoxW2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW2;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH2;
		private System.Windows.Forms.Panel panelArrangeSection;
		private System.Windows.Forms.RadioButton radioButtonArrangeSectionLower;
		private System.Windows.Forms.RadioButton radioButtonArrangeSectionUpper;
		private System.Windows.Forms.Label labelArrangeSection;
		private System.Windows.Forms.RadioButton radioButtonArrangeSectionCenter;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxOffsetZ;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxW1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxH1;
		private System.Windows.Forms.Label labelArrangePlane;
		private System.Windows.Forms.RadioButton radioButtonArrangePlaneRight;
		private System.Windows.Forms.RadioButton radioButtonArrangePlaneLeft;
		private System.Windows.Forms.RadioButton radioButtonArrangePlaneCenter;
		private System.Windows.Forms.Panel panelArrangePlane;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxOffsetY;
		private System.Windows.Forms.GroupBox groupBox3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxLength;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.IContainer components;
		private bool HopperTypeChanged;
		private bool RectCircleHopper;

		public DuctCtrlCanvas() {
			try {
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				// Runs after InitializeComponent so the application font replaces the font set by
				// the designer resources.
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			} catch (Exception) {
				// If building or styling fails, the controls created so far are released before
				// the exception is rethrown.
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// この呼び出しは、Windows フォーム デザイナで必要です。
		/// 修正するにはこのメソッドを使用しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources						= new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Parts.DuctCtrlCanvas));
			this.radioButtonPoint											= new System.Windows.Forms.RadioButton();
			this.groupBox													= new System.Windows.Forms.GroupBox();
			this.radioButtonEntity											= new System.Windows.Forms.RadioButton();
			this.checkBoxW2													= new System.Windows.Forms.CheckBox();
			this.comboBoxW2													= new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox2													= new System.Windows.Forms.GroupBox();
			this.label1														= new System.Windows.Forms.Label();
			this.comboBoxH2													= new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.panelArrangeSection										= new System.Windows.Forms.Panel();
			this.radioButtonArrangeSectionLower								= new System.Windows.Forms.RadioButton();
			this.radioButtonArrangeSectionUpper								= new System.Windows.Forms.RadioButton();
			this.labelArrangeSection										= new System.Windows.Forms.Label();
			this.radioButtonArrangeSectionCenter							= new System.Windows.Forms.RadioButton();
			this.comboBoxOffsetZ											= new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1													= new System.Windows.Forms.GroupBox();
			this.comboBoxW1													= new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxH1													= new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.labelArrangePlane											= new System.Windows.Forms.Label();
			this.radioButtonArrangePlaneRight								= new System.Windows.Forms.RadioButton();
			this.radioButtonArrangePlaneLeft								= new System.Windows.Forms.RadioButton();
			this.radioButtonArrangePlaneCenter								= new System.Windows.Forms.RadioButton();
			this.panelArrangePlane											= new System.Windows.Forms.Panel();
			this.comboBoxOffsetY											= new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox3													= new System.Windows.Forms.GroupBox();
			this.comboBoxLength												= new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.panelArrangeSection.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panelArrangePlane.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButtonPoint
			// 
			resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
			this.radioButtonPoint.Checked									= true;
			this.radioButtonPoint.Name										= "radioButtonPoint";
			this.radioButtonPoint.TabStop									= true;
			this.radioButtonPoint.UseVisualStyleBackColor					= true;
			this.radioButtonPoint.CheckedChanged							+= new System.EventHandler(this.radioButtonEntity_CheckedChanged);
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Controls.Add(this.radioButtonEntity);
			this.groupBox.Controls.Add(this.radioButtonPoint);
			this.groupBox.Name												= "groupBox";
			this.groupBox.TabStop											= false;
			// 
			// radioButtonEntity
			// 
			resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
			this.radioButtonEntity.Name										= "radioButtonEntity";
			this.radioButtonEntity.UseVisualStyleBackColor					= true;
			this.radioButtonEntity.CheckedChanged							+= new System.EventHandler(this.radioButtonEntity_CheckedChanged);
			// 
			// checkBoxW2
			// 
			resources.ApplyResources(this.checkBoxW2, "checkBoxW2");
			this.checkBoxW2.Name											= "checkBoxW2";
			this.checkBoxW2.UseVisualStyleBackColor							= true;
			this.checkBoxW2.CheckedChanged									+= new System.EventHandler(this.checkBoxW2_CheckedChanged);
			// 
			// comboBoxW2
			// 
			resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
			this.comboBoxW2.Name											= "comboBoxW2";
			this.comboBoxW2.ValueType										= ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.checkBoxW2);
			this.groupBox2.Controls.Add(this.comboBoxW2);
			this.groupBox2.Controls.Add(this.comboBoxH2);
			this.groupBox2.Name												= "groupBox2";
			this.groupBox2.TabStop											= false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name												= "label1";
			// 
			// comboBoxH2
			// 
			resources.ApplyResources(this.comboBoxH2, "comboBoxH2");
			this.comboBoxH2.Name											= "comboBoxH2";
			this.comboBoxH2.ValueType										= ValleLia.Forms.Controls.ValueType.Double;
			// 
			// panelArrangeSection
			// 
			resources.ApplyResources(this.panelArrangeSection, "panelArrangeSection");
			this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionLower);
			this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionUpper);
			this.panelArrangeSection.Controls.Add(this.labelArrangeSection);
			this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionCenter);
			this.panelArrangeSection.Controls.Add(this.comboBoxOffsetZ);
			this.panelArrangeSection.Name									= "panelArrangeSection";
			// 
			// radioButtonArrangeSectionLower
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionLower, "radioButtonArrangeSectionLower");
			this.radioButtonArrangeSectionLower.Checked						= true;
			this.radioButtonArrangeSectionLower.Name						= "radioButtonArrangeSectionLower";
			this.radioButtonArrangeSectionLower.TabStop						= true;
			this.radioButtonArrangeSectionLower.UseVisualStyleBackColor		= true;
			this.radioButtonArrangeSectionLower.CheckedChanged				+= new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangeSectionUpper
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionUpper, "radioButtonArrangeSectionUpper");
			this.radioButtonArrangeSectionUpper.Name						= "radioButtonArrangeSectionUpper";
			this.radioButtonArrangeSectionUpper.UseVisualStyleBackColor		= true;
			this.radioButtonArrangeSectionUpper.CheckedChanged				+= new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// labelArrangeSection
			// 
			resources.ApplyResources(this.labelArrangeSection, "labelArrangeSection");
			this.labelArrangeSection.Name									= "labelArrangeSection";
			// 
			// radioButtonArrangeSectionCenter
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionCenter, "radioButtonArrangeSectionCenter");
			this.radioButtonArrangeSectionCenter.Name						= "radioButtonArrangeSectionCenter";
			this.radioButtonArrangeSectionCenter.UseVisualStyleBackColor	= true;
			this.radioButtonArrangeSectionCenter.CheckedChanged				+= new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// comboBoxOffsetZ
			// 
			resources.ApplyResources(this.comboBoxOffsetZ, "comboBoxOffsetZ");
			this.comboBoxOffsetZ.Name										= "comboBoxOffsetZ";
			this.comboBoxOffsetZ.ValueType									= ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxW1);
			this.groupBox1.Controls.Add(this.comboBoxH1);
			this.groupBox1.Name												= "groupBox1";
			this.groupBox1.TabStop											= false;
			// 
			// comboBoxW1
			// 
			resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
			this.comboBoxW1.Name											= "comboBoxW1";
			this.comboBoxW1.ValueType										= ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxH1
			// 
			resources.ApplyResources(this.comboBoxH1, "comboBoxH1");
			this.comboBoxH1.Name											= "comboBoxH1";
			this.comboBoxH1.ValueType										= ValleLia.Forms.Controls.ValueType.Double;
			// 
			// labelArrangePlane
			// 
			resources.ApplyResources(this.labelArrangePlane, "labelArrangePlane");
			this.labelArrangePlane.Name										= "labelArrangePlane";
			// 
			// radioButtonArrangePlaneRight
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneRight, "radioButtonArrangePlaneRight");
			this.radioButtonArrangePlaneRight.Checked						= true;
			this.radioButtonArrangePlaneRight.Name							= "radioButtonArrangePlaneRight";
			this.radioButtonArrangePlaneRight.TabStop						= true;
			this.radioButtonArrangePlaneRight.UseVisualStyleBackColor		= true;
			this.radioButtonArrangePlaneRight.CheckedChanged				+= new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangePlaneLeft
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneLeft, "radioButtonArrangePlaneLeft");
			this.radioButtonArrangePlaneLeft.Name							= "radioButtonArrangePlaneLeft";
			this.radioButtonArrangePlaneLeft.UseVisualStyleBackColor		= true;
			this.radioButtonArrangePlaneLeft.CheckedChanged					+= new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangePlaneCenter
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneCenter, "radioButtonArrangePlaneCenter");
			this.radioButtonArrangePlaneCenter.Name							= "radioButtonArrangePlaneCenter";
			this.radioButtonArrangePlaneCenter.UseVisualStyleBackColor		= true;
			this.radioButtonArrangePlaneCenter.CheckedChanged				+= new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// panelArrangePlane
			// 
			resources.ApplyResources(this.panelArrangePlane, "panelArrangePlane");
			this.panelArrangePlane.Controls.Add(this.labelArrangePlane);
			this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneRight);
			this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneLeft);
			this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneCenter);
			this.panelArrangePlane.Controls.Add(this.comboBoxOffsetY);
			this.panelArrangePlane.Name										= "panelArrangePlane";
			// 
			// comboBoxOffsetY
			// 
			resources.ApplyResources(this.comboBoxOffsetY, "comboBoxOffsetY");
			this.comboBoxOffsetY.Name										= "comboBoxOffsetY";
			this.comboBoxOffsetY.ValueType									= ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.panelArrangeSection);
			this.groupBox3.Controls.Add(this.panelArrangePlane);
			this.groupBox3.Controls.Add(this.comboBoxLength);
			this.groupBox3.Name												= "groupBox3";
			this.groupBox3.TabStop											= false;
			// 
			// comboBoxLength
			// 
			resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
			this.comboBoxLength.Name										= "comboBoxLength";
			this.comboBoxLength.ValueType									= ValleLia.Forms.Controls.ValueType.Double;
			// 
			// DuctCtrlCanvas
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode												= System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox3);
			this.Name														= "DuctCtrlCanvas";
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.panelArrangeSection.ResumeLayout(false);
			this.panelArrangeSection.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.panelArrangePlane.ResumeLayout(false);
			this.panelArrangePlane.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Locks the point/entity choice and both alignment panels in edit mode, then fills each
		/// combo with its preset list. The W2/H2 combos share the width and height lists with
		/// W1/H1, and both offset combos share one list. An exception in any step skips the
		/// remaining steps and is swallowed.
		/// </summary>
		public override void OnInitializeCtrl() {
			try {
				if(Arg.IsEdit) {
					this.radioButtonPoint.Enabled = false;
					this.radioButtonEntity.Enabled = false;
					this.panelArrangePlane.Enabled = false;
					this.panelArrangeSection.Enabled = false;
				}
				SetComboBoxItem(comboBoxW1, "Duct.Width");
				SetComboBoxItem(comboBoxH1, "Duct.Height");
				SetComboBoxItem(comboBoxW2, "Duct.Width");
				SetComboBoxItem(comboBoxH2, "Duct.Height");
				SetComboBoxItem(comboBoxLength, "Canvas.Length");
				SetComboBoxItem(comboBoxOffsetY, "Duct.Offset");
				SetComboBoxItem(comboBoxOffsetZ, "Duct.Offset");
				//
				string ImagePrefix = "Cmd.Parts." + Name + ".";
				radioButtonArrangePlaneCenter.Image			= ValleLia.Application.SmallImages[ImagePrefix + "ArrangePlaneCenter"];
				radioButtonArrangePlaneLeft.Image			= ValleLia.Application.SmallImages[ImagePrefix + "ArrangePlaneLeft"];
				radioButtonArrangePlaneRight.Image			= ValleLia.Application.SmallImages[ImagePrefix + "ArrangePlaneRight"];
				radioButtonArrangeSectionCenter.Image		= ValleLia.Application.SmallImages[ImagePrefix + "ArrangeSectionCenter"];
				radioButtonArrangeSectionUpper.Image		= ValleLia.Application.SmallImages[ImagePrefix + "ArrangeSectionUpper"];
				radioButtonArrangeSectionLower.Image		= ValleLia.Application.SmallImages[ImagePrefix + "ArrangeSectionLower"];
			} catch(Exception ) {
			}
		}

		/// <summary>
		/// 共通パラメータを取得する
		/// </summary>
		/// <returns></returns>
		public override SettingsProvider GetSpotPartsParameters() {
			SettingsProvider param = new SettingsProvider();

			double W;

			double W1			= comboBoxW1.ValueDouble;
			double H1			= comboBoxH1.ValueDouble;
			double W2;
			double H2;
			// With the checkbox cleared, the outlet repeats the inlet size. For example, W1=300
			// and H1=200 give W2=300 and H2=200, whatever the W2/H2 combos show.
			if(checkBoxW2.Checked) {
				W2				= comboBoxW2.ValueDouble;
				H2				= comboBoxH2.ValueDouble;
			} else {
				W2				= comboBoxW1.ValueDouble;
				H2				= comboBoxH1.ValueDouble;
			}
			param.set_String("Duct_W1", W1.ToString());
			param.set_String("Duct_H1", H1.ToString());
			param.set_String("Duct_W2", W2.ToString());
			param.set_String("Duct_H2", H2.ToString());
			param.set_String("形状", "Rect");
			// 選択物がポイントの場合のみ
			if(!IsConnectMode()) {
				W = comboBoxLength.ValueDouble;
				param.set_String("Length", W.ToString());
			}

			if(!IsConnectMode()) {
				if(radioButtonArrangePlaneLeft.Checked) {
					param.set_String("揃え(平面)", "左端");
				} else if(radioButtonArrangePlaneRight.Checked) {
					param.set_String("揃え(平面)", "右端");
				} else {
					param.set_String("揃え(平面)", "中心");
				}
				// Center alignment always stores a zero offset, even if the Y combo still holds a
				// value.
				if(!radioButtonArrangePlaneLeft.Checked && !radioButtonArrangePlaneRight.Checked) {
					param.set_Double("ズレ幅(平面)", 0);
				} else {
					// The stored offset is the negated combo value, so entering 50 writes -50.
					// UpdateParameters saves the un-negated value.
					double OffsetY		= -comboBoxOffsetY.ValueDouble;
					param.set_Double("ズレ幅(平面)", OffsetY);
				}
			}

			// Height alignment is written in both modes, unlike plane alignment and length, which
			// are written only in point mode.
			if(radioButtonArrangeSectionLower.Checked) {
				param.set_String("揃え(高さ)", "下端");
			} else if(radioButtonArrangeSectionUpper.Checked) {
				param.set_String("揃え(高さ)", "天端");
			} else {
				param.set_String("揃え(高さ)", "中心");
			}

			if(!radioButtonArrangeSectionLower.Checked && !radioButtonArrangeSectionUpper.Checked) {
				param.set_Double("ズレ幅(高さ)", 0);
			} else {
				double OffsetZ		= -comboBoxOffsetZ.ValueDouble;
				param.set_Double("ズレ幅(高さ)", OffsetZ);
			}
			return param;
		}

		/// <summary>
		/// パラメータをコントロールに反映する
		/// </summary>
		/// <param name="param"></param>
		public override void SetSpotPartsParameters(SettingsProvider param) {
			string ArrangedPlane					= null;
			string ArrangedSection					= null;

			string		Key;
			double		Value;

			Key											= "Duct_W1";
			// Each key falls back to the combo's current value, so a key missing from param leaves
			// that field unchanged.
			comboBoxW1.ValueDouble						= param.GetDouble(Key, comboBoxW1.ValueDouble);
			Key											= "Duct_H1";
			comboBoxH1.ValueDouble						= param.GetDouble(Key, comboBoxH1.ValueDouble);
			Key											= "Duct_W2";
			comboBoxW2.ValueDouble						= param.GetDouble(Key, comboBoxW2.ValueDouble);
			Key											= "Duct_H2";
			comboBoxH2.ValueDouble						= param.GetDouble(Key, comboBoxH2.ValueDouble);
			Value										= comboBoxH1.ValueDouble;
			// The checkbox ends up checked unless H1 equals H2 and W1 equals W2. The assignment
			// inside the condition reuses Value for the width comparison. For example, 300x200 to
			// 300x200 clears the box, and 300x200 to 400x200 checks it.
			checkBoxW2.Checked							= !(Value == comboBoxH2.ValueDouble && (Value = comboBoxW1.ValueDouble) == comboBoxW2.ValueDouble);
			Key											= "Length";
			comboBoxLength.ValueDouble					= param.GetDouble(Key, comboBoxLength.ValueDouble);

			// Alignment and offsets are restored only outside edit mode; in edit mode
			// UpdateEnabled forces them to center and blank.
			if(!Arg.IsEdit) {
				ArrangedPlane							= param.GetString("揃え(平面)", ArrangedPlane);
				// Any string other than the two recognised keys, including a missing key (null),
				// maps to Center.
				ButtonArrangePlane ArrangePlane	= (ArrangedPlane == "左端" ? ButtonArrangePlane.Left
									  : ArrangedPlane == "右端" ? ButtonArrangePlane.Right
									  : ButtonArrangePlane.Center);
				SetRadioButtonArrangePlane(ArrangePlane);
				ArrangedSection							= param.GetString("揃え(高さ)", ArrangedSection);
				ButtonArrangeSection ArrangeSection	= (ArrangedSection == "下端" ? ButtonArrangeSection.Lower
										  : ArrangedSection == "天端" ? ButtonArrangeSection.Upper
										  : ButtonArrangeSection.Center);
				SetRadioButtonArrangeSection(ArrangeSection);
				Key										= "ズレ幅(平面)";
				comboBoxOffsetY.ValueDouble				= param.GetDouble(Key, comboBoxOffsetY.ValueDouble);
				Key										= "ズレ幅(高さ)";
				comboBoxOffsetZ.ValueDouble				= param.GetDouble(Key, comboBoxOffsetZ.ValueDouble);
			}
			// Called last so the enabled state and the image match the values just loaded.
			UpdateEnabled();
		}

		public override PartsItem GetPartsItem() {
			List<double> sizeSpecifications = new List<double>();
			sizeSpecifications.Add(comboBoxW1.ValueDouble);
			sizeSpecifications.Add(comboBoxH1.ValueDouble);
			sizeSpecifications.Add(comboBoxW2.ValueDouble);
			sizeSpecifications.Add(comboBoxH2.ValueDouble);
			// Sizes are passed in the order W1, H1, W2, H2. The base class receives the raw W2/H2
			// combo values even when the checkbox is cleared.
			PartsItem item = base.GetPartsItem(sizeSpecifications.ToArray());
			if(null != item) {
				// Remembers the folder of the found item on the shared Arg.
				Arg.SelectPartsFolder = item.ParentFolder;
			}
			return item;
		}

		/// <summary>
		/// 変更前のアイテムから変更後のパラメータを取得する
		/// </summary>
		/// <param name="prmKey"></param>
		public override void AcquireParameters(string prmKey) {
			if(!Arg.IsEdit) {
				// The point/entity choice is stored under one fixed key, not under prmKey, so
				// every spot-parts panel reading that key shares it. It defaults to point mode.
				radioButtonPoint.Checked					= Application.Parameters.GetBoolean("Cmd.Parts.SpotParts.SetPoint", true);
				radioButtonEntity.Checked					= !radioButtonPoint.Checked;
				SetRadioButtonArrangePlane(Application.Parameters.GetEnum(prmKey + "ArrangePlane", ButtonArrangePlane.Center));
				SetRadioButtonArrangeSection(Application.Parameters.GetEnum(prmKey + "ArrangeSection", ButtonArrangeSection.Center));
				comboBoxOffsetY.ValueDouble					= Application.Parameters.GetDouble(prmKey + "OffY", comboBoxOffsetY.ValueDouble);
				comboBoxOffsetZ.ValueDouble					= Application.Parameters.GetDouble(prmKey + "OffZ", comboBoxOffsetZ.ValueDouble);
			}
			comboBoxW1.ValueDouble						= Application.Parameters.GetDouble(prmKey + "W1", comboBoxW1.ValueDouble);
			comboBoxH1.ValueDouble						= Application.Parameters.GetDouble(prmKey + "H1", comboBoxH1.ValueDouble);
			comboBoxW2.ValueDouble						= Application.Parameters.GetDouble(prmKey + "W2", comboBoxW2.ValueDouble);
			comboBoxH2.ValueDouble						= Application.Parameters.GetDouble(prmKey + "H2", comboBoxH2.ValueDouble);
			// UseW2 is read as a saved flag here, whereas SetSpotPartsParameters derives the
			// checkbox state by comparing sizes.
			checkBoxW2.Checked							= Application.Parameters.GetBoolean(prmKey + "UseW2", false);
			comboBoxLength.ValueDouble					= Application.Parameters.GetDouble(prmKey + "Length", comboBoxLength.ValueDouble);
			UpdateEnabled();
		}

		/// <summary>
		/// コントロールに表示された変更内容をパラメータ保存用オブジェクトに格納する
		/// </summary>
		/// <param name="prmKey"></param>
		public override void UpdateParameters(string prmKey) {
			// Mirrors AcquireParameters: placement settings are saved only outside edit mode, and
			// the size and length fields are always saved.
			if(!Arg.IsEdit) {
				Application.Parameters.set_Boolean("Cmd.Parts.SpotParts.SetPoint", radioButtonPoint.Checked);
				ButtonArrangePlane ArrangePlane		= (radioButtonArrangePlaneLeft.Checked ? ButtonArrangePlane.Left
										  : radioButtonArrangePlaneRight.Checked ? ButtonArrangePlane.Right
										  : ButtonArrangePlane.Center);
				Application.Parameters.SetValue(prmKey + "ArrangePlane", ArrangePlane);
				ButtonArrangeSection ArrangeSection	= (radioButtonArrangeSectionLower.Checked ? ButtonArrangeSection.Lower
										  : radioButtonArrangeSectionUpper.Checked ? ButtonArrangeSection.Upper
										  : ButtonArrangeSection.Center);
				Application.Parameters.SetValue(prmKey + "ArrangeSection", ArrangeSection);
				Application.Parameters.set_Double(prmKey + "OffY", comboBoxOffsetY.ValueDouble);
				Application.Parameters.set_Double(prmKey + "OffZ", comboBoxOffsetZ.ValueDouble);
			}
			Application.Parameters.set_Double(prmKey + "W1", comboBoxW1.ValueDouble);
			Application.Parameters.set_Double(prmKey + "H1", comboBoxH1.ValueDouble);
			Application.Parameters.set_Double(prmKey + "W2", comboBoxW2.ValueDouble);
			Application.Parameters.set_Double(prmKey + "H2", comboBoxH2.ValueDouble);
			Application.Parameters.set_Boolean(prmKey + "UseW2", checkBoxW2.Checked);
			Application.Parameters.set_Double(prmKey + "Length", comboBoxLength.ValueDouble);
		}

		/// <summary>
		/// 入力が可能な段階かを判定する
		/// </summary>
		/// <returns></returns>
		public override StringCollection IsValid() {
			StringCollection errors = new StringCollection();
			// Sizes must be non-empty and strictly positive; a value of 0 is rejected just like
			// empty text.
			if(string.IsNullOrEmpty(comboBoxW1.Text) || 0 >= comboBoxW1.ValueDouble) {
				errors.Add("W1(幅)");
			}
			if(string.IsNullOrEmpty(comboBoxH1.Text) || 0 >= comboBoxH1.ValueDouble) {
				errors.Add("H1(厚み)");
			}
			if(checkBoxW2.Checked) {
				if(string.IsNullOrEmpty(comboBoxW2.Text) || 0 >= comboBoxW2.ValueDouble) {
					errors.Add("W2(幅)");
				}
				if(string.IsNullOrEmpty(comboBoxH2.Text) || 0 >= comboBoxH2.ValueDouble) {
					errors.Add("H2(厚み)");
				}
			}
			// Length is checked only while its combo is enabled, which UpdateEnabled turns off in
			// connect mode.
			if(comboBoxLength.Enabled) {
				if(string.IsNullOrEmpty(comboBoxLength.Text) || 0 >= comboBoxLength.ValueDouble) {
					errors.Add("L(長さ)");
				}
			}
			// Offsets are checked only for empty text, so zero or negative offsets pass.
			if(!Arg.IsEdit && !IsConnectMode()) {
				if(radioButtonArrangePlaneLeft.Checked || radioButtonArrangePlaneRight.Checked) {
					if(string.IsNullOrEmpty(comboBoxOffsetY.Text)) {
						errors.Add("Y(振り幅)");
					}
				}
				if(radioButtonArrangeSectionLower.Checked || radioButtonArrangeSectionUpper.Checked) {
					if(string.IsNullOrEmpty(comboBoxOffsetZ.Text)) {
						errors.Add("Z(高さ)");
					}
				}
			}
			return errors;
		}

		/// <summary>
		/// 生成待機画像へのパスを返す
		/// </summary>
		/// <returns></returns>
		public override string GetImagePath() {
			// Appends a suffix for the plane (R/L/C) and section (U/L/C) combination, giving nine
			// variants. For example, left plus upper gives ".Arrange.PLSU". Center is the fallback
			// on both axes.
			string ImageSource = base.GetImagePath();
			if(radioButtonArrangePlaneRight.Checked) {
				if(radioButtonArrangeSectionUpper.Checked) {
					ImageSource += ".Arrange.PRSU";
				} else if(radioButtonArrangeSectionLower.Checked) {
					ImageSource += ".Arrange.PRSL";
				} else {
					ImageSource += ".Arrange.PRSC";
				}
			} else if(radioButtonArrangePlaneLeft.Checked) {
				if(radioButtonArrangeSectionUpper.Checked) {
					ImageSource += ".Arrange.PLSU";
				} else if(radioButtonArrangeSectionLower.Checked) {
					ImageSource += ".Arrange.PLSL";
				} else {
					ImageSource += ".Arrange.PLSC";
				}
			} else {
				if(radioButtonArrangeSectionUpper.Checked) {
					ImageSource += ".Arrange.PCSU";
				} else if(radioButtonArrangeSectionLower.Checked) {
					ImageSource += ".Arrange.PCSL";
				} else {
					ImageSource += ".Arrange.PCSC";
				}
			}
			return ImageSource;
		}

		public override bool IsConnectMode() {
			// Entity mode counts as connect mode; point mode does not.
			bool ConnectMode = radioButtonEntity.Checked;
			return ConnectMode;
		}

		public override int GetConnectAlignmentIndex() {
			return 0;
		}

		/// <summary>
		/// 選択されたポイント配列から中心位置とユーザパラメータを取得する
		/// </summary>
		/// <param name="points"></param>
		/// <param name="baseVector"></param>
		/// <param name="ductParam"></param>
		public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam) {
			// 配列が２つ以上であることは固定
			Point BaseDirX				= baseVector;
			// BaseDirX is turned 90 degrees about Z from the base direction, so it gives the
			// sideways axis for the plane offset.
			BaseDirX.RotateZ(90);
			// Set to true by SelectedEntity when the second pick hit a rectangular duct item.
			bool Connected2				= ductParam.GetBoolean("Connected2", false);

			// 揃え(平面)
			Point FramePoint = points[0];
			Point DuctPoint = points[1] - FramePoint;
			// The plane offset is the sideways component of the vector from the first to the
			// second point.
			ductParam.set_Double("ズレ幅(平面)", DuctPoint.ComponentsOfVector(BaseDirX));

			// 長さ
			Point P = points[0];
			Point H = points[1] - P;
			// The length is the component of the same vector along baseVector. For example, points
			// 0 and 1500 apart along the base direction give 1500.
			double Length = H.ComponentsOfVector(baseVector);
			// A zero, negative, or near-zero length (up to 0.001) falls back to
			// DuctJoint.DefaultHopperLength.
			if(Length <= 0.001) {
				Length = DuctJoint.DefaultHopperLength;
			}
			ductParam.set_Double("Length", Length);

			// Both height keys are cleared first, so the branches below decide which of them are
			// present afterwards.
			ductParam.Remove("揃え(高さ)");
			ductParam.Remove("ズレ幅(高さ)");

			if(!Connected2) {
				// 揃え(高さ)
				Point	point0			= points[0];
				Point	point1			= points[1];
				// Only when the two points share the same Z (within Calc.IsNearValue) does the
				// panel's height alignment apply.
				if(Calc.IsNearValue(point1.Z, point0.Z)) {
					// When this flag is set, the panel's choice is ignored and center alignment
					// with a zero offset is written.
					bool	ZFlatDisable	= ductParam.get_Boolean("ZFlatDisable");		// Ｚ０で作成禁止
					if(ZFlatDisable) {
						ductParam.set_String("揃え(高さ)", "中心");
						ductParam.set_Double("ズレ幅(高さ)", 0);
					} else {
						if(radioButtonArrangeSectionLower.Checked) {
							ductParam.set_String("揃え(高さ)", "下端");
						} else if(radioButtonArrangeSectionUpper.Checked) {
							ductParam.set_String("揃え(高さ)", "天端");
						} else {
							ductParam.set_String("揃え(高さ)", "中心");
						}
						if(!radioButtonArrangeSectionLower.Checked && !radioButtonArrangeSectionUpper.Checked) {
							ductParam.set_Double("ズレ幅(高さ)", 0);
						} else {
							// As in GetSpotPartsParameters, the entered offset is negated before
							// it is stored.
							double OffsetZ		= -comboBoxOffsetZ.ValueDouble;
							ductParam.set_Double("ズレ幅(高さ)", OffsetZ);
						}
					}
					// Returning here skips the Z-difference offset below.
					return;
				}
			}

			// Reached when the second pick was a duct, or when the Z values differ. The height
			// offset is then the Z rise, for example 1000 to 1500 gives 500, and "揃え(高さ)" stays
			// removed.
			Point endPoint				= points[1];
			Point startPoint			= points[0];
			ductParam.set_Double("ズレ幅(高さ)", endPoint.Z - startPoint.Z);
		}

		/// <summary>
		/// 選択したアイテムのから初期値を取得する
		/// </summary>
		/// <param name="item"></param>
		/// <param name="no"></param>
		/// <param name="baseVector"></param>
		/// <param name="normal"></param>
		/// <param name="ductParam"></param>
		/// <returns></returns>
		public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal
											, SettingsProvider ductParam) {
			// no is the pick index: 0 for the first pick and non-zero for a later one. On the
			// first pick the typed W2/H2 text is stored before anything else.
			if(no == 0) {
				// Ｗ２，Ｈ２はアイテムと関係なすに寸法が入っているとき保存
				ductParam.set_String("Duct_H2", comboBoxH2.Text);
				ductParam.set_String("Duct_W2", comboBoxW2.Text);
			}
			// ポイントを選択したとき
			if(null == item) {
				if(no == 0) {
					ductParam.set_String("Duct_W1", comboBoxW1.Text);
					ductParam.set_String("Duct_H1", comboBoxH1.Text);
					if(!checkBoxW2.Checked) {
						ductParam.set_String("Duct_W2", comboBoxW1.Text);
						ductParam.set_String("Duct_H2", comboBoxH1.Text);
					} else {
						ductParam.set_String("Duct_W2", comboBoxW2.Text);
						ductParam.set_String("Duct_H2", comboBoxH2.Text);
					}
				} else {
					// W（径）,H（厚み）が入力されている = それが選択寸法ならそっちを採用
					if(!checkBoxW2.Checked) {
						// Without a separate outlet size, the outlet copies the inlet size already
						// in ductParam, falling back to the combo text.
						ductParam.set_String("Duct_W2", ductParam.GetString("Duct_W1", comboBoxW1.Text));
						ductParam.set_String("Duct_H2", ductParam.GetString("Duct_H1", comboBoxH1.Text));
					} else {
						// 手入力時はユーザー選択を優先
						ductParam.set_String("Duct_W2", comboBoxW2.Text);
						ductParam.set_String("Duct_H2", comboBoxH2.Text);
					}
					// A point as the second pick never counts as a connection to a second duct.
					ductParam.set_Boolean("Connected2", false);
				}
			} else {
				// ダクト・ケーブルトレイの場合はサイズ算出
				if(item.Size.IsRectDuctCategory()) {
					Size size = item.GetNearRectDuctSize(normal);
					if(no == 0) {
						ductParam.set_Double("Duct_W1", size.W);
						ductParam.set_Double("Duct_H1", size.H);
						// With a separate outlet size requested, the outlet keeps the typed W2/H2
						// written above, and only the inlet takes the item size.
						if(!checkBoxW2.Checked) {
							ductParam.set_Double("Duct_W2", size.W);
							ductParam.set_Double("Duct_H2", size.H);
						}
					} else {
						ductParam.set_Double("Duct_W2", size.W);
						ductParam.set_Double("Duct_H2", size.H);
						// Marks the second pick as a duct so that SelectedConnectPoints takes the
						// height offset from the Z difference.
						ductParam.set_Boolean("Connected2", true);
					}
				} else {
					return false;
				}
			}
			return true;
		}

		public override bool UseConnectAnglePitchXY() {
			return false;
		}

		/// <summary>
		/// Sets the Enter-key focus order: sizes, then length, then the offsets, all in group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			list.Add(comboBoxW1, 0);
			list.Add(comboBoxH1, 0);
			list.Add(comboBoxW2, 0);
			list.Add(comboBoxH2, 0);
			list.Add(comboBoxLength, 0);
			list.Add(comboBoxOffsetY, 0);
			list.Add(comboBoxOffsetZ, 0);
		}
		/// <summary>
		/// Recomputes which inputs are enabled from the current radio and checkbox states. An
		/// offset combo is disabled when its axis is centered; W2/H2 follow the checkbox; length
		/// and plane alignment are off in connect mode.
		/// </summary>
		private void UpdateEnabled() {
			// Ｙの入力欄を初期化
			comboBoxOffsetY.Enabled = radioButtonArrangePlaneCenter.Checked ? false : true;
			// Ｚの入力欄を初期化
			comboBoxOffsetZ.Enabled = radioButtonArrangeSectionCenter.Checked ? false : true;
			// Ｗ，Ｈの入力欄を初期化
			comboBoxW2.Enabled = checkBoxW2.Checked;
			comboBoxH2.Enabled = checkBoxW2.Checked;
			// 長さの入力欄を初期化
			if(IsConnectMode()) {
				comboBoxLength.Enabled = false;
				panelArrangePlane.Enabled = false;
			} else {
				comboBoxLength.Enabled = true;
				panelArrangePlane.Enabled = true;
			}
			// 編集時は基本使用禁止
			if(Arg.IsEdit) {
				radioButtonArrangePlaneCenter.Checked = true;
				radioButtonArrangeSectionCenter.Checked = true;
				comboBoxOffsetY.Text = "";
				comboBoxOffsetZ.Text = "";
				panelArrangePlane.Enabled = false;
				panelArrangeSection.Enabled = false;
			}

			// Raised on every update because the arrangement buttons determine the path that
			// GetImagePath returns.
			raise_ImageChanged(this, null);
		}
		private void SetRadioButtonArrangePlane(ButtonArrangePlane selectButton) {
			if(selectButton == ButtonArrangePlane.Left) {
				radioButtonArrangePlaneLeft.Checked = true;
			} else if(selectButton == ButtonArrangePlane.Right) {
				radioButtonArrangePlaneRight.Checked = true;
			} else {
				radioButtonArrangePlaneCenter.Checked = true;
			}
		}
		private void SetRadioButtonArrangeSection(ButtonArrangeSection selectButton) {
			if(selectButton == ButtonArrangeSection.Lower) {
				radioButtonArrangeSectionLower.Checked = true;
			} else if(selectButton == ButtonArrangeSection.Upper) {
				radioButtonArrangeSectionUpper.Checked = true;
			} else {
				radioButtonArrangeSectionCenter.Checked = true;
			}
		}
		/// <summary>
		/// Returns true unless HopperTypeChanged is set, in which case the result is the inverse of
		/// RectCircleHopper.
		/// </summary>
		private bool IsTypeRect() {
			if(HopperTypeChanged) {
				return !RectCircleHopper;
			}
			return true;
		}
		/// <summary>
		/// Wired to both the point and the entity buttons, so one switch can run it twice, once for
		/// the button that unchecks and once for the one that checks.
		/// </summary>
		public void radioButtonEntity_CheckedChanged(object sender, EventArgs e) {
			ResetMatrix();
			UpdateEnabled();
		}
		public void radioButtonArrange_CheckedChanged(object sender, EventArgs e) {
			UpdateEnabled();
		}
		public void checkBoxW2_CheckedChanged(object sender, EventArgs e) {
			UpdateEnabled();
		}

		private void DisposeComponents() {
			if(components != null) {
				components.Dispose();
			}
		}

		/// <summary>
		/// On disposal the designer components are released first; the finally block ensures the
		/// base class is disposed even if that throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				try {
					DisposeComponents();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}
	}
}
