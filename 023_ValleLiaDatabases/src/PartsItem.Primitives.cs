using System;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Primitives;

namespace ValleLia.Databases
{
    using Primitives = ValleLia.Primitives.Primitives;

    public partial class PartsItem
    {
        /// <summary>
        /// Of the given view masks, those that at least one figure part of the item is shown in,
        /// combined; None when the item has no such figure.
        /// </summary>
        public Part.ViewMaskFlags CheckPrimitiveByViewMasks(Part.ViewMaskFlags[] masks)
        {
            Part.ViewMaskFlags result = Part.ViewMaskFlags.None;
            Dictionary<string, Part> parts = this.Parts;
            if (parts == null || masks == null)
            {
                return result;
            }
            foreach (Part.ViewMaskFlags mask in masks)
            {
                foreach (Part part in parts.Values)
                {
                    if (part.Primitive != null && (part.ViewMask & mask) != 0)
                    {
                        result |= mask;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies of the item's figures: those shown in the view mask (all with None) and, when
        /// names are given, only those of the names (a group figure "Grp..._name" counts as the
        /// name). The copies may be changed freely. For a parametric item the values of the
        /// parameter are worked into the figures: the folder's formulas give each figure's values
        /// under "Prim.<figure name>.".
        /// </summary>
        public Primitives GetPrimitives(Part.ViewMaskFlags mask, string[] names, ValueParameter valueParameter)
        {
            Primitives primitives = new Primitives();
            Dictionary<string, Part> parts = this.Parts;
            if (parts == null)
            {
                return primitives;
            }
            Tools.SettingsProvider parametric = null;
            if (valueParameter != null && valueParameter.Parameter != null && this.IsParametric && this.ParametricValues != null)
            {
                Tools.SettingsProvider parameter = new Tools.SettingsProvider();
                foreach (string key in valueParameter.Parameter.Keys)
                {
                    parameter.set_String(key, valueParameter.Parameter[key]);
                }
                parametric = this.GetParametricParameter(parameter);
            }
            foreach (KeyValuePair<string, Part> pair in parts)
            {
                Part part = pair.Value;
                if (part == null || part.Primitive == null)
                {
                    continue;
                }
                if (mask != Part.ViewMaskFlags.None && !part[mask])
                {
                    continue;
                }
                if (names != null && !IsNamedPrimitive(pair.Key, names))
                {
                    continue;
                }
                Primitive primitive = part.Primitive.Clone();
                if (parametric != null)
                {
                    primitive.SetParameter("Prim." + pair.Key + ".", parametric);
                }
                primitives.Add(pair.Key, primitive);
            }
            GC.KeepAlive(this);
            return primitives;
        }

        /// <summary>
        /// The figures shown in the view mask, placed as the alignment says.
        /// </summary>
        public Primitives GetPrimitives(PartsAlignmentInfo info, Part.ViewMaskFlags mask, ValueParameter valueParameter, IDrawingSurface drawingSurface)
        {
            return this.GetPrimitives(info, mask, valueParameter);
        }

        /// <summary>
        /// A copy that shares the item's data and figures: only the figure parts (their names and
        /// view masks) are its own, so they can be taken out or masked differently while the
        /// primitives stay shared, unlike Clone.
        /// </summary>
        public PartsItem SimpleClone()
        {
            PartsItem item = (PartsItem)this.MemberwiseClone();
            Dictionary<string, Part> parts = this.Parts;
            item.parts = null;
            if (parts != null)
            {
                item.parts = new Dictionary<string, Part>();
                foreach (KeyValuePair<string, Part> pair in parts)
                {
                    item.parts[pair.Key] = pair.Value.SimpleClone();
                }
            }
            GC.KeepAlive(this);
            return item;
        }

        private static bool IsNamedPrimitive(string key, string[] names)
        {
            foreach (string name in names)
            {
                if (key == name || (key.StartsWith("Grp") && key.EndsWith("_" + name)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
