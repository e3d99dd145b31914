/*
 * A Windows Forms control for entering the sizes of a rectangular duct elbow: width W, height H,
 * and two end lengths L1 and L2. Each end length is entered either directly or as a divisor of W,
 * and a pair of radio buttons picks which. The radio handlers enable the chosen combo box and
 * disable the other. Values are read from and written to a SettingsProvider and the shared
 * Parameters store, and W and H are used to look up the part item. IsValid checks each entry and
 * also rejects L1 shorter than L2.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using Primitives = ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Commands;

namespace ValleLia.Commands.Parts 
{
	/// <summary>
	/// ダクト用段ボール角エルボ
	/// </summary>
	public class DuctCtrlCardboardRectElbow : SpotPartsControl, IMoveFocusByEnterKey
	{
	  private GroupBox groupBox1;
	  private ComboBoxWithHeadline comboBoxW;
	  private ComboBoxWithHeadline comboBoxH;
	  private GroupBox groupBox2;
	  private System.Windows.Forms.Label label2;
	  private System.Windows.Forms.RadioButton radioButtonLengthL1;
	  private System.Windows.Forms.RadioButton radioButtonDividLengthL1;
	  private System.Windows.Forms.Label label1;
	  private GroupBox groupBox3;
	  private ComboBoxWithHeadline comboBoxWithHeadlineDividedLength1;
	  private ComboBoxWithHeadline comboBoxWithHeadlineLengthL1;
	  private ComboBoxWithHeadline comboBoxWithHeadlineLengthL2;
	  private ComboBoxWithHeadline comboBoxWithHeadlineDividedLength2;
	  private System.Windows.Forms.Label label3;
	  private System.Windows.Forms.RadioButton radioButtonLengthL2;
	  private System.Windows.Forms.RadioButton radioButtonDividLengthL2;
	  private System.Windows.Forms.Label label4;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DuctCtrlCardboardRectElbow()
		{
			// この呼び出しは、Windows.Forms のデザイナで必要とされます。
			InitializeComponent();
			// Runs after InitializeComponent, so every child control created there already exists
			// when it is called.
			DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合は true、破棄されない場合は false です。</param>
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
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCardboardRectElbow));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxW = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxH = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxWithHeadlineLengthL1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineDividedLength1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButtonLengthL1 = new System.Windows.Forms.RadioButton();
            this.radioButtonDividLengthL1 = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxWithHeadlineLengthL2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.comboBoxWithHeadlineDividedLength2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.label3 = new System.Windows.Forms.Label();
            this.radioButtonLengthL2 = new System.Windows.Forms.RadioButton();
            this.radioButtonDividLengthL2 = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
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
            this.comboBoxW.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxH
            // 
            resources.ApplyResources(this.comboBoxH, "comboBoxH");
            this.comboBoxH.Name = "comboBoxH";
            this.comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineLengthL1);
            this.groupBox2.Controls.Add(this.comboBoxWithHeadlineDividedLength1);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.radioButtonLengthL1);
            this.groupBox2.Controls.Add(this.radioButtonDividLengthL1);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // comboBoxWithHeadlineLengthL1
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineLengthL1, "comboBoxWithHeadlineLengthL1");
            this.comboBoxWithHeadlineLengthL1.Name = "comboBoxWithHeadlineLengthL1";
            this.comboBoxWithHeadlineLengthL1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxWithHeadlineDividedLength1
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineDividedLength1, "comboBoxWithHeadlineDividedLength1");
            this.comboBoxWithHeadlineDividedLength1.Name = "comboBoxWithHeadlineDividedLength1";
            this.comboBoxWithHeadlineDividedLength1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // radioButtonLengthL1
            // 
            resources.ApplyResources(this.radioButtonLengthL1, "radioButtonLengthL1");
            this.radioButtonLengthL1.Name = "radioButtonLengthL1";
            this.radioButtonLengthL1.TabStop = true;
            this.radioButtonLengthL1.UseVisualStyleBackColor = true;
            this.radioButtonLengthL1.CheckedChanged += new System.EventHandler(this.RadioButtonL1_CheckedChanged);
            // 
            // radioButtonDividLengthL1
            // 
            resources.ApplyResources(this.radioButtonDividLengthL1, "radioButtonDividLengthL1");
            this.radioButtonDividLengthL1.Name = "radioButtonDividLengthL1";
            this.radioButtonDividLengthL1.TabStop = true;
            this.radioButtonDividLengthL1.UseVisualStyleBackColor = true;
            this.radioButtonDividLengthL1.CheckedChanged += new System.EventHandler(this.RadioButtonL1_CheckedChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.comboBoxWithHeadlineLengthL2);
            this.groupBox3.Controls.Add(this.comboBoxWithHeadlineDividedLength2);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.radioButtonLengthL2);
            this.groupBox3.Controls.Add(this.radioButtonDividLengthL2);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // comboBoxWithHeadlineLengthL2
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineLengthL2, "comboBoxWithHeadlineLengthL2");
            this.comboBoxWithHeadlineLengthL2.Name = "comboBoxWithHeadlineLengthL2";
            this.comboBoxWithHeadlineLengthL2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // comboBoxWithHeadlineDividedLength2
            // 
            resources.ApplyResources(this.comboBoxWithHeadlineDividedLength2, "comboBoxWithHeadlineDividedLength2");
            this.comboBoxWithHeadlineDividedLength2.Name = "comboBoxWithHeadlineDividedLength2";
            this.comboBoxWithHeadlineDividedLength2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // radioButtonLengthL2
            // 
            resources.ApplyResources(this.radioButtonLengthL2, "radioButtonLengthL2");
            this.radioButtonLengthL2.Name = "radioButtonLengthL2";
            this.radioButtonLengthL2.TabStop = true;
            this.radioButtonLengthL2.UseVisualStyleBackColor = true;
            this.radioButtonLengthL2.CheckedChanged += new System.EventHandler(this.RadioButtonL2_CheckedChanged);
            // 
            // radioButtonDividLengthL2
            // 
            resources.ApplyResources(this.radioButtonDividLengthL2, "radioButtonDividLengthL2");
            this.radioButtonDividLengthL2.Name = "radioButtonDividLengthL2";
            this.radioButtonDividLengthL2.TabStop = true;
            this.radioButtonDividLengthL2.UseVisualStyleBackColor = true;
            this.radioButtonDividLengthL2.CheckedChanged += new System.EventHandler(this.RadioButtonL2_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // DuctCtrlCardboardRectElbow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "DuctCtrlCardboardRectElbow";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// L1 が分割長さを使用しているか
		/// </summary>
		public Boolean IsDiviedLengthL1
		{
			
			get
			{
				// Only the divided radio button is read, so the direct-length button is treated as
				// its opposite.
				return radioButtonDividLengthL1.Checked;
			}

			set
			{
				// Both buttons of the pair are set explicitly. Each change raises CheckedChanged,
				// and RadioButtonL1_CheckedChanged then enables one L1 combo box and disables the
				// other.
				if (value)
				{
					radioButtonDividLengthL1.Checked = true;
					radioButtonLengthL1.Checked = false;
				}
				else
				{
					radioButtonDividLengthL1.Checked = false;
					radioButtonLengthL1.Checked = true;
				}
			}
		}

		/// <summary>
		/// L2 が分割長さを使用しているか
		/// </summary>
		public Boolean IsDiviedLengthL2
		{
			
			get
			{
				return radioButtonDividLengthL2.Checked;
			}

			set
			{
				// Mirrors IsDiviedLengthL1. Setting these buttons fires
				// RadioButtonL2_CheckedChanged, which switches which L2 combo box is enabled.
				if (value)
				{
					radioButtonDividLengthL2.Checked = true;
					radioButtonLengthL2.Checked = false;
				}
				else
				{
					radioButtonDividLengthL2.Checked = false;
					radioButtonLengthL2.Checked = true;
				}
			}
		}

		/// <summary>
		/// コントロールを初期化する
		/// </summary>
		public override void OnInitializeCtrl()
		{
			// The two divisor boxes share one list key but start at different defaults (2 and 4).
			// The two length boxes also share a key and start at 150 and 75.
			SetComboBoxItem(this.comboBoxW,					"Cardboard.Width"        ,  300.0);
			SetComboBoxItem(this.comboBoxH,					"Cardboard.Height"       ,  250.0);
			SetComboBoxItem(this.comboBoxWithHeadlineDividedLength1,"CardboardRectElbow.Divied"      ,  2);
			SetComboBoxItem(this.comboBoxWithHeadlineDividedLength2,"CardboardRectElbow.Divied"      ,  4);
			SetComboBoxItem(this.comboBoxWithHeadlineLengthL1, "CardboardRectElbow.StraightLength" , 150.0);
			SetComboBoxItem(this.comboBoxWithHeadlineLengthL2, "CardboardRectElbow.StraightLength" ,  75.0);
		}

		/// <summary>
		/// 設定情報プロバイダーを取得する
		/// </summary>
		/// <returns>スポット設定情報プロバイダー</returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider ret = new SettingsProvider();

			// The provider always receives all six keys.
			ret.set_Double("Duct_W", comboBoxW.ValueDouble);
			ret.set_Double("Duct_H", comboBoxH.ValueDouble);
			
			// For each end, the field of the unused mode is written as 0, so only one of the pair
			// is nonzero. For example, L1 divided by 2 gives StraightLengthDivied1 = 2 and
			// StraightLength1 = 0.
			if (IsDiviedLengthL1)
			{
				ret.set_Double("StraightLengthDivied1", comboBoxWithHeadlineDividedLength1.ValueDouble);
				ret.set_Double("StraightLength1"      , 0);
			}
			else
			{
				ret.set_Double("StraightLengthDivied1", 0);
				ret.set_Double("StraightLength1"      , comboBoxWithHeadlineLengthL1.ValueDouble);
			}

			if (IsDiviedLengthL2)
			{
				ret.set_Double("StraightLengthDivied2", comboBoxWithHeadlineDividedLength2.ValueDouble);
				ret.set_Double("StraightLength2"      , 0);
			}
			else
			{
				ret.set_Double("StraightLengthDivied2", 0);
				ret.set_Double("StraightLength2"      , comboBoxWithHeadlineLengthL2.ValueDouble);
			}
			
			return ret;
		}

		/// <summary>
		/// 設定情報プロバイダーを保存する
		/// </summary>
		/// <param name="params">スポット設定情報プロバイダー</param>
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			// The current W and H are passed as fallbacks, so a missing key leaves the shown value
			// unchanged.
			comboBoxW.ValueDouble = @params.GetDouble("Duct_W", comboBoxW.ValueDouble);
			comboBoxH.ValueDouble = @params.GetDouble("Duct_H", comboBoxH.ValueDouble);

			// The divided fields in @params are not read back. A missing StraightLength key puts 0
			// into the box, and IsValid then reports that end. The property setters also switch
			// the enabled combo boxes through the CheckedChanged handlers.
			IsDiviedLengthL1 = false;									// false 固定
			comboBoxWithHeadlineLengthL1.ValueDouble = @params.GetDouble("StraightLength1", 0);
			IsDiviedLengthL2 = false;									// false 固定
			comboBoxWithHeadlineLengthL2.ValueDouble = @params.GetDouble("StraightLength2", 0);
			UpdateEnabled();
		}	

		/// <summary>
		/// マウス移動用デフォルトマトリクス取得
		/// </summary>
		/// <returns>マトリクス</returns>
		public override ValleLia.Math.Matrix GetDefaultMatrix()
		{
			// Each rotation is multiplied onto the left of the running matrix, so the result is
			// RotationZ(-90) * RotationY(180). Swapping the two lines gives a different matrix,
			// because rotations about different axes do not commute.
			Matrix matrix;
			matrix = Matrix.Identity;
			matrix = Matrix.RotationY(180) * matrix;
			matrix = Matrix.RotationZ(-90) * matrix;

			return matrix;
		}
	
		/// <summary>
		/// パーツアイテムデータベースの取得
		/// </summary>
		/// <returns></returns>
		public override PartsItem GetPartsItem()
		{
			List<double> valueList;
			PartsItem part;
		
			// Only W and H, in that order, are passed to the base lookup. The end lengths play no
			// part in choosing the part item.
			valueList = new List<double>();
			valueList.Add(comboBoxW.ValueDouble);
			valueList.Add(comboBoxH.ValueDouble);
			
			part = GetPartsItem(valueList.ToArray() );
			return part;
		}
		
		/// <summary>
		/// パラメータの取得する
		/// </summary>
		public override void AcquireParameters(string prmKey)
		{
			// Every key is prmKey plus a suffix; for example, a prmKey of "Elbow." reads
			// "Elbow.W". W and H fall back to their current values. The other fields fall back to
			// divided mode for both ends and to the same numbers OnInitializeCtrl uses.
			this.comboBoxW.ValueDouble =          Parameters.GetDouble	(prmKey + "W" ,		  comboBoxW.ValueDouble);
			this.comboBoxH.ValueDouble =          Parameters.GetDouble	(prmKey + "H" ,		  comboBoxH.ValueDouble);
			this.IsDiviedLengthL1      =          Parameters.GetBoolean	(prmKey + "IsDiviedLengthL1" ,		  true);
			this.comboBoxWithHeadlineLengthL1.ValueDouble =   Parameters.GetDouble	(prmKey + "StraightLength1" ,		  150);
			this.comboBoxWithHeadlineDividedLength1.ValueDouble = Parameters.GetDouble	(prmKey + "StraightLengthDivied1" ,  2);
			this.IsDiviedLengthL2      =          Parameters.GetBoolean	(prmKey + "IsDiviedLengthL2" ,		  true);
			this.comboBoxWithHeadlineLengthL2.ValueDouble =   Parameters.GetDouble	(prmKey + "StraightLength2" ,		  75);
			this.comboBoxWithHeadlineDividedLength2.ValueDouble = Parameters.GetDouble	(prmKey + "StraightLengthDivied2" ,  4);

			UpdateEnabled();
		}
		
		/// <summary>
		/// パラメータの保存
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
			// Both the direct length and the divisor are stored for each end, whichever mode is
			// chosen. The key names match those read in AcquireParameters.
			Parameters.set_Double( prmKey + "W"                    , this.comboBoxW.ValueDouble);
			Parameters.set_Double( prmKey + "H"                    , this.comboBoxH.ValueDouble);
			Parameters.set_Boolean(prmKey + "IsDiviedLengthL1"     , this.IsDiviedLengthL1);
			Parameters.set_Double( prmKey + "StraightLengthDivied1", this.comboBoxWithHeadlineDividedLength1.ValueDouble);
			Parameters.set_Double( prmKey + "StraightLength1"     , this.comboBoxWithHeadlineLengthL1.ValueDouble);
			Parameters.set_Boolean(prmKey + "IsDiviedLengthL2"    , this.IsDiviedLengthL2);
			Parameters.set_Double( prmKey + "StraightLengthDivied2", this.comboBoxWithHeadlineDividedLength2.ValueDouble);
			Parameters.set_Double( prmKey + "StraightLength2"     , this.comboBoxWithHeadlineLengthL2.ValueDouble);
		}
				
		/// <summary>
		/// 値が正しいか調べます。
		/// </summary>
		/// <returns>正しくない値が入っている場合、その値を含んだ文字列コレクション</returns>
		public override StringCollection IsValid()
		{
			// Collects the label of each bad field. An empty collection means every value passed.
			StringCollection strColl;
			strColl = new StringCollection();
	
			// W and H must be non-empty and greater than zero.
			if (string.IsNullOrEmpty(comboBoxW.Text) || (comboBoxW.ValueDouble <= 0))
			{
				strColl.Add("W1(幅)");
			}
			if (string.IsNullOrEmpty(comboBoxH.Text) || (comboBoxH.ValueDouble <= 0)) 
			{
				strColl.Add("H1(厚み)");
			}
			// Only the field of the chosen mode is checked, and here only an empty text or a value
			// of exactly 0 is rejected. The zero check also keeps the later division by the
			// divisor from dividing by 0.
			if (radioButtonDividLengthL1.Checked)
			{
				if (string.IsNullOrEmpty(comboBoxWithHeadlineDividedLength1.Text) || (comboBoxWithHeadlineDividedLength1.ValueDouble == 0)) 
				{
					strColl.Add("L1(端部長さ)");
				}
			}
			else
			{
				if (string.IsNullOrEmpty(comboBoxWithHeadlineLengthL1.Text) || (comboBoxWithHeadlineLengthL1.ValueDouble == 0)) 
				{
					strColl.Add("L1(端部長さ)");
				}
			}
			if (radioButtonDividLengthL2.Checked)
			{
				if (string.IsNullOrEmpty(comboBoxWithHeadlineDividedLength2.Text) || (comboBoxWithHeadlineDividedLength2.ValueDouble == 0)) 
				{
					strColl.Add("L2(端部長さ)");
				}
			}
			else
			{
				if (string.IsNullOrEmpty(comboBoxWithHeadlineLengthL2.Text) || (comboBoxWithHeadlineLengthL2.ValueDouble == 0)) 
				{
					strColl.Add("L2(端部長さ)");
				}
			}

			// The cross-check runs only when W, L1 and L2 have each passed, so both divisions have
			// a usable W and a nonzero divisor.
			if (!strColl.Contains("W1(幅)") && 
				!strColl.Contains("L1(端部長さ)")  &&
				!strColl.Contains("L2(端部長さ)"))
			{
				Double L1;
				Double L2;
				// A divided end becomes W divided by its divisor. For example, W = 300 with
				// divisor 2 gives L1 = 150.
				if (radioButtonDividLengthL1.Checked)
				{
					L1 = comboBoxW.ValueDouble / comboBoxWithHeadlineDividedLength1.ValueDouble;
				}
				else
				{
					L1 = comboBoxWithHeadlineLengthL1.ValueDouble;
				}
				if (radioButtonDividLengthL2.Checked)
				{
					L2 = comboBoxW.ValueDouble / comboBoxWithHeadlineDividedLength2.ValueDouble;
				}
				else
				{
					L2 = comboBoxWithHeadlineLengthL2.ValueDouble;
				}
				
				// With W = 300, L1 divided by 2 gives 150 and L2 divided by 4 gives 75, so the
				// values pass. A direct L1 of 50 against the same L2 of 75 flags both ends.
				if (L1 < L2)
				{
					strColl.Add("L1(端部長さ)");
					strColl.Add("L2(端部長さ)");
				}
			}
			
			return strColl;
		}

		/// <summary>
		/// Enter Or Space キーによるフォーカス移動
		/// </summary>
		/// <param name="list">移動グループリスト</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Sets the Enter-key focus order: W, H, then the divisor and length boxes of L1, then
			// those of L2. All are in group 0.
			list.Add(comboBoxW, 0);
			list.Add(comboBoxH, 0);
			list.Add(comboBoxWithHeadlineDividedLength1, 0);
			list.Add(comboBoxWithHeadlineLengthL1, 0);
			list.Add(comboBoxWithHeadlineDividedLength2, 0);
			list.Add(comboBoxWithHeadlineLengthL2, 0);
		}

		/// <summary>
		/// 有効状態を更新する
		/// </summary>
		private void UpdateEnabled()
		{
		}

		/// <summary>
		/// Hooked to both L1 radio buttons, so it runs once for the button being unchecked and once
		/// for the button being checked. Because it reads only the divided button, both calls give
		/// the same result.
		/// </summary>
		private void RadioButtonL1_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioButtonDividLengthL1.Checked)
			{
				comboBoxWithHeadlineDividedLength1.Enabled = true;
				comboBoxWithHeadlineLengthL1.Enabled = false;
			}
			else
			{
				comboBoxWithHeadlineDividedLength1.Enabled = false;
				comboBoxWithHeadlineLengthL1.Enabled = true;
			}
		}

		/// <summary>
		/// Same as the L1 handler, for the L2 pair of radio buttons and combo boxes.
		/// </summary>
		private void RadioButtonL2_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioButtonDividLengthL2.Checked)
			{
				comboBoxWithHeadlineDividedLength2.Enabled = true;
				comboBoxWithHeadlineLengthL2.Enabled = false;
			}
			else
			{
				comboBoxWithHeadlineDividedLength2.Enabled = false;
				comboBoxWithHeadlineLengthL2.Enabled = true;
			}
		}
    }
}
