using System.Linq;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using Point = ValleLia.Math.Point;
using Line = ValleLia.Entities.General.Line;
using ValleLia.Tests;
using Xunit;

namespace ValleLia.Commands.Common.Tests
{
    /// <summary>
    /// Commands of this part that the viewer does not start itself, run on a new drawing as the
    /// document starts a command (Initialize, Start, End): a part's layer change skips a layer
    /// without a view suffix, and the cleanup replaces a lone group line by its polyline. The
    /// divide command's panels give the length back when division by point is chosen.
    /// </summary>
    public class PartsLayerCleanupAndDividePanelTests
    {
        private static Text NewText(Database db, Point at, uint layerID)
        {
            Text text = (Text)db.CreateEntity(typeof(Text));
            text.StringFormat = "A";
            text.Size = 5;
            text.FontRatio = 1;
            text.BasePoint = at;
            text.LayerID = layerID;
            return text;
        }

        private static T Start<T>(Document doc, string id, SelectEntity selection) where T : Command, new()
        {
            var command = new T();
            string[] args = id.Split('|');
            Assert.True(command.Initialize(args[0].Split('.'), args, doc, doc.Database, selection));
            command.Start();
            return command;
        }

        /// <summary>
        /// The layer change by a picked element moves each selected element to the picked part's
        /// layer of its own view ("Valve - 正面" to "Pump - 正面"); an element on a layer without a
        /// view suffix stays where it is, and the drawing's undo puts the moved one back.
        /// </summary>
        [Fact]
        public void PartsLayerChangeByElementSkipsALayerWithoutViewSuffix()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            Layout layoutEntity = (Layout)db.CreateEntity(typeof(Layout));
            uint[] layers = new[] { "Pump - 平面", "Pump - 正面", "Valve - 正面", "Misc" }.Select(name =>
            {
                Layer layer = (Layer)db.CreateEntity(typeof(Layer));
                layer.Name = name;
                return layer.ID;
            }).ToArray();
            Text pump = NewText(db, new Point(0, 0, 0), layers[0]);
            Text valve = NewText(db, new Point(10, 0, 0), layers[2]);
            Text misc = NewText(db, new Point(20, 0, 0), layers[3]);
            db.EndBackup(false, false, false);
            ValleLia.Drawing.Layout layout = doc.get_Layout(layoutEntity.ID);

            SelectEntity selection = TheProgram.Selection(doc);
            selection.Add(misc, layout, null);
            selection.Add(valve, layout, null);
            PartsLayerChange command = Start<PartsLayerChange>(doc, "Cmd.Common.PartsLayerChange.Entity", selection);
            selection.Add(pump, layout, null);
            command.OnSelectChangedEntity();
            command.End();

            Assert.Equal(layers[1], valve.LayerID);
            Assert.Equal(layers[3], misc.LayerID);

            // The document's own selection goes back to its property command, as after a command ends.
            typeof(SelectEntity).GetProperty("Command", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(selection, typeof(Document).GetField("propertyCommand", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(doc));
            TheProgram.MainForm.OnCommand("Doc.Undo");
            Assert.Equal(layers[2], ((Text)db.FindEntity(valve.ID)).LayerID);
        }

        /// <summary>
        /// The parts cleanup turns a lone line of a group into a polyline over the same two points
        /// and removes the line, so the segment is not drawn twice.
        /// </summary>
        [Fact]
        public void PartsCleanupReplacesALoneGroupLineByItsPolyline()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            Group group = (Group)db.CreateEntity(typeof(Group));
            Line line = (Line)db.CreateEntity(typeof(Line));
            line.StartPoint = new Point(0, 0, 0);
            line.EndPoint = new Point(100, 0, 0);
            line.GroupID = group.ID;
            db.EndBackup(false, false, false);

            TheProgram.CloseMessageBoxes(() => Start<PartsCleanup>(doc, "Cmd.Common.PartsCleanup", new SelectEntity()).End());

            Assert.True(db.FindEntity(line.ID) == null, "the line is still there");
            Polyline[] polylines = db.FindEntities(typeof(Polyline)).Values.Cast<Polyline>().ToArray();
            Assert.Equal(1, polylines.Length);
            Polyline polyline = polylines[0];
            Assert.True(polyline.StartPoint.IsNear(new Point(0, 0, 0)), polyline.StartPoint.ToString());
            Assert.True(polyline.EndPoint.IsNear(new Point(100, 0, 0)), polyline.EndPoint.ToString());
        }

        /// <summary>
        /// In the divide command's context panels, a choice of division by object made before the
        /// length panel is linked disables only its manual length; choosing division by point
        /// gives the manual length back and leaves the panel usable.
        /// </summary>
        [Fact]
        public void DividePanelChosenByPointLeavesTheLengthPanelUsable()
        {
            var select = new MeasureDividePanelSelect();
            var length = new MeasureDividePanelLength();
            select.SelectPoint = false;
            select.SetLengthPanel(length);
            Assert.False(length.EnabledManual);

            select.SelectPoint = true;

            Assert.True(length.Enabled);
            Assert.True(length.EnabledManual);
        }
    }
}
