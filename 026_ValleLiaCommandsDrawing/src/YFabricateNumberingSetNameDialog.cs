/*
 * Modal dialog that asks for a new systematic name and, for spiral ducts, a sub code. It closes
 * with OK only when the entry differs from the old one and its key is not already in names. The
 * two constructors differ in how that key is built: the first fixes isSpiralDuct to false and
 * keeps a numbering type, and the second takes isSpiralDuct and sets the type to 0. Both
 * constructors preload the old values into the value boxes, then InitDesign hides the sub code box
 * when it is not needed. The caller reads the result through SystematicName and SystematicSubCode.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using ValleLia.Entities.Facility;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Drawing
{
	/// -------------------------------------------------------------------------------
	///  <summary>
	///    YFabricateNumberingSetNameDialog で使用する汎用関数郡を格納するクラスです。
	///  </summary>
	/// -------------------------------------------------------------------------------
	public partial class YFabricateNumberingSetNameDialog : Form, IMoveFocusByEnterKey
	{
		/// -------------------------------------------------------------------------------
		///  <summary>
		///    使用するコンポーネント。
		///  </summary>
		/// -------------------------------------------------------------------------------
		private Button cancelButton;
		private Button okButton;
		private Label nameLabel;
		private Button button1;
		private Button button2;
		private Button button3;
		private ValueBox systematicNameValueBox;
		private ValueBox systematicSubCodeValueBox;
		private System.ComponentModel.Container components = null;

		// 使用する変数
		private string oldName;  // 旧系統名
		/// <summary>
		/// Used together with oldName so that an unchanged entry returns Cancel.
		/// </summary>
		private string oldSubCode;  // 旧系統コード

		/// <summary>
		/// Must not be null whenever the user changes the entry, because OKButton_Click enumerates
		/// it then.
		/// </summary>
		private string[] names;  // 系統名
		private bool isSpiralDuct;  // スパイラルダクト同定継ぎ手番号作成かどうか
		/// <summary>
		/// Only used to build the key when isSpiralDuct is false.
		/// </summary>
		private ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType;  // 同定継ぎ手番号作成タイプ



		/// -------------------------------------------------------------------------------
		///  <summary>
		///    コンストラクタです。
		///  </summary>
		/// -------------------------------------------------------------------------------
		public YFabricateNumberingSetNameDialog(
			string[] names,
			string oldName,
			string oldSubCode,
			ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingType)
		{
			// If any step throws, the finally block disposes the form before the exception
			// propagates.
			bool bAllowDispose = false;
			try {
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				// Replaces the borderless style set in InitializeComponent, so the dialog is shown
				// with a fixed border.
				this.FormBorderStyle = FormBorderStyle.FixedDialog;

				this.names = names;

				this.oldName = oldName;
				this.oldSubCode = oldSubCode;
				this.isSpiralDuct = false;
				this.numberingType = numberingType;

				// 系統・系統番枝を設定する。
				this.SystematicName = oldName;
				// Because the old values are preloaded, an untouched dialog compares equal in
				// OKButton_Click and returns Cancel.
				this.SystematicSubCode = oldSubCode;

				//  デザインを設定する。
				this.InitDesign();

				bAllowDispose = true;
			} finally {
				if (!bAllowDispose) {
					Dispose(true);
				}
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    コンストラクタです。
		///  </summary>
		///  
		///  <param name="oldName">
		///    旧名称を指定します。
		///  </param>
		///  <param name="oldSubCode">
		///    旧配線番枝を指定します。
		///  </param>
		///  <param name="isSpiralDuct">
		///    スパイラルダクトかどうか
		///  </param>
		/// -------------------------------------------------------------------------------
		public YFabricateNumberingSetNameDialog(
			string[] names,
			string oldName,
			string oldSubCode,
			bool isSpiralDuct)
		{
			bool bAllowDispose = false;
			try {
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				this.FormBorderStyle = FormBorderStyle.FixedDialog;

				this.names = names;

				this.oldName = oldName;
				this.oldSubCode = oldSubCode;
				this.isSpiralDuct = isSpiralDuct;
				// With isSpiralDuct false, key building on this path uses numbering type 0.
				this.numberingType = 0;

				// 系統・系統番枝を設定する。
				this.SystematicName = oldName;
				this.SystematicSubCode = oldSubCode;

				//  デザインを設定する。
				this.InitDesign();

				bAllowDispose = true;
			} finally {
				if (!bAllowDispose) {
					Dispose(true);
				}
			}
		}



		/// -------------------------------------------------------------------------------
		///  <summary>
		///    取得/設定するユーザー名称を取得/設定します。
		///  </summary>
		/// 
		///  <param name="value">
		///    取得/設定するユーザー名称を指定します。
		///  </param>
		/// -------------------------------------------------------------------------------
		public string SystematicName {
			get {
				// Reads the box live, so after the dialog closes it returns what was typed, not
				// the old name.
				var systematicName = this.systematicNameValueBox.Value;
				System.GC.KeepAlive(this);
				return systematicName;
			}
			set {
				this.systematicNameValueBox.Value = value;
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    取得/設定する系統番枝を取得/設定します。
		///  </summary>
		/// 
		///  <param name="value">
		///    取得/設定する系統番枝を指定します。
		///  </param>
		/// -------------------------------------------------------------------------------
		public string SystematicSubCode {
			get {
				var systematicSubCode = this.systematicSubCodeValueBox.Value;
				System.GC.KeepAlive(this);
				return systematicSubCode;
			}
			set {
				this.systematicSubCodeValueBox.Value = value;
				System.GC.KeepAlive(this);
			}
		}



		/// -------------------------------------------------------------------------------
		///  <summary>
		///    Enter キーでフォーカスを移動するコントロールを設定します。
		///  </summary>
		/// 
		///  <param name="list">
		///    フォーカス移動の対象となるコントロールのリストを指定します。
		///  </param>
		/// -------------------------------------------------------------------------------
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Both boxes go into group 0, and the OK button is the end target of Enter-key focus
			// movement.
			list.Add(this.systematicNameValueBox, 0);
			list.Add(this.systematicSubCodeValueBox, 0);
			list.SetEndFocusControl(this.okButton);
			System.GC.KeepAlive(this);
		}



		/// -------------------------------------------------------------------------------
		///  <summary>
		///    コントロールの状態を設定します。
		///  </summary>
		/// -------------------------------------------------------------------------------
		private void InitDesign()
		{
			if (this.isSpiralDuct == false) {
				// Hiding the box also shrinks the form by the box's height: a 200-pixel form with
				// a 24-pixel box becomes 176 pixels.
				this.systematicSubCodeValueBox.Visible = false;
				int colHeight = this.systematicSubCodeValueBox.Height;
				this.Height = this.Height - colHeight;
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    [ＯＫ]ボタンを押下時の動作です。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータは表示されません。
		///  </param>
		/// -------------------------------------------------------------------------------
		private void OKButton_Click(object sender, EventArgs e)
		{
			string valueString;

			// Setting DialogResult to None keeps the modal form open. okButton has no DialogResult
			// of its own, so it closes the form only through the values set here.
			if (string.IsNullOrEmpty(this.SystematicName)) {
				ValleLia.Application.MessageBox.ShowError("系統名が入力されていません。");
				this.DialogResult = DialogResult.None;

			} else if (this.isSpiralDuct == false) {
				// The comparison is ordinal and case-sensitive, so renaming A to a counts as a
				// change and goes on to the duplicate check.
				if (this.oldName == this.SystematicName) {
					// 変更がない場合
					this.DialogResult = System.Windows.Forms.DialogResult.Cancel;

				} else {
					foreach (string loopVariable in this.names) {
						valueString = loopVariable;
						// The key pairs the name with the dictionary key for numberingType. The
						// first match shows an error and returns without closing.
						if (valueString == YSystematics.CreateSystematicsKey(this.SystematicName, ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(this.numberingType))) {
							ValleLia.Application.MessageBox.ShowError("この系統名は既に使用されています。");
							this.DialogResult = DialogResult.None;
							return;
						}
					}

					this.DialogResult = DialogResult.OK;
				}

			} else {
				// An entry counts as unchanged only when both the name and the sub code equal the
				// old values.
				if (this.oldName == this.SystematicName && this.oldSubCode == this.SystematicSubCode) {
					// 変更がない場合
					this.DialogResult = System.Windows.Forms.DialogResult.Cancel;

				} else {
					foreach (string loopVariable in this.names) {
						valueString = loopVariable;
						// Spiral-duct keys pair the name with the sub code, so the same name with
						// a different sub code is accepted unless that exact pair already exists.
						if (valueString == YSystematics.CreateSystematicsKey(this.SystematicName, this.SystematicSubCode)) {
							ValleLia.Application.MessageBox.ShowError("この系統名は既に使用されています。");
							this.DialogResult = DialogResult.None;
							return;
						}
					}

					this.DialogResult = DialogResult.OK;
				}
			}
		}
	}
}
