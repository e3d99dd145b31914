/*
 * A modal WinForms dialog for entering or editing a hyperlink's display name, its address, and a
 * path mode: absolute (0), relative (1) or other (2). The constructor loads the given values with
 * skipEvent set, so the change handlers don't flag them as edits. After that, the text and
 * radio-button handlers set per-field changed flags, which the caller reads once the dialog is
 * closed. Editing the path turns the absolute/relative choice on or off, depending on whether the
 * address parses as a relative address. On OK, FormClosing validates the input and can cancel the
 * close; FormClosed then saves the relative choice as the next default in addition mode.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;

namespace ValleLia.Commands.Common
{
	public partial class HyperLinkEditDialog : Form
	{
		private Container components = null;
		/// <summary>
		/// Names in usingNames block OK outright; names in usingNamesOne only raise a yes/no
		/// warning. Both collections are read in FormClosing when OK is pressed.
		/// </summary>
		private StringCollection usingNames;
		private StringCollection usingNamesOne;
		private bool additionMode = false;
		private bool skipEvent = false;
		private bool nameChanged = false;
		private bool pathChanged = false;
		private bool relativePathChanged = false;
		
		public HyperLinkEditDialog(bool additionMode, string name, string path, int relativePath, StringCollection usingNames, StringCollection usingNamesOne)
		{
			try
			{
				InitializeComponent();

				this.MinimumSize = this.Size;
				this.MaximumSize = new System.Drawing.Size(DpiHelper.ToDevice(1280), this.Height);
				DpiHelper.SetupDefaultFont(this);

				// Setting Path fires PathTextBox_TextChanged, which resets RelativePath to 0 for a
				// non-relative address. RelativePath is therefore assigned after Path, so the
				// caller's value is not overwritten by that reset.
				skipEvent = true;
				Name = name;
				Path = path;
				RelativePath = relativePath;
				this.usingNames = usingNames;
				this.usingNamesOne = usingNamesOne;
				skipEvent = false;

				// In addition mode every field counts as changed, and the stored default replaces
				// the relativePath argument.
				if(additionMode == true)
				{
					this.additionMode = true;
					nameChanged = true;
					pathChanged = true;
					relativePathChanged = true;

					Text = "ハイパーリンクの追加";
					
					// A stored true maps to 1 (relative); false or a missing value maps to 0
					// (absolute).
					int relativeIndex = Parameters.GetBoolean("Cmd.Common.HyperLinkEditDialog.RelativePath", false) == true ? 1 : 0;
					RelativePath = relativeIndex;
				}

				GC.KeepAlive(this);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(global::ValleLia.Commands.Common.HyperLinkEditDialog));
			this.relativeRadioButton = new System.Windows.Forms.RadioButton();
			this.absoluteRadioButton = new System.Windows.Forms.RadioButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.pathTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.browseButton = new ValleLia.Forms.Controls.FlatButton();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.otherRadioButton = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			//
			// relativeRadioButton
			//
			resources.ApplyResources(this.relativeRadioButton, "relativeRadioButton");
			this.relativeRadioButton.Name = "relativeRadioButton";
			this.relativeRadioButton.TabStop = true;
			this.relativeRadioButton.UseVisualStyleBackColor = true;
			this.relativeRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			//
			// absoluteRadioButton
			//
			resources.ApplyResources(this.absoluteRadioButton, "absoluteRadioButton");
			this.absoluteRadioButton.Name = "absoluteRadioButton";
			this.absoluteRadioButton.TabStop = true;
			this.absoluteRadioButton.UseVisualStyleBackColor = true;
			this.absoluteRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			//
			// cancelButton
			//
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			//
			// okButton
			//
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			//
			// pathTextBox
			//
			resources.ApplyResources(this.pathTextBox, "pathTextBox");
			this.pathTextBox.Name = "pathTextBox";
			this.pathTextBox.TextChanged += new System.EventHandler(this.PathTextBox_TextChanged);
			//
			// nameTextBox
			//
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.TextChanged += new System.EventHandler(this.NameTextBox_TextChanged);
			//
			// browseButton
			//
			resources.ApplyResources(this.browseButton, "browseButton");
			this.browseButton.FlatStyle = false;
			this.browseButton.Name = "browseButton";
			this.browseButton.Vertical = true;
			this.browseButton.ButtonClick += new System.EventHandler(this.BrowseButton_ButtonClick);
			//
			// label1
			//
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			//
			// label2
			//
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			//
			// label3
			//
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			//
			// otherRadioButton
			//
			resources.ApplyResources(this.otherRadioButton, "otherRadioButton");
			this.otherRadioButton.Name = "otherRadioButton";
			this.otherRadioButton.TabStop = true;
			this.otherRadioButton.UseVisualStyleBackColor = true;
			this.otherRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			//
			// $this
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.otherRadioButton);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.absoluteRadioButton);
			this.Controls.Add(this.relativeRadioButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.pathTextBox);
			this.Controls.Add(this.nameTextBox);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HyperLinkEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HyperLinkEditDialog_FormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.HyperLinkEditDialog_FormClosed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Reads and writes the name text box's text.
		/// </summary>
		public string Name
		{
			get
			{
				string res = nameTextBox.Text;
				GC.KeepAlive(this);
				return res;
			}
			set
			{
				nameTextBox.Text = value;
				GC.KeepAlive(this);
			}
		}

		public string Path
		{
			get
			{
				string res = pathTextBox.Text;
				GC.KeepAlive(this);
				return res;
			}
			set
			{
				pathTextBox.Text = value;
				GC.KeepAlive(this);
			}
		}

		public int RelativePath
		{
			get
			{
				// While the choice is disabled the result is 0, whichever button is checked.
				if(RelativeEnabled == false)
					return 0;

				if(absoluteRadioButton.Checked == true)
				{
					GC.KeepAlive(this);
					return 0;
				}
				else if(relativeRadioButton.Checked == true)
				{
					GC.KeepAlive(this);
					return 1;
				}
				else
				{
					return 2;
				}
			}
			set
			{
				// All three buttons are cleared first, so a value outside 0 to 2 leaves none
				// checked. While the choice is enabled, that state reads back as 2.
				relativeRadioButton.Checked = false;
				absoluteRadioButton.Checked = false;
				otherRadioButton.Checked = false;

				switch(value)
				{
				case 0:
					absoluteRadioButton.Checked = true;
					break;

				case 1:
					relativeRadioButton.Checked = true;
					break;

				case 2:
					otherRadioButton.Checked = true;
					break;
				}

				GC.KeepAlive(this);
			}
		}

		public bool NameChanged
		{
			get
			{
				return nameChanged;
			}
		}

		public bool PathChanged
		{
			get
			{
				return pathChanged;
			}
		}

		public bool RelativePathChanged
		{
			get
			{
				return relativePathChanged;
			}
		}

		/// <summary>
		/// label3's Enabled state is kept in step with the absolute/relative buttons by
		/// PathTextBox_TextChanged, so it serves as the flag here.
		/// </summary>
		public bool RelativeEnabled
		{
			get
			{
				bool result = label3.Enabled;
				GC.KeepAlive(this);
				return result;
			}
		}

		private void BrowseButton_ButtonClick(object sender, EventArgs e)
		{
			string initialDirName = null;

			// ディレクトリを見つける
			if(string.IsNullOrEmpty(Path) == false)
			{
				try
				{
					// GetDirectoryName can throw on a malformed path; the catch sends that case to
					// the stored folder fallback.
					initialDirName = System.IO.Path.GetDirectoryName(Path);

					// 存在しないディレクトリであったらnull
					if(System.IO.Directory.Exists(initialDirName) == false)
						initialDirName = null;
				}
				catch(Exception)
				{
					initialDirName = null;
				}
			}

			// なかった場合は前回のフォルダを使用する
			if(initialDirName == null)
			{
				string name = "Doc.OpenHyperLinkFolder";
				initialDirName = Parameters.GetDirectory(name);
			}

			// ダイアログ作成
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.InitialDirectory = initialDirName;
			dialog.RestoreDirectory = true;
			dialog.Title = "ファイルを開く";

			// On OK, the name is filled in from the file name only if it is empty, and the chosen
			// folder is stored as the start folder for the next browse.
			if(ModalDialog.Show(dialog) == DialogResult.OK)
			{
				Path = dialog.FileName;

				if(string.IsNullOrEmpty(Name) == true)
				{
					Name = System.IO.Path.GetFileName(dialog.FileName);
				}

				string name = "Doc.OpenHyperLinkFolder";
				Parameters.set_String(name, System.IO.Path.GetDirectoryName(dialog.FileName));
			}

			GC.KeepAlive(this);
		}

		private void NameTextBox_TextChanged(object sender, EventArgs e)
		{
			if(skipEvent == false)
				nameChanged = true;
		}

		private void PathTextBox_TextChanged(object sender, EventArgs e)
		{
			bool isRelative = false;

			// Only an address that IsRegularAddress accepts and reports as relative enables the
			// choice. Any other address disables it and forces 0; otherRadioButton is left
			// enabled.
			if(StringConvert.IsRegularAddress(pathTextBox.Text, ref isRelative) == true && isRelative == true)
			{
				label3.Enabled = true;
				absoluteRadioButton.Enabled = true;
				relativeRadioButton.Enabled = true;
			}
			else
			{
				label3.Enabled = false;
				absoluteRadioButton.Enabled = false;
				relativeRadioButton.Enabled = false;
				RelativePath = 0;
			}

			if(skipEvent == false)
				pathChanged = true;
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if(skipEvent == false)
				relativePathChanged = true;
		}

		private void HyperLinkEditDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if(DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				if(string.IsNullOrEmpty(Name) == true)
				{
					ValleLia.Application.MessageBox.ShowError("リンク名称が空欄です。", Text);
					e.Cancel = true;
					GC.KeepAlive(this);
				}
				else if(PathChanged == true && string.IsNullOrEmpty(Path) == true)
				{
					ValleLia.Application.MessageBox.ShowError("アドレスが空欄です。", Text);
					e.Cancel = true;
					GC.KeepAlive(this);
				}
				else
				{
					// The address check and the name-clash checks below both run, so one OK press
					// can show two messages. An unchanged empty path skips the earlier empty check
					// and is tested here instead.
					if(StringConvert.IsRegularAddress(Path) == false)
					{
						ValleLia.Application.MessageBox.ShowError("無効なアドレスです。", Text);
						e.Cancel = true;
					}

					if(usingNames.Contains(Name) == true)
					{
						ValleLia.Application.MessageBox.ShowError("既に同名の設定が存在します。", Text);
						e.Cancel = true;
					}
					else if(usingNamesOne.Contains(Name) == true)
					{
						if(ValleLia.Application.MessageBox.ShowWarningYesNo("既に同名の設定を持つ要素が存在しますが、続行しますか？", Text) != System.Windows.Forms.DialogResult.Yes)
						{
							e.Cancel = true;
						}
					}
					GC.KeepAlive(this);
				}
			}
		}

		private void HyperLinkEditDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			if(additionMode == true && DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				// The default is saved only when the relative choice was available: true for
				// relative (1), false otherwise.
				if(relativeRadioButton.Enabled == true)
				{
					bool b = this.RelativePath == 1;
					Parameters.set_Boolean("Cmd.Common.HyperLinkEditDialog.RelativePath", b);
				}
			}

			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}

					GC.KeepAlive(this);
				}
				finally
				{
					// The finally block ensures base disposal runs even if disposing components
					// throws.
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
