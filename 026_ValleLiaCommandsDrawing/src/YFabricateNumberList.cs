/*
 * Shows a numbering dialog for fabrication systematics, writes the results back to facility
 * entities and draws their labels as rubber items. OnInitialize collects the systematics from the
 * found entities. In pipe mode there are three groups (None, Pipe, Sprinkler), each sorted by the
 * first SystematicOrder entity found and concatenated into ySystematicList. In spiral duct mode
 * ("SpiralDuct" as the fourth token) there is a single YSystematics sorted by
 * SpiralDuctOrderForPrefabList. OnStart draws the labels, runs the modal dialog, applies the edits
 * on OK through PipeUpdateSystematics or SpiralDuctUpdateSystematics and ends the command, after
 * which OnEnd removes the labels.
 */
namespace ValleLia.Commands.Drawing
{
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public class YFabricateNumberList : Command
    {
        /// <summary>
        /// Flat list shown by the pipe-mode dialog, holding None, then Pipe, then Sprinkler
        /// systematics; it is null in spiral duct mode.
        /// </summary>
        private List<YSystematic> ySystematicList;

        /// <summary>
        /// Spiral duct systematics, replaced by the edited set once SpiralDuctUpdateSystematics
        /// changes entities; in pipe mode it stays null, because OnInitialize fills a local of the
        /// same name there.
        /// </summary>
        private YSystematics ySystematics;

        /// <summary>
        /// Numbering type whose names and numbers the labels show; OnInitialize sets it to None and
        /// only SelectedIndexChanged changes it afterwards.
        /// </summary>
        private ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag dialogNumberingType;

        /// <summary>
        /// Labels currently added as rubber items; ShowRubber and DeleteRubber remove each one
        /// before clearing the list, and ShowRubber does nothing while the list is null.
        /// </summary>
        private List<RubberOfRouteText> rubberItems;

        /// <summary>
        /// Chooses between the spiral duct and pipe paths for collecting, showing the dialog,
        /// updating entities and labelling.
        /// </summary>
        private bool isSpiralDuctFabricate;

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Any current selection is discarded; the systematics are built from the entities
            // returned by FindEntities instead.
            selectEntity.Clear();
            // Nothing here sets the flag back to false, so it keeps its initial field value unless
            // the token matches.
            if (cmd.Length > 3 && cmd[3] == "SpiralDuct")
            {
                isSpiralDuctFabricate = true;
            }

            ValleLia.Entities.Drawing.SystematicOrder systematicOrder = null;
            // Only the first SystematicOrder in enumeration order is used; with none found, every
            // group is sorted with a null order.
            DbEntities dbEntities = base.FindEntities(typeof(SystematicOrder));
            if (dbEntities != null && dbEntities.Count > 0)
            {
                Dictionary<uint, DbEntity>.ValueCollection.Enumerator valueCollection = dbEntities.Values.GetEnumerator();
                if (valueCollection.MoveNext())
                {
                    systematicOrder = (ValleLia.Entities.Drawing.SystematicOrder)valueCollection.Current;
                }
            }

            // Dictionary keys of the three numbering types, used to pick the stored orderings from
            // GetOrder.
            string systematicDicKey = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Pipe);
            string systematicDicKey2 = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Sprinkler);
            string systematicDicKey3 = ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None);
            dialogNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None;
            ySystematicList = null;
            ySystematics = null;
            // Buffering covers all the FindEntities calls made while building the groups and ends
            // once the groups are sorted.
            base.BeginBufferingOfEntities();
            if (!isSpiralDuctFabricate)
            {
                // Each group is built from all found entities, sorted and appended, so the list
                // holds None systematics first, then Pipe, then Sprinkler.
                ySystematicList = new List<YSystematic>();
                YSystematics ySystematics = new YSystematics(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None);
                ySystematics.Add(base.FindEntities());
                if (systematicOrder != null)
                {
                    // In each GetOrder call the first key is the group's own numbering type,
                    // followed by the Pipe and Sprinkler keys.
                    YSystematics.Sort(ySystematics, systematicOrder.GetOrder(systematicDicKey3, systematicDicKey, systematicDicKey2));
                }
                else
                {
                    YSystematics.Sort(ySystematics, null);
                }
                ySystematicList.AddRange(ySystematics.ToList());
                YSystematics ySystematics2 = new YSystematics(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Pipe);
                ySystematics2.Add(base.FindEntities());
                if (systematicOrder != null)
                {
                    YSystematics.Sort(ySystematics2, systematicOrder.GetOrder(systematicDicKey, systematicDicKey, systematicDicKey2));
                }
                else
                {
                    YSystematics.Sort(ySystematics2, null);
                }
                ySystematicList.AddRange(ySystematics2.ToList());
                YSystematics ySystematics3 = new YSystematics(ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Sprinkler);
                ySystematics3.Add(base.FindEntities());
                if (systematicOrder != null)
                {
                    YSystematics.Sort(ySystematics3, systematicOrder.GetOrder(systematicDicKey2, systematicDicKey, systematicDicKey2));
                }
                else
                {
                    YSystematics.Sort(ySystematics3, null);
                }
                ySystematicList.AddRange(ySystematics3.ToList());
            }
            else
            {
                // Spiral duct mode uses the bool constructor and the order stored for the prefab
                // list, not the per-type keys.
                ySystematics = new YSystematics(isSpiralDuctFabricate);
                ySystematics.Add(base.FindEntities());
                if (systematicOrder != null)
                {
                    YSystematics.Sort(ySystematics, systematicOrder.SpiralDuctOrderForPrefabList);
                }
                else
                {
                    YSystematics.Sort(ySystematics, null);
                }
            }

            base.EndBufferingOfEntities();
            // Created last, so ShowRubber, which skips work while the list is null, can draw
            // labels from OnStart onward.
            rubberItems = new List<RubberOfRouteText>();
            return true;
        }

        public override void OnStart()
        {
            // Labels are drawn before the dialog opens, at first with dialogNumberingType None.
            ShowRubber();
            YFabricateNumberingDialog yFabricateNumberingDialog;
            if (!isSpiralDuctFabricate)
            {
                yFabricateNumberingDialog = new YFabricateNumberingDialog(ySystematicList);
            }
            else
            {
                yFabricateNumberingDialog = new YFabricateNumberingDialog(ySystematics);
            }

            // The handler redraws the labels whenever the dialog's selected systematic switches to
            // another numbering type.
            yFabricateNumberingDialog.SelectedIndexChanged += SelectedIndexChanged;
            // Edits are applied only on OK; any other result leaves the entities unchanged.
            if (ModalDialog.Show(yFabricateNumberingDialog) == DialogResult.OK)
            {
                if (!isSpiralDuctFabricate)
                {
                    PipeUpdateSystematics(yFabricateNumberingDialog.EditedSystematicList);
                }
                else
                {
                    SpiralDuctUpdateSystematics(yFabricateNumberingDialog.EditedSystematics);
                }
            }

            // The command ends right after the dialog closes, whether or not changes were applied;
            // OnEnd then removes the labels.
            CommandEnd();
        }

        public override void OnEnd()
        {
            DeleteRubber();
        }

        public override void OnModeChanged()
        {
        }

        private void SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the pipe-mode dialog switches the label numbering type; in spiral duct mode the
            // event has no effect.
            if (!isSpiralDuctFabricate)
            {
                ComboBoxWithHeadline comboBoxWithHeadline = sender as ComboBoxWithHeadline;
                if (comboBoxWithHeadline.SelectedIndex >= 0)
                {
                    // Items that are not YSystematic are ignored.
                    YSystematic ySystematic = comboBoxWithHeadline.Items[comboBoxWithHeadline.SelectedIndex] as YSystematic;
                    if (ySystematic != null)
                    {
                        ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag numberingTypeFlag = dialogNumberingType;
                        // Labels are rebuilt only when the dictionary key of the selected
                        // systematic's type differs from the current one. For example, with
                        // dialogNumberingType None and a Pipe systematic selected, the keys
                        // differ, the type becomes Pipe and the labels then show pipe names.
                        if (ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(ySystematic.NumberingType) != ValleLia.Entities.Facility.YFabricateData.get_SystematicDicKey(numberingTypeFlag))
                        {
                            // Any numbering type other than Pipe or Sprinkler falls back to None.
                            if (ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Pipe != ySystematic.NumberingType && ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.Sprinkler != ySystematic.NumberingType)
                            {
                                dialogNumberingType = ValleLia.Entities.Facility.YFabricateData.NumberingTypeFlag.None;
                            }
                            else
                            {
                                dialogNumberingType = ySystematic.NumberingType;
                            }

                            ShowRubber();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies pipe-mode edits in three steps: it clears fabrication data for systematics
        /// marked for deletion, then updates or deletes numbering on the entities of each edited
        /// pipe, and finally flushes and prunes the list.
        /// </summary>
        private void PipeUpdateSystematics(List<YSystematic> systematics)
        {
            if (systematics != null)
            {
                bool anyUpdated = false;
                foreach (YSystematic item in systematics)
                {
                    // A systematic that is both updated and flagged for deletion is cleared from
                    // every found entity that refers to it by name, not only from the entities
                    // listed in its pipes.
                    if (item.Update && item.DeleteFlag)
                    {
                        foreach (DbEntity item2 in base.FindEntities())
                        {
                            IYFabricateListUpForValveJoint iYFabricateListUpForValveJoint = item2 as IYFabricateListUpForValveJoint;
                            // A valve-joint entity matching by YSystematicNameForValveJoint is
                            // cleared here and skips the generic test, unless it is flagged
                            // YFablicatePipeGroup or YFablicatePipeSingle; then it falls through
                            // to the name test below.
                            if (iYFabricateListUpForValveJoint != null && iYFabricateListUpForValveJoint.YSystematicNameForValveJoint == item.Name)
                            {
                                FacilityEntity facilityEntity = (FacilityEntity)item2;
                                if (!facilityEntity.YFablicatePipeGroup && !facilityEntity.YFablicatePipeSingle)
                                {
                                    facilityEntity.ClearFabricate(item.NumberingType, true);
                                    continue;
                                }
                            }

                            FacilityEntity facilityEntity2 = item2 as FacilityEntity;
                            // Generic match: the entity's systematic name for this numbering type
                            // is non-empty and equals the systematic's name, and its stored
                            // numbering type equals the systematic's type.
                            if (facilityEntity2 != null && !string.IsNullOrEmpty(facilityEntity2.get_SystematicName(item.NumberingType)) && !(facilityEntity2.get_SystematicName(item.NumberingType) != item.Name) && facilityEntity2.get_YSystematicNumberingType(item.NumberingType) == item.NumberingType)
                            {
                                facilityEntity2.ClearFabricate(item.NumberingType, true);
                            }
                        }
                    }

                    foreach (YSystematicPipe pipe in item.Pipes)
                    {
                        // A pipe is processed when it or its systematic was edited, so deleted
                        // systematics also reach this loop and send every entity to
                        // FabricateDeleteEntities.
                        if (item.Update || pipe.Update)
                        {
                            foreach (uint key in pipe.IDs.Keys)
                            {
                                // IDs whose entity is missing or is not a FacilityEntity are
                                // skipped and do not set anyUpdated.
                                FacilityEntity facilityEntity3 = FindEntity(key) as FacilityEntity;
                                if (facilityEntity3 != null)
                                {
                                    if (!pipe.Delete && !item.DeleteFlag)
                                    {
                                        bool isSpiralDuct = isSpiralDuctFabricate;
                                        bool useBeforeJoint = pipe.UseBeforeJoint;
                                        short number = pipe.Number;
                                        // The same UseBeforeJoint value is passed for both joint
                                        // arguments.
                                        YSystematics.FabricateUpdateEntities(facilityEntity3, item.Name, number, useBeforeJoint, useBeforeJoint, CurrentViewport, isSpiralDuct, item.NumberingType);
                                    }
                                    else
                                    {
                                        YSystematics.FabricateDeleteEntities(facilityEntity3, item.NumberingType);
                                    }

                                    anyUpdated = true;
                                }
                            }
                        }
                    }
                }

                // Flushing, pruning and redrawing happen only if at least one entity was changed.
                if (anyUpdated)
                {
                    FlushUpdateEntities();
                    for (int i = 0; i < systematics.Count; i++)
                    {
                        YSystematic ySystematic = systematics[i];
                        for (int j = 0; j < ySystematic.Pipes.Count; j++)
                        {
                            // Deleted pipes, and every pipe of a deleted systematic, are removed
                            // in place, and the index steps back so the next element is not
                            // skipped. Example: for pipes [A deleted, B], A is removed at j=0, j
                            // drops to -1 and then rises to 0, and B is checked.
                            if (ySystematic.DeleteFlag || ySystematic.Pipes[j].Delete)
                            {
                                ySystematic.Pipes.RemoveAt(j);
                                j--;
                            }
                        }

                        // Systematics left with no pipes are removed from the list the dialog
                        // returned, with the same step-back on the index.
                        if (ySystematic.Pipes.Count == 0)
                        {
                            systematics.RemoveAt(i);
                            i--;
                        }
                    }

                    ShowRubber();
                }
            }
        }

        /// <summary>
        /// Spiral duct counterpart of PipeUpdateSystematics. It walks SystematicsDic values,
        /// matches entities by name plus sub code and clears them with the parameterless
        /// ClearFabricate.
        /// </summary>
        private void SpiralDuctUpdateSystematics(YSystematics ySystematics)
        {
            if (ySystematics != null)
            {
                bool anyUpdated = false;
                foreach (YSystematic value in ySystematics.SystematicsDic.Values)
                {
                    if (value.Update && value.DeleteFlag)
                    {
                        foreach (DbEntity item in base.FindEntities())
                        {
                            IYFabricateListUpForValveJoint iYFabricateListUpForValveJoint = item as IYFabricateListUpForValveJoint;
                            // A valve-joint entity with a matching name is cleared whatever its
                            // pipe group or single flags are.
                            if (iYFabricateListUpForValveJoint != null && iYFabricateListUpForValveJoint.YSystematicNameForValveJoint == value.Name)
                            {
                                var e = (FacilityEntity)item;
                                e.ClearFabricate();
                            }
                            else
                            {
                                // Other entities are cleared only when the systematic is a
                                // YSystematicForSpiralDuct and the entity's name with sub code for
                                // that numbering type matches it.
                                YSystematicForSpiralDuct ySystematicForSpiralDuct = value as YSystematicForSpiralDuct;
                                if (ySystematicForSpiralDuct != null)
                                {
                                    FacilityEntity facilityEntity = item as FacilityEntity;
                                    if (facilityEntity != null && !string.IsNullOrEmpty(facilityEntity.get_SystematicName(ySystematicForSpiralDuct.NumberingType)) && !(facilityEntity.get_SystematicNameAndSubCode(ySystematicForSpiralDuct.NumberingType) != ySystematicForSpiralDuct.NameAndSubCode) && facilityEntity.get_YSystematicNumberingType(value.NumberingType) == value.NumberingType)
                                    {
                                        facilityEntity.ClearFabricate();
                                    }
                                }
                            }
                        }
                    }

                    foreach (YSystematicPipe pipe in value.Pipes)
                    {
                        if (value.Update || pipe.Update)
                        {
                            foreach (uint key in pipe.IDs.Keys)
                            {
                                FacilityEntity facilityEntity2 = FindEntity(key) as FacilityEntity;
                                if (facilityEntity2 != null)
                                {
                                    if (!pipe.Delete && !value.DeleteFlag)
                                    {
                                        YSystematicForSpiralDuct ySystematicForSpiralDuct2 = value as YSystematicForSpiralDuct;
                                        // Skipping here also skips the anyUpdated assignment, so
                                        // such entities alone do not trigger a flush.
                                        if (ySystematicForSpiralDuct2 == null)
                                        {
                                            continue;
                                        }

                                        // When Number is -1, FabricateUpdateEntities is not
                                        // called; the entity takes the name, the sub code and the
                                        // SystematicNumber of the pipe's before-joint, and only if
                                        // that joint is a YFabricateJointForSpiralDuct.
                                        if (pipe.Number != -1)
                                        {
                                            YSystematics.FabricateUpdateEntities(facilityEntity2, ySystematicForSpiralDuct2.Name, ySystematicForSpiralDuct2.SubCode, pipe.Number, pipe.UseBeforeJoint, pipe.UseBeforeJoint, CurrentViewport, isSpiralDuctFabricate, ySystematicForSpiralDuct2.NumberingType);
                                        }
                                        else
                                        {
                                            YFabricateJointForSpiralDuct yFabricateJointForSpiralDuct = pipe.Data.BeforeJoint as YFabricateJointForSpiralDuct;
                                            if (yFabricateJointForSpiralDuct != null)
                                            {
                                                facilityEntity2.set_SystematicName(ySystematicForSpiralDuct2.NumberingType, ySystematicForSpiralDuct2.Name);
                                                string systematicSubCode = ySystematicForSpiralDuct2.SubCode;
                                                facilityEntity2.set_SystematicSubCode(ySystematicForSpiralDuct2.NumberingType, systematicSubCode);
                                                short systematicNumber = (short)yFabricateJointForSpiralDuct.SystematicNumber;
                                                facilityEntity2.set_SystematicNumber(ySystematicForSpiralDuct2.NumberingType, systematicNumber);
                                                facilityEntity2.set_YSystematicNumberingType(ySystematicForSpiralDuct2.NumberingType, ySystematicForSpiralDuct2.NumberingType);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        YSystematics.FabricateDeleteEntities(facilityEntity2, value.NumberingType);
                                    }

                                    anyUpdated = true;
                                }
                            }
                        }
                    }
                }

                // After flushing, Clean runs on the edited set and that set replaces the field, so
                // later redraws and the command state use the edited systematics.
                if (anyUpdated)
                {
                    FlushUpdateEntities();
                    ySystematics.Clean();
                    this.ySystematics = ySystematics;
                    ShowRubber();
                }
            }
        }

        /// <summary>
        /// Rebuilds all labels. It removes the previous rubber items and then, when a viewport
        /// exists, collects the numbered entities, labels each one drawn in the current viewport
        /// and invalidates the view.
        /// </summary>
        private void ShowRubber()
        {
            DbEntities source = null;
            if (rubberItems != null)
            {
                foreach (RubberOfRouteText rubberItem in rubberItems)
                {
                    RemoveRubberItem(rubberItem);
                }

                rubberItems.Clear();
                // Without a viewport the old labels are still removed, but none are added and the
                // view is not invalidated.
                if (base.CurrentViewport != null)
                {
                    if (isSpiralDuctFabricate)
                    {
                        // The new YSystematics only supplies the filter callback for numbered
                        // spiral duct entities; the found set is then trimmed against the current
                        // viewport before labelling.
                        YSystematics ySystematics = new YSystematics(true);
                        source = FindEntities(ySystematics.FindEntitiesCallbackNumberingedForSpiralDuct);
                        YSystematics.RemoveBendRouteWithoutLongestPipe(ref source, base.CurrentViewport);
                        foreach (DbEntity value in source.Values)
                        {
                            if (value.IsDraw(base.CurrentViewport))
                            {
                                // Spiral duct labels are added to rubberItems inside
                                // AddRubberForSpiralDuct, so later passes and OnEnd remove them.
                                AddRubberForSpiralDuct(value);
                            }
                        }
                    }
                    else
                    {
                        // The filter is built for the current dialogNumberingType, so changing the
                        // type in the dialog changes which entities get pipe labels.
                        YSystematics ySystematics2 = new YSystematics(dialogNumberingType);
                        source = FindEntities(ySystematics2.FindEntitiesCallbackNumberinged);
                        YSystematics.RemoveBendRoute(ref source);
                        foreach (DbEntity value2 in source.Values)
                        {
                            if (value2.IsDraw(base.CurrentViewport))
                            {
                                RubberOfRouteText pipeRubberItem = GetPipeRubberItem(value2);
                                if (pipeRubberItem != null)
                                {
                                    AddRubberItem(pipeRubberItem);
                                    rubberItems.Add(pipeRubberItem);
                                }
                            }
                        }

                        // Joints are labelled in a second pass over all Joint entities,
                        // independent of the numbered filter; GetJointRubberItem decides which of
                        // them qualify.
                        source = FindEntities(typeof(ValleLia.Entities.Facility.Joint));
                        foreach (DbEntity value3 in source.Values)
                        {
                            if (value3.IsDraw(base.CurrentViewport))
                            {
                                RubberOfRouteText jointRubberItem = GetJointRubberItem(value3);
                                if (jointRubberItem != null)
                                {
                                    AddRubberItem(jointRubberItem);
                                    rubberItems.Add(jointRubberItem);
                                }
                            }
                        }
                    }

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Removes every label and empties the list but keeps the list object, so ShowRubber can
        /// still draw afterwards.
        /// </summary>
        private void DeleteRubber()
        {
            if (rubberItems != null)
            {
                foreach (RubberOfRouteText rubberItem in rubberItems)
                {
                    RemoveRubberItem(rubberItem);
                }

                rubberItems.Clear();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Returns a "name-number" label running from the pipe's start point to its end point, for
        /// a Pipe with a systematic name of dialogNumberingType that is not inside hide areas; any
        /// other entity gives null.
        /// </summary>
        private RubberOfRouteText GetPipeRubberItem(DbEntity ent)
        {
            ValleLia.Entities.Facility.Pipe pipe = ent as ValleLia.Entities.Facility.Pipe;
            if (pipe != null && !string.IsNullOrEmpty(pipe.get_SystematicName(dialogNumberingType)) && !pipe.ContainsHideAreas(base.CurrentViewport))
            {
                // The offset is half the outside size for pipe sizes, half the diameter for
                // circular ducts and zero otherwise; for example, an outside size of 60 gives an
                // OffsetY of 30.
                double labelOffset = 0.0;
                if (pipe.Size.IsPipeType())
                {
                    labelOffset = pipe.Size.Outside * 0.5;
                }
                else if (pipe.Size.IsCircleDuctType())
                {
                    labelOffset = pipe.Size.Diameter * 0.5;
                }

                Point startPoint = pipe.StartPoint;
                Point endPoint = pipe.EndPoint;
                RubberOfRouteText rubberOfRouteText = new RubberOfRouteText(startPoint, endPoint, pipe.get_SystematicName(dialogNumberingType) + "-" + pipe.get_SystematicNumber(dialogNumberingType));
                rubberOfRouteText.OffsetY = (float)labelOffset;
                rubberOfRouteText.TargetID = ent.ID;
                GC.KeepAlive(this);
                return rubberOfRouteText;
            }

            GC.KeepAlive(this);
            return null;
        }

        /// <summary>
        /// Only nipple joints with a systematic name and outside hide areas get a label, drawn
        /// between the points of chained items 1 and 2.
        /// </summary>
        private RubberOfRouteText GetJointRubberItem(DbEntity ent)
        {
            ValleLia.Entities.Facility.Joint joint = ent as ValleLia.Entities.Facility.Joint;
            if (joint != null && !string.IsNullOrEmpty(joint.get_SystematicName(dialogNumberingType)) && joint.IsNipple() && !joint.ContainsHideAreas(base.CurrentViewport))
            {
                RubberOfRouteText result;
                Point point = joint.get_ChainedItem(1).Point;
                Point point2 = joint.get_ChainedItem(2).Point;
                // Spiral duct unit joints also append the joint number, as
                // "name-number-jointNumber"; other joints show "name-number".
                if (joint.YFablicateSpiralDuctUnit)
                {
                    result = new RubberOfRouteText(point, point2, joint.get_SystematicName(dialogNumberingType) + "-" + joint.get_SystematicNumber(dialogNumberingType) + "-" + joint.get_SystematicJointNumber(dialogNumberingType));
                }
                else
                {
                    string text = joint.get_SystematicName(dialogNumberingType) + "-";
                    result = new RubberOfRouteText(point, point2, text + joint.get_SystematicNumber(dialogNumberingType));
                }

                result.TargetID = ent.ID;
                GC.KeepAlive(this);
                return result;
            }

            GC.KeepAlive(this);
            return null;
        }

        private void AddRubberForSpiralDuct(DbEntity ent)
        {
            if (ent != null)
            {
                RubberOfRouteText rubberOfRouteText = null;
                string flexibleDuctBendType = "Facility.PipeBend.FlexibleDuctBend";
                // Flexible duct bends never get a label.
                if (ent.EntityType == flexibleDuctBendType)
                {
                    GC.KeepAlive(this);
                    return;
                }

                // The exact type is compared, so subclasses of Pipe take the facility path instead
                // of the pipe path.
                if (ent.GetType() == typeof(ValleLia.Entities.Facility.Pipe))
                {
                    ValleLia.Entities.Facility.Pipe pipe = ent as ValleLia.Entities.Facility.Pipe;
                    bool skip = false;
                    if (pipe != null)
                    {
                        Point endPoint = pipe.EndPoint;
                        Point startPoint = pipe.StartPoint;
                        // Zero-length pipes are skipped, as are pipes that are not displayed as a
                        // primitive and are connected at both ends.
                        skip = startPoint.IsNear(endPoint) || (!pipe.IsDisplayPrimitive() && pipe.IsBothConnect());
                    }

                    if (!skip)
                    {
                        rubberOfRouteText = GetPipeRubberItemForSpiralDuct(ent);
                    }
                }
                else
                {
                    rubberOfRouteText = GetFacilityRubberItemForSpiralDuct(ent);
                }

                if (rubberOfRouteText != null)
                {
                    AddRubberItem(rubberOfRouteText);
                    rubberItems.Add(rubberOfRouteText);
                }
            }
        }

        private RubberOfRouteText GetPipeRubberItemForSpiralDuct(DbEntity ent)
        {
            ValleLia.Entities.Facility.Pipe pipe = ent as ValleLia.Entities.Facility.Pipe;
            if (pipe != null && !string.IsNullOrEmpty(pipe.get_SystematicName(dialogNumberingType)) && CurrentViewport != null && !pipe.ContainsHideAreas(base.CurrentViewport))
            {
                Point startPoint = pipe.StartPoint;
                Point endPoint = pipe.EndPoint;
                if (startPoint.IsNear(endPoint))
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // The text uses the name with sub code, unlike the pipe-mode label, which uses the
                // plain name.
                RubberOfRouteText rubberOfRouteText = new RubberOfRouteText(startPoint, endPoint, pipe.get_SystematicNameAndSubCode(dialogNumberingType) + "-" + pipe.get_SystematicNumber(dialogNumberingType));
                rubberOfRouteText.DuctMode = true;
                rubberOfRouteText.TargetID = ent.ID;
                rubberOfRouteText.DrawingTargetIDOnly = true;
                rubberOfRouteText.DispTriangle = true;
                GC.KeepAlive(this);
                return rubberOfRouteText;
            }

            GC.KeepAlive(this);
            return null;
        }

        private RubberOfRouteText GetFacilityRubberItemForSpiralDuct(DbEntity ent)
        {
            FacilityEntity facilityEntity = ent as FacilityEntity;
            // Entities flagged YFablicateDuctUnit, and non-facility entities, get no label.
            if (facilityEntity != null && !facilityEntity.YFablicateDuctUnit)
            {
                if (string.IsNullOrEmpty(facilityEntity.get_SystematicName(dialogNumberingType)))
                {
                    GC.KeepAlive(this);
                    return null;
                }

                // A label needs a systematic number other than -1 and a joint number other than 0.
                if (facilityEntity.get_SystematicNumber(dialogNumberingType) != -1 && facilityEntity.get_SystematicJointNumber(dialogNumberingType) != 0)
                {
                    if (CurrentViewport != null && facilityEntity.ContainsHideAreas(base.CurrentViewport))
                    {
                        GC.KeepAlive(this);
                        return null;
                    }

                    Point point = facilityEntity.BasePoint;
                    Point start = point;
                    // The direction defaults to the entity's Vector. With chained item 1 present
                    // it becomes the reverse of that item's vector, and when item 2's vector is
                    // not parallel to it, the X axis transformed by the viewport's reverse matrix
                    // is used instead.
                    Point point2 = facilityEntity.Vector;
                    if (facilityEntity.get_ChainedItem(1) != null)
                    {
                        point2 = -facilityEntity.get_ChainedItem(1).Vector;
                        if (facilityEntity.get_ChainedItem(2) != null && !facilityEntity.get_ChainedItem(2).Vector.IsParallel(point2))
                        {
                            point2 = Point.XVector;
                            if (CurrentViewport != null)
                            {
                                Matrix transformReverseMatrix = CurrentViewport.TransformReverseMatrix;
                                point2.op_MultiplicationAssignment(transformReverseMatrix);
                            }
                        }
                    }

                    // Because start was copied from point just above, this compares the base point
                    // with itself before the segment is rebuilt around the route information base
                    // point.
                    if (point.IsNear(start))
                    {
                        Point routeInfomationBasePoint = facilityEntity.GetRouteInfomationBasePoint(true);
                        // The half span defaults to 500 and otherwise is the mean distance from
                        // the route base point to the two chained points. Example: distances of
                        // 300 and 500 give 400, so the segment runs 400 each way along the
                        // direction.
                        double halfSpan = 500.0;
                        if (facilityEntity.get_ChainedItem(1) != null && facilityEntity.get_ChainedItem(2) != null)
                        {
                            Point point3 = facilityEntity.get_ChainedItem(1).Point;
                            Point point4 = facilityEntity.get_ChainedItem(2).Point;
                            halfSpan = (routeInfomationBasePoint.Distance(point3) + routeInfomationBasePoint.Distance(point4)) * 0.5;
                        }

                        Point v = point2 * halfSpan;
                        point = routeInfomationBasePoint - v;
                        Point v2 = point2 * halfSpan;
                        start = routeInfomationBasePoint + v2;
                    }

                    string text = facilityEntity.get_SystematicNameAndSubCode(dialogNumberingType) + "-" + facilityEntity.get_SystematicNumber(dialogNumberingType);
                    // The joint number is appended only when the sub code is empty; with a sub
                    // code the label is "nameAndSubCode-number".
                    if (string.IsNullOrEmpty(facilityEntity.get_SystematicSubCode(dialogNumberingType)))
                    {
                        string separator = "-";
                        text += separator + facilityEntity.get_SystematicJointNumber(dialogNumberingType);
                    }

                    RubberOfRouteText rubberOfRouteText = new RubberOfRouteText(point, start, text);
                    rubberOfRouteText.DuctMode = true;
                    rubberOfRouteText.TargetID = ent.ID;
                    rubberOfRouteText.DrawingTargetIDOnly = true;
                    rubberOfRouteText.DispTriangle = true;
                    GC.KeepAlive(this);
                    return rubberOfRouteText;
                }

                GC.KeepAlive(this);
                return null;
            }

            GC.KeepAlive(this);
            return null;
        }
    }
}
