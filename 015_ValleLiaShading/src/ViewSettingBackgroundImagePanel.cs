/*
 * Lets the user pick an image file for the background and shows a zoomed preview of it. The browse
 * button opens a file dialog through Application.ModalDialog and, on OK, sets ImageFullPath. That
 * setter updates the read-only text box and reloads the preview. MoveFocusByEnterKey is empty, so
 * the panel adds nothing to the Enter-key focus order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Shading
{
	/// <summary>
	/// 背景画像設定パネル: the image file shown behind the CG, with a preview.
	/// </summary>
	public class ViewSettingBackgroundImagePanel : UserControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		private Label labelFile;
		private TextBox textBoxFile;
		private Button buttonBrowse;
		private PictureBox pictureBoxPreview;

		public ViewSettingBackgroundImagePanel()
		{
			this.labelFile = new Label { Text = "画像ファイル", Location = new Point(8, 10), AutoSize = true };
			this.textBoxFile = new TextBox { Location = new Point(8, 28), Width = 180, ReadOnly = true };
			this.buttonBrowse = new Button { Text = "参照...", Location = new Point(192, 26), Width = 60 };
			this.pictureBoxPreview = new PictureBox { Location = new Point(8, 56), Size = new Size(244, 100), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
			this.buttonBrowse.Click += new EventHandler(this.ButtonBrowse_Click);
			this.Controls.AddRange(new Control[] { this.labelFile, this.textBoxFile, this.buttonBrowse, this.pictureBoxPreview });
			this.Size = new Size(260, 164);
			this.Name = "ViewSettingBackgroundImagePanel";
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>The full path of the image; the preview follows it (none for a missing file).</summary>
		public string ImageFullPath
		{
			get { return this.textBoxFile.Text; }
			set
			{
				this.textBoxFile.Text = value ?? "";
				// The old preview bitmap is detached from the PictureBox before it is disposed, so
				// the control never holds a disposed image.
				Image old = this.pictureBoxPreview.Image;
				this.pictureBoxPreview.Image = null;
				if (old != null)
				{
					old.Dispose();
				}
				if (!string.IsNullOrEmpty(value) && File.Exists(value))
				{
					try
					{
						// The loaded image is copied into a new Bitmap and then disposed, so the
						// preview does not keep the file open. An unreadable file leaves no
						// preview while its path stays in the text box.
						using (Image image = Image.FromFile(value))
						{
							this.pictureBoxPreview.Image = new Bitmap(image);
						}
					}
					catch (Exception)
					{
						this.pictureBoxPreview.Image = null;
					}
				}
			}
		}

		private void ButtonBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = LanguageText.Shading.ShadingPanel_DirectX.Text02 + LanguageText.Shading.ShadingPanel_DirectX.Text03 + LanguageText.Shading.ShadingPanel_DirectX.Text04 + LanguageText.Shading.ShadingPanel_DirectX.Text05 + LanguageText.Shading.ShadingPanel_DirectX.Text06;
				// FilterIndex is 1-based, so 2 starts the dialog on the second filter entry.
				dialog.FilterIndex = 2;
				if (!string.IsNullOrEmpty(this.ImageFullPath))
				{
					// The dialog opens on the current file when there is one.
					dialog.FileName = this.ImageFullPath;
				}
				if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
				{
					this.ImageFullPath = dialog.FileName;
				}
			}
		}

		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
		}
	}
}
