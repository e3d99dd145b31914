/*
 * Holds one managed electric wire record: its layer, floor, board, circuit, article mark,
 * material, start and end entity ids and points, an extra-length expression, a remark and an
 * ordered list of route segments. Every AddRoute and InsertRoute overload creates its route
 * through the parameterless form, then fills ConstructionID and either points or entity ids. Copy
 * and Clone rebuild the route list from new route objects, Equals compares field by field and then
 * routes in order, and Read and Write store every field and route in a dictionary under a shared
 * key prefix. The explicit interface members expose the same route list through the virtual wire
 * interfaces.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// The route list is private and only readable through Routes, so route changes go through the
    /// Add, Insert, Swap, Remove and Clear methods on this class.
    /// </summary>
    [Serializable]
    public sealed class ElectricWireManagementInfo
        : IVirtualElectricWire
        , IEditableVirtualElectricWire
        , IEquatable<ElectricWireManagementInfo>
    {
        #region フィールド
        /// <summary>
        /// Zero counts as unset for IsEmpty, like every other uint id field below.
        /// </summary>
        private            uint                                            layerID;
        private            string                                    baseFloorName;
        private            string                                   parentBoardName;
        private            ElectricCircuitType                          circuitType;
        private            string                                     circuitNumber;
        private            uint                                      articleMarkID;
        private            uint                                         materialID;
        private            uint                                      startExternalID;
        private            uint                                        startEntityID;
        private            uint                                        endExternalID;
        private            uint                                          endEntityID;
        /// <summary>
        /// Null means no start point; IsEmpty reports any point that has a value as content, and
        /// Read and Write keep the null state through the Nullable helpers.
        /// </summary>
        private            Point?                                          startPoint;
        private            Point?                                            endPoint;
        /// <summary>
        /// Kept as text and evaluated only when ExtraLength is read.
        /// </summary>
        private            string                             extraLengthExpression;
        private            string                                           remark;
        /// <summary>
        /// Readonly so the list instance is never replaced; Copy, CopyRoutes and Read clear and
        /// refill it, so a reference obtained from Routes keeps showing this object's current
        /// routes.
        /// </summary>
        private readonly   List<ElectricWireManagementInfoRoute>            routes;
        #endregion


        /// <summary>
        /// Only the route list is created; every other field keeps its default of zero, null or no
        /// point, so a new instance reports true from IsEmpty.
        /// </summary>
        public ElectricWireManagementInfo()
        {
            routes = new List<ElectricWireManagementInfoRoute>();
        }


        #region プロパティ
        public uint LayerID
        {
            get
            {
                return layerID;
            }

            set
            {
                layerID = value;
            }
        }
        public string BaseFloorName
        {
            get
            {
                return baseFloorName;
            }

            set
            {
                baseFloorName = value;
            }
        }

        public string ParentBoardName
        {
            get
            {
                return parentBoardName;
            }

            set
            {
                parentBoardName = value;
            }
        }
        public ElectricCircuitType CircuitType
        {
            get
            {
                return circuitType;
            }

            set
            {
                circuitType = value;
            }
        }
        public string CircuitNumber
        {
            get
            {
                return circuitNumber;
            }

            set
            {
                circuitNumber = value;
            }
        }

        /// <summary>
        /// Derived from the routes and not stored: the first non-zero route ConstructionID in list
        /// order is returned. For routes with 0, 5 and 7 the result is 5; with no routes or only
        /// zeros it is 0. There is no setter, so it changes only through the routes.
        /// </summary>
        public uint ConstructionID
        {
            get
            {
                for (int index = 0; index < routes.Count; ++index)
                {
                    if (routes[index].ConstructionID != 0) {
                        return routes[index].ConstructionID;
                    }
                }
                return 0;
            }
        }


        public uint ArticleMarkID
        {
            get
            {
                return articleMarkID;
            }

            set
            {
                articleMarkID = value;
            }
        }
        public uint MaterialID
        {
            get
            {
                return materialID;
            }

            set
            {
                materialID = value;
            }
        }

        public uint                          StartExternalID {
            get
            {
                return startExternalID;
            }

            set
            {
                startExternalID = value;
            }
        }
        public uint                            StartEntityID {
            get
            {
                return startEntityID;
            }

            set
            {
                startEntityID = value;
            }
        }
        /// <summary>
        /// A new key is built from the two id fields on every read, so it always matches the
        /// current StartExternalID and StartEntityID.
        /// </summary>
        public EntityKey                      StartEntityKey {
            get
            {
                return new EntityKey(startExternalID, startEntityID);
            }
        }


        public uint                            EndExternalID {
            get
            {
                return endExternalID;
            }

            set
            {
                endExternalID = value;
            }
        }
        public uint                              EndEntityID {
            get
            {
                return endEntityID;
            }

            set
            {
                endEntityID = value;
            }
        }
        public EntityKey                        EndEntityKey {
            get
            {
                return new EntityKey(endExternalID, endEntityID);
            }
        }


        public Point?                               StartPoint {
            get
            {
                return startPoint;
            }

            set
            {
                startPoint = value;
            }
        }
        public Point?                                 EndPoint {
            get
            {
                return endPoint;
            }

            set
            {
                endPoint = value;
            }
        }


        public string           ExtraLengthExpression {
            get
            {
                return extraLengthExpression;
            }

            set
            {
                extraLengthExpression = value;
            }
        }
        /// <summary>
        /// Evaluated from ExtraLengthExpression on every get, so no cached number can fall out of
        /// step after the expression is changed.
        /// </summary>
        public double                   ExtraLength {
            get
            {
                return StringConvert.Calculate(ExtraLengthExpression);
            }
        }


        public string                                       Remark {
            get
            {
                return remark;
            }

            set
            {
                remark = value;
            }
        }
        #endregion

        /// <summary>
        /// Returns the live list behind a read-only type; callers see later additions and removals,
        /// and the route objects in it can still be changed through their own members.
        /// </summary>
        public IReadOnlyList<ElectricWireManagementInfoRoute>  Routes {
            get
            {
                return routes;
            }
        }
        #region IVirtualElectricWire
        /// <summary>
        /// A fixed value, the same for every instance.
        /// </summary>
        short IVirtualElectricWire.PreviewColor
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Always an empty string for this type.
        /// </summary>
        string IVirtualElectricWire.PreviewText
        {
            get
            {
                return "";
            }
        }

        int IVirtualElectricWire.RouteCount
        {
            get
            {
                return routes.Count;
            }
        }

        /// <summary>
        /// The index goes straight to the list, so an index outside 0 to RouteCount - 1 throws from
        /// List.
        /// </summary>
        IVirtualElectricWireRoute IVirtualElectricWire.this[int index]
        {
            get
            {
                return routes[index];
            }
        }
        #endregion

        #region IEditableVirtualElectricWire
        /// <summary>
        /// Same element as the read-only indexer, typed as an editable route so interface callers
        /// can change it in place.
        /// </summary>
        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.this[int index]
        {
            get
            {
                return routes[index];
            }
        }
        #endregion

        /// <summary>
        /// Each field is assigned from source; strings are shared, the nullable points are copied
        /// by value, and CopyRoutes puts new route objects in place, so later route edits on either
        /// object do not reach the other. A null source throws on the first field access.
        /// </summary>
        public void Copy(ElectricWireManagementInfo source)
        {
            layerID = source.layerID;
            baseFloorName = source.baseFloorName;
            parentBoardName = source.parentBoardName;
            circuitType = source.circuitType;
            circuitNumber = source.circuitNumber;


            articleMarkID = source.articleMarkID;
            materialID = source.materialID;

            startExternalID = source.startExternalID;
            startEntityID = source.startEntityID;
            endExternalID = source.endExternalID;
            endEntityID = source.endEntityID;
            startPoint = source.startPoint;
            endPoint = source.endPoint;
            extraLengthExpression = source.extraLengthExpression;
            remark = source.remark;
            CopyRoutes(source);
        }

        /// <summary>
        /// Only the route list is replaced; the other fields stay unchanged. The list is cleared,
        /// capacity is raised to at least the source count (never lowered), and each source route
        /// is copied into a new route object appended in the same order.
        /// </summary>
        public void CopyRoutes(ElectricWireManagementInfo source)
        {
            ElectricWireManagementInfoRoute target;
            routes.Clear();
            routes.Capacity = System.Math.Max(source.routes.Count, routes.Capacity);
            for (int index = 0; index < source.routes.Count; ++index)
            {
                target = new ElectricWireManagementInfoRoute();
                target.Copy(source.routes[index]);
                routes.Add(target);
            }
        }

        /// <summary>
        /// A new instance filled by Copy, so its routes are new objects rather than shared ones.
        /// </summary>
        public ElectricWireManagementInfo Clone()
        {
            var copy = new ElectricWireManagementInfo();
            copy.Copy(this);
            return copy;
        }


        /// <summary>
        /// Routes whose EntityID is 0, such as routes set only by points, are skipped; the keys of
        /// the others are added in list order.
        /// </summary>
        public EntityKeySet GetAllRouteKeys()
        {
            var list = new EntityKeySet();
            foreach(var route in routes)
            {
                if (route.EntityID != 0)
                {
                    list.Add(route.EntityKey);
                }
            }
            return list;
        }


        /// <summary>
        /// Appends at the end; the route's external and entity ids keep whatever values a new route
        /// starts with.
        /// </summary>
        public ElectricWireManagementInfoRoute AddRoute(uint constructionID, Point s, Point e)
        {
            var route = AddRoute();
            route.ConstructionID = constructionID;
            route.StartPoint = s;
            route.EndPoint = e;
            return route;
        }

        /// <summary>
        /// Splits the key into its two ids and uses the id-based overload, so both paths fill the
        /// route the same way.
        /// </summary>
        public ElectricWireManagementInfoRoute AddRoute(uint constructionID, EntityKey entityKey)
        {
            var route = AddRoute(constructionID, entityKey.ExternalID, entityKey.EntityID);
            return route;
        }

        public ElectricWireManagementInfoRoute AddRoute(uint constructionID, uint externalID, uint entityID)
        {
            var route = AddRoute();
            route.ConstructionID = constructionID;
            route.ExternalID = externalID;
            route.EntityID = entityID;
            return route;
        }

        public ElectricWireManagementInfoRoute AddRoute(uint constructionID)
        {
            ElectricWireManagementInfoRoute route;
            route = AddRoute();
            route.ConstructionID = constructionID;
            return route;
        }

        /// <summary>
        /// Every AddRoute overload creates its route here; the new route goes at the end of the
        /// list and is returned so the caller can fill it.
        /// </summary>
        public ElectricWireManagementInfoRoute AddRoute()
        {
            ElectricWireManagementInfoRoute route;
            route = new ElectricWireManagementInfoRoute();
            routes.Add(route);
            return route;
        }

        /// <summary>
        /// Index follows List.Insert: 0 to Count is allowed, Count appends at the end, and any
        /// other value throws without adding a route.
        /// </summary>
        public ElectricWireManagementInfoRoute InsertRoute(int index, uint constructionID, Point s, Point e)
        {
            var route = InsertRoute(index);
            route.ConstructionID = constructionID;
            route.StartPoint = s;
            route.EndPoint = e;
            return route;
        }

        public ElectricWireManagementInfoRoute InsertRoute(int index, uint constructionID, EntityKey entityKey)
        {
            var route = InsertRoute(index, constructionID, entityKey.ExternalID, entityKey.EntityID);
            return route;
        }

        /// <summary>
        /// Sets ids rather than points, so the new route is one that GetAllRouteKeys and
        /// IndexOfRoute can find when entityID is not zero.
        /// </summary>
        public ElectricWireManagementInfoRoute InsertRoute(int index, uint constructionID, uint externalID, uint entityID)
        {
            var route = InsertRoute(index);
            route.ConstructionID = constructionID;
            route.ExternalID = externalID;
            route.EntityID = entityID;
            return route;
        }

        public ElectricWireManagementInfoRoute InsertRoute(int index, uint constructionID)
        {
            ElectricWireManagementInfoRoute route;
            route = InsertRoute(index);
            route.ConstructionID = constructionID;
            return route;
        }

        /// <summary>
        /// Every InsertRoute overload creates its route here; later routes move up by one index.
        /// </summary>
        public ElectricWireManagementInfoRoute InsertRoute(int index)
        {
            ElectricWireManagementInfoRoute route;
            route = new ElectricWireManagementInfoRoute();
            routes.Insert(index, route);
            return route;
        }

        /// <summary>
        /// Both indexes are read before anything is written, so an out-of-range index throws with
        /// the list unchanged; equal indexes leave the order as it was.
        /// </summary>
        public void SwapRoute(int index1, int index2)
        {
            var temp = routes[index1];
            routes[index1] = routes[index2];
            routes[index2] = temp;
        }

        /// <summary>
        /// Later routes move down by one index; an out-of-range index throws from List.
        /// </summary>
        public void RemoveRoute(int index)
        {
            routes.RemoveAt(index);
        }

        public void ClearRoutes()
        {
            routes.Clear();
        }


        /// <summary>
        /// MarshalAs U1 marshals the bool return as a single byte for unmanaged callers; the same
        /// attribute is used on every bool method below.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsRoute(EntityKey entityKey)
        {
            // True when IndexOfRoute finds any route with both ids equal.
            return 0 <= IndexOfRoute(entityKey.ExternalID, entityKey.EntityID);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool ContainsRoute(uint externalID, uint entityID)
        {
            return 0 <= IndexOfRoute(externalID, entityID);
        }

        public int IndexOfRoute(EntityKey entityKey)
        {
            return IndexOfRoute(entityKey.ExternalID, entityKey.EntityID);
        }

        /// <summary>
        /// Linear search returning the first route whose ExternalID and EntityID both match, or -1.
        /// Searching with both ids 0 finds the first route that has no entity ids, such as a
        /// point-only route.
        /// </summary>
        public int IndexOfRoute(uint externalID, uint entityID)
        {
            for (int index = 0; index < routes.Count; ++index)
            {
                var route = routes[index];
                if (route.ExternalID == externalID &&
                    route.EntityID == entityID)
                {
                    return index;
                }
            }
            return -1;
        }


        /// <summary>
        /// True only when every field is at its default and there are no routes. Null and empty
        /// strings both count as empty here, unlike Equals, which treats null and "" as different.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEmpty()
        {
            if (layerID != 0)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(baseFloorName))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(parentBoardName))
            {
                return false;
            }
            // Compared with the enum default, which is the zero value of ElectricCircuitType.
            if (circuitType != default(ElectricCircuitType))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(circuitNumber))
            {
                return false;
            }

            if (articleMarkID != 0)
            {
                return false;
            }
            if (materialID != 0)
            {
                return false;
            }


            if (startExternalID != 0)
            {
                return false;
            }
            if (startEntityID != 0)
            {
                return false;
            }
            if (endExternalID != 0)
            {
                return false;
            }
            if (endEntityID != 0)
            {
                return false;
            }
            if (startPoint.HasValue)
            {
                return false;
            }
            if (endPoint.HasValue)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(extraLengthExpression))
            {
                return false;
            }


            if (!string.IsNullOrEmpty(remark))
            {
                return false;
            }
            if (routes.Count != 0)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Any other implementation of the interface becomes null under the cast, so the result is
        /// false for it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Equals(IEditableVirtualElectricWire other)
        {
            return Equals(other as ElectricWireManagementInfo);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Equals(IVirtualElectricWire other)
        {
            return Equals(other as ElectricWireManagementInfo);
        }

        /// <summary>
        /// Strings compare by ordinal value, so null and "" differ; points compare through
        /// Nullable.Equals, where two nulls are equal and null against a value is not. Routes are
        /// compared last, through EqualsRoutes.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Equals(ElectricWireManagementInfo other)
        {
            if (other == null)
            {
                return false;
            }
            if (layerID != other.layerID)
            {
                return false;
            }
            if (baseFloorName != other.baseFloorName)
            {
                return false;
            }
            if (parentBoardName != other.parentBoardName)
            {
                return false;
            }
            if (circuitType != other.circuitType)
            {
                return false;
            }
            if (circuitNumber != other.circuitNumber)
            {
                return false;
            }

            if (articleMarkID != other.articleMarkID)
            {
                return false;
            }
            if (materialID != other.materialID)
            {
                return false;
            }


            if (startExternalID != other.startExternalID)
            {
                return false;
            }
            if (startEntityID != other.startEntityID)
            {
                return false;
            }
            if (endExternalID != other.endExternalID)
            {
                return false;
            }
            if (endEntityID != other.endEntityID)
            {
                return false;
            }
            // The System qualifier selects the standard Nullable, not the Nullable type with
            // ReadPoint and WritePoint used in Read and Write.
            if (!System.Nullable.Equals(startPoint, other.startPoint))
            {
                return false;
            }
            if (!System.Nullable.Equals(endPoint, other.endPoint))
            {
                return false;
            }
            if (extraLengthExpression != other.extraLengthExpression)
            {
                return false;
            }


            if (remark != other.remark)
            {
                return false;
            }
            return EqualsRoutes(other);
        }

        /// <summary>
        /// Sealed so the object-based comparison cannot drift from the typed comparison; a null or
        /// non-matching object gives false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public sealed override bool Equals(Object obj)
        {
            return Equals(obj as ElectricWireManagementInfo);
        }

        /// <summary>
        /// The interface overloads cast with as, so only this class can compare equal.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool EqualsRoutes(IEditableVirtualElectricWire other)
        {
            return EqualsRoutes(other as ElectricWireManagementInfo);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool EqualsRoutes(IVirtualElectricWire other)
        {
            return EqualsRoutes(other as ElectricWireManagementInfo);
        }

        /// <summary>
        /// Needs the same count and pairwise equal routes at the same positions, so order matters:
        /// routes [A, B] against [B, A] give false. The other fields are not checked here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool EqualsRoutes(ElectricWireManagementInfo other)
        {
            if (other == null)
            {
                return false;
            }
            var c = other.routes.Count;
            if (routes.Count != c)
            {
                return false;
            }
            for (int i = 0; i < routes.Count; ++i)
            {
                if (!routes[i].Equals(other.routes[i]))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Each field is read under key plus a fixed suffix; with key "W1." the layer comes from
        /// "W1.Layer". The suffixes and the route prefix must match Write exactly or saved data
        /// will not load back into the same fields.
        /// </summary>
        public void Read(DictionaryReader reader, string key)
        {
            reader.ReadUInt32(key + "Layer", ref layerID);
            reader.ReadString(key + "Floor", ref baseFloorName);
            reader.ReadString(key + "ParentBoard", ref parentBoardName);
            reader.ReadEnum(key + "CType", ref circuitType);
            reader.ReadString(key + "CNumber", ref circuitNumber);

            reader.ReadUInt32(key + "Article", ref articleMarkID);
            reader.ReadUInt32(key + "Material", ref materialID);

            reader.ReadUInt32(key + "StartEx", ref startExternalID);
            reader.ReadUInt32(key + "Start", ref startEntityID);
            reader.ReadUInt32(key + "EndEx", ref endExternalID);
            reader.ReadUInt32(key + "End", ref endEntityID);
            startPoint = Nullable.ReadPoint(reader, key + "S");
            endPoint = Nullable.ReadPoint(reader, key + "E");
            reader.ReadString(key + "ExtraLength", ref extraLengthExpression);

            reader.ReadString(key + "Remark", ref remark);
            // Starts at 0; a zero or negative stored count leaves the route list empty, because
            // the loop does not run and Max keeps the current capacity.
            int count = 0;
            reader.ReadInt32(key + "Route.Count", ref count);
            // Existing routes are discarded before loading, so reading into a used instance does
            // not keep its old routes.
            routes.Clear();
            routes.Capacity = System.Math.Max(count, routes.Capacity);
            for (int i = 0; i < count; ++i)
            {
                var route = new ElectricWireManagementInfoRoute();
                // Route i reads under key + "Route." + i + ".", so with key "W1." the first route
                // uses the prefix "W1.Route.0.".
                route.Read(reader, key + "Route." + i + ".");
                routes.Add(route);
            }
        }

        /// <summary>
        /// Mirrors Read with the same suffixes. The route count goes under "Route.Count", and each
        /// route under its index prefix, so Read can rebuild the same number of routes in the same
        /// order.
        /// </summary>
        public void Write(DictionaryWriter writer, string key)
        {
            writer.WriteUInt32(key + "Layer", layerID);
            writer.WriteString(key + "Floor", baseFloorName);
            writer.WriteString(key + "ParentBoard", parentBoardName);
            writer.WriteEnum(key + "CType", circuitType);
            writer.WriteString(key + "CNumber", circuitNumber);

            writer.WriteUInt32(key + "Article", articleMarkID);
            writer.WriteUInt32(key + "Material", materialID);

            writer.WriteUInt32(key + "StartEx", startExternalID);
            writer.WriteUInt32(key + "Start", startEntityID);
            writer.WriteUInt32(key + "EndEx", endExternalID);
            writer.WriteUInt32(key + "End", endEntityID);
            Nullable.WritePoint(writer, key + "S", startPoint);
            Nullable.WritePoint(writer, key + "E", endPoint);
            writer.WriteString(key + "ExtraLength", extraLengthExpression);

            writer.WriteString(key + "Remark", remark);
            writer.WriteInt32(key + "Route.Count", routes.Count);
            for (int i = 0; i < routes.Count; ++i)
            {
                routes[i].Write(writer, key + "Route." + i + ".");
            }
        }
        #region IEditableVirtualElectricWire
        /// <summary>
        /// The explicit interface members below create routes through the public overloads, so
        /// interface callers and direct callers get identical routes in the same list.
        /// </summary>
        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.AddRoute(uint constructionID, Point s, Point e)
        {
            return AddRoute(constructionID, s, e);
        }

        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.AddRoute(uint constructionID, EntityKey entityKey)
        {
            EntityKey key = entityKey;
            var route = AddRoute(constructionID, key.ExternalID, key.EntityID);
            return route;
        }


        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.AddRoute(uint constructionID, uint externalID, uint entityID)
        {
            return AddRoute(constructionID, externalID, entityID);
        }

        /// <summary>
        /// Same steps as the public AddRoute(uint) overload: the route is appended, then only
        /// ConstructionID is set.
        /// </summary>
        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.AddRoute(uint constructionID)
        {
            ElectricWireManagementInfoRoute route;
            route = AddRoute();
            route.ConstructionID = constructionID;
            return route;
        }

        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.AddRoute()
        {
            return AddRoute();
        }
        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.InsertRoute(int index, uint constructionID, Point s, Point e)
        {
            return InsertRoute(index, constructionID, s, e);
        }

        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.InsertRoute(int index, uint constructionID, EntityKey entityKey)
        {
            EntityKey key = entityKey;
            var route = InsertRoute(index, constructionID, key.ExternalID, key.EntityID);
            return route;
        }

        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.InsertRoute(int index, uint constructionID, uint externalID, uint entityID)
        {
            return InsertRoute(index, constructionID, externalID, entityID);
        }

        /// <summary>
        /// Same steps as the public InsertRoute(int, uint) overload; index rules follow
        /// List.Insert.
        /// </summary>
        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.InsertRoute(int index, uint constructionID)
        {
            ElectricWireManagementInfoRoute route;
            route = InsertRoute(index);
            route.ConstructionID = constructionID;
            return route;
        }

        IEditableVirtualElectricWireRoute IEditableVirtualElectricWire.InsertRoute(int index)
        {
            return InsertRoute(index);
        }


        /// <summary>
        /// Same as the public Clone; only the return type differs, and the result is a new instance
        /// whose routes are new objects.
        /// </summary>
        IVirtualElectricWire IVirtualElectricWire.Clone()
        {
            var copy = new ElectricWireManagementInfo();
            copy.Copy(this);
            return copy;
        }

        IEditableVirtualElectricWire IEditableVirtualElectricWire.Clone()
        {
            var copy = new ElectricWireManagementInfo();
            copy.Copy(this);
            return copy;
        }
        #endregion
    }
}
