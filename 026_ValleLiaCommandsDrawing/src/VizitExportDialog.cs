using System;
using System.Windows.Forms;
using static ValleLia.Application;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Dialog of the VizitViewer export: the file written, the origin (base point) of the export
	/// with a button to pick it on the drawing, and whether property information is left out.
	/// The origin button raises OriginButtonClick; the command then hides the dialog while the
	/// point is picked.
	/// </summary>
	public class VizitExportDialog : Form
	{
		public event EventHandler OriginButtonClick;

		private Label fileNameLabel;
		private Label originXLabel;
		private Label originYLabel;
		private Label originZLabel;
		private Button originButton;
		private CheckBox noExportPropertyInfoCheckBox;
		private Button okButton;
		private Button cancelButton;
		private Point origin = default;

		public VizitExportDialog()
		{
			this.SuspendLayout();
			this.Text = "VizitViewer専用レブロリンクファイルの出力";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new System.Drawing.Size(320, 170);

			this.fileNameLabel = new Label();
			this.fileNameLabel.SetBounds(12, 12, 296, 20);
			this.fileNameLabel.AutoEllipsis = true;

			var originGroup = new GroupBox();
			originGroup.Text = "原点";
			originGroup.SetBounds(12, 36, 296, 64);
			this.originXLabel = new Label();
			this.originXLabel.SetBounds(8, 18, 90, 18);
			this.originYLabel = new Label();
			this.originYLabel.SetBounds(8, 38, 90, 18);
			this.originZLabel = new Label();
			this.originZLabel.SetBounds(104, 18, 90, 18);
			this.originButton = new Button();
			this.originButton.Text = "原点指定";
			this.originButton.SetBounds(206, 24, 80, 23);
			this.originButton.Click += (s, e) => this.OriginButtonClick?.Invoke(this, e);
			originGroup.Controls.AddRange(new Control[] { this.originXLabel, this.originYLabel, this.originZLabel, this.originButton });

			this.noExportPropertyInfoCheckBox = new CheckBox();
			this.noExportPropertyInfoCheckBox.Text = "プロパティ情報を出力しない";
			this.noExportPropertyInfoCheckBox.SetBounds(12, 106, 296, 20);

			this.okButton = new Button();
			this.okButton.Text = "保存";
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.SetBounds(152, 136, 75, 23);
			this.cancelButton = new Button();
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.SetBounds(233, 136, 75, 23);
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;

			this.Controls.AddRange(new Control[] { this.fileNameLabel, originGroup, this.noExportPropertyInfoCheckBox, this.okButton, this.cancelButton });
			this.ResumeLayout(false);
			DpiHelper.SetupDefaultFont(this);
			this.Origin = default;
		}

		/// <summary>
		/// The name of the file written, shown at the top.
		/// </summary>
		public string FileName
		{
			get { return this.fileNameLabel.Text; }
			set { this.fileNameLabel.Text = value; }
		}

		/// <summary>
		/// Origin of the export in drawing coordinates.
		/// </summary>
		public Point Origin
		{
			get { return this.origin; }
			set
			{
				this.origin = value;
				this.originXLabel.Text = "X: " + value.X.ToString("0.##");
				this.originYLabel.Text = "Y: " + value.Y.ToString("0.##");
				this.originZLabel.Text = "Z: " + value.Z.ToString("0.##");
			}
		}

		/// <summary>
		/// True when property information is left out of the file.
		/// </summary>
		public bool NoExportPropertyInfo
		{
			get { return this.noExportPropertyInfoCheckBox.Checked; }
			set { this.noExportPropertyInfoCheckBox.Checked = value; }
		}
	}
}
