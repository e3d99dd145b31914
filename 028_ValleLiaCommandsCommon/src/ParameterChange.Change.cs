using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Message = ValleLia.Application.Message;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using Layer = ValleLia.Drawing.Layer;
using LayerEntity = ValleLia.Entities.Drawing.Layer;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Common
{
    public partial class ParameterChange
    {
        /// <summary>The layer made in the layer dialog for a new-layer change (layer ID 0).</summary>
        private Layer createdLayer;

        /// <summary>
        /// The value "Spuit" of the layer lets the user pick the element whose layer is taken
        /// (OnSpuitedEntity); any other value is written at once and the command ends.
        /// </summary>
        public override void OnStart()
        {
            if (parameter == "LayerID" && value == "Spuit")
            {
                StartSpuit("LayerID", "参照する要素を選択します", null);
                return;
            }
            List<uint> ids = null;
            // As in OnSpuitedEntity: a second run leaves out the elements that failed the first.
            if (!ChangeParameter(ref ids))
            {
                ChangeParameter(ref ids);
                if (ids.Count > 0)
                {
                    Message.Error(string.Format("{0}個の要素が処理できませんでした。", ids.Count.ToString()));
                }
            }
            CommandEnd();
        }

        /// <summary>
        /// Writes the value onto the elements. On the first run (ids null) the elements whose
        /// values fail their check are collected into ids, the run is cancelled and false is
        /// returned; the second run skips them. Renames of layouts and viewports, a new layer
        /// (layer ID 0, through the layer dialog) and the data link sheet number take their own
        /// paths; a dialog cancelled changes nothing.
        /// </summary>
        private bool ChangeParameter(ref List<uint> ids)
        {
            bool first = ids == null;
            if (first)
            {
                ids = new List<uint>();
            }
            if (entities == null || entities.Count == 0)
            {
                return true;
            }
            if (parameter == "DataLinkPageNo")
            {
                UpdateDataLinkPageNo();
                return true;
            }
            if ((parameter == "Name" || parameter == "NameForProperty") && !ChangeViewportNameParameter())
            {
                return true;
            }
            if (parameter == "LayerID" && (createdLayer != null || StringConvert.ToUInt32(value) == 0))
            {
                if (createdLayer == null)
                {
                    createdLayer = ShowLayerSettingDialog(entities);
                    if (createdLayer == null)
                    {
                        return true;
                    }
                }
                // A first run cancelled for failing elements drops the new layer with its other
                // changes, so the second run adds it again.
                if (FindEntity(StringConvert.ToUInt32(value)) == null)
                {
                    value = CreateLayerEntity(createdLayer).ToString();
                }
            }
            if (first)
            {
                AddModlueEntities();
            }

            Dictionary<string, DbEntities> targets = entitiesRerParameter;
            if (targets == null)
            {
                targets = new Dictionary<string, DbEntities>();
                targets[parameter] = entities;
            }
            string baseParameter = parameter;
            bool result = true;
            foreach (KeyValuePair<string, DbEntities> target in targets)
            {
                parameter = target.Key;
                DbEntities targetEntities = new DbEntities();
                targetEntities.Add(target.Value);
                result = ChangeEntities(targetEntities, first, ids);
                if (!result)
                {
                    break;
                }
            }
            parameter = baseParameter;
            if (!result)
            {
                return true;
            }
            if (first && ids.Count > 0)
            {
                CancelUpdateEntities();
                return false;
            }
            FlushUpdateEntities();
            return true;
        }

        /// <summary>
        /// Writes the current parameter onto the elements. Single/double switches go through the
        /// containers; other values are set element by element (routes first), carried to the
        /// linked routes of fittings, and the containers of the changed elements are laid out
        /// again. False when a second run meets an error (reported, changes cancelled).
        /// </summary>
        private bool ChangeEntities(DbEntities targetEntities, bool first, List<uint> ids)
        {
            DbEntities others = null;
            if (parameter == "DoubleSingle")
            {
                DbEntities selected = GetEntitiesWithSingleLine(selectEntity);
                if (selected == null || selected.Count == 0)
                {
                    selected = targetEntities;
                }
                Dictionary<uint, DbEntities> containers = ReplaceSingleEntity(Container.GetContainerEntities(selected, ref others));
                ChangeDoubleSingle(containers, first, ref ids);
                targetEntities = others;
            }
            else
            {
                AddWedgeRoute(parameter, ref targetEntities);
                if (IsSizeParameter(parameter) && !IsUnfixedSizeSet(parameter, value))
                {
                    // RemoveEntities keeps the container members only; the other elements stay.
                    Container.GetContainerEntities(targetEntities, ref others);
                    RemoveEntities(ref targetEntities);
                    targetEntities.Add(others);
                }
                RemakeAttributeSortEntities(targetEntities);
                // The beam's old height is read before the value is written.
                BeamParameterChangeWithBeamPenetrationArea(parameter, value, targetEntities);
            }

            StringCollection errors = new StringCollection();
            foreach (DbEntity ent in targetEntities.Values)
            {
                if (!first && ids.Contains(ent.ID))
                {
                    continue;
                }
                if (valueIsPoint)
                {
                    ent.SetPointParameter(parameter, value);
                }
                else
                {
                    ent.SetParameter(parameter, value);
                }
                if (!ent.CheckParameters(errors))
                {
                    if (!first)
                    {
                        Message.Error(errors);
                        CancelUpdateEntities();
                        return false;
                    }
                    ids.Add(ent.ID);
                }
            }
            if (parameter == "DoubleSingle")
            {
                return true;
            }

            UserParameterMove(Container.GetContainerEntities(targetEntities), false);
            UpdateFacilityItemSideRoutes(targetEntities);
            if (parameter == "AirVolume")
            {
                UpdateAirVolume(targetEntities);
            }
            else if (parameter == "PartsCode")
            {
                EchoMachineNumberLinkeds(targetEntities, value);
            }
            else if (parameter == "ZoneName")
            {
                UpdateRoomSetting(value);
            }
            else if (parameter == "BoardTerritoryName")
            {
                UpdateBoardTerritorySetting(value);
            }
            return true;
        }

        /// <summary>
        /// The size parameters whose change reaches the routes joined to the element.
        /// </summary>
        private static bool IsSizeParameter(string parameter)
        {
            return parameter == "PipeSize" || parameter == "Duct_W" || parameter == "Duct_H" || parameter == "Duct_Phi"
                || parameter == "ElBusductSize" || parameter == "RefrigerantSize";
        }

        /// <summary>
        /// Adds the layer made in the layer dialog to the drawing and returns its ID.
        /// </summary>
        private uint CreateLayerEntity(Layer newLayer)
        {
            LayerEntity layer = (LayerEntity)CreateEntity(typeof(LayerEntity));
            layer.Name = newLayer.Name;
            layer.GroupName = newLayer.GroupName;
            layer.Category = newLayer.Category;
            layer.PurposeID = newLayer.PurposeID;
            layer.PartsSubSetID = newLayer.PartsSubSetID;
            layer.PenColor = newLayer.PenColor;
            layer.PenPattern = newLayer.PenPattern;
            layer.PenWidth = newLayer.PenWidth;
            layer.SinglePenPattern = newLayer.SinglePenPattern;
            layer.SinglePenWidth = newLayer.SinglePenWidth;
            layer.CGColor = newLayer.CGColor;
            layer.UseNotSearchColor = newLayer.UseNotSearchColor;
            layer.NotSearchColor = newLayer.NotSearchColor;
            layer.SearchPoint = newLayer.SearchPoint;
            layer.HideOfCreateLayout = newLayer.HideOfCreateLayout;
            return layer.ID;
        }
    }
}
