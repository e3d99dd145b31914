/*
 * Modal dialog that lets the user pick one page of a PDFDocument while previewing it scaled to
 * fit. Its size is restored from Parameters on construction and saved on close. SetPDFDocument
 * must run before the dialog is shown, since UpdatePage and the paint handler both read
 * pdfDocument. Each change to the page text box, whether typed or made with the arrow buttons,
 * goes through UpdatePage. UpdatePage enables the buttons, shows the page size in millimetres and
 * repaints the preview.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using MathPoint = ValleLia.Math.Point;
using SysPoint = System.Drawing.Point;
using SysRectangle = System.Drawing.Rectangle;
using SysSize = System.Drawing.Size;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// PDFファイルから貼り付けるページ(画像)をプレビューしながら選択するダイアログ
	/// </summary>
	public partial class ImageCreatePageDialog : Form
	{
		private PDFDocument pdfDocument;

		public ImageCreatePageDialog()
		{
			InitializeComponent();
			this.Width = Parameters.GetInt32("Cmd.General.ImageCreatePageDialog.Width", this.Width);
			this.Height = Parameters.GetInt32("Cmd.General.ImageCreatePageDialog.Height", this.Height);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択しているページを取得
		/// </summary>
		public int Page
		{
			// One-based as typed; UpdatePage and the preview subtract one for the document's
			// zero-based page calls.
			get
			{
				int ret_ = pageTextBox.ValueInteger;
				GC.KeepAlive(this);
				return ret_;
			}
		}

		public void SetPDFDocument(PDFDocument pdfDocument)
		{
			this.pdfDocument = pdfDocument;
			pageTextBox.ValueInteger = 1;
			string format = "/ {0}";
			totalPageLabel.Text = string.Format(format, pdfDocument.PageCount);
			// Called explicitly so the labels and buttons reflect the new document at once.
			UpdatePage();
		}

		private void UpdatePage()
		{
			int page = pageTextBox.ValueInteger;
			// OK is enabled only for pages 1 to PageCount; the arrows are disabled at the ends, so
			// they cannot step out of range.
			if (page >= 1 && page <= pdfDocument.PageCount)
			{
				okButton.Enabled = true;
			}
			else
			{
				okButton.Enabled = false;
			}
			upButton.Enabled = (page > 1);
			downButton.Enabled = (page < pdfDocument.PageCount);

			SizeF pageSize = pdfDocument.GetPageSize(page - 1);
			string format = "{0:0.#} mm X {1:0.#} mm";
			pageSizeLabel.Text = string.Format(format, pageSize.Width, pageSize.Height);

			previewLabel.Invalidate();
			GC.KeepAlive(this);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Stored so the next dialog opens at the same size.
			Parameters.set_Int32("Cmd.General.ImageCreatePageDialog.Width", this.Width);
			Parameters.set_Int32("Cmd.General.ImageCreatePageDialog.Height", this.Height);
			base.OnFormClosed(e);
			GC.KeepAlive(this);
		}

		private void UpButton_ButtonClick(object sender, EventArgs e)
		{
			// Steps back one page; UpdatePage disables this button at page 1.
			int page = pageTextBox.ValueInteger - 1;
			pageTextBox.ValueInteger = page;
			GC.KeepAlive(this);
		}

		private void DownButton_ButtonClick(object sender, EventArgs e)
		{
			int page = pageTextBox.ValueInteger + 1;
			pageTextBox.ValueInteger = page;
			GC.KeepAlive(this);
		}

		private void PageTextBox_TextChanged(object sender, EventArgs e)
		{
			UpdatePage();
		}

		private void PreviewLabel_Paint(object sender, PaintEventArgs e)
		{
			int page = pageTextBox.ValueInteger - 1;
			SizeF pageSize = pdfDocument.GetPageSize(page);
			// A zero-sized page is skipped, which also keeps the ratios below from dividing by
			// zero.
			if (pageSize.Width > 0f && pageSize.Height > 0f)
			{
				SysSize canvasSize = previewLabel.ClientSize;
				double horizontalRatio = (double)canvasSize.Width / pageSize.Width;
				double verticalRatio = (double)canvasSize.Height / pageSize.Height;
				// The smaller ratio fits the whole page. Canvas 300 × 200 and page 210 × 297 give
				// ratios 1.43 and 0.67, so the page becomes 141 × 200 at X 79, Y 0, centred
				// horizontally.
				double scale = System.Math.Min(horizontalRatio, verticalRatio);

				SysRectangle pageRect = new SysRectangle();
				pageRect.Width = (int)(pageSize.Width * scale + 0.5);
				pageRect.Height = (int)(pageSize.Height * scale + 0.5);
				pageRect.X = (canvasSize.Width - pageRect.Width) / 2;
				pageRect.Y = (canvasSize.Height - pageRect.Height) / 2;

				SysPoint origin = pageRect.Location;
				pdfDocument.DrawPage(page, e.Graphics, pageRect, origin, scale);
			}
			GC.KeepAlive(this);
		}
	}
}
