/*
 * Turns selected drawing entities into polygon meshes and back. It can merge faces, triangle
 * faces, face sets and meshes into one new mesh, fix or reverse the face direction of meshes, or
 * split each mesh into single faces or into separate meshes. OnInitialize checks the selection,
 * stores it and picks the operation from the fourth command token. OnStart then runs that one
 * operation over the stored selection. Every branch edits entities through the command's create,
 * set-shape and delete calls and ends with FlushUpdateEntities and CommandEnd, except a merge that
 * yields no faces, which calls CancelUpdateEntities instead.
 */
using System;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities.General;
using PolygonMesh=ValleLia.Entities.General.PolygonMesh;
using FaceEdgeFlags = ValleLia.Math.Mesh.FaceEdgeFlags;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
    public class PolygonMeshConvert : Command
    {
        /// <summary>
        /// Set by OnInitialize and walked by OnStart. OnStart reads it without any check, so
        /// OnInitialize must have returned true first.
        /// </summary>
        SelectEntity selectEntity;

        /// <summary>
        /// One value for each operation OnStart can run. The strings tested in OnInitialize match
        /// these member names exactly.
        /// </summary>
        private enum ProcessTypes
        {
            Combine,
            FaceDirectionFix,
            FaceReverseAll,
            DivideToFace,
            DivideToAssembly,
        }

        /// <summary>
        /// Stays at its default, Combine (the first member, value 0), when OnInitialize gets no
        /// fourth token or one outside the five names. An unknown token therefore merges the
        /// selection.
        /// </summary>
        private ProcessTypes processType;

        public PolygonMeshConvert()
        {
        }

        /// <summary>
        /// Starts enabled and turns off in only one case: the Combine operation when the selection
        /// holds exactly one entity and that entity is a PolygonMesh. The is test also accepts
        /// derived types. Any other name in cmd3, including an unknown one, stays enabled.
        /// </summary>
        public static void OnCommandStatus(string cmd3, SelectEntity selectEntity, CommandStatus status)
        {
            status.Enabled = true;

            if (cmd3 == "Combine")
            {
                if (selectEntity.Count == 1 && selectEntity[0].Entity is PolygonMesh)
                {
                    status.Enabled = false;
                }
            }
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // An empty selection rejects the command by returning false before anything is stored.
            if (selectEntity.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Only the fourth token picks the operation; args and the first three tokens are not
            // read. Matching is exact and case-sensitive, and a token outside the five names
            // leaves processType unchanged.
            if(cmd.Length>3)
            {
                if(cmd[3]=="Combine")
                {
                    this.processType = ProcessTypes.Combine;
                }
                else if(cmd[3]=="FaceDirectionFix")
                {
                    this.processType = ProcessTypes.FaceDirectionFix;
                }
                else if (cmd[3] == "FaceReverseAll")
                {
                    this.processType = ProcessTypes.FaceReverseAll;
                }
                else if (cmd[3] == "DivideToFace")
                {
                    this.processType = ProcessTypes.DivideToFace;
                }
                else if (cmd[3] == "DivideToAssembly")
                {
                    this.processType = ProcessTypes.DivideToAssembly;
                }
            }

            // Kept for OnStart, which reads every entity to process from it.
            this.selectEntity = selectEntity;
            return true;
        }

        public override void OnStart()
        {
            // Exactly one branch runs per call. Every branch except a Combine that produces no
            // faces falls through to the flush and end at the bottom.
            switch (processType)
            {
                case ProcessTypes.Combine:
                {
                    // Created before any source is examined, so attributes and faces can be
                    // written into it. If no faces end up in it, the path below calls
                    // CancelUpdateEntities instead of giving it a shape.
                    PolygonMesh newPolygonMesh = (PolygonMesh)this.CreateEntity(typeof(PolygonMesh));

                    //BIM属性一致
                    if (this.selectEntity.Count != 0)
                    {
                        // Attributes come only from the first selected entity, and only when its
                        // exact runtime type is one of the four handled ones. The GetType()
                        // comparison rejects subclasses, so any other first entity leaves the new
                        // mesh with the values it was created with.
                        if (this.selectEntity[0].Entity.GetType() == typeof(Face))
                        {
                            Face oldFace= this.selectEntity[0].Entity as Face;

                            newPolygonMesh.LayerID = oldFace.LayerID;
                            newPolygonMesh.LayoutID = oldFace.LayoutID;
                            newPolygonMesh.PenColor = oldFace.PenColor;
                            newPolygonMesh.PenPattern = oldFace.PenPattern;
                            newPolygonMesh.PenWidth = oldFace.PenWidth;
                            newPolygonMesh.Paint = oldFace.Paint;
                            newPolygonMesh.HatchStyle = oldFace.HatchStyle;
                            newPolygonMesh.HatchPitch = oldFace.HatchPitch;
                            newPolygonMesh.HatchWidth = oldFace.HatchWidth;
                            newPolygonMesh.CGColor = oldFace.CGColor;
                            newPolygonMesh.GroupID = oldFace.GroupID;
                            newPolygonMesh.BaseFloor = oldFace.BaseFloor;
                        }
                        else if (this.selectEntity[0].Entity.GetType() == typeof(TriangleFace))
                        {
                            TriangleFace oldTriangleFace = this.selectEntity[0].Entity as TriangleFace;

                            newPolygonMesh.LayerID = oldTriangleFace.LayerID;
                            newPolygonMesh.LayoutID = oldTriangleFace.LayoutID;
                            newPolygonMesh.PenColor = oldTriangleFace.PenColor;
                            newPolygonMesh.PenPattern = oldTriangleFace.PenPattern;
                            newPolygonMesh.PenWidth = oldTriangleFace.PenWidth;
                            newPolygonMesh.Paint = oldTriangleFace.Paint;
                            newPolygonMesh.HatchStyle = oldTriangleFace.HatchStyle;
                            newPolygonMesh.HatchPitch = oldTriangleFace.HatchPitch;
                            newPolygonMesh.HatchWidth = oldTriangleFace.HatchWidth;
                            newPolygonMesh.CGColor = oldTriangleFace.CGColor;
                            newPolygonMesh.GroupID = oldTriangleFace.GroupID;
                            newPolygonMesh.BaseFloor = oldTriangleFace.BaseFloor;
                        }
                        else if (this.selectEntity[0].Entity.GetType() == typeof(PolygonMesh))
                        {
                            PolygonMesh oldPolygonMesh = this.selectEntity[0].Entity as PolygonMesh;

                            newPolygonMesh.LayerID = oldPolygonMesh.LayerID;
                            newPolygonMesh.LayoutID = oldPolygonMesh.LayoutID;
                            newPolygonMesh.PenColor = oldPolygonMesh.PenColor;
                            newPolygonMesh.PenPattern = oldPolygonMesh.PenPattern;
                            newPolygonMesh.PenWidth = oldPolygonMesh.PenWidth;
                            newPolygonMesh.Paint = oldPolygonMesh.Paint;
                            newPolygonMesh.HatchStyle = oldPolygonMesh.HatchStyle;
                            newPolygonMesh.HatchPitch = oldPolygonMesh.HatchPitch;
                            newPolygonMesh.HatchWidth = oldPolygonMesh.HatchWidth;
                            newPolygonMesh.CGColor = oldPolygonMesh.CGColor;
                            newPolygonMesh.GroupID = oldPolygonMesh.GroupID;
                            newPolygonMesh.BaseFloor = oldPolygonMesh.BaseFloor;
                        }
                        else if (this.selectEntity[0].Entity.GetType() == typeof(Faces))
                        {
                            Faces oldFaces = this.selectEntity[0].Entity as Faces;

                            newPolygonMesh.LayerID = oldFaces.LayerID;
                            newPolygonMesh.LayoutID = oldFaces.LayoutID;
                            newPolygonMesh.PenColor = oldFaces.PenColor;
                            newPolygonMesh.PenPattern = oldFaces.PenPattern;
                            newPolygonMesh.PenWidth = oldFaces.PenWidth;
                            newPolygonMesh.Paint = oldFaces.Paint;
                            newPolygonMesh.HatchStyle = oldFaces.HatchStyle;
                            newPolygonMesh.HatchPitch = oldFaces.HatchPitch;
                            newPolygonMesh.HatchWidth = oldFaces.HatchWidth;
                            newPolygonMesh.CGColor = oldFaces.CGColor;
                            newPolygonMesh.GroupID = oldFaces.GroupID;
                            newPolygonMesh.BaseFloor = oldFaces.BaseFloor;
                        }
                    }

                    // Faces from every source are appended to this one shape object. The object is
                    // written back to the entity only by the SetShape call after the loop.
                    ValleLia.Math.PolygonMesh newShape = newPolygonMesh.GetShape();
                    for (int i = 0; i < this.selectEntity.Count; i++)
                    {
                        SelectedEntity target = this.selectEntity[i];
                        // Each source is matched by exact type, turned into faces on newShape and
                        // then deleted. An entity of any other type is skipped and left in the
                        // drawing.
                        if (target.Entity.GetType() == typeof(Face))
                        {
                            Face face= target.Entity as Face;
                            PointF vec0 = (PointF)face.Point0;
                            ValleLia.Math.PolygonMesh.Vertex p0 = newShape.AddVertex(vec0,true);
                            PointF vec1 = (PointF)face.Point1;
                            ValleLia.Math.PolygonMesh.Vertex p1 = newShape.AddVertex(vec1,true);
                            PointF vec2 = (PointF)face.Point2;
                            ValleLia.Math.PolygonMesh.Vertex p2 = newShape.AddVertex(vec2,true);
                            PointF vec3 = (PointF)face.Point3;
                            ValleLia.Math.PolygonMesh.Vertex p3 = newShape.AddVertex(vec3,true);
                            // A visible edge (HideLine false) becomes Shape and a hidden one
                            // becomes Hide, so each edge keeps its visibility in the merged mesh.
                            FaceEdgeFlags edge0Flag = face.HideLine0 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                            FaceEdgeFlags edge1Flag = face.HideLine1 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                            FaceEdgeFlags edge2Flag = face.HideLine2 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                            FaceEdgeFlags edge3Flag = face.HideLine3 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                            newShape.AddFace(p0, p1, p2, p3, edge0Flag, edge1Flag, edge2Flag, edge3Flag);

                            face.Delete();
                        }
                        else if (target.Entity.GetType() == typeof(TriangleFace))
                        {
                            TriangleFace triangleFace = target.Entity as TriangleFace;
                            // get_PassPoint(0) to (2) give the three corners, added in that order
                            // so edges 0 to 2 line up with HideLine0 to HideLine2.
                            PointF vec0 = (PointF)triangleFace.get_PassPoint(0);
                            ValleLia.Math.PolygonMesh.Vertex p0=newShape.AddVertex(vec0,true);
                            PointF vec1 = (PointF)triangleFace.get_PassPoint(1);
                            ValleLia.Math.PolygonMesh.Vertex p1 = newShape.AddVertex(vec1,true);
                            PointF vec2 = (PointF)triangleFace.get_PassPoint(2);
                            ValleLia.Math.PolygonMesh.Vertex p2 = newShape.AddVertex(vec2,true);
                            FaceEdgeFlags edge0Flag = triangleFace.HideLine0 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                            FaceEdgeFlags edge1Flag = triangleFace.HideLine1 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                            FaceEdgeFlags edge2Flag = triangleFace.HideLine2 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                            // A triangle is stored as a four-corner face whose last corner repeats
                            // p0 and whose closing edge is None. For example, corners A, B, C
                            // become face A, B, C, A with flags e0, e1, e2, None.
                            newShape.AddFace(p0, p1, p2, p0, edge0Flag, edge1Flag, edge2Flag, FaceEdgeFlags.None);

                            triangleFace.Delete();
                        }
                        else if (target.Entity.GetType() == typeof(PolygonMesh))
                        {
                            PolygonMesh polygonMesh = target.Entity as PolygonMesh;
                            ValleLia.Math.PolygonMesh newMesh = polygonMesh.GetShape();
                            // Faces of an existing mesh are copied corner by corner, and their
                            // edge flags are passed through as they are, including VirtualShape
                            // and None.
                            for (int j = 0; j < newMesh.FaceCount; j++)
                            {
                                ValleLia.Math.PolygonMesh.Face face = newMesh.GetAtFace(j);
                                ValleLia.Math.PolygonMesh.Vertex p0 = newShape.AddVertex(face.Vertexs[0].Point, true);
                                ValleLia.Math.PolygonMesh.Vertex p1 = newShape.AddVertex(face.Vertexs[1].Point, true);
                                ValleLia.Math.PolygonMesh.Vertex p2 = newShape.AddVertex(face.Vertexs[2].Point, true);
                                ValleLia.Math.PolygonMesh.Vertex p3 = newShape.AddVertex(face.Vertexs[3].Point, true);
                                FaceEdgeFlags[] flags = face.Flags;
                                newShape.AddFace(p0, p1, p2, p3, flags[0], flags[1], flags[2], flags[3]);
                            }

                            polygonMesh.Delete();
                        }
                        else if (target.Entity.GetType() == typeof(Faces))
                        {
                            Faces faces = target.Entity as Faces;
                            // Each face primitive of the set is converted the same way as a single
                            // Face, and the whole set is deleted after its last face.
                            for (int j = 0; j < faces.Count; j++)
                            {
                                ValleLia.Primitives.Face face = faces.GetFacePrimitive(j);
                                PointF vec0 = (PointF)face.Point0;
                                ValleLia.Math.PolygonMesh.Vertex p0 = newShape.AddVertex(vec0, true);
                                PointF vec1 = (PointF)face.Point1;
                                ValleLia.Math.PolygonMesh.Vertex p1 = newShape.AddVertex(vec1, true);
                                PointF vec2 = (PointF)face.Point2;
                                ValleLia.Math.PolygonMesh.Vertex p2 = newShape.AddVertex(vec2, true);
                                PointF vec3 = (PointF)face.Point3;
                                ValleLia.Math.PolygonMesh.Vertex p3 = newShape.AddVertex(vec3, true);
                                FaceEdgeFlags edge0Flag = face.HideLine0 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                                FaceEdgeFlags edge1Flag = face.HideLine1 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                                FaceEdgeFlags edge2Flag = face.HideLine2 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                                FaceEdgeFlags edge3Flag = face.HideLine3 == false ? FaceEdgeFlags.Shape : FaceEdgeFlags.Hide;
                                newShape.AddFace(p0, p1, p2, p3, edge0Flag, edge1Flag, edge2Flag, edge3Flag);
                            }

                            faces.Delete();
                        }
                    }

                    // No faces were added, for example when no entity of a handled type was
                    // selected. The pending updates are cancelled and the command ends here,
                    // skipping both SetShape and the FlushUpdateEntities at the bottom.
                    if (newShape.FaceCount == 0)
                    {
                        this.CancelUpdateEntities();
                        this.CommandEnd();
                        return;
                    }

                    // The finished shape is written to the new entity once, after all sources have
                    // been appended.
                    newPolygonMesh.SetShape(newShape);
                    break;
                }
                case ProcessTypes.FaceDirectionFix:
                    // Only entities whose exact type is PolygonMesh are changed; all others are
                    // skipped without error.
                    for (int i = 0; i < this.selectEntity.Count; i++)
                    {
                        SelectedEntity target = this.selectEntity[i];
                        if (target.Entity.GetType() == typeof(PolygonMesh))
                        {
                            PolygonMesh polygonMesh = target.Entity as PolygonMesh;
                            ValleLia.Math.PolygonMesh newMesh=polygonMesh.GetShape();
                            // CheckFaceEdge runs on the shape before FaceDirectionFix. The result
                            // takes effect on the entity only when SetShape writes it back.
                            newMesh.CheckFaceEdge();
                            newMesh.FaceDirectionFix();
                            polygonMesh.SetShape(newMesh);
                        }
                    }
                    break;
                case ProcessTypes.FaceReverseAll:
                    for (int i = 0; i < this.selectEntity.Count; i++)
                    {
                        SelectedEntity target = this.selectEntity[i];
                        if (target.Entity.GetType() == typeof(PolygonMesh))
                        {
                            PolygonMesh polygonMesh = target.Entity as PolygonMesh;
                            ValleLia.Math.PolygonMesh newMesh=polygonMesh.GetShape();
                            // Every face index from 0 to FaceCount-1 is reversed once, with the
                            // loop bound taken from the entity. The shape is then written back in
                            // a single SetShape call.
                            for (int j = 0; j < polygonMesh.FaceCount; j++)
                            {
                                newMesh.ReverseAtFace(j);
                            }
                            polygonMesh.SetShape(newMesh);
                        }
                    }
                    break;
                case ProcessTypes.DivideToFace:
                    for (int i = 0; i < this.selectEntity.Count; i++)
                    {
                        SelectedEntity target = this.selectEntity[i];
                        if (target.Entity.GetType() == typeof(PolygonMesh))
                        {
                            PolygonMesh polygonMesh = target.Entity as PolygonMesh;

                            // All faces split from one mesh share one group: the mesh's own
                            // GroupID if it is nonzero, otherwise one new ID fetched once per
                            // mesh. For example, a mesh with GroupID 0 and 6 faces yields 6 Face
                            // entities that all carry the same new ID.
                            uint GroupID;
                            if (polygonMesh.GroupID != 0)
                            {
                                GroupID = polygonMesh.GroupID;
                            }
                            else
                            {
                                GroupID = this.GetNewGroupID();
                            }

                            for (int j = 0; j < polygonMesh.FaceCount; j++)
                            {
                                // One Face entity is created for each mesh face. It receives the
                                // mesh's layer, layout, pen, paint, hatch, colour and floor
                                // settings, plus the shared group ID.
                                Face newFace = (Face)this.CreateEntity(typeof(Face));

                                //BIM属性一致
                                newFace.LayerID = polygonMesh.LayerID;
                                newFace.LayoutID = polygonMesh.LayoutID;
                                newFace.PenColor = polygonMesh.PenColor;
                                newFace.PenPattern = polygonMesh.PenPattern;
                                newFace.PenWidth = polygonMesh.PenWidth;
                                newFace.Paint = polygonMesh.Paint;
                                newFace.HatchStyle = polygonMesh.HatchStyle;
                                newFace.HatchPitch = polygonMesh.HatchPitch;
                                newFace.HatchWidth = polygonMesh.HatchWidth;
                                newFace.CGColor = polygonMesh.CGColor;
                                newFace.GroupID = GroupID;
                                newFace.BaseFloor = polygonMesh.BaseFloor;

                                // GetShape is called again for each face index. Face j of that
                                // shape supplies the four corners, which are converted to Point.
                                ValleLia.Math.PolygonMesh.Face targetFace=polygonMesh.GetShape().GetAtFace(j);
                                Point vec0 = (Point)targetFace.Vertexs[0].Point;
                                newFace.Point0 = vec0;
                                Point vec1 = (Point)targetFace.Vertexs[1].Point;
                                newFace.Point1 = vec1;
                                Point vec2 = (Point)targetFace.Vertexs[2].Point;
                                newFace.Point2 = vec2;
                                Point vec3 = (Point)targetFace.Vertexs[3].Point;
                                newFace.Point3 = vec3;
                                bool isHidden;
                                // An edge counts as visible only when its flag is Shape or
                                // VirtualShape; Hide, None and any other flag become hidden. For a
                                // triangle merged by Combine, corner 3 equals corner 0 and edge 3
                                // is None, so HideLine3 comes out true.
                                FaceEdgeFlags edge0Flag =targetFace.Flags[0];
                                if (edge0Flag != FaceEdgeFlags.Shape && edge0Flag != FaceEdgeFlags.VirtualShape)
                                {
                                    isHidden = true;
                                }
                                else
                                {
                                    isHidden = false;
                                }
                                newFace.HideLine0 = isHidden;
                                FaceEdgeFlags edge1Flag = targetFace.Flags[1];
                                if (edge1Flag != FaceEdgeFlags.Shape && edge1Flag != FaceEdgeFlags.VirtualShape)
                                {
                                    isHidden = true;
                                }
                                else
                                {
                                    isHidden = false;
                                }
                                newFace.HideLine1 = isHidden;
                                FaceEdgeFlags edge2Flag = targetFace.Flags[2];
                                if (edge2Flag != FaceEdgeFlags.Shape && edge2Flag != FaceEdgeFlags.VirtualShape)
                                {
                                    isHidden = true;
                                }
                                else
                                {
                                    isHidden = false;
                                }
                                newFace.HideLine2 = isHidden;
                                FaceEdgeFlags edge3Flag = targetFace.Flags[3];
                                if (edge3Flag != FaceEdgeFlags.Shape && edge3Flag != FaceEdgeFlags.VirtualShape)
                                {
                                    isHidden = true;
                                }
                                else
                                {
                                    isHidden = false;
                                }
                                newFace.HideLine3 = isHidden;
                            }

                            // The source mesh is deleted only after all of its faces have been
                            // copied into new Face entities.
                            polygonMesh.Delete();
                        }
                    }
                    break;

                case ProcessTypes.DivideToAssembly:
                    for (int i = 0; i < this.selectEntity.Count; i++)
                    {
                        SelectedEntity target = this.selectEntity[i];
                        if (target.Entity.GetType() == typeof(PolygonMesh))
                        {
                            PolygonMesh polygonMesh = target.Entity as PolygonMesh;

                            uint GroupID;
                            // As in DivideToFace, every part of one mesh gets the mesh's nonzero
                            // GroupID or one new ID, so the parts stay grouped together.
                            if (polygonMesh.GroupID != 0)
                            {
                                GroupID = polygonMesh.GroupID;
                            }
                            else
                            {
                                GroupID = this.GetNewGroupID();
                            }

                            ValleLia.Math.PolygonMesh newMesh = polygonMesh.GetShape();
                            // CheckFaceEdge runs before DivideEachObject. Each mesh that
                            // DivideEachObject yields becomes a new PolygonMesh entity with the
                            // source's settings and the shared group.
                            newMesh.CheckFaceEdge();
                            foreach (ValleLia.Math.PolygonMesh divideMesh in newMesh.DivideEachObject())
                            {
                                PolygonMesh newPolygonMesh = (PolygonMesh)this.CreateEntity(typeof(PolygonMesh));

                                //BIM属性一致
                                newPolygonMesh.LayerID = polygonMesh.LayerID;
                                newPolygonMesh.LayoutID = polygonMesh.LayoutID;
                                newPolygonMesh.PenColor = polygonMesh.PenColor;
                                newPolygonMesh.PenPattern = polygonMesh.PenPattern;
                                newPolygonMesh.PenWidth = polygonMesh.PenWidth;
                                newPolygonMesh.Paint = polygonMesh.Paint;
                                newPolygonMesh.HatchStyle = polygonMesh.HatchStyle;
                                newPolygonMesh.HatchPitch = polygonMesh.HatchPitch;
                                newPolygonMesh.HatchWidth = polygonMesh.HatchWidth;
                                newPolygonMesh.CGColor = polygonMesh.CGColor;
                                newPolygonMesh.GroupID = GroupID;
                                newPolygonMesh.BaseFloor = polygonMesh.BaseFloor;

                                newPolygonMesh.SetShape(divideMesh);
                            }

                            // The source is deleted after the loop whether or not DivideEachObject
                            // yielded any parts.
                            polygonMesh.Delete();
                        }
                    }
                    break;
            }

            // Commits the updates from whichever branch ran, then ends the command.
            // FaceDirectionFix, FaceReverseAll and the two divide operations still reach this
            // point when the selection holds no PolygonMesh, having changed nothing.
            this.FlushUpdateEntities();
            this.CommandEnd();
        }
    }
}
