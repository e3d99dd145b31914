/*
 * Collects a pipe folder, a saya folder, an option folder and a length from the user in a modal
 * form over a shared PartsSheets. Each of the three flat buttons opens a
 * SayaPipeSettingSelFolderDialog for its PartsKind and starts it at the folder confirmed last
 * time. On OK, the handler stores the returned PartsFolder and writes its properties into the
 * matching label. Callers read PipeFolder, SayaFolder, OptionFolder and Length after the form
 * closes, and a folder property is null for any button the user never confirmed. Of the three
 * buttons, only the pipe button enables OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility {
	/// <summary>
	/// Add dialog of the saya configuration.
	/// </summary>
	public class SayaPipeSettingAddDialog : System.Windows.Forms.Form {
		#region User Define Variables
		/// <summary>
		/// Folder of the pipe.
		/// </summary>
		private PartsFolder pipeFolder;
		/// <summary>
		/// Folder of the saya.
		/// </summary>
		private PartsFolder sayaFolder;
		/// <summary>
		/// Folder of the option.
		/// </summary>
		private PartsFolder optionFolder;

		#endregion
		#region Constructor, Destructor
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sheets">Shared parts database</param>
		public SayaPipeSettingAddDialog(PartsSheets sheets)
		{
			// If designer setup or font setup throws, the half-built form is disposed before the
			// exception is rethrown, so its controls are released and the caller never receives an
			// instance.
			try {
				this.partsSheets = sheets;

				//
				// This call is required by the designer.
				//
				InitializeComponent();

				//
				// Setup control font and AutoScaleMode
				//
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			}
			catch {
				this.Dispose(true);
				throw;
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// The pipe folder is acquired.
		/// </summary>
		public PartsFolder PipeFolder {
			get { return this.pipeFolder; }
		}

		/// <summary>
		/// The saya folder is acquired.
		/// </summary>
		public PartsFolder SayaFolder {
			get { return this.sayaFolder; }
		}

		/// <summary>
		/// The option folder is acquired.
		/// </summary>
		public PartsFolder OptionFolder {
			get { return this.optionFolder; }
		}

		/// <summary>
		/// Designates the length of the saya.
		/// </summary>
		public double Length {
			get {
				// The text box parses its content as a double because InitializeComponent sets its
				// ValueType to Double; GC.KeepAlive keeps the form reachable until the read has
				// finished.
				double length = this.textBoxWithHeadlineLength.ValueDouble;
				GC.KeepAlive(this);
				return length;
			}
			set {
				this.textBoxWithHeadlineLength.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region Windows Form Designer generated code
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private TextBoxWithHeadline textBoxWithHeadlineLength;
		private ValleLia.Forms.Controls.FlatButton flatButtonSaya;
		private ValleLia.Forms.Controls.FlatButton flatButtonOption;
		private ValleLia.Forms.Controls.FlatButton flatButtonPipe;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label labelPipe;
		private System.Windows.Forms.Label labelSaya;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label labelOption;
		private System.Windows.Forms.Label label6;

		/// <summary>
		/// コンポーネント デザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Shared parts sheets from the constructor, handed to every folder selection dialog so all
		/// three choices come from the same sheets.
		/// </summary>
		private ValleLia.Databases.PartsSheets partsSheets;

		/// <summary>
		/// To button which select pipe is pushed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void flatButtonPipe_Click(object sender, System.EventArgs e)
		{
			try {
				// A new selection dialog is created on each click, here for PartsKind.Pipe.
				SayaPipeSettingSelFolderDialog dialog = new SayaPipeSettingSelFolderDialog(ValleLia.Tools.PartsKind.Pipe, this.partsSheets);
				// Reopening the picker starts at the folder confirmed before, identified by its
				// FolderFullID; on the first click no path is set.
				if (this.pipeFolder != null) {
					dialog.SelectedPath = pipeFolder.FolderFullID;
				}
				// Anything other than OK leaves the stored folder and the label as they were.
				if (ValleLia.Application.ModalDialog.Show(dialog, this, "Cmd.SayaPipeSettingAddDialog.SayaPipeSettingSelFolderDialog.FormSize") == System.Windows.Forms.DialogResult.OK) {
					this.pipeFolder = dialog.GetPartsFolder();
					if (this.pipeFolder != null) {
						this.labelPipe.Text = this.pipeFolder.GetPropertyValue("名称");
						// Only this handler enables OK; the saya and option handlers leave its
						// state unchanged.
						this.buttonOK.Enabled = true;
					}
				}
				GC.KeepAlive(this);
			}
			catch( System.Runtime.InteropServices.COMException ex ) {
				ValleLia.Tools.Report.Error( ex );
			}
		}

		/// <summary>
		/// To button which select saya is pushed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void flatButtonSaya_Click(object sender, System.EventArgs e)
		{
			try {
				SayaPipeSettingSelFolderDialog dialog = new SayaPipeSettingSelFolderDialog(ValleLia.Tools.PartsKind.Saya, this.partsSheets);
				if (this.sayaFolder != null) {
					dialog.SelectedPath = sayaFolder.FolderFullID;
				}
				if (ValleLia.Application.ModalDialog.Show(dialog, this, "Cmd.SayaPipeSettingAddDialog.SayaPipeSettingSelFolderDialog.FormSize") == System.Windows.Forms.DialogResult.OK) {
					this.sayaFolder = dialog.GetPartsFolder();
					if (this.sayaFolder != null) {
						// The label holds the 通称 property, then a space, then the 名称 property, and
						// the space is added only when 通称 is non-empty; for example 通称 "A" and 名称
						// "B" give "A B", while an empty 通称 gives just "B".
						this.labelSaya.Text = this.sayaFolder.GetPropertyValue("通称");
						if (!String.IsNullOrEmpty(this.labelSaya.Text)) {
							this.labelSaya.Text += " ";
						}
						this.labelSaya.Text += this.sayaFolder.GetPropertyValue("名称");
					}
				}
				GC.KeepAlive(this);
			}
			catch( System.Runtime.InteropServices.COMException ex ) {
				ValleLia.Tools.Report.Error( ex );
			}
		}

		/// <summary>
		/// To button which select option is pushed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void flatButtonOption_Click(object sender, System.EventArgs e)
		{
			try {
				SayaPipeSettingSelFolderDialog dialog = new SayaPipeSettingSelFolderDialog(ValleLia.Tools.PartsKind.Option, this.partsSheets);
				if (this.optionFolder != null) {
					dialog.SelectedPath = optionFolder.FolderFullID;
				}
				if (ValleLia.Application.ModalDialog.Show(dialog, this, "Cmd.SayaPipeSettingAddDialog.SayaPipeSettingSelFolderDialog.FormSize") == System.Windows.Forms.DialogResult.OK) {
					this.optionFolder = dialog.GetPartsFolder();
					if (this.optionFolder != null) {
						// Same label format as the saya handler: 通称, a space only when 通称 is
						// non-empty, then 名称.
						this.labelOption.Text = this.optionFolder.GetPropertyValue("通称");
						if (!String.IsNullOrEmpty(this.labelOption.Text)) {
							this.labelOption.Text += " ";
						}
						this.labelOption.Text += this.optionFolder.GetPropertyValue("名称");
					}
				}
				GC.KeepAlive(this);
			}
			catch( System.Runtime.InteropServices.COMException ex ) {
				ValleLia.Tools.Report.Error( ex );
			}
		}

		/// <summary>
		/// Releases all resources used by this Form.
		/// </summary>
		/// <param name="disposing">true値の場合、マネージ リソースおよびネイティブ リソースの両方を破棄します。false値の場合、ネイティブ リソースだけを破棄します。</param>
		protected override void Dispose( bool disposing ) {
			// The designer container is disposed only on the disposing path, while base.Dispose
			// runs on both paths.
			if( disposing ) {
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Designer Generated Code
		/// <summary>
		/// The OK and Cancel buttons close the form through their DialogResult, Cancel also answers
		/// the Escape key through CancelButton, and each of the three flat buttons is wired to its
		/// Click handler above.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SayaPipeSettingAddDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.textBoxWithHeadlineLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.flatButtonSaya = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonOption = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonPipe = new ValleLia.Forms.Controls.FlatButton();
			this.label1 = new System.Windows.Forms.Label();
			this.labelPipe = new System.Windows.Forms.Label();
			this.labelSaya = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.labelOption = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// textBoxWithHeadlineLength
			// 
			resources.ApplyResources(this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
			this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
			this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// flatButtonSaya
			// 
			resources.ApplyResources(this.flatButtonSaya, "flatButtonSaya");
			this.flatButtonSaya.FlatStyle = false;
			this.flatButtonSaya.Name = "flatButtonSaya";
			this.flatButtonSaya.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonSaya.Click += new System.EventHandler(this.flatButtonSaya_Click);
			// 
			// flatButtonOption
			// 
			resources.ApplyResources(this.flatButtonOption, "flatButtonOption");
			this.flatButtonOption.FlatStyle = false;
			this.flatButtonOption.Name = "flatButtonOption";
			this.flatButtonOption.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonOption.Click += new System.EventHandler(this.flatButtonOption_Click);
			// 
			// flatButtonPipe
			// 
			resources.ApplyResources(this.flatButtonPipe, "flatButtonPipe");
			this.flatButtonPipe.FlatStyle = false;
			this.flatButtonPipe.Name = "flatButtonPipe";
			this.flatButtonPipe.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonPipe.Click += new System.EventHandler(this.flatButtonPipe_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// labelPipe
			// 
			this.labelPipe.BackColor = System.Drawing.SystemColors.Window;
			this.labelPipe.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.labelPipe, "labelPipe");
			this.labelPipe.Name = "labelPipe";

			// 
			// labelSaya
			// 
			this.labelSaya.BackColor = System.Drawing.SystemColors.Window;
			this.labelSaya.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources( this.labelSaya, "labelSaya" );
			this.labelSaya.Name = "labelSaya";

			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// labelOption
			// 
			this.labelOption.BackColor = System.Drawing.SystemColors.Window;
			this.labelOption.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources( this.labelOption, "labelOption" );
			this.labelOption.Name = "labelOption";

			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// SayaPipeSettingAddDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.labelOption);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.labelSaya);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.labelPipe);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.flatButtonPipe);
			this.Controls.Add(this.flatButtonOption);
			this.Controls.Add(this.flatButtonSaya);
			this.Controls.Add(this.textBoxWithHeadlineLength);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SayaPipeSettingAddDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
	}
}
