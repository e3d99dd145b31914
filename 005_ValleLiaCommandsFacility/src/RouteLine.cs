/*
 * Accumulates route lines into one line along the Z axis. Merge first turns each incoming line so
 * its Z direction agrees with the flag given to the constructor. The first merged line is stored
 * as is, and each later one widens the stored line so it spans the extreme start and end Z values
 * of everything merged. Reset empties the route, Exists tells whether anything was merged, and
 * ToLine reads the result.
 */
namespace ValleLia.Commands.Facility
{
    using System.Runtime.InteropServices;
    using ValleLia.Math;

    /// <summary>
    /// 経路情報を表すクラス
    /// </summary>
    public class RouteLine
    {
        /// <summary>
        /// Fixed at construction; it decides both the orientation Merge enforces and which way
        /// ExtendsLineByZ widens the ends.
        /// </summary>
        private bool isZVectorReverseBase;
        private Line? line;

        /// <summary>
        /// 経路情報を拡張するかいなかを表すクラスのメンバを初期化します
        /// </summary>
        /// <param name="isZVectorReverse">経路がZ軸の逆方向に向いているか否かを表すbool値</param>
        public RouteLine([MarshalAs(UnmanagedType.U1)] bool isZVectorReverse)
        {
            this.isZVectorReverseBase = isZVectorReverse;
        }

        /// <summary>
        /// 経路が存在しているか否かを参照します
        /// </summary>
        public bool Exists
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.line.HasValue;
            }
        }

        /// <summary>
        /// 経路情報をリセットします
        /// </summary>
        public void Reset()
        {
            this.line = null;
        }

        /// <summary>
        /// 経路情報をマージします
        /// </summary>
        /// <param name="addline">経路情報のマージ対象のライン</param>
        public void Merge(Line addline)
        {
            // forward starts false and keeps that value unless IsParallel sets it, so a line not
            // parallel to Z is treated as not forward.
            bool forward = false;
            var v = addline.Vector;
            var v0 = Point.ZVector;
            v0.IsParallel(v, ref forward);

            // Z軸に対する向きを基準の向きに揃える
            if (this.isZVectorReverseBase != forward)
            {
                addline.Swap();
            }

            if (this.line == null)
            {
                this.line = addline;
            }
            else
            {
                this.ExtendsLineByZ(addline);
            }
        }

        /// <summary>
        /// 経路線を表すLineを返す
        /// </summary>
        /// <returns>経路線を表すLine</returns>
        public Line ToLine()
        {
            if (this.line != null)
            {
                return this.line.Value;
            }

            // When nothing has been merged this returns default(Line), so Exists is the way to
            // tell an empty route from a real one.
            return default(Line);
        }

        private void ExtendsLineByZ(Line line1)
        {
            if (this.line != null)
            {
                var line0 = this.line.Value;

                if (this.isZVectorReverseBase)
                {
                    if (line0.S.Z < line1.S.Z)
                    {
                        line0.S = line1.S;
                    }

                    if (line0.E.Z > line1.E.Z)
                    {
                        line0.E = line1.E;
                    }
                }
                else
                {
                    // Example with the flag false: a stored line with S.Z 0 and E.Z 10, merged
                    // with S.Z -5 and E.Z 8, takes the new S at -5 and keeps E at 10.
                    if (line0.S.Z > line1.S.Z)
                    {
                        line0.S = line1.S;
                    }

                    if (line0.E.Z < line1.E.Z)
                    {
                        line0.E = line1.E;
                    }
                }

                // line0 is a copy of the struct held in the nullable field, so the widened ends
                // take effect only through this write-back.
                this.line = line0;
            }
        }
    }
}
