/*
 * Edits a list of automatic connection settings in a modal form: a drop-down lists the visible
 * settings, and a panel below shows the editor for the selected one. The constructor splits the
 * incoming settings into visible items and a hidden list by setting type, and
 * GetAutomaticConnectionSettings merges both back as fresh clones. Before leaving the current
 * setting, most actions (switching selection, new, copy, edit, sort, export, closing with OK)
 * validate the panel and write its values back into the item it was showing, tracked by
 * currentPanelSelectIndex. Editor panels are created by type name and reused while consecutive
 * settings share the same panel class.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

using ValueList = ValleLia.Tools.ValueList;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Facility
{
	public class AutomaticConnectionSettingsDialog : Form
	{
		/// <summary>
		/// Every incoming setting is cloned, so edits made here do not reach the caller's
		/// collection except through GetAutomaticConnectionSettings. A null enabledTypes shows
		/// every setting; otherwise settings whose type is not in the set go to the hidden list,
		/// unseen and uneditable, yet kept for the result.
		/// </summary>
		public AutomaticConnectionSettingsDialog(AutomaticConnectionSettings automaticConnectionSettings, HashSet<AutomaticConnectionSettingType> enabledTypes, bool isBetaCmd)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			// Overrides the None border that InitializeComponent sets, so the dialog can be
			// resized.
			FormBorderStyle = FormBorderStyle.Sizable;
			hiddenSettingList = new List<AutomaticConnectionSetting>();

			foreach (AutomaticConnectionSetting setting in automaticConnectionSettings)
			{
				if (enabledTypes != null && !enabledTypes.Contains(setting.SettingType))
				{
					hiddenSettingList.Add(setting.Clone());
				}
				else
				{
					this.settingsValueBox.Items.Add(setting.Clone());
				}
			}

			this.enabledTypes = enabledTypes;
			this.isBetaCmd = isBetaCmd;

			// -1 means no setting has been shown in the panel yet, so the first selection change
			// writes nothing back into the list.
			this.currentPanelSelectIndex = -1;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void DisposeComponents()
		{
			if (components != null)
			{
				components.Dispose();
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionSettingsDialog));
			this.settingsValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label2 = new System.Windows.Forms.Label();
			this.commentLabel = new System.Windows.Forms.Label();
			this.exeTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.settingPanel = new System.Windows.Forms.Panel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.editSettingSplitFlatButton = new ValleLia.Forms.Controls.SplitFlatButton();
			this.newSettingFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.fileImportFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.fileExportFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.copySettingFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.deleteSettingFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.editContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.sortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// settingsValueBox
			// 
			resources.ApplyResources(this.settingsValueBox, "settingsValueBox");
			this.settingsValueBox.Name = "settingsValueBox";
			this.settingsValueBox.OwnerDrawItem = true;
			this.settingsValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.settingsValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.SettingsValueBox_DrawItem);
			this.settingsValueBox.SelectedIndexChanged += new System.EventHandler(this.SettingsValueBox_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// commentLabel
			// 
			resources.ApplyResources(this.commentLabel, "commentLabel");
			this.commentLabel.BorderStyle = BorderStyle.Fixed3D;
			this.commentLabel.Name = "commentLabel";
			// 
			// exeTypeValueBox
			// 
			resources.ApplyResources(this.exeTypeValueBox, "exeTypeValueBox");
			this.exeTypeValueBox.Name = "exeTypeValueBox";
			this.exeTypeValueBox.ReadOnly = true;
			// 
			// settingPanel
			// 
			resources.ApplyResources(this.settingPanel, "settingPanel");
			this.settingPanel.Name = "settingPanel";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// editSettingSplitFlatButton
			// 
			resources.ApplyResources(this.editSettingSplitFlatButton, "editSettingSplitFlatButton");
			this.editSettingSplitFlatButton.FlatStyle = false;
			this.editSettingSplitFlatButton.HelpTopic = null;
			this.editSettingSplitFlatButton.Name = "editSettingSplitFlatButton";
			this.editSettingSplitFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.SplitFlatButton.TextAlignment.Center;
			this.editSettingSplitFlatButton.DropDownButtonClick += EditSettingSplitFlatButton_DropDownButtonClick;
			this.editSettingSplitFlatButton.ButtonClick += EditSettingSplitFlatButton_ButtonClick;
			// 
			// newSettingFlatButton
			// 
			resources.ApplyResources(this.newSettingFlatButton, "newSettingFlatButton");
			this.newSettingFlatButton.FlatStyle = false;
			this.newSettingFlatButton.Name = "newSettingFlatButton";
			this.newSettingFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.newSettingFlatButton.ButtonClick += NewSettingFlatButton_ButtonClick;
			// 
			// fileImportFlatButton
			// 
			resources.ApplyResources(this.fileImportFlatButton, "fileImportFlatButton");
			this.fileImportFlatButton.FlatStyle = false;
			this.fileImportFlatButton.Name = "fileImportFlatButton";
			this.fileImportFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.fileImportFlatButton.ButtonClick += FileImportFlatButton_ButtonClick;
			// 
			// fileExportFlatButton
			// 
			resources.ApplyResources(this.fileExportFlatButton, "fileExportFlatButton");
			this.fileExportFlatButton.FlatStyle = false;
			this.fileExportFlatButton.Name = "fileExportFlatButton";
			this.fileExportFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.fileExportFlatButton.ButtonClick += FileExportFlatButton_ButtonClick;
			// 
			// copySettingFlatButton
			// 
			resources.ApplyResources(this.copySettingFlatButton, "copySettingFlatButton");
			this.copySettingFlatButton.FlatStyle = false;
			this.copySettingFlatButton.Name = "copySettingFlatButton";
			this.copySettingFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.copySettingFlatButton.ButtonClick += CopySettingFlatButton_ButtonClick;
			// 
			// deleteSettingFlatButton
			// 
			resources.ApplyResources(this.deleteSettingFlatButton, "deleteSettingFlatButton");
			this.deleteSettingFlatButton.FlatStyle = false;
			this.deleteSettingFlatButton.Name = "deleteSettingFlatButton";
			this.deleteSettingFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.deleteSettingFlatButton.ButtonClick += DeleteSettingFlatButton_ButtonClick;
			// 
			// editContextMenuStrip
			// 
			this.editContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.sortToolStripMenuItem });
			this.editContextMenuStrip.Name = "contextMenuStrip1";
			resources.ApplyResources(this.editContextMenuStrip, "editContextMenuStrip");
			// 
			// sortToolStripMenuItem
			// 
			this.sortToolStripMenuItem.Name = "sortToolStripMenuItem";
			resources.ApplyResources(this.sortToolStripMenuItem, "sortToolStripMenuItem");
			this.sortToolStripMenuItem.Click += SortToolStripMenuItem_Click;
			// 
			// AutomaticConnectionSettingsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.deleteSettingFlatButton);
			this.Controls.Add(this.copySettingFlatButton);
			this.Controls.Add(this.fileExportFlatButton);
			this.Controls.Add(this.fileImportFlatButton);
			this.Controls.Add(this.newSettingFlatButton);
			this.Controls.Add(this.editSettingSplitFlatButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.settingPanel);
			this.Controls.Add(this.exeTypeValueBox);
			this.Controls.Add(this.commentLabel);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.settingsValueBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutomaticConnectionSettingsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AutomaticConnectionSettingsDialog_FormClosing);
			this.editContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private ValleLia.Forms.Controls.ValueBox settingsValueBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label commentLabel;
		private ValleLia.Forms.Controls.ValueBox exeTypeValueBox;
		/// <summary>
		/// Host for the editor panel; SetSettingPanel swaps editor panels in and out of it.
		/// </summary>
		private System.Windows.Forms.Panel settingPanel;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		/// <summary>
		/// Its main part opens the edit dialog; its drop-down part opens editContextMenuStrip,
		/// which holds the sort command.
		/// </summary>
		private ValleLia.Forms.Controls.SplitFlatButton editSettingSplitFlatButton;
		private ValleLia.Forms.Controls.FlatButton newSettingFlatButton;
		private ValleLia.Forms.Controls.FlatButton fileImportFlatButton;
		private ValleLia.Forms.Controls.FlatButton fileExportFlatButton;
		private ValleLia.Forms.Controls.FlatButton copySettingFlatButton;
		private ValleLia.Forms.Controls.FlatButton deleteSettingFlatButton;
		private System.Windows.Forms.ContextMenuStrip editContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem sortToolStripMenuItem;
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// Returns the first child of settingPanel that implements the panel interface, or null
		/// when no editor is shown, such as with no selection, an empty list or a panel class that
		/// failed to load.
		/// </summary>
		public IAutomaticConnectionSettingPanel ActiveSettingPanel
		{
			get
			{
				foreach (Control control in this.settingPanel.Controls)
				{
					IAutomaticConnectionSettingPanel setting = control as IAutomaticConnectionSettingPanel;

					if (setting != null)
					{
						GC.KeepAlive(this);
						return setting;
					}
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		public int SelectedIndex
		{
			get
			{
				int result = this.settingsValueBox.SelectedIndex;
				GC.KeepAlive(this);
				return result;
			}
			// Any index outside 0..Count-1 clears the selection instead of throwing; with 3 items,
			// setting 5 or -2 both give -1.
			set
			{
				if (value >= 0 && value < settingsValueBox.Items.Count)
					this.settingsValueBox.SelectedIndex = value;
				else
					this.settingsValueBox.SelectedIndex = -1;
				GC.KeepAlive(this);
			}
		}

		public AutomaticConnectionSetting SelectedSetting
		{
			get
			{
				AutomaticConnectionSetting result = this.settingsValueBox.SelectedItem as AutomaticConnectionSetting;
				GC.KeepAlive(this);
				return result;
			}
		}

		public void SetEnabledOKButton(bool enabled)
		{
			this.okButton.Enabled = enabled;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns true when there is no panel to check. Otherwise the panel decides; on failure
		/// its messages are appended one per line after a general header and shown in an error box
		/// titled with the dialog's caption, and false tells the caller to abort its action.
		/// </summary>
		private bool IsValidParametersAndErrorMessage()
		{
			if (ActiveSettingPanel == null)
				return true;

			string[] messages = null;

			if (ActiveSettingPanel.IsValidParameters(ref messages))
			{
				GC.KeepAlive(this);
				return true;
			}

			string message = "不正な入力値が存在します。";

			if (messages != null)
			{
				foreach (var str in messages)
				{
					message += "\r\n・" + str;
				}
			}

			Application.MessageBox.ShowError(message, this.Text);

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// The panel type is found by name: for SettingClassTypeName "X" the class is
		/// ValleLia.Commands.Facility.AutomaticConnectionXSettingPanel, built with this dialog as
		/// its only constructor argument. Any failure yields null, and the setting then shows with
		/// no panel.
		/// </summary>
		private UserControl CreateSettingPanel(AutomaticConnectionSetting setting)
		{
			string panelTypeName = "SettingPanel";
			string localTypeName = "AutomaticConnection" + setting.SettingClassTypeName + panelTypeName;
			string assemblyName = "ValleLia.Commands.Facility";
			string className = assemblyName + "." + localTypeName;

			UserControl control = null;

			try
			{
				control = AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, className, false,
				BindingFlags.Default, null, new object[] { this }, null, null) as UserControl;

				// Tag records which panel class this is; SetSettingPanel compares it with the next
				// setting's class name to decide whether the panel can be reused.
				if (control != null)
					control.Tag = setting.SettingClassTypeName;
			}
			catch (Exception)
			{
				control = null;
			}
			GC.KeepAlive(this);
			return control;
		}

		/// <summary>
		/// Shows the editor for a setting, or removes it when setting is null. If the current
		/// panel's Tag matches the setting's class name, the same panel is reused and just receives
		/// the new setting. Otherwise a new panel is docked in and the old one is removed and
		/// disposed afterwards; if creation fails, the old panel is still removed and the area
		/// stays empty.
		/// </summary>
		private void SetSettingPanel(AutomaticConnectionSetting setting)
		{
			Control currentControl = null;

			foreach (Control control in this.settingPanel.Controls)
			{
				if (control is IAutomaticConnectionSettingPanel)
				{
					currentControl = control;
					break;
				}
			}

			bool hasControl = true;

			if (setting != null)
			{
				// isCreate is true when there is no panel yet or it was built for another class,
				// e.g. a panel tagged "A" while the setting's class name is "B".
				bool isCreate = !((currentControl != null) && ((string)(currentControl.Tag) == setting.SettingClassTypeName));
				IAutomaticConnectionSettingPanel panel = null;

				if (isCreate)
				{
					var newControl = CreateSettingPanel(setting);

					if (newControl != null)
					{
						panel = newControl as IAutomaticConnectionSettingPanel;
						newControl.Dock = DockStyle.Fill;
						this.settingPanel.Controls.Add(newControl);
					}
				}
				else
				{
					panel = currentControl as IAutomaticConnectionSettingPanel;
					// hasControl false marks the reuse path, which must return before the removal
					// below would take away the panel just reused.
					hasControl = false;
				}

				if (panel != null)
					panel.SetSetting(setting);

				if (!hasControl)
				{
					GC.KeepAlive(this);
					return;
				}
			}

			// Reached for a null setting or after a new panel was added; currentControl is the
			// previous panel, so removing it leaves the new one as ActiveSettingPanel.
			this.settingPanel.Controls.Remove(currentControl);
			if (currentControl != null)
				currentControl.Dispose();

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Builds a new collection of clones, which stays valid after the dialog is disposed.
		/// Hidden settings go first when isBetaCmd is set and last otherwise: with hidden [H] and
		/// visible [A, B], the order is H, A, B or A, B, H.
		/// </summary>
		public AutomaticConnectionSettings GetAutomaticConnectionSettings()
		{
			AutomaticConnectionSettings connectionSettings = new AutomaticConnectionSettings();

			if (isBetaCmd)
			{
				foreach (var setting in hiddenSettingList)
				{
					connectionSettings.Add(setting.Clone());
				}
			}

			for (int n = 0; n < this.settingsValueBox.Items.Count; n++)
			{
				AutomaticConnectionSetting setting = (AutomaticConnectionSetting)this.settingsValueBox.Items[n];
				connectionSettings.Add(setting.Clone());
			}

			if (!isBetaCmd)
			{
				foreach (var setting in hiddenSettingList)
				{
					connectionSettings.Add(setting.Clone());
				}
			}

			GC.KeepAlive(this);
			return connectionSettings;
		}

		/// <summary>
		/// Names of the visible settings only; hidden settings' names are not included, so new,
		/// copied, edited and imported names are checked only against the list the user sees.
		/// </summary>
		private StringCollection GetUsedNames()
		{
			StringCollection result = new StringCollection();

			for (int n = 0; n < this.settingsValueBox.Items.Count; n++)
			{
				AutomaticConnectionSetting setting = (AutomaticConnectionSetting)this.settingsValueBox.Items[n];
				result.Add(setting.SettingName);
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Commits the panel's edits. The values are also saved into Application.Parameters under a
		/// prefix per setting type, the same prefix New and type-changing Edit load from, so a
		/// newly created setting starts from the values last committed for its type.
		/// </summary>
		private void UpdateCurrentPanelSettingToComboItem()
		{
			if (ActiveSettingPanel != null)
			{
				AutomaticConnectionSetting setting = ActiveSettingPanel.GetSetting();

				setting.Save(Application.Parameters, "AutomaticConnectionSetting." + setting.SettingType.ToString() + ".", true);

				// The item is written at currentPanelSelectIndex, the index the panel was showing,
				// not the current SelectedIndex, because during a selection change the list
				// already points at the new item while the panel still holds the old one.
				if (this.currentPanelSelectIndex >= 0)
				{
					int n = this.currentPanelSelectIndex;

					if (n < this.settingsValueBox.Items.Count)
					{
						this.settingsValueBox.Items[n] = setting;
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Set while Sort rebuilds the list so the selection handler does not validate or commit
		/// during the clear and re-add.
		/// </summary>
		private bool isSkipEvent;
		/// <summary>
		/// Index of the item the panel is showing; -1 when none.
		/// </summary>
		private int currentPanelSelectIndex;
		/// <summary>
		/// One-shot flag: when validation fails the handler reverts the selection, and this makes
		/// it ignore the change event raised by that revert.
		/// </summary>
		private bool isNoChangeCurrentPanelSelectIndex;
		/// <summary>
		/// Null means every type is allowed; it also limits the types offered by the edit dialog
		/// and those accepted on import.
		/// </summary>
		private HashSet<AutomaticConnectionSettingType> enabledTypes;
		/// <summary>
		/// Decides whether hidden settings come before or after visible ones in
		/// GetAutomaticConnectionSettings.
		/// </summary>
		private bool isBetaCmd;
		/// <summary>
		/// Clones of settings whose type is not enabled; they are never shown, only passed back.
		/// </summary>
		private List<AutomaticConnectionSetting> hiddenSettingList;

		/// <summary>
		/// Runs after the selection has already changed, so validation checks the panel still
		/// showing the previous item. If invalid, the selection is set back to
		/// currentPanelSelectIndex and the flag swallows the event that causes.
		/// </summary>
		private void SettingsValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.isSkipEvent)
				return;

			if (this.isNoChangeCurrentPanelSelectIndex)
			{
				this.isNoChangeCurrentPanelSelectIndex = false;
				return;
			}

			if (!IsValidParametersAndErrorMessage())
			{
				this.isNoChangeCurrentPanelSelectIndex = true;
				this.settingsValueBox.SelectedIndex = this.currentPanelSelectIndex;
				GC.KeepAlive(this);
				return;
			}

			// Writes the previous item's edits back before currentPanelSelectIndex moves to the
			// new index.
			UpdateCurrentPanelSettingToComboItem();

			this.currentPanelSelectIndex = this.settingsValueBox.SelectedIndex;

			// With an empty list, OK and every editing control except New and Import are disabled.
			bool exists = (this.settingsValueBox.Items.Count != 0);

			this.okButton.Enabled = exists;
			this.settingsValueBox.Enabled = exists;
			this.commentLabel.Enabled = exists;
			this.label2.Enabled = exists;
			this.exeTypeValueBox.Enabled = exists;
			this.settingPanel.Enabled = exists;
			this.editSettingSplitFlatButton.Enabled = exists;
			this.deleteSettingFlatButton.Enabled = exists;
			this.fileExportFlatButton.Enabled = exists;
			this.copySettingFlatButton.Enabled = exists;

			int selectedIndex = this.settingsValueBox.SelectedIndex;

			this.commentLabel.Text = "";
			this.exeTypeValueBox.Value = "";

			// With no selection, the comment and type box stay blank and the existing panel is
			// left as it is.
			if (selectedIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			var select = this.SelectedSetting;

			if (select != null)
			{
				this.commentLabel.Text = select.Comment;

				// Shows the display name of the setting type from a value list; a type with no
				// entry falls back to the list's Unknown entry.
				ValueList valueList = Application.ValueLists["AutomaticConnectionSettingType"];

				string valName = valueList.get_NameOfValue(((AutomaticConnectionSettingType)(select.SettingType)).ToString());

				if (string.IsNullOrEmpty(valName))
				{
					valName = valueList.get_NameOfValue("Unknown");
				}

				this.exeTypeValueBox.Value = valName;

				// With this debug switch on, refrigerant or drain settings also show their system
				// purpose after a slash.
				if (Application.get_Debug("自動接続のシステム用途表示")
					&& (typeof(AutomaticConnectionRefrigerantOrDrainSetting).IsInstanceOfType(select)))
				{
					var systemPurpose = ((AutomaticConnectionRefrigerantOrDrainSetting)select).SystemPurpose;
					this.exeTypeValueBox.Value += "/" + systemPurpose;

				}
				SetSettingPanel(select);
			}
		}

		/// <summary>
		/// Draws each item as an icon plus the setting name; the icon key is built from the type,
		/// so type X gives "Cmd.Facility.AutomaticConnectionXCreate". Indexes outside the list draw
		/// nothing.
		/// </summary>
		private void SettingsValueBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index >= 0)
			{
				var box = this.settingsValueBox;

				if (e.Index < box.Items.Count)
				{
					var setting = (AutomaticConnectionSetting)this.settingsValueBox.Items[e.Index];
					string imageName = "Cmd.Facility.AutomaticConnection" + setting.SettingType.ToString() + "Create";
					System.Drawing.Color backColor = e.BackColor;
					System.Drawing.Color foreColor = e.ForeColor;
					System.Drawing.Rectangle bounds = e.Bounds;
					string name = setting.SettingName;

					Forms.ControlPaint.DrawImageItem(e.Graphics, imageName, name, e.Font, bounds, foreColor, backColor);
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Validates and commits the current panel first; committing also refreshes the saved
		/// per-type values that Load reads below.
		/// </summary>
		private void NewSettingFlatButton_ButtonClick(object sender, EventArgs e)
		{
			if (!IsValidParametersAndErrorMessage())
				return;

			UpdateCurrentPanelSettingToComboItem();

			var enabled = enabledTypes;
			var settingsEditForm = new AutomaticConnectionSettingsEditDialog(GetUsedNames(), enabled);

			if (Application.ModalDialog.Show(settingsEditForm, this) == DialogResult.OK)
			{
				AutomaticConnectionSetting connectionSetting = AutomaticConnectionSetting.Create(settingsEditForm.SettingType);

				// The factory returns null for a type it does not know; that is raised as an
				// exception rather than adding an empty item.
				if (connectionSetting == null)
					throw new Exception("不明な設定方法が指定されました。");

				connectionSetting.Load(Application.Parameters, "AutomaticConnectionSetting." + connectionSetting.SettingType.ToString() + ".", true);
				connectionSetting.SettingName = settingsEditForm.SettingName;
				connectionSetting.Comment = settingsEditForm.SettingComment;

				// Adding then selecting the last index fires the selection handler, which commits
				// the previous item and builds the panel for the new one.
				this.settingsValueBox.Items.Add(connectionSetting);
				int index = this.settingsValueBox.Items.Count - 1;
				this.settingsValueBox.SelectedIndex = index;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The source is the selected setting just refreshed from the panel, so the copy includes
		/// unsaved edits. The edit dialog is prefilled with a prefixed name and the source comment,
		/// and its type is fixed so Copy receives a source of the same type.
		/// </summary>
		private void CopySettingFlatButton_ButtonClick(object sender, EventArgs e)
		{
			if (!IsValidParametersAndErrorMessage())
				return;

			UpdateCurrentPanelSettingToComboItem();

			var copySetting = this.SelectedSetting;

			if (copySetting != null)
			{
				var enabled = enabledTypes;
				var settingsEditForm = new AutomaticConnectionSettingsEditDialog(GetUsedNames(), enabled);

				settingsEditForm.SettingType = copySetting.SettingType;
				settingsEditForm.SettingName = "コピー ～ " + copySetting.SettingName;
				settingsEditForm.SettingComment = copySetting.Comment;
				settingsEditForm.SetSettingTypeFixed();

				if (Application.ModalDialog.Show(settingsEditForm, this) == DialogResult.OK)
				{
					AutomaticConnectionSetting connectionSetting = AutomaticConnectionSetting.Create(settingsEditForm.SettingType);

					if (connectionSetting == null)
						throw new Exception("不明な設定方法が指定されました。");

					// Copy takes the values from the source; name and comment come from the dialog
					// afterwards.
					connectionSetting.Copy(copySetting);
					connectionSetting.SettingName = settingsEditForm.SettingName;
					connectionSetting.Comment = settingsEditForm.SettingComment;

					this.settingsValueBox.Items.Add(connectionSetting);
					int index = this.settingsValueBox.Items.Count - 1;
					this.settingsValueBox.SelectedIndex = index;
					GC.KeepAlive(this);
				}
			}
		}
		private void EditSettingSplitFlatButton_ButtonClick(object sender, EventArgs e)
		{
			if (!IsValidParametersAndErrorMessage())
				return;

			UpdateCurrentPanelSettingToComboItem();

			var selectedSetting = this.SelectedSetting;

			if (selectedSetting != null)
			{
				// The item's own name is removed from the used names so keeping the name unchanged
				// is not treated as a duplicate.
				var usedNames = GetUsedNames();

				usedNames.Remove(selectedSetting.SettingName);

				var settingsEditForm = new AutomaticConnectionSettingsEditDialog(usedNames, enabledTypes);

				settingsEditForm.SettingType = selectedSetting.SettingType;
				settingsEditForm.SettingName = selectedSetting.SettingName;
				settingsEditForm.SettingComment = selectedSetting.Comment;

				if (Application.ModalDialog.Show(settingsEditForm, this) == DialogResult.OK)
				{
					// Same type: name and comment are changed in place on the existing object, and
					// the panel gets the setting again so it reflects them.
					if (selectedSetting.SettingType == settingsEditForm.SettingType)
					{
						selectedSetting.SettingName = settingsEditForm.SettingName;
						var comment = settingsEditForm.SettingComment;
						selectedSetting.Comment = comment;
						this.commentLabel.Text = comment;
						var panel = ActiveSettingPanel;
						if (panel != null)
						{
							panel.SetSetting(selectedSetting);
						}
					}
					else
					{
						// Changed type: a fresh setting of the new type, with the per-type saved
						// values, replaces the item at the same index; values of the old type are
						// not carried over.
						AutomaticConnectionSetting connectionSetting = AutomaticConnectionSetting.Create(settingsEditForm.SettingType);

						if (connectionSetting == null)
							throw new Exception("不明な設定方法が指定されました。");

						connectionSetting.Load(Application.Parameters, "AutomaticConnectionSetting." + connectionSetting.SettingType.ToString() + ".", true);
						connectionSetting.SettingName = settingsEditForm.SettingName;
						connectionSetting.Comment = settingsEditForm.SettingComment;

						this.settingsValueBox.Items[this.settingsValueBox.SelectedIndex] = connectionSetting;

						// The selection index stays the same, so no change event fires. The old
						// panel is removed first and the handler is called directly: with no
						// panel, validation passes and nothing is committed over the new item,
						// then the new type's panel is created.
						SetSettingPanel(null);
						SettingsValueBox_SelectedIndexChanged(this, null);
					}
					// Redraws the list so the edited item shows its new name and icon.
					this.settingsValueBox.Invalidate();
					GC.KeepAlive(this);
				}
			}
		}
		private void EditSettingSplitFlatButton_DropDownButtonClick(object sender, EventArgs e)
		{
			var button = this.editSettingSplitFlatButton;

			// Opens the menu just below the button's left edge.
			this.editContextMenuStrip.Show(button, 0, this.editSettingSplitFlatButton.Height);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Works on clones and replaces the list only on OK. The selected item is found again by
		/// name afterwards; if names repeat, the first match wins.
		/// </summary>
		private void SortToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (!IsValidParametersAndErrorMessage())
				return;

			UpdateCurrentPanelSettingToComboItem();

			int n;
			string selectSettingName = null;
			List<AutomaticConnectionSetting> settingList = new List<AutomaticConnectionSetting>();

			for (n = 0; n < this.settingsValueBox.Items.Count; n++)
			{
				var setting = this.settingsValueBox.Items[n] as AutomaticConnectionSetting;

				if (setting != null)
				{
					if (n == this.settingsValueBox.SelectedIndex)
						selectSettingName = setting.SettingName;

					settingList.Add(setting.Clone());
				}
			}

			var sortDialog = new AutomaticConnectionSettingsSortDialog();

			sortDialog.SetAutomaticConnectionSettingList(settingList, this.settingsValueBox.SelectedIndex);

			if (Application.ModalDialog.Show(sortDialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			// Suppresses the selection handler while the list is rebuilt, since its commit would
			// write the panel into whatever item sits at the old index.
			this.isSkipEvent = true;

			var outList = sortDialog.GetAutomaticConnectionSettingList();

			this.settingsValueBox.Items.Clear();

			foreach (var setting in outList)
			{
				this.settingsValueBox.Items.Add(setting.Clone());
			}

			if (!string.IsNullOrEmpty(selectSettingName))
			{
				for (n = 0; n < outList.Count; n++)
				{
					if (outList[n].SettingName == selectSettingName)
					{
						this.settingsValueBox.SelectedIndex = n;
						break;
					}
				}
			}

			// The panel still shows the same setting, now at its new position; updating the index
			// keeps the next commit going to that item.
			this.currentPanelSelectIndex = this.settingsValueBox.SelectedIndex;

			this.isSkipEvent = false;
		}

		private void DeleteSettingFlatButton_ButtonClick(object sender, EventArgs e)
		{
			// Deletion skips validation because the panel is discarded. SetSettingPanel(null) runs
			// before the removal so that a selection event raised meanwhile finds no panel, passes
			// validation and commits nothing.
			var selectedSetting = this.SelectedSetting;

			if (selectedSetting == null)
				return;

			if (Application.MessageBox.ShowInformationYesNo("設定を削除しますか？", "設定の削除") != DialogResult.Yes)
			{
				GC.KeepAlive(this);
				return;
			}

			SetSettingPanel(null);

			var box = this.settingsValueBox;
			int select = box.SelectedIndex;

			box.Items.RemoveAt(select);

			if (box.Items.Count == 0)
			{
				this.settingsValueBox.SelectedIndex = -1;
			}
			else
			{
				// The previous item becomes selected: deleting index 3 selects 2, while deleting
				// index 0 selects the new index 0.
				int n = this.currentPanelSelectIndex - 1;

				select = n < 0 ? 0 : n;

				this.settingsValueBox.SelectedIndex = select;

				// True only when currentPanelSelectIndex was 0; setting the same index may raise
				// no change event, so the handler is called directly to load the new first item's
				// panel.
				if (this.currentPanelSelectIndex == select)
				{
					SettingsValueBox_SelectedIndexChanged(this, null);
				}
			}
		}

		private void FileImportFlatButton_ButtonClick(object sender, EventArgs e)
		{
			// Import validates but does not commit here; the panel's edits are committed when the
			// first imported item is selected below.
			if (!IsValidParametersAndErrorMessage())
				return;

			OpenFileDialog dialog = new OpenFileDialog();

			string parameterName = "AutomaticConnectionSettingDialog.SaveFolder";

			dialog.InitialDirectory = Application.Parameters.GetDirectory(parameterName);
			dialog.Filter = "Rebro 自動接続ファイル (*.RebroAutomaticConnection;*.RebroAutoConnection)|*.RebroAutomaticConnection;*.RebroAutoConnection";
			dialog.RestoreDirectory = true;
			dialog.DefaultExt = "RebroAutomaticConnection";
			dialog.Title = "設定の読み込み";

			if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
			{
				GC.KeepAlive(this);
				return;
			}

			// The chosen folder is stored under the same key export uses, so both file dialogs
			// start there next time.
			Application.Parameters.set_String("AutomaticConnectionSettingDialog.SaveFolder", Path.GetDirectoryName(dialog.FileName));

			var usedNames = new List<string>();

			foreach (var name in GetUsedNames())
			{
				usedNames.Add(name);
			}

			AutomaticConnectionSettings connectionSettings = new AutomaticConnectionSettings();

			bool result;
			string oldExtension = ".RebroAutoConnection";

			// Files with the older extension go through the legacy loader; others use the current
			// format.
			if (Path.GetExtension(dialog.FileName) == oldExtension)
			{
				result = connectionSettings.LoadOldVersion(dialog.FileName);
			}
			else
			{
				result = connectionSettings.Load(dialog.FileName);
			}

			if (result)
			{
				var unsuppotedNameList = new List<string>();
				bool selectFirst = false;

				// Settings of types that are not enabled are skipped and listed afterwards. The
				// rest get names unique against the visible names and those already imported from
				// this file, so several imported settings sharing an existing name all end up
				// distinct.
				foreach (AutomaticConnectionSetting setting in connectionSettings)
				{
					if (enabledTypes != null && !enabledTypes.Contains(setting.SettingType))
					{
						unsuppotedNameList.Add(setting.SettingName);
					}
					else
					{
						var name = setting.SettingName;

						name = StringConvert.GetUniqueName(name, usedNames);

						setting.SettingName = name;
						this.settingsValueBox.Items.Add(setting);
						usedNames.Add(name);

						// Only the first imported setting is selected; that selection commits the
						// old panel and shows the new item.
						if (!selectFirst)
						{
							var index = this.settingsValueBox.Items.Count - 1;
							this.settingsValueBox.SelectedIndex = index;
							selectFirst = true;
						}
					}
				}

				if (unsuppotedNameList.Count != 0)
				{
					var message = "下記の設定は未対応なので読み飛ばしました。";

					foreach (var name in unsuppotedNameList)
					{
						message += "\r\n・" + name;
					}
					Application.MessageBox.ShowError(message, this.Text);
				}
			}
			GC.KeepAlive(this);
		}

		private void FileExportFlatButton_ButtonClick(object sender, EventArgs e)
		{
			if (!IsValidParametersAndErrorMessage())
				return;

			UpdateCurrentPanelSettingToComboItem();

			// With this debug switch on, the whole result, hidden settings included, is saved to a
			// fixed file in the local data folder without asking.
			if (Application.get_Debug("自動接続設定"))
			{
				string fileName = "AutomaticConnectionSettings.xml";
				AutomaticConnectionSettings connectionSettings = GetAutomaticConnectionSettings();

				connectionSettings.Save(Application.Directories.DefaultLocalDataFiles + fileName);
			}
			else
			{
				// Otherwise only the selected setting is exported, wrapped in a one-item
				// collection; the suggested file name is built from the setting name and made
				// unique within the start folder.
				AutomaticConnectionSetting connectionSetting = this.SelectedSetting;

				if (connectionSetting == null)
					return;

				AutomaticConnectionSettings connectionSettings = new AutomaticConnectionSettings();

				connectionSettings.Add(connectionSetting);
				
				SaveFileDialog dialog = new SaveFileDialog();
				string parameterName = "AutomaticConnectionSettingDialog.SaveFolder";
				
				dialog.InitialDirectory = Application.Parameters.GetDirectory(parameterName);
				dialog.Filter = "Rebro 自動接続ファイル (*.RebroAutomaticConnection)|*.RebroAutomaticConnection";
				dialog.RestoreDirectory = true;
				dialog.DefaultExt = "RebroAutomaticConnection";
				dialog.Title = "設定の保存";

				string extension = "RebroAutomaticConnection";
				string settingName = connectionSetting.SettingName;
				string formatNamePattern = "自動接続（{0})";

				dialog.FileName = StringConvert.GetUniqueFileName(dialog.InitialDirectory, string.Format(formatNamePattern, settingName), extension, true, false);

				if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
				{
					GC.KeepAlive(this);
					return;
				}

				Application.Parameters.set_String("AutomaticConnectionSettingDialog.SaveFolder", Path.GetDirectoryName(dialog.FileName));

				connectionSettings.Save(dialog.FileName);
			}
			GC.KeepAlive(this);
		}
		private void AutomaticConnectionSettingsDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Only closing with OK is checked. An invalid panel cancels the close so the user can
			// correct it; the final commit makes the panel's edits part of what
			// GetAutomaticConnectionSettings returns.
			if (this.DialogResult != DialogResult.OK)
				return;

			if (!IsValidParametersAndErrorMessage())
			{
				e.Cancel = true;
				GC.KeepAlive(this);
				return;
			}
			UpdateCurrentPanelSettingToComboItem();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing"><c>true</c> の場合はマネージ リソースと基底クラスのリソースの両方を破棄します。<c>false</c>の場合は基底クラスのリソースのみを破棄します。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The finally block disposes the base form even if disposing the components
				// throws.
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose (false);
			}
		}
	}
}
