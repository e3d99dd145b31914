/*
 * Converts the open drawing's model and paper space into JWW entity lists, writes any bitmaps they
 * reference, and drives a settings dialog that can pause the command while the user picks a base
 * point. Source entities are turned into primitives per viewport or layout, and then each
 * primitive type is mapped by its own CreatePrimitive overload to JWW lines, arcs, solids, points
 * or text. Those overloads share cached lookup tables for layers, colors and patterns. The fields
 * externalName, patterns and entityType are set by the loops before each conversion, and the
 * converters read them to build keys and choose styles. clickFlag ties the dialog's origin button
 * to the command lifecycle: after each save call the command ends unless a point pick is pending.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using PointArray = ValleLia.Math.PointArray;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Calc = ValleLia.Math.Calc;
using SelectPointItem = ValleLia.Commands.SelectedPoint;

namespace ValleLia.Commands.JWWdirect
{
	public partial class Export : Command
	{
		/// <summary>
		/// Holds the output tables that the conversion methods fill in as they meet new items:
		/// layer names, layer group states, display and print colors, user color names, pattern
		/// parameters and embedded images.
		/// </summary>
		private JWWSystemServices jss;

		/// <summary>
		/// Target path taken from args[1]; OnStart resolves it to a full path and OnBack reuses it
		/// through filePath.
		/// </summary>
		private string argFileName;
		/// <summary>
		/// Set from args[2] only when the command gets 3 to 9 arguments; FormClosing treats a
		/// non-empty value as a cloud save.
		/// </summary>
		private string cloudFileNameWithoutExtension;
		private ExportSettingsDialog exportSettingsDialog;
		private SelectPoint selectPoint;
		/// <summary>
		/// Set to 1 by the origin button and back to 0 when the dialog closes; each save call is
		/// followed by CommandEnd only while this is still 0, which keeps the command alive for the
		/// point pick.
		/// </summary>
		private int clickFlag;
		/// <summary>
		/// Type of the entity whose primitives are being converted; the Line converter reads it to
		/// give InterimLine segments their own pen style.
		/// </summary>
		private Type entityType;
		private HatchStyle hatchStyle;
		/// <summary>
		/// Read from args[2] only when ten or more arguments are given.
		/// </summary>
		private uint exportLayoutID;
		/// <summary>
		/// Sized like args, but only indices 3 and up are copied, and only in the ten-or-more case;
		/// the batch branch of the dialog setup reads indices 3 to 12.
		/// </summary>
		private string[] paramArgs;
		private string filePath;
		private string fileName;
		private string directoryName;
		private string fileLastName;
		/// <summary>
		/// Running suffix for bitmap files written next to the output; it is kept between images,
		/// so each new image probes numbers above the last one used.
		/// </summary>
		private int imageNumber;
		private ValleLia.Entities.Drawing.LayerMask layerMaskEntity;
		private Mask layerMask;
		/// <summary>
		/// Cache from externalName plus LayerNameWithFileName to a two-item list, group ID first
		/// and layer ID second, so each source layer is resolved and named only once per export.
		/// </summary>
		private Dictionary<string, List<int>> layerIDs;
		/// <summary>
		/// Cache from source color index to output color index; an index that found no free slot is
		/// cached as 0, so it is not retried.
		/// </summary>
		private Dictionary<int, int> colorIDs;
		/// <summary>
		/// Next free output color slot; slots 101 to 116 are only searched, and new colors are
		/// written from 117 up to 356.
		/// </summary>
		private int userColorID;
		/// <summary>
		/// Keyed by the pattern number as text; numbers outside the built-in range get externalName
		/// as a prefix, so equal numbers from different sources stay apart.
		/// </summary>
		private Dictionary<string, int> patternIDs;
		/// <summary>
		/// Next free user pattern slot, from 47 up to 62, which gives 16 user line types at most.
		/// </summary>
		private int userPatternID;
		/// <summary>
		/// Maps externalName plus layer name to an export layer name whose first and third
		/// characters encode group and layer, with the display name from index 5 on.
		/// </summary>
		private Dictionary<string, string> exportLayers;
		/// <summary>
		/// Subtracted from every output coordinate, so the chosen base point becomes the origin of
		/// the exported drawing.
		/// </summary>
		private Point basePoint;
		private double exportScale;
		private double textMultiple;
		/// <summary>
		/// Null while the document's own entities are converted and set to the reference name for
		/// external entities; ConvertLayer and ConvertPattern use it as a key prefix, and
		/// ConvertLayer skips layer-mask states when it is set.
		/// </summary>
		private string externalName;
		/// <summary>
		/// Pattern table of the source being converted, switched together with externalName so
		/// pattern numbers resolve against the right database.
		/// </summary>
		private PatternsEx patterns;
		/// <summary>
		/// When true, widths are written as 0 and colors and patterns go through the three user
		/// mapping tables below instead of the automatic slot allocation.
		/// </summary>
		private bool noSxf;
		private bool noSxfUseWidth;
		private ConvertShortSettings noSxfColorIDs;
		private ConvertShortSettings noSxfWidthIDs;
		private ConvertPenPatternSettings noSxfPatternIDs;
		private bool includeImage;

		public Export()
		{
			// Initial values of the slot counters: colors 101 to 116 are matched against existing
			// print colors first, so 117 is the first slot ConvertColor may write.
			jss = new JWWSystemServices("save");

			layerIDs = new Dictionary<string, List<int>>();
			colorIDs = new Dictionary<int, int>();
			noSxfColorIDs = new ConvertShortSettings();
			noSxfWidthIDs = new ConvertShortSettings();
			noSxfPatternIDs = new ConvertPenPatternSettings();
			userColorID = 117;
			patternIDs = new Dictionary<string, int>();
			userPatternID = 47;
			exportLayers = new Dictionary<string, string>();

			Point defaultPoint = new Point(0, 0, 0);
			// Both multipliers start at 1; exportScale divides the viewport frame range and scales
			// line spacing in the text start-point helpers.
			exportScale = 1;
			textMultiple = 1;
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Any existing selection is dropped, because the command works on the whole drawing
			// and not on selected entities.
			if (selectEntity != null)
				selectEntity.Clear();

			// args[1] must hold the output file name; without it initialization fails and the
			// command does not start.
			if (args.Length < 2)
				return false;

			argFileName = args[1];
			if (String.IsNullOrEmpty(argFileName))
				return false;

			// With ten or more arguments the call is a batch call: args[2] is a layout ID and the
			// rest are copied to the same indices of paramArgs. With 3 to 9 arguments, args[2] is
			// a cloud file name instead.
			paramArgs = new string[args.Length];
			int c = args.Length;
			if (c >= 10)
			{
				exportLayoutID = StringConvert.ToUInt32(args[2]);
				for (int i = 3; i < args.Length; ++i)
					paramArgs[i] = args[i];
			}
			else if (c >= 3)
			{
				cloudFileNameWithoutExtension = args[2];
			}

			// Point picking is set up now but only activated when the origin button assigns it to
			// SelectItem; it takes the first click and searches model space.
			selectPoint = new SelectPoint();
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.OnlyFirstClick;
			selectPoint.SearchModel = true;
			return true;
		}

		public override void OnStart()
		{
			// The layer mask is read before any conversion, because ConvertLayer checks it to
			// decide which output layers get state 1.
			ValleLia.Entities.Drawing.LayerMask layerMask = GetLayerMaskEntity();
			layerMaskEntity = layerMask;
			this.layerMask = layerMask.Mask;
			OperationMessage = "基準座標を指定します";

			string path = argFileName;
			filePath = path;
			// fileLastName keeps the text after the last dot of the full path; for example
			// "C:\work\plan.jww" gives "jww". A path without any dot gives the whole path, because
			// LastIndexOf returns -1 and Substring(0) follows.
			string fullName = Path.GetFullPath(path);
			fileLastName = fullName.Substring(fullName.LastIndexOf(".") + 1);

			SaveFile(fullName);
			// clickFlag is still 0 unless the dialog's origin button was pressed during the save
			// call, so in the usual case the command ends here.
			if (clickFlag == 0)
				CommandEnd();
		}

		public override void OnEnd()
		{
		}

		public override void OnEnter()
		{
		}

		/// <summary>
		/// Enter does nothing in this command, so its menu state is always disabled.
		/// </summary>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = false;
		}

		/// <summary>
		/// Back cancels a pending point pick and runs the save step again with the same path, which
		/// brings the settings back without an origin change.
		/// </summary>
		public override void OnBack()
		{
			selectPoint.Clear();
			SelectItem = null;

			SaveFile(filePath);
			if (clickFlag == 0)
				CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnSelectChangedPoint()
		{
			// The first picked point becomes the dialog's origin and the save step runs again. If
			// the selection changed to empty, the command simply ends.
			if (selectPoint.Count >= 1)
			{
				SelectPointItem item = selectPoint[0];
				ref readonly Point origin = ref item.Point;
				exportSettingsDialog.Origin = origin;

				// The selection is cleared and point picking detached before the save call, so a
				// new origin click starts from an empty selection.
				this.selectPoint.Clear();
				SelectItem = null;

				SaveFile(filePath);
				if (clickFlag == 0)
					CommandEnd();
			}
			else
				CommandEnd();
		}

		/// <summary>
		/// Lists bitmaps that belong to a drawing path by the pattern "&lt;name&gt;_JWWImg*.bmp" in
		/// the same folder. Commas in the name become underscores, matching the names the image
		/// converter writes; for example "a,b.jww" searches for "a_b_JWWImg*.bmp".
		/// </summary>
		public static string[] GetImageFiles(string path)
		{
			string name = Path.GetFileNameWithoutExtension(path);
			string replaceName = name.Replace(',', '_');
			string directoryName = Path.GetDirectoryName(path);
			return Directory.GetFiles(directoryName, String.Format(@"{0}_JWWImg*.bmp", replaceName));
		}

		/// <summary>
		/// Deletes every matching bitmap. A file that cannot be deleted is skipped silently, so one
		/// locked file does not stop the rest.
		/// </summary>
		public static void DeleteImageFiles(string path)
		{
			string[] imageNames = GetImageFiles(path);
			for (int i = 0; i < imageNames.Length; ++i)
			{
				string imageName = imageNames[i];
				try
				{
					File.Delete(imageName);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Case-insensitive test that a bare file name starts with the drawing's name plus
		/// "_JWWImg" and ends with ".bmp"; for "Plan.jww", "plan_jwwimg3.BMP" matches.
		/// </summary>
		public static bool IsImageFile(string drawingPath, string path)
		{
			string name = Path.GetFileNameWithoutExtension(drawingPath);
			string header = String.Format(@"{0}_JWWImg", name);
			if (path.StartsWith(header, StringComparison.OrdinalIgnoreCase) && path.EndsWith(@".bmp", StringComparison.OrdinalIgnoreCase))
				return true;
			return false;
		}

		/// <summary>
		/// Returns false only when image files already exist for the target and the user does not
		/// answer Yes. The path may be changed by the pickup helpers, but the change stays local
		/// and is used for the listing only.
		/// </summary>
		private bool QueryOverwriteImages(bool isCloud, string path)
		{
			List<string> existsImageNames;
			if (isCloud)
				existsImageNames = PickupImageNamesForCloud(ref path);
			else
				existsImageNames = PickupImageNamesForLocal(ref path);

			// The detail text has the target file name first and each existing image on its own
			// tab-indented line, joined with CRLF.
			if (existsImageNames.Count > 0)
			{
				List<string> messageList = new List<string>();
				messageList.Add(Path.GetFileName(path));
				foreach (var name in existsImageNames)
					messageList.Add("\t" + name);

				string message = "出力ファイルに付属する画像ファイルが既に存在します。" +
					"\n保存を行うとこれらのファイルは削除または上書きされます。\nよろしいですか？\n\n削除または上書きしない場合は、「いいえ」を選択して別の名前を指定してください。";
				if (InfomationDialog.ShowWarningYesNoMessage(exportSettingsDialog.Text, message, String.Join("\r\n", messageList),
					null, exportSettingsDialog) != DialogResult.Yes)
					return false;
			}
			return true;
		}

		/// <summary>
		/// When overwriting is off, the target is first changed to a unique name, so the image
		/// check looks at the name that will really be created.
		/// </summary>
		private List<string> PickupImageNamesForLocal(ref string path)
		{
			if (!exportSettingsDialog.FilenameSetting.IsOverwrite)
				path = StringConvert.ReplaceUniqueFileName(path); // バッチ処理を含めここでフルファイル名変更

			List<string> existsImageNames = new List<string>();
			string[] names = GetImageFiles(path);
			for (int i = 0; i < names.Length; ++i)
			{
				string name = names[i];
				existsImageNames.Add(Path.GetFileName(name));
			}
			return existsImageNames;
		}

		/// <summary>
		/// Cloud paths are reduced by taking fileName out of them, and the folder listing comes
		/// from the cloud rather than the disk. The count-up renaming is applied against that
		/// listing when overwriting is off.
		/// </summary>
		private List<string> PickupImageNamesForCloud(ref string path)
		{
			path = path.Replace(fileName, "");
			string[] names = Document.GetCloudCurrentFolderFilenames();
			if (!exportSettingsDialog.FilenameSetting.IsOverwrite)
				path = CountUpFilename(names, path);

			List<string> existsImageNames = new List<string>();
			for (int i = 0; i < names.Length; ++i)
			{
				string name = names[i];
				// IsImageFile compares the names by prefix and suffix only, so any bitmap in the
				// cloud folder that starts with the target name plus "_JWWImg" is reported.
				if (IsImageFile(path, name))
					existsImageNames.Add(name);
			}
			return existsImageNames;
		}

		/// <summary>
		/// Writes model space in three passes: own entities flagged BehindExternal, then each
		/// external reference from the last index to the first, then the rest of the own entities.
		/// This order fixes where external drawings fall in the output list.
		/// </summary>
		private void CreatePrimitiveOfModelSpace(List<JWWEntity> jwwEntities, Export2DSettings export2DSettings,
			Viewport viewport, CuttingLayoutInfoForExport2D cuttingLayoutInfo)
		{
			// Both the plain range and the margin range are taken once from the viewport, so each
			// entity can pick one depending on whether it clips to the margin.
			Rectangle mainRange = new Rectangle(viewport.Range);
			System.Drawing.RectangleF marginRange = viewport.MarginRange;
			Rectangle mainMarginRange = new Rectangle(marginRange);

			viewport.CreateDrawEntityMode = CreateDrawEntityMode.OnlyPaperSpace;
			CreatePrimitiveOfModelSpaceForMyDocument(jwwEntities, export2DSettings, viewport, cuttingLayoutInfo,
				mainRange, mainMarginRange, true);

			// Every external database is entered with BeginExternal using its own referenced
			// viewport; the finally block makes sure EndExternal restores the main viewport even
			// if a conversion throws.
			for (int i = ExternalReferenceDatabases.Count - 1; i >= 0; --i)
			{
				var item = ExternalReferenceDatabases.get_Item(i);
				var settingItem = item.SettingItem;
				uint viewportID = settingItem.ReferenceViewportID;
				viewport.BeginExternal(item.Database.Viewports[viewportID], settingItem);
				try
				{
					// externalName and patterns are switched before any primitive is built, so
					// layer, color and pattern keys for this reference do not mix with the main
					// document.
					externalName = item.SettingItem.Name;
					ExportList list = item.Database.GetEntityListForExport2D(viewport, export2DSettings.Paint);
					patterns = item.Database.Patterns;
					Color exColor = item.SettingItem.Color;
					// A non-zero reference color is replaced by the nearest print color index,
					// unless CheckMode is set; otherwise 0 leaves entity colors alone.
					if (exColor.ToArgb() != 0 && !CheckMode)
						export2DSettings.ExternalColorId = (short)Database.GetPrintColors().NearIndexOf(exColor.R, exColor.G, exColor.B);
					else
						export2DSettings.ExternalColorId = 0;
					export2DSettings.ExternalBasePoint = item.SettingItem.BasePoint;

					foreach (ExportList.Item exportItem in list.Items)
					{
						Entity entity = exportItem.Entity as Entity;
						if (entity != null)
						{
							entityType = entity.GetType();
							Layer layer = item.Database.Layers.FindLayer(entity.LayerID);
							if (layer != null)
							{
								if (entity.IsMarginClip(viewport))
									export2DSettings.Range = mainMarginRange;
								else
									export2DSettings.Range = mainRange;

								// Each list item says whether its fill should be skipped or drawn
								// alone, and these two flags pass that to the primitive builder.
								int val = exportItem.Paint == ExportList.PaintFlag.None ? 1 : 0;
								export2DSettings.NonePaint = val != 0;

								int v = exportItem.Paint == ExportList.PaintFlag.PaintOnly ? 1 : 0;
								export2DSettings.PaintOnly = v != 0;
								PrimitiveList primitives = entity.GetExport2DPrimitiveList(viewport, export2DSettings, cuttingLayoutInfo);
								if (primitives != null)
									CreatePrimitive(jwwEntities, primitives, layer);
							}
						}
						// The progress bar advances once per list item, including items that are
						// not Entity or have no layer, so the step count matches the list length.
						ValleLia.Application.ProgressBar.PerformStep();
					}
				}
				finally
				{
					viewport.EndExternal();
				}
			}

			CreatePrimitiveOfModelSpaceForMyDocument(jwwEntities, export2DSettings, viewport, cuttingLayoutInfo,
				mainRange, mainMarginRange, false);
		}

		/// <summary>
		/// Converts the main document's own export list, keeping only entities whose BehindExternal
		/// flag matches the pass. It clears the external state first, so layer and pattern keys use
		/// the main document's tables.
		/// </summary>
		private void CreatePrimitiveOfModelSpaceForMyDocument(List<JWWEntity> jwwEntities, Export2DSettings export2DSettings,
			Viewport viewport, CuttingLayoutInfoForExport2D cuttingLayoutInfo, Rectangle range, Rectangle marginRange,
			bool behindExternal)
		{
			externalName = null;
			ExportList list = GetEntityListForExport2D(viewport, export2DSettings.Paint);
			patterns = Patterns;
			export2DSettings.ExternalColorId = 0;
			export2DSettings.ExternalBasePoint = Point.Empty;

			foreach (ExportList.Item exportItem in list.Items)
			{
				DbEntity dbEntity = exportItem.Entity;

				Entity entity = dbEntity as Entity;
				if (entity != null)
				{
					// The same list is read twice by the model-space method; this filter makes
					// each entity appear in exactly one of the two passes.
					if (behindExternal)
					{
						if (!dbEntity.BehindExternal)
							continue;
					}
					else
					{
						if (dbEntity.BehindExternal)
							continue;
					}

					entityType = entity.GetType();
					Layer layer = Layers.FindLayer(entity.LayerID);
					if (layer != null)
					{
						if (entity.IsMarginClip(viewport))
							export2DSettings.Range = marginRange;
						else
							export2DSettings.Range = range;

						int val = exportItem.Paint == ExportList.PaintFlag.None ? 1 : 0;
						export2DSettings.NonePaint = val != 0;
						int v = exportItem.Paint == ExportList.PaintFlag.PaintOnly ? 1 : 0;
						export2DSettings.PaintOnly = v != 0;
						PrimitiveList primitives = entity.GetExport2DPrimitiveList(viewport, export2DSettings, cuttingLayoutInfo);
						if (primitives != null)
							CreatePrimitive(jwwEntities, primitives, layer);
					}
				}
				ValleLia.Application.ProgressBar.PerformStep();
			}
		}

		/// <summary>
		/// Converts one layout's paper space: first the entities of a frame reference drawing
		/// mapped to this layout, then the document's own paper entities and the frames of
		/// viewports placed on this layout.
		/// </summary>
		private void CreatePrimitiveOfPaperSpace(List<JWWEntity> jwwEntities, Export2DSettings export2DSettings,
			Layout layout, CuttingLayoutInfoForExport2D cuttingLayoutInfo)
		{
			System.Drawing.RectangleF rangeF = layout.DrawRange;
			// A layout with zero height or width falls back to 594 by 841 before the range is
			// built; the range is then moved by the layout's transform offset.
			if (rangeF.Height == 0)
				rangeF.Height = 594f;
			if (rangeF.Width == 0)
				rangeF.Width = 841f;
			export2DSettings.Range = new Rectangle(rangeF);
			Point offset = layout.TransformOffset;
			export2DSettings.Range.Move(offset);

			layout.CreateDrawEntityMode = CreateDrawEntityMode.OnlyPaperSpace;

			//ビューポート枠の外部参照図面も含めて出力
			if (FrameExternalReferenceDatabase != null)
			{
				// Only layouts listed in the frame reference setting get its entities. The
				// layout's ID is swapped to the referenced layout's ID and the original kept in
				// ReferenceSourceID, so the external database resolves its own layout; finally
				// restores both.
				uint layoutID = layout.ID;
				if (FrameExternalReferenceSetting.ReferenceLayouts.ContainsKey(layoutID))
				{
					uint oldLayoutID = layout.ID;
					layout.ID = FrameExternalReferenceSetting.ReferenceLayouts[oldLayoutID].ID;
					layout.ReferenceSourceID = oldLayoutID;
					try
					{
						externalName = Path.GetFileName(FrameExternalReferenceSetting.FileName);
						bool paint = export2DSettings.Paint;
						ExportList list = FrameExternalReferenceDatabase.GetEntityListForExport2D(null, paint);
						patterns = FrameExternalReferenceDatabase.Patterns;
						export2DSettings.ExternalColorId = 0;
						export2DSettings.ExternalBasePoint = Point.Empty;

						foreach (ExportList.Item exportItem in list.Items)
						{
							Entity entity = exportItem.Entity as Entity;
							if (entity != null)
							{
								Layer layer = FrameExternalReferenceDatabase.Layers.FindLayer(entity.LayerID);
								if (layer != null)
								{
									int v = exportItem.Paint == ExportList.PaintFlag.None ? 1 : 0;
									export2DSettings.NonePaint = v != 0;
									int val = exportItem.Paint == ExportList.PaintFlag.PaintOnly ? 1 : 0;
									export2DSettings.PaintOnly = val != 0;
									PrimitiveList primitives = entity.GetExport2DPrimitiveList(layout, export2DSettings, cuttingLayoutInfo);
									if (primitives != null)
										CreatePrimitive(jwwEntities, primitives, layer);
								}
							}
							ValleLia.Application.ProgressBar.PerformStep();
						}
					}
					finally
					{
						layout.ID = oldLayoutID;
						layout.ReferenceSourceID = 0;
					}
				}
			}

			// External state is reset before the own paper entities are converted, so names and
			// colors from the frame reference do not leak into them.
			externalName = null;
			patterns = Patterns;
			export2DSettings.ExternalColorId = 0;
			export2DSettings.ExternalBasePoint = Point.Empty;
			ExportList exportList = GetEntityListForExport2D(null, export2DSettings.Paint);
			AddViewFrameInExportLayers();

			foreach (ExportList.Item exportItem in exportList.Items)
			{
				DbEntity dbEntity = exportItem.Entity;

				Entity entity = dbEntity as Entity;
				if (entity != null)
				{
					entityType = entity.GetType();
					Layer layer = Layers.FindLayer(entity.LayerID);
					if (layer != null)
					{
						int val = exportItem.Paint == ExportList.PaintFlag.None ? 1 : 0;
						export2DSettings.NonePaint = val != 0;
						int v = exportItem.Paint == ExportList.PaintFlag.PaintOnly ? 1 : 0;
						export2DSettings.PaintOnly = v != 0;
						PrimitiveList layoutPrimitives = entity.GetExport2DPrimitiveList(layout, export2DSettings, cuttingLayoutInfo);
						if (layoutPrimitives != null)
							CreatePrimitive(jwwEntities, layoutPrimitives, layer);
					}
				}
				else
				{
					ValleLia.Entities.Drawing.Viewport viewport = dbEntity as ValleLia.Entities.Drawing.Viewport;
					if (viewport != null)
					{
						// A viewport adds its frame only when it lies on this layout and either
						// its frame or its name is set to print.
						if (viewport.EnablePrint || viewport.EnableViewportNamePrint)
						{
							uint layoutID = layout.ID;
							if (viewport.LayoutID == layoutID)
							{
								PrimitiveList framePrimitives = viewport.GetFramePrimitives();
								// Frame lines go onto a layer built here in code and not taken
								// from the document, so ConvertLayer resolves them through the
								// export-layer map entry for this name.
								Layer viewLayer = new Layer();
								viewLayer.ID = 0;
								viewLayer.Name = "ビュー";
								viewLayer.PenColor = 7;
								viewLayer.PenWidth = 1;
								viewLayer.PenPattern = 1;
								viewLayer.Filename = "";
								viewLayer.CGColor = 0;
								viewLayer.PurposeID = 0;
								viewLayer.PartsSubSetID = 0;
								viewLayer.SinglePenWidth = 0;
								viewLayer.SinglePenPattern = 0;
								viewLayer.Category = Layer.LayerCategory.Key;

								// The explode range is widened to a square of 10000000 divided by
								// the export scale, so frame primitives are not clipped by the
								// layout range; with scale 100 each side is 100000.
								double rangeSize = 10000000 / exportScale;
								Explode2DSettings setting = new Explode2DSettings();
								setting.Range = export2DSettings.Range;
								setting.Range.Width = rangeSize;
								setting.Range.Height = rangeSize;

								int v2 = exportItem.Paint == ExportList.PaintFlag.None ? 1 : 0;
								setting.NonePaint = v2 != 0;
								int val2 = exportItem.Paint == ExportList.PaintFlag.PaintOnly ? 1 : 0;
								setting.PaintOnly = val2 != 0;
								setting.NotExplodeMeasure = export2DSettings.NotExplodeMeasure;

								foreach (Primitive primitive in framePrimitives)
								{
									PrimitiveList explodedPrimitives = primitive.Explode2D(setting, layout, null);
									if (explodedPrimitives != null)
										CreatePrimitive(jwwEntities, explodedPrimitives, viewLayer);
								}
							}
						}
					}
				}
				ValleLia.Application.ProgressBar.PerformStep();
			}
		}

		/// <summary>
		/// Places an image as a JWW text entity whose string carries the bitmap reference and its
		/// size, clip and angle. Images whose plane is edge-on, with a near-zero Z normal, are
		/// skipped.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Image image)
		{
			if (Calc.IsNearZero(image.Shape.Normal.Z))
				return;

			Rectangle rect = image.Shape;
			double toX = 0;
			double toY = 0;
			double toWidth = 1;

			string disp = null;
			double rag = image.Shape.Vector.AngleXY();

			// With a clip path, the rectangle shrinks to the clip rectangle, and toX, toY and
			// toWidth record where the clip sits inside the full image as fractions of the full
			// width. For example, a clip half as wide as the image gives toWidth 0.5.
			if (image.ClipPath != null)
			{
				Rectangle rect2 = image.GetClipRectangle();
				Point p = rect2.get_Edge(2) - rect.get_Edge(2);
				double w = rect.Width;
				toX = Point.Valvavan(rect.Vector, p) / w;

				Point p2 = rect2.get_Edge(2) - rect.get_Edge(2);
				w = rect.Width;
				toY = Point.Valvavan(rect.YVector, p2) / w;

				toWidth = rect2.Width / w;
				rect = rect2;
			}

			// Commas become underscores because the reference string below separates its fields
			// with commas.
			string name = fileName.Replace(',', '_');
			// When images are included, the bitmap is handed to the output with a name numbered
			// from the image count, and the reference uses a "%temp%" prefix instead of a folder
			// path.
			if (includeImage)
			{
				int imageID = jss.Images.Count + 1;
				string fileName2 = String.Format("{0}_JWWImg{1}.bmp", name, imageID);
				jss.Images.Add(fileName2, (Bitmap)image.Bitmap);
				disp = "%temp%" + fileName2;
			}
			else if (imageNumber < 10000)
			{
				string path;
				bool saveImage = true;
				// Numbers are tried upward from the last used one until a free file name is found.
				// At 10000 the loop stops, and if that last name already exists, nothing is saved,
				// though the name is still referenced.
				while (true)
				{
					int id = imageNumber + 1;
					imageNumber = id;
					disp = String.Format("{0}_JWWImg{1}.bmp", name, id);

					path = Path.Combine(directoryName, disp);
					if (File.Exists(path))
					{
						if (imageNumber < 10000)
							continue;
						saveImage = false;
					}
					break;
				}
				if (saveImage)
				{
					// These formats carry an alpha channel; they are drawn onto a white 24-bit
					// bitmap first, so transparent pixels come out white in the BMP file.
					if (image.Bitmap.PixelFormat == PixelFormat.Format16bppArgb1555 ||
						image.Bitmap.PixelFormat == PixelFormat.Format32bppArgb ||
						image.Bitmap.PixelFormat == PixelFormat.Format32bppPArgb ||
						image.Bitmap.PixelFormat == PixelFormat.Format64bppArgb ||
						image.Bitmap.PixelFormat == PixelFormat.Format64bppPArgb)
					{
						// 透過画像は白バックの24ビットで保存
						using (Bitmap image2 = new Bitmap(image.Bitmap.Width, image.Bitmap.Height, PixelFormat.Format24bppRgb))
						using (Graphics g = Graphics.FromImage(image2))
						{
							g.Clear(Color.White);
							g.DrawImage(image.Bitmap, 0, 0, image.Bitmap.Width, image.Bitmap.Height);
							image2.Save(path, ImageFormat.Bmp);
						}
					}
					else
					{
						image.Bitmap.Save(path, ImageFormat.Bmp);
					}
				}
			}

			List<int> lawyerIDs = ConvertLayer(layer);

			JWWText jWWText = new JWWText();
			jWWText.PenColor = 1;
			jWWText.BaseSit = 1;
			jWWText.LayerID = lawyerIDs[1];
			jWWText.GLayerID = lawyerIDs[0];
			object[] args = new object[]
			{
				disp,
				rect.Width,
				rect.Height,
				toX,
				toY,
				toWidth,
				rag
			};
			// The fields follow the "^@BM" marker in this order: bitmap name, width, height, X
			// offset, Y offset, width ratio, angle.
			jWWText.String = string.Format("^@BM{0},{1},{2},{3},{4},{5},{6}", args);
			jWWText.Width = 2.0;
			jWWText.Height = 2.0;
			jWWText.FontName = "ＭＳ ゴシック";
			jWWText.Angle = rag;

			// The text runs from corner 2 to corner 3 of the (possibly clipped) rectangle, shifted
			// by the base point.
			Point start = rect.get_Edge(2) - basePoint;
			jWWText.StartPoint = start;

			Point end = rect.get_Edge(3) - basePoint;
			jWWText.EndPoint = end;

			jwwEntities.Add(jWWText);
		}

		/// <summary>
		/// A hatch is expanded by GetHatchLinesAndPoints into plain segments and dots, and each
		/// becomes a JWW line or point with the hatch's own pen settings.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Hatch hatch)
		{
			List<int> lawyerIDs = ConvertLayer(layer);

			List<ValleLia.Math.Line> lines = new List<ValleLia.Math.Line>();
			List<Point> points = new List<Point>();
			hatch.GetHatchLinesAndPoints(lines, points);

			for (int k = 0; k < lines.Count; ++k)
			{
				JWWLine jWWLine = new JWWLine();
				jWWLine.PenColor = ConvertPenColor(hatch.PenColor, hatch.PenWidth, layer);
				jWWLine.PenStyle = ConvertPattern(hatch.PenPattern, layer);
				jWWLine.PenWidth = ConvertWidth(hatch.PenWidth, layer);
				jWWLine.LayerID = lawyerIDs[1];
				jWWLine.GLayerID = lawyerIDs[0];

				Point start = lines[k].S - basePoint;
				jWWLine.StartPoint = start;

				Point end = lines[k].E - basePoint;
				jWWLine.EndPoint = end;

				jwwEntities.Add(jWWLine);
			}

			for (int k = 0; k < points.Count; ++k)
			{
				JWWPoint jWWPoint = new JWWPoint();
				jWWPoint.PenColor = ConvertPenColor(hatch.PenColor, hatch.PenWidth, layer);
				jWWPoint.PenWidth = ConvertWidth(hatch.PenWidth, layer);
				jWWPoint.LayerID = lawyerIDs[1];
				jWWPoint.GLayerID = lawyerIDs[0];
				Point position = points[k] - basePoint;
				jWWPoint.PositionPoint = position;

				jwwEntities.Add(jWWPoint);
			}
		}

		/// <summary>
		/// Fills a paint area with JWW solids. The outline is set on an XY-plane polyface anchored
		/// at the first point and split into triangles; an area with no triangles writes nothing.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.PaintArea paintArea)
		{
			if (paintArea.Paint == PaintFlags.NoFill)
				return;

			Point normal = Point.ZVector;
			ValleLia.Math.Polyface polyface = new ValleLia.Math.Polyface();
			polyface.Normal = normal;
			Point vector = Point.XVector;
			polyface.Vector = vector;
			Point point = paintArea.Points[0];
			polyface.Point = point;
			polyface.SetPoints(paintArea.Points);
			PointArray points = polyface.GetPoints();
			List<short> polyChoice = polyface.DivideTriangle();
			if (polyChoice.Count == 0)
				return;

			int penColor = ConvertPenColor(paintArea.PenColor, paintArea.PenWidth, layer);
			// The solid's RGB comes from the print color of the converted pen index, unless
			// semi-transparency replaces it below.
			int color = jss.PrintColors[penColor].PenColor;
			if (paintArea.Paint == PaintFlags.SemiTransparency)
			{
				Color paintColor = default(Color);
				short penColor3 = paintArea.PenColor;
				if (Colors.IsEnableIndex(penColor3))
				{
					paintColor = Colors[penColor3].Color;
				}
				else
				{
					short color2 = paintArea.PenColor;
					if (color2 == 999)
					{
						paintColor = Color.White;
					}
					else if (CustomColors.IsEnableIndex(paintArea.PenColor))
					{
						if (CustomColors.get_Color(paintArea.PenColor).ToArgb() == -1)
							paintColor = Color.FromArgb(CustomColors.get_Color(paintArea.PenColor).ToArgb() ^ 0x00ffffff);
						else
							paintColor = CustomColors.get_Color(paintArea.PenColor);
					}
					else
					{
						int layerColor = layer.PenColor;
						paintColor = Colors[layerColor].Color;
					}
				}
				// Semi-transparent fills move each channel 80 percent of the way to white and
				// round it: red 0 becomes 204, and red 100 becomes 100 + 124 = 224. The result is
				// packed as R + 256·G + 65536·B under pen color 10.
				double redLift = (255 - paintColor.R) * 0.8;
				double greenLift = (255 - paintColor.G) * 0.8;
				double blueLift = (255 - paintColor.B) * 0.8;
				byte b4 = (byte)(paintColor.R + (uint)(redLift + 0.5));
				byte b5 = (byte)(paintColor.G + (uint)(greenLift + 0.5));
				byte b6 = (byte)(paintColor.B + (uint)(blueLift + 0.5));
				color = b4 + 256 * b5 + 65536 * b6;
				penColor = 10;
			}

			List<int> lawyerIDs = ConvertLayer(layer);

			// Up to four outline points fit in one solid; with three points the third is repeated
			// as the fourth corner.
			if (points.Count <= 4)
			{
				JWWSolid jWWSolid = new JWWSolid();
				jWWSolid.PenColor = penColor;
				jWWSolid.Color = color;
				jWWSolid.LayerID = lawyerIDs[1];
				jWWSolid.GLayerID = lawyerIDs[0];

				jWWSolid.StartPoint = points[0] - basePoint;
				jWWSolid.EndPoint = points[1] - basePoint;
				jWWSolid.Point2 = points[2] - basePoint;
				if (points.Count == 4)
					jWWSolid.Point3 = points[3] - basePoint;
				else
					jWWSolid.Point3 = points[2] - basePoint;

				jwwEntities.Add(jWWSolid);
			}
			else
			{
				if (polyChoice.Count - 2 > 0)
				{
					// polyChoice holds three indices per triangle; the loop takes them in groups
					// of three, so 6 indices give triangles at i = 2 and i = 5. Each triangle is a
					// solid whose fourth corner repeats the third.
					for (int i = 2; i - 2 < polyChoice.Count - 2; i += 3)
					{
						JWWSolid jWWSolid = new JWWSolid();
						jWWSolid.PenColor = penColor;
						jWWSolid.Color = color;
						jWWSolid.LayerID = lawyerIDs[1];
						jWWSolid.GLayerID = lawyerIDs[0];

						jWWSolid.StartPoint = points[polyChoice[i - 2]] - basePoint;
						jWWSolid.EndPoint = points[polyChoice[i - 1]] - basePoint;
						jWWSolid.Point2 = points[polyChoice[i]] - basePoint;
						jWWSolid.Point3 = points[polyChoice[i]] - basePoint;

						jwwEntities.Add(jWWSolid);
					}
				}
			}
		}

		/// <summary>
		/// A polyline becomes one JWW line per consecutive point pair, plus a closing line from the
		/// last point to the first when Closed is set; a single point gives no segments.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Polyline polyline)
		{
			List<int> lawyerIDs = ConvertLayer(layer);

			for (int i = 0; i < polyline.Points.Count - 1; ++i)
			{
				JWWLine jWWLine = new JWWLine();
				jWWLine.PenColor = ConvertPenColor(polyline.PenColor, polyline.PenWidth, layer);
				jWWLine.PenStyle = ConvertPattern(polyline.PenPattern, layer);
				jWWLine.PenWidth = ConvertWidth(polyline.PenWidth, layer);
				jWWLine.LayerID = lawyerIDs[1];
				jWWLine.GLayerID = lawyerIDs[0];

				Point start = polyline.Points[i] - basePoint;
				jWWLine.StartPoint = start;

				Point end = polyline.Points[i + 1] - basePoint;
				jWWLine.EndPoint = end;

				jwwEntities.Add(jWWLine);
			}

			if (polyline.Closed)
			{
				JWWLine jWWLine = new JWWLine();
				jWWLine.PenColor = ConvertPenColor(polyline.PenColor, polyline.PenWidth, layer);
				jWWLine.PenStyle = ConvertPattern(polyline.PenPattern, layer);
				jWWLine.PenWidth = ConvertWidth(polyline.PenWidth, layer);
				jWWLine.LayerID = lawyerIDs[1];
				jWWLine.GLayerID = lawyerIDs[0];

				int index = polyline.Points.Count - 1;
				Point start = polyline.Points[index] - basePoint;
				jWWLine.StartPoint = start;

				Point end = polyline.Points[0] - basePoint;
				jWWLine.EndPoint = end;

				jwwEntities.Add(jWWLine);
			}
		}

		/// <summary>
		/// Each corner is joined to the next, and the last corner wraps to corner 0, so a polygon
		/// with n corners gives n lines.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.RegularPolygon regularPolygon)
		{
			List<int> lawyerIDs = ConvertLayer(layer);

			for (int i = 0; i < regularPolygon.Shape.Corners; ++i)
			{
				JWWLine jWWLine = new JWWLine();
				jWWLine.PenColor = ConvertPenColor(regularPolygon.PenColor, regularPolygon.PenWidth, layer);
				jWWLine.PenStyle = ConvertPattern(regularPolygon.PenPattern, layer);
				jWWLine.PenWidth = ConvertWidth(regularPolygon.PenWidth, layer);
				jWWLine.LayerID = lawyerIDs[1];
				jWWLine.GLayerID = lawyerIDs[0];

				Point start = regularPolygon.Shape.get_Edge(i) - basePoint;
				jWWLine.StartPoint = start;

				if (i < regularPolygon.Shape.Corners - 1)
				{
					Point end = regularPolygon.Shape.get_Edge(i + 1) - basePoint;
					jWWLine.EndPoint = end;
				}
				else
				{
					Point end = regularPolygon.Shape.get_Edge(0) - basePoint;
					jWWLine.EndPoint = end;
				}

				jwwEntities.Add(jWWLine);
			}
		}

		/// <summary>
		/// The rectangle's four edges are written as lines from corner i to i+1, with corner 3
		/// wrapping to corner 0.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Rectangle rectangle)
		{
			List<int> lawyerIDs = ConvertLayer(layer);

			for (int i = 0; i < 4; ++i)
			{
				JWWLine jWWLine = new JWWLine();
				jWWLine.PenColor = ConvertPenColor(rectangle.PenColor, rectangle.PenWidth, layer);
				jWWLine.PenStyle = ConvertPattern(rectangle.PenPattern, layer);
				jWWLine.PenWidth = ConvertWidth(rectangle.PenWidth, layer);
				jWWLine.LayerID = lawyerIDs[1];
				jWWLine.GLayerID = lawyerIDs[0];

				Point start = rectangle.Shape.get_Edge(i) - basePoint;
				jWWLine.StartPoint = start;

				if (i < 3)
				{
					Point end = rectangle.Shape.get_Edge(i + 1) - basePoint;
					jWWLine.EndPoint = end;
				}
				else
				{
					Point end = rectangle.Shape.get_Edge(0) - basePoint;
					jWWLine.EndPoint = end;
				}

				jwwEntities.Add(jWWLine);
			}
		}

		/// <summary>
		/// The spline is written as straight segments between its stored points, each marked with
		/// PropertyID 1.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Spline spline)
		{
			List<int> lawyerIDs = ConvertLayer(layer);

			for (int i = 0; i < spline.Points.Count - 1; ++i)
			{
				JWWLine jWWLine = new JWWLine();
				jWWLine.PropertyID = 1;
				jWWLine.PenColor = ConvertPenColor(spline.PenColor, spline.PenWidth, layer);
				jWWLine.PenStyle = ConvertPattern(spline.PenPattern, layer);
				jWWLine.PenWidth = ConvertWidth(spline.PenWidth, layer);
				jWWLine.LayerID = lawyerIDs[1];
				jWWLine.GLayerID = lawyerIDs[0];

				Point start = spline.Points[i] - basePoint;
				jWWLine.StartPoint = start;
				Point end = spline.Points[i + 1] - basePoint;
				jWWLine.EndPoint = end;

				jwwEntities.Add(jWWLine);
			}
		}

		/// <summary>
		/// Arcs with a near-zero sweep are dropped. A near-360 sweep becomes a full ellipse with
		/// CircleFlag 1. Other arcs have their start and end mapped onto the circle of radius
		/// XRadius, because the output stores an ellipse as a scaled circle.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.EllipseArc ellipseArc)
		{
			if (Calc.IsNearZero(ellipseArc.Shape.SweepAngle))
				return;

			List<int> lawyerIDs = ConvertLayer(layer);

			JWWArc jWWArc = new JWWArc();
			jWWArc.PenColor = ConvertPenColor(ellipseArc.PenColor, ellipseArc.PenWidth, layer);
			jWWArc.PenStyle = ConvertPattern(ellipseArc.PenPattern, layer);
			jWWArc.PenWidth = ConvertWidth(ellipseArc.PenWidth, layer);
			jWWArc.LayerID = lawyerIDs[1];
			jWWArc.GLayerID = lawyerIDs[0];

			ValleLia.Math.Ellipse ellipse = new ValleLia.Math.Ellipse();
			ellipse.Normal = ellipseArc.Shape.Normal;
			ellipse.Vector = ellipseArc.Shape.Vector;
			ellipse.Center = ellipseArc.Shape.Center;
			ellipse.XRadius = ellipseArc.Shape.XRadius;
			ellipse.YRadius = ellipseArc.Shape.YRadius;

			Point centerPoint = ellipseArc.Shape.Center - basePoint;
			jWWArc.CenterPoint = centerPoint;
			jWWArc.Radius = ellipseArc.Shape.XRadius;

			if (Calc.IsNearValue(ellipseArc.Shape.SweepAngle, 360.0))
			{
				jWWArc.StartAngle = 0.0;
				jWWArc.SweepAngle = Angle.ToRadian(360.0);
				jWWArc.CircleFlag = 1;
			}
			else
			{
				jWWArc.StartAngle = JWWEllipseArcAngle(ellipse, ellipseArc.Shape.StartAngle);
				double endAngle = JWWEllipseArcAngle(ellipse, ellipseArc.Shape.StartAngle + ellipseArc.Shape.SweepAngle);
				jWWArc.SweepAngle = GetSweepAngle(jWWArc.StartAngle, endAngle);
				// When the normal does not point up, the arc is mirrored: the start is taken as 2π
				// minus the mapped end, and the sweep length stays the same.
				if (!(ellipseArc.Shape.Normal.Z > 0.0))
					jWWArc.StartAngle = Angle.ToRadian(360.0) - endAngle;
				jWWArc.CircleFlag = 0;
			}
			jWWArc.obliqueAngle = Angle.ToRadian(ellipseArc.Shape.Vector.AngleXY());
			// The output keeps the X radius together with the Y-to-X ratio and the major-axis
			// direction; for radii 10 and 5 the ratio is 0.5.
			jWWArc.radiusRatio = ellipseArc.Shape.YRadius / ellipseArc.Shape.XRadius;
			jwwEntities.Add(jWWArc);
		}

		/// <summary>
		/// A full ellipse needs no angle mapping: it starts at 0, sweeps 2π, and keeps the radius
		/// ratio and axis angle of the shape.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Ellipse ellipse)
		{
			List<int> lawyerIDs = ConvertLayer(layer);

			JWWArc jWWArc = new JWWArc();
			jWWArc.PenColor = ConvertPenColor(ellipse.PenColor, ellipse.PenWidth, layer);
			jWWArc.PenStyle = ConvertPattern(ellipse.PenPattern, layer);
			jWWArc.PenWidth = ConvertWidth(ellipse.PenWidth, layer);
			jWWArc.LayerID = lawyerIDs[1];
			jWWArc.GLayerID = lawyerIDs[0];

			Point centerPoint = ellipse.Shape.Center - basePoint;
			jWWArc.CenterPoint = centerPoint;
			jWWArc.Radius = ellipse.Shape.XRadius;
			jWWArc.StartAngle = 0.0;
			jWWArc.SweepAngle = Angle.ToRadian(360.0);
			jWWArc.obliqueAngle = Angle.ToRadian(ellipse.Shape.Vector.AngleXY());
			jWWArc.radiusRatio = ellipse.Shape.YRadius / ellipse.Shape.XRadius;
			jWWArc.CircleFlag = 1;

			jwwEntities.Add(jWWArc);
		}

		/// <summary>
		/// A circular arc keeps its angles directly, converted to radians. A sweep near 360 becomes
		/// a full circle, and a near-zero sweep writes nothing.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Arc arc)
		{
			if (Calc.IsNearZero(arc.Shape.SweepAngle))
				return;

			List<int> lawyerIDs = ConvertLayer(layer);

			JWWArc jWWArc = new JWWArc();
			jWWArc.PenColor = ConvertPenColor(arc.PenColor, arc.PenWidth, layer);
			jWWArc.PenStyle = ConvertPattern(arc.PenPattern, layer);
			jWWArc.PenWidth = ConvertWidth(arc.PenWidth, layer);
			jWWArc.LayerID = lawyerIDs[1];
			jWWArc.GLayerID = lawyerIDs[0];

			Point centerPoint = arc.Shape.Center - basePoint;
			jWWArc.CenterPoint = centerPoint;
			jWWArc.Radius = arc.Shape.Radius;

			if (Calc.IsNearValue(arc.Shape.SweepAngle, 360.0))
			{
				jWWArc.StartAngle = 0.0;
				jWWArc.SweepAngle = Angle.ToRadian(360.0);
				jWWArc.CircleFlag = 1;
			}
			else
			{
				// With a downward normal the arc runs the other way in plan, so the start is taken
				// from the end point's angle mirrored around 360; an end at 90 degrees starts the
				// arc at 270.
				if (arc.Shape.Normal.Z > 0.0)
					jWWArc.StartAngle = Angle.ToRadian(arc.Shape.StartAngle);
				else
					jWWArc.StartAngle = Angle.ToRadian(360.0 - arc.Shape.GetAngle(arc.Shape.E));

				jWWArc.SweepAngle = Angle.ToRadian(arc.Shape.SweepAngle);
				jWWArc.CircleFlag = 0;
			}
			jWWArc.obliqueAngle = Angle.ToRadian(arc.Shape.Vector.AngleXY());
			jWWArc.radiusRatio = 1.0;

			jwwEntities.Add(jWWArc);
		}

		/// <summary>
		/// Circles that are always painted with PaintPitch become filled circle solids colored by
		/// the converted print color. Other circles, painted or not, become plain full circles.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Circle circle)
		{
			List<int> lawyerIDs = ConvertLayer(layer);

			if (circle.AlwaysPaint)
			{
				if (circle.Paint == PaintFlags.PaintPitch)
				{
					JWWCircleSolid cs = new JWWCircleSolid();

					int penColor = ConvertPenColor(circle.PenColor, circle.PenWidth, layer);
					cs.PenColor = penColor;
					cs.Color = jss.PrintColors[penColor].PenColor;

					cs.LayerID = lawyerIDs[1];
					cs.GLayerID = lawyerIDs[0];
					Point centerPoint = circle.Shape.Center - basePoint;
					cs.CenterPoint = centerPoint;
					cs.Radius = circle.Shape.Radius;
					cs.StartAngle = 0.0;
					cs.SweepAngle = Angle.ToRadian(360.0);
					cs.obliqueAngle = 0.0;
					cs.radiusRatio = 1.0;
					cs.CircleFlag = 100; // 円・楕円塗りつぶし

					jwwEntities.Add(cs);
				}
				else
				{
					JWWArc jWWArc = new JWWArc();
					jWWArc.PenColor = ConvertPenColor(circle.PenColor, circle.PenWidth, layer);
					jWWArc.PenStyle = ConvertPattern(circle.PenPattern, layer);
					jWWArc.PenWidth = ConvertWidth(circle.PenWidth, layer);
					jWWArc.LayerID = lawyerIDs[1];
					jWWArc.GLayerID = lawyerIDs[0];

					Point centerPoint = circle.Shape.Center - basePoint;
					jWWArc.CenterPoint = centerPoint;
					jWWArc.Radius = circle.Shape.Radius;
					jWWArc.StartAngle = 0.0;
					jWWArc.SweepAngle = Angle.ToRadian(360.0);
					jWWArc.obliqueAngle = 0.0;
					jWWArc.radiusRatio = 1.0;
					jWWArc.CircleFlag = 1;

					jwwEntities.Add(jWWArc);
				}
			}
			else
			{
				JWWArc jWWArc = new JWWArc();
				jWWArc.PenColor = ConvertPenColor(circle.PenColor, circle.PenWidth, layer);
				jWWArc.PenStyle = ConvertPattern(circle.PenPattern, layer);
				jWWArc.PenWidth = ConvertWidth(circle.PenWidth, layer);
				jWWArc.LayerID = lawyerIDs[1];
				jWWArc.GLayerID = lawyerIDs[0];

				Point centerPoint = circle.Shape.Center - basePoint;
				jWWArc.CenterPoint = centerPoint;
				jWWArc.Radius = circle.Shape.Radius;
				jWWArc.StartAngle = 0.0;
				jWWArc.SweepAngle = Angle.ToRadian(360.0);
				jWWArc.obliqueAngle = 0.0;
				jWWArc.radiusRatio = 1.0;
				jWWArc.CircleFlag = 1;

				jwwEntities.Add(jWWArc);
			}
		}

		/// <summary>
		/// A point keeps only color, width and layer; it has no pattern.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Point point)
		{
			List<int> lawyerIDs = ConvertLayer(layer);

			JWWPoint jWWPoint = new JWWPoint();
			jWWPoint.PenColor = ConvertPenColor(point.PenColor, point.PenWidth, layer);
			jWWPoint.PenWidth = ConvertWidth(point.PenWidth, layer);
			jWWPoint.LayerID = lawyerIDs[1];
			jWWPoint.GLayerID = lawyerIDs[0];
			Point location = point.Location - basePoint;
			jWWPoint.PositionPoint = location;

			jwwEntities.Add(jWWPoint);
		}

		/// <summary>
		/// Segments shorter than 0.01 in plan are dropped; the check ignores Z, so a vertical line
		/// is dropped as well.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, Layer layer, ValleLia.Primitives.Line line)
		{
			if (line.Shape.S.DistanceXY(line.Shape.E) < 0.01)
				return;

			List<int> lawyerIDs = ConvertLayer(layer);

			JWWLine jWWLine = new JWWLine();
			jWWLine.PenColor = ConvertPenColor(line.PenColor, line.PenWidth, layer);
			jWWLine.PenStyle = ConvertPattern(line.PenPattern, layer);
			jWWLine.PenWidth = ConvertWidth(line.PenWidth, layer);
			// Lines coming from InterimLine entities are forced to pen style 9, whatever pattern
			// conversion gave.
			if (entityType == typeof(InterimLine))
				jWWLine.PenStyle = 9;
			jWWLine.LayerID = lawyerIDs[1];
			jWWLine.GLayerID = lawyerIDs[0];

			Point start = line.Shape.S - basePoint;
			jWWLine.StartPoint = start;
			Point end = line.Shape.E - basePoint;
			jWWLine.EndPoint = end;

			jwwEntities.Add(jWWLine);
		}

		/// <summary>
		/// Dispatches by exact runtime type, so subclasses of these primitive types and any type
		/// not listed are skipped without output.
		/// </summary>
		private void CreatePrimitive(List<JWWEntity> jwwEntities, PrimitiveList list, Layer layer)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].GetType() == typeof(ValleLia.Primitives.Line))
				{
					ValleLia.Primitives.Line line = (ValleLia.Primitives.Line)list[i];
					CreatePrimitive(jwwEntities, layer, line);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.Point))
				{
					ValleLia.Primitives.Point point = (ValleLia.Primitives.Point)list[i];
					CreatePrimitive(jwwEntities, layer, point);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.Circle))
				{
					ValleLia.Primitives.Circle circle = (ValleLia.Primitives.Circle)list[i];
					CreatePrimitive(jwwEntities, layer, circle);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.Arc))
				{
					ValleLia.Primitives.Arc arc = (ValleLia.Primitives.Arc)list[i];
					CreatePrimitive(jwwEntities, layer, arc);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.Ellipse))
				{
					ValleLia.Primitives.Ellipse ellipse = (ValleLia.Primitives.Ellipse)list[i];
					CreatePrimitive(jwwEntities, layer, ellipse);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.EllipseArc))
				{
					ValleLia.Primitives.EllipseArc ellipseArc = (ValleLia.Primitives.EllipseArc)list[i];
					CreatePrimitive(jwwEntities, layer, ellipseArc);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.Spline))
				{
					ValleLia.Primitives.Spline spline = (ValleLia.Primitives.Spline)list[i];
					CreatePrimitive(jwwEntities, layer, spline);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.Rectangle))
				{
					ValleLia.Primitives.Rectangle rectangle = (ValleLia.Primitives.Rectangle)list[i];
					CreatePrimitive(jwwEntities, layer, rectangle);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.RegularPolygon))
				{
					ValleLia.Primitives.RegularPolygon regularPolygon = (ValleLia.Primitives.RegularPolygon)list[i];
					CreatePrimitive(jwwEntities, layer, regularPolygon);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.Text))
				{
					ValleLia.Primitives.Text text = (ValleLia.Primitives.Text)list[i];
					CreatePrimitive(jwwEntities, layer, text);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.Polyline))
				{
					ValleLia.Primitives.Polyline polyline = (ValleLia.Primitives.Polyline)list[i];
					CreatePrimitive(jwwEntities, layer, polyline);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.PaintArea))
				{
					ValleLia.Primitives.PaintArea paintArea = (ValleLia.Primitives.PaintArea)list[i];
					CreatePrimitive(jwwEntities, layer, paintArea);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.Hatch))
				{
					ValleLia.Primitives.Hatch hatch = (ValleLia.Primitives.Hatch)list[i];
					CreatePrimitive(jwwEntities, layer, hatch);
				}
				else if (list[i].GetType() == typeof(ValleLia.Primitives.Image))
				{
					ValleLia.Primitives.Image image = (ValleLia.Primitives.Image)list[i];
					CreatePrimitive(jwwEntities, layer, image);
				}
			}
		}

		/// <summary>
		/// Maps an angle on the ellipse to the matching angle on its X-radius circle. The ellipse
		/// point is pushed away from the major axis, scaling its distance by XRadius/YRadius; with
		/// radii 10 and 5, a point 5 from the axis moves to 10. The circle angle of that point is
		/// returned in radians, within 0 to 360 degrees.
		/// </summary>
		private double JWWEllipseArcAngle(ValleLia.Math.Ellipse ellipse, double Angle)
		{
			Point point = ellipse.GetPointInCircumference(Angle);
			ValleLia.Math.Circle circle = new ValleLia.Math.Circle();
			circle.Normal = ellipse.Normal;
			circle.Vector = ellipse.Vector;
			circle.Center = ellipse.Center;
			circle.Radius = ellipse.XRadius;

			Point p = ellipse.Center + ellipse.Vector;
			double axisDistance = ValleLia.Math.Line.Distance(ellipse.Center, p, point);

			double circleDistance = ellipse.XRadius / ellipse.YRadius * axisDistance;

			Point p2 = ellipse.Center + ellipse.Vector;
			Point project = ValleLia.Math.Line.Project(ellipse.Center, p2, point);

			Point point2 = default(Point);
			// A point on the major axis has no direction to push in, so it is used unchanged.
			if (point.IsNear(project))
			{
				point2 = point;
			}
			else
			{
				Point vector = point - project;
				vector = vector.UnitVector() * (circleDistance - axisDistance);
				point2 = point + vector;
			}
			double result = ValleLia.Math.Angle.ToRadian(ValleLia.Math.Angle.Revise360(circle.GetAngle(point2)));
			return result;
		}

		/// <summary>
		/// Sweep from start to end in radians, wrapping through zero; a start of 300 degrees and
		/// end of 30 degrees give 2π − 5.236 + 0.524 ≈ 1.047, which is 60 degrees.
		/// </summary>
		private double GetSweepAngle(double startAngle, double endAngle)
		{
			double result;
			if (endAngle >= startAngle)
				result = endAngle - startAngle;
			else
				result = ValleLia.Math.Angle.ToRadian(360.0) - startAngle + endAngle;
			return result;
		}

		/// <summary>
		/// Numbers the nine alignments from 1 at bottom-left across and up to 9 at top-right; any
		/// other alignment gives 0.
		/// </summary>
		private int GetTextBaseAlignment(Alignment alignment)
		{
			int result = default(int);
			if (alignment == Alignment.LeftBottom)
				result = 1;
			else if (alignment == Alignment.Bottom)
				result = 2;
			else if (alignment == Alignment.RightBottom)
				result = 3;
			else if (alignment == Alignment.Left)
				result = 4;
			else if (alignment == Alignment.Center)
				result = 5;
			else if (alignment == Alignment.Right)
				result = 6;
			else if (alignment == Alignment.LeftTop)
				result = 7;
			else if (alignment == Alignment.Top)
				result = 8;
			else if (alignment == Alignment.RightTop)
				result = 9;

			return result;
		}

		/// <summary>
		/// Resolves a source layer to output group and layer IDs and caches them. On first sight,
		/// the export name's first character gives the group and its third the layer, both as hex
		/// digits; for "1?B..." that is group 1, layer 11. The text from index 5 on becomes the
		/// output layer name.
		/// </summary>
		private List<int> ConvertLayer(Layer layer)
		{
			List<int> lawyerIDs = null;
			string exportLayerName = null;
			lawyerIDs = null;

			string str = externalName;
			if (layerIDs.TryGetValue(str + layer.LayerNameWithFileName, out lawyerIDs))
				return lawyerIDs;

			lawyerIDs = new List<int>();
			exportLayerName = layer.LayerNameWithFileName;
			string keyName = externalName;
			exportLayers.TryGetValue(keyName + layer.LayerNameWithFileName, out exportLayerName);

			int groupID = LayerNameToID(exportLayerName.Substring(0, 1));
			int layerID = LayerNameToID(exportLayerName.Substring(2, 1));
			lawyerIDs.Add(groupID);
			lawyerIDs.Add(layerID);
			jss.LayerNames[groupID][layerID] = ConvertLayerName(exportLayerName.Substring(5));
			// Layer-mask states apply only to the document's own layers: a layer that fails the
			// mask's search check gets state 1. External layers keep whatever state they have.
			if (String.IsNullOrEmpty(externalName))
			{
				if (!layerMask.get_Search(layer.ID))
					jss.LayerGroups[groupID].Layers[layerID].State = 1;
			}

			string str2 = externalName;
			layerIDs.Add(str2 + layer.LayerNameWithFileName, lawyerIDs);
			return lawyerIDs;
		}

		/// <summary>
		/// Turns a source color index into an output color index. Index 0 means the layer's color.
		/// The color's RGB is matched against print colors 101 to 116; if none match, the next user
		/// slot from 117 to 356 is filled, and after that 0 is returned.
		/// </summary>
		private int ConvertColor(short colorID, Layer layer)
		{
			if (colorID == 0)
				colorID = layer.PenColor;
			int colorID2 = 0;
			if (!colorIDs.TryGetValue((int)colorID, out colorID2))
			{
				Color color = default(Color);
				if (Colors.IsEnableIndex((int)colorID))
					color = Colors[(int)colorID].Color;
				else if (colorID == 999)
					color = Color.White;
				else if (CustomColors.IsEnableIndex((int)colorID))
				{
					// A custom color equal to opaque white, ARGB −1, has its RGB bits flipped by
					// the XOR and becomes opaque black.
					if (CustomColors.get_Color((int)colorID).ToArgb() == -1)
						color = Color.FromArgb(CustomColors.get_Color((int)colorID).ToArgb() ^ 0x00ffffff);
					else
						color = CustomColors.get_Color((int)colorID);
				}
				else
					color = Colors[7].Color;

				// RGB is packed with red in the low byte: pure blue (0,0,255) gives 16711680.
				int rGB = color.R;
				rGB += color.G * 256;
				rGB += color.B * 65536;
				int printColorIndex = 101;
				while (printColorIndex <= 116 && jss.PrintColors[printColorIndex].PenColor != rGB)
					printColorIndex++;

				if (printColorIndex <= 116)
				{
					colorID2 = printColorIndex;
				}
				else if (userColorID <= 356)
				{
					colorID2 = userColorID;
					jss.DisplayColors[userColorID].PenColor = rGB;
					jss.PrintColors[userColorID].PenColor = rGB;
					// User color names are numbered from the slot minus 100, so slot 117 is named
					// "Color_17".
					int nameIndex = userColorID - 100;
					jss.UDColorNames[nameIndex] = "Color_" + (userColorID - 100);
					userColorID++;
				}
				else
					colorID2 = 0;

				colorIDs.Add((int)colorID, colorID2);
			}
			return colorID2;
		}

		/// <summary>
		/// Widths are written in hundredths: a width of 0.25 gives 25. Index 0 means the layer's
		/// width, and an invalid index falls back to index 1. A result that rounds to 0 becomes 1,
		/// so no line is written with zero width.
		/// </summary>
		private int ConvertWidth(short lineWidth, Layer layer)
		{
			if (noSxf)
				return 0;

			if (lineWidth == 0)
				lineWidth = layer.PenWidth;
			if (Widths.IsEnableIndex((int)lineWidth))
				lineWidth = lineWidth;
			else
				lineWidth = 1;
			int jwwWidth = (int)(System.Math.Round((double)Widths[(int)lineWidth].Width, 2) * 100);
			if (jwwWidth > 0)
				jwwWidth = jwwWidth;
			else
				jwwWidth = 1;
			return jwwWidth;
		}

		/// <summary>
		/// Maps a pattern number, with 0 meaning the layer's pattern, to an output pen style. In
		/// noSxf mode the user table is used, by number for built-in indexes and by name otherwise.
		/// In the other mode, a few fixed numbers map to fixed styles, other numbers claim a user
		/// line-type slot, and every result is cached by name.
		/// </summary>
		private int ConvertPattern(short patternNo, Layer layer)
		{
			int PatternID = 0;
			if (patternNo == 0)
				patternNo = layer.PenPattern;

			if (this.noSxf)
			{
				if (patterns.Patterns.IsEnableIndex(patternNo))
				{
					PatternID = noSxfPatternIDs[patternNo];
				}
				else
				{
					var data = patterns[patternNo];
					if (data != null)
						PatternID = noSxfPatternIDs[data.Name];
					else
						PatternID = noSxfPatternIDs.DefaultNo;
				}
			}
			else
			{
				// Patterns missing from the current table fall back to style 31 without being
				// cached.
				if (!patterns.Contains(patternNo))
					return 31;

				string name;
				if (patterns.Patterns.IsEnableIndex((int)patternNo))
				{
					short s = patternNo;
					name = s.ToString();
				}
				else
				{
					short s = patternNo;
					name = externalName + s.ToString();
				}
				if (!patternIDs.TryGetValue(name, out PatternID))
				{
					if (patternNo == 1)
						PatternID = 31;
					else if (patternNo == 3)
						PatternID = 32;
					else if (patternNo == 4)
						PatternID = 37;
					else if (patternNo == 5 || patternNo == 9)
						PatternID = 38;
					else if (patternNo == 13 || patternNo == 17)
						PatternID = 39;
					else
					{
						PatternID = 31;
						// Once slot 62 is used, or when the pattern has no data, the style stays
						// 31, and that result is cached for this name.
						if (userPatternID <= 62)
						{
							var item = patterns[patternNo];
							if (item != null)
							{
								float[] pattern = item.Pattern;
								if (pattern != null)
								{
									// Only patterns of up to ten pitches fit; longer ones are
									// exported as pattern 1 instead, and that fallback is not
									// cached, so each such lookup repeats it.
									if (pattern.Length <= 10)
									{
										PatternID = userPatternID;
										string type = ConvertLineTypeName(item.Name);
										// Pattern parameters are indexed by slot minus 30, so slot
										// 47 writes entry 17; pitches are stored from index 1 on.
										jss.PatternParameters[userPatternID - 30].UDLTypeName = type;

										int segment = pattern.Length;
										double pitchSum = 0;
										for (int pitchIndex = 0; pitchIndex < segment; ++pitchIndex)
										{
											double number = pattern[pitchIndex];
											jss.PatternParameters[userPatternID - 30].UDLTypePitchs[pitchIndex + 1] = number;
											pitchSum += pattern[pitchIndex];
										}
										// The print pitch is the rounded sum of the pitches; {3,1}
										// gives 4 here, and 32 after the two-pitch doubling below.
										int i = (int)Calc.Round(pitchSum, 0);
										// Patterns with only two pitches are written twice into
										// slots 3 and 4, giving four segments. The print pitch and
										// the unit valvavan count are scaled to 8 so the repeat stays
										// at the same length.
										if (segment == 2)
										{
											for (int j = 3; ; ++j)
											{
												double pitch = item.Pattern[j - 3];
												jss.PatternParameters[userPatternID - 30].UDLTypePitchs[j] = pitch;
												if (j == 4)
													break;
											}
											// The rounded pitch sum is multiplied by 8 so it
											// matches the unit valvavan count of 8 set on the next
											// lines.
											i *= 8;
											segment = 4;
											jss.Patterns[userPatternID].UnitValvavan = 8;
										}
										jss.PatternParameters[userPatternID - 30].UDLTypeSegment = segment;
										// A pitch sum that rounds to 0 is replaced by 10, so the
										// print pitch is never zero.
										if (i == 0)
											i = 10;
										List<double> pich = jss.PatternParameters[userPatternID - 30].UDLTypePitchs;
										int patternType = GetPatternType(jss.Patterns[userPatternID].UnitValvavan, segment, pich);

										jss.Patterns[userPatternID].LType = patternType;
										jss.Patterns[userPatternID].PrtPich = i;
										userPatternID++;
									}
									else
										return ConvertPattern(1, layer);
								}
							}
						}
					}
					patternIDs.Add(name, PatternID);
				}
			}
			return PatternID;
		}

		/// <summary>
		/// Fills the settings dialog with the export file name, the used layers of the document and
		/// of every external and frame reference, and the custom pattern names. Its options come
		/// from the batch arguments when given, otherwise from stored settings.
		/// </summary>
		private void SetImportSettingsDialog(ExportSettingsDialog dialog)
		{
			exportSettingsDialog.SetFilename(fileName, cloudFileNameWithoutExtension, fileLastName);

			var dictionary1 = new Dictionary<string, string>();
			var list = new List<string>();

			LayerComparer comparer = null;
			var dictionary2 = new Dictionary<string, Layer>();
			var sortedLayers = new List<Layer>();
			foreach (Layer layer in Layers.LayerCollection)
				sortedLayers.Add(layer);

			// Layers are sorted with the usage comparer when one is available; only layers that
			// hold entities are offered, and when the same name occurs twice, the first one seen
			// wins.
			comparer = GetLayerComparer((int)LayerItemType.Type.use);
			if (comparer != null)
				sortedLayers.Sort(comparer);

			UInt32Counter entityCountEveryLayer = GetEntityCountEveryLayer();
			int usedLayerCount = 0;
			foreach (Layer layer2 in sortedLayers)
			{
				if (entityCountEveryLayer.GetCount(layer2.ID) > 0)
				{
					string str2 = layer2.LayerNameWithFileName;
					string str3 = ConvertLayerName(str2);

					if (!dictionary1.ContainsKey(str2))
					{
						dictionary2[str2] = layer2;
						dictionary1.Add(str2, str3);
					}

					++usedLayerCount;
				}
			}

			foreach (var purpose in Patterns.CustomPatterns.Values)
			{
				if (!list.Contains(purpose.Name))
					list.Add(purpose.Name);
			}

			foreach (var externalItem in ExternalReferenceDatabases)
			{
				Layers layers = externalItem.Database.Layers;
				UInt32Counter entityCountEveryLayer2 = GetModelEntityCountEveryLayer(externalItem.Database);
				sortedLayers.Clear();
				foreach (Layer layer in layers.LayerCollection)
				{
					if (entityCountEveryLayer2.GetCount(layer.ID) > 0)
						sortedLayers.Add(layer);
				}

				if (comparer != null)
				{
					// Before sorting a reference's layers, the comparer is reset and fed that
					// database's purpose categories and order, so its layers sort by their own
					// purposes.
					comparer[0] = "";
					DbEntities entities = externalItem.Database.FindEntities(typeof(Purpose));
					comparer.PurposeCategories = GetPurposeCategories(entities);
					comparer.PurposeOrder = GetPurposeOrders(externalItem.Database.DocumentSettings, entities);
					sortedLayers.Sort(comparer);
				}

				foreach (Layer layer2 in sortedLayers)
				{
					if (entityCountEveryLayer2.GetCount(layer2.ID) > 0)
					{
						// External layer keys are prefixed with the reference's name, and frame
						// layer keys with the frame file name, the same prefixes the conversion
						// loops later use through externalName.
						string str2 = externalItem.SettingItem.Name + layer2.LayerNameWithFileName;
						string str3 = ConvertLayerName(str2);

						if (!dictionary1.ContainsKey(str2))
						{
							dictionary2[str2] = layer2;
							dictionary1.Add(str2, str3);
						}

						++usedLayerCount;
					}
				}

				foreach (var purpose in externalItem.Database.Patterns.CustomPatterns.Values)
				{
					if (!list.Contains(purpose.Name))
						list.Add(purpose.Name);
				}
			}

			if (FrameExternalReferenceDatabase != null)
			{
				var name = Path.GetFileName(FrameExternalReferenceSetting.FileName);
				Layers layers = FrameExternalReferenceDatabase.Layers;
				UInt32Counter entityCountEveryLayer2 = GetPaperEntityCountEveryLayer(FrameExternalReferenceDatabase);
				sortedLayers.Clear();
				foreach (Layer layer in layers.LayerCollection)
				{
					if (entityCountEveryLayer2.GetCount(layer.ID) > 0)
						sortedLayers.Add(layer);
				}

				if (comparer != null)
				{
					comparer[0] = "";
					DbEntities entities = FrameExternalReferenceDatabase.FindEntities(typeof(Purpose));
					comparer.PurposeCategories = GetPurposeCategories(entities);
					comparer.PurposeOrder = GetPurposeOrders(FrameExternalReferenceDatabase.DocumentSettings, entities);
					sortedLayers.Sort(comparer);
				}

				foreach (Layer layer2 in sortedLayers)
				{
					if (entityCountEveryLayer2.GetCount(layer2.ID) > 0)
					{
						string str2 = name + layer2.LayerNameWithFileName;
						string str3 = ConvertLayerName(str2);

						if (!dictionary1.ContainsKey(str2))
						{
							dictionary2[str2] = layer2;
							dictionary1.Add(str2, str3);
						}
					}
				}

				foreach (var purpose in FrameExternalReferenceDatabase.Patterns.CustomPatterns.Values)
				{
					if (!list.Contains(purpose.Name))
						list.Add(purpose.Name);
				}
			}

			dialog.SetLayers(dictionary1, dictionary2);
			dialog.ExPatternNames = list;

			dialog.Colors = Colors;
			dialog.Patterns = Patterns;
			dialog.Widths = Widths;

			string[] s = paramArgs;
			// The batch branch needs paramArgs to hold at least 13 items, which happens only when
			// the command got ten or more arguments; index 3 is the file version and 4 to 10 are
			// option flags and values.
			if (IsBatchRun && s.Length >= 13)
			{
				// バッチ実行
				dialog.FileVersion = (uint)StringConvert.ToInt16(s[3]);
				dialog.Paint = StringConvert.ToBoolean(paramArgs[4]);
				dialog.IncludeImage = StringConvert.ToBoolean(paramArgs[5]);
				dialog.NoSxf = StringConvert.ToBoolean(paramArgs[6]);
				dialog.NoSxfUseWidth = StringConvert.ToBoolean(paramArgs[7]);
				dialog.DivideLevel = StringConvert.ToInt32(paramArgs[8]);
				dialog.StartingPotision = StringConvert.ToEnum<ExportSettingsDialog.StartingPoint>(paramArgs[9]);
				dialog.IsDrawFlowDirection = StringConvert.ToBoolean(paramArgs[10]);
				// Newlines in the name format become "|". The text is split at its first colon:
				// "FFmtRaw:" picks a raw format and "FFmtName:" picks a named one. Any other text,
				// or a failed pick, selects the default named format.
				string filenameFormat = paramArgs[11].Replace("\n", "|");
				if (!String.IsNullOrEmpty(filenameFormat))
				{
					bool selected = false;
					string[] methodBuf = StringConvert.Split(filenameFormat, ':', 2);
					if (methodBuf.Length == 2)
					{
						if (methodBuf[0] == "FFmtRaw")
						{
							dialog.UseFilenameFormat = true;
							string filenameRawFormat = methodBuf[1];
							selected = dialog.FilenameSetting.SelectedNameByFormat(filenameRawFormat);
						}
						else if (methodBuf[0] == "FFmtName")
						{
							dialog.UseFilenameFormat = true;
							string name = methodBuf[1];
							selected = dialog.FilenameSetting.SelectedName(name);
						}
					}
					if (!selected)
					{
						string defaultNameFormatLocalLayoutName = "レイアウト別保存";
						dialog.FilenameSetting.SelectedName(defaultNameFormatLocalLayoutName);
					}
				}
				// The overwrite flag in paramArgs[12] is applied only when a file name format is
				// in use.
				if (dialog.UseFilenameFormat)
				{
					string overwriteFormat = paramArgs[12];
					dialog.FilenameSetting.IsOverwrite = StringConvert.ToBoolean(overwriteFormat);
				}
			}
			else
			{
				// Interactive runs restore the last options, with defaults of version 700, no
				// paint, images included, SXF conversion on, divide level 3 and starting position
				// Center.
				string keyVersion = "Cmd.JWW.Export.Version";
				dialog.FileVersion = Settings.GetUInt32(keyVersion, 700u);

				string keyPaint = "Cmd.JWW.Export.Paint";
				dialog.Paint = Parameters.GetBoolean(keyPaint, false);

				string keyIsDrawFlowDirection = "Cmd.JWW.Export.IsDrawFlowDirection";
				dialog.IsDrawFlowDirection = Parameters.GetBoolean(keyIsDrawFlowDirection, false);

				string keyIncludeImage = "Cmd.JWW.Export.IncludeImage";
				dialog.IncludeImage = Parameters.GetBoolean(keyIncludeImage, true);

				string keySxf = "Cmd.JWW.Export.NoSxf";
				dialog.NoSxf = Parameters.GetBoolean(keySxf, false);
				string keySxfUseWidth = "Cmd.JWW.Export.NoSxfUseWidth";
				dialog.NoSxfUseWidth = Parameters.GetBoolean(keySxfUseWidth, false);
				string keyDivideLevel = "Cmd.JWW.Export.DivideLevel";
				dialog.DivideLevel = Settings.GetInt32(keyDivideLevel, 3);
				string keyStartPoint = "Cmd.JWW.Export.StartingPosition";
				dialog.StartingPotision = Parameters.GetEnum(keyStartPoint, ExportSettingsDialog.StartingPoint.Center);

				string postfix2 = ".Export.UseFilenameFormat";
				this.exportSettingsDialog.UseFilenameFormat =
					Parameters.GetBoolean(ID + postfix2, false);
			}

			// The three noSxf mapping tables are loaded on both branches, with fallback output
			// numbers 2 for color and width and 1 for pattern.
			string keyColor = "Cmd.JWW.Export.Color";
			noSxfColorIDs.Load(Settings, keyColor);
			string keyWidth = "Cmd.JWW.Export.Width";
			noSxfWidthIDs.Load(Settings, keyWidth);
			string keyPattern = "Cmd.JWW.Export.Pattern";
			noSxfPatternIDs.Load(Settings, keyPattern);
			noSxfColorIDs.DefaultNo = 2;
			noSxfWidthIDs.DefaultNo = 2;
			noSxfPatternIDs.DefaultNo = 1;
			dialog.NoSxfColorIDs = noSxfColorIDs;
			dialog.NoSxfWidthIDs = noSxfWidthIDs;
			dialog.NoSxfPatternIDs = noSxfPatternIDs;
		}

		/// <summary>
		/// Strips leading backslashes only; a name made entirely of backslashes becomes the empty
		/// string, and backslashes inside the name are kept.
		/// </summary>
		private string ConvertLayerName(string valvavanLayerName)
		{
			int index = 0;
			if (0 < valvavanLayerName.Length)
			{
				do
				{
					string separater = @"\";
					string elem = valvavanLayerName.Substring(index, 1);
					if (elem != separater)
						break;
					++index;
				}
				while (index < valvavanLayerName.Length);
			}
			string result = valvavanLayerName.Substring(index);
			return result;
		}

		/// <summary>
		/// Slashes become underscores in line-type names; for example "A/B" becomes "A_B".
		/// </summary>
		private string ConvertLineTypeName(string valvavanLineTypeName)
		{
			string s = @valvavanLineTypeName.Replace("/", "_");
			return s;
		}

		/// <summary>
		/// Builds a JW_CAD line-type bit mask from the pitch list: odd segments add 1 bits (dash),
		/// even segments add 0 bits (gap), each about pitch/total*unitValvavan long, and the first dash
		/// is halved. Any dots left over are filled with 1 bits. For unitValvavan 8 the byte is repeated
		/// four times to fill 32 bits, and for 16 it is repeated twice.
		/// </summary>
		private int GetPatternType(int unitValvavan, int segment, List<double> pich)
		{
			int ptn = 0;
			int valvavan = unitValvavan;
			double Total = 0.0;
			for (int i = 1; i <= segment; i++)
			{
				Total += pich[i];
			}
			for (int i = 1; i <= segment; i++)
			{
				// Each pitch gets its share of the dots, rounded; with unit 8 and a total of 8, a
				// pitch of 3 takes 3 dots.
				double k = unitValvavan;
				int n = (int)Calc.Round(pich[i] / Total * k, 0);
				if ((i & 1) != 0)
				{
					// The first dash is halved so the pattern starts in the middle of a dash. As a
					// worked case, pitches {2,1,2,1} with unitValvavan 8 give n values 3,1,3,1; the
					// first becomes 1, so bits 1,0,111,0 are written and the 2 dots left over are
					// filled with 1 bits.
					if (i == 1)
						n /= 2;
					// A segment that rounds to zero still takes one valvavan, so very short dashes and
					// gaps are not lost from the mask.
					if (n == 0)
					{
						ptn = (ptn << 1) | 1;
						valvavan--;
					}
					else if (0 < n)
					{
						int max = n;
						valvavan -= n;
						do
						{
							ptn = (ptn << 1) | 1;
							max--;
						}
						while (max > 0);
					}
				}
				else if (n == 0)
				{
					ptn <<= 1;
					valvavan--;
				}
				else if (0 < n)
				{
					int max = n;
					valvavan -= n;

					do
					{
						ptn <<= 1;
						max--;
					}
					while (max > 0);
				}
			}
			// Dots not taken by segments are filled with 1 bits, so the mask always holds
			// unitValvavan bits whenever the segments don't use more than that.
			if (valvavan > 0)
			{
				do
				{
					ptn = (ptn << 1) + 1;
					valvavan--;
				}
				while (valvavan > 0);
			}
			if (unitValvavan == 8)
				ptn *= 0x01010101;
			else if (unitValvavan == 16)
				ptn *= 0x00010001;
			return ptn;
		}

		/// <summary>
		/// Single hex digit for IDs 0 to 15, digits first and then "A" to "F"; IDs above 15 give
		/// null.
		/// </summary>
		private string LayerIDToName(int id)
		{
			string text = null;
			if (id < 10)
				text = id.ToString();
			else if (id == 10)
				text = "A";
			else if (id == 11)
				text = "B";
			else if (id == 12)
				text = "C";
			else if (id == 13)
				text = "D";
			else if (id == 14)
				text = "E";
			else if (id == 15)
				text = "F";

			return text;
		}

		/// <summary>
		/// Reverses LayerIDToName: "A" to "F" give 10 to 15, and any other text is parsed as a
		/// number, so "7" gives 7.
		/// </summary>
		private int LayerNameToID(string name)
		{
			int result;

			if (name == "A")
				result = 10;
			else if (name == "B")
				result = 11;
			else if (name == "C")
				result = 12;
			else if (name == "D")
				result = 13;
			else if (name == "E")
				result = 14;
			else if (name == "F")
				result = 15;
			else
				result = StringConvert.ToInt16(name);

			return result;
		}

		/// <summary>
		/// Start point of a text block measured along text.Vector for lines stacked that way, using
		/// character height. The block extent is (line space × scale + size) × lines − line space ×
		/// scale; for 3 lines of size 5 with spacing 2 and scale 1 that is 19.
		/// </summary>
		private Point GetStartPoint(ValleLia.Primitives.Text text, int vFlag)
		{
			Point result = default(Point);
			DrawingData drawingData = text.DrawingData;
			int count = drawingData.LineWidths.Count;
			Setting setting = text.Setting;
			double multiple = exportScale;
			double linesExtent = (setting.LineSpace * multiple + setting.Size) * count - setting.LineSpace * multiple;
			double charScale = drawingData.CharacterHeight / 1000.0;
			double textExtent = drawingData.Range.Height * charScale;
			Point point = text.BasePoint + text.Offset;

			// Each alignment moves the base point along the stacking axis by all, half or none of
			// the block extent minus one size, and across it by none, half or all of the text
			// extent.
			if (setting.Position == Alignment.LeftBottom)
				result = point + text.Vector * (linesExtent - setting.Size);
			else if (setting.Position == Alignment.Bottom)
				result = point + text.Vector * (linesExtent * 0.5 - setting.Size);
			else if (setting.Position == Alignment.RightBottom)
				result = point - text.Vector * setting.Size;
			else if (setting.Position == Alignment.Left)
				result = point + text.Vector * (linesExtent - setting.Size) - text.YVector * textExtent / 2.0;
			else if (setting.Position == Alignment.Center)
				result = point + text.Vector * (linesExtent * 0.5 - setting.Size) - text.YVector * textExtent / 2.0;
			else if (setting.Position == Alignment.Right)
				result = point - text.Vector * setting.Size - text.YVector * textExtent / 2.0;
			else if (setting.Position == Alignment.LeftTop)
				result = point + text.Vector * (linesExtent - setting.Size) - text.YVector * textExtent;
			else if (setting.Position == Alignment.Top)
				result = point + text.Vector * (linesExtent * 0.5 - setting.Size) - text.YVector * textExtent;
			else if (setting.Position == Alignment.RightTop)
				result = point - text.Vector * setting.Size - text.YVector * textExtent;

			return result;
		}

		/// <summary>
		/// Same placement for lines stacked along text.YVector, using character width for the text
		/// extent; for LeftBottom with a block extent of 19 and size 5, the start moves 14 along
		/// YVector.
		/// </summary>
		private Point GetStartPoint(ValleLia.Primitives.Text text)
		{
			Point result = default(Point);
			DrawingData drawingData = text.DrawingData;
			int count = drawingData.LineWidths.Count;
			Setting setting = text.Setting;
			double multiple = exportScale;
			double linesExtent = (setting.LineSpace * multiple + setting.Size) * count - setting.LineSpace * multiple;
			double charScale = drawingData.CharacterWidth / 1000.0;
			double textExtent = drawingData.Range.Width * charScale;
			Point point = text.BasePoint + text.Offset;

			if (setting.Position == Alignment.LeftBottom)
				result = point + text.YVector * (linesExtent - setting.Size);
			else if (setting.Position == Alignment.Bottom)
				result = point + text.YVector * (linesExtent - setting.Size) - text.Vector * textExtent / 2.0;
			else if (setting.Position == Alignment.RightBottom)
				result = point + text.YVector * (linesExtent - setting.Size) - text.Vector * textExtent;
			else if (setting.Position == Alignment.Left)
				result = point + text.YVector * (linesExtent * 0.5 - setting.Size);
			else if (setting.Position == Alignment.Center)
				result = point + text.YVector * (linesExtent * 0.5 - setting.Size) - text.Vector * textExtent / 2.0;
			else if (setting.Position == Alignment.Right)
				result = point + text.YVector * (linesExtent * 0.5 - setting.Size) - text.Vector * textExtent;
			else if (setting.Position == Alignment.LeftTop)
				result = point - text.YVector * setting.Size;
			else if (setting.Position == Alignment.Top)
				result = point - text.YVector * setting.Size - text.Vector * textExtent / 2.0;
			else if (setting.Position == Alignment.RightTop)
				result = point - text.YVector * setting.Size - text.Vector * textExtent;

			return result;
		}

		/// <summary>
		/// Counts width in full-width units: characters whose high byte is zero, U+0000 to U+00FF,
		/// count 0.5 and all others count 1, so "AB" plus one kanji gives 2.0.
		/// </summary>
		private double StringLength(string str)
		{
			double result = 0.0;
			int charIndex = 0;
			if (0 < str.Length)
			{
				do
				{
					if ((ushort)(str[charIndex] & '\uff00') == 0)
						result += 0.5;
					else
						result += 1.0;
					++charIndex;
				}
				while (charIndex < str.Length);
			}
			return result;
		}

		/// <summary>
		/// Output pen color for a primitive. In noSxf mode it comes from the width table when width
		/// mapping is on, otherwise from the color table after folding custom colors to the nearest
		/// standard color. Color 999 gives 2, and an unknown index is treated as 1. Outside noSxf
		/// mode, ConvertColor allocates the color.
		/// </summary>
		private int ConvertPenColor(short colorID, short lineWidth, Layer layer)
		{
			if (this.noSxf)
			{
				if (this.noSxfUseWidth)
				{
					if (lineWidth == 0)
						lineWidth = layer.PenWidth;
					if (Widths.IsEnableIndex((int)lineWidth))
						lineWidth = lineWidth;
					else
						lineWidth = 1;
					short key = System.Math.Abs(lineWidth);
					int colorCode = this.noSxfWidthIDs[key];
					return colorCode;
				}
				else
				{
					if (colorID == 0)
						colorID = layer.PenColor;
					if (!Colors.IsEnableIndex((int)colorID))
					{
						if (colorID == 999)
						{
							return 2;
						}
						else if (CustomColors.IsEnableIndex((int)colorID))
						{
							Color color = CustomColors.get_Color((int)colorID);
							if (CustomColors.get_Color((int)colorID).ToArgb() == -1)
								color = Color.FromArgb(CustomColors.get_Color((int)colorID).ToArgb() ^ 0x00ffffff);
							colorID = (short)Colors.NearIndexOf(color.R, color.G, color.B);
						}
						else
						{
							colorID = 1;
						}
					}
					int colorCode = this.noSxfColorIDs[colorID];
					return colorCode;
				}
			}
			else
			{
				int penColor = this.ConvertColor(colorID, layer);
				return penColor;
			}
		}

		/// <summary>
		/// Replaces the two triangle symbols with "&lt;" and "&gt;" so the text keeps a
		/// plain-character form of them.
		/// </summary>
		private string ConvertSlopeSymbol(string value)
		{
			string v1 = "◢";
			string v2 = "◣";
			string s = value;
			s = s.Replace(v1, "<");
			s = s.Replace(v2, ">");
			return s;
		}

		/// <summary>
		/// Hides the dialog and attaches point picking; clickFlag 1 stops the following save path
		/// from ending the command, so OnSelectChangedPoint can receive the click.
		/// </summary>
		private void buttonOrigin_Click(object sender, EventArgs e)
		{
			exportSettingsDialog.Visible = false;
			SelectItem = selectPoint;
			clickFlag = 1;
		}

		private void ExportSettingsDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Checks run only when the dialog closes with OK and a file name format is in use;
			// cancelling the close keeps the dialog open so another name can be chosen.
			if (exportSettingsDialog.DialogResult != DialogResult.OK)
				return;

			if (exportSettingsDialog.UseFilenameFormat)
			{
				string path = directoryName;
				string defName = exportSettingsDialog.CreateFilename(CurrentLayout);
				path = Path.Combine(path, defName);

				bool isCloud = !String.IsNullOrEmpty(cloudFileNameWithoutExtension);
				// The existing-image check is skipped only for cloud saves with images included,
				// because those images are embedded in the output rather than written as files.
				if (!isCloud || !exportSettingsDialog.EnabledIncludeImage || !exportSettingsDialog.IncludeImage)
				{
					if (!QueryOverwriteImages(isCloud, path))
						e.Cancel = true;
				}
			}
		}

		private void ExportSettingsDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Closing the dialog by any route resets the flag, so the next save path can end the
			// command.
			clickFlag = 0;
		}
	}
}
