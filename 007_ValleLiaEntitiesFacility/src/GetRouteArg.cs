/*
 * Holds the options passed to route lookups and the port numbers of one connection. GetRouteArg is
 * a plain set of public flags and internal values. Its route kind and size kind are each stored in
 * a single enum field, so the paired Set methods overwrite one another and the IsCheck methods
 * only compare against that field. ConnectingPortNo keeps one parent port number and an ordered
 * list of branch port numbers. It supports lookup, removal and swapping, plus a flat key-value
 * Read/Write whose keys are all built from one prefix the caller supplies.
 */
using System;
using System.Collections.Generic;

using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    public class GetRouteArg
    {
        #region メンバ変数
        /// <summary>
        /// 上側ポイント
        /// </summary>
        public bool UpperFlag;
        /// <summary>
        /// 下側ポイント
        /// </summary>
        public bool LowerFlag;
        /// <summary>
        /// ポートNo
        /// </summary>
        public short PortNo;

        /// <summary>
        /// Only one route kind is held at a time: SetRouteStraight, SetRouteMain and SetRouteNone
        /// each replace the value, and a new instance starts at None, the enum's default.
        /// </summary>
        public RouteType RouteTypeFlag;

        public enum RouteType
        {
            None,
            Straight,
            Main,
        }

        /// <summary>
        /// パーパス
        /// </summary>
        public bool PurposeFlag;
        /// <summary>
        /// 物件データ
        /// </summary>
        public SizeType SizeTypeFlag;

        /// <summary>
        /// As with RouteType, a new instance starts at None, and each SetSize method replaces the
        /// previous kind rather than combining with it.
        /// </summary>
        public enum SizeType
        {
            None,
            Equal,
            EqualUpper,
            EqualLower,
        }

        /// <summary>
        /// 物件データ高さ
        /// </summary>
        public bool HeightFlag;
        /// <summary>
        /// 物件データ高さ
        /// </summary>
        public bool SameHeightFlag;
        /// <summary>
        /// 物件データ傾き
        /// </summary>
        public bool TiltFlag;
        /// <summary>
        /// ジャンクション（水まわり用）
        /// </summary>
        public bool JunctionFlag;
        /// <summary>
        /// 直方体が作成できるかチェック
        /// </summary>
        public bool BoxFlag;
        /// <summary>
        /// シュミレーション用の箱を分割するかどうか。
        /// </summary>
        public bool DivideSimulationBoxFlag;
        /// <summary>
        /// ジャンクション挿入
        /// </summary>
        public bool AddJunction;
        /// <summary>
        /// 下側ジャンクション挿入
        /// </summary>
        public bool AddLowerJunction;
        /// <summary>
        /// 干渉部材用
        /// </summary>
        public bool AddInpreMachine;

        public bool NonCellPartsJudgmentJunction;
        public bool NonPolyHeaderPartsJudgmentJunction;
        /// <summary>
        /// 横越しの辺OnCellLocationがtrueの時使用で横越しをする
        /// </summary>
        public bool AcrossJunction;
        /// <summary>
        /// 横越し：可動ジャンクションバージョン
        /// </summary>
        public bool AcrossMovableJunction;
        public bool SeparatePointFlag;
        /// <summary>
        /// 垂直経路の法線
        /// </summary>
        public Point VerticalRouteNormal;
        #endregion
        #region プロパティ

        // 角度
        internal double Tilt;

        // サイズ
        internal Size Size;

        // 決定済みのサイズが必要な場合でも、新規経路生成など用途で非確定を設定できるフラグ
        internal bool UnfixedSize;

        // パーパスID
        internal System.UInt32 PurposeID;

        //離隔テーブルから取得したベクトル
        internal Point Vector;

        internal double CenterHeight, LowerHeight, UpperHeight;

        /// <summary>
        /// 物件に基づく最大傾斜値
        /// </summary>
        internal Double MaxTilt;

        /// <summary>
        /// 前に接続した基軸の部材から１つ遡ったポートにパーパス情報
        /// </summary>
        internal System.UInt32 LastPurposeID;

        /// <summary>
        /// 前Purpose使用フラグがONになったら先にTRUE
        /// </summary>
        internal Boolean LastPurposeIsReverse;
        
        #endregion
        #region メソッド
        /// <summary>
        /// Each check compares only against RouteTypeFlag, so IsCheckStraight and IsCheckMain are
        /// never both true.
        /// </summary>
        public bool IsCheckStraight() { return RouteTypeFlag == RouteType.Straight; }
        public bool IsCheckMain() { return RouteTypeFlag == RouteType.Main; }
        public void SetRouteStraight() { RouteTypeFlag = RouteType.Straight; }
        public void SetRouteMain() { RouteTypeFlag = RouteType.Main; }
        public void SetRouteNone() { RouteTypeFlag = RouteType.None; }

        public bool IsCheckSizeEqual() { return SizeTypeFlag == SizeType.Equal; }
        public bool IsCheckSizeEqualUpper() { return SizeTypeFlag == SizeType.EqualUpper; }
        public bool IsCheckSizeEqualLower() { return SizeTypeFlag == SizeType.EqualLower; }
        public void SetSizeEqual() { SizeTypeFlag = SizeType.Equal; }
        public void SetSizeEqualUpper() { SizeTypeFlag = SizeType.EqualUpper; }
        public void SetSizeEqualLower() { SizeTypeFlag = SizeType.EqualLower; }
        public void SetSizeNone() { SizeTypeFlag = SizeType.None; }
        #endregion
    }

    /// <summary>
    /// Port numbers of one connection: a single Parent plus Branches in insertion order. The value
    /// 0 is what Remove leaves in Parent and what the indexer returns for an out-of-range index.
    /// </summary>
    [Serializable]
    public class ConnectingPortNo
    {
        public Int16 Parent;
        /// <summary>
        /// Readonly fixes only the list reference; Remove, the indexer setter, Copy and Read all
        /// change its contents.
        /// </summary>
        public readonly List<Int16> Branches = new List<Int16>();

        /// <summary>
        /// Copies Parent and each branch value into this instance's own list, so later edits to
        /// either list do not affect the other.
        /// </summary>
        public ConnectingPortNo(ConnectingPortNo port)
        {
            Parent = port.Parent;
            for (Int32 i = 0; i < port.Branches.Count; ++i)
                Branches.Add(port.Branches[i]);
        }

        public ConnectingPortNo() { }

        [System.Runtime.CompilerServices.IndexerName("Branch")]
        public Int16 this[Int32 index]
        {
            get
            {
                // Out-of-range reads, including negative indexes, give 0 instead of throwing.
                Int16 branch = (index >= 0 && index < Branches.Count) ? Branches[index] : (Int16)0;

                GC.KeepAlive(this);

                return branch;
            }
            // Out-of-range writes are ignored, so the setter never grows the list.
            set { if (index >= 0 && index < Branches.Count) Branches[index] = value; }
        }

        public ConnectingPortNo Clone() { return new ConnectingPortNo(this); }

        public void Copy(ConnectingPortNo port)
        {
            Parent = port.Parent;
            for (Int32 i = 0; i < port.Branches.Count; ++i)
                Branches.Add(port.Branches[i]);
        }

        /// <summary>
        /// Parent is checked first. On a match, Parent becomes 0 and the branches are left
        /// untouched; otherwise only the first matching branch is removed. For example, Parent 3
        /// with Branches [5, 3] and Remove(3) gives Parent 0 and Branches [5, 3].
        /// </summary>
        public void Remove(Int16 portNo)
        {
            if (Parent == portNo)
            {
                Parent = 0;
                return;
            }

            for (Int32 i = 0; i < Branches.Count; ++i)
            {
                if (this[i] == portNo)
                {
                    Branches.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// True when portNo equals Parent or any branch; passing 0 also matches a Parent that
        /// Remove has cleared.
        /// </summary>
        public Boolean Contains(Int16 portNo)
        {
            if (Parent == portNo) return true;

            for (Int32 i = 0; i < Branches.Count; ++i)
            {
                if (this[i] == portNo)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the index of the first matching branch, or -1; Parent is not searched.
        /// </summary>
        public Int32 FindBranchIndex(Int16 portNo)
        {
            for (Int32 i = 0; i < Branches.Count; ++i)
            {
                if (this[i] == portNo) return i;
            }
            return -1;
        }

        /// <summary>
        /// Exchanges the two numbers in Parent and in the first branch holding each. Both indexes
        /// are found before either write, so the first write cannot affect the second lookup. For
        /// Branches [2, 7], Swap(2, 7) finds brIndex 1 and revIndex 0 and ends with [7, 2]. A
        /// number present only once is simply replaced by the other.
        /// </summary>
        public void Swap(Int16 revNo, Int16 portNo)
        {
            if (Parent == revNo) Parent = portNo;
            else if (Parent == portNo) Parent = revNo;

            Int16 brIndex = (Int16)FindBranchIndex(portNo);
            Int16 revIndex = (Int16)FindBranchIndex(revNo);

            if (brIndex >= 0) this[brIndex] = revNo;
            if (revIndex >= 0) this[revIndex] = portNo;
        }

        /// <summary>
        /// Parent counts only when positive and the result starts at 0, so with no positive numbers
        /// the answer is 0. Parent -1 with Branches [4, 9] gives 9.
        /// </summary>
        public Int16 GetMaxPortNo()
        {
            Int16 maxPortNo = 0;
            if (Parent > 0) maxPortNo = Parent;

            for (Int32 i = 0; i < Branches.Count; ++i)
                if (this[i] > maxPortNo) maxPortNo = this[i];

            return maxPortNo;
        }

        /// <summary>
        /// Reads the layout Write produces; with key "Port" the entries are Port.Parent,
        /// Port.BranchCount and Port.Branch.0 onward. Branches are appended to the existing list,
        /// and none are read unless the count entry is found. A missing branch entry is skipped, so
        /// the list may end up shorter than the stored count.
        /// </summary>
        public void Read(DictionaryReader reader, String key)
        {
            reader.ReadInt16(key + ".Parent", ref Parent);

            Int32 count = 0;
            if (reader.ReadInt32(key + ".BranchCount", ref count))
            {
                Int16 p = 0;
                for (Int32 i = 0; i < count; ++i)
                {
                    if (reader.ReadInt16(key + ".Branch." + i, ref p))
                        Branches.Add(p);
                }
            }
        }

        /// <summary>
        /// The count is written before the branches so Read knows how many Branch entries to look
        /// for.
        /// </summary>
        public void Write(DictionaryWriter writer, String key)
        {
            writer.WriteInt16(key + ".Parent", Parent);
            writer.WriteInt32(key + ".BranchCount", Branches.Count);
            for (Int32 i = 0; i < Branches.Count; ++i)
                writer.WriteInt16(key + ".Branch." + i, Branches[i]);
        }
    }
}
