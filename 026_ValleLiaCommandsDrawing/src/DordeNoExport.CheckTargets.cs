/*
 * Gathers the drawing entities that each export check works on, and turns the fire-penetration set
 * into crossing records. Each target helper comes in a pair that applies the same type and key
 * filters: one scans a given Database, such as an external reference database, and the other scans
 * the command's own drawing through this.get_Entities. GetEntitiesForFirePenetrationCheck picks
 * its source from the export panel settings. When an export viewport is set, it keeps only
 * entities that pass IsDrawCheck. It then passes the result to
 * ContainsOnlyTargetEntityForFirePenetrationCheck, which pairs routes with fire compartments.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using FireCompartment = ValleLia.Entities.Architecture.FireCompartment;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing {
    /// <summary>
    /// DordeNo連携エクスポートクラス
    /// </summary>
    public partial class DordeNoExport : Command {
        /// <summary>
        /// Builds the fire-penetration records for export. The entity source depends on the panel,
        /// and the viewport filter runs before the crossing computation, so routes and compartments
        /// hidden from the viewport produce no records.
        /// </summary>
        private List<System.Tuple<string, DbEntity, Point, DbEntity>> GetEntitiesForFirePenetrationCheck() {
            List<DbEntity> entityList = new List<DbEntity>();

            // Current-view mode scans every qualifying entity in the drawing rather than the
            // user's selection.
            if (this.exportPanel.IsCurrentView) {
                entityList.AddRange(GetTargetEntitiesForFirePenetrationCheck());
                // Each external reference database is scanned with the same filters as the host
                // drawing, and its results are appended after the host's.
                if (this.exportPanel.IsExternal) {
                    foreach (ExternalReferenceDatabases.Item item in this.Database.ExternalReferenceDatabases) {
                        entityList.AddRange(GetTargetEntitiesForFirePenetrationCheck(item.Database));
                    }
                }
            } else {
                // Selection mode takes the selected entities as they are, without the type filter
                // of GetTargetEntitiesForFirePenetrationCheck.
                // ContainsOnlyTargetEntityForFirePenetrationCheck later ignores anything that is
                // not a compartment, a compartment part or a route.
                foreach (DbEntity ent in this.selectEntities.GetEntities()) {
                    entityList.Add(ent);
                }
                if (this.exportPanel.IsExternal) {
                    // External selections come grouped under uint keys, and every group is
                    // flattened into the single list, so the keys themselves are not kept.
                    Dictionary<uint, DbEntities> extEntities = this.selectEntities.GetExternalEntities();
                    foreach (uint innerGuid in extEntities.Keys) {
                        foreach (DbEntity item in extEntities[innerGuid]) {
                            entityList.Add(item);
                        }
                    }
                }
            }

            List<DbEntity> iedLisg = new List<DbEntity>();
            // With no export viewport, every collected entity passes through unfiltered.
            if (this.ExportViewport != null) {
                for(int i=0; i < entityList.Count; i++) {
                    if (this.IsDrawCheck(entityList[i])) {
                        iedLisg.Add(entityList[i]);
                    }
                }
            } else {
                iedLisg.AddRange(entityList);
            }
            return ContainsOnlyTargetEntityForFirePenetrationCheck(iedLisg);
        }

        /// <summary>
        /// Collects the air-volume test targets from the given database. These are every AirVolume,
        /// Diffusers other than the two excluded entity types, DuctJoints for which IsEdgeWovenWire
        /// holds, and Machines, Stems and UserParts matched by group key or stem code.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForAirVolumTest(Database database) {
            List<DbEntity> list = new List<DbEntity>();

            foreach (AirVolume ent in database.get_Entities(typeof(AirVolume))) {
                list.Add(ent);
            }

            // The nested checks add a Diffuser only when its EntityType is neither
            // "Facility.Diffuser.Bendcap" nor "Facility.Diffuser.WeatherCover". A match on either
            // one skips it.
            foreach (Diffuser ent in database.get_Entities(typeof(Diffuser))) {
                string targetEntityType;
                targetEntityType = "Facility.Diffuser.Bendcap";
                if (ent.EntityType != targetEntityType) {
                    targetEntityType = "Facility.Diffuser.WeatherCover";
                    if (ent.EntityType != targetEntityType) {
                        list.Add(ent);
                    }
                }
            }

            foreach (DuctJoint ent in database.get_Entities(typeof(DuctJoint))) {
                if (ent.IsEdgeWovenWire()) {
                    list.Add(ent);
                }
            }

            foreach (Machine ent in database.get_Entities(typeof(Machine))) {
                // The continue keeps only Machines whose AggregateGroupKey is exactly one of the
                // four listed keys. Matching is case-sensitive string equality.
                if (ent.AggregateGroupKey != "AHU"
                    && ent.AggregateGroupKey != "PAC"
                    && ent.AggregateGroupKey != "DiffuserCircle"
                    && ent.AggregateGroupKey != "DiffuserSquare") {
                    continue;
                }
                list.Add(ent);
            }

            foreach (Stem ent in database.get_Entities(typeof(Stem))) {
                string code = ent.GetStemCode();
                // Stems qualify only by stem code. A code starting with "50053001100" is always
                // added. Any other code with the 7-character prefix is added when its next four
                // characters read as a number from 3000 to 5306.
                if (code.StartsWith("5005300")) {
                    string prefixA = "50053001100";
                    if (code.StartsWith(prefixA)) {
                        list.Add(ent);
                    } else {
                        string prefix = "5005300";
                        // The code must have at least 11 characters here, because Substring reads
                        // characters 8 to 11. For example, "50053004200…" gives 4200, which is in
                        // range, while "50053006100…" gives 6100, which is not.
                        double idx = StringConvert.ToDouble(code.Substring(prefix.Length, 4));
                        if (idx >= 3000 && idx <= 5306) {
                            list.Add(ent);
                        }
                    }
                }
            }

            foreach (UserPart ent in database.get_Entities(typeof(UserPart))) {
                if (ent.AggregateGroupKey != "AHU"
                    && ent.AggregateGroupKey != "PAC"
                    && ent.AggregateGroupKey != "DiffuserCircle"
                    && ent.AggregateGroupKey != "DiffuserSquare") {
                    continue;
                }
                list.Add(ent);
            }

            // Keeps the command object reachable until the list is complete.
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Same air-volume selection as the Database overload, but read from the command's own
        /// drawing through this.get_Entities.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForAirVolumTest() {
            List<DbEntity> list = new List<DbEntity>();

            foreach (AirVolume ent in this.get_Entities(typeof(AirVolume))) {
                list.Add(ent);
            }

            foreach (Diffuser ent in this.get_Entities(typeof(Diffuser))) {
                string targetEntityType;
                targetEntityType = "Facility.Diffuser.Bendcap";
                if (ent.EntityType != targetEntityType) {
                    targetEntityType = "Facility.Diffuser.WeatherCover";
                    if (ent.EntityType != targetEntityType) {
                        list.Add(ent);
                    }
                }
            }

            foreach (DuctJoint ent in this.get_Entities(typeof(DuctJoint))) {
                if (ent.IsEdgeWovenWire()) {
                    list.Add(ent);
                }
            }

            foreach (Machine ent in this.get_Entities(typeof(Machine))) {
                if (ent.AggregateGroupKey != "AHU"
                    && ent.AggregateGroupKey != "PAC"
                    && ent.AggregateGroupKey != "DiffuserCircle"
                    && ent.AggregateGroupKey != "DiffuserSquare") {
                    continue;
                }
                list.Add(ent);
            }

            foreach (Stem ent in this.get_Entities(typeof(Stem))) {
                string code = ent.GetStemCode();
                // The same stem-code rule as the Database overload applies: the "50053001100"
                // prefix, or a four-digit number from 3000 to 5306 after "5005300".
                if (code.StartsWith("5005300")) {
                    string prefixA = "50053001100";
                    if (code.StartsWith(prefixA)) {
                        list.Add(ent);
                    } else {
                        string prefix = "5005300";
                        double idx = StringConvert.ToDouble(code.Substring(prefix.Length, 4));
                        if (idx >= 3000 && idx <= 5306) {
                            list.Add(ent);
                        }
                    }
                }
            }

            foreach (UserPart ent in this.get_Entities(typeof(UserPart))) {
                if (ent.AggregateGroupKey != "AHU"
                    && ent.AggregateGroupKey != "PAC"
                    && ent.AggregateGroupKey != "DiffuserCircle"
                    && ent.AggregateGroupKey != "DiffuserSquare") {
                    continue;
                }
                list.Add(ent);
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// The fire penetrations among the collected entities: a route (a facility entity whose first
        /// two chained items are its ends) crossing a fire compartment gives one entry a crossing
        /// point, with the compartment's division type (its value-list value), the route, the point
        /// and the compartment. A fire compartment part stands for itself at its base point.
        /// </summary>
        private List<System.Tuple<string, DbEntity, Point, DbEntity>> ContainsOnlyTargetEntityForFirePenetrationCheck(List<DbEntity> entities) {
            // Compartments are gathered in a first pass so that every route is tested against all
            // compartments, whatever order the list is in.
            var result = new List<System.Tuple<string, DbEntity, Point, DbEntity>>();
            var compartments = new List<FireCompartment>();
            foreach (DbEntity entity in entities) {
                // The exact type comparison admits FireCompartment itself but not any subclass of
                // it.
                if (entity.GetType() == typeof(FireCompartment)) {
                    compartments.Add((FireCompartment)entity);
                }
            }

            foreach (DbEntity entity in entities) {
                if (entity is FireCompartmentParts parts) {
                    // A compartment part gets an empty division type and fills both entity slots
                    // with itself. The continue stops it from also being treated as a route.
                    result.Add(System.Tuple.Create("", entity, parts.BasePoint, entity));
                    continue;
                }
                FacilityEntity route = entity as FacilityEntity;
                if (route == null || !route.IsRoute()) {
                    continue;
                }
                // Items 1 and 2 of the chain serve as the segment ends. A route missing either one
                // is skipped, so it yields no record.
                ValleLia.Entities.FacilityItems.ChainedItem start = route.get_ChainedItem(1);
                ValleLia.Entities.FacilityItems.ChainedItem end = route.get_ChainedItem(2);
                if (start == null || end == null) {
                    continue;
                }
                foreach (FireCompartment compartment in compartments) {
                    PointArray crossPoints = new PointArray();
                    // IsInsideEntity fills crossPoints for the segment. A compartment that reports
                    // no hit adds nothing for this route.
                    if (!compartment.IsInsideEntity(start.Point, end.Point, crossPoints)) {
                        continue;
                    }
                    // The division type is stored as the enum's integer value in text form, so a
                    // value of 3 becomes "3".
                    string divisionType = ((int)compartment.DivisionTypeName).ToString();
                    // One record is added for each crossing point. A route crossing a compartment
                    // boundary twice gives two records that share the same route and compartment,
                    // and a hit with no points adds none.
                    for (int i = 0; i < crossPoints.Count; i++) {
                        result.Add(System.Tuple.Create(divisionType, entity, crossPoints[i], (DbEntity)compartment));
                    }
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Collects fire-penetration candidates from the given database. These are FacilityEntities
        /// accepted by IsTargetEntityForFirePenetrationCheck, then every FireCompartment, then
        /// every FireCompartmentParts, in that order.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForFirePenetrationCheck(Database database) {
            List<DbEntity> list = new List<DbEntity>();

            foreach (FacilityEntity ent in database.get_Entities(typeof(FacilityEntity))) {
                if (IsTargetEntityForFirePenetrationCheck(ent)) {
                    list.Add(ent);
                }
            }

            foreach (FireCompartment ent in database.get_Entities(typeof(FireCompartment))) {
                list.Add(ent);
            }

            foreach (FireCompartmentParts ent in database.get_Entities(typeof(FireCompartmentParts))) {
                list.Add(ent);
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Same fire-penetration candidates as the Database overload, read from the command's own
        /// drawing for the current-view case.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForFirePenetrationCheck() {
            List<DbEntity> list = new List<DbEntity>();

            foreach (FacilityEntity ent in this.get_Entities(typeof(FacilityEntity))) {
                if (IsTargetEntityForFirePenetrationCheck(ent)) {
                    list.Add(ent);
                }
            }

            foreach (FireCompartment ent in this.get_Entities(typeof(FireCompartment))) {
                list.Add(ent);
            }

            foreach (FireCompartmentParts ent in this.get_Entities(typeof(FireCompartmentParts))) {
                list.Add(ent);
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Sleeve-check targets are every SleeveCylinder followed by every SleeveCube in the given
        /// database, with no further filtering.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForSleeveCheck(Database database) {
            List<DbEntity> list = new List<DbEntity>();
            foreach (SleeveCylinder ent in database.get_Entities(typeof(SleeveCylinder))) {
                list.Add(ent);
            }

            foreach (SleeveCube ent in database.get_Entities(typeof(SleeveCube))) {
                list.Add(ent);
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Same sleeve collection as the Database overload, taken from the command's own drawing.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForSleeveCheck() {
            List<DbEntity> list = new List<DbEntity>();
            foreach (SleeveCylinder ent in this.get_Entities(typeof(SleeveCylinder))) {
                list.Add(ent);
            }

            foreach (SleeveCube ent in this.get_Entities(typeof(SleeveCube))) {
                list.Add(ent);
            }
            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Consent-test targets are the Machines, Stems and UserParts whose AggregateGroupKey
        /// equals "Outlet" exactly. They are listed by type in that order.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForConsentTest(Database database) {
            List<DbEntity> list = new List<DbEntity>();

            foreach (Machine ent in database.get_Entities(typeof(Machine))) {
                string target;
                target = "Outlet";
                if (ent.AggregateGroupKey == target) {
                    list.Add(ent);
                }
            }

            foreach (Stem ent in database.get_Entities(typeof(Stem))) {
                string target;
                target = "Outlet";
                if (ent.AggregateGroupKey == target) {
                    list.Add(ent);
                }
            }

            foreach (UserPart ent in database.get_Entities(typeof(UserPart))) {
                string target;
                target = "Outlet";
                if (ent.AggregateGroupKey == target) {
                    list.Add(ent);
                }
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Same "Outlet" selection as the Database overload, applied to the command's own drawing.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForConsentTest() {
            List<DbEntity> list = new List<DbEntity>();

            foreach (Machine ent in this.get_Entities(typeof(Machine))) {
                string target;
                target = "Outlet";
                if (ent.AggregateGroupKey == target) {
                    list.Add(ent);
                }
            }

            foreach (Stem ent in this.get_Entities(typeof(Stem))) {
                string target;
                target = "Outlet";
                if (ent.AggregateGroupKey == target) {
                    list.Add(ent);
                }
            }

            foreach (UserPart ent in this.get_Entities(typeof(UserPart))) {
                string target;
                target = "Outlet";
                if (ent.AggregateGroupKey == target) {
                    list.Add(ent);
                }
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Illuminance-test targets are the Machines, Stems and UserParts for which
        /// GetFullEmergencyLightingItemList returns a non-null list. An empty but non-null list
        /// still qualifies.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForIlluminanceTest(Database database) {
            List<DbEntity> list = new List<DbEntity>();

            foreach (Machine ent in database.get_Entities(typeof(Machine))) {
                if (ent.GetFullEmergencyLightingItemList() != null) {
                    list.Add(ent);
                }
            }

            foreach (Stem ent in database.get_Entities(typeof(Stem))) {
                if (ent.GetFullEmergencyLightingItemList() != null) {
                    list.Add(ent);
                }
            }

            foreach (UserPart ent in database.get_Entities(typeof(UserPart))) {
                if (ent.GetFullEmergencyLightingItemList() != null) {
                    list.Add(ent);
                }
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Same emergency-lighting selection as the Database overload, applied to the command's own
        /// drawing.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForIlluminanceTest() {
            List<DbEntity> list = new List<DbEntity>();

            foreach (Machine ent in this.get_Entities(typeof(Machine))) {
                if (ent.GetFullEmergencyLightingItemList() != null) {
                    list.Add(ent);
                }
            }

            foreach (Stem ent in this.get_Entities(typeof(Stem))) {
                if (ent.GetFullEmergencyLightingItemList() != null) {
                    list.Add(ent);
                }
            }

            foreach (UserPart ent in this.get_Entities(typeof(UserPart))) {
                if (ent.GetFullEmergencyLightingItemList() != null) {
                    list.Add(ent);
                }
            }

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// Trunk-line equipment targets are the Machines, Stems and UserParts whose
        /// AggregateGroupKey is "Switchboard", "Transformer" or "ElectricGenerator". Any other key,
        /// including null, is skipped by the continue.
        /// </summary>
        private List<DbEntity> GetTargetEntitiesForTrunkLineEquipmentTest(Database database) {
            List<DbEntity> list = new List<DbEntity>();

            foreach (Machine ent in database.get_Entities(typeof(Machine))) {
                if (ent.AggregateGroupKey != "Switchboard"
                    && ent.AggregateGroupKey != "Transformer"
                    && ent.AggregateGroupKey != "ElectricGenerator") {
                    continue;
                }
                list.Add(ent);
            }

            foreach (Stem ent in database.get_Entities(typeof(Stem))) {
                if (ent.AggregateGroupKey != "Switchboard"
                    && ent.AggregateGroupKey != "Transformer"
                    && ent.AggregateGroupKey != "ElectricGenerator") {
                    continue;
                }
                list.Add(ent);
            }

            foreach (UserPart ent in database.get_Entities(typeof(UserPart))) {
                if (ent.AggregateGroupKey != "Switchboard"
                    && ent.AggregateGroupKey != "Transformer"
                    && ent.AggregateGroupKey != "ElectricGenerator") {
                    continue;
                }
                list.Add(ent);
            }

            GC.KeepAlive(this);
            return list;
        }
    }
}
