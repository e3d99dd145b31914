using System.Reflection;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;
using Point = ValleLia.Math.Point;
using PointF = ValleLia.Math.PointF;

namespace ValleLia.Commands.Architecture.Tests
{
    public class FireCompartmentPartsCreateAutoDrawingTests
    {
        // An imported IFC wall: a 200 x 4000 x 3000 box mesh of class IfcWall with the given material name.
        private static void AddIfcWall(Database db, string materialName)
        {
            PointF[] c = new PointF[8];
            for (int i = 0; i < 8; i++)
            {
                c[i] = new PointF(new Point((i & 1) * 200, (i >> 1 & 1) * 4000, (i >> 2) * 3000));
            }
            var shape = new ValleLia.Math.PolygonMesh();
            shape.AddVertexAndFace(c[0], c[2], c[3], c[1]);
            shape.AddVertexAndFace(c[4], c[5], c[7], c[6]);
            shape.AddVertexAndFace(c[0], c[1], c[5], c[4]);
            shape.AddVertexAndFace(c[2], c[6], c[7], c[3]);
            shape.AddVertexAndFace(c[0], c[4], c[6], c[2]);
            shape.AddVertexAndFace(c[1], c[3], c[7], c[5]);
            var info = new IfcInformation();
            info.SetIfcEntityClassAndTypeClass("Wall(IfcWall)", "", IfcSchemaVersionInfo.Versions.IFC4);
            db.BeginBackup("Test");
            var mesh = (ValleLia.Entities.General.PolygonMesh)db.CreateEntity(typeof(ValleLia.Entities.General.PolygonMesh));
            mesh.SetShape(shape);
            mesh.SetIfcInformation(info);
            mesh.WallMaterialName = materialName;
            db.EndBackup(false, false, false);
        }

        // The command as its start creates it, on the program's new drawing.
        private static FireCompartmentPartsCreateAutoDrawing Start(out Database db)
        {
            Document doc = TheProgram.NewDrawing();
            db = doc.Database;
            string id = "Cmd.Architecture.FireCompartmentPartsCreateAutoDrawing";
            string[] cmd = id.Split('.');
            var command = Assert.IsType<FireCompartmentPartsCreateAutoDrawing>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { id }, doc, db, TheProgram.Selection(doc)));
            return command;
        }

        /// <summary>
        /// The wall material of a penetration point: an IFC wall mesh without a material name does
        /// not count, so the material stays "All", or comes from a wall mesh that has one.
        /// </summary>
        [Fact]
        public void IfcWallWithoutMaterialLeavesTheMaterialAll()
        {
            Database db;
            FireCompartmentPartsCreateAutoDrawing command = Start(out db);
            MethodInfo setWallMaterial = typeof(FireCompartmentPartsCreateAutoDrawing).GetMethod("SetWallMaterial", BindingFlags.NonPublic | BindingFlags.Instance);
            var targetInfo = new FireCompartmentPenetrationItem.TargetInfo();
            Point point = new Point(100, 2000, 1500);

            AddIfcWall(db, "");
            setWallMaterial.Invoke(command, new object[] { point, targetInfo });
            Assert.Equal("All", targetInfo.StructureMaterial);

            AddIfcWall(db, "RC wall");
            setWallMaterial.Invoke(command, new object[] { point, targetInfo });
            Assert.Equal("RC wall", targetInfo.StructureMaterial);
        }

        /// <summary>
        /// A penetration point inside an H steel beam (the type FrameCreate gives an H beam) takes
        /// the beam material "H steel beam", which the penetration settings offer for beams.
        /// </summary>
        [Fact]
        public void HBeamGivesTheSteelBeamMaterial()
        {
            Database db;
            FireCompartmentPartsCreateAutoDrawing command = Start(out db);
            db.BeginBackup("Test");
            var beam = (ValleLia.Entities.Architecture.ABeam)db.CreateEntity(typeof(ValleLia.Entities.Architecture.ABeam));
            beam.Type = ValleLia.Entities.Architecture.ABeam.BeamType.HType;
            beam.Vector = Point.XVector;
            beam.Normal = Point.ZVector;
            beam.Length = 6000;
            beam.BreadthOfBeam = 300;
            beam.BackOfBeam = 600;
            beam.BasePoint = new Point(0, 0, 3000);
            db.EndBackup(false, false, false);
            var targetInfo = new FireCompartmentPenetrationItem.TargetInfo();

            object found = typeof(FireCompartmentPartsCreateAutoDrawing).GetMethod("SetBeamMaterial", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(command, new object[] { new Point(3000, 0, 2700), targetInfo, null });

            Assert.True((bool)found);
            Assert.Equal("H steel beam", targetInfo.StructureMaterial);
        }
    }
}
