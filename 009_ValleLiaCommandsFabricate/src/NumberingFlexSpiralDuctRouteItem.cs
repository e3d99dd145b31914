/*
 * Wraps a flexible spiral duct route as one counting and numbering item. It holds a NumberingBlock
 * built with the FlexibleRoute classification and a Database reference. Keys and parent and branch
 * connect info come straight from the block. Name, abbreviation and size texts are forwarded to
 * the block's RouteItem when that item is a spiral duct route item, and length is read from that
 * item's Pipe in the database. Duplicate checks first require the other item to be of this same
 * type, then pass both blocks to the block's own comparison methods.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System.Collections.Generic;
using Point = ValleLia.Math.Point;
namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// フレキシブル可とう管用スパイラルダクトの集計と番号のアイテムクラス
    /// </summary>
    public class NumberingFlexSpiralDuctRouteItem : NumberingSpiralDuctRouteBaseItem, INumberingRoute
    {
        /// <summary>
        /// データベース
        /// </summary>
        private Database database;
        /// <summary>
        /// 可とう管集計ブロック
        /// </summary>
        private NumberingBlock numberingBlock;
        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="entityKey">エンティティキー</param>
        /// <returns>作成したインスタンスが返却される</returns>
        public static NumberingFlexSpiralDuctRouteItem Create(Database database, EntityKey entityKey)
        {
            // The key must resolve to a FacilityEntity; any other entity type, or a key with no
            // entity, gives null before a block is built.
            if (!(database.FindEntity(entityKey) is FacilityEntity))
            {
                return null;
            }
            NumberingFlexSpiralDuctRouteItem newItem = new NumberingFlexSpiralDuctRouteItem();
            // Builds the block that gathers the entities of this flexible route. The final false
            // argument is passed through as is; the block's factory decides its meaning.
            var block = NumberingBlock.Create(database, entityKey, NumberingClassification.FlexibleRoute, false);
            // The block is stored before the null check. When the block is null the new item is
            // dropped, so a half-built item never reaches the caller.
            newItem.numberingBlock = block;
            if (block == null)
            {
                return null;
            }
            // The database is kept only for a successful item. LengthRealLines uses it later to
            // look up the main duct's Pipe entity.
            newItem.database = database;
            return newItem;
        }
        /// <summary>
        /// 親方向の継手情報
        /// </summary>
        public virtual NumberingConnectInfo ParentConnectInfo
        {
            get
            {
                // The parent-side connect info is the block's first connect info, not a value
                // stored on this item.
                return this.numberingBlock.FirstConnectInfo;
            }
        }
        /// <summary>
        /// 分岐の継手情報
        /// </summary>
        public virtual NumberingConnectInfo BranchConnectInfo
        {
            get
            {
                // A block with no last connect infos has no branch, so null is returned rather
                // than indexing an empty collection.
                if (0 == numberingBlock.LastConnectInfoCount)
                {
                    return null;
                }
                // Only index 0 is used. If the block has several last connect infos, the others
                // are not exposed through this property.
                return this.numberingBlock.get_LastConnectInfo(0);
            }
        }
        /// <summary>
        /// 配管ルートの集計対象エンティティのエンティティキー
        /// </summary>
        public override EntityKey ItemKey
        {
            get
            {
                // The item key is the block's key, so this item is identified by its block rather
                // than by any single entity in the route.
                return numberingBlock.BlockKey;
            }
        }
        /// <summary>
        /// 配管ルートを構成するエンティティのエンティティキーのリスト
        /// </summary>
        public override EntityKeySet EntityKeySet
        {
            get
            {
                // Returns every entity key gathered into the block, so a flexible route can cover
                // several entities.
                return numberingBlock.EntityKeySet;
            }
        }
        /// <summary>
        /// パーツ名称
        /// </summary>
        public override string PartName
        {
            get
            {
                // Each descriptive property uses the same lookup: it takes the block's route item
                // and returns an empty string when that item is not a spiral duct route item.
                NumberingSpiralDuctRouteBaseItem spiralDuctItem = GetMainSpiralDuctItem();
                if (spiralDuctItem != null)
                {
                    return spiralDuctItem.PartName;
                }
                // Empty text, not null, when no spiral duct route item is found.
                return "";
            }
        }
        /// <summary>
        /// 略号
        /// </summary>
        public override string Abbreviation
        {
            get
            {
                NumberingSpiralDuctRouteBaseItem spiralDuctItem = GetMainSpiralDuctItem();
                if (spiralDuctItem != null)
                {
                    return spiralDuctItem.Abbreviation;
                }
                return "";
            }
        }
        /// <summary>
        /// サイズ
        /// </summary>
        public override string Size
        {
            get
            {
                NumberingSpiralDuctRouteBaseItem spiralDuctItem = GetMainSpiralDuctItem();
                if (spiralDuctItem != null)
                {
                    return spiralDuctItem.Size;
                }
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
                NumberingSpiralDuctRouteBaseItem spiralDuctItem = GetMainSpiralDuctItem();
                if (spiralDuctItem != null)
                {
                    return spiralDuctItem.SizeWithUnit;
                }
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
                // The length comes from the main spiral duct's entity, not from the block as a
                // whole.
                NumberingSpiralDuctRouteBaseItem spiralDuctItem = GetMainSpiralDuctItem();
                if (spiralDuctItem != null)
                {
                    EntityKey itemKey = spiralDuctItem.ItemKey;
                    // The main item's key is looked up again in the stored database. A missing
                    // entity, or one that is not a Pipe, falls through to 0.0.
                    Pipe entity = database.FindEntity(itemKey) as Pipe;
                    if (entity != null)
                    {
                        // Uses the Pipe's BendLengthRealLines, whereas
                        // NumberingSpiralDuctRouteItem reports LengthRealLines for its Pipe.
                        return entity.BendLengthRealLines;
                    }
                }
                // Returns zero when there is no main spiral duct item or no Pipe behind its key.
                return 0.0;
            }
        }
        /// <summary>
        /// 主要部となるスパイラルダクトの集計アイテムを取得する
        /// </summary>
        /// <returns>主要部となるスパイラルダクトの集計アイテムが返却される</returns>
        private NumberingSpiralDuctRouteBaseItem GetMainSpiralDuctItem()
        {
            // The block's RouteItem is accepted only when it derives from
            // NumberingSpiralDuctRouteBaseItem. Otherwise the caller gets null and each property
            // falls back to its empty value.
            NumberingSpiralDuctRouteBaseItem result = numberingBlock.RouteItem as NumberingSpiralDuctRouteBaseItem;
            if (result == null)
            {
                return null;
            }
            return result;
        }
        /// <summary>
        /// 親方向の継手情報を設定する
        /// </summary>
        /// <param name="numberingConnectInfo">親方向の継手情報</param>
        public virtual void SetParentConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
        }
        /// <summary>
        /// 分岐の継手情報を設定する
        /// </summary>
        /// <param name="numberingConnectInfo">分岐の継手情報</param>
        public virtual void SetBranchConnectInfo(NumberingConnectInfo numberingConnectInfo)
        {
        }
        /// <summary>
        /// 判定属性値のみをチェックして重複判定を判定する
        /// </summary>
        /// <param name="numberingClassification">集計分類</param>
        /// <param name="otherNumberingItem">比較対象とする集計アイテム</param>
        /// <returns>重複している場合にはtrueが返却される</returns>
        public override bool IsDuplicateAttributeOnly(NumberingClassification numberingClassification, NumberingItem otherNumberingItem)
        {
            // Only another flexible spiral duct route item can match; any other item type, or
            // null, returns false.
            NumberingFlexSpiralDuctRouteItem flexSpiralDuctItem = otherNumberingItem as NumberingFlexSpiralDuctRouteItem;
            if (flexSpiralDuctItem == null)
            {
                return false;
            }
            // The attribute comparison itself is done by the block, which is given the other
            // item's block.
            return numberingBlock.IsDuplicateAttributeOnly(numberingClassification, flexSpiralDuctItem.numberingBlock);
        }
        /// <summary>
        /// 角度に任意の調整角度を加えて重複判定を行う
        /// </summary>
        /// <param name="numberingClassification">集計分類</param>
        /// <param name="selfToBaseOffset">調整用自身側ベースの移動ベクトル</param>
        /// <param name="selfToPlaneMatrix">調整用自身側平面への回転変換行列</param>
        /// <param name="otherNumberingItem">比較対象とする集計アイテム</param>
        /// <param name="otherToBaseOffset">調整用比較対象側ベースの移動ベクトル</param>
        /// <param name="otherToPlaneMatrix">調整用比較対象側平面への回転変換行列</param>
        /// <param name="resultAdjustRotateMatrixList">結果判定するための調整用の回転変換行列のリスト</param>
        /// <param name="debugNotDuplicateDetailInfos">デバッグ用不一致情報</param>
        /// <returns>重複している場合にはtrueが返却される</returns>
        public override bool IsDuplicateFreeAdjustAngle(NumberingClassification numberingClassification, Point selfToBaseOffset, Matrix selfToPlaneMatrix, NumberingItem otherNumberingItem, Point otherToBaseOffset, Matrix otherToPlaneMatrix, List<Matrix> resultAdjustRotateMatrixList, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
        {
            // Runs the attribute check first. A mismatch there ends the comparison before any
            // geometry is examined.
            if (!IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem))
            {
                return false;
            }
            // This class's attribute check returns true only after the other item passed the same
            // type test, so this cast holds on that path.
            NumberingFlexSpiralDuctRouteItem otherItem = (NumberingFlexSpiralDuctRouteItem)otherNumberingItem;
            // All offsets, plane matrices and the result list are passed unchanged to the block.
            // Any adjust rotation matrices the block finds are placed in
            // resultAdjustRotateMatrixList.
            return numberingBlock.IsDuplicateFreeAdjustAngle(numberingClassification, selfToBaseOffset, selfToPlaneMatrix, otherItem.numberingBlock, otherToBaseOffset, otherToPlaneMatrix, resultAdjustRotateMatrixList, debugNotDuplicateDetailInfos);
        }
        /// <summary>
        /// 角度に固定の調整角度を加えて重複判定を行う
        /// </summary>
        /// <param name="numberingClassification">集計分類</param>
        /// <param name="selfToBaseOffset">調整用自身側ベースの移動ベクトル</param>
        /// <param name="selfToPlaneMatrix">調整用自身側平面への回転変換行列</param>
        /// <param name="otherNumberingItem">比較対象とする集計アイテム</param>
        /// <param name="otherToBaseOffset">調整用比較対象側ベースの移動ベクトル</param>
        /// <param name="otherToPlaneMatrix">調整用比較対象側平面への回転変換行列</param>
        /// <param name="adjustRotateMatrix">固定の調整角度の回転変換行列</param>
        /// <param name="debugNotDuplicateDetailInfos">デバッグ用不一致情報</param>
        /// <returns>重複している場合にはtrueが返却される</returns>
        public override bool IsDuplicateLockAdjustAngle(NumberingClassification numberingClassification, Point selfToBaseOffset, Matrix selfToPlaneMatrix, NumberingItem otherNumberingItem, Point otherToBaseOffset, Matrix otherToPlaneMatrix, Matrix adjustRotateMatrix, NumberingDebugNotDuplicateDetailInfos debugNotDuplicateDetailInfos)
        {
            // Runs the same attribute precheck as the free-angle variant, so mismatched attributes
            // skip the geometric test.
            if (!IsDuplicateAttributeOnly(numberingClassification, otherNumberingItem))
            {
                return false;
            }
            // The cast is reached only after the attribute check succeeded with a flexible route
            // item.
            NumberingFlexSpiralDuctRouteItem otherItem = (NumberingFlexSpiralDuctRouteItem)otherNumberingItem;
            // The fixed adjust rotation matrix is passed to the block together with both blocks
            // and their offsets and plane matrices.
            return numberingBlock.IsDuplicateLockAdjustAngle(numberingClassification, selfToBaseOffset, selfToPlaneMatrix, otherItem.numberingBlock, otherToBaseOffset, otherToPlaneMatrix, adjustRotateMatrix, debugNotDuplicateDetailInfos);
        }
    }
}
