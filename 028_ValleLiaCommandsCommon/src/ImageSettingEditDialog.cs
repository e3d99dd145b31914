/*
 * Modal form that edits an image setting's name, file path and path mode, either for a new setting
 * or an existing one. The constructor fills the controls with skipEvent raised, so the change
 * handlers don't mark the fields as changed. After that, each user edit sets its changed flag, and
 * callers read these flags along with the values. Pressing OK runs the checks in FormClosing,
 * which cancels the close at the first failure. FormClosed then saves the chosen path mode as the
 * default for later additions.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Common
{
	public class ImageSettingEditDialog : Form
	{
		private Label label1;

		private Label label2;

		private ValueBox nameValueBox;

		private ValueBox pathValueBox;

		private RadioButton absoluteRadioButton;

		private RadioButton relativeRadioButton;

		private FlatButton browseButton;

		private Button cancelButton;

		private Button okButton;

		private Container components;

		/// <summary>
		/// Names that block OK outright because a setting with that name already exists.
		/// </summary>
		private StringCollection usingNames;

		/// <summary>
		/// Names that only raise a yes/no warning; any answer but Yes cancels the close.
		/// </summary>
		private StringCollection usingNamesOne;

		private bool additionMode;

		private bool embedded;

		/// <summary>
		/// True only while the constructor fills the controls, so those changes are not counted as
		/// user edits.
		/// </summary>
		private bool skipEvent;

		private bool nameChanged;

		private bool pathChanged;

		private bool relativePathChanged;

		public new string Name
		{
			get
			{
				string text = nameValueBox.Text;
				GC.KeepAlive(this);
				return text;
			}
			set
			{
				nameValueBox.Text = value;
				GC.KeepAlive(this);
			}
		}

		public string Path
		{
			get
			{
				string text = pathValueBox.Text;
				GC.KeepAlive(this);
				return text;
			}
			set
			{
				pathValueBox.Text = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 0 is absolute, 1 is relative and 2 is neither button checked. The setter ignores values
		/// outside 0 to 2 and leaves the buttons unchanged.
		/// </summary>
		public int RelativePath
		{
			get
			{
				if (absoluteRadioButton.Checked)
				{
					GC.KeepAlive(this);
					return 0;
				}
				if (relativeRadioButton.Checked)
				{
					GC.KeepAlive(this);
					return 1;
				}
				return 2;
			}
			set
			{
				switch (value)
				{
				case 0:
					relativeRadioButton.Checked = false;
					absoluteRadioButton.Checked = true;
					break;
				case 1:
					relativeRadioButton.Checked = true;
					absoluteRadioButton.Checked = false;
					break;
				case 2:
					relativeRadioButton.Checked = false;
					absoluteRadioButton.Checked = false;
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
		/// If any step throws, initialized stays false and the finally block disposes the
		/// half-built form before the exception propagates.
		/// </summary>
		public ImageSettingEditDialog(bool additionMode, bool embedded, string name, string path, int relativePath, StringCollection usingNames, StringCollection usingNamesOne)
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				base.MinimumSize = base.Size;
				base.MaximumSize = new Size(DpiHelper.ToDevice(1280), base.Height);
				DpiHelper.SetupDefaultFont(this);
				skipEvent = true;
				Name = name;
				Path = path;
				RelativePath = relativePath;
				this.usingNames = usingNames;
				this.usingNamesOne = usingNamesOne;
				this.additionMode = additionMode;
				this.embedded = embedded;
				// In addition mode every changed flag starts true, so all fields count as new. The
				// path mode comes from the stored parameter (true gives relative), replacing the
				// value passed in.
				if (additionMode)
				{
					nameChanged = true;
					pathChanged = true;
					relativePathChanged = true;
					base.Text = "イメージの追加";
					string makeKey = "Cmd.Common.ImageSettingEditDialog.RelativePath";
					RelativePath = (Parameters.GetBoolean(makeKey, false) ? 1 : 0);
				}
				// For embedded images only the name can be edited.
				if (embedded)
				{
					pathValueBox.Enabled = false;
					relativeRadioButton.Enabled = false;
					absoluteRadioButton.Enabled = false;
					browseButton.Enabled = false;
				}
				skipEvent = false;
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ImageSettingEditDialog));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.nameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.pathValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.absoluteRadioButton = new System.Windows.Forms.RadioButton();
			this.relativeRadioButton = new System.Windows.Forms.RadioButton();
			this.browseButton = new ValleLia.Forms.Controls.FlatButton();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			componentResourceManager.ApplyResources(this.nameValueBox, "nameValueBox");
			this.nameValueBox.Name = "nameValueBox";
			this.nameValueBox.ValueChanged += new System.EventHandler(NameValueBox_ValueChanged);
			componentResourceManager.ApplyResources(this.pathValueBox, "pathValueBox");
			this.pathValueBox.Name = "pathValueBox";
			this.pathValueBox.ValueChanged += new System.EventHandler(PathValueBox_ValueChanged);
			componentResourceManager.ApplyResources(this.absoluteRadioButton, "absoluteRadioButton");
			this.absoluteRadioButton.Name = "absoluteRadioButton";
			this.absoluteRadioButton.TabStop = true;
			this.absoluteRadioButton.UseVisualStyleBackColor = true;
			this.absoluteRadioButton.CheckedChanged += new System.EventHandler(RadioButton_CheckedChanged);
			componentResourceManager.ApplyResources(this.relativeRadioButton, "relativeRadioButton");
			this.relativeRadioButton.Name = "relativeRadioButton";
			this.relativeRadioButton.TabStop = true;
			this.relativeRadioButton.UseVisualStyleBackColor = true;
			this.relativeRadioButton.CheckedChanged += new System.EventHandler(RadioButton_CheckedChanged);
			componentResourceManager.ApplyResources(this.browseButton, "browseButton");
			this.browseButton.FlatStyle = false;
			this.browseButton.Name = "browseButton";
			this.browseButton.Vertical = true;
			this.browseButton.ButtonClick += new System.EventHandler(BrowseButton_ButtonClick);
			componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			base.CancelButton = this.cancelButton;
			base.Controls.Add(this.absoluteRadioButton);
			base.Controls.Add(this.relativeRadioButton);
			base.Controls.Add(this.browseButton);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.okButton);
			base.Controls.Add(this.pathValueBox);
			base.Controls.Add(this.nameValueBox);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "ImageSettingEditDialog";
			base.ShowIcon = false;
			base.ShowInTaskbar = false;
			base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(ImageSettingEditDialog_FormClosing);
			base.FormClosed += new System.Windows.Forms.FormClosedEventHandler(ImageSettingEditDialog_FormClosed);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Opens the file dialog in the current path's folder if that folder exists. Otherwise, or
		/// when reading the path throws, it opens in the stored hyperlink folder.
		/// </summary>
		private void BrowseButton_ButtonClick(object sender, EventArgs e)
		{
			string text = null;
			if (!string.IsNullOrEmpty(Path))
			{
				try
				{
					text = System.IO.Path.GetDirectoryName(Path);
					if (!Directory.Exists(text))
					{
						text = null;
					}
				}
				catch (Exception)
				{
					text = null;
				}
			}
			if (text == null)
			{
				string makeKey = "Doc.OpenHyperLinkFolder";
				text = Parameters.GetDirectory(makeKey);
			}
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.InitialDirectory = text;
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Title = "ファイルを開く";
			openFileDialog.Filter = "イメージファイル (*.bmp;*.jpg;*.gif;*.tif;*.png;*.pdf;*.dxf;*.dwg)|*.bmp;*.jpg;*.gif;*.tif;*.png;*.pdf;*.dxf;*.dwg";
			// On OK the path is replaced, and the name is taken from the file name only when it is
			// empty. The folder is saved for the next browse.
			if (ModalDialog.Show(openFileDialog) == System.Windows.Forms.DialogResult.OK)
			{
				Path = openFileDialog.FileName;
				if (string.IsNullOrEmpty(Name))
				{
					Name = System.IO.Path.GetFileName(openFileDialog.FileName);
				}
				string makeKey2 = "Doc.OpenHyperLinkFolder";
				Parameters.set_String(makeKey2, System.IO.Path.GetDirectoryName(openFileDialog.FileName));
			}
			GC.KeepAlive(this);
		}

		private void NameValueBox_ValueChanged(object sender, EventArgs e)
		{
			if (!skipEvent)
			{
				nameChanged = true;
			}
		}

		/// <summary>
		/// The enable logic runs even during construction. A path that
		/// StringConvert.IsRegularAddress accepts as a file path enables the radio buttons. Any
		/// other text disables them and forces absolute mode, which also sets relativePathChanged
		/// unless skipEvent is raised.
		/// </summary>
		private void PathValueBox_ValueChanged(object sender, EventArgs e)
		{
			bool isFilePath = false;
			if (StringConvert.IsRegularAddress(pathValueBox.Text, ref isFilePath) && isFilePath)
			{
				absoluteRadioButton.Enabled = true;
				relativeRadioButton.Enabled = true;
			}
			else
			{
				absoluteRadioButton.Enabled = false;
				relativeRadioButton.Enabled = false;
				RelativePath = 0;
			}
			if (!skipEvent)
			{
				pathChanged = true;
			}
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (!skipEvent)
			{
				relativePathChanged = true;
			}
		}

		/// <summary>
		/// Checks run only for OK, in this order, stopping at the first failure. They reject an
		/// empty name and the three reserved property names. Then, for a changed path, they reject
		/// an empty path, an invalid path (not checked for embedded images) and an unsupported
		/// extension. Last come the duplicate names.
		/// </summary>
		private void ImageSettingEditDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (base.DialogResult != System.Windows.Forms.DialogResult.OK)
			{
				return;
			}
			if (string.IsNullOrEmpty(Name))
			{
				ValleLia.Application.MessageBox.ShowError("項目名が空欄です。", base.Text);
				e.Cancel = true;
				GC.KeepAlive(this);
				return;
			}
			string makeKey = "ImageProperty.FigureLuminousPlanner";
			string name = PropertyInfos.FindInfo(makeKey).Name;
			if (Name == name)
			{
				ValleLia.Application.MessageBox.ShowError("「姿図(ルミナスプランナー)」「姿図(図のみ、ルミナスプランナー)」「姿図(写真、ルミナスプランナー)」は指定できません。", base.Text);
				e.Cancel = true;
				GC.KeepAlive(this);
				return;
			}
			makeKey = "ImageProperty.FigureLuminousPlannerDrawing";
			string name2 = PropertyInfos.FindInfo(makeKey).Name;
			if (Name == name2)
			{
				ValleLia.Application.MessageBox.ShowError("「姿図(ルミナスプランナー)」「姿図(図のみ、ルミナスプランナー)」「姿図(写真、ルミナスプランナー)」は指定できません。", base.Text);
				e.Cancel = true;
				GC.KeepAlive(this);
				return;
			}
			makeKey = "ImageProperty.FigureLuminousPlannerPicture";
			string name3 = PropertyInfos.FindInfo(makeKey).Name;
			if (Name == name3)
			{
				ValleLia.Application.MessageBox.ShowError("「姿図(ルミナスプランナー)」「姿図(図のみ、ルミナスプランナー)」「姿図(写真、ルミナスプランナー)」は指定できません。", base.Text);
				e.Cancel = true;
				GC.KeepAlive(this);
				return;
			}
			if (PathChanged && string.IsNullOrEmpty(Path))
			{
				ValleLia.Application.MessageBox.ShowError("パスが空欄です。", base.Text);
				e.Cancel = true;
				GC.KeepAlive(this);
				return;
			}
			if (!embedded && PathChanged && !StringConvert.IsRegularAddress(Path))
			{
				ValleLia.Application.MessageBox.ShowError("無効なパスです。", base.Text);
				e.Cancel = true;
				GC.KeepAlive(this);
				return;
			}
			// The comparison is in upper case, so pic.Png passes as .PNG. An unchanged path is not
			// checked, whatever its extension.
			string text = System.IO.Path.GetExtension(Path).ToUpperInvariant();
			if (PathChanged && text != ".BMP" && text != ".JPG" && text != ".GIF" && text != ".TIF" && text != ".PNG" && text != ".PDF" && text != ".DXF" && text != ".DWG")
			{
				ValleLia.Application.MessageBox.ShowError("ファイルの種類が未対応です。", base.Text);
				e.Cancel = true;
				GC.KeepAlive(this);
				return;
			}
			if (usingNames.Contains(Name))
			{
				ValleLia.Application.MessageBox.ShowError("既に同名の設定が存在します。", base.Text);
				e.Cancel = true;
			}
			else if (usingNamesOne.Contains(Name) && ValleLia.Application.MessageBox.ShowWarningYesNo("既に同名の設定を持つ要素が存在しますが、続行しますか？", base.Text) != System.Windows.Forms.DialogResult.Yes)
			{
				e.Cancel = true;
			}
			GC.KeepAlive(this);
		}

		private void ImageSettingEditDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Only an addition closed with OK and with the radio buttons enabled updates the
			// stored default. It stores true when relative was chosen.
			if (additionMode && base.DialogResult == System.Windows.Forms.DialogResult.OK && relativeRadioButton.Enabled)
			{
				string makeKey = "Cmd.Common.ImageSettingEditDialog.RelativePath";
				Parameters.set_Boolean(makeKey, RelativePath == 1);
			}
			GC.KeepAlive(this);
		}

		private void DisposeComponents()
		{
			Container container = components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Disposes the component container first. The finally block then always lets the base form
		/// dispose, even if that throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
