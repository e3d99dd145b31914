/*
 * Represents one spiral duct Pipe as a counting and numbering route item. Create accepts only Pipe
 * entities whose IsDuct check passes. Every property then reads that Pipe: part name, the 略号
 * property, the PipeSize and FormatedSize parameters, length, thickness and the fabrication
 * numbering values. The parent and branch connect info start as null and hold whatever the setters
 * last stored. NumberingFlexSpiralDuctRouteItem forwards its texts to an item of this kind when
 * its block's route item is one.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// スパイラルダクトの集計と番号のアイテムクラス
    /// </summary>
    public class NumberingSpiralDuctRouteItem : NumberingSpiralDuctRouteBaseItem, INumberingRoute
    {
        /// <summary>
        /// スパイラルダクトエンティティ
        /// </summary>
        private Pipe spiralDuctEntity;
        /// <summary>
        /// 親方向の継手情報
        /// </summary>
        private NumberingConnectInfo parentConnectInfo;
        /// <summary>
        /// 分岐の継手情報
        /// </summary>
        private NumberingConnectInfo branchConnectInfo;
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingSpiralDuctRouteItem Create(Database database, EntityKey entityKey)
        {
            // Both checks are needed: the entity must be a Pipe and must report itself as a duct.
            // Otherwise the result is null.
            Pipe entity = database.FindEntity(entityKey) as Pipe;
            if (entity != null && entity.IsDuct())
            {
                NumberingSpiralDuctRouteItem newItem = new NumberingSpiralDuctRouteItem();
                // The Pipe stored here is the only data source for every property below.
                newItem.spiralDuctEntity = entity;
                return newItem;
            }
            // Reached for missing keys, non-Pipe entities and Pipes that are not ducts.
            return null;
        }
        /// <summary>
        /// 親方向の継手情報
        /// </summary>
        public virtual NumberingConnectInfo ParentConnectInfo
        {
            get
            {
                // Null until SetParentConnectInfo is called.
                return this.parentConnectInfo;
            }
        }
        /// <summary>
        /// 分岐の継手情報
        /// </summary>
        public virtual NumberingConnectInfo BranchConnectInfo
        {
            get
            {
                // Null until SetBranchConnectInfo is called.
                return this.branchConnectInfo;
            }
        }
        /// <summary>
        /// 配管ルートの集計対象エンティティのエンティティキー
        /// </summary>
        public override EntityKey ItemKey
        {
            get
            {
                // The route item is keyed by its single Pipe.
                return spiralDuctEntity.EntityKey;
            }
        }
        /// <summary>
        /// 配管ルートを構成するエンティティのエンティティキーのリスト
        /// </summary>
        public override EntityKeySet EntityKeySet
        {
            get
            {
                // Built fresh on each read and holds exactly one key.
                EntityKeySet entityKeySet = new EntityKeySet();
                entityKeySet.Add(spiralDuctEntity.EntityKey);
                return entityKeySet;
            }
        }
        /// <summary>
        /// ベクトル
        /// </summary>
        public Point Vector
        {
            get
            {
                // The direction vector comes straight from the Pipe.
                return spiralDuctEntity.Vector;
            }
        }
        /// <summary>
        /// パーツ名称
        /// </summary>
        public override string PartName
        {
            get
            {
                // The part name is the Pipe's PartsName, with no fallback.
                return spiralDuctEntity.PartsName;
            }
        }
        /// <summary>
        /// 略号
        /// </summary>
        public override string Abbreviation
        {
            get
            {
                // The abbreviation is the Pipe's 略号 property value.
                return spiralDuctEntity.GetPropertyValue("略号");
            }
        }
        /// <summary>
        /// サイズ
        /// </summary>
        public override string Size
        {
            get
            {
                string result = null;
                // The size is the PipeSize parameter when present.
                if (spiralDuctEntity.GetParameter("PipeSize", ref result))
                {
                    return result;
                }
                // An empty string, not null, when the Pipe has no PipeSize parameter.
                return "";
            }
        }
        /// <summary>
        /// サイズ 単位付き
        /// </summary>
        public override string SizeWithUnit
        {
            get
            {
                string result = null;
                // The sized text with unit comes from the FormatedSize parameter.
                if (spiralDuctEntity.GetParameter("FormatedSize", ref result))
                {
                    return result;
                }
                // An empty string when FormatedSize is absent.
                return "";
            }
        }
        /// <summary>
        /// 中心線上の長さ
        /// </summary>
        public override double LengthRealLines
        {
            get
            {
                // The centreline length of this Pipe. The flexible route item uses
                // BendLengthRealLines instead.
                return spiralDuctEntity.LengthRealLines;
            }
        }
        /// <summary>
        /// 板厚
        /// </summary>
        public override double Thickness
        {
            get
            {
                // Thickness comes from the Pipe's duct thickness.
                return spiralDuctEntity.GetDuctThickness();
            }
        }
        /// <summary>
        /// 製缶番号：個体名称
        /// </summary>
        public override string IndividualName
        {
            get
            {
                // The individual values are read only when the Pipe supports fabrication numbering
                // and has individual numbering. Otherwise the result is an empty string.
                IFabricateNumbering fn = spiralDuctEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistIndividualNumbering())
                {
                    return fn.FabricateNumbering.IndividualName;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 製缶番号：個体C/NO
        /// </summary>
        public override int IndividualNumber
        {
            get
            {
                // Same check as IndividualName; the fallback is 0.
                IFabricateNumbering fn = spiralDuctEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistIndividualNumbering())
                {
                    return fn.FabricateNumbering.IndividualNumber;
                }
                return 0;
            }
        }
        /// <summary>
        /// 製缶番号：単品名称
        /// </summary>
        public override string FabricateName
        {
            get
            {
                // Guarded by ExistFabricateNumbering; an empty string otherwise.
                IFabricateNumbering fn = spiralDuctEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistFabricateNumbering())
                {
                    return fn.FabricateNumbering.FabricateName;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 製缶番号：単品C/NO
        /// </summary>
        public override int FabricateNumber
        {
            get
            {
                // Guarded by ExistFabricateNumbering; 0 otherwise.
                IFabricateNumbering fn = spiralDuctEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistFabricateNumbering())
                {
                    return fn.FabricateNumbering.FabricateNumber;
                }
                return 0;
            }
        }
        /// <summary>
        /// 製缶番号：ユニット名称
        /// </summary>
        public override string UnitName
        {
            get
            {
                // Guarded by ExistUnitNumbering; an empty string otherwise.
                IFabricateNumbering fn = spiralDuctEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistUnitNumbering())
                {
                    return fn.FabricateNumbering.UnitName;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 製缶番号：ユニットC/NO
        /// </summary>
        public override int UnitNumber
        {
            get
            {
                // Guarded by ExistUnitNumbering; 0 otherwise.
                IFabricateNumbering fn = spiralDuctEntity as IFabricateNumbering;
                if (fn != null && fn.FabricateNumbering.ExistUnitNumbering())
                {
                    return fn.FabricateNumbering.UnitNumber;
                }
                return 0;
            }
        }
        /// <summary>
        /// 親方向の継手情報を設定する
        /// </summary>
        /// <param name="numberingConnectInfo">親方向の継手情報</param>
        public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
            // Replaces any earlier value; passing null clears it.
            parentConnectInfo = numberingConnectInfo;
        }
        /// <summary>
        /// 分岐の継手情報を設定する
        /// </summary>
        /// <param name="numberingConnectInfo">分岐の継手情報</param>
        public virtual void SetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
            // Replaces any earlier value; passing null clears it.
            branchConnectInfo = numberingConnectInfo;
        }
    }
}
