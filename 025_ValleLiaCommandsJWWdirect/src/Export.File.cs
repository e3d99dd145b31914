using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Layout = ValleLia.Drawing.Layout;
using Message = ValleLia.Application.Message;

namespace ValleLia.Commands.JWWdirect
{
	/// <summary>
	/// Writing the file: the settings dialog (or, in a batch run, the arguments), the drawing's
	/// shapes of the layout turned into JWW records by the CreatePrimitive methods, and the file.
	/// </summary>
	public partial class Export
	{
		/// <summary>The name of the layer viewport frames are written on.</summary>
		private const string ViewLayerName = "ビュー";

		/// <summary>
		/// Asks for the settings (the dialog stays while the user picks an origin: clickFlag is then 1
		/// and this runs again after the pick), then writes the layout to path. A batch run takes its
		/// settings from the arguments and shows nothing.
		/// </summary>
		private void SaveFile(string path)
		{
			fileName = Path.GetFileNameWithoutExtension(path);
			directoryName = Path.GetDirectoryName(Path.GetFullPath(path));

			if (exportSettingsDialog == null)
			{
				exportSettingsDialog = new ExportSettingsDialog();
				exportSettingsDialog.FormClosing += ExportSettingsDialog_FormClosing;
				exportSettingsDialog.FormClosed += ExportSettingsDialog_FormClosed;
				exportSettingsDialog.OriginClick += buttonOrigin_Click;
				FilenameSettingDialog filenameSetting = exportSettingsDialog.FilenameSetting;
				filenameSetting.Database = Database;
				filenameSetting.CommandID = ID;
				filenameSetting.SaveByLayoutMode = false;
				filenameSetting.AcquireParameters();
				filenameSetting.Initialize();
				SetImportSettingsDialog(exportSettingsDialog);
			}

			if (!IsBatchRun && !IsExternalRun)
			{
				DialogResult result = ModalDialog.Show(exportSettingsDialog);
				// The origin button hides the dialog: the command waits for the pick.
				if (clickFlag == 1)
					return;
				if (result != DialogResult.OK)
					return;
				SaveSettings(exportSettingsDialog);
			}

			Layout layout = exportLayoutID != 0 && Layouts != null ? Layouts[exportLayoutID] : CurrentLayout;
			if (exportSettingsDialog.UseFilenameFormat)
			{
				path = Path.Combine(directoryName, exportSettingsDialog.CreateFilename(layout));
				// Without overwriting the file takes a free name (the name the closing dialog asked about).
				if (!exportSettingsDialog.FilenameSetting.IsOverwrite)
					path = StringConvert.ReplaceUniqueFileName(path);
			}

			try
			{
				if (!Write(path, layout))
					BatchError = 1;
			}
			catch (Exception ex)
			{
				BatchError = 1;
				if (!IsBatchRun)
					Message.Error(ex.Message);
			}
		}

		/// <summary>Builds the records of the layout (or, with none, of the current view) and writes the file.</summary>
		private bool Write(string path, Layout layout)
		{
			ExportSettingsDialog dialog = exportSettingsDialog;
			fileName = Path.GetFileNameWithoutExtension(path);
			directoryName = Path.GetDirectoryName(Path.GetFullPath(path));
			noSxf = dialog.NoSxf;
			noSxfUseWidth = dialog.NoSxfUseWidth;
			includeImage = dialog.EnabledIncludeImage && dialog.IncludeImage;
			exportLayers = new Dictionary<string, string>(dialog.ExportLayers);
			layerIDs.Clear();
			colorIDs.Clear();
			patternIDs.Clear();
			userColorID = 117;
			userPatternID = 47;
			imageNumber = 0;
			jss = new JWWSystemServices("save");
			jss.Version = dialog.FileVersion;

			Export2DSettings export2DSettings = new Export2DSettings();
			export2DSettings.Paint = dialog.Paint;
			List<JWWEntity> jwwEntities = new List<JWWEntity>();

			if (!includeImage)
				DeleteImageFiles(path);

			if (layout != null)
			{
				System.Drawing.RectangleF rangeF = layout.DrawRange;
				Rectangle paper = new Rectangle(new System.Drawing.RectangleF(rangeF.X, rangeF.Y,
					rangeF.Width == 0 ? 841f : rangeF.Width, rangeF.Height == 0 ? 594f : rangeF.Height));
				paper.Move(layout.TransformOffset);
				basePoint = GetBasePoint(paper, dialog);
				exportScale = 1;

				foreach (ValleLia.Drawing.Viewport viewport in layout.ViewportList.List)
					viewport.SetDrawFlowDirection(dialog.IsDrawFlowDirection);
				export2DSettings.Range = paper;
				CuttingLayoutInfoForExport2D cuttingLayoutInfo = CreateCuttingLayoutInfoForExport2D(layout, export2DSettings);
				CreatePrimitiveOfPaperSpace(jwwEntities, export2DSettings, layout, cuttingLayoutInfo);
			}
			else
			{
				ValleLia.Drawing.Viewport viewport = CurrentViewport;
				if (viewport == null)
					return false;
				viewport.SetDrawFlowDirection(dialog.IsDrawFlowDirection);
				Rectangle range = new Rectangle(viewport.Range);
				basePoint = GetBasePoint(range, dialog);
				exportScale = viewport.Scale;
				CreatePrimitiveOfModelSpace(jwwEntities, export2DSettings, viewport, null);
			}

			// The layer groups' scale: the paper is written 1:1, a view at its own scale.
			for (int g = 0; g < JWWSystemServices.GroupCount; ++g)
				jss.LayerGroups[g].Scale = exportScale;
			jss.Entities = jwwEntities;
			jss.Save(path);
			return true;
		}

		/// <summary>Where the JWW origin lies: the paper's centre, its lower left corner, or the picked point.</summary>
		private static Point GetBasePoint(Rectangle paper, ExportSettingsDialog dialog)
		{
			switch (dialog.StartingPotision)
			{
				case ExportSettingsDialog.StartingPoint.LeftBottom:
					return paper.get_Edge(2);
				case ExportSettingsDialog.StartingPoint.Origin:
					return dialog.Origin;
				default:
					return paper.Center;
			}
		}

		private void SaveSettings(ExportSettingsDialog dialog)
		{
			Settings.set_UInt32("Cmd.JWW.Export.Version", dialog.FileVersion);
			Parameters.set_Boolean("Cmd.JWW.Export.Paint", dialog.Paint);
			Parameters.set_Boolean("Cmd.JWW.Export.IsDrawFlowDirection", dialog.IsDrawFlowDirection);
			Parameters.set_Boolean("Cmd.JWW.Export.IncludeImage", dialog.IncludeImage);
			Parameters.set_Boolean("Cmd.JWW.Export.NoSxf", dialog.NoSxf);
			Parameters.set_Boolean("Cmd.JWW.Export.NoSxfUseWidth", dialog.NoSxfUseWidth);
			Settings.set_Int32("Cmd.JWW.Export.DivideLevel", dialog.DivideLevel);
			Parameters.set_String("Cmd.JWW.Export.StartingPosition", dialog.StartingPotision.ToString());
			Parameters.set_Boolean(ID + ".Export.UseFilenameFormat", dialog.UseFilenameFormat);
			noSxfColorIDs.Save(Settings, "Cmd.JWW.Export.Color");
			noSxfWidthIDs.Save(Settings, "Cmd.JWW.Export.Width");
			noSxfPatternIDs.Save(Settings, "Cmd.JWW.Export.Pattern");
		}

		/// <summary>
		/// Viewport frames are written on a layer of their own (see CreatePrimitiveOfPaperSpace):
		/// it takes the first JWW layer no other layer of the export uses.
		/// </summary>
		private void AddViewFrameInExportLayers()
		{
			if (exportLayers.ContainsKey(ViewLayerName))
				return;
			HashSet<string> used = new HashSet<string>();
			foreach (string name in exportLayers.Values)
				if (name != null && name.Length >= 3)
					used.Add(name.Substring(0, 3));
			int slot = 0;
			while (slot < 255 && used.Contains(String.Format("{0:X}-{1:X}", slot / 16, slot % 16)))
				++slot;
			exportLayers.Add(ViewLayerName, String.Format("{0:X}-{1:X}: {2}", slot / 16, slot % 16, ViewLayerName));
		}

		/// <summary>
		/// A text becomes one JWW text a line, from the start of its first line (GetStartPoint), each
		/// next line (or column, for vertical text) a line height plus line space further on.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Text text)
		{
			Setting setting = text.Setting;
			string source = setting.String ?? "";
			if (source.Length == 0)
				return;
			string[] lines = source.Replace("\r\n", "\n").Split('\n');
			List<int> lawyerIDs = ConvertLayer(layer);

			Point along = setting.Vertical ? -text.YVector : text.Vector;
			Point next = setting.Vertical ? -text.Vector : -text.YVector;
			Point start = setting.Vertical ? GetStartPoint(text, 1) : GetStartPoint(text);
			double pitch = setting.Size + setting.LineSpace * exportScale;
			double width = setting.Size * (setting.Magnification > 0 ? setting.Magnification : 1);

			for (int i = 0; i < lines.Length; ++i)
			{
				string line = ConvertSlopeSymbol(lines[i]);
				Point lineStart = start + next * (pitch * i);
				if (line.Length == 0)
					continue;

				JWWText jWWText = new JWWText();
				jWWText.PenColor = ConvertPenColor(text.PenColor, text.PenWidth, layer);
				jWWText.LayerID = lawyerIDs[1];
				jWWText.GLayerID = lawyerIDs[0];
				jWWText.BaseSit = GetTextBaseAlignment(Setting.Plain(setting.Position));
				jWWText.String = line;
				jWWText.Width = width;
				jWWText.Height = setting.Size;
				jWWText.FontName = setting.FamilyName;
				jWWText.Angle = along.AngleXY();
				jWWText.StartPoint = lineStart - basePoint;
				jWWText.EndPoint = lineStart + along * (StringLength(line) * (width + setting.Space)) - basePoint;
				jwwEntities.Add(jWWText);
			}
		}
	}
}
