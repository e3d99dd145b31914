/*
 * Builds per-connection descriptors used to decide whether two facility elements (pipe,
 * rectangular duct or spiral duct runs) share the same serial number. The factory methods Create
 * resolve a port number between a base entity and its next entity through the container node
 * graph, then pick a subclass by numbering kind or, when the path passes a wedge node with no port
 * on the start side, a wedge descriptor. Chained descriptors re-read their ChainedItem from the
 * database on every property access, while the wedge descriptor captures its values once in its
 * constructor. Comparison runs in two stages: IsDuplicateAttributeOnly checks connect method and
 * size, then IsDuplicateWithGeometry transforms points and vectors into a common plane and
 * compares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Math;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.Fabricate
{
    /// <summary>
    /// 通し番号用接続情報
    /// ※ DummyPipe, DuctPortは考慮しない
    /// </summary>
    public abstract class NumberingConnectInfo
    {
        // ---------------------------------------------------------
        // データベース
        protected Database commandDatabase;
        // 接続情報の元となるエンティティのキー
        protected EntityKey ownerEntityKey;
        // 接続情報の次エンティティのキー
        protected EntityKey nextEntityKey;
        // ---------------------------------------------------------
        #region プロパティ

        // 接続方式
        public abstract string ConnectMethod { get; }
        // 接続点, 座標は接続エンティティ(自身)の座標
        public abstract Point ConnectPoint { get; }
        // 方向ベクトル, 座標は接続エンティティ(自身)の座標
        public abstract Point ConnectVector { get; }
        // 法線ベクトル(WithSeparateの判定済み値を使うこと)
        public abstract Point ConnectNormal { get; }
        // サイズ
        public abstract Size ConnectSize { get; }
        #endregion
        // ---------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingConnectInfo(Database commandDatabase, EntityKey ownerEntityKey, EntityKey nextEntityKey)
        {
            this.commandDatabase = commandDatabase;
            this.ownerEntityKey = ownerEntityKey;
            this.nextEntityKey = nextEntityKey;
        }
        #region プロパティ

        public EntityKey OwnerEntityKey
        {
            get
            {
                return ownerEntityKey;
            }
        }

        public EntityKey NextEntityKey
        {
            get
            {
                return nextEntityKey;
            }
        }

        #endregion
        // ---------------------------------------------------------
        /// <summary>
        /// 通し番号用分岐接続方式判定
        /// </summary>
        public static int GetDivideConnectMethodLevel(FacilityEntity baseEntity, FacilityEntity nextEntity)
        {
            // Resolves the connect type name through the chained-item lookup, then ranks it with
            // the string overload.
            return GetDivideConnectMethodLevel(GetConnectMethod(baseEntity, nextEntity));
        }

        /// <summary>
        /// 通し番号用分岐接続方式判定
        /// </summary>
        public static int GetDivideConnectMethodLevel(string connectMethod)
        {
            // 空は異常であるが値は返す
            if (string.IsNullOrEmpty(connectMethod))
                return 1;
            // 小数指定は無効
            int result = 1;
            // 分岐のみ1000以上とする
            if (connectMethod.Contains("フランジ") || connectMethod.Contains("締付け") || connectMethod.Contains("メカニカル") || connectMethod.Contains("ハウジング"))
            {
                // Any name containing one of the four substrings ranks 2000, above the 1000
                // threshold that the IsDivide methods test. For example "フランジ接続" gives 2000 and
                // counts as a divide point, while a name containing none of them stays at 1.
                result = 2000;
            }
            // Names matching none of the substrings, and also null or empty names, yield 1, so
            // they are never treated as divide points.
            return result;
        }

        // 通し番号用分岐接続方式判定
        public int GetDivideConnectMethodLevel()
        {
            // Reads the subclass's ConnectMethod. For a virtual descriptor this is the empty
            // string, which always ranks 1.
            int result = GetDivideConnectMethodLevel(this.ConnectMethod);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 通し番号用分岐接続方式判定か?(ウェッジ以外)
        /// </summary>
        public static bool IsDivideConnectMethod(string connectMethod)
        {
            // The same threshold as IsDivideConnectMethodLevel, so a level of 2000 passes and a
            // level of 1 does not.
            return GetDivideConnectMethodLevel(connectMethod) >= 1000;
        }

        /// <summary>
        /// 通し番号用分岐接続方式判定か?(ウェッジのあつかいが変わっているので仕方なく本家を別材質に変更している)
        /// </summary>
        public static bool IsDivideConnectMethod(FacilityEntity baseEntity, FacilityEntity nextEntity)
        {
            // Only a pipe-to-pipe pair is ranked by connect method. Every other pairing, such as
            // anything involving a duct, returns true unconditionally.
            if (baseEntity.IsPipe() && nextEntity.IsPipe())
            {
                return GetDivideConnectMethodLevel(GetConnectMethod(baseEntity, nextEntity)) >= 1000;
            }
            else
            {
                // ダクトの場合は個数は考慮しなくていい
                return true;
            }
        }

        // 通し番号用分岐接続方式判定か?(ウェッジ以外)
        public bool IsDivideConnectMethod()
        {
            bool result = GetDivideConnectMethodLevel(this.ConnectMethod) >= 1000;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 通し番号用分岐接続方式か?
        /// </summary>
        public static bool IsDivideConnectMethodLevel(int connectMethodLevel)
        {
            // Lets callers that already hold a level test it against the same 1000 boundary
            // without recomputing it from the name.
            return connectMethodLevel >= 1000;
        }
        /// <summary>
        /// 指定ケーブルの先とその次の図形の間の取り付け順(ポートNo)から接続点のチェーンNoを取得する
        /// </summary>
        /// <param name="baseEntity">指定ケーブル</param>
        /// <param name="nextEntity">指定ケーブルに対する次ケーブル</param>
        /// <returns>チェーンNo</returns>
        public static short GetConnectChaindNo(FacilityEntity baseEntity, FacilityEntity nextEntity, ref bool isWedgeConnect)
        {
            // Reset first, so a value the caller passed in never survives into the result.
            isWedgeConnect = false;
            ContainerNode startNode = baseEntity.GetContainerNode();
            ContainerNode endNode = nextEntity.GetContainerNode();
            // The node path between the two entities. Index 1 is the neighbour of the start along
            // the path, and index Count-2 is the neighbour of the end.
            List<ContainerNode> nodes = startNode.GetBetweenNodes(endNode, null);
            // With fewer than two nodes there is no neighbour to ask for a port. The method then
            // returns 0, which callers such as Create treat as "no connection".
            if (nodes.Count < 2)
            {
                // ケーブル初期配置エラー(異常だが戻り値は返す)
                // ※値が0の場合は多数存在することから不安だが安全側とする。
                return 0;
            }
            // ウエッジ判定値を初期化・ウエッジの場合は減らしてインクリメントする
            bool IsWedgeStartFollowingNode = false;
            // A single wedge node anywhere on the path is enough to allow the fallback lookup
            // below.
            foreach (ContainerNode node in nodes)
            {
                // ウエッジか
                if (node.IsWedgeNode())
                {
                    IsWedgeStartFollowingNode = true;
                    break;
                }
            }
            // ・・・現状始点のポートNoが存在していないのでポートNo1の次となってしまう
            short portNo = (short)startNode.GetPortNo(nodes[1]);
            // The end side is consulted only when the start side gave 0 and a wedge is on the
            // path. For a path [A, W, B] with wedge W, if A reports port 0 toward W, the port of B
            // toward W is used instead, and the flag tells callers the number belongs to the next
            // entity.
            if (portNo == 0 && IsWedgeStartFollowingNode)
            {
                // ウエッジの場合は元気エレメントとなる
                isWedgeConnect = true;
                // The returned number then indexes the next entity's chained items rather than the
                // base entity's. GetConnectMethod and the wedge constructor rely on this.
                portNo = (short)endNode.GetPortNo(nodes[nodes.Count - 2]);
            }
            return portNo;
        }

        public static short GetConnectChaindNo(FacilityEntity baseEntity, FacilityEntity nextEntity)
        {
            bool isWedgeConnect = false;
            // Convenience overload for callers that do not need to know whether the port came from
            // the wedge side.
            return GetConnectChaindNo(baseEntity, nextEntity, ref isWedgeConnect);
        }

        /// <summary>
        /// 指定ケーブルの接続点の接続方式を取得する
        /// </summary>
        public static string GetConnectMethod(FacilityEntity baseEntity, FacilityEntity nextEntity)
        {
            bool isWedgeConnect = false;
            // ・・・現状始点のポートNoが存在していないのでポートNo1の次となってしまう
            short portNo = GetConnectChaindNo(baseEntity, nextEntity, ref isWedgeConnect);
            // The port number must be read against whichever entity it came from. In the wedge
            // case that is nextEntity, otherwise it is baseEntity.
            if (isWedgeConnect)
            {
                // ウエッジの場合は元気エレメント側で決める(つまりウェッジの左または、右じゃない
                return nextEntity.get_ChainedItem(portNo).ConnectTypeName;
            }
            return baseEntity.get_ChainedItem(portNo).ConnectTypeName;
        }

        /// <summary>
        /// 対象図形から要素の個別情報をを作成する
        /// </summary>
        public static NumberingConnectInfo Create(Database commandDatabase, FacilityEntity baseEntity, short chainedNo)
        {
            // Stays null for any numbering kind other than the three handled below, so callers can
            // receive null.
            NumberingChainedConnectInfo result = null;
            NumberingKind numberingKind = NumberingUtility.GetNumberingKind(baseEntity);
            switch (numberingKind)
            {
                case NumberingKind.Pipe:
                    {
                        EntityKey pipeBaseEntityKey = baseEntity.EntityKey;
                        // This overload stores the given chained number directly and leaves the
                        // next key empty.
                        result = new NumberingPipeChainedConnectInfo(commandDatabase, pipeBaseEntityKey, chainedNo);
                    }
                    break;
                case NumberingKind.RectDuct:
                    {
                        EntityKey ductBaseEntityKey = baseEntity.EntityKey;
                        result = new NumberingRectDuctChainedConnectInfo(commandDatabase, ductBaseEntityKey, chainedNo);
                    }
                    break;
                case NumberingKind.SpiralDuct:
                    {
                        EntityKey ductBaseEntityKey = baseEntity.EntityKey;
                        result = new NumberingSpiralDuctChainedConnectInfo(commandDatabase, ductBaseEntityKey, chainedNo);
                    }
                    break;
            }
            // Returns null for unhandled kinds.
            return result;
        }

        /// <summary>
        /// 対象図形から要素の個別情報をを作成する
        /// </summary>
        public static NumberingConnectInfo Create(Database commandDatabase, FacilityEntity baseEntity, FacilityEntity nextEntity)
        {
            // Without a next entity no port can be resolved, so the method falls through to return
            // null.
            if (nextEntity != null)
            {
                // チェーンした(芋ずり式に接続する)要素属性による判定を優先する
                bool isWedgeConnect = false;
                // This port number is used only for the wedge and zero checks below. The chained
                // subclasses compute it again in their own constructor from the two keys.
                short chainedNo = GetConnectChaindNo(baseEntity, nextEntity, ref isWedgeConnect);
                // The wedge test comes before the zero test, so a wedge connection yields a
                // descriptor whatever port number was found. The base entity becomes the owner and
                // the wedge entity becomes the next key.
                if (isWedgeConnect)
                {
                    EntityKey wedgeEntityKey = nextEntity.EntityKey;
                    EntityKey parentEntityKey = baseEntity.EntityKey;
                    return new NumberingWedgeConnectInfo(commandDatabase, parentEntityKey, wedgeEntityKey);
                }
                // Port 0 comes from an unresolved path or from a start node without a port toward
                // the next node. No descriptor is built in that case.
                if (chainedNo == 0)
                {
                    // 個別占有してない対象に繋がってるのは異常以外の何者でもない
                    return null;
                }
                // ・・・ウェッジとTの判定がキッチリしていない
                NumberingChainedConnectInfo result = null;
                // Chooses the subclass by the base entity's kind, not the next entity's. Kinds
                // other than the three listed return null.
                NumberingKind numberingKind = NumberingUtility.GetNumberingKind(baseEntity);
                switch (numberingKind)
                {
                    case NumberingKind.Pipe:
                        {
                            EntityKey pipeNextEntityKey = nextEntity.EntityKey;
                            EntityKey pipeBaseEntityKey = baseEntity.EntityKey;
                            result = new NumberingPipeChainedConnectInfo(commandDatabase, pipeBaseEntityKey, pipeNextEntityKey);
                        }
                        break;
                    case NumberingKind.RectDuct:
                        {
                            EntityKey ductNextEntityKey = nextEntity.EntityKey;
                            EntityKey rectDuctBaseEntityKey = baseEntity.EntityKey;
                            result = new NumberingRectDuctChainedConnectInfo(commandDatabase, rectDuctBaseEntityKey, ductNextEntityKey);
                        }
                        break;
                    case NumberingKind.SpiralDuct:
                        {
                            EntityKey ductNextEntityKey = nextEntity.EntityKey;
                            EntityKey spiralDuctBaseEntityKey = baseEntity.EntityKey;
                            result = new NumberingSpiralDuctChainedConnectInfo(commandDatabase, spiralDuctBaseEntityKey, ductNextEntityKey);
                        }
                        break;
                }
                return result;
            }
            // Reached only when nextEntity is null.
            return null;
        }
        /// <summary>
        /// 構成の一致判定
        /// </summary>
        public virtual bool IsDuplicateAttributeOnly(NumberingConnectInfo otherConnectInfo)
        {
            // 接続方式
            if (this.ConnectMethod != otherConnectInfo.ConnectMethod)
            {
                // Compares connect type names with ordinal string equality, so two empty names
                // count as a match. otherConnectInfo must be non-null, since its property is read
                // directly.
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 形状、配管形態を含めた一致判定
        /// ※ベクトルを含んだ一致は想定外（基本的に次要素との距離で位置・方向を確定させるので、単管、複管、三指管あたりも想定不要）
        /// </summary>
        public virtual bool IsDuplicateWithGeometry(
            Point selfToBaseOffset, 
            Matrix selfToPlaneMatrix, 
            NumberingConnectInfo otherConnectInfo, 
            Point otherToBaseOffset, 
            Matrix otherToPlaneMatrix,
            Matrix adjustRotateMatrix)
        {
            // 構成・属性情報は一致しているか
            if (!this.IsDuplicateAttributeOnly(otherConnectInfo))
            {
                return false;
            }
            {
                // 一致条件が増えてきたら以下のような感じで追加していく
                // 接続点が異なってはならない
                Point selfPoint = this.ConnectPoint;
                // Points are moved to the base offset first and then transformed. The other side
                // additionally gets adjustRotateMatrix, so that both points end up in the self
                // side's frame before IsNear.
                selfPoint += selfToBaseOffset; // 前平面から基点(ベース)の取得
                selfPoint *= selfToPlaneMatrix; // 後平面から基点(ベース)の取得
                Point otherPoint = otherConnectInfo.ConnectPoint;
                otherPoint += otherToBaseOffset;
                otherPoint *= otherToPlaneMatrix; // 後平面から基点(ベース)の取得
                otherPoint *= adjustRotateMatrix; // 前平面から基点(ベース)の取得
                if (!selfPoint.IsNear(otherPoint))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                // 接続方向が異なっているか
                Point selfVector = this.ConnectVector;
                // Direction vectors take only the matrices and no offset, because a translation
                // must not change a direction.
                selfVector *= selfToPlaneMatrix; // 後平面から基点(ベース)の取得
                Point otherVector = otherConnectInfo.ConnectVector;
                otherVector *= otherToPlaneMatrix; // 後平面から基点(ベース)の取得
                otherVector *= adjustRotateMatrix; // 前平面から基点(ベース)の取得
                // Compared with an explicit tolerance instead of IsNear's default. Only
                // same-direction closeness is tested, so opposite vectors do not match.
                if (!selfVector.IsNear(otherVector, 1.523086712301197e-06)) // 比較方向と反対方向は絶対にありえないので、判定：同じことは保証出来ている
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            // Reached only when attributes, point and direction all match.
            return true;
        }
    }

    /// <summary>
    /// 通し番号用仮想接続情報
    /// </summary>
    public class NumberingVirtualConnectInfo : NumberingConnectInfo
    {
        /// <summary>
        /// Captured once from the owner entity at construction and returned as ConnectPoint.
        /// </summary>
        Point entityBasePoint;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingVirtualConnectInfo(Database commandDatabase, EntityKey ownerEntityKey)
            : base(commandDatabase, ownerEntityKey, EntityKey.Empty)
        {
            // Requires ownerEntityKey to resolve to a FacilityEntity. Otherwise facilityEntity is
            // null and reading BasePoint throws.
            FacilityEntity facilityEntity = commandDatabase.FindEntity(ownerEntityKey) as FacilityEntity;
            Point entityBasePoint = facilityEntity.BasePoint;
            this.entityBasePoint = entityBasePoint;
            GC.KeepAlive(this);
        }

        #region プロパティ

        // 接続方式
        public override string ConnectMethod { get { return ""; } }
        // 接続点
        public override Point ConnectPoint { get { return entityBasePoint; } }
        // 方向ベクトル
        public override Point ConnectVector { get { Point result = Point.XVector; GC.KeepAlive(this); return result; } }
        // 法線ベクトル
        public override Point ConnectNormal { get { Point  result = Point.ZVector; GC.KeepAlive(this); return result; } }
        // サイズ
        public override Size ConnectSize { get { return new Size(); } }

        #endregion
    }

    /// <summary>
    /// 通し番号用複合チェーン接続情報の元となる親子・前後キー情報＋序数
    /// </summary>
    public abstract class NumberingChainedConnectInfo : NumberingConnectInfo
    {
        /// <summary>
        /// 序数
        /// </summary>
        protected short chainedNo;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingChainedConnectInfo(Database commandDatabase, EntityKey ownerEntityKey, short chainedNo)
            : base(commandDatabase, ownerEntityKey, EntityKey.Empty)
        {
            // The next key stays EntityKey.Empty in this path, so the port number is trusted
            // exactly as given.
            this.chainedNo = chainedNo;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingChainedConnectInfo(Database commandDatabase, EntityKey ownerEntityKey, EntityKey nextEntityKey)
            : base(commandDatabase, ownerEntityKey, nextEntityKey)
        {
            // With an empty next key no port can be resolved, and chainedNo keeps its default of
            // 0.
            if (nextEntityKey.IsEmpty)
            {
                GC.KeepAlive(this);
                return;
            }
            // Both lookups are cast with as. GetConnectChaindNo then calls GetContainerNode on
            // each, so both keys must resolve to FacilityEntity.
            FacilityEntity baseEntity = commandDatabase.FindEntity(ownerEntityKey) as FacilityEntity;
            FacilityEntity nextEntity = commandDatabase.FindEntity(nextEntityKey) as FacilityEntity;
            bool isWedgeConnect = false;
            // The wedge flag is discarded here. Create routes wedge pairs to
            // NumberingWedgeConnectInfo before this constructor is ever reached.
            short chainedNo = GetConnectChaindNo(baseEntity, nextEntity, ref isWedgeConnect);
            this.chainedNo = chainedNo;
            GC.KeepAlive(this);
        }
        #region 下位クラス用共通処理

        /// <summary>
        /// Shared by every property below. It looks up the owner and its chained item on each call,
        /// so values reflect the entity's current state rather than a snapshot.
        /// </summary>
        private ChainedItem GetChainedItem()
        {
            // チェーンアイテムを取得
            FacilityEntity ownerEntity = commandDatabase.FindEntity(ownerEntityKey) as FacilityEntity;
            if (ownerEntity == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            // Looks up the item at the stored chained number, which may be 0 when no port was
            // resolved.
            ChainedItem result = ownerEntity.get_ChainedItem(this.chainedNo);
            if (result == null)
            {
                GC.KeepAlive(this);
                return null;
            }
            return result;
        }

        #endregion
        #region プロパティ

        // 接続方式
        public override string ConnectMethod 
        { 
            // Falls back to "" when the owner or its item is not found. That name ranks 1 and
            // equals any other empty name.
            get 
            {
                ChainedItem chainItem = GetChainedItem();
                if (chainItem == null)
                {
                    return "";
                }
                return chainItem.ConnectTypeName;
            }
        }
        // 接続点
        public override Point ConnectPoint 
        { 
            get 
            { 
                // Missing owner or item yields Point.Empty rather than an exception. The same
                // pattern is used by ConnectVector and ConnectNormal.
                ChainedItem chainItem = GetChainedItem();
                if (chainItem == null)
                {
                    Point result1 = Point.Empty;
                    GC.KeepAlive(this);
                    return result1;
                }
                GC.KeepAlive(this);
                return chainItem.Point;
            } 
        }
        // 方向ベクトル
        public override Point ConnectVector 
        { 
            get 
            {
                ChainedItem chainItem = GetChainedItem();
                if (chainItem == null)
                {
                    Point result1 = Point.Empty;
                    GC.KeepAlive(this);
                    return result1;
                }
                GC.KeepAlive(this);
                return chainItem.Vector;
            } 
        }
        // 法線ベクトル
        public override Point ConnectNormal  
        { 
            get 
            {
                ChainedItem chainItem = GetChainedItem();
                if (chainItem == null)
                {
                    Point result1 = Point.Empty;
                    GC.KeepAlive(this);
                    return result1;
                }
                GC.KeepAlive(this);
                return chainItem.Normal;
            } 
        }
        // サイズ
        public override Size ConnectSize 
        { 
            get 
            {
                // Unlike the other properties, a missing item yields a null Size. Callers that
                // read Value1 or Value2 need the item to exist.
                ChainedItem chainItem = GetChainedItem();
                if (chainItem == null)
                {
                    return null;
                }
                return chainItem.Size;
            } 
        }
        // 序数
        public short ChainedNo
        {
            get
            {
                // Either the value passed in or the one computed from the next key in the
                // constructor.
                return chainedNo;
            }
        }

        #endregion
    }

    /// <summary>
    /// 配管通し番号用接続情報
    /// </summary>
    public class NumberingPipeChainedConnectInfo : NumberingChainedConnectInfo
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingPipeChainedConnectInfo(Database commandDatabase, EntityKey ownerEntityKey, short chainedNo)
            : base(commandDatabase, ownerEntityKey, chainedNo)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingPipeChainedConnectInfo(Database commandDatabase, EntityKey ownerEntityKey, EntityKey nextEntityKey)
            : base(commandDatabase, ownerEntityKey, nextEntityKey)
        {
        }
        /// <summary>
        /// 構成の一致判定
        /// </summary>
        public override bool IsDuplicateAttributeOnly(NumberingConnectInfo otherConnectInfo)
        {
            // The connect method must match first, and only then are sizes compared.
            if (!base.IsDuplicateAttributeOnly(otherConnectInfo))
            {
                return false;
            }
            // 右側（流量計算上は左側指定になっているかもしれないが正直なところは未チェック・・・・・・とのこと）に指定された呼び径を使用している
            if (!Calc.IsNearValue(this.ConnectSize.Value1, otherConnectInfo.ConnectSize.Value1))
            {
                // Only Value1 of each size is compared. For example 50 and 50 match whatever
                // Value2 holds.
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// 角ダクト通し番号用接続情報
    /// </summary>
    public class NumberingRectDuctChainedConnectInfo : NumberingChainedConnectInfo
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingRectDuctChainedConnectInfo(Database commandDatabase, EntityKey ownerEntityKey, short chainedNo)
            : base(commandDatabase, ownerEntityKey, chainedNo)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingRectDuctChainedConnectInfo(Database commandDatabase, EntityKey ownerEntityKey, EntityKey nextEntityKey)
            : base(commandDatabase, ownerEntityKey, nextEntityKey)
        {
        }
        /// <summary>
        /// 構成の一致判定
        /// </summary>
        public override bool IsDuplicateAttributeOnly(NumberingConnectInfo otherConnectInfo)
        {
            // Checks the connect method before dimensions.
            if (!base.IsDuplicateAttributeOnly(otherConnectInfo))
            {
                return false;
            }

            // 左右が逆指定でも接続管理の都合上あり得ない
            bool vertical1 = Calc.IsNearValue(this.ConnectSize.Value1, otherConnectInfo.ConnectSize.Value1);
            // Names describe the pairing: vertical1 and vertical2 compare matching slots, while
            // horizon1 and horizon2 compare crossed slots.
            bool horizon2 = Calc.IsNearValue(this.ConnectSize.Value1, otherConnectInfo.ConnectSize.Value2);
            bool horizon1 = Calc.IsNearValue(this.ConnectSize.Value2, otherConnectInfo.ConnectSize.Value1);
            bool vertical2 = Calc.IsNearValue(this.ConnectSize.Value2, otherConnectInfo.ConnectSize.Value2);
            // Sizes match in the same order or swapped. For example 300x200 against 200x300 sets
            // horizon1 and horizon2, so the sizes count as equal.
            if ((vertical1 && vertical2) || (horizon1 && horizon2))
            {
                GC.KeepAlive(this);
                return true;
            }
            return false;

        }
        /// <summary>
        /// 形状、配管形態を含めた一致判定
        /// ※ベクトルを含んだ一致は想定外（基本的に次要素との距離で位置・方向を確定させるので、単管、複管、三指管あたりも想定不要）
        /// </summary>
        public override bool IsDuplicateWithGeometry(
            Point selfToBaseOffset,
            Matrix selfToPlaneMatrix,
            NumberingConnectInfo otherConnectInfo,
            Point otherToBaseOffset,
            Matrix otherToPlaneMatrix,
            Matrix adjustRotateMatrix)
        {
            // 構成・属性情報は一致しているか
            if (!base.IsDuplicateWithGeometry(selfToBaseOffset, selfToPlaneMatrix, otherConnectInfo, otherToBaseOffset, otherToPlaneMatrix, adjustRotateMatrix))
            {
                // The base check also runs the attribute override above virtually, so the
                // swapped-size rule has already passed by this point.
                return false;
            }

            // 左右が逆指定でも接続管理の都合上あり得ないので、値は固定しても問題ない
            bool vertical1 = Calc.IsNearValue(this.ConnectSize.Value1, otherConnectInfo.ConnectSize.Value1);
            bool horizon2 = Calc.IsNearValue(this.ConnectSize.Value1, otherConnectInfo.ConnectSize.Value2);
            bool horizon1 = Calc.IsNearValue(this.ConnectSize.Value2, otherConnectInfo.ConnectSize.Value1);
            bool vertical2 = Calc.IsNearValue(this.ConnectSize.Value2, otherConnectInfo.ConnectSize.Value2);

            // Selects perpendicular normals only when Value1 differs from the other's Value1 but
            // equals its Value2. For example 300x200 against 200x300 gives 1, while 300x300
            // against 300x300 stays 0.
            int isVertical = 0;
            if (!vertical1 && horizon2)
            {
                // ・・・実質2003の使用条件を踏襲しただけで、論理的疑義あり 
                isVertical = 1;
            }
            // 接続方向が異なっているか
            Point selfNormal = this.ConnectNormal;
            // Normals are transformed the same way as the vectors in the base method, with the
            // extra rotation applied only to the other side.
            selfNormal *= selfToPlaneMatrix; // 後平面から基点(ベース)の取得
            Point otherNormal = otherConnectInfo.ConnectNormal;
            otherNormal *= otherToPlaneMatrix; // 後平面から基点(ベース)の取得
            otherNormal *= adjustRotateMatrix; // 前平面から基点(ベース)の取得
            // With swapped dimensions the faces must be perpendicular. For example, two normals
            // along the X and Y axes pass this branch.
            if (isVertical > 0)
            {
                if (!selfNormal.IsVertical(otherNormal))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            else
            {
                // With dimensions in the same order, parallel normals are required.
                if (!selfNormal.IsParallel(otherNormal))
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }
    }
    /// <summary>
    /// 丸ダクト通し番号用接続情報
    /// </summary>
    public class NumberingSpiralDuctChainedConnectInfo : NumberingChainedConnectInfo
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingSpiralDuctChainedConnectInfo(Database commandDatabase, EntityKey ownerEntityKey, short chainedNo)
            : base(commandDatabase, ownerEntityKey, chainedNo)
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingSpiralDuctChainedConnectInfo(Database commandDatabase, EntityKey ownerEntityKey, EntityKey nextEntityKey)
            : base(commandDatabase, ownerEntityKey, nextEntityKey)
        {
        }

        /// <summary>
        /// 構成の一致判定
        /// </summary>
        public override bool IsDuplicateAttributeOnly(NumberingConnectInfo otherConnectInfo)
        {
            // The connect method must match before size is checked.
            if (!base.IsDuplicateAttributeOnly(otherConnectInfo))
            {
                return false;
            }
            // 右側（流量計算上は左側指定になっているかもしれないが正直なところは未チェック・・・・・・とのこと）に指定された呼び径を使用している
            if (!Calc.IsNearValue(this.ConnectSize.Value1, otherConnectInfo.ConnectSize.Value1))
            {
                // As with pipes, only Value1 decides the size match.
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Describes a connection through a wedge. Create builds it with the base entity as owner and
    /// the wedge entity as next. Every value is read once here, so later changes to the entities
    /// are not reflected.
    /// </summary>
    public class NumberingWedgeConnectInfo : NumberingConnectInfo
    {
        /// <summary>
        /// 接続方式
        /// </summary>
        private string connectMethod;
        /// <summary>
        /// 接続点
        /// </summary>
        private Point connectPoint;
        /// <summary>
        /// 方向ベクトル
        /// </summary>
        private Point connectVector;
        /// <summary>
        /// 法線ベクトル
        /// </summary>
        private Point connectNormal;
        /// <summary>
        /// サイズ
        /// </summary>
        private Size connectSize;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NumberingWedgeConnectInfo(Database commandDatabase, EntityKey ownerEntityKey, EntityKey nextEntityKey)
            : base(commandDatabase, ownerEntityKey, nextEntityKey)
        {
            FacilityEntity baseEntity = commandDatabase.FindEntity(ownerEntityKey) as FacilityEntity;
            FacilityEntity nextEntity = commandDatabase.FindEntity(nextEntityKey) as FacilityEntity;
            bool isWedgeConnect = false;
            // The port is resolved again from the two entities. It is then applied to nextEntity
            // below, which matches the wedge branch of GetConnectChaindNo.
            short chainedNo = GetConnectChaindNo(baseEntity, nextEntity, ref isWedgeConnect);
            this.connectMethod = NumberingConnectInfo.GetConnectMethod(baseEntity, nextEntity);
            // Both entities must resolve to FacilityEntity and the item must exist, because its
            // members are read without checks.
            ChainedItem chainedItem = nextEntity.get_ChainedItem(chainedNo);
            this.connectPoint = chainedItem.Point;
            
            // ウェッジは方向の向きを逆にする
            Point vector = -chainedItem.Vector;
            // Stores the wedge item's direction negated. For example, an item vector of (1,0,0) is
            // stored as (-1,0,0), and that is what the vector comparison in
            // IsDuplicateWithGeometry sees.
            this.connectVector = vector;

            // The normal is kept as is, and only the direction is flipped.
            this.connectNormal = chainedItem.Normal;
            // The size is taken through Clone rather than held as the item's own reference.
            this.connectSize = chainedItem.Size.Clone();
            GC.KeepAlive(this);
        }

        // 接続方式
        public override string ConnectMethod { get { return this.connectMethod; } }
        // 接続点
        public override Point ConnectPoint { get { return this.connectPoint; } }
        // 方向ベクトル
        public override Point ConnectVector { get { return this.connectVector; } }
        // 法線ベクトル
        public override Point ConnectNormal { get { return this.connectNormal; } }
        // サイズ
        public override Size ConnectSize { get { return this.connectSize; } }

    }
    /// <summary>
    /// Declares no members.
    /// </summary>
    public class NumberingDebugNotDuplicateDetailInfo
    {
    }

    /// <summary>
    /// Enumerates the internal list, which the constructor creates empty.
    /// </summary>
    public class NumberingDebugNotDuplicateDetailInfos : IEnumerable
    {
        private List<NumberingDebugNotDuplicateDetailInfo> infos;
        public NumberingDebugNotDuplicateDetailInfos()
        {
            infos = new List<NumberingDebugNotDuplicateDetailInfo>();
        }
        /// <summary>
        /// Returns the list's own enumerator, so the usual List rules apply while it is being
        /// enumerated.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            IEnumerator result = infos.GetEnumerator();
            GC.KeepAlive(this);
            return result;
        }
    }
}
