/*
 * Captures the attributes and the normalized chained items of a facility entity, so that two
 * entities can be compared as duct units. The constructor reads pressure, method, material and
 * thickness, then copies the chained items. It moves them so their mean point is at the origin,
 * turns them into the entity's plane and sorts them, which lets DuctUnitChainedItems.IsEquals
 * compare units regardless of placement. IsEquals checks attributes through IsEqualsData, then the
 * item lists through IsEqualsConnects; all of these and Copy and Clone are virtual.
 */
using System;
using System.Collections.Generic;
using DCD = ValleLia.Drawing;
using DCP = ValleLia.Primitives;
using DCM = ValleLia.Math;
using DCT = ValleLia.Tools;
using ME = ValleLia.Primitives;
using DCS = ValleLia.Shading;
using DCA = ValleLia.Application;
using DCI = ValleLia.Entities.FacilityItems;

namespace ValleLia.Entities.Facility
{
    public class FabricateDuctUnit
    {
        #region メンバ
        protected FacilityEntity facilityEntity;
        protected string ductPressure;
        protected string ductMethod;
        protected string ductMaterial;
        protected double ductThickness;
        protected DuctUnitChainedItems connectList;
        #endregion

        #region コンストラクタ
        public FabricateDuctUnit(FacilityEntity facilityEntity, bool noConnectList)
        {
            this.facilityEntity = facilityEntity;

            // Without a parts subset, pressure, method and material stay null and thickness stays
            // 0, and IsEqualsData compares those values as they are.
            PartsSubSet ss = facilityEntity.GetPartsSubSet();
            if (ss != null)
            {
                this.ductPressure = ss.GetDuctPressure();
                this.ductMethod = ss.GetDuctMethod();
                this.ductMaterial = ss.GetDuctMaterial();
                this.ductThickness = facilityEntity.GetDuctThickness();
            }
            // With noConnectList set, or when the entity has no chained items, connectList stays
            // null; IsEqualsConnects treats null as matching only another null.
            if (noConnectList)
            {
                GC.KeepAlive(this);
                return;
            }

            if (facilityEntity.ChainedItems.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            connectList = new DuctUnitChainedItems();

            // Each item is copied first, because the Move and Rotate below change the wrapped
            // items in place.
            foreach (DCI.ChainedItem foo in facilityEntity.ChainedItems.Dictionary.Values)
            {
                DCI.ChainedItem foo1 = new DCI.ChainedItem();
                foo1.Copy(foo);
                DuctUnitChainedItem foo2 = new DuctUnitChainedItem(foo1);
                connectList.Add(foo2);
            }

            DCM.Point wk;

            // Centering first makes the later rotation act about the mean point, so the same
            // layout at two places gets the same coordinates.
            wk = -connectList.GetCenter();
            connectList.Move(wk);

            DCM.Point point = facilityEntity.Vector;
            DCM.Matrix matrix;

            matrix = DCM.Matrix.ToPlane(facilityEntity.Normal, point);
            connectList.Rotate(matrix);
            // Sorting gives the point order that the index-by-index comparison in
            // DuctUnitChainedItems.IsEquals needs.
            connectList.Sort();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Leaves every field at its default. Clone uses it and fills the object through Copy
        /// without reading an entity.
        /// </summary>
        protected FabricateDuctUnit()
        {
        }
        #endregion

        #region プロパティ
        public string DuctPressure
        {
            get { return ductPressure; }
            set { ductPressure = value; }
        }
        public string DuctMethod
        {
            get { return ductMethod; }
            set { ductMethod = value; }
        }
        public string DuctMaterial
        {
            get { return ductMaterial; }
            set { ductMaterial = value; }
        }
        public double DuctThickness
        {
            get { return ductThickness; }
        }
        public DuctUnitChainedItems ConnectList
        {
            get { return connectList; }
        }
        public FacilityEntity Entity
        {
            get { return facilityEntity; }
        }
        #endregion

        #region 派生クラス用のメソッド
        #region 継ぎ手比較
        public virtual bool IsEquals(FabricateDuctUnit unit)
        {
            if (IsEqualsData(unit) == false)
            {
                return false;
            }

            bool result = (IsEqualsConnects(unit) == true) ? (true) : (false);
            GC.KeepAlive(this);
            return result;
        }
        #endregion

        #region 継ぎ手比較 (ダクトエンドレデューサー)
        /// <summary>
        /// The base version ignores both flags and falls back to a full IsEquals;
        /// DuctUnitChainedItem.IsEquals passes the flags computed by IsEqualsSize.
        /// </summary>
        public virtual bool IsWedgeEquals(FabricateDuctUnit ditem, bool isParallel, bool isInversion)
        {
            return this.IsEquals(ditem);
        }
        #endregion

        #region 継ぎ手データ比較
        /// <summary>
        /// Entity type, purpose, parts folder and floor name must match. Then the three strings are
        /// compared by value, with two nulls counting as equal, and thickness is compared within
        /// IsNearValue tolerance.
        /// </summary>
        public virtual bool IsEqualsData(FabricateDuctUnit ditem)
        {
            if (ditem.facilityEntity.EntityType != facilityEntity.EntityType)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (ditem.facilityEntity.PurposeID != facilityEntity.PurposeID)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (ditem.facilityEntity.PartsFolderFullID != facilityEntity.PartsFolderFullID)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (ditem.facilityEntity.BaseFloorName != facilityEntity.BaseFloorName)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (ditem.ductPressure != ductPressure)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (ditem.ductMethod != ductMethod)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (ditem.ductMaterial != ductMaterial)
            {
                GC.KeepAlive(this);
                return false;
            }
            if (DCM.Calc.IsNearValue(ditem.ductThickness, ductThickness) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        #endregion

        #region 継ぎ手コネクト比較
        /// <summary>
        /// Both lists null gives true and exactly one null gives false; otherwise the list
        /// comparison decides.
        /// </summary>
        public virtual bool IsEqualsConnects(FabricateDuctUnit ditem)
        {
            DuctUnitChainedItems foo = ditem.connectList;

            if (connectList == null && foo == null)
            {
                return true;
            }
            if (foo != null)
            {
                DuctUnitChainedItems me = connectList;
                if (me != null)
                {
                    if (foo.IsEquals(me) == false)
                    {
                        GC.KeepAlive(this);
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region コピー/クローン
        /// <summary>
        /// Shares the entity reference but clones the item list, so later turns of one list leave
        /// the other alone.
        /// </summary>
        public virtual void Copy(FabricateDuctUnit ditem)
        {
            facilityEntity = ditem.facilityEntity;
            ductPressure = ditem.ductPressure;
            ductMethod = ditem.ductMethod;
            ductMaterial = ditem.ductMaterial;
            ductThickness = ditem.ductThickness;

            DuctUnitChainedItems foo = ditem.connectList;
            if (foo != null)
            {
                connectList = foo.Clone();
            }
            else
            {
                connectList = null;
            }
        }

        public virtual FabricateDuctUnit Clone()
        {
            FabricateDuctUnit foo = new FabricateDuctUnit();
            foo.Copy(this);
            return foo;
        }
        #endregion
        #endregion
    }
}
