/*
 * Helpers used while creating elements. ConvertExportBasePoint shifts fixture and wall base points
 * to the corner the exported geometry uses. GetIfcEntityInfoValueType maps schema type names to
 * attribute value kinds. GetEntityTreePropertyValue collects the tree leaves an entity belongs to.
 * IsSystemPsetName decides which set names are reserved for generated sets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    public partial class IfcFileExport
    {
        /// <summary>
        /// 配置基準点
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="expData"></param>
        private void ConvertExportBasePoint(Entity entity, IfcExportData expData)
        {
            // Exact type match, so subclasses of Fixture or AWall are not adjusted.
            if (entity.GetType() == typeof(Fixture))
            {
                var wall = (Fixture)entity;
                // Fixture base shifts back half the thickness and half the breadth including
                // frame; framed windows also shift by the frame width.
                Point vec = wall.YVector * wall.Thickness * 0.5;
                // Worked example: thickness 200 and breadth 1000 move the base point back by 100
                // along YVector and by 500 along Vector.
                Point loc = wall.Vector * wall.BreadthIncludeFrame * 0.5;
                loc += vec;
                expData.BasePoint -= loc;
                if (wall.FixtureCategory == Fixture.FixtureCategoryFlags.Window && wall.HaveFrame)
                {
                    Point normal = wall.Normal * wall.FrameWidth;
                    expData.BasePoint -= normal;
                }
            }
            else if (entity.GetType() == typeof(AWall))
            {
                AWall wall = (AWall)entity;

                Point loc, loc2;
                loc = wall.BasePoint;
                // A wall's base point moves by the offset from its base point to the left point of
                // its lower shape.
                loc2 = wall.get_LeftPointOfLower(true) - loc;
                expData.BasePoint += loc2;
            }
            GC.KeepAlive(this);
        }

        private IfcEntityInfoValueType GetIfcEntityInfoValueType(string typeName)
        {
            // Anything not listed, including a null or empty name, is written as ENUM.
            IfcEntityInfoValueType type = IfcEntityInfoValueType.ENUM;
            if (string.IsNullOrEmpty(typeName))
            {
                GC.KeepAlive(this);
                return IfcEntityInfoValueType.ENUM;
            }
            switch (typeName)
            {
                case "IfcPositiveLengthMeasure":
                case "IfcAreaMeasure":
                    type = IfcEntityInfoValueType.DOUBLE;
                    break;
                case "IfcLabel":
                case "IfcText":
                    type = IfcEntityInfoValueType.STRING;
                    break;
                case "BOOLEAN":
                    type = IfcEntityInfoValueType.BOOLEAN;
                    break;
            }
            GC.KeepAlive(this);
            return type;
        }

        private void GetEntityTreePropertyValue(List<string> list, EntityTreeNode node, Entity entity)
        {
            // At a leaf with IDs, the entity counts only if its external ID is present and that
            // group holds its ID. The name is added with each '|' turned into '\', so "A|B"
            // becomes "A\B". Inner nodes are searched recursively.
            if (node.Nodes.Count == 0 && node.Ids != null)
            {
                if (node.Ids.ContainsKey(entity.ExternalID))
                {
                    if (node.Ids[entity.ExternalID].Contains(entity.ID))
                    {
                        list.Add(node.Name.Replace("|", "\\"));
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return;
                }
            }

            foreach (EntityTreeNode childNode in node.Nodes)
            {
                GetEntityTreePropertyValue(list, childNode, entity);
            }
        }

        #region IsSystemPsetName

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSystemPsetName(string psetName)
        {
            // Reserved names are anything starting with the current standard prefix or the
            // configured prefix, plus the two fixed luminous-planner set names.
            if (psetName.StartsWith(PsetBEBridge_Hedder))
            {
                GC.KeepAlive(this);
                return true;
            }
            if (psetName.StartsWith(ExportSettings.PsetSettings.PrefixRebroPset))
            {
                GC.KeepAlive(this);
                return true;
            }
            switch (psetName)
            {
                case "Pset_Lorvolin":
                case "Lorvolin_LP":
                    GC.KeepAlive(this);
                    return true;
            }
            return false;
        }

        #endregion IsSystemPsetName
    }
}
