/*
 * Places a bitmap or a PDF page as a 2D image entity from points the user picks. OnInitialize
 * reads the arguments to load the source into an ImageCreatePanel. The source can come from the
 * clipboard, a file or a cloud-converted temp path, and the same arguments choose the file dialog
 * mode. OnStart may open that dialog, or in SelectPDF mode hand the file to the ImportPDF command
 * and end. Pointer moves and picks both run through CreateImage, which keeps a single pending
 * entity in the entity field. That entity is flushed on a valid final pick, and is cancelled when
 * picks reset, the mode changes or the panel changes.
 */
using System;
using System.Collections.Specialized;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Entities.General;
using ValleLia.Tools;
using System.Windows.Forms;
using MathPoint = ValleLia.Math.Point;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia.Commands.General
{
	// 画像貼り付け
	// 引数は、args[0]:(Cmd.General.ImageCreate)、args[1]:画像ファイル名、args[2]:画像オープンダイアログモード
	public partial class ImageCreate : Command
	{
		/// <summary>
		/// Holds the picks: types 0 and 1 need two points, type 2 needs one.
		/// </summary>
		private SelectPoint selectPoint;
		private ImageCreatePanel panel;
		/// <summary>
		/// Pending preview entity, created lazily by CreateImage; null whenever nothing is waiting
		/// to be flushed or cancelled.
		/// </summary>
		private Image entity;
		/// <summary>
		/// Stays at its default unless SelectPDF mode or args[2] sets it; OnStart decides from it
		/// whether a file dialog opens.
		/// </summary>
		private ImageCreatePanel.OpenDialogExtMode openDialogExtMode;
		private bool isSelectPDF;
		private bool isFromCloud;

		/// <summary>
		/// Key given both to the layer panel and to SetLayerInitial, so the initial layer matches
		/// the panel's list.
		/// </summary>
		private const string LayerInitialKey = "図形\\2D図形\\";

		public ImageCreate()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			selectPoint = new SelectPoint();
			selectPoint.CheckLayerAndBaseFloor = true;

			AddLayerPanel(LayerPanelValueType.NotSelect, LayerInitialKey);
			AddDesignPanel(DesignPanelValueType.IsSelect, false, false, false, false, true);
			panel = new ImageCreatePanel();
			panel.CommandName = Name;
			AddPanel(panel, 20);
			panel.RadioTypeChanged += RadioTypeChanged;
			panel.ImageChanged += ImageChanged;
			AddHeightPanel("Figure2D");

			// The SelectPDF flag may sit in cmd[3] or cmd[4]; the length checks keep both indexes
			// in range.
			isSelectPDF = (cmd.Length > 3 && cmd[3] == "SelectPDF") || (cmd.Length > 4 && cmd[4] == "SelectPDF");
			// Cloud input counts only with exactly three args, so args[1] (converted file path)
			// and args[2] both exist for the loads below.
			bool isFromCloud3Arg = cmd.Length > 3 && cmd[3] == "FromCloud" && args.Length == 3;
			isFromCloud = isFromCloud3Arg;
			if (isSelectPDF)
			{
				// PDFの一部を指定して画像化(Cloud時はここに入る、args[2]はpageNumber)
				openDialogExtMode = ImageCreatePanel.OpenDialogExtMode.SelectPDF;

				if (isFromCloud3Arg)
				{
					// cloudで変換されて保存されたパスをargs[1]で受け取る
					string pdfTempFilePath = args[1];
					// The second argument, a display name, is the file-name part of args[2].
					panel.LoadImageFromFile(pdfTempFilePath, System.IO.Path.GetFileName(args[2]));
				}
			}
			else if (args.Length > 1)
			{
				// クリップボードから
				if (args[1] == "FromClipboard")
				{
					panel.LoadImageFromClipboard();
				}
				else if (isFromCloud)
				{
					// cloudで変換されて保存されたパスをargs[1]で受け取る
					string pdfTempFilePath = args[1];
					panel.LoadImageFromFile(pdfTempFilePath, System.IO.Path.GetFileName(args[2]));
				}
				// 画像を指定
				else
				{
					panel.LoadImageFromFile(args[1]);
				}
				// 画像貼り付けファイル選択ダイアログのモード
				if (args.Length > 2)
				{
					// Parsed only when a third argument exists; otherwise the mode keeps its
					// earlier value.
					openDialogExtMode = StringConvert.ToEnum<ImageCreatePanel.OpenDialogExtMode>(args[2]);
				}
			}
			// Runs after loading so the panel's scale reflects the current layout viewport or
			// model space.
			SetScale();
			return true;
		}

		public override void OnStart()
		{
			SelectItem = selectPoint;
			string anglePitch = "X,Y";

			selectPoint.Panel.AnglePitch = anglePitch;

			SetOperationMessage();
			switch (openDialogExtMode)
			{
				case ImageCreatePanel.OpenDialogExtMode.None:
					// ダイアログを開かないならなにもしない
					SetLayerInitial(LayerInitialKey);
					break;
				default:
					// Cloud input already supplies the file, so no dialog is shown for it;
					// cancelling the dialog ends the command.
					if (!isFromCloud && !panel.ShowFileDialog(openDialogExtMode))
					{
						CommandEnd();
					}
					if (isSelectPDF)
					{
						var arg = panel.SelectPDFArg;
						if (arg != null)
						{
							var cloudString = isFromCloud ? ".FromCloud" : "";
							// Builds the ImportPDF command tail as pipe-separated file name,
							// password, page number and cloud file name, with ".FromCloud" added
							// to the command name for cloud input.
							string format = "|{0}|{1}|{2}|{3}";
							Application.MainForm.OnCommand("Cmd.DWGdirect.ImportPDF" + cloudString +
								string.Format(format, arg.FileName, arg.Password, arg.PageNumber, arg.CloudFileName));
						}
						// In SelectPDF mode this command never places an image itself; it always
						// ends after handing off (or after no selection).
						CommandEnd();
					}
					else
					{
						SetLayerInitial(LayerInitialKey);
					}
					break;
			}
		}

		public override void OnEnd()
		{
			selectPoint.Clear();
			// Here and in the other handlers, GC.KeepAlive keeps this command reachable until that
			// point of the call.
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			// Enter with no picks finishes the command; with a pending pick it does nothing.
			if (selectPoint.Count == 0)
			{
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = (selectPoint.Count == 0);
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			// FlushCount > 0 means at least one image was committed, so Back undoes the latest one
			// instead of leaving.
			if (FlushCount > 0)
			{
				Undo();
				entity = null;
			}
			else
			{
				CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnModeChanged()
		{
			// Picks are dropped and the preview cancelled because they belong to the previous
			// mode; the scale is recomputed for the new view.
			selectPoint.Clear();
			selectPoint.SetBasePoint();

			if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}

			SetScale();
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// Type 2 previews at the cursor before any pick; types 0 and 1 preview only after the
			// first pick, with the cursor as the second point.
			if (panel.RadioType == 2)
			{
				CreateImage(tempItem, null);
			}
			else if (selectPoint.Count == 1)
			{
				CreateImage(selectPoint[0], tempItem);
			}
			GC.KeepAlive(this);
		}

		public override void OnLeavePoint()
		{
			if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
		}

		public override void OnSelectChangedPoint()
		{
			// Commits when the pick count completes the current type; any other count cancels the
			// preview and resets the base point.
			if (selectPoint.Count == 2 && (panel.RadioType == 0 || panel.RadioType == 1))
			{
				CreateImage(selectPoint[0], selectPoint[1]);
			}
			else if (selectPoint.Count == 1 && panel.RadioType == 2)
			{
				CreateImage(selectPoint[0], null);
			}
			else
			{
				if (entity != null)
				{
					CancelUpdateEntities();
					entity = null;
					Invalidate();
				}
				if (selectPoint.Count == 1)
				{
					ref readonly var p = ref selectPoint[0].Point;
					selectPoint.SetBasePoint(p);
				}
				else
				{
					selectPoint.SetBasePoint();
				}
				GC.KeepAlive(this);
				return;
			}
			// entity may still be null when the panel has no image; otherwise it is validated, and
			// a failing check shows the errors and discards it.
			if (entity != null)
			{
				var errs = new StringCollection();
				if (entity.CheckParameters(errs))
				{
					FlushUpdateEntities();
				}
				else
				{
					ValleLia.Application.Message.Error(errs);
					CancelUpdateEntities();
				}
			}

			// Resets for the next image; the command stays active for repeated placement.
			entity = null;
			selectPoint.Clear();
			selectPoint.SetBasePoint();
			SetOperationMessage();
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel contextPanel = new ContextPanel();
			// The context form gets its own panel instance, initialised from the command's panel.
			ImageCreatePanel widthAreaPanel = new ImageCreatePanel();
			widthAreaPanel.InitContextPanel(panel);
			contextPanel.AddControl(widthAreaPanel);
			AddHeightPanelToContextPanel(contextPanel);
			contextForm.Panel = contextPanel;
			GC.KeepAlive(this);
		}

		// サブコマンドの変更
		private void RadioTypeChanged(object sender, EventArgs e)
		{
			// Each type gives picks a different meaning, so existing picks and the preview are
			// discarded.
			selectPoint.Clear();
			selectPoint.SetBasePoint();

			if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
			SetOperationMessage();
			RepeatTemp();
		}

		// 画像の変更
		private void ImageChanged(object sender, EventArgs e)
		{
			// A new image invalidates the preview's bitmap and size, so picks and the pending
			// entity are thrown away.
			selectPoint.SelectMode = 0;
			selectPoint.Clear();
			selectPoint.SetBasePoint();

			if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Builds or updates the preview image from the picks. Type 0: first and second are
		/// opposite corners; type 1: first is the centre and second a corner; type 2: first is
		/// the centre and the size is the panel's width and height. With the ratio locked the
		/// width follows the picks and the height keeps the panel's ratio. Nothing is made
		/// while the panel holds no image or PDF.
		/// </summary>
		private void CreateImage(SelectedPoint first, SelectedPoint second)
		{
			// Neither a bitmap nor a PDF is loaded, so there is nothing to show.
			if (panel.Image == null && panel.PDFDocument == null)
			{
				GC.KeepAlive(this);
				return;
			}
			if (entity == null)
			{
				entity = (Image)CreateEntity(typeof(Image));
				// The PDF is registered in the database under PDFID so the entity can refer to it
				// by that id.
				if (panel.PDFDocument != null)
				{
					Database.AddPDFDocument(panel.PDFID, panel.PDFDocument);
					entity.PDFID = panel.PDFID;
				}
				else
				{
					entity.Bitmap = panel.Image;
				}
			}
			entity.SetCommonMode(first.Layout, first.Viewport, DesignPanel.ModelMode, first.BaseFloor);
			entity.LayerID = GetLayerID();
			entity.Normal = first.Normal;
			entity.Vector = first.Vector;
			entity.Front = !panel.IsBack;
			entity.Lock = false;

			double width = panel.ImageWidth;
			double height = panel.ImageHeight;
			MathPoint center = first.Point;
			if (second != null && panel.RadioType != 2)
			{
				// Both points are mapped into the plane of the first pick, so delta.X runs along
				// Vector and delta.Y along Normal × Vector.
				Matrix toPlane = Matrix.ToPlane(first.Normal, first.Vector);
				MathPoint delta = second.Point * toPlane - first.Point * toPlane;
				double dx = System.Math.Abs(delta.X);
				double dy = System.Math.Abs(delta.Y);
				if (panel.RadioType == 1)
				{
					// In type 1 the second point is a corner seen from the centre, so the offsets
					// are half sizes: centre (0,0), corner (3,2) gives 6 × 4.
					dx *= 2;
					dy *= 2;
				}
				if (panel.IsLock && panel.ImageWidth > 0)
				{
					// With the ratio locked, the height follows the width: panel 200 × 100 and dx
					// 6 give dy 3. The ImageWidth > 0 guard avoids dividing by zero.
					dy = dx * panel.ImageHeight / panel.ImageWidth;
				}
				width = dx;
				height = dy;
				if (panel.RadioType == 0)
				{
					MathPoint yVector = MathPoint.Cross(first.Normal, first.Vector);
					// The centre moves half the size toward the second pick on each axis, so drags
					// into any quadrant work: first (0,0), second (-6,4), unlocked gives 6 × 4
					// centred at (-3,2) in plane axes.
					center = first.Point + first.Vector * (System.Math.Sign(delta.X) * width * 0.5) + yVector * (System.Math.Sign(delta.Y) * height * 0.5);
				}
			}
			entity.BasePoint = center;
			entity.Width = width;
			entity.Height = height;
			entity.Lock = panel.IsLock;
			Invalidate();
			GC.KeepAlive(this);
		}

		private void SetScale()
		{
			if (DrawingMode == DrawingMode.Layout)
			{
				if (CurrentViewport != null)
				{
					// In layout the panel scale is the inverse of the viewport scale (viewport 0.5
					// gives 2.0); with no current viewport the panel is left unchanged.
					double scale = 1.0 / CurrentViewport.Scale;
					panel.SetScale(scale);
				}
			}
			else
			{
				panel.SetScale(1.0);
			}
			GC.KeepAlive(this);
		}

		private void SetOperationMessage()
		{
			// Type 0 asks for a corner, then the opposite corner; type 1 asks for the centre, then
			// a corner; type 2 always asks for the centre.
			if (panel.RadioType == 0)
			{
				if (selectPoint.Count == 1)
				{
					OperationMessage = "対角にあたる､もう一方の頂点を指定します";
				}
				else
				{
					OperationMessage = "矩形の頂点を指定します";
				}
			}
			else if (panel.RadioType == 1)
			{
				if (selectPoint.Count == 1)
				{
					OperationMessage = "矩形の頂点を指定します";
				}
				else
				{
					OperationMessage = "矩形の中心点を指定します";
				}
			}
			else
			{
				OperationMessage = "矩形の中心点を指定します";
			}
		}
	}
}
