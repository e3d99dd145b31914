/*
 * Builds unit chart layouts from a saved drawing. It loads a composite drawing from the temporary
 * directory and pastes its entities into the current document. It then groups them into
 * systematics and, for each systematic listed in the loaded settings, copies the "Template" layout
 * and fills its chart slots with a drawing of that systematic and a bill of joints and pipes.
 * OnInitialize runs first to read the NoSave flag and the optional XML file name. OnStart then
 * drives LoadFile, CopyLayout, CopyEntities and SetText in that order for every page and slot. The
 * layoutID field is shared state that each search helper sets just before FindEntities so the
 * callbacks can filter by layout, and a ResumeInfo object carries row counters between slots so an
 * overflowing table spills onto later slots and pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Layer = ValleLia.Entities.Drawing.Layer;
using Layout = ValleLia.Entities.Drawing.Layout;
using Measure = ValleLia.Entities.General.Measure;
using Point = ValleLia.Math.Point;
using Text = ValleLia.Entities.General.Text;
using Viewport = ValleLia.Entities.Drawing.Viewport;
using Document = ValleLia.Databases.Document;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Command that turns the systematics of a saved drawing into unit chart layouts. All the work
	/// happens in OnStart; the private helpers below share the layoutID field, the loaded database
	/// and the pasted entities.
	/// </summary>
	public class UnitChartLoad : FabricateCommand
	{
		/// <summary>
		/// Layout filter read by FindEntitiesCallback and FindViewportEntitiesCallback. The
		/// callbacks take no parameter of their own, so CopyLayout, SetText, DeleteFormatText and
		/// GetViewport each set this field immediately before calling FindEntities; reordering
		/// those two steps would search the wrong layout.
		/// </summary>
		private uint layoutID;

		private string viewportName;

		/// <summary>
		/// Database read from UnitChart.reb by LoadFile. OnStart reads the chart settings, the list
		/// of systematics and the enable flags from it, then closes it once all layouts are built,
		/// so nothing may use it after that point.
		/// </summary>
		private Database loadDatabase;

		/// <summary>
		/// Maps a spec item's inner text to its Weld attribute value. It is filled once in the
		/// constructor; GetDB returns 0 when it is null and IsHousing tests its values.
		/// </summary>
		private Dictionary<string, int> weldDic;

		/// <summary>
		/// Vertical distance between bill rows in SetText. It is read from the UnitChartRowHeight
		/// setting with a default of 6.0, and each row is placed this much lower than the previous
		/// one.
		/// </summary>
		private double rowHeight;

		/// <summary>
		/// Number of chart slots per layout page, found by GetUnitChartCount from the highest
		/// numbered system-name placeholder in the document.
		/// </summary>
		private int chartCount;

		/// <summary>
		/// Entities created in this document from the loaded file. OnStart rebinds their private
		/// viewport names to the template viewport. At the end the facility, Container and
		/// SystematicOrder entities among them are deleted, leaving only the copies placed on chart
		/// layouts.
		/// </summary>
		private DbEntities loadEntities;

		/// <summary>
		/// Set by the NoSave argument; when true the document is neither saved nor purged after the
		/// charts are built.
		/// </summary>
		private bool noSave;

		/// <summary>
		/// First of the flags read by OnStart for CreateSystematicNoText. Each comes from a
		/// UnitChart setting of the loaded database with a default of true and covers, in turn,
		/// numbers, measures, and valve, joint, flange and packing labels.
		/// </summary>
		private bool createNumberText;

		private bool createMeasure;

		private bool createValveText;

		private bool createJointText;

		private bool createFlangeText;

		private bool createPackingText;

		private WeldDBSettings weldDBs;

		private FablicateDBSettings flareDBs;

		private FablicateDBSettings groovingDBs;

		private FablicateDBSettings expansionDBs;

		private FablicateDBSettings clincherDBs;

		private FablicateDBSettings burringDBs;

		private FablicateDBSettings bendDBs;

		/// <summary>
		/// Path of the XML file given as the third argument. OutPutXML appends the old-to-new
		/// entity ID table to it during pasting, and GetExportProperties later reads properties and
		/// that table back.
		/// </summary>
		private string xmlTempFileName;

		/// <summary>
		/// Distance a measure's text is shifted off its line. MeasureTextOffsetTwice is used where
		/// a wedge measure already exists for that entity, so the second measure sits twice as far
		/// out.
		/// </summary>
		private const double MeasureTextOffsetBase = 200.0;

		private const double MeasureTextOffsetTwice = 400.0;

		/// <summary>
		/// Builds the weld table from SpecList_CN.xml before the command runs. Only the one
		/// Construction node matched by the XPath is read; nothing is added when it is missing.
		/// </summary>
		public UnitChartLoad()
		{
			weldDic = new Dictionary<string, int>();
			XmlLoader xmlLoader = new XmlLoader("SpecList_CN.xml");
			XmlNode node = xmlLoader.GetNode("//root:Construction[attribute::Kind=\"配管用\"]");
			if (node != null && node.ChildNodes != null)
			{
				foreach (XmlNode childNode in node.ChildNodes)
				{
					// Comment nodes are skipped here because XmlComment nodes carry no attributes
					// and would otherwise reach the Attributes lookup below.
					if (childNode.NodeType == XmlNodeType.Comment)
					{
						continue;
					}
					// A child without a Weld attribute adds nothing. A repeated inner text keeps
					// the last value seen, since the indexer overwrites.
					if (childNode.Attributes["Weld"] != null)
					{
						// Example: a child with inner text X and Weld="4" stores weldDic["X"] = 4,
						// which IsHousing then treats as a match.
						weldDic[childNode.InnerText] = StringConvert.ToInt32(childNode.Attributes["Weld"].InnerText);
					}
				}
			}
		}

		/// <summary>
		/// Reads the command arguments. args[1] equal to NoSave suppresses the final save and
		/// purge, and args[2], when present, names the XML file. The selection is cleared first,
		/// and returning true lets OnStart run.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();
			if (args.Length > 1 && args[1] == "NoSave")
			{
				noSave = true;
			}
			if (args.Length > 2)
			{
				xmlTempFileName = args[2];
			}
			return true;
		}

		public override void OnStart()
		{
			// LoadFile must succeed before anything else, because every later step reads
			// loadDatabase or the pasted entities. On failure the command ends without creating
			// layouts.
			if (!LoadFile())
			{
				Application.Message.Error("无法打开已保存的单元图图纸。");
				CommandEnd();
				return;
			}
			// The template layout is the source for every chart page. Without one there is nothing
			// to copy, so the command stops here with the loaded entities already pasted.
			Layout templateLayout = GetTemplateLayout();
			if (templateLayout == null)
			{
				Application.Message.Error("未找到模板布局。布局名需要\"Template\"布局。");
				CommandEnd();
				return;
			}
			Systematics systematics = new Systematics(false);
			BeginBufferingOfEntities();
			// Systematics are built from every entity now in the document, including those just
			// pasted by LoadFile.
			systematics.Add(FindEntities(), true);
			EndBufferingOfEntities();
			// Hide flags are settled before any entities are gathered. UpdateUnitChartHide sets
			// them, then UpdateUnitChartHidePacking clears them again for single-node flanges and
			// packings, so GetSystematicEntities treats those as normal entities rather than
			// overlap.
			systematics.UpdateUnitChartHide();
			UpdateUnitChartHidePacking(systematics);
			// Overlap grouping runs only when UnitChart.Overlap is true in the loaded drawing's
			// settings, which is the default.
			if (loadDatabase.Settings.GetBoolean("UnitChart.Overlap", true))
			{
				systematics.UpdateSystematicOverlap();
			}
			// GetDB returns the weld total for each systematic and, as a side effect, fills the
			// weld and fabrication lists of its numbered pipes that SetText later prints. It must
			// therefore run before any SetText call.
			foreach (Systematic systematic in systematics.SystematicsDic.Values)
			{
				systematic.WeldDB = GetDB(systematic);
			}
			createNumberText = loadDatabase.Settings.GetBoolean("UnitChart.NumberText", true);
			createMeasure = loadDatabase.Settings.GetBoolean("UnitChart.Measure", true);
			createValveText = loadDatabase.Settings.GetBoolean("UnitChart.Valve", true);
			createJointText = loadDatabase.Settings.GetBoolean("UnitChart.Joint", true);
			createFlangeText = loadDatabase.Settings.GetBoolean("UnitChart.Flange", true);
			createPackingText = loadDatabase.Settings.GetBoolean("UnitChart.Packing", true);
			// Only systematics named under UnitChart.Systematics.0 up to Count-1 are drawn. A
			// missing entry adds the empty string, and a Count of 0 draws nothing, while the error
			// message appears only when the document has no systematics at all.
			Dictionary<string, string> targetSystematics = new Dictionary<string, string>();
			int systematicCount = loadDatabase.Settings.GetInt32("UnitChart.Systematics.Count", 0);
			for (int i = 0; i < systematicCount; i++)
			{
				string systematicName = loadDatabase.Settings.GetString("UnitChart.Systematics." + i, "");
				targetSystematics[systematicName] = systematicName;
			}
			SystematicOrder systematicOrder = null;
			// Drawing order comes from the first SystematicOrder entity found. If the document has
			// none, a new one is created, so Sort receives an order object either way.
			DbEntities orderEntities = FindEntities(typeof(SystematicOrder));
			if (orderEntities != null && orderEntities.Count > 0)
			{
				foreach (SystematicOrder order in orderEntities.Values)
				{
					systematicOrder = order;
					break;
				}
			}
			if (systematicOrder == null)
			{
				systematicOrder = (SystematicOrder)CreateEntity(typeof(SystematicOrder));
			}
			systematics.Sort(systematicOrder.Order);
			uint firstLayoutID = 0u;
			// Name of the template's first chart viewport, falling back to Template when the
			// template layout has no matching viewport. Pasted entities with private viewports are
			// rebound to this name.
			string templateViewportName = "Template";
			List<Viewport> templateViewports = GetViewport(templateLayout.ID, 0);
			if (templateViewports != null && templateViewports.Count > 0)
			{
				templateViewportName = templateViewports[0].Name;
			}
			foreach (DbEntity loadEntity in loadEntities.Values)
			{
				if (loadEntity is IPrivateViewport privateViewport)
				{
					privateViewport.SetViewportName(ToViewportName(templateViewportName));
				}
			}
			rowHeight = Settings.GetDouble("UnitChartRowHeight", 6.0);
			// chartCount slots fit on one page. If no system-name placeholder exists it is 0, and
			// chartNo then returns to 0 after every chart, giving each chart its own page.
			chartCount = GetUnitChartCount();
			Dictionary<uint, ExportProperty> propertyDic = null;
			// Exported properties are read only when an XML file was named. After a successful
			// read the file is deleted unless the UnitChartEntityIDs debug switch is set.
			if (!string.IsNullOrEmpty(xmlTempFileName))
			{
				propertyDic = GetExportProperties(xmlTempFileName);
				if (propertyDic != null && !Application.get_Debug("UnitChartEntityIDs"))
				{
					Application.Temporary.DeleteFile(xmlTempFileName);
				}
			}
			if (systematics.SystematicsDic.Count > 0)
			{
				// chartLayoutID and chartNo persist across systematics, so the next systematic
				// continues on the same page in the next free slot instead of starting a new
				// layout.
				uint chartLayoutID = 0u;
				int chartNo = 0;
				foreach (string systematicName in systematics.SystematicNames)
				{
					if (!targetSystematics.ContainsKey(systematicName))
					{
						continue;
					}
					// Each systematic starts with a fresh ResumeInfo. IsResume stays true while
					// its table overflows, repeating the do loop on the following slots.
					ResumeInfo resumeInfo = new ResumeInfo();
					resumeInfo.IsResume = false;
					resumeInfo.IsFirstSystematicsPerPage = false;
					int pageNo = 0;
					do
					{
						// Slot 0 means a new page: a layout is copied from the template and named
						// after the systematic and its overlaps, with a page suffix from the
						// second page on. Example: systematic A overlapping B on its third page
						// gives A(3)、B(3).
						if (chartNo == 0)
						{
							string pageSuffix = string.Empty;
							if (pageNo > 0)
							{
								pageSuffix = $"({pageNo + 1})";
							}
							string layoutName = systematics.SystematicsDic[systematicName].Name + pageSuffix;
							foreach (string overlapSystematicName in systematics.SystematicsDic[systematicName].OverlapSystematicNames)
							{
								layoutName = layoutName + "、";
								layoutName += $"{overlapSystematicName}{pageSuffix}";
							}
							chartLayoutID = CopyLayout(templateLayout, layoutName);
							resumeInfo.IsFirstSystematicsPerPage = true;
						}
						else if (!resumeInfo.IsResume)
						{
							if (FindEntity(chartLayoutID) is Layout layout)
							{
								layout.Name += string.Format("、{0}", systematics.SystematicsDic[systematicName].NameWithOverlap);
							}
							resumeInfo.IsFirstSystematicsPerPage = false;
						}
						// A fresh chart resets the row counters and copies the systematic's
						// entities into the slot viewports. A continuation slot instead deletes
						// its viewports, because only the remaining table rows are written there.
						if (!resumeInfo.IsResume)
						{
							resumeInfo.JointSums = 0;
							resumeInfo.Pipes = 0;
							resumeInfo.PipeName = string.Empty;
							resumeInfo.JointName = string.Empty;
							CopyEntities(chartLayoutID, systematics.SystematicsDic[systematicName], chartNo);
						}
						else
						{
							List<Viewport> viewports = GetViewport(chartLayoutID, chartNo);
							if (viewports != null)
							{
								foreach (Viewport viewport in viewports)
								{
									viewport.Delete();
								}
							}
						}
						// SetText reports Overflow when the block row limit was reached with rows
						// left over. That becomes IsResume and makes the loop fill the next slot
						// with the remaining rows.
						resumeInfo.IsResume = SetText(chartLayoutID, systematics.SystematicsDic[systematicName], chartNo, resumeInfo, propertyDic) == SetTextCode.Overflow;
						// The first layout that receives a chart is remembered so it can be
						// selected once everything is built.
						if (firstLayoutID == 0)
						{
							firstLayoutID = chartLayoutID;
						}
						// Slots wrap per page. Example with chartCount 2: slots 0 and 1 are
						// filled, then chartNo returns to 0, leftover placeholders on the full
						// page are deleted and the next chart opens a new layout.
						chartNo++;
						if (chartNo >= chartCount)
						{
							chartNo = 0;
							DeleteFormatText(chartLayoutID);
							pageNo++;
						}
					}
					while (resumeInfo.IsResume);
				}
				// The last page may be only partly filled, so its remaining placeholders are
				// removed here as well.
				DeleteFormatText(chartLayoutID);
			}
			else
			{
				Application.Message.Error("绘制单元图的系统不存在。");
			}
			// Finishing order: close the loaded database, hide the template tab, delete the pasted
			// originals, flush updates and show the first chart layout. The version setting is
			// stamped before the save command.
			loadDatabase.Close();
			templateLayout.TabHide = true;
			DeleteOriginalFacilityEntity();
			FlushUpdateEntities();
			SelectLayout(firstLayoutID);
			Settings.set_String("Application.Version", Application.Info.VersionText);
			if (!noSave)
			{
				Application.MainForm.OnCommand("Doc.SaveDocument");
			}
			// CommandEnd runs between the save and the purge, so the purge is issued only after
			// this command has ended.
			CommandEnd();
			if (!noSave)
			{
				Application.MainForm.OnCommand("Doc.Purge");
			}
		}

		/// <summary>
		/// Matches common entities placed on the layout held in layoutID. CopyLayout, SetText and
		/// DeleteFormatText pass it to FindEntities.
		/// </summary>
		private bool FindEntitiesCallback(DbEntity entity)
		{
			if (entity is CommonEntity commonEntity)
			{
				return commonEntity.LayoutID == layoutID;
			}
			return false;
		}

		/// <summary>
		/// Matches viewports belonging to the layout held in layoutID; used by GetViewport.
		/// </summary>
		private bool FindViewportEntitiesCallback(DbEntity entity)
		{
			if (entity is Viewport viewport)
			{
				return viewport.LayoutID == layoutID;
			}
			return false;
		}

		/// <summary>
		/// Matches viewports whose name equals the viewportName field.
		/// </summary>
		private bool FindViewportEntitiesCallback2(DbEntity entity)
		{
			if (entity is Viewport viewport)
			{
				return viewport.Name == viewportName;
			}
			return false;
		}

		/// <summary>
		/// Creates a visible copy of the template layout named newLayoutName and returns its ID, or
		/// 0 when there is no template. Viewports are rebuilt property by property. Every common
		/// entity of the template and the groups they belong to are then copied with layout and
		/// group IDs replaced, so the placeholder texts SetText fills exist on the new page.
		/// </summary>
		private uint CopyLayout(Layout templateLayout, string newLayoutName)
		{
			System.Drawing.SizeF paperSize = default(System.Drawing.SizeF);
			if (templateLayout != null)
			{
				paperSize.Height = templateLayout.PaperHeight;
				paperSize.Width = templateLayout.PaperWidth;
				Layout layout = (Layout)CreateEntity(templateLayout);
				layout.Name = newLayoutName;
				layout.PaperSize = paperSize;
				layout.TabHide = false;
				ValleLia.Drawing.Layout templateDrawingLayout = Layouts[templateLayout.ID];
				// Each template viewport is recreated on the new layout with the same name, so
				// GetViewport can later find the Template and TemplateN slots on the copy. Entries
				// whose ID resolves to no Viewport entity are skipped.
				foreach (ValleLia.Drawing.Viewport drawingViewport in templateDrawingLayout.ViewportList.List)
				{
					if (!(FindEntity(drawingViewport.ID) is Viewport viewport))
					{
						continue;
					}
					Viewport newViewport = (Viewport)CreateEntity(typeof(Viewport));
					newViewport.LayoutID = layout.ID;
					newViewport.Name = viewport.Name;
					newViewport.Scale = viewport.Scale;
					ValleLia.Math.View view = viewport.View;
					newViewport.View = view;
					System.Drawing.RectangleF range = viewport.Range;
					newViewport.Range = range;
					newViewport.MarginLeft = viewport.MarginLeft;
					newViewport.MarginTop = viewport.MarginTop;
					newViewport.MarginRight = viewport.MarginRight;
					newViewport.MarginBottom = viewport.MarginBottom;
					Point offset = viewport.Offset;
					newViewport.Offset = offset;
					// The sort number is taken as the maximum of the template's viewport list plus
					// one.
					newViewport.SortNo = templateDrawingLayout.ViewportList.GetMaximumSortNo() + 1;
					newViewport.EnabledGrid = viewport.EnabledGrid;
					newViewport.GridPitchPaperMode = viewport.GridPitchPaperMode;
					newViewport.GridPitch = viewport.GridPitch;
					Point gridOrigin = viewport.GridOrigin;
					newViewport.GridOrigin = gridOrigin;
					newViewport.EnabledPlanBasePoint = viewport.EnabledPlanBasePoint;
					newViewport.EnabledFloorHeightLine = viewport.EnabledFloorHeightLine;
					newViewport.ReferenceViewportNames = viewport.ReferenceViewportNames;
					newViewport.LayerMask = viewport.LayerMask;
					newViewport.ExternalLayerMask = viewport.ExternalLayerMask;
					newViewport.Clip = viewport.Clip;
					newViewport.HideEntityIDs = viewport.HideEntityIDs;
					newViewport.ShowEntityIDs = viewport.ShowEntityIDs;
					newViewport.Lock = viewport.Lock;
					newViewport.FloorMask = viewport.FloorMask;
					newViewport.ExternalFloorMask = viewport.ExternalFloorMask;
					newViewport.EnablePrint = viewport.EnablePrint;
					newViewport.FramePenColor = viewport.FramePenColor;
					newViewport.FramePenWidth = viewport.FramePenWidth;
					newViewport.FramePenPattern = viewport.FramePenPattern;
					newViewport.EnableViewportNamePrint = viewport.EnableViewportNamePrint;
					newViewport.ViewportNamePrint = viewport.ViewportNamePrint;
					newViewport.ViewportNamePosition = viewport.ViewportNamePosition;
					newViewport.ViewportNameColor = viewport.ViewportNameColor;
					newViewport.ViewportNameFontName = viewport.ViewportNameFontName;
					newViewport.ViewportNameSize = viewport.ViewportNameSize;
					newViewport.ViewportNameFontRatio = viewport.ViewportNameFontRatio;
					newViewport.ViewportNameBold = viewport.ViewportNameBold;
					newViewport.ViewportNameItalic = viewport.ViewportNameItalic;
					newViewport.ViewportNameDecoration = viewport.ViewportNameDecoration;
					newViewport.ViewportNameMargin = viewport.ViewportNameMargin;
					newViewport.SetAutoHiddenLineFromSettings();
				}
				// layoutID is switched to the template so that FindEntitiesCallback returns the
				// template's own entities for copying.
				layoutID = templateLayout.ID;
				DbEntities layoutEntities = FindEntities(FindEntitiesCallback);
				UInt32Collection groupIDs = new UInt32Collection();
				// Groups referenced by template entities are added, once each, so they are copied
				// together with their members.
				foreach (DbEntity layoutEntity in layoutEntities.Values)
				{
					if (layoutEntity is Entity entity && entity.GroupID != 0 && !groupIDs.Contains(entity.GroupID))
					{
						groupIDs.Add(entity.GroupID);
					}
				}
				foreach (uint groupID in groupIDs)
				{
					if (FindEntity(groupID) is ValleLia.Entities.Drawing.Group group)
					{
						layoutEntities.Add(group);
					}
				}
				// Layers are kept, groups and layouts are remapped, and private viewport names are
				// left alone; DefaultLayout points the copies at the new page.
				ReplacedInformation replacedInfo = new ReplacedInformation();
				replacedInfo.ReplaceLayer = false;
				replacedInfo.ReplaceGroup = true;
				replacedInfo.ReplaceLayout = true;
				replacedInfo.ReplacePrivateViewport = false;
				replacedInfo.DefaultLayout = layout.ID;
				CreateEntities(layoutEntities, replacedInfo);
				// The new layout is placed after the template in the layout order and selected
				// before its ID is returned.
				InsertLayoutOrder(templateLayout.ID, layout.ID);
				SelectLayout(layout.ID);
				return layout.ID;
			}
			return 0u;
		}

		/// <summary>
		/// Fills the placeholder texts of one chart slot on newLayoutID and adds one row of texts
		/// per joint group and per numbered pipe. Returns NoOperation for a null systematic or an
		/// empty layout, Overflow when UnitChartBlockRowCount stopped the rows early, and otherwise
		/// Normal. resumeInfo records how many rows were already printed, so a continuation slot
		/// begins where the previous one stopped.
		/// </summary>
		private SetTextCode SetText(uint newLayoutID, Systematic systematic, int chartNo, ResumeInfo resumeInfo, Dictionary<uint, ExportProperty> propertyDic)
		{
			if (systematic == null)
			{
				return SetTextCode.NoOperation;
			}
			// Slot placeholders carry the slot number as a suffix from the second slot on.
			// Example: chartNo 0 matches the bare placeholder, while chartNo 1 matches the same
			// text followed by 2.
			string chartStr = "";
			if (chartNo > 0)
			{
				chartStr = (chartNo + 1).ToString();
			}
			layoutID = newLayoutID;
			DbEntities layoutEntities = FindEntities(FindEntitiesCallback);
			if (layoutEntities != null && layoutEntities.Count != 0)
			{
				List<Text> rowTexts = new List<Text>();
				// Length of the three-character prefix stripped before a settings lookup. Example:
				// a text ***Foo looks up UnitChart.Foo.
				int prefixLength = "***".Length;
				bool hasJoints = false;
				// Joint groups are recomputed on every call. On a continuation slot the groups
				// already printed are removed from the front, so the list starts at the first
				// unprinted row. Example: JointSums 5 drops the first five groups.
				List<JointSum> jointSums = GetJointCount(systematic);
				if (jointSums != null)
				{
					int doneJointSums = resumeInfo.JointSums;
					if (doneJointSums > 0)
					{
						jointSums.RemoveRange(0, doneJointSums);
					}
					hasJoints |= jointSums.Count > 0;
				}
				// Every Text starting with ** is a candidate for exported properties.
				// SetPropertyText later copies those whose format equals a property key plus the
				// slot suffix.
				DbEntities propertyTexts = new DbEntities();
				foreach (DbEntity layoutEntity in layoutEntities.Values)
				{
					if (layoutEntity.GetType() != typeof(Text))
					{
						continue;
					}
					Text formatText = (Text)layoutEntity;
					if (formatText.StringFormat.StartsWith("**"))
					{
						propertyTexts.Add(formatText);
					}
				}
				// Property texts are written only when the XML supplied properties and the layout
				// has candidate texts; the regex is built only in that case.
				bool useProperties = propertyDic != null && propertyDic.Count != 0 && propertyTexts.Count != 0;
				Regex regex = null;
				if (useProperties)
				{
					regex = new Regex(PropertyKeyPattern);
				}
				foreach (DbEntity layoutEntity in layoutEntities.Values)
				{
					if (layoutEntity.GetType() != typeof(Text))
					{
						continue;
					}
					Text text = (Text)layoutEntity;
					// Texts without the ** prefix are fixed labels and stay untouched.
					if (!text.StringFormat.StartsWith("**") && !text.StringFormat.StartsWith("***"))
					{
						continue;
					}
					// Page-level placeholders are filled only in slot 0: the document name from
					// the loaded settings, today's date, and once-per-template properties. Later
					// slots on the same page find them already replaced.
					if (chartNo == 0)
					{
						if (text.StringFormat == "**图纸名" && loadDatabase != null)
						{
							text.StringFormat = loadDatabase.Settings.GetString("UnitChart.DocumentName", "**");
							continue;
						}
						if (text.StringFormat == "**日期")
						{
							// The date uses the year-month-day pattern given, e.g. 2024年3月5日,
							// without zero padding.
							text.StringFormat = DateTime.Today.ToString("yyyy年M月d日");
							continue;
						}
						if (IsOncePropertyForTemplate(text.StringFormat))
						{
							if (!useProperties)
							{
								continue;
							}
							// names[1] and names[2] from the pattern match rebuild the key
							// **[a][b]. The first entity in propertyDic holding that key supplies
							// the text; when none does, the placeholder stays and DeleteFormatText
							// later removes it.
							string[] names = null;
							if (!TryGetPropertyNameFormat(regex, text.StringFormat, ref names))
							{
								continue;
							}
							string closeBracket = "]";
							string key = "**[" + names[1] + closeBracket + "[" + names[2] + closeBracket;
							string propertyValue = null;
							foreach (uint entityID in propertyDic.Keys)
							{
								propertyValue = null;
								if (propertyDic[entityID].Properties.TryGetValue(key, out propertyValue))
								{
									text.StringFormat = propertyValue;
									break;
								}
							}
						}
					}
					if (text.StringFormat == "**系统名" + chartStr)
					{
						text.StringFormat = systematic.NameWithOverlap;
					}
					else if (!resumeInfo.IsResume && text.StringFormat == "**焊接DB" + chartStr)
					{
						double weldDB = systematic.WeldDB;
						if (weldDB != 0.0)
						{
							text.StringFormat = weldDB.ToString();
						}
					}
					else if (!resumeInfo.IsResume && text.StringFormat == "**翻边DB" + chartStr)
					{
						double sum = 0.0;
						bool hasPipeValue = systematic.GetFlareSum(ref sum);
						bool hasJointValue = false;
						if (hasJoints)
						{
							hasJointValue = GetJointFabricateValueALL("MethodFlare", jointSums, ref sum);
						}
						if (hasPipeValue || hasJointValue)
						{
							text.StringFormat = sum.ToString();
						}
					}
					else if (!resumeInfo.IsResume && text.StringFormat == "**开槽DB" + chartStr)
					{
						double sum = 0.0;
						bool hasPipeValue = systematic.GetGroovingSum(ref sum);
						bool hasJointValue = false;
						if (hasJoints)
						{
							hasJointValue = GetJointFabricateValueALL("MethodGrooving", jointSums, ref sum);
						}
						if (hasPipeValue || hasJointValue)
						{
							text.StringFormat = sum.ToString();
						}
					}
					else if (!resumeInfo.IsResume && text.StringFormat == "**扩管DB" + chartStr)
					{
						double sum = 0.0;
						bool hasPipeValue = systematic.GetExpansionSum(ref sum);
						bool hasJointValue = false;
						if (hasJoints)
						{
							hasJointValue = GetJointFabricateValueALL("MethodExpansion", jointSums, ref sum);
						}
						if (hasPipeValue || hasJointValue)
						{
							text.StringFormat = sum.ToString();
						}
					}
					else if (!resumeInfo.IsResume && text.StringFormat == "**螺纹DB" + chartStr)
					{
						double sum = 0.0;
						bool hasPipeValue = systematic.GetClincherSum(ref sum);
						bool hasJointValue = false;
						if (hasJoints)
						{
							hasJointValue = GetJointFabricateValueALL("MethodClincher", jointSums, ref sum);
						}
						if (hasPipeValue || hasJointValue)
						{
							text.StringFormat = sum.ToString();
						}
					}
					else if (!resumeInfo.IsResume && text.StringFormat == "**滚边成型DB" + chartStr)
					{
						double sum = 0.0;
						bool hasPipeValue = systematic.GetBurringSum(ref sum);
						bool hasJointValue = false;
						if (hasJoints)
						{
							hasJointValue = GetJointFabricateValueALL("MethodBurring", jointSums, ref sum);
						}
						if (hasPipeValue || hasJointValue)
						{
							text.StringFormat = sum.ToString();
						}
					}
					else if (!resumeInfo.IsResume && text.StringFormat == "**弯管DB" + chartStr)
					{
						double sum = 0.0;
						bool hasPipeValue = systematic.GetBendSum(ref sum);
						bool hasJointValue = false;
						if (hasJoints)
						{
							hasJointValue = GetJointFabricateValueALL("MethodBend", jointSums, ref sum);
						}
						if (hasPipeValue || hasJointValue)
						{
							text.StringFormat = sum.ToString();
						}
					}
					else if (!resumeInfo.IsResume && text.StringFormat == "**重复数" + chartStr)
					{
						if (systematic.OverlapCount > 1)
						{
							text.StringFormat = "×" + systematic.OverlapCount;
						}
					}
					else if (!(text.StringFormat == "**No" + chartStr) && !(text.StringFormat == "**单品名" + chartStr) && !(text.StringFormat == "**代号" + chartStr) && !(text.StringFormat == "**尺寸" + chartStr) && !(text.StringFormat == "**长度" + chartStr) && !(text.StringFormat == "**个数" + chartStr) && !(text.StringFormat == "**规格·尺寸" + chartStr) && !(text.StringFormat == "**重量" + chartStr) && !(text.StringFormat == "**备注" + chartStr) && !(text.StringFormat == "**焊接" + chartStr) && !(text.StringFormat == "**翻边" + chartStr) && !(text.StringFormat == "**开槽" + chartStr) && !(text.StringFormat == "**弯管" + chartStr) && !(text.StringFormat == "**扩管" + chartStr) && !(text.StringFormat == "**螺纹" + chartStr) && !(text.StringFormat == "**滚边成型" + chartStr))
					{
						string name;
						if (loadDatabase != null && text.StringFormat.Length > prefixLength && loadDatabase.Settings.ContainsKey("UnitChart." + (name = text.StringFormat.Substring(prefixLength))))
						{
							text.StringFormat = loadDatabase.Settings.GetString("UnitChart." + name, "***");
						}
					}
					else
					{
						rowTexts.Add(text);
					}
				}
				// Rows grow downward from the template row: rowOffset starts at 0 and drops by
				// rowHeight per row. Example: rowHeight 6 puts the third row 12 below the
				// template. A block row count of 0 means no limit.
				double rowOffset = 0.0;
				double totalWeight = 0.0;
				double pipeWeight = 0.0;
				int rowCount = 0;
				int blockRowCount = Settings.GetInt32("UnitChartBlockRowCount", 0);
				SetTextCode result = SetTextCode.Normal;
				bool stopped = false;
				if (jointSums != null && jointSums.Count > 0)
				{
					foreach (JointSum jointSum in jointSums)
					{
						// With the academic option, joint rows stop once more than seven have been
						// printed for this systematic, and pipe rows are then skipped entirely
						// through stopped.
						if (Application.Info.AcademicOption && resumeInfo.JointSums > 7)
						{
							stopped = true;
							break;
						}
						// The first real joint's name is kept for the joint summary text at the
						// end.
						if (jointSum.Joint.IsJoint() && string.IsNullOrEmpty(resumeInfo.JointName))
						{
							resumeInfo.JointName = jointSum.Joint.JointName;
						}
						// Weights are accumulated only on a fresh chart. There every group is
						// visited even past the row limit, so the totals cover the whole
						// systematic.
						if (!resumeInfo.IsResume)
						{
							totalWeight = Calc.RoundUp(jointSum.Joint.Weight * jointSum.Count, 2) + totalWeight;
						}
						// At the row limit a fresh chart keeps looping only to finish the weights,
						// creating no rows and not advancing the counter. A continuation slot
						// stops at once because its totals are not printed.
						if (blockRowCount > 0 && rowCount == blockRowCount)
						{
							result = SetTextCode.Overflow;
							if (resumeInfo.IsResume)
							{
								break;
							}
							continue;
						}
						// Exported property texts for this joint are placed on the same row.
						if (propertyDic != null && propertyDic.Count != 0 && propertyTexts != null && propertyTexts.Count != 0)
						{
							SetPropertyText(jointSum.Joint.ID, propertyDic, propertyTexts, chartStr, rowOffset);
						}
						foreach (Text rowText in rowTexts)
						{
							// Joint rows leave the number and note columns empty; those template
							// texts are simply not copied.
							if (!(rowText.StringFormat == "**No" + chartStr) && !(rowText.StringFormat == "**备注" + chartStr))
							{
								Text newText = (Text)CreateEntity(rowText);
								Point basePoint = rowText.BasePoint;
								basePoint.Y += rowOffset;
								newText.BasePoint = basePoint;
								if (newText.StringFormat == "**单品名" + chartStr)
								{
									newText.StringFormat = jointSum.Joint.JointName;
								}
								else if (newText.StringFormat == "**代号" + chartStr)
								{
									newText.StringFormat = jointSum.Joint.Code;
								}
								else if (newText.StringFormat == "**规格·尺寸" + chartStr)
								{
									// For joints the spec-and-size column shows the code, the same
									// value as the code column.
									newText.StringFormat = jointSum.Joint.Code;
								}
								else if (newText.StringFormat == "**尺寸" + chartStr)
								{
									newText.StringFormat = jointSum.Joint.SizeWithUnit;
								}
								else if (newText.StringFormat == "**个数" + chartStr)
								{
									newText.StringFormat = jointSum.Count.ToString();
								}
								else if (newText.StringFormat == "**重量" + chartStr)
								{
									// Row weight is the unit weight times the count, passed
									// through Calc.RoundUp with two digits and printed with two
									// decimals.
									double weight = Calc.RoundUp(jointSum.Joint.Weight * jointSum.Count, 2);
									newText.StringFormat = weight.ToString("0.00");
								}
								else if (newText.StringFormat == "**焊接" + chartStr)
								{
									newText.StringFormat = GetJointFabricateValue("MethodWeld", jointSum);
								}
								else if (newText.StringFormat == "**翻边" + chartStr)
								{
									newText.StringFormat = GetJointFabricateValue("MethodFlare", jointSum);
								}
								else if (newText.StringFormat == "**开槽" + chartStr)
								{
									newText.StringFormat = GetJointFabricateValue("MethodGrooving", jointSum);
								}
								else if (newText.StringFormat == "**扩管" + chartStr)
								{
									newText.StringFormat = GetJointFabricateValue("MethodExpansion", jointSum);
								}
								else if (newText.StringFormat == "**螺纹" + chartStr)
								{
									newText.StringFormat = GetJointFabricateValue("MethodClincher", jointSum);
								}
								else if (newText.StringFormat == "**滚边成型" + chartStr)
								{
									newText.StringFormat = GetJointFabricateValue("MethodBurring", jointSum);
								}
								else if (newText.StringFormat == "**弯管" + chartStr)
								{
									newText.StringFormat = GetJointFabricateValue("MethodBend", jointSum);
								}
							}
						}
						// Moving to the next row and counting the group as printed lets a
						// continuation slot skip exactly these groups.
						rowOffset -= rowHeight;
						rowCount++;
						resumeInfo.JointSums++;
					}
				}
				// Pipe lengths print without decimals when Fabricate.Length.Digits is 0, and with
				// one otherwise. Example: 1234.56 gives 1,235 or 1,234.6.
				int lengthDigits = Application.Settings.GetInt32("Fabricate.Length.Digits", 0);
				// skipPipes is the number of numbered pipes already printed by earlier slots of
				// this systematic. Pipes with a negative number are skipped before this counter is
				// touched.
				int skipPipes = resumeInfo.Pipes;
				if (!stopped)
				{
					foreach (SystematicPipe pipe in systematic.Pipes)
					{
						// The academic cap counts joint and pipe rows together, stopping once
						// their sum exceeds seven.
						if (Application.Info.AcademicOption && resumeInfo.Pipes + resumeInfo.JointSums > 7)
						{
							break;
						}
						if (pipe.Number < 0)
						{
							continue;
						}
						if (skipPipes > 0)
						{
							skipPipes--;
							continue;
						}
						// The first pipe's name feeds the pipe material summary, but only when
						// this systematic opened the page.
						if (resumeInfo.IsFirstSystematicsPerPage && string.IsNullOrEmpty(resumeInfo.PipeName))
						{
							resumeInfo.PipeName = pipe.Data.Pipe.Name;
						}
						// Total weight includes nipples, while pipe weight leaves them out.
						if (!resumeInfo.IsResume)
						{
							double weight = Calc.RoundUp(pipe.Data.Pipe.WeightKg * pipe.Count, 2);
							totalWeight = weight + totalWeight;
							if (!pipe.IsNipple())
							{
								pipeWeight = weight + pipeWeight;
							}
						}
						// Same row-limit rule as for joint rows: a fresh chart keeps summing
						// weights, and a continuation slot stops.
						if (blockRowCount > 0 && rowCount == blockRowCount)
						{
							result = SetTextCode.Overflow;
							if (resumeInfo.IsResume)
							{
								break;
							}
							continue;
						}
						if (propertyDic != null && propertyDic.Count != 0 && propertyTexts != null && propertyTexts.Count != 0)
						{
							SetPropertyText(pipe.Data.Pipe.ID, propertyDic, propertyTexts, chartStr, rowOffset);
						}
						foreach (Text rowText in rowTexts)
						{
							Text newText = (Text)CreateEntity(rowText);
							Point basePoint = rowText.BasePoint;
							basePoint.Y += rowOffset;
							newText.BasePoint = basePoint;
							if (newText.StringFormat == "**No" + chartStr)
							{
								newText.StringFormat = pipe.Number.ToString();
							}
							else if (newText.StringFormat == "**单品名" + chartStr)
							{
								newText.StringFormat = pipe.Data.Pipe.Name;
							}
							else if (newText.StringFormat == "**代号" + chartStr)
							{
								newText.StringFormat = pipe.Data.Pipe.Code;
							}
							else if (newText.StringFormat == "**规格·尺寸" + chartStr)
							{
								// Nipples show their code in this column instead of a length. The
								// academic option masks real lengths with ×××.
								if (!pipe.IsNipple())
								{
									if (Application.Info.AcademicOption)
									{
										newText.StringFormat = "×××";
									}
									else if (lengthDigits == 0)
									{
										newText.StringFormat = pipe.Data.Pipe.LengthRealLines.ToString("#,##0");
									}
									else
									{
										newText.StringFormat = pipe.Data.Pipe.LengthRealLines.ToString("#,##0.0");
									}
								}
								else
								{
									newText.StringFormat = pipe.Data.Pipe.Code;
								}
							}
							else if (newText.StringFormat == "**尺寸" + chartStr)
							{
								newText.StringFormat = pipe.Data.Pipe.SizeWithUnit;
							}
							else if (newText.StringFormat == "**长度" + chartStr)
							{
								// Nipples leave the length placeholder unchanged, so it is removed
								// with the other leftover placeholders when the page is finished.
								if (!pipe.IsNipple())
								{
									if (Application.Info.AcademicOption)
									{
										newText.StringFormat = "×××";
									}
									else if (lengthDigits == 0)
									{
										newText.StringFormat = pipe.Data.Pipe.LengthRealLines.ToString("#,##0");
									}
									else
									{
										newText.StringFormat = pipe.Data.Pipe.LengthRealLines.ToString("#,##0.0");
									}
								}
							}
							else if (newText.StringFormat == "**个数" + chartStr)
							{
								newText.StringFormat = pipe.Count.ToString();
							}
							else if (newText.StringFormat == "**重量" + chartStr)
							{
								double weight = Calc.RoundUp(pipe.Data.Pipe.WeightKg * pipe.Count, 2);
								newText.StringFormat = weight.ToString("0.00");
							}
							else if (newText.StringFormat == "**备注" + chartStr)
							{
								newText.StringFormat = pipe.Note;
							}
							else if (newText.StringFormat == "**焊接" + chartStr)
							{
								newText.StringFormat = pipe.WeldText;
							}
							else if (newText.StringFormat == "**翻边" + chartStr)
							{
								newText.StringFormat = pipe.FlareText;
							}
							else if (newText.StringFormat == "**开槽" + chartStr)
							{
								newText.StringFormat = pipe.GroovingText;
							}
							else if (newText.StringFormat == "**扩管" + chartStr)
							{
								newText.StringFormat = pipe.ExpansionText;
							}
							else if (newText.StringFormat == "**螺纹" + chartStr)
							{
								newText.StringFormat = pipe.ClincherText;
							}
							else if (newText.StringFormat == "**滚边成型" + chartStr)
							{
								newText.StringFormat = pipe.BurringText;
							}
							else if (newText.StringFormat == "**弯管" + chartStr)
							{
								newText.StringFormat = pipe.BendText;
							}
						}
						// Each printed pipe advances the row and the Pipes counter, which the next
						// continuation slot uses as skipPipes.
						rowOffset -= rowHeight;
						rowCount++;
						resumeInfo.Pipes++;
					}
				}
				// Summary texts are filled after all rows: the weights only on a fresh chart, the
				// pipe material only when this systematic opened the page, and the joint name
				// whenever one was found.
				foreach (DbEntity layoutEntity in layoutEntities.Values)
				{
					if (layoutEntity.GetType() != typeof(Text))
					{
						continue;
					}
					Text summaryText = (Text)layoutEntity;
					if (!resumeInfo.IsResume && summaryText.StringFormat == "**总重量" + chartStr)
					{
						summaryText.StringFormat = Calc.RoundUp(totalWeight, 2).ToString("0.00");
					}
					else if (!resumeInfo.IsResume && summaryText.StringFormat == "**配管重量" + chartStr)
					{
						summaryText.StringFormat = Calc.RoundUp(pipeWeight, 2).ToString("0.00");
					}
					else if (resumeInfo.IsFirstSystematicsPerPage && summaryText.StringFormat == "**管材" && !string.IsNullOrEmpty(resumeInfo.PipeName))
					{
						summaryText.StringFormat = resumeInfo.PipeName;
					}
					else if (summaryText.StringFormat == "**管件" && !string.IsNullOrEmpty(resumeInfo.JointName))
					{
						summaryText.StringFormat = resumeInfo.JointName;
					}
				}
				return result;
			}
			return SetTextCode.NoOperation;
		}

		/// <summary>
		/// Writes one row of exported property texts for an entity. For each candidate text, the
		/// first property whose key plus the slot suffix equals its format is copied into a new
		/// text shifted by heightOffset. Entities without exported properties, and
		/// once-per-template keys, add nothing.
		/// </summary>
		private void SetPropertyText(uint entityID, Dictionary<uint, ExportProperty> propertyDic, DbEntities texts, string chartStr, double heightOffset)
		{
			ExportProperty exportProperty = null;
			if (texts.Count == 0)
			{
				return;
			}
			exportProperty = new ExportProperty();
			if (!propertyDic.TryGetValue(entityID, out exportProperty))
			{
				return;
			}
			foreach (Text item in texts)
			{
				string text = null;
				foreach (string key in exportProperty.Properties.Keys)
				{
					if (!IsOncePropertyForTemplate(key) && key + chartStr == item.StringFormat)
					{
						text = exportProperty.Properties[key];
						break;
					}
				}
				if (text != null)
				{
					Text newText = (Text)CreateEntity(item);
					newText.StringFormat = text;
					Point basePoint = item.BasePoint;
					basePoint.Y += heightOffset;
					newText.BasePoint = basePoint;
				}
			}
		}

		/// <summary>
		/// Removes every Text on the layout whose format is empty or still starts with **. This
		/// clears the template row texts and any placeholder for which no value was found. Deletion
		/// happens after the scan, so the enumerated collection is not changed during the loop.
		/// </summary>
		private void DeleteFormatText(uint newLayoutID)
		{
			layoutID = newLayoutID;
			DbEntities layoutEntities = FindEntities(FindEntitiesCallback);
			List<Entity> deleteEntities = new List<Entity>();
			foreach (DbEntity layoutEntity in layoutEntities.Values)
			{
				if (layoutEntity.GetType() != typeof(Text))
				{
					continue;
				}
				Text text = (Text)layoutEntity;
				if (string.IsNullOrEmpty(text.StringFormat) || text.StringFormat.StartsWith("**") || text.StringFormat.StartsWith("***"))
				{
					deleteEntities.Add(text);
				}
			}
			for (int i = 0; i < deleteEntities.Count; i++)
			{
				deleteEntities[i].Delete();
			}
		}

		/// <summary>
		/// Counts the joints of a systematic by part. Joints are grouped by PartsID.FullID, and
		/// each group carries its count and the fabrication values of its members. Example: two
		/// elbows with the same FullID and weld values of 1.5 each give one group with Count 2 and
		/// WeldText 1.5+1.5. Weld joints are dropped from the result.
		/// </summary>
		private List<JointSum> GetJointCount(Systematic systematic)
		{
			// Pipe IDs are put in countedIDs first so that a pipe is not counted as a joint. Each
			// joint ID is added when counted, so a joint shared by two segments is counted once.
			List<uint> countedIDs = new List<uint>();
			Dictionary<string, JointSum> jointSums = new Dictionary<string, JointSum>();
			// First pass: collect joints marked HideUnitChart, including hidden over joints of
			// before and next joints, so the second pass can leave them out.
			Dictionary<uint, uint> hiddenJoints = new Dictionary<uint, uint>();
			foreach (SystematicPipe pipe in systematic.Pipes)
			{
				foreach (FabricateData data in pipe.IDs.Values)
				{
					if (data.Pipe != null && data.Pipe.ID != 0)
					{
						countedIDs.Add(data.Pipe.ID);
					}
					if (data.NextJoint != null && data.NextJoint.HideUnitChart)
					{
						hiddenJoints[data.NextJoint.ID] = data.NextJoint.ID;
					}
					if (data.BeforeJoint != null && data.BeforeJoint.HideUnitChart)
					{
						hiddenJoints[data.BeforeJoint.ID] = data.BeforeJoint.ID;
					}
					if (data.NextJoint != null && data.NextJoint.OverJoints != null && data.NextJoint.OverJoints.Count > 0)
					{
						for (int i = 0; i < data.NextJoint.OverJoints.Count; i++)
						{
							if (data.NextJoint.OverJoints[i].HideUnitChart)
							{
								hiddenJoints[data.NextJoint.OverJoints[i].ID] = data.NextJoint.OverJoints[i].ID;
							}
						}
					}
					if (data.BeforeJoint != null && data.BeforeJoint.OverJoints != null && data.BeforeJoint.OverJoints.Count > 0)
					{
						for (int j = 0; j < data.BeforeJoint.OverJoints.Count; j++)
						{
							if (data.BeforeJoint.OverJoints[j].HideUnitChart)
							{
								hiddenJoints[data.BeforeJoint.OverJoints[j].ID] = data.BeforeJoint.OverJoints[j].ID;
							}
						}
					}
				}
			}
			foreach (SystematicPipe pipe in systematic.Pipes)
			{
				foreach (FabricateData data in pipe.IDs.Values)
				{
					// A before joint is considered on every segment, even of unnumbered pipes. It
					// is counted only when it resolves to a facility entity and is neither counted
					// nor hidden.
					if (data.BeforeJoint != null)
					{
						FabricateJoint beforeJoint = data.BeforeJoint;
						if (FindEntity(beforeJoint.ID) is FacilityEntity beforeEntity)
						{
							string fullID = beforeEntity.PartsID.FullID;
							if (!countedIDs.Contains(data.BeforeJoint.ID) && !hiddenJoints.ContainsKey(data.BeforeJoint.ID))
							{
								if (jointSums.ContainsKey(fullID))
								{
									jointSums[fullID].Count++;
								}
								else
								{
									jointSums[fullID] = new JointSum(beforeJoint);
								}
								if (!countedIDs.Contains(data.BeforeJoint.ID))
								{
									countedIDs.Add(data.BeforeJoint.ID);
								}
							}
						}
						// Follow joints are counted regardless of the hide flag, while over joints
						// respect it.
						if (data.BeforeJoint.FollowJoints != null && data.BeforeJoint.FollowJoints.Count > 0)
						{
							foreach (FabricateJoint followJoint in data.BeforeJoint.FollowJoints)
							{
								if (!countedIDs.Contains(followJoint.ID) && FindEntity(followJoint.ID) is FacilityEntity followEntity)
								{
									string fullID = followEntity.PartsID.FullID;
									if (jointSums.ContainsKey(fullID))
									{
										jointSums[fullID].Count++;
									}
									else
									{
										jointSums[fullID] = new JointSum(followJoint);
									}
									countedIDs.Add(followJoint.ID);
								}
							}
						}
						if (data.BeforeJoint.OverJoints != null && data.BeforeJoint.OverJoints.Count > 0)
						{
							foreach (FabricateJoint overJoint in data.BeforeJoint.OverJoints)
							{
								if (!countedIDs.Contains(overJoint.ID) && !hiddenJoints.ContainsKey(overJoint.ID) && FindEntity(overJoint.ID) is FacilityEntity overEntity)
								{
									string fullID = overEntity.PartsID.FullID;
									if (jointSums.ContainsKey(fullID))
									{
										jointSums[fullID].Count++;
									}
									else
									{
										jointSums[fullID] = new JointSum(overJoint);
									}
									countedIDs.Add(overJoint.ID);
								}
							}
						}
					}
					// Next joints, with their follow and over joints, count only for numbered
					// pipes.
					if (pipe.Number >= 0 && data.NextJoint != null)
					{
						if (!countedIDs.Contains(data.NextJoint.ID) && !hiddenJoints.ContainsKey(data.NextJoint.ID))
						{
							FabricateJoint nextJoint = data.NextJoint;
							if (FindEntity(nextJoint.ID) is FacilityEntity nextEntity)
							{
								string fullID = nextEntity.PartsID.FullID;
								if (jointSums.ContainsKey(fullID))
								{
									jointSums[fullID].Count++;
								}
								else
								{
									jointSums[fullID] = new JointSum(nextJoint);
								}
								countedIDs.Add(data.NextJoint.ID);
							}
						}
						if (data.NextJoint.FollowJoints != null && data.NextJoint.FollowJoints.Count > 0)
						{
							foreach (FabricateJoint followJoint in data.NextJoint.FollowJoints)
							{
								if (!countedIDs.Contains(followJoint.ID) && FindEntity(followJoint.ID) is FacilityEntity followEntity)
								{
									string fullID = followEntity.PartsID.FullID;
									if (jointSums.ContainsKey(fullID))
									{
										jointSums[fullID].Count++;
									}
									else
									{
										jointSums[fullID] = new JointSum(followJoint);
									}
									countedIDs.Add(followJoint.ID);
								}
							}
						}
						if (data.NextJoint.OverJoints != null && data.NextJoint.OverJoints.Count > 0)
						{
							foreach (FabricateJoint overJoint in data.NextJoint.OverJoints)
							{
								if (!countedIDs.Contains(overJoint.ID) && !hiddenJoints.ContainsKey(overJoint.ID) && FindEntity(overJoint.ID) is FacilityEntity overEntity)
								{
									string fullID = overEntity.PartsID.FullID;
									if (jointSums.ContainsKey(fullID))
									{
										jointSums[fullID].Count++;
									}
									else
									{
										jointSums[fullID] = new JointSum(overJoint);
									}
									countedIDs.Add(overJoint.ID);
								}
							}
						}
					}
					// Bends become a synthetic group keyed by FullID plus the size of chained item
					// 1, with one count per bend radius. Example: a pipe with three bend radii
					// adds 3 to that key, or starts a new group with Count 3.
					if (data.Pipe.BendRadii != null && data.Pipe.BendRadii.Count > 0 && FindEntity(data.Pipe.ID) is FacilityEntity pipeEntity)
					{
						string bendKey = pipeEntity.PartsID.FullID;
						bendKey = bendKey + "." + pipeEntity.ChainedItems[1].Size;
						if (jointSums.ContainsKey(bendKey))
						{
							jointSums[bendKey].Count += data.Pipe.BendRadii.Count;
						}
						else
						{
							FabricateJoint joint = new FabricateJoint
							{
								SizeWithUnit = data.Pipe.SizeWithUnit,
								Name = "弯管",
								Code = "弯管",
								LongName = "弯管",
								JointName = "弯管"
							};
							JointSum bendSum = new JointSum(joint);
							bendSum.Count = data.Pipe.BendRadii.Count;
							jointSums[bendKey] = bendSum;
						}
					}
				}
			}
			// Second stage: for each group, gather fabrication values from every counted entity
			// whose FullID equals the group key. An empty ShowMethod string adds nothing, and each
			// matching entity adds its own values.
			Dictionary<string, List<double>> weldLists = new Dictionary<string, List<double>>();
			Dictionary<string, List<double>> flareLists = new Dictionary<string, List<double>>();
			Dictionary<string, List<double>> groovingLists = new Dictionary<string, List<double>>();
			Dictionary<string, List<double>> expansionLists = new Dictionary<string, List<double>>();
			Dictionary<string, List<double>> clincherLists = new Dictionary<string, List<double>>();
			Dictionary<string, List<double>> bendLists = new Dictionary<string, List<double>>();
			Dictionary<string, List<double>> burringLists = new Dictionary<string, List<double>>();
			foreach (string key in jointSums.Keys)
			{
				List<double> welds = new List<double>();
				List<double> flares = new List<double>();
				List<double> groovings = new List<double>();
				List<double> expansions = new List<double>();
				List<double> clinchers = new List<double>();
				List<double> bends = new List<double>();
				List<double> burrings = new List<double>();
				foreach (uint entityID in countedIDs)
				{
					// Every counted ID is checked for every group, so each group collects values
					// from all its members, one entry per member.
					if (FindEntity(entityID) is FacilityEntity facilityEntity && facilityEntity.PartsID.FullID == key)
					{
						List<double> methodWeldDB = facilityEntity.GetMethodWeldDB(false, true);
						if (methodWeldDB.Count > 0)
						{
							for (int i = 0; i < methodWeldDB.Count; i++)
							{
								welds.Add(methodWeldDB[i]);
							}
						}
						if (!string.IsNullOrEmpty(facilityEntity.ShowMethodFlare))
						{
							flares.Add(StringConvert.ToDouble(facilityEntity.ShowMethodFlare));
						}
						if (!string.IsNullOrEmpty(facilityEntity.ShowMethodGrooving))
						{
							groovings.Add(StringConvert.ToDouble(facilityEntity.ShowMethodGrooving));
						}
						if (!string.IsNullOrEmpty(facilityEntity.ShowMethodExpansion))
						{
							expansions.Add(StringConvert.ToDouble(facilityEntity.ShowMethodExpansion));
						}
						if (!string.IsNullOrEmpty(facilityEntity.ShowMethodClincher))
						{
							clinchers.Add(StringConvert.ToDouble(facilityEntity.ShowMethodClincher));
						}
						if (!string.IsNullOrEmpty(facilityEntity.ShowMethodBend))
						{
							bends.Add(StringConvert.ToDouble(facilityEntity.ShowMethodBend));
						}
						if (!string.IsNullOrEmpty(facilityEntity.ShowMethodBurring))
						{
							burrings.Add(StringConvert.ToDouble(facilityEntity.ShowMethodBurring));
						}
					}
				}
				weldLists[key] = welds;
				flareLists[key] = flares;
				groovingLists[key] = groovings;
				expansionLists[key] = expansions;
				clincherLists[key] = clinchers;
				bendLists[key] = bends;
				burringLists[key] = burrings;
			}
			// Groups whose joint is a weld are left out; the remaining groups get their value
			// lists attached.
			List<JointSum> result = new List<JointSum>();
			foreach (string key in jointSums.Keys)
			{
				JointSum jointSum = jointSums[key];
				if (jointSum != null && !jointSum.Joint.IsWeld())
				{
					jointSum.Welds = weldLists[key];
					jointSum.Flares = flareLists[key];
					jointSum.Groovings = groovingLists[key];
					jointSum.Expansions = expansionLists[key];
					jointSum.Clinchers = clincherLists[key];
					jointSum.Bends = bendLists[key];
					jointSum.Burrings = burringLists[key];
					result.Add(jointSum);
				}
			}
			return result;
		}

		/// <summary>
		/// Draws a systematic into one chart slot. The slot's viewports are renamed to the
		/// systematic's viewport name, its entities are prepared and copied onto the layout bound
		/// to that name, then labels and measures are added and each viewport is fitted. Returns
		/// false when the slot has no viewports or the systematic has no pipes.
		/// </summary>
		private bool CopyEntities(uint newLayoutID, Systematic systematic, int chartNo)
		{
			DbEntities overlapEntities = null;
			List<Viewport> viewports = GetViewport(newLayoutID, chartNo);
			if (viewports == null || viewports.Count == 0)
			{
				return false;
			}
			foreach (Viewport viewport in viewports)
			{
				viewport.Name = ToViewportName(systematic.Name);
			}
			overlapEntities = null;
			DbEntities systematicEntities = GetSystematicEntities(systematic, ref overlapEntities);
			if (systematicEntities == null)
			{
				return false;
			}
			// Preparation is done on the originals before copying, so the copies carry the stored
			// appellation, insert depths, lengths and DB values. Overlap entities only need the
			// appellation backup and burring data.
			foreach (DbEntity systematicEntity in systematicEntities.Values)
			{
				if (systematicEntity is FacilityEntity facilityEntity)
				{
					facilityEntity.AppellationBackup = facilityEntity.Appellation;
					SetBurringDisplayData(facilityEntity);
					UpdatePipeChainedItemLength(facilityEntity);
					UpdateLength(facilityEntity);
					UpdateFabricateDB(facilityEntity);
				}
			}
			foreach (DbEntity overlapEntity in overlapEntities.Values)
			{
				if (overlapEntity is FacilityEntity facilityEntity)
				{
					facilityEntity.AppellationBackup = facilityEntity.Appellation;
					SetBurringDisplayData(facilityEntity);
				}
			}
			// Unlike CopyLayout, private viewports are replaced here, binding every copy to this
			// systematic's viewport name.
			ReplacedInformation replacedInfo = new ReplacedInformation();
			replacedInfo.ReplaceLayer = false;
			replacedInfo.ReplaceGroup = true;
			replacedInfo.ReplaceLayout = true;
			replacedInfo.ReplacePrivateViewport = true;
			replacedInfo.DefaultLayout = newLayoutID;
			replacedInfo.PrivateViewportName = ToViewportName(systematic.Name);
			DbEntities createdEntities = CreateEntities(systematicEntities, replacedInfo);
			DbEntities createdOverlapEntities = null;
			if (overlapEntities != null)
			{
				createdOverlapEntities = CreateEntities(overlapEntities, replacedInfo);
			}
			// Copies are detached from their module, lose flow display and get the UnitChartShape
			// type name. Overlap copies additionally get pen pattern 4.
			foreach (DbEntity createdEntity in createdEntities.Values)
			{
				createdEntity.ModuleID = 0u;
				if (createdEntity is FacilityEntity facilityEntity)
				{
					facilityEntity.FlowDisp = false;
					facilityEntity.SetViewportName(ToViewportName(systematic.Name));
					UpdateEntityTypeName(facilityEntity);
				}
			}
			if (createdOverlapEntities != null)
			{
				foreach (DbEntity createdEntity in createdOverlapEntities.Values)
				{
					if (createdEntity is FacilityEntity facilityEntity)
					{
						facilityEntity.SetViewportName(ToViewportName(systematic.Name));
						facilityEntity.PenPattern = 4;
						UpdateEntityTypeName(facilityEntity);
					}
				}
			}
			// Labels and measures are added first. Each viewport is then fitted to the range
			// GetFitRange returns, and left as it is when that call returns false.
			CreateSystematicNoText(newLayoutID, systematic, chartNo);
			foreach (Viewport viewport in viewports)
			{
				ValleLia.Drawing.Viewport drawingViewport = Viewports[viewport.ID];
				System.Drawing.RectangleF rectangle = default(System.Drawing.RectangleF);
				if (GetFitRange(drawingViewport, ref rectangle))
				{
					viewport.Fit(rectangle, true);
				}
			}
			// Standard scales are recalculated for every text, number text and measure in the
			// document after the fit.
			UpdateStandardScaleEntities();
			return true;
		}

		/// <summary>
		/// Returns the viewports of a layout that belong to slot chartNo: those named Template
		/// followed by chartNo+1, plus, for slot 0 only, those named Template. Example: chartNo 1
		/// matches Template2. Returns null when the layout has no viewports at all, and an empty
		/// list when none match.
		/// </summary>
		private List<Viewport> GetViewport(uint newLayoutID, int chartNo)
		{
			List<Viewport> list = new List<Viewport>();
			layoutID = newLayoutID;
			DbEntities viewportEntities = FindEntities(FindViewportEntitiesCallback);
			if (viewportEntities != null && viewportEntities.Count != 0)
			{
				foreach (DbEntity viewportEntity in viewportEntities.Values)
				{
					if (!(viewportEntity is Viewport viewport))
					{
						continue;
					}
					if (chartNo == 0 && viewport.Name == "Template")
					{
						list.Add(viewport);
					}
					if (viewport.Name == "Template" + (chartNo + 1))
					{
						list.Add(viewport);
					}
				}
				return list;
			}
			return null;
		}

		/// <summary>
		/// Collects the entities that draw a systematic, returning hidden ones separately through
		/// overlapEnts. Pipes, bend route parts, before and next joints and all their follow joints
		/// go to the main set. A hidden joint and its over joints go to overlapEnts. Any ID in both
		/// sets ends up only in overlapEnts. Returns null, leaving overlapEnts unchanged, when
		/// there are no pipes.
		/// </summary>
		private DbEntities GetSystematicEntities(Systematic systematic, ref DbEntities overlapEnts)
		{
			if (systematic != null && systematic.Pipes != null && systematic.Pipes.Count != 0)
			{
				overlapEnts = new DbEntities();
				DbEntities entities = new DbEntities();
				foreach (SystematicPipe pipe in systematic.Pipes)
				{
					if (pipe.IDs == null || pipe.IDs.Count <= 0)
					{
						continue;
					}
					foreach (uint key in pipe.IDs.Keys)
					{
						DbEntity dbEntity = FindEntity(key);
						entities.Add(dbEntity);
						if (dbEntity is Pipe routePipe && routePipe.IsBendRoute())
						{
							entities.Add(routePipe.GetBendRouteEntities());
						}
						if (pipe.IDs[key].BeforeJoint != null)
						{
							if (pipe.IDs[key].BeforeJoint.HideUnitChart)
							{
								overlapEnts.Add(FindEntity(pipe.IDs[key].BeforeJoint.ID));
							}
							else if (pipe.IDs[key].BeforeJoint.ID != 0)
							{
								entities.Add(FindEntity(pipe.IDs[key].BeforeJoint.ID));
							}
							if (pipe.IDs[key].BeforeJoint.FollowJoints != null && pipe.IDs[key].BeforeJoint.FollowJoints.Count > 0)
							{
								foreach (FabricateJoint followJoint in pipe.IDs[key].BeforeJoint.FollowJoints)
								{
									entities.Add(FindEntity(followJoint.ID));
								}
							}
							if (pipe.IDs[key].BeforeJoint.OverJoints != null && pipe.IDs[key].BeforeJoint.OverJoints.Count > 0)
							{
								foreach (FabricateJoint overJoint in pipe.IDs[key].BeforeJoint.OverJoints)
								{
									if (pipe.IDs[key].BeforeJoint.HideUnitChart)
									{
										overlapEnts.Add(FindEntity(overJoint.ID));
									}
									else
									{
										entities.Add(FindEntity(overJoint.ID));
									}
								}
							}
						}
						if (pipe.IDs[key].NextJoint == null)
						{
							continue;
						}
						if (pipe.IDs[key].NextJoint.HideUnitChart)
						{
							overlapEnts.Add(FindEntity(pipe.IDs[key].NextJoint.ID));
						}
						else
						{
							entities.Add(FindEntity(pipe.IDs[key].NextJoint.ID));
						}
						if (pipe.IDs[key].NextJoint.FollowJoints != null && pipe.IDs[key].NextJoint.FollowJoints.Count > 0)
						{
							foreach (FabricateJoint followJoint in pipe.IDs[key].NextJoint.FollowJoints)
							{
								entities.Add(FindEntity(followJoint.ID));
							}
						}
						if (pipe.IDs[key].NextJoint.OverJoints == null || pipe.IDs[key].NextJoint.OverJoints.Count <= 0)
						{
							continue;
						}
						foreach (FabricateJoint overJoint in pipe.IDs[key].NextJoint.OverJoints)
						{
							if (pipe.IDs[key].NextJoint.HideUnitChart)
							{
								overlapEnts.Add(FindEntity(overJoint.ID));
							}
							else
							{
								entities.Add(FindEntity(overJoint.ID));
							}
						}
					}
				}
				if (overlapEnts.Count > 0)
				{
					foreach (uint overlapID in overlapEnts.Keys)
					{
						if (entities.Contains(overlapID))
						{
							entities.Remove(overlapID);
						}
					}
				}
				return entities;
			}
			return null;
		}

		/// <summary>
		/// Loads UnitChart.reb from the temporary directory into loadDatabase and pastes its
		/// contents into this document. Returns false when the file is missing or could not be
		/// read.
		/// </summary>
		private bool LoadFile()
		{
			string filePath = Application.Directories.Temporary + "UnitChart.reb";
			Database database = LoadDatabase(filePath);
			loadDatabase = database;
			if (database == null)
			{
				return false;
			}
			string fileName = Path.GetFileName(filePath);
			CompositeProc(loadDatabase, fileName);
			return true;
		}

		/// <summary>
		/// Opens the file read-only, allowing other readers, and composite-loads it into a new
		/// Database with no document. Any failure gives null, with the exception message shown only
		/// in debug mode. The stream is closed in the finally block.
		/// </summary>
		private Database LoadDatabase(string fileName)
		{
			Database database = null;
			FileStream stream = null;
			try
			{
				if (File.Exists(fileName))
				{
					stream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
					if (null != stream)
					{
						database = new Database((Document)null);
						if (!database.CompositeLoad(stream, "读取合成图纸"))
						{
							database = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				database = null;
				if (Application.Debug)
				{
					Application.Message.Error(ex.Message);
				}
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
			return database;
		}

		/// <summary>
		/// Pastes the loaded database into this document in dependency order. Custom patterns come
		/// first so pattern numbers can be remapped, then layers, the parts subsets and purposes
		/// actually used, layer data, and viewport ID mapping, and finally the drawable entities.
		/// Returns the enabled pasted entities; loadEntities receives all of them.
		/// </summary>
		private DbEntities CompositeProc(Database loadDatabase, string fileName)
		{
			uint version = StringConvert.GetVersion(loadDatabase.Settings.get_String("Application.Version"));
			DbEntities allEntities = loadDatabase.FindEntities();
			ReplacedInformation replacedInfo = new ReplacedInformation();
			replacedInfo.ReplaceLayer = true;
			replacedInfo.ReplaceGroup = true;
			replacedInfo.ReplaceLayout = true;
			// New entities default to the current layout. Layers, groups and layouts are remapped,
			// while private viewport names stay unchanged.
			replacedInfo.DefaultLayout = CurrentLayoutID;
			replacedInfo.ReplacePrivateViewport = false;
			Int16Dictionary replacedPatternNo = new Int16Dictionary();
			DbEntities customPatterns = loadDatabase.FindEntities(typeof(CustomPatterns));
			allEntities.Remove(customPatterns);
			Paste_CreateCustomPattern(customPatterns, replacedPatternNo);
			DbEntities layers = loadDatabase.FindEntities(typeof(Layer));
			DbEntities preferableEntityTable = new DbEntities();
			string layerFilename = GetLayerFilename(fileName);
			// Layer entities are created here but stay in allEntities until after
			// GetUsedPartsSubSet and GetUsedPurpose, which look for layer references in it.
			Paste_CreateLayerEntity(layers, new DbEntities(), layerFilename, replacedInfo, replacedPatternNo, preferableEntityTable, false);
			DbEntities partsSubSets = loadDatabase.FindEntities(typeof(PartsSubSet));
			allEntities.Remove(partsSubSets);
			// Only subsets referenced by container nodes, layers or used purposes are created.
			// Purposes are still in allEntities at this point, so GetUsedPartsSubSet can find
			// them.
			partsSubSets = GetUsedPartsSubSet(true, partsSubSets, allEntities);
			CreateFacilityPartsSubSet(partsSubSets, replacedInfo, replacedPatternNo, version);
			DbEntities purposes = loadDatabase.FindEntities(typeof(Purpose));
			allEntities.Remove(purposes);
			purposes = GetUsedPurpose(purposes, allEntities);
			Paste_CreateFacilityPurpose(purposes, replacedInfo, replacedPatternNo, version);
			allEntities.Remove(layers);
			// Layer data runs after subsets and purposes, because it maps their IDs through
			// replacedInfo.
			CreateLayerData(loadDatabase, layers, replacedInfo, layerFilename);
			DbEntities viewports = loadDatabase.FindEntities(typeof(Viewport));
			allEntities.Remove(viewports);
			// Viewports are not pasted; they are only registered in replacedInfo.
			Paste_SetViewportReplacedInfo(viewports, replacedInfo);
			DbEntities createTargets = new DbEntities();
			DbEntities interferenceExcludes = new DbEntities();
			// Non-entity objects are pasted only for groups, containers and systematic orders, and
			// interference excludes are set aside. Common entities are pasted only when IsModel is
			// true.
			foreach (DbEntity dbEntity in allEntities.Values)
			{
				if (!(dbEntity is Entity entity))
				{
					if (dbEntity.GetType() == typeof(InterferenceExclude))
					{
						interferenceExcludes.Add(dbEntity);
					}
					else if (dbEntity.GetType() == typeof(ValleLia.Entities.Drawing.Group) || dbEntity.GetType() == typeof(Container) || dbEntity.GetType() == typeof(SystematicOrder))
					{
						createTargets.Add(dbEntity);
					}
				}
				else if (!(entity is CommonEntity commonEntity) || commonEntity.IsModel)
				{
					createTargets.Add(dbEntity);
				}
			}
			loadEntities = CreateEntities(createTargets, replacedInfo);
			// The ID table must be written here, while replacedInfo holds the old-to-new mapping
			// just made.
			if (!string.IsNullOrEmpty(xmlTempFileName))
			{
				OutPutXML(replacedInfo);
			}
			// Parts sheets used by pasted parts are copied from the loaded database's cache when
			// this document lacks them.
			foreach (DbEntity dbEntity in createTargets.Values)
			{
				if (dbEntity.EntityCategoryType == EntityInfo.CategoryTypes.Parts)
				{
					FacilityEntity facilityEntity = (FacilityEntity)dbEntity;
					if (!CachePartsSheets.ContainsSheet(facilityEntity.PartsID.SheetID))
					{
						CachePartsSheets.Add(loadDatabase.CachePartsSheets.GetPartsSheet(facilityEntity.PartsID.SheetID));
					}
				}
			}
			foreach (DbEntity loadEntity in loadEntities.Values)
			{
				loadEntity.ReplacedPatternNo(replacedPatternNo);
			}
			// Interference excludes are pasted after all other entities.
			CreateEntities(interferenceExcludes, replacedInfo);
			DbEntities enabledEntities = new DbEntities();
			foreach (DbEntity loadEntity in loadEntities.Values)
			{
				if (loadEntity.IsStatusEnable)
				{
					enabledEntities.Add(loadEntity);
				}
			}
			return enabledEntities;
		}

		/// <summary>
		/// Picks a layer file name not yet used in this document by appending (1), (2) and so on.
		/// Example: if UnitChart.reb is taken, UnitChart(1).reb is tried next, up to (999).
		/// </summary>
		private string GetLayerFilename(string fileName)
		{
			string text = Path.GetFileNameWithoutExtension(fileName);
			for (int num = 0; num < 1000; num++)
			{
				string candidate = text;
				if (num > 0)
				{
					candidate = text + "(" + num + ")";
				}
				if (!Layers.IsUsedFileName(candidate + Path.GetExtension(fileName)))
				{
					text = candidate + Path.GetExtension(fileName);
					break;
				}
			}
			return text;
		}

		/// <summary>
		/// For each pasted layer, copies display, search and opacity from the loaded database under
		/// the new ID, and remaps its purpose and parts subset IDs. Layers with no pasted
		/// counterpart are skipped.
		/// </summary>
		private void CreateLayerData(Database loadDatabase, DbEntities createdLayers, ReplacedInformation replacedInfo, string fileName)
		{
			foreach (DbEntity createdLayer in createdLayers.Values)
			{
				uint newID = replacedInfo.GetNewID(createdLayer.ID);
				if (!(FindEntity(newID) is Layer layer))
				{
					continue;
				}
				LayerMask.set_Display(newID, loadDatabase.LayerMask.get_Display(createdLayer.ID));
				LayerMask.set_Search(newID, loadDatabase.LayerMask.get_Search(createdLayer.ID));
				LayerOpacities[newID] = loadDatabase.LayerOpacities[createdLayer.ID];
				if (createdLayer is Layer sourceLayer)
				{
					if (sourceLayer.PurposeID != 0)
					{
						layer.PurposeID = replacedInfo.GetNewID(sourceLayer.PurposeID);
					}
					if (sourceLayer.PartsSubSetID != 0)
					{
						layer.PartsSubSetID = replacedInfo.GetNewID(sourceLayer.PartsSubSetID);
					}
				}
			}
		}

		/// <summary>
		/// Returns the purposes referenced by facility entities or layers. Each found purpose is
		/// removed from dbPurpose, so the caller's collection shrinks and each purpose is returned
		/// once. The scan stops early when none remain.
		/// </summary>
		private DbEntities GetUsedPurpose(DbEntities dbPurpose, DbEntities dbEntities)
		{
			uint purposeID = 0u;
			DbEntities usedPurposes = new DbEntities();
			foreach (DbEntity dbEntity in dbEntities.Values)
			{
				if (!(dbEntity is FacilityEntity facilityEntity))
				{
					if (!(dbEntity is Layer layer))
					{
						continue;
					}
					purposeID = layer.PurposeID;
				}
				else
				{
					purposeID = facilityEntity.PurposeID;
				}
				if (purposeID != 0)
				{
					if (dbPurpose.Contains(purposeID))
					{
						usedPurposes.Add(dbPurpose[purposeID]);
						dbPurpose.Remove(purposeID);
					}
					if (dbPurpose.Count == 0)
					{
						break;
					}
				}
			}
			return usedPurposes;
		}

		/// <summary>
		/// Returns the parts subsets in use: those of the container nodes of facility entities,
		/// those named by layers, and those of purposes, which are filtered by GetUsedPurpose when
		/// isUsedPurpose is true. Found subsets are removed from dbPartsSubSet, and the scan stops
		/// once it is empty.
		/// </summary>
		private DbEntities GetUsedPartsSubSet(bool isUsedPurpose, DbEntities dbPartsSubSet, DbEntities dbEntities)
		{
			Dictionary<uint, ContainerNode> nodes = new Dictionary<uint, ContainerNode>();
			DbEntities usedPartsSubSets = new DbEntities();
			DbEntities purposes = new DbEntities();
			foreach (DbEntity dbEntity in dbEntities.Values)
			{
				if (dbEntity is FacilityEntity facilityEntity && facilityEntity.ContainerID != 0)
				{
					// A container is walked only once. All its nodes are cached, so other entities
					// of the same container find their node without another GetContainer call.
					if (!nodes.ContainsKey(facilityEntity.ID))
					{
						Container container = facilityEntity.GetContainer();
						if (container != null)
						{
							foreach (ContainerNode node in container.Nodes.GetAllNodes())
							{
								if (node.ID != 0 && !nodes.ContainsKey(node.ID))
								{
									nodes.Add(node.ID, node);
								}
							}
						}
					}
					if (nodes.ContainsKey(facilityEntity.ID))
					{
						ContainerNode containerNode = nodes[facilityEntity.ID];
						if (dbPartsSubSet.Contains(containerNode.PartsSubSetID))
						{
							usedPartsSubSets.Add(dbPartsSubSet[containerNode.PartsSubSetID]);
							dbPartsSubSet.Remove(containerNode.PartsSubSetID);
						}
					}
				}
				else if (dbEntity is Purpose purpose)
				{
					purposes.Add(purpose);
				}
				else if (dbEntity is Layer layer && layer.PartsSubSetID != 0 && dbPartsSubSet.Contains(layer.PartsSubSetID))
				{
					usedPartsSubSets.Add(dbPartsSubSet[layer.PartsSubSetID]);
					dbPartsSubSet.Remove(layer.PartsSubSetID);
				}
				if (dbPartsSubSet.Count == 0)
				{
					break;
				}
			}
			if (isUsedPurpose)
			{
				purposes = GetUsedPurpose(purposes, dbEntities);
			}
			foreach (DbEntity purposeEntity in purposes.Values)
			{
				if (purposeEntity is Purpose purpose && dbPartsSubSet.Contains(purpose.SubSetID))
				{
					usedPartsSubSets.Add(dbPartsSubSet[purpose.SubSetID]);
					dbPartsSubSet.Remove(purpose.SubSetID);
				}
			}
			return usedPartsSubSets;
		}

		/// <summary>
		/// Sums the weld DB values of a systematic and fills each numbered pipe's Welds and
		/// fabrication lists. Example: one pipe entity with values 0.5 and 0.5 adds 1.0. Returns 0
		/// when weldDic or the systematic is null.
		/// </summary>
		private double GetDB(Systematic systematic)
		{
			if (weldDic == null || systematic == null)
			{
				return 0.0;
			}
			double sum = 0.0;
			UInt32Collection checkedIDs = new UInt32Collection();
			foreach (SystematicPipe pipe in systematic.Pipes)
			{
				if (pipe.Number < 0)
				{
					continue;
				}
				Int16Collection systematicNumbers = new Int16Collection();
				foreach (FabricateData data in pipe.IDs.Values)
				{
					// Each pipe entity is handled once across the whole systematic through
					// checkedIDs, even if several segments refer to it.
					if (!(FindEntity(data.Pipe.ID) is FacilityEntity facilityEntity) || checkedIDs.Contains(facilityEntity.ID))
					{
						continue;
					}
					bool isRealPipe = false;
					if (facilityEntity is Pipe routePipe)
					{
						Point endPoint = routePipe.EndPoint;
						Point startPoint = routePipe.StartPoint;
						isRealPipe = !startPoint.IsNear(endPoint);
					}
					// A pipe entity counts when its ends differ or its systematic number is
					// positive. Its values go to pipe.Welds only for the first entity of each
					// systematic number within that pipe, but every value adds to the sum.
					if (isRealPipe || facilityEntity.SystematicNumber > 0)
					{
						List<double> methodWeldDB = facilityEntity.GetMethodWeldDB(false, true);
						if (methodWeldDB.Count > 0)
						{
							for (int i = 0; i < methodWeldDB.Count; i++)
							{
								if (!systematicNumbers.Contains(facilityEntity.SystematicNumber))
								{
									pipe.Welds.Add(methodWeldDB[i]);
								}
								sum = methodWeldDB[i] + sum;
							}
							if (!systematicNumbers.Contains(facilityEntity.SystematicNumber))
							{
								systematicNumbers.Add(facilityEntity.SystematicNumber);
							}
						}
					}
					if (!checkedIDs.Contains(facilityEntity.ID))
					{
						checkedIDs.Add(facilityEntity.ID);
					}
				}
				// SetFablicateDB runs once per numbered pipe, after its weld values, to fill the
				// other fabrication lists.
				SetFablicateDB(pipe);
			}
			DbEntities dbEntities = FindEntities();
			if (dbEntities != null)
			{
				foreach (DbEntity dbEntity in dbEntities)
				{
					if (checkedIDs.Contains(dbEntity.ID))
					{
						continue;
					}
					if (!(dbEntity is FacilityEntity facilityEntity) || facilityEntity.SystematicName != systematic.Name)
					{
						continue;
					}
					// Remaining entities of the same systematic add their ShowMethodWeld value
					// when chained item 1 has one of the two named connect types, or when they are
					// neither packing nor pipe and have a negative systematic number.
					if ((facilityEntity.get_ChainedItem(1) != null && (facilityEntity.get_ChainedItem(1).ConnectTypeName == "ボス溶接" || facilityEntity.get_ChainedItem(1).ConnectTypeName == "サドル溶接")) || (facilityEntity.GetType() != typeof(Packing) && facilityEntity.GetType() != typeof(Pipe) && facilityEntity.SystematicNumber < 0))
					{
						if (!string.IsNullOrEmpty(facilityEntity.ShowMethodWeld))
						{
							sum = StringConvert.ToDouble(facilityEntity.ShowMethodWeld) + sum;
						}
					}
				}
			}
			return sum;
		}

		/// <summary>
		/// Fills the fabrication lists of a numbered pipe from the route pipe's MethodDB strings. A
		/// non-empty string adds its value, an empty string means set but with no value, and null
		/// leaves that method to the pipe's defaults in SetJointFablicateDB. Example: MethodDBFlare
		/// set to an empty string adds nothing and suppresses the default flare values.
		/// </summary>
		private void SetFablicateDB(SystematicPipe pipe)
		{
			if (pipe.Number >= 0)
			{
				bool flare = false;
				bool grooving = false;
				bool expansion = false;
				bool clincher = false;
				bool burring = false;
				bool bend = false;
				DbEntity dbEntity = FindEntity(pipe.Data.Pipe.ID);
				if (dbEntity != null && dbEntity is Pipe routePipe)
				{
					string methodDBFlare = routePipe.MethodDBFlare;
					if (methodDBFlare != null)
					{
						if (methodDBFlare != "")
						{
							pipe.Flares.Add(StringConvert.ToDouble(methodDBFlare));
						}
						flare = true;
					}
					string methodDBGrooving = routePipe.MethodDBGrooving;
					if (methodDBGrooving != null)
					{
						if (methodDBGrooving != "")
						{
							pipe.Groovings.Add(StringConvert.ToDouble(methodDBGrooving));
						}
						grooving = true;
					}
					string methodDBExpansion = routePipe.MethodDBExpansion;
					if (methodDBExpansion != null)
					{
						if (methodDBExpansion != "")
						{
							pipe.Expansions.Add(StringConvert.ToDouble(methodDBExpansion));
						}
						expansion = true;
					}
					string methodDBClincher = routePipe.MethodDBClincher;
					if (methodDBClincher != null)
					{
						if (methodDBClincher != "")
						{
							pipe.Clinchers.Add(StringConvert.ToDouble(methodDBClincher));
						}
						clincher = true;
					}
					string methodDBBurring = routePipe.MethodDBBurring;
					if (methodDBBurring != null)
					{
						if (methodDBBurring != "")
						{
							pipe.Burrings.Add(StringConvert.ToDouble(methodDBBurring));
						}
						burring = true;
					}
					string methodDBBend = routePipe.MethodDBBend;
					if (methodDBBend != null)
					{
						if (methodDBBend != "")
						{
							pipe.Bends.Add(StringConvert.ToDouble(methodDBBend));
						}
						bend = true;
					}
				}
				SetJointFablicateDB(pipe, flare, grooving, expansion, clincher, burring, bend);
			}
		}

		/// <summary>
		/// Adds the route pipe's default values for every method whose flag is false, that is,
		/// every method with no MethodDB string.
		/// </summary>
		private void SetJointFablicateDB(SystematicPipe pipe, bool flare, bool grooving, bool expansion, bool clincher, bool burring, bool bend)
		{
			DbEntity dbEntity = FindEntity(pipe.Data.Pipe.ID);
			if (dbEntity == null)
			{
				return;
			}
			if (dbEntity is Pipe routePipe)
			{
				if (!flare)
				{
					List<double> defaultMethodFlare = routePipe.GetDefaultMethodFlare();
					for (int i = 0; i < defaultMethodFlare.Count; i++)
					{
						pipe.Flares.Add(defaultMethodFlare[i]);
					}
				}
				if (!grooving)
				{
					List<double> defaultMethodGrooving = routePipe.GetDefaultMethodGrooving();
					for (int j = 0; j < defaultMethodGrooving.Count; j++)
					{
						pipe.Groovings.Add(defaultMethodGrooving[j]);
					}
				}
				if (!expansion)
				{
					List<double> defaultMethodExpansion = routePipe.GetDefaultMethodExpansion();
					for (int k = 0; k < defaultMethodExpansion.Count; k++)
					{
						pipe.Expansions.Add(defaultMethodExpansion[k]);
					}
				}
				if (!clincher)
				{
					List<double> defaultMethodClincher = routePipe.GetDefaultMethodClincher();
					for (int l = 0; l < defaultMethodClincher.Count; l++)
					{
						pipe.Clinchers.Add(defaultMethodClincher[l]);
					}
				}
				if (!burring)
				{
					List<double> defaultMethodBurring = routePipe.GetDefaultMethodBurring();
					for (int m = 0; m < defaultMethodBurring.Count; m++)
					{
						pipe.Burrings.Add(defaultMethodBurring[m]);
					}
				}
				if (!bend)
				{
					List<double> defaultMethodBend = routePipe.GetDefaultMethodBend();
					for (int n = 0; n < defaultMethodBend.Count; n++)
					{
						pipe.Bends.Add(defaultMethodBend[n]);
					}
				}
			}
		}

		/// <summary>
		/// Returns the highest slot number among texts starting with the system-name placeholder.
		/// The result is at least 1 when any such text exists and 0 when none do. Example: suffixes
		/// 2 and 3 give 3.
		/// </summary>
		private int GetUnitChartCount()
		{
			DbEntities texts = FindEntities(typeof(Text));
			if (texts != null && texts.Count != 0)
			{
				string prefix = "**系统名";
				int length = prefix.Length;
				int result = 0;
				foreach (DbEntity textEntity in texts.Values)
				{
					if (((Text)textEntity).StringFormat.StartsWith(prefix))
					{
						int chartNumber = StringConvert.ToInt32(((Text)textEntity).StringFormat.Substring(length));
						// A result of 0 is treated as 1 before comparing, so a first match with a
						// lower number still yields 1.
						int current = (result != 0) ? result : 1;
						result = (current >= chartNumber) ? current : chartNumber;
					}
				}
				return result;
			}
			return 0;
		}

		/// <summary>
		/// Deletes the template layout, then deletes the entities that
		/// FindEntitiesByPrivateViewport matches for the current viewport names.
		/// </summary>
		private void DeleteTemplate()
		{
			Layout templateLayout = GetTemplateLayout();
			if (templateLayout != null)
			{
				templateLayout.Delete();
			}
			DbEntities privateEntities = FindEntities(new FindEntitiesByPrivateViewport(Viewports.GetViewportNames(), false));
			if (privateEntities.Count > 0)
			{
				DeleteEntities(privateEntities);
			}
		}

		/// <summary>
		/// Returns the first layout named Template, or null when none exists.
		/// </summary>
		private Layout GetTemplateLayout()
		{
			DbEntities layouts = FindEntities(typeof(Layout));
			Layout result = null;
			if (layouts != null && layouts.Count != 0)
			{
				foreach (DbEntity layoutEntity in layouts.Values)
				{
					Layout layout = (Layout)layoutEntity;
					if (layout.Name == "Template")
					{
						result = layout;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds labels and measures to the copied entities of one systematic, found by their
		/// viewport name. Text and number styles come from the Cmd.UnitChart settings, or from the
		/// default RouteInfomation style when those are not saved. Labels go on the layer named 文字
		/// when it exists, and on layer ID 0 otherwise.
		/// </summary>
		private void CreateSystematicNoText(uint newLayoutID, Systematic systematic, int chartNo)
		{
			TextFormatSetting textFormatSetting = new TextFormatSetting();
			string prefix = "Cmd.UnitChart.Text.";
			if (!textFormatSetting.Load(prefix, Application.Settings))
			{
				int index = Application.Settings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
				textFormatSetting.Load("Default.TextFormatSettings." + index + ".", Application.Settings);
			}
			string numberPrefix = "Cmd.UnitChart.Number.";
			TextFormatSetting numberFormatSetting = new TextFormatSetting();
			if (!numberFormatSetting.Load(numberPrefix, Application.Settings))
			{
				int index = Application.Settings.GetInt32("Default.TextFormatSettings.Index.RouteInfomation", 0);
				numberFormatSetting.Load("Default.TextFormatSettings." + index + ".", Application.Settings);
			}
			ValleLia.Drawing.Layer measureLayer = Layers.FindLayer("尺寸线");
			ValleLia.Drawing.Layer textLayer = Layers.FindLayer("文字");
			uint lastLayerID = 0u;
			uint textLayerID = (textLayer == null) ? 0u : textLayer.ID;
			foreach (DbEntity dbEntity in FindEntities().Values)
			{
				// PipeBend parts and entities of other systematics are skipped.
				if (!(dbEntity is FacilityEntity facilityEntity) || !(facilityEntity.ViewportName == ToViewportName(systematic.Name)) || facilityEntity.GetType() == typeof(PipeBend))
				{
					continue;
				}
				// Numbered routes with fabrication data get a circled number, a flexible pipe only
				// when LongestBendRoute is set. Valves, packings, flanges and non-bend joints get
				// size labels when their flags allow.
				if (facilityEntity.IsRoute() && facilityEntity.SystematicNumber != -1)
				{
					if (createNumberText && facilityEntity.HaveFabricateData())
					{
						if (facilityEntity.OriginEntityTypeName == "Facility.Pipe.FlexiblePipe" && !facilityEntity.FablicateSettings.GetBoolean("LongestBendRoute", false))
						{
							continue;
						}
						CreateText(textLayerID, facilityEntity, numberFormatSetting, systematic.Name);
					}
				}
				else if (facilityEntity.GetType() == typeof(Valve))
				{
					if (createValveText)
					{
						CreateText(textLayerID, facilityEntity, textFormatSetting, systematic.Name);
					}
				}
				else if (facilityEntity.GetType() == typeof(Packing))
				{
					if (createPackingText)
					{
						CreateText(textLayerID, facilityEntity, textFormatSetting, systematic.Name);
					}
				}
				else if (facilityEntity.IsFlange())
				{
					if (createFlangeText)
					{
						CreateText(textLayerID, facilityEntity, textFormatSetting, systematic.Name);
					}
				}
				else if (facilityEntity.GetType() == typeof(Joint) && !facilityEntity.IsPipeBend() && createJointText)
				{
					CreateText(textLayerID, facilityEntity, textFormatSetting, systematic.Name);
				}
				// The layer of the last entity reaching this line becomes the measure layer
				// fallback when the 尺寸线 layer is missing. It stays 0 when no entity got this far.
				lastLayerID = facilityEntity.LayerID;
			}
			if (!createMeasure)
			{
				return;
			}
			uint layerID = (measureLayer == null) ? lastLayerID : measureLayer.ID;
			string stylePrefix = "Cmd.UnitChart.Measure.Style.";
			MeasureStyleSetting measureStyleSetting = new MeasureStyleSetting();
			if (!measureStyleSetting.Load(stylePrefix, Application.Settings))
			{
				int index = Application.Settings.GetInt32("Default.MeasureStyleSettings.Index.Measure", 0);
				measureStyleSetting.Load("Default.MeasureStyleSettings." + index + ".", Application.Settings);
			}
			string formatPrefix = "Cmd.UnitChart.Measure.Format.";
			TextFormatSetting measureFormatSetting = new TextFormatSetting();
			if (!measureFormatSetting.Load(formatPrefix, Application.Settings))
			{
				int index = Application.Settings.GetInt32("Default.TextFormatSettings.Index.Measure", 0);
				measureFormatSetting.Load("Default.TextFormatSettings." + index + ".", Application.Settings);
			}
			ValleLia.Drawing.Viewport viewport = Viewports.Find(ToViewportName(systematic.Name));
			if (viewport == null)
			{
				return;
			}
			// Wedge measures come first. The container node IDs they return mark the entities
			// whose later measures use the doubled offset.
			List<uint> wedgeMeasuredIDs = new List<uint>();
			foreach (SystematicPipe pipe in systematic.Pipes)
			{
				foreach (FabricateData data in pipe.IDs.Values)
				{
					if (!data.Pipe.Bend)
					{
						foreach (uint measuredID in CreateMeasureForWedge(layerID, viewport, systematic.Name, data.Pipe, measureStyleSetting, measureFormatSetting))
						{
							if (!wedgeMeasuredIDs.Contains(measuredID))
							{
								wedgeMeasuredIDs.Add(measuredID);
							}
						}
					}
				}
			}
			UInt32Collection packingMeasuredIDs = new UInt32Collection();
			foreach (SystematicPipe pipe in systematic.Pipes)
			{
				foreach (FabricateData data in pipe.IDs.Values)
				{
					if (data.Pipe.Bend)
					{
						continue;
					}
					Point startPoint = data.Pipe.StartPoint;
					Point endPoint = data.Pipe.EndPoint;
					bool measured = false;
					// Packings along the segment are each measured once per systematic, between
					// chained items 1 and 2. Once any packing measure succeeds, measured stays
					// true for the rest of this segment.
					List<uint> allEntityIDs = data.GetAllEntityIDs(true, true);
					if (allEntityIDs != null && allEntityIDs.Count > 0)
					{
						foreach (uint entityID in allEntityIDs)
						{
							if (packingMeasuredIDs.Contains(entityID))
							{
								continue;
							}
							double packingOffset = MeasureTextOffsetBase;
							if (wedgeMeasuredIDs.Contains(entityID))
							{
								packingOffset = MeasureTextOffsetTwice;
							}
							Packing packing = FindEntity(entityID) as Packing;
							if (packing != null && packing.IsPacking() && packing.get_ChainedItem(1) != null && packing.get_ChainedItem(2) != null)
							{
								ValleLia.Entities.General.Measure packingMeasure = CreateMeasure(layerID, viewport, packing.get_ChainedItem(1).Point, packing.get_ChainedItem(2).Point, packingOffset, measureStyleSetting, measureFormatSetting);
								measured = packingMeasure != null;
							}
							if (measured && !packingMeasuredIDs.Contains(entityID))
							{
								packingMeasuredIDs.Add(entityID);
							}
						}
						// A segment with no pipe whose before joint is a packing is already
						// covered by the packing measure, so no start-to-end measure is added.
						if (measured && data.Pipe.ID == 0 && data.BeforeJoint != null && data.BeforeJoint.IsPacking())
						{
							continue;
						}
					}
					double textOffset = MeasureTextOffsetBase;
					if (wedgeMeasuredIDs.Contains(data.Pipe.ID))
					{
						textOffset = MeasureTextOffsetTwice;
					}
					// Otherwise the segment is measured from start to end. Zero-length or
					// view-aligned segments yield no measure.
					CreateMeasure(layerID, viewport, startPoint, endPoint, textOffset, measureStyleSetting, measureFormatSetting);
				}
			}
		}

		/// <summary>
		/// Builds a static route information text linked to the entity, in the viewport of
		/// viewName. Its final alignment depends only on IsDuct, because the second block
		/// overwrites BaseAlignment. If the linked format resolves to an empty string, the text is
		/// deleted and null returned.
		/// </summary>
		private RouteInfomationText CreateRouteInfomationText(FacilityEntity fent, TextFormatSetting setting, string viewName)
		{
			ValleLia.Drawing.Viewport viewport = Viewports.Find(ToViewportName(viewName));
			if (viewport == null)
			{
				return null;
			}
			RouteInfomationText routeInfomationText = (RouteInfomationText)CreateEntity(typeof(RouteInfomationText));
			routeInfomationText.SetCommonMode((ValleLia.Drawing.Layout)null, viewport, ModelMode.Model);
			routeInfomationText.EntityTypeName = "Facility.RouteInfomationText.FabricateText";
			routeInfomationText.AutoResizeOfOffset = true;
			double standardScale = Application.Settings.GetDouble("StaticSettings.Drawing.NumberStandardScale", -1.0);
			if (routeInfomationText.IsModel && standardScale > 0.0)
			{
				routeInfomationText.StandardScale = standardScale;
			}
			else
			{
				routeInfomationText.StandardScale = 0.0;
			}
			routeInfomationText.FontName = setting.FamilyName;
			routeInfomationText.Bold = setting.Bold;
			routeInfomationText.Italic = setting.Italic;
			routeInfomationText.Lateral = false;
			routeInfomationText.Size = setting.TextSize;
			routeInfomationText.FontRatio = setting.Magnification;
			routeInfomationText.CharVacancy = setting.Space;
			routeInfomationText.LineVacancy = setting.LineSpace;
			routeInfomationText.HorizontalMargin = setting.LeftRightMargin;
			routeInfomationText.VerticalMargin = setting.TopBottomMargin;
			routeInfomationText.TextType = ValleLia.Primitives.Text.DrawingType.Static;
			routeInfomationText.Decoration = ValleLia.Primitives.Text.DecorationType.None;
			routeInfomationText.Background = true;
			routeInfomationText.OriginFormat = "{#Link#}:{#EntityID/#}:Fabricate.SystematicNumber::系统编号{#/Link#}";
			routeInfomationText.HaveLine = false;
			routeInfomationText.ArrowType = (EdgeMark.Type)Application.Parameters.GetInt32("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.StartEdgeMark", 10);
			routeInfomationText.ArrowL = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkLength", 3.0);
			routeInfomationText.ArrowW = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkWidth", 2.0);
			routeInfomationText.ArrowD = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkDiameter", 1.5);
			routeInfomationText.LayerID = fent.LayerID;
			if (!(fent.GetType() == typeof(Duct)) && (!fent.IsElectric() || fent.IsElPipe() || fent.IsElCablePipe()))
			{
				routeInfomationText.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
			}
			else
			{
				routeInfomationText.BaseAlignment = ValleLia.Drawing.Text.Alignment.Center;
			}
			Point normal = Point.ZVector;
			routeInfomationText.Normal = normal;
			routeInfomationText.SetRouteLink(fent.ExternalID, fent.ID);
			if (fent.IsDuct())
			{
				routeInfomationText.Placement = ValleLia.Drawing.Text.Alignment.Center;
				routeInfomationText.BaseAlignment = ValleLia.Drawing.Text.Alignment.Center;
			}
			else
			{
				routeInfomationText.Placement = ValleLia.Drawing.Text.Alignment.Center;
				routeInfomationText.BaseAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
			}
			if (string.IsNullOrEmpty(routeInfomationText.String))
			{
				routeInfomationText.Delete();
				routeInfomationText = null;
			}
			return routeInfomationText;
		}

		/// <summary>
		/// Creates a dynamic text in the systematic's viewport with a leader to fent's base point.
		/// Route entities get a circled systematic number; other entities get an underlined
		/// FormatedSize parameter. Returns null when the viewport is missing.
		/// </summary>
		private Text CreateText(uint layerID, FacilityEntity fent, TextFormatSetting setting, string viewName)
		{
			ValleLia.Drawing.Viewport viewport = Viewports.Find(ToViewportName(viewName));
			if (viewport == null)
			{
				return null;
			}
			Text text = (Text)CreateEntity(typeof(Text));
			text.SetCommonMode((ValleLia.Drawing.Layout)null, viewport, ModelMode.Model);
			text.AutoResizeOfOffset = true;
			// A positive TextStandardScale fixes the scale of model texts; otherwise 0 is stored,
			// and UpdateStandardScaleEntities replaces it when the setting is the default -1.
			double standardScale = Application.Settings.GetDouble("StaticSettings.Drawing.TextStandardScale", -1.0);
			if (text.IsModel && standardScale > 0.0)
			{
				text.StandardScale = standardScale;
			}
			else
			{
				text.StandardScale = 0.0;
			}
			text.FontName = setting.FamilyName;
			text.Bold = setting.Bold;
			text.Italic = setting.Italic;
			text.Size = setting.TextSize;
			text.FontRatio = setting.Magnification;
			text.CharVacancy = setting.Space;
			text.LineVacancy = setting.LineSpace;
			text.HorizontalMargin = setting.LeftRightMargin;
			text.VerticalMargin = setting.TopBottomMargin;
			text.HaveLine = true;
			text.ArrowType = (EdgeMark.Type)Application.Parameters.GetInt32("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.StartEdgeMark", 10);
			text.ArrowL = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkLength", 3.0);
			text.ArrowW = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkWidth", 2.0);
			text.ArrowD = (float)Application.Parameters.GetDouble("CmdPanel.Facility.RouteInfomationTextCreatePanel4.Pipe.EdgeMarkDiameter", 1.5);
			text.TextType = ValleLia.Primitives.Text.DrawingType.Dynamic;
			text.LayerID = layerID;
			if (!fent.IsRoute())
			{
				text.Background = !Application.Settings.GetBoolean("StaticSettings.Drawing.TextTransparence", false);
				text.Decoration = ValleLia.Primitives.Text.DecorationType.Underline;
				string value = "";
				fent.GetParameter("FormatedSize", ref value);
				text.StringFormat = value;
			}
			else
			{
				text.Background = !Application.Settings.GetBoolean("StaticSettings.Drawing.NumberTransparence", false);
				text.Decoration = ValleLia.Primitives.Text.DecorationType.Circle;
				text.StringFormat = fent.SystematicNumber.ToString();
			}
			Point normal = Point.ZVector;
			Point vector = Point.XVector;
			text.Normal = normal;
			text.Vector = vector;
			text.Placement = ValleLia.Drawing.Text.Alignment.Left;
			text.BaseAlignment = ValleLia.Drawing.Text.Alignment.Center;
			// The offset leans 30 degrees from the X axis: 10 / tan 30° ≈ 17.32 across, and 10 up
			// for routes or 10 down otherwise. Its angle to the text vector picks the base
			// alignment: 30° for routes, and -30° revised to 330° for others.
			double tangent = System.Math.Tan(Angle.ToRadian(30.0));
			Point textVector = text.Vector;
			Point offset = fent.IsRoute() ? new Point(10.0 / tangent, 10.0, 0.0) : new Point(10.0 / tangent, -10.0, 0.0);
			double angle = Angle.Revise360(offset.AngleXY() - textVector.AngleXY());
			text.SetBaseAlignment(angle);
			text.RealOffset = offset;
			Point basePoint = fent.BasePoint;
			text.BasePoint = basePoint;
			return text;
		}

		/// <summary>
		/// Deletes the pasted originals that the charts were copied from. Other pasted entities,
		/// such as groups, stay.
		/// </summary>
		private void DeleteOriginalFacilityEntity()
		{
			if (loadEntities == null || loadEntities.Count == 0)
			{
				return;
			}
			foreach (DbEntity loadEntity in loadEntities.Values)
			{
				if (loadEntity is FacilityEntity)
				{
					loadEntity.Delete();
				}
				else if (loadEntity.GetType() == typeof(Container) || loadEntity.GetType() == typeof(SystematicOrder))
				{
					loadEntity.Delete();
				}
			}
		}

		/// <summary>
		/// Measures s to e with the text on a side chosen from the screen. cross(direction, view
		/// normal) is turned into screen space and flipped when it points into the lower right
		/// quadrant, within 15° of rightward in the upper right, or into the lower left except
		/// within 15° of leftward. Example: (1, -1) and (5, 1) flip, while (1, 1) and (-5, -1)
		/// stay. Returns null if the line runs along the view normal.
		/// </summary>
		private ValleLia.Entities.General.Measure CreateMeasure(uint layerID, ValleLia.Drawing.Viewport view, Point s, Point e, double textOffset, MeasureStyleSetting style, TextFormatSetting textFormat)
		{
			Point vector = e - s;
			Point direction = vector.UnitVector();
			Point normal = view.Normal;
			if (direction.IsParallel(normal))
			{
				return null;
			}
			Point cross = Point.Cross(direction, normal);
			Point yvector = cross;
			ValleLia.Math.Matrix transformMatrix = view.TransformMatrix;
			Point screenVector = cross * transformMatrix;
			double x = screenVector.X;
			double y = screenVector.Y;
			double limit = System.Math.Tan(Angle.ToRadian(75.0));
			if ((x >= 0.0 && y <= 0.0) || (x > 0.0 && y > 0.0 && System.Math.Abs(x) > System.Math.Abs(y) * limit) || (x < 0.0 && y < 0.0 && System.Math.Abs(x) < System.Math.Abs(y) * limit))
			{
				yvector *= -1.0;
			}
			return CreateMeasure(layerID, view, s, e, yvector, textOffset, style, textFormat);
		}

		/// <summary>
		/// Builds a measure from s to e whose text center sits at the midpoint plus yvector times
		/// textOffset. Example: s (0,0,0), e (1000,0,0), yvector (0,1,0) and offset 200 give center
		/// (500,200,0). Returns null when the points are near each other or the line runs along the
		/// view normal.
		/// </summary>
		private ValleLia.Entities.General.Measure CreateMeasure(uint layerID, ValleLia.Drawing.Viewport view, Point s, Point e, Point yvector, double textOffset, MeasureStyleSetting style, TextFormatSetting textFormat)
		{
			if (s.IsNear(e))
			{
				return null;
			}
			Point vector = e - s;
			Point direction = vector.UnitVector();
			Point normal = view.Normal;
			if (direction.IsParallel(normal))
			{
				return null;
			}
			Point cross = Point.Cross(direction, normal);
			// direction × (direction × view normal) is perpendicular to the line and lies in the
			// plane holding the line and the view normal. Normalized, it becomes the measure's
			// normal.
			Point measureNormal = Point.Cross(direction, cross);
			normal = measureNormal.UnitVector();
			ValleLia.Entities.General.Measure measure = CreateEntity(typeof(ValleLia.Entities.General.Measure)) as ValleLia.Entities.General.Measure;
			Point measureVector = e - s;
			Point unitVector = measureVector.UnitVector();
			measure.Vector = unitVector;
			measure.Normal = normal;
			Point textShift = yvector * textOffset;
			Point center = (s + e) / 2.0 + textShift;
			measure.Center = center;
			measure.DragPoint0 = s;
			measure.DragPoint1 = e;
			measure.SetCommonMode((ValleLia.Drawing.Layout)null, view, ModelMode.Model);
			// Same scale rule as texts, using MeasureStandardScale.
			double standardScale = Application.Settings.GetDouble("StaticSettings.Drawing.MeasureStandardScale", -1.0);
			if (measure.IsModel && standardScale > 0.0)
			{
				measure.StandardScale = standardScale;
			}
			else
			{
				measure.StandardScale = 0.0;
			}
			measure.FontSize = textFormat.TextSize;
			measure.FontRatio = textFormat.Magnification;
			measure.FontName = textFormat.FamilyName;
			measure.Bold = textFormat.Bold;
			measure.Italic = textFormat.Italic;
			measure.VerticalMargin = textFormat.TopBottomMargin;
			measure.CharVacancy = textFormat.Space;
			measure.ArrowTypeS = StringConvert.ToEnum<EdgeMark.Type>(style.ArrowType1);
			measure.ArrowTypeE = StringConvert.ToEnum<EdgeMark.Type>(style.ArrowType2);
			measure.ArrowL = (float)style.ArrowLength;
			measure.ArrowW = (float)style.ArrowWidth;
			measure.ArrowD = (float)style.ArrowDiameter;
			measure.DigitNumber = style.DigitNumber;
			measure.TextCommaOff = !style.ShowComma;
			measure.Billboard = Application.Settings.GetBoolean("StaticSettings.Drawing.MeasureBillboard", true);
			measure.Background = !Application.Settings.GetBoolean("StaticSettings.Drawing.MeasureTransparence", false);
			measure.LayerID = layerID;
			measure.PenColor = 0;
			measure.PenWidth = 0;
			measure.PenPattern = 0;
			measure.Offset = style.Offset;
			measure.Gap = style.Gap;
			return measure;
		}

		/// <summary>
		/// Adds chained measures between a pipe's ends and the wedge joints on it, split by side.
		/// Only joints of the same systematic with both chained items count. Returns the pipe's
		/// straight container node IDs when the side the text would be drawn on has points, and an
		/// empty list otherwise.
		/// </summary>
		private List<uint> CreateMeasureForWedge(uint layerID, ValleLia.Drawing.Viewport view, string systematicName, FabricatePipe fabricatePipe, MeasureStyleSetting style, TextFormatSetting textFormat)
		{
			Point startPoint = fabricatePipe.StartPoint;
			Point endPoint = fabricatePipe.EndPoint;
			if (startPoint.IsNear(endPoint))
			{
				return new List<uint>();
			}
			Point vector = endPoint - startPoint;
			Point direction = vector.UnitVector();
			// The direction is flipped to point upward in Y, so left and right are judged against
			// an upward direction. reversed records this, so the end points are inserted in
			// matching order.
			bool reversed = direction.Y < 0.0;
			if (reversed)
			{
				direction = -direction;
			}
			Point normal = view.Normal;
			if (direction.IsParallel(normal))
			{
				return new List<uint>();
			}
			if (!(FindEntity(fabricatePipe.ID) is Pipe pipe) || pipe.ChainedItems[1] == null || pipe.ChainedItems[2] == null)
			{
				return new List<uint>();
			}
			DbEntities wedges = pipe.GetWedges();
			if (wedges == null || wedges.Count == 0)
			{
				return new List<uint>();
			}
			List<Tuple<double, Joint>> joints = new List<Tuple<double, Joint>>();
			foreach (DbEntity wedge in wedges)
			{
				if (!(wedge is Joint joint) || string.IsNullOrEmpty(joint.SystematicName) || joint.ChainedItems[1] == null || joint.ChainedItems[2] == null)
				{
					continue;
				}
				if (systematicName != joint.SystematicName)
				{
					continue;
				}
				// Joints are ordered by their Valvavan value along the direction, so the points on
				// each side run in that order.
				double position = Point.Valvavan(joint.BasePoint, direction);
				joints.Add(new Tuple<double, Joint>(position, joint));
			}
			joints.Sort(new JointListComparer());
			ValleLia.Math.Line line = new ValleLia.Math.Line(startPoint, endPoint);
			ValleLia.Math.Matrix planeMatrix = ValleLia.Math.Matrix.ToPlane(normal, direction);
			List<Point> rightPoints = new List<Point>();
			List<Point> leftPoints = new List<Point>();
			// A joint branching along the view normal, or to the left of the pipe direction in the
			// plane, goes to the left list; all others go right. Its base point is projected onto
			// the pipe line.
			foreach (Tuple<double, Joint> item in joints)
			{
				Joint joint = item.Item2;
				Point jointVector = joint.ChainedItems[2].Point - joint.ChainedItems[1].Point;
				Point jointDirection = jointVector.UnitVector();
				jointDirection *= planeMatrix;
				Point planeDirection = direction * planeMatrix;
				Point planeNormal = normal * planeMatrix;
				Point jointBasePoint = joint.BasePoint;
				Point projected = line.Project(jointBasePoint);
				if (jointDirection.IsParallel(planeNormal))
				{
					leftPoints.Add(projected);
				}
				else if (planeDirection.IsLeftVectorXY(jointDirection))
				{
					leftPoints.Add(projected);
				}
				else
				{
					rightPoints.Add(projected);
				}
			}
			// Each non-empty side is bracketed by the pipe ends in direction order. Example: a
			// pipe from y 0 to 1000 with left wedges at 300 and 700 gives points 0, 300, 700, 1000
			// and three measures of 300, 400 and 300.
			if (leftPoints.Count > 0)
			{
				if (reversed)
				{
					leftPoints.Insert(0, endPoint);
					leftPoints.Add(startPoint);
				}
				else
				{
					leftPoints.Insert(0, startPoint);
					leftPoints.Add(endPoint);
				}
			}
			if (rightPoints.Count > 0)
			{
				if (reversed)
				{
					rightPoints.Insert(0, endPoint);
					rightPoints.Add(startPoint);
				}
				else
				{
					rightPoints.Insert(0, startPoint);
					rightPoints.Add(endPoint);
				}
			}
			Point sideVector = Point.Cross(normal, direction);
			List<ValleLia.Entities.General.Measure> leftMeasures = new List<ValleLia.Entities.General.Measure>();
			for (int i = 1; i < leftPoints.Count; i++)
			{
				ValleLia.Entities.General.Measure measure = CreateMeasure(layerID, view, leftPoints[i - 1], leftPoints[i], sideVector, MeasureTextOffsetBase, style, textFormat);
				if (measure != null)
				{
					leftMeasures.Add(measure);
				}
			}
			// Neighbouring measures on one side are linked in pairs through
			// AddLink_NeighborMeasure1 and AddLink_NeighborMeasure0.
			if (leftMeasures.Count > 1)
			{
				for (int i = 1; i < leftMeasures.Count; i++)
				{
					leftMeasures[i - 1].AddLink_NeighborMeasure1(leftMeasures[i], "MeasurePoint0");
					leftMeasures[i].AddLink_NeighborMeasure0(leftMeasures[i - 1], "MeasurePoint1");
				}
			}
			List<ValleLia.Entities.General.Measure> rightMeasures = new List<ValleLia.Entities.General.Measure>();
			for (int j = 1; j < rightPoints.Count; j++)
			{
				ValleLia.Entities.General.Measure measure = CreateMeasure(layerID, view, rightPoints[j - 1], rightPoints[j], -sideVector, MeasureTextOffsetBase, style, textFormat);
				if (measure != null)
				{
					rightMeasures.Add(measure);
				}
			}
			if (rightMeasures.Count > 1)
			{
				for (int j = 1; j < rightMeasures.Count; j++)
				{
					rightMeasures[j - 1].AddLink_NeighborMeasure1(rightMeasures[j], "MeasurePoint0");
					rightMeasures[j].AddLink_NeighborMeasure0(rightMeasures[j - 1], "MeasurePoint1");
				}
			}
			// Same screen test as CreateMeasure uses: if the text would flip, the right list
			// decides the result, otherwise the left list. A side with no points returns an empty
			// list.
			ValleLia.Math.Matrix transformMatrix = view.TransformMatrix;
			Point screenVector = sideVector * transformMatrix;
			double x = screenVector.X;
			double y = screenVector.Y;
			double limit = System.Math.Tan(Angle.ToRadian(75.0));
			if ((x >= 0.0 && y <= 0.0) || (x > 0.0 && y > 0.0 && System.Math.Abs(x) > System.Math.Abs(y) * limit) || (x < 0.0 && y < 0.0 && System.Math.Abs(x) < System.Math.Abs(y) * limit))
			{
				if (rightPoints.Count <= 0)
				{
					return new List<uint>();
				}
			}
			else if (leftPoints.Count <= 0)
			{
				return new List<uint>();
			}
			List<uint> nodeIDs = new List<uint>();
			ContainerNode containerNode = pipe.GetContainerNode();
			if (containerNode != null)
			{
				foreach (ContainerNode straightNode in containerNode.GetNodes_ToStraight())
				{
					if (!nodeIDs.Contains(straightNode.ID))
					{
						nodeIDs.Add(straightNode.ID);
					}
				}
			}
			return nodeIDs;
		}

		/// <summary>
		/// For a burring under a wedge, stores Size.Value2 × 0.5 minus the distance from its base
		/// point to the parent route line as a parts-data value. Example: Size.Value2 100 and a
		/// base point 20 off the line give 30. Only Pipe and FlexiblePipe parents supply a size;
		/// otherwise 0 is used.
		/// </summary>
		private bool SetBurringDisplayData(FacilityEntity fent)
		{
			if (fent.GetType() != typeof(Burring))
			{
				return false;
			}
			ContainerNode containerNode = fent.GetContainerNode();
			if (containerNode == null)
			{
				return false;
			}
			ContainerNode wedgeParentRouteNode = containerNode.GetWedgeParentRouteNode();
			if (wedgeParentRouteNode != null && wedgeParentRouteNode.ID != 0)
			{
				double diameter = 0.0;
				DbEntity dbEntity = FindEntity(wedgeParentRouteNode.ID);
				if (dbEntity != null)
				{
					if (dbEntity.GetType() == typeof(Pipe))
					{
						if (!(dbEntity is Pipe pipe))
						{
							return false;
						}
						diameter = pipe.Size.Value2;
					}
					else if (dbEntity.GetType() == typeof(FlexiblePipe))
					{
						if (!(dbEntity is FlexiblePipe flexiblePipe))
						{
							return false;
						}
						diameter = flexiblePipe.Size.Value2;
					}
				}
				Point basePoint = fent.BasePoint;
				Point vector = fent.BasePoint;
				Point onLinePoint = wedgeParentRouteNode.Movement.GetOnLinePoint(vector);
				double value = diameter * 0.5 - onLinePoint.Distance(basePoint);
				fent.set_PartsData("メイン管への差込み深さ", value.ToString());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Sets each chained item's InsertLength to the pipe end's offset from the item point along
		/// the item vector. When the parent or first branch node is a wedge, the chained item at
		/// that port is shortened by the wedge origin's distance to its parent route line. Example:
		/// a wedge origin 15 from the line cuts that item's Length by 15. Returns false for
		/// non-pipes or pipes without a container node.
		/// </summary>
		private bool UpdatePipeChainedItemLength(FacilityEntity fent)
		{
			if (fent.GetType() != typeof(Pipe))
			{
				return false;
			}
			Pipe pipe = (Pipe)fent;
			if (fent.get_ChainedItem(1) != null)
			{
				Point startVector = pipe.StartPoint - fent.get_ChainedItem(1).Point;
				fent.get_ChainedItem(1).InsertLength = startVector.ComponentsOfVector(fent.get_ChainedItem(1).Vector);
			}
			if (fent.get_ChainedItem(2) != null)
			{
				Point endVector = pipe.EndPoint - fent.get_ChainedItem(2).Point;
				fent.get_ChainedItem(2).InsertLength = endVector.ComponentsOfVector(fent.get_ChainedItem(2).Vector);
			}
			ContainerNode containerNode = fent.GetContainerNode();
			if (containerNode == null)
			{
				return false;
			}
			if (containerNode.Parent != null && containerNode.Parent.IsWedgeNode())
			{
				ContainerNode wedgeParentRouteNode = containerNode.Parent.GetWedgeParentRouteNode();
				if (wedgeParentRouteNode != null)
				{
					Point orignPoint = containerNode.Parent.Movement.OrignPoint;
					Point orignPoint2 = containerNode.Parent.Movement.OrignPoint;
					Point onLinePoint = wedgeParentRouteNode.Movement.GetOnLinePoint(orignPoint2);
					double distance = onLinePoint.Distance(orignPoint);
					short portNo = (short)containerNode.GetPortNo(containerNode.Parent);
					if (fent.ChainedItems[portNo] != null)
					{
						fent.ChainedItems[portNo].Length -= distance;
					}
				}
			}
			if (containerNode.get_Branch(0) != null && containerNode.get_Branch(0).IsWedgeNode())
			{
				ContainerNode wedgeParentRouteNode2 = containerNode.get_Branch(0).GetWedgeParentRouteNode();
				if (wedgeParentRouteNode2 != null)
				{
					Point orignPoint3 = containerNode.get_Branch(0).Movement.OrignPoint;
					Point orignPoint4 = containerNode.get_Branch(0).Movement.OrignPoint;
					Point onLinePoint2 = wedgeParentRouteNode2.Movement.GetOnLinePoint(orignPoint4);
					double distance2 = onLinePoint2.Distance(orignPoint3);
					short portNo2 = (short)containerNode.GetPortNo(containerNode.get_Branch(0));
					if (fent.ChainedItems[portNo2] != null)
					{
						fent.ChainedItems[portNo2].Length -= distance2;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// "A.B.C" becomes "A.B.UnitChartShape". Names without a valvavan are left unchanged.
		/// </summary>
		private void UpdateEntityTypeName(FacilityEntity fent)
		{
			// Example with more parts: A.B.C.D also becomes A.B.UnitChartShape. The old name is
			// kept in OriginEntityTypeName, which CreateSystematicNoText reads for flexible pipes.
			string[] array = fent.EntityTypeName.Split('.');
			if (array != null && array.Length > 1)
			{
				fent.OriginEntityTypeName = fent.EntityTypeName;
				fent.SetEntityTypeNameNoRevice(array[0] + "." + array[1] + ".UnitChartShape");
			}
		}

		/// <summary>
		/// Stores a pipe's bend lengths in FablicateSettings, adding the bend part lengths for bend
		/// routes and pipe bends. Each value is stored only when GetParameter succeeds. This runs
		/// on the originals before copying.
		/// </summary>
		private bool UpdateLength(FacilityEntity fent)
		{
			string text = null;
			if (fent is Pipe pipe)
			{
				text = null;
				if (fent.GetParameter("BendLengthRealLines", ref text))
				{
					fent.FablicateSettings.set_String("BendLengthRealLines", text);
				}
				if (fent.GetParameter("BendLengthCenterLines", ref text))
				{
					fent.FablicateSettings.set_String("BendLengthCenterLines", text);
				}
				if (pipe.IsBendRoute())
				{
					if (fent.GetParameter("BendPartLengthRealLines", ref text))
					{
						fent.FablicateSettings.set_String("BendPartLengthRealLines", text);
					}
					if (fent.GetParameter("BendPartLengthCenterLines", ref text))
					{
						fent.FablicateSettings.set_String("BendPartLengthCenterLines", text);
					}
				}
				return true;
			}
			if (fent is PipeBend)
			{
				string bendText = null;
				if (fent.GetParameter("BendPartLengthRealLines", ref bendText))
				{
					fent.FablicateSettings.set_String("BendPartLengthRealLines", bendText);
				}
				if (fent.GetParameter("BendPartLengthCenterLines", ref bendText))
				{
					fent.FablicateSettings.set_String("BendPartLengthCenterLines", bendText);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// For entities passing CheckFabricateDB, copies each Method parameter into
		/// FablicateSettings under the matching ShowMethod key. A parameter that cannot be read
		/// leaves its key unchanged.
		/// </summary>
		private bool UpdateFabricateDB(FacilityEntity fent)
		{
			string text = null;
			if (fent.CheckFabricateDB())
			{
				text = null;
				if (fent.GetParameter("MethodWeld", ref text))
				{
					fent.FablicateSettings.set_String("ShowMethodWeld", text);
				}
				if (fent.GetParameter("MethodFlare", ref text))
				{
					fent.FablicateSettings.set_String("ShowMethodFlare", text);
				}
				if (fent.GetParameter("MethodGrooving", ref text))
				{
					fent.FablicateSettings.set_String("ShowMethodGrooving", text);
				}
				if (fent.GetParameter("MethodExpansion", ref text))
				{
					fent.FablicateSettings.set_String("ShowMethodExpansion", text);
				}
				if (fent.GetParameter("MethodClincher", ref text))
				{
					fent.FablicateSettings.set_String("ShowMethodClincher", text);
				}
				if (fent.GetParameter("MethodBend", ref text))
				{
					fent.FablicateSettings.set_String("ShowMethodBend", text);
				}
				if (fent.GetParameter("MethodBurring", ref text))
				{
					fent.FablicateSettings.set_String("ShowMethodBurring", text);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// For each kind whose standard scale setting is the default -1, sets every such entity in
		/// the document to 1 / TransformScale of its drawing surface. Without a surface, or with a
		/// scale of 0, it uses 1.0. Example: TransformScale 0.02 gives 50.
		/// </summary>
		private void UpdateStandardScaleEntities()
		{
			if (Application.Settings.GetDouble("StaticSettings.Drawing.TextStandardScale", -1.0) == -1.0)
			{
				foreach (DbEntity textEntity in FindEntities(typeof(Text)).Values)
				{
					Text text = (Text)textEntity;
					if (text.OwnerDrawingSurface != null && text.OwnerDrawingSurface.TransformScale != 0.0)
					{
						text.StandardScale = 1.0 / text.OwnerDrawingSurface.TransformScale;
					}
					else
					{
						text.StandardScale = 1.0;
					}
				}
			}
			if (Application.Settings.GetDouble("StaticSettings.Drawing.NumberStandardScale", -1.0) == -1.0)
			{
				foreach (DbEntity routeTextEntity in FindEntities(typeof(RouteInfomationText)).Values)
				{
					RouteInfomationText routeInfomationText = (RouteInfomationText)routeTextEntity;
					if (routeInfomationText.OwnerDrawingSurface != null && routeInfomationText.OwnerDrawingSurface.TransformScale != 0.0)
					{
						routeInfomationText.StandardScale = 1.0 / routeInfomationText.OwnerDrawingSurface.TransformScale;
					}
					else
					{
						routeInfomationText.StandardScale = 1.0;
					}
				}
			}
			if (!(Application.Settings.GetDouble("StaticSettings.Drawing.MeasureStandardScale", -1.0) == -1.0))
			{
				return;
			}
			foreach (DbEntity measureEntity in FindEntities(typeof(ValleLia.Entities.General.Measure)).Values)
			{
				ValleLia.Entities.General.Measure measure = (ValleLia.Entities.General.Measure)measureEntity;
				if (measure.OwnerDrawingSurface != null && measure.OwnerDrawingSurface.TransformScale != 0.0)
				{
					measure.StandardScale = 1.0 / measure.OwnerDrawingSurface.TransformScale;
				}
				else
				{
					measure.StandardScale = 1.0;
				}
			}
		}

		/// <summary>
		/// True when weldDic maps method to 4 or 5; false for empty or unknown methods.
		/// </summary>
		private bool IsHousing(string method)
		{
			if (string.IsNullOrEmpty(method))
			{
				return false;
			}
			if (weldDic != null && weldDic.ContainsKey(method))
			{
				switch (weldDic[method])
				{
				case 4:
				case 5:
					return true;
				default:
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Clears HideUnitChart on the before and next joints of numbered pipes when the joint is a
		/// flange or a packing whose container node has NodeCount 1, so those joints are drawn
		/// normally.
		/// </summary>
		private void UpdateUnitChartHidePacking(Systematics systematics)
		{
			foreach (Systematic systematic in systematics.SystematicsDic.Values)
			{
				foreach (SystematicPipe pipe in systematic.Pipes)
				{
					if (pipe.Number < 0)
					{
						continue;
					}
					foreach (FabricateData data in pipe.IDs.Values)
					{
						if (data.BeforeJoint != null && data.BeforeJoint.HideUnitChart)
						{
							FacilityEntity beforeEntity = FindEntity(data.BeforeJoint.ID) as FacilityEntity;
							if (beforeEntity != null)
							{
								ContainerNode containerNode = beforeEntity.GetContainerNode();
								if (containerNode != null && containerNode.NodeCount == 1 && (beforeEntity.IsFlange() || data.BeforeJoint.IsPacking()))
								{
									data.BeforeJoint.HideUnitChart = false;
								}
							}
						}
						if (data.NextJoint == null || !data.NextJoint.HideUnitChart)
						{
							continue;
						}
						FacilityEntity nextEntity = FindEntity(data.NextJoint.ID) as FacilityEntity;
						if (nextEntity != null)
						{
							ContainerNode containerNode2 = nextEntity.GetContainerNode();
							if (containerNode2 != null && containerNode2.NodeCount == 1 && (nextEntity.IsFlange() || data.NextJoint.IsPacking()))
							{
								data.NextJoint.HideUnitChart = false;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Pastes parts subsets. A subset with the same name as an existing one is reused;
		/// otherwise it is created, its pattern numbers are remapped and version conversions are
		/// applied. Either way the old ID is mapped to the kept one, so layers and purposes
		/// pointing at it are remapped.
		/// </summary>
		private void CreateFacilityPartsSubSet(DbEntities entities, ReplacedInformation replacedInfo, Int16Dictionary replacedCustomPatternNo, uint version)
		{
			DbEntities existingSubSets = FindEntities(typeof(PartsSubSet));
			foreach (DbEntity sourceEntity in entities.Values)
			{
				if (!(sourceEntity is PartsSubSet partsSubSet))
				{
					continue;
				}
				DbEntity dbEntity = null;
				foreach (DbEntity existingEntity in existingSubSets.Values)
				{
					if (!(existingEntity is PartsSubSet existingSubSet))
					{
						continue;
					}
					if (existingSubSet.Name == partsSubSet.Name)
					{
						dbEntity = existingSubSet;
						break;
					}
				}
				if (dbEntity == null)
				{
					dbEntity = CreateEntity(partsSubSet);
					dbEntity.ReplacedPatternNo(replacedCustomPatternNo);
					// Each conversion runs when the file's version is below its threshold,
					// independently of the others and in the order written.
					if (version < 17039360)
					{
						PartsSubSet convertSubSet = dbEntity as PartsSubSet;
						if (convertSubSet != null)
						{
							convertSubSet.EntityConvert2();
						}
					}
					if (version < 17105408)
					{
						PathConvertInfos pathConvertInfo = PartsSubSetInfos.GetPathConvertInfo();
						PartsSubSet convertSubSet = dbEntity as PartsSubSet;
						if (convertSubSet != null)
						{
							convertSubSet.ConvertParts(pathConvertInfo);
						}
					}
					if (version < 50331904)
					{
						PartsSubSet convertSubSet = dbEntity as PartsSubSet;
						if (convertSubSet != null)
						{
							convertSubSet.EntityConvert03000100();
						}
					}
					if (version < 50331654)
					{
						PartsSubSet convertSubSet = dbEntity as PartsSubSet;
						if (convertSubSet != null)
						{
							convertSubSet.EntityConvert3();
						}
					}
					if (version < 67109120)
					{
						PartsSubSet convertSubSet = dbEntity as PartsSubSet;
						if (convertSubSet != null)
						{
							convertSubSet.Optimize();
						}
					}
					if (dbEntity == null)
					{
						continue;
					}
				}
				replacedInfo.SetNewID(partsSubSet.ID, dbEntity.ID);
			}
		}

		/// <summary>
		/// Returns the joint group's values for one method joined by +, or null when the group has
		/// none or the key is unknown. Example: Flares [1, 2] gives 1+2.
		/// </summary>
		private string GetJointFabricateValue(string key, JointSum jointSum)
		{
			string result = null;
			if (key == "MethodWeld")
			{
				if (jointSum.Welds.Count > 0)
				{
					result = jointSum.WeldText;
				}
			}
			else if (key == "MethodFlare")
			{
				if (jointSum.Flares.Count > 0)
				{
					result = jointSum.FlareText;
				}
			}
			else if (key == "MethodGrooving")
			{
				if (jointSum.Groovings.Count > 0)
				{
					result = jointSum.GroovingText;
				}
			}
			else if (key == "MethodExpansion")
			{
				if (jointSum.Expansions.Count > 0)
				{
					result = jointSum.ExpansionText;
				}
			}
			else if (key == "MethodClincher")
			{
				if (jointSum.Clinchers.Count > 0)
				{
					result = jointSum.ClincherText;
				}
			}
			else if (key == "MethodBend")
			{
				if (jointSum.Bends.Count > 0)
				{
					result = jointSum.BendText;
				}
			}
			else if (key == "MethodBurring" && jointSum.Burrings.Count > 0)
			{
				result = jointSum.BurringText;
			}
			return result;
		}

		/// <summary>
		/// Adds every value of the chosen method from all groups to dsum, and returns true if any
		/// group had one. Example: groups with [1, 2] and [3] add 6.
		/// </summary>
		private bool GetJointFabricateValueALL(string key, List<JointSum> jointSums, ref double dsum)
		{
			bool result = false;
			foreach (JointSum jointSum in jointSums)
			{
				List<double> values = null;
				if (key == "MethodWeld")
				{
					values = jointSum.Welds;
				}
				else if (key == "MethodFlare")
				{
					values = jointSum.Flares;
				}
				else if (key == "MethodGrooving")
				{
					values = jointSum.Groovings;
				}
				else if (key == "MethodExpansion")
				{
					values = jointSum.Expansions;
				}
				else if (key == "MethodClincher")
				{
					values = jointSum.Clinchers;
				}
				else if (key == "MethodBend")
				{
					values = jointSum.Bends;
				}
				else if (key == "MethodBurring")
				{
					values = jointSum.Burrings;
				}
				if (values != null && values.Count > 0)
				{
					result = true;
					for (int i = 0; i < values.Count; i++)
					{
						dsum = values[i] + dsum;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Appends an EntityIDTable to the XML file, with one Entity element per old ID carrying
		/// OledID and NewID attributes, the names GetExportProperties reads back. A missing
		/// document or root stops quietly, and save errors are ignored.
		/// </summary>
		private void OutPutXML(ReplacedInformation replacedInfo)
		{
			XmlDocument xmlDocument = ValleLia.Tools.Xml.OpenXmlDocument(xmlTempFileName);
			if (xmlDocument == null)
			{
				return;
			}
			XmlElement documentElement = xmlDocument.DocumentElement;
			if (documentElement == null || documentElement.ChildNodes == null)
			{
				return;
			}
			XmlElement tableElement = xmlDocument.CreateElement("EntityIDTable", documentElement.NamespaceURI);
			if (tableElement == null)
			{
				return;
			}
			documentElement.AppendChild(tableElement);
			foreach (uint key in replacedInfo.Dictionary.Keys)
			{
				XmlElement entityElement = xmlDocument.CreateElement("Entity", documentElement.NamespaceURI);
				if (entityElement == null)
				{
					return;
				}
				entityElement.SetAttribute("OledID", key.ToString());
				entityElement.SetAttribute("NewID", replacedInfo.Dictionary[key].ToString());
				tableElement.AppendChild(entityElement);
			}
			try
			{
				xmlDocument.Save(xmlTempFileName);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Reads OriginEntity elements into per-ID property maps and the EntityIDTable into an
		/// old-to-new map, then returns the properties keyed by new ID. Only IDs present in both
		/// parts appear. Properties with empty names or text are skipped, and the first of
		/// duplicate names or IDs wins. Returns null when the file or its root has nothing.
		/// </summary>
		private Dictionary<uint, ExportProperty> GetExportProperties(string xmlTempFileName)
		{
			XmlDocument xmlDocument = LoadXML(xmlTempFileName);
			if (xmlDocument == null)
			{
				return null;
			}
			XmlElement documentElement = xmlDocument.DocumentElement;
			if (documentElement != null && documentElement.ChildNodes != null && documentElement.ChildNodes.Count != 0)
			{
				Dictionary<uint, Dictionary<string, string>> originProperties = new Dictionary<uint, Dictionary<string, string>>();
				Dictionary<uint, uint> idTable = new Dictionary<uint, uint>();
				foreach (XmlNode childNode in documentElement.ChildNodes)
				{
					if (!(childNode is XmlElement element))
					{
						continue;
					}
					if (element.ChildNodes == null || element.ChildNodes.Count == 0)
					{
						continue;
					}
					if (element.Name == "OriginEntity")
					{
						string idText = element.GetAttribute("ID");
						if (string.IsNullOrEmpty(idText))
						{
							continue;
						}
						Dictionary<string, string> properties = new Dictionary<string, string>();
						foreach (XmlNode propertyNode in element.ChildNodes)
						{
							if (propertyNode is XmlElement propertyElement && !(propertyElement.Name != "Property"))
							{
								string name = propertyElement.GetAttribute("Name");
								if (!string.IsNullOrEmpty(name))
								{
									string innerText = propertyElement.InnerText;
									if (!string.IsNullOrEmpty(innerText) && !properties.ContainsKey(name))
									{
										properties.Add(name, innerText);
									}
								}
							}
						}
						uint originID = StringConvert.ToUInt32(idText);
						if (!originProperties.ContainsKey(originID) && properties.Count > 0)
						{
							originProperties.Add(originID, properties);
						}
						continue;
					}
					if (!(element.Name == "EntityIDTable"))
					{
						continue;
					}
					foreach (XmlNode entityNode in element.ChildNodes)
					{
						if (entityNode is XmlElement entityElement && !(entityElement.Name != "Entity"))
						{
							string oldIDText = entityElement.GetAttribute("OledID");
							if (!string.IsNullOrEmpty(oldIDText))
							{
								string newIDText = entityElement.GetAttribute("NewID");
								if (!string.IsNullOrEmpty(newIDText))
								{
									uint oldID = StringConvert.ToUInt32(oldIDText);
									uint newID = StringConvert.ToUInt32(newIDText);
									if (!idTable.ContainsKey(oldID))
									{
										idTable.Add(oldID, newID);
									}
								}
							}
						}
					}
				}
				Dictionary<uint, ExportProperty> result = new Dictionary<uint, ExportProperty>();
				foreach (uint key in idTable.Keys)
				{
					Dictionary<string, string> properties = new Dictionary<string, string>();
					if (originProperties.TryGetValue(key, out properties))
					{
						uint entityID = idTable[key];
						if (!result.ContainsKey(entityID))
						{
							ExportProperty exportProperty = new ExportProperty();
							exportProperty.EntityID = entityID;
							exportProperty.OriginEntityID = key;
							foreach (string name in properties.Keys)
							{
								exportProperty.Properties.Add(name, properties[name]);
							}
							result.Add(entityID, exportProperty);
						}
					}
				}
				return result;
			}
			return null;
		}

		/// <summary>
		/// Sorts wedge joints in ascending order of their Valvavan value.
		/// </summary>
		private class JointListComparer : IComparer<Tuple<double, Joint>>
		{
			public int Compare(Tuple<double, Joint> x, Tuple<double, Joint> y)
			{
				return x.Item1.CompareTo(y.Item1);
			}
		}

		/// <summary>
		/// One joint group: a representative joint, how many joints share its part, and per-method
		/// value lists filled by GetJointCount.
		/// </summary>
		private class JointSum
		{
			public FabricateJoint Joint;

			public int Count;

			public List<double> Welds;

			public List<double> Flares;

			public List<double> Groovings;

			public List<double> Expansions;

			public List<double> Clinchers;

			public List<double> Bends;

			public List<double> Burrings;

			public JointSum(FabricateJoint joint)
				: this()
			{
				Joint = joint;
			}

			public JointSum()
			{
				Welds = new List<double>();
				Flares = new List<double>();
				Groovings = new List<double>();
				Expansions = new List<double>();
				Clinchers = new List<double>();
				Bends = new List<double>();
				Burrings = new List<double>();
				// A new group counts its first joint.
				Count = 1;
			}

			/// <summary>
			/// Each text joins its values with +; for example [1.5, 1.5] gives 1.5+1.5, and an
			/// empty list gives an empty string.
			/// </summary>
			public string WeldText => string.Join("+", Welds);

			public string FlareText => string.Join("+", Flares);

			public string GroovingText => string.Join("+", Groovings);

			public string ExpansionText => string.Join("+", Expansions);

			public string ClincherText => string.Join("+", Clinchers);

			public string BendText => string.Join("+", Bends);

			public string BurringText => string.Join("+", Burrings);
		}

		/// <summary>
		/// Carries a systematic's table progress across slots: the rows already printed, the names
		/// for the summary texts, whether this systematic opened the page and whether the current
		/// slot continues an overflowing table.
		/// </summary>
		private class ResumeInfo
		{
			public int JointSums;

			public int Pipes;

			public string PipeName;

			public string JointName;

			public bool IsFirstSystematicsPerPage;

			public bool IsResume;
		}

		/// <summary>
		/// Exported properties of one pasted entity, keyed by its new ID, together with the ID it
		/// had in the saved file.
		/// </summary>
		private class ExportProperty
		{
			public uint EntityID;

			public uint OriginEntityID;

			public Dictionary<string, string> Properties = new Dictionary<string, string>();
		}

		/// <summary>
		/// Result of SetText; only Overflow changes control flow in OnStart.
		/// </summary>
		private enum SetTextCode
		{
			Normal = 0,
			NoOperation = 1,
			Overflow = 2
		}
	}
}
