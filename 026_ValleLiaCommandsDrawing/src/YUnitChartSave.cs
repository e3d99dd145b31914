/*
 * Exports the numbered piping routes of the current drawing as a unit chart. OnStart gathers the
 * routes with normal and group numbering and restores their saved order. It then runs a dialog in
 * which the user picks a template, edits field values and chooses which routes to output. Next it
 * copies the template to a new file, or targets another open document. Finally it writes the route
 * entities and their dependencies to a temporary drawing, with optional property XML and CSV
 * files, and hands these to a follow-up command. TemplateChanged and SaveTemplate keep the dialog
 * and the template file in step, and inputData carries the field values from the template through
 * the dialog into the saved settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
namespace ValleLia.Commands.Drawing
{
	public partial class YUnitChartSave : YFabricateCommand
	{
		public YUnitChartSave() : base()
		{
		}

		/// <summary>
		/// Creates inputData before OnStart runs. OnStart calls TemplateChanged, which reaches
		/// InputData, and InputData calls Clear on this dictionary, so it must already exist.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.inputData = new Dictionary<string, string>();
			return true;
		}


		public override void OnStart()
		{
			// In the academic mode this shows a notice of the mode's limits. The same flag later
			// switches the file extension to areb and skips the property XML step.
			if (Application.Info.AcademicOption)
			{
				string message = "教育用レブロのユニット図コマンドは、下記の制限があります。\n";
				message = message + "・系統出力の上限が3件\n";
				message = message + "・帳票出力時の行数の上限が8行\n";
				message = message + "・長さの値を「×××」で表示" + '\n';
				message = message + "・寸法線は非表示";
				Application.MessageBox.ShowInformation(message);
			}
			// Both numbering kinds are read from the same FindEntities result while entity
			// buffering is on. Normal routes come first in the list, then group routes; the Sort
			// call below then sets the final order.
			this.ySystematicList = new List<YSystematic>();
			base.BeginBufferingOfEntities();
			YSystematics systematics = new YSystematics(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Normal);
			systematics.Add(base.FindEntities(), false, true);
			this.ySystematicList.AddRange(systematics.ToList());
			YSystematics systematics2 = new YSystematics(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group);
			systematics2.Add(base.FindEntities(), false, true);
			this.ySystematicList.AddRange(systematics2.ToList());
			base.EndBufferingOfEntities();
			if (this.ySystematicList.Count == 0)
			{
				Application.Message.Error("ナンバリングされたルートがありません。[ナンバリング]コマンドでナンバリングしてから実行してください。");
			}
			// GetUnitDatabases fills these two outputs only when at least one document is open, so
			// propertyDicForFile can still be null further down, where it is checked before use.
			Dictionary<string, Dictionary<string, string>> systematicNames = null;
			Dictionary<string, List<string>> propertyDicForFile = null;
			Dictionary<string, List<string>> unitDatabases = this.GetUnitDatabases(ref systematicNames, ref propertyDicForFile);
			// The first SystematicOrder entity found supplies the stored route order. If none
			// exists, a new one is created, so entity is never null when Sort reads entity.Order.
			SystematicOrder entity = null;
			DbEntities database = base.FindEntities(typeof(SystematicOrder));
			if (database != null && database.Count > 0)
			{
				Dictionary<uint, DbEntity>.ValueCollection.Enumerator enumerator = database.Values.GetEnumerator();
				if (enumerator.MoveNext())
				{
					entity = (SystematicOrder)enumerator.Current;
				}
			}
			if (entity == null)
			{
				entity = (SystematicOrder)base.CreateEntity(typeof(SystematicOrder));
			}
			YSystematics.Sort(this.ySystematicList, true, entity.Order);
			string text = "";
			string csvFileName = null;
			// TemplateChanged is called once by hand before the dialog is shown, so the grid, row
			// count and row height reflect the initially selected template. The event does the
			// same on later template changes.
			this.dlg = new YUnitChartSaveDialog(this.ySystematicList, unitDatabases, systematicNames);
			this.dlg.TemplateChanged += this.TemplateChanged;
			this.dlg.UnitChartLineInfoChanged += this.SaveTemplate;
			this.TemplateChanged(null, null);
			if (Application.ModalDialog.Show(this.dlg) == DialogResult.OK)
			{
				// The order the user left in the dialog is written back to the SystematicOrder
				// entity and flushed. This happens before any file work, so the order is kept even
				// if the save is later cancelled.
				entity.Order = YSystematics.GetOrder(this.ySystematicList);
				base.FlushUpdateEntities();
				// Each field value is stored under the prefix UnitChartSave. plus its key, which
				// is the same key InputData reads when it refills the grid next time.
				foreach (string key in this.inputData.Keys)
				{
					string str = "UnitChartSave.";
					Application.Settings.set_String(str + key, this.inputData[key]);
				}
				if (!this.dlg.AddOtherDB)
				{
					string ext;
					if (Application.Info.AcademicOption)
					{
						ext = "areb";
					}
					else
					{
						ext = "reb";
					}
					SaveFileDialog saveFileDialog = new SaveFileDialog();
					string name = "UnitChartSave.SaveFolder";
					saveFileDialog.InitialDirectory = Application.Parameters.GetDirectory(name);
					// Replace changes every lowercase reb in the filter, so in academic mode both
					// the description pattern and the filter pattern become *.areb.
					saveFileDialog.Filter = "Rebro図面ファイル (*.reb)|*.reb".Replace("reb", ext);
					saveFileDialog.RestoreDirectory = true;
					saveFileDialog.DefaultExt = ext;
					DateTime today = DateTime.Today;
					// The default name joins a fixed prefix, the document name and today's date in
					// yyMMdd form. GetUniqueFileName then adjusts it against the initial directory
					// and extension.
					saveFileDialog.FileName = "ユニット図" + "（" + base.DocumentName + "）- " + today.ToString("yyMMdd");
					saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
					bool fileSelected = false;
					// The dialog is shown again until a choice is accepted. A choice is accepted
					// at once when no CSV is requested, the CSV does not exist, or the chart file
					// itself already exists. Otherwise the user confirms overwriting the CSV; No
					// shows the dialog again, and Cancel ends the command without writing
					// anything.
					while (Application.ModalDialog.Show(saveFileDialog) == DialogResult.OK)
					{
						csvFileName = StringConvert.GetCSVFilename(saveFileDialog.FileName);
						if (!this.dlg.OutputCSV || !File.Exists(csvFileName) || File.Exists(saveFileDialog.FileName))
						{
							fileSelected = true;
							break;
						}
						string caption = "ユニット図";
						if (Application.MessageBox.ShowWarningYesNo(string.Format("{0}はすでに存在します。上書きしますか？", csvFileName), caption) == DialogResult.Yes)
						{
							fileSelected = true;
							break;
						}
					}
					if (!fileSelected)
					{
						base.CommandEnd();
						GC.KeepAlive(this);
						return;
					}
					string name2 = "UnitChartSave.SaveFolder";
					Application.Parameters.set_String(name2, Path.GetDirectoryName(saveFileDialog.FileName));
					text = saveFileDialog.FileName;
					// The extension is forced case-insensitively: a name of "chart" becomes
					// "chart.reb", while "chart.REB" is left as it is.
					if (!text.ToLowerInvariant().EndsWith("." + ext))
					{
						text += "." + ext;
					}
					try
					{
						// The chosen template is copied over the target and its attributes are
						// reset to Normal, so a read-only template does not produce a read-only
						// chart. Any failure ends the command before entities are exported.
						File.Copy(this.dlg.CurrentTemplate.FullPath, text, true);
						File.SetAttributes(text, FileAttributes.Normal);
					}
					catch (Exception ex)
					{
						Application.MessageBox.Show("テンプレートの複写が出来ませんでした。" + "(" + ex.Message + ")", "ユニット図");
						base.CommandEnd();
						GC.KeepAlive(this);
						return;
					}
				}
				else
				{
					// When adding to another open document, the CSV name is derived from that
					// document's file name instead of from a save dialog.
					csvFileName = StringConvert.GetCSVFilename(this.dlg.OtherDBFilename);
				}
				// Only routes marked Output contribute entities. Each route's pipes, joints and
				// nipple pipes are merged into one collection.
				DbEntities entities = new DbEntities();
				foreach (YSystematic ysystematic in this.ySystematicList)
				{
					if (ysystematic.Output)
					{
						DbEntities systematicEntities = this.GetSystematicEntities(ysystematic);
						entities.Add(systematicEntities);
					}
				}
				string argument = string.Empty;
				EntityTreeNodes entityTreeNodes = new EntityTreeNodes();
				if (!Application.Info.AcademicOption)
				{
					List<string> templatePropertyList = null;
					// Property keys come from two places. For another document they come from the
					// table built by GetUnitDatabases. For a new file they come from the texts in
					// the copied template that start with "**".
					if (this.dlg.AddOtherDB)
					{
						if (propertyDicForFile != null)
						{
							propertyDicForFile.TryGetValue(this.dlg.OtherDBFilename, out templatePropertyList);
						}
					}
					else if (!string.IsNullOrEmpty(text))
					{
						templatePropertyList = this.ExtractTemplateTextsAtRebroFile(text, "**");
					}
					if (templatePropertyList != null)
					{
						// OutPutXML returns a temporary XML path, or an empty string on failure.
						// The path becomes the argument passed to ExportCSV and to the follow-up
						// command.
						entityTreeNodes = this.GetPropertyEntityTreeNodes(templatePropertyList);
						argument = this.OutPutXML(entities, templatePropertyList, entityTreeNodes);
					}
				}
				// A CSV failure is only reported. The drawing export below continues regardless.
				if (this.dlg.OutputCSV && !this.ExportCSV(this.ySystematicList, Application.Directories.Templates + "YCSVTemplate.csv", csvFileName, this.dlg.CharacterCodeForCSV, this.dlg.AddOtherDB, argument, entityTreeNodes))
				{
					Application.MessageBox.ShowError("CSVファイルの保存に失敗しました。", "ユニット図");
				}
				// The SystematicOrder entity is written into the temporary drawing together with
				// the route entities, so the saved route order travels with them.
				entities.Add(entity);
				Point origin = Point.Empty;
				this.DoCopy(entities, origin, false);
				if (!this.dlg.AddOtherDB)
				{
					// The follow-up command receives the copied template path and the XML path
					// joined by "|". In the other-document case it receives the target file name
					// as a separate argument.
					Application.MainForm.OnCommand("Main.OpenDocument.YUnitChart" + "|" + text + "|" + argument);
				}
				else
				{
					Application.MainForm.OnCommand("Cmd.Drawing.YUnitChartLoad|NoSave|" + argument, this.dlg.OtherDBFilename);
				}
			}
			base.CommandEnd();
			GC.KeepAlive(this);
		}

		public override void OnEnd()
		{
		}


		/// <summary>
		/// Writes the entities, with the layers, containers, patterns and viewports they refer to, to the
		/// temporary file that the unit chart load command reads, then drops the edits made on the live
		/// entities while preparing them.
		/// </summary>
		private void DoCopy(DbEntities entities, Point point, bool enabledBasePoint)
		{
			CopyData copyData = new CopyData();
			copyData.Mode = this.DrawingMode == ValleLia.Drawing.DrawingMode.Paper ? CopyData.ModeFlags.Paper : CopyData.ModeFlags.Model;
			copyData.EnabledBasePoint = enabledBasePoint;
			copyData.BasePoint = point;
			// Containers are revised before the deleted-status sweep. The IDs are gathered first
			// and removed afterwards, because removing from the dictionary while enumerating its
			// values would throw.
			this.ReviseFacilityContainer(entities);
			List<uint> deleted = new List<uint>();
			foreach (DbEntity entity in entities.Values)
			{
				if (entity.IsStatusDelete)
				{
					deleted.Add(entity.ID);
				}
			}
			foreach (uint id in deleted)
			{
				entities.Remove(id);
			}
			// Dependencies are collected after the sweep, so deleted entities pull in no layers,
			// groups or containers.
			this.AddEntitiesAndRelatedEntities(entities, copyData);
			this.AddCustomPattern(copyData);
			this.AddViewports(copyData);
			try
			{
				// The temporary file is always UnitChart.reb in the temporary directory, created
				// or truncated on each run. Model entities, layers, facility data and viewports
				// are merged into one collection before it is written.
				using (FileStream stream = new FileStream(Application.Directories.Temporary + "UnitChart.reb", FileMode.Create))
				{
					DatabaseFile databaseFile = ((ValleLia.Databases.ProtectedClassManager)ValleLia.Application.ProtectedClassManager).NewDatabaseFile();
					databaseFile.Entities = copyData.Entities;
					databaseFile.Entities.Add(copyData.LayerEntities);
					databaseFile.Entities.Add(copyData.FacilityEntities);
					databaseFile.Entities.Add(copyData.ViewportEntities);
					databaseFile.Settings = this.CreateSetting();
					databaseFile.Write(stream, false, null, false);
				}
			}
			catch (Exception e)
			{
				Application.MessageBox.ShowError("保存用のファイル作成に失敗しました。(" + e.Message + ") " + Application.Directories.Temporary + "UnitChart.reb", "ユニット図");
			}
			// Runs whether or not the write succeeded, so the changes made on the live entities
			// during preparation are not kept in the document.
			this.CancelUpdateEntities();
		}

		/// <summary>
		/// Collects the containers of the facility entities being copied. In each one it flags
		/// every node whose ID is not among those entities as InvalidNode, then lets
		/// ReviseContainer rebuild it. A container left with no nodes is deleted.
		/// </summary>
		private void ReviseFacilityContainer(DbEntities entities)
		{
			DbEntities database = null;
			DbEntities database2 = null;
			DbEntities database3 = new DbEntities();
			database = new DbEntities();
			database2 = new DbEntities();
			List<uint> list = new List<uint>();
			foreach (DbEntity entity in entities.Values)
			{
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity != null)
				{
					this.AddFacilityContainer(facilityEntity, database3);
				}
			}
			for (int index = 0; index < list.Count; index++)
			{
				entities.Remove(list[index]);
			}
			foreach (DbEntity entity2 in database3.Values)
			{
				Container container = entity2 as Container;
				if (container != null)
				{
					foreach (ContainerNode containerNode in container.Nodes.GetAllNodes())
					{
						if (!entities.Contains(containerNode.ID))
						{
							containerNode.FlagOr = ContainerNode.WorkFlag.InvalidNode;
						}
					}
					container.ReviseContainer(ref database, ref database2, ref entities);
					if (container.Nodes == null)
					{
						container.Delete();
					}
				}
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Builds the copy set in two passes. The first pass adds each entity with its layer, layer
		/// purpose and parts subset, group, container and facility purpose. The second pass walks
		/// every container now in the copy set and pulls in the document entities its relevant
		/// nodes refer to.
		/// </summary>
		private void AddEntitiesAndRelatedEntities(DbEntities entities, CopyData copyData)
		{
			foreach (DbEntity entity in entities.Values)
			{
				this.SetWeldDBForWedgeSocket(entity);
				copyData.Entities.Add(entity);
				Entity entity2 = entity as Entity;
				if (entity2 != null)
				{
					this.AddLayerEntity(entity2, copyData.LayerEntities, copyData.FacilityEntities);
					this.AddGroupEntity(entity2, copyData.Entities);
				}
				FacilityEntity facilityEntity = entity as FacilityEntity;
				if (facilityEntity != null)
				{
					this.AddFacilityContainer(facilityEntity, copyData.Entities);
					if (facilityEntity.PurposeID != 0U)
					{
						this.AddFacilityPurposeAndPartsSubSet(facilityEntity.PurposeID, copyData.FacilityEntities);
					}
					// This is set on each facility entity while it is being copied.
					// CancelUpdateEntities in DoCopy runs after it.
					facilityEntity.SetDouble(0U);
				}
			}
			// Entities found in the second pass go into a separate collection and are merged only
			// after the loop, because copyData.Entities is being enumerated at that point.
			DbEntities database = new DbEntities();
			foreach (DbEntity entity3 in copyData.Entities.Values)
			{
				Container container = entity3 as Container;
				if (container != null)
				{
					this.AddFacilityPurposeAndPartsSubSet(container, copyData.FacilityEntities);
					ContainerNodeCollection allNodes = container.GetAllNodes();
					ContainerNodeCollection containerNodeCollection = new ContainerNodeCollection();
					foreach (ContainerNode containerNode in allNodes)
					{
						// A node is kept when its own ID is among the copied entities.
						// GetAddTargetNode can add one further node based on that selection.
						if (entities.Contains(containerNode.ID))
						{
							containerNodeCollection.Add(containerNode);
						}
					}
					containerNodeCollection.Add(container.GetAddTargetNode(containerNodeCollection));
					// The distinct non-zero IDs of the kept nodes. For example, kept nodes with
					// IDs 5, 5, 0 and 9 give the list {5, 9}.
					List<uint> list = new List<uint>();
					foreach (ContainerNode containerNode2 in containerNodeCollection)
					{
						if (containerNode2.ID != 0U && !list.Contains(containerNode2.ID))
						{
							list.Add(containerNode2.ID);
						}
					}
					foreach (ContainerNode containerNode3 in allNodes)
					{
						if (list.Contains(containerNode3.ID))
						{
							// A node's own entity is fetched from the document when it is missing
							// from the copy. If it is already copied, its ContainerID is pointed
							// at this container.
							if (containerNode3.ID != 0U && !entities.Contains(containerNode3.ID))
							{
								DbEntity entity4 = this.FindEntity(containerNode3.ID);
								if (entity4 != null)
								{
									database.Add(entity4);
								}
							}
							if (entities.Contains(containerNode3.ID))
							{
								FacilityEntity entity5 = entities[containerNode3.ID] as FacilityEntity;
								if (entity5 != null)
								{
									entity5.ContainerID = container.ID;
								}
							}
							// For route nodes, the junction main nodes of the parent and of every
							// branch are added, so the junctions at both ends of a copied route
							// come along.
							if (containerNode3.IsRoute())
							{
								if (containerNode3.Parent != null)
								{
									ContainerNode mainNode = containerNode3.Parent.GetMainNode();
									if (mainNode.IsJunction() && mainNode.ID != 0U && !database.Contains(mainNode.ID))
									{
										database.Add(this.FindEntity(mainNode.ID));
									}
								}
								for (int i = 0; i < containerNode3.BranchNodeCount; i++)
								{
									ContainerNode mainNode2 = containerNode3.get_Branch(i).GetMainNode();
									if (mainNode2.IsJunction() && mainNode2.ID != 0U && !database.Contains(mainNode2.ID))
									{
										database.Add(this.FindEntity(mainNode2.ID));
									}
								}
							}
							// Single IDs and center IDs of the node are added when non-zero and
							// not already copied. IDs the document cannot resolve are skipped.
							for (int j = 0; j < containerNode3.SingleIDCount; j++)
							{
								if (containerNode3.get_SingleID(j) > 0U)
								{
									if (!entities.Contains(containerNode3.get_SingleID(j)))
									{
										DbEntity entity6 = this.FindEntity(containerNode3.get_SingleID(j));
										if (entity6 != null)
										{
											database.Add(entity6);
										}
									}
								}
							}
							for (int k = 0; k < containerNode3.CenterIDCount; k++)
							{
								if (containerNode3[k] > 0U)
								{
									if (!entities.Contains(containerNode3[k]))
									{
										DbEntity entity7 = this.FindEntity(containerNode3[k]);
										if (entity7 != null)
										{
											database.Add(entity7);
										}
									}
								}
							}
						}
					}
				}
			}
			foreach (DbEntity entity8 in database.Values)
			{
				copyData.Entities.Add(entity8);
			}
			GC.KeepAlive(this);
		}

		private void AddCustomPattern(CopyData copyData)
		{
			DbEntities entities = base.FindEntities(typeof(CustomPatterns));
			copyData.Entities.Add(entities);
			GC.KeepAlive(this);
		}

		private void AddViewports(CopyData copyData)
		{
			copyData.ViewportEntities.Add(base.FindEntities(typeof(Viewport)));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds the purpose entity and its subset when the purpose ID resolves to a Purpose. It
		/// returns at once when the purpose is already present, so repeated calls add nothing
		/// twice.
		/// </summary>
		private void AddFacilityPurposeAndPartsSubSet(uint purposeID, DbEntities entities)
		{
			if (entities.Contains(purposeID))
			{
				GC.KeepAlive(this);
				return;
			}
			DbEntity entity = base.FindEntity(purposeID);
			if (entity != null)
			{
				Purpose purpose = entity as Purpose;
				if (purpose != null)
				{
					entities.Add(purpose);
					if (purpose.SubSetID > 0U && !entities.Contains(purpose.SubSetID))
					{
						DbEntity entity2 = this.FindEntity(purpose.SubSetID);
						if (entity2 != null)
						{
							entities.Add(entity2);
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Adds the purpose, with its subset, and the parts subset referenced by every node of the
		/// container. A container without nodes adds nothing.
		/// </summary>
		private void AddFacilityPurposeAndPartsSubSet(Container containerEntity, DbEntities entities)
		{
			if (containerEntity.Nodes == null)
			{
				GC.KeepAlive(this);
				return;
			}
			foreach (ContainerNode containerNode in containerEntity.Nodes.GetAllNodes())
			{
				if (containerNode.PurposeID > 0U && !entities.Contains(containerNode.PurposeID))
				{
					this.AddFacilityPurposeAndPartsSubSet(containerNode.PurposeID, entities);
				}
				if (containerNode.PartsSubSetID > 0U && !entities.Contains(containerNode.PartsSubSetID))
				{
					DbEntity entity = this.FindEntity(containerNode.PartsSubSetID);
					if (entity != null)
					{
						entities.Add(entity);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A ContainerID of zero means no container. An ID the document cannot resolve is also
		/// skipped.
		/// </summary>
		private void AddFacilityContainer(FacilityEntity facilityEntity, DbEntities entities)
		{
			if (facilityEntity.ContainerID > 0U && !entities.Contains(facilityEntity.ContainerID))
			{
				DbEntity entity = this.FindEntity(facilityEntity.ContainerID);
				if (entity != null)
				{
					entities.Add(entity);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Layers go into the layer collection, while a layer's purpose and parts subset go into
		/// the facility collection. Both are added only the first time the layer is seen.
		/// </summary>
		private void AddLayerEntity(Entity entity, DbEntities entities, DbEntities facilityEntities)
		{
			if (!entities.Contains(entity.LayerID))
			{
				DbEntity entity2 = this.FindEntity(entity.LayerID);
				if (entity2 != null)
				{
					entities.Add(entity2);
					Layer layer = (Layer)entity2;
					if (layer.PurposeID != 0U && !facilityEntities.Contains(layer.PurposeID))
					{
						DbEntity entity3 = this.FindEntity(layer.PurposeID);
						facilityEntities.Add(entity3);
					}
					if (layer.PartsSubSetID != 0U && !facilityEntities.Contains(layer.PartsSubSetID))
					{
						DbEntity entity4 = this.FindEntity(layer.PartsSubSetID);
						facilityEntities.Add(entity4);
					}
				}
			}
			GC.KeepAlive(this);
		}

		private void AddGroupEntity(Entity entity, DbEntities entities)
		{
			if (entity.GroupID > 0U && !entities.Contains(entity.GroupID))
			{
				DbEntity entity2 = this.FindEntity(entity.GroupID);
				if (entity2 != null)
				{
					entities.Add(entity2);
				}
			}
			GC.KeepAlive(this);
		}

		private ValleLia.Drawing.Viewport GetSelectedViewport()
		{
			return null;
		}

		/// <summary>
		/// Builds a sheet, folder and item tree holding only the parts the given facility entities
		/// use. It returns an empty set when CachePartsSheets is null.
		/// </summary>
		private PartsSheets CreatePartsSheet(DbEntities entities)
		{
			PartsSheets partsSheets = new PartsSheets();
			if (base.CachePartsSheets != null)
			{
				foreach (DbEntity dbEntity in entities.Values)
				{
					FacilityEntity facilityEntity = dbEntity as FacilityEntity;
					if (facilityEntity != null)
					{
						PartsID partsID = facilityEntity.PartsID;
						PartsItem partsItem = facilityEntity.GetPartsItem();
						// Pass 0 handles the entity's own item and only for library-cache
						// entities. Pass 1 handles the design-symbol item and only for design
						// symbols that have one.
						for (int pass = 0; pass < 2; pass++)
						{
							if (pass == 1)
							{
								if (!facilityEntity.IsDesignSymbol())
								{
									continue;
								}
								partsItem = facilityEntity.GetDesignSymbolPartsItem();
								if (partsItem == null)
								{
									continue;
								}
								partsID = partsItem.PartsID;
							}
							else if (!facilityEntity.IsLibraryCache)
							{
								continue;
							}
							if (partsItem != null)
							{
								PartsSheet partsSheet;
								// Items needing a revision get their own sheet copy, keyed by
								// sheet and revision; a pair already present skips the item. Other
								// items share one sheet per sheet ID.
								if (partsItem.IsNeedRevision())
								{
									if (partsSheets.ContainsSheet(partsItem.SheetID, partsItem.SheetRevisionID))
									{
										continue;
									}
									partsSheet = new PartsSheet();
									partsSheet.Copy(partsItem.ParentSheet, false);
									partsSheets.Add(partsSheet, true);
								}
								else if (partsSheets.ContainsSheet(partsID.SheetID))
								{
									partsSheet = partsSheets.GetPartsSheet(partsID.SheetID);
								}
								else
								{
									partsSheet = new PartsSheet();
									partsSheet.Copy(partsItem.ParentSheet, false);
									partsSheets.Add(partsSheet);
								}
								PartsFolder partsFolder;
								if (partsSheet.ContainsFolder(partsID.FolderID))
								{
									partsFolder = partsSheet.GetPartsFolder(partsID.FolderID);
								}
								else
								{
									partsFolder = new PartsFolder();
									partsFolder.Copy(partsItem.ParentFolder, false);
									partsSheet.Add(partsFolder);
								}
								// Folders and items are copied only when missing, so an item used
								// by several entities appears once.
								if (!partsFolder.IsSetItem(partsID.ItemID))
								{
									PartsItem partsItem2 = new PartsItem();
									partsItem2.Copy(partsItem);
									partsFolder.Add(partsItem2);
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return partsSheets;
		}

		/// <summary>
		/// Returns null when the route has no pipes. Otherwise it returns every pipe entity, the
		/// bend-route entities, each before and next joint with its follow and over joints, and the
		/// pipes attached to any nipple joints found.
		/// </summary>
		private DbEntities GetSystematicEntities(YSystematic systematic)
		{
			if (systematic != null && systematic.Pipes != null && systematic.Pipes.Count != 0)
			{
				DbEntities database = new DbEntities();
				foreach (YSystematicPipe ysystematicPipe in systematic.Pipes)
				{
					if (ysystematicPipe.IDs != null && ysystematicPipe.IDs.Count > 0)
					{
						using (Dictionary<uint, YFabricateData>.KeyCollection.Enumerator enumerator2 = ysystematicPipe.IDs.Keys.GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								uint id = enumerator2.Current;
								DbEntity entity = this.FindEntity(id);
								database.Add(entity);
								Pipe pipe = entity as Pipe;
								if (pipe != null && pipe.IsBendRoute())
								{
									database.Add(pipe.GetBendRouteEntities());
								}
								if (ysystematicPipe.IDs[id].BeforeJoint != null)
								{
									if (ysystematicPipe.IDs[id].BeforeJoint.ID != 0U)
									{
										database.Add(this.FindEntity(ysystematicPipe.IDs[id].BeforeJoint.ID));
									}
									if (ysystematicPipe.IDs[id].BeforeJoint.FollowJoints != null && ysystematicPipe.IDs[id].BeforeJoint.FollowJoints.Count > 0)
									{
										foreach (YFabricateJoint yfabricateJoint in ysystematicPipe.IDs[id].BeforeJoint.FollowJoints)
										{
											database.Add(this.FindEntity(yfabricateJoint.ID));
										}
									}
									if (ysystematicPipe.IDs[id].BeforeJoint.OverJoints != null && ysystematicPipe.IDs[id].BeforeJoint.OverJoints.Count > 0)
									{
										foreach (YFabricateJoint yfabricateJoint2 in ysystematicPipe.IDs[id].BeforeJoint.OverJoints)
										{
											database.Add(this.FindEntity(yfabricateJoint2.ID));
										}
									}
								}
								if (ysystematicPipe.IDs[id].NextJoint != null)
								{
									if (ysystematicPipe.IDs[id].NextJoint.ID != 0U)
									{
										database.Add(this.FindEntity(ysystematicPipe.IDs[id].NextJoint.ID));
									}
									if (ysystematicPipe.IDs[id].NextJoint.FollowJoints != null && ysystematicPipe.IDs[id].NextJoint.FollowJoints.Count > 0)
									{
										foreach (YFabricateJoint yfabricateJoint3 in ysystematicPipe.IDs[id].NextJoint.FollowJoints)
										{
											database.Add(this.FindEntity(yfabricateJoint3.ID));
										}
									}
									if (ysystematicPipe.IDs[id].NextJoint.OverJoints != null && ysystematicPipe.IDs[id].NextJoint.OverJoints.Count > 0)
									{
										foreach (YFabricateJoint yfabricateJoint4 in ysystematicPipe.IDs[id].NextJoint.OverJoints)
										{
											database.Add(this.FindEntity(yfabricateJoint4.ID));
										}
									}
								}
							}
						}
					}
					// The nipple scan runs after each pipe over everything collected so far. The
					// pipes a nipple joins are added even when they belong to no numbered pipe of
					// this route.
					DbEntities database2 = new DbEntities();
					foreach (DbEntity dbEntity in database.Values)
					{
						Joint joint = dbEntity as Joint;
						if (joint != null && joint.IsNipple())
						{
							List<FacilityEntity> pipes = joint.GetPipes();
							if (pipes != null && pipes.Count > 0)
							{
								foreach (FacilityEntity entity2 in pipes)
								{
									database2.Add(entity2);
								}
							}
						}
					}
					database.Add(database2);
				}
				GC.KeepAlive(this);
				return database;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Builds the settings stored in the temporary drawing: the document name, the dialog
		/// display options, every field value under the prefix UnitChart., and the names of the
		/// output routes.
		/// </summary>
		private SettingsProvider CreateSetting()
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			settingsProvider.SetValue("UnitChart.DocumentName", base.DocumentName);
			settingsProvider.set_Boolean("UnitChart.IsListMode", this.dlg.IsListMode);
			settingsProvider.set_Boolean("UnitChart.Overlap", this.dlg.Overlap);
			settingsProvider.set_Boolean("UnitChart.UserPartsDisplay", this.dlg.UserPartsDisplay);
			settingsProvider.set_Boolean("UnitChart.NumberText", this.dlg.NumberText);
			settingsProvider.set_Boolean("UnitChart.Measure", this.dlg.Measure);
			settingsProvider.set_Boolean("UnitChart.Valve", this.dlg.Valve);
			settingsProvider.set_Boolean("UnitChart.Joint", this.dlg.Joint);
			settingsProvider.set_Boolean("UnitChart.Flange", this.dlg.Flange);
			settingsProvider.set_Boolean("UnitChart.Packing", this.dlg.Packing);
			if (this.inputData != null && this.inputData.Count > 0)
			{
				foreach (string key in this.inputData.Keys)
				{
					settingsProvider["UnitChart." + key] = this.inputData[key];
				}
			}
			List<string> list = new List<string>();
			List<string> groupNames = new List<string>();
			// Output routes are split by numbering type and their names are kept once each in
			// first-seen order. For example, normal A, A, B and group G give Systematics.Count 2
			// with .0=A and .1=B, and GroupSystematics.Count 1 with .0=G.
			foreach (YSystematic ysystematic in this.ySystematicList)
			{
				if (ysystematic.Output)
				{
					if (ysystematic.NumberingType == ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Group)
					{
						string name = ysystematic.Name;
						if (!groupNames.Contains(name))
						{
							string name2 = ysystematic.Name;
							groupNames.Add(name2);
						}
					}
					else
					{
						string name3 = ysystematic.Name;
						if (!list.Contains(name3))
						{
							string name4 = ysystematic.Name;
							list.Add(name4);
						}
					}
				}
			}
			settingsProvider.set_Int32("UnitChart.Systematics.Count", list.Count);
			for (int i = 0; i < list.Count; i++)
			{
				string str = "UnitChart.Systematics.";
				settingsProvider.set_String(str + i.ToString(), list[i]);
			}
			settingsProvider.set_Int32("UnitChart.GroupSystematics.Count", groupNames.Count);
			for (int j = 0; j < groupNames.Count; j++)
			{
				string str2 = "UnitChart.GroupSystematics.";
				settingsProvider.set_String(str2 + j.ToString(), groupNames[j]);
			}
			GC.KeepAlive(this);
			return settingsProvider;
		}

		/// <summary>
		/// Refills inputData from a template. Each text starting with "***" defines a field key,
		/// and its value is the last one saved under UnitChartSave. plus that key, or empty.
		/// Returns false only when the template cannot be loaded.
		/// </summary>
		private bool InputData(string filePath)
		{
			this.inputData.Clear();
			Database database = this.LoadDatabase(filePath);
			if (database == null)
			{
				return false;
			}
			DbEntities database2 = database.FindEntities(typeof(Text));
			int length = "***".Length;
			foreach (DbEntity entity in database2.Values)
			{
				Text text = (Text)entity;
				if (text.StringFormat.StartsWith("***") && text.StringFormat.StartsWith("***"))
				{
					// The key is what follows the prefix, so "***Title" gives "Title". A bare
					// "***" gives an empty key and is ignored.
					string fieldKey = text.StringFormat.Substring(length);
					if (!string.IsNullOrEmpty(fieldKey))
					{
						string defaultValue = "";
						string str = "UnitChartSave.";
						this.inputData[fieldKey] = Application.Settings.GetString(str + fieldKey, defaultValue);
					}
				}
			}
			string name = "UnitChartBlockRowCount";
			// The row count defaults to 0 and the row height to 6.0 when the template has no
			// stored value. SaveTemplate writes these same two keys.
			this.unitChartRowCount = database.Settings.GetInt32(name, 0);
			string name2 = "UnitChartRowHeight";
			this.unitChartRowHeight = database.Settings.GetDouble(name2, 6.0);
			database.Close();
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Handles the dialog's template change. It returns without touching the dialog when there
		/// is no dialog or no template, and updates the grid and row settings only when the
		/// template loaded.
		/// </summary>
		private void TemplateChanged(object sender, EventArgs e)
		{
			YUnitChartSaveDialog yunitChartSaveDialog = this.dlg;
			if (yunitChartSaveDialog == null)
			{
				return;
			}
			YFabricateTemplate currentTemplate = yunitChartSaveDialog.CurrentTemplate;
			if (currentTemplate == null)
			{
				GC.KeepAlive(this);
				return;
			}
			if (this.InputData(currentTemplate.FullPath))
			{
				this.dlg.SetDataGridData(this.inputData);
				this.dlg.UnitChartRowCount = this.unitChartRowCount;
				this.dlg.UnitChartRowHeight = this.unitChartRowHeight;
			}
		}

		/// <summary>
		/// Opens the file read-only with shared read access. It returns null when the file is
		/// missing, CompositeLoad fails or an exception occurs. The message is shown only in debug
		/// mode, and the stream is closed in every case.
		/// </summary>
		private Database LoadDatabase(string fileName)
		{
			FileStream fileStream = null;
			Database database = null;
			try
			{
				if (File.Exists(fileName))
				{
					fileStream = new FileInfo(fileName).Open(FileMode.Open, FileAccess.Read, FileShare.Read);
					if (null != fileStream)
					{
						database = new Database(null);
						if (!database.CompositeLoad(fileStream, "合成図面の読み込み"))
						{
							database = null;
						}
					}
				}
				GC.KeepAlive(this);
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
				if (fileStream != null)
				{
					fileStream.Close();
				}
			}
			return database;
		}

		/// <summary>
		/// Writes the dialog's row count and row height back into the current template file. Unlike
		/// InputData, it does not close the loaded database afterwards.
		/// </summary>
		private void SaveTemplate(object sender, EventArgs e)
		{
			YUnitChartSaveDialog yunitChartSaveDialog = this.dlg;
			if (yunitChartSaveDialog == null)
			{
				return;
			}
			YFabricateTemplate currentTemplate = yunitChartSaveDialog.CurrentTemplate;
			if (currentTemplate == null)
			{
				GC.KeepAlive(this);
				return;
			}
			Database database = this.LoadDatabase(currentTemplate.FullPath);
			if (database == null)
			{
				GC.KeepAlive(this);
				return;
			}
			int unitChartRowCount = this.dlg.UnitChartRowCount;
			string name = "UnitChartBlockRowCount";
			database.Settings.set_Int32(name, unitChartRowCount);
			double unitChartRowHeight = this.dlg.UnitChartRowHeight;
			string name2 = "UnitChartRowHeight";
			database.Settings.set_Double(name2, unitChartRowHeight);
			try
			{
				// FileMode.Truncate empties the file first. The stream is closed only when Save
				// does not throw.
				FileStream fileStream = new FileStream(currentTemplate.FullPath, FileMode.Truncate);
				database.Save(fileStream, currentTemplate.FullPath, null);
				fileStream.Close();
			}
			catch (Exception ex)
			{
				Application.Message.Error("基となるテンプレートをコピーすることができませんでした。" + "(" + ex.Message + ") " + currentTemplate.FullPath);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Scans the open documents for ones with a Layout named Template. For each such document
		/// it records the "***" field keys, the property keys and the viewport names other than
		/// Template. Documents without that layout appear in none of the three tables.
		/// </summary>
		private Dictionary<string, List<string>> GetUnitDatabases(ref Dictionary<string, Dictionary<string, string>> systematicNames, ref Dictionary<string, List<string>> propertyDicForFile)
		{
			string[] array = null;
			Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();
			List<string> documentFileNames = Application.MainForm.GetDocumentFileNames();
			// With no open documents the two ref outputs are left unchanged, which in OnStart
			// means null.
			if (documentFileNames.Count == 0)
			{
				GC.KeepAlive(this);
				return dictionary;
			}
			systematicNames = new Dictionary<string, Dictionary<string, string>>();
			propertyDicForFile = new Dictionary<string, List<string>>();
			foreach (string text in documentFileNames)
			{
				Database database = Application.MainForm.GetDatabase(text) as Database;
				if (database != null)
				{
					Layout layout = null;
					DbEntities database2 = database.FindEntities(typeof(Layout));
					if (database2 != null && database2.Count != 0)
					{
						foreach (DbEntity entity in database2.Values)
						{
							Layout layout2 = (Layout)entity;
							if (layout2.Name == "Template")
							{
								layout = layout2;
								break;
							}
						}
					}
					if (layout != null)
					{
						List<string> list = new List<string>();
						dictionary[text] = list;
						DbEntities database3 = database.FindEntities(typeof(Text));
						int length = "***".Length;
						foreach (DbEntity entity2 in database3.Values)
						{
							Text templateText = (Text)entity2;
							if (templateText.StringFormat.StartsWith("***") && templateText.StringFormat.StartsWith("***"))
							{
								string fieldKey = templateText.StringFormat.Substring(length);
								if (!string.IsNullOrEmpty(fieldKey))
								{
									list.Add(fieldKey);
								}
							}
						}
						List<string> propertyKeys = new List<string>();
						Regex regex = new Regex(PropertyKeyPattern);
						foreach (DbEntity entity3 in database3.Values)
						{
							Text propertyText = (Text)entity3;
							array = null;
							if (this.TryGetPropertyNameFormat(regex, propertyText.StringFormat, ref array))
							{
								string firstName = array[1];
								string secondName = array[2];
								string closeBracket = "]";
								string openBracket = "[";
								// The property key is rebuilt from the two captured names. Groups
								// "A" and "B" give "**[A][B]", the form OnStart later matches
								// against entities.
								string propertyKey = "**[" + firstName + closeBracket + openBracket + secondName + closeBracket;
								propertyKeys.Add(propertyKey);
							}
						}
						if (propertyKeys.Count > 0 && !propertyDicForFile.ContainsKey(text))
						{
							propertyDicForFile.Add(text, propertyKeys);
						}
						Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
						DbEntities database4 = database.FindEntities(typeof(Viewport));
						if (database4 != null && database4.Count != 0)
						{
							foreach (DbEntity entity4 in database4.Values)
							{
								Viewport viewport = (Viewport)entity4;
								// Viewport names map to themselves and are kept once each, so two
								// viewports with the same name give one entry.
								if (!string.IsNullOrEmpty(viewport.Name))
								{
									string value = "Template";
									if (viewport.Name != value && !dictionary2.ContainsKey(viewport.Name))
									{
										dictionary2[viewport.Name] = viewport.Name;
									}
								}
							}
						}
						systematicNames[text] = dictionary2;
					}
				}
			}
			GC.KeepAlive(this);
			return dictionary;
		}


		/// <summary>
		/// For each of the three name parameters that the entity has, it writes the marker value
		/// and then writes back the value just read. It also stores the parts item name in the
		/// fabricate settings, creating those settings when absent.
		/// </summary>
		private void SetExchangeName(DbEntities entities)
		{
			if (entities != null)
			{
				string defaultValue = null;
				string text = "[RemoveValue]";
				foreach (DbEntity dbEntity in entities.Values)
				{
					FacilityEntity facilityEntity = dbEntity as FacilityEntity;
					if (facilityEntity != null)
					{
						if (facilityEntity.GetParameter("名称", ref defaultValue))
						{
							facilityEntity.SetParameter("名称", text);
							facilityEntity.SetParameter("名称", defaultValue);
						}
						if (facilityEntity.GetParameter("通称", ref defaultValue))
						{
							facilityEntity.SetParameter("通称", text);
							facilityEntity.SetParameter("通称", defaultValue);
						}
						if (facilityEntity.GetParameter("略号", ref defaultValue))
						{
							facilityEntity.SetParameter("略号", text);
							facilityEntity.SetParameter("略号", defaultValue);
						}
						if (facilityEntity.FablicateSettings == null)
						{
							facilityEntity.CreateTopFabricateData();
						}
						if (facilityEntity.FablicateSettings != null)
						{
							string name = "UnitPartsItemName";
							facilityEntity.FablicateSettings.set_String(name, facilityEntity.PartsItemName);
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Turns off automatic insulation on every entity that supports it. When the dialog's
		/// option is off, it also hides the basic insulation and clears the insulation flag.
		/// </summary>
		private void SetParameterThermalInsulation(DbEntities entities)
		{
			if (entities != null)
			{
				foreach (DbEntity dbEntity in entities.Values)
				{
					FacilityEntity facilityEntity = dbEntity as FacilityEntity;
					if (facilityEntity != null && facilityEntity.EnablePropertyInsulation)
					{
						facilityEntity.IsAutoInsulation = false;
						if (this.dlg.ThermalInsulation)
						{
							facilityEntity.InsulationBasicNotDisp = false;
						}
						else
						{
							facilityEntity.InsulationBasicNotDisp = true;
							facilityEntity.IsInsulation = false;
						}
					}
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// When the second chained item uses either of the two named weld connect types, or the
		/// part is on a wedge-socket sheet, the displayed weld method is copied into the weld
		/// database value before the entity is exported.
		/// </summary>
		private void SetWeldDBForWedgeSocket(DbEntity dbEntity)
		{
			FacilityEntity facilityEntity = dbEntity as FacilityEntity;
			if (facilityEntity != null && facilityEntity.get_ChainedItem(1) != null)
			{
				string r = "サドル溶接";
				if (facilityEntity.get_ChainedItem(1).ConnectTypeName == "ボス溶接"
					|| facilityEntity.get_ChainedItem(1).ConnectTypeName == r
					|| facilityEntity.PartsID.IsWedgeSocketSheet())
				{
					string methodWeld = facilityEntity.ShowMethodWeld;
					facilityEntity.SetMethodWeldDB(methodWeld);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the CSV from a template whose first row is the header. When adding to another
		/// document, that document's existing data rows come next, followed by one row per numbered
		/// pipe of each output route. It returns false when the target is not a CSV name, when the
		/// template fails to load, or on any exception.
		/// </summary>
		private bool ExportCSV(List<YSystematic> ySystematicList, string tempFileName, string exportFilePath, Encoding encoding, bool isAddOtherDB, string filenameXML, EntityTreeNodes entityTreeNodes)
		{
			bool templateExists = !string.IsNullOrEmpty(tempFileName) && File.Exists(tempFileName);
			if (ySystematicList == null && !templateExists && string.IsNullOrEmpty(exportFilePath))
			{
				GC.KeepAlive(this);
				return false;
			}
			try
			{
				CSVDocument csvdocument = new CSVDocument();
				if (CSVDocument.IsCSVFileName(exportFilePath))
				{
					if (csvdocument.Load(tempFileName, false))
					{
						CSVDocument csvdocument2 = new CSVDocument();
						List<string> list = csvdocument[0];
						csvdocument2.AddLine(list);

						List<string> propertyKeys = null;
						if (!string.IsNullOrEmpty(filenameXML))
						{
							propertyKeys = this.GetExportPropertyKeys(filenameXML);
						}
						bool hasPropertyKeys = propertyKeys != null && propertyKeys.Count != 0;
						if (isAddOtherDB)
						{
							CSVDocument csvdocument3 = new CSVDocument();
							if (csvdocument3.Load(exportFilePath, false))
							{
								// Starts at index 1, so the other file's header row is not copied
								// again.
								for (int i = 1; i < csvdocument3.LineCount; i++)
								{
									List<string> otherRow = csvdocument3[i];
									csvdocument2.AddLine(otherRow);
								}
							}
						}
						foreach (YSystematic ysystematic in ySystematicList)
						{
							if (ysystematic.Output)
							{
								for (int j = 0; j < ysystematic.Pipes.Count; j++)
								{
									// Pipes with a negative Number or with no pipe entity get no
									// row.
									if (ysystematic.Pipes[j].Number >= 0 && ysystematic.Pipes[j].Data.Pipe.ID != 0U)
									{
										List<string> pipeRow = this.ExportCSVCommon(list, ysystematic.Name, (YSystematicPipe)ysystematic.Pipes[j]);
										if (hasPropertyKeys)
										{
											pipeRow.AddRange(this.AddPropertyLineCSV(propertyKeys, entityTreeNodes, ((YSystematicPipe)ysystematic.Pipes[j]).Data.Pipe));
										}
										csvdocument2.AddLine(pipeRow);
									}
								}
							}
						}
						// Property column names are appended to the header list after the data
						// rows have been built.
						if (hasPropertyKeys)
						{
							list.AddRange(this.AddHeaderPropertyLineCSV(propertyKeys));
						}
						csvdocument2.Save(exportFilePath, encoding);
						return true;
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			return false;
		}

		/// <summary>
		/// Reads back the XML written by OutPutXML. It collects the distinct Name attributes of the
		/// non-empty Property elements under the OriginEntity elements that carry an ID, in
		/// first-seen order. It returns null when the file cannot be loaded or its root has no
		/// children.
		/// </summary>
		private List<string> GetExportPropertyKeys(string xmlTempFileName)
		{
			XmlDocument xmlDocument = this.LoadXML(xmlTempFileName);
			if (xmlDocument == null)
			{
				return null;
			}
			XmlElement documentElement = xmlDocument.DocumentElement;
			if (documentElement != null && documentElement.ChildNodes != null && documentElement.ChildNodes.Count != 0)
			{
				List<string> list = new List<string>();
				foreach (XmlNode node in documentElement.ChildNodes)
				{
					XmlElement xmlElement = node as XmlElement;
					if (xmlElement == null || xmlElement.ChildNodes == null || xmlElement.ChildNodes.Count == 0)
					{
						continue;
					}
					string name = "OriginEntity";
					if (xmlElement.Name != name || string.IsNullOrEmpty(xmlElement.GetAttribute("ID")))
					{
						continue;
					}
					foreach (XmlNode xmlNode in xmlElement.ChildNodes)
					{
						XmlElement xmlElement2 = xmlNode as XmlElement;
						if (xmlElement2 == null)
						{
							continue;
						}
						string name2 = "Property";
						if (xmlElement2.Name != name2)
						{
							continue;
						}
						string attribute = xmlElement2.GetAttribute("Name");
						if (string.IsNullOrEmpty(attribute) || string.IsNullOrEmpty(xmlElement2.InnerText))
						{
							continue;
						}
						if (!list.Contains(attribute))
						{
							list.Add(attribute);
						}
					}
				}
				GC.KeepAlive(this);
				return list;
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Writes one OriginEntity element per entity that has at least one property value, holding
		/// a Property element per name and value, for example ID 42 with Name "**[A][B]". It
		/// returns the temporary file path, or an empty string when the document cannot be created
		/// or saved.
		/// </summary>
		private string OutPutXML(DbEntities entities, List<string> templatePropertyList, EntityTreeNodes entityTreeNodes)
		{
			XmlDocument xmlDocument = Xml.CreateXmlDocument();
			if (xmlDocument == null)
			{
				GC.KeepAlive(this);
				return string.Empty;
			}
			XmlElement documentElement = xmlDocument.DocumentElement;
			if (documentElement == null)
			{
				GC.KeepAlive(this);
				return string.Empty;
			}
			foreach (DbEntity dbEntity in entities)
			{
				FacilityEntity facilityEntity = (FacilityEntity)dbEntity;
				Dictionary<string, string> propertyValues = this.GetPropertyValues(facilityEntity, templatePropertyList, entityTreeNodes);
				if (propertyValues.Count != 0)
				{
					string name = "OriginEntity";
					XmlElement xmlElement = xmlDocument.CreateElement(name, documentElement.NamespaceURI);
					string name2 = "ID";
					xmlElement.SetAttribute(name2, facilityEntity.ID.ToString());
					documentElement.AppendChild(xmlElement);
					foreach (string text in propertyValues.Keys)
					{
						string name3 = "Property";
						XmlElement xmlElement3 = xmlDocument.CreateElement(name3, documentElement.NamespaceURI);
						xmlElement3.SetAttribute("Name", text);
						xmlElement3.InnerText = propertyValues[text];
						xmlElement.AppendChild(xmlElement3);
					}
				}
			}
			// A new temporary name is created on each call. An empty return makes ExportCSV skip
			// the property columns.
			string xmlFileName = Application.Temporary.CreateFileName(".xml");
			try
			{
				xmlDocument.Save(xmlFileName);
			}
			catch (Exception)
			{
				GC.KeepAlive(this);
				return string.Empty;
			}
			return xmlFileName;
		}


		/// <summary>
		/// Field key to value. It is filled from the template and the saved settings, edited
		/// through the dialog grid, and written both to the application settings and to the
		/// exported drawing's settings.
		/// </summary>
		private Dictionary<string, string> inputData;
		/// <summary>
		/// The row count and row height read from the current template and shown in the dialog.
		/// SaveTemplate writes the dialog's values back.
		/// </summary>
		private int unitChartRowCount;
		private double unitChartRowHeight;
		/// <summary>
		/// The dialog of the current run. The event handlers return early while it is still null.
		/// </summary>
		private YUnitChartSaveDialog dlg;
		/// <summary>
		/// Normal-numbered routes followed by group-numbered ones, after sorting. Each entry's
		/// Output flag decides whether it is exported.
		/// </summary>
		private List<YSystematic> ySystematicList;
	}
}
