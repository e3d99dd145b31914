/*
 * Holds private constants and flag sets for Container: small short and uint numbers, an ErrorCode
 * whose bits combine to report route checks before and after part creation, short-backed bits that
 * choose which groups MakeSelectionNodes builds, and an alias for the new-entity node work flag.
 */
using System;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        /// <summary>接続口番号1・2と、エンティティのないノードのID</summary>
        private const short kOne = 1;
        private const short kTwo = 2;
        private const short kThree = 3;
        private const uint kZero = 0;

        /// <summary>
        /// 部材作成前後の経路チェックの結果（複数立つ）
        /// </summary>
        [Flags]
        private enum ErrorCode
        {
            /// <summary>
            /// Each value is a separate bit, so several errors combine with |; test for None with
            /// == because HasFlag(None) is true for any value.
            /// </summary>
            None = 0,
            /// <summary>経路の向きが逆</summary>
            InversionRoute = 0x01,
            /// <summary>経路が重なっている</summary>
            OverLapRoute = 0x02,
            /// <summary>作成できない部材がある</summary>
            ErrorParts = 0x04,
            /// <summary>確認が必要な部材がある</summary>
            QuestionParts = 0x08,
        }

        /// <summary>
        /// MakeSelectionNodes のグループ生成フラグ（CollectingConnection が見るビット）
        /// </summary>
        private static class Enums
        {
            /// <summary>
            /// Drop is 0x0100 and Boundary 0x1000, above the SelectionCode bits 0x0001 to 0x0004,
            /// so both sets OR into one short without overlap; SelectionCode.ConnectEntities reuses
            /// the Drop bit.
            /// </summary>
            [Flags]
            public enum MakeSelectionNodesFlags : short
            {
                None = 0,
                /// <summary>落とし込む要素を拾うため、間の接続をもう一度集める（256）</summary>
                Drop = 0x0100,
                /// <summary>境界を変換する・回転扱い（4096）</summary>
                Boundary = 0x1000,
            }
        }

        /// <summary>
        /// 選択図を作るときに集める要素（MakeSelectionNodes のフラグ）
        /// </summary>
        private static class SelectionCode
        {
            /// <summary>指定の要素</summary>
            public const short MainEntities = 0x0001;
            /// <summary>要素に付く要素</summary>
            public const short SubEntitiesOfEntities = 0x0002;
            /// <summary>選択されたもの</summary>
            public const short Select = 0x0004;
            /// <summary>接続している要素（間の接続をもう一度集める）</summary>
            public const short ConnectEntities = (short)Enums.MakeSelectionNodesFlags.Drop;
        }

        /// <summary>
        /// ノードの作業フラグの別名
        /// </summary>
        private static class NodeFlag
        {
            /// <summary>新しく作った要素</summary>
            public const ContainerNode.WorkFlag ON_NEW_ENTITY = ContainerNode.WorkFlag.NewEntity;
        }
    }
}
