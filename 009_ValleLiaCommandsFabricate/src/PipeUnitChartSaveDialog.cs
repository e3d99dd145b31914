/*
 * Shows a dialog that collects the settings for saving a pipe unit chart. It hosts a template
 * panel and a numbering-and-attribute panel, plus two groups of keyed check boxes: one for the
 * dotted-line display of next entities and one for automatic side-note targets. AcquireParameters
 * loads stored values into these controls, and UpdateParameters writes them back under the same
 * keys. The template panel's events drive the rest of the dialog: a template change passes the
 * selection to the numbering panel and enables OK only when something is selected, and an edit
 * request closes the dialog with Abort. Closing with OK runs validation and a save-file loop, and
 * that loop cancels the close if the user backs out.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands.Fabricate
{
	/// <summary>
	/// ユニット情報の設定ダイアログ。
	/// </summary>
	public class PipeUnitChartSaveDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox2;
		/// <summary>
		/// Keyed check boxes for the side-note targets; the same string keys are used in the
		/// Is*SideNote properties, AcquireParameters and UpdateParameters.
		/// </summary>
		private ValleLia.Forms.Controls.CheckBoxes autoSideNoteTargetCheckBoxes;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private ValleLia.Forms.Controls.FlatButton localSettingsButton;
		private System.Windows.Forms.CheckBox overwriteSummaryCheckBox;
		private System.Windows.Forms.CheckBox takeOverInsulationCheckBox;
		private System.Windows.Forms.Panel templateContainerPanel;
		private System.Windows.Forms.Panel numberAndAttributeContainerPanel;
		/// <summary>
		/// Child boxes for the next-entity display; visibleNextEntityCheckBox below acts as their
		/// master switch.
		/// </summary>
		private ValleLia.Forms.Controls.CheckBoxes visibleNextEntityCheckBoxes;
		private System.Windows.Forms.CheckBox visibleNextEntityCheckBox;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Used only to build the default save file name in FormClosing.
		/// </summary>
		string documentName;
		/// <summary>
		/// Set only when FormClosing accepts a file on the OK path; it stays null otherwise.
		/// </summary>
		string saveFileName;
		ChartCreateTemplatePanel templatePanel;
		ChartCreateNumberAndAttributePanel numberAndAttributePanel;
		/// <summary>
		/// Handed to the numbering panel in AcquireParameters, not in the constructor.
		/// </summary>
		NumberingDictionary unitNumberingDictionary;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="documentName">図面名</param>
		public PipeUnitChartSaveDialog( string documentName, FabricateTemplateCommandType commandType, NumberingDictionary unitNumberingDictionary, TemplateForeignDocumentInfos templateForeignDocumentInfos )
		{
			// If any setup step throws, the finally block disposes the half-built form before the
			// exception propagates.
			bool isCreated = false;
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				// The designer sets the border style to None, so it is switched to Sizable here,
				// after InitializeComponent.
				this.FormBorderStyle = FormBorderStyle.Sizable;

				this.unitNumberingDictionary = unitNumberingDictionary;

				// Both panels are built in code and docked to fill their designer-placed container
				// panels.
				templatePanel = new ChartCreateTemplatePanel( commandType, templateForeignDocumentInfos );
				templatePanel.Dock = DockStyle.Fill;
				templateContainerPanel.Controls.Add( templatePanel );
				templatePanel.TemplateChanged += new EventHandler(ChartCreateTemplatePanel_TemplateChanged);
				templatePanel.TemplateEditClicked += new EventHandler(ChartCreateTemplatePanel_TemplateEditClicked);

				numberAndAttributePanel = new ChartCreateNumberAndAttributePanel( commandType );
				numberAndAttributePanel.Dock = DockStyle.Fill;
				numberAndAttributeContainerPanel.Controls.Add( numberAndAttributePanel );

				// Both groups have a joint entry, so they use distinct keys, "NextEntJoint" and
				// "SideNoteJoint"; a key renamed here must also be renamed in the properties and
				// parameter methods.
				visibleNextEntityCheckBoxes.AddCheckBox("Route", "直管", true);
				visibleNextEntityCheckBoxes.AddCheckBox("NextEntJoint", "継手", true);
				visibleNextEntityCheckBoxes.AddCheckBox("UserPart", "ユーザー部材", true);
				visibleNextEntityCheckBoxes.AddCheckBox("Machine", "機器器具", true);

				autoSideNoteTargetCheckBoxes.AddCheckBox("Measure", "寸法線", true);
				autoSideNoteTargetCheckBoxes.AddCheckBox("Valve", "弁類", true);
				// Blank entries take the keys Blank1 to Blank4, and no code in this class reads
				// them.
				autoSideNoteTargetCheckBoxes.AddBlank("Blank1");
				autoSideNoteTargetCheckBoxes.AddCheckBox("SideNoteJoint", "継手", true);
				autoSideNoteTargetCheckBoxes.AddBlank("Blank2");
				autoSideNoteTargetCheckBoxes.AddCheckBox("Flange", "フランジ", true);
				autoSideNoteTargetCheckBoxes.AddBlank("Blank3");
				autoSideNoteTargetCheckBoxes.AddCheckBox("Packing", "パッキン", true);
				autoSideNoteTargetCheckBoxes.AddBlank("Blank4");

				this.documentName = documentName;
				// Calls the handler directly so that the OK button state and the numbering panel
				// match the initial template selection.
				this.ChartCreateTemplatePanel_TemplateChanged( this, null );
				isCreated = true;
			}
			finally
			{
				if ( !isCreated )
				{
					this.Dispose(true);
				}
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
			// Keeps this instance reachable until base disposal has finished.
			GC.KeepAlive(this);
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PipeUnitChartSaveDialog));
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.localSettingsButton = new ValleLia.Forms.Controls.FlatButton();
			this.autoSideNoteTargetCheckBoxes = new ValleLia.Forms.Controls.CheckBoxes();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.overwriteSummaryCheckBox = new System.Windows.Forms.CheckBox();
			this.takeOverInsulationCheckBox = new System.Windows.Forms.CheckBox();
			this.templateContainerPanel = new System.Windows.Forms.Panel();
			this.numberAndAttributeContainerPanel = new System.Windows.Forms.Panel();
			this.visibleNextEntityCheckBoxes = new ValleLia.Forms.Controls.CheckBoxes();
			this.visibleNextEntityCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.localSettingsButton);
			this.groupBox2.Controls.Add(this.autoSideNoteTargetCheckBoxes);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// localSettingsButton
			// 
			resources.ApplyResources(this.localSettingsButton, "localSettingsButton");
			this.localSettingsButton.ButtonImageKey = "Main.LocalSettings";
			this.localSettingsButton.FlatStyle = false;
			this.localSettingsButton.Name = "localSettingsButton";
			this.localSettingsButton.ShowImage = true;
			this.localSettingsButton.ButtonClick += new System.EventHandler(this.LocalSettingsButton_ButtonClick);
			// 
			// autoSideNoteTargetCheckBoxes
			// 
			resources.ApplyResources(this.autoSideNoteTargetCheckBoxes, "autoSideNoteTargetCheckBoxes");
			this.autoSideNoteTargetCheckBoxes.Name = "autoSideNoteTargetCheckBoxes";
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// overwriteSummaryCheckBox
			// 
			resources.ApplyResources(this.overwriteSummaryCheckBox, "overwriteSummaryCheckBox");
			this.overwriteSummaryCheckBox.Name = "overwriteSummaryCheckBox";
			this.overwriteSummaryCheckBox.UseVisualStyleBackColor = true;
			// 
			// takeOverInsulationCheckBox
			// 
			resources.ApplyResources(this.takeOverInsulationCheckBox, "takeOverInsulationCheckBox");
			this.takeOverInsulationCheckBox.Name = "takeOverInsulationCheckBox";
			this.takeOverInsulationCheckBox.UseVisualStyleBackColor = true;
			// 
			// templateContainerPanel
			// 
			resources.ApplyResources(this.templateContainerPanel, "templateContainerPanel");
			this.templateContainerPanel.Name = "templateContainerPanel";
			// 
			// numberAndAttributeContainerPanel
			// 
			resources.ApplyResources(this.numberAndAttributeContainerPanel, "numberAndAttributeContainerPanel");
			this.numberAndAttributeContainerPanel.Name = "numberAndAttributeContainerPanel";
			// 
			// visibleNextEntityCheckBoxes
			// 
			resources.ApplyResources(this.visibleNextEntityCheckBoxes, "visibleNextEntityCheckBoxes");
			this.visibleNextEntityCheckBoxes.Name = "visibleNextEntityCheckBoxes";
			// 
			// visibleNextEntityCheckBox
			// 
			resources.ApplyResources(this.visibleNextEntityCheckBox, "visibleNextEntityCheckBox");
			this.visibleNextEntityCheckBox.Name = "visibleNextEntityCheckBox";
			this.visibleNextEntityCheckBox.UseVisualStyleBackColor = true;
			this.visibleNextEntityCheckBox.CheckedChanged += new System.EventHandler(this.VisibleNextEntityCheckBox_CheckedChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.visibleNextEntityCheckBoxes);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// PipeUnitChartSaveDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.visibleNextEntityCheckBox);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.numberAndAttributeContainerPanel);
			this.Controls.Add(this.templateContainerPanel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.takeOverInsulationCheckBox);
			this.Controls.Add(this.overwriteSummaryCheckBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PipeUnitChartSaveDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PipeUnitChartSaveDialog_FormClosing);
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Null unless the OK path of FormClosing picked a file.
		/// </summary>
		public string SaveFileName
		{
			get { return saveFileName; }
		}

		public ChartCreateTemplatePanel TemplatePanel
		{
			get { return this.templatePanel; }
		}

		public ChartCreateNumberAndAttributePanel NumberAndAttributePanel
		{
			get { return this.numberAndAttributePanel; }
		}


		/// <summary>
		/// Reads and writes the check box directly, so a value set before ShowDialog appears in the
		/// dialog.
		/// </summary>
		public bool IsOverwriteSummany
		{
			get { return this.overwriteSummaryCheckBox.Checked; }
			set { this.overwriteSummaryCheckBox.Checked = value; }
		}

		public bool IsTakeOverInsulation
		{
			get { return this.takeOverInsulationCheckBox.Checked; }
			set { this.takeOverInsulationCheckBox.Checked = value; }
		}

		public bool IsDisplayRouteDottedLine
		{
			// Each dotted-line property is false whenever the master box is unchecked; for
			// example, master off with Route checked gives false.
			get { return this.visibleNextEntityCheckBox.Checked && this.visibleNextEntityCheckBoxes.get_Checked("Route"); }
		}

		public bool IsDisplayJointDottedLine
		{
			get { return this.visibleNextEntityCheckBox.Checked && this.visibleNextEntityCheckBoxes.get_Checked("NextEntJoint"); }
		}

		public bool IsDisplayMachineDottedLine
		{
			get { return this.visibleNextEntityCheckBox.Checked && this.visibleNextEntityCheckBoxes.get_Checked("Machine"); }
		}

		public bool IsDisplayUserPartDottedLine
		{
			get { return this.visibleNextEntityCheckBox.Checked && this.visibleNextEntityCheckBoxes.get_Checked("UserPart"); }
		}

		/// <summary>
		/// The side-note properties have no master switch and return each child box's state
		/// directly.
		/// </summary>
		public bool IsDisplayMeasureSideNote
		{
			get { return this.autoSideNoteTargetCheckBoxes.get_Checked("Measure"); }
		}

		public bool IsDisplayValveSideNote
		{
			get { return this.autoSideNoteTargetCheckBoxes.get_Checked("Valve"); }
		}

		public bool IsDisplayJointSideNote
		{
			get { return this.autoSideNoteTargetCheckBoxes.get_Checked("SideNoteJoint"); }
		}

		public bool IsDisplayFlangeSideNote
		{
			get { return this.autoSideNoteTargetCheckBoxes.get_Checked("Flange"); }
		}

		public bool IsDisplayPackingSideNote
		{
			get { return this.autoSideNoteTargetCheckBoxes.get_Checked("Packing"); }
		}


		/// <summary>
		/// Loads the panels first, then the numbering dictionary, then the check boxes. Defaults
		/// when no value is stored: overwrite on, insulation off, and every other box on.
		/// </summary>
		public void AcquireParameters()
		{
			this.templatePanel.AcquireParameters();
			this.numberAndAttributePanel.AcquireParameters();
			// Set after the numbering panel's own AcquireParameters call, so the dictionary is
			// applied to a panel that already holds its stored settings.
			this.numberAndAttributePanel.SetNumberingDictionary( unitNumberingDictionary );

			this.IsOverwriteSummany = Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.IsOverwriteSummany", true);
			this.IsTakeOverInsulation = Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.IsTakeOverInsulation", false);
			this.visibleNextEntityCheckBox.Checked = Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.IsVisibleNextEntity", true);

			this.visibleNextEntityCheckBoxes.set_Checked("Route", Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Route", true));
			this.visibleNextEntityCheckBoxes.set_Checked("NextEntJoint", Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.NextEntJoint", true));
			this.visibleNextEntityCheckBoxes.set_Checked("UserPart", Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.UserPart", true));
			this.visibleNextEntityCheckBoxes.set_Checked("Machine", Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Machine", true));

			this.autoSideNoteTargetCheckBoxes.set_Checked("Measure", Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Measure", true));
			this.autoSideNoteTargetCheckBoxes.set_Checked("Valve", Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Valve", true));
			this.autoSideNoteTargetCheckBoxes.set_Checked("SideNoteJoint", Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.SideNoteJoint", true));
			this.autoSideNoteTargetCheckBoxes.set_Checked("Flange", Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Flange", true));
			this.autoSideNoteTargetCheckBoxes.set_Checked("Packing", Parameters.GetBoolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Packing", true));

			// Assigning Checked raises CheckedChanged only when the value changes, so the handler
			// is called explicitly to sync the child group's Enabled state.
			this.VisibleNextEntityCheckBox_CheckedChanged(null, null);
		}

		/// <summary>
		/// Stores the raw child states, not gated by the master box, so the child choices are kept
		/// while the master is off.
		/// </summary>
		public void UpdateParameters()
		{
			this.templatePanel.UpdateParameters();
			this.numberAndAttributePanel.UpdateParameters();

			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.IsOverwriteSummany", this.IsOverwriteSummany);
			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.IsTakeOverInsulation", this.IsTakeOverInsulation);
			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.IsVisibleNextEntity", this.visibleNextEntityCheckBox.Checked);

			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Route", this.visibleNextEntityCheckBoxes.get_Checked("Route"));
			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.NextEntJoint", this.visibleNextEntityCheckBoxes.get_Checked("NextEntJoint"));
			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.UserPart", this.visibleNextEntityCheckBoxes.get_Checked("UserPart"));
			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Machine", this.visibleNextEntityCheckBoxes.get_Checked("Machine"));

			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Measure", this.autoSideNoteTargetCheckBoxes.get_Checked("Measure"));
			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Valve", this.autoSideNoteTargetCheckBoxes.get_Checked("Valve"));
			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.SideNoteJoint", this.autoSideNoteTargetCheckBoxes.get_Checked("SideNoteJoint"));
			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Flange", this.autoSideNoteTargetCheckBoxes.get_Checked("Flange"));
			Parameters.set_Boolean(@"Cmd.Fabricate.PipeUnitChartSaveDialog.Packing", this.autoSideNoteTargetCheckBoxes.get_Checked("Packing"));
		}


		private void ChartCreateTemplatePanel_TemplateChanged(object sender, EventArgs e)
		{
			// A null selection is passed on as is and disables OK, so a chart cannot be confirmed
			// without a template.
			this.numberAndAttributePanel.SetTemplateDocumentInfo( this.templatePanel.SelectedDocumentInfo );
			this.okButton.Enabled = (this.templatePanel.SelectedDocumentInfo != null);
		}


		/// <summary>
		/// テンプレートの編集が指示されたとき
		/// </summary>
		private void ChartCreateTemplatePanel_TemplateEditClicked(object sender, EventArgs e)
		{
			// Setting DialogResult closes the modal form; Abort is not OK, so FormClosing skips
			// all validation.
			this.DialogResult = System.Windows.Forms.DialogResult.Abort;
		}

		/// <summary>
		/// Only an OK result is checked. Adding a foreign document closes at once, an empty
		/// numbering selection shows an error and keeps the dialog open, and any other case asks
		/// for a save file.
		/// </summary>
		private void PipeUnitChartSaveDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				// On this branch no file is chosen, so SaveFileName keeps its earlier value.
				if (this.templatePanel.IsAddForeignDocument)
				{
					// OK
				}
				else if (this.numberAndAttributePanel.SelectedNumberingKeys.Count == 0)
				{
					// エラーメッセージを表示して、ダイアログを再表示する。
					ValleLia.Application.MessageBox.ShowError("出力する系統を選択してください", this.Text);

					// 終了をエラーにする
					e.Cancel = true;
				}
				else
				{
					// 保存ファイル選択ダイアログ
					string fileExtension = "reb";
					// The extension is held in one variable and used for the filter, the default
					// extension and the unique-name lookup.
					System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
					saveFileDialog.InitialDirectory = Parameters.GetDirectory(@"PipeUnitChartSave.SaveFolder");
					// Replace puts fileExtension into the filter; with "reb" the text is
					// unchanged.
					saveFileDialog.Filter = "Rebro図面ファイル (*.reb)|*.reb".Replace("reb", fileExtension);
					saveFileDialog.RestoreDirectory = true;
					saveFileDialog.DefaultExt = fileExtension;
					// The default name is the prefix, the drawing name in parentheses, " - " and
					// today's date as six digits (two-digit year, month, day).
					saveFileDialog.FileName = "ユニット図" + "(" + this.documentName + ") - " + DateTime.Today.ToString("yyMMdd");
					// The name is adjusted by StringConvert.GetUniqueFileName, which is given the
					// initial directory and extension.
					saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);

					// 保存ダイアログ
					while (true)
					{
						// Backing out of the file dialog cancels the close, so the unit dialog
						// stays open with its settings.
						if (ModalDialog.Show(saveFileDialog) != System.Windows.Forms.DialogResult.OK)
						{
							e.Cancel = true;
							break;
						}
						else
						{
							// The CSV path is derived from the chosen drawing file name.
							string csvFileName = StringConvert.GetCSVFilename(saveFileDialog.FileName);

							// csv出力有りで、csvファイルが存在していて
							// 出力ファイルが存在していないとき
							if (this.TemplatePanel.IsCsvExport &&
								File.Exists(csvFileName) &&
								!File.Exists(saveFileDialog.FileName))
							{
								// The CSV-only prompt appears only when the CSV file exists but
								// the drawing file does not; answering anything but Yes returns to
								// the file dialog through continue.
								if (ValleLia.Application.MessageBox.ShowWarningYesNo(string.Format("{0}はすでに存在します。上書きしますか？", csvFileName), this.Text) != System.Windows.Forms.DialogResult.Yes)
								{
									continue;
								}
							}

							this.saveFileName = saveFileDialog.FileName;
							Parameters.set_String(@"PipeUnitChartSave.SaveFolder", Path.GetDirectoryName(saveFileDialog.FileName));
							break;
						}
					}
				}
			}
		}

		private void VisibleNextEntityCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Enables the child boxes only while the master box is checked; their checked states
			// are kept either way.
			this.visibleNextEntityCheckBoxes.Enabled = this.visibleNextEntityCheckBox.Checked;
		}

		private void LocalSettingsButton_ButtonClick(object sender, EventArgs e)
		{
			// Opens the application's option settings with the two given category strings.
			ValleLia.Application.ShowOptionSettingsDialog("配管加工", "ユニット図");
		}
	}
}
