/*
 * Stores one hidden stretch of a base line as two distances from a reference point along the line
 * direction, and reads and writes them under a key prefix. It turns them into segments in two
 * ways: GetLine gives the stretch around a given point, used to split the drawn line, and
 * GetOverlapLine gives the part of a given segment that the stretch covers.
 */
using System;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Primitives;

public partial class ArchiBaseLine
{
    /// <summary>一部非表示に成っている領域</summary>
    [Serializable]
    public class HideArea
    {
        /// <summary>
        /// PointS is subtracted along the direction and PointE is added, so both are normally
        /// positive distances on opposite sides.
        /// </summary>
        private double PointS;

        private double PointE;

        public HideArea(double s, double e)
        {
            PointS = s;
            PointE = e;
        }

        /// <summary>
        /// Used by Read, which fills both distances afterwards.
        /// </summary>
        public HideArea()
        {
        }

        public void Read(DictionaryReader reader, string key)
        {
            reader.ReadDouble(key + "PointS", ref PointS);
            reader.ReadDouble(key + "PointE", ref PointE);
        }

        public void Write(DictionaryWriter writer, string key)
        {
            double pointS = PointS;
            writer.WriteDouble(key + "PointS", pointS);
            double pointE = PointE;
            writer.WriteDouble(key + "PointE", pointE);
        }

        /// <summary>線分を得る</summary>
        public ValleLia.Math.Line GetLine(Math.Point basePoint, Math.Point vector)
        {
            // With basePoint (0,0), vector (1,0), PointS 1 and PointE 2, the result runs from
            // (-1,0) to (2,0).
            ValleLia.Math.Line result = default(ValleLia.Math.Line);
            Math.Point value = vector * PointS;
            Math.Point value2 = basePoint - value;
            result.S = value2;
            Math.Point value3 = vector * PointE;
            Math.Point value4 = basePoint + value3;
            result.E = value4;
            return result;
        }

        /// <summary>線分同志で重なっている部分を返す</summary>
        public ValleLia.Math.Line GetOverlapLine(ValleLia.Math.Line targetLine)
        {
            // The stretch is laid out around the target's middle and direction, not around
            // BasePoint. It returns Line.Empty when the two do not cross, the stretch itself when
            // it lies fully inside, a clipped part when one end is inside, and the whole target
            // when the stretch covers it.
            Math.Point vector = targetLine.Vector;
            Math.Point middle = targetLine.Middle;
            ValleLia.Math.Line line = GetLine(middle, vector);
            if (!line.IsCrossOverLine(targetLine))
            {
                ValleLia.Math.Line empty = ValleLia.Math.Line.Empty;
                GC.KeepAlive(this);
                return empty;
            }
            bool isOnLineS = targetLine.IsOnLine(line.S);
            bool isOnLineE = targetLine.IsOnLine(line.E);
            if (isOnLineS)
            {
                if (isOnLineE)
                {
                    return line;
                }
                ValleLia.Math.Line result2 = new ValleLia.Math.Line(line.S, targetLine.E);
                GC.KeepAlive(this);
                return result2;
            }
            if (isOnLineE)
            {
                ValleLia.Math.Line result3 = new ValleLia.Math.Line(targetLine.S, line.E);
                GC.KeepAlive(this);
                return result3;
            }
            return targetLine;
        }
    }
}
