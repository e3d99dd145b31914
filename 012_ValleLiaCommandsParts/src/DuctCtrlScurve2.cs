/*
 * A WinForms input panel for a rectangular duct S-curve. It gathers two end sections (W1/H1 and,
 * when checkBoxW2 is on, W2/H2), straight end lengths L1/L2, a total length, plane and section
 * alignment with Y/Z offsets, and a T16 flag. It moves these values to and from SettingsProvider
 * keys: GetSpotPartsParameters and SetSpotPartsParameters exchange them with the command, and
 * UpdateParameters and AcquireParameters store them in application parameters under a caller-given
 * prefix. In connect mode (radioButtonEntity checked), SelectedEntity and SelectedConnectPoints
 * fill ductParam from picked ducts and points, and the length is derived rather than typed.
 * UpdateEnabled keeps the enabled state in step with the checkboxes and radios and raises
 * ImageChanged, so GetImagePath can pick a thumbnail for the current alignment.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Commands.DWGdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using SpreadsheetGear;
using SpreadsheetGear.Windows.Forms;
using ValleLia.Shading;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts {
	/// <summary>
	/// ダクトSカーブ入力用コントロール
	/// </summary>
	public partial class DuctCtrlScurve2 : ValleLia.Commands.Parts.SpotPartsControl, IMoveFocusByEnterKey {
		/// <summary>
		/// 初期化
		/// </summary>
		public DuctCtrlScurve2() {
			// InitializeComponent creates the child controls, so it must run before
			// SetupDefaultFont and before any handler touches them.
			this.InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// コントロールの初期化({Init}→OnInitialize→OnInitializeCtrl)
		/// </summary>
		public override void OnInitializeCtrl() {
			// Any exception thrown inside this block is caught and discarded. A failure part-way
			// therefore leaves the later steps, such as the remaining image assignments, undone.
			try {
				// In edit mode the placement method and both alignment panels are locked.
				// UpdateEnabled locks them again whenever IsEdit is true.
				if (this.Arg.IsEdit) {
					//配置方法
					this.radioButtonPoint.Enabled = false;
					this.radioButtonEntity.Enabled = false;
					//配置（平面・断面）
					this.panelArrangePlane.Enabled = false;
					this.panelArrangeSection.Enabled = false;
				}

				//入力項目のコンボボックスの設定
				SpotPartsControl.SetComboBoxItem(this.comboBoxW1		, "Duct.Width"			);
				// Both ends share the same item keys: the W boxes use Duct.Width, the H boxes
				// Duct.Height, L1/L2 Duct.StraightLength, and both offsets Duct.Offset.
				SpotPartsControl.SetComboBoxItem(this.comboBoxH1		, "Duct.Height"			);
				SpotPartsControl.SetComboBoxItem(this.comboBoxW2		, "Duct.Width"			);
				SpotPartsControl.SetComboBoxItem(this.comboBoxH2		, "Duct.Height"			);
				SpotPartsControl.SetComboBoxItem(this.comboBoxLength	, "Duct.Length"			);
				SpotPartsControl.SetComboBoxItem(this.comboBoxL1		, "Duct.StraightLength"	);
				SpotPartsControl.SetComboBoxItem(this.comboBoxL2		, "Duct.StraightLength"	);
				SpotPartsControl.SetComboBoxItem(this.comboBoxOffsetY	, "Duct.Offset"			);
				SpotPartsControl.SetComboBoxItem(this.comboBoxOffsetZ	, "Duct.Offset"			);

				//配置
				string commandPrefix = "Cmd.Parts." + this.Name + ".";
				//全ケースの配置アイコン用のイメージの取得
				this.radioButtonArrangePlaneCenter.Image	= ValleLia.Application.SmallImages  [commandPrefix + "ArrangePlaneCenter"	];
				// Image keys are "Cmd.Parts." + Name + "." + suffix. With the Name set by the
				// designer, this gives e.g. "Cmd.Parts.DuctCtrlScurve2.ArrangePlaneLeft".
				this.radioButtonArrangePlaneLeft.Image		= ValleLia.Application.SmallImages  [commandPrefix + "ArrangePlaneLeft"	];
				this.radioButtonArrangePlaneRight.Image		= ValleLia.Application.SmallImages  [commandPrefix + "ArrangePlaneRight"	];
				this.radioButtonArrangeSectionCenter.Image	= ValleLia.Application.SmallImages  [commandPrefix + "ArrangeSectionCenter"	];
				this.radioButtonArrangeSectionUpper.Image	= ValleLia.Application.SmallImages  [commandPrefix + "ArrangeSectionUpper"	];
				this.radioButtonArrangeSectionLower.Image	= ValleLia.Application.SmallImages  [commandPrefix + "ArrangeSectionLower"	];

			} catch( Exception ) {
			}

		}

		/// <summary>
		/// 個々のコントロールが取得したデータの設定参照を返す
		/// </summary>
		/// <returns>入力パラメータ</returns>
		public override SettingsProvider GetSpotPartsParameters() {
			//入力値の取得
			SettingsProvider param = new SettingsProvider();
			// Duct_W2/Duct_H2 are written in both branches below, so the receiver always finds a
			// second section.
			param.set_Double("Duct_W1"		, this.comboBoxW1		.ValueDouble		);
			param.set_Double("Duct_H1"		, this.comboBoxH1		.ValueDouble		);
			//２つ目の幅
			if( this.checkBoxW2.Checked ) {
				param.set_Double("Duct_W2"		, this.comboBoxW2		.ValueDouble		);
				param.set_Double("Duct_H2"		, this.comboBoxH2		.ValueDouble		);
			}
			//上記に該当しない場合、W1H1の値をせっとする。
			else {
				// When the second size is not specified, the second end gets the first end's size.
				// For example, W1=400 and H1=300 give W2=400 and H2=300, an S-curve with a
				// constant section.
				param.set_Double("Duct_W2"		, this.comboBoxW1		.ValueDouble		);
				param.set_Double("Duct_H2"		, this.comboBoxH1		.ValueDouble		);
			}

			// fromControl is true only in point placement mode.
			param.set_Boolean("fromControl", !IsConnectMode());

			// Connect mode writes the unsuffixed keys 揃え(平面), 揃え(断面) and OffsetZ. The plane
			// alignment is always 左端 here, and SelectedConnectPoints reads the key 揃え(平面) to
			// choose its OffsetY direction.
			if( this.IsConnectMode() ) {
				//接続モードでは配置（平面）を左端に固定する
				param.set_String( "揃え(平面)",		"左端"		);
				//配置（断面）
				if(this.radioButtonArrangeSectionLower.Checked) {
					param.set_String( "揃え(断面)", "下端" );
				} else if( this.radioButtonArrangeSectionUpper.Checked ) {
					param.set_String( "揃え(断面)", "天端" );
				} else {
					param.set_String( "揃え(断面)", "中心" );
				}

				//配置（断面）が中心以外の場合は、オフセットを渡す
				if(!(this.radioButtonArrangeSectionLower.Checked || this.radioButtonArrangeSectionUpper.Checked)) {
					// With section centre selected, OffsetZ is 0 whatever the combo holds. Lower
					// or upper pass the typed value.
					param.set_Double("OffsetZ" , 0 );
				} else {
					param.set_Double("OffsetZ" , this.comboBoxOffsetZ.ValueDouble );
				}

			} else {
				//配置（平面）
				if(this.radioButtonArrangePlaneLeft.Checked) {
					// The (Ctrl)-suffixed keys are the ones SetSpotPartsParameters reads back. In
					// connect mode the plane (Ctrl) key is not written.
					param.set_String("揃え(平面)(Ctrl)", "左端" );
				} else if( this.radioButtonArrangePlaneRight.Checked ) {
					param.set_String("揃え(平面)(Ctrl)", "右端" );
				} else {
					param.set_String("揃え(平面)(Ctrl)", "中心" );
				}
			}
			//配置（断面）
			if(this.radioButtonArrangeSectionLower.Checked) {
				// The section (Ctrl) key is written in both modes. Its mapping is lower→下端,
				// upper→天端, otherwise 中心.
				param.set_String( "揃え(断面)(Ctrl)", "下端" );
			} else if( this.radioButtonArrangeSectionUpper.Checked ) {
				param.set_String( "揃え(断面)(Ctrl)", "天端" );
			} else {
				param.set_String( "揃え(断面)(Ctrl)", "中心" );
			}
			if( this.radioButtonArrangePlaneLeft.Checked || this.radioButtonArrangePlaneRight.Checked ) {
				// The typed Y offset is passed only for left or right plane alignment. For centre
				// it is reset to 0, so a stale value is not carried.
				param.set_Double( "OffsetY_Ctrl" ,	this.comboBoxOffsetY.ValueDouble);
			} else {
				param.set_Double( "OffsetY_Ctrl" , 	0 );	//値リセット
			}
			if( this.radioButtonArrangeSectionLower.Checked || this.radioButtonArrangeSectionUpper.Checked ) {
				// The same rule applies to Z: lower or upper pass the typed value, centre passes
				// 0.
				param.set_Double( "OffsetZ_Ctrl" ,	this.comboBoxOffsetZ.ValueDouble);
			} else {
				param.set_Double( "OffsetZ_Ctrl" , 	0 );	//値リセット
			}

			if( !IsConnectMode() ) {
				// Outside connect mode the typed total length is used as is.
				param.set_Double("Length" , this.comboBoxLength	.ValueDouble		);
			}else {
				// In connect mode Length = L2 + DuctJoint.DefaultScurveLength + L1. For example,
				// L1=100 and L2=150 give 250 plus the default S-curve length.
				double l1 = this.comboBoxL1.ValueDouble;
				// ▼ 接続モード時は L1 + Sカーブ部の既定長 + L2 を全長とする
				double scurLength = DuctJoint.DefaultScurveLength + l1;
				double length = this.comboBoxL2.ValueDouble + scurLength;
				param.set_Double("Length" , length);		
			}
			// Length1 and Length2 are stored from the combo Text. SetSpotPartsParameters reads the
			// same keys with GetDouble.
			param.set_String("Length1"	, this.comboBoxL1	.Text		);
			param.set_String("Length2"	, this.comboBoxL2	.Text		);
			param.set_Boolean("T16"	, this.checkBoxT16	.Checked	);
			return param;
		}

		/// <summary>
		/// 入力パラメータをコントロールに設定
		/// </summary>
		/// <param name="params"></param>
		public override void SetSpotPartsParameters(SettingsProvider @params) {
			// Each GetDouble call below falls back to the control's current value, so missing keys
			// leave those fields unchanged.
			string planePlacingMode = null;			//配置平面
			string crossSectionPlacement = null;	//配置断面
			//入力値の制御
			this.comboBoxW1.ValueDouble	= @params.GetDouble("Duct_W1", this.comboBoxW1.ValueDouble);
			this.comboBoxH1.ValueDouble	= @params.GetDouble("Duct_H1", this.comboBoxH1.ValueDouble);
			this.comboBoxW2.ValueDouble = @params.GetDouble("Duct_W2", this.comboBoxW2.ValueDouble);
			this.comboBoxH2.ValueDouble = @params.GetDouble("Duct_H2", this.comboBoxH2.ValueDouble);
			this.comboBoxLength.ValueDouble = @params.GetDouble("Length", this.comboBoxLength.ValueDouble);
			this.comboBoxL1.ValueDouble = @params.GetDouble("Length1", this.comboBoxL1.ValueDouble);
			this.comboBoxL2.ValueDouble = @params.GetDouble("Length2", this.comboBoxL2.ValueDouble);
			// ▼ W2、H2がW1、H1と同じ場合はチェックを外す
			if(this.comboBoxH1.ValueDouble == this.comboBoxH2.ValueDouble
				&& this.comboBoxW1.ValueDouble == this.comboBoxW2.ValueDouble) {
				this.checkBoxW2.Checked = false;
			}
			else {
				this.checkBoxW2.Checked = true;
			}
			// Alignment and offsets are restored only for new placement. In edit mode
			// UpdateEnabled forces right/centre and clears the offsets anyway.
			if( !this.Arg.IsEdit ) {
				//配置（平面）
				planePlacingMode = @params.GetString("揃え(平面)(Ctrl)", planePlacingMode);
				ButtonArrangePlane selectButtonArrangePlane;
				// The default is null, so a missing key maps to Center. So does any text other
				// than 左端 or 右端.
				if(planePlacingMode == "左端") {
					selectButtonArrangePlane = ButtonArrangePlane.Left;
				} else {
					selectButtonArrangePlane = (planePlacingMode == "右端") ? ButtonArrangePlane.Right : ButtonArrangePlane.Center;
				}
				this.SetRadioButtonArrangePlane(selectButtonArrangePlane);
				//配置（断面）
				crossSectionPlacement = @params.GetString("揃え(断面)(Ctrl)", crossSectionPlacement);
				ButtonArrangeSection selectButtonArrangeSection;
				// 下端 maps to Lower and 天端 to Upper. Anything else, including a missing key, maps
				// to Center.
				if(crossSectionPlacement == "下端") {
					selectButtonArrangeSection = ButtonArrangeSection.Lower;
				} else {
					if(crossSectionPlacement != "天端") {
						selectButtonArrangeSection = ButtonArrangeSection.Center;
					} else {
						selectButtonArrangeSection = ButtonArrangeSection.Upper;
					}
				}

				// Setting Checked fires the radio handlers, which resolve a centre/centre clash.
				// For example, restoring plane Center then section Center ends with plane Left and
				// section Center, because the section-centre handler moves the plane to Left.
				this.SetRadioButtonArrangeSection(selectButtonArrangeSection);
				this.comboBoxOffsetY.ValueDouble = @params.GetDouble("OffsetY_Ctrl", this.comboBoxOffsetY.ValueDouble);
				this.comboBoxOffsetZ.ValueDouble = @params.GetDouble("OffsetZ_Ctrl", this.comboBoxOffsetZ.ValueDouble);
			}
			this.checkBoxT16.Checked = @params.GetBoolean("T16", this.checkBoxT16.Checked);
			// Run last so that enabled states and the thumbnail reflect the final checkbox, mode
			// and radio values.
			this.UpdateEnabled();
		}

		/// <summary>
		/// 初期表示の傾きマトリックスを取得
		/// </summary>
		/// <returns></returns>
		public override Matrix GetDefaultMatrix() {
			// The initial view matrix is a rotation of 180 about the X axis.
			return Matrix.RotationX(180);
		}

		/// <summary>
		/// パーツリストの項目を返す
		/// </summary>
		/// <returns>パーツリスト項目</returns>
		public override PartsItem GetPartsItem() {
			// 座標を入力値から設定
			List<double> values = new List<double>();
			// The item values are W1, H1, W2, H2 in that order. Unlike GetSpotPartsParameters,
			// this takes the W2/H2 combo values whether or not checkBoxW2 is checked.
			values.Add( this.comboBoxW1.ValueDouble );
			values.Add( this.comboBoxH1.ValueDouble );
			values.Add( this.comboBoxW2.ValueDouble );
			values.Add( this.comboBoxH2.ValueDouble );
			return base.GetPartsItem( values.ToArray() ) ;
		}

		/// <summary>
		/// システムのパラメータから取得
		/// </summary>
		/// <param name="prmKey">システムで利用する値につけるkey</param>
		public override void AcquireParameters(string prmKey) {
			// Keys are prmKey plus a fixed suffix, the same suffixes UpdateParameters writes. Each
			// read defaults to the control's current value.
			this.comboBoxW1			.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "W1"	, this.comboBoxW1		.ValueDouble);
			this.comboBoxH1			.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "H1"	, this.comboBoxH1		.ValueDouble);
			this.comboBoxW2			.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "W2"	, this.comboBoxW2		.ValueDouble);
			this.comboBoxH2			.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "H2"	, this.comboBoxH2		.ValueDouble);
			this.comboBoxLength		.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "Length", this.comboBoxLength	.ValueDouble);
			this.comboBoxL1			.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "L1"	, this.comboBoxL1		.ValueDouble);
			this.comboBoxL2			.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "L2"	, this.comboBoxL2		.ValueDouble);
			// Placement is restored only outside edit mode. The point/entity choice uses a shared
			// key that is not prefixed by prmKey, and it defaults to point placement.
			if(!this.Arg.IsEdit ) {
				//配置
				this.radioButtonPoint .Checked = ValleLia.Application.Parameters.GetBoolean("Cmd.Parts.SpotParts.SetPoint", true);
				// The entity radio is set explicitly to the opposite of the point radio, so
				// exactly one of the two ends up checked.
				this.radioButtonEntity.Checked = !this.radioButtonPoint.Checked;
				// Defaults are plane Right and section Center. These setters fire the alignment
				// handlers just as in SetSpotPartsParameters.
				this.SetRadioButtonArrangePlane(ValleLia.Application.Parameters.GetEnum<ButtonArrangePlane>(prmKey + "ArrangePlane", ButtonArrangePlane.Right));
				this.SetRadioButtonArrangeSection(ValleLia.Application.Parameters.GetEnum<ButtonArrangeSection>(prmKey + "ArrangeSection", ButtonArrangeSection.Center));
				this.comboBoxOffsetY	.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "OffY", this.comboBoxOffsetY	.ValueDouble);
				this.comboBoxOffsetZ	.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + "OffZ", this.comboBoxOffsetZ	.ValueDouble);
				this.checkBoxT16.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + "T16", this.checkBoxT16.Checked);
			}
			// UseW2 is read even in edit mode and defaults to false. Its change handler and the
			// call after it both refresh the enabled state.
			this.checkBoxW2.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + "UseW2", false);
			this.UpdateEnabled();
		}

		/// <summary>
		/// システムにパラメータを保存
		/// </summary>
		/// <param name="prmKey">システムで利用する値につけるkey</param>
		public override void UpdateParameters(string prmKey) {
			// This mirrors AcquireParameters key for key. Renaming a suffix here requires the same
			// change there.
			ValleLia.Application.Parameters.set_Boolean(prmKey + "UseW2" , this.checkBoxW2.Checked);
			ValleLia.Application.Parameters.set_Double(prmKey + "W1"		, this.comboBoxW1		.ValueDouble);
			ValleLia.Application.Parameters.set_Double(prmKey + "H1"		, this.comboBoxH1		.ValueDouble);
			ValleLia.Application.Parameters.set_Double(prmKey + "W2"		, this.comboBoxW2		.ValueDouble);
			ValleLia.Application.Parameters.set_Double(prmKey + "H2"		, this.comboBoxH2		.ValueDouble);
			ValleLia.Application.Parameters.set_Double(prmKey + "Length"	, this.comboBoxLength	.ValueDouble);
			ValleLia.Application.Parameters.set_Double(prmKey + "L1"		, this.comboBoxL1		.ValueDouble);
			ValleLia.Application.Parameters.set_Double(prmKey + "L2"		, this.comboBoxL2		.ValueDouble);
			if(!this.Arg.IsEdit ) {
				//配置
				ValleLia.Application.Parameters.set_Boolean("Cmd.Parts.SpotParts.SetPoint"	 , this.radioButtonPoint.Checked);
				// Neither left nor right checked means Center. The same rule is applied to the
				// section as lower, upper, otherwise Center.
				ButtonArrangePlane buttonArrangePlane = this.radioButtonArrangePlaneLeft.Checked ? ButtonArrangePlane.Left :
					(this.radioButtonArrangePlaneRight.Checked ? ButtonArrangePlane.Right : ButtonArrangePlane.Center);
				ValleLia.Application.Parameters.SetValue(prmKey + "ArrangePlane", buttonArrangePlane);
				ButtonArrangeSection buttonArrangeSection = this.radioButtonArrangeSectionLower.Checked ? ButtonArrangeSection.Lower :
							(this.radioButtonArrangeSectionUpper.Checked ? ButtonArrangeSection.Upper : ButtonArrangeSection.Center);
				ValleLia.Application.Parameters.SetValue(prmKey + "ArrangeSection", buttonArrangeSection);
				ValleLia.Application.Parameters.set_Double(prmKey + "OffY"		, this.comboBoxOffsetY		.ValueDouble);
				ValleLia.Application.Parameters.set_Double(prmKey + "OffZ"		, this.comboBoxOffsetZ		.ValueDouble);
				ValleLia.Application.Parameters.set_Boolean(prmKey + "T16", this.checkBoxT16.Checked);
			}
		}
		
		/// <summary>
		/// 入力値が想定と異なるかどうか
		/// </summary>
		/// <returns>不正な入力項目の一覧</returns>
		public override Tools.StringCollection IsValid() {
			// The method collects the labels of the bad fields; an empty list means the input
			// passed. W and H must be non-empty and above 0, while L1 and L2 may be 0 but not
			// negative.
			Tools.StringCollection list = new StringCollection();
			if(string.IsNullOrEmpty(this.comboBoxW1.Text) || this.comboBoxW1.ValueDouble <= 0)  
				list.Add("W1(幅)");
			if(string.IsNullOrEmpty(this.comboBoxH1.Text) || this.comboBoxH1.ValueDouble <= 0)  
				list.Add("H1(厚み)");
			if(string.IsNullOrEmpty(this.comboBoxL1.Text) || this.comboBoxL1.ValueDouble < 0)  
				list.Add("L1(端部長さ)");
			// W2/H2 are checked only when the second size is in use, since otherwise W1/H1 are
			// sent in their place.
			if(this.checkBoxW2.Checked) {
				if(string.IsNullOrEmpty(this.comboBoxW2.Text) || this.comboBoxW2.ValueDouble <= 0)  
					list.Add("W2(幅)");
				if(string.IsNullOrEmpty(this.comboBoxH2.Text) || this.comboBoxH2.ValueDouble <= 0)  
					list.Add("H2(厚み)");
			}
			if(string.IsNullOrEmpty(this.comboBoxL2.Text) || this.comboBoxL2.ValueDouble < 0)  
				list.Add("L2(端部長さ)");

			// Length is checked only while its box is enabled, which UpdateEnabled allows outside
			// connect mode. It must exceed L1+L2: L1=100 and L2=150 need L greater than 250, so
			// 250 itself is reported.
			if( this.comboBoxLength.Enabled ) {
				// ▼ 全長（非接続モード時）
				if(string.IsNullOrEmpty(this.comboBoxLength.Text)
					|| this.comboBoxLength.ValueDouble <= 0
					|| (!this.IsConnectMode() && this.comboBoxLength.ValueDouble <= this.comboBoxL1.ValueDouble + this.comboBoxL2.ValueDouble))
					list.Add("L(長さ)");
			}
			// Offsets only need non-empty text when a non-centre alignment is chosen. Zero and
			// negative values are accepted.
			if( this.comboBoxOffsetY.Enabled ) {
				if( this.radioButtonArrangePlaneLeft.Checked || this.radioButtonArrangePlaneRight.Checked ) {
					if(string.IsNullOrEmpty(this.comboBoxOffsetY.Text))  
						list.Add("Y(振り幅)");
				}
			}
			if( this.comboBoxOffsetZ.Enabled ) {
				if( this.radioButtonArrangeSectionLower.Checked || this.radioButtonArrangeSectionUpper.Checked ) {
					if(string.IsNullOrEmpty(this.comboBoxOffsetZ.Text))  
						list.Add("Z(高さ)");
				}
			}
			return list;
		}

		/// <summary>
		///	配置ダイアログで接続モードが選択されているかどうか
		/// </summary>
		/// <returns>True:接続モードを選択</returns>
		public override bool IsConnectMode() {
			// Connect mode is defined solely by the entity radio. UpdateEnabled,
			// GetSpotPartsParameters and IsValid all branch on it.
			return this.radioButtonEntity.Checked;
		}

		/// <summary>
		/// 接続モードのとき、揃えとする端点のインデックス
		/// </summary>
		/// <returns>インデックス</returns>
		public override int GetConnectAlignmentIndex() {
			// The alignment endpoint index is always 0.
			return 0;
		}

		/// <summary>
		/// SelectedConnectPoint後の処理
		/// </summary>
		/// <param name="points">接続している２点の座標</param>
		/// <param name="baseVector">方向ベクトル</param>
		/// <param name="ductParam">中間チェック後に値を適用するパラメータ</param>
		public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam) {

			// ▼ 接続しているPointを元に管寸法、長さを算出
			Point rollBaseVector = baseVector;
			// The base vector turned -90 about Z gives the lateral direction used to measure the
			// plane offset.
			rollBaseVector.RotateZ(-90);
			string planePlacingMode = null;

			// ▼ 入力条件の値を取得
			double w1 = ductParam.GetDouble("Duct_W1", this.comboBoxW1.ValueDouble);
			double h1 = ductParam.GetDouble("Duct_H1", this.comboBoxH1.ValueDouble);
			double w2 = ductParam.GetDouble("Duct_W2", this.comboBoxW2.ValueDouble);
			double h2 = ductParam.GetDouble("Duct_H2", this.comboBoxH2.ValueDouble);
			bool connect2 = ductParam.GetBoolean("Connected2" , false);

			// ▼ 端点に対して接続しているPointは必ず始端終端の関係
			var vector = points[1] - points[0];
			// ▼ 長さを算出
			double length = vector.ComponentsOfVector(baseVector);
			// ▼ 自動算出値が変な値（0）の場合は入力値を使用する
			if(length <= 0.001) {
				length = this.comboBoxLength.ValueDouble;
			}
			ductParam.set_Double("Length", length);
			// ▼ 高さ以外のオフセット
			planePlacingMode = ductParam.GetString("揃え(平面)", planePlacingMode);
			// For left alignment, OffsetY is the lateral component minus half the width
			// difference. A component of 200 with w1=500 and w2=300 gives 200 - 100 = 100. Any
			// other mode measures along the opposite lateral direction.
			if(planePlacingMode == "左端") {
				// ▼ 左端
				double offsetValue = (points[1] - points[0]).ComponentsOfVector(rollBaseVector) - (w1 - w2) * 0.5;
				ductParam.set_Double("OffsetY", offsetValue );
			} else {
				// ▼ 右端 or 中心
				Point negRollBaseVector = -rollBaseVector;
				double offsetValue = (points[1] - points[0]).ComponentsOfVector(negRollBaseVector) - (w1 - w2) * 0.5;
				ductParam.set_Double("OffsetY", offsetValue );
			}
			Point pt01 = points[0];
			Point pt02 = points[1];
			// ▼ 片方が接続されず、高さ方向が平坦な場合
			if(connect2 == false && Calc.IsNearValue(pt02.Z, pt01.Z)) {
				if(ductParam.get_Boolean("ZFlatDisable")) {
					// With ZFlatDisable set, this branch writes 揃え(高さ) as 中心 with a zero offset
					// instead of the user's choice.
					ductParam.set_String("揃え(高さ)", "中心");
					ductParam.set_Double("OffsetZ", 0);
				}else {
					// ▼ ここから通常条件
					// ▼ （断面）に対して入力した値を保存
					if(this.radioButtonArrangeSectionLower.Checked) {
						//配置（高さ）
						ductParam.set_String("揃え(断面)", "下端");
					}else if(this.radioButtonArrangeSectionUpper.Checked) {
						//配置（高さ）
						ductParam.set_String("揃え(断面)", "天端");
					}else {
						//配置（高さ）
						ductParam.set_String("揃え(断面)", "中心");
					}
					// ▼ （断面）が中心以外の場合、入力したオフセットを保存
					if(!(this.radioButtonArrangeSectionLower.Checked || this.radioButtonArrangeSectionUpper.Checked)) {
						ductParam.set_Double("OffsetZ", 0);
					} else {
						ductParam.set_Double("OffsetZ", this.comboBoxOffsetZ.ValueDouble);
					}
				}
			} else {
				//配置（高さ）
				ductParam.set_String("揃え(断面)", "中心");
				Point point1 = points[1];
				Point point2 = points[0];
				// OffsetZ is the height difference minus half the height difference of the
				// sections. A Z rise of 300 with h1=200 and h2=400 gives 300 - 100 = 200.
				double offsetValue = point1.Z - point2.Z - (h2 - h1) * 0.5;
				ductParam.set_Double("OffsetZ" , offsetValue );
			}
		}

		/// <summary>
		/// オブジェクト配置ダイアログで選択後の動作(OSnapCallback時に呼び出し)
		///		接続モードの場合								： SelectedConnectPointsを呼び出し
		///		それ以外のモードで選択アイテムが存在しない場合	： 一つ目オブジェクトを配置
		///		それ以外のモードで選択アイテムが存在する場合	： 一つ目もしくは二つ目オブジェクトを配置
		/// </summary>
		/// <param name="item">選択しているオブジェクト(同じ座標を両方クリックした場合などは未選択)</param>
		/// <param name="no">一つ目か二つ目を選択しているか（１：一つ目、２：二つ目）</param>
		/// <param name="baseVector">XY面上に描かれる方向ベクトル</param>
		/// <param name="normal">オブジェクトの法線</param>
		/// <param name="ductParam">中間チェック後に値を適用するパラメータ</param>
		/// <returns>正常に出力されたかどうか（一つ目を選択すると出力）</returns>
		public override Boolean SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam) {
			// A null item means no object was picked at this click. no==1 fills the Duct_W2/H2 end
			// and the Connected2 flag, and any other value fills Duct_W1/H1.
			if(item == null) {
				if(no == 1) {
					if(this.checkBoxW2.Checked) {
						ductParam.set_Double("Duct_W2" , this.comboBoxW2.ValueDouble);
						ductParam.set_Double("Duct_H2" , this.comboBoxH2.ValueDouble);
					} else {
						// Without a second size, the W2/H2 end copies Duct_W1/H1 already in
						// ductParam, or the W2/H2 combos if those keys are absent.
						ductParam.set_Double("Duct_W2" , ductParam.GetDouble("Duct_W1", this.comboBoxW2.ValueDouble));
						ductParam.set_Double("Duct_H2" , ductParam.GetDouble("Duct_H1", this.comboBoxH2.ValueDouble));
					}
					// Connected2=false lets SelectedConnectPoints use the flat-height branch when
					// both Z values match.
					ductParam.set_Boolean("Connected2" , false);
				} else {
					ductParam.set_Double("Duct_W1" , this.comboBoxW1.ValueDouble );
					ductParam.set_Double("Duct_H1" , this.comboBoxH1.ValueDouble );
				}
				return true;
			} else {
				//矩形ダクトのみ対象とする
				if( !item.Size.IsRectDuctCategory() ) {
					return false;
				}

				//指定した点のサイズを取得
				ValleLia.Entities.FacilityItems.Size ductItemSize	= item.GetNearRectDuctSize( normal );
				if(no == 1) {//２つ目の矩形ダクトサイズ設定
					ductParam.set_Double("Duct_W2" , ductItemSize.W );
					ductParam.set_Double("Duct_H2" , ductItemSize.H );
					// Connected2=true makes SelectedConnectPoints always derive OffsetZ from the
					// two points.
					ductParam.set_Boolean("Connected2" , true);
				} else {
					// １つ目の矩形ダクトサイズ設定
					ductParam.set_Double("Duct_W1" , ductItemSize.W );
					ductParam.set_Double("Duct_H1" , ductItemSize.H );
					# region widthHeight情報
					// For the other end, W1/H1 come from the picked duct. W2/H2 come from the
					// combos when the second size is specified, otherwise they match the picked
					// duct.
					if(checkBoxW2.Checked) {
						ductParam.set_Double("Duct_W2" , this.comboBoxW2.ValueDouble);
						ductParam.set_Double("Duct_H2" , this.comboBoxH2.ValueDouble);
					} else {
						ductParam.set_Double("Duct_W2" , ductItemSize.W );
						ductParam.set_Double("Duct_H2" , ductItemSize.H );
					}
					#endregion
				}
			}

			return true;
		}

		/// <summary>
		/// Enter時にフォーカスを移動するリストに追加する
		/// </summary>
		/// <param name="list">リストコントロール</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			// The Enter key moves focus in this order: W1, H1, L1, W2, H2, L2, total length, Y
			// offset, Z offset, all in group 0.
			list.Add(this.comboBoxW1 , 0 );
			list.Add(this.comboBoxH1 , 0 );
			list.Add(this.comboBoxL1 , 0 );
			list.Add(this.comboBoxW2 , 0 );
			list.Add(this.comboBoxH2 , 0 );
			list.Add(this.comboBoxL2 , 0 );
			list.Add(this.comboBoxLength , 0 );
			list.Add(this.comboBoxOffsetY , 0 );
			list.Add(this.comboBoxOffsetZ , 0 );
		}

		/// <summary>
		/// ３DViewに表示するイメージキーを計算
		/// </summary>
		/// <returns></returns>
		public override string GetImagePath() {
			// The key is the base key plus ".Arrange.P?S?", where P is plane R/L/C and S is
			// section U/L/C. Right with lower gives ".Arrange.PRSL", and T16 appends ".T16". Plane
			// centre yields only SU or SL, since centre/centre is blocked by the handlers.
			string key = base.GetImagePath();

			// ▼ ボタンの押下状態に応じて表示内容を切り替えー
			if(this.radioButtonArrangePlaneRight.Checked) {
				if(this.radioButtonArrangeSectionUpper.Checked) {
					key += ".Arrange.PRSU";
				}else if(this.radioButtonArrangeSectionLower.Checked){
					key += ".Arrange.PRSL";
				}else{
					key += ".Arrange.PRSC";
				}
			}else if(this.radioButtonArrangePlaneLeft.Checked) {
				if(this.radioButtonArrangeSectionUpper.Checked){
					key += ".Arrange.PLSU";
				}else if(this.radioButtonArrangeSectionLower.Checked){
					key += ".Arrange.PLSL";
				} else {
					key += ".Arrange.PLSC";
				}
			}else if(this.radioButtonArrangeSectionUpper.Checked){
				key += ".Arrange.PCSU";
			}else{
				key += ".Arrange.PCSL";
			}

			// T16幅用
			if( this.checkBoxT16.Checked ) {
				key += ".T16" ;
			}
			return key;
		}

		/// <summary>
		/// チェックボックスで表示状態を制御するコントロールを切り替えの変更
		/// </summary>
		private void UpdateEnabled() {
			// ▼ W2/H2
			this.comboBoxW2.Enabled = this.checkBoxW2.Checked;
			// W2/H2 are editable only with the checkbox on. Each offset is editable unless its
			// group is on centre, but connect mode then disables the Y offset and the total
			// length.
			this.comboBoxH2.Enabled = this.checkBoxW2.Checked;
			// ▼ オフセット（平面）
			this.comboBoxOffsetY.Enabled = !this.radioButtonArrangePlaneCenter.Checked;
			// ▼ オフセット（断面）
			this.comboBoxOffsetZ.Enabled = !this.radioButtonArrangeSectionCenter.Checked;

			// ▼ 配置平面：接続する場合
			if( this.IsConnectMode() ) {
				// ▼ 全長
				this.comboBoxLength.Enabled = false;
				// ▼ 配置（平面）・オフセット（平面）
				this.comboBoxOffsetY.Enabled = false;
				// In connect mode the plane alignment radios are locked, since
				// GetSpotPartsParameters fixes that alignment to 左端.
				this.labelArrangePlane.Enabled = false;
				this.radioButtonArrangePlaneRight.Enabled = false;
				this.radioButtonArrangePlaneCenter.Enabled = false;
				this.radioButtonArrangePlaneLeft.Enabled = false;
			}
			// ▼ 配置断面：接続しない場合
			else {
				// ▼ 全長
				this.comboBoxLength.Enabled = true;
				// ▼ 配置（平面）・オフセット（平面）
				this.labelArrangePlane.Enabled = true;
				this.radioButtonArrangePlaneRight.Enabled = true;
				// Outside connect mode, each group's centre radio is disabled while the other
				// group's centre is checked, so centre/centre cannot be chosen by clicking.
				this.radioButtonArrangePlaneCenter.Enabled = !this.radioButtonArrangeSectionCenter.Checked;
				this.radioButtonArrangePlaneLeft.Enabled = true;
				// ▼ 配置（断面）・オフセット（断面）
				this.labelArrangeSection.Enabled = true;
				this.radioButtonArrangeSectionLower.Enabled = true;
				this.radioButtonArrangeSectionCenter.Enabled = !this.radioButtonArrangePlaneCenter.Checked;
				this.radioButtonArrangeSectionUpper.Enabled = true;
			}

			// ▼ 編集
			if(this.Arg.IsEdit) {
				// ▼配置初期値
				this.radioButtonArrangePlaneRight.Checked = true;
				this.radioButtonArrangeSectionCenter.Checked = true;
				// ▼配置（平面）初期値 & 固定値
				this.comboBoxOffsetY.Text = "";
				this.comboBoxOffsetZ.Text = "";
				// ▼ 固定値
				this.panelArrangePlane.Enabled = false;
				this.panelArrangeSection.Enabled = false;
				this.radioButtonPoint.Enabled = false;
				this.radioButtonEntity.Enabled = false;
			}
			// ▼サムネイルの表示更新
			this.raise_ImageChanged(this , null );
		}
		/// <summary>
		/// 配置（平面）のラジオボタンを設定
		/// </summary>
		/// <param name="selectButton">指定する配置（平面）のラジオボタン</param>
		private void SetRadioButtonArrangePlane(ButtonArrangePlane selectButton) {
			// Left and Right select their radios; any other value selects Center.
			if(selectButton == ButtonArrangePlane.Left) {
				this.radioButtonArrangePlaneLeft.Checked = true;
				return;
			}
			if(selectButton == ButtonArrangePlane.Right) {
				this.radioButtonArrangePlaneRight.Checked = true;
			}else {
				this.radioButtonArrangePlaneCenter.Checked = true;
			}
		}
		/// <summary>
		/// 配置（断面）のラジオボタンを設定
		/// </summary>
		/// <param name="selectButton">指定する配置（断面）のラジオボタン</param>
		private void SetRadioButtonArrangeSection(ButtonArrangeSection selectButton) {
			// Lower and Upper select their radios; any other value selects Center.
			if(selectButton == ButtonArrangeSection.Lower) {
				this.radioButtonArrangeSectionLower.Checked = true;
				return;
			}
			if(selectButton == ButtonArrangeSection.Upper) {
				this.radioButtonArrangeSectionUpper.Checked = true;
			}else {
				this.radioButtonArrangeSectionCenter.Checked = true;
			}
		}
		/// <summary>
		///  接続モードのラジオボタン切り替え
		///  →接続する/しないボタンの状態を変更
		///  →３DViewの更新
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void radioButtonEntity_CheckedChanged(object sender, EventArgs e) {
			// Switching placement mode resets the view matrix and then refreshes the enabled state
			// and thumbnail. The point radio's handler also runs on the same switch.
			this.ResetMatrix();
			this.UpdateEnabled();
		}

		/// <summary>
		/// L1変更：直線部寸法①変更イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxL1_TextChanged(object sender, EventArgs e) {
			// This keeps the total length at least L1. With a length of 200, typing L1=300 raises
			// the length to 300.
			if(this.comboBoxLength.ValueDouble < this.comboBoxL1.ValueDouble) {
				this.comboBoxLength.ValueDouble = this.comboBoxL1.ValueDouble;
			}
		}

		/// <summary>
		/// L2変更：直線部寸法②変更イベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxL2_TextChanged(object sender, EventArgs e) {
			// Likewise the total length is raised to at least L2.
			if(this.comboBoxLength.ValueDouble < this.comboBoxL2.ValueDouble) {
				this.comboBoxLength.ValueDouble = this.comboBoxL2.ValueDouble;
			}
		}

		/// <summary>
		///  配置切り替えイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void radioButtonArrange_CheckedChanged(object sender, EventArgs e) {
			// Shared by the non-centre alignment radios. Centre radios have their own handlers
			// that also resolve clashes.
			this.UpdateEnabled();
		}

		/// <summary>
		/// 配置（平面）：中心
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void radioButtonArrangePlaneCenter_CheckedChanged(object sender, EventArgs e) {
			// Choosing plane centre while section centre is checked moves the section to Lower,
			// since centre/centre is not a supported combination.
			if(this.radioButtonArrangePlaneCenter.Checked) {
				if(this.radioButtonArrangeSectionCenter.Checked) {
					//配置(平面)と配置（断面）で同時に中心を選択する場合、配置（断面）：下を選択
					this.radioButtonArrangeSectionLower.Checked = this.radioButtonArrangeSectionCenter.Checked;
				}
				UpdateEnabled();
			}
		}
		/// <summary>
		/// 配置（断面）：中心
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void radioButtonArrangeSectionCenter_CheckedChanged(object sender, EventArgs e) {
			// Choosing section centre while plane centre is checked moves the plane to Left.
			if(this.radioButtonArrangeSectionCenter.Checked) {
				if(this.radioButtonArrangePlaneCenter.Checked) {
					//配置(平面)と配置（断面）で同時に中心を選択する場合、配置（平面）：左を選択
					this.radioButtonArrangePlaneLeft.Checked = true;
				}
				UpdateEnabled();
			}
		}

		/// <summary>
		/// W2/H2指定チェック切り替え
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void checkBoxW2_CheckedChanged(object sender, EventArgs e) {
			this.UpdateEnabled();
		}

		private void radioButtonPoint_CheckedChanged(object sender, EventArgs e) {
			// Entering connect mode forces the section alignment to Lower before the enabled state
			// is refreshed.
			if( this.IsConnectMode() ) {
				this.radioButtonArrangeSectionLower.Checked = true;
			}
			this.UpdateEnabled();
		}

		/// <summary>
		/// T=16フラグ切り替えイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void checkBoxT16_CheckedChanged( object sender , EventArgs e ) {
			// T=16フラグ切り替えイベント
			this.raise_ImageChanged( null , null );

		}
	}
}
