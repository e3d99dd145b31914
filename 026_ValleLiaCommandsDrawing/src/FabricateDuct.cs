/*
 * Groups facility entities that share one system name and number into a single fabrication duct
 * part. The first entity stands for the whole group for floor, size, purpose and flange size. A
 * FabricateDuctUnit taken from that entity supplies pressure, method, material, thickness and
 * wedge connections, and serves as the reference for shape matching. Add fills any empty unit
 * fields from later entities. Ordering and equality look only at the number, so sorted lists of
 * parts come out in number order.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Math;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
    public class FabricateDuct : IComparable
    {
        string name;
        short number;
        string unitName;
        double length;
        List<FacilityEntity> entities;
        /// <summary>
        /// Unit from the first entity, assigned only by the entity constructor; IsSameShape, the
        /// pressure, method, material and thickness properties, Add and GetWedgeChainedItems all
        /// read it.
        /// </summary>
        FabricateDuctUnit checkUnit; // 重複検索用

        /// <summary>
        /// SystematicDuct sets both flags when a part is moved to its delete list, and sets Update
        /// on renumbering; SystematicDuct.Clean clears Update on kept parts.
        /// </summary>
        public bool Delete;
        public bool Update;

        #region コンストラクタ

        /// <summary>
        /// ファブリケート用構成部材クラス
        /// </summary>
        /// <param name="fent">施設オブジェクト</param>
        public FabricateDuct(FacilityEntity fent)
        {
            entities = new List<FacilityEntity>();
            entities.Add(fent);
            name = fent.SystematicName;
            number = fent.SystematicNumber;
            unitName = fent.EntityName;
            checkUnit = fent.GetFabricateDuctUnit();
            // The check is on the exact type, so only Duct itself gets the fixed straight-duct
            // name and a length; other entities keep their EntityName and a length of 0.
            if (fent.GetType() == typeof(Duct))
            {
                Duct duct = (Duct)fent;
                unitName = "直管";
                length = duct.LengthRealLines;
            }
        }

        /// <summary>
        /// ファブリケート構成部材クラス
        /// </summary>
        public FabricateDuct()
        {
            entities = new List<FacilityEntity>();
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// システム名
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// システム番号
        /// </summary>
        public short Number
        {
            get { return number; }
            set { number = value; }
        }

        /// <summary>
        /// 部材名
        /// </summary>
        public string UnitName
        {
            get { return unitName; }
            set { unitName = value; }
        }

        /// <summary>
        /// 展開長
        /// </summary>
        public double Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        /// 個数
        /// </summary>
        public int Count
        {
            // Counts grouped entities, so identical pieces sharing one number add up here; for
            // example, three matching elbows give 3.
            get { return entities.Count; }
        }

        /// <summary>
        /// 記号
        /// </summary>
        public string Code
        {
            // Joins system name and number with a hyphen; for example, name "SA" and number 3 give
            // "SA-3".
            get { return string.Format("{0}-{1}", name, number); }
        }

        /// <summary>
        /// 一覧
        /// </summary>
        public List<FacilityEntity> Entities
        {
            get { return entities; }
        }

        /// <summary>
        /// 階名
        /// </summary>
        public string FloorName
        {
            // This and the next few properties read entities[0], so they need at least one entity
            // in the group.
            get { return entities[0].BaseFloorName; }
        }

        /// <summary>
        /// サイズ文字列
        /// </summary>
        public string SizeText
        {
            get { return entities[0].FabricateDuctUnitSizeText; }
        }

        /// <summary>
        /// 用途
        /// </summary>
        public string PurposeName
        {
            get { return entities[0].GetPurposeName(); }
        }

        /// <summary>
        /// 設計圧力
        /// </summary>
        public string DuctPressure
        {
            get { return checkUnit.DuctPressure; }
        }

        /// <summary>
        /// 製作方法
        /// </summary>
        public string DuctMethod
        {
            get { return checkUnit.DuctMethod; }
        }

        /// <summary>
        /// 材質
        /// </summary>
        public string DuctMaterial
        {
            get { return checkUnit.DuctMaterial; }
        }

        /// <summary>
        /// 板厚
        /// </summary>
        public double DuctThickness
        {
            get { return checkUnit.DuctThickness; }
        }

        /// <summary>
        /// フランジサイズ
        /// </summary>
        public double DuctFlangeSize
        {
            get { return entities[0].FablicateFlangeSize(); }
        }

        #endregion

        #region public メソッド
        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="obj">比較Object</param>
        /// <returns>比較結果</returns>
        public virtual int CompareTo(object obj)
        {
            // Orders by number only; for example, part 2 against part 5 gives a negative result,
            // so List.Sort places 2 first.
            if (obj.GetType() == typeof(FabricateDuct))
            {
                FabricateDuct v2 = obj as FabricateDuct;
                return number.CompareTo(v2.number);
            }
            return -1;
        }

        /// <summary>
        /// 比較
        /// </summary>
        /// <param name="obj">比較Object</param>
        /// <returns>比較結果</returns>
        public override bool Equals(object obj)
        {
            // Only the number is compared, so parts from two systems that carry the same number
            // count as equal.
            if (obj.GetType() == typeof(FabricateDuct))
            {
                FabricateDuct v2 = obj as FabricateDuct;
                return number == v2.number;
            }
            return false;
        }

        /// <summary>
        /// 形状が同じか検査
        /// </summary>
        /// <param name="unit">ファブリケート部材</param>
        public bool IsSameShape(FabricateDuctUnit unit)
        {
            // Compares against the first entity's unit only, not against each grouped entity; an
            // empty group never matches.
            if (entities.Count > 0)
            {
                return checkUnit.IsEquals(unit);
            }
            return false;
        }

        /// <summary>
        /// 製作方法が同じか検査
        /// </summary>
        /// <param name="fent">施設オブジェクト</param>
        public bool IsSameMethod(FacilityEntity fent)
        {
            if (entities.Count > 0)
            {
                // The method comparison is delegated to the first entity of the group.
                return entities[0].IsEqualFabricateDuctMethod(fent);
            }
            return false;
        }

        /// <summary>
        /// 複製
        /// </summary>
        /// <returns>複製</returns>
        public FabricateDuct Clone()
        {
            // The copy gets its own entity list, but it holds the same entity objects as this
            // part.
            FabricateDuct v = new FabricateDuct();
            v.name = name;
            v.number = number;
            v.unitName = unitName;
            v.length = length;
            v.Delete = Delete;
            v.Update = Update;
            foreach (FacilityEntity fent in entities)
            {
                v.entities.Add(fent);
            }
            return v;
        }

        /// <summary>
        /// 施設オブジェクトの追加
        /// </summary>
        /// <param name="fent">施設</param>
        public void Add(FacilityEntity fent)
        {
            entities.Add(fent);
            // Unit fields are filled only while one of them is still empty, and a filled field is
            // never overwritten; for example, material "" and method "M1" with a new unit of
            // material "S" and method "M2" end as "S" and "M1".
            if (string.IsNullOrEmpty(checkUnit.DuctMaterial) 
                || string.IsNullOrEmpty(checkUnit.DuctMethod) 
                || string.IsNullOrEmpty(checkUnit.DuctPressure))
            {
                FabricateDuctUnit unit = fent.GetFabricateDuctUnit();
                if (unit != null)
                {
                    if (string.IsNullOrEmpty(checkUnit.DuctMaterial))
                    {
                        checkUnit.DuctMaterial = unit.DuctMaterial;
                    }
                    if (string.IsNullOrEmpty(checkUnit.DuctMethod))
                    {
                        checkUnit.DuctMethod = unit.DuctMethod;
                    }
                    if (string.IsNullOrEmpty(checkUnit.DuctPressure))
                    {
                        checkUnit.DuctPressure = unit.DuctPressure;
                    }
                }
            }
        }

        /// <summary>
        /// 施設オブジェクトの削除
        /// </summary>
        /// <param name="id">施設ID</param>
        public bool Remove(uint id)
        {
            // Removes only the first entity with a matching ID and stops there; returns false when
            // no entity matches.
            for (int i = 0; i < entities.Count; i++)
            {
                if (entities[i].ID == id)
                {
                    entities.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects only the wedge items of the representative unit's ConnectList; the other
        /// entities' connections are not read.
        /// </summary>
        public List<DuctUnitChainedItem> GetWedgeChainedItems()
        {
            List<DuctUnitChainedItem> items = new List<DuctUnitChainedItem>();
            foreach (DuctUnitChainedItem item in checkUnit.ConnectList)
            {
                if (item.IsWedge)
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// 融通付き
        /// </summary>
        /// <returns>融通付</returns>
        public bool IsWedge()
        {
            // True as soon as any one grouped entity reports a wedge.
            foreach (FacilityEntity fent in entities)
            {
                if (fent.IsWedge())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// CSV文字列取得
        /// </summary>
        /// <returns>CSV文字列</returns>
        public string GetCSVText()
        {
            // The column order here, name, number, count, floor, part name and size, is the order
            // of the header row written by SystematicsDuct.OutputCSV.
            return StringConvert.GetCsvString(new string[] { name, number.ToString(), entities.Count.ToString(), 
                FloorName, unitName, SizeText });
        }
        #endregion
    }
}
