/*
 * Adds the opening that a fixture cuts into its parent wall. This happens only when both the
 * fixture and the wall have already been exported. The opening solid is built from the wall's
 * fixture-opening box and created against the wall element, and the fixture is then related as
 * filling it. Any other entity passes through without effect.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.Architecture;
using ValleLia.Primitives;

namespace ValleLia.Commands.IFCdirect
{
    public partial class IfcFileExport
    {
        /// <summary>
        /// 器具に関する情報を追加します。
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <param name="createIfcEntities"></param>
        public void AddFixtureOpening(DbEntity dbEntity, Dictionary<uint, IfcEntity> createIfcEntities)
        {
            //"建具"
            Fixture fixture = dbEntity as Fixture;
            AWall wall = fixture != null ? fixture.GetParentWall() : null;
            // Both the fixture and its wall must already be in createIfcEntities, keyed by entity
            // ID. If either is missing, no opening is made.
            if (fixture != null && wall != null)
            {
                IfcEntity fixtureIfcEntity = null;
                if (!createIfcEntities.TryGetValue(fixture.ID, out fixtureIfcEntity))
                {
                    GC.KeepAlive(this);
                    return;
                }
                IfcEntity wallIfcEntity = null;
                if (!createIfcEntities.TryGetValue(wall.ID, out wallIfcEntity))
                {
                    GC.KeepAlive(this);
                    return;
                }
                // The opening volume comes from the wall as a Cube. It becomes the only primitive
                // of the opening's export data, which is flagged IsOpening and uses this export's
                // division setting.
                ValleLia.Primitives.Cube fo = wall.GetFixtureOpening(fixture);

                //開口を追加
                IfcExportData fixtureData = new IfcExportData();

                // The wall's external reference is copied only when it is set (positive), so the
                // opening gets the same external base-point offset as the wall.
                if (wall.ExternalID > 0)
                {
                    fixtureData.ExternalID = wall.ExternalID;
                    fixtureData.ExternalBasePoint = wall.ExternalBasePoint;
                }

                fixtureData.Divide = this.Divide;
                fixtureData.IsOpening = true;
                // The opening is placed at the center of the box's lower shape and takes the
                // wall's orientation.
                fixtureData.BasePoint = fo.ShapeOfLower.Center;
                fixtureData.Normal = wall.Normal;
                fixtureData.Vector = wall.Vector;
                PrimitiveList primList = new PrimitiveList();
                fixtureData.PrimList = primList;
                fixtureData.PrimList.Add(fo);
                
                // The opening has to exist before the fill relation can reference it.
                IfcEntity opening = CreateOpeningInstance(wall, fixtureData, wallIfcEntity);
                AddRelFillsElement(opening, fixtureIfcEntity);
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
    }
}
