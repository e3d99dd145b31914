/*
 * Copies the attributes the user picks from one reference entity onto other entities. The entity
 * can be text, a measure, a line, a solid or a facility symbol. The first selection picks the
 * reference. OnSelectChangedEntity then builds pList from it and lets the user tick parameters in
 * a dialog, and selection switches to the target set. OnEnter passes each ticked parameter through
 * AttributeCopyEntities, which keeps only the keys in the target's own map from GetParameterList,
 * as judged by IsContainParameter. It validates each target and retries once without the targets
 * that failed. referenceEntity and pList hold the stage between calls and are reset after every
 * apply, so the command loops back to choosing a reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Primitives;

using ValleLia.Math;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using Measure = ValleLia.Entities.General.Measure;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	public class AttributeCopy : Command
	{
		/// <summary>
		/// Selection that supplies the reference entity; when the command starts with a
		/// preselection, this is that preselection.
		/// </summary>
		private SelectEntity referenceSelectEntity;
		/// <summary>
		/// Chosen reference; null means the command is still in the reference stage, and most
		/// handlers branch on this.
		/// </summary>
		private DbEntity referenceEntity;
		/// <summary>
		/// Target entities that receive the copied values; owned and cleared by this command.
		/// </summary>
		private SelectEntity selectEntity;
		/// <summary>
		/// Parameters read from the reference; the Check flag set in the dialog decides which ones
		/// are copied.
		/// </summary>
		private List<ReferenceParameter> pList;
		/// <summary>
		/// Parameter names that may be copied even when the target files them under another
		/// category than the reference, as tested last in IsContainParameter.
		/// </summary>
		List<string> notLimitCategoryList;
		public AttributeCopy()
		{
			this.notLimitCategoryList = new List<string>();
			this.notLimitCategoryList.Add("FontName");
			this.notLimitCategoryList.Add("Bold");
			this.notLimitCategoryList.Add("Italic");
			this.notLimitCategoryList.Add("FontSize");
			this.notLimitCategoryList.Add("Size");
			this.notLimitCategoryList.Add("FontRatio");
			this.notLimitCategoryList.Add("ScaleModePaper");
			this.notLimitCategoryList.Add("StandardScale");
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Enabled when nothing is selected, so the user can pick interactively. When something is
		/// selected, it is enabled only if at least one selected entity passes IsAttributeEntity.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, ValleLia.Tools.CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (AttributeCopy.IsAttributeEntity(selectEntity[i].Entity))
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// A preselection means a one-shot run: OnEnter ends the command after one apply, and
			// OnEnd leaves that selection alone.
			this.ObjectStart = (selectEntity.Count > 0);
			this.EnterByObjectStart = false;
			this.referenceSelectEntity = selectEntity;
			// The reference pick replaces the previous selection instead of adding to it.
			selectEntity.AppendMode = false;
			this.selectEntity = new SelectEntity();
			this.referenceEntity = null;
			return true;
		}
		public override void OnStart()
		{
			// The debug switch only turns on rubber colouring; the stage logic below does not
			// depend on it.
			if (ValleLia.Application.get_Debug("ラバー色表示"))
			{
				RubberColorInRubberEntities = true;
			}
			if (this.referenceEntity == null)
			{
				this.OperationMessage = "参照する汎用図形を指定します";
				this.SelectItem = this.referenceSelectEntity;
			}
			else
			{
				this.OperationMessage = "属性を変更する汎用図形を指定します";
				this.SelectItem = this.selectEntity;
			}
		}
		public override void OnEnd()
		{
			// A preselection handed in at start is left intact so the caller's selection survives.
			// Only selections made during the command are cleared.
			if (this.referenceSelectEntity != null && !this.ObjectStart)
			{
				this.referenceSelectEntity.Clear();
			}
			if (this.selectEntity != null)
			{
				this.selectEntity.Clear();
			}
			GC.KeepAlive(this);
		}
		public override void OnEnter()
		{
			List<uint> errEntities = null;
			// Discards pending updates so that only the changes made by AttributeCopyEntities are
			// flushed.
			this.CancelUpdateEntities();
			if (this.referenceSelectEntity.Count == 0)
			{
				this.CommandEnd();
				return;
			}
			errEntities = null;
			// A false return happens only on a first pass that found failing targets, and all of
			// its changes were cancelled. The second call reuses errEntities, skips those targets
			// and applies the rest. Example: with three targets where the second fails validation,
			// the retry updates the first and third, and the message reports 1.
			if (!this.AttributeCopyEntities(ref errEntities))
			{
				this.AttributeCopyEntities(ref errEntities);
				if (errEntities.Count > 0)
				{
					ValleLia.Application.Message.Error("" + errEntities.Count.ToString() + "個の要素が処理できませんでした。");
				}
			}
			if (this.referenceSelectEntity != null)
			{
				this.referenceSelectEntity.Clear();
			}
			if (this.selectEntity != null)
			{
				this.selectEntity.Clear();
			}
			// Resets to the reference stage so the next Enter starts a new copy.
			this.pList = null;
			this.referenceEntity = null;
			this.OperationMessage = "参照する汎用図形を指定します";
			this.SelectItem = this.referenceSelectEntity;
			if (this.ObjectStart)
			{
				this.CommandEnd();
			}
		}
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is allowed before any reference is picked, where it ends the command, or once
			// at least one target is selected.
			status.Enabled = (this.referenceSelectEntity.Count == 0 || this.selectEntity.Count > 0);
			GC.KeepAlive(this);
		}
		public override void OnBack()
		{
			// From the target stage, Back returns to picking a reference. Otherwise it undoes the
			// last flushed copy if there is one, and only with nothing flushed does it end the
			// command.
			if (base.SelectItem == this.selectEntity)
			{
				base.SelectItem = this.referenceSelectEntity;
				this.referenceEntity = null;
				// Re-running the selection handler with referenceEntity cleared rebuilds pList and
				// reopens the dialog for whatever reference is still selected.
				OnSelectChangedEntity();
				return;
			}
			else if (this.FlushCount > 0)
			{
				this.referenceEntity = null;
				OnSelectChangedEntity();
				base.Undo();
				return;
			}
			base.CommandEnd();
		}
		public override void OnBackStatus(ValleLia.Tools.CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		public override void OnShownContextForm(ContextForm contextForm)
		{
		}
		public void ClickContextMenuItem(object sender, EventArgs e)
		{
			// A context menu click applies the copy exactly as Enter does.
			OnEnter();
		}
		public override void OnSelectChangedEntity()
		{
			// Runs only in the reference stage; once a reference is fixed, later selection changes
			// belong to the target set.
			if (this.referenceEntity != null || this.referenceSelectEntity.Count <= 0)
			{
				return;
			}
			bool found = false;
			// The first attribute entity in the selection becomes the reference; any others are
			// ignored.
			for (int i = 0; i < this.referenceSelectEntity.Count; i++)
			{
				if (AttributeCopy.IsAttributeEntity(this.referenceSelectEntity[i].Entity))
				{
					found = true;
					this.referenceEntity = this.referenceSelectEntity[i].Entity;
					break;
				}
			}
			if (!found)
			{
				this.referenceSelectEntity.Clear();
				GC.KeepAlive(this);
				return;
			}
			this.pList = base.CreateReferenceParameter(this.referenceEntity);
			// A reference that yields no parameters cannot be copied from, so the selection is
			// dropped and the user picks again.
			if (this.pList == null || this.pList.Count == 0)
			{
				this.referenceEntity = null;
				this.referenceSelectEntity.Clear();
				GC.KeepAlive(this);
				return;
			}
			List<ReferenceParameter> local = this.pList;
			// The dialog edits the Check flags of the same list object held in pList, so ticks
			// made there decide what AttributeCopyEntities copies.
			if (ValleLia.Application.ModalDialog.Show(new ReferenceEntityParameterDialog(
				"AttributeCopy.General.", 
				base.Colors, 
				base.Widths, 
				base.Patterns, 
				local)) == DialogResult.OK)
			{
				this.OperationMessage = "属性を変更する汎用図形を指定します";
				this.SelectItem = this.selectEntity;
				return;
			}
			// Cancelling the dialog ends the command. With a preselection, that selection is
			// restored on end instead of being cleared.
			this.referenceEntity = null;
			if (this.ObjectStart)
			{
				base.SelectItem = this.referenceSelectEntity;
				this.ReSelectOnEnd = true;
			}
			else
			{
				this.referenceSelectEntity.Clear();
			}
			base.CommandEnd();
		}
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Both stages accept only attribute entities; the reference and the targets use the
			// same filter.
			if (this.referenceEntity == null)
			{
				if (!AttributeCopy.IsAttributeEntity(entity))
				{
					return false;
				}
				GC.KeepAlive(this);
				return true;
			}
			else
			{
				if (!AttributeCopy.IsAttributeEntity(entity))
				{
					GC.KeepAlive(this);
					return false;
				}
				return true;
			}
		}
		private static bool IsAttributeEntity(DbEntity dbEntity)
		{
			// Text, measure, line and solid categories qualify outright. Any other entity
			// qualifies only if it is a FacilityEntity flagged as a symbol.
			switch (dbEntity.EntityCategoryType)
			{
				case ValleLia.Tools.EntityInfo.CategoryTypes.Text:
				case ValleLia.Tools.EntityInfo.CategoryTypes.Measure:
				case ValleLia.Tools.EntityInfo.CategoryTypes.Line:
				case ValleLia.Tools.EntityInfo.CategoryTypes.Solid:
					return true;
				default:
					{
						FacilityEntity facilityEntity = dbEntity as FacilityEntity;
						return facilityEntity != null && facilityEntity.IsSymbol;
					}
			}
		}
		/// <summary>
		/// Applies every ticked parameter of pList to each target not listed in errEntities, then
		/// validates each target with CheckParameters. A null errEntities marks the first pass:
		/// failing IDs are collected, all changes are cancelled, and false is returned. On the
		/// second pass the first validation failure shows its messages, cancels pending changes,
		/// flushes and returns at once, so later targets are not processed. With nothing to copy or
		/// no targets it returns true without flushing.
		/// </summary>
		private bool AttributeCopyEntities(ref List<uint> errEntities)
		{
			if (this.pList == null || this.pList.Count == 0 || this.referenceEntity == null)
			{
				GC.KeepAlive(this);
				return true;
			}
			if (this.selectEntity == null || this.selectEntity.Items.Count == 0)
			{
				GC.KeepAlive(this);
				return true;
			}
			bool isFirstPass = true;
			if (errEntities == null)
			{
				errEntities = new List<uint>();
			}
			else
			{
				isFirstPass = false;
			}
			// Purpose ID string derived from the copied layer. It is resolved once and reused for
			// later targets, and retried only while still empty.
			string text = "";
			for (int i = 0; i < this.selectEntity.Items.Count; i++)
			{
				// The target's own parameter-to-category map; only ticked parameters accepted by
				// IsContainParameter against it are written.
				Dictionary<string, string> parameterList = this.GetParameterList(this.selectEntity[i].Entity, true);
				DbEntity entity = this.selectEntity[i].Entity;
				if (!errEntities.Contains(entity.ID))
				{
					// First loop writes only ScaleModePaper and StandardScale, so the scale mode
					// is settled before any other value is written.
					using (List<ReferenceParameter>.Enumerator enumerator = this.pList.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							ReferenceParameter current = enumerator.Current;
							if (current.Check && this.IsContainParameter(parameterList, current))
							{
								if (current.Key1 == "ScaleModePaper")
								{
									string checkForErr = current.ParamValue;
									string Key1 = current.Key1;
									this.selectEntity[i].Entity.SetParameter(Key1, checkForErr);
								}
								else if (current.Key1 == "StandardScale")
								{
									string scaleModeText = null;
									bool isPaperScale = false;
									string name = "ScaleModePaper";
									// StandardScale is written only when the target's current
									// ScaleModePaper is false. That value may have just been set
									// by a ScaleModePaper entry earlier in this loop.
									if (this.selectEntity[i].Entity.GetParameter(name, ref scaleModeText))
									{
										isPaperScale = ValleLia.Math.StringConvert.ToBoolean(scaleModeText);
									}
									if (!isPaperScale)
									{
										string checkForErr2 = current.ParamValue;
										string Key1 = current.Key1;
										this.selectEntity[i].Entity.SetParameter(Key1, checkForErr2);
									}
								}
							}
						}
					}
					// Second loop writes every other accepted parameter. Keys that need extra
					// handling get their own branch below.
					using (List<ReferenceParameter>.Enumerator enumerator = this.pList.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							ReferenceParameter current = enumerator.Current;
							string referenceValue = null;
							if (current.Check && this.IsContainParameter(parameterList, current))
							{
								if (!(current.Key1 == "ScaleModePaper") && !(current.Key1 == "StandardScale"))
								{
									if (current.Key == "Geometry.Offset")
									{
										referenceValue = null;
										// When the reference's AutoResizeOfOffset is ticked and
										// the target has that key under Geometry, the flag is
										// written before Offset. Otherwise only Offset is written.
										if (this.GetParameterListValue(this.pList, "Geometry.AutoResizeOfOffset", ref referenceValue))
										{
											string autoResizeCategory = null;
											if (parameterList.TryGetValue("AutoResizeOfOffset", out autoResizeCategory) && autoResizeCategory == "Geometry")
											{
												string checkForErr = referenceValue;
												string Key1 = "AutoResizeOfOffset";
												this.selectEntity[i].Entity.SetParameter(Key1, checkForErr);
												string point = current.ParamValue;
												string Key2 = "Offset";
												this.selectEntity[i].Entity.SetParameter(Key2, point);
											}
											else
											{
												string point2 = current.ParamValue;
												string Key2 = "Offset";
												this.selectEntity[i].Entity.SetParameter(Key2, point2);
											}
										}
										else
										{
											string point3 = current.ParamValue;
											string Key2 = "Offset";
											this.selectEntity[i].Entity.SetParameter(Key2, point3);
										}
									}
									else if (current.Key1 == "LayerID")
									{
										string checkForErr = current.ParamValue;
										string key = current.Key1;
										this.selectEntity[i].Entity.SetParameter(key, checkForErr);
										if (string.IsNullOrEmpty(text))
										{
											// Looks up the copied layer's purpose; the ID is kept
											// only when it is non-zero and resolves to a Purpose
											// entity. If not, the target's Purpose is set to the
											// empty string.
											uint layerId = ValleLia.Math.StringConvert.ToUInt32(current.ParamValue);
											ValleLia.Entities.Drawing.Layer layer = base.FindEntity(layerId) as ValleLia.Entities.Drawing.Layer;
											if (layer != null)
											{
												uint purposeID = layer.PurposeID;
												Purpose purpose = base.FindEntity(layer.PurposeID) as Purpose;
												if (purposeID > 0u && purpose != null)
												{
													 text = purposeID.ToString();
												}
											}
										}
										string Key2 = "Purpose";
										this.selectEntity[i].Entity.SetParameter(Key2, text);
									}
									else
									{
										if (current.Key == "Text.Size")
										{
											string checkForErr = current.ParamValue;
											string Key1 = current.Key1;
											// Some targets reject Key1 for text size. A failed
											// SetParameter falls back to FontSize, which lets the
											// value land on a target that uses the other name.
											if (!this.selectEntity[i].Entity.SetParameter(Key1, checkForErr))
											{
												string Key2 = "FontSize";
												string point4 = current.ParamValue;
												this.selectEntity[i].Entity.SetParameter(Key2, point4);
											}
										}
										else if (current.Key == "MeasureValue.FontSize")
										{
											string checkForErr = current.ParamValue;
											string Key1 = current.Key1;
											// The mirror fallback: a measure font size the target
											// rejects is retried under Size.
											if (!this.selectEntity[i].Entity.SetParameter(Key1, checkForErr))
											{
												string Key2 = "Size";
												string point5 = current.ParamValue;
												this.selectEntity[i].Entity.SetParameter(Key2, point5);
											}
										}
										else if (current.Key == "PulledLine.HaveLine")
										{
											referenceValue = null;
											// Before HaveLine is written, the reference's Offset
											// is copied if it is ticked, and the target's current
											// Decoration is read.
											if (this.GetParameterListValue(this.pList, "Geometry.Offset", ref referenceValue))
											{
												string offsetKey = "Offset";
												this.selectEntity[i].Entity.SetParameter(offsetKey, referenceValue);
											}
											string decoration = "Decoration";
											decoration = this.selectEntity[i].Entity.GetParameter(decoration);
											string checkForErr = current.ParamValue;
											string Key1 = current.Key1;
											this.selectEntity[i].Entity.SetParameter(Key1, checkForErr);
											string Key2 = "Decoration";
											// Writes back the Decoration read before HaveLine
											// changed, so the target keeps its own decoration.
											this.selectEntity[i].Entity.SetParameter(Key2, decoration);
										}
										else
										{
											string checkForErr = current.ParamValue;
											string Key1 = current.Key1;
											this.selectEntity[i].Entity.SetParameter(Key1, checkForErr);
										}
									}
								}
							}
						}
					}
					StringCollection stringCollection = new StringCollection();
					if (!this.selectEntity[i].Entity.CheckParameters(stringCollection))
					{
						// CheckParameters fills stringCollection with the messages for an invalid
						// target. The first pass records the ID instead of reporting it.
						if (!isFirstPass)
						{
							ValleLia.Application.Message.Error(stringCollection);
							base.CancelUpdateEntities();
							base.FlushUpdateEntities();
							return true;
						}
						DbEntity entity2 = this.selectEntity[i].Entity;
						errEntities.Add(entity2.ID);
					}
				}
			}
			// Any first-pass failure cancels the whole batch, including the targets that
			// validated, so OnEnter can redo them without the failures.
			if (isFirstPass && errEntities.Count > 0)
			{
				base.CancelUpdateEntities();
				GC.KeepAlive(this);
				return false;
			}
			base.FlushUpdateEntities();
			GC.KeepAlive(this);
			return true;
		}
		/// <summary>
		/// Returns the value of the first ticked parameter whose full Key matches, such as
		/// Geometry.Offset. Unticked matches are skipped, so an unticked source counts as absent.
		/// </summary>
		private bool GetParameterListValue(List<ReferenceParameter> list, string key, ref string value)
		{
			foreach (ReferenceParameter current in this.pList)
			{
				if (current.Key == key && current.Check)
				{
					value = current.ParamValue;
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Appends only when the base call creates a parameter, and records the parent key on it.
		/// </summary>
		private void AddReferenceParameter(List<ReferenceParameter> pList, DbEntity entity, string param1, string param2, string paramParent)
		{
			ReferenceParameter referenceParameter = base.CreateReferenceParameter(entity, param1, param2);
			if (referenceParameter != null)
			{
				referenceParameter.ParentKey = paramParent;
				pList.Add(referenceParameter);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Same as the overload above but without a parent key; a null result is silently skipped.
		/// </summary>
		private void AddReferenceParameter(List<ReferenceParameter> pList, DbEntity entity, string param1, string param2)
		{
			ReferenceParameter referenceParameter = base.CreateReferenceParameter(entity, param1, param2);
			if (referenceParameter != null)
			{
				pList.Add(referenceParameter);
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Builds a map from parameter name to category for one entity. Every kind gets the layer
		/// and pen keys; category-specific keys are then added. isDistination is passed on only to
		/// the measure builder, where it widens the WH keys.
		/// </summary>
		private Dictionary<string, string> GetParameterList(DbEntity entity, bool isDistination)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("LayerID", "Common");
			dictionary.Add("PenColor", "Design");
			dictionary.Add("PenWidth", "Design");
			dictionary.Add("PenPattern", "Design");
			dictionary.Add("CGColor", "Design");
			if (entity.EntityCategoryType == ValleLia.Tools.EntityInfo.CategoryTypes.Text)
			{
				this.GetParameterListForText(dictionary, entity);
			}
			else if (entity.EntityCategoryType == ValleLia.Tools.EntityInfo.CategoryTypes.Measure)
			{
				this.GetParameterListForMeasure(dictionary, entity, isDistination);
			}
			else if (entity.EntityCategoryType == ValleLia.Tools.EntityInfo.CategoryTypes.Line || entity.EntityCategoryType == ValleLia.Tools.EntityInfo.CategoryTypes.Solid)
			{
				this.GetParameterListForGeneral2D3D(dictionary, entity);
			}
			return dictionary;
		}
		/// <summary>
		/// Handles Text and RouteInfomationText; anything else keeps only the common keys.
		/// Paper-scale text omits StandardScale, and cell-number route text omits placement,
		/// decoration and margin keys.
		/// </summary>
		private void GetParameterListForText(Dictionary<string, string> parameterList, DbEntity entity)
		{
			bool isPaperScale = false;
			bool isText = false;
			bool isCellNumber = false;
			ValleLia.Entities.General.Text text = entity as ValleLia.Entities.General.Text;
			if (text != null)
			{
				isPaperScale = text.ScaleModePaper;
				isText = true;
			}
			RouteInfomationText routeInfomationText = entity as RouteInfomationText;
			if (routeInfomationText != null)
			{
				isPaperScale = routeInfomationText.ScaleModePaper;
				isCellNumber = routeInfomationText.IsCellNumberText();
			}
			if (text == null && routeInfomationText == null)
			{
				GC.KeepAlive(this);
				return;
			}
			if (!isText)
			{
				// Route information text gets Tentative, and CGColor is removed first so that
				// re-adding it does not throw on a duplicate key.
				parameterList.Remove("CGColor");
				parameterList.Add("Tentative", "Design");
				parameterList.Add("CGColor", "Design");
			}
			else
			{
				parameterList.Add("StringFormat", "Text");
			}
			parameterList.Add("FontName", "Text");
			parameterList.Add("Size", "Text");
			parameterList.Add("FontRatio", "Text");
			parameterList.Add("ScaleModePaper", "Text");
			if (!isPaperScale)
			{
				parameterList.Add("StandardScale", "Text");
			}
			parameterList.Add("Bold", "Text");
			parameterList.Add("Italic", "Text");
			if (!isCellNumber)
			{
				parameterList.Add("Placement", "Text");
				parameterList.Add("Decoration", "Text");
				parameterList.Add("DecorationSize", "Text");
			}
			if (isText)
			{
				parameterList.Add("TextType", "Paragraph");
				parameterList.Add("Angle", "Paragraph");
				parameterList.Add("Lateral", "Paragraph");
			}
			if (!isCellNumber)
			{
				parameterList.Add("LineVacancy", "Paragraph");
				parameterList.Add("CharVacancy", "Paragraph");
				parameterList.Add("VerticalMargin", "Paragraph");
				parameterList.Add("HorizontalMargin", "Paragraph");
			}
			if (isText)
			{
				parameterList.Add("BaseAlignment", "Paragraph");
			}
			else
			{
				parameterList.Add("BaseAlignmentEx", "Paragraph");
			}
			parameterList.Add("Background", "Paragraph");
			parameterList.Add("HaveLine", "PulledLine");
			parameterList.Add("ArrowType", "PulledLine");
			parameterList.Add("ArrowW", "PulledLine");
			parameterList.Add("ArrowL", "PulledLine");
			parameterList.Add("ArrowD", "PulledLine");
			if (isText)
			{
				parameterList.Add("DecorationNoneIsBasedOnFirstLine", "PulledLine");
			}
			parameterList.Add("Offset", "Geometry");
			if (isText)
			{
				parameterList.Add("AutoResizeOfOffset", "Geometry");
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Handles Measure and AngleMeasure. WH keys appear only when the measure supports WH mode.
		/// </summary>
		private void GetParameterListForMeasure(Dictionary<string, string> parameterList, DbEntity entity, bool isDistination)
		{
			bool isPaperScale = false;
			bool isAngleMeasure = false;
			Measure measure = entity as Measure;
			if (measure != null)
			{
				isPaperScale = measure.ScaleModePaper;
			}
			AngleMeasure angleMeasure = entity as AngleMeasure;
			if (angleMeasure != null)
			{
				isPaperScale = angleMeasure.ScaleModePaper;
				isAngleMeasure = true;
			}
			if (measure == null && angleMeasure == null)
			{
				GC.KeepAlive(this);
				return;
			}
			if (measure != null && measure.AvailableWHMode)
			{
				parameterList.Add("WHMode", "MeasureWHNotation");
				// A target gets all WH keys. A source gets WHWordwrap only in WH mode, and
				// WHLineVacancy only when word wrap is also on.
				if (isDistination)
				{
					parameterList.Add("WHWordwrap", "MeasureWHNotation");
					parameterList.Add("WHLineVacancy", "MeasureWHNotation");
				}
				else if (measure.WHMode)
				{
					parameterList.Add("WHWordwrap", "MeasureWHNotation");
					if (measure.WordwrapInWH)
					{
						parameterList.Add("WHLineVacancy", "MeasureWHNotation");
					}
				}
			}
			parameterList.Add("Gap", "Shape");
			parameterList.Add("Offset", "Shape");
			if (!isAngleMeasure)
			{
				parameterList.Add("FixDragLengthS", "Shape");
				parameterList.Add("FixDragLengthE", "Shape");
			}
			parameterList.Add("ArrowTypeS", "Arrow");
			parameterList.Add("ArrowTypeE", "Arrow");
			parameterList.Add("ArrowW", "Arrow");
			parameterList.Add("ArrowL", "Arrow");
			parameterList.Add("ArrowD", "Arrow");
			parameterList.Add("FontName", "MeasureValue");
			parameterList.Add("Bold", "MeasureValue");
			parameterList.Add("Italic", "MeasureValue");
			parameterList.Add("TextColor", "MeasureValue");
			parameterList.Add("FontSize", "MeasureValue");
			parameterList.Add("FontRatio", "MeasureValue");
			parameterList.Add("ScaleModePaper", "MeasureValue");
			if (!isPaperScale)
			{
				parameterList.Add("StandardScale", "MeasureValue");
			}
			parameterList.Add("DigitNumber", "MeasureValue");
			if (!isAngleMeasure)
			{
				parameterList.Add("TextShowZero", "MeasureValue");
				parameterList.Add("TextCommaOff", "MeasureValue");
			}
			else
			{
				parameterList.Add("LineVacancy", "MeasureValue");
			}
			parameterList.Add("CharVacancy", "MeasureValue");
			parameterList.Add("VerticalMargin", "MeasureValue");
			if (isAngleMeasure)
			{
				parameterList.Add("HorizontalMargin", "MeasureValue");
			}
			else
			{
				parameterList.Add("MeasureBaseAlignment", "MeasureValue");
			}
			parameterList.Add("Billboard", "MeasureValue");
			if (!isAngleMeasure)
			{
				parameterList.Add("TextReverse", "MeasureValue");
			}
			parameterList.Add("Background", "MeasureValue");
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Lines and solids add hatch and paint keys to the common set, removing and re-adding
		/// CGColor as the text case does.
		/// </summary>
		private void GetParameterListForGeneral2D3D(Dictionary<string, string> parameterList, DbEntity entity)
		{
			parameterList.Remove("CGColor");
			parameterList.Add("HatchStyleType", "Design");
			parameterList.Add("HatchPitch", "Design");
			parameterList.Add("HatchWidth", "Design");
			parameterList.Add("Paint", "Design");
			parameterList.Add("CGColor", "Design");
			GC.KeepAlive(this);
		}
		private Dictionary<string,string> GetReferenceParentParameterList(DbEntity entity)
		{
			// Always returns a new empty map, whatever the entity.
			return new Dictionary<string, string>();
		}
		/// <summary>
		/// Decides whether a reference parameter applies to a target map. Example: a measure
		/// parameter with Key0 MeasureValue and Key1 FontSize becomes Size. It matches a measure
		/// target through its FontSize entry and a text target through Size, which is
		/// category-free. A text ArrowW under PulledLine is rejected for a measure, whose ArrowW is
		/// under Arrow.
		/// </summary>
		private bool IsContainParameter(Dictionary<string, string> parameterList, ReferenceParameter refParam)
		{
			string key = refParam.Key1;
			string text = null;
			if (key.Equals("FontSize") && refParam.Key0 == "MeasureValue")
			{
				key = "Size";
			}
			if (parameterList.TryGetValue("FontSize", out text) && text == "MeasureValue" && key == "Size")
			{
				GC.KeepAlive(this);
				return true;
			}
			// StandardScale is accepted whenever the target has ScaleModePaper, even when the
			// target omits StandardScale because it is paper-scaled. The paper-scale check in
			// AttributeCopyEntities then decides.
			if (key.Equals("StandardScale") && parameterList.ContainsKey("ScaleModePaper"))
			{
				GC.KeepAlive(this);
				return true;
			}
			// Otherwise the name must exist in the target, and the categories must match unless
			// the name is in notLimitCategoryList.
			if (parameterList.TryGetValue(key, out text) && (notLimitCategoryList.Contains(key) || text == refParam.Key0))
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}
	}
}
