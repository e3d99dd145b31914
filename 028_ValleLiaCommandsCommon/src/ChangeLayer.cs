/*
 * Implements a command that moves entities to another layer, using the CommandCommon lifecycle
 * hooks. OnInitialize keeps the caller's selection and sets ObjectStart when it already holds
 * items. OnStart shows the prompt and hands that selection to SelectItem, and OnEnd clears it.
 * OnBack undoes while FlushCount is above zero and ends the command otherwise. Private helpers
 * order Purpose entities, add bend-route members to an entity set, decide whether a facility
 * entity may move to a target layer, and apply a new layer ID after updating route information.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using Layer = ValleLia.Drawing.Layer;

namespace ValleLia.Commands.Common
{
    public class ChangeLayer : CommandCommon
    {
        /// <summary>
        /// Set in OnInitialize and used by OnStart and OnEnd, so OnInitialize must run first or
        /// OnEnd's Clear call throws on null.
        /// </summary>
        private SelectEntity selectEntity = null;

        public ChangeLayer()
        {
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // A non-empty incoming selection marks the command as starting with objects already
            // chosen.
            ObjectStart = selectEntity.Count > 0;
            this.selectEntity = selectEntity;
            return true;
        }

        public override void OnStart()
        {
            OperationMessage = "レイヤーを変更する要素を指定します";
            SelectItem = this.selectEntity;
            return;
        }

        public override void OnEnd()
        {
            selectEntity.Clear();
            GC.KeepAlive(this);
        }

        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnBack()
        {
            // Back first undoes flushed steps one per call, and only ends the command once nothing
            // flushed remains.
            if (FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                CommandEnd();
            }
            return;
        }

        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }


        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        /// <summary>
        /// Returns every Purpose entity. Those whose PurposeType matches an item name come first,
        /// in PurposeList order, and unmatched ones follow in database order. Example: item names
        /// A, B and purposes typed B, X, A give A, B, X.
        /// </summary>
        private List<Purpose> GetPurposes()
        {
            List<Purpose> purposes = new List<Purpose>();
            List<string> registedTypes = new List<string>();
            foreach (PurposeCategory category in Application.PurposeList)
            {
                foreach (PurposeItem item in category)
                {
                    registedTypes.Add(item.Name);
                }
            }
            DbEntities pen = FindEntities(typeof(Purpose));
            List<Purpose> purps = new List<Purpose>();
            foreach (Purpose purp in pen.Values)
            {
                purps.Add(purp);
            }

            foreach (string typ in registedTypes)
            {
                for (int i = 0; i < purps.Count; i++)
                {
                    if (purps[i].PurposeType == typ)
                    {
                        purposes.Add(purps[i]);
                        // Removing the match and stepping i back checks the element that shifted
                        // into slot i. It also keeps a purpose from being added twice if a name
                        // repeats in the list.
                        purps.RemoveAt(i);
                        i--;
                    }
                }
            }
            for (int i = 0; i < purps.Count; i++)
            {
                purposes.Add(purps[i]);
            }
            GC.KeepAlive(this);
            return purposes;
        }

        /// <summary>
        /// Extends entities with the bend-route entities of each facility entity in it, and reports
        /// whether its count grew.
        /// </summary>
        private bool AddBendRouteEntities(DbEntities entities)
        {
            int orgCnt = entities.Count;
            var hash = new DbEntities();
            foreach (var ent in entities.Values)
            {
                FacilityEntity fent = ent as FacilityEntity;
                // Facilities already gathered through an earlier route are skipped, so each route
                // is fetched once.
                if (fent != null && !hash.Contains(fent.ID))
                {
                    DbEntities rentities = fent.GetBendRouteEntities();
                    // A route of a single entity adds nothing and is ignored.
                    if (rentities != null && rentities.Count > 1)
                    {
                        hash.Add(rentities);
                    }
                }
            }

            // Additions are applied after the first loop, so entities is not changed while its
            // Values are being enumerated.
            foreach (DbEntity rent in hash.Values)
            {
                entities.Add(rent);
            }
            GC.KeepAlive(this);
            return orgCnt != entities.Count;
        }

        /// <summary>
        /// Returns false if either argument is null. Only facility entities with a nonzero
        /// ContainerID and IsUpPurposeLayer true are restricted, and every other entity passes.
        /// </summary>
        private bool CheckLayer(Entity ent, Layer toLayer)
        {
            if (ent != null && toLayer != null)
            {
                FacilityEntity fent = ent as FacilityEntity;
                if (fent != null && fent.ContainerID != 0 && fent.IsUpPurposeLayer())
                {
                    Layer befLayer = Layers.FindLayer(ent.LayerID);
                    // An entity whose current layer cannot be found is refused without a message.
                    if (befLayer == null)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    if (toLayer.ID == befLayer.ID)
                    {
                        return true;
                    }
                    else if (toLayer.Category == Layer.LayerCategory.PipeAndDuct)
                    {
                        // Between two PipeAndDuct layers, the move is allowed when both purposes
                        // are missing, or when both exist and agree on duct, pipe and purpose
                        // type.
                        if (befLayer.Category == Layer.LayerCategory.PipeAndDuct)
                        {
                            Purpose toPurpose = FindEntity(toLayer.PurposeID) as Purpose;
                            Purpose befPurpose = FindEntity(befLayer.PurposeID) as Purpose;
                            if (toPurpose == null)
                            {
                                if (befPurpose == null)
                                {
                                    return true;
                                }
                            }
                            else if (befPurpose != null &&
                                    toPurpose.IsDuct() == befPurpose.IsDuct() &&
                                    toPurpose.IsPipe() == befPurpose.IsPipe() &&
                                    toPurpose.GetPurposeType() == befPurpose.GetPurposeType())
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                            // Otherwise the entity's own list of available layer IDs decides, with
                            // an error message on refusal.
                            if (fent.IsAvailableLayerID(toLayer.ID))
                            {
                                GC.KeepAlive(this);
                                return true;
                            }
                            else
                            {
                                Message.Stock.Error("設備のレイヤーで、変更できないものがありました。配管をダクトに変更したり、電気に変更することはできません。");
                                GC.KeepAlive(this);
                                return false;
                            }
                        }
                        else
                        {
                            // Moving from a layer of another category into PipeAndDuct is allowed.
                            return true;
                        }
                    }
                    else
                    {
                        // A different target layer outside PipeAndDuct is refused with an error
                        // message.
                        Message.Stock.Error("系統に含まれる要素のレイヤーを分類が異なるレイヤーに変更することはできません。");
                        GC.KeepAlive(this);
                        return false;
                    }
                }
                GC.KeepAlive(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Route information is updated with the old and new IDs before the overload runs. The name
        /// passed on comes from the layer found for ent.LayerID at that point, or is empty when
        /// none is found.
        /// </summary>
        private void SetLayer(DbEntity ent, UInt32 layerID)
        {
            UpdateRouteInfomationLayerID(ent, ent.LayerID, layerID);
            Layer layer = Layers.FindLayer(ent.LayerID);

            if (layer != null)
            {
                SetLayer(ent, layerID, layer.Name);
            }
            else
            {
                SetLayer(ent, layerID, "");
            }
        }
    }
}
