using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using ComboBox = System.Windows.Forms.ComboBox;

namespace ValleLia.Shading
{
	/// <summary>
	/// コメントの追加・編集ダイアログ: the text, author and date of a scene comment, the viewpoint
	/// it belongs to (0: none, else 1-based) and its picture, which the owner renews from the view
	/// when UpdateThumnailButtonClick is raised (it calls SetThumbnail).
	/// </summary>
	public class SceneCommentEditDialog : Form
	{
		private TextBox textBoxComment;
		private ComboBox comboBoxAuthor;
		private DateTimePicker dateTimePicker;
		private ComboBox comboBoxViewpoint;
		private PictureBox pictureBoxThumbnail;
		private Button buttonUpdateThumbnail;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>The comment being edited (a copy the caller handed in).</summary>
		private SceneComment sceneComment;

		/// <summary>A new picture taken with the update button, not yet given to the comment.</summary>
		private Bitmap newThumbnail;

		/// <summary>The picture was renewed.</summary>
		public bool UpdateCommentThumnail { get; private set; }

		/// <summary>The update button asks the owner for a picture of the view.</summary>
		public event EventHandler UpdateThumnailButtonClick;

		/// <param name="isAdd">a new comment (otherwise an edit)</param>
		/// <param name="authors">the authors offered</param>
		/// <param name="viewpointCount">the number of viewpoints of the scene</param>
		public SceneCommentEditDialog(bool isAdd, StringCollection authors, int viewpointCount)
		{
			this.Text = isAdd ? "コメントの追加" : "コメントの編集";
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(460, 330);

			this.textBoxComment = new TextBox { Location = new Point(8, 8), Size = new Size(444, 90), Multiline = true, ScrollBars = ScrollBars.Vertical, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			this.comboBoxAuthor = new ComboBox { Location = new Point(80, 106), Width = 160 };
			if (authors != null)
			{
				foreach (string author in authors)
				{
					this.comboBoxAuthor.Items.Add(author);
				}
			}
			this.dateTimePicker = new DateTimePicker { Location = new Point(80, 134), Width = 160, Format = DateTimePickerFormat.Custom, CustomFormat = Scene.GetDisplayDateFormat() };
			this.comboBoxViewpoint = new ComboBox { Location = new Point(80, 162), Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
			this.comboBoxViewpoint.Items.Add("なし");
			for (int i = 1; i <= viewpointCount; i++)
			{
				this.comboBoxViewpoint.Items.Add(i.ToString());
			}
			this.comboBoxViewpoint.SelectedIndex = 0;
			this.pictureBoxThumbnail = new PictureBox { Location = new Point(252, 106), Size = new Size(200, 150), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
			this.buttonUpdateThumbnail = new Button { Text = "画像の更新", Location = new Point(352, 262), Width = 100 };
			this.buttonUpdateThumbnail.Click += (sender, e) => this.UpdateThumnailButtonClick?.Invoke(this, EventArgs.Empty);
			this.buttonOK = new Button { Text = "OK", Location = new Point(292, 296), Width = 76, DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			this.buttonCancel = new Button { Text = "キャンセル", Location = new Point(376, 296), Width = 76, DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
			this.Controls.AddRange(new Control[]
			{
				this.textBoxComment,
				new Label { Text = "作成者", Location = new Point(8, 110), AutoSize = true }, this.comboBoxAuthor,
				new Label { Text = "日時", Location = new Point(8, 138), AutoSize = true }, this.dateTimePicker,
				new Label { Text = "ビューポイント", Location = new Point(8, 166), AutoSize = true }, this.comboBoxViewpoint,
				this.pictureBoxThumbnail, this.buttonUpdateThumbnail, this.buttonOK, this.buttonCancel,
			});
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>The viewpoint of the comment: 0 for none, else its number from 1.</summary>
		public int ViewpointIndexValue
		{
			get { return System.Math.Max(0, this.comboBoxViewpoint.SelectedIndex); }
			set
			{
				int index = (value >= 0 && value < this.comboBoxViewpoint.Items.Count) ? value : 0;
				this.comboBoxViewpoint.SelectedIndex = index;
			}
		}

		/// <summary>Shows the comment to edit; the dialog keeps it and edits it on GetSceneComment.</summary>
		public void SetSceneComment(SceneComment comment)
		{
			this.sceneComment = comment;
			this.textBoxComment.Text = (comment.Comment ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
			this.comboBoxAuthor.Text = comment.Author ?? "";
			DateTime date = comment.Date;
			this.dateTimePicker.Value = date < this.dateTimePicker.MinDate ? this.dateTimePicker.MinDate : (date > this.dateTimePicker.MaxDate ? this.dateTimePicker.MaxDate : date);
			this.pictureBoxThumbnail.Image = comment.Thumbnail;
		}

		/// <summary>The comment with the values entered.</summary>
		public SceneComment GetSceneComment()
		{
			SceneComment comment = this.sceneComment ?? new SceneComment();
			comment.Comment = this.textBoxComment.Text;
			comment.Author = this.comboBoxAuthor.Text;
			comment.Date = this.dateTimePicker.Value;
			if (this.newThumbnail != null)
			{
				this.pictureBoxThumbnail.Image = null;
				comment.Thumbnail = this.newThumbnail;
				this.newThumbnail = null;
			}
			return comment;
		}

		/// <summary>A new picture of the comment (taken by the owner from the view).</summary>
		public void SetThumbnail(Bitmap thumbnail)
		{
			if (thumbnail == null)
			{
				return;
			}
			if (this.newThumbnail != null)
			{
				this.pictureBoxThumbnail.Image = null;
				this.newThumbnail.Dispose();
			}
			this.newThumbnail = thumbnail;
			this.pictureBoxThumbnail.Image = thumbnail;
			this.UpdateCommentThumnail = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.newThumbnail != null)
			{
				this.pictureBoxThumbnail.Image = null;
				this.newThumbnail.Dispose();
				this.newThumbnail = null;
			}
			base.Dispose(disposing);
		}
	}
}
