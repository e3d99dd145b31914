/*
 * Provides the input panel for a chamber part: width, height and depth, optional insulation with
 * type and thickness, an optional notch with face, corner and S1/S2 offsets, and a T16 flag.
 * OnInitializeCtrl fills the dropdowns and builds one HandlePointInfo per notch face, in the same
 * order as the face dropdown. GetSpotPartsParameters and SetSpotPartsParameters move values
 * between the controls and a SettingsProvider. AcquireParameters and UpdateParameters do the same
 * with the shared Parameters store under a caller-supplied key prefix. IsValid, GetImagePath and
 * GetHandlePointInfo all use the face dropdown's index to pick an entry from handlePointInfos.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Drawing;

using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// チャンバーコントローラです。
	/// </summary>
	public class DuctCtrlChamber : SpotPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		//-------------------------------------
		// デザイナーが生成したフィールド。
		//-------------------------------------

		private ValleLia.Forms.Controls.ValueBox comboBoxInsulationThickness;
		private ValleLia.Forms.Controls.ValueBox comboBoxWidth;
		private ValleLia.Forms.Controls.ValueBox comboBoxHeight;
		private ValleLia.Forms.Controls.ValueBox comboBoxDepth;
		private ValleLia.Forms.Controls.ValueBox comboBoxInsulationType;
		private CheckBox checkBoxInsulation;
		private GroupBox groupBox3;
		private CheckBox checkBoxT16;
		private GroupBox groupBox2;
		private ValleLia.Forms.Controls.ValueBox comboBoxS2;
		private ValleLia.Forms.Controls.ValueBox comboBoxS1;
		private ValleLia.Forms.Controls.ValueBox comboBoxFaceOrientation;
		private CheckBox checkBoxNotch;
		private ValleLia.Forms.Controls.HelpIcon helpIconUseThicknessMoreThan15;
		/// <summary>
		/// Designer container for non-visual components; Dispose releases it only when disposing is
		/// true.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// フィールド
		/// </summary>
		private List<SpotPartsControl.HandlePointInfo> handlePointInfos;
		
		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public DuctCtrlChamber()
			: base()
		{
			InitializeComponent();
			// Runs after InitializeComponent, so the designer-created child controls already exist
			// when the font setup is applied.
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// Starts empty, so the count checks in GetSpotPartsParameters, SetSpotPartsParameters
			// and GetHandlePointInfo see zero entries until OnInitializeCtrl replaces this with
			// the three face entries.
			handlePointInfos = new List<SpotPartsControl.HandlePointInfo>();
		}

		/// <summary>
		/// デザイナーによって使用されているリソースをクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// True only on an explicit Dispose call; from a finalizer, managed components are left
			// alone and only the base class runs.
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// デザイナー サポートに必要なメソッドです。 
		/// このメソッドの内容コード エディターで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlChamber));
			
            this.comboBoxInsulationThickness = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxWidth = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxHeight = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxDepth = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxInsulationType = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxInsulation = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkBoxT16 = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxS2 = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxS1 = new ValleLia.Forms.Controls.ValueBox();
            this.comboBoxFaceOrientation = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxNotch = new System.Windows.Forms.CheckBox();
            this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
			
			resources.ApplyResources(this.comboBoxInsulationThickness, "comboBoxInsulationThickness");
            this.comboBoxInsulationThickness.DropDownWidth = 80;
            this.comboBoxInsulationThickness.Name = "comboBoxInsulationThickness";
            this.comboBoxInsulationThickness.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxInsulationThickness.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			
			resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
			this.comboBoxWidth.Name = "comboBoxWidth";
            this.comboBoxWidth.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			
			resources.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
			this.comboBoxHeight.Name = "comboBoxHeight";
            this.comboBoxHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			
			resources.ApplyResources(this.comboBoxDepth, "comboBoxDepth");
			this.comboBoxDepth.Name = "comboBoxDepth";
            this.comboBoxDepth.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			
			resources.ApplyResources(this.comboBoxInsulationType, "comboBoxInsulationType");
            this.comboBoxInsulationType.Name = "comboBoxInsulationType";
            this.comboBoxInsulationType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			
			resources.ApplyResources(this.checkBoxInsulation, "checkBoxInsulation");
			this.checkBoxInsulation.Name = "checkBoxInsulation";
			this.checkBoxInsulation.UseVisualStyleBackColor = true;
			this.checkBoxInsulation.CheckedChanged += new System.EventHandler(this.CheckBoxInsulation_CheckedChanged);
			
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.checkBoxInsulation);
			this.groupBox3.Controls.Add(this.comboBoxInsulationThickness);
			this.groupBox3.Controls.Add(this.comboBoxInsulationType);
			this.groupBox3.Controls.Add(this.comboBoxHeight);
			this.groupBox3.Controls.Add(this.comboBoxDepth);
			this.groupBox3.Controls.Add(this.comboBoxWidth);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			
			resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
			this.checkBoxT16.Name = "checkBoxT16";
			this.checkBoxT16.UseVisualStyleBackColor = true;
			this.checkBoxT16.CheckedChanged += new System.EventHandler(this.CheckBoxT16_CheckedChanged);
			
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.comboBoxS2);
			this.groupBox2.Controls.Add(this.comboBoxS1);
			this.groupBox2.Controls.Add(this.comboBoxFaceOrientation);
			this.groupBox2.Controls.Add(this.checkBoxNotch);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			
			resources.ApplyResources(this.comboBoxS2, "comboBoxS2");
            this.comboBoxS2.Name = "comboBoxS2";
            this.comboBoxS2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxS2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			
			resources.ApplyResources(this.comboBoxS1, "comboBoxS1");
            this.comboBoxS1.Name = "comboBoxS1";
            this.comboBoxS1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.comboBoxS1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			
			resources.ApplyResources(this.comboBoxFaceOrientation, "comboBoxFaceOrientation");
            this.comboBoxFaceOrientation.Name = "comboBoxFaceOrientation";
            this.comboBoxFaceOrientation.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.comboBoxFaceOrientation.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFaceOrientation_SelectedIndexChanged);
			
			resources.ApplyResources(this.checkBoxNotch, "checkBoxNotch");
			this.checkBoxNotch.Name = "checkBoxNotch";
			this.checkBoxNotch.UseVisualStyleBackColor = true;
			this.checkBoxNotch.CheckedChanged += new System.EventHandler(this.CheckBoxNotch_CheckedChanged);
			
			resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
			this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
			this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
			
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIconUseThicknessMoreThan15);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.checkBoxT16);
			this.Controls.Add(this.groupBox3);
			this.Name = "DuctCtrlChamber";
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// コントロール初期化イベントです。
		/// </summary>
		public override void OnInitializeCtrl()
		{
			// Any exception here is swallowed, so a failure part way leaves later dropdowns
			// unfilled and handlePointInfos still empty.
			try
			{
				
				SetComboBoxItem(this.comboBoxWidth, "Chamber.Width");
				SetComboBoxItem(this.comboBoxHeight, "Chamber.Height");
				SetComboBoxItem(this.comboBoxDepth, "Chamber.Depth");
				SetComboBoxItem(this.comboBoxS1, "Chamber.S1");
				SetComboBoxItem(this.comboBoxS2, "Chamber.S2");
				SetComboBoxItem(this.comboBoxInsulationThickness, "Insulation");
				
				
				// Order matters: index 0 is 内貼り and index 1 is 外貼り, which GetSpotPartsParameters
				// turns into false and true.
				string inside = "内貼り"; 
				this.comboBoxInsulationType.Items.Add(inside);
			
				string outside = "外貼り";
				this.comboBoxInsulationType.Items.Add(outside);
				
				// Order matters: 0 is 底面, 1 is 側面 and 2 is 天面. This matches the order of
				// handlePointInfos and the face switches in IsValid and GetImagePath, and it is
				// stored as NotchType = index + 1.
				string bottom = "底面";
				this.comboBoxFaceOrientation.Items.Add(bottom);
			
				string side = "側面";
				this.comboBoxFaceOrientation.Items.Add(side);
				
				string top = "天面";
				this.comboBoxFaceOrientation.Items.Add(top);
				
			
				// Each of the three entries gets its selected corner back from Parameters, so
				// earlier corner choices survive a restart of the control.
				this.handlePointInfos = CreateHandlePointInfos();
			}
			catch (Exception)
			{
			}
		}
		
		/// <summary>
		/// 部材固有のパラメータを取得します。
		/// </summary>
		public override ValleLia.Tools.SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider prms = new SettingsProvider();
			
			prms.set_Double("WidthSize", this.comboBoxWidth.ValueDouble);
			prms.set_Double("HeightSize", this.comboBoxHeight.ValueDouble);
			prms.set_Double("DepthSize", this.comboBoxDepth.ValueDouble);
			
			// Only index 0 maps to false; any other index, including -1 for no selection, is
			// stored as true.
			byte insulationType = 0;
			if( this.comboBoxInsulationType.SelectedIndex == 0 )
				insulationType = 0;
			else
				insulationType = 1;
			prms.set_Boolean("InsulationType", ( insulationType != 0 ));
			
			// Insulation that is switched off is saved as thickness 0. SetSpotPartsParameters
			// relies on this to switch the checkbox back off.
			if( this.checkBoxInsulation.Checked )
				prms.set_Double("InsulationThickness", this.comboBoxInsulationThickness.ValueDouble);
			else
				prms.set_Double("InsulationThickness", 0.0); // 保温無しの時は「0」にする。
			
			prms.set_Boolean("T16", this.checkBoxT16.Checked);
			// NotchType 0 means no notch, and 1 to 3 mean face index + 1. For example, 側面 (index
			// 1) gives NotchType 2 and NotchDirection = handlePointInfos[1].SelectedIndex.
			if( this.checkBoxNotch.Checked )
			{
				prms.set_Int32("NotchType", (this.comboBoxFaceOrientation.SelectedIndex + 1));
				// Guards against both -1 (no selection) and a list that has not been built yet;
				// either case writes direction 0.
				if( 0 <= this.comboBoxFaceOrientation.SelectedIndex && this.comboBoxFaceOrientation.SelectedIndex < this.handlePointInfos.Count )
					prms.set_Int32("NotchDirection", this.handlePointInfos[this.comboBoxFaceOrientation.SelectedIndex].SelectedIndex);
				else
					prms.set_Int32("NotchDirection", 0);

			}
			else
			{
				prms.set_Int32("NotchType", 0); // 選択なし
				prms.set_Int32("NotchDirection", 0);
			}
			prms.set_Double("S1Size", this.comboBoxS1.ValueDouble);
			prms.set_Double("S2Size", this.comboBoxS2.ValueDouble);
			
			// Keeps this instance reachable until the method has finished using its controls. The
			// same call ends most methods here.
			GC.KeepAlive(this);
			return prms;
		}

		/// <summary>
		/// 部材固有のパラメータを設定します。
		/// </summary>
		public override void SetSpotPartsParameters(ValleLia.Tools.SettingsProvider @params)
		{
			// Each read uses the control's current value as the default, so a missing key leaves
			// that field unchanged.
			this.comboBoxWidth.ValueDouble = @params.GetDouble("WidthSize", this.comboBoxWidth.ValueDouble);
			this.comboBoxHeight.ValueDouble = @params.GetDouble("HeightSize", this.comboBoxHeight.ValueDouble);
			this.comboBoxDepth.ValueDouble = @params.GetDouble("DepthSize", this.comboBoxDepth.ValueDouble);
			int insulationType = 0;
			// A missing InsulationType key defaults to true, which selects index 1 (外貼り).
			if( @params.GetBoolean("InsulationType", true) == false )
				insulationType = 0; 
			else
				insulationType = 1;
			this.comboBoxInsulationType.SelectedIndex = insulationType;
			this.comboBoxInsulationThickness.ValueDouble = @params.GetDouble("InsulationThickness", this.comboBoxInsulationThickness.ValueDouble);
			this.checkBoxT16.Checked = @params.GetBoolean("T16", this.checkBoxT16.Checked);
			
			// The insulation checkbox is derived from the thickness, not from a stored flag, so
			// any thickness of 0 or less restores it as unchecked.
			if( 0 < this.comboBoxInsulationThickness.ValueDouble )
			{
				this.checkBoxInsulation.Checked = true;
			}
			else
			{
				this.checkBoxInsulation.Checked = false;
			}
			
			int notchType = 0;
			// GetValue reports whether the key exists and writes its value into notchType. Absence
			// is handled separately in the else branch.
			if( @params.GetValue("NotchType", ref notchType ) )
			{
				int selectedIndex = 0;
				if( notchType != 0 )
				{
					this.checkBoxNotch.Checked = true;
					// For example, NotchType 3 gives selectedIndex 2 (天面). The stored direction is
					// applied only if that face entry exists, and it is read with no default.
					selectedIndex = notchType - 1;
					if ( selectedIndex < this.handlePointInfos.Count )
					{
						int notchDirection = @params.get_Int32("NotchDirection");
						this.handlePointInfos[selectedIndex].SelectedIndex = notchDirection;
					}
				}
				else // 「なし」が選択されていた
				{
					this.checkBoxNotch.Checked = false;
				}
				// The face dropdown is set even when the notch is off, in which case it falls back
				// to index 0.
				this.comboBoxFaceOrientation.SelectedIndex = selectedIndex;
			}
			else // NotchTypeのキーが無い
			{
				this.checkBoxNotch.Checked = false;
				this.comboBoxFaceOrientation.SelectedIndex = 0;
			}
			
			this.comboBoxS1.ValueDouble = @params.GetDouble("S1Size", this.comboBoxS1.ValueDouble);
			this.comboBoxS2.ValueDouble = @params.GetDouble("S2Size", this.comboBoxS2.ValueDouble);
			
			// Refreshes the preview once after every field is set. Changing a checkbox above may
			// already have raised it through its handler.
			raise_ImageChanged( null, null );
		}
		
		/// <summary>
		/// 部材品名の作成要素を取得します。
		/// </summary>
		public override PartsItem GetPartsItem()
		{
			// The dimension order width, height, depth is the order the base GetPartsItem receives
			// them in.
			List<double> prmList = new List<double>();
			prmList.Add( this.comboBoxWidth.ValueDouble );
			prmList.Add( this.comboBoxHeight.ValueDouble );
			prmList.Add( this.comboBoxDepth.ValueDouble );

			PartsItem partsItem = base.GetPartsItem( prmList.ToArray() );
			
			GC.KeepAlive(this);
			return partsItem;
		}

		public override bool IsChangeSize()
		{
			return false;
		}

		/// <summary>
		/// 部材固有の入力パラメータ値を取得します。
		/// </summary>
		public override void AcquireParameters( string prmKey )
		{
			// Keys are prmKey plus a suffix, the same ones UpdateParameters writes. When keys are
			// missing, Insulation defaults to on and Notch to off, and the two index fields
			// default to 0.
			this.comboBoxWidth.ValueDouble = Parameters.GetDouble( prmKey + "Width", this.comboBoxWidth.ValueDouble );
			this.comboBoxHeight.ValueDouble   = Parameters.GetDouble( prmKey + "Height", this.comboBoxHeight.ValueDouble );
			this.comboBoxDepth.ValueDouble = Parameters.GetDouble( prmKey + "Depth", this.comboBoxDepth.ValueDouble );
			this.comboBoxInsulationThickness.ValueDouble = Parameters.GetDouble( prmKey + "InsulationThickness", this.comboBoxInsulationThickness.ValueDouble );
			
			this.checkBoxInsulation.Checked = Parameters.GetBoolean( prmKey + "Insulation", true );
			this.comboBoxInsulationType.SelectedIndex = Parameters.GetInt32( prmKey + "InsulationType", 0 );
			
			
			this.checkBoxNotch.Checked = Parameters.GetBoolean( prmKey + "Notch", false );

			this.comboBoxFaceOrientation.SelectedIndex = Parameters.GetInt32( prmKey + "FaceOrientation", 0 ); 
			this.comboBoxS1.ValueDouble = Parameters.GetDouble( prmKey + "S1", this.comboBoxS1.ValueDouble );
			this.comboBoxS2.ValueDouble = Parameters.GetDouble( prmKey + "S2", this.comboBoxS2.ValueDouble );
			
			this.checkBoxT16.Checked = Parameters.GetBoolean( prmKey + "T16", this.checkBoxT16.Checked );
			
			// Assigning Checked raises CheckedChanged only when the value actually changes.
			// Calling the handlers directly makes sure the enabled state of the dependent boxes
			// matches the restored values.
			CheckBoxInsulation_CheckedChanged( this, null );
			CheckBoxNotch_CheckedChanged( this, null );
		}
		
		/// <summary>
		/// 部材固有の入力パラメータ値を更新します。
		/// </summary>
		public override void UpdateParameters( string prmKey )
		{
			// Writes the same keys AcquireParameters reads. Insulation is stored as its own flag
			// here, unlike the thickness-0 rule used by GetSpotPartsParameters.
			Parameters.set_Double( prmKey + "Height", this.comboBoxHeight.ValueDouble );
			Parameters.set_Double( prmKey + "Width", this.comboBoxWidth.ValueDouble );
			Parameters.set_Double( prmKey + "Depth", this.comboBoxDepth.ValueDouble );
			Parameters.set_Boolean( prmKey + "Insulation", this.checkBoxInsulation.Checked );
			Parameters.set_Double( prmKey + "InsulationThickness", this.comboBoxInsulationThickness.ValueDouble );
			Parameters.set_Int32( prmKey + "InsulationType", this.comboBoxInsulationType.SelectedIndex );
			
			Parameters.set_Boolean( prmKey + "Notch", this.checkBoxNotch.Checked );

			Parameters.set_Int32( prmKey + "FaceOrientation", this.comboBoxFaceOrientation.SelectedIndex );
			Parameters.set_Double( prmKey + "S1", this.comboBoxS1.ValueDouble );
			Parameters.set_Double( prmKey + "S2", this.comboBoxS2.ValueDouble );
			
			Parameters.set_Boolean( prmKey + "T16", this.checkBoxT16.Checked );
			
			// With three faces this writes HandlePointSelectedIndex0, 1 and 2, the same names
			// CreateHandlePointInfos reads back.
			for( int i = 0; i < this.handlePointInfos.Count; ++i )
			{
				Parameters.set_Int32( prmKey + "HandlePointSelectedIndex" + i.ToString(), this.handlePointInfos[i].SelectedIndex );
			}
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 入力チェックエラー時のエラー文言のリストを返します。
		/// <para>入力されたパラメータが有効ではない場合は空のリストを返します。</para>
		/// </summary>
		public override StringCollection IsValid()
		{
			// Each failing field adds its label, so an empty collection means the input passed
			// every check.
			StringCollection errors = new StringCollection();

			// The height box is reported as W(幅) and the width box as L(長さ). Blank text or a value
			// below 1 fails.
			if( string.IsNullOrEmpty( this.comboBoxHeight.Text ) || this.comboBoxHeight.ValueDouble < 1 )
			{
				errors.Add( "W(幅)" );
			}

			if( string.IsNullOrEmpty( this.comboBoxWidth.Text ) || this.comboBoxWidth.ValueDouble  < 1 )
			{
				errors.Add( "L(長さ)" );
			}

			if( string.IsNullOrEmpty( this.comboBoxDepth.Text ) || this.comboBoxDepth.ValueDouble  < 1 )
			{
				errors.Add( "H(厚み)" );
			}
			
			if( this.checkBoxInsulation.Checked )
			{
				// Thickness is checked only while insulation is on, and it must be strictly
				// positive.
				if( string.IsNullOrEmpty( this.comboBoxInsulationThickness.Text ) || this.comboBoxInsulationThickness.ValueDouble <= 0  )
				{
					errors.Add( "保温" );
				}
			}
			
			if( this.checkBoxNotch.Checked )
			{
				int faceOrIndex = this.comboBoxFaceOrientation.SelectedIndex;
				// The selected face index is used directly as the list index for the chosen corner
				// of that face.
				int notchDir = this.handlePointInfos[faceOrIndex].SelectedIndex; 
				double faceWidth;		// フェイスの幅
				double faceHeight;		// フェイスの高さ
				// Chooses the face size that bounds S1 and S2. For example, with width 500, height
				// 300 and depth 200 on 底面 with direction 1, faceWidth is 300 and faceHeight is
				// 200, so S1 must lie in 0.1..299 and S2 in 0.1..199.
				switch ( faceOrIndex )
				{
					case 0: // 底面
					case 2: // 天面
						switch ( notchDir )
						{
							case 0: // 左
							case 2: // 右
								faceWidth = comboBoxWidth.ValueDouble;
								break;
							default:
								faceWidth = comboBoxHeight.ValueDouble;
								break;
						}
						faceHeight = comboBoxDepth.ValueDouble;
						break;
					
					default: // 側面
						faceWidth  = comboBoxWidth.ValueDouble;
						faceHeight = comboBoxHeight.ValueDouble;
						break;
				}

				if( string.IsNullOrEmpty( this.comboBoxS1.Text ) || this.comboBoxS1.ValueDouble  < 0.1 || this.comboBoxS1.ValueDouble > faceWidth - 1 )
				{
					// The box's own Title is used as its error label.
					errors.Add( this.comboBoxS1.Title );
				}

				if( string.IsNullOrEmpty( this.comboBoxS2.Text ) || this.comboBoxS2.ValueDouble  < 0.1 || this.comboBoxS2.ValueDouble > faceHeight - 1 )
				{
					errors.Add( this.comboBoxS2.Title );
				}
			}
			
			GC.KeepAlive(this);
			return errors;

		}
		#region IMoveFocusByEnterKey メンバ
		
		/// <summary>
		/// EnterKyeを使用してコントロール間のフォーカスを順に移す場合、フォーカスを移動させるコントロールを移動順に列挙してください。<br />
		/// <br />
		/// <c>list.Add( this.button1, 0 );	// 移動順0、つまり最初に移動してくるコントロール</c>
		/// <c>list.Add( this.button2, 0 );	// 移動順0、つまり最初に移動してくるコントロール</c>
		/// <c>list.Add( this.button3, 1 );	// 移動順1、つまり２次的に移動してくるコントロール</c>
		/// <c>list.Add( this.button4, 1 );	// 移動順1、つまり２次的に移動してくるコントロール</c>
		/// <c>list.Add( this.button5, 2 );	// 移動順2、つまり３次的に移動してくるコントロール</c>
		/// <c>list.Add( this.button5, 3 );	// 移動順3</c><br />
		/// Add()を呼び出した順番は関係ありません。<br />
		/// 同じ移動順に複数個のコントロールを直列で親子配下にならべて、配下のコントロールが順番にフォーカスを移すのには対応していません。<br />
		/// ListBoxとCheckBoxがあるような配置には対応していません。<br />
		/// </summary>
		/// <param name="list">移動コントロールリスト</param>
		public virtual void MoveFocusByEnterKey( MoveFocusByEnterKeyGroupList list )
		{
			// All boxes share order 0. The checkboxes are not part of Enter-key focus movement.
			list.Add( this.comboBoxWidth, 0 );
			list.Add( this.comboBoxHeight, 0 );
			list.Add( this.comboBoxDepth, 0 );
			
			list.Add( this.comboBoxInsulationType, 0 );
			list.Add( this.comboBoxInsulationThickness, 0 );

			list.Add( this.comboBoxFaceOrientation, 0 );
			list.Add( this.comboBoxS1, 0 );
			list.Add( this.comboBoxS2, 0 );
			
			GC.KeepAlive(this);
		}
		#endregion
		
		#region IRaiseImageChanged メンバ
		/// <summary>
		/// pictureBoxにセットしたい画像ファイルのパスを返します。
		/// </summary>
		public override string GetImagePath()
		{
			// Suffixes are appended to the base path. For example, a notch on 天面 with direction 3
			// plus T16 gives base + ".NotchTop" + "Top" + ".T16". A direction outside 0 to 3
			// leaves the position empty.
			string path = base.GetImagePath();
			if( this.checkBoxNotch.Checked )
			{ 
				string notch = "", notchPos = "";
				if( 0 == this.comboBoxFaceOrientation.SelectedIndex || 2 == this.comboBoxFaceOrientation.SelectedIndex )
				{
					notch = (0 == this.comboBoxFaceOrientation.SelectedIndex)? ".NotchBottom" : ".NotchTop";
					int notchDir = this.handlePointInfos[this.comboBoxFaceOrientation.SelectedIndex].SelectedIndex;
					switch ( notchDir )
					{
						case 0:
							notchPos = "Left";
							break;
						case 1:
							notchPos = "Bottom";
							break;
						case 2:
							notchPos = "Right";
							break;
						case 3:
							notchPos = "Top";
							break;
					}
				}
				else if( 1 == this.comboBoxFaceOrientation.SelectedIndex ) // 側面
				{
					// On the side face, directions 0 to 3 name corners in the same order as the
					// side PointList: bottom-left, bottom-right, top-right, top-left.
					notch = ".NotchSide"; // 切欠が左下、左上、右下、右上
					int notchDir = this.handlePointInfos[this.comboBoxFaceOrientation.SelectedIndex].SelectedIndex;
					switch ( notchDir )
					{
						case 0:
							notchPos = "BottomLeft";
							break;
						case 1:
							notchPos = "BottomRight";
							break;
						case 2:
							notchPos = "TopRight";
							break;
						case 3:
							notchPos = "TopLeft";
							break;
					}
				}
				path = path + notch + notchPos;
			}
			// The T16 suffix is added last, whether or not a notch suffix was added before it.
			if( this.checkBoxT16.Checked )
			{
				path = path + ".T16";
			}

			GC.KeepAlive(this);
			return path;
		}

		#endregion

		/// <summary>
		/// RotateHandlePointの各要素を作成します。
		/// </summary>
		public List<SpotPartsControl.HandlePointInfo> CreateHandlePointInfos()
		{
			// Prefix for the stored corner selections that UpdateParameters writes under
			// HandlePointSelectedIndex plus the face index.
			string paramPrefix = Arg.ParametersKeyList;
			
			SpotPartsControl.HandlePointInfo subject;			// 底面。
			subject = new SpotPartsControl.HandlePointInfo();
			// The four points are the left, bottom, right and top handles, in screen coordinates
			// where larger y is lower. Their order matches directions 0 to 3 in GetImagePath. The
			// top face reuses these same coordinates.
			subject.PointList = new Point[]{
                new Point( 70, 155 ),	
                new Point( 119, 204 ), 
                new Point( 168, 155 ), 				
                new Point( 119, 106 )
            };
			// Restores the last chosen corner for this face, or 0 when nothing has been stored.
			subject.SelectedIndex = Parameters.GetInt32( paramPrefix + "HandlePointSelectedIndex0", 0 );
			
			SpotPartsControl.HandlePointInfo side;				// 側面
			side = new SpotPartsControl.HandlePointInfo();
			side.PointList = new Point[]{
                new Point( 100, 153 ),	
                new Point( 199, 153 ), 
                new Point( 199, 55 ), 				
                new Point( 100, 55 )
            };
			side.SelectedIndex = Parameters.GetInt32( paramPrefix + "HandlePointSelectedIndex1", 0 );
			
			SpotPartsControl.HandlePointInfo top;					// 天面 

			top = new SpotPartsControl.HandlePointInfo();
			top.PointList = new Point[]{
                new Point( 70, 155 ),	
                new Point( 119, 204 ), 
                new Point( 168, 155 ), 				
                new Point( 119, 106 )			
            };
			top.SelectedIndex = Parameters.GetInt32( paramPrefix + "HandlePointSelectedIndex2", 0 );
			
			// Added in face-dropdown order (bottom, side, top) so that the dropdown index selects
			// the matching entry.
			List<SpotPartsControl.HandlePointInfo> list = new List<SpotPartsControl.HandlePointInfo>();
			list.Add( subject );
			list.Add( side );
			list.Add( top );
			
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// 現在の切欠きが無し・底面・側面・上面のいずれかで、選択中の角端部情報を取得します。
		/// </summary>
		public override SpotPartsControl.HandlePointInfo GetHandlePointInfo()
		{
			// Returns null when there is no notch or when the face selection has no matching
			// entry; otherwise it returns the entry for the selected face.
			if (!this.checkBoxNotch.Checked)
			{
				GC.KeepAlive(this);
				return null;
			}

			if( 0 <= this.comboBoxFaceOrientation.SelectedIndex && this.comboBoxFaceOrientation.SelectedIndex < this.handlePointInfos.Count )
			{
				HandlePointInfo selectedHandlePointInfo = this.handlePointInfos[this.comboBoxFaceOrientation.SelectedIndex];
				GC.KeepAlive(this);
				return selectedHandlePointInfo;	
			}
			GC.KeepAlive(this);
			return null;
		}
		
		/// <summary>
		/// 保温なしがチェックされた際の処理を実行します。
		/// </summary>
		private void CheckBoxInsulation_CheckedChanged(object sender, EventArgs e)
		{
			// Thickness and insulation type are enabled and disabled together with the checkbox.
			this.comboBoxInsulationThickness.Enabled = this.checkBoxInsulation.Checked;
			this.comboBoxInsulationType.Enabled = this.checkBoxInsulation.Checked;
			
			GC.KeepAlive(this);
		}
		private void CheckBoxT16_CheckedChanged(object sender, EventArgs e)
		{
			raise_ImageChanged(null, null);
		}
		private void CheckBoxNotch_CheckedChanged(object sender, EventArgs e)
		{
			// The preview is refreshed first, then the notch inputs are enabled or disabled to
			// match the checkbox.
			raise_ImageChanged(null, null);

			bool bChecked = this.checkBoxNotch.Checked;
			this.comboBoxFaceOrientation.Enabled = bChecked;
			this.comboBoxS1.Enabled = bChecked;
			this.comboBoxS2.Enabled = bChecked;

			GC.KeepAlive(this);
		}

		private void ComboBoxFaceOrientation_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The preview image name depends on the face, so every face change refreshes it.
			raise_ImageChanged( null, null );
		}
	}
}
