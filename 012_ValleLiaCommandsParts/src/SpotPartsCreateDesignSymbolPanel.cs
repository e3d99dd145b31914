/*
 * Builds a symbol size panel where the user either keeps the standard size or types a size into
 * one box or, in square size mode, into separate width and height boxes. The standard size appears
 * in a label showing the scale and millimetres. The ViewScale and DisplaySize setters refresh that
 * label through UpdateNormalSize, and IsSquareSizeMode lays out the boxes again through
 * UpdatePanel. The radio buttons enable or disable the boxes and the reset button. The BaseSize
 * values are only held until the reset button copies them into the boxes, and SymbolSize and
 * SymbolSizeW read and write the same width box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 設計標準記号を作成するパネルのクラスです。
	/// </summary>
	public class SpotPartsCreateDesignSymbolPanel :UserControl,ICommandChildPanel
	{
		private System.Windows.Forms.RadioButton radioButtonNormal;
		private System.Windows.Forms.RadioButton radioButtonInput;
		private System.Windows.Forms.Label label1;
		private HelpIcon helpIcon1;
		private System.Windows.Forms.Button buttonReset;
		private ValueBox valueBoxSizeW;
		private ValleLia.Forms.Controls.ValueBox valueBoxSizeH;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Drawing scale shown after "1/" in the label; it starts at 50.
		/// </summary>
		private double viewScale;
		private double displaySize;
		private double displaySizeH;
		private double displaySizeW;
		private bool isSquareSizeMode = false;
		/// <summary>
		/// Sizes that the reset button copies into the boxes; their setters store absolute values.
		/// </summary>
		private double baseSize;
		private double baseSizeH;
		private double baseSizeW;
		
		#region コンストラクタです。
		public SpotPartsCreateDesignSymbolPanel()
		{
			// If construction fails, the partly built control is disposed before the exception is
			// rethrown.
			try
			{
				//デザイナ生成コードをサポートするために必要なメソッドです。			
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				//ユーザーコントロールにタイトルを設定します。
				Text = "記号サイズ";
				//初期化
				viewScale = 50;
				displaySize = 2.6;
				displaySizeH = 2.6;
				displaySizeW = 2.6;
				// Hides the height box and clears the width title, since square size mode starts
				// off. The label is not set here and keeps its resource text until a scale or
				// display size changes.
				UpdatePanel();
			}catch {
				base.Dispose(true);
				throw;
			}
		}
		#endregion

		#region 使用中のリソースをすべてクリーンアップします。
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		

		#region コンポーネント デザイナ生成コード
		/// <summary>
		/// デザイナサポートに必要なメソッドです。このメソッドの内容を
		/// コードエディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateDesignSymbolPanel));
			this.radioButtonNormal = new System.Windows.Forms.RadioButton();
			this.radioButtonInput = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.buttonReset = new System.Windows.Forms.Button();
			this.valueBoxSizeW = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxSizeH = new ValleLia.Forms.Controls.ValueBox();
			this.SuspendLayout();
			// 
			// radioButtonNormal
			// 
			resources.ApplyResources(this.radioButtonNormal, "radioButtonNormal");
			this.radioButtonNormal.Name = "radioButtonNormal";
			this.radioButtonNormal.TabStop = true;
			this.radioButtonNormal.UseVisualStyleBackColor = true;
			// 
			// radioButtonInput
			// 
			resources.ApplyResources(this.radioButtonInput, "radioButtonInput");
			this.radioButtonInput.Name = "radioButtonInput";
			this.radioButtonInput.TabStop = true;
			this.radioButtonInput.UseVisualStyleBackColor = true;
			this.radioButtonInput.CheckedChanged += new System.EventHandler(this.radioButtonInput_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "SpotPartsDesignSymbolPanel";
			// 
			// buttonReset
			// 
			resources.ApplyResources(this.buttonReset, "buttonReset");
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.UseVisualStyleBackColor = true;
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// valueBoxSizeW
			// 
			resources.ApplyResources(this.valueBoxSizeW, "valueBoxSizeW");
			this.valueBoxSizeW.Name = "valueBoxSizeW";
			this.valueBoxSizeW.OwnerDropDown = true;
			this.valueBoxSizeW.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// valueBoxSizeH
			// 
			resources.ApplyResources(this.valueBoxSizeH, "valueBoxSizeH");
			this.valueBoxSizeH.Name = "valueBoxSizeH";
			this.valueBoxSizeH.OwnerDropDown = true;
			this.valueBoxSizeH.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// SpotPartsCreateDesignSymbolPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.valueBoxSizeH);
			this.Controls.Add(this.valueBoxSizeW);
			this.Controls.Add(this.buttonReset);
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.radioButtonInput);
			this.Controls.Add(this.radioButtonNormal);
			this.Name = "SpotPartsCreateDesignSymbolPanel";
			this.ResumeLayout(false);

		}
		#endregion

		#region 記号のサイズ。
		/// <summary>
		/// 記号のサイズ。
		/// </summary>
		public double SymbolSize
		{
			// Shares the width box with SymbolSizeW, so outside square size mode the single
			// visible box holds the size.
			get	{ return valueBoxSizeW.ValueDouble; }
			set { valueBoxSizeW.ValueDouble = value; }
		}
		#endregion
		#region 記号(横)のサイズ。
		/// <summary>
		/// 記号(横)のサイズ。
		/// </summary>
		public double SymbolSizeW
		{
			get { return valueBoxSizeW.ValueDouble; }
			set { valueBoxSizeW.ValueDouble = value; }
		}
		#endregion
		#region 記号(縦)のサイズ。
		/// <summary>
		/// 記号(縦)のサイズ。
		/// </summary>
		public double SymbolSizeH
		{
			get { return valueBoxSizeH.ValueDouble; }
			set { valueBoxSizeH.ValueDouble = value; }
		}
		#endregion
		#region 図面縮尺値。
		/// <summary>
		/// 図面縮尺値。
		/// </summary>
		public double ViewScale
		{
			get	{ return viewScale; }
			set 
			{ 
				// Only a real change refreshes the label; setting the current value, such as 50
				// right after construction, leaves it as is.
				if (viewScale != value)
				{
					viewScale = value;
					//図面表示サイズを更新します。
					UpdateNormalSize(); 
				}
			}
		}
		#endregion
		#region 標準図面表示サイズ。
		/// <summary>
		/// 標準図面表示サイズ。
		/// </summary>
		public double DisplaySize
		{
			get	{ return displaySize; }
			set 
			{ 
				// The raw value is compared before taking its magnitude, so with 2.6 stored,
				// setting -2.6 counts as a change, stores 2.6 and refreshes the label.
				if (displaySize != value)
				{
					displaySize = System.Math.Abs(value);
					//図面表示サイズを更新します。
					UpdateNormalSize(); 
				}
			}
		}
		#endregion
		#region 標準図面表示サイズ(横)
		/// <summary>
		/// 標準図面表示サイズ(横)
		/// </summary>
		public double DisplaySizeW
		{
			get { return displaySizeW; }
			set
			{
				if (displaySizeW != value)
				{
					displaySizeW = System.Math.Abs(value);
					//図面表示サイズを更新します。
					UpdateNormalSize();
				}
			}
		}
		#endregion
		#region 標準図面表示サイズ(縦)
		/// <summary>
		/// 標準図面表示サイズ(縦)
		/// </summary>
		public double DisplaySizeH
		{
			get { return displaySizeH; }
			set
			{
				if (displaySizeH != value)
				{
					displaySizeH = System.Math.Abs(value);
					//図面表示サイズを更新します。
					UpdateNormalSize();
				}
			}
		}
		#endregion
		#region ユーザー設定サイズモードにするか否か。
		/// <summary>
		/// ユーザー設定サイズモードにするか否か。
		/// </summary>
		public bool UserSizeMode
		{
			get	{ return radioButtonInput.Checked; }
			set
			{
				// Both radios are set and the enabled states copied here, so the boxes follow even
				// when Checked does not change and no CheckedChanged event fires.
				radioButtonInput.Checked = value;
				radioButtonNormal.Checked = !value;
				valueBoxSizeW.Enabled = radioButtonInput.Checked;
				valueBoxSizeH.Enabled = radioButtonInput.Checked;
				buttonReset.Enabled = radioButtonInput.Checked;
			}
		}
		#endregion
		#region サイズ固定(50,100,200)モードにするか否か
		/// <summary>
		/// サイズ固定(50,100,200)モードにするか否か
		/// </summary>
		public bool IsSquareSizeMode
		{
			get { return isSquareSizeMode; }
			set
			{
				// There is no change check, so every set lays out the boxes again. The label keeps
				// its old format until the next size or scale change.
				isSquareSizeMode = value;
				UpdatePanel();
			}
		}
		#endregion

		#region 基準サイズ。
		/// <summary>
		/// 基準サイズ。
		/// </summary>
		public double BaseSize
		{
			get	{ return baseSize; }
			// Stores the magnitude, so -3 becomes 3.
			set { baseSize = System.Math.Abs(value); }
		}
		#endregion
		#region 基準サイズ(横)
		/// <summary>
		/// 基準サイズ(横)
		/// </summary>
		public double BaseSizeW
		{
			get { return baseSizeW; }
			set { baseSizeW = System.Math.Abs(value); }
		}
		#endregion
		#region 基準サイズ(縦)
		/// <summary>
		/// 基準サイズ(縦)
		/// </summary>
		public double BaseSizeH
		{
			get { return baseSizeH; }
			set { baseSizeH = System.Math.Abs(value); }
		}
		#endregion
		#region パラメータの読み込み
		/// <summary>
		/// パラメータの読み込み
		/// </summary>
		public virtual void AcquireParameters()
		{
		}
		#endregion

		#region パラメータの更新
		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
		}
		#endregion

		#region モデル空間サイズモードに固定したいときの処理です。
		/// <summary>
		///  モデル空間サイズモードに固定したいときの処理です。
		/// </summary>
		public void ToModelSizeMode()
		{
			//標準サイズを操作不能にします。
			this.radioButtonNormal.Enabled = false;
			//ユーザーサイズを強制選択します。
			this.radioButtonInput.Checked = true;
			//ラベルを見えなくします。
			this.label1.Visible = false;
		}
		#endregion

		#region 標準図面表示サイズを更新します
		/// <summary>
		/// 標準図面表示サイズを更新します
		/// </summary>
		private void UpdateNormalSize()
		{
			// Once ToModelSizeMode has disabled the standard radio, every later refresh blanks the
			// label.
			if (this.radioButtonNormal.Enabled == true)
			{
				if (isSquareSizeMode == true)
				{
					// Square mode shows the scale, width and height, each size passed through
					// Calc.Round with 2.
					this.label1.Text = string.Format("(1/{0} で 横{1}mm 縦{2}mm)", this.viewScale, Calc.Round(displaySizeW, 2), Calc.Round(displaySizeH, 2));
				}
				else
				{
					this.label1.Text = string.Format("(1/{0} で {1}mm)",this.viewScale, Calc.Round(this.displaySize,2));
				}
			}
			else
			{
				this.label1.Text = "";
			}
		}
		#endregion

		#region サイズ固定モードに応じてパネルを更新します
		/// <summary>
		/// サイズ固定モードに応じてパネルを更新します
		/// </summary>
		private void UpdatePanel()
		{
			if (isSquareSizeMode == true)
			{
				valueBoxSizeW.Title = "横";
				// Borrowing the height box's title width lines up the two input fields; the height
				// box is shown only in square mode.
				valueBoxSizeW.TitleWidth = valueBoxSizeH.TitleWidth;
			}
			else
			{
				valueBoxSizeW.Title = "";
				valueBoxSizeW.TitleWidth = 4;
			}
			valueBoxSizeH.Visible = isSquareSizeMode;
		}
		#endregion

		#region 記号サイズボタンをクリックした時の処理です。
		/// <summary>
		/// 記号サイズボタンをクリックした時の処理です。
		/// </summary>
		private void settingsButton_ButtonClick(object sender, EventArgs e)
		{
			Application.ShowOptionSettingsDialog("図面の初期値", "単線記号");
		}
		#endregion

		#region 図面基準縮尺を変更するのチェック状態が変更した時の処理です。
		/// <summary>
		/// 図面基準縮尺を変更するのチェック状態が変更した時の処理です。
		/// </summary>
		private void radioButtonInput_CheckedChanged(object sender, EventArgs e)
		{
			// Both radios sit in the same container, so checking the standard radio unchecks this
			// one and fires this handler, disabling the boxes and reset button.
			valueBoxSizeW.Enabled = radioButtonInput.Checked;
			valueBoxSizeH.Enabled = radioButtonInput.Checked;
			buttonReset.Enabled = radioButtonInput.Checked;
		}
		#endregion

		#region 種部サイズ再取得ボタンがクリックされた時の処理です。
		/// <summary>
		/// 種部サイズ再取得ボタンがクリックされた時の処理です。
		/// </summary>
		private void buttonReset_Click(object sender, EventArgs e)
		{
			//種部の基準サイズを再取得ます。
			if (isSquareSizeMode == true)
			{
				// Square mode restores width and height separately; otherwise only the width box,
				// behind SymbolSize, gets BaseSize.
				this.SymbolSizeW = this.baseSizeW;
				this.SymbolSizeH = this.baseSizeH;
			}
			else
			{
				this.SymbolSize = this.baseSize;
			}
		}
		#endregion
	}
}
