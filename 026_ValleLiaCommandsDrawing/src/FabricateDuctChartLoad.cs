/*
 * Builds per-system sheet-metal duct detail layouts. It parses exported duct values and loads a
 * parameter workbook and a figure database from the templates directory. It then groups the values
 * by title-block fields and, for each one, either draws the duct (straight, box/chamber or
 * connecting) with its dimensions and openings, or copies a prepared figure from the loaded
 * database. Each figure goes into the next "TemplateN" viewport of a layout cloned from the
 * "Template" layout. The fields layoutID and layerID feed the FindEntities callbacks and must be
 * set just before each search. Layers are copied first, because every drawing method maps layer
 * IDs through that copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Layer = ValleLia.Entities.Drawing.Layer;
using Layout = ValleLia.Entities.Drawing.Layout;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;
using Text = ValleLia.Entities.General.Text;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using Circle = ValleLia.Entities.General.Circle;
using Document = ValleLia.Databases.Document;
using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;
using Rectangle = ValleLia.Entities.General.Rectangle;

namespace ValleLia.Commands.Drawing
{
	public class FabricateDuctChartLoad : FabricateDuctCommonCommand
	{
		/// <summary>
		/// Set only when a fifth argument equals "NoSave"; when true, OnStart ends without running
		/// the save and purge commands.
		/// </summary>
		private bool noSave;
		/// <summary>
		/// Filled together with saveCsvFileName and isShiftJIS from args[1..3], and only when
		/// OnInitialize receives at least four arguments; otherwise no CSV is written.
		/// </summary>
		private bool outputCSV;
		private string saveCsvFileName;
		private bool isShiftJIS;

		/// <summary>
		/// Compared by FindEntitiesCallback; CopyLayout assigns it right before its FindEntities
		/// call, so any other search using that callback must set it first.
		/// </summary>
		private uint layoutID;
		/// <summary>
		/// Compared by FindEntitiesCallbackUnitChartLayer; CopyEntities assigns it per matching
		/// layer, and DispMessage_LayerNameOfDuctFigures reuses whatever layer CopyEntities set
		/// last.
		/// </summary>
		private uint layerID;

		/// <summary>
		/// Number of viewports on the template layout whose name starts with "Template";
		/// SetEntitiesToViewport starts a new layout once templateNo passes this count.
		/// </summary>
		private int viewportsInTemplateCount;
		/// <summary>
		/// Names handed out by GetUniqueViewportName during the whole command; entries are only
		/// added, so viewport names stay unique across all layouts built in one run.
		/// </summary>
		private List<string> usedViewportNameList;

		/// <summary>
		/// Figure database read from FabricateDuctFigures.reb; layers and prepared figures are
		/// copied from it, and OnStart closes it after all copying is done.
		/// </summary>
		private Database loadDatabase;
		/// <summary>
		/// Loaded from FabricateDuctParameters.xlsx by LoadFile; supplies the unit chart parameter
		/// (layer name, minus and abs rules) for each export value.
		/// </summary>
		private FabricateDuctParameters fabricateDuctParameters;

		/// <summary>
		/// Distance of the flange lines from the duct ends, and how far the end lines stick out
		/// past the duct edges, in drawing units.
		/// </summary>
		private const double DuctFlangeOffset = 25.0;
		private const double MeasureLOffsetY = 250.0;
		private const double MeasureHWOffsetX = 250.0;
		private const double MeasureEntityGapValue = 40.0;
		private const double MeasureEntityOffsetValue = 40.0;
		private const double BottomEndMarkLineLength = 80.0;
		private const double BottomEndMarkTrianglePosFromLineRightPos = 40.0;
		private const double OpeningIndicatorTextOffsetFromMeasure = 40.0;
		private const double OpeningIndicatorTextPosFromArrow = 70.0;
		private const short PenWidthDuct = 13;
		private const short PenWidthDuctFlange = 5;
		private const short PenWidthDuctOpening = 13;
		private const short PenWidthBoxChamber = 13;
		private const short PenWidthConnectingDuct = 13;
		private const short PenWidthConnectingDuctFlange = 1;
		/// <summary>
		/// Pen pattern used for opening outlines when the permeation method is active; zero (solid)
		/// is used otherwise.
		/// </summary>
		private const short PenPatternPermeationMethod = 21;
		private const short PenPatternConnectingDuctRidgeLine = 24;
		private const double MeasureValueFontSize = 150.0;
		private const double OpeningIndicatorFontSize = 100.0;
		private const double PortNumberFontSize = 150.0;
		private const double ConnectingDuctAlignFontSize = 100.0;
		private const double BoxChamberNotchTextFontSize = 150.0;
		private const short PenColorDuct = 0;
		private const short PenColorBoxChamber = 0;
		private const short PenColorConnectingDuct = 0;
		private const short PenColorOpening = 1;

		public FabricateDuctChartLoad()
		{
			this.usedViewportNameList = new List<string>();
		}

		/// <summary>
		/// Argument layout: one argument keeps the defaults; two or three arguments are rejected;
		/// four set CSV output, file name and Shift_JIS encoding; a fifth equal to "NoSave"
		/// suppresses saving. Example: {cmd, "true", "out.csv", "false"} writes a UTF-8 CSV and
		/// still saves.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Clears any existing selection, since this command works on the whole document rather
			// than on picked entities.
			selectEntity.Clear();
			if (args.Length > 1)
			{
				if (args.Length < 4)
				{
					return false;
				}

				this.outputCSV = StringConvert.ToBoolean(args[1]);
				this.saveCsvFileName = args[2];
				this.isShiftJIS = StringConvert.ToBoolean(args[3]);
			}
			if (args.Length > 4)
			{
				this.noSave = args[4] == "NoSave";
			}
			return true;
		}

		/// <summary>
		/// Runs the whole build in order: parse, load templates, copy layers, group values, draw or
		/// copy each figure into layout slots, clean up each group's last layout, optionally write
		/// the CSV, close the figure database, hide the template and save.
		/// </summary>
		public override void OnStart()
		{
			// 解析导出的风管参数
			var fabricateDuctExportValues = this.ParseXml();

			// 读取保存的风管单品图信息
			if (!this.LoadFile())
			{
				// ParseXml has already run, but a failed template load is reported first and stops
				// the command before anything is drawn.
				Application.Message.Error("无法打开已保存的风管单品图。");
				this.CommandEnd();
				return;
			}

			// An empty parse result stops here, after the template files were loaded.
			if (fabricateDuctExportValues.Count == 0)
			{
				Application.Message.Error("制作风管单品图的系统不存在。");
				this.CommandEnd();
				return;
			}

			// The template layout must be named exactly "Template"; its viewports and "**"
			// title-block texts are the source for every layout built below.
			Layout templateLayout = this.GetTemplateLayout();
			if (templateLayout == null)
			{
				Application.Message.Error("未找到模板布局。布局名需要\"Template\"布局。");
				this.CommandEnd();
				return;
			}
			// This count decides how many figures share one layout; for example, three "Template…"
			// viewports put items 1–3 on one layout and item 4 on a new one.
			this.viewportsInTemplateCount = this.GetTemplateViewportCount(templateLayout.ID);

			// Copies every layer of the figure database into this drawing and records old-to-new
			// layer IDs in laypreplacedInfo. Every Create*Entities method and CopyEntities calls
			// GetNewID on it, so this must happen before any drawing.
			ReplacedInformation laypreplacedInfo = new ReplacedInformation();
			var allLayers = this.loadDatabase.FindEntities(typeof(Layer));
			this.CreateEntities(allLayers, laypreplacedInfo);
			// Produces one list per distinct combination of system name and title-block field
			// values; each list later gets its own run of layouts.
			var entitiesBySameLayout = this.SortEntitiesBySameLayout(fabricateDuctExportValues);
			// Collapses equal items inside each group into one entry and stores how many there
			// were under "**数量", so identical ducts are drawn once.
			entitiesBySameLayout = this.UnionSameViewportTableText(entitiesBySameLayout);

			// Holds the layout currently being filled; SetEntitiesToViewport replaces it whenever
			// it starts a new layout.
			uint newLayoutID = 0;
			// 最初に選択されているレイアウトを選択
			uint selectLayoutID = 0;
			foreach (List<FabricateDuctExportValue> samePropertyValues in entitiesBySameLayout)
			{
				// Slot numbers restart at 1 for every group, so two groups never share a layout.
				int templateNo = 1;
				foreach (var fabricateDuctExportValue in samePropertyValues)
				{
					// Values without a matching unit chart parameter are skipped without using a
					// viewport slot.
					var unitChartParameter = this.fabricateDuctParameters.GetUnitChartParameter(fabricateDuctExportValue.PartsInfos, fabricateDuctExportValue.Parameters);
					if (unitChartParameter == null)
					{
						continue;
					}
					if (Application.get_Debug("角ダクト加工"))
					{
						this.DispMessage_NonExistentParameters(fabricateDuctExportValue, unitChartParameter.NonExistentParameters);
					}

					// 制作风管图纸的数据
					FabricateDuctCreateEntityArg arg;
					// Chooses the argument subtype from the part ID so that WH, L and IsValid use
					// the right dimensions. The Create*Entities methods cast it back with "as" and
					// return an empty set if the subtype does not match.
					if (FabricateDuctCreateEntityArg.IsChamber(fabricateDuctExportValue) || FabricateDuctCreateEntityArg.IsBox(fabricateDuctExportValue))
					{
						arg = new FabricateDuctCreateBoxChamberEntityArg(fabricateDuctExportValue);
					}
					else if (FabricateDuctCreateEntityArg.IsConnectingDuct(fabricateDuctExportValue))
					{
						arg = new FabricateDuctCreateConnectingDuctEntityArg(fabricateDuctExportValue);
					}
					else
					{
						arg = new FabricateDuctCreateEntityArg(fabricateDuctExportValue);
					}

					// Only the four part IDs listed in IsOwnerDrawParts are drawn by code; every
					// other part is built by copying a prepared figure from the figure database.
					if (arg.IsOwnerDrawParts())
					{
						// With openings, one figure is drawn per face that needs one, and each of
						// them uses its own viewport slot.
						if (fabricateDuctExportValue.Openings.Count > 0)
						{
							// Starts at 1.0, so only smaller scales are taken. For example, faces
							// fitted at 0.5 and 0.25 both end at 0.25, while a fit above 1.0 is
							// brought down to 1.0.
							double minimumScale = 1.0;
							var newViewports = new List<Viewport>();

							// 按开口面区分(开口面不是TOP的情况)
							foreach (FabricateDuctOpeningPlanes plane in Enum.GetValues(typeof(FabricateDuctOpeningPlanes)))
							{
								// None is only a marker for "no face" and is never drawn.
								if (plane == FabricateDuctOpeningPlanes.None)
								{
									continue;
								}

								// Collects this face's openings by mapping each opening's face
								// name through the value list and comparing the result with the
								// enum name; openings without a face entry are left out.
								var openingsOnPlane = new List<Dictionary<string, KeyValuePair<string, string>>>();
								foreach (var opening in fabricateDuctExportValue.Openings)
								{
									if (!opening.ContainsKey("開口面"))
									{
										continue;
									}
									var openingPlane = opening["開口面"];
									if (Application.ValueLists["FabricateDuctOutputOpeningFaces"].get_ValueOfName(openingPlane.Value) == plane.ToString())
									{
										openingsOnPlane.Add(opening);
									}
								}

								// The top face is always drawn, even with no openings on it; other
								// faces are drawn only when at least one opening lies on them.
								if (plane == FabricateDuctOpeningPlanes.Top || openingsOnPlane.Count > 0)
								{
									// Set before drawing because the WH and L properties and the
									// drawing branches all depend on the plane.
									arg.Plane = plane;
									DbEntities newEntities;

									// 制图处理
									if (arg.IsStraightDuct())
									{
										// 直管
										newEntities = this.CreateStraightDuctWithOpeningEntities(arg, unitChartParameter, laypreplacedInfo, openingsOnPlane);
									}
									else if (arg.IsChamber() || arg.IsBox())
									{
										// 腔箱
										newEntities = this.CreateBoxChamberWithOpeningEntities(arg, unitChartParameter, laypreplacedInfo, openingsOnPlane);
									}
									else
									{
										// 风管直交
										newEntities = this.CreateConnectingDuctWithOpeningEntities(arg, unitChartParameter, laypreplacedInfo, openingsOnPlane);
									}

									// The plane is passed on so that the viewport name gets the
									// face suffix and only the parts-info field is filled for
									// non-top faces.
									Viewport newViewport = this.SetEntitiesToViewport(newEntities, fabricateDuctExportValue, ref templateNo, templateLayout, ref newLayoutID, ref selectLayoutID, plane);
									// Null when the layout has no "TemplateN" viewport for this
									// slot; such a figure takes no part in the common scale.
									if (newViewport != null)
									{
										newViewports.Add(newViewport);
										if (newViewport.Scale < minimumScale)
										{
											minimumScale = newViewport.Scale;
										}
									}
								}
							}

							// 各开口面的图统一为最小的比例
							foreach (var viewport in newViewports)
							{
								// Every face view of this duct ends up at the same scale, so the
								// views can be compared side by side.
								viewport.Scale = minimumScale;
							}
						}
						else
						{
							// Without openings a single top view is drawn. Passing None below
							// keeps the face suffix off the viewport name.
							arg.Plane = FabricateDuctOpeningPlanes.Top;

							DbEntities newEntities;
							if (arg.IsStraightDuct())
							{
								newEntities = this.CreateStraightDuctEntities(arg, unitChartParameter, laypreplacedInfo);
							}
							else if (arg.IsChamber() || arg.IsBox())
							{
								newEntities = this.CreateBoxChamberEntities(arg, unitChartParameter, laypreplacedInfo);
							}
							else
							{
								newEntities = this.CreateConnectingDuctEntities(arg, unitChartParameter, laypreplacedInfo);
							}

							this.SetEntitiesToViewport(newEntities, fabricateDuctExportValue, ref templateNo, templateLayout, ref newLayoutID, ref selectLayoutID, FabricateDuctOpeningPlanes.None);
						}
					}
					else
					{
						// 制作的风管属于构件
						string groupKey = "";

						// 将"向き"区分开
						if (fabricateDuctExportValue.PartsInfos.ContainsKey("向き"))
						{
							// A "向き" entry whose key is not "0" adds that key to the layer name;
							// otherwise groupKey stays empty.
							var afterValue = fabricateDuctExportValue.PartsInfos["向き"];
							if (afterValue.Key != "0")
							{
								// 有向き性的场合
								var beforeValue = fabricateDuctExportValue.PartsInfos["向き"];
								groupKey = beforeValue.Key;
							}
						}

						// Example: layer name "X○" with key "2" becomes "X2"; with an empty key
						// the mark is simply removed.
						var unitChartLayerName = unitChartParameter.UnitChartLayerName.Replace("○", groupKey);

						// 复制图形并配置到布局
						var newEntities = this.CopyEntities(unitChartLayerName, laypreplacedInfo);
						// Replaces parameter-name placeholders in the copied texts and dimensions
						// with this duct's values, and deletes groups whose value resolves to
						// nothing.
						this.SetMeasureValue(newEntities, fabricateDuctExportValue, unitChartParameter);
						var newViewport = this.SetEntitiesToViewport(newEntities, fabricateDuctExportValue, ref templateNo, templateLayout, ref newLayoutID, ref selectLayoutID, FabricateDuctOpeningPlanes.None);
						// The dummy points are deleted only after the viewport was fitted, so they
						// were still part of the entity set passed to the fit.
						this.DeleteDummyPointEntity(newEntities);

						if (Application.get_Debug("角ダクト加工"))
						{
							this.DispMessage_LayerNameOfDuctFigures(newViewport, unitChartLayerName, laypreplacedInfo);
						}
					}
				}
				// newLayoutID is the last layout of this group, which may have unused slots. Its
				// leftover "**" texts and unfilled "Template…" viewports are removed here; full
				// layouts were already cleared in SetEntitiesToViewport.
				this.DeleteFormatText(newLayoutID);
				this.DeleteUnusedViewport(newLayoutID);
			}

			// Uses the grouped and merged list, so each CSV row is one distinct duct with its
			// count.
			if (this.outputCSV)
			{
				this.CreateCSV(this.saveCsvFileName, entitiesBySameLayout, this.CreateCsvKeywordList(templateLayout.ID));
			}

			// Stays 0 only when no layout was created, for example when every value was skipped.
			if (selectLayoutID == 0)
			{
				// 图纸上没有风管单品图的场合
				Application.Message.Error("制作风管单品图的系统不存在。");
			}

			// Closed only after all layer and figure copies, since CopyEntities and the drawing
			// methods read from it.
			this.loadDatabase.Close();
			// The template layout stays in the document, hidden, and its tab group is moved behind
			// the new layouts.
			templateLayout.TabHide = true;
			this.MoveTemplateLayoutGroupBack();

			// Runs after all viewports were renamed and unused ones deleted, so entities tied to
			// viewports that no longer exist are removed.
			this.DeleteUnusedEntitiesInPrivateViewport();
			this.FlushUpdateEntities();

			this.SelectLayout(selectLayoutID);
			this.Settings.set_String("Application.Version", Application.Info.VersionText);
			this.CommandEnd();

			// Save and purge are issued through the main form after CommandEnd, unless the
			// "NoSave" argument was given.
			if (!this.noSave)
			{
				Application.MainForm.OnCommand("Doc.SaveDocument");
				Application.MainForm.OnCommand("Doc.Purge");
			}
		}

		// 向图纸制作图纸
		private Viewport SetEntitiesToViewport(
			DbEntities entities,
			FabricateDuctExportValue fabricateDuctExportValue,
			ref int templateNo,
			Layout templateLayout,
			ref uint newLayoutID,
			ref uint selectLayoutID,
			FabricateDuctOpeningPlanes plane)
		{
			// 制作布局或在布局上制作图形
			string systematicKey = fabricateDuctExportValue.Systematics["系統名"];
			// On slot 1 a new layout is cloned from the template; on later slots the current
			// layout's name is extended with the new system number. In both cases the slot's
			// viewport is renamed and fitted, its table texts are filled, and the slot counter
			// advances.
			string systematicNoKey;
			systematicNoKey = fabricateDuctExportValue.Systematics["番号"];
			if (templateNo == 1)
			{
				// Layout names are made unique only among layouts in the same tab group, which is
				// the system name, e.g. "A-1".
				var layoutName = this.GetUniqueLayoutName(systematicKey, string.Format("{0}-{1}", systematicKey, systematicNoKey));
				var layoutID = this.CopyLayout(templateLayout, systematicKey, layoutName);
				newLayoutID = layoutID;
				// An empty slot suffix fills only the unnumbered title-block fields such as
				// "**材质"; numbered ones wait for their slot.
				this.SetTextToTable(layoutID, fabricateDuctExportValue, "", FabricateDuctOpeningPlanes.None);

				// 最初に選択されているレイアウトを選択
				if (selectLayoutID == 0)
				{
					selectLayoutID = newLayoutID;
				}
			}
			else
			{
				// 修改布局名
				Layout sameLayout = this.FindEntity(newLayoutID) as Layout;
				if (sameLayout != null)
				{
					// 找到与新增的布局名相同的布局
					var r = new Regex("^(" + Regex.Escape(systematicKey) + "-" + "[^-]*?)([,～]{0,1})([0-9]+)$");
					var m = r.Match(sameLayout.Name);
					// A name that does not end in digits after the system prefix is left
					// unchanged.
					if (m.Success && m.Groups.Count == 4)
					{
						var lastNo = StringConvert.ToInt32(m.Groups[3].Value);
						var newNo = StringConvert.ToInt32(systematicNoKey);
						// The same number again, such as a second face view of one duct, leaves
						// the name as it is.
						if (lastNo != newNo)
						{
							// Only a number exactly one above the last one extends a range; an
							// existing "～n" tail is replaced instead of adding a second "～".
							if (lastNo + 1 == newNo)
							{
								if (m.Groups[2].Value == "～")
								{
									sameLayout.Name = m.Groups[1].Value + m.Groups[2].Value + systematicNoKey;
								}
								else
								{
									sameLayout.Name = sameLayout.Name + "～" + systematicNoKey;
								}
							}
							else
							{
								sameLayout.Name = sameLayout.Name + "," + systematicNoKey;
							}
						}
					}
				}
			}
			// Null when the layout has no viewport for this slot; the table texts are still filled
			// below.
			Viewport newViewport = this.SetViewportNameAndFit(entities, newLayoutID, templateNo, systematicKey, systematicNoKey, plane);
			// The slot number selects numbered fields, e.g. slot 2 fills "**材质2" but not "**材质1".
			this.SetTextToTable(newLayoutID, fabricateDuctExportValue, templateNo.ToString(), plane);
			++templateNo;
			// Example with three template viewports: after slot 3 the counter is 4, so leftover
			// format texts are deleted and the counter returns to 1, which makes the next item
			// create a new layout.
			if (templateNo == this.viewportsInTemplateCount + 1)
			{
				// 最后一幅图的话清掉表格
				this.DeleteFormatText(newLayoutID);

				// 重置模板编号
				templateNo = 1;
			}

			return newViewport;
		}

		// 按布局收集特定对象
		private bool FindEntitiesCallback(DbEntity entity)
		{
			// Entities that are not CommonEntity never match, whatever layout they belong to.
			CommonEntity entity1 = entity as CommonEntity;
			if (entity1 != null && entity1.LayoutID == this.layoutID)
				return true;
			return false;
		}

		/// <summary>
		/// Matches by layer only, so everything on the unit chart layer in the searched database is
		/// picked up.
		/// </summary>
		private bool FindEntitiesCallbackUnitChartLayer(DbEntity entity)
		{
			if (entity.LayerID == this.layerID)
				return true;
			return false;
		}

		// 设置视口名
		private string GetUniqueViewportName(string viewportName)
		{
			// The chosen name is recorded immediately, so a later call with the same base name
			// gets a different result.
			string uniqueName = StringConvert.GetUniqueName(viewportName, this.usedViewportNameList);
			this.usedViewportNameList.Add(uniqueName);
			return uniqueName;
		}

		// 设置布局名
		private string GetUniqueLayoutName(string groupName, string layoutName)
		{
			// Only layouts whose tab group equals groupName are compared, so the same name may
			// exist in another group.
			List<string> layoutNameList = new List<string>();
			foreach (var layout in this.Layouts.Values)
			{
				if (layout.TabGroupText == groupName)
				{
					layoutNameList.Add(layout.Name);
				}
			}

			return StringConvert.GetUniqueName(layoutName, layoutNameList);
		}

		// 複製模板的布局里的视口和百格线
		private uint CopyLayout(Layout templateLayout, string groupName, string newLayoutName)
		{
			// Returns 0 for a null template; OnStart has already checked the template, so this
			// path is not reached from there.
			if (templateLayout == null)
			{
				return 0;
			}

			// 用参数传递的布局复制标准布局
			var sizeF = new System.Drawing.SizeF();
			sizeF.Height = templateLayout.PaperHeight;
			sizeF.Width = templateLayout.PaperWidth;

			// Copies the layout entity itself; the paper size, name, visibility and tab group are
			// then overwritten for the new layout.
			var newLayout = (Layout)this.CreateEntity(templateLayout);
			newLayout.Name = newLayoutName;
			newLayout.PaperSize = sizeF;
			newLayout.TabHide = false;
			newLayout.TabGroup = groupName;

			// Each template viewport is rebuilt on the new layout with its settings copied one by
			// one, keeping the name "TemplateN" that GetViewport later looks up.
			var copyLayout = this.Layouts[templateLayout.ID];
			foreach (ValleLia.Drawing.Viewport viewport2 in copyLayout.ViewportList.List)
			{
				Viewport originalViewport = this.FindEntity(viewport2.ID) as Viewport;
				if (originalViewport != null)
				{
					Viewport viewport1 = (Viewport) this.CreateEntity(typeof (Viewport));
					viewport1.LayoutID = newLayout.ID;
					viewport1.Name = originalViewport.Name;
					viewport1.Scale = originalViewport.Scale;
					viewport1.View = originalViewport.View;
					viewport1.Range = originalViewport.Range;
					viewport1.MarginLeft = originalViewport.MarginLeft;
					viewport1.MarginTop = originalViewport.MarginTop;
					viewport1.MarginRight = originalViewport.MarginRight;
					viewport1.MarginBottom = originalViewport.MarginBottom;
					viewport1.Offset = originalViewport.Offset;
					// The sort number is taken from the template layout's viewport list.
					viewport1.SortNo = copyLayout.ViewportList.GetMaximumSortNo() + 1;
					viewport1.EnabledGrid = originalViewport.EnabledGrid;
					viewport1.GridPitchPaperMode = originalViewport.GridPitchPaperMode;
					viewport1.GridPitch = originalViewport.GridPitch;
					viewport1.GridOrigin = originalViewport.GridOrigin;
					viewport1.EnabledPlanBasePoint = originalViewport.EnabledPlanBasePoint;
					viewport1.EnabledFloorHeightLine = originalViewport.EnabledFloorHeightLine;
					viewport1.ReferenceViewportNames = originalViewport.ReferenceViewportNames;
					viewport1.LayerMask = originalViewport.LayerMask;
					viewport1.ExternalLayerMask = originalViewport.ExternalLayerMask;
					viewport1.Clip = originalViewport.Clip;
					viewport1.HideEntityIDs = originalViewport.HideEntityIDs;
					viewport1.ShowEntityIDs = originalViewport.ShowEntityIDs;
					viewport1.Lock = originalViewport.Lock;
					viewport1.FloorMask = originalViewport.FloorMask;
					viewport1.ExternalFloorMask = originalViewport.ExternalFloorMask;
					viewport1.EnablePrint = originalViewport.EnablePrint;
					viewport1.FramePenColor = originalViewport.FramePenColor;
					viewport1.FramePenWidth = originalViewport.FramePenWidth;
					viewport1.FramePenPattern = originalViewport.FramePenPattern;

					viewport1.EnableViewportNamePrint = originalViewport.EnableViewportNamePrint;
					viewport1.ViewportNamePrint = originalViewport.ViewportNamePrint;
					viewport1.ViewportNamePosition = originalViewport.ViewportNamePosition;
					viewport1.ViewportNameColor = originalViewport.ViewportNameColor;
					viewport1.ViewportNameFontName = originalViewport.ViewportNameFontName;
					viewport1.ViewportNameSize = originalViewport.ViewportNameSize;
					viewport1.ViewportNameFontRatio = originalViewport.ViewportNameFontRatio;
					viewport1.ViewportNameBold = originalViewport.ViewportNameBold;
					viewport1.ViewportNameItalic = originalViewport.ViewportNameItalic;
					viewport1.ViewportNameDecoration = originalViewport.ViewportNameDecoration;
					viewport1.ViewportNameMargin = originalViewport.ViewportNameMargin;

					viewport1.SetAutoHiddenLineFromSettings();
				}
			}

			// 收集模板布局上的对象
			this.layoutID = templateLayout.ID;
			// layoutID was set to the template just before, so this collects every CommonEntity on
			// the template layout.
			DbEntities entities = this.FindEntities(new FindEntitiesCallback(this.FindEntitiesCallback));

			// 増加要成组的对象
			var groupIDs = new UInt32Collection();
			// Group entities are added so that grouped template items such as table frames stay
			// grouped on the copy.
			foreach (DbEntity entity in entities.Values)
			{
				Entity entity2 = entity as Entity;
				if (entity2 != null && entity2.GroupID != 0 && !groupIDs.Contains(entity2.GroupID))
				{
					groupIDs.Add(entity2.GroupID);
				}
			}

			foreach (uint groupID in groupIDs)
			{
				var group = this.FindEntity(groupID) as ValleLia.Entities.Drawing.Group;
				if (group != null)
				{
					entities.Add(group);
				}
			}

			// 替换组和布局
			var replacedInfo = new ReplacedInformation();
			// Layers are kept as they are, while groups get new IDs and every copy is moved to the
			// new layout through DefaultLayout.
			replacedInfo.ReplaceLayer = false;
			replacedInfo.ReplaceGroup = true;
			replacedInfo.ReplaceLayout = true;
			replacedInfo.ReplacePrivateViewport = false;
			replacedInfo.DefaultLayout = newLayout.ID;
			this.CreateEntities(entities, replacedInfo);

			// 更改布局的选项卡顺序
			this.InsertLayoutOrder(0, newLayout.ID);
			// The new layout is inserted at position 0 of the tab order.
			return newLayout.ID;
		}

		// 地坪平线Z值转换
		private string ReplaceZValueRectDuct(double h1, double hN, double z)
		{
			// Labels how a second section of height hN sits against the first (h1) for an offset
			// z. Cases: z≈0 with equal heights gives null (no label); z≈0 with different heights
			// gives "下平"; h1−z≈hN gives "上平"; h1−2z≈hN gives "芯平". Otherwise the result is "底部", a
			// newline, |z| and UP or DN.
			string value;
			if (Calc.IsNearZero(z))
			{
				if (Calc.IsNearValue(h1, hN))
				{
					value = null;
				}
				else
				{
					value = "下平";
				}
			}
			else if (Calc.IsNearValue(h1 - z, hN))
			{
				// Example: h1=400, hN=300, z=100 gives 400−100=300, so "上平"; z=50 gives
				// 400−2·50=300, so "芯平".
				value = "上平";
			}
			else if (Calc.IsNearValue(h1 - z * 2, hN))
			{
				value = "芯平";
			}
			else
			{
				// Example: h1=400, hN=300, z=−30 matches neither 430 nor 460, so the result is
				// "底部\n30DN".
				string z_updown;
				if (z > 0)
				{
					z_updown = "UP";
				}
				else
				{
					z_updown = "DN";
				}

				double z_value = System.Math.Abs(z);
				value = "底部" + "\n" + z_value + z_updown;
			}
			return value;
		}

		/// <summary>
		/// Reads H1 and the given height or diameter key from the parameters. Part IDs 106, 110 and
		/// 203 use a center-based rule; all other parts use ReplaceZValueRectDuct.
		/// </summary>
		private string ReplaceZValue(
			FabricateDuctExportValue fabricateDuctExportValue,
			string measureParameterName,
			double z)
		{
			double h1 = StringConvert.ToDouble(fabricateDuctExportValue.Parameters["H1"]);
			double hN = StringConvert.ToDouble(fabricateDuctExportValue.Parameters[measureParameterName]);

			string value;
			var partsInfo = fabricateDuctExportValue.PartsInfos["部材ID"];
			var partsID = partsInfo.Key;
			if (partsID != "106" && partsID != "110" && partsID != "203")
			{
				value = this.ReplaceZValueRectDuct(h1, hN, z);
			}
			else
			{
				// Center-based rule: z≈0 gives null when the heights match and "芯平" when they
				// differ; otherwise "中心", a newline, |z| and UP or DN, e.g. z=−20 gives
				// "中心\n20DN".
				if (Calc.IsNearZero(z))
				{
					if (Calc.IsNearValue(h1, hN))
					{
						value = null;
					}
					else
					{
						value = "芯平";
					}
				}
				else
				{
					string z_updown;
					if (z > 0)
					{
						z_updown = "UP";
					}
					else
					{
						z_updown = "DN";
					}

					double z_value = System.Math.Abs(z);
					value = "中心" + "\n" + z_value + z_updown;
				}
			}

			return value;
		}

		/// <summary>
		/// Each Text, Measure or AngleMeasure in a copied figure holds a parameter name, optionally
		/// with "×", that is replaced by this duct's value. Entities whose value resolves to null
		/// have their whole group deleted.
		/// </summary>
		private void SetMeasureValue(
			DbEntities entities,
			FabricateDuctExportValue fabricateDuctExportValue,
			UnitChartParameter unitChartParameter)
		{
			// 创建的图形里有的可以替换所测量的值
			List<uint> groupIDs = new List<uint>();
			// Other entity types are skipped, and so are texts whose name is not a parameter key.
			foreach (DbEntity entity in entities)
			{
				var text = entity as Text;
				var measure = entity as ValleLia.Entities.General.Measure;
				var angleMeasure = entity as AngleMeasure;

				string stringFormat;
				if (text != null)
				{
					stringFormat = text.StringFormat;
				}
				else if (measure != null)
				{
					stringFormat = measure.Value;
				}
				else if (angleMeasure != null)
				{
					stringFormat = angleMeasure.Value;
				}
				else
				{
					continue;
				}

				// Example: "×H1" gives the key "H1"; with H1=400 the text becomes "×400", because
				// only the name part is replaced and the "×" stays.
				string measureParameterName = stringFormat.Replace("×", "").Trim();
				if (!fabricateDuctExportValue.Parameters.ContainsKey(measureParameterName))
				{
					// 风管参数中不存在时
					continue;
				}

				double value = StringConvert.ToDouble(fabricateDuctExportValue.Parameters[measureParameterName]);
				// Negation runs before the abs rule, so a parameter with both rules ends up
				// positive.
				if (unitChartParameter.IsMinusParameter(measureParameterName))
				{
					// 输出给定参数的负值时
					value = -value;
				}

				if (unitChartParameter.IsAbsParameter(measureParameterName))
				{
					// 输出给定参数的绝对值时
					value = System.Math.Abs(value);
				}

				string measureValue = value.ToString();

				// Any name starting with "A" is treated as an angle and gets a degree mark
				// appended.
				if (measureParameterName.StartsWith("A"))
				{
					// 角的场合
					measureValue = measureValue + "ﾟ";
				}
				else if (measureParameterName.StartsWith("Z"))
				{
					// 偏芯法兰对接的场合
					string number;
					// A plain "Z" is paired with the second section (H2 or D2); "Z3" would use H3
					// or D3.
					if (measureParameterName == "Z")
					{
						number = "2";
					}
					else
					{
						number = measureParameterName.Substring(1);
					}
					// H1 and the paired height are needed by ReplaceZValue; without them the
					// placeholder stays unchanged.
					string hParameterKey = "H" + number;
					if (!fabricateDuctExportValue.Parameters.ContainsKey("H1"))
					{
						// 第一断面高度不存在的场合
						continue;
					}

					// Round sections have no H key, so the diameter key with the same number is
					// used instead.
					if (!fabricateDuctExportValue.Parameters.ContainsKey(hParameterKey))
					{
						// H值不存在的场合用D值
						hParameterKey = "D" + number;
						if (!fabricateDuctExportValue.Parameters.ContainsKey(hParameterKey))
						{
							continue;
						}
					}

					// The numeric value is replaced by a label, or by null when no label applies.
					measureValue = this.ReplaceZValue(fabricateDuctExportValue, hParameterKey, value);
				}

				// A null label means the offset note does not apply, so the entity's group is
				// marked for deletion; an ungrouped entity keeps its unreplaced placeholder.
				if (measureValue != null)
				{
					var stringFormatBelow = stringFormat.Replace(measureParameterName, measureValue);
					if (text != null)
					{
						text.StringFormat = stringFormatBelow;
					}
					else if (measure != null)
					{
						measure.Value = stringFormatBelow;
					}
					else
					{
						angleMeasure.Value = stringFormatBelow;
					}
				}
				else
				{
					// 需要删除的图形保存到groupIds里
					var groupID = entity.GetGroupID();
					// Entities without a group are not collected, so only grouped notes can be
					// removed this way.
					if (groupID != 0)
						groupIDs.Add(groupID);
				}
			}

			// 删除需要删除的图形
			if (groupIDs.Count > 0)
			{
				// Deleted entities are also removed from the set, so the caller fits the viewport
				// only to what remains.
				DbEntities deleteEntities = new DbEntities();
				foreach (uint groupID in groupIDs)
				{
					deleteEntities.Add(entities.GetEntitiesInGroup(groupID));
				}
				entities.Remove(deleteEntities);
				foreach (DbEntity entity in deleteEntities)
				{
					entity.Delete();
				}
			}
		}

		// 设置视口名称和图形位置
		private Viewport SetViewportNameAndFit(DbEntities newEntities, uint newLayoutID, int templateNo, string systematicName, string systematicNo, FabricateDuctOpeningPlanes plane)
		{
			// 获取视口
			Viewport newViewport = this.GetViewport(newLayoutID, templateNo);
			// Finds the slot by its "TemplateN" name; renaming it below means the same slot is not
			// found again and survives DeleteUnusedViewport.
			if (newViewport == null)
			{
				return null;
			}

			// A face suffix such as " Top" is added only when a face is given, so face views of
			// one duct get distinct base names.
			string openning = "";
			if (plane != FabricateDuctOpeningPlanes.None)
			{
				openning = " " + plane;
			}

			// Example: system "A", number "3", face Top gives "<converted A>-3 Top", made unique
			// against all names used so far in this run.
			newViewport.Name = this.GetUniqueViewportName(string.Format("{0}-{1}{2}", this.ToViewportName(systematicName), systematicNo, openning));

			// 更新和复制图形对象的视口名（表框体除外）
			foreach (DbEntity entity in newEntities)
			{
				// Tagging each new entity with the viewport name ties it to this viewport only,
				// which DeleteUnusedEntitiesInPrivateViewport later relies on.
				CommonEntity commonEntity = entity as CommonEntity;
				if (commonEntity != null)
				{
					commonEntity.ViewportName = newViewport.Name;
				}
			}

			// 求防齐的图形范围
			System.Drawing.RectangleF fitRange = new System.Drawing.RectangleF();
			ValleLia.Drawing.Viewport dViewport = this.Viewports[newViewport.ID];
			// The viewport is fitted only when a fit range can be computed; otherwise it keeps the
			// template's view.
			if (this.GetFitRange(newEntities, dViewport, ref fitRange))
			{
				newViewport.Fit(fitRange, true);
			}

			return newViewport;
		}

		// 删除追加点
		private void DeleteDummyPointEntity(DbEntities newEntities)
		{
			// Point entities in copied figures only help the fit; they are removed from the set
			// and deleted.
			var deleteEntities = new DbEntities();
			foreach (DbEntity entity in newEntities)
			{
				if (entity is ValleLia.Entities.General.Point)
				{
					deleteEntities.Add(entity);
				}
			}

			if (deleteEntities.Count > 0)
			{
				newEntities.Remove(deleteEntities);
				foreach (DbEntity entity in deleteEntities)
				{
					entity.Delete();
				}
			}
		}

		// 将表格键转换为日文键
		private string ConvertKeyToJP(string org)
		{
			// Keys arrive with "**" stripped unless they start with "**["; the prefix is put back
			// so a single comparison works for both forms.
			string key;
			if (org.StartsWith("**["))
			{
				key = org;
			}
			else
			{
				key = "**" + org;
			}

			// Unknown keys are returned unchanged, e.g. "材质" becomes "材料", while "**[x]" stays as
			// it is.
			string result = org;
			if (key == "**材质")
			{
				result = "材料";
			}
			else if (key == "**规格")
			{
				result = "仕様";
			}
			else if (key == "**保温")
			{
				result = "保温";
			}
			else if (key == "**板厚")
			{
				result = "板厚";
			}
			else if (key == "**咬口")
			{
				result = "はぜ";
			}
			else if (key == "**封胶")
			{
				result = "シール";
			}
			else if (key == "**数量")
			{
				result = "数量";
			}
			else if (key == "**工法")
			{
				result = "工法";
			}
			else if (key == "**加固肋")
			{
				result = "補強リブ";
			}
			return result;
		}

		// 转换标题栏数据
		private string ConvertReservedWord(FabricateDuctExportValue fabricateDuctExportValue, string reservedWord, string templateNo, FabricateDuctOpeningPlanes plane)
		{
			// Returns the replacement for one title-block placeholder; templateNo is "" for
			// layout-level fields and CSV, or the slot number. An unrecognised placeholder comes
			// back unchanged, which CreateCSV uses to detect "no value"; a recognised one with no
			// data becomes two full-width spaces.
			string value = reservedWord;
			if (reservedWord == "**日期" + templateNo)
			{
				// Today's date is written in the "yyyy年M月d日" format.
				DateTime today = DateTime.Today;
				value = today.ToString("yyyy年M月d日");
			}
			else if (reservedWord == "**材质" + templateNo)
			{
				// 材质的场合
				if (fabricateDuctExportValue.Methods.ContainsKey("材料"))
				{
					var material = fabricateDuctExportValue.Methods["材料"];
					value = material.Value;
				}
			}
			else if (reservedWord == "**规格" + templateNo)
			{
				// 规格的场合
				if (fabricateDuctExportValue.Methods.ContainsKey("仕様"))
				{
					var material = fabricateDuctExportValue.Methods["仕様"];
					value = material.Value;
				}
			}
			else if (reservedWord == "**保温" + templateNo)
			{
				// 保温的场合
				if (fabricateDuctExportValue.Methods.ContainsKey("保温"))
				{
					var material = fabricateDuctExportValue.Methods["保温"];
					value = material.Value;
				}
			}
			else if (reservedWord == "**板厚" + templateNo)
			{
				// 板厚的场合
				var material = fabricateDuctExportValue.Methods["板厚"];
				// A zero thickness leaves the placeholder unchanged; otherwise it gets "mm", e.g.
				// 0.8 gives "0.8mm".
				var width = StringConvert.ToDouble(material.Key);

				if (!Calc.IsNearZero(width))
				{
					value = string.Format("{0}mm", width);
				}
			}
			else if (reservedWord == "**咬口" + templateNo)
			{
				// 咬口的场合
				if (fabricateDuctExportValue.Methods.ContainsKey("はぜ"))
				{
					var material = fabricateDuctExportValue.Methods["はぜ"];
					value = material.Value;
				}
			}
			else if (reservedWord == "**封胶" + templateNo)
			{
				// 封胶的场合
				if (fabricateDuctExportValue.Methods.ContainsKey("シール"))
				{
					var material = fabricateDuctExportValue.Methods["シール"];
					value = material.Value;
				}
			}
			else if (reservedWord == "**系统" + templateNo)
			{
				// 系统的场合
				value = string.Format("{0}-{1}", fabricateDuctExportValue.Systematics["系統名"], fabricateDuctExportValue.Systematics["番号"]);
			}
			else if (reservedWord == "**数量" + templateNo)
			{
				// The count stored by UnionSameViewportTableText, prefixed with "×", e.g. "×3".
				if (fabricateDuctExportValue.Properties.ContainsKey("**数量"))
				{
					value = "×" + fabricateDuctExportValue.Properties["**数量"];
				}
			}
			else if (reservedWord == "**工法" + templateNo)
			{
				// 工法的场合
				string[] kojos = new string[4];
				// Reads up to four method slots, "工法1" to "工法4"; missing slots stay null.
				for (int i = 0; i < kojos.Length; ++i)
				{
					var kojoNo = "工法" + (i + 1);
					if (fabricateDuctExportValue.Methods.ContainsKey(kojoNo))
					{
						var kojo = fabricateDuctExportValue.Methods[kojoNo];
						kojos[i] = kojo.Value;
					}
				}
				// Distinct names, ignoring empty entries and "无"; if none remain, the placeholder
				// is left unchanged.
				var shokumei = new HashSet<string>();
				for (int i = 0; i < kojos.Length; ++i)
				{
					if (!string.IsNullOrEmpty(kojos[i]) && kojos[i] != "无")
					{
						shokumei.Add(kojos[i]);
					}
				}

				// Each distinct name is preceded by the circled numbers of every slot that holds
				// it, so A in slots 1 and 3 gives "①③A".
				if (shokumei.Count > 0)
				{
					value = "";
					string[] serialNumbers = new string[] { "①", "②", "③", "④" };
					foreach (var name in shokumei)
					{
						for (int i = 0; i < kojos.Length; ++i)
						{
							if (kojos[i] == name)
							{
								value = value + serialNumbers[i];
							}
						}
						value = value + name.Replace("工法", " ");
					}
				}
			}
			else if (reservedWord == "**加固肋" + templateNo)
			{
				// 加固肋的场合
				// 记录在风管加工参数输出导入中处理过了
				var material = fabricateDuctExportValue.Methods["補強リブ"];
				value = material.Value;
			}
			else if (reservedWord == "**加固法兰" + templateNo)
			{
				// 加固法兰的场合
				if (fabricateDuctExportValue.Methods.ContainsKey("横補強") &&
					fabricateDuctExportValue.Methods.ContainsKey("縦補強"))
				{
					var yoko = fabricateDuctExportValue.Methods["横補強"];
					var yokoValue = yoko.Value;
					var tate = fabricateDuctExportValue.Methods["縦補強"];
					var tateValue = tate.Value;

					// The value list's first name is treated as the "neither" value; if both
					// directions have it, that name is shown.
					ValueList boolFewOrNo2 = Application.ValueLists["BooleanFewOrNo2"];
					if (yokoValue == boolFewOrNo2.get_NameOfIndex(0) &&
						tateValue == boolFewOrNo2.get_NameOfIndex(0))
					{
						value = yokoValue;
					}
					else
					{
						// Otherwise the directions that differ from the first name are listed,
						// e.g. both give "横・纵" and only vertical gives "纵".
						value = "";
						if (yokoValue != boolFewOrNo2.get_NameOfIndex(0))
						{
							value = value + "横";
						}
						if (tateValue != boolFewOrNo2.get_NameOfIndex(0))
						{
							string delim;
							if (value.Length > 0)
							{
								delim = "・";
							}
							else
							{
								delim = "";
							}
							value = value + delim + "纵";
						}
					}
				}
			}
			else if (reservedWord == "**构件信息" + templateNo)
			{
				// 构件信息的场合
				var buhinId = fabricateDuctExportValue.PartsInfos["部材ID"];
				// The part's display value, extended with the vane count when GV is non-zero and
				// with the face name for face views.
				value = buhinId.Value;
				if (fabricateDuctExportValue.Parameters.ContainsKey("GV"))
				{
					// GV有效的场合
					var gv = fabricateDuctExportValue.Parameters["GV"];
					if (!Calc.IsNearZero(StringConvert.ToDouble(gv)))
					{
						value = value + " " + string.Format("叶片{0}片", gv);
					}
				}

				if (plane != FabricateDuctOpeningPlanes.None)
				{
					// 表示开口面的场合
					value = value + " " + Application.ValueLists["FabricateDuctOutputOpeningFaces"].get_NameOfValue(plane.ToString());
				}
			}
			else if (reservedWord.Length > "***".Length &&
				Application.TemporaryParameters.ContainsKey("FabricateDuctChart." + reservedWord.Substring("***".Length)))
			{
				// "***name" placeholders read the temporary parameter "FabricateDuctChart.name",
				// with two full-width spaces when it is missing.
				value = Application.TemporaryParameters.GetString("FabricateDuctChart." + reservedWord.Substring("***".Length), "　　");
			}
			else
			{
				// Other placeholders are matched against PropertyKeyPattern; when its third group
				// equals the slot number, that number is removed before the Properties lookup.
				Regex rx = new Regex(FabricateDuctCommonCommand.PropertyKeyPattern);
				Match m = rx.Match(reservedWord);
				if (m.Success && m.Groups.Count == 4)
				{
					var matchReservedWord = reservedWord;
					if (!string.IsNullOrEmpty(templateNo) &&
						templateNo == m.Groups[3].Value)
					{
						matchReservedWord = reservedWord.Replace(templateNo, "");
					}
					if (fabricateDuctExportValue.Properties.ContainsKey(matchReservedWord))
					{
						value = fabricateDuctExportValue.Properties[matchReservedWord];
					}
				}
			}

			// Empty results become two full-width spaces, so a filled field never looks like an
			// unreplaced placeholder.
			if (string.IsNullOrEmpty(value))
			{
				value = "　　";
			}

			return value;
		}

		/// <summary>
		/// Scans every Text in the document but only rewrites "**" placeholders on the given
		/// layout; each rewritten text loses its placeholder, so later slots do not see it again.
		/// </summary>
		private void SetTextToTable(uint layoutID, FabricateDuctExportValue fabricateDuctExportValue, string templateNo, FabricateDuctOpeningPlanes plane)
		{
			// 在标题栏中制作数据
			foreach (Text text in this.get_Entities(typeof(Text)))
			{
				// 对象所属布局取得
				if (text.LayoutID != layoutID)
				{
					continue;
				}

				// “**”开头标题栏以外跳转
				if (!text.StringFormat.StartsWith("**") &&
					!text.StringFormat.StartsWith("***"))
				{
					continue;
				}

				// 制作开口面图形的场合
				// 只有风管图形处理
				switch (plane)
				{
				// Top views and layout-level calls fill every placeholder; other faces only fill
				// this slot's parts-info field, so a face view does not overwrite fields already
				// filled for the top view.
				case FabricateDuctOpeningPlanes.None:
					break;
				case FabricateDuctOpeningPlanes.Top:
					break;
				default:
					if (text.StringFormat != "**构件信息" + templateNo)
					{
						continue;
					}
					break;
				}

				// 刷新文字
				text.StringFormat = this.ConvertReservedWord(fabricateDuctExportValue, text.StringFormat, templateNo, plane);
			}
		}

		// 删除标题栏
		private void DeleteFormatText(uint layoutID)
		{
			// Collects empty texts and any remaining "**" placeholders on the layout, i.e. fields
			// never filled because their slot went unused.
			List<Entity> entities = new List<Entity>();

			foreach (Text text in this.get_Entities(typeof(Text)))
			{
				// 对象所属布局取得
				if (text.LayoutID != layoutID)
				{
					continue;
				}

				// 保存format文本
				if (string.IsNullOrEmpty(text.StringFormat) ||
					text.StringFormat.StartsWith("**") ||
					text.StringFormat.StartsWith("***"))
				{
					entities.Add(text);
				}
			}

			// 删除format文本
			foreach (Entity text in entities)
				text.Delete();
		}

		// 删除未使用的视口
		private void DeleteUnusedViewport(uint layoutID)
		{
			// Viewports still named "Template…" were never renamed by SetViewportNameAndFit, so
			// they hold no figure.
			List<DbEntity> entities = new List<DbEntity>();

			foreach (Viewport viewport in this.get_Entities(typeof(Viewport)))
			{
				// 对象所属布局取得
				if (viewport.LayoutID != layoutID)
				{
					continue;
				}

				// 未使用的保存视口
				if (viewport.Name.StartsWith("Template"))
				{
					entities.Add(viewport);
				}
			}

			foreach (DbEntity entity in entities)
			{
				entity.Delete();
			}
		}

		/// <summary>
		/// Mirrors opening positions for a view from the opposite side: Bottom and Back flip Y to
		/// wh−Y, Left flips X to l−X. Example: wh=500, Y=120 gives 380. The dictionaries are the
		/// export value's own, so the flipped values stay there.
		/// </summary>
		private void ExchangeTrigonometryToPermeationMethod(
			double wh,
			double l,
			FabricateDuctOpeningPlanes plane,
			List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			foreach (var opening in openingsOnPlane)
			{
				switch (plane)
				{
				case FabricateDuctOpeningPlanes.Bottom:
				case FabricateDuctOpeningPlanes.Back:
					{
						var beforeY = opening["Y"];
						var afterY = new KeyValuePair<string, string>(
							(wh - StringConvert.ToDouble(beforeY.Key)).ToString(), beforeY.Value);
						opening["Y"] = afterY;
					}
					break;
				case FabricateDuctOpeningPlanes.Left:
					{
						var beforeX = opening["X"];
						var afterX = new KeyValuePair<string, string>(
							(l - StringConvert.ToDouble(beforeX.Key)).ToString(), beforeX.Value);
						opening["X"] = afterX;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Base overload; the shorter overloads fall back to pattern 0, then width 1, then color
		/// 250.
		/// </summary>
		private Line CreateLineEntity(
			uint layerID,
			short penColor,
			short penWidth,
			short penPattern,
			Math.Point startPoint,
			Math.Point endPoint)
		{
			var entity = (Line)this.CreateEntity(typeof(Line));
			entity.LayerID = layerID;
			entity.PenColor = penColor;
			entity.PenWidth = penWidth;
			entity.PenPattern = penPattern;
			entity.StartPoint = startPoint;
			entity.EndPoint = endPoint;

			return entity;
		}

		private Line CreateLineEntity(
			uint layerID,
			short penColor,
			short penWidth,
			Math.Point startPoint,
			Math.Point endPoint)
		{
			return this.CreateLineEntity(layerID, penColor, penWidth, 0, startPoint, endPoint);
		}

		private Line CreateLineEntity(
			uint layerID,
			short penColor,
			Math.Point startPoint,
			Math.Point endPoint)
		{
			return this.CreateLineEntity(layerID, penColor, 1, startPoint, endPoint);
		}

		private Line CreateLineEntity(
			uint layerID,
			Math.Point startPoint,
			Math.Point endPoint)
		{
			return this.CreateLineEntity(layerID, 250, startPoint, endPoint);
		}

		/// <summary>
		/// Polylines are always created closed, so four points make a full rectangle.
		/// </summary>
		private Polyline CreatePolylineEntity(
			uint layerID,
			short penColor,
			short penWidth,
			PointArray points,
			PaintFlags paint)
		{
			var entity = (Polyline)this.CreateEntity(typeof(Polyline));
			entity.LayerID = layerID;
			entity.PenColor = penColor;
			entity.PenWidth = penWidth;
			entity.Paint = paint;
			entity.Closed = true;
			entity.Add(points);
			return entity;
		}

		/// <summary>
		/// Texts are sized in model units (paper scaling off), with a fixed font, color 7 and width
		/// ratio 0.8; only size, angle, alignment, content and position vary.
		/// </summary>
		private Text CreateTextEntity(
			uint layerID,
			double size,
			double angle,
			ValleLia.Drawing.Text.Alignment alignment,
			string stringFormat,
			ValleLia.Math.Point basePoint)
		{
			var entity = (Text)this.CreateEntity(typeof(Text));
			entity.LayerID = layerID;
			entity.PenColor = 7;
			entity.Vector = ValleLia.Math.Point.XVector;
			entity.Normal = ValleLia.Math.Point.ZVector;
			entity.FontName = "宋体";
			entity.StandardScale = 1.0;
			entity.ScaleModePaper = false;
			entity.Size = size;
			entity.Angle = angle;
			entity.Placement = ValleLia.Drawing.Text.Alignment.Left;
			entity.BaseAlignment = alignment;
			entity.FontRatio = 0.8;
			entity.TextType = Primitives.Text.DrawingType.Text;
			entity.StringFormat = stringFormat;
			entity.BasePoint = basePoint;

			return entity;
		}

		/// <summary>
		/// The drag points are the measured ends, and the center line sets where the dimension line
		/// lies. The text is fixed manually to the given value.
		/// </summary>
		private ValleLia.Entities.General.Measure CreateMeasureEntity(
			uint layerID,
			Math.Point dragStartPoint,
			Math.Point dragEndPoint,
			Math.Point centerLineStartPoint,
			Math.Point centerLineEndPoint,
			ValleLia.Drawing.Text.Alignment alignment,
			string value)
		{
			var vector = (centerLineEndPoint - centerLineStartPoint).UnitVector();
			var line = new Math.Line(centerLineStartPoint, centerLineEndPoint);

			var entity = this.CreateEntity(typeof(ValleLia.Entities.General.Measure)) as ValleLia.Entities.General.Measure;
			entity.LayerID = layerID;
			entity.PenColor = 7;
			entity.PenWidth = 1;
			entity.FontName = "宋体";
			entity.StandardScale = 1.0;
			entity.ScaleModePaper = false;
			entity.FontSize = 150.0;
			entity.FontRatio = 0.8;
			entity.Vector = vector;
			entity.Normal = ValleLia.Math.Point.ZVector;
			// The midpoint of the drag points is projected onto the center line; e.g. drag points
			// (−40,0) and (−40,500) with the line x=−250 give the center (−250,250).
			var center = (dragStartPoint + dragEndPoint) * 0.5;
			entity.Center = center;
			var projectPos = line.Project(entity.Center);
			entity.Center = projectPos;
			entity.Gap = 40.0;
			entity.Offset = 0.0;
			entity.ArrowTypeS = ValleLia.Drawing.EdgeMark.Type.FillTriangle;
			entity.ArrowTypeE = ValleLia.Drawing.EdgeMark.Type.FillTriangle;
			entity.ArrowW = 32.0f;
			entity.ArrowL = 60.0f;
			entity.ArrowD = 16.0f;
			entity.DragPoint0 = dragStartPoint;
			entity.DragPoint1 = dragEndPoint;
			entity.TextAlignment = alignment;
			entity.Manualed = true;
			entity.Value = value;
			entity.Background = true;
			return entity;
		}

		/// <summary>
		/// The arrow head is at the start point and the end point has no mark, so callers pass the
		/// pointed-at spot as the start.
		/// </summary>
		private LineArrowed CreateArrowEntity(
			uint layerID,
			Math.Point startPoint,
			Math.Point endPoint)
		{
			var entity = (LineArrowed)this.CreateEntity(typeof(LineArrowed));
			entity.LayerID = layerID;
			entity.PenColor = 7;
			entity.PenWidth = 1;
			entity.StartPoint = startPoint;
			entity.EndPoint = endPoint;
			entity.ArrowTypeE = ValleLia.Drawing.EdgeMark.Type.None;
			entity.ArrowTypeS = ValleLia.Drawing.EdgeMark.Type.Arrow;
			entity.ArrowD = 1.5f;
			entity.ArrowL = 3;
			entity.ArrowW = 2;

			return entity;
		}

		// 制图 风管直管
		private DbEntities CreateStraightDuct(uint layerID, FabricateDuctChartLoad.FabricateDuctCreateEntityArg arg)
		{
			DbEntities newEntities = new DbEntities();

			// Example: L=1000, WH=400 gives end lines from (0,−25) to (0,425) and from (1000,−25)
			// to (1000,425).
			var offset = new Point(0, arg.WH + DuctFlangeOffset);
			var line1 = this.CreateLineEntity(
				layerID,
				PenColorDuct,
				PenWidthDuct,
				new Point(0, -DuctFlangeOffset),
				offset);
			newEntities.Add(line1);

			var points = new PointArray();
			points.Add(new Point(arg.L, 0));
			points.Add(new Point(0, 0));
			points.Add(new Point(0, arg.WH));
			points.Add(new Point(arg.L, arg.WH));
			var polyline2 = this.CreatePolylineEntity(
				layerID,
				PenColorDuct,
				PenWidthDuct,
				points,
				PaintFlags.None);
			newEntities.Add(polyline2);

			// Thin flange lines at x=25 and x=L−25, e.g. 975 for L=1000.
			var point10 = new Point(DuctFlangeOffset, arg.WH);
			var point11 = new Point(DuctFlangeOffset, 0);
			var line2 = this.CreateLineEntity(
				layerID,
				PenColorDuct,
				PenWidthDuctFlange,
				point11,
				point10);
			newEntities.Add(line2);

			var point16 = new Point(arg.L - DuctFlangeOffset, arg.WH);
			var point17 = new Point(arg.L - DuctFlangeOffset, 0);
			var line3 = this.CreateLineEntity(
				layerID,
				PenColorDuct,
				PenWidthDuctFlange,
				point17,
				point16);
			newEntities.Add(line3);

			var offset13 = new Point(arg.L, arg.WH + DuctFlangeOffset);
			var line5 = this.CreateLineEntity(
				layerID,
				PenColorDuct,
				PenWidthDuct,
				new Point(arg.L, -DuctFlangeOffset),
				offset13);
			newEntities.Add(line5);

			// Grouped so the outline and flange lines move as one.
			base.Grouping(newEntities);
			return newEntities;
		}

		// 制图 风管腔箱
		private DbEntities CreateBoxChamber(uint layerID, FabricateDuctChartLoad.FabricateDuctCreateEntityArg arg)
		{
			// A box or chamber is drawn as a plain L×WH rectangle without flanges and is not
			// grouped.
			DbEntities newEntities = new DbEntities();
			var points = new PointArray();
			points.Add(new Point(arg.L, 0));
			points.Add(new Point(0, 0));
			points.Add(new Point(0, arg.WH));
			points.Add(new Point(arg.L, arg.WH));
			newEntities.Add(
				this.CreatePolylineEntity(
					layerID,
					PenColorBoxChamber,
					PenWidthBoxChamber,
					points,
					PaintFlags.None));
			return newEntities;
		}

		// 制图 风管直交
		private DbEntities CreateConnectingDuct(uint layerID, FabricateDuctChartLoad.FabricateDuctCreateConnectingDuctEntityArg arg)
		{
			// L2BA is the length not covered by L2 along the view's depth axis: WH−L2 for top and
			// bottom views, L−L2 for the others.
			DbEntities newEntities = new DbEntities();
			double L2BA;
			switch (arg.Plane)
			{
			case FabricateDuctOpeningPlanes.Top:
			case FabricateDuctOpeningPlanes.Bottom:
				L2BA = arg.WH - arg.L2;
				break;
			default:
				L2BA = arg.L - arg.L2;
				break;
			}

			// This setting defaults to true; when false, the permeation method draws the bottom
			// view with the top shape and the left view with the right shape.
			bool useTrigonometry = Application.Parameters.GetBoolean("Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry", true);

			// 透视法的场合，底面按顶面、左面按右面的形状制图
			FabricateDuctOpeningPlanes shapePlane = arg.Plane;
			if (!useTrigonometry)
			{
				if (shapePlane == FabricateDuctOpeningPlanes.Bottom)
				{
					shapePlane = FabricateDuctOpeningPlanes.Top;
				}
				else if (shapePlane == FabricateDuctOpeningPlanes.Left)
				{
					shapePlane = FabricateDuctOpeningPlanes.Right;
				}
			}

			// The Front face has no case, so a front view of this part gets no outline.
			switch (shapePlane)
			{
			case FabricateDuctOpeningPlanes.Top:
				{
					// 从上往下看
					Math.Point lineStartPoint = new Math.Point(arg.O2, 0);
					// Top trace with O2=50, W1=300, O1=100, L2=200, WH=600 (so L2BA=400): outline
					// (50,0),(50,25),(0,400),(0,600),(450,600),(450,400),(350,25),(350,0).
					Math.Point lineStartPoint1 = new Math.Point(arg.O2, DuctFlangeOffset);
					Math.Point lineEndPoint = new Math.Point(0, L2BA);
					Math.Point lineEndPoint1 = new Math.Point(0, arg.L2 + L2BA);
					Math.Point middleEndPoint1 = new Math.Point(arg.W1 + arg.O2 + arg.O1, arg.L2 + L2BA);
					Math.Point middleEndPoint = new Math.Point(arg.W1 + arg.O2 + arg.O1, L2BA);
					Math.Point middleStartPoint = new Math.Point(arg.W1 + arg.O2, DuctFlangeOffset);
					Math.Point middleStartPoint1 = new Math.Point(arg.W1 + arg.O2, 0);
					var points = new PointArray();
					points.Add(lineStartPoint);
					points.Add(lineStartPoint1);
					points.Add(lineEndPoint);
					points.Add(lineEndPoint1);
					points.Add(middleEndPoint1);
					points.Add(middleEndPoint);
					points.Add(middleStartPoint);
					points.Add(middleStartPoint1);
					newEntities.Add(
						this.CreatePolylineEntity(
							layerID,
							PenColorConnectingDuct,
							PenWidthConnectingDuct,
							points,
							PaintFlags.None));

					// The dashed ridge line runs across at L2BA, e.g. from (0,400) to (450,400) in
					// the trace above.
					var ridgeLineEntity = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuctFlange,
						PenPatternConnectingDuctRidgeLine,
						lineEndPoint,
						middleEndPoint);
					newEntities.Add(ridgeLineEntity);

					// The thin flange line joins the two points lifted by the flange offset at the
					// narrow end.
					var lineEntity = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuctFlange,
						lineStartPoint1,
						middleStartPoint);
					newEntities.Add(lineEntity);

					// The end line sticks out 25 on each side of the narrow end, e.g. from (25,0)
					// to (375,0) in the trace above.
					Math.Point toOffsetLine = new Math.Point(DuctFlangeOffset, 0, 0);
					Math.Point lineStartPoint2 = middleStartPoint1 + toOffsetLine;
					Math.Point toOffsetPos = new Math.Point(-DuctFlangeOffset, 0, 0);
					Math.Point lineEndPoint2 = lineStartPoint + toOffsetPos;
					var line = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuct,
						lineEndPoint2,
						lineStartPoint2);
					newEntities.Add(line);
				}
				break;
			case FabricateDuctOpeningPlanes.Bottom:
				{
					// 从下往上看
					Math.Point lineStartPoint = new Math.Point(0, 0);
					Math.Point lineEndPoint = new Math.Point(0, arg.L2);
					Math.Point middleLeftPoint = new Math.Point(arg.O2, arg.L2 + L2BA - DuctFlangeOffset);
					Math.Point middleLeftPoint2 = new Math.Point(arg.O2, arg.L2 + L2BA);
					Math.Point middleRightPoint2 = new Math.Point(arg.W1 + arg.O2, arg.L2 + L2BA);
					Math.Point middleRightPoint = new Math.Point(arg.W1 + arg.O2, arg.L2 + L2BA - DuctFlangeOffset);
					Math.Point middleEndPoint = new Math.Point(arg.W1 + arg.O2 + arg.O1, arg.L2);
					Math.Point lineEndPoint2 = new Math.Point(arg.W1 + arg.O2 + arg.O1, 0);
					var points = new PointArray();
					points.Add(lineStartPoint);
					points.Add(lineEndPoint);
					points.Add(middleLeftPoint);
					points.Add(middleLeftPoint2);
					points.Add(middleRightPoint2);
					points.Add(middleRightPoint);
					points.Add(middleEndPoint);
					points.Add(lineEndPoint2);
					newEntities.Add(
						this.CreatePolylineEntity(
							layerID,
							PenColorConnectingDuct,
							PenWidthConnectingDuct,
							points,
							PaintFlags.None));

					var ridgeLineEntity = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuctFlange,
						PenPatternConnectingDuctRidgeLine,
						lineEndPoint,
						middleEndPoint);
					newEntities.Add(ridgeLineEntity);

					var lineEntity = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuctFlange,
						middleLeftPoint,
						middleRightPoint);
					newEntities.Add(lineEntity);

					Math.Point toOffsetLine = new Math.Point(DuctFlangeOffset, 0, 0);
					Math.Point lineStartPoint2 = lineEndPoint2 + toOffsetLine;
					Math.Point toOffsetPos = new Math.Point(-DuctFlangeOffset, 0, 0);
					Math.Point lineEndPoint3 = lineStartPoint + toOffsetPos;
					var line = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuct,
						lineEndPoint3,
						lineStartPoint2);
					newEntities.Add(line);
				}
				break;
			case FabricateDuctOpeningPlanes.Left:
				{
					// 从左往右看
					Math.Point lineStartPoint = new Math.Point(0, 0);
					// The left view runs along x; the far section is shifted down by Z and has
					// height H1, while the near section has height H2.
					Math.Point lineStartPoint1 = new Math.Point(arg.L2, 0);
					Math.Point lineEndPoint = new Math.Point(arg.L2 + L2BA - DuctFlangeOffset, -arg.Z);
					Math.Point lineEndPoint1 = new Math.Point(arg.L2 + L2BA, -arg.Z);
					Math.Point middleEndPoint1 = new Math.Point(arg.L2 + L2BA, arg.H1 - arg.Z);
					Math.Point middleEndPoint = new Math.Point(arg.L2 + L2BA - DuctFlangeOffset, arg.H1 - arg.Z);
					Math.Point middleStartPoint = new Math.Point(arg.L2, arg.H2);
					Math.Point middleStartPoint1 = new Math.Point(0, arg.H2);
					var points = new PointArray();
					points.Add(lineStartPoint);
					points.Add(lineStartPoint1);
					points.Add(lineEndPoint);
					points.Add(lineEndPoint1);
					points.Add(middleEndPoint1);
					points.Add(middleEndPoint);
					points.Add(middleStartPoint);
					points.Add(middleStartPoint1);
					newEntities.Add(
						this.CreatePolylineEntity(
							layerID,
							PenColorConnectingDuct,
							PenWidthConnectingDuct,
							points,
							PaintFlags.None));

					var ridgeLineEntity = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuctFlange,
						PenPatternConnectingDuctRidgeLine,
						lineStartPoint1,
						middleStartPoint);
					newEntities.Add(ridgeLineEntity);

					var lineEntity = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuctFlange,
						lineEndPoint,
						middleEndPoint);
					newEntities.Add(lineEntity);

					Math.Point toOffsetLine = new Math.Point(0, DuctFlangeOffset, 0);
					Math.Point lineStartPoint2 = middleEndPoint1 + toOffsetLine;
					Math.Point toOffsetPos = new Math.Point(0, -DuctFlangeOffset, 0);
					Math.Point lineEndPoint2 = lineEndPoint1 + toOffsetPos;
					var line = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuct,
						lineEndPoint2,
						lineStartPoint2);
					newEntities.Add(line);
				}
				break;
			case FabricateDuctOpeningPlanes.Right:
				{
					// 从右往左看
					Math.Point lineStartPoint = new Math.Point(0, 0);
					// The right view mirrors that layout: the H1 section is at x=0 and the H2
					// section, raised by Z, is at the far end.
					Math.Point lineStartPoint1 = new Math.Point(DuctFlangeOffset, 0);
					Math.Point lineEndPoint = new Math.Point(L2BA, arg.Z);
					Math.Point lineEndPoint1 = new Math.Point(arg.L2 + L2BA, arg.Z);
					Math.Point middleEndPoint1 = new Math.Point(arg.L2 + L2BA, arg.H2 + arg.Z);
					Math.Point middleEndPoint = new Math.Point(L2BA, arg.H2 + arg.Z);
					Math.Point middleStartPoint = new Math.Point(DuctFlangeOffset, arg.H1);
					Math.Point middleStartPoint1 = new Math.Point(0, arg.H1);
					var points = new PointArray();
					points.Add(lineStartPoint);
					points.Add(lineStartPoint1);
					points.Add(lineEndPoint);
					points.Add(lineEndPoint1);
					points.Add(middleEndPoint1);
					points.Add(middleEndPoint);
					points.Add(middleStartPoint);
					points.Add(middleStartPoint1);
					newEntities.Add(
						this.CreatePolylineEntity(
							layerID,
							PenColorConnectingDuct,
							PenWidthConnectingDuct,
							points,
							PaintFlags.None));

					var ridgeLineEntity = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuctFlange,
						PenPatternConnectingDuctRidgeLine,
						lineEndPoint,
						middleEndPoint);
					newEntities.Add(ridgeLineEntity);

					var lineEntity = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuctFlange,
						lineStartPoint1,
						middleStartPoint);
					newEntities.Add(lineEntity);

					Math.Point toOffsetLine = new Math.Point(0, DuctFlangeOffset, 0);
					Math.Point lineStartPoint2 = middleStartPoint1 + toOffsetLine;
					Math.Point toOffsetPos = new Math.Point(0, -DuctFlangeOffset, 0);
					Math.Point lineEndPoint2 = lineStartPoint + toOffsetPos;
					var line = this.CreateLineEntity(
						layerID,
						PenColorConnectingDuct,
						PenWidthConnectingDuct,
						lineEndPoint2,
						lineStartPoint2);
					newEntities.Add(line);
				}
				break;
			case FabricateDuctOpeningPlanes.Back:
				{
					// 从里往前看
					var points = new PointArray();
					// Seen from the back, only the W2×H2 end section is drawn, as a rectangle.
					Math.Point middleStartPoint1 = new Math.Point(0, 0);
					points.Add(middleStartPoint1);
					Math.Point middleEndPoint1 = new Math.Point(arg.W2, 0);
					points.Add(middleEndPoint1);
					Math.Point middleEndPoint = new Math.Point(arg.W2, arg.H2);
					points.Add(middleEndPoint);
					Math.Point middleStartPoint = new Math.Point(0, arg.H2);
					points.Add(middleStartPoint);
					newEntities.Add(
						this.CreatePolylineEntity(
							layerID,
							PenColorConnectingDuct,
							PenWidthConnectingDuct,
							points,
							PaintFlags.None));
				}
				break;
			}

			return newEntities;
		}

		// 制图 连接端口No. 指定字符大小
		private DbEntities CreateConnectingPortNumber(
			uint layerID,
			double posLeftX,
			FabricateDuctCreateEntityArg arg)
		{
			// Port number ① is placed at posLeftX and ② at L+100, both 100 below the duct.
			DbEntities newEntities = new DbEntities();

			// 写①
			Math.Point basePoint1 = new Math.Point(posLeftX, -100, 0);
			Text portText1 = this.CreateTextEntity(
				layerID,
				PortNumberFontSize,
				0.0,
				ValleLia.Drawing.Text.Alignment.Center,
				"①",
				basePoint1);
			newEntities.Add(portText1);

			// 写②
			Math.Point basePoint2 = new Math.Point(arg.L + 100, -100, 0);
			Text portText2 = this.CreateTextEntity(
				layerID,
				PortNumberFontSize,
				0.0,
				ValleLia.Drawing.Text.Alignment.Center,
				"②",
				basePoint2);
			newEntities.Add(portText2);

			return newEntities;
		}

		// 制图 开口
		private DbEntities CreateOpening(
			uint layerID,
			short penPattern,
			Dictionary<string, KeyValuePair<string, string>> opening)
		{
			// Returns an empty set unless the shape, X, Y and either the rectangular keys (W, H,
			// both extensions) or the round keys (D and its extension) are present.
			DbEntities newEntities = new DbEntities();

			if (!opening.ContainsKey("開口の形状"))
			{
				// 未输出开口形状的场合
				return newEntities;
			}
			if (!opening.ContainsKey("X"))
			{
				// X成分未输出的场合
				return newEntities;
			}
			if (!opening.ContainsKey("Y"))
			{
				// Y成分未输出的场合
				return newEntities;
			}

			if (opening.ContainsKey("W") &&
				opening.ContainsKey("H") &&
				opening.ContainsKey("開口の拡張W") &&
				opening.ContainsKey("開口の拡張H") ||
				opening.ContainsKey("D") &&
				opening.ContainsKey("開口の拡張D"))
			{
				// 角开口的场合和圆开口的场合
			}
			else
			{
				// 未输出开口扩张部尺寸的场合
				return newEntities;
			}

			var rectangleCode = opening["開口の形状"];
			// Shape key "1" draws a rectangle; any other key draws a circle.
			bool isRectangle = rectangleCode.Key == "1";
			var posX = opening["X"];
			var posXValue = StringConvert.ToDouble(posX.Key);
			var posY = opening["Y"];
			var posYValue = StringConvert.ToDouble(posY.Key);

			if (isRectangle)
			{
				var extendingWidth = opening["開口の拡張W"];
				var extendingWidthValue = StringConvert.ToDouble(extendingWidth.Key);
				var extendingHeight = opening["開口の拡張H"];
				var extendingHeightValue = StringConvert.ToDouble(extendingHeight.Key);

				var entity = (Rectangle)this.CreateEntity(typeof(Rectangle));
				entity.LayerID = layerID;
				entity.PenColor = PenColorOpening;
				entity.PenWidth = PenWidthDuctOpening;
				entity.PenPattern = penPattern;
				entity.Normal = Math.Point.ZVector;
				entity.Vector = Math.Point.XVector;
				var basePoint = new Math.Point(
					posXValue,
					posYValue,
					0);
				entity.BasePoint = basePoint;
				var extendingWithWidth = opening["W"];
				// Outer size includes the extension on both sides, e.g. W=300 with an extension of
				// 20 gives 340.
				entity.Width =  StringConvert.ToDouble(extendingWithWidth.Key) + extendingWidthValue * 2.0;
				var extendingWithHeight = opening["H"];
				entity.Height = StringConvert.ToDouble(extendingWithHeight.Key) + extendingHeightValue * 2.0;

				newEntities.Add(entity);
			}
			else
			{
				var extendingWidth = opening["開口の拡張D"];
				var extendingWidthValue = StringConvert.ToDouble(extendingWidth.Key);
				var entity = (Circle)this.CreateEntity(typeof(Circle));
				entity.LayerID = layerID;
				entity.PenColor = PenColorOpening;
				entity.PenWidth = PenWidthDuctOpening;
				entity.PenPattern = penPattern;
				entity.Normal = Math.Point.ZVector;
				entity.Vector = Math.Point.XVector;
				var basePoint = new Math.Point(
					posXValue,
					posYValue,
					0);
				entity.BasePoint = basePoint;
				var extendingD = opening["D"];
				// Radius is half the diameter plus the extension, e.g. D=200 with an extension of
				// 10 gives 110.
				entity.Radius = StringConvert.ToDouble(extendingD.Key) * 0.5 + extendingWidthValue;

				newEntities.Add(entity);
			}

			return newEntities;
		}

		// 制图 开口指示
		private DbEntities CreateOpeningIndicator(
			uint layerID,
			FabricateDuctCreateEntityArg arg)
		{
			// Draws a numbered arrow for every opening on a side face around the top view;
			// top-face openings are only counted, to push the back-side arrows past their
			// dimension rows.
			DbEntities newEntities = new DbEntities();

			Dictionary<string, List<Tuple<string, double, double>>> openings = new Dictionary<string, List<Tuple<string, double, double>>>();
			// Openings without a face, number or X are skipped; the rest are grouped by face name.
			int topFaceOpeningCount = 0;
			ValueList openingFaces = Application.ValueLists["FabricateDuctOutputOpeningFaces"];
			foreach (var opening in arg.ExportValue.Openings)
			{
				if (!opening.ContainsKey("開口面"))
				{
					continue;
				}

				if (!opening.ContainsKey("開口番号"))
				{
					continue;
				}

				if (!opening.ContainsKey("X"))
				{
					continue;
				}
				var plane = opening["開口面"].Value;
				var openingNo = opening["開口番号"].Key;
				var planeCode = openingFaces.get_ValueOfName(plane);
				var posX = StringConvert.ToDouble(opening["X"].Key);
				var posY = StringConvert.ToDouble(opening["Y"].Key);

				if (planeCode == FabricateDuctOpeningPlanes.Top.ToString())
				{
					++topFaceOpeningCount;
				}
				else
				{
					if (!openings.ContainsKey(plane))
					{
						openings[plane] = new List<Tuple<string, double, double>>();
					}

					openings[plane].Add(Tuple.Create(openingNo, posX, posY));
				}
			}

			// With top openings the front arrows start further out (500 instead of 250) to clear
			// the extra dimension row.
			double dragStartLength;
			if (topFaceOpeningCount > 0)
			{
				dragStartLength = 150 + 350;
			}
			else
			{
				dragStartLength = 250;
			}

			double arrowStartPos = dragStartLength + 40;
			// Example: two top openings give arrowEndPos=540, so a back arrow runs from y=WH to
			// WH+690.
			double arrowEndPos = topFaceOpeningCount * 250 + 40;

			//                       posY
			//   Front                  ↑
			//              z↑               x→
			//  Left       +→y    Top          Right
			//               x→
			//  Bottom         Back

			foreach (var planeKey in openings.Keys)
			{
				foreach (var opening in openings[planeKey])
				{
					var planeCode = openingFaces.get_ValueOfName(planeKey);
					double dragStartX, dragStartY, dragEndX, dragEndY, textPosX, textPosY;

					// Front openings point down from the bottom edge at the opening's X, with the
					// label 70 below the arrow end.
					if (planeCode == FabricateDuctOpeningPlanes.Front.ToString())
					{
						dragStartX = opening.Item2;
						dragStartY = 0;
						dragEndX = opening.Item2;
						dragEndY = 0 - arrowStartPos;
						textPosX = opening.Item2;
						textPosY = dragEndY - OpeningIndicatorTextPosFromArrow;
					}
					else if (planeCode == FabricateDuctOpeningPlanes.Back.ToString())
					{
						dragStartX = opening.Item2;
						dragStartY = arg.WH;
						dragEndX = opening.Item2;
						dragEndY = dragStartY + 150 + arrowEndPos;
						textPosX = opening.Item2;
						textPosY = dragEndY + OpeningIndicatorTextPosFromArrow;
					}
					else if (planeCode == FabricateDuctOpeningPlanes.Left.ToString())
					{
						// Left openings sit on the left edge at WH−X, so the position reads from
						// the far side, with the arrow reaching x=−400.
						dragStartX = 0;
						dragStartY = arg.WH - opening.Item2;
						dragEndX = -(150 + 250);
						dragEndY = arg.WH - opening.Item2;
						textPosX = dragEndX - OpeningIndicatorTextPosFromArrow;
						textPosY = arg.WH - opening.Item2;
					}
					else if (planeCode == FabricateDuctOpeningPlanes.Right.ToString())
					{
						// Right openings sit on the right edge at y=X, with the arrow reaching
						// L+400.
						dragStartX = arg.L;
						dragStartY = opening.Item2;
						dragEndX = dragStartX + 250 + 150;
						dragEndY = opening.Item2;
						textPosX = dragEndX + OpeningIndicatorTextPosFromArrow;
						textPosY = opening.Item2;
					}
					else
					{
						// Face codes other than these four, including Bottom, get no indicator.
						continue;
					}

					var arrowEndPoint = new Math.Point(dragEndX, dragEndY, 0);
					var arrowStartPoint = new Math.Point(dragStartX, dragStartY, 0);
					var arrow = this.CreateArrowEntity(layerID, arrowStartPoint, arrowEndPoint);
					var textPosition = new Math.Point(textPosX, textPosY, 0);
					var text = this.CreateTextEntity(
						layerID,
						OpeningIndicatorFontSize,
						0.0,
						ValleLia.Drawing.Text.Alignment.Center,
						"[" + opening.Item1 + "]",
						textPosition);
					newEntities.Add(arrow);
					newEntities.Add(text);
				}
			}

			return newEntities;
		}

		// 制图 尺寸 H W
		private DbEntities CreateMeasureHW(
			uint layerID,
			FabricateDuctChartLoad.FabricateDuctCreateEntityArg arg,
			List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// Adds the vertical dimension on the left at x=−250 across 0..WH, the "×H" height text
			// for the top view, and the opening height dimensions.
			DbEntities newEntities = new DbEntities();

			// For a top view WH is W anyway; other views show WH, which is H for the base
			// argument.
			string widthValue;
			if (arg.Plane == FabricateDuctOpeningPlanes.Top)
			{
				widthValue = arg.W.ToString();
			}
			else
			{
				widthValue = arg.WH.ToString();
			}

			var widthDragStartPoint = new Math.Point(-40, 0, 0);
			var widthDragEndPoint = new Math.Point(-40, arg.WH, 0);
			var widthCenterLineStartPoint = new Math.Point(-250, 0, 0);
			var widthCenterLineEndPoint = new Math.Point(-250, arg.WH, 0);
			ValleLia.Entities.General.Measure widthMeasure = this.CreateMeasureEntity(
				layerID,
				widthDragStartPoint,
				widthDragEndPoint,
				widthCenterLineStartPoint,
				widthCenterLineEndPoint,
				ValleLia.Drawing.Text.Alignment.Bottom,
				widthValue);
			newEntities.Add(widthMeasure);

			// 顶面的场合，用文字表示高度
			if (arg.Plane == FabricateDuctOpeningPlanes.Top)
			{
				// The height is written as rotated text in the middle of the left dimension, since
				// it is not visible in the top view.
				var heightTextPosition = new Math.Point(-250, arg.WH * 0.5, 0);
				var heightValue = arg.H;
				var heightText = this.CreateTextEntity(
					layerID,
					MeasureValueFontSize,
					90.0,
					ValleLia.Drawing.Text.Alignment.Top,
					"×" + heightValue,
					heightTextPosition);
				newEntities.Add(heightText);
			}

			// 开口尺寸制图
			newEntities.Add(this.CreateOpeningMeasureHW(layerID, arg, openingsOnPlane));

			return newEntities;
		}

		// 制图 尺寸 直交 L2 上 W
		private DbEntities CreateMeasureConnectingDuctHW(uint layerID,
			FabricateDuctChartLoad.FabricateDuctCreateConnectingDuctEntityArg arg,
			List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// Top view: a total dimension at x=−500 plus two partial ones at x=−250 split at
			// WH−L2. Other views: one total WH dimension.
			DbEntities newEntities = new DbEntities();

			if (arg.Plane == FabricateDuctOpeningPlanes.Top)
			{
				// Example: WH=600, L2=200 gives a lower part of 400 and an upper part of 200,
				// which add up to the 600 total.
				double widthValue1 = arg.WH - arg.L2;
				double widthValue2 = arg.WH;

				// print total measuring value (W)
				var widthDragStartPoint1 = new Math.Point(-40, 0, 0);
				var widthDragEndPoint1 = new Math.Point(-40, arg.WH, 0);
				var widthCenterLineStartPoint1 = new Math.Point(-500, 0, 0);
				var widthCenterLineEndPoint1 = new Math.Point(-500, arg.WH, 0);
				var widthMeasure1 = this.CreateMeasureEntity(
					layerID,
					widthDragStartPoint1,
					widthDragEndPoint1,
					widthCenterLineStartPoint1,
					widthCenterLineEndPoint1,
					ValleLia.Drawing.Text.Alignment.Bottom,
					widthValue2.ToString());

				// print 上端平行部分长度 (L)
				var widthDragStartPoint2 = new Math.Point(arg.O2 - 40, 0, 0);
				// The lower part starts at the O2 side, so it measures from the narrow end's
				// corner.
				var widthDragEndPoint2 = new Math.Point(-40, widthValue1, 0);
				var widthCenterLineStartPoint2 = new Math.Point(-250, 0, 0);
				var widthCenterLineEndPoint2 = new Math.Point(-250, widthValue1, 0);
				var widthMeasure2 = this.CreateMeasureEntity(
					layerID,
					widthDragStartPoint2,
					widthDragEndPoint2,
					widthCenterLineStartPoint2,
					widthCenterLineEndPoint2,
					ValleLia.Drawing.Text.Alignment.Bottom,
					widthValue1.ToString());

				var widthDragStartPoint3 = new Math.Point(-40, widthValue1, 0);
				var widthDragEndPoint3 = new Math.Point(-40, arg.WH, 0);
				var widthCenterLineStartPoint3 = new Math.Point(-250, widthValue1, 0);
				var widthCenterLineEndPoint3 = new Math.Point(-250, arg.WH, 0);
				var widthMeasure3 = this.CreateMeasureEntity(
					layerID,
					widthDragStartPoint3,
					widthDragEndPoint3,
					widthCenterLineStartPoint3,
					widthCenterLineEndPoint3,
					ValleLia.Drawing.Text.Alignment.Bottom,
					arg.L2.ToString());
				newEntities.Add(widthMeasure1);
				newEntities.Add(widthMeasure2);
				newEntities.Add(widthMeasure3);
			}
			else
			{
				// print total measuring value (W)
				var heightDragStartPoint = new Math.Point(-40, 0, 0);
				// Non-top views show only the overall height, measured like the top total but at
				// x=−250.
				var heightDragEndPoint = new Math.Point(-40, arg.WH, 0);
				var heightCenterLineStartPoint = new Math.Point(-250, 0, 0);
				var heightCenterLineEndPoint = new Math.Point(-250, arg.WH, 0);
				var heightMeasure = this.CreateMeasureEntity(
					layerID,
					heightDragStartPoint,
					heightDragEndPoint,
					heightCenterLineStartPoint,
					heightCenterLineEndPoint,
					ValleLia.Drawing.Text.Alignment.Bottom,
					arg.WH.ToString());
				newEntities.Add(heightMeasure);
			}

			// 开口尺寸制图
			newEntities.Add(this.CreateOpeningMeasureHW(layerID, arg, openingsOnPlane));

			return newEntities;
		}

		// 制图 开口面H W
		private DbEntities CreateOpeningMeasureHW(
			uint layerID,
			FabricateDuctCreateEntityArg arg,
			List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// For each opening, two dimensions to the right of the duct split WH at the opening's
			// Y; rectangular openings also get their outer height on the left side.
			DbEntities newEntities = new DbEntities();
			// Y成分尺寸提取
			for (int i = openingsOnPlane.Count - 1, j = i + 1; i >= 0; --i, --j)
			{
				// Iterated backwards with j counting down from Count, so the first opening's
				// column is at L+250 and the last one's at L+Count·250.
				var opening = openingsOnPlane[i];
				if (!opening.ContainsKey("X"))
				{
					// X テーブル要素ない場合
					continue;
				}

				if (!opening.ContainsKey("Y"))
				{
					// Y テーブル要素ない場合
					continue;
				}

				var posX = opening["X"];
				var posXValue = StringConvert.ToDouble(posX.Key);
				var posY = opening["Y"];
				var posYValue = StringConvert.ToDouble(posY.Key);

				double posLeftX = arg.L + j * 250;
				double offsetY = posYValue;
				var centerLineStartPointLeft = new Math.Point(posLeftX, posYValue, 0);
				var centerLineEndPointLeft = new Math.Point(posLeftX, 0, 0);
				var startPointLeft = new Math.Point(posXValue, posYValue, 0);
				var endPointLeft = new Math.Point(arg.L + 40, 0, 0);

				var measureLeft = this.CreateMeasureEntity(
					layerID,
					endPointLeft,
					startPointLeft,
					centerLineEndPointLeft,
					centerLineStartPointLeft,
					ValleLia.Drawing.Text.Alignment.Bottom,
					offsetY.ToString());

				double posRightX = arg.L + j * 250;
				// The two values add up to WH, e.g. WH=500, Y=120 gives 120 below and 380 above.
				double offsetRightY = arg.WH - posYValue;
				var centerLineStartPointRight = new Math.Point(posRightX, posYValue, 0);
				var centerLineEndPointRight = new Math.Point(posRightX, arg.WH, 0);
				var startPointRight = new Math.Point(posXValue, posYValue, 0);
				var endPointRight = new Math.Point(arg.L + 40, arg.WH, 0);

				var measureRight = this.CreateMeasureEntity(
					layerID,
					startPointRight,
					endPointRight,
					centerLineStartPointRight,
					centerLineEndPointRight,
					ValleLia.Drawing.Text.Alignment.Bottom,
					offsetRightY.ToString());

				newEntities.Add(measureLeft);
				newEntities.Add(measureRight);
			}

			// W H成分尺寸提取
			for (int i = openingsOnPlane.Count - 1; i >= 0; --i)
			{
				// The height dimension needs every rectangular key; round openings and incomplete
				// entries are skipped.
				var opening = openingsOnPlane[i];
				if (!opening.ContainsKey("開口の形状"))
				{
					// 開口形状要素ない場合
					continue;
				}

				if (!opening.ContainsKey("開口の拡張W"))
				{
					// 開口の拡張幅要素ない場合
					continue;
				}

				if (!opening.ContainsKey("開口の拡張H"))
				{
					// 開口の拡張高要素ない場合
					continue;
				}

				if (!opening.ContainsKey("X"))
				{
					// X テーブル要素ない場合
					continue;
				}

				if (!opening.ContainsKey("Y"))
				{
					// Y テーブル要素ない場合
					continue;
				}

				if (!opening.ContainsKey("W"))
				{
					// W テーブル要素ない場合
					continue;
				}

				if (!opening.ContainsKey("H"))
				{
					// H テーブル要素ない場合
					continue;
				}
				var rectangleCode = opening["開口の形状"];
				if (rectangleCode.Key != "1")
				{
					// 円開口的場合
					continue;
				}

				var extendingWidth = opening["開口の拡張W"];
				var extendingWidthValue = StringConvert.ToDouble(extendingWidth.Key);
				var extendingHeight = opening["開口の拡張H"];
				var extendingHeightValue = StringConvert.ToDouble(extendingHeight.Key);

				var posX = opening["X"];
				var posXValue = StringConvert.ToDouble(posX.Key);
				var posY = opening["Y"];
				var posYValue = StringConvert.ToDouble(posY.Key);
				var openingWithWidth = opening["W"];
				var openingWithWidthValue = StringConvert.ToDouble(openingWithWidth.Key);
				var openingWithHeight = opening["H"];
				var openingWithHeightValue = StringConvert.ToDouble(openingWithHeight.Key);

				// Both ends sit on the opening's left outer edge, at its upper and lower outer
				// corners.
				Math.Point leftBasePoint = new Math.Point(
					posXValue - openingWithWidthValue * 0.5 - extendingWidthValue,
					posYValue + openingWithHeightValue * 0.5 + extendingHeightValue,
					0);
				Math.Point leftEndPoint = new Math.Point(
					leftBasePoint.X - 60,
					leftBasePoint.Y,
					0);
				Math.Point rightBasePoint = new Math.Point(
					posXValue - openingWithWidthValue * 0.5 - extendingWidthValue,
					posYValue - openingWithHeightValue * 0.5 - extendingHeightValue,
					0);
				Math.Point rightEndPoint = new Math.Point(
					rightBasePoint.X - 60,
					rightBasePoint.Y,
					0);
				// Example: H=200 with an extension of 25 gives 250.
				var subValue = openingWithHeightValue + extendingHeightValue * 2.0;
				var measureSub = this.CreateMeasureEntity(
					layerID,
					rightBasePoint,
					leftBasePoint,
					rightEndPoint,
					leftEndPoint,
					ValleLia.Drawing.Text.Alignment.Bottom,
					subValue.ToString());

				newEntities.Add(measureSub);
			}

			return newEntities;
		}

		// 制图 尺寸 L
		private DbEntities CreateMeasureL(uint layerID, FabricateDuctChartLoad.FabricateDuctCreateEntityArg arg, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// Total length below the duct, at y=−250, or at −500 when openings exist, since the
			// opening widths and numbers take the −250 row.
			DbEntities newEntities = new DbEntities();

			// 全体長
			double posY;
			if (openingsOnPlane.Count > 0)
			{
				// 開口がある場合
				posY = -(250 + 250);
			}
			else
			{
				// 開口がない場合
				posY = -250;
			}

			// print total measuring value (L)
			var centerLineStartPoint = new Math.Point(arg.L, posY, 0);
			// Drag points at y=−40 keep the extension lines just off the duct edge.
			var centerLineEndPoint = new Math.Point(0, posY, 0);

			Math.Point dragStartPoint = new Math.Point(arg.L, -40, 0);
			Math.Point dragEndPoint = new Math.Point(0, -40, 0);
			ValleLia.Entities.General.Measure measureEntity = this.CreateMeasureEntity(
				layerID,
				dragEndPoint,
				dragStartPoint,
				centerLineEndPoint,
				centerLineStartPoint,
				ValleLia.Drawing.Text.Alignment.Bottom,
				arg.L.ToString());
			newEntities.Add(measureEntity);

			// 开口尺寸制图
			newEntities.Add(this.CreateOpeningMeasureL(layerID, arg, openingsOnPlane));

			return newEntities;
		}

		// 制图 尺寸 直交 L1 L L2
		private DbEntities CreateMeasureConnectingDuctL(
			uint layerID,
			FabricateDuctChartLoad.FabricateDuctCreateConnectingDuctEntityArg arg,
			List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// Top view: W1 with "×H1", the offsets O1 and O2, W2 with "×H2" on the far side, and
			// an offset label with arrow when ReplaceZValueRectDuct gives one. Other views: only
			// the total L.
			DbEntities newEntities = new DbEntities();

			// 全体長
			double posY;
			if (openingsOnPlane.Count > 0)
			{
				// 開口がある場合
				posY = -(250 + 250);
			}
			else
			{
				// 開口がない場合
				posY = -250;
			}

			// L2BA is computed as in CreateConnectingDuct for the top view; only the top branch
			// uses it.
			double L2BA = arg.WH - arg.L2;

			if (arg.Plane == FabricateDuctOpeningPlanes.Top)
			{
				double size1 = arg.W1;

				// print 上端長さ (O2|W1)
				Math.Point widthDragStartPoint1 = new Math.Point(arg.O2 + size1, -40, 0);
				Math.Point widthDragEndPoint1 = new Math.Point(arg.O2, -40, 0);
				Math.Point widthCenterLineStartPoint1 = new Math.Point(arg.O2 + arg.W1, posY, 0);
				Math.Point widthCenterLineEndPoint1 = new Math.Point(arg.O2, posY, 0);

				var widthMeasure1 = this.CreateMeasureEntity(
					layerID,
					widthDragEndPoint1,
					widthDragStartPoint1,
					widthCenterLineEndPoint1,
					widthCenterLineStartPoint1,
					ValleLia.Drawing.Text.Alignment.Bottom,
					size1.ToString());

				// print 开口面高度
				Math.Point heightTextPosition = new Math.Point(arg.O2 + arg.W1 * 0.5, posY, 0);
				var heightValue = arg.H1;
				var heightText = this.CreateTextEntity(
					layerID,
					MeasureValueFontSize,
					0.0,
					ValleLia.Drawing.Text.Alignment.Top,
					"×" + heightValue,
					heightTextPosition);
				newEntities.Add(widthMeasure1);
				newEntities.Add(heightText);

				// print 上端オフセット (O1)
				double size2;
				// With the abs rule set by SetAbs, a negative O1 is shown as its magnitude.
				if (arg.IsO1Abs)
				{
					size2 = System.Math.Abs(arg.O1);
				}
				else
				{
					size2 = arg.O1;
				}
				// The O1 dimension reaches from the W1 end at the bottom to the W2 corner just
				// below the ridge, at L2BA−40.
				double dragSizeHeight = MeasureEntityOffsetValue;
				dragSizeHeight = L2BA - dragSizeHeight;
				Math.Point widthDragStartPoint2 = new Math.Point(arg.W2, dragSizeHeight, 0);
				Math.Point widthDragEndPoint2 = new Math.Point(arg.O2 + arg.W1, -40, 0);
				Math.Point widthCenterLineStartPoint2 = new Math.Point(arg.W2, posY, 0);
				Math.Point widthCenterLineEndPoint2 = new Math.Point(arg.O2 + arg.W1, posY, 0);
				var widthMeasure2 = this.CreateMeasureEntity(
					layerID,
					widthDragEndPoint2,
					widthDragStartPoint2,
					widthCenterLineEndPoint2,
					widthCenterLineStartPoint2,
					ValleLia.Drawing.Text.Alignment.Bottom,
					size2.ToString());

				// print 上端オフセット (O2)
				double size4;
				if (arg.IsO2Abs)
				{
					size4 = System.Math.Abs(arg.O2);
				}
				else
				{
					size4 = arg.O2;
				}
				double offsetHeight4 = MeasureEntityOffsetValue;
				offsetHeight4 = L2BA - offsetHeight4;
				Math.Point widthDragStartPoint4 = new Math.Point(arg.O2, -40, 0);
				Math.Point widthDragEndPoint4 = new Math.Point(0, offsetHeight4, 0);
				Math.Point widthCenterLineStartPoint4 = new Math.Point(arg.O2, posY, 0);
				Math.Point widthCenterLineEndPoint4 = new Math.Point(0, posY, 0);
				var widthMeasure4 = this.CreateMeasureEntity(
					layerID,
					widthDragEndPoint4,
					widthDragStartPoint4,
					widthCenterLineEndPoint4,
					widthCenterLineStartPoint4,
					ValleLia.Drawing.Text.Alignment.Bottom,
					size4.ToString());

				newEntities.Add(widthMeasure2);
				newEntities.Add(widthMeasure4);

				// Example: WH=600 with one opening gives 600+250+250+40=1140, past the opening
				// dimension rows above the duct.
				double heightOffset = arg.WH + 250 + openingsOnPlane.Count * 250 + 40;
				double square2Size = arg.W2;

				// print 下端長さ (W2)
				Math.Point widthDragStartPoint3 = new Math.Point(square2Size, arg.WH + 40, 0);
				Math.Point widthDragEndPoint3 = new Math.Point(0, arg.WH + 40, 0);
				Math.Point widthCenterLineStartPoint3 = new Math.Point(square2Size, heightOffset, 0);
				Math.Point widthCenterLineEndPoint3 = new Math.Point(0, heightOffset, 0);
				var widthMeasure3 = this.CreateMeasureEntity(
					layerID,
					widthDragEndPoint3,
					widthDragStartPoint3,
					widthCenterLineEndPoint3,
					widthCenterLineStartPoint3,
					ValleLia.Drawing.Text.Alignment.Bottom,
					square2Size.ToString());

				// print 开口面高度
				Math.Point height2TextPosition = new Math.Point(square2Size * 0.5, heightOffset, 0);
				var height2Value = arg.H2;
				var height2Text = this.CreateTextEntity(
					layerID,
					MeasureValueFontSize,
					0.0,
					ValleLia.Drawing.Text.Alignment.Top,
					"×" + height2Value,
					height2TextPosition);
				newEntities.Add(widthMeasure3);
				newEntities.Add(height2Text);

				// print 平行長さ (Z)
				string value = this.ReplaceZValueRectDuct(arg.H1, arg.H2, arg.Z);
				// No label (equal heights and no offset) means neither the arrow nor the text is
				// drawn.
				if (!string.IsNullOrEmpty(value))
				{
					// オフセット寸法ある場合
					var widthBaseX = System.Math.Max(arg.O2, 0) + (arg.W1) * 0.1; // +10%
					var arrowStartPoint = new Math.Point(widthBaseX, 400, 0);
					var arrowEndPoint = new Math.Point(widthBaseX, 50, 0);
					var arrow = this.CreateArrowEntity(layerID, arrowStartPoint, arrowEndPoint);
					var textPosition = new Math.Point(arg.W1 * 0.2 + System.Math.Max(arg.O2, 0), L2BA * 0.5, 0);
					var text = this.CreateTextEntity(
						layerID,
						ConnectingDuctAlignFontSize,
						0.0,
						ValleLia.Drawing.Text.Alignment.Left,
						value,
						textPosition);
					newEntities.Add(arrow);
					newEntities.Add(text);
				}
			}
			else
			{
				// print total measuring value (L)
				var centerLineStartPoint = new Math.Point(arg.L, posY, 0);
				// Non-top views measure only the overall L, like CreateMeasureL.
				var centerLineEndPoint = new Math.Point(0, posY, 0);

				Math.Point dragStartPoint = new Math.Point(arg.L, -40, 0);
				Math.Point dragEndPoint = new Math.Point(0, -40, 0);
				ValleLia.Entities.General.Measure measureEntity = this.CreateMeasureEntity(
					layerID,
					dragEndPoint,
					dragStartPoint,
					centerLineEndPoint,
					centerLineStartPoint,
					ValleLia.Drawing.Text.Alignment.Bottom,
					arg.L.ToString());
				newEntities.Add(measureEntity);
			}

			// 开口尺寸制图
			newEntities.Add(this.CreateOpeningMeasureL(layerID, arg, openingsOnPlane));

			return newEntities;
		}

		// X成分尺寸提取（横方向）、开口宽度和开口编号
		private DbEntities CreateOpeningMeasureL(
			uint layerID,
			FabricateDuctCreateEntityArg arg,
			List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// For each complete opening: two dimensions above the duct split L at X, a width
			// dimension and the number label below the duct.
			DbEntities newEntities = new DbEntities();

			for (int i = openingsOnPlane.Count - 1, j = i + 1; i >= 0; --i, --j)
			{
				// Iterated backwards like CreateOpeningMeasureHW, so the first opening's row is at
				// WH+250 and the last one's outermost.
				var opening = openingsOnPlane[i];
				if (!opening.ContainsKey("開口の形状"))
				{
					// 開口形状要素ない場合
					continue;
				}

				if (!opening.ContainsKey("X"))
				{
					// X テーブル要素ない場合
					continue;
				}

				if (!opening.ContainsKey("Y"))
				{
					// Y テーブル要素ない場合
					continue;
				}

				if (!opening.ContainsKey("開口番号"))
				{
					// 開口番号要素ない場合
					continue;
				}

				// Needs either every rectangular key or the round keys; the shape key then chooses
				// which set is read.
				if (!(opening.ContainsKey("W") &&
					opening.ContainsKey("H") &&
					opening.ContainsKey("開口の拡張W") &&
					opening.ContainsKey("開口の拡張H") ||
					opening.ContainsKey("D") &&
					opening.ContainsKey("開口の拡張D")))
				{
					// 矩形・円 テーブル要素ない場合
					continue;
				}

				var rectangleCode = opening["開口の形状"];
				bool isRectangle = rectangleCode.Key == "1";
				var posX = opening["X"];
				var posY = opening["Y"];
				var posNo = opening["開口番号"];
				var posXValue = StringConvert.ToDouble(posX.Key);
				var posYValue = StringConvert.ToDouble(posY.Key);
				var posNoValue = posNo.Key;

				// The dimension row sits above the duct at WH+j·250, even though the variable is
				// named like an X position.
				double posLeftX = arg.WH + j * 250;
				double offsetY = posXValue;
				var centerLineStartPointLeft = new Math.Point(posXValue, posLeftX, 0);
				var centerLineEndPointLeft = new Math.Point(0, posLeftX, 0);
				var startPointLeft = new Math.Point(posXValue, posYValue, 0);
				var endPointLeft = new Math.Point(0, arg.WH + 40, 0);
				var measureLeft = this.CreateMeasureEntity(
					layerID,
					endPointLeft,
					startPointLeft,
					centerLineEndPointLeft,
					centerLineStartPointLeft,
					ValleLia.Drawing.Text.Alignment.Bottom,
					offsetY.ToString());

				double posRightX = arg.WH + j * 250;
				// The pair adds up to L, e.g. L=1000, X=300 gives 300 and 700.
				double offsetRightY = arg.L - posXValue;
				var centerLineStartPointRight = new Math.Point(posXValue, posRightX, 0);
				var centerLineEndPointRight = new Math.Point(arg.L, posRightX, 0);
				var startPointRight = new Math.Point(posXValue, posYValue, 0);
				var endPointRight = new Math.Point(arg.L, arg.WH + 40, 0);
				var measureRight = this.CreateMeasureEntity(
					layerID,
					startPointRight,
					endPointRight,
					centerLineStartPointRight,
					centerLineEndPointRight,
					ValleLia.Drawing.Text.Alignment.Bottom,
					offsetRightY.ToString());

				newEntities.Add(measureLeft);
				newEntities.Add(measureRight);

				// 开口宽度（角开口是W、圆开口是D）
				double openingWidthValue;
				double openingHeightValue;
				double extendingWidthValue;
				if (isRectangle)
				{
					openingWidthValue = StringConvert.ToDouble(opening["W"].Key);
					openingHeightValue = StringConvert.ToDouble(opening["H"].Key);
					extendingWidthValue = StringConvert.ToDouble(opening["開口の拡張W"].Key);
				}
				else
				{
					openingWidthValue = StringConvert.ToDouble(opening["D"].Key);
					openingHeightValue = StringConvert.ToDouble(opening["D"].Key);
					extendingWidthValue = StringConvert.ToDouble(opening["開口の拡張D"].Key);
				}

				// Half of the outer width, e.g. W=300 with an extension of 20 gives 170, and the
				// dimension shows 340.
				double widthSizeWidth = openingWidthValue * 0.5 + extendingWidthValue;
				double widthSizeHeight;
				if (isRectangle)
				{
					var extendingHeightValue = StringConvert.ToDouble(opening["開口の拡張H"].Key);
					widthSizeHeight = openingHeightValue * 0.5 + extendingHeightValue;
				}
				else
				{
					widthSizeHeight = 0;
				}

				// Rectangles are measured from their lower outer edge; circles from their center
				// height, since widthSizeHeight is 0 for them.
				double widthBaseY = posYValue - widthSizeHeight;
				double widthSize = widthSizeWidth * 2.0;
				var widthDragStartPoint = new Math.Point(posXValue - widthSizeWidth, widthBaseY, 0);
				var widthDragEndPoint = new Math.Point(posXValue + widthSizeWidth, widthBaseY, 0);
				var widthCenterLineStartPoint = new Math.Point(posXValue - widthSizeWidth, -250, 0);
				var widthCenterLineEndPoint = new Math.Point(posXValue + widthSizeWidth, -250, 0);
				var widthMeasure = this.CreateMeasureEntity(
					layerID,
					widthDragStartPoint,
					widthDragEndPoint,
					widthCenterLineStartPoint,
					widthCenterLineEndPoint,
					ValleLia.Drawing.Text.Alignment.Bottom,
					widthSize.ToString());

				// 开口编号
				var textPosition = new Math.Point(posXValue, -250, 0);
				var numberText = this.CreateTextEntity(
					layerID,
					OpeningIndicatorFontSize,
					0.0,
					ValleLia.Drawing.Text.Alignment.Top,
					"[" + posNoValue + "]",
					textPosition);

				newEntities.Add(widthMeasure);
				newEntities.Add(numberText);
			}

			return newEntities;
		}

		// 制图 底部末端位置
		private DbEntities CreateBottomEndMark(
			uint layerID,
			Math.Point lineVector,
			Math.Point lineStartPoint,
			double triangleHight)
		{
			// Draws an 80-long line from lineStartPoint along lineVector and a filled triangle
			// beside it, grouped as one mark.
			DbEntities newEntities = new DbEntities();

			Math.Point lineEndPoint = lineVector * BottomEndMarkLineLength + lineStartPoint;
			var line = this.CreateLineEntity(
				layerID,
				1,
				lineStartPoint,
				lineEndPoint);
			newEntities.Add(line);

			// Triangle corners lie at 40, 65 and 15 along the vector; the last two are shifted by
			// triangleHight along the perpendicular, so the sign of triangleHight decides the
			// side.
			var points = new PointArray();
			Math.Point toOffsetLine = lineVector * BottomEndMarkTrianglePosFromLineRightPos;
			Math.Point toMiddleLeftPoint = lineStartPoint + toOffsetLine;
			points.Add(toMiddleLeftPoint);
			Math.Point toOffset2Line = lineVector.Vertical() * triangleHight;
			Math.Point toROffset1Line = lineVector * 65;
			Math.Point toMiddleEndPoint = lineStartPoint + toROffset1Line + toOffset2Line;
			points.Add(toMiddleEndPoint);
			Math.Point toOffset3Line = lineVector.Vertical() * triangleHight;
			Math.Point toROffset2Line = lineVector * 15;
			Math.Point toMiddleRightPoint = lineStartPoint + toROffset2Line + toOffset3Line;
			points.Add(toMiddleRightPoint);
			newEntities.Add(
				this.CreatePolylineEntity(
					layerID,
					PenColorOpening,
					0,
					points,
					PaintFlags.OpaqueBlack));

			this.Grouping(newEntities);

			return newEntities;
		}

		// 制图 腔箱缺口尺寸表示
		private DbEntities CreateBoxChamberNotchText(
			uint layerID,
			FabricateDuctChartLoad.FabricateDuctCreateBoxChamberEntityArg arg,
			bool haveOpening)
		{
			// Writes the notch lengths S1 and S2 as two text lines below the length dimension;
			// nothing is drawn when both are zero.
			DbEntities newEntities = new DbEntities();
			if (Calc.IsNearZero(arg.S1) &&
				Calc.IsNearZero(arg.S2))
			{
				// 缺口大小数据没有的场合
				return newEntities;
			}

			double offsetY;
			if (haveOpening)
			{
				// 開口がある場合
				offsetY = -(250 + 250);
			}
			else
			{
				offsetY = -250;
			}
			offsetY = offsetY - BottomEndMarkLineLength;

			Math.Point point = new Math.Point(0, offsetY, 0);
			newEntities.Add(this.CreateTextEntity(
				layerID,
				BoxChamberNotchTextFontSize,
				0.0,
				ValleLia.Drawing.Text.Alignment.LeftTop,
				"缺口面直线长度",
				point));

			Math.Point point2 = new Math.Point(0, offsetY - 150, 0);
			newEntities.Add(this.CreateTextEntity(
				layerID,
				BoxChamberNotchTextFontSize,
				0.0,
				ValleLia.Drawing.Text.Alignment.LeftTop,
				string.Format("S1:{0} S2:{1}", arg.S1, arg.S2),
				point2));

			return newEntities;
		}

		// 制图 风管直管
		private DbEntities CreateStraightDuctEntities(FabricateDuctChartLoad.FabricateDuctCreateEntityArg arg, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo)
		{
			// Draws a straight duct without openings, but still adds the length and height
			// dimensions and the port numbers.
			DbEntities newEntities = new DbEntities();

			// Returns an empty set for invalid dimensions; the caller still places it, so a
			// viewport slot is used by an empty figure.
			if (!arg.IsValid())
			{
				// 必要项目未取得到
				return newEntities;
			}

			// 添加图层
			var layer = this.loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, "");
			// The layer is looked up by name in the figure database and then mapped to its copy in
			// this drawing.
			if (layer == null)
			{
				return newEntities;
			}

			var layerID = layerReplacedInfo.GetNewID(layer.ID);

			// 制图 风管直管
			newEntities.Add(this.CreateStraightDuct(layerID, arg));

			// 制图 尺寸 L
			var openingsOnPlane = new List<Dictionary<string, KeyValuePair<string, string>>>();
			// An empty opening list keeps the length dimension at y=−250 and adds no opening
			// dimensions.
			newEntities.Add(this.CreateMeasureL(layerID, arg, openingsOnPlane));

			// 制图 尺寸 H W
			newEntities.Add(this.CreateMeasureHW(layerID, arg, openingsOnPlane));

			// 制图 连接端口No.
			newEntities.Add(this.CreateConnectingPortNumber(layerID, -100, arg));
			return newEntities;
		}

		// 制图 风管直管 带开口
		private DbEntities CreateStraightDuctWithOpeningEntities(FabricateDuctChartLoad.FabricateDuctCreateEntityArg arg, UnitChartParameter unitChartParameter, ReplacedInformation layerReplacedInfo, List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// Same as CreateStraightDuctEntities, plus the openings on this face, the top-view
			// indicators and a bottom-end mark on front and back views.
			DbEntities newEntities = new DbEntities();

			if (!arg.IsValid())
			{
				// 必要项目未取得到
				return newEntities;
			}

			// 添加图层
			var layer = this.loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, "");
			if (layer == null)
			{
				return newEntities;
			}

			var layerID = layerReplacedInfo.GetNewID(layer.ID);

			// 制图 风管直管
			newEntities.Add(this.CreateStraightDuct(layerID, arg));

			// 非三角图形透视法时进一步生成图形
			bool trigonometry = Application.Parameters.GetBoolean("Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry", true);
			// For straight ducts only Back and Bottom are mirrored; box, chamber and connecting
			// parts also mirror Left.
			bool usePermeationMethod = (trigonometry == false)
				&& (arg.Plane == FabricateDuctOpeningPlanes.Back
					|| arg.Plane == FabricateDuctOpeningPlanes.Bottom);

			short lineType;
			if (usePermeationMethod)
			{
				// Mirroring runs before any opening is drawn or measured, so outlines and
				// dimensions both use the flipped coordinates.
				this.ExchangeTrigonometryToPermeationMethod(
					arg.WH,
					arg.L,
					arg.Plane,
					openingsOnPlane);

				lineType = PenPatternPermeationMethod;
			}
			else
			{
				lineType = 0;
			}

			// 开口图形制图
			foreach (var opening in openingsOnPlane)
			{
				newEntities.Add(this.CreateOpening(layerID, lineType, opening));
			}

			// 制图 开口面指示
			if (arg.Plane == FabricateDuctOpeningPlanes.Top)
			{
				newEntities.Add(this.CreateOpeningIndicator(layerID, arg));
			}

			// 制图 尺寸 L
			newEntities.Add(this.CreateMeasureL(layerID, arg, openingsOnPlane));

			// 制图 尺寸 H W
			// 出に測ると開口と被る恐れあるので外側に持っていく
			newEntities.Add(this.CreateMeasureHW(layerID, arg, openingsOnPlane));

			// 制图 底部末端位置
			switch (arg.Plane)
			{
			//                           posY
			//   Front                     ↑
			//              z↑                   x→
			//  Left        +→y       Top          Right
			//                x→
			//  Bottom         Back
			case FabricateDuctOpeningPlanes.Front:
			case FabricateDuctOpeningPlanes.Back:
				{
					// Only an unmirrored back view puts the mark at the top edge and flips the
					// triangle's side.
					bool front = (usePermeationMethod == false
						&& arg.Plane == FabricateDuctOpeningPlanes.Back)
						? true
						: false;

					double posY;
					if (front)
					{
						posY = arg.WH;
					}
					else
					{
						posY = 0;
					}

					// The mark starts at x=−290, just outside the left dimension row at −250.
					Math.Point point = new Math.Point(
						-(250 + 40),
						posY,
						0);

					// The two magnitudes differ slightly (43.28 and 43.82); only the sign is used
					// to pick the side.
					double triangleHight;
					if (front)
					{
						triangleHight = -43.28;
					}
					else
					{
						triangleHight = 43.82;
					}

					Math.Point vector = -Math.Point.XVector;
					newEntities.Add(this.CreateBottomEndMark(
						layerID,
						vector,
						point,
						triangleHight));
				}
				break;
			}

			// 制图 连接端口No.
			newEntities.Add(this.CreateConnectingPortNumber(layerID, -100, arg));
			return newEntities;
		}

		// 制图 腔箱
		private DbEntities CreateBoxChamberEntities(
			FabricateDuctChartLoad.FabricateDuctCreateEntityArg argBase,
			UnitChartParameter unitChartParameter,
			ReplacedInformation layerReplacedInfo)
		{
			// Box or chamber without openings: outline, length and height dimensions, and the
			// notch text on the top view.
			DbEntities newEntities = new DbEntities();
			// Returns an empty set when the argument was not created as a box or chamber argument.
			var arg = argBase as FabricateDuctChartLoad.FabricateDuctCreateBoxChamberEntityArg;
			if (arg == null)
			{
				return newEntities;
			}

			if (!arg.IsValid())
			{
				// 必要项目未取得到
				return newEntities;
			}

			// 添加图层
			var layer = this.loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, "");
			if (layer == null)
			{
				return newEntities;
			}
			var layerID = layerReplacedInfo.GetNewID(layer.ID);

			// 制图 腔箱
			newEntities.Add(this.CreateBoxChamber(layerID, arg));

			// 制图 尺寸 L
			var openingsOnPlane = new List<Dictionary<string, KeyValuePair<string, string>>>();
			newEntities.Add(this.CreateMeasureL(layerID, arg, openingsOnPlane));

			// 制图 尺寸 H W
			newEntities.Add(this.CreateMeasureHW(layerID, arg, openingsOnPlane));

			if (arg.Plane == FabricateDuctOpeningPlanes.Top)
			{
				// 开口面为TOP的场合
				newEntities.Add(this.CreateBoxChamberNotchText(layerID, arg, false));
			}

			return newEntities;
		}

		// 制图 风管腔箱 带开口
		private DbEntities CreateBoxChamberWithOpeningEntities(
			FabricateDuctChartLoad.FabricateDuctCreateEntityArg argBase,
			UnitChartParameter unitChartParameter,
			ReplacedInformation layerReplacedInfo,
			List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// Box or chamber with openings: like the straight version, but Left is also mirrored
			// and every side face gets a bottom-end mark.
			DbEntities newEntities = new DbEntities();
			var arg = argBase as FabricateDuctChartLoad.FabricateDuctCreateBoxChamberEntityArg;
			if (arg == null)
			{
				return newEntities;
			}

			if (!arg.IsValid())
			{
				// 必要项目未取得到
				return newEntities;
			}

			// 添加图层
			var layer = this.loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, "");
			if (layer == null)
			{
				return newEntities;
			}
			var layerID = layerReplacedInfo.GetNewID(layer.ID);

			// 制图 腔箱
			newEntities.Add(this.CreateBoxChamber(layerID, arg));

			// 非三角图形透视法时进一步生成图形
			bool trigonometry = Application.Parameters.GetBoolean("Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry", true);
			bool usePermeationMethod = (trigonometry == false)
				&& (arg.Plane == FabricateDuctOpeningPlanes.Back
					|| arg.Plane == FabricateDuctOpeningPlanes.Bottom
					|| arg.Plane == FabricateDuctOpeningPlanes.Left);

			short lineType;
			if (usePermeationMethod)
			{
				this.ExchangeTrigonometryToPermeationMethod(arg.WH, arg.L, arg.Plane, openingsOnPlane);
				lineType = PenPatternPermeationMethod;
			}
			else
			{
				lineType = 0;
			}

			// 开口图形制图
			foreach (var opening in openingsOnPlane)
			{
				newEntities.Add(this.CreateOpening(layerID, lineType, opening));
			}

			// 制图 开口面指示
			if (arg.Plane == FabricateDuctOpeningPlanes.Top)
			{
				newEntities.Add(this.CreateOpeningIndicator(layerID, arg));
			}

			// 制图 尺寸 L
			newEntities.Add(this.CreateMeasureL(layerID, arg, openingsOnPlane));

			// 制图 尺寸 H W
			newEntities.Add(this.CreateMeasureHW(layerID, arg, openingsOnPlane));

			switch (arg.Plane)
			{
			//                           posY
			//   Front                     ↑
			//              z↑                   x→
			//  Left        +→y       Top          Right
			//                x→
			//  Bottom         Back
			case FabricateDuctOpeningPlanes.Front:
			case FabricateDuctOpeningPlanes.Back:
			case FabricateDuctOpeningPlanes.Right:
			case FabricateDuctOpeningPlanes.Left:
				{
					// The mark starts at x=0, on the box edge itself, unlike the straight duct's
					// −290.
					bool front = (usePermeationMethod == false
						&& arg.Plane == FabricateDuctOpeningPlanes.Back)
						? true
						: false;

					double posY;
					if (front)
					{
						posY = arg.WH;
					}
					else
					{
						posY = 0;
					}

					Math.Point point = new Math.Point(0, posY, 0);

					double triangleHeight;
					if (front)
					{
						triangleHeight = -43.28;
					}
					else
					{
						triangleHeight = 43.82;
					}

					Math.Point vector = -Math.Point.XVector;
					newEntities.Add(this.CreateBottomEndMark(
						layerID,
						vector,
						point,
						triangleHeight));
				}
				break;
			}

			if (arg.Plane == FabricateDuctOpeningPlanes.Top)
			{
				// 开口面为TOP的场合
				bool haveOpening = (openingsOnPlane.Count > 0) ? true : false;
				// Passing whether openings exist moves the notch text below the −500 dimension row
				// when needed.
				newEntities.Add(this.CreateBoxChamberNotchText(layerID, arg, haveOpening));
			}

			return newEntities;
		}

		// 制图 风管直交
		private DbEntities CreateConnectingDuctEntities(
			FabricateDuctChartLoad.FabricateDuctCreateEntityArg argBase,
			UnitChartParameter unitChartParameter,
			ReplacedInformation layerReplacedInfo)
		{
			// Connecting duct without openings: outline plus its own length and height dimension
			// sets.
			DbEntities newEntities = new DbEntities();
			var arg = argBase as FabricateDuctChartLoad.FabricateDuctCreateConnectingDuctEntityArg;
			if (arg == null)
			{
				return newEntities;
			}

			if (!arg.IsValid())
			{
				// 必要项目未取得到
				return newEntities;
			}

			// 添加图层
			var layer = this.loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, "");
			if (layer == null)
			{
				return newEntities;
			}
			// Abs flags are read before drawing so that the O1 and O2 dimensions use them.
			arg.SetAbs(unitChartParameter);
			var layerID = layerReplacedInfo.GetNewID(layer.ID);

			// 制图 风管直交
			newEntities.Add(this.CreateConnectingDuct(layerID, arg));

			// 制图 尺寸 L
			var openingsOnPlane = new List<Dictionary<string, KeyValuePair<string, string>>>();
			newEntities.Add(this.CreateMeasureConnectingDuctL(layerID, arg, openingsOnPlane));

			// 制图 尺寸 H W
			newEntities.Add(this.CreateMeasureConnectingDuctHW(layerID, arg, openingsOnPlane));
			return newEntities;
		}

		// 制图 风管直交 带开口
		private DbEntities CreateConnectingDuctWithOpeningEntities(
			FabricateDuctChartLoad.FabricateDuctCreateEntityArg argBase,
			UnitChartParameter unitChartParameter,
			ReplacedInformation layerReplacedInfo,
			List<Dictionary<string, KeyValuePair<string, string>>> openingsOnPlane)
		{
			// Connecting duct with openings; follows the box version, but uses the connecting-duct
			// outline and dimension methods.
			DbEntities newEntities = new DbEntities();
			var arg = argBase as FabricateDuctChartLoad.FabricateDuctCreateConnectingDuctEntityArg;
			if (arg == null)
			{
				return newEntities;
			}

			if (!arg.IsValid())
			{
				// 必要项目未取得到
				return newEntities;
			}

			// 添加图层
			var layer = this.loadDatabase.Layers.FindLayer(unitChartParameter.UnitChartLayerName, "");
			if (layer == null)
			{
				return newEntities;
			}
			arg.SetAbs(unitChartParameter);
			var layerID = layerReplacedInfo.GetNewID(layer.ID);

			// 制图 风管直交
			newEntities.Add(this.CreateConnectingDuct(layerID, arg));

			// 非三角图形透视法时进一步生成图形
			bool trigonometry = Application.Parameters.GetBoolean("Cmd.Drawing.FabricateDuctExportDialog.Chart.Trigonometry", true);
			bool usePermeationMethod = (trigonometry == false)
				&& (arg.Plane == FabricateDuctOpeningPlanes.Back
					|| arg.Plane == FabricateDuctOpeningPlanes.Bottom
					|| arg.Plane == FabricateDuctOpeningPlanes.Left);

			short lineType;
			if (usePermeationMethod)
			{
				this.ExchangeTrigonometryToPermeationMethod(arg.WH, arg.L, arg.Plane, openingsOnPlane);
				lineType = PenPatternPermeationMethod;
			}
			else
			{
				lineType = 0;
			}

			// 开口图形制图
			foreach (var opening in openingsOnPlane)
			{
				newEntities.Add(this.CreateOpening(layerID, lineType, opening));
			}

			// 制图 开口面指示
			if (arg.Plane == FabricateDuctOpeningPlanes.Top)
			{
				newEntities.Add(this.CreateOpeningIndicator(layerID, arg));
			}

			// 制图 尺寸 L
			newEntities.Add(this.CreateMeasureConnectingDuctL(layerID, arg, openingsOnPlane));

			// 制图 尺寸 H W
			newEntities.Add(this.CreateMeasureConnectingDuctHW(layerID, arg, openingsOnPlane));

			switch (arg.Plane)
			{
			//                           posY
			//   Front                     ↑
			//              z↑                   x→
			//  Left        +→y       Top          Right
			//                x→
			//  Bottom         Back
			case FabricateDuctOpeningPlanes.Front:
			case FabricateDuctOpeningPlanes.Back:
			case FabricateDuctOpeningPlanes.Right:
			case FabricateDuctOpeningPlanes.Left:
				{
					bool front = (usePermeationMethod == false
						&& arg.Plane == FabricateDuctOpeningPlanes.Back)
						? true
						: false;

					double posY;
					if (front)
					{
						posY = arg.WH;
					}
					else
					{
						posY = 0;
					}

					Math.Point point = new Math.Point(0, posY, 0);

					double triangleHight;
					if (front)
					{
						triangleHight = -43.28;
					}
					else
					{
						triangleHight = 43.82;
					}

					Math.Point vector = -Math.Point.XVector;
					newEntities.Add(this.CreateBottomEndMark(
						layerID,
						vector,
						point,
						triangleHight));
				}
				break;
			}

			return newEntities;
		}

		// 复制、追加实体
		// 重设属性块图层、组ID
		private DbEntities CopyEntities(string unitChartLayerName, ReplacedInformation layerReplacedInfo)
		{
			// Copies every entity on each figure-database layer named unitChartLayerName into this
			// drawing, moving them to the mapped layer and giving their groups fresh IDs.
			DbEntities newEntities = new DbEntities();

			// 已存在的图层检索
			foreach (var layer in this.loadDatabase.Layers.LayerCollection)
			{
				// 该图层上有属性块时
				if (layer.Name != unitChartLayerName)
				{
					// Several layers may carry the name; each one is copied in turn.
					continue;
				}
				// 读取属性块
				this.layerID = layer.ID;
				// layerID was just set to this layer, so the callback selects exactly its
				// entities.
				var copyEntities = this.loadDatabase.FindEntities(new FindEntitiesCallback(FindEntitiesCallbackUnitChartLayer));

				if (copyEntities.Count == 0)
				{
					continue;
				}

				// 设置图层ID
				var replacedInfo = new ReplacedInformation();
				// Every copy goes to the mapped layer of this drawing, whatever layer it had in
				// the source.
				replacedInfo.ReplaceLayer = true;
				replacedInfo.ReplaceGroup = true;
				replacedInfo.DefaultLayer = layerReplacedInfo.GetNewID(layer.ID);
				// 设置组ID
				uint[] groupIds = copyEntities.GetGroupIDs(false);
				for (int i = 0; i < groupIds.Length; ++i)
				{
					uint oldGroupID = groupIds[i];
					// A new group ID per call keeps repeated copies of the same figure from
					// sharing groups.
					replacedInfo.SetNewID(oldGroupID, this.GetNewGroupID());
				}

				newEntities.Add(this.CreateEntities(copyEntities, replacedInfo));
			}

			return newEntities;
		}

		// 模板布局的OD图个数取得
		private int GetTemplateViewportCount(uint layoutID)
		{
			// Counts by prefix, so any viewport whose name starts with "Template" counts,
			// including "Template10".
			int result = 0;
			foreach (Viewport viewport in this.get_Entities(typeof(Viewport)))
			{
				// 对象所属布局取得
				if (viewport.LayoutID != layoutID)
				{
					continue;
				}

				// 模板布局里的OD图个数
				if (viewport.Name.StartsWith("Template"))
				{
					result++;
				}
			}

			return result;
		}
		// 模板布局里nn个OD图视口取得
		private Viewport GetViewport(uint layoutID, int chartNo)
		{
			// Matches the exact name, e.g. chart 2 looks for "Template2".
			string targetTemplateName = "Template" + chartNo;
			foreach (Viewport viewport in this.get_Entities(typeof(Viewport)))
			{
				// 对象所属布局取得
				if (viewport.LayoutID != layoutID)
				{
					continue;
				}

				// 模板布局里nn个OD图视口取得
				if (viewport.Name == targetTemplateName)
				{
					return viewport;
				}
			}

			return null;
		}

		// 文件读取
		private bool LoadFile()
		{
			// 风管加工参数读取
			this.fabricateDuctParameters = new FabricateDuctParameters();
			// The workbook must load before the figure database is tried; a failure leaves
			// loadDatabase unset.
			if (!this.fabricateDuctParameters.LoadXlsx(Application.Directories.Templates + "FabricateDuctParameters.xlsx"))
			{
				return false;
			}

			// 读取风管单品图的模板图纸
			string donordatabasePath = Application.Directories.Templates + "FabricateDuctFigures.reb";
			// Success depends only on whether the figure database was opened.
			var loadDatabase = this.LoadDatabase(donordatabasePath);
			this.loadDatabase = loadDatabase;
			return loadDatabase != null ? true : false;
		}

		// 加载图纸
		private Database LoadDatabase(string filePath)
		{
			// Returns null when the file is missing, when CompositeLoad reports failure, or when
			// anything throws; the stream is closed in every case.
			System.IO.FileStream fs = null;
			Database recoveryDatabase = null;

			try
			{
				if (System.IO.File.Exists(filePath))
				{
					System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
					// Opened read-only with read sharing, so another program may keep the file
					// open for reading.
					fs = fileInfo.Open(System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);

					if (fs != null)
					{
						recoveryDatabase = new Database((Document)null);

						// A database without a document is used only as a source to copy from.
						if (!recoveryDatabase.CompositeLoad(fs, "读取合成图纸"))
						{
							// 加载不成功
							recoveryDatabase = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are shown only in debug mode; callers see null and report their own
				// message.
				recoveryDatabase = null;
				if (Application.Debug)
				{
					Application.Message.Error(ex.Message);
				}
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}

			return recoveryDatabase;
		}

		// 从模板布局中提取所考虑的属性字符（类似的实体未提取）
		private List<string> CreateCsvKeywordList(uint templateLayoutID)
		{
			// Keeps placeholders starting with two or three asterisks that end either in a "1" not
			// preceded by a digit, or in a non-digit. Examples: "**材质1" and "**材质" pass, "**材质2"
			// and "**X11" do not.
			Regex rx = new Regex("^(\\*{2,3})([^*].*((?<![0-9])[1]|[^0-9]))$");
			List<string> resultList = new List<string>();
			foreach (Text text in this.get_Entities(typeof(Text)))
			{
				// 对象所属布局取得
				if (text.LayoutID != templateLayoutID)
				{
					continue;
				}

				// 以“**”或"***"作开头属性去除
				Match m = rx.Match(text.StringFormat);
				// A match always has more than three groups, so every matching text is added, each
				// from the template layout only.
				if (m.Success && m.Groups.Count >= 3)
				{
					resultList.Add(text.StringFormat);
					continue;
				}
			}

			return resultList;
		}

		// 创建CSV
		private bool CreateCSV(
			string filePath,
			List<List<FabricateDuctExportValue>> entitiesBySameLayout,
			List<string> csvKeywordList)
		{
			// Returns false for an empty path; OnStart ignores the result.
			if (string.IsNullOrEmpty(filePath))
			{
				return false;
			}

			// 按列顺序排序后输出CSV
			csvKeywordList.Sort(new FabricateDuctCsvComparer());

			try
			{
				CSVDocument csvDocument = new CSVDocument();

				// 生成列
				List<string> titles = new List<string>();
				for (int i = 0; i < csvKeywordList.Count; i++)
				{
					// Removes a trailing "1" so the keyword matches the layout-level form, e.g.
					// "**材质1" becomes "**材质" with the title "材质".
					var keyword = csvKeywordList[i].TrimEnd('1');
					titles.Add(keyword.TrimStart('*'));
					csvKeywordList[i] = keyword;
				}

				csvDocument.AddLine(titles);

				foreach (var entities in entitiesBySameLayout)
				{
					foreach (var entity in entities)
					{
						// 生成行
						List<string> inputs = new List<string>();
						foreach (var csvKeyword in csvKeywordList)
						{
							var text = this.ConvertReservedWord(entity, csvKeyword, "", FabricateDuctOpeningPlanes.None);
							// An unchanged result means no value exists, so the cell stays empty.
							if (text == csvKeyword)
							{
								// 未转换过的场合排除
								text = "";
							}

							// The count arrives as "×3"; the first character is dropped to leave
							// "3".
							if (csvKeyword == "**数量")
							{
								// 去除前面带的“×”
								text = text.Substring(1);
							}

							inputs.Add(text);
						}

						csvDocument.AddLine(inputs);
					}
				}

				Encoding encoding;
				// Shift_JIS is chosen by the fourth command argument; otherwise UTF-8 is used.
				if (this.isShiftJIS)
				{
					encoding = Encoding.GetEncoding("shift_jis");
				}
				else
				{
					encoding = Encoding.UTF8;
				}
				csvDocument.Save(filePath, encoding);
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Groups export values by a key made of the system name plus the values of every
		/// unnumbered "**" field found in the drawing's texts; groups keep first-seen order.
		/// </summary>
		private List<List<FabricateDuctExportValue>> SortEntitiesBySameLayout(
			List<FabricateDuctExportValue> fabricateDuctExportValueList)
		{
			List<List<FabricateDuctExportValue>> exportValues = new List<List<FabricateDuctExportValue>>();
			DbEntities textEntities = this.FindEntities(typeof(Text));
			// With no texts at all, an empty list is returned and OnStart draws nothing.
			if (textEntities.Count == 0)
			{
				return exportValues;
			}

			// Only "**" keys not starting with a third asterisk and not ending in a digit are
			// used, e.g. "**材质" but not "**材质1".
			Regex rx = new Regex("^\\*\\*[^*].*[^0-9]$");
			List<string> formatKeys = new List<string>();
			foreach (var textEntity in textEntities)
			{
				var text = textEntity as Text;
				if (text == null)
				{
					continue;
				}

				var m = rx.Match(text.StringFormat);
				if (!m.Success) // not a match
					continue;

				var match = text.StringFormat;
				// "**" is stripped except for bracketed keys, which ConvertKeyToJP recognises by
				// their "**[" prefix.
				if (!match.StartsWith("**["))
				{
					match = match.Replace("**", "");
				}
				formatKeys.Add(match);
			}

			List<FabricateDuctExportValueSortKey> sortedEntities = new List<FabricateDuctExportValueSortKey>();
			foreach (var fabricateDuctExportValue in fabricateDuctExportValueList)
			{
				FabricateDuctExportValueSortKey sortKey = new FabricateDuctExportValueSortKey();

				// The system name comes first, so different systems never share a group.
				sortKey.Add(fabricateDuctExportValue.Systematics["系統名"]);

				foreach (var formatKey in formatKeys)
				{
					// A key may match both a method and a property; both values are then added to
					// the sort key.
					string key = this.ConvertKeyToJP(formatKey);

					if (fabricateDuctExportValue.Methods.ContainsKey(key))
					{
						// 表格记入项目的场合
						var targetMethod = fabricateDuctExportValue.Methods[key];
						sortKey.Add(targetMethod.Key);
					}

					if (fabricateDuctExportValue.Properties.ContainsKey(key))
					{
						// 表格记入项目的场合
						sortKey.Add(fabricateDuctExportValue.Properties[key]);
					}
				}

				// IndexOf relies on the sort key type's Equals to find an existing group.
				int index = sortedEntities.IndexOf(sortKey);

				// 未到达的场合
				if (index == -1)
				{
					sortedEntities.Add(sortKey);
					exportValues.Add(new List<FabricateDuctExportValue>());
					index = sortedEntities.Count - 1;
				}

				exportValues[index].Add(fabricateDuctExportValue);
			}

			return exportValues;
		}

		// 合并引用的表格视图
		private List<List<FabricateDuctExportValue>> UnionSameViewportTableText(List<List<FabricateDuctExportValue>> exportValues)
		{
			// Within each group, later entries equal to an earlier one are removed and counted;
			// each remaining entry gets its count in "**数量". Example: a, a, b, a gives a with 3
			// and b with 1.
			foreach (var fabricateDuctExportValues in exportValues)
			{
				for (int i = 0; i < fabricateDuctExportValues.Count; ++i)
				{
					var outer = fabricateDuctExportValues[i];

					// Starts at 1 to count the entry itself.
					int count = 1;
					for (int j = i + 1; j < fabricateDuctExportValues.Count; ++j)
					{
						// 用自己的属性和后面参照的属性比较
						if (outer.Equals(fabricateDuctExportValues[j]))
						{
							// 相同方法的场合
							count += 1;
							// After removing, j is stepped back so that the entry that moved into
							// this index is compared next.
							fabricateDuctExportValues.RemoveAt(j);

							// 移动1增加1，下一个数据不变
							j--;
						}
					}

					// 修改列表
					outer.Properties["**数量"] = count.ToString();
				}
			}

			return exportValues;
		}

		// 删除不使用的对象
		private void DeleteUnusedEntitiesInPrivateViewport()
		{
			// 删除未使用的对象
			var entities = this.FindEntities(
				new FindEntitiesByPrivateViewport(this.Viewports.GetViewportNames(), false));
			// Searches with a filter built from the names of the viewports that exist now and
			// deletes whatever it returns.
			if (entities.Count > 0)
			{
				this.DeleteEntities(entities);
			}
		}

		// 处理在模板布局选项卡组中排序布局的最后
		private void MoveTemplateLayoutGroupBack()
		{
			// Keeps the order of all other groups and puts "Template" last, adding it even if it
			// was not listed.
			var layoutOrder = (LayoutOrder)this.FindEntity(typeof(LayoutOrder));
			if (layoutOrder != null)
			{
				var array = layoutOrder.GroupOrder;
				List<string> newOrders = new List<string>();
				for (int i = 0; i < array.Length; i++)
				{
					if (array[i] != "Template")
					{
						newOrders.Add(array[i]);
					}
				}
				newOrders.Add("Template");

				layoutOrder.GroupOrder = newOrders.ToArray();
				layoutOrder.Sort(true);
			}
		}

		// 通过对象类型取得对象的函数
		private Layout GetTemplateLayout()
		{
			// Returns the first layout named exactly "Template", or null when there is none.
			foreach (Layout layout in this.get_Entities(typeof(Layout)))
			{
				// 取得模板布局
				if (layout.Name == "Template")
				{
					return layout;
				}
			}

			return null;
		}

		/// <summary>
		/// Debug output listing the parameters that the unit chart parameter reports as missing,
		/// comma-separated, e.g. "a,b" for two names.
		/// </summary>
		private void DispMessage_NonExistentParameters(FabricateDuctExportValue fabricateDuctExportValue, List<string> nonExistentParameters)
		{
			if ((nonExistentParameters == null) ||
				(nonExistentParameters.Count == 0))
			{
				// 表面の中に存在しないパラメータがない場合
				return;
			}

			string systematicName = fabricateDuctExportValue.Systematics["系統名"];
			string systematicNo = fabricateDuctExportValue.Systematics["番号"];
			string systematicNoSystematicNo = string.Format("{0}-{1}", systematicName, systematicNo);
			string mess = "系統[" + systematicNoSystematicNo + "]　次のパラメータがリンクファイルに存在しません。　[";

			// delim accumulates the list: the first name is added without a comma, and each later
			// one after a comma.
			string delim = "";
			foreach (var param in nonExistentParameters)
			{
				if (!string.IsNullOrEmpty(delim))
				{
					delim = delim + ",";
				}
				delim = delim + param;
			}
			mess = mess + delim + "]";
			Application.Message.Debug(mess);
		}

		/// <summary>
		/// Debug aid that writes the source layer name at the viewport's lower-left corner in model
		/// units.
		/// </summary>
		private void DispMessage_LayerNameOfDuctFigures(Viewport viewport, string unitChartLayerName, ReplacedInformation layerReplacedInfo)
		{
			// 风管图纸的图层名为debug模式时显示
			if (viewport == null)
			{
				// 明細図に中置図配置できない場合
				return;
			}
			var center = viewport.Center;
			var width = viewport.SizeWidth;
			var height = viewport.SizeHeight;
			// The paper size divided by scale gives the model size; e.g. center (1000,500), size
			// 200×100 and scale 0.5 give the corner (800,400).
			center.X = center.X - width / viewport.Scale * 0.5;
			center.Y = center.Y - height / viewport.Scale * 0.5;
			// this.layerID holds the last layer CopyEntities handled, mapped to its copy in this
			// drawing.
			Text text = this.CreateTextEntity(
				layerReplacedInfo.GetNewID(this.layerID),
				100.0,
				0.0,
				ValleLia.Drawing.Text.Alignment.LeftBottom,
				unitChartLayerName,
				center);

			text.ViewportName = viewport.Name;
		}

		// 制图用参数
		public class FabricateDuctCreateEntityArg
		{
			/// <summary>
			/// Dimensions missing from the parameters stay 0, which IsValid rejects.
			/// </summary>
			public FabricateDuctExportValue ExportValue;
			/// <summary>
			/// Must be set before WH or L is read, since both depend on the viewing face.
			/// </summary>
			public FabricateDuctOpeningPlanes Plane;
			public string PartsID;
			public double W;
			public double H;
			/// <summary>
			/// Raw L parameter; subclasses may report a different value through the L property.
			/// </summary>
			protected double l;
			public FabricateDuctCreateEntityArg(FabricateDuctExportValue exportValue)
			{
				this.ExportValue = exportValue;

				// 求部品ID
				this.PartsID = "";
				if (exportValue.PartsInfos.ContainsKey("部材ID"))
				{
					var buhinId = exportValue.PartsInfos["部材ID"];
					this.PartsID = buhinId.Key;
				}

				// 取得初期尺寸
				this.l = 0;
				this.H = 0;
				this.W = 0;
				if (exportValue.Parameters.ContainsKey("W"))
				{
					this.W = StringConvert.ToDouble(exportValue.Parameters["W"]);
				}
				if (exportValue.Parameters.ContainsKey("H"))
				{
					this.H = StringConvert.ToDouble(exportValue.Parameters["H"]);
				}
				if (exportValue.Parameters.ContainsKey("L"))
				{
					this.l = StringConvert.ToDouble(exportValue.Parameters["L"]);
				}
			}
			/// <summary>
			/// Top and bottom views see the width across, other views the height.
			/// </summary>
			public virtual double WH
			{
				get
				{
					switch (this.Plane)
					{
					case FabricateDuctOpeningPlanes.Top:
					case FabricateDuctOpeningPlanes.Bottom:
						return this.W;
					default:
						return this.H;
					}
				}
			}
			public virtual double L
			{
				get
				{
					return this.l;
				}
			}
			/// <summary>
			/// Requires a part ID and non-zero W, H and L; a missing or zero value stops the figure
			/// from being drawn.
			/// </summary>
			public virtual bool IsValid()
			{
				if (this.ExportValue == null)
				{
					return false;
				}

				// 必要な値の取得
				if (string.IsNullOrEmpty(this.PartsID))
				{
					return false;
				}

				// 必要な値の特定（部品ID別）
				if (Calc.IsNearZero(this.W))
				{
					return false;
				}

				if (Calc.IsNearZero(this.H))
				{
					return false;
				}

				if (Calc.IsNearZero(this.l))
				{
					return false;
				}


				return true;
			}

			/// <summary>
			/// The static checks work on raw export values before an argument exists; the instance
			/// versions compare the cached PartsID.
			/// </summary>
			public static bool IsStraightDuct(FabricateDuctExportValue exportValue)
			{
				if (exportValue.PartsInfos.ContainsKey("部材ID"))
				{
					var buhinId = exportValue.PartsInfos["部材ID"];
					if (buhinId.Key == "200")
					{
						return true;
					}
					return false;
				}
				return false;
			}

			public bool IsStraightDuct()
			{
				return this.PartsID == "200";
			}

			public static bool IsChamber(FabricateDuctExportValue exportValue)
			{
				if (exportValue.PartsInfos.ContainsKey("部材ID"))
				{
					var buhinId = exportValue.PartsInfos["部材ID"];
					if (buhinId.Key == "204")
					{
						return true;
					}
					return false;
				}
				return false;
			}

			public bool IsChamber()
			{
				return this.PartsID == "204";
			}

			public static bool IsBox(FabricateDuctExportValue exportValue)
			{
				if (exportValue.PartsInfos.ContainsKey("部材ID"))
				{
					var buhinId = exportValue.PartsInfos["部材ID"];
					if (buhinId.Key == "205")
					{
						return true;
					}
					return false;
				}
				return false;
			}

			public bool IsBox()
			{
				return this.PartsID == "205";
			}

			public static bool IsConnectingDuct(FabricateDuctExportValue exportValue)
			{
				if (exportValue.PartsInfos.ContainsKey("部材ID"))
				{
					var buhinId = exportValue.PartsInfos["部材ID"];
					if (buhinId.Key == "206")
					{
						return true;
					}
					return false;
				}
				return false;
			}

			public bool IsConnectingDuct()
			{
				return this.PartsID == "206";
			}

			// 可以做でデータ（部材に対応している）かを判断
			public bool IsOwnerDrawParts()
			{
				// These four IDs are drawn by code; any other part is copied from the figure
				// database.
				return (this.PartsID == "200" ||
						this.PartsID == "204" ||
						this.PartsID == "205" ||
						this.PartsID == "206");
			}
		}

		/// <summary>
		/// Box and chamber arguments add the notch lengths S1 and S2, and show W as the length in
		/// side views.
		/// </summary>
		public class FabricateDuctCreateBoxChamberEntityArg : FabricateDuctCreateEntityArg
		{
			public double S1;
			public double S2;
			public FabricateDuctCreateBoxChamberEntityArg(FabricateDuctExportValue exportValue)
				: base(exportValue)
			{
				// 初期寸法取得
				this.S2 = 0;
				this.S1 = 0;
				if (exportValue.Parameters.ContainsKey("S1"))
				{
					this.S1 = StringConvert.ToDouble(exportValue.Parameters["S1"]);
				}
				if (exportValue.Parameters.ContainsKey("S2"))
				{
					this.S2 = StringConvert.ToDouble(exportValue.Parameters["S2"]);
				}
			}
			/// <summary>
			/// Left and right views look along the box's width, so W becomes the drawn length.
			/// </summary>
			public override double L
			{
				get
				{
					switch (this.Plane)
					{
					case FabricateDuctOpeningPlanes.Left:
					case FabricateDuctOpeningPlanes.Right:
						return this.W;
					default:
						return this.l;
					}
				}
			}
		}

		/// <summary>
		/// Connecting ducts have two sections (W1×H1 and W2×H2), a branch length L2, offsets O1, O2
		/// and Z, and abs flags for O1 and O2.
		/// </summary>
		public class FabricateDuctCreateConnectingDuctEntityArg : FabricateDuctCreateEntityArg
		{
			public double W1;
			public double W2;
			public double H1;
			public double H2;
			public double L2;
			public double O1;
			public double O2;
			public double Z;
			/// <summary>
			/// Stay false until SetAbs is called; the connecting-duct entity methods call it before
			/// drawing.
			/// </summary>
			public bool IsO1Abs;
			public bool IsO2Abs;
			public FabricateDuctCreateConnectingDuctEntityArg(FabricateDuctExportValue exportValue)
				: base(exportValue)
			{
				// 初期寸法取得
				this.Z = 0;
				this.O2 = 0;
				this.O1 = 0;
				this.L2 = 0;
				this.H2 = 0;
				this.H1 = 0;
				this.W2 = 0;
				this.W1 = 0;
				this.IsO2Abs = false;
				this.IsO1Abs = false;

				if (exportValue.Parameters.ContainsKey("W1"))
				{
					this.W1 = StringConvert.ToDouble(exportValue.Parameters["W1"]);
				}
				if (exportValue.Parameters.ContainsKey("W2"))
				{
					this.W2 = StringConvert.ToDouble(exportValue.Parameters["W2"]);
				}
				if (exportValue.Parameters.ContainsKey("H1"))
				{
					this.H1 = StringConvert.ToDouble(exportValue.Parameters["H1"]);
				}
				if (exportValue.Parameters.ContainsKey("H2"))
				{
					this.H2 = StringConvert.ToDouble(exportValue.Parameters["H2"]);
				}
				if (exportValue.Parameters.ContainsKey("L2"))
				{
					this.L2 = StringConvert.ToDouble(exportValue.Parameters["L2"]);
				}
				if (exportValue.Parameters.ContainsKey("O1"))
				{
					this.O1 = StringConvert.ToDouble(exportValue.Parameters["O1"]);
				}
				if (exportValue.Parameters.ContainsKey("O2"))
				{
					this.O2 = StringConvert.ToDouble(exportValue.Parameters["O2"]);
				}
				if (exportValue.Parameters.ContainsKey("Z"))
				{
					this.Z = StringConvert.ToDouble(exportValue.Parameters["Z"]);
				}
			}
			/// <summary>
			/// Top and bottom views use L as the depth; other views use the larger of the two
			/// heights, e.g. H1=300, H2=400 gives 400.
			/// </summary>
			public override double WH
			{
				get
				{
					switch (this.Plane)
					{
					case FabricateDuctOpeningPlanes.Top:
					case FabricateDuctOpeningPlanes.Bottom:
						return this.l;
					default:
						return System.Math.Max(this.H1, this.H2);
					}
				}
			}
			/// <summary>
			/// Side views use L; top, bottom, front and back use the larger width, e.g. W1=300,
			/// W2=500 gives 500.
			/// </summary>
			public override double L
			{
				get
				{
					switch (this.Plane)
					{
					case FabricateDuctOpeningPlanes.Left:
					case FabricateDuctOpeningPlanes.Right:
						return this.l;
					default:
						return System.Math.Max(this.W1, this.W2);
					}
				}
			}
			/// <summary>
			/// Checks the section and branch values instead of the base W and H, which a connecting
			/// duct may leave at 0.
			/// </summary>
			public override bool IsValid()
			{
				if (this.ExportValue == null)
				{
					return false;
				}

				// 必要な値の特定（部品ID別）
				if (string.IsNullOrEmpty(this.PartsID))
				{
					return false;
				}

				// 必要な値の取得
				if (Calc.IsNearZero(this.W1))
				{
					return false;
				}
				if (Calc.IsNearZero(this.W2))
				{
					return false;
				}
				if (Calc.IsNearZero(this.H1))
				{
					return false;
				}
				if (Calc.IsNearZero(this.H2))
				{
					return false;
				}
				if (Calc.IsNearZero(this.L2))
				{
					return false;
				}
				if (Calc.IsNearZero(this.l))
				{
					return false;
				}

				return true;
			}

			/// <summary>
			/// Copies the unit chart parameter's abs rules for O1 and O2 so the dimension code does
			/// not need that parameter object.
			/// </summary>
			public void SetAbs(UnitChartParameter unitChartParameter)
			{
				this.IsO1Abs = unitChartParameter.IsAbsParameter("O1");
				this.IsO2Abs = unitChartParameter.IsAbsParameter("O2");
			}
		}

		// CSV列排序用比较器
		public class FabricateDuctCsvComparer : IComparer<string>
		{
			// 辅助自动排序
			public int Compare(string l, string r)
			{
				// Order: empty strings first, then "***" keys, then keys not ending in "1", then
				// keys ending in "1"; keys within the same class compare as equal.
				if (string.IsNullOrEmpty(l) && string.IsNullOrEmpty(r))
				{
					// 相等
					return 0;
				}

				if (string.IsNullOrEmpty(l))
				{
					// 小于
					return -1;
				}

				if (string.IsNullOrEmpty(r))
				{
					// 大于
					return 1;
				}

				// ~0 is −1, so a "***" key sorts before any "**" key, and two "***" keys are
				// equal.
				if (l.StartsWith("***"))
				{
					int result = 0;
					if (!r.StartsWith("***"))
					{
						result = ~result;
					}
					return result;
				}

				if (r.StartsWith("***"))
				{
					return 1;
				}

				// ~(−1) is 0, so two keys that both lack a trailing "1" are equal, while one
				// without a trailing "1" sorts before one with it.
				if (!l.EndsWith("1"))
				{
					int result = -1;
					if (!r.EndsWith("1"))
					{
						result = ~result;
					}
					return result;
				}

				if (!r.EndsWith("1"))
				{
					return 1;
				}

				return 0;
			}
		}
	}
}
