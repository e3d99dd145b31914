/*
 * Collects the options for writing interference results out as a scene tab: the tab name, whether
 * to output all items or only the selected ones, a filter flag, and comment fields for status,
 * topic type, date and author. The constructor restores earlier choices and the author and status
 * history from Application.Parameters. FormClosed writes them back, moving the last-used author to
 * the front and keeping custom statuses after the two built-in entries, with each list capped at
 * MaxHistoryItems. SetTabNames, called once the dialog exists, makes the tab name unique among the
 * existing tabs. buttonOK_Click keeps the dialog open while the tab name is empty.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using ValleLia.Drawing;
using Cursors = System.Windows.Forms.Cursors;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Summary description for InterferenceOutputSceneDialog.
	/// </summary>
	public class InterferenceOutputSceneDialog : Form
	{
		private Button buttonOK;
		private Button buttonCancel;
		private ComboBoxWithHeadline comboBoxWithHeadlineTabName;
		private GroupBox groupBox1;
		private CheckBox checkBoxFilter;
		private RadioButton radioButtonSelections;
		private RadioButton radioButtonAll;
		private GroupBox groupBoxBCF;
		private DateTimePicker dateTimePicker;
		private ComboBoxWithHeadline comboBoxWithHeadlineAuthor;
		private Label labelDate;
		private ComboBoxWithHeadline comboBoxWithHeadlineStatus;
		private ComboBoxWithHeadline comboBoxWithHeadlineBCFStatus;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Number of resource-defined status entries at the top of the status list. The save loop
		/// skips them, and custom statuses are inserted right after them.
		/// </summary>
		private const int DefaultStatusItems = 2;

		/// <summary>
		/// Cap on how many author and status history entries FormClosed writes back.
		/// </summary>
		private const int MaxHistoryItems = 20;

		/// <summary>
		/// Parameterless constructor for Designer.
		/// </summary>
		public InterferenceOutputSceneDialog()
		{
			// If any setup step fails, the half-built form is disposed before the exception is
			// rethrown.
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				Application.DpiHelper.SetupDefaultFont(this);

				this.comboBoxWithHeadlineBCFStatus.Items.AddRange(Application.ValueLists[nameof(BCFStatus)].ToArray());

				// The default tab name is not restored from parameters, and SetTabNames may append
				// a "(n)" suffix to it.
				this.TabName = "干渉リスト";

				// Stored values take precedence over the defaults, and both flags default to true
				// on first use.
				this.OutputAll = Application.Parameters.GetBoolean(nameof(InterferenceOutputSceneDialog) + "." + nameof(OutputAll), true);
				this.FilteredOnly = Application.Parameters.GetBoolean(nameof(InterferenceOutputSceneDialog) + "." + nameof(FilteredOnly), true);

				string defaultStatus;
				// History has not been loaded yet, so Items[0] here is the first resource entry
				// added by InitializeComponent; the literal is only a fallback for an empty list.
				if (this.comboBoxWithHeadlineStatus.Items.Count > 0)
					defaultStatus = this.comboBoxWithHeadlineStatus.Items[0].ToString();
				else
					defaultStatus = "訂正";
				this.Status = Application.Parameters.GetString(nameof(InterferenceOutputSceneDialog) + "." + nameof(Status), defaultStatus);

				this.BCFStatus = Application.Parameters.GetEnum<SceneComment.TopicTypes>(nameof(InterferenceOutputSceneDialog) + "." + nameof(BCFStatus), SceneComment.TopicTypes.Warning);

				// Author history is stored as indexed keys (Author0, Author1, ...) plus a count.
				// Empty and duplicate entries are skipped.
				int count = Application.Parameters.GetInt32(nameof(ShadingMarkup) + ".AuthorCount", 0);
				for (int i = 0; i < count; i++)
				{
					string value = "";
					string author = Application.Parameters.GetString(nameof(ShadingMarkup) + "." + nameof(ShadingMarkup.Author) + i, value);
					if (!string.IsNullOrEmpty(author) && !this.comboBoxWithHeadlineAuthor.Items.Contains(author))
						this.comboBoxWithHeadlineAuthor.Items.Add(author);
				}

				// Statuses already in the list, including the two built-in ones, are not added
				// twice.
				count = Application.Parameters.GetInt32(nameof(ShadingMarkup) + ".StatusCount", 0);
				for (int i = 0; i < count; i++)
				{
					string value = "";
					string status = Application.Parameters.GetString(nameof(ShadingMarkup) + "." + nameof(ShadingMarkup.Status) + i, value);
					if (!string.IsNullOrEmpty(status) && !this.comboBoxWithHeadlineStatus.Items.Contains(status))
						this.comboBoxWithHeadlineStatus.Items.Add(status);
				}

				this.dateTimePicker.CustomFormat = Scene.GetDisplayDateFormat();

				string valueCreationAuthor = "";
				// The last-used author goes into the text box independently of the history list.
				this.Author = Application.Parameters.GetString(nameof(ShadingMarkup) + "." + nameof(ShadingMarkup.CreationAuthor) , valueCreationAuthor);

				// Makes the filter checkbox's enabled state match the radio choice restored above.
				this.UpdatePanel();
			}
			catch
			{
				// DISPOSE して終了します. 
				this.Dispose(true);
				throw;
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InterferenceOutputSceneDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.comboBoxWithHeadlineTabName = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBoxFilter = new System.Windows.Forms.CheckBox();
			this.radioButtonSelections = new System.Windows.Forms.RadioButton();
			this.radioButtonAll = new System.Windows.Forms.RadioButton();
			this.groupBoxBCF = new System.Windows.Forms.GroupBox();
			this.dateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.comboBoxWithHeadlineAuthor = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.labelDate = new System.Windows.Forms.Label();
			this.comboBoxWithHeadlineStatus = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadlineBCFStatus = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1.SuspendLayout();
			this.groupBoxBCF.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// comboBoxWithHeadlineTabName
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineTabName, "comboBoxWithHeadlineTabName");
			this.comboBoxWithHeadlineTabName.Name = "comboBoxWithHeadlineTabName";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.checkBoxFilter);
			this.groupBox1.Controls.Add(this.radioButtonSelections);
			this.groupBox1.Controls.Add(this.radioButtonAll);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// checkBoxFilter
			// 
			resources.ApplyResources(this.checkBoxFilter, "checkBoxFilter");
			this.checkBoxFilter.Name = "checkBoxFilter";
			this.checkBoxFilter.UseVisualStyleBackColor = true;
			// 
			// radioButtonSelections
			// 
			resources.ApplyResources(this.radioButtonSelections, "radioButtonSelections");
			this.radioButtonSelections.Name = "radioButtonSelections";
			this.radioButtonSelections.TabStop = true;
			this.radioButtonSelections.UseVisualStyleBackColor = true;
			// 
			// radioButtonAll
			// 
			resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.TabStop = true;
			this.radioButtonAll.UseVisualStyleBackColor = true;
			this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButtonAll_CheckedChanged);
			// 
			// groupBoxBCF
			// 
			resources.ApplyResources(this.groupBoxBCF, "groupBoxBCF");
			this.groupBoxBCF.Controls.Add(this.dateTimePicker);
			this.groupBoxBCF.Controls.Add(this.comboBoxWithHeadlineAuthor);
			this.groupBoxBCF.Controls.Add(this.labelDate);
			this.groupBoxBCF.Controls.Add(this.comboBoxWithHeadlineStatus);
			this.groupBoxBCF.Controls.Add(this.comboBoxWithHeadlineBCFStatus);
			this.groupBoxBCF.Name = "groupBoxBCF";
			this.groupBoxBCF.TabStop = false;
			// 
			// dateTimePicker
			// 
			resources.ApplyResources(this.dateTimePicker, "dateTimePicker");
			this.dateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimePicker.Name = "dateTimePicker";
			// 
			// comboBoxWithHeadlineAuthor
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineAuthor, "comboBoxWithHeadlineAuthor");
			this.comboBoxWithHeadlineAuthor.Name = "comboBoxWithHeadlineAuthor";
			// 
			// labelDate
			// 
			resources.ApplyResources(this.labelDate, "labelDate");
			this.labelDate.Name = "labelDate";
			// 
			// comboBoxWithHeadlineStatus
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineStatus, "comboBoxWithHeadlineStatus");
			this.comboBoxWithHeadlineStatus.Items.AddRange(new object[] {
            resources.GetString("comboBoxWithHeadlineStatus.Items"),
            resources.GetString("comboBoxWithHeadlineStatus.Items1")});
			this.comboBoxWithHeadlineStatus.Name = "comboBoxWithHeadlineStatus";
			this.comboBoxWithHeadlineStatus.SelectedIndex = 0;
			// 
			// comboBoxWithHeadlineBCFStatus
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineBCFStatus, "comboBoxWithHeadlineBCFStatus");
			this.comboBoxWithHeadlineBCFStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineBCFStatus.Name = "comboBoxWithHeadlineBCFStatus";
			// 
			// InterferenceOutputSceneDialog
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBoxBCF);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.comboBoxWithHeadlineTabName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InterferenceOutputSceneDialog";
			this.ShowIcon = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.InterferenceOutputSceneDialog_FormClosed);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBoxBCF.ResumeLayout(false);
			this.groupBoxBCF.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		public string TabName
		{
			get {
				string value = comboBoxWithHeadlineTabName.Text;

				// Keeps the form reachable until the control access has finished.
				GC.KeepAlive(this);

				return value;
			}
			set {
				comboBoxWithHeadlineTabName.Text = value;

				GC.KeepAlive(this);
			}
		}

		public bool OutputAll
		{
			get {
				bool value = this.radioButtonAll.Checked;

				GC.KeepAlive(this);

				return value;
			}
			// Both radios are set explicitly so the pair always reflects the given value.
			set {
				this.radioButtonAll.Checked = value;
				this.radioButtonSelections.Checked = !value;

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The checkbox is disabled unless OutputAll is true, but its value is still returned and
		/// saved.
		/// </summary>
		public bool FilteredOnly
		{
			get {
				bool value = this.checkBoxFilter.Checked;

				GC.KeepAlive(this);

				return value;
			}
			set {
				this.checkBoxFilter.Checked = value;

				GC.KeepAlive(this);
			}
		}

		public string Status
		{
			get {
				string value = this.comboBoxWithHeadlineStatus.Text;

				GC.KeepAlive(this);

				return value;
			}
			set {
				this.comboBoxWithHeadlineStatus.Text = value;

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Stored in the combo as the enum member's name and parsed back on read.
		/// </summary>
		public SceneComment.TopicTypes BCFStatus
		{
			get {
				SceneComment.TopicTypes value = ValleLia.Math.StringConvert.ToEnum<SceneComment.TopicTypes>(this.comboBoxWithHeadlineBCFStatus.Value);

				GC.KeepAlive(this);

				return value;
			}
			set {
				this.comboBoxWithHeadlineBCFStatus.Value = value.ToString();

				GC.KeepAlive(this);
			}
		}

		public DateTime Date
		{
			get {
				DateTime value = this.dateTimePicker.Value;

				GC.KeepAlive(this);

				return value;
			}
			set {
				// Values at or below DateTimePicker.MinDateTime (for example default(DateTime))
				// are clamped, because the picker rejects values below its minimum.
				if (value > DateTimePicker.MinDateTime)
					this.dateTimePicker.Value = value;
				else
					this.dateTimePicker.Value = DateTimePicker.MinDateTime;

				GC.KeepAlive(this);
			}
		}

		public string Author
		{
			get {
				string value = this.comboBoxWithHeadlineAuthor.Text;

				GC.KeepAlive(this);

				return value;
			}
			set {
				this.comboBoxWithHeadlineAuthor.Text = value;

				GC.KeepAlive(this);
			}
		}

		private void UpdatePanel()
		{
			this.checkBoxFilter.Enabled = this.radioButtonAll.Checked;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Replaces the tab-name choices with the existing tab names, then appends "(2)", "(3)" and
		/// so on until the name is unused. For example, with "A" and tabs {"A", "A(2)"}, "A(2)"
		/// collides and the result is "A(3)".
		/// </summary>
		public void SetTabNames(string[] tabNames)
		{
			this.comboBoxWithHeadlineTabName.Items.Clear();
			this.comboBoxWithHeadlineTabName.Items.AddRange(tabNames);

			// Keeps the base name so suffixes don't stack as "A(2)(3)".
			string current = this.TabName;
			string value = this.TabName;
			int i = 2;
			while (Array.IndexOf(tabNames, value) >= 0) {
				value = string.Format("{0}({1})", current, i);
				i++;
			}
			this.TabName = value;
		}

		public void radioButtonAll_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdatePanel();
		}

		public void buttonOK_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(this.TabName))
			{
				Application.MessageBox.ShowError("タブ名が入力されていません。", "ＣＧのシーンに出力");
				// ダイアログのクローズを防止します. 
				this.DialogResult = DialogResult.None;
				this.comboBoxWithHeadlineTabName.Focus();
				return;
			}

			this.Cursor = Cursors.WaitCursor;
		}

		/// <summary>
		/// Runs on every close, whether by OK or Cancel, so the settings are saved either way.
		/// </summary>
		public void InterferenceOutputSceneDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			Application.Parameters.set_Boolean(nameof(InterferenceOutputSceneDialog) + "." + nameof(OutputAll), this.OutputAll);
			Application.Parameters.set_Boolean(nameof(InterferenceOutputSceneDialog) + "." + nameof(FilteredOnly), this.FilteredOnly);
			// This prefix matches both the indexed author keys and AuthorCount; all of them are
			// rewritten below.
			Application.Parameters.RemoveStartsWith(nameof(ShadingMarkup) + "." + nameof(ShadingMarkup.Author));
			Application.Parameters.set_String(nameof(InterferenceOutputSceneDialog) + "." + nameof(Status), this.Status);
			Application.Parameters.SetValue(nameof(InterferenceOutputSceneDialog) + "." + nameof(BCFStatus), this.BCFStatus);

			// Moves the current author to the front. For example, [B, A, C] with author A becomes
			// [A, B, C].
			string author = this.Author;
			if (!string.IsNullOrEmpty(author)) {
				if (this.comboBoxWithHeadlineAuthor.Items.Contains(author))
					this.comboBoxWithHeadlineAuthor.Items.Remove(author);
				if (this.comboBoxWithHeadlineAuthor.Items.Count == 0)
					this.comboBoxWithHeadlineAuthor.Items.Add(author);
				else
					this.comboBoxWithHeadlineAuthor.Items.Insert(0, author);
			}
			// Only non-empty strings are written, indexed from 0, and writing stops once
			// MaxHistoryItems are stored.
			int count = 0;
			foreach (object item in this.comboBoxWithHeadlineAuthor.Items)
			{
				string name = item as string;
				if (!string.IsNullOrEmpty(name)) {
					Application.Parameters.set_String(nameof(ShadingMarkup) + "." + nameof(ShadingMarkup.Author) + count, name);
					count++;
				}
				if (count == MaxHistoryItems) break;
			}
			Application.Parameters.set_Int32(nameof(ShadingMarkup) + ".AuthorCount", count);

			// A custom status is moved to index DefaultStatusItems; a built-in one (index 0 or 1)
			// is left in place. For example, [R1, R2, X, Y] with status Y becomes [R1, R2, Y, X].
			string status = this.Status;
			if (!string.IsNullOrEmpty(status)) {
				int index = this.comboBoxWithHeadlineStatus.Items.IndexOf(status);
				if (index < 0 || index >= DefaultStatusItems) {
					if (this.comboBoxWithHeadlineStatus.Items.Contains(status))
						this.comboBoxWithHeadlineStatus.Items.Remove(status);
					if (this.comboBoxWithHeadlineStatus.Items.Count == DefaultStatusItems)
						this.comboBoxWithHeadlineStatus.Items.Add(status);
					else
						this.comboBoxWithHeadlineStatus.Items.Insert(DefaultStatusItems, status);
				}
			}
			// The first DefaultStatusItems entries are skipped so that only custom statuses are
			// saved as Status0, Status1, ....
			int defaultItems = 0;
			count = 0;
			foreach (object item in this.comboBoxWithHeadlineStatus.Items)
			{
				if (defaultItems < DefaultStatusItems) {
					defaultItems ++;
					continue;
				}
				string name = item as string;
				if (!string.IsNullOrEmpty(name)) {
					Application.Parameters.set_String(nameof(ShadingMarkup) + "." + nameof(ShadingMarkup.Status) + count, name);
					defaultItems++;
					count++;
				}
				if (count == MaxHistoryItems) break;
			}
			// The constructor reads only up to this count, so stale higher-indexed keys are
			// ignored.
			Application.Parameters.set_Int32(nameof(ShadingMarkup) + ".StatusCount", count);

			// Saved even when empty, so an empty author also comes back empty next time.
			Application.Parameters.set_String(nameof(ShadingMarkup) + "." + nameof(ShadingMarkup.CreationAuthor), this.Author);

			GC.KeepAlive(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}

				GC.KeepAlive(this);
			}
			base.Dispose(disposing);
		}
	}
}
