using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Specialized;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using MessageBox = ValleLia.Application.MessageBox;
using CheckBox = System.Windows.Forms.CheckBox;
using StringCollection = System.Collections.Specialized.StringCollection;
#if V2017
using ValleLia.Forms.Drawing;
#elif V2018
#else
#endif

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 図面編集メニューのレイヤー設定のレイヤー状態登録ダイアログです。
	/// </summary>
	public class LayersSettingStateRegisterDialog : Form
	{
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxName;
		private System.Windows.Forms.GroupBox groupBoxState;
		private System.Windows.Forms.CheckBox checkBoxDisplay;
		private System.Windows.Forms.GroupBox groupBoxDesign;
		private System.Windows.Forms.CheckBox checkBoxPrint;
		private System.Windows.Forms.CheckBox checkBoxDesign;
		private System.Windows.Forms.CheckBox checkBoxSearch;
		private System.Windows.Forms.CheckBox checkBoxPaint;
		private System.Windows.Forms.CheckBox checkBoxExternal;
		private System.Windows.Forms.CheckBox checkBoxFile;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// デザインは配置状態を使用する。
		/// </summary>
		public bool UnEnabledDesignSetting = false;

		/// <summary>
		/// まだ登録されていない状態
		/// </summary>
		public bool IsNew = false;

		/// <summary>
		/// 登録日時を保存・再現するためのメンバ変数
		/// </summary>
		private string registerDate = null;

		/// <summary>
		/// 登録済の名前
		/// </summary>
		private StringCollection usedNameList = null;
		public LayersSettingStateRegisterDialog()
		{
			bool initialized = false;
			try
			{
				InitializeComponent();

				// 初期化子のデフォルトフォント設定ができていないのでDPI対応したデフォルトフォント設定
				DpiHelper.SetupDefaultFont(this);

				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					Dispose(true);
				}
			}
		}

		// このフォームで使用しているリソースの後処理をすべて行う
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}

			GC.KeepAlive(this);
		}
		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayersSettingStateRegisterDialog));
			this.textBoxName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBoxState = new System.Windows.Forms.GroupBox();
			this.checkBoxPaint = new System.Windows.Forms.CheckBox();
			this.checkBoxPrint = new System.Windows.Forms.CheckBox();
			this.checkBoxSearch = new System.Windows.Forms.CheckBox();
			this.checkBoxDisplay = new System.Windows.Forms.CheckBox();
			this.groupBoxDesign = new System.Windows.Forms.GroupBox();
			this.checkBoxDesign = new System.Windows.Forms.CheckBox();
			this.checkBoxExternal = new System.Windows.Forms.CheckBox();
			this.checkBoxFile = new System.Windows.Forms.CheckBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.groupBoxState.SuspendLayout();
			this.groupBoxDesign.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.TextChanged += new System.EventHandler(this.TextBoxName_TextChanged);
			// 
			// groupBoxState
			// 
			resources.ApplyResources(this.groupBoxState, "groupBoxState");
			this.groupBoxState.Controls.Add(this.checkBoxPaint);
			this.groupBoxState.Controls.Add(this.checkBoxPrint);
			this.groupBoxState.Controls.Add(this.checkBoxSearch);
			this.groupBoxState.Controls.Add(this.checkBoxDisplay);
			this.groupBoxState.Name = "groupBoxState";
			this.groupBoxState.TabStop = false;
			// 
			// checkBoxPaint
			// 
			resources.ApplyResources(this.checkBoxPaint, "checkBoxPaint");
			this.checkBoxPaint.Name = "checkBoxPaint";
			this.checkBoxPaint.UseVisualStyleBackColor = true;
			// 
			// checkBoxPrint
			// 
			resources.ApplyResources(this.checkBoxPrint, "checkBoxPrint");
			this.checkBoxPrint.Name = "checkBoxPrint";
			this.checkBoxPrint.UseVisualStyleBackColor = true;
			// 
			// checkBoxSearch
			// 
			resources.ApplyResources(this.checkBoxSearch, "checkBoxSearch");
			this.checkBoxSearch.Name = "checkBoxSearch";
			this.checkBoxSearch.UseVisualStyleBackColor = true;
			// 
			// checkBoxDisplay
			// 
			resources.ApplyResources(this.checkBoxDisplay, "checkBoxDisplay");
			this.checkBoxDisplay.Name = "checkBoxDisplay";
			this.checkBoxDisplay.UseVisualStyleBackColor = true;
			// 
			// groupBoxDesign
			// 
			resources.ApplyResources(this.groupBoxDesign, "groupBoxDesign");
			this.groupBoxDesign.Controls.Add(this.checkBoxDesign);
			this.groupBoxDesign.Name = "groupBoxDesign";
			this.groupBoxDesign.TabStop = false;
			// 
			// checkBoxDesign
			// 
			resources.ApplyResources(this.checkBoxDesign, "checkBoxDesign");
			this.checkBoxDesign.Name = "checkBoxDesign";
			this.checkBoxDesign.UseVisualStyleBackColor = true;
			// 
			// checkBoxExternal
			// 
			resources.ApplyResources(this.checkBoxExternal, "checkBoxExternal");
			this.checkBoxExternal.Name = "checkBoxExternal";
			this.checkBoxExternal.UseVisualStyleBackColor = true;
			// 
			// checkBoxFile
			// 
			resources.ApplyResources(this.checkBoxFile, "checkBoxFile");
			this.checkBoxFile.Name = "checkBoxFile";
			this.checkBoxFile.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "LayersSettingStateRegisterDialog";
			// 
			// LayersSettingStateRegisterDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.checkBoxFile);
			this.Controls.Add(this.checkBoxExternal);
			this.Controls.Add(this.groupBoxDesign);
			this.Controls.Add(this.groupBoxState);
			this.Controls.Add(this.textBoxName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LayersSettingStateRegisterDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBoxState.ResumeLayout(false);
			this.groupBoxState.PerformLayout();
			this.groupBoxDesign.ResumeLayout(false);
			this.groupBoxDesign.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		
		/// <summary>
		/// 登録済の名前
		/// </summary>
		public StringCollection UsedNameList
		{
			get
			{
				return usedNameList;
			}
			set
			{
				usedNameList = value;
			}
		}

		protected override void OnShown(EventArgs e)
		{
			if (IsNew)
			{
				AcquireParameters();

				if (string.IsNullOrEmpty(registerDate))
				{
					Text = "レイヤー状態の新規登録";
				}
				else
				{
					Text = "レイヤー状態の上書き登録";
				}
			}
			else
			{
				Text = "レイヤー状態の編集";
			}

			if (UnEnabledDesignSetting)
			{
				checkBoxDesign.Checked = false;
				this.groupBoxDesign.Enabled = false;
			}

			this.textBoxName.Focus();
			GC.KeepAlive(this);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (DialogResult == DialogResult.OK)
			{
				DateTime n = DateTime.Now;

				registerDate = n.ToString("yyyy年MM月dd日 HH時mm分");

				if (string.IsNullOrEmpty(this.textBoxName.Text))
				{
					MessageBox.ShowError("名前が設定されていません。");
					e.Cancel = true;
					GC.KeepAlive(this);
				}
				else if (this.usedNameList != null && this.usedNameList.Contains(this.textBoxName.Text))
				{
					MessageBox.ShowError("入力された名前は既に存在します。");
					e.Cancel = true;
					GC.KeepAlive(this);
				}
				else if (!this.checkBoxDisplay.Checked && !this.checkBoxSearch.Checked && !this.checkBoxPrint.Checked && !this.checkBoxPaint.Checked && !this.checkBoxDesign.Checked)
				{
					MessageBox.ShowError("状態が設定されていません。");
					e.Cancel = true;
					GC.KeepAlive(this);
				}
				else
				{
					if (IsNew)
					{
						UpdateParameters();
					}
				}
			}
		}

		/// <summary>
		/// ユーザ入力パラメータの取得
		/// </summary>
		private void AcquireParameters()
		{
			const string base1 = "Cmd.Drawing.LayersSettingStateRegisterDialog.";
			string parameterID = base1 + "Display";
			this.checkBoxDisplay.Checked = Parameters.GetBoolean(parameterID, true);

			parameterID =  base1 + "Search";
			this.checkBoxSearch.Checked = Parameters.GetBoolean(parameterID, true);

			parameterID =  base1 + "Print";
			this.checkBoxPrint.Checked = Parameters.GetBoolean(parameterID, true);

			parameterID =  base1 + "Paint";
			this.checkBoxPaint.Checked = Parameters.GetBoolean(parameterID, true);

			if (!this.UnEnabledDesignSetting)
			{
				parameterID =  base1 + "Design";
				this.checkBoxDesign.Checked = Parameters.GetBoolean(parameterID, true);
			}

			parameterID =  base1 + "External";
			this.checkBoxExternal.Checked = Parameters.GetBoolean(parameterID, true);

			parameterID =  base1 + "File";
			this.checkBoxFile.Checked = Parameters.GetBoolean(parameterID, true);

			GC.KeepAlive(this);
		}

		private void UpdateParameters()
		{
			const string base1 = "Cmd.Drawing.LayersSettingStateRegisterDialog.";
			string parameterID = base1 + "Display";
			Parameters.set_Boolean(parameterID, this.checkBoxDisplay.Checked);

			parameterID =  base1 + "Search";
			Parameters.set_Boolean(parameterID, this.checkBoxSearch.Checked);

			parameterID =  base1 + "Print";
			Parameters.set_Boolean(parameterID, this.checkBoxPrint.Checked);

			parameterID =  base1 + "Paint";
			Parameters.set_Boolean(parameterID, this.checkBoxPaint.Checked);

			if (!this.UnEnabledDesignSetting)
			{
				parameterID =  base1 + "Design";
				Parameters.set_Boolean(parameterID, this.checkBoxDesign.Checked);
			}

			parameterID =  base1 + "External";
			Parameters.set_Boolean(parameterID, this.checkBoxExternal.Checked);

			parameterID =  base1 + "File";
			Parameters.set_Boolean(parameterID, this.checkBoxFile.Checked);

			GC.KeepAlive(this);
		}

		private void ControlCheckBox(CheckBox box, bool state)
		{
			box.Checked = state;
			box.Enabled = state;
			GC.KeepAlive(this);
		}

		public void SetName(LayerStateMask mask)
		{
			this.textBoxName.Text = mask.Name;
			this.registerDate = mask.RegisterDate;
		}

		public void SetStateMask(LayerStateMask mask)
		{
			this.textBoxName.Text = mask.Name;
			this.registerDate = mask.RegisterDate;
			ControlCheckBox(this.checkBoxDisplay, mask.Display);
			ControlCheckBox(this.checkBoxSearch, mask.Search);
			ControlCheckBox(this.checkBoxPrint, mask.Print);
			ControlCheckBox(this.checkBoxPaint, mask.Paint);
			ControlCheckBox(this.checkBoxDesign, mask.Design);
			ControlCheckBox(this.checkBoxExternal, mask.ContainExternal);
			ControlCheckBox(this.checkBoxFile, mask.ContainFile);
		}

		public LayerStateMask GetStateMask()
		{
			LayerStateMask result = new LayerStateMask();
			result.Name = this.textBoxName.Text;
			result.RegisterDate = this.registerDate;
			result.Display = this.checkBoxDisplay.Checked;
			result.Search = this.checkBoxSearch.Checked;
			result.Print = this.checkBoxPrint.Checked;
			result.Paint = this.checkBoxPaint.Checked;
			result.Design = this.checkBoxDesign.Checked;
			result.ContainExternal = this.checkBoxExternal.Checked;
			result.ContainFile = this.checkBoxFile.Checked;
			GC.KeepAlive(this);
			return result;
		}

		public void SetDefaultName(string defaultName)
		{
			if (string.IsNullOrEmpty(defaultName))
			{
				defaultName = "状態";
			}

			string result = defaultName;
			if (this.UsedNameList != null)
			{
				int i = 2;
				if (this.UsedNameList.Contains(defaultName))
				{
					while (true)
					{
						result = string.Format(defaultName + "({0})", i++);
						if (!this.UsedNameList.Contains(result))
						{
							break;
						}
					}
				}
			}

			this.textBoxName.Text = result;
			GC.KeepAlive(this);
		}

		private void TextBoxName_TextChanged(object sender, EventArgs e)
		{
			this.buttonOK.Enabled = !string.IsNullOrEmpty(this.textBoxName.Text);
			GC.KeepAlive(this);
		}
	}
}
