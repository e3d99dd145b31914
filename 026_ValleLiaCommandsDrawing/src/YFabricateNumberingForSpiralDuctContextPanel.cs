/*
 * Keeps this compact numbering panel in step with two other panels: the method panel, which holds
 * the point-selection mode, and the setting panel, which holds the systematic name, sub code,
 * number and the overwrite, overlap and divide-point flags. The constructor loads everything
 * through InitParam while bStarted is false, so the change events those assignments raise are
 * ignored. After that, each handler writes the edited control back into a panel and reads back
 * whatever that panel derives from it. The plus and minus buttons do no arithmetic here; they call
 * the setting panel's own click handlers and then show its result. Either panel may be null, and
 * handlers that need a missing panel skip their writes.
 */
using System;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
	/// -------------------------------------------------------------------------------
	///  <summary>
	///    YFabricateNumberingForSpiralDuctContextPanel で使用する汎用関数郡を格納するクラスです。
	///  </summary>
	/// -------------------------------------------------------------------------------
	public partial class YFabricateNumberingForSpiralDuctContextPanel : UserControl
	{
		///  <summary>
		///    使用するコンポーネント
		///  </summary>
		private CheckBox checkBoxOverWrite;
		private FlatButton buttonPlus;
		private RadioButton radioButtonAll;
		private CheckBox checkBoxOverlap;
		private ValueBox valueBoxSystematicName;
		private RadioButton radioButtonArea;
		private RadioButton radioButtonOne;
		private FlatButton buttonMinus;
		private CheckBox checkBoxSelectDividePoint;
		private ValueBox valueBoxSubCode;
		private FlatButton buttonNumberMinus;
		private FlatButton buttonNumberPlus;
		private FlatButton buttonSubCodeMinus;
		private FlatButton buttonSubCodePlus;
		private ValueBox valueBoxNumber;
		private System.ComponentModel.Container components;



		/// <summary>
		/// Source and target of the selection mode. It is read in InitParam and written on each
		/// radio change. May be null.
		/// </summary>
		private YFabricateNumberingSpiralDuctPanel methodPanel;
		/// <summary>
		/// Owns the numbering values. Every handler pushes into it and reads dependent values back,
		/// so the value boxes show what this panel reports. May be null.
		/// </summary>
		private YFabricateNumberingSpiralDuctSettingPanel settingPanel;



		/// <summary>
		/// False until InitParam finishes. Every event handler tests it first, so the control
		/// assignments made during construction are not echoed back into the panels. InitParam sets
		/// it to true even when settingPanel is null.
		/// </summary>
		private bool bStarted;



		/// -------------------------------------------------------------------------------
		///  <summary>
		///    コンストラクタです。
		///  </summary>
		/// 
		///  <param name="methodPanel">
		///    配管継ぎ手指定パネル
		///  </param>
		///  <param name="settingPanel">
		///    配管継ぎ手設定パネル
		///  </param>
		/// -------------------------------------------------------------------------------
		public YFabricateNumberingForSpiralDuctContextPanel(
			YFabricateNumberingSpiralDuctPanel methodPanel,
			YFabricateNumberingSpiralDuctSettingPanel settingPanel)
		{
			// Stays false unless every step below completes. If InitializeComponent, the font
			// setup or InitParam throws, the finally block disposes the half-built control before
			// the exception leaves the constructor.
			bool bAllowDispose = false;
			try {
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				this.bStarted = false;

				// Both panels must be stored before InitParam, which reads them.
				this.methodPanel = methodPanel;
				this.settingPanel = settingPanel;

				//  パラメータを初期化します。
				this.InitParam();

				bAllowDispose = true;
			} finally {
				if (!bAllowDispose) {
					Dispose(true);
				}
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    取得/設定する折れ点取得方法を取得/設定します。
		///  </summary>
		/// 
		///  <param name="value">
		///    取得/設定する折れ点取得方法を指定します。このパラメータは、
		///    0: 個別指定
		///    1: 範囲指定
		///    2: 全て指定
		///    にすることができます。
		///  </param>
		/// -------------------------------------------------------------------------------
		private int RadioNo {
			get {
				// Area is checked before All, and everything else falls back to 0. So 0 is
				// returned both when the One button is checked and when no button in the group is
				// checked.
				if (this.radioButtonArea.Checked) {
					System.GC.KeepAlive(this);
					return 1;
				} else if (this.radioButtonAll.Checked) {
					System.GC.KeepAlive(this);
					return 2;
				} else {
					return 0;
				}
			}
			set {
				// Any value other than 1 or 2, for example -1 or 3, checks the One button, so the
				// getter then returns 0.
				switch (value) {
					case 0:
						this.radioButtonOne.Checked = true;
						break;
					case 1:
						this.radioButtonArea.Checked = true;
						break;
					case 2:
						this.radioButtonAll.Checked = true;
						break;
					default:
						this.radioButtonOne.Checked = true;
						break;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    パラメータを初期化します。
		///  </summary>
		/// -------------------------------------------------------------------------------
		private void InitParam()
		{
			YSystematic systematic;
			StringCollection systematics;

			if (this.methodPanel != null) {
				// The mode is copied first so that the RadioNo != 0 test at the end sees the
				// method panel's mode. The radio events this raises are ignored because bStarted
				// is still false.
				this.RadioNo = this.methodPanel.RadioNo;
			}
			if (this.settingPanel != null) {
				// The drop-down is rebuilt from scratch. systematics records the names already
				// added, so two dictionary entries whose Name is A produce a single item A.
				this.valueBoxSystematicName.Items.Clear();
				systematics = new StringCollection();
				foreach (YSystematic loopVariable in this.settingPanel.SystematicsData.SystematicsDic.Values) {
					systematic = loopVariable;
					if (!systematics.Contains(systematic.Name)) {
						this.valueBoxSystematicName.Items.Add(systematic.Name);
						systematics.Add(systematic.Name);
					}
				}
				this.valueBoxSystematicName.Value = this.settingPanel.SystematicName;
				this.valueBoxSubCode.Value = this.settingPanel.SystematicSubCode;
				Int16 systematicNumber = this.settingPanel.SystematicNumber;
				// The Int16 number is shown as text because the box's Value is assigned strings
				// throughout.
				this.valueBoxNumber.Value = systematicNumber.ToString();

				this.checkBoxOverWrite.Checked = this.settingPanel.OverWrite;
				this.checkBoxOverlap.Checked = this.settingPanel.Overlap;

				if (this.methodPanel != null) {
					// The method panel's mode is saved, forced to 0 while the checkbox is
					// assigned, and then restored, so the method panel is in individual mode
					// during that assignment. This panel's own RadioNo is not touched.
					int radioNo = this.methodPanel.RadioNo;
					this.methodPanel.RadioNo = 0;
					this.checkBoxSelectDividePoint.Checked = this.settingPanel.SelectDividePoint;
					this.methodPanel.RadioNo = radioNo;
				} else {
					this.checkBoxSelectDividePoint.Checked = this.settingPanel.SelectDividePoint;
				}

				// Divide-point selection stays enabled only in individual mode, the same rule
				// applied on each later radio change.
				if (this.RadioNo != 0) {
					this.checkBoxSelectDividePoint.Enabled = false;
				}
			}
			// Set last so that no handler acts on the values loaded above.
			this.bStarted = true;
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    折れ点取得方法の状態が変更されたときは、折れ点取得方法を取得し、
		///    配管継ぎ手指定パネルに反映させます。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータは表示されません。? パラメータは、イベントに関連付けられたすべての状態情報です
		///  </param>
		/// -------------------------------------------------------------------------------
		private void RadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// WinForms raises CheckedChanged for the button being cleared as well as for the one
			// being checked, so this can run twice per switch. Each run reads the live RadioNo.
			if (this.bStarted) {
				// Both panels are required here: the mode goes to the method panel and, in
				// individual mode, the checkbox state comes back from the setting panel.
				if ((this.methodPanel != null) & (this.settingPanel != null)) {
					this.methodPanel.RadioNo = this.RadioNo;
					if (this.RadioNo != 0) {
						this.checkBoxSelectDividePoint.Enabled = false;
					} else {
						this.checkBoxSelectDividePoint.Enabled = true;
						// Re-enabling restores the stored divide-point flag rather than keeping
						// whatever the checkbox last showed.
						this.checkBoxSelectDividePoint.Checked = this.settingPanel.SelectDividePoint;
					}
				}
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    配管継ぎ手の値が変更されたときは、配管継ぎ手を取得し、
		///    配管継ぎ手設定パネルに反映させます。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータは表示されません。? パラメータは、イベントに関連付けられたすべての状態情報です
		///  </param>
		/// -------------------------------------------------------------------------------
		private void ValueBoxSystematicName_ValueChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					// A new name can change the sub code and number the setting panel reports, so
					// both are read back after the write.
					this.settingPanel.SystematicName = this.valueBoxSystematicName.Value;
					this.valueBoxSubCode.Value = this.settingPanel.SystematicSubCode;
					Int16 systematicNumber = this.settingPanel.SystematicNumber;
					this.valueBoxNumber.Value = systematicNumber.ToString();
				}
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    配管ほうの値が変更されたときは、配管方取得し、
		///    配管継ぎ手設定パネルに反映させます。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータは表示されません。? パラメータは、イベントに関連付けられたすべての状態情報です
		///  </param>
		/// -------------------------------------------------------------------------------
		private void ValueBoxSubCode_ValueChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					// A new sub code can change the number, so it is read back. The name is left
					// as is.
					this.settingPanel.SystematicSubCode = this.valueBoxSubCode.Value;
					Int16 systematicNumber = this.settingPanel.SystematicNumber;
					this.valueBoxNumber.Value = systematicNumber.ToString();
				}
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    ＋ボタンの値が変更されたときは、配管継ぎ手を取得し、
		///    配管継ぎ手設定パネルに反映させます。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータは表示されません。? パラメータは、イベントに関連付けられたすべての状態情報です
		///  </param>
		/// -------------------------------------------------------------------------------
		private void ButtonPlus_Click(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					// The setting panel's handler is called with a null sender and null args and
					// does the stepping itself. Only the name it ends with is copied back.
					this.settingPanel.ButtonPlus_Click(null, null);
					this.valueBoxSystematicName.Value = this.settingPanel.SystematicName;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    －ボタンの値が変更されたときは、配管継ぎ手を取得し、
		///    配管継ぎ手設定パネルに反映させます。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータは表示されません。? パラメータは、イベントに関連付けられたすべての状態情報です
		///  </param>
		/// -------------------------------------------------------------------------------
		private void ButtonMinus_Click(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					this.settingPanel.ButtonMinus_Click(null, null);
					this.valueBoxSystematicName.Value = this.settingPanel.SystematicName;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    ＋ボタンの値が変更されたときは、配管継ぎ手を取得し、
		///    配管継ぎ手設定パネルに反映させます。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータは表示されません。? パラメータは、イベントに関連付けられたすべての状態情報です
		///  </param>
		/// -------------------------------------------------------------------------------
		private void ButtonSubCodePlus_Click(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					// Same delegation for the sub code; only the resulting sub code is shown
					// again.
					this.settingPanel.ButtonSubCodePlus_Click(null, null);
					this.valueBoxSubCode.Value = this.settingPanel.SystematicSubCode;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    －ボタンの値が変更されたときは、配管継ぎ手を取得し、
		///    配管継ぎ手設定パネルに反映させます。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータは表示されません。? パラメータは、イベントに関連付けられたすべての状態情報です
		///  </param>
		/// -------------------------------------------------------------------------------
		private void ButtonSubCodeMinus_Click(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					this.settingPanel.ButtonSubCodeMinus_Click(null, null);
					this.valueBoxSubCode.Value = this.settingPanel.SystematicSubCode;
				}
				System.GC.KeepAlive(this);
			}
		}

		private void ValueBoxNumber_ValueEditEnd(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					int systematicNumber = StringConvert.ToInt32(this.valueBoxNumber.Value);
					// The typed value is clamped to the up-down range before it is stored. With
					// minimum 1 and maximum 50, 75 becomes 50 and 0 becomes 1. The maximum is
					// enforced only when it lies above the minimum, and nothing is clamped when
					// both bounds are equal.
					if (this.valueBoxNumber.UpDownMinimum < this.valueBoxNumber.UpDownMaximum && systematicNumber > this.valueBoxNumber.UpDownMaximum) {
						int upDownMaximum = this.valueBoxNumber.UpDownMaximum;
						this.valueBoxNumber.Value = upDownMaximum.ToString();
					} else if (this.valueBoxNumber.UpDownMinimum != this.valueBoxNumber.UpDownMaximum && systematicNumber < this.valueBoxNumber.UpDownMinimum) {
						int upDownMinimum = this.valueBoxNumber.UpDownMinimum;
						this.valueBoxNumber.Value = upDownMinimum.ToString();
					}
					// The possibly clamped text is parsed again, so the setting panel receives the
					// number the box now shows.
					this.settingPanel.SystematicNumber = StringConvert.ToInt16(this.valueBoxNumber.Value);
				}
				System.GC.KeepAlive(this);
			}
		}

		private void ButtonNumberPlus_Click(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					// The setting panel does the stepping; the box only shows the resulting Int16.
					this.settingPanel.ButtonNumberPlus_Click(null, null);
					Int16 systematicNumber = this.settingPanel.SystematicNumber;
					this.valueBoxNumber.Value = systematicNumber.ToString();
				}
				System.GC.KeepAlive(this);
			}
		}

		private void ButtonNumberMinus_Click(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					this.settingPanel.ButtonNumberMinus_Click(null, null);
					Int16 systematicNumber = this.settingPanel.SystematicNumber;
					this.valueBoxNumber.Value = systematicNumber.ToString();
				}
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    chk上書が変更されたたときの処理です。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータパラメータが指定されていない場合
		///  </param>
		/// -------------------------------------------------------------------------------
		private void CheckBoxOverWrite_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					// The overwrite, overlap and divide-point flags are written straight through,
					// with no value read back.
					this.settingPanel.OverWrite = this.checkBoxOverWrite.Checked;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    分割点選択が変更されたときの処理です。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータパラメータが指定されていない場合
		///  </param>
		/// -------------------------------------------------------------------------------
		private void CheckBoxSelectDividePoint_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					// The reload in RadioButton_CheckedChanged also lands here when it changes the
					// checkbox, writing back the value it has just read.
					this.settingPanel.SelectDividePoint = this.checkBoxSelectDividePoint.Checked;
				}
				System.GC.KeepAlive(this);
			}
		}

		/// -------------------------------------------------------------------------------
		///  <summary>
		///    oOverlapが変更されたたときの処理です。
		///  </summary>
		/// 
		///  <param name="sender">
		///    イベント発生元オブジェクトを指定します。
		///  </param>
		///  <param name="e">
		///    e パラメータパラメータが指定されていない場合
		///  </param>
		/// -------------------------------------------------------------------------------
		private void CheckBoxOverlap_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.bStarted) {
				if (this.settingPanel != null) {
					this.settingPanel.Overlap = this.checkBoxOverlap.Checked;
				}
				System.GC.KeepAlive(this);
			}
		}
	}
}
