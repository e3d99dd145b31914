using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using Xunit;

namespace ValleLia.Commands.JWWdirect.Tests
{
    using Point = ValleLia.Math.Point;

    public class JWWRoundTripTests : IDisposable
    {
        private static readonly FieldInfo mainForm = typeof(ValleLia.Application).GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Static);
        private static Type windowType;
        private readonly object previousWindow;
        private readonly System.Windows.Forms.Form window;

        /// <summary>
        /// Text is measured on the main window's graphics (Setting.CreateDrawingData), so each test
        /// gives the program a bare window for its run: a class made here that derives from the main
        /// form and answers every abstract member with nothing.
        /// </summary>
        public JWWRoundTripTests()
        {
            previousWindow = mainForm.GetValue(null);
            if (previousWindow != null)
                return;
            if (windowType == null)
                windowType = CreateWindowType(mainForm.FieldType);
            window = (System.Windows.Forms.Form)Activator.CreateInstance(windowType);
            mainForm.SetValue(null, window);
        }

        public void Dispose()
        {
            mainForm.SetValue(null, previousWindow);
            if (window != null)
                window.Dispose();
        }

        private static Type CreateWindowType(Type baseType)
        {
            ModuleBuilder module = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("JWWTestWindow"), AssemblyBuilderAccess.Run).DefineDynamicModule("JWWTestWindow");
            TypeBuilder type = module.DefineType("TestMainForm", TypeAttributes.Public | TypeAttributes.Class, baseType);
            foreach (MethodInfo m in baseType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(m => m.IsAbstract))
            {
                MethodBuilder b = type.DefineMethod(m.Name, (m.Attributes & ~MethodAttributes.Abstract & ~MethodAttributes.NewSlot) | MethodAttributes.Virtual,
                    m.ReturnType, m.GetParameters().Select(p => p.ParameterType).ToArray());
                ILGenerator il = b.GetILGenerator();
                if (m.ReturnType != typeof(void))
                {
                    LocalBuilder result = il.DeclareLocal(m.ReturnType);
                    il.Emit(OpCodes.Ldloc, result);
                }
                il.Emit(OpCodes.Ret);
                type.DefineMethodOverride(b, m);
            }
            return type.CreateType();
        }

        private static string TempFile()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jww");
        }

        /// <summary>
        /// A layout's lines, arcs and text, written by the export command (a batch run: the layout,
        /// then the settings) and read back by the import command (an external run), come back the
        /// same; a line shorter than 0.01 is not written.
        /// </summary>
        [Fact]
        public void LinesArcsAndTextComeBackFromTheFile()
        {
            Database db = new Database((ValleLia.Databases.Document)null);
            db.BeginBackup("Test");
            var layout = (ValleLia.Entities.Drawing.Layout)db.CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
            db.Layers.AddLayer(new Layer { ID = 1, Name = "A", PenColor = 1, PenWidth = 1, PenPattern = 1 });

            Line line = (Line)db.CreateEntity(typeof(Line));
            line.LayerID = 1;
            line.LayoutID = layout.ID;
            line.StartPoint = new Point(10, 20, 0);
            line.EndPoint = new Point(110, 70, 0);
            Line dot = (Line)db.CreateEntity(typeof(Line));
            dot.LayerID = 1;
            dot.LayoutID = layout.ID;
            dot.StartPoint = new Point(300, 300, 0);
            dot.EndPoint = new Point(300.005, 300, 0);

            Arc arc = (Arc)db.CreateEntity(typeof(Arc));
            arc.LayerID = 1;
            arc.LayoutID = layout.ID;
            arc.Normal = Point.ZVector;
            arc.Vector = Point.XVector;
            arc.CenterPoint = new Point(200, 100, 0);
            arc.Radius = 30;
            arc.StartAngle = 30;
            arc.SweepAngle = 120;

            Text text = (Text)db.CreateEntity(typeof(Text));
            text.LayerID = 1;
            text.LayoutID = layout.ID;
            text.StringFormat = "ABC";
            text.Size = 5;
            text.FontRatio = 1;
            text.BasePoint = new Point(50, 150, 0);
            db.EndBackup(false, true, false);

            string path = TempFile();
            try
            {
                string[] cmd = "Cmd.JWWdirect.Export".Split('.');
                Command export = Command.CreateInstance(cmd);
                // path, layout, version, paint, pictures inside, no SXF, no-SXF by width, divide level,
                // origin at the picked point (none: the paper's 0,0), flow direction, file name format, overwrite
                Assert.Equal(0, export.BatchRun(cmd, new[] { "", path, layout.ID.ToString(), "700", "false", "false", "false", "false", "3", "Origin", "false", "", "true" }, null, db));

                Database db2 = new Database((ValleLia.Databases.Document)null);
                cmd = "Cmd.JWWdirect.Import".Split('.');
                Assert.True(Command.CreateInstance(cmd).ExternalRun(cmd, new[] { "", path }, db2));

                Line line2 = Assert.Single(db2.Entities.OfType<Line>());
                Assert.True(line2.StartPoint.IsNear(line.StartPoint), line2.StartPoint.ToString());
                Assert.True(line2.EndPoint.IsNear(line.EndPoint), line2.EndPoint.ToString());

                Arc arc2 = Assert.Single(db2.Entities.OfType<Arc>());
                Assert.True(arc2.CenterPoint.IsNear(arc.CenterPoint), arc2.CenterPoint.ToString());
                Assert.Equal(30, arc2.Radius, 6);
                Assert.Equal(30, arc2.StartAngle, 6);
                Assert.Equal(120, arc2.SweepAngle, 6);

                Text text2 = Assert.Single(db2.Entities.OfType<Text>());
                Assert.Equal("ABC", text2.String);
                Assert.Equal(5, text2.Size, 6);
                Assert.Equal(0, text2.Angle, 6);
                // The text starts where it did: its base point is the named point of the text box,
                // left side, 0, 1/2 or 1 text height above the start.
                int place = (int)ValleLia.Drawing.Text.Setting.Plain(text2.BaseAlignment);
                Assert.Equal(0, place % 3);
                Assert.Equal(50, text2.BasePoint.X, 6);
                Assert.Equal(150, text2.BasePoint.Y - 5 * 0.5 * (place / 3), 6);
                Assert.Equal(line2.LayerID, text2.LayerID);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Told not to take hidden layers, the import skips what lies on a layer or layer group whose
        /// state is 0 (hidden) and takes the rest.
        /// </summary>
        [Fact]
        public void HiddenLayersAreLeftOutWhenAsked()
        {
            JWWSystemServices jss = new JWWSystemServices("save");
            jss.LayerGroups[0].Layers[1].State = 0;
            jss.LayerGroups[2].GState = 0;
            foreach (int[] gl in new[] { new[] { 0, 0 }, new[] { 0, 1 }, new[] { 2, 0 } })
            {
                JWWLine l = new JWWLine();
                l.GLayerID = gl[0];
                l.LayerID = gl[1];
                l.StartPoint = new Point(0, 10 * gl[0] + gl[1], 0);
                l.EndPoint = new Point(100, 10 * gl[0] + gl[1], 0);
                jss.Entities.Add(l);
            }
            string path = TempFile();
            try
            {
                jss.Save(path);
                string[] cmd = "Cmd.JWWdirect.Import".Split('.');

                Database all = new Database((ValleLia.Databases.Document)null);
                Assert.True(Command.CreateInstance(cmd).ExternalRun(cmd, new[] { "", path }, all));
                Assert.Equal(3, all.Entities.OfType<Line>().Count());

                Database shown = new Database((ValleLia.Databases.Document)null);
                // scale, rotation, view (none: the paper), leave hidden layers out
                Assert.True(Command.CreateInstance(cmd).ExternalRun(cmd, new[] { "", path, "1", "0", "", "true" }, shown));
                Line kept = Assert.Single(shown.Entities.OfType<Line>());
                Assert.Equal(0, kept.StartPoint.Y, 6);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Lines of one layer and pen that meet end to end come in as one polyline (closed when the
        /// chain returns to its start, without the points it runs straight through); a line that
        /// meets none stays a line.
        /// </summary>
        [Fact]
        public void LinesMeetingEndToEndBecomeOnePolyline()
        {
            JWWSystemServices jss = new JWWSystemServices("save");
            Point[] square = { new Point(0, 0, 0), new Point(50, 0, 0), new Point(100, 0, 0), new Point(100, 100, 0), new Point(0, 100, 0) };
            for (int i = 0; i < square.Length; ++i)
            {
                JWWLine l = new JWWLine();
                // Drawn in either direction.
                l.StartPoint = i % 2 == 0 ? square[i] : square[(i + 1) % square.Length];
                l.EndPoint = i % 2 == 0 ? square[(i + 1) % square.Length] : square[i];
                jss.Entities.Add(l);
            }
            JWWLine apart = new JWWLine();
            apart.StartPoint = new Point(200, 0, 0);
            apart.EndPoint = new Point(300, 0, 0);
            jss.Entities.Add(apart);
            string path = TempFile();
            try
            {
                jss.Save(path);
                string[] cmd = "Cmd.JWWdirect.Import".Split('.');
                Database db = new Database((ValleLia.Databases.Document)null);
                Assert.True(Command.CreateInstance(cmd).ExternalRun(cmd, new[] { "", path }, db));

                Polyline polyline = Assert.Single(db.Entities.OfType<Polyline>());
                Assert.True(polyline.Closed);
                Assert.Equal(4, polyline.Points.Count);
                Line line = Assert.Single(db.Entities.OfType<Line>());
                Assert.Equal(200, line.StartPoint.X, 6);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
