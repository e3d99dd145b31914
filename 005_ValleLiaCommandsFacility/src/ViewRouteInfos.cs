/*
 * Keeps an ordered list of route entities, optionally with the visible part of each, and turns it
 * into a list of IDs. Add accepts only entities whose IsRoute is true, and entries added with a
 * line also enter visibleLineDict keyed by EntityKey. GetIDs walks the list in order and keeps
 * every visible entry. A hidden neighbour of a visible entry is added only when IsConnectLine
 * finds that the two lines share an endpoint.
 */
namespace ValleLia.Commands.Facility
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using ValleLia.Databases;
    using ValleLia.Entities.Facility;
    using ValleLia.Math;
    using ValleLia.Tools;

    /// <summary>
    /// ピンボタン制御用の表示中の配管経路情報を表すクラス
    /// </summary>
    public class ViewRouteInfos
    {
        /// <summary>
        /// Order matters: GetIDs compares each entry with the one before it, so Reverse changes
        /// which neighbours are tested.
        /// </summary>
        private List<FacilityEntity> routes;
        /// <summary>
        /// Holds only entries added with a line; an entry's presence here is what GetIDs treats as
        /// visible.
        /// </summary>
        private EntityKeyDictionary<Line> visibleLineDict;

        /// <summary>
        /// ピンボタン制御用の表示中の配管経路情報を表すクラスのインスタンスを初期化します
        /// </summary>
        public ViewRouteInfos()
        {
            this.routes = new List<FacilityEntity>();
            this.visibleLineDict = new EntityKeyDictionary<Line>();
        }

        /// <summary>
        /// 格納数を参照します
        /// </summary>
        public int Count
        {
            get
            {
                return this.routes.Count;
            }
        }

        /// <summary>
        /// 配管経路情報のエントリーを追加します
        /// </summary>
        /// <param name="fent">追加するルートエンティティ</param>
        /// <param name="visibleLine">追加する選択パスのライン</param>
        public void Add(FacilityEntity fent, Line visibleLine)
        {
            if (fent.IsRoute())
            {
                this.routes.Add(fent);
                var key = fent.EntityKey;
                this.visibleLineDict.Add(key, visibleLine);
            }
        }

        /// <summary>
        /// 配管経路情報のエントリーを追加します
        /// </summary>
        /// <param name="fent">追加するルートエンティティ</param>
        public void Add(FacilityEntity fent)
        {
            // Without a line the entry counts as hidden in GetIDs.
            if (fent.IsRoute())
            {
                this.routes.Add(fent);
            }
        }

        /// <summary>
        /// すべてのエントリーをクリアします
        /// </summary>
        public void Clear()
        {
            this.routes.Clear();
            this.visibleLineDict.Clear();
        }

        /// <summary>
        /// 配管経路情報を逆転させます
        /// </summary>
        public void Reverse()
        {
            // Only the order is reversed; the visible lines are keyed by entity and need no
            // change.
            this.routes.Reverse();
        }

        /// <summary>
        /// 配管経路情報からIDのリストを取得します
        /// </summary>
        /// <returns>配管経路情報から取得したIDのリスト</returns>
        public List<uint> GetIDs()
        {
            FacilityEntity prevFent;
            var ids = new List<uint>();

            for (var i = 0; i < this.routes.Count; i++)
            {
                var fent = this.routes[i];
                if (i > 0)
                {
                    prevFent = this.routes[i - 1];
                }
                else
                {
                    prevFent = null;
                }

                var fentKey = fent.EntityKey;
                if (this.visibleLineDict.ContainsKey(fentKey))
                {
                    var key = fent.EntityKey;
                    var visibleLine = this.visibleLineDict[key];

                    if (prevFent != null)
                    {
                        // prevFentが見えているか否かチェックする
                        var prevFentKey = prevFent.EntityKey;
                        // A hidden predecessor is added just before the visible entry when its
                        // full movement line touches the visible line.
                        if (!this.visibleLineDict.ContainsKey(prevFentKey))
                        {
                            // 前の経路の線を取得する
                            var prevLine = prevFent.ContainerNode.Movement.GetLine();
                            if (IsConnectLine(visibleLine, prevLine))
                            {
                                ids.Add(prevFent.ID);
                            }
                        }
                    }

                    ids.Add(fent.ID);
                }
                else
                {
                    // A hidden entry is kept only when the entry just before it is visible and
                    // connected; a hidden entry that follows another hidden one is dropped.
                    // Example: for [A visible, B hidden, C hidden] the result is A, then B if B's
                    // line touches A's visible line, and never C. A hidden entry between two
                    // visible ones is checked against each side and added once for every side it
                    // touches.
                    if (prevFent != null)
                    {
                        var prevKey = prevFent.EntityKey;
                        if (this.visibleLineDict.ContainsKey(prevKey))
                        {
                            var key = prevFent.EntityKey;
                            var visibleLine = this.visibleLineDict[key];
                            var line = fent.ContainerNode.Movement.GetLine();
                            if (IsConnectLine(visibleLine, line))
                            {
                                ids.Add(fent.ID);
                            }
                        }
                    }
                }
            }

            return ids;
        }

        /// <summary>
        /// Treats two lines as connected when they share an endpoint. The endpoints are pooled in a
        /// PointArray, and if RemoveSamePoint leaves fewer points than were added, two of them
        /// coincided. A line of near-zero length contributes only its S point, and when both are
        /// near zero their S points are compared with IsNear.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool IsConnectLine(Line lineX, Line lineY)
        {
            var lineXLength = lineX.Length();
            var lineYLength = lineY.Length();
            var pa = new PointArray();
            if (!Calc.IsNearZero(lineXLength) && !Calc.IsNearZero(lineYLength))
            {
                var p = new Point[4];
                p[0] = lineX.S;
                p[1] = lineX.E;
                p[2] = lineY.S;
                p[3] = lineY.E;
                pa.Add(p);
                pa.RemoveSamePoint();
                if (pa.Count < 4)
                {
                    return true;
                }
            }
            else if (!Calc.IsNearZero(lineXLength))
            {
                var p = new Point[3];
                p[0] = lineX.S;
                p[1] = lineX.E;
                p[2] = lineY.S;
                pa.Add(p);
                pa.RemoveSamePoint();
                if (pa.Count < 3)
                {
                    return true;
                }
            }
            else if (!Calc.IsNearZero(lineYLength))
            {
                var p = new Point[3];
                p[0] = lineX.S;
                p[1] = lineY.S;
                p[2] = lineY.E;
                pa.Add(p);
                pa.RemoveSamePoint();
                if (pa.Count < 3)
                {
                    return true;
                }
            }
            else
            {
                if (lineX.S.IsNear(lineY.S))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
