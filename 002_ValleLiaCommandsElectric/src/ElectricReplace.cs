/*
 * Turns the model entities of a drawing into wire and symbol groupings, driven by a sequence of
 * dialogs. OnInitialize keeps the command's selection and an optional layer file name. OnStart
 * checks that article marks exist, shows an information dialog and calls StartExchange.
 * StartExchange records the purpose and subset IDs for machines and wires, then opens the layer
 * dialog and the main dialog. AssortGroupingEntities groups entities by group ID and analyses each
 * group into a symbol, a wire or a text-only grouping. Each text-only grouping is then attached to
 * any symbol or wire near it on the same layer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ArticleMarkSetting = ValleLia.Tools.ArticleMarkSetting;
using Text = ValleLia.Entities.General.Text;

namespace ValleLia.Commands.Electric
{
	public partial class ElectricReplace : ElectricCommand
	{
		/// <summary>
		/// Both layer collections start empty, and AssortGroupingEntities_AnalizeGroupings rejects
		/// every group whose layer is in neither one, so they must be filled before grouping runs.
		/// </summary>
		public ElectricReplace()
		{
			this.symbolLayers = new UInt32Collection();
			this.wireLayers = new UInt32Collection();
		}

		/// <summary>
		/// Looks up each ID in turn and silently skips IDs that resolve to no entity, so the result
		/// can be shorter than the input; order is kept and a repeated ID gives a repeated entity.
		/// </summary>
		public DbEntities GetEntitiesOfIDs(UInt32Collection entityIDs)
		{
			DbEntities dbEntities = new DbEntities();
			foreach (uint entityID in entityIDs)
			{
				DbEntity dbEntity = this.FindEntity(entityID);
				if (dbEntity != null)
				{
					dbEntities.Add(dbEntity);
				}
			}
			// Keeps the command object reachable up to this point; it has no effect on the
			// returned value.
			GC.KeepAlive(this);
			return dbEntities;
		}

		public void CancelUpdateSymbolEntities()
		{
			// Forwards to the inherited CancelUpdateEntities.
			this.CancelUpdateEntities();
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// The incoming selection object is kept but emptied, so anything it holds when
			// grouping runs was selected after this point; while it stays empty, grouping scans
			// the whole drawing instead.
			this.cmdSelectEntity = selectEntity;
			if (selectEntity.Count != 0)
			{
				this.cmdSelectEntity.Clear();
			}
			// A second selection is used for picking text; with group selection off, a pick yields
			// the single text entity rather than its whole group.
			SelectEntity selectEntity2 = new SelectEntity();
			this.spuitSelectEntity = selectEntity2;
			selectEntity2.EnabledSelectGroup = false;
			// args[1] is optional; without it layerFileFullName stays null and grouping accepts
			// any layer that has a file name.
			if (args.Length >= 2)
			{
				this.layerFileFullName = args[1];
			}
			return true;
		}

		public override void OnStart()
		{
			// With no article mark defined the command ends at once, before any parameter is read
			// or any dialog is shown.
			if (base.ArticleMarkSetting.Infos.Count == 0)
			{
				Application.MessageBox.ShowError("It isn't possible because a mark for the number of wire isn't established [change to an electric drawing.]\nPlease establish a mark for the number of wire.", "Convert to electric drawing");
				this.CommandEnd();
				return;
			}
			string key = "Cmd.Electric.ElectricReplace.IsModelMode";
			// The value is written back under the same key in OnEnd, so the mode carries over
			// between runs; the default is true.
			this.isModelMode = Application.Parameters.GetBoolean(key, true);
			this.articleMarkExchange = new Dictionary<uint, ArticleMarkInfo>();
			// When suppressed, ShowInfomation returns None rather than Cancel, so the command goes
			// on to StartExchange.
			if (this.ShowInfomation() == DialogResult.Cancel)
			{
				this.CommandEnd();
				return;
			}
			this.StartExchange();
		}

		public override void OnEnd()
		{
			string key = "Cmd.Electric.ElectricReplace.IsModelMode";
			// Persists isModelMode, closes the progress dialog only if one was created, and
			// re-enables the main form whether or not it was disabled.
			Application.Parameters.set_Boolean(key, this.isModelMode);
			ElectricReplaceProgressDialog electricReplaceProgressDialog = this.progressDialog;
			if (electricReplaceProgressDialog != null)
			{
				electricReplaceProgressDialog.Close();
			}
			MainForm mainForm = Application.MainForm;
			mainForm.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnEnter()
		{
			// A null template list means the exchange has not reached the main dialog, so Enter
			// restarts it from the purpose search; otherwise it just reopens the dialog.
			if (this.spuitTemplateInfos == null)
			{
				this.StartExchange();
				return;
			}
			this.ShowDialog();
		}

		public override void OnBack()
		{
			// Drops any text picks still pending before returning to the dialog.
			this.spuitSelectEntity.Clear();
			this.ShowDialog();
		}

		public override void OnBackStatus(CommandStatus status)
		{
			// Going back is always allowed.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public void StartExchange()
		{
			// The purpose ID is overwritten for as long as no non-zero subset has been found. For
			// example, with machine purposes A (subset 0), B (subset 7) and C (subset 3), A is
			// recorded first, then B replaces it with subset 7, and C is skipped. If every subset
			// is 0, the last machine purpose wins. The same rule applies to wires. The fields
			// persist, so a rerun from OnEnter changes nothing once both IDs are non-zero.
			foreach (DbEntity purpose in base.FindEntities(typeof(Purpose)))
			{
				Purpose purpose2 = purpose as Purpose;
				if (purpose2 != null)
				{
					if (purpose2.IsElMachine())
					{
						if (this.symbolPurposeID == 0U || this.symbolSubsetID == 0U)
						{
							this.symbolPurposeID = purpose2.ID;
							if (purpose2.SubSetID != 0U)
							{
								this.symbolSubsetID = purpose2.SubSetID;
							}
						}
					}
					else if (purpose2.IsElWire() && (this.wirePurposeID == 0U || this.wireSubsetID == 0U))
					{
						this.wirePurposeID = purpose2.ID;
						if (purpose2.SubSetID != 0U)
						{
							this.wireSubsetID = purpose2.SubSetID;
						}
					}
				}
			}
			// The current viewport is captured before the layer dialog opens; leaving that dialog
			// with anything but OK ends the command.
			this.viewport = base.CurrentViewport;
			if (this.ShowLayerDialog() == DialogResult.OK)
			{
				this.ShowDialog();
				return;
			}
			this.CommandEnd();
		}

		public DialogResult ShowInfomation()
		{
			string key = "ElectricReplace.InfomationDisp";
			// Once the user has chosen to ignore the dialog, it is never shown again and None is
			// returned.
			if (Application.Parameters.GetBoolean(key, false))
			{
				GC.KeepAlive(this);
				return DialogResult.None;
			}
			InfomationDialog infomationDialog = new InfomationDialog();
			infomationDialog.ToOkCancel();
			infomationDialog.HideSubMessage();
			infomationDialog.Text = "Conversion setting";
			string key2 = "Cmd.Electric.ElectricReplace";
			infomationDialog.SetImage(Application.LargeImages[key2]);
			string text = "1)  Choose layer for conversion target.\n";
			string lineBreak = "\n";
			string secondStep = "2) Set name, height in symbol drawn in drawing.\n";
			string thirdStep = "3)  Assign number of articles symbol to wire drawn in drawing.  \n\n";
			infomationDialog.Message = "Add attribute to electrical wire diagram which is read via DWG, DXF, JWW file, \nand convert into electrical wire element, a symbol of single line element.\n" + "After performing below setting, conversion begins\n" + lineBreak + text + lineBreak + secondStep + lineBreak + thirdStep;
			DialogResult dialogResult = Application.ModalDialog.Show(infomationDialog);
			// The ignore choice is stored whatever button closed the dialog, Cancel included.
			if (infomationDialog.Ignore)
			{
				string key3 = "ElectricReplace.InfomationDisp";
				Application.Parameters.set_Boolean(key3, true);
			}
			GC.KeepAlive(this);
			return dialogResult;
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Only Text entities can be picked, because picked text is read as a template name or
			// height.
			bool result = typeof(Text).IsInstanceOfType(entity);
			GC.KeepAlive(this);
			return result;
		}

		public override void OnSelectChangedEntity()
		{
			// Acts only while template infos exist. Every selected text is written into every
			// template, so with several picks the last one wins. In Height mode a pick of "3.5"
			// sets each template's Setting.Height to 3.5; other pick types leave the templates
			// unchanged. The picks are then cleared and the dialog reopened.
			if (this.spuitTemplateInfos != null)
			{
				for (int i = 0; i < this.spuitSelectEntity.Count; i++)
				{
					Text text = this.spuitSelectEntity[i].Entity as Text;
					if (text != null)
					{
						foreach (ElectricReplace.ElectricSymbolTemplateInfo electricSymbolTemplateInfo in this.spuitTemplateInfos)
						{
							ElectricReplace.SpuitTypes spuitTypes = this.spuitType;
							if (spuitTypes != ElectricReplace.SpuitTypes.Name)
							{
								if (spuitTypes == ElectricReplace.SpuitTypes.Height)
								{
									electricSymbolTemplateInfo.Setting.Height = StringConvert.ToDouble(text.String);
								}
							}
							else
							{
								electricSymbolTemplateInfo.Setting.Name = text.String;
							}
						}
					}
				}
				this.spuitSelectEntity.Clear();
				this.ShowDialog();
			}
		}

		/// <summary>
		/// The analysis step appends finished groupings to the entitiesOfWireList and
		/// entitiesOfSymbolList fields, while the attaching passes below walk the lists passed in,
		/// so they cover the new groupings only when those fields are passed.
		/// </summary>
		private void AssortGroupingEntities(List<ElectricReplace.GroupingEntitiesForWire> entitiesOfWireList, List<ElectricReplace.GroupingEntitiesForSymbol> entitiesOfSymbolList)
		{
			Dictionary<ulong, DbEntities> dictionary = new Dictionary<ulong, DbEntities>();
			// Ungrouped entities (group 0) get IDs from 2^32 upward, so each becomes a one-entity
			// group. For example, the first two ungrouped entities get 4294967296 and 4294967297.
			ulong nextSingleGroupID = 4294967296UL;
			// A non-empty selection limits grouping to its model entities. Otherwise, every model
			// entity on a layer with a file name is taken, and when a layer file name was given,
			// the layer's file name must match it exactly.
			if (this.cmdSelectEntity.Count > 0)
			{
				for (int i = 0; i < this.cmdSelectEntity.Count; i++)
				{
					CommonEntity commonEntity = this.cmdSelectEntity[i].Entity as CommonEntity;
					if (commonEntity != null && commonEntity.IsModel)
					{
						ulong groupID = commonEntity.GroupID;
						if (groupID == 0UL)
						{
							groupID = nextSingleGroupID;
							nextSingleGroupID += 1UL;
						}
						if (!dictionary.ContainsKey(groupID))
						{
							dictionary[groupID] = new DbEntities();
						}
						dictionary[groupID].Add(commonEntity);
					}
				}
			}
			else
			{
				foreach (DbEntity dbEntity in this.FindEntities())
				{
					CommonEntity commonEntity2 = dbEntity as CommonEntity;
					if (commonEntity2 != null && commonEntity2.LayerID != 0U && commonEntity2.IsModel)
					{
						ValleLia.Drawing.Layer layer = this.Layers.FindLayer(commonEntity2.LayerID);
						if (layer != null && !string.IsNullOrEmpty(layer.Filename) && (string.IsNullOrEmpty(this.layerFileFullName) || layer.Filename == this.layerFileFullName))
						{
							ulong groupID2 = commonEntity2.GroupID;
							if (groupID2 == 0UL)
							{
								groupID2 = nextSingleGroupID;
								nextSingleGroupID += 1UL;
							}
							if (!dictionary.ContainsKey(groupID2))
							{
								dictionary[groupID2] = new DbEntities();
							}
							dictionary[groupID2].Add(commonEntity2);
						}
					}
				}
			}
			// When isWireGrouping is set, the groups are handed to SummarizeGroup before any of
			// them is analysed.
			if (this.isWireGrouping)
			{
				this.SummarizeGroup(dictionary);
			}
			Application.ProgressBar.Start(false, "Search of symbol and wire", 0, dictionary.Count, 1, 1000);
			// Collects text-only symbol groupings; wireReplacementTextGroups collects text-only
			// wire groupings. They are passed in the order the analysis method expects (wire list
			// first).
			List<ElectricReplace.GroupingEntities> list = new List<ElectricReplace.GroupingEntities>();
			List<ElectricReplace.GroupingEntities> wireReplacementTextGroups = new List<ElectricReplace.GroupingEntities>();
			foreach (DbEntities entities in dictionary.Values)
			{
				Application.ProgressBar.PerformStep();
				this.AssortGroupingEntities_AnalizeGroupings(entities, wireReplacementTextGroups, list);
			}
			Application.ProgressBar.End();
			// The second progress run steps once per symbol and once per wire.
			int progressTotal = entitiesOfWireList.Count + entitiesOfSymbolList.Count;
			Application.ProgressBar.Start(false, "Search of additional character", 0, progressTotal, 1, 1000);
			using (List<ElectricReplace.GroupingEntitiesForSymbol>.Enumerator enumerator3 = entitiesOfSymbolList.GetEnumerator())
			{
				while (enumerator3.MoveNext())
				{
					ElectricReplace.GroupingEntitiesForSymbol source = enumerator3.Current;
					// The search area is a 600 by 600 square centred on the symbol's base point,
					// aligned to the X and Z axes.
					ValleLia.Math.Rectangle rectangle = new ValleLia.Math.Rectangle
					{
						Center = source.BasePoint,
						Vector = ValleLia.Math.Point.XVector,
						Normal = ValleLia.Math.Point.ZVector,
						Width = 600.0,
						Height = 600.0
					};
					using (List<ElectricReplace.GroupingEntities>.Enumerator enumerator4 = list.GetEnumerator())
					{
						while (enumerator4.MoveNext())
						{
							// Only GroupingEntitiesForSymbol objects are ever added to this list,
							// so the cast holds. A text grouping must be on the same layer, and it
							// is attached once (the break) as soon as SpatialXY reports
							// OutInterior or OutExterior for any edge point of its box. One text
							// grouping can be attached to several symbols.
							ElectricReplace.GroupingEntitiesForSymbol groupingEntitiesForSymbol = (ElectricReplace.GroupingEntitiesForSymbol)enumerator4.Current;
							if (source.LayerID == groupingEntitiesForSymbol.LayerID)
							{
								ValleLia.Math.Rectangle rectangle2 = groupingEntitiesForSymbol.BoundingBox.get_Plane(0);
								foreach (ValleLia.Math.Point point in rectangle2.Edges)
								{
									SpatialResult spatialResult = rectangle.SpatialXY(point);
									if ((spatialResult & SpatialResult.OutInterior) != 0 || (spatialResult & SpatialResult.OutExterior) != 0)
									{
										source.ReplacementTextGroupingEntitiesList.Add(groupingEntitiesForSymbol as ElectricReplace.GroupingEntities);
										break;
									}
								}
							}
						}
					}
					Application.ProgressBar.PerformStep();
				}
			}
			using (List<ElectricReplace.GroupingEntitiesForWire>.Enumerator enumerator5 = entitiesOfWireList.GetEnumerator())
			{
				while (enumerator5.MoveNext())
				{
					ElectricReplace.GroupingEntitiesForWire source2 = enumerator5.Current;
					Box boundingBoxOfSymbol = source2.BoundingBoxOfSymbol;
					// The wire search area is the wire's box grown by 600 in each direction, i.e.
					// 300 on every side. For example, a 2000 by 10 wire gives a 2600 by 610
					// rectangle.
					ValleLia.Math.Rectangle rectangle3 = new ValleLia.Math.Rectangle
					{
						Center = source2.BasePoint,
						Vector = ValleLia.Math.Point.XVector,
						Normal = ValleLia.Math.Point.ZVector,
						Width = boundingBoxOfSymbol.Width + 600.0,
						Height = boundingBoxOfSymbol.Height + 600.0
					};
					using (List<ElectricReplace.GroupingEntities>.Enumerator enumerator6 = wireReplacementTextGroups.GetEnumerator())
					{
						while (enumerator6.MoveNext())
						{
							ElectricReplace.GroupingEntitiesForWire groupingEntitiesForWire = (ElectricReplace.GroupingEntitiesForWire)enumerator6.Current;
							if (source2.LayerID == groupingEntitiesForWire.LayerID)
							{
								ValleLia.Math.Rectangle rectangle4 = groupingEntitiesForWire.BoundingBox.get_Plane(0);
								foreach (ValleLia.Math.Point point2 in rectangle4.Edges)
								{
									SpatialResult spatialResult2 = rectangle3.SpatialXY(point2);
									if ((spatialResult2 & SpatialResult.OutInterior) != 0 || (spatialResult2 & SpatialResult.OutExterior) != 0)
									{
										source2.ReplacementTextGroupingEntitiesList.Add(groupingEntitiesForWire);
										break;
									}
								}
							}
						}
					}
					Application.ProgressBar.PerformStep();
				}
			}
			Application.ProgressBar.End();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A symbol is drawn again from the plain drawing shapes and texts of its group (their
		/// primitives become the symbol's parts); anything else in the group is left out of it.
		/// </summary>
		private bool IsRegistSymbolOK(ValleLia.Entities.Entity entity)
		{
			return entity is ValleLia.Entities.General.Line || entity is ValleLia.Entities.General.Lines || entity is ValleLia.Entities.General.Polyline
				|| entity is ValleLia.Entities.General.Arc || entity is ValleLia.Entities.General.Circle || entity is ValleLia.Entities.General.Ellipse
				|| entity is ValleLia.Entities.General.Rectangle || entity is ValleLia.Entities.General.Bezier || entity is ValleLia.Entities.General.Hatch
				|| entity is ValleLia.Entities.General.Point || entity is Text;
		}

		/// <summary>
		/// A wire is traced along lines, polylines and arcs, and takes its texts; rectangles,
		/// circles and ellipses are let through so that the caller rejects their whole group.
		/// </summary>
		private bool IsRegistWireOK(ValleLia.Entities.Entity entity)
		{
			return entity is ValleLia.Entities.General.Line || entity is ValleLia.Entities.General.Lines || entity is ValleLia.Entities.General.Polyline
				|| entity is ValleLia.Entities.General.Arc || entity is ValleLia.Entities.General.Circle || entity is ValleLia.Entities.General.Ellipse
				|| entity is ValleLia.Entities.General.Rectangle || entity is Text;
		}

		private bool AssortGroupingEntities_AnalizeGroupings(DbEntities entities, List<ElectricReplace.GroupingEntities> entitiesOfWireReplacementTextList, List<ElectricReplace.GroupingEntities> entitiesOfSymbolReplacementTextList)
		{
			// True when every Entity in the group is a polyline, and also when the group holds no
			// Entity at all; it only matters for groups on wire layers.
			bool allPolylines = true;
			foreach (DbEntity dbEntity in entities)
			{
				ValleLia.Entities.Entity entityOfGroup = dbEntity as ValleLia.Entities.Entity;
				if (entityOfGroup == null)
				{
					continue;
				}
				if (!typeof(ValleLia.Entities.General.Polyline).IsInstanceOfType(entityOfGroup))
				{
					allPolylines = false;
					break;
				}
			}
			uint groupLayerID = 0U;
			bool isRejected = false;
			// The first non-zero layer ID becomes the group layer, with leading zero IDs passed
			// over; any later entity on another ID, zero included, rejects the whole group.
			foreach (CommonEntity commonEntity in entities)
			{
				if (groupLayerID == 0U)
				{
					groupLayerID = commonEntity.LayerID;
				}
				else if (groupLayerID != commonEntity.LayerID)
				{
					isRejected = true;
					break;
				}
			}
			if (isRejected)
			{
				GC.KeepAlive(this);
				return false;
			}
			ValleLia.Drawing.Layer layer = base.Layers.FindLayer(groupLayerID);
			if (layer == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			bool isSymbol = true;
			// Wire layers are checked first, so a layer in both collections counts as a wire
			// layer. On a wire layer, a group made only of polylines is treated as a symbol.
			if (this.wireLayers.Contains(layer.ID))
			{
				isSymbol = allPolylines;
			}
			else
			{
				if (!this.symbolLayers.Contains(layer.ID))
				{
					GC.KeepAlive(this);
					return false;
				}
				isSymbol = true;
			}
			DbEntities dbEntities = new DbEntities();
			Box box = default(Box);
			DbEntities dbEntities2 = new DbEntities();
			Box box2 = default(Box);
			// Each pen attribute comes from the first accepted entity with a non-zero value,
			// falling back to the layer's value; once non-zero it is fixed. If both are 0, the
			// next entity gets a try.
			short penColor = 0;
			short penWidth = 0;
			short penPattern = 0;
			// Stays true while every accepted entity is a Text, and their strings are joined with
			// newlines: texts "A" then "B" give "A\nB". The first non-text clears the string and
			// stops collecting.
			bool textOnly = true;
			string text = "";
			foreach (ValleLia.Databases.DbEntity dbEntity2 in entities)
			{
				ValleLia.Entities.Entity entity = dbEntity2 as ValleLia.Entities.Entity;
				if (entity != null)
				{
					if (isSymbol)
					{
						if (!this.IsRegistSymbolOK(entity))
						{
							continue;
						}
					}
					else
					{
						if (!this.IsRegistWireOK(entity))
						{
							continue;
						}
						// A rectangle, circle or ellipse rejects the whole wire group, after the
						// earlier filter let it through.
						if (typeof(ValleLia.Entities.General.Rectangle).IsInstanceOfType(entity) || typeof(ValleLia.Entities.General.Circle).IsInstanceOfType(entity) || typeof(ValleLia.Entities.General.Ellipse).IsInstanceOfType(entity))
						{
							isRejected = true;
							break;
						}
					}
					if (penColor == 0)
					{
						penColor = entity.PenColor;
						if (penColor == 0)
						{
							penColor = layer.PenColor;
						}
					}
					if (penWidth == 0)
					{
						penWidth = entity.PenWidth;
						if (penWidth == 0)
						{
							penWidth = layer.PenWidth;
						}
					}
					if (penPattern == 0)
					{
						penPattern = entity.PenPattern;
						if (penPattern == 0)
						{
							penPattern = layer.PenPattern;
						}
					}
					if (textOnly)
					{
						if (typeof(Text).IsInstanceOfType(entity))
						{
							if (!string.IsNullOrEmpty(text))
							{
								text += "\n";
							}
							text += ((Text)entity).StringFormat;
						}
						else
						{
							textOnly = false;
							text = "";
						}
					}
					// Shapes go to dbEntities2 with box2, and texts go to dbEntities with box.
					// Each box starts from the axis-aligned rebuild and is then widened by the
					// edge points of each further entity's own box.
					if (!typeof(Text).IsInstanceOfType(entity))
					{
						if (box2.IsEmpty())
						{
							box2 = this.GetBoundingBox(entity);
						}
						else
						{
							foreach (ValleLia.Math.Point point in entity.GetBoundingBox().GetEdges())
							{
								box2.ExpandArea(point);
							}
						}
						dbEntities2.Add(entity);
					}
					else
					{
						if (box.IsEmpty())
						{
							box = this.GetBoundingBox(entity);
						}
						else
						{
							foreach (ValleLia.Math.Point point in entity.GetBoundingBox().GetEdges())
							{
								box.ExpandArea(point);
							}
						}
						dbEntities.Add(entity);
					}
				}
			}
			if (isRejected)
			{
				GC.KeepAlive(this);
				return false;
			}
			string name = layer.Name;
			// A File-category layer ID is obtained using the source layer's name and group name
			// and the chosen pen. When no layer entity is found for it, the group is dropped.
			uint layerID = base.GetLayerID(ValleLia.Drawing.Layer.LayerCategory.File, name, layer.GroupName, penColor, penWidth, 1, penWidth, 1, "");
			ValleLia.Entities.Drawing.Layer layer2 = this.FindEntity(layerID) as ValleLia.Entities.Drawing.Layer;
			if (layer2 == null)
			{
				return false;
			}
			// The pen is copied onto the target layer only when the group has shapes; a text-only
			// group leaves it as it is.
			if (!textOnly)
			{
				layer2.PenColor = penColor;
				layer2.PenWidth = penWidth;
				layer2.SinglePenWidth = penWidth;
			}
			ElectricReplace.GroupingEntities groupingEntities;
			if (isSymbol)
			{
				ElectricReplace.GroupingEntitiesForSymbol groupingEntitiesForSymbol = new ElectricReplace.GroupingEntitiesForSymbol();
				groupingEntitiesForSymbol.SymbolReplacementText = text;
				// The purpose and subset found in StartExchange tag the target layer as a symbol
				// or wire layer.
				layer2.PurposeID = this.symbolPurposeID;
				layer2.PartsSubSetID = this.symbolSubsetID;
				groupingEntities = groupingEntitiesForSymbol;
			}
			else
			{
				groupingEntities = new ElectricReplace.GroupingEntitiesForWire();
				layer2.PurposeID = this.wirePurposeID;
				layer2.PartsSubSetID = this.wireSubsetID;
			}
			groupingEntities.EntityIDs = new UInt32Collection();
			groupingEntities.LayerID = layerID;
			// For a text-only group the texts themselves become the primitives. Emptying
			// dbEntities keeps the per-text loop below from also turning them into separate
			// groupings.
			if (textOnly)
			{
				groupingEntities.BoundingBox = box;
				groupingEntities.BoundingBoxOfSymbol = box;
				groupingEntities.BasePoint = box.Center;
				dbEntities2.Add(dbEntities);
				dbEntities.Clear();
			}
			else
			{
				groupingEntities.BoundingBox = box2;
				groupingEntities.BoundingBoxOfSymbol = box2;
				groupingEntities.BasePoint = box2.Center;
			}
			// The grouping's own matrix and pen are reset, so its appearance comes from its
			// primitives and layer.
			groupingEntities.Matrix = Matrix.Identity;
			groupingEntities.PenColor = 0;
			groupingEntities.PenWidth = 0;
			groupingEntities.PenPattern = 0;
			groupingEntities.PrimitiveList = new PrimitiveList();
			this.SetPrimitiveListAndEntityIDs(groupingEntities, dbEntities2, isSymbol);
			if (isSymbol)
			{
				ElectricReplace.GroupingEntitiesForSymbol groupingEntitiesForSymbol2 = (ElectricReplace.GroupingEntitiesForSymbol)groupingEntities;
				// When no base angle is found, a single 0 is used, so MachingAngles is never left
				// empty.
				List<double> baseAngles = this.GetBaseAngles(groupingEntitiesForSymbol2.PrimitiveList);
				if (baseAngles.Count == 0)
				{
					groupingEntitiesForSymbol2.MachingAngles.Add(0.0);
				}
				else
				{
					groupingEntitiesForSymbol2.MachingAngles.AddRange(baseAngles);
				}
				// Each text inside a mixed symbol group becomes its own symbol grouping with the
				// same layer, its own box and the same angles. It is attached to the symbol
				// directly, without the distance search used for separate text-only groups.
				foreach (DbEntity entity2 in dbEntities)
				{
					ValleLia.Entities.Entity entity = entity2 as ValleLia.Entities.Entity;
					if (entity != null)
					{
						if (typeof(Text).IsInstanceOfType(entity))
						{
							ElectricReplace.GroupingEntitiesForSymbol groupingEntitiesForSymbol3 = new ElectricReplace.GroupingEntitiesForSymbol();
							groupingEntitiesForSymbol3.EntityIDs = new UInt32Collection();
							groupingEntitiesForSymbol3.LayerID = groupingEntities.LayerID;
							groupingEntitiesForSymbol3.SymbolReplacementText = ((Text)entity).StringFormat;
							Box boundingBox = this.GetBoundingBox(entity);
							groupingEntitiesForSymbol3.BoundingBox = boundingBox;
							groupingEntitiesForSymbol3.BoundingBoxOfSymbol = groupingEntitiesForSymbol3.BoundingBox;
							groupingEntitiesForSymbol3.BasePoint = groupingEntitiesForSymbol3.BoundingBox.Center;
							groupingEntitiesForSymbol3.Matrix = Matrix.Identity;
							groupingEntitiesForSymbol3.PenColor = 0;
							groupingEntitiesForSymbol3.PenWidth = 0;
							groupingEntitiesForSymbol3.PenPattern = 0;
							if (baseAngles.Count == 0)
							{
								groupingEntitiesForSymbol3.MachingAngles.Add(0.0);
							}
							else
							{
								groupingEntitiesForSymbol3.MachingAngles.AddRange(baseAngles);
							}
							groupingEntitiesForSymbol3.PrimitiveList = new PrimitiveList();
							this.SetPrimitiveListAndEntityIDs(groupingEntitiesForSymbol3, entity2, isSymbol);
							groupingEntitiesForSymbol2.ReplacementTextGroupingEntitiesList.Add(groupingEntitiesForSymbol3);
						}
					}
				}
				if (isSymbol)
				{
					// Text-only symbols go to the caller's list for distance matching; symbols
					// with shapes go to the field list.
					if (textOnly)
					{
						entitiesOfSymbolReplacementTextList.Add(groupingEntitiesForSymbol2);
					}
					else
					{
						this.entitiesOfSymbolList.Add((ElectricReplace.GroupingEntitiesForSymbol)groupingEntities);
					}
				}
			}
			else if (textOnly)
			{
				entitiesOfWireReplacementTextList.Add(groupingEntities);
			}
			else
			{
				this.entitiesOfWireList.Add((ElectricReplace.GroupingEntitiesForWire)groupingEntities);
			}
			GC.KeepAlive(this);
			return true;
		}

		private Box GetBoundingBox(ValleLia.Entities.Entity entity)
		{
			// Rebuilds the entity's box as one aligned with X and Z from the Minimum and Maximum
			// of its edge points. For example, (0,0,0) and (10,4,0) give centre (5,2,0), width 10,
			// height 4 and depth 0.
			Box boundingBox = entity.GetBoundingBox();
			PointArray edges = boundingBox.GetEdges();
			ValleLia.Math.Point point = edges.Minimum();
			ValleLia.Math.Point point2 = edges.Maximum();
			boundingBox.Vector = ValleLia.Math.Point.XVector;
			boundingBox.Normal = ValleLia.Math.Point.ZVector;
			ValleLia.Math.Point center = (point + point2) * 0.5;
			boundingBox.Center = center;
			boundingBox.Width = point2.X - point.X;
			boundingBox.Height = point2.Y - point.Y;
			boundingBox.Depth = point2.Z - point.Z;
			GC.KeepAlive(this);
			return boundingBox;
		}

		private const double ErrorRange = 0.01;

		private const double ArticleMarkRange = 600.0;

		/// <summary>
		/// The selection from command start; when non-empty at grouping time, only its entities are
		/// grouped.
		/// </summary>
		private SelectEntity cmdSelectEntity;

		/// <summary>
		/// Optional layer file name from args[1]; when set, only layers with exactly this file name
		/// are scanned.
		/// </summary>
		private string layerFileFullName;

		private ValleLia.Drawing.Viewport viewport;

		private ElectricReplaceProgressDialog progressDialog;

		/// <summary>
		/// Loaded in OnStart and saved in OnEnd under the same parameter key.
		/// </summary>
		private bool isModelMode;

		/// <summary>
		/// Separate selection for text picks, with group selection turned off.
		/// </summary>
		private SelectEntity spuitSelectEntity;

		/// <summary>
		/// Decides whether a picked text sets the template Name or the template Height.
		/// </summary>
		private ElectricReplace.SpuitTypes spuitType;

		/// <summary>
		/// Templates that picked text is written into; null makes OnEnter restart the exchange.
		/// </summary>
		private List<ElectricReplace.ElectricSymbolTemplateInfo> spuitTemplateInfos;

		/// <summary>
		/// Wire groupings with shapes, filled during analysis and then given nearby text groupings.
		/// </summary>
		private List<ElectricReplace.GroupingEntitiesForWire> entitiesOfWireList;

		/// <summary>
		/// Symbol groupings with shapes, filled during analysis and then given nearby text
		/// groupings.
		/// </summary>
		private List<ElectricReplace.GroupingEntitiesForSymbol> entitiesOfSymbolList;

		private List<ElectricReplace.ElectricSymbolTemplateInfo> electricSymbolTemplateInfos;

		private Dictionary<ElectricReplace.ElectricLinePattern, uint> constructDic;

		private uint articleMarkGroupID;

		private ArticleMarkSetting articleMarkSetting;

		private double articleLineLength;

		/// <summary>
		/// Recreated empty each time OnStart gets past the article mark check.
		/// </summary>
		private Dictionary<uint, ArticleMarkInfo> articleMarkExchange;

		/// <summary>
		/// Layer IDs whose groups are always analysed as symbols.
		/// </summary>
		private UInt32Collection symbolLayers;

		/// <summary>
		/// Layer IDs whose groups are analysed as wires unless made only of polylines.
		/// </summary>
		private UInt32Collection wireLayers;

		/// <summary>
		/// When set, the collected groups go through SummarizeGroup before analysis.
		/// </summary>
		private bool isWireGrouping;

		private int currentRowIndex;

		/// <summary>
		/// Zero until StartExchange finds a machine purpose, then written to symbol target layers.
		/// </summary>
		private uint symbolPurposeID;

		/// <summary>
		/// Zero until a machine purpose with a non-zero subset is found.
		/// </summary>
		private uint symbolSubsetID;

		/// <summary>
		/// Zero until StartExchange finds a wire purpose, then written to wire target layers.
		/// </summary>
		private uint wirePurposeID;

		/// <summary>
		/// Zero until a wire purpose with a non-zero subset is found.
		/// </summary>
		private uint wireSubsetID;
	}
}
