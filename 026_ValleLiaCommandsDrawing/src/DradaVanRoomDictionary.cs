/*
 * Finds the room that holds a facility entity and caches the answer under the entity key.
 * Initialize loads the zone list, and it must run before any lookup. The entity's base point plus
 * its external base point is tested against each zone's simple range, or against the ceiling-space
 * band above that room. The room entity is then fetched and checked with IsInSidePoint using that
 * point, made relative to the room's own base point.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using ValvavanZone = ValleLia.Entities.General.Zone;
using ValleLiaMath = ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
    public class DradaVanRoomDictionary
    {

        private Database database;
        private List<Zone> rooms;
        /// <summary>
        /// Also stores null results, so an entity with no room is looked up only once.
        /// </summary>
        private EntityKeyDictionary<ValvavanZone> cache;


        public DradaVanRoomDictionary()
        {
            cache = new EntityKeyDictionary<ValvavanZone>();
        }
        public void Initialize(Database database)
        {
            this.database = database;
            this.rooms = database.GetZoneList("___ROOM___", true);
        }
        /// <summary>
        /// Fills the cache on a miss; later calls for the same entity key return the stored room or
        /// null.
        /// </summary>
        public ValvavanZone GetBelongRoomEntity(FacilityEntity fent)
        {
            if (!cache.ContainsKey(fent.EntityKey))
            {
                cache[fent.EntityKey] = GetBelongRoomEntityRaw(fent);
            }
            return cache[fent.EntityKey];
        }
        private ValvavanZone GetBelongRoomEntityRaw(FacilityEntity fent)
        {
            Point p1 = fent.ExternalBasePoint;
            // World position, found by offsetting the base point by the external base point.
            Point point = fent.BasePoint + p1;
            foreach (Zone zone in rooms)
            {
                if (!zone.SimpleRange.Contains(point))
                {
                    bool inCeilingSpace = false;
                    ////////////////////////////////////////
                    // 直下階の処理
                    Zone.Range mem = zone.SimpleRange;
                    // 部屋天井高
                    double zMax = mem.Max.Z;
                    // 床潜り天井高。
                    double zAdd = database.FloorHeightSetting.GetCeilingSpaceHeight(zMax);
                    // 床潜りが限定高さ内なら
                    if (!Calc.IsNearValue(zAdd, zMax))
                    {
                        // 部屋レンジを拡張して
                        Zone.Range clone = mem;
                        // Sets the range's Z limits to run from the room ceiling up to the
                        // ceiling-space height. For example, a ceiling at 3.0 and a ceiling-space
                        // height of 3.6 test Z from 3.0 to 3.6.
                        clone.Min.Z = zMax;
                        clone.Max.Z = zAdd;
                        // 天井とエンティティ基点なら処理OK.
                        if (clone.Contains(point) && !Calc.IsNearValue(zAdd, point.Z))   //機器基点は、天井スラブ上にある場合がある
                        {
                            inCeilingSpace = true;
                        }
                    }
                    ////////////////////////////////////////

                    if (!inCeilingSpace)
                    {
                        continue;
                    }
                }

                // The range test is coarse, so the room entity's own shape decides. The first zone
                // in list order that passes both tests is returned.
                ValvavanZone room = database.FindEntity(zone.ExternalID, zone.ID) as ValvavanZone;
                if (room != null)
                {
                    Point p2 = room.ExternalBasePoint;
                    Point p0 = point - p2;
                    if (room.IsInSidePoint(p0))
                    {
                        return room;
                    }
                }
            }
            // Reached when no zone passes; GetBelongRoomEntity caches this null.
            return null;
        }
    }
}
