/*
 * Exports numbered spiral-duct routes as fabrication output. It gathers numbered routes into a
 * Systematics collection and shows a dialog where the user picks a template and edits its input
 * items. Depending on the template, it then either copies a Rebro drawing template to a chosen
 * path and writes the selected entities to a temporary drawing that the main form opens or loads,
 * or fills an Excel workbook from the template. It can also write a CSV. The fields inputData,
 * dlg, systematics, init and the two row values are shared between OnStart and the dialog's event
 * handlers, so TemplateChanged must run once before the dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Document = ValleLia.Databases.Document;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Command driven entirely from OnStart; the dialog's TemplateChanged and
	/// UnitChartLineInfoChanged events call back into TemplateChanged and SaveTemplate while the
	/// modal dialog is open.
	/// </summary>
	public class UnitChartSpiralDuctSave : FabricateCommand
	{
		/// <summary>
		/// Maps each input item name found in the current template to its value. It is cleared and
		/// rebuilt on every template change, persisted to settings after OK, and copied into the
		/// written drawing's settings by CreateSetting.
		/// </summary>
		private Dictionary<string, string> inputData;

		/// <summary>
		/// Set only by InputDataForRebro from the template's "UnitChartBlockRowCount" setting,
		/// which defaults to 0 when absent, and then pushed to the dialog.
		/// </summary>
		private int unitChartRowCount;

		/// <summary>
		/// Set only by InputDataForRebro from the template's "UnitChartRowHeight" setting, which
		/// defaults to 6.0 when absent.
		/// </summary>
		private double unitChartRowHeight;

		private UnitChartSpiralDuctSaveDialog dlg;

		private Systematics systematics;

		/// <summary>
		/// Stays true from the start of OnStart until after the first TemplateChanged call. While
		/// it is true, TemplateChanged does not copy dialog values back into inputData or settings,
		/// because nothing has been loaded yet.
		/// </summary>
		private bool init;

		public UnitChartSpiralDuctSave()
			: base()
		{
		}

		/// <summary>
		/// Only allocates the input-item map and returns true unconditionally; all real work
		/// happens in OnStart.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			inputData = new Dictionary<string, string>();
			return true;
		}

		public override void OnStart()
		{
			// Academic builds first show a notice listing their output limits: systems, report
			// rows, hidden pipe lengths and hidden dimension lines.
			if (ValleLia.Application.Info.AcademicOption)
			{
				string text = "莱辅络教育版的加工图命令，有以下限制条件。\n";
				text = text + "・每个系统的输出上限为3个\n";
				text = text + "・统计账票输出的行数上限为8行\n";
				text = text + "・配管长度值以“×××”显示" + "\n";
				text = text + "・尺寸线被隐藏";
				ValleLia.Application.MessageBox.ShowInformation(text);
			}
			init = true;
			// The Systematics collection is filled with every entity found, with entity buffering
			// wrapped around the Add call.
			systematics = new Systematics(true);
			BeginBufferingOfEntities();
			systematics.Add(FindEntities());
			EndBufferingOfEntities();
			// The error is reported but execution continues, so the dialog still opens with an
			// empty collection.
			if (systematics.SystematicsDic.Count == 0)
			{
				ValleLia.Application.Message.Error("不存在进行过编号的路由。请使用[编号]命令进行编号之后再实施");
			}
			Dictionary<string, Dictionary<string, string>> systematicNames = null;
			// systematicNames is assigned only when at least one document is open; otherwise it
			// stays null and is passed to the dialog as null.
			Dictionary<string, List<string>> unitDatabases = GetUnitDatabases(ref systematicNames);
			ValleLia.Entities.Drawing.SystematicOrder systematicOrder = null;
			DbEntities dbEntities = FindEntities(typeof(ValleLia.Entities.Drawing.SystematicOrder));
			// The first existing SystematicOrder entity is reused. If none exists, one is created
			// so that the order chosen in the dialog can be stored.
			if (dbEntities != null && dbEntities.Count > 0)
			{
				foreach (DbEntity value2 in dbEntities.Values)
				{
					systematicOrder = (ValleLia.Entities.Drawing.SystematicOrder)value2;
					break;
				}
			}
			if (systematicOrder == null)
			{
				systematicOrder = (ValleLia.Entities.Drawing.SystematicOrder)CreateEntity(typeof(ValleLia.Entities.Drawing.SystematicOrder));
			}
			systematics.Sort(systematicOrder.Order);
			string exportFilePath = "";
			dlg = new UnitChartSpiralDuctSaveDialog(systematics, unitDatabases, systematicNames);
			// The handlers are attached before the manual call, which loads the initial template's
			// input items while init is still true.
			dlg.TemplateChanged += TemplateChanged;
			dlg.UnitChartLineInfoChanged += SaveTemplate;
			TemplateChanged(null, null);
			init = false;
			// Cancelling ends the command without storing the new systematic order or any input
			// values.
			if (ValleLia.Application.ModalDialog.Show(dlg) != DialogResult.OK)
			{
				CommandEnd();
				return;
			}
			// The order as rearranged in the dialog is written back to the entity and then
			// committed by FlushUpdateEntities.
			systematicOrder.Order = systematics.GetOrder();
			FlushUpdateEntities();
			// Rebro templates keep their input values in application settings under the
			// "UnitChartSpiralDuct." prefix. Excel templates keep them in the command's settings
			// under "FabricateListup.SpiralDuct.", but only when not appending to another drawing.
			if (dlg.IsRebroTemplete)
			{
				foreach (string current in inputData.Keys)
				{
					ValleLia.Application.Settings.set_String("UnitChartSpiralDuct." + current, inputData[current]);
				}
			}
			else if (!dlg.AddOtherDB)
			{
				foreach (string current2 in inputData.Keys)
				{
					base.Settings.set_String("FabricateListup.SpiralDuct." + current2, inputData[current2]);
				}
			}
			string csvfilename;
			// Without AddOtherDB the user chooses a new output file and the template is copied
			// there. With AddOtherDB the existing drawing is the target and exportFilePath stays
			// empty.
			if (!dlg.AddOtherDB)
			{
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				string extension = "";
				if (dlg.IsRebroTemplete)
				{
					string documentExtension;
					// Academic builds use the "areb" extension in place of "reb".
					if (ValleLia.Application.Info.AcademicOption)
					{
						documentExtension = "areb";
					}
					else
					{
						documentExtension = "reb";
					}
					extension = documentExtension;
					saveFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory("UnitChartSpiralDuctSave.SaveFolder");
					// Replace is case-sensitive, so only the lowercase "reb" parts change; with
					// "areb" the filter becomes "Rebro图形 (*.areb)|*.areb".
					saveFileDialog.Filter = "Rebro图形 (*.reb)|*.reb".Replace("reb", documentExtension);
					saveFileDialog.RestoreDirectory = true;
					saveFileDialog.DefaultExt = documentExtension;
					DateTime today = DateTime.Today;
					// The default name combines the document name and a six-digit year-month-day
					// stamp, and GetUniqueFileName then adjusts it against the start folder.
					saveFileDialog.FileName = "加工图" + "（" + DocumentName + "）- " + today.ToString("yyMMdd");
					saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
				}
				else
				{
					FabricateTemplate currentTemplate = dlg.CurrentTemplate;
					if (currentTemplate == null)
					{
						ValleLia.Application.MessageBox.ShowError("模板加载失败。", "加工图");
						CommandEnd();
						return;
					}
					saveFileDialog.InitialDirectory = ValleLia.Application.Parameters.GetDirectory("UnitChartSpiralDuctSave.SaveFolder");
					// The filter follows the template's own extension, while DefaultExt stays
					// "xlsx" in both cases.
					if (currentTemplate.FullPath.ToLower().EndsWith(".xlsx"))
					{
						saveFileDialog.Filter = "Microsoft Excel文件 (*.xlsx)|*.xlsx";
					}
					else
					{
						saveFileDialog.Filter = "Microsoft Excel文件 (*.xls)|*.xls";
					}
					saveFileDialog.RestoreDirectory = true;
					saveFileDialog.DefaultExt = "xlsx";
					DateTime today2 = DateTime.Today;
					saveFileDialog.FileName = "加工图" + "（" + DocumentName + "）- " + today2.ToString("yyMMdd");
					saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
					saveFileDialog.FileOk += ValleLia.Application.Tools.CheckExcelFileName;
				}
				// The save dialog is shown again when a CSV is requested, a CSV with the derived
				// name already exists, the main file does not exist yet, and the user declines the
				// overwrite prompt. When the main file already exists, no extra CSV prompt is
				// shown.
				do
				{
					if (ValleLia.Application.ModalDialog.Show(saveFileDialog) != DialogResult.OK)
					{
						CommandEnd();
						return;
					}
					csvfilename = StringConvert.GetCSVFilename(saveFileDialog.FileName);
				}
				while (dlg.OutputCSV && System.IO.File.Exists(csvfilename) && !System.IO.File.Exists(saveFileDialog.FileName) && ValleLia.Application.MessageBox.ShowWarningYesNo(string.Format("{0}已经存在。要覆盖吗？", csvfilename), "加工图") != DialogResult.Yes);
				// The chosen folder is remembered and becomes the start folder the next time.
				ValleLia.Application.Parameters.set_String("UnitChartSpiralDuctSave.SaveFolder", System.IO.Path.GetDirectoryName(saveFileDialog.FileName));
				exportFilePath = saveFileDialog.FileName;
				// The extension is appended only in the Rebro case, because extension is empty for
				// Excel; for example, "out.txt" becomes "out.txt.reb".
				if (!string.IsNullOrEmpty(extension) && !exportFilePath.ToLowerInvariant().EndsWith("." + extension))
				{
					exportFilePath += string.Format(".{0}", extension);
				}
				try
				{
					// The template is copied over any existing file, and its attributes are reset
					// to Normal so that a read-only template does not produce a read-only output.
					// On failure the command ends.
					System.IO.File.Copy(dlg.CurrentTemplate.FullPath, exportFilePath, overwrite: true);
					System.IO.File.SetAttributes(exportFilePath, FileAttributes.Normal);
				}
				catch (Exception ex)
				{
					ValleLia.Application.MessageBox.Show("模版无法复制。" + "(" + ex.Message + ")", "单元图");
					CommandEnd();
					return;
				}
			}
			else
			{
				// The CSV path is derived from the drawing being appended to.
				csvfilename = StringConvert.GetCSVFilename(dlg.OtherDBFilename);
			}
			if (dlg.IsRebroTemplete)
			{
				// Every entity referenced by the spiral-duct pipes of every systematic is
				// gathered; systematics and pipes of other types are skipped.
				DbEntities entities = new DbEntities();
				foreach (Systematic value3 in systematics.SystematicsDic.Values)
				{
					SystematicForSpiralDuct systematicForSpiralDuct = value3 as SystematicForSpiralDuct;
					if (systematicForSpiralDuct == null)
					{
						continue;
					}
					foreach (SystematicPipe pipe in systematicForSpiralDuct.Pipes)
					{
						SystematicPipeForSpiralDuct systematicPipeForSpiralDuct = pipe as SystematicPipeForSpiralDuct;
						if (systematicPipeForSpiralDuct != null)
						{
							CollectSystematicEntities(systematicPipeForSpiralDuct, entities);
						}
					}
				}
				// In the Rebro case, AddOtherDB is passed through, so rows already in the target
				// CSV are kept and new rows are appended after them.
				if (dlg.OutputCSV && !ExportCSV(systematics, ValleLia.Application.Directories.Templates + "CSVTemplateForSpiralDuct.csv", csvfilename, dlg.CharacterCodeForCSV, dlg.AddOtherDB))
				{
					ValleLia.Application.MessageBox.ShowError("CSV文件保存失败。", "单元图");
				}
				// The order entity is written along with the duct entities, so the output drawing
				// keeps the same systematic order.
				entities.Add(systematicOrder);
				Point point = Point.Empty;
				// The entities are written to a temporary drawing in the active drawing mode,
				// without a base point.
				DoCopy(entities, point, enabledBasePoint: false);
				if (!dlg.AddOtherDB)
				{
					// The new document is opened with the chosen output path. When appending, the
					// other drawing is loaded with the "NoSave" flag.
					ValleLia.Application.MainForm.OnCommand("Main.OpenDocument.UnitChartSpiralDuct" + "|" + exportFilePath);
				}
				else
				{
					ValleLia.Application.MainForm.OnCommand("Cmd.Drawing.UnitChartSpiralDuctLoad|NoSave", dlg.OtherDBFilename);
				}
			}
			else
			{
				// Excel output. The workbook is opened only when the user asked for it, the save
				// succeeded, Excel is installed and the file exists.
				bool listedUp = ListupAll(exportFilePath);
				if (dlg.DispExcel && listedUp && ExcelReportCtrl.IsExcelInstall() && System.IO.File.Exists(exportFilePath))
				{
					ValleLia.Application.Tools.AddOpenFileProcessByIdle(exportFilePath);
				}
				// false is passed here, so in the Excel case the CSV is always rebuilt from the
				// template header rather than appended to.
				if (dlg.OutputCSV && !ExportCSV(systematics, ValleLia.Application.Directories.Templates + "CSVTemplateForSpiralDuct.csv", csvfilename, dlg.CharacterCodeForCSV, false))
				{
					ValleLia.Application.MessageBox.ShowError("CSV文件保存失败。", "加工统计");
				}
			}
			CommandEnd();
		}

		public override void OnEnd()
		{
		}

		/// <summary>
		/// Builds CopyData from the given entities and their dependencies, then writes them with
		/// CreateSetting's values to a fixed temporary file, replacing it each time.
		/// CancelUpdateEntities runs whether or not the write succeeded.
		/// </summary>
		private void DoCopy(DbEntities entities, Point point, bool enabledBasePoint)
		{
			CopyData copyData = new CopyData();
			if (base.DrawingMode == ValleLia.Drawing.DrawingMode.Paper)
			{
				copyData.Mode = CopyData.ModeFlags.Paper;
			}
			else
			{
				copyData.Mode = CopyData.ModeFlags.Model;
			}
			copyData.EnabledBasePoint = enabledBasePoint;
			copyData.BasePoint = point;
			// Deleted entities are removed in a second pass because removing items while
			// enumerating Values would throw.
			List<uint> list = new List<uint>();
			foreach (DbEntity value2 in entities.Values)
			{
				if (value2.IsStatusDelete)
				{
					list.Add(value2.ID);
				}
			}
			foreach (uint item in list)
			{
				entities.Remove(item);
			}
			AddEntitiesAndRelatedEntities(entities, copyData);
			AddCustomPattern(copyData);
			AddViewports(copyData);
			try
			{
				FileStream fileStream = new FileStream(ValleLia.Application.Directories.Temporary + "UnitChartSpiralDuct.reb", FileMode.Create);
				DatabaseFile databaseFile = ((ValleLia.Databases.ProtectedClassManager)ValleLia.Application.ProtectedClassManager).NewDatabaseFile();
				databaseFile.Entities = copyData.Entities;
				// The layer, facility and viewport collections are merged into the single entity
				// set that is written.
				databaseFile.Entities.Add(copyData.LayerEntities);
				databaseFile.Entities.Add(copyData.FacilityEntities);
				databaseFile.Entities.Add(copyData.ViewportEntities);
				databaseFile.Settings = CreateSetting();
				databaseFile.Write(fileStream, false, null, false);
				fileStream.Close();
			}
			catch (Exception ex)
			{
				ValleLia.Application.Message.Error("保存用文件的创建失败。" + "(" + ex.Message + ") " + ValleLia.Application.Directories.Temporary + "UnitChart.reb" + " 文件无法创建。");
			}
			CancelUpdateEntities();
		}

		/// <summary>
		/// For each facility entity it gathers the owning containers. Nodes whose IDs are not in
		/// entities are flagged InvalidID before ReviseContainer runs, and a container left with
		/// null Nodes is deleted.
		/// </summary>
		private void ReviseFacilityContainer(DbEntities entities)
		{
			Container current = null;
			DbEntities entities2 = null;
			DbEntities entities3 = null;
			DbEntities entities4 = new DbEntities();
			entities2 = new DbEntities();
			entities3 = new DbEntities();
			List<uint> list = new List<uint>();
			foreach (DbEntity value in entities.Values)
			{
				FacilityEntity facilityEntity = value as FacilityEntity;
				if (facilityEntity != null)
				{
					AddFacilityContainer(facilityEntity, entities4);
				}
			}
			for (int i = 0; i < list.Count; i++)
			{
				entities.Remove(list[i]);
			}
			foreach (DbEntity value2 in entities4.Values)
			{
				current = value2 as Container;
				if (current == null)
				{
					continue;
				}
				foreach (ContainerNode allNode in current.Nodes.GetAllNodes())
				{
					if (!entities.Contains(allNode.ID))
					{
						allNode.FlagOr = ContainerNode.WorkFlag.InvalidID;
					}
				}
				current.ReviseContainer(ref entities2, ref entities3, ref entities);
				if (current.Nodes == null)
				{
					((DbEntity)current).Delete();
				}
			}
		}

		/// <summary>
		/// The first pass adds each entity with its layer, group, container and purpose and calls
		/// SetDouble(0u) on facility entities. The second pass works on every container now copied:
		/// it keeps only nodes whose entities are copied plus GetAddTargetNode's node, and pulls in
		/// any entities those nodes reference by ID, single ID or center ID that are still missing.
		/// </summary>
		private void AddEntitiesAndRelatedEntities(DbEntities entities, CopyData copyData)
		{
			foreach (DbEntity value in entities.Values)
			{
				copyData.Entities.Add(value);
				ValleLia.Entities.Entity entity = value as ValleLia.Entities.Entity;
				if (entity != null)
				{
					AddLayerEntity(entity, copyData.LayerEntities, copyData.FacilityEntities);
					AddGroupEntity(entity, copyData.Entities);
				}
				FacilityEntity facilityEntity = value as FacilityEntity;
				if (facilityEntity != null)
				{
					AddFacilityContainer(facilityEntity, copyData.Entities);
					if (facilityEntity.PurposeID != 0)
					{
						AddFacilityPurposeAndPartsSubSet(facilityEntity.PurposeID, copyData.FacilityEntities);
					}
					facilityEntity.SetDouble(0u);
				}
			}
			DbEntities dbEntities = new DbEntities();
			foreach (DbEntity value2 in copyData.Entities.Values)
			{
				Container container = value2 as Container;
				if (container == null)
				{
					continue;
				}
				AddFacilityPurposeAndPartsSubSet(container, copyData.FacilityEntities);
				ContainerNodeCollection allNodes = container.GetAllNodes();
				ContainerNodeCollection containerNodeCollection = new ContainerNodeCollection();
				foreach (ContainerNode item in allNodes)
				{
					if (entities.Contains(item.ID))
					{
						containerNodeCollection.Add(item);
					}
				}
				// GetAddTargetNode receives the filtered nodes, and its result joins them before
				// the distinct nonzero IDs are collected.
				containerNodeCollection.Add(container.GetAddTargetNode(containerNodeCollection));
				List<uint> list = new List<uint>();
				foreach (ContainerNode item2 in containerNodeCollection)
				{
					if (item2.ID != 0 && !list.Contains(item2.ID))
					{
						list.Add(item2.ID);
					}
				}
				foreach (ContainerNode item3 in allNodes)
				{
					if (!list.Contains(item3.ID))
					{
						continue;
					}
					if (item3.ID != 0 && !entities.Contains(item3.ID))
					{
						DbEntity dbEntity = FindEntity(item3.ID);
						if (dbEntity != null)
						{
							dbEntities.Add(dbEntity);
						}
					}
					// Copied facility entities are pointed at this container so that the written
					// drawing links them to it.
					if (entities.Contains(item3.ID) && entities[item3.ID] is FacilityEntity facilityEntity2)
					{
						facilityEntity2.ContainerID = container.ID;
					}
					for (int i = 0; i < item3.SingleIDCount; i++)
					{
						if (item3.get_SingleID(i) > 0 && !entities.Contains(item3.get_SingleID(i)))
						{
							DbEntity dbEntity2 = FindEntity(item3.get_SingleID(i));
							if (dbEntity2 != null)
							{
								dbEntities.Add(dbEntity2);
							}
						}
					}
					for (int j = 0; j < item3.CenterIDCount; j++)
					{
						if (item3[j] > 0 && !entities.Contains(item3[j]))
						{
							DbEntity dbEntity3 = FindEntity(item3[j]);
							if (dbEntity3 != null)
							{
								dbEntities.Add(dbEntity3);
							}
						}
					}
				}
			}
			// Extra entities are held in a separate collection until the loop ends, because
			// copyData.Entities is being enumerated while they are found.
			foreach (DbEntity value3 in dbEntities.Values)
			{
				copyData.Entities.Add(value3);
			}
		}

		private void AddCustomPattern(CopyData copyData)
		{
			DbEntities entities = FindEntities(typeof(ValleLia.Entities.Drawing.CustomPatterns));
			copyData.Entities.Add(entities);
		}

		private void AddViewports(CopyData copyData)
		{
			DbEntities entities = FindEntities(typeof(Viewport));
			copyData.ViewportEntities.Add(entities);
		}

		/// <summary>
		/// Does nothing if the ID is already present. If the entity found is not a Purpose, nothing
		/// is added; otherwise the purpose and its SubSet, when one exists, are added.
		/// </summary>
		private void AddFacilityPurposeAndPartsSubSet(uint purposeID, DbEntities entities)
		{
			if (entities.Contains(purposeID))
			{
				return;
			}
			DbEntity dbEntity = FindEntity(purposeID);
			if (dbEntity != null)
			{
				Purpose purpose = dbEntity as Purpose;
				if (purpose != null)
				{
					entities.Add(purpose);
					if (purpose.SubSetID > 0 && !entities.Contains(purpose.SubSetID))
					{
						DbEntity dbEntity2 = FindEntity(purpose.SubSetID);
						if (dbEntity2 != null)
						{
							entities.Add(dbEntity2);
						}
					}
				}
			}
		}

		/// <summary>
		/// A container whose Nodes is null contributes nothing. Otherwise each node's purpose and
		/// parts subset are added once.
		/// </summary>
		private void AddFacilityPurposeAndPartsSubSet(Container containerEntity, DbEntities entities)
		{
			if (containerEntity.Nodes == null)
			{
				return;
			}
			foreach (ContainerNode allNode in containerEntity.Nodes.GetAllNodes())
			{
				if (allNode.PurposeID > 0 && !entities.Contains(allNode.PurposeID))
				{
					AddFacilityPurposeAndPartsSubSet(allNode.PurposeID, entities);
				}
				if (allNode.PartsSubSetID > 0 && !entities.Contains(allNode.PartsSubSetID))
				{
					DbEntity dbEntity = FindEntity(allNode.PartsSubSetID);
					if (dbEntity != null)
					{
						entities.Add(dbEntity);
					}
				}
			}
		}

		/// <summary>
		/// A ContainerID of 0 means no container, and one already present is not added again.
		/// </summary>
		private void AddFacilityContainer(FacilityEntity facilityEntity, DbEntities entities)
		{
			if (facilityEntity.ContainerID > 0 && !entities.Contains(facilityEntity.ContainerID))
			{
				DbEntity dbEntity = FindEntity(facilityEntity.ContainerID);
				if (dbEntity != null)
				{
					entities.Add(dbEntity);
				}
			}
		}

		/// <summary>
		/// The layer goes into the layer collection, while its purpose and parts subset go into the
		/// facility collection. An ID of 0 on either means none.
		/// </summary>
		private void AddLayerEntity(ValleLia.Entities.Entity entity, DbEntities entities, DbEntities facilityEntities)
		{
			if (entities.Contains(entity.LayerID))
			{
				return;
			}
			DbEntity dbEntity = FindEntity(entity.LayerID);
			if (dbEntity == null)
			{
				return;
			}
			entities.Add(dbEntity);
			ValleLia.Entities.Drawing.Layer layer = (ValleLia.Entities.Drawing.Layer)dbEntity;
			if (layer.PurposeID != 0 && !facilityEntities.Contains(layer.PurposeID))
			{
				DbEntity dbEntity2 = FindEntity(layer.PurposeID);
				if (dbEntity2 != null)
				{
					facilityEntities.Add(dbEntity2);
				}
			}
			if (layer.PartsSubSetID != 0 && !facilityEntities.Contains(layer.PartsSubSetID))
			{
				DbEntity dbEntity3 = FindEntity(layer.PartsSubSetID);
				if (dbEntity3 != null)
				{
					facilityEntities.Add(dbEntity3);
				}
			}
		}

		/// <summary>
		/// A GroupID of 0 or less means the entity belongs to no group.
		/// </summary>
		private void AddGroupEntity(ValleLia.Entities.Entity entity, DbEntities entities)
		{
			if (entity.GroupID <= 0 || entities.Contains(entity.GroupID))
			{
				return;
			}
			DbEntity dbEntity = FindEntity(entity.GroupID);
			if (dbEntity != null)
			{
				entities.Add(dbEntity);
			}
		}

		private ValleLia.Drawing.Viewport GetSelectedViewport()
		{
			return null;
		}

		/// <summary>
		/// An ID of 0 is ignored. A flexible-duct pipe is replaced by its bend-route entities;
		/// anything else is added as it is.
		/// </summary>
		private void CollectSystematicEntities(uint id, DbEntities entities)
		{
			if (id != 0)
			{
				DbEntity dbEntity = FindEntity(id);
				if (dbEntity == null)
				{
					return;
				}
				if (dbEntity is ValleLia.Entities.Facility.Pipe pipe && pipe.IsFlexibleDuct())
				{
					entities.Add(pipe.GetBendRouteEntities());
				}
				else
				{
					entities.Add(dbEntity);
				}
			}
		}

		/// <summary>
		/// For each fabricate-data entry it collects the before and next joints with their follow
		/// and over joints, then the pipe itself. Entries, joints and pipes that are not
		/// spiral-duct types are skipped.
		/// </summary>
		private void CollectSystematicEntities(SystematicPipeForSpiralDuct systematicPipeForSpiralDuct, DbEntities entities)
		{
			foreach (KeyValuePair<uint, FabricateData> iD in systematicPipeForSpiralDuct.IDs)
			{
				FabricateDataForSpiralDuct fabricateDataForSpiralDuct = iD.Value as FabricateDataForSpiralDuct;
				if (fabricateDataForSpiralDuct == null)
				{
					continue;
				}
				if (fabricateDataForSpiralDuct.BeforeJointForSpiralDuct != null)
				{
					CollectSystematicEntities(fabricateDataForSpiralDuct.BeforeJointForSpiralDuct.ID, entities);
					if (fabricateDataForSpiralDuct.BeforeJointForSpiralDuct.FollowJoints != null)
					{
						foreach (FabricateJoint item3 in fabricateDataForSpiralDuct.BeforeJointForSpiralDuct.FollowJoints)
						{
							FabricateJointForSpiralDuct fabricateJointForSpiralDuct3 = item3 as FabricateJointForSpiralDuct;
							if (fabricateJointForSpiralDuct3 != null)
							{
								CollectSystematicEntities(fabricateJointForSpiralDuct3.ID, entities);
							}
						}
					}
					if (fabricateDataForSpiralDuct.BeforeJointForSpiralDuct.OverJoints != null)
					{
						foreach (FabricateJoint overJoint in fabricateDataForSpiralDuct.BeforeJointForSpiralDuct.OverJoints)
						{
							FabricateJointForSpiralDuct fabricateJointForSpiralDuct4 = overJoint as FabricateJointForSpiralDuct;
							if (fabricateJointForSpiralDuct4 != null)
							{
								CollectSystematicEntities(fabricateJointForSpiralDuct4.ID, entities);
							}
						}
					}
				}
				if (fabricateDataForSpiralDuct.NextJointForSpiralDuct != null)
				{
					CollectSystematicEntities(fabricateDataForSpiralDuct.NextJointForSpiralDuct.ID, entities);
					if (fabricateDataForSpiralDuct.NextJointForSpiralDuct.FollowJoints != null)
					{
						foreach (FabricateJoint followJoint in fabricateDataForSpiralDuct.NextJointForSpiralDuct.FollowJoints)
						{
							FabricateJointForSpiralDuct fabricateJointForSpiralDuct = followJoint as FabricateJointForSpiralDuct;
							if (fabricateJointForSpiralDuct != null)
							{
								CollectSystematicEntities(fabricateJointForSpiralDuct.ID, entities);
							}
						}
					}
					if (fabricateDataForSpiralDuct.NextJointForSpiralDuct.OverJoints != null)
					{
						foreach (FabricateJoint overJoint2 in fabricateDataForSpiralDuct.NextJointForSpiralDuct.OverJoints)
						{
							FabricateJointForSpiralDuct fabricateJointForSpiralDuct2 = overJoint2 as FabricateJointForSpiralDuct;
							if (fabricateJointForSpiralDuct2 != null)
							{
								CollectSystematicEntities(fabricateJointForSpiralDuct2.ID, entities);
							}
						}
					}
				}
				if (!(fabricateDataForSpiralDuct.Pipe is FabricatePipeForSpiralDuct fabricatePipeForSpiralDuct))
				{
					continue;
				}
				CollectSystematicEntities(fabricatePipeForSpiralDuct.ID, entities);
			}
		}

		/// <summary>
		/// Stores the document name, the dialog's display flags, every input value, and the indexed
		/// list of output pipes. For example, systematic "SA" with output pipes 1 and 3 gives Count
		/// 2, ".0" = "SA-1" and ".1" = "SA-3".
		/// </summary>
		private SettingsProvider CreateSetting()
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			settingsProvider.SetValue("UnitChartSpiralDuct.DocumentName", base.DocumentName);
			settingsProvider.set_Boolean("UnitChartSpiralDuct.Overlap", dlg.Overlap);
			settingsProvider.set_Boolean("UnitChartSpiralDuct.NumberText", dlg.NumberText);
			settingsProvider.set_Boolean("UnitChartSpiralDuct.Joint", dlg.Joint);
			settingsProvider.set_Boolean("UnitChartSpiralDuct.Measure", dlg.Measure);
			if (inputData != null && inputData.Count > 0)
			{
				foreach (string item in inputData.Keys)
				{
					settingsProvider["UnitChartSpiralDuct." + item] = inputData[item];
				}
			}
			List<string> list = new List<string>();
			foreach (Systematic value in systematics.SystematicsDic.Values)
			{
				SystematicForSpiralDuct systematicForSpiralDuct = value as SystematicForSpiralDuct;
				if (systematicForSpiralDuct == null)
				{
					continue;
				}
				foreach (SystematicPipe pipe in systematicForSpiralDuct.Pipes)
				{
					SystematicPipeForSpiralDuct systematicPipeForSpiralDuct = pipe as SystematicPipeForSpiralDuct;
					if (systematicPipeForSpiralDuct != null && systematicPipeForSpiralDuct.Output)
					{
						list.Add(systematicForSpiralDuct.Name + "-" + systematicPipeForSpiralDuct.Number);
					}
				}
			}
			settingsProvider.set_Int32("UnitChartSpiralDuct.Systematics.Count", list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				settingsProvider.set_String("UnitChartSpiralDuct.Systematics." + i, list[i]);
			}
			return settingsProvider;
		}

		/// <summary>
		/// Returns early if the dialog or template is missing. After the initial call, it first
		/// copies the dialog's values into inputData and persists them for the previous template,
		/// then reloads items for the newly selected template. The row values reach the dialog only
		/// when the Rebro load succeeds.
		/// </summary>
		private void TemplateChanged(object sender, EventArgs e)
		{
			if (dlg == null)
			{
				return;
			}
			FabricateTemplate currentTemplate = dlg.CurrentTemplate;
			if (currentTemplate == null)
			{
				return;
			}
			if (!init)
			{
				dlg.SetInputData(inputData);
				if (dlg.IsRebroTemplete)
				{
					foreach (string item in inputData.Keys)
					{
						base.Settings.set_String("FabricateListup.SpiralDuct." + item, inputData[item]);
					}
				}
				else if (!dlg.AddOtherDB)
				{
					foreach (string item2 in inputData.Keys)
					{
						ValleLia.Application.Settings.set_String("UnitChartSpiralDuct." + item2, inputData[item2]);
					}
				}
			}
			if (dlg.IsRebroTemplete)
			{
				if (InputDataForRebro(currentTemplate.FullPath))
				{
					dlg.SetDataGridData(inputData);
					dlg.UnitChartRowCount = unitChartRowCount;
					dlg.UnitChartRowHeight = unitChartRowHeight;
				}
			}
			else if (InputDataForExcel(currentTemplate.FullPath))
			{
				dlg.SetDataGridData(inputData);
			}
		}

		/// <summary>
		/// The map is cleared first, so a failed load leaves it empty and returns false. Text
		/// entities whose StringFormat starts with "***" define the items; for example,
		/// "***Customer" gives key "Customer" with its stored value or "". A text of exactly "***"
		/// is skipped.
		/// </summary>
		private bool InputDataForRebro(string filePath)
		{
			inputData.Clear();
			ValleLia.Databases.Database database = LoadDatabase(filePath);
			if (database == null)
			{
				return false;
			}
			DbEntities dbEntities = database.FindEntities(typeof(Text));
			string empty = string.Empty;
			string text = "***";
			int length = text.Length;
			foreach (DbEntity value in dbEntities.Values)
			{
				Text textEntity = (Text)value;
				if (!textEntity.StringFormat.StartsWith(text) || !textEntity.StringFormat.StartsWith(text))
				{
					continue;
				}
				empty = textEntity.StringFormat.Substring(length);
				if (!string.IsNullOrEmpty(empty))
				{
					inputData[empty] = ValleLia.Application.Settings.GetString("UnitChartSpiralDuct." + empty, "");
				}
			}
			unitChartRowCount = database.Settings.GetInt32("UnitChartBlockRowCount", 0);
			unitChartRowHeight = database.Settings.GetDouble("UnitChartRowHeight", 6.0);
			database.Close();
			return true;
		}

		/// <summary>
		/// Reads the "设置" sheet. Names are in the column of the start marker, defaults are in the
		/// next column, and the rows run from the start marker through the end marker inclusive.
		/// The end row falls back to 20 when the end marker is absent; for example, rows 5 to 7
		/// read three items.
		/// </summary>
		private bool InputDataForExcel(string filePath)
		{
			ExcelReportCtrl excelReportCtrl = ExcelReportCtrl.OpenFile(filePath);
			excelReportCtrl.SelectSheet("设置");
			inputData.Clear();
			string empty = string.Empty;
			int nameColumn = excelReportCtrl.GetCellPos("输入项目名S").X;
			int y = excelReportCtrl.GetCellPos("输入项目名S").Y;
			int y2 = excelReportCtrl.GetCellPos("输入项目名E").Y;
			// A negative column means the start marker was not found; inputData has already been
			// cleared, so it stays empty.
			if (nameColumn < 0)
			{
				return false;
			}
			int endRow = ((y2 >= 0) ? y2 : 20);
			y2 = endRow;
			int rowNo = y;
			if (y <= y2)
			{
				while (true)
				{
					empty = excelReportCtrl.GetString(nameColumn, rowNo);
					if (!string.IsNullOrEmpty(empty))
					{
						inputData[empty] = excelReportCtrl.GetString(nameColumn + 1, rowNo);
						// A value saved earlier in the command's settings overrides the sheet's
						// default.
						inputData[empty] = base.Settings.GetString("FabricateListup.SpiralDuct." + empty, inputData[empty]);
					}
					if (rowNo == y2)
					{
						break;
					}
					rowNo++;
				}
			}
			excelReportCtrl.Close();
			return true;
		}

		/// <summary>
		/// Opens the file read-only with shared read access. It returns null when the file is
		/// missing, the load fails or an exception occurs, shows the message only in debug builds,
		/// and always closes the stream.
		/// </summary>
		private ValleLia.Databases.Database LoadDatabase(string fileName)
		{
			FileStream fileStream = null;
			ValleLia.Databases.Database result = null;
			try
			{
				if (System.IO.File.Exists(fileName))
				{
					fileStream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
					if (null != fileStream)
					{
						result = new ValleLia.Databases.Database((Document)null);
						if (!result.CompositeLoad(fileStream, "读取合成图纸"))
						{
							result = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				result = null;
				if (ValleLia.Application.Debug)
				{
					ValleLia.Application.Message.Error(ex.Message);
				}
			}
			finally
			{
				fileStream?.Close();
			}
			return result;
		}

		/// <summary>
		/// Handles UnitChartLineInfoChanged by storing the dialog's row count and height in the
		/// template's settings and saving over the template file in place.
		/// </summary>
		private void SaveTemplate(object sender, EventArgs e)
		{
			if (dlg == null)
			{
				return;
			}
			FabricateTemplate currentTemplate = dlg.CurrentTemplate;
			if (currentTemplate == null)
			{
				return;
			}
			ValleLia.Databases.Database database = LoadDatabase(currentTemplate.FullPath);
			if (database != null)
			{
				database.Settings.set_Int32("UnitChartBlockRowCount", dlg.UnitChartRowCount);
				database.Settings.set_Double("UnitChartRowHeight", dlg.UnitChartRowHeight);
				try
				{
					FileStream stream = new FileStream(currentTemplate.FullPath, FileMode.Truncate);
					database.Save(stream, currentTemplate.FullPath, null);
					stream.Close();
				}
				catch (Exception ex)
				{
					ValleLia.Application.Message.Error("无法复制基本模版" + "(" + ex.Message + ") " + currentTemplate.FullPath);
				}
			}
		}

		/// <summary>
		/// Keeps only open documents that have a Layout named "Template". For each such document,
		/// the result maps its file name to its "***" item names, and systematicNames maps it to
		/// the names of its viewports, excluding empty names and "Template".
		/// </summary>
		private Dictionary<string, List<string>> GetUnitDatabases(ref Dictionary<string, Dictionary<string, string>> systematicNames)
		{
			Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
			List<string> documentFileNames = ValleLia.Application.MainForm.GetDocumentFileNames();
			if (documentFileNames.Count == 0)
			{
				return dictionary;
			}
			systematicNames = new Dictionary<string, Dictionary<string, string>>();
			foreach (string item2 in documentFileNames)
			{
				ValleLia.Databases.Database database = ValleLia.Application.MainForm.GetDatabase(item2) as ValleLia.Databases.Database;
				if (database == null)
				{
					continue;
				}
				ValleLia.Entities.Drawing.Layout layout = null;
				DbEntities dbEntities = database.FindEntities(typeof(ValleLia.Entities.Drawing.Layout));
				if (dbEntities != null && dbEntities.Count != 0)
				{
					foreach (DbEntity value in dbEntities.Values)
					{
						ValleLia.Entities.Drawing.Layout layout2 = (ValleLia.Entities.Drawing.Layout)value;
						if (layout2.Name == "Template")
						{
							layout = layout2;
							break;
						}
					}
				}
				if (layout == null)
				{
					continue;
				}
				List<string> list = new List<string>();
				dictionary[item2] = list;
				DbEntities dbEntities2 = database.FindEntities(typeof(Text));
				string empty = string.Empty;
				string text = "***";
				int length = text.Length;
				foreach (DbEntity value2 in dbEntities2.Values)
				{
					Text textEntity = (Text)value2;
					if (textEntity.StringFormat.StartsWith(text) && textEntity.StringFormat.StartsWith(text))
					{
						empty = textEntity.StringFormat.Substring(length);
						if (!string.IsNullOrEmpty(empty))
						{
							list.Add(empty);
						}
					}
				}
				Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
				DbEntities dbEntities3 = database.FindEntities(typeof(Viewport));
				if (dbEntities3 != null && dbEntities3.Count != 0)
				{
					foreach (DbEntity value3 in dbEntities3.Values)
					{
						Viewport viewport = (Viewport)value3;
						if (!string.IsNullOrEmpty(viewport.Name) && !(viewport.Name == "Template") && !dictionary2.ContainsKey(viewport.Name))
						{
							dictionary2[viewport.Name] = viewport.Name;
						}
					}
				}
				systematicNames[item2] = dictionary2;
			}
			return dictionary;
		}

		/// <summary>
		/// Builds the workbook from the current template, systematics and inputData. It saves only
		/// when Excel is installed; otherwise it shows a preview and returns false. The control is
		/// always closed and disposed.
		/// </summary>
		private bool ListupAll(string saveFilename)
		{
			if (dlg == null)
			{
				return false;
			}
			FabricateTemplate currentTemplate = dlg.CurrentTemplate;
			if (currentTemplate == null)
			{
				return false;
			}
			string fullPath = currentTemplate.FullPath;
			ValleLia.Tools.EntityTreeNodes mapData = null;
			ExcelReportCtrl excelReportCtrl = CreateExcelForTemplate(systematics, inputData, 0.0, 0.0, fullPath, "加工统计表", ref mapData);
			if (excelReportCtrl == null)
			{
				return false;
			}
			bool result = false;
			if (ExcelReportCtrl.IsExcelInstall())
			{
				if (excelReportCtrl.Save(saveFilename))
				{
					result = true;
				}
				else
				{
					ValleLia.Application.MessageBox.ShowError("不存在进行过编号的路由。请使用[编号]命令进行编号之后再实施" + $"\n({excelReportCtrl.GetLastErrorMessage()})", "加工统计");
				}
			}
			else
			{
				excelReportCtrl.Preview(ValleLia.Application.MainForm, false);
			}
			excelReportCtrl.Close();
			(excelReportCtrl as IDisposable)?.Dispose();
			return result;
		}

		/// <summary>
		/// Starts from the template's first line as the header. When appending, it keeps the
		/// existing file's lines after its header. It then adds one line per pipe with a Number of
		/// 0 or more and a nonzero pipe ID. Any exception returns false.
		/// </summary>
		private bool ExportCSV(Systematics systematics, string tempFileName, string exportFilePath, Encoding encoding, bool isAddOtherDB)
		{
			int hasTemplate = (!string.IsNullOrEmpty(tempFileName) && System.IO.File.Exists(tempFileName)) ? 1 : 0;
			// It returns early only when all three inputs are missing. A missing template or a
			// non-CSV target is rejected by the next check instead.
			if (systematics == null && hasTemplate == 0 && string.IsNullOrEmpty(exportFilePath))
			{
				return false;
			}
			try
			{
				ValleLia.Tools.CSVDocument cSVDocument = new ValleLia.Tools.CSVDocument();
				if (!ValleLia.Tools.CSVDocument.IsCSVFileName(exportFilePath) || !cSVDocument.Load(tempFileName, false))
				{
					return false;
				}
				ValleLia.Tools.CSVDocument cSVDocument2 = new ValleLia.Tools.CSVDocument();
				List<string> list = cSVDocument[0];
				cSVDocument2.AddLine(list);
				if (isAddOtherDB)
				{
					ValleLia.Tools.CSVDocument cSVDocument3 = new ValleLia.Tools.CSVDocument();
					if (cSVDocument3.Load(exportFilePath, false))
					{
						for (int i = 1; i < cSVDocument3.LineCount; i++)
						{
							List<string> line = cSVDocument3[i];
							cSVDocument2.AddLine(line);
						}
					}
				}
				foreach (Systematic value in systematics.SystematicsDic.Values)
				{
					SystematicForSpiralDuct systematicForSpiralDuct = value as SystematicForSpiralDuct;
					// A systematic is skipped only when it is not a spiral-duct systematic and its
					// Output flag is false.
					if (systematicForSpiralDuct == null && !value.Output)
					{
						continue;
					}
					for (int j = 0; j < value.Pipes.Count; j++)
					{
						SystematicPipeForSpiralDuct systematicPipeForSpiralDuct = value.Pipes[j] as SystematicPipeForSpiralDuct;
						// Pipes of other types are always considered, while spiral-duct pipes are
						// considered only when marked for output.
						if (systematicPipeForSpiralDuct == null || systematicPipeForSpiralDuct.Output)
						{
							if (value.Pipes[j].Number >= 0 && value.Pipes[j].Data.Pipe.ID != 0)
							{
								List<string> line2 = ExportCSVCommon(list, value.Name, value.Pipes[j]);
								cSVDocument2.AddLine(line2);
							}
						}
					}
				}
				cSVDocument2.Save(exportFilePath, encoding);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
