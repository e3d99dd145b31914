using System;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity
    {
        /// <summary>
        /// The text that the tool tips add after a part's own lines: each custom property that
        /// applies to this part and holds a value, one "name：value" line each.
        /// </summary>
        protected string GetAddToolTipMessage()
        {
            string message = "";
            if (!this.EnableCustomProperty || this.CustomPropertySettings == null)
            {
                return message;
            }

            foreach (CustomPropertySetting setting in this.CustomPropertySettings)
            {
                if (!setting.ContainsEntityType(EntityType))
                {
                    continue;
                }

                string value = this.get_CustomProperty(setting.CategoryKey, setting.PropertyName);
                if (!string.IsNullOrEmpty(value))
                {
                    message += "\n" + setting.PropertyName + "：" + value;
                }
            }

            GC.KeepAlive(this);
            return message;
        }

        /// <summary>
        /// Whether the drawing shows this part's insulation: only where the part takes insulation
        /// and has a thickness. Parts that never draw it override this.
        /// </summary>
        protected virtual bool IsDisplayInsulation()
        {
            return EnablePropertyInsulation && InsulationThickness > 0.0;
        }

        /// <summary>
        /// A plain single line from s to e.
        /// </summary>
        protected ValleLia.Primitives.Primitive GetPrimitivesSingleLine(ValleLia.Math.Point s, ValleLia.Math.Point e)
        {
            var line = new ValleLia.Primitives.Line();
            line.Shape.S = s;
            line.Shape.E = e;
            return line;
        }
        /// <summary>
        /// Grips that stretch a run along its axis from its open ends: "EdgePointS" at end 1 and
        /// "EdgePointE" at end 2, each towards the other end, as ModifyOnAxis takes them. An end
        /// that the container joins to another part keeps its place and gets none.
        /// </summary>
        protected void AddModifyOnAxisTrackers(Trackers trackers, IDrawingSurface drawingSurface, ContainerNode containerNode)
        {
            ChainedItem start = get_ChainedItem(1);
            ChainedItem end = get_ChainedItem(2);
            if (trackers == null || start == null || end == null)
            {
                return;
            }

            for (short no = 1; no <= 2; no++)
            {
                if (containerNode != null)
                {
                    ContainerNode neighbour = containerNode.GetNodeOfPortNoSide(no);
                    if (neighbour != null && neighbour.ID != 0)
                    {
                        continue;
                    }
                }

                ChainedItem item = (no == 1) ? start : end;
                ChainedItem other = (no == 1) ? end : start;
                Tracker tracker = CreateModifyOnAxisTracker(drawingSurface, (no == 1) ? "EdgePointS" : "EdgePointE", item.Point, item.Project(other.Point), item.Vector);
                if (tracker != null)
                {
                    trackers.Add(tracker);
                }
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// The insulation of the part for the IFC export: the insulation outline of each of its
        /// primitives (GetInsulationPrimitive). Null when the part has no insulation or none of
        /// its primitives gives one.
        /// </summary>
        protected ValleLia.Primitives.PrimitiveList GetIfcInsulationPrimitiveListIFCExport(IDrawingSurface drawingSurface, ValleLia.Math.DivideSetting divide)
        {
            if (!EnablePropertyInsulation || InsulationThickness <= 0.0)
            {
                return null;
            }

            ValleLia.Primitives.Primitives primitives = GetPrimitives(drawingSurface);
            if (primitives == null)
            {
                return null;
            }

            var list = new ValleLia.Primitives.PrimitiveList();
            foreach (string key in primitives.Keys)
            {
                ValleLia.Primitives.Primitive insulation = GetInsulationPrimitive(key, primitives[key], drawingSurface);
                if (insulation != null)
                {
                    list.Add(insulation);
                }
            }

            GC.KeepAlive(this);
            return list.Count > 0 ? list : null;
        }
        /// <summary>
        /// Grips that start a new pipe or duct from each open end (an end the part is not joined
        /// at), shown offset from the end by offset along its outward direction. A spiral duct end
        /// gets the spiral duct grip.
        /// </summary>
        protected void OffsetPipeCreateTracker(Trackers trackers, double offset, IDrawingSurface drawingSurface)
        {
            if (trackers == null || ChainedItems == null)
            {
                return;
            }

            foreach (ChainedItem item in ChainedItems.Dictionary.Values)
            {
                if (!item.ConnectEnd)
                {
                    continue;
                }

                ValleLia.Math.Point shown = item.Point + item.Vector * offset;
                Tracker tracker;
                if (IsDuct() && item.Size != null && FacilityItems.Size.IsSpiralDuctCategory(item.Size.Category))
                {
                    tracker = CreateSpiralCreateTracker(drawingSurface, ID, item.No, shown, item.Point);
                }
                else
                {
                    tracker = CreatePipeCreateTracker(drawingSurface, ID, item.No, shown, item.Point);
                }

                if (tracker != null)
                {
                    trackers.Add(tracker);
                }
            }

            GC.KeepAlive(this);
        }
        #region 加工番号（番号付けの種類を問わないもの）
        /// <summary>
        /// The fabrication name of the part (the numbering kind NoSet), as the unit chart and the
        /// fabrication lists read it.
        /// </summary>
        public string SystematicName
        {
            get { return get_SystematicName(YFabricateData.NumberingTypeFlag.NoSet); }
            set { set_SystematicName(YFabricateData.NumberingTypeFlag.NoSet, value); }
        }

        /// <summary>
        /// The fabrication number of the part (NoSet).
        /// </summary>
        public short SystematicNumber
        {
            get { return get_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet); }
            set { set_SystematicNumber(YFabricateData.NumberingTypeFlag.NoSet, value); }
        }

        /// <summary>
        /// The joint number of the part within its spiral duct unit (NoSet).
        /// </summary>
        public short SystematicJointNumber
        {
            get { return get_SystematicJointNumber(YFabricateData.NumberingTypeFlag.NoSet); }
            set { set_SystematicJointNumber(YFabricateData.NumberingTypeFlag.NoSet, value); }
        }

        /// <summary>
        /// Whether the part is fabricated as a duct unit (YFablicateDuctUnit).
        /// </summary>
        public bool FablicateDuctUnit
        {
            get { return YFablicateDuctUnit; }
            set { YFablicateDuctUnit = value; }
        }

        /// <summary>
        /// Whether the part is fabricated as a spiral duct unit (YFablicateSpiralDuctUnit).
        /// </summary>
        public bool FablicateSpiralDuctUnit
        {
            get { return YFablicateSpiralDuctUnit; }
            set { YFablicateSpiralDuctUnit = value; }
        }
        #endregion
    }
}
