using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using Xunit;

namespace ValleLia.Commands.DWGdirect.Tests
{
    using Point = ValleLia.Math.Point;

    public class Export3DTests
    {
        private static SteelOfHType Steel(Database db, uint layerID, double x)
        {
            SteelOfHType steel = (SteelOfHType)db.CreateEntity(typeof(SteelOfHType));
            steel.Vector = new Point(1, 0, 0);
            steel.YVector = new Point(0, 1, 0);
            steel.HeightA = 200; steel.HeightB = 100; steel.ThicknessA = 5.5; steel.ThicknessB = 8;
            steel.Depth = 1000;
            steel.BasePoint = new Point(x, 0, 100);
            steel.LayerID = layerID;
            return steel;
        }

        /// <summary>
        /// Only entities on layers with an export name are written, each as the mesh of its box on
        /// that name; a poly mesh shares the box's 8 corners, separate faces give each of the 12
        /// triangles its own 3 vertices, and the divide level splits each face further.
        /// </summary>
        [Fact]
        public void EntitiesOnKeptLayersBecomeMeshesOfTheirBoxes()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            db.Layers.AddLayer(new Layer { ID = 1, Name = "A", PenColor = 1 });
            db.Layers.AddLayer(new Layer { ID = 2, Name = "B", PenColor = 3 });
            Steel(db, 1, 0);
            Steel(db, 2, 5000);
            Dictionary<uint, string> names = new Dictionary<uint, string> { { 1, "EXPORT-A" } };

            DwgPdfWriter.Model3D model = new Export3D().CreateModel(db, names, true, false, 1);
            DwgPdfWriter.Model3D.Mesh mesh = Assert.Single(model.Meshes);
            Assert.Equal("EXPORT-A", mesh.Layer);
            Assert.Equal(db.Colors[1].Color, mesh.Color);
            Assert.Equal(8, mesh.Vertices.Count);
            Assert.Equal(12, mesh.Triangles.Count);
            foreach (double[] v in mesh.Vertices)
                Assert.True(v[0] > -501 && v[0] < 501, v[0].ToString());

            mesh = Assert.Single(new Export3D().CreateModel(db, names, false, false, 1).Meshes);
            Assert.Equal(36, mesh.Vertices.Count);

            mesh = Assert.Single(new Export3D().CreateModel(db, names, true, false, 2).Meshes);
            Assert.Equal(48, mesh.Triangles.Count);
            Assert.Equal(26, mesh.Vertices.Count);
        }
    }
}
