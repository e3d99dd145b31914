using System;

namespace ValleLia.Entities.Facility
{
    public partial class Container
    {
        /// <summary>接続口番号1・2と、エンティティのないノードのID</summary>
        private const short kOne = 1;
        private const short kTwo = 2;
        private const uint kZero = 0;

        /// <summary>
        /// 部材作成前後の経路チェックの結果（複数立つ）
        /// </summary>
        [Flags]
        private enum ErrorCode
        {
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
    }
}
