/*
 * Builds the extended debug tooltip text for a facility entity and a helper that draws a bounding
 * cube with crossed faces. GetDebugToolTipMessage returns an empty string unless the extended-info
 * tooltip option is on. When it is on, it appends sections in a fixed order: identity, links,
 * insulation, edit mode, container-node topology, connection methods, hidden viewports and areas,
 * purpose, and chained GUIDs. It then appends the text from GetDebugYFabricateDatasToolTipMessage.
 * GetCubeCross is separate: it encloses the given primitives in one cube and marks its faces with
 * diagonal crosses, or falls back to a single point at BasePoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete, IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport
    {
        protected string GetDebugToolTipMessage()
        {
            // The option is checked first, so nothing below runs and callers get an empty string
            // whenever the setting is off.
            if (!Application.PartsOptionSettings.ExtendedInfoToolTip)
            {
                GC.KeepAlive(this);
                return "";
            }

            // Default header uses the full parts ID; it is replaced below when the entity belongs
            // to a parts sheet.
            var message = "\n情報拡張 -------------------------------------\n";
            message += $"\n({PartsID.FullID})\t単線({GetSymbolPartsPath()})\n";

            if (!string.IsNullOrEmpty(this.PartsSheetID))
            {
                // Assigning rather than appending discards the default header, so a sheet-based
                // entity shows only the sheet\folder\item path.
                message = "\n情報拡張 -------------------------------------\n";
                message += $"\n{PartsSheetID}\\{PartsFolderID}\\{PartsItemID}\t単線({GetSymbolPartsPath()})\n";

                var partsSheets = GetPartsSheets();
                if (partsSheets != null)
                {
                    var ps = partsSheets.GetPartsSheet(this.PartsSheetID);
                    if (ps != null)
                    {
                        var RevindsonID = ps.SheetRevisionID;
                        // The "※ " marker is written only when the entity's revision equals the
                        // sheet's current revision; the revision itself is appended either way.
                        if (PartsRevisionID == RevindsonID)
                            message += "※ ";
                    }
                }
                message += $"{PartsRevisionID}\n";
            }

            message += $"Entity\t\t:{EntityType}[{ID}]\n";
            message += $"Class\t\t:{GetType()}\n";

            // Each linkage item produces one line with its name, ID and both parameters; a null or
            // empty list skips the whole section.
            var link = GetLinkageItems();
            if (link != null && link.Count > 0)
            {
                message += $"リンク情報\n";
                for (int i = 0; i < link.Count; i++)
                    message += string.Format("{0}( ID:{1}, Parameter1:{2} Parameter2:{3})\n", link[i].Name, link[i].ID, link[i].Parameter1, link[i].Parameter2);
            }

            var linkedIDs = GetLinkedList();
            if (linkedIDs != null && linkedIDs.Count > 0)
            {
                message += $"リンク先ID = ";
                // Every linked ID is followed by a comma, including the last one.
                for (int i = 0; i < linkedIDs.Count; i++)
                    message += $"{linkedIDs[i]},";
                message += $"\n";
            }

            if (InsulationBasicNotDisp)
                message += "保温 : this->InsulationBasicNotDisp = true  ";
            else
                message += "保温 : this->InsulationBasicNotDisp = false ";

            if (IsAutoInsulation)
                message += "用途に依存";
            else
                message += "手動      ";

            // Prints the InsulationThickness property and then, in parentheses, the
            // insulationThickness field, so both values can be compared.
            message += "; " + InsulationThickness + "(" + insulationThickness + ")";
            if (InsulationDispViewportIDs != null)
            {
                for (int i = 0; i < InsulationDispViewportIDs.Count; i++)
                {
                    message += ", " + InsulationDispViewportIDs[i];
                }
            }
            message += "\n";

            // The two flags give four label variants: the "size not fixed" prefix depends on
            // UnfixedSize, and singleUnContinuumDisp picks between the two edit-mode words;
            // ContainerID follows in every case.
            if (!UnfixedSize)
            {
                if (!singleUnContinuumDisp)
                    message += $"\t施工編集\n" + $"ContainerID\t:{ContainerID}\n";
                else
                    message += $"\t設計編集\n" + $"ContainerID\t:{ContainerID}\n";
            }
            else
            {
                if (!singleUnContinuumDisp)
                    message += $"\tサイズ未確定要素\t施工編集\n" + $"ContainerID\t:{ContainerID}\n";
                else
                    message += $"\tサイズ未確定要素\t設計編集\n" + $"ContainerID\t:{ContainerID}\n";
            }

            // Without a container node, CEQ comes only from parts system data and the node section
            // is skipped entirely.
            var node = GetContainerNode();
            if (node == null)
            {
                var ceq = get_PartsSystemData("CEQCodeNo");
                if (!string.IsNullOrEmpty(ceq))
                    message += "CEQ\t\t:" + ceq + "\n";

                message += $"ImportFileType={ImportFileType}\n";
            }
            else
            {
                // The node's own CEQ code takes priority; parts system data is consulted only when
                // the node has none.
                if (!string.IsNullOrEmpty(node.CEQCodeNo))
                    message += "CEQ\t\t:" + node.CEQCodeNo + "\n";
                else
                {
                    var ceq = get_PartsSystemData("CEQCodeNo");
                    if (!string.IsNullOrEmpty(ceq))
                        message += "CEQ\t\t:" + ceq + "\n";
                }

                message += $"ImportFileType={ImportFileType}\n";

                message += "\nContainerNode -------------------------------------\n";
                // The type tests run in this order and the first match wins; if the movement
                // matches none of them, no kind name is written.
                if (node.Movement is MvNotch)
                    message += "Notch";
                else if (node.Movement is MvChip)
                    message += "Chip";
                else if (node.Movement is MvFlexibleNode)
                    message += "FlexibleNode";
                else if (node.Movement is MvProxy)
                    message += "Proxy";
                else if (node.Movement is MvSpot)
                    message += "Spot";
                else if (node.Movement is MvWedge)
                    message += "Wedge";
                else if (node.Movement is MvNode)
                    message += "Node";
                else if (node.Movement is MvJunction)
                    message += "Junction";
                else if (node.Movement is MvRoute)
                    message += "Route";
                // ReverseFlag adds a reversed marker after the shape type; the other branch pads
                // with spaces so both variants have similar width.
                if (node.Movement.ReverseFlag)
                    message += $"  [ {node.ShapeType} ] (反転) ";
                else
                    message += $"  [ {node.ShapeType} ]        ";

                // Marks a node that connects branches, unless its movement is a route.
                if (node.IsBranchesConnect() && !node.Movement.IsRoute()) { message += "→←"; }
                // Routes show a start and end point taken from GetLine; other nodes show their
                // origin point instead.
                if (node.IsRoute())
                {
                    var eL = node.Movement.GetLine();
                    var sL = node.Movement.GetLine();

                    message += $"S: {sL.S} E: {eL.E}";
                }
                else
                {
                    var bP = node.Movement.OrignPoint;
                    message += $"B: {bP}";
                }

                // The value after NodeID is the entity's own ID, not an ID read from the node.
                message += $"\nNodeID\t\t* {ID}\n";
                if (node.Parent != null)
                {
                    message += $"ParentID\t:{node.Parent.ID}";
                    // A route always reports port [1] towards its parent; other nodes report the
                    // parent port number stored on the node.
                    if (node.IsRoute())
                        message += "[1]";
                    else
                        message += $"[{node.PortNo.Parent}]";
                    message += $"{node.Parent.ShapeType}";
                    // A parent with ID 0 is expanded to its own neighbours (its parent, then each
                    // of its branches), skipping this node by reference so it is not listed twice.
                    if (node.Parent.ID == 0)
                    {
                        message += " → ";
                        if (node.Parent.Parent != null)
                            if (!ReferenceEquals(node, node.Parent.Parent))
                                message += $"{node.Parent.Parent.ID} , ";
                        for (int k = 0; k < node.Parent.BranchNodeCount; k++)
                            if (!ReferenceEquals(node, node.Parent.get_Branch(k)))
                                message += $"{node.Parent.get_Branch(k).ID} , ";
                    }
                    message += "\n";
                }

                // One line per branch; for a route, branch 0 is labelled port [2], and other
                // branches get a port number only when k is within the PortNo.Branches count.
                for (int k = 0; k < node.BranchNodeCount; k++)
                {
                    message += "BranchID" + k + $"\t:{node.get_Branch(k).ID}";
                    if (node.IsRoute() && k == 0)
                        message += "[2]";
                    else if (k < node.PortNo.Branches.Count)
                        message += "[" + node.PortNo[k] + "]";

                    message += node.get_Branch(k).ShapeType;
                    // As with the parent, a branch with ID 0 is expanded to its neighbours,
                    // excluding this node.
                    if (node.get_Branch(k).ID == 0)
                    {
                        message += " → ";
                        for (int kk = 0; kk < node.get_Branch(k).BranchNodeCount; kk++)
                            if (!ReferenceEquals(node, node.get_Branch(k).get_Branch(kk)))
                                message += $"{node.get_Branch(k).get_Branch(kk).ID} , ";
                        if (node.get_Branch(k).Parent != null)
                            if (!ReferenceEquals(node, node.get_Branch(k).Parent))
                                message += $"{node.get_Branch(k).Parent.ID} , ";
                    }
                    message += "\n";
                }

                // All single IDs go on one line, each preceded by a tab and colon.
                if (node.SingleIDCount > 0)
                {
                    message += "SingleID";
                    for (int k = 0; k < node.SingleIDCount; k++)
                        message += $"\t:{node.get_SingleID(k)}";
                    message += "\n";
                }
                // Runs only when the application is in debug mode and that named switch is on; its
                // result is not added to the message.
                if (Application.Debug && Application.get_Debug("GetHLStraightNodeIDs"))
                    GetHLStraightNodeIDs(node);
            }

            if (ChainedItems != null && ChainedItems.Count > 0)
            {
                message += $"接続工法" + "\n";
                // Each chained item gives one line: number, connect type, insert type and pipe
                // type, then the optional size and state, then length, single length and purpose.
                foreach (var item in ChainedItems.Dictionary.Values)
                {
                    message += item.No + "\t:" +
                               item.ConnectTypeName + "\t:" +
                               item.InsertTypeName + "\t:" +
                               item.PipeTypeName;

                    var size = item.Size;
                    if (size != null)
                        message += "\t:" + item.Size.Category + "= " + size.ToString();

                    // The "connected" label is added when ConnectEnd is false.
                    if (!item.ConnectEnd)
                        message += "\t:接続済み";

                    message += "\t:" + item.Length + "\t:" + item.SingleLength + "\t:" + item.PurposeName + "\n";
                }
            }
            // An optional search-debug property is appended as-is when it is non-empty.
            var debugPartsSearchItem = GetPropertyValue("DebugPartsSearchItem");
            if (!string.IsNullOrEmpty(debugPartsSearchItem))
                message += debugPartsSearchItem + "\n";

            message += $"AirVolumeInput = {AirVolumeInput}" + ", " + $"FlowVolumeInput = {FlowVolumeInput}" + "\n";
            message += "非表示ビューID = ";
            // Every hidden viewport ID is followed by " , "; the line ends with a newline even
            // when the list is empty.
            if (hideViewportIDs != null && hideViewportIDs.Count > 0)
            {
                for (int i = 0; i < hideViewportIDs.Count; i++)
                    message += hideViewportIDs[i] + " , ";
            }
            message += "\n";

            // The hidden-area section appears only when CanHideAreas allows it; each viewport key
            // gets a line listing its ranges as S→E pairs.
            if (CanHideAreas())
            {
                message += "省略エリア = ";
                if (HideAreas != null && HideAreas.Count > 0)
                {
                    foreach (uint viewid in HideAreas.Keys)
                    {
                        message += "[" + viewid + "]  ";
                        for (int i = 0; i < HideAreas[viewid].Count; i++)
                            message += HideAreas[viewid][i].S + "→" + HideAreas[viewid][i].E + "  ";
                        message += "\n";
                    }
                }
                message += "\n";
            }
            message += "要素の用途 =";
            // The purpose details print only if GetPurpose returns one; the node's purpose ID is
            // added whenever a node exists, so the two can be compared.
            var purpose = GetPurpose();
            if (purpose != null)
                message += "ID:" + PurposeID + "(" + purpose.PurposeType + "→" + purpose.Name + ")";

            if (node != null)
                message += " nodeの用途 = ID:" + node.PurposeID;

            message += $"\n" + "\n接続情報 - [" + GUID + $"] -\n";
            var ids = GetPropertyChainedGUID();
            // t toggles after each ID so a newline follows every second entry; with three IDs the
            // output is "[1]a ,[2]b ," then a newline, then "[3]c ,".
            var t = 0;
            for (int i = 0; i < ids.Count; i++)
            {
                message += $"[" + (i + 1) + $"]{ids[i]} ,";

                if (t is 1)
                {
                    message += $"\n";
                    t = 0;
                }
                else
                    t = 1;
            }
            // The fabrication-data and valve-joint text is appended after the chained GUIDs and
            // before the final newline.
            message += GetDebugYFabricateDatasToolTipMessage();
            message += $"\n";
            // KeepAlive runs before each return, keeping the entity reachable until the message
            // has been built.
            GC.KeepAlive(this);
            return message;
        }

        /// <summary>
        ///  デバックツールチップに製作データを追加
        /// </summary>
        protected string GetDebugYFabricateDatasToolTipMessage()
        {
            // Starts empty so the method can return an empty string when there is no fabrication
            // data and the entity is not a joint.
            var message = "";
            // 製作データ
            if (yFabricateDatas != null)
            {
                // Each fabrication data entry contributes its own tooltip text, in the order of
                // the dictionary's keys.
                foreach (var key in yFabricateDatas.Keys)
                    message += yFabricateDatas[key].GetDebugToolTipMessage();
            }

            // 弁接続要素か?
            var joint = this as Joint;
            // Only a Joint with a non-empty valve-joint name adds the valve name and number line.
            if (joint != null)
            {
                // 弁付継手か?
                if (!string.IsNullOrEmpty(joint.YSystematicNameForValveJoint))
                {
                    message += $"YSystematicNameForValveJoint = " + joint.YSystematicNameForValveJoint;
                    message += $", YSystematicNumberForValveJoint = " + joint.YSystematicNumberForValveJoint;
                    message += $"\n";
                }
            }
            GC.KeepAlive(this);
            return message;
        }

        /// <summary>
        /// Returns a primitive set containing one cube that encloses every input primitive, plus
        /// two diagonals on each cube face whose transformed normal points along +Z. Pen pattern
        /// and width come from the single-line settings. Null or empty input yields only a point at
        /// BasePoint.
        /// </summary>
        protected Primitives.Primitives GetCubeCross(Primitives.Primitives primitives, IDrawingSurface drawingSurface)
        {
            if (primitives != null && primitives.Count != 0)
            {
                // Stays null until ExpandCubeArea first receives a point; afterwards the same cube
                // is grown by each later call through the ref parameter.
                Cube worldBox = null;

                foreach (Primitive primitive in primitives.Values)
                {
                    var normal = Normal;
                    var vector = Vector;

                    // Each primitive's box is taken in the entity's Normal/Vector frame, and all 8
                    // corners are fed into the shared cube.
                    var box = primitive.GetBoundingBox(normal, vector);
                    for (int i = 0; i < 8; i++)
                    {
                        Point p = box.get_Edge(i);
                        ExpandCubeArea(ref worldBox, p);
                    }
                }
                // If no corner produced a cube, the method returns null instead of the point
                // fallback used for empty input.
                if (worldBox == null) { GC.KeepAlive(this); return null; }

                var lines = new Primitives.Primitives();
                lines.Add("cube", worldBox);

                // A Box rebuilt from the cube's lower face and depth supplies the six face planes
                // used below.
                var box3d = new Box()
                {
                    Center = worldBox.ShapeOfLower.Center,
                    Vector = worldBox.ShapeOfLower.Vector,
                    Normal = worldBox.ShapeOfLower.Normal,
                    Width = worldBox.ShapeOfLower.Width,
                    Height = worldBox.ShapeOfLower.Height,
                    Depth = worldBox.Depth
                };
                for (int i = 0; i < 6; i++)
                {
                    var plane = box3d.get_Plane(i);
                    var vz = Point.ZVector;
                    var normal = plane.Normal;
                    Matrix matrix = drawingSurface.TransformMatrix;
                    // Multiplying the face normal by the surface transform gives its view-space
                    // direction; only faces whose Z component exceeds 0.001 get crosses, which
                    // also skips faces seen edge-on.
                    var p = normal * matrix;
                    double edge = p.ComponentsOfVector(vz);
                    if (edge > 0.001)
                    {
                        var p2 = plane.get_Edge(2);
                        var p0 = plane.get_Edge(0);
                        // Corners 0–2 and 1–3 form the two diagonals; the face index is added to
                        // the keys, so face 3 adds "line13" and "line23".
                        lines.Add("line1" + i, GetLine(p0, p2));
                        var p3 = plane.get_Edge(3);
                        var p1 = plane.get_Edge(1);
                        lines.Add("line2" + i, GetLine(p1, p3));
                    }
                }
                // The pen settings are applied to the cube as well as to every diagonal.
                foreach (Primitive dpos in lines.Values)
                {
                    dpos.SetPenPattern(SinglePenPattern);
                    dpos.SetPenWidth(SinglePenWidth);
                }
                GC.KeepAlive(this);
                return lines;
            }

            // Reached when primitives is null or empty: a dummy point at BasePoint under the key
            // "point".
            var result = new Primitives.Primitives();
            var bp = BasePoint;
            var key1 = "point";
            result.Add(key1, GetDummyPointPrimitive(bp));
            GC.KeepAlive(this);
            return result;
        }
    }
}
