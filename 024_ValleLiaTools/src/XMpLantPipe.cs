/*
 * Models a straight pipe run from a start point, which is the item's location, to an end point.
 * Until an end point is set, the end is derived from the location, the axis and a parsed length.
 * Load, SetLine and Connect set the end explicitly, and from then on Length and Vector are
 * computed from the two points. CanConnect and Connect merge a collinear neighbour of the same
 * size into this pipe. CorrectSize maps the parsed nominal diameter to a table size and an
 * insulation thickness, and CorrectVector straightens and re-slopes the run around its centre.
 * Connection slot 0 belongs to the start and slot 1 to the end.
 */
using System;
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class XMpLantPipe : XMpLantItem
    {
        /// <summary>
        /// When false, EndPoint, Vector and Length are derived from Location, Axis and length. When
        /// true, the stored endPoint is the end and the other values follow from the two points.
        /// </summary>
        private bool setEndPoint;
        private Point endPoint;
        /// <summary>
        /// Length parsed from XML in millimetres. The Length property reads it only while no end
        /// point has been set.
        /// </summary>
        private double length;
        protected double size;
        public double NominalDiameter;
        public bool Complement;
        public override XMpLantItemTypes XMpLantItemType
        {
            get
            {
                return XMpLantItemTypes.Pipe;
            }
        }
        public override bool IsRoute
        {
            get
            {
                return true;
            }
        }
        public Point StartPoint
        {
            get
            {
                return Position.Location;
            }
            set
            {
                Position.Location = value;
            }
        }
        /// <summary>
        /// Example while unset: location (0,0,0), axis (1,0,0) and length 500 give (500,0,0).
        /// </summary>
        public Point EndPoint
        {
            get
            {
                if (setEndPoint)
                {
                    return endPoint;
                }
                var b = Position.Axis * Length;
                var result = Position.Location + b;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                setEndPoint = true;
                endPoint = value;
            }
        }
        public Point CenterPoint
        {
            get
            {
                var endPoint = EndPoint;
                var result = (Position.Location + endPoint) * 0.5;
                GC.KeepAlive(this);
                return result;
            }
        }
        /// <summary>
        /// Unit direction from start to end. With no stored end point it returns Axis as stored,
        /// without normalising it again.
        /// </summary>
        public Point Vector
        {
            get
            {
                if (setEndPoint)
                {
                    var location = Position.Location;
                    var a = EndPoint - location;
                    var result = a.UnitVector();
                    GC.KeepAlive(this);
                    return result;
                }
                GC.KeepAlive(this);
                return Position.Axis;
            }
        }
        public override double Size
        {
            get
            {
                return size;
            }
            set
            {
                size = value;
            }
        }
        public double Length
        {
            get
            {
                if (setEndPoint)
                {
                    var endPoint = EndPoint;
                    var location = Position.Location;
                    var distance = location.Distance(endPoint);
                    GC.KeepAlive(this);
                    return distance;
                }
                GC.KeepAlive(this);
                return length;
            }
        }
        /// <summary>
        /// Runs the base Load first, then reads Length and NominalDiameter through GetLength, so
        /// both end up in millimetres, and reads the Complement flag from the generic attributes.
        /// The end point derived from location, axis and length is then stored, so later moves and
        /// corrections act on two fixed points.
        /// </summary>
        public override bool Load(XmlElement xmlElement)
        {
            if (!base.Load(xmlElement))
            {
                return false;
            }
            foreach (var obj in xmlElement.ChildNodes)
            {
                var childElement = obj as XmlElement;
                if (childElement != null)
                {
                    var name = "Length";
                    string name2;
                    if (childElement.Name == name)
                    {
                        name2 = "Value";
                        name = "Units";
                        length = GetLength(childElement.GetAttribute(name), childElement.GetAttribute(name2));
                    }
                    else
                    {
                        name = "NominalDiameter";
                        if (childElement.Name == name)
                        {
                            name2 = "Value";
                            name = "Units";
                            NominalDiameter = GetLength(childElement.GetAttribute(name), childElement.GetAttribute(name2));
                        }
                        else
                        {
                            name = "GenericAttributes";
                            if (childElement.Name == name)
                            {
                                foreach (object attributeNode in childElement.ChildNodes)
                                {
                                    var xmlElement2 = attributeNode as XmlElement;
                                    if (xmlElement2 != null && xmlElement2.GetAttribute("Name") == "Complement")
                                    {
                                        Complement = StringConvert.ToBoolean(xmlElement2.GetAttribute("Value"));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            var endPoint = EndPoint;
            setEndPoint = true;
            this.endPoint = endPoint;
            return true;
        }
        /// <summary>
        /// Requires the two sizes to be near equal, the other pipe to sit in this pipe's slot 0 or
        /// 1, and the two directions to be parallel within epsAngle. Slots 0 and 1 are read
        /// directly, so this pipe needs at least two connection entries.
        /// </summary>
        public bool CanConnect(XMpLantPipe pipe, double epsAngle)
        {
            if (!Calc.IsNearValue(Size, pipe.Size))
            {
                GC.KeepAlive(this);
                return false;
            }
            if (Connections[0] == pipe.ID || Connections[1] == pipe.ID)
            {
                var b = pipe.Vector;
                if (!Point.IsParallel(Vector, b, epsAngle))
                {
                    GC.KeepAlive(this);
                    return false;
                }
                return true;
            }
            GC.KeepAlive(this);
            return false;
        }
        /// <summary>
        /// Absorbs a touching pipe into this run. When pipe is in slot 0 it replaces the start: the
        /// end of pipe that does not point back here becomes the new start, the axis is re-aimed
        /// from there to the current end, and slot 0 takes pipe's far neighbour. Slot 1 works the
        /// same way for the end point. If pipe's own slots do not name this pipe, the geometry is
        /// left as it is.
        /// </summary>
        public void Connect(XMpLantPipe pipe)
        {
            var connections = Connections[0];
            var pipeID = pipe.ID;
            if (connections == pipeID)
            {
                var ownID = ID;
                connections = pipe.Connections[0];
                if (connections == ownID)
                {
                    // Pipe's start touches this pipe, so pipe's end point is the far point.
                    var pipeEndPoint = pipe.EndPoint;
                    var a = EndPoint - pipeEndPoint;
                    var result = a.UnitVector();
                    Position.Axis = result;
                    var endPoint2 = pipe.EndPoint;
                    Position.Location = endPoint2;
                    Connections[0] = pipe.Connections[1];
                }
                else
                {
                    var ownID2 = ID;
                    connections = pipe.Connections[1];
                    if (connections == ownID2)
                    {
                        // Pipe's end touches this pipe, so pipe's start is the far point.
                        var location = pipe.Position.Location;
                        var b = EndPoint - location;
                        var result2 = b.UnitVector();
                        Position.Axis = result2;
                        var location2 = pipe.Position.Location;
                        Position.Location = location2;
                        Connections[0] = pipe.Connections[0];
                    }
                }
            }
            else
            {
                var connections2 = Connections[1];
                var otherID = pipe.ID;
                if (connections2 == otherID)
                {
                    var ownID = ID;
                    connections2 = pipe.Connections[0];
                    if (connections2 == ownID)
                    {
                        // Pipe's start meets this pipe's end, so pipe's end becomes the new end
                        // and slot 1 takes pipe's other neighbour.
                        var location3 = Position.Location;
                        var b2 = pipe.EndPoint - location3;
                        var result3 = b2.UnitVector();
                        Position.Axis = result3;
                        Connections[1] = pipe.Connections[1];
                        var endPoint2 = pipe.EndPoint;
                        setEndPoint = true;
                        endPoint = endPoint2;
                    }
                    else
                    {
                        var ownID2 = ID;
                        connections2 = pipe.Connections[1];
                        if (connections2 == ownID2)
                        {
                            var location4 = Position.Location;
                            var b3 = pipe.Position.Location - location4;
                            var result4 = b3.UnitVector();
                            Position.Axis = result4;
                            Connections[1] = pipe.Connections[0];
                            var location5 = pipe.Position.Location;
                            setEndPoint = true;
                            endPoint = location5;
                        }
                    }
                }
            }
            // The stored length grows by the absorbed pipe's length in every case. The Length
            // property follows the end points once they are set.
            var oldLength = length;
            length = pipe.Length + oldLength;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// For piping-info items that already have a size, only the insulation changes: it is set
        /// to −1 when useInsulationThickness is on. Otherwise the nominal diameter is looked up in
        /// the outside-size table with a tolerance of 2.0, and a negative index clears the size to
        /// 0.
        /// </summary>
        public override void CorrectSize(OutsideSizeTable outsideSizeTable, SizeTable sizeTable, bool useInsulationThickness, bool isPipingInfo)
        {
            if (isPipingInfo && !Calc.IsNearZero(Size))
            {
                if (useInsulationThickness)
                {
                    InsulationThickness = -1.0;
                    return;
                }
            }
            else
            {
                var sizeIndex = outsideSizeTable.GetOutsideSizeIndex(NominalDiameter, 2.0);
                if (sizeIndex < 0)
                {
                    this.size = 0.0;
                    return;
                }
                // With insulation in use, the index steps down past entries whose outside size is
                // not at least 0.001 below the diameter, stopping at index 0. This way the
                // remaining gap can be read as insulation.
                if (useInsulationThickness && sizeIndex > 0)
                {
                    do
                    {
                        var outsideSize = outsideSizeTable[sizeIndex].OutsideSize;
                        if (!(NominalDiameter - outsideSize < 0.001))
                        {
                            break;
                        }
                        sizeIndex--;
                    } while (sizeIndex > 0);
                }
                var size = outsideSizeTable[sizeIndex].Size;
                this.size = size;
                // The thickness is half the gap between the diameter and the outside size, passed
                // to Calc.Round with 0 digits. Example: a diameter of 60 and an outside size of
                // 48.6 give 5.7 before rounding. A table size that is not below the diameter gives
                // a thickness of 0.
                if (useInsulationThickness)
                {
                    if (size < NominalDiameter)
                    {
                        var outsideSize = outsideSizeTable[sizeIndex].OutsideSize;
                        InsulationThickness = Calc.Round((NominalDiameter - outsideSize) * 0.5, 0);
                        return;
                    }
                    InsulationThickness = 0.0;
                }
            }
        }
        /// <summary>
        /// Moves both end points about their midpoint, so the run stays centred. A run within
        /// epsAngle of vertical gets both ends on the centre's X and Y, keeping their Z, and
        /// nothing else changes.
        /// </summary>
        public override void CorrectVector(double epsAngle, bool correctTilt)
        {
            var vector = Vector;
            var center = (Position.Location + EndPoint) * 0.5;
            var zvector = Point.ZVector;
            if (Point.IsParallel(vector, zvector, epsAngle))
            {
                var location = Position.Location;
                var y = center.Y;
                var x = center.X;
                Position.Location.Set(x, y, location.Z);
                var currentEndPoint = EndPoint;
                endPoint.Set(x, y, currentEndPoint.Z);
                return;
            }
            // Uses the same candidate tilts and nearest-candidate scan as GetCorrectVector. Here
            // the chosen angle sets the height difference between the ends instead of a vector Z.
            var list = new double[]
            {
                0.0,
                0.29,
                0.38,
                0.57,
                1.15,
                1.91,
                2.86,
                5.71
            };
            var tileAngle = 5.71;
            var tilt = vector.Tilt();
            tilt = System.Math.Abs(tilt);
            var count = list.Length;
            if (correctTilt && tilt <= list[count - 1] + epsAngle + 0.001)
            {
                var bestDistance = 90.0;
                var bestSlope = 0.0;
                var index = 0;
                do
                {
                    var candidate = list[index];
                    var distance = System.Math.Abs(candidate - tilt);
                    if (distance > bestDistance)
                    {
                        tileAngle = bestSlope;
                        break;
                    }
                    bestDistance = distance;
                    bestSlope = candidate;
                    index++;
                } while (index < list.Length);
                var end = EndPoint;
                var location2 = Position.Location;
                // The rise is tan(angle) times the plan length, split evenly about the centre Z,
                // and the end that was higher stays higher. Example: a plan length of 1000 at
                // 0.57° gives a rise of about 9.95, so the ends sit about 4.97 above and below the
                // centre.
                var rise = System.Math.Tan(Angle.ToRadian(tileAngle)) * location2.DistanceXY(end);
                var location3 = Position.Location;
                var endPoint2 = EndPoint;
                var halfRise = rise * 0.5;
                var z = center.Z;
                if (location3.Z > endPoint2.Z)
                {
                    Position.Location.Z = z + halfRise;
                    endPoint.Z = z - halfRise;
                }
                else
                {
                    Position.Location.Z = z - halfRise;
                    endPoint.Z = z + halfRise;
                }
            }
            else if (tilt <= epsAngle + 0.001)
            {
                // Without tilt correction, a small tilt is flattened by putting both ends at the
                // centre height.
                var z3 = center.Z;
                Position.Location.Z = z3;
                endPoint.Z = z3;
            }
            // A plan direction near X puts both ends on the centre's Y; a direction near Y puts
            // both on the centre's X.
            var vector2 = Point.XVector;
            if (Point.IsParallelXY(vector, vector2, epsAngle))
            {
                var y = center.Y;
                Position.Location.Y = y;
                endPoint.Y = y;
                return;
            }
            vector2 = Point.YVector;
            if (Point.IsParallelXY(vector, vector2, epsAngle))
            {
                var x = center.X;
                Position.Location.X = x;
                endPoint.X = x;
            }
        }
        /// <summary>
        /// Moves both the start and the stored end point, so an explicitly set end moves with the
        /// pipe.
        /// </summary>
        public override void Move(Point offset)
        {
            Position.Location += offset;
            endPoint += offset;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Slot 0 maps to the start and slot 1 to the end. An id in no slot, or in a later slot,
        /// gives Point.Empty.
        /// </summary>
        public override Point GetConnetPoint(int id)
        {
            var slot = GetConnetNo(id);
            if (slot == 0)
            {
                return Position.Location;
            }
            if (slot == 1)
            {
                return EndPoint;
            }
            var result = Point.Empty;
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Returns the outward direction at the connected end: the reversed pipe vector at the
        /// start and the pipe vector at the end. Other slots give Point.Empty.
        /// </summary>
        public override Point GetConnetVector(int id)
        {
            var slot = GetConnetNo(id);
            if (slot == 0)
            {
                var result = -Vector;
                GC.KeepAlive(this);
                return result;
            }
            if (slot == 1)
            {
                GC.KeepAlive(this);
                return Vector;
            }
            var result2 = Point.Empty;
            GC.KeepAlive(this);
            return result2;
        }
        public Line GetLine()
        {
            var location = Position.Location;
            var endPoint = EndPoint;
            var result = new Line(location, endPoint);
            GC.KeepAlive(this);
            return result;
        }
        /// <summary>
        /// Sets both points explicitly, which switches the pipe to using its stored end point.
        /// </summary>
        public void SetLine(Line line)
        {
            var s = line.S;
            Position.Location = s;
            var e = line.E;
            setEndPoint = true;
            endPoint = e;
        }
        /// <summary>
        /// Copies nothing, not even the base fields, unless source is also a pipe.
        /// </summary>
        public override void Copy(XMpLantItem source)
        {
            var xmpLantPipe = source as XMpLantPipe;
            if (xmpLantPipe != null)
            {
                base.Copy(source);
                setEndPoint = xmpLantPipe.setEndPoint;
                ref var ptr = ref endPoint;
                ptr = xmpLantPipe.endPoint;
                size = xmpLantPipe.size;
                length = xmpLantPipe.length;
                NominalDiameter = xmpLantPipe.NominalDiameter;
                Complement = xmpLantPipe.Complement;
            }
        }
    }
}
