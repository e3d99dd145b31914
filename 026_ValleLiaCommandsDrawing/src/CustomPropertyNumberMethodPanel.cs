/*
 * Holds how custom-property numbers are assigned: how elements are picked (one by one, by range or
 * by system), plus three switches for same number, advance on enter and renumbering elements that
 * already have numbers. Values load from Parameters in the constructor, and each change saves them
 * all and raises a matching event. A second instance can act as a copy through InitContextPanel.
 * The copy then forwards each change to the first panel's setters, whose own handlers save the
 * values and raise the events, so saving and events happen on the first panel.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// カスタムプロパティの連番の方法パネル: 選び方 (一つずつ/範囲/系統) と、
	/// 同じ番号を付ける、確定で番号を上げる、番号のある要素も更新する、の指定。指定は Parameters に残す。
	/// </summary>
	public class CustomPropertyNumberMethodPanel : UserControl, ICommandChildPanel
	{
		private const string KEY = "CmdPanel.Drawing.CustomPropertyNumberMethodPanel.";

		private System.Windows.Forms.RadioButton radioButtonSingle;
		private System.Windows.Forms.RadioButton radioButtonRange;
		private System.Windows.Forms.RadioButton radioButtonSystem;
		private System.Windows.Forms.CheckBox checkBoxSameNumber;
		private System.Windows.Forms.CheckBox checkBoxEnterUpNumber;
		private System.Windows.Forms.CheckBox checkBoxUpdateNumber;
		private System.ComponentModel.Container components = null;
		/// <summary>Parameters を読んでいるあいだは書き戻さない</summary>
		private bool loading;

		/// <summary>
		/// 設定されているとき (コンテキストの写し)、変更はこのパネルに書き戻され、イベントは起きない
		/// </summary>
		private CustomPropertyNumberMethodPanel contextRibbon;

		/// <summary>選び方が変わった</summary>
		public event EventHandler CheckedChangedSelectionMethod;
		/// <summary>同じ番号を付けるが変わった</summary>
		public event EventHandler CheckedChangedSameNumber;
		/// <summary>確定で番号を上げるが変わった</summary>
		public event EventHandler CheckedChangedEnterUpNumber;
		/// <summary>番号のある要素も更新するが変わった</summary>
		public event EventHandler CheckedChangedUpdateNumber;

		/// <summary>
		/// 要素の選び方
		/// </summary>
		public enum SelectMethodType
		{
			Single,		// 一つずつ
			Range,		// 範囲 (始めと終わり)
			System,		// 系統
		}

		public CustomPropertyNumberMethodPanel()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "方法";
			// Loading runs once here so the controls show the saved choice. Nothing can have
			// subscribed yet, so events raised during loading reach no one.
			AcquireParameters();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.radioButtonRange = new System.Windows.Forms.RadioButton();
			this.radioButtonSystem = new System.Windows.Forms.RadioButton();
			this.checkBoxSameNumber = new System.Windows.Forms.CheckBox();
			this.checkBoxEnterUpNumber = new System.Windows.Forms.CheckBox();
			this.checkBoxUpdateNumber = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			SetupButton(this.radioButtonSingle, "radioButtonSingle", "一つずつ", 6);
			SetupButton(this.radioButtonRange, "radioButtonRange", "範囲", 28);
			SetupButton(this.radioButtonSystem, "radioButtonSystem", "系統", 50);
			SetupButton(this.checkBoxSameNumber, "checkBoxSameNumber", "同じ番号を付ける", 78);
			SetupButton(this.checkBoxEnterUpNumber, "checkBoxEnterUpNumber", "確定で番号を上げる", 100);
			SetupButton(this.checkBoxUpdateNumber, "checkBoxUpdateNumber", "番号のある要素も更新する", 122);
			this.radioButtonSingle.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
			this.radioButtonRange.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
			this.radioButtonSystem.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);
			this.checkBoxSameNumber.CheckedChanged += new EventHandler(this.checkBoxSameNumber_CheckedChanged);
			this.checkBoxEnterUpNumber.CheckedChanged += new EventHandler(this.checkBoxEnterUpNumber_CheckedChanged);
			this.checkBoxUpdateNumber.CheckedChanged += new EventHandler(this.checkBoxUpdateNumber_CheckedChanged);
			// 
			// CustomPropertyNumberMethodPanel
			// 
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Name = "CustomPropertyNumberMethodPanel";
			this.Size = new System.Drawing.Size(200, 146);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Serves both radio buttons and check boxes through ButtonBase. y is the fixed top of each
		/// control, set in steps of 22 with a wider gap before the check boxes.
		/// </summary>
		private void SetupButton(ButtonBase button, string name, string text, int y)
		{
			button.AutoSize = true;
			button.Location = new System.Drawing.Point(8, y);
			button.Name = name;
			button.Text = text;
			button.UseVisualStyleBackColor = true;
			this.Controls.Add(button);
		}

		/// <summary>
		/// 要素の選び方
		/// </summary>
		public SelectMethodType SelectMethod
		{
			get
			{
				// Checks Range before System and falls back to Single, so when no button is
				// checked, as before loading, Single is reported.
				if (radioButtonRange.Checked) return SelectMethodType.Range;
				else if (radioButtonSystem.Checked) return SelectMethodType.System;
				else return SelectMethodType.Single;
			}
			set
			{
				// Checking one radio button clears the others in the same container. The cleared
				// buttons also call the handler, but only the newly checked one passes its Checked
				// test.
				radioButtonSingle.Checked = value == SelectMethodType.Single;
				radioButtonRange.Checked = value == SelectMethodType.Range;
				radioButtonSystem.Checked = value == SelectMethodType.System;
			}
		}

		/// <summary>選んだ要素すべてに同じ番号を付ける場合に true</summary>
		public bool IsSameNumber
		{
			get { return checkBoxSameNumber.Checked; }
			set { checkBoxSameNumber.Checked = value; }
		}

		/// <summary>確定のたびに番号を上げる場合に true</summary>
		public bool IsEnterUpNumber
		{
			get { return checkBoxEnterUpNumber.Checked; }
			set { checkBoxEnterUpNumber.Checked = value; }
		}

		/// <summary>すでに番号のある要素の番号も付け直す場合に true</summary>
		public bool IsUpdateNumber
		{
			get { return checkBoxUpdateNumber.Checked; }
			set { checkBoxUpdateNumber.Checked = value; }
		}

		/// <summary>
		/// パラメータの取得
		/// </summary>
		public virtual void AcquireParameters()
		{
			// loading makes the change handlers skip UpdateParameters, so a half-loaded set is not
			// saved over the stored one; the events themselves still fire.
			loading = true;
			var parameters = ValleLia.Application.Parameters;
			this.SelectMethod = parameters.GetEnum<SelectMethodType>(KEY + "SelectMethod", SelectMethodType.Single);
			this.IsSameNumber = parameters.GetBoolean(KEY + "SameNumber", false);
			this.IsEnterUpNumber = parameters.GetBoolean(KEY + "EnterUpNumber", true);
			this.IsUpdateNumber = parameters.GetBoolean(KEY + "UpdateNumber", true);
			loading = false;
		}

		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			var parameters = ValleLia.Application.Parameters;
			// Every call writes all four values, whichever control changed.
			parameters.SetValue<SelectMethodType>(KEY + "SelectMethod", this.SelectMethod);
			parameters.set_Boolean(KEY + "SameNumber", this.IsSameNumber);
			parameters.set_Boolean(KEY + "EnterUpNumber", this.IsEnterUpNumber);
			parameters.set_Boolean(KEY + "UpdateNumber", this.IsUpdateNumber);
		}

		/// <summary>
		/// コンテキストの写しを作る: 指定を写し、以後の変更は control に書き戻す
		/// </summary>
		public void InitContextPanel(CustomPropertyNumberMethodPanel control)
		{
			this.SelectMethod = control.SelectMethod;
			this.IsSameNumber = control.IsSameNumber;
			this.IsEnterUpNumber = control.IsEnterUpNumber;
			this.IsUpdateNumber = control.IsUpdateNumber;
			// The link is set after copying so that the copying itself is not pushed back to
			// control.
			this.contextRibbon = control;
		}

		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Switching buttons raises CheckedChanged on both the old and the new button; only the
			// newly checked one goes on.
			if (!((System.Windows.Forms.RadioButton)sender).Checked)
			{
				return;
			}
			if (contextRibbon != null)
			{
				// Setting the property on control fires that panel's handler only if the value
				// changed, and that handler saves the values and raises the event there.
				contextRibbon.SelectMethod = this.SelectMethod;
			}
			else
			{
				if (!loading)
				{
					UpdateParameters();
				}
				CheckedChangedSelectionMethod?.Invoke(this, e);
			}
		}

		private void checkBoxSameNumber_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.IsSameNumber = this.IsSameNumber;
			}
			else
			{
				if (!loading)
				{
					UpdateParameters();
				}
				CheckedChangedSameNumber?.Invoke(this, e);
			}
		}

		private void checkBoxEnterUpNumber_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.IsEnterUpNumber = this.IsEnterUpNumber;
			}
			else
			{
				if (!loading)
				{
					UpdateParameters();
				}
				CheckedChangedEnterUpNumber?.Invoke(this, e);
			}
		}

		private void checkBoxUpdateNumber_CheckedChanged(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				contextRibbon.IsUpdateNumber = this.IsUpdateNumber;
			}
			else
			{
				if (!loading)
				{
					UpdateParameters();
				}
				CheckedChangedUpdateNumber?.Invoke(this, e);
			}
		}
	}
}
