/*
 * A WinForms panel for choosing a numbering name from a drop-down and a positive integer number.
 * Buttons step the name up or down through StringConvert's count-up and count-down text, and step
 * the number up or down. Value changes in either box are re-raised as NameChanged and
 * NumberChanged. Only the name is kept in the application Parameters, under a key ending in
 * cmdKind and classification. SetClassification saves the name under the old key, then switches
 * classification and loads under the new one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Fabricate {
	/// <summary>
	/// ナンバリングの名前と番号を指定するパネルです。
	/// </summary>
	public class NumberingCreateNumberPanel : System.Windows.Forms.UserControl, ICommandChildPanel {
		//キーとなるｻﾌｨｯｸｽ名
		private string cmdKind;
		//分類(Fabricate/Unit/Part)
		private string classification;

		/// <summary>
		/// incrementButton and flatButtonCountDown step the name text; plusButton and minusButton
		/// step the number.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton incrementButton;
		private ValleLia.Forms.Controls.ValueBox nameValueBox;
		private ValleLia.Forms.Controls.ValueBox numberValueBox;
		private ValleLia.Forms.Controls.FlatButton plusButton;
		private ValleLia.Forms.Controls.FlatButton minusButton;
		private ValleLia.Forms.Controls.FlatButton flatButtonCountDown;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public NumberingCreateNumberPanel(string cmdKind, string classification) {
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// Together these two form the suffix of the Parameters key used by AcquireParameters
			// and UpdateParameters; classification can later change through SetClassification.
			this.cmdKind = cmdKind;
			this.classification = classification;
			Text = "ナンバリング";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NumberingCreateNumberPanel));
			this.nameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.numberValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.incrementButton = new ValleLia.Forms.Controls.FlatButton();
			this.plusButton = new ValleLia.Forms.Controls.FlatButton();
			this.minusButton = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonCountDown = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// nameValueBox
			// 
			resources.ApplyResources(this.nameValueBox, "nameValueBox");
			this.nameValueBox.Name = "nameValueBox";
			this.nameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.nameValueBox.ValueChanged += new System.EventHandler(this.NameValueBox_ValueChanged);
			// 
			// numberValueBox
			// 
			resources.ApplyResources(this.numberValueBox, "numberValueBox");
			this.numberValueBox.Name = "numberValueBox";
			this.numberValueBox.UpDownMinimum = 1;
			this.numberValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.numberValueBox.ValueEditEnd += new System.EventHandler(this.NumberValueBox_ValueEditEnd);
			this.numberValueBox.ValueChanged += new System.EventHandler(this.NumberValueBox_ValueChanged);
			// 
			// incrementButton
			// 
			resources.ApplyResources(this.incrementButton, "incrementButton");
			this.incrementButton.FlatStyle = false;
			this.incrementButton.Name = "incrementButton";
			this.incrementButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.incrementButton.ButtonClick += new System.EventHandler(this.IncrementButton_ButtonClick);
			// 
			// plusButton
			// 
			resources.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.FlatStyle = false;
			this.plusButton.Name = "plusButton";
			this.plusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.plusButton.ButtonClick += new System.EventHandler(this.PlusButton_ButtonClick);
			// 
			// minusButton
			// 
			resources.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.FlatStyle = false;
			this.minusButton.Name = "minusButton";
			this.minusButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.minusButton.ButtonClick += new System.EventHandler(this.MinusButton_ButtonClick);
			// 
			// flatButtonCountDown
			// 
			resources.ApplyResources(this.flatButtonCountDown, "flatButtonCountDown");
			this.flatButtonCountDown.FlatStyle = false;
			this.flatButtonCountDown.Name = "flatButtonCountDown";
			this.flatButtonCountDown.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonCountDown.ButtonClick += new System.EventHandler(this.FlatButtonCountDown_ButtonClick);
			// 
			// NumberingCreateNumberPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.flatButtonCountDown);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.numberValueBox);
			this.Controls.Add(this.incrementButton);
			this.Controls.Add(this.nameValueBox);
			this.Name = "NumberingCreateNumberPanel";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// ナンバリングの名前の選択変化に伴って呼ばれます。
		/// </summary>
		public event System.EventHandler	NameChanged;

		/// <summary>
		/// ナンバリング番号の変化に伴って呼ばれます。
		/// </summary>
		public event System.EventHandler	NumberChanged;


		/// <summary>
		/// ナンバリングの名前
		/// </summary>
		public string NumberingName {
			get {
				return nameValueBox.Value;
			}
			set {
				nameValueBox.Value = value;
			}
		}


		/// <summary>
		/// ナンバリングの番号
		/// </summary>
		public int NumberingNumber {
			get {
				return numberValueBox.ValueInteger;
			}
			set {
				numberValueBox.ValueInteger = value;
			}
		}


		/// <summary>
		/// ナンバリングするﾀｲﾌﾟ名のﾘｽﾄの取得
		/// </summary>
		public List<string> NamesList {
			get {
				List<string> namesList = new List<string>();
				// A new list of each item's ToString is built on every read, so changing the
				// returned list leaves the drop-down untouched.
				for(int ii=0; ii<nameValueBox.Items.Count; ii++) {
					namesList.Add(nameValueBox.Items[ii].ToString());
				}
				return namesList;
			}
		}


		/// <summary>
		/// 設定の取り出し
		/// </summary>
		public virtual void AcquireParameters() {
			// For example, cmdKind "X" and classification "Unit" give ".X.Unit", so the stored key
			// is "Cmd.Fabricate.NumberingCreateNumberPanel.NumberingName.X.Unit".
			string key = ("." + cmdKind + "." + this.classification);

			if(ValleLia.Application.Parameters.ContainsKey("Cmd.Fabricate.NumberingCreateNumberPanel.NumberingName" + key)) {
				NumberingName = ValleLia.Application.Parameters.GetString("Cmd.Fabricate.NumberingCreateNumberPanel.NumberingName" + key, "A");
			} else {
				// With no stored name, the default depends on classification: "Unit" gives U,
				// "Fabricate" gives F, and any other value, including "Part" or null, gives P.
				if(this.classification == "Unit") {
					NumberingName = "U";

				} else if(this.classification == "Fabricate") {
					NumberingName = "F";

				} else {
					NumberingName = "P";
				}
			}

			// The number is not persisted, so each load resets it to 1 whatever was shown before.
			NumberingNumber = 1;
		}


		/// <summary>
		/// 設定の保存
		/// </summary>
		public virtual void UpdateParameters() {
			string key = ("." + this.cmdKind + "." + this.classification);

			// Only the name is written; the number is dropped, matching AcquireParameters
			// resetting it.
			ValleLia.Application.Parameters.set_String("Cmd.Fabricate.NumberingCreateNumberPanel.NumberingName" + key, this.NumberingName);
		}


		/// <summary>
		/// ﾅﾝﾊﾞﾘﾝｸﾞするﾀｲﾌﾟ名のﾘｽﾄを設定する
		/// </summary>
		/// <param name="names">ﾀｲﾌﾟ名のﾘｽﾄ</param>
		public void SetNameList(List<string> names) {
			// Clearing first makes this a replacement of the list rather than an append.
			this.nameValueBox.Items.Clear();
			this.nameValueBox.Items.AddRange(names);
		}


		/// <summary>
		/// 分類を設定する
		/// </summary>
		/// <param name="classification">分類</param>
		public void SetClassification(string classification) {
			//同じ分類の場合は、変更なし（戻す）
			if(!String.IsNullOrEmpty(classification) == true && this.classification != classification) {
				// The order matters: the current name is saved under the old classification key
				// before switching and reloading. Saving after the switch would write it under the
				// new key instead. A null, empty or unchanged classification does nothing.
				UpdateParameters();

				//変更保存
				this.classification = classification;

				AcquireParameters();
			}
		}


		/// <summary>
		/// IncrementButton_ButtonClick の概要 : NumberingNameのボタンでの増加操作に伴って発生
		/// </summary>
		private void IncrementButton_ButtonClick(object sender, System.EventArgs e) {
			//カウントアップ
			NumberingName = ValleLia.Math.StringConvert.GetCountupText(nameValueBox.Value);
		}

		/// <summary>
		/// FlatButtonCountDown_ButtonClick の概要 : NumberingNameのボタンでの減少操作に伴って発生
		/// </summary>
		private void FlatButtonCountDown_ButtonClick(object sender, System.EventArgs e) {
			//カウントﾀﾞｳﾝ
			NumberingName = ValleLia.Math.StringConvert.GetCountDownText(nameValueBox.Value);
		}

		/// <summary>
		/// PlusButton_ButtonClick の概要 : NumberingNumberのボタンでの加算操作に伴って発生
		/// </summary>
		private void PlusButton_ButtonClick(object sender, System.EventArgs e) {
			//ﾅﾝﾊﾞﾘﾝｸﾞ番号を加算する
			int tmpNumDigit = NumberingNumber + 1 ;
			// No upper bound is applied here, unlike the lower bound in MinusButton_ButtonClick.
			NumberingNumber = tmpNumDigit;
		}

		/// <summary>
		/// MinusButton_ButtonClick の概要 : NumberingNumberのボタンでの減算操作に伴って発生
		/// </summary>
		private void MinusButton_ButtonClick(object sender, System.EventArgs e) {
			//ﾅﾝﾊﾞﾘﾝｸﾞ番号を減算する
			int tmpNumDigit = NumberingNumber - 1 ;

			//番号は１未満にしない
			tmpNumDigit = (tmpNumDigit > 0)?(tmpNumDigit):(1);
			// The number is clamped so it never drops below 1: 5 becomes 4, but 1 becomes 0 and is
			// then raised back to 1.
			NumberingNumber = tmpNumDigit;
		}

		/// <summary>
		/// ﾅﾝﾊﾞﾘﾝｸﾞの名前の選択変化に伴って呼ばれる
		/// </summary>
		private void NameValueBox_ValueChanged(object sender, System.EventArgs e) {
			// The ValueBox is passed on as sender, not this panel; nothing happens when no handler
			// is attached.
			NameChanged?.Invoke(sender, e);
		}

		/// <summary>
		/// ﾅﾝﾊﾞﾘﾝｸﾞ番号の変化に伴って呼ばれる
		/// </summary>
		private void NumberValueBox_ValueChanged(object sender, System.EventArgs e) {
			NumberChanged?.Invoke(sender, e);
		}

		/// <summary>
		/// ﾅﾝﾊﾞﾘﾝｸﾞ番号の変化(ﾌｫｰｶｽ変化)に伴って呼ばれる
		/// </summary>
		private void NumberValueBox_ValueEditEnd(object sender, System.EventArgs e) {
			//未入力対策
			int index = NumberingNumber;
			// When editing ends, the current integer is passed as text through
			// StringConvert.ToInt32, and a result of 0 (for example after an empty entry) is
			// replaced with 1.
			int tmpValue = ValleLia.Math.StringConvert.ToInt32(index.ToString());
			tmpValue = (tmpValue != 0) ? (tmpValue) : (1);
			NumberingNumber = tmpValue;
		}
	}
}
