/*
 * Movement element for a node that stores a shape-type string, an alignment computed from points
 * and direction vectors, and a reverse flag. The Set overloads derive the shape name through
 * Movement helpers, and some of them also receive a point that feeds GetPartsAlignmentInfo. The
 * capability queries then test that string, so until a shape-naming Set runs they see an empty
 * name. Copy and Clone carry the reverse flag, and Read and Write persist it under the key suffix
 * ".Reverse".
 */
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using System;

namespace ValleLia.Entities.FacilityItems
{
    [Serializable]
    public class MvNode : MvJunction
    {
        /// <summary>
        /// Changed only through Set(bool), Copy and Read; outside code sees it read-only through
        /// ReverseFlag.
        /// </summary>
        protected bool reverse;
        public override bool ReverseFlag
        {
            get => this.reverse;
        }

        public override string ShapeType
        {
            get
            {
                // A null field is normalised to empty so that StartsWith and the comparisons in
                // the capability checks never throw. With an unset shape, IsStraight,
                // CanMoveOnRoute and CanMoveOnRouteM return false and CanChangeParts returns true.
                if (string.IsNullOrEmpty(this.shapeType))
                {
                    this.shapeType = "";
                }
                return this.shapeType;
            }
        }
        public override bool IsStraight()
        {
            string text;
            string value = "S";
            // True for any name starting with "S" except exactly "S(H)": "S(S)" gives true and
            // "S(H)" gives false.
            if (this.ShapeType.StartsWith(value))
            {
                text = "S(H)";
                if (this.ShapeType != text)
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        public override bool IsJunction()
        {
            return false;
        }

        public override bool CanChangeParts()
        {
            string text;
            text = "J";
            if (this.ShapeType == text)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        public override bool CanTurn()
        {
            return true;
        }

        public override bool CanMove()
        {
            return true;
        }

        public override bool CanMoveOnRoute()
        {
            string text;
            text = "S(S)";
            // Exact match only: "S(S)" passes, while plain "S" does not.
            if (this.ShapeType != text)
            {
                GC.KeepAlive(this);
                return false;
            }
            return true;
        }

        public override bool CanMoveOnRouteM()
        {
            string text;
            string value;
            value = "S(S)";
            // Accepts exactly "S(S)" or exactly "S"; other names starting with "S" are rejected
            // here, unlike in IsStraight.
            if (this.ShapeType != value)
            {
                text = "S";
                if (this.ShapeType != text)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }

        public override void Copy(Movement movement)
        {
            // Base state is copied first. The reverse flag is taken only when the source is an
            // MvNode or a subclass; otherwise this instance keeps its own flag.
            base.Copy(movement);
            MvNode mvNode;
            mvNode = movement as MvNode;
            if (mvNode != null)
            {
                this.reverse = mvNode.reverse;
            }
        }

        public override void Read(DictionaryReader reader, string key)
        {
            base.Read(reader, key);
            // The key must match the one Write uses so that a write-then-read round trip restores
            // the flag.
            reader.ReadBoolean(key + ".Reverse", ref this.reverse);
            GC.KeepAlive(this);
        }

        public override void Write(DictionaryWriter writer, string key)
        {
            bool isReverse;
            base.Write(writer, key);
            isReverse = this.reverse;
            writer.WriteBoolean(key + ".Reverse", isReverse);
            GC.KeepAlive(this);
        }

        public override Movement Clone()
        {
            MvNode mvNode;
            // Builds the concrete type and then copies into it, so each subclass overrides Clone
            // to keep its own type.
            mvNode = new MvNode();
            mvNode.Copy(this);
            return mvNode;
        }

        public override bool Set(bool rev)
        {
            // Only the flag changes; the shape name and alignment stay as they were.
            this.reverse = rev;
            return true;
        }

        public override bool Set(Point originPoint, Point originvector, Point main1Point, Point main1vector, Point branchPoint1, Point branchvector1, Point branchPoint2, Point branchvector2)
        {
            PartsAlignmentInfo partsAlignmentInfo;
            Point point;
            point = default(Point);
            // The helper reports a point through ref, and that point becomes the third argument of
            // the alignment calculation.
            this.shapeType = Movement.GetPartsShapeName4(originPoint, originvector, main1Point, main1vector, branchPoint1, branchvector1, branchPoint2, branchvector2, ref point);
            partsAlignmentInfo = Movement.GetPartsAlignmentInfo(originPoint, originvector, point);
            this.partsAlignmentInfo = partsAlignmentInfo;
            GC.KeepAlive(this);
            return true;
        }

        public override bool Set(Point originPoint, Point originvector, Point main1Point, Point main1vector, Point branchPoint, Point branchvector)
        {
            PartsAlignmentInfo partsAlignmentInfo;
            Point point;
            point = default(Point);
            this.shapeType = Movement.GetPartsShapeName3(originPoint, originvector, main1Point, main1vector, branchPoint, branchvector, ref point);
            partsAlignmentInfo = Movement.GetPartsAlignmentInfo(originPoint, originvector, point);
            this.partsAlignmentInfo = partsAlignmentInfo;
            GC.KeepAlive(this);
            return true;
        }

        public override bool Set(Point p0, Point v0, Point p1, Point v1, Point vector, bool isWedge)
        {
            string text;
            string value;
            Matrix matrix;
            double bendAngle;
            Point v2;
            Point v3;
            Point v;
            Point v4;
            Point point;
            Point point2;
            double turnAngle;
            Point point3;
            point = vector;
            // point starts as the given vector and may be changed by the name helper before it is
            // used below.
            this.shapeType = Movement.GetPartsShapeName2(p0, v0, p1, v1, ref point);
            value = "L-";
            if (this.shapeType.StartsWith(value))
            {
                v4 = Point.ZVector;
                if (point.IsParallel(v4) && !isWedge)
                {
                    text = this.shapeType.Replace("(U)", "");
                    text = text.Replace("(D)", "");
                    // Parses the bend angle from the name: "(U)" and "(D)" are removed and the
                    // first two characters dropped, so "L-30(U)" becomes "30" and bendAngle is 30.
                    text = text.Substring(2, text.Length - 2);
                    bendAngle = StringConvert.ToDouble(text);
                    // The rotation axis is the unit normal of v0 and point. -v0 is rotated by
                    // -bendAngle about it to give v, and the angle from point to v is then tried
                    // in both senses.
                    point2 = Point.Cross(v0, point);
                    point3 = point2.UnitVector();
                    matrix = Matrix.RotationV(point3, -bendAngle);
                    v = -v0 * matrix;
                    turnAngle = Point.Angle(point, v);
                    matrix = Matrix.RotationV(point3, turnAngle);
                    v3 = v * matrix;
                    // Rotating by +turnAngle did not reach the vector's direction, so the opposite
                    // sense is tried.
                    if (!point.IsSameDirection(v3))
                    {
                        matrix = Matrix.RotationV(point3, -turnAngle);
                    }
                    v2 = v * matrix;
                    // v0 is rotated only if one of the two rotations brings v into point's
                    // direction; otherwise the alignment is computed from the unchanged v0.
                    if (point.IsSameDirection(v2))
                    {
                        v0 *= matrix;
                    }
                }
            }
            partsAlignmentInfo = Movement.GetPartsAlignmentInfo(p0, v0, point);
            GC.KeepAlive(this);
            return true;
        }

        public override bool Set(Point p0, Point v0, Point p1, Point v1, Point vector)
        {
            // Same as the wedge overload with isWedge false, so the bend correction can apply.
            return this.Set(p0, v0, p1, v1, vector, false);
        }

        public override bool Set(Point p0, Point v0, Point vector)
        {
            PartsAlignmentInfo partsAlignmentInfo;
            // The shape name is fixed as "C", and no name helper is called.
            this.shapeType = "C";
            partsAlignmentInfo = Movement.GetPartsAlignmentInfo(p0, v0, vector);
            this.partsAlignmentInfo = partsAlignmentInfo;
            GC.KeepAlive(this);
            return true;
        }

        public override string ToString()
        {
            string text;
            Point orignPoint;
            orignPoint = base.OrignPoint;
            text = ")";
            // Produces "MvNode (" followed by the origin point's text and ")".
            string result = "MvNode (" + orignPoint + text;
            GC.KeepAlive(this);
            return result;
        }
    }
}
