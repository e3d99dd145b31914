/*
 * Sets the board name, circuit type, circuit number name and three subscripts on wires, wire
 * height symbols, circuit-number facility entities and circuit-number route texts, writing each
 * value as an entity parameter. OnInitialize drops unselectable entities from any preselection. If
 * some remain, the run is marked ObjectStart and the panel is filled from them; otherwise the user
 * picks entities while the command runs. OnStart collects every selectable entity, caches a
 * per-viewport anchor line for each and builds targetEntities, in which route texts are replaced
 * by their linked or lead-line entities. Panel edits and selection changes rewrite the targets'
 * parameters and redraw preview texts; Enter calls FlushUpdateEntities, Back cancels or calls
 * Undo, and the picker copies values from an existing entity into the panel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using Viewport = ValleLia.Drawing.Viewport;


namespace ValleLia.Commands.Electric
{
	public class CircuitNumber : ElectricCommand
	{
		private SelectEntity selectEntity;
		/// <summary>
		/// Every entity in the document that passes IsSelectableEntity, gathered once in OnStart.
		/// It is the pool searched for same-circuit matches, and it is what gets previewed when no
		/// preselection started the command.
		/// </summary>
		private DbEntities selectableEntities;
		/// <summary>
		/// The entities whose parameters are actually written. GetTargetedEntities rebuilds it from
		/// the selection, and it is emptied after each Enter.
		/// </summary>
		private DbEntities targetEntities;
		/// <summary>
		/// Viewport ID to entity ID to the segment along which the preview text is placed.
		/// AddLineOfEntity fills it in OnStart and it is only read afterwards, so an entity missing
		/// here gets no preview text in that viewport.
		/// </summary>
		private Dictionary<uint, Dictionary<uint, Line>> lineOfEntities;
	    private CircuitNumberPanel panel;

		public CircuitNumber()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;

			this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.AllLayers;
			ElectricCircuitTypeSetting electricCircuitTypeSetting = new ElectricCircuitTypeSetting();
			string key = "ElectricCircuitTypeSetting.";
			electricCircuitTypeSetting.Load(this.DocumentSettings, key);

            panel = new CircuitNumberPanel(this);
		    panel.BoardNameList = base.GetElectricBoardNames();
		    base.AddPanel(panel, (int)PanelControlItem.PanelStyleTypes.NoticeExternalLinkNetwork | (int) PanelControlItem.PanelStyleTypes.CheckMetSerched);
		    panel.ParamChanged += this.OnParamChanged;
		    panel.ChangeSameCircuitNumberChanged += this.OnChangeSameCircuitNumberChanged;
		    panel.SpuitClicked += this.SpuitClicked;
			// Walks backwards because Remove shrinks the selection; a forward index would skip the
			// entry after each removed one.
			for (int entityIndex = this.selectEntity.Count - 1; entityIndex >= 0; entityIndex--)
			{
			    DbEntity ent = this.selectEntity[entityIndex].Entity;
				if (!IsSelectableEntity(ent))
				{
					this.selectEntity.Remove(ent.ID);
				}
			}
		    // A preselection that still has selectable entities after pruning switches to
		    // ObjectStart. In that mode the panel is filled from the selection and Enter ends the
		    // command after a single apply.
		    if (this.selectEntity.Count > 0)
		    {
		        ObjectStart = true;
		        EnterByObjectStart = false;
		    }
			return true;
		}

		public override void OnStart()
		{
		    // Only interactive runs expose the selection for picking; in ObjectStart no select
		    // item is set.
		    this.SelectItem = ((!ObjectStart) ? this.selectEntity : null);
            this.selectableEntities = base.FindEntities(new FindEntitiesCallback(this.FindSelectableEntitiesCallback));
            // The anchor cache has to exist before ShowRubber or UpdateSelectedEntitiesFromPanel
            // run, because AddRubber only looks lines up and never creates them.
            this.lineOfEntities = new Dictionary<uint, Dictionary<uint, Line>>();
		    foreach (DbEntity current in this.selectableEntities)
		    {
		        this.AddLineOfEntity(current);
		    }
            this.targetEntities = this.GetTargetedEntities();
		    // With a preselection the panel shows the values the targets share. Without one, the
		    // current panel values are pushed onto the targets and all selectable entities are
		    // previewed.
		    if (ObjectStart)
		    {
                    this.SetPanelFromSelectedEntities();
		        ShowRubber();
            }
		    else
		    {
                this.UpdateSelectedEntitiesFromPanel();
		    }

            this.SetOperationMessage();
		}

	    public override void OnEnd()
		{
			base.ClearRubberItem();
			// The selection is cleared only for interactive runs; in ObjectStart it is left as is.
			if (!ObjectStart)
			{
			    this.selectEntity.Clear();
			}
		}

		public override void OnBack()
		{
			base.CancelUpdateEntities();
			// In ObjectStart, Back leaves the command with ReSelectOnEnd set. Interactively it
			// ends the command only when FlushCount is zero and otherwise calls Undo instead of
			// ending.
			if (ObjectStart)
			{
			    ReSelectOnEnd = true;
			    base.CommandEnd();
			}
			else if (base.FlushCount == 0)
			{
			    base.CommandEnd();
			}
			else
			{
			    base.Undo();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override void OnEnter()
		{
			// Enter with nothing selected ends the command. Otherwise the changes are flushed, the
			// number goes into the panel history, and the selection and targets are emptied so the
			// next pick starts fresh; ObjectStart runs end right after.
			if (this.selectEntity.Count == 0)
			{
			    base.CommandEnd();
			}
			else
			{
			    base.FlushUpdateEntities();
				this.panel.AddCircuiteNumberNameHistory();
				this.selectEntity.Clear();
			    targetEntities = new DbEntities();
			    if (ObjectStart)
			    {
			        CommandEnd();
			    }
            }
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
		    return IsSelectableEntity(entity);
		}

		public override void OnSelectChangedEntity()
		{
			base.CancelUpdateEntities();
		    targetEntities = GetTargetedEntities();
			this.UpdateSelectedEntitiesFromPanel();
		}

	    /// <summary>
	    /// The context form gets its own panel initialised from the main one, and only its picker
	    /// button is hooked up here.
	    /// </summary>
	    public override void OnShownContextForm(ContextForm contextForm)
	    {
	        CircuitNumberPanel circuitNumberPanel = new CircuitNumberPanel(this);
	        circuitNumberPanel.InitContextPanel(panel);
            circuitNumberPanel.SpuitClicked += this.SpuitClicked;
	        contextForm.Panel = circuitNumberPanel;
        }

	    /// <summary>
	    /// The command is enabled when nothing is selected or when at least one selected entity is
	    /// selectable. For example, a selection of only two plain lines disables it.
	    /// </summary>
	    public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			if (selectEntity.Count == 0)
			{
				status.Enabled = true;
				return;
			}
			for (int i = 0; i < selectEntity.Count; i++)
			{
				if (CircuitNumber.IsSelectableEntity(selectEntity[i].Entity))
				{
					status.Enabled = true;
					return;
				}
			}
			status.Enabled = false;
		}

		/// <summary>
		/// Accepts the same facility entities, wires and height symbols as IsSelectableEntity but
		/// no route texts, matching the three kinds OnSpuitedEntity can read values from.
		/// </summary>
		public override bool OnSpuitingEntity(string key, DbEntity entity)
		{
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null && facilityEntity.IsCircuitNumberEntity())
			{
				return true;
			}
			return (entity is ElectricWire) || (entity is ElectricWireHeightSymbol);
		}

		/// <summary>
		/// Copies the six values from the picked entity into the panel and releases the picker
		/// button. An entity of any other kind leaves the panel and button unchanged.
		/// </summary>
		public override void OnSpuitedEntity(string key, DbEntity entity)
		{
		    FacilityEntity facilityEntity = entity as FacilityEntity;
		    if (facilityEntity != null && facilityEntity.IsCircuitNumberEntity())
		    {
                this.panel.CircuitNumberInfo = new ElectricCircuitNumberInfoEx(facilityEntity.ElParentBoardName, facilityEntity.ElCircuitType, facilityEntity.ElCircuitNumberName, facilityEntity.ElCircuitNumberSubScript, facilityEntity.ElCircuitNumberSubScript2, facilityEntity.ElCircuitNumberSubScript3);
                this.panel.FlatButtonSpuitChecked = false;
        }
			else
		    {
		        ElectricWire wire = entity as ElectricWire;
		        if (wire != null)
		        {
		            this.panel.CircuitNumberInfo = new ElectricCircuitNumberInfoEx(wire.BoardName, wire.CircuitType, wire.CircuitNumberName, wire.CircuitNumberSubScript, wire.CircuitNumberSubScript2, wire.CircuitNumberSubScript3);
                    this.panel.FlatButtonSpuitChecked = false;
                }
			    else
		        {
		            ElectricWireHeightSymbol electricWireHeightSymbol = entity as ElectricWireHeightSymbol;
		            if (electricWireHeightSymbol != null)
		            {
                        this.panel.CircuitNumberInfo = new ElectricCircuitNumberInfoEx(electricWireHeightSymbol.BoardName, electricWireHeightSymbol.CircuitType, electricWireHeightSymbol.CircuitNumberName, electricWireHeightSymbol.CircuitNumberSubScript, electricWireHeightSymbol.CircuitNumberSubScript2, electricWireHeightSymbol.CircuitNumberSubScript3);
                        this.panel.FlatButtonSpuitChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Route texts count only when they are circuit-number texts that do not link to an
        /// external entity.
        /// </summary>
        private static bool IsSelectableEntity(DbEntity entity)
		{
			FacilityEntity facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null && facilityEntity.IsCircuitNumberEntity())
			{
				return true;
			}
			RouteInfomationText routeInfomationText = entity as RouteInfomationText;
			if (routeInfomationText != null && routeInfomationText.IsCircuitNumberText() && !routeInfomationText.IsLinkingExternalEntity())
			{
				return true;
			}
			return (entity is ElectricWireHeightSymbol) || (entity is ElectricWire);
		}

		private bool FindSelectableEntitiesCallback(DbEntity ent)
		{
			return CircuitNumber.IsSelectableEntity(ent);
		}

		private void OnParamChanged(object sender, EventArgs e)
		{
			base.CancelUpdateEntities();
		    UpdateSelectedEntitiesFromPanel();
		}

        private void OnChangeSameCircuitNumberChanged(object sender, EventArgs e)
        {
            base.CancelUpdateEntities();
            // Unlike OnParamChanged, this rebuilds the target set first, since the same-circuit
            // option decides whether matching entities join it.
            this.targetEntities = this.GetTargetedEntities();
            this.UpdateSelectedEntitiesFromPanel();
        }

        private void SetOperationMessage()
		{
		    OperationMessage = "Choose wire or equipment to set circuit number.";
		}

		/// <summary>
		/// Each field follows the same pattern. CheckAllSaveValue decides whether all targets
		/// agree; if they do, the shared value is shown and the field is marked valid. Otherwise
		/// the field is blanked and marked invalid, which keeps UpdateSelectedEntitiesFromPanel
		/// from overwriting that parameter on the targets.
		/// </summary>
		private void SetPanelFromSelectedEntities()
		{
			string str7 = null;
			string str6 = null;
			string str5 = null;
			string str4 = null;
		    // SetValueByProgram stays true for all the writes below and is reset at the end.
		    panel.SetValueByProgram = true;
            string value = "";
		    if (CheckAllSaveValue(targetEntities, "BoardName", ref value))
		    {
		        panel.BoardName = value;
		        panel.ValidBoardName = true;
            }
			else
			{
			    panel.BoardName = "";
                panel.ValidBoardName = false;
            }

			string circuitTypeString = "";
			ElectricCircuitType circuitType = default(ElectricCircuitType);
		    // The circuit type is valid only if the targets agree and the shared text parses as an
		    // ElectricCircuitType name. An empty or unknown string leaves it invalid, with the
		    // panel at the enum default.
		    if (CheckAllSaveValue(targetEntities, "CircuitType", ref circuitTypeString) && Enum.TryParse<ElectricCircuitType>(circuitTypeString, out circuitType))
		    {
		        panel.CircuitType = circuitType;
		        panel.ValidCircuitType = true;
            }
			else
			{
			    panel.CircuitType = default(ElectricCircuitType);
                panel.ValidCircuitType = false;
            }
			str7 = "";
		    if (CheckAllSaveValue(targetEntities, "CircuitNumberName", ref str7))
		    {
		        panel.CircuitNumberName = str7;
		        panel.ValidCircuitNumberName = true;
            }
			else
			{
			    panel.CircuitNumberName = "";
                panel.ValidCircuitNumberName = false;
            }
            str6 = "";
		    if (CheckAllSaveValue(targetEntities, "CircuitNumberSubScript", ref str6))
		    {
		        panel.CircuitNumberSubScript = str6;
		        panel.ValidCircuitNumberSubScript = true;
            }
			else
			{
			    panel.CircuitNumberSubScript = "";
                panel.ValidCircuitNumberSubScript = false;
            }
            str5 = "";
		    if (CheckAllSaveValue(targetEntities, "CircuitNumberSubScript2", ref str5))
		    {
		        panel.CircuitNumberSubScript2 = str5;
		        panel.ValidCircuitNumberSubScript2 = true;
            }
			else
			{
			    panel.CircuitNumberSubScript2 = "";
                panel.ValidCircuitNumberSubScript2 = false;
            }
            str4 = "";
		    if (CheckAllSaveValue(targetEntities, "CircuitNumberSubScript3", ref str4))
		    {
		        panel.CircuitNumberSubScript3 = str4;
		        panel.ValidCircuitNumberSubScript3 = true;
            }
			else
			{
			    panel.CircuitNumberSubScript3 = "";
                panel.ValidCircuitNumberSubScript3 = false;
            }

		    panel.SetValueByProgram = false;
        }

		/// <summary>
		/// Writes every valid panel field as a parameter on every target, then redraws the preview.
		/// Invalid fields are left untouched, so mixed values survive.
		/// </summary>
		private void UpdateSelectedEntitiesFromPanel()
		{
			using (IEnumerator<DbEntity> enumerator = targetEntities.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
				    DbEntity current = enumerator.Current;
                    // The board name also needs IsChangeBoardName, so a valid board name is
                    // written only when that flag is set.
                    if (panel.ValidBoardName && panel.IsChangeBoardName)
					{

					    string key = "BoardName";
						current.SetParameter(key, this.panel.BoardName);
					}
                    if (panel.ValidCircuitType)
					{
                        // Stored as the enum name, which is the form SetPanelFromSelectedEntities
                        // parses back with Enum.TryParse.
                        current.SetParameter("CircuitType", this.panel.CircuitType.ToString());
					}
                    if (panel.ValidCircuitNumberName)
					{
                        string key = "CircuitNumberName";
						current.SetParameter(key, this.panel.CircuitNumberName);
					}
                    if (panel.ValidCircuitNumberSubScript)
					{
                        string key = "CircuitNumberSubScript";
						current.SetParameter(key, this.panel.CircuitNumberSubScript);
					}
                    if (panel.ValidCircuitNumberSubScript2)
					{
                        string key = "CircuitNumberSubScript2";
						current.SetParameter(key, this.panel.CircuitNumberSubScript2);
					}
                    if (panel.ValidCircuitNumberSubScript3)
					{
                        string key = "CircuitNumberSubScript3";
						current.SetParameter(key, this.panel.CircuitNumberSubScript3);
					}
				}
			}
			this.ShowRubber();
		}

		/// <summary>
		/// Builds the write set from the current selection. A route text is replaced by the entity
		/// it links to, or by its lead-line entities when LinkID is 0; every other selectable
		/// entity is taken as is. The Contains checks keep each ID once here.
		/// </summary>
		private DbEntities GetTargetedEntities()
		{
			DbEntities dbEntities = new DbEntities();
			for (int i = 0; i < selectEntity.Count; i++)
			{
				DbEntity entity = selectEntity[i].Entity;
				if (CircuitNumber.IsSelectableEntity(entity))
				{
					RouteInfomationText routeInfomationText = entity as RouteInfomationText;
					if (routeInfomationText != null && routeInfomationText.IsCircuitNumberText())
					{
						if (routeInfomationText.LinkID != 0u)
						{
							uint linkID = routeInfomationText.LinkID;
							if (!dbEntities.Contains(linkID))
							{
								dbEntities.Add(base.FindEntity(linkID));
							}
						}
						else
						{
							foreach (uint current in routeInfomationText.LeadLineEntIDs)
							{
								if (!dbEntities.Contains(current))
								{
									dbEntities.Add(base.FindEntity(current));
								}
							}
						}
					}
					else if (!dbEntities.Contains(entity.ID))
					{
						dbEntities.Add(entity);
					}
				}
			}
			// Copies the direct targets into a second collection, so matches can be added to
			// dbEntities while iterating the copy.
			if (panel.IsChangeSameCircuitNumber)
			{
				DbEntities dbEntities2 = new DbEntities();
				dbEntities2.Add(dbEntities);
				foreach (DbEntity current2 in dbEntities2)
				{
					string parameter = current2.GetParameter("BoardName");
					string parameter2 = current2.GetParameter("CircuitType");
					string parameter3 = current2.GetParameter("CircuitNumberName");
					string parameter4 = current2.GetParameter("CircuitNumberSubScript");
					string parameter5 = current2.GetParameter("CircuitNumberSubScript2");
					string parameter6 = current2.GetParameter("CircuitNumberSubScript3");
					// Missing parameters become empty strings on both sides, so absent and empty
					// values compare equal.
					if (parameter == null)
					{
						parameter = "";
					}
					if (parameter2 == null)
					{
						parameter2 = "";
					}
					if (parameter3 == null)
					{
						parameter3 = "";
					}
					if (parameter4 == null)
					{
						parameter4 = "";
					}
					if (parameter5 == null)
					{
						parameter5 = "";
					}
					if (parameter6 == null)
					{
						parameter6 = "";
					}
					foreach (DbEntity current3 in selectableEntities)
					{
						string text = current3.GetParameter("BoardName");
					    string another2 = current3.GetParameter("CircuitType");
						string circuitNumberName = current3.GetParameter("CircuitNumberName");
						string subScript = current3.GetParameter("CircuitNumberSubScript");
						string subScript2 = current3.GetParameter("CircuitNumberSubScript2");
						string subScript3 = current3.GetParameter("CircuitNumberSubScript3");
						if (text == null)
						{
							text = "";
						}
					    if (another2 == null)
					    {
					        another2 = "";
					    }
						if (circuitNumberName == null)
						{
							circuitNumberName = "";
						}
						if (subScript == null)
						{
							subScript = "";
						}
						if (subScript2 == null)
						{
							subScript2 = "";
						}
						if (subScript3 == null)
						{
							subScript3 = "";
						}
						// All six values must match. For example, a target with BoardName "L1",
						// CircuitNumberName "3" and nothing else pulls in every selectable entity
						// whose six parameters normalise to "L1", "", "3", "", "", "".
						if (text == parameter && another2 == parameter2 && circuitNumberName == parameter3 && subScript == parameter4 && subScript2 == parameter5 && subScript3 == parameter6)
						{
							dbEntities.Add(current3);
						}
					}
				}
			}
			return dbEntities;
		}

	    /// <summary>
	    /// Returns true when every entity has the same value for the parameter, leaving that value
	    /// in value. The first entity's value is the reference, and the first mismatch clears value
	    /// and returns false; for "A", "A", "B" it fails at the third. An empty collection returns
	    /// true with value "". There is no null normalisation here, so null and "" count as
	    /// different.
	    /// </summary>
	    private bool CheckAllSaveValue(DbEntities entities, string propertyName, ref string value)
		{
		    bool firstTime = true;
			value = "";
			using (IEnumerator<DbEntity> enumerator = entities.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
				    DbEntity current = enumerator.Current;
					string parameter = current.GetParameter(propertyName);
				    if (firstTime)
				    {
				        firstTime = false;
				        value = parameter;
				    }
				    else if (parameter != value)
				    {
				        value = "";
				        return false;
				    }
				}
			}
		    return true;
		}

		/// <summary>
		/// In ObjectStart only the targets are previewed; otherwise every selectable entity in the
		/// document is.
		/// </summary>
		private void ShowRubber()
		{
			base.ClearRubberItem();
		    RubberOfElectricTexts rubberTexts = new RubberOfElectricTexts();
			if (ObjectStart)
			{
				foreach (DbEntity current in targetEntities.Values)
				{
					this.AddRubber(rubberTexts, current);
				}
			}
			else
			{
				foreach (DbEntity current in selectableEntities.Values)
				{
					this.AddRubber(rubberTexts, current);
				}
			}
			AddRubberItem(rubberTexts);
			Invalidate();
		}

		/// <summary>
		/// Builds the label from the board name and circuit number. For example, board "L1", name
		/// "3" and subscripts "a", "", "c" give "L1\r\n3[a c]". Subscripts appear only when a name
		/// exists, and the circuit type is never shown.
		/// </summary>
		private void AddRubber(RubberOfElectricTexts rubberTexts, DbEntity ent)
		{
		    Dictionary<uint, Line> dictionary = null;
		    string boardName = ent.GetParameter("BoardName");
			string circuitNumberName = ent.GetParameter("CircuitNumberName");
			string subScript = ent.GetParameter("CircuitNumberSubScript");
            string subScript2 = ent.GetParameter("CircuitNumberSubScript2");
            string subScript3 = ent.GetParameter("CircuitNumberSubScript3");
			string text = "";
			if (!string.IsNullOrEmpty(boardName))
			{
				text += boardName;
			}
			if (!string.IsNullOrEmpty(circuitNumberName))
			{
				if (!string.IsNullOrEmpty(text))
				{
					text += "\r\n";
				}
				text += circuitNumberName;
			    int subscriptCount = 0;
				if (!string.IsNullOrEmpty(subScript))
				{
				    text += "[" + subScript;
				    ++subscriptCount;
				}
				if (!string.IsNullOrEmpty(subScript2))
				{
				    if (subscriptCount > 0)
				        text += " " + subScript2;
				    else
				        text += "[" + subScript2;
				    ++subscriptCount;
				}
				if (!string.IsNullOrEmpty(subScript3))
				{
				    if (subscriptCount > 0)
				        text += " " + subScript3;
				    else
				        text += "[" + subScript3;
				    ++subscriptCount;
                }

				if (subscriptCount > 0)
				{
				    text += "]";
				}
			}
		    // The label is added once per viewport that draws the entity and has a cached line for
		    // it.
		    foreach (Viewport current in CurrentLayout.ViewportList.List)
		    {
		        if (ent.IsDraw(current))
		        {
		            dictionary = null;
		            if (lineOfEntities.TryGetValue(current.ID, out dictionary))
		            {
		                Line value = new Line();
		                if (dictionary.TryGetValue(ent.ID, out value))
		                {
		                    rubberTexts.AddTextItem(current.ID, text, value.S, value.E);
                        }
		            }
		        }
		    }
		}

		/// <summary>
		/// Caches, for each viewport that draws the entity, the segment used to place its preview
		/// text, overwriting any earlier entry for the same viewport and entity.
		/// </summary>
		private void AddLineOfEntity(DbEntity ent)
		{
			foreach (Viewport viewport in CurrentLayout.ViewportList.List)
			{
				if (ent.IsDraw(viewport))
				{
					ElectricWire electricWire = ent as ElectricWire;
					Point point = new Point();
					Point point2 = new Point();
					if (electricWire != null)
					{
						Point normal = viewport.Normal;
						// For wires, viewports whose normal has a near-zero Z are skipped, so the
						// wire gets no anchor and no preview there.
						if (Calc.IsNearZero(normal.Z))
						{
							continue;
						}
						PointArray displayPoints = electricWire.GetDisplayPoints(viewport);
					    Point zero = new Point();
					    int lineNo = default;
					    // Uses the segment of the display polyline that contains the wire's
					    // midpoint. If LineIndexOfXY finds none, the span from the first to the
					    // last display point is used instead.
					    Point pickP = electricWire.PointsLerp(viewport, 0.5, false, ref zero, ref lineNo);
						int value = displayPoints.LineIndexOfXY(false, pickP);
						if (value >= 0)
						{
							point = displayPoints[value];
							point2 = displayPoints[value + 1];
						}
						else
						{
							point = displayPoints[0];
							point2 = displayPoints[displayPoints.Count - 1];
						}
					}
					else
					{
						// Entities other than wires are anchored from the bottom edge to the top
						// edge of their bounding box.
						Box boundingBox = ent.GetBoundingBox();
						point = boundingBox.Edge(Box.CornerType.Bottom);
						point2 = boundingBox.Edge(Box.CornerType.Top);
					}
					Dictionary<uint, Line> dictionary = null;
					if (!lineOfEntities.TryGetValue(viewport.ID, out dictionary))
					{
						dictionary = new Dictionary<uint, Line>();
						lineOfEntities[viewport.ID] = dictionary;
					}
					dictionary[ent.ID] = new Line(point, point2);
				}
			}
		}

		/// <summary>
		/// Toggles the picker: a second click cancels it, and the panel button mirrors the state.
		/// </summary>
		private void SpuitClicked(object sender, EventArgs e)
		{
			if (base.IsSpuiting())
			{
			    CancelSpuit();
                panel.FlatButtonSpuitChecked = false;
            }
			else
			{
			    StartSpuit("Choose wire or equipment to get circuit number.", SpuitEntity.TooltipTextTypes.Display1SegmentOrRectZoom);
                panel.FlatButtonSpuitChecked = true;
            }
		}
    }
}
