/*
 * Keeps an ordered list of named viewpoints, each a direction and elevation in degrees, built once
 * in the constructor. Lookups go both ways: from a name to its angles, with the elevation negated
 * for a look-up view, and from angles to a name, matching within 0.01 degree with direction
 * compared modulo 360 and elevation accepted with either sign. The list order also sets how
 * stepping to the next or previous view moves.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools
{
    /// <summary>
    /// 名前の付いた視点（方向と仰角）の一覧。ビューポートバーとシェーディングの方向の選択が使う。
    /// 見上げ (lookup) の時は仰角の符号を逆にして使う。
    /// </summary>
    public class ViewSettings
    {
        private class ViewInfo
        {
            public string Name;
            public double Direction;
            public double Elevation;
        }

        private readonly List<ViewInfo> views = new List<ViewInfo>();

        /// <summary>
        /// Order matters: GetNeighborViewName steps through this sequence and GetLastViewName
        /// returns its final entry.
        /// </summary>
        public ViewSettings()
        {
            Add("平面", 0.0, 90.0);
            Add("正面", 0.0, 0.0);
            Add("右側面", 90.0, 0.0);
            Add("背面", 180.0, 0.0);
            Add("左側面", 270.0, 0.0);
            Add("南東等角", 45.0, 35.264);
            Add("南西等角", 315.0, 35.264);
            Add("北東等角", 135.0, 35.264);
            Add("北西等角", 225.0, 35.264);
        }

        private void Add(string name, double direction, double elevation)
        {
            views.Add(new ViewInfo { Name = name, Direction = direction, Elevation = elevation });
        }

        /// <summary>方向と仰角が一致する視点の名前。見上げの視点も探す。無い時は ""</summary>
        public string GetViewName(double direction, double elevation)
        {
            foreach (ViewInfo view in views)
            {
                // The first match wins; e.g. direction 360 and elevation -90 matches 平面, since 360
                // counts as 0 and -90 is within 0.01 of the negated 90.
                if (IsSameDirection(view.Direction, direction) &&
                    (System.Math.Abs(view.Elevation - elevation) < 0.01 || System.Math.Abs(view.Elevation + elevation) < 0.01))
                {
                    return view.Name;
                }
            }
            return "";
        }

        /// <summary>名前の視点の方向と仰角。lookup の時は仰角を逆にする。無い名前は false</summary>
        public bool TryGetViewInfo(string name, bool lookup, ref double direction, ref double elevation)
        {
            // On a miss, direction and elevation keep the values the caller passed in.
            int index = IndexOf(name);
            if (index < 0)
            {
                return false;
            }
            direction = views[index].Direction;
            elevation = lookup ? -views[index].Elevation : views[index].Elevation;
            return true;
        }

        public string GetLastViewName(bool lookup)
        {
            // lookup does not change the result; with this constructor the last entry is always
            // 北西等角.
            return views.Count > 0 ? views[views.Count - 1].Name : "";
        }

        /// <summary>
        /// 次(isNext)または前の視点の名前。一覧の端では同じ名前を返し、次へ進む時の端では
        /// matchIsThisCurrentView を true にする。知らない名前からは最初の視点へ進む。
        /// </summary>
        public string GetNeighborViewName(string name, bool isNext, bool lookup, ref bool matchIsThisCurrentView)
        {
            int index = IndexOf(name);
            matchIsThisCurrentView = false;
            if (views.Count == 0)
            {
                return name;
            }
            if (index < 0)
            {
                return isNext ? views[0].Name : views[views.Count - 1].Name;
            }
            // E.g. stepping back from 平面 gives -1, so 平面 returns with the flag false; stepping
            // forward from 北西等角 returns the same name with the flag true.
            int next = isNext ? index + 1 : index - 1;
            if (next < 0 || next >= views.Count)
            {
                matchIsThisCurrentView = isNext;
                return name;
            }
            return views[next].Name;
        }

        private int IndexOf(string name)
        {
            // Exact, case-sensitive match on the first entry; -1 when not found, null included.
            return views.FindIndex(view => view.Name == name);
        }

        private static bool IsSameDirection(double direction1, double direction2)
        {
            // Abs then modulo 360 folds whole turns; e.g. 359.995 against 0 leaves 359.995, and
            // 360 minus that is 0.005, so they count as the same.
            double difference = System.Math.Abs(direction1 - direction2) % 360.0;
            return difference < 0.01 || 360.0 - difference < 0.01;
        }
    }
}
