using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;

namespace ValleLia.Forms
{
    public class LocalFileSaveDirectorySettingPanel : UserControl, ILocalSettingsPanel
	{
		private Label labelTitle;

		private Label labelTemporaryFileDirectory;

		private Label labelCommonDataDirectory;

		private Label labelLocalDataDirectory;

		private FlatButton flatButtonCommonDataDirectorySelect;

		private FlatButton flatButtonLocalDataDirectorySelect;

		private FlatButton flatButtonTemporaryFileDirectorySelect;

		private ValueBox valueBoxCommonDataDirectory;

		private ValueBox valueBoxLocalDataDirectory;

		private ValueBox valueBoxTemporaryFileDirectory;

		private CheckBox checkBoxCommonDataDirectory;

		private CheckBox checkBoxLocalDataDirectory;

		private CheckBox checkBoxTemporaryFileDirectory;

		private HelpIcon helpIconTemporaryFileDirectory;

		private Container components = null;

		private LocalFileSaveDirectorySetting setting;

		/// <summary>
		/// Path in effect when ImportSettings ran: the stored override, or the live Directories
		/// value when the stored value is default.
		/// </summary>
		private string beforeLocalDataDirectory;

		private string beforeCommonDataDirectory;

		private string beforeTemporaryFileDirectory;

		/// <summary>
		/// True when the stored directory was the default at import; a default path only counts as
		/// changed while its checkbox is checked.
		/// </summary>
		private bool IsDefaultLocalDataDirectory;

		private bool IsDefaultCommonDataDirectory;

		private bool IsDefaultTemporaryFileDirectory;

		/// <summary>
		/// The box's default marker text maps back to the default path before comparing. Example:
		/// before is a custom path and the user unchecks the box, so the text is "" and the result
		/// is true. If before was default and the box stays unchecked, the text "" differs but the
		/// checkbox test makes the result false.
		/// </summary>
		private bool HasChangeLocalDataDirectory
		{
			get
			{
				string b = "初期設定";
				string a = (valueBoxLocalDataDirectory.Text == b) ? setting.DefaultLocalDataDirectoryPath : valueBoxLocalDataDirectory.Text;
				return beforeLocalDataDirectory != a && (!IsDefaultLocalDataDirectory || checkBoxLocalDataDirectory.Checked);
			}
		}

		private bool HasChangeCommonDataDirectory
		{
			get
			{
				string b = "初期設定";
				string a = (valueBoxCommonDataDirectory.Text == b) ? setting.DefaultCommonDataDirectoryPath : valueBoxCommonDataDirectory.Text;
				return beforeCommonDataDirectory != a && (!IsDefaultCommonDataDirectory || checkBoxCommonDataDirectory.Checked);
			}
		}

		private bool HasChangeTemporaryFileDirectory
		{
			get
			{
				string b = "初期設定";
				string a = (valueBoxTemporaryFileDirectory.Text == b) ? setting.DefaultTemporaryDirectoryPath : valueBoxTemporaryFileDirectory.Text;
				return beforeTemporaryFileDirectory != a && (!IsDefaultTemporaryFileDirectory || checkBoxTemporaryFileDirectory.Checked);
			}
		}

		/// <summary>
		/// True when any of the three directories differs from its recorded path; ExportSettings
		/// uses it to decide whether to save and request a restart.
		/// </summary>
		private bool IsDirectorySelectionChanged
		{
			get
			{
				if (!HasChangeLocalDataDirectory && !HasChangeCommonDataDirectory)
				{
					return HasChangeTemporaryFileDirectory;
				}
				return true;
			}
		}

		/// <summary>
		/// If InitializeComponent or building the setting throws, constructed stays false and the
		/// partly built panel is disposed before the exception propagates.
		/// </summary>
		public LocalFileSaveDirectorySettingPanel()
		{
			// If InitializeComponent or the setting construction throws, constructed stays false and the
			// partly built panel is disposed before the exception propagates.
			bool constructed = false;
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				setting = new LocalFileSaveDirectorySetting(Info.CompanyName, Info.ProductName, Info.AcademicOption);
				GC.KeepAlive(this);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					Dispose(disposing: true);
				}
			}
		}

		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The finally block runs base.Dispose even when disposing the component container throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					DisposeComponents();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Shared by all three picker buttons. The dialog starts at the box's path, or at the
		/// recorded path when the box shows the default marker. Only an OK result writes the chosen
		/// folder into the matching box, and a sender that is none of the three buttons returns
		/// early.
		/// </summary>
		private void SelectButtonClick(object sender, EventArgs e)
		{
			if (sender is FlatButton flatButton)
			{
				SelectFolderDialog selectFolderDialog = new SelectFolderDialog();
				try
				{
					if (flatButton == flatButtonLocalDataDirectorySelect)
					{
						selectFolderDialog.SelectedPath = ((!(valueBoxLocalDataDirectory.Text != "初期設定")) ? beforeLocalDataDirectory : valueBoxLocalDataDirectory.Text);
						selectFolderDialog.Title = "パソコンアカウントごとの環境ファイルの保存先を選択して下さい";
					}
					else if (flatButton == flatButtonCommonDataDirectorySelect)
					{
						selectFolderDialog.SelectedPath = ((!(valueBoxCommonDataDirectory.Text != "初期設定")) ? beforeCommonDataDirectory : valueBoxCommonDataDirectory.Text);
						selectFolderDialog.Title = "パソコンごとに共通の環境ファイルの保存先を選択して下さい";
					}
					else
					{
						if (!(flatButton == flatButtonTemporaryFileDirectorySelect))
						{
							return;
						}
						selectFolderDialog.SelectedPath = ((!(valueBoxTemporaryFileDirectory.Text != "初期設定")) ? beforeTemporaryFileDirectory : valueBoxTemporaryFileDirectory.Text);
						selectFolderDialog.Title = "キャッシュファイルの保存先を指定して下さい";
					}
					if (selectFolderDialog.ShowDialog(this) == DialogResult.OK)
					{
						if (flatButton == flatButtonLocalDataDirectorySelect)
						{
							valueBoxLocalDataDirectory.Text = selectFolderDialog.SelectedPath;
						}
						else if (flatButton == flatButtonCommonDataDirectorySelect)
						{
							valueBoxCommonDataDirectory.Text = selectFolderDialog.SelectedPath;
						}
						else if (flatButton == flatButtonTemporaryFileDirectorySelect)
						{
							valueBoxTemporaryFileDirectory.Text = selectFolderDialog.SelectedPath;
						}
					}
				}
				finally
				{
					GC.KeepAlive(this);
				}
			}
		}

		/// <summary>
		/// Wired to the checkboxes' CheckedChanged and to the labels' Click, so clicking a label
		/// acts like clicking its checkbox.
		/// </summary>
		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			CheckBox checkBox = sender as CheckBox;
			Label label = sender as Label;
			if (checkBox == null && label == null)
			{
				return;
			}
			ValueBox valueBox = null;
			FlatButton flatButton = null;
			string text = null;
			bool isDefault = false;
			if (label != null)
			{
				if (label == labelLocalDataDirectory)
				{
					checkBox = checkBoxLocalDataDirectory;
					valueBox = valueBoxLocalDataDirectory;
					flatButton = flatButtonLocalDataDirectorySelect;
					text = beforeLocalDataDirectory;
					isDefault = IsDefaultLocalDataDirectory;
				}
				else if (label == labelCommonDataDirectory)
				{
					checkBox = checkBoxCommonDataDirectory;
					valueBox = valueBoxCommonDataDirectory;
					flatButton = flatButtonCommonDataDirectorySelect;
					text = beforeCommonDataDirectory;
					isDefault = IsDefaultCommonDataDirectory;
				}
				else if (label == labelTemporaryFileDirectory)
				{
					checkBox = checkBoxTemporaryFileDirectory;
					valueBox = valueBoxTemporaryFileDirectory;
					flatButton = flatButtonTemporaryFileDirectorySelect;
					text = beforeTemporaryFileDirectory;
					isDefault = IsDefaultTemporaryFileDirectory;
				}
				// Toggling Checked raises CheckedChanged, which re-enters this handler with the
				// checkbox as sender. The label path then applies the same state again.
				checkBox.Checked = !checkBox.Checked;
			}
			else if (checkBox == checkBoxLocalDataDirectory)
			{
				valueBox = valueBoxLocalDataDirectory;
				flatButton = flatButtonLocalDataDirectorySelect;
				text = beforeLocalDataDirectory;
				isDefault = IsDefaultLocalDataDirectory;
			}
			else if (checkBox == checkBoxCommonDataDirectory)
			{
				valueBox = valueBoxCommonDataDirectory;
				flatButton = flatButtonCommonDataDirectorySelect;
				text = beforeCommonDataDirectory;
				isDefault = IsDefaultCommonDataDirectory;
			}
			else if (checkBox == checkBoxTemporaryFileDirectory)
			{
				valueBox = valueBoxTemporaryFileDirectory;
				flatButton = flatButtonTemporaryFileDirectorySelect;
				text = beforeTemporaryFileDirectory;
				isDefault = IsDefaultTemporaryFileDirectory;
			}
			// Box and button enablement follow the checkbox. Unchecking clears the text, and
			// checking restores the default marker or the recorded custom path.
			valueBox.Enabled = checkBox.Checked;
			if (!checkBox.Checked)
			{
				valueBox.Text = "";
			}
			else if (isDefault)
			{
				valueBox.Text = "初期設定";
			}
			else
			{
				valueBox.Text = text;
			}
			flatButton.Enabled = checkBox.Checked;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Dictionary keys must match those built in ExportSettings, and a default selection
		/// arrives as "". For each changed directory, the current live path is recorded as the
		/// before value unless the setting is already flagged to copy that directory. The target
		/// then becomes the after value, and Save persists all of them at once.
		/// </summary>
		private void SaveDirectorySelect(Dictionary<string, string> selectDirectories)
		{
			if (HasChangeLocalDataDirectory || HasChangeTemporaryFileDirectory)
			{
				if (HasChangeLocalDataDirectory)
				{
					if (!setting.ShouldCopyLocalDataDirectory)
					{
						setting.BeforeLocalDataDirectory = setting.FormattedLocalDataForXml(Directories.LocalData);
					}
					setting.AfterLocalDataDirectory = selectDirectories["LocalDataDirectory"];
				}
				if (HasChangeTemporaryFileDirectory)
				{
					if (!setting.ShouldCopyTemporaryDirectory)
					{
						setting.BeforeTemporaryDirectory = setting.FormattedTemporaryForXml(Directories.Temporary);
					}
					setting.AfterTemporaryDirectory = selectDirectories["TemporaryFileDirectory"];
				}
			}
			if (HasChangeCommonDataDirectory)
			{
				if (!setting.ShouldCopyCommonDataDirectory)
				{
					setting.BeforeCommonDataDirectory = setting.FormattedCommonDataForXml(Directories.CommonData);
				}
				setting.AfterCommonDataDirectory = selectDirectories["CommonDataDirectory"];
			}
			setting.Save();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A stored after value that is not default becomes the recorded path; otherwise the
		/// current live directory is recorded and flagged as default.
		/// </summary>
		private void LoadDirectorySelect()
		{
			if (!setting.IsDefaultCommonDataDirectory(setting.AfterCommonDataDirectory))
			{
				beforeCommonDataDirectory = setting.AfterCommonDataDirectory;
				IsDefaultCommonDataDirectory = false;
			}
			else
			{
				beforeCommonDataDirectory = Directories.CommonData;
				IsDefaultCommonDataDirectory = true;
			}
			if (!setting.IsDefaultLocalDataDirectory(setting.AfterLocalDataDirectory))
			{
				beforeLocalDataDirectory = setting.AfterLocalDataDirectory;
				IsDefaultLocalDataDirectory = false;
			}
			else
			{
				beforeLocalDataDirectory = Directories.LocalData;
				IsDefaultLocalDataDirectory = true;
			}
			if (!setting.IsDefaultTemporaryDirectory(setting.AfterTemporaryDirectory))
			{
				beforeTemporaryFileDirectory = setting.AfterTemporaryDirectory;
				IsDefaultTemporaryFileDirectory = false;
			}
			else
			{
				beforeTemporaryFileDirectory = Directories.Temporary;
				IsDefaultTemporaryFileDirectory = true;
			}
		}

		/// <summary>
		/// setting.Reload must come before LoadDirectorySelect so the recorded paths reflect stored
		/// values. Setting Checked raises CheckedChanged, which enables the box and button, and the
		/// explicit text then shows the custom path.
		/// </summary>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			setting.Reload();
			LoadDirectorySelect();
			if (!IsDefaultLocalDataDirectory)
			{
				checkBoxLocalDataDirectory.Checked = true;
				valueBoxLocalDataDirectory.Text = beforeLocalDataDirectory;
			}
			else
			{
				// For a default directory this only fires CheckedChanged if the box was checked,
				// so the button is disabled here directly as well.
				checkBoxLocalDataDirectory.Checked = false;
				flatButtonLocalDataDirectorySelect.Enabled = false;
			}
			if (!IsDefaultCommonDataDirectory)
			{
				checkBoxCommonDataDirectory.Checked = true;
				valueBoxCommonDataDirectory.Text = beforeCommonDataDirectory;
			}
			else
			{
				checkBoxCommonDataDirectory.Checked = false;
				flatButtonCommonDataDirectorySelect.Enabled = false;
			}
			if (!IsDefaultTemporaryFileDirectory)
			{
				checkBoxTemporaryFileDirectory.Checked = true;
				valueBoxTemporaryFileDirectory.Text = beforeTemporaryFileDirectory;
			}
			else
			{
				checkBoxTemporaryFileDirectory.Checked = false;
				flatButtonTemporaryFileDirectorySelect.Enabled = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Raw box texts go into LocalSettings: a path, the default marker, or "" when unchecked.
		/// </summary>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			string key = (data.LocalSettings["LocalFilaSaveDirectorySetting.Common"] = valueBoxCommonDataDirectory.Text);
			key = (data.LocalSettings["LocalFilaSaveDirectorySetting.Local"] = valueBoxLocalDataDirectory.Text);
			key = (data.LocalSettings["LocalFilaSaveDirectorySetting.Temporary"] = valueBoxTemporaryFileDirectory.Text);
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			string text = "初期設定";
			// Both the default marker and an unchecked box ("") become "", which the setting
			// receives as the after value for a default directory.
			dictionary["LocalDataDirectory"] = ((valueBoxLocalDataDirectory.Text != text) ? valueBoxLocalDataDirectory.Text : "");
			string commonDefaultMarker = "初期設定";
			dictionary["CommonDataDirectory"] = ((valueBoxCommonDataDirectory.Text != commonDefaultMarker) ? valueBoxCommonDataDirectory.Text : "");
			string temporaryDefaultMarker = "初期設定";
			dictionary["TemporaryFileDirectory"] = ((valueBoxTemporaryFileDirectory.Text != temporaryDefaultMarker) ? valueBoxTemporaryFileDirectory.Text : "");
			// Nothing is saved and no restart is requested unless at least one directory differs
			// from what ImportSettings recorded.
			if (IsDirectorySelectionChanged)
			{
				string item = "Forms.LocalFileSaveDirectorySettingPanel";
				data.RestartCondition.AddRestartRequiredClass(item);
				status.RequiredRestart = true;
				SaveDirectorySelect(dictionary);
			}
		}

		/// <summary>
		/// Left empty; the panel needs nothing from the dialog.
		/// </summary>
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}

		/// <summary>
		/// Builds the controls from localized resources and wires the three picker buttons to
		/// SelectButtonClick. Labels and checkboxes share CheckBox_CheckedChanged, and the path
		/// boxes are read-only, so paths change only through the picker or checkbox.
		/// </summary>
		public void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Forms.LocalFileSaveDirectorySettingPanel));
		    this.flatButtonCommonDataDirectorySelect = new ValleLia.Forms.Controls.FlatButton();
		    this.valueBoxCommonDataDirectory = new ValleLia.Forms.Controls.ValueBox();
		    this.valueBoxLocalDataDirectory = new ValleLia.Forms.Controls.ValueBox();
		    this.flatButtonLocalDataDirectorySelect = new ValleLia.Forms.Controls.FlatButton();
		    this.valueBoxTemporaryFileDirectory = new ValleLia.Forms.Controls.ValueBox();
		    this.helpIconTemporaryFileDirectory = new ValleLia.Forms.Controls.HelpIcon();
		    this.flatButtonTemporaryFileDirectorySelect = new ValleLia.Forms.Controls.FlatButton();
		    this.labelTemporaryFileDirectory = new System.Windows.Forms.Label();
		    this.labelCommonDataDirectory = new System.Windows.Forms.Label();
		    this.labelLocalDataDirectory = new System.Windows.Forms.Label();
		    this.labelTitle = new System.Windows.Forms.Label();
		    this.checkBoxCommonDataDirectory = new System.Windows.Forms.CheckBox();
		    this.checkBoxLocalDataDirectory = new System.Windows.Forms.CheckBox();
		    this.checkBoxTemporaryFileDirectory = new System.Windows.Forms.CheckBox();
		    this.SuspendLayout();

		    resources.ApplyResources(this.flatButtonCommonDataDirectorySelect, "flatButtonCommonDataDirectorySelect");
		    this.flatButtonCommonDataDirectorySelect.FlatStyle = false;
		    this.flatButtonCommonDataDirectorySelect.Name = "flatButtonCommonDataDirectorySelect";
		    this.flatButtonCommonDataDirectorySelect.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
		    this.flatButtonCommonDataDirectorySelect.ButtonClick += new System.EventHandler(this.SelectButtonClick);

		    resources.ApplyResources(this.valueBoxCommonDataDirectory, "valueBoxCommonDataDirectory");
		    this.valueBoxCommonDataDirectory.Name = "valueBoxCommonDataDirectory";
		    this.valueBoxCommonDataDirectory.ReadOnly = true;

		    resources.ApplyResources(this.valueBoxLocalDataDirectory, "valueBoxLocalDataDirectory");
		    this.valueBoxLocalDataDirectory.Name = "valueBoxLocalDataDirectory";
		    this.valueBoxLocalDataDirectory.ReadOnly = true;

		    resources.ApplyResources(this.flatButtonLocalDataDirectorySelect, "flatButtonLocalDataDirectorySelect");
		    this.flatButtonLocalDataDirectorySelect.FlatStyle = false;
		    this.flatButtonLocalDataDirectorySelect.Name = "flatButtonLocalDataDirectorySelect";
		    this.flatButtonLocalDataDirectorySelect.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
		    this.flatButtonLocalDataDirectorySelect.ButtonClick += new System.EventHandler(this.SelectButtonClick);

		    resources.ApplyResources(this.valueBoxTemporaryFileDirectory, "valueBoxTemporaryFileDirectory");
		    this.valueBoxTemporaryFileDirectory.Name = "valueBoxTemporaryFileDirectory";
		    this.valueBoxTemporaryFileDirectory.ReadOnly = true;

		    resources.ApplyResources(this.helpIconTemporaryFileDirectory, "helpIconTemporaryFileDirectory");
		    this.helpIconTemporaryFileDirectory.Name = "helpIconTemporaryFileDirectory";
		    this.helpIconTemporaryFileDirectory.PageName = "LocalFileSaveDirectorySettingPanel";

		    resources.ApplyResources(this.flatButtonTemporaryFileDirectorySelect, "flatButtonTemporaryFileDirectorySelect");
		    this.flatButtonTemporaryFileDirectorySelect.FlatStyle = false;
		    this.flatButtonTemporaryFileDirectorySelect.Name = "flatButtonTemporaryFileDirectorySelect";
		    this.flatButtonTemporaryFileDirectorySelect.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
		    this.flatButtonTemporaryFileDirectorySelect.ButtonClick += new System.EventHandler(this.SelectButtonClick);

		    resources.ApplyResources(this.labelTemporaryFileDirectory, "labelTemporaryFileDirectory");
		    this.labelTemporaryFileDirectory.Name = "labelTemporaryFileDirectory";
		    this.labelTemporaryFileDirectory.Click += new System.EventHandler(this.CheckBox_CheckedChanged);

		    resources.ApplyResources(this.labelCommonDataDirectory, "labelCommonDataDirectory");
		    this.labelCommonDataDirectory.Name = "labelCommonDataDirectory";
		    this.labelCommonDataDirectory.Click += new System.EventHandler(this.CheckBox_CheckedChanged);

		    resources.ApplyResources(this.labelLocalDataDirectory, "labelLocalDataDirectory");
		    this.labelLocalDataDirectory.Name = "labelLocalDataDirectory";
		    this.labelLocalDataDirectory.Click += new System.EventHandler(this.CheckBox_CheckedChanged);

		    resources.ApplyResources(this.labelTitle, "labelTitle");
		    this.labelTitle.Name = "labelTitle";

		    resources.ApplyResources(this.checkBoxCommonDataDirectory, "checkBoxCommonDataDirectory");
		    this.checkBoxCommonDataDirectory.Name = "checkBoxCommonDataDirectory";
		    this.checkBoxCommonDataDirectory.UseVisualStyleBackColor = true;
		    this.checkBoxCommonDataDirectory.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);

		    resources.ApplyResources(this.checkBoxLocalDataDirectory, "checkBoxLocalDataDirectory");
		    this.checkBoxLocalDataDirectory.Name = "checkBoxLocalDataDirectory";
		    this.checkBoxLocalDataDirectory.UseVisualStyleBackColor = true;
		    this.checkBoxLocalDataDirectory.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);

		    resources.ApplyResources(this.checkBoxTemporaryFileDirectory, "checkBoxTemporaryFileDirectory");
		    this.checkBoxTemporaryFileDirectory.Name = "checkBoxTemporaryFileDirectory";
		    this.checkBoxTemporaryFileDirectory.UseVisualStyleBackColor = true;
		    this.checkBoxTemporaryFileDirectory.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);

		    resources.ApplyResources(this, "$this");
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		    this.Controls.Add(this.checkBoxTemporaryFileDirectory);
		    this.Controls.Add(this.checkBoxLocalDataDirectory);
		    this.Controls.Add(this.checkBoxCommonDataDirectory);
		    this.Controls.Add(this.labelTitle);
		    this.Controls.Add(this.labelLocalDataDirectory);
		    this.Controls.Add(this.labelCommonDataDirectory);
		    this.Controls.Add(this.labelTemporaryFileDirectory);
		    this.Controls.Add(this.helpIconTemporaryFileDirectory);
		    this.Controls.Add(this.valueBoxCommonDataDirectory);
		    this.Controls.Add(this.flatButtonCommonDataDirectorySelect);
		    this.Controls.Add(this.valueBoxLocalDataDirectory);
		    this.Controls.Add(this.flatButtonLocalDataDirectorySelect);
		    this.Controls.Add(this.valueBoxTemporaryFileDirectory);
		    this.Controls.Add(this.flatButtonTemporaryFileDirectorySelect);
		    this.Name = "LocalFileSaveDirectorySettingPanel";
		    this.ResumeLayout(false);
		    this.PerformLayout();
		}
	}
}
