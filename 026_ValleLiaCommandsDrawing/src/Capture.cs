/*
 * Lets the user drag a rectangle on screen with two point picks and outputs that region as an
 * image file, a PDF, a clipboard bitmap or a mail attachment. When started with the "CatendaHub"
 * argument, the region goes to the main form as a bitmap instead. OnMovePoint draws a rubber
 * rectangle from the first pick to the cursor. OnSelectChangedPoint turns the second pick into a
 * normalized RectangleF and calls Save, which branches on the mode. Bitmaps come from
 * CreateBitmap; PDFs come from SavePDF, which calls ArrangementLayout to shift the layout so the
 * range starts at the origin, then exports with the inherited SaveFile.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Tools;
using System.Drawing;
using ValleLia.Entities.General;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// キャプチャコマンド
	/// </summary>
	public class Capture : Commands.DWGdirect.Export
	{
		/// <summary>
		/// Options panel whose CaptureType and IsMailPdfFormat decide where Save sends the capture;
		/// it is created in both modes but only added to the command's panels outside CatendaHub
		/// mode.
		/// </summary>
		private CapturePanel panel;
		/// <summary>
		/// Created only when the debug flag checked in OnInitialize is on; when present it
		/// overrides the PDF version, divide level and paint settings in SavePDF and can open the
		/// saved file afterwards.
		/// </summary>
		private CaptureDebugPDFPanel debugPDFPanel;
		/// <summary>
		/// Supplies the ratio CreateBitmap multiplies by 50 to get dpi, and receives the lowered
		/// ratio when a bitmap at the requested dpi cannot be made.
		/// </summary>
		private CaptureResolutionPanel resolutionPanel;

		/// <summary>
		/// Holds the corner picks; index 0 is the first corner and index 1 the second.
		/// </summary>
		private SelectPoint selectPoint;
		private RubberOfPrimitive rubberItem;
		/// <summary>
		/// Preview rectangle kept inside rubberItem; its center and size are recomputed on every
		/// cursor move.
		/// </summary>
		private Primitives.Rectangle rubberRectangle;
		/// <summary>
		/// Set in OnInitialize; when true, the panel is not shown, the context form is not replaced
		/// and Save hands the bitmap to the main form without looking at the capture type.
		/// </summary>
		private bool catendaHub;

		public Capture() : base()
		{
			pdfImageFileNames = new List<string>();
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Any existing entity selection is cleared, since this command works only from picked
			// points.
			if (selectEntity != null)
			{
				selectEntity.Clear();
			}

			// Only a second argument equal to "CatendaHub" switches the mode; args[0] is not
			// examined.
			if (args.Length > 1 && args[1] == "CatendaHub")
			{
				catendaHub = true;
			}

			selectPoint = new SelectPoint();
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Base;
			selectPoint.SearchModel = true;
			string text = "Cmd.Drawing.Capture";
			string def = "X,Y";
			selectPoint.Panel.SetParameterKey(text, false, false, 10, 10, def);

			rubberItem = new RubberOfPrimitive();
			Color fixColor = Application.SystemColors.Rubber;
			rubberItem.SetFixColor(fixColor);
			rubberRectangle = new Primitives.Rectangle();
			// The rectangle lies in the XY plane with its width along X, matching the axis-aligned
			// range built in OnSelectChangedPoint.
			rubberRectangle.PenColor = 7;
			rubberRectangle.PenWidth = 1;
			rubberRectangle.PenPattern = 1;
			ValleLia.Math.Point Normal = ValleLia.Math.Point.ZVector;
			rubberRectangle.Shape.Normal = Normal;
			ValleLia.Math.Point Vector = ValleLia.Math.Point.XVector;
			rubberRectangle.Shape.Vector = Vector;
			rubberItem.Add(rubberRectangle);
			base.AddRubberItem(rubberItem);

			// panel is assigned in both modes because CreateBitmap reads panel.CaptureType even in
			// CatendaHub mode.
			CapturePanel val = (panel = new CapturePanel());
			if (!catendaHub)
			{
				AddPanel(val, 20);
			}

			if (Application.get_Debug("Pdfデバッグ"))
			{
				CaptureDebugPDFPanel val2 = (debugPDFPanel = new CaptureDebugPDFPanel());
				AddPanel(val2, 20);
			}

			CaptureResolutionPanel val3 = (resolutionPanel = new CaptureResolutionPanel());
			AddPanel(val3, 20);

			return true;
		}

		public override void OnStart()
		{
			OperationMessage = "キャプチャする画面内の範囲を指定します";
			SelectItem = (SelectItem)(object)selectPoint;
		}

		public override void OnEnd()
		{
		}

		public override void OnModeChanged()
		{
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			if (!catendaHub)
			{
				// The context form gets a new panel seeded with the current capture type and
				// linked to the command's own panel through its Panel property.
				CapturePanel val = new CapturePanel();
				val.CaptureType = panel.CaptureType;
				val.Panel = panel;
				contextForm.Panel = val;
				GC.KeepAlive(this);
			}
		}

		public override void OnEnter()
		{
			// Enter with no picks ends the command; once a first corner exists, OnEnterStatus
			// disables Enter, so the second pick is needed.
			if (selectPoint.Count == 0)
			{
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = selectPoint.Count == 0;
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Before the first corner exists the preview is hidden; afterwards the rectangle spans
			// the first corner and the cursor, e.g. first (0,0) and cursor (10,-4) give center
			// (5,-2), width 10, height 4.
			SelectedPoint val = selectPoint[0];
			if (val != null)
			{
				rubberItem.Visible = true;
				rubberItem.LayoutID = tempItem.Layout.ID;
				ValleLia.Math.Point val2 = (val.Point + tempItem.Point) * 0.5;
				rubberRectangle.Shape.Center = val2;
				rubberRectangle.Shape.Width = System.Math.Abs(val.Point.X - tempItem.Point.X);
				rubberRectangle.Shape.Height = System.Math.Abs(val.Point.Y - tempItem.Point.Y);
				SetRedrawRubber();
			}
			else
			{
				RubberOfPrimitive val3 = rubberItem;
				if (val3.Visible)
				{
					val3.Visible = false;
					SetRedrawRubber();
				}
			}
		}

		public override void OnLeavePoint()
		{
			RubberOfPrimitive val = rubberItem;
			if (val.Visible)
			{
				val.Visible = false;
				SetRedrawRubber();
			}
		}

		public override void OnSelectChangedPoint()
		{
			RubberOfPrimitive val = rubberItem;
			if (val.Visible)
			{
				val.Visible = false;
				SetRedrawRubber();
			}
			// A second pick completes the range; with only the first pick, that point becomes the
			// base point for the next pick, and with none the base point is reset.
			SelectedPoint val2 = selectPoint[0];
			SelectedPoint val3 = selectPoint[1];
			if (val2 != null)
			{
				if (val3 != null)
				{
					// The range is normalized so X,Y are the minimum corner and the sizes are
					// positive; picks (30,10) and (5,40) give X 5, Y 10, width 25, height 30.
					RectangleF val4 = default(RectangleF);
					double firstX = val2.Point.X;
					double secondX = val3.Point.X;
					if (firstX < secondX)
					{
						val4.X = (float)firstX;
						val4.Width = (float)(val3.Point.X - val2.Point.X);
					}
					else
					{
						val4.X = (float)secondX;
						val4.Width = (float)(val2.Point.X - val3.Point.X);
					}

					double firstY = val2.Point.Y;
					double secondY = val3.Point.Y;
					if (firstY < secondY)
					{
						val4.Y = (float)firstY;
						val4.Height = (float)(val3.Point.Y - val2.Point.Y);
					}
					else
					{
						val4.Y = (float)secondY;
						val4.Height = (float)(val2.Point.Y - val3.Point.Y);
					}

					// Layout and viewport come from the second pick, so SavePDF arranges the
					// layout on which the second point was picked.
					Save(val4, val3.Layout, val3.Viewport);
					selectPoint.Clear();
					selectPoint.SetBasePoint();
					CommandEnd();
				}
				else
				{
					selectPoint.SetBasePoint(val2.Point);
				}
			}
			else
			{
				selectPoint.SetBasePoint();
			}

			GC.KeepAlive(this);
		}

		private void Save(RectangleF range, Layout layout, Viewport viewport)
		{
			// In CatendaHub mode no dialog or capture type is consulted; a null bitmap, already
			// reported by CreateBitmap, is skipped.
			if (catendaHub)
			{
				Bitmap val = CreateBitmap(range);
				if (val != null)
				{
					Application.MainForm.AddPictureForCatendaHub(val);
				}

				GC.KeepAlive(this);
			}
			else
			{
				if (panel.CaptureType == CapturePanel.CaptureTypes.File)
				{
					string filter = "ビットマップ ファイル (*.bmp)|*.bmp";
					filter += "|" + "JPEGファイル (*.jpg)|*.jpg";
					filter += "|" + "GIFファイル (*.gif)|*.gif";
					filter += "|" + "TIFFファイル (*.tif)|*.tif";
					filter += "|" + "PNGファイル (*.png)|*.png";
					// PDF is offered only without AcademicOption, and the extension check below
					// repeats that condition.
					if (!Application.Info.AcademicOption)
					{
						filter += "|" + "PDFファイル (*.pdf)|*.pdf";
					}

					SaveFileDialog val = new SaveFileDialog();
					string paramName = "Capture.SaveFolder";
					val.InitialDirectory = Application.Parameters.GetDirectory(paramName);
					val.Filter = filter;
					string paramName2 = "Capture.FilterIndex";
					// FilterIndex defaults to 2, the JPEG entry since dialog filter indexes are
					// 1-based, when nothing is stored; the chosen folder and index are stored back
					// after OK.
					val.FilterIndex = Application.Parameters.GetInt32(paramName2, 2);
					val.RestoreDirectory = true;
					val.DefaultExt = "bmp";
					if (Application.ModalDialog.Show(val) == DialogResult.OK)
					{
						string paramName3 = "Capture.SaveFolder";
						Application.Parameters.set_String(paramName3, System.IO.Path.GetDirectoryName(val.FileName));
						string paramName4 = "Capture.FilterIndex";
						Application.Parameters.set_Int32(paramName4, val.FilterIndex);
						string fileName = val.FileName;
						// The format follows the file's extension rather than the selected filter;
						// any unlisted extension falls back to BMP.
						string text = System.IO.Path.GetExtension(fileName).ToLowerInvariant();
						ImageFormat format = ImageFormat.Bmp;
						if (text == ".pdf" && !Application.Info.AcademicOption)
						{
							// The file is opened only if the export succeeded and the debug panel
							// exists and asks for it.
							if (SavePDF(fileName, range, layout, viewport) && debugPDFPanel != null && debugPDFPanel.IsOpenAfterSave)
							{
								Application.OpenHyperLink(fileName);
							}
						}
						else
						{
							if (text == ".png")
							{
								format = ImageFormat.Png;
							}
							else if (text == ".gif")
							{
								format = ImageFormat.Gif;
							}
							else if (text == ".tif")
							{
								format = ImageFormat.Tiff;
							}
							else if (text == ".jpg")
							{
								format = ImageFormat.Jpeg;
							}

							Bitmap val2 = CreateBitmap(range);
							if (val2 != null)
							{
								// A failed image save is reported with an error message.
								try
								{
									val2.Save(fileName, format);
								}
								catch (Exception)
								{
									Application.MessageBox.ShowError("画像ファイルの保存中にエラーが起きました。", "キャプチャ");
								}


								if (val2 != null)
								{
									((IDisposable)val2).Dispose();
								}
							}
						}
					}
				}
				else if (panel.CaptureType == CapturePanel.CaptureTypes.Clipboard)
				{
					Bitmap bitmap = CreateBitmap(range);
					if (bitmap != null)
					{
						// Passing true keeps the data on the clipboard after the application
						// exits.
						Clipboard.SetDataObject(bitmap, true);
						((IDisposable)bitmap).Dispose();
					}
				}
				else if (panel.IsMailPdfFormat)
				{
					// Any capture type other than File or Clipboard is handled as mail; in PDF
					// format the PDF is written to a new attachment path from the mail sender and
					// sent with settings loaded under the "CaptureImage." node.
					string newAttachmentFileName = Application.MailSender.GetNewAttachmentFileName("pdf");
					if (SavePDF(newAttachmentFileName, range, layout, viewport))
					{
						MailSenderSetting val4 = new MailSenderSetting();
						string paramNode = "CaptureImage.";
						val4.Load(Application.Parameters, paramNode);
						List<string> list = new List<string>();
						list.Add(newAttachmentFileName);
						List<string> attachmentFileNames = list;
						Application.MailSender.Send(Application.MainForm, val4, attachmentFileNames);
						if (debugPDFPanel != null && debugPDFPanel.IsOpenAfterSave)
						{
							Application.OpenHyperLink(newAttachmentFileName);
						}
					}
					else
					{
						Application.MessageBox.ShowError("PDFファイルの保存中にエラーが起きました。");
					}
				}
				else
				{
					// Mail in image format sends the bitmap with the same settings and disposes it
					// once SendImage returns.
					Bitmap val5 = CreateBitmap(range);
					if (val5 != null)
					{
						MailSenderSetting val6 = new MailSenderSetting();
						string paramNode2 = "CaptureImage.";
						val6.Load(Application.Parameters, paramNode2);
						Application.MailSender.SendImage(Application.MainForm, val6, val5);
						((IDisposable)val5).Dispose();
					}
				}

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Returns false without writing when layout is null. Otherwise it arranges the layout to
		/// the range, picks a viewport for scale and base point, applies export settings, writes
		/// with SaveFile, calls CancelUpdateEntities and returns SaveFile's result.
		/// </summary>
		private bool SavePDF(string fileName, RectangleF range, Layout layout, Viewport viewport)
		{
			if (layout == null)
			{
				return false;
			}

			ArrangementLayout(range, layout);
			Viewport val = viewport;
			// Among viewports on the layout, the picked viewport (or the first found, if none was
			// picked) is the start. A viewport facing +Z replaces a tilted one, and between two +Z
			// viewports the one with the larger DrawRange area wins.
			foreach (Viewport value in base.Viewports.Values)
			{
				uint layoutID = layout.ID;
				if (value.LayoutID != layoutID)
				{
					continue;
				}

				if (val == null)
				{
					val = value;
					continue;
				}

				ValleLia.Math.Point point = ValleLia.Math.Point.ZVector;
				bool isTilted = !val.Normal.IsNear(point);
				point = ValleLia.Math.Point.ZVector;
				if (isTilted && value.Normal.IsNear(point))
				{
					val = value;
					continue;
				}

				point = ValleLia.Math.Point.ZVector;
				if (val.Normal.IsNear(point))
				{
					point = ValleLia.Math.Point.ZVector;
					if (value.Normal.IsNear(point))
					{
						RectangleF drawRange = val.DrawRange;
						RectangleF drawRange2 = val.DrawRange;
						RectangleF drawRange3 = value.DrawRange;
						RectangleF drawRange4 = value.DrawRange;
						if (drawRange.Width * (double)drawRange2.Height < drawRange3.Width * (double)drawRange4.Height)
						{
							val = value;
						}
					}
				}
			}


			ceqDXFVersion = "PDF v1.5";
			ceqBasePoint = ValleLia.Math.Point.Empty;
			base.Paint = true;
			base.IsDrawFlowDirection = true;
			ceqPaint = true;
			ceqDivideLevel = 2;
			ceqScale = 1;
			// With a chosen viewport, ceqScale becomes the inverse of its scale (scale 2 gives
			// 0.5), and the base point is shifted by its Offset and divided by that scale.
			if (val != null)
			{
				ceqActiveViewportID = val.ID;
				ceqScale = 1.0 / val.Scale;
				base.ceqBasePoint += val.Offset;
				base.ceqBasePoint /= val.Scale;
			}

			// Debug panel values are applied last, so they override the defaults set just above.
			if (debugPDFPanel != null)
			{
				debugPDFPanel.UpdateParameters();
				ceqDXFVersion = debugPDFPanel.PdfVersion;
				ceqDivideLevel = debugPDFPanel.DivideLevel;
				base.Paint = debugPDFPanel.IsExportPaint;
				ceqPaint = debugPDFPanel.IsExportPaint;
			}

			// With AcademicOption, a watermark image the size of the range is added to the
			// layout's paper model on layer "0" in front; its base point is (half width, half
			// height, 100000), e.g. width 100 and height 50 give (50, 25, 100000).
			if (Application.Info.AcademicOption)
			{
				base.Database.NormalizeEntities();
				CommonEntity val2 = (CommonEntity)(object)CreateEntity(typeof(Entities.General.Image));
				val2.SetCommonMode(layout, null, ModelMode.PaperModel);
				val2.LayerID = GetLayerID("0");
				((Entities.General.Image)val2).Bitmap = Application.AcademicWaterMarkImage;
				ValleLia.Math.Point val3 = (((Entities.General.Image)val2).Normal = ValleLia.Math.Point.ZVector);
				val3 = (((Entities.General.Image)val2).Vector = ValleLia.Math.Point.XVector);
				((Entities.General.Image)val2).Height = range.Height;
				((Entities.General.Image)val2).Width = range.Width;
				double top = range.Top;
				double centerY = (range.Bottom + top) * 0.5;
				double halfHeight = centerY - range.Top;
				double left = range.Left;
				double centerX = (range.Right + left) * 0.5;
				ValleLia.Math.Point val4 = (((Entities.General.Image)val2).BasePoint = new ValleLia.Math.Point(centerX - (double)range.Left, halfHeight, 100000.0));
				((Entities.General.Image)val2).Lock = false;
				((Entities.General.Image)val2).Front = true;
			}

			bool result = SaveFile(fileName);
			CancelUpdateEntities();
			if (Application.get_Debug("Pdfデバッグ"))
			{
				System.IO.FileInfo val5 = new System.IO.FileInfo(fileName);
				if (val5 != null)
				{
					string text = " KB";
					// One is added after integer division, so 2048 bytes is reported as 3 KB.
					long sizeKB = val5.Length / 1024 + 1;
					Application.Message.Normal("ファイルサイズ: " + string.Format("{0:N0}", sizeKB) + text);
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Shifts the layout by (-Left, -Top) so the range's top-left corner lands at the origin
		/// and sets the layout entity's paper size to the range size. It also records pdfLayout,
		/// which both callbacks read, so that assignment must precede the FindEntities calls.
		/// </summary>
		private void ArrangementLayout(RectangleF range, Layout layout)
		{
			double shiftY = 0 - range.Top;
			ValleLia.Math.Point point = new ValleLia.Math.Point((double)(0f - range.Left), shiftY, 0.0);
			pdfLayout = layout;
			Entities.Drawing.Layout layout2 = (Entities.Drawing.Layout)FindEntity(layout.LayoutID);
			SizeF paperSize = new SizeF(range.Width, range.Height);
			layout2.PaperSize = paperSize;
			Databases.DbEntities val = FindEntities(PaperEntity_Callback);
			MoveArg val2 = new MoveArg();
			val2.MoveVector = point;
			// Every non-model entity on the layout is moved by the same vector through its IMove
			// implementation.
			foreach (Databases.DbEntity value in val.Values)
			{
				(value as IMove).Move(val2);
			}

			// Viewports listed in the base Viewports collection are shifted too, and deleted if
			// they fall entirely outside the paper: with Left 50 and Top 30, a viewport at (40,20)
			// moves to (-10,-10), and with width 5 it is deleted because -10+5 ≤ 0.
			foreach (Databases.DbEntity value2 in FindEntities(ViewportEntity_Callback).Values)
			{
				Entities.Drawing.Viewport viewport = (Entities.Drawing.Viewport)(object)value2;
				if (base.Viewports[((Databases.DbEntity)viewport).ID] != null)
				{
					double oldX = viewport.LocationX;
					viewport.LocationX = (float)((float)point.X + oldX);
					double oldY = viewport.LocationY;
					viewport.LocationY = (float)((float)point.Y + oldY);
					double newX = viewport.LocationX;
					if (!(newX >= pdfLayout.Size.Width))
					{
						double newY = viewport.LocationY;
						if (!(newY >= pdfLayout.Size.Height))
						{
							double locationX = viewport.LocationX;
							if (!(viewport.RangeWidth + locationX <= 0.0))
							{
								newY = viewport.LocationY;
								if (!(viewport.RangeHeight + newY <= 0.0))
								{
									continue;
								}
							}
						}
					}

					((Databases.DbEntity)viewport).Delete();
				}
			}

			// The same shift is stored in frameExternalReferenceOffset.
			frameExternalReferenceOffset = point;
		}

		/// <summary>
		/// Matches only CommonEntity instances that are not model entities and whose LayoutID
		/// equals pdfLayout's.
		/// </summary>
		private bool PaperEntity_Callback(Databases.DbEntity entity)
		{
			if (!(entity is CommonEntity commonEntity))
			{
				return false;
			}

			if (!commonEntity.IsModel)
			{
				uint layoutID = pdfLayout.LayoutID;
				if (commonEntity.LayoutID == layoutID)
				{
					return true;
				}
			}

			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Matches only viewport entities whose LayoutID equals pdfLayout's.
		/// </summary>
		private bool ViewportEntity_Callback(Databases.DbEntity entity)
		{
			if (!(entity is Entities.Drawing.Viewport viewport))
			{
				return false;
			}

			uint layoutID = pdfLayout.LayoutID;
			if (viewport.LayoutID != layoutID)
			{
				GC.KeepAlive(this);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns null without trying when the capture type is Mail in PDF format. Otherwise it
		/// tries dpi = ratio × 50, converting the range to pixels by dividing by 25.4 (millimetres
		/// per inch), and lowers the ratio by one after each failure until a bitmap is made or the
		/// ratio reaches 0. Ratio 4 and width 100 give 200 dpi and 787 px; a failure retries at 150
		/// dpi and 590 px.
		/// </summary>
		private Bitmap CreateBitmap(RectangleF range)
		{
			Bitmap bitmap = null;
			if (panel.CaptureType != CapturePanel.CaptureTypes.Mail || !panel.IsMailPdfFormat)
			{
				int resolutionRatio = resolutionPanel.ResolutionRatio;
				int requestedRatio = resolutionRatio;
				Size empty = default(Size);
				uint requestedDpi = (uint)(resolutionRatio * 50);
				uint dpi = 0u;
				while (resolutionRatio > 0)
				{
					if (bitmap == null)
					{
						try
						{
							dpi = (uint)(resolutionRatio * 50);
							float floatDpi = dpi;
							empty.Width = (int)((double)range.Width * (double)floatDpi / 25.399999618530273);
							empty.Height = (int)((double)range.Height * (double)floatDpi / 25.399999618530273);
							bitmap = CreateCaptureBitmap(empty, range);
						}
						catch (Exception)
						{
							bitmap = null;
						}

						if (bitmap != null)
						{
							bitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
						}
						else
						{
							resolutionRatio--;
						}

						continue;
					}

					break;
				}

				// Failing at every ratio shows an error and returns null; every caller skips a
				// null bitmap.
				if (bitmap == null)
				{
					Application.MessageBox.ShowError("画像の作成に失敗しました。", "キャプチャ");
					GC.KeepAlive(this);
					return bitmap;
				}

				// When a lower ratio succeeded, the user is told both dpi values and the panel's
				// ratio is lowered, so the next capture starts there.
				if (requestedRatio != resolutionRatio)
				{
					Application.MessageBox.ShowInformation($"現在のウィンドウサイズでは、{(int)requestedDpi}dpiの画像が作成できません。{(int)dpi}dpiに下げて作成します。", "キャプチャ");
					resolutionPanel.ResolutionRatio = resolutionRatio;
				}
			}

			GC.KeepAlive(this);
			return bitmap;
		}
	}
}
