/*
 * Parses plant items from XML into an abstract base that holds an ID, group and model numbers, a
 * position made of a location and an axis, a standard name, an insulation thickness and a list of
 * connected item IDs indexed by slot. Derived types extend Load and override the size, route and
 * geometry members. The base treats an item as a single point at its location. Helpers convert
 * unit-tagged lengths to millimetres, snap direction vectors to the axes and to a fixed set of
 * tilt angles, and find slots by connection ID. ReplaceID, GetConnetNo and IsEdgeItem all work on
 * the connections list that Load fills and Copy duplicates.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using ValleLia.Math;

namespace ValleLia.Tools
{
    /// <summary>
    /// Holds an item's location point and axis vector as read from a Position element.
    /// </summary>
    public struct XMpLantPosition
    {
        public Point Location;
        public Point Axis;
        public override string ToString()
        {
            var text = " Axis = ";
            return "Loc = " + Location + text + Axis;
        }
        /// <summary>
        /// Reads X, Y and Z attributes from child elements named Location and Axis. Other children
        /// are ignored, a field with no matching child keeps its value, and the method returns true
        /// in every case.
        /// </summary>
        public bool Load(XmlElement xmlElement)
        {
            foreach (XmlNode xmlNode in xmlElement.ChildNodes)
            {
                var xmlElement2 = xmlNode as XmlElement;
                if (xmlElement2 != null)
                {
                    var name = "Location";
                    if (xmlElement2.Name == name)
                    {
                        Location.X = StringConvert.ToDouble(xmlElement2.GetAttribute("X"));
                        Location.Y = StringConvert.ToDouble(xmlElement2.GetAttribute("Y"));
                        Location.Z = StringConvert.ToDouble(xmlElement2.GetAttribute("Z"));
                    }
                    else
                    {
                        name = "Axis";
                        if (xmlElement2.Name == name)
                        {
                            Axis.X = StringConvert.ToDouble(xmlElement2.GetAttribute("X"));
                            Axis.Y = StringConvert.ToDouble(xmlElement2.GetAttribute("Y"));
                            Axis.Z = StringConvert.ToDouble(xmlElement2.GetAttribute("Z"));
                        }
                    }
                }
            }
            return true;
        }
    }
    public abstract class XMpLantItem
    {
        public int ID;
        public int GroupID;
        public int ModelID;
        public XMpLantPosition Position;
        public string StandardName;
        public double InsulationThickness;
        public int PipingInfoID;
        /// <summary>
        /// Connection IDs indexed by slot. Load pads missing slots with 0, and IsEdgeItem treats
        /// values below 0 as unused slots.
        /// </summary>
        private List<int> connections;
        public abstract XMpLantItemTypes XMpLantItemType { get; }
        /// <summary>
        /// PipingInfoID starts at -1, so it reads as unset unless Load finds a non-empty
        /// PipingInfoID attribute.
        /// </summary>
        public XMpLantItem()
        {
            connections = new List<int>();
            PipingInfoID = -1;
        }
        public List<int> Connections
        {
            get
            {
                return connections;
            }
        }
        /// <summary>
        /// A base item has no size: the getter returns 0 and the setter discards the value.
        /// XMpLantPipe overrides both.
        /// </summary>
        public virtual double Size
        {
            get
            {
                return 0.0;
            }
            set
            {
            }
        }
        public virtual bool IsRoute
        {
            get
            {
                return false;
            }
        }
        public virtual bool IsSpiralDuct
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Converts the value to millimetres by unit name: Micron ×0.001, Centimetre ×10, Metre
        /// ×1000, Kilometre ×1000000, Inch ×25.4, Foot ×304.8, Yard ×914.4, Mile ×1609344. Micron
        /// and Mile match only their full names. Any other unit leaves the number as parsed.
        /// Example: units "in" with value "2" gives 50.8.
        /// </summary>
        protected double GetLength(string units, string value)
        {
            var length = StringConvert.ToDouble(value);
            if (units == "Micron")
            {
                length *= 0.001;
            }
            else if (!(units == "Centimetre") && !(units == "cm"))
            {
                if (!(units == "Metre") && !(units == "m"))
                {
                    if (!(units == "Kilometre") && !(units == "km"))
                    {
                        if (!(units == "Inch") && !(units == "in"))
                        {
                            if (!(units == "Foot") && !(units == "ft"))
                            {
                                if (!(units == "Yard") && !(units == "yd"))
                                {
                                    if (units == "Mile")
                                    {
                                        length *= 1609344.0;
                                    }
                                }
                                else
                                {
                                    length *= 914.4;
                                }
                            }
                            else
                            {
                                length *= 304.8;
                            }
                        }
                        else
                        {
                            length *= 25.4;
                        }
                    }
                    else
                    {
                        length *= 1000000.0;
                    }
                }
                else
                {
                    length *= 1000.0;
                }
            }
            else
            {
                length *= 10.0;
            }
            GC.KeepAlive(this);
            return length;
        }
        /// <summary>
        /// Values tagged rad or Radian go through Angle.ToDegree; every other unit returns the
        /// parsed number unchanged.
        /// </summary>
        protected double GetAngle(string units, string value)
        {
            var angle = StringConvert.ToDouble(value);
            if (units == "rad" || units == "Radian")
            {
                angle = Angle.ToDegree(angle);
            }
            GC.KeepAlive(this);
            return angle;
        }
        /// <summary>
        /// Expects sizeArray in ascending order. The loop moves forward while size exceeds the
        /// current entry, never past the last index. It then steps back one if the lower neighbour
        /// is strictly nearer, so ties go to the larger entry. Example with {10, 20, 30}: size 22
        /// stops at index 2, and since |22−20| = 2 &lt; |22−30| = 8 the result is 1; size 5 gives 0
        /// and size 100 gives 2. Arrays of length 0 or 1 return 0 without being read.
        /// </summary>
        protected int GetNearValueIndex(double[] sizeArray, double size)
        {
            var index = 0;
            var lastIndex = sizeArray.Length - 1;
            if (0 < lastIndex)
            {
                while (size > sizeArray[index])
                {
                    index++;
                    if (index >= lastIndex)
                    {
                        break;
                    }
                }
                if (index > 0)
                {
                    var lowerDistance = System.Math.Abs(size - sizeArray[index - 1]);
                    if (lowerDistance < System.Math.Abs(size - sizeArray[index]))
                    {
                        index--;
                    }
                }
            }
            GC.KeepAlive(this);
            return index;
        }
        /// <summary>
        /// Rotates vector in plan so it meets baseVector at angle, on the side vector already lies,
        /// keeping its Z and its length in plan, so a bend's outlet leg keeps its length.
        /// </summary>
        public static void SetVectorAngleXY(Point baseVector, double angle, ref Point vector)
        {
            baseVector = baseVector.UnitVectorXY();
            // After normalising in XY, a length above sin 45° means a usable horizontal base
            // direction, so the rotation is done only in that case and not when the base is vertical or zero.
            if (!baseVector.IsEmpty() && baseVector.Length() > 0.7071067811865475)
            {
                var length = vector.LengthXY();
                var z = vector.Z;
                // The two matrices map between world coordinates and the frame built from Z and
                // the base direction. The sign of the vector's Y in that frame shows which side of
                // the base it lies on, and so sets the sign of the rotation.
                var matrix = Matrix.ToPlane(Point.ZVector, baseVector);
                var matrix2 = Matrix.FromPlane(Point.ZVector, baseVector);
                vector *= matrix;
                double rotation;
                if (vector.Y >= 0.0)
                {
                    rotation = angle;
                }
                else
                {
                    rotation = -angle;
                }
                var matrix3 = Matrix.RotationZ(rotation);
                // The plan part is rebuilt from scratch as an X-direction vector of the old plan
                // length, rotated by the signed angle and then mapped back.
                vector = Point.XVector * length * matrix3;
                vector *= matrix2;
                // Rebuilding from XVector lost the original height, so the saved Z is put back.
                vector.Z = z;
            }
        }
        /// <summary>
        /// Produces "ID : TypeName", for example "12 : XMpLantPipe".
        /// </summary>
        public override string ToString()
        {
            var str = " : ";
            var id = ID;
            var text = id.ToString() + str + GetType().Name;
            GC.KeepAlive(this);
            return text;
        }
        /// <summary>
        /// Reads the attributes and children shared by all items and returns true in every case;
        /// derived Load overrides call this first. The ID attribute contributes only the text after
        /// its first three characters. An ElementID generic attribute read later overwrites that
        /// ID.
        /// </summary>
        public virtual bool Load(XmlElement xmlElement)
        {
            var attribute = xmlElement.GetAttribute("ID");
            if (!string.IsNullOrEmpty(attribute) && attribute.Length > 3)
            {
                ID = StringConvert.ToInt32(attribute.Substring(3));
            }
            foreach (var obj in xmlElement.ChildNodes)
            {
                var childElement = obj as XmlElement;
                if (childElement != null)
                {
                    var name = "Position";
                    if (childElement.Name == name)
                    {
                        Position.Load(childElement);
                    }
                    else
                    {
                        name = "GenericAttributes";
                        if (childElement.Name == name)
                        {
                            foreach (var attributeNode in childElement.ChildNodes)
                            {
                                var xmlElement2 = attributeNode as XmlElement;
                                if (xmlElement2 != null)
                                {
                                    var attribute2 = xmlElement2.GetAttribute("Name");
                                    if (attribute2 == "GroupID")
                                    {
                                        GroupID = StringConvert.ToInt32(xmlElement2.GetAttribute("Value"));
                                    }
                                    else if (attribute2 == "ModelID")
                                    {
                                        ModelID = StringConvert.ToInt32(xmlElement2.GetAttribute("Value"));
                                    }
                                    else if (attribute2 == "StandardName")
                                    {
                                        StandardName = xmlElement2.GetAttribute("Value");
                                    }
                                    else if (attribute2 == "ElementID")
                                    {
                                        ID = StringConvert.ToInt32(xmlElement2.GetAttribute("Value"));
                                    }
                                    else if (attribute2 != "ConnectionSize" && attribute2.StartsWith("Connection"))
                                    {
                                        // Connection attributes carry their slot number after the
                                        // 10-character prefix "Connection". Non-Block items number
                                        // slots from 1, so they shift down to 0-based; Block items
                                        // are already 0-based. Example: Connection2 on a pipe
                                        // fills slot 1.
                                        var slot = StringConvert.ToInt32(attribute2.Substring(10));
                                        if (XMpLantItemType != XMpLantItemTypes.Block)
                                        {
                                            slot--;
                                        }
                                        // A slot below 0, or not below the number of generic
                                        // attribute children, is ignored. A valid slot past the
                                        // end of the list first pads the list with 0 entries.
                                        if (slot >= 0 && slot < childElement.ChildNodes.Count)
                                        {
                                            while (slot >= connections.Count)
                                            {
                                                connections.Add(0);
                                            }
                                            connections[slot] = StringConvert.ToInt32(xmlElement2.GetAttribute("Value"));
                                        }
                                    }
                                    else if (attribute2 == "PipingInfoID")
                                    {
                                        // An empty value keeps the -1 default set by the
                                        // constructor.
                                        var valueText = xmlElement2.GetAttribute("Value");
                                        if (!string.IsNullOrEmpty(valueText))
                                        {
                                            PipingInfoID = StringConvert.ToInt32(valueText);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Rewrites every slot that holds oldID and leaves the other slots and the list length
        /// unchanged.
        /// </summary>
        public virtual void ReplaceID(int oldID, int newID)
        {
            var index = 0;
            var count = connections.Count;
            if (0 < count)
            {
                do
                {
                    if (connections[index] == oldID)
                    {
                        connections[index] = newID;
                    }
                    index++;
                    count = connections.Count;
                } while (index < count);
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// A base item has nothing to resize; XMpLantPipe overrides this.
        /// </summary>
        public virtual void CorrectSize(OutsideSizeTable outsideSizeTable, SizeTable sizeTable, bool useInsulationThickness, bool isPipingInfo)
        {
        }
        /// <summary>
        /// Returns the first slot index whose stored ID equals id, or -1 when none does. The pipe's
        /// GetConnetPoint and GetConnetVector use this slot to pick an end.
        /// </summary>
        public int GetConnetNo(int id)
        {
            var index = 0;
            var count = connections.Count;
            if (0 < count)
            {
                do
                {
                    if (connections[index] == id)
                    {
                        return index;
                    }
                    index++;
                    count = connections.Count;
                } while (index < count);
            }
            GC.KeepAlive(this);
            return -1;
        }
        /// <summary>
        /// A base item's connection point is its location and its connection vector is its axis,
        /// whatever the id.
        /// </summary>
        public virtual Point GetConnetPoint(int id)
        {
            return Position.Location;
        }
        public virtual Point GetConnetVector(int id)
        {
            return Position.Axis;
        }
        public virtual void Move(Point offset)
        {
            Position.Location += offset;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Snaps the axis in place through GetCorrectVector.
        /// </summary>
        public virtual void CorrectVector(double epsAngle, bool correctTilt)
        {
            var result = GetCorrectVector(Position.Axis, epsAngle, correctTilt);
            Position.Axis = result;
        }
        /// <summary>
        /// Vectors shorter than 0.001 are returned untouched. A vector within epsAngle of vertical
        /// becomes exactly +Z or −Z, following the sign of its Z.
        /// </summary>
        public Point GetCorrectVector(Point vector, double epsAngle, bool correctTilt)
        {
            if (vector.Length() < 0.001)
            {
                GC.KeepAlive(this);
                return vector;
            }
            var b = Point.ZVector;
            if (Point.IsParallel(vector, b, epsAngle))
            {
                if (vector.Z > 0.0)
                {
                    vector = Point.ZVector;
                }
                else
                {
                    vector = -Point.ZVector;
                }
            }
            else
            {
                // Candidate tilts in degrees, in ascending order. The last entry is also the
                // starting slope, and it is the result when the scan reaches the end without
                // finding a worse candidate.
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
                var slope = 5.71;
                var tilt = vector.Tilt();
                tilt = System.Math.Abs(tilt);
                var count = list.Length;
                // Scans the ascending candidates until the distance to the measured tilt starts to
                // grow, then keeps the previous candidate, so equal distances move on to the
                // larger angle. Example: a tilt of 0.5 gives distances 0.5, 0.21, 0.12 and 0.07,
                // then 0.65 at 1.15, so the slope is 0.57.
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
                            slope = bestSlope;
                            break;
                        }
                        bestDistance = distance;
                        bestSlope = candidate;
                        index++;
                    } while (index < list.Length);
                    var downward = false;
                    if (vector.Z < 0.0)
                    {
                        downward = true;
                    }
                    // The plan direction is normalised and Z is set to ±tan(slope), keeping the
                    // original up or down sense. That ratio, and so the tilt, survives the final
                    // UnitVector.
                    vector = vector.UnitVectorXY();
                    double z;
                    if (downward)
                    {
                        z = -System.Math.Tan(slope * System.Math.PI / 180.0);
                    }
                    else
                    {
                        z = System.Math.Tan(slope * System.Math.PI / 180.0);
                    }
                    vector.Z = z;
                }
                else if (tilt <= epsAngle + 0.001)
                {
                    // Without tilt correction, a tilt within epsAngle is flattened to horizontal.
                    vector.Z = 0.0;
                }
                // In plan, a direction within epsAngle of the X or Y axis has its other component
                // zeroed. The whole vector is then normalised to unit length.
                var a = Point.XVector;
                if (Point.IsParallelXY(vector, a, epsAngle))
                {
                    vector.Y = 0.0;
                }
                else
                {
                    a = Point.YVector;
                    if (Point.IsParallelXY(vector, a, epsAngle))
                    {
                        vector.X = 0.0;
                    }
                }
                vector = vector.UnitVector();
            }
            GC.KeepAlive(this);
            return vector;
        }
        /// <summary>
        /// Returns true when at most one slot holds an ID of 0 or more, which includes an empty
        /// list. Example: {5, −1} counts one such slot and returns true; two or more return false.
        /// </summary>
        public bool IsEdgeItem()
        {
            var usedCount = 0;
            var enumerator = connections.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    if (enumerator.Current >= 0)
                    {
                        usedCount++;
                    }
                } while (enumerator.MoveNext());
                if (usedCount > 1)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Copies every field from source. This item's connections list is cleared and refilled
        /// rather than replaced, so the two items keep separate lists. A null source leaves this
        /// item unchanged.
        /// </summary>
        public virtual void Copy(XMpLantItem source)
        {
            if (source != null)
            {
                ID = source.ID;
                GroupID = source.GroupID;
                ModelID = source.ModelID;
                ref var position = ref Position;
                position = source.Position;
                StandardName = source.StandardName;
                InsulationThickness = source.InsulationThickness;
                PipingInfoID = source.PipingInfoID;
                connections.Clear();
                var enumerator = source.connections.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        var item = enumerator.Current;
                        connections.Add(item);
                    } while (enumerator.MoveNext());
                }
                GC.KeepAlive(this);
            }
        }
    }
}
