using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Entities.General.Rectangle;

namespace ValleLia.Commands.General.Tests
{
    /// <summary>
    /// General command repairs: the parity placement's Back, the drawing-info target
    /// around a text link, the corner fillet of a rectangle too small for it, the steel size a
    /// script names, and the base floor the system diagram falls back to.
    /// </summary>
    public class ParityLinkFilletAndScriptTests
    {
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static Text NewText(Database db, Point at)
        {
            Text text = (Text)db.CreateEntity(typeof(Text));
            text.StringFormat = "ABC";
            text.Size = 5;
            text.FontRatio = 1;
            text.BasePoint = at;
            return text;
        }

        private static SelectedPoint At(Point point)
        {
            return new SelectedPoint { Point = point, Normal = Point.ZVector, Vector = Point.XVector };
        }

        /// <summary>
        /// TextPlacementParity: a first point picked, then Back to the text selection and Enter
        /// again, the next pick is a new first point; the command waits for the second instead of
        /// spreading the text from the point picked before Back.
        /// </summary>
        [Fact]
        public void ParityAfterBackStartsAgainFromTheFirstPoint()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            Layout layoutEntity = (Layout)db.CreateEntity(typeof(Layout));
            Text text = NewText(db, new Point(10, 0, 0));
            db.EndBackup(false, false, false);

            string[] cmd = "Cmd.General.TextPlacementParity".Split('.');
            TextPlacementParity command = Assert.IsType<TextPlacementParity>(Command.CreateInstance(cmd));
            SelectEntity selection = new SelectEntity();
            Assert.True(command.Initialize(cmd, new[] { "Cmd.General.TextPlacementParity" }, doc, db, selection));
            command.Start();
            selection.Add(text, doc.get_Layout(layoutEntity.ID), null);
            command.OnEnter();
            SelectPoint select = Assert.IsType<SelectPoint>(command.SelectItem);
            select.Items.Add(At(new Point(100, 0, 0)));
            command.OnSelectChangedPoint();

            command.OnBack();
            Assert.Same(selection, command.SelectItem);
            command.OnEnter();
            Assert.Same(select, command.SelectItem);
            select.Items.Add(At(new Point(0, 0, 0)));
            command.OnSelectChangedPoint();

            Assert.Same(select, command.SelectItem);
            Assert.Equal(1, select.Count);
            Assert.True(((Text)db.FindEntity(text.ID)).BasePoint.IsNear(new Point(10, 0, 0)));
            command.End();
        }

        /// <summary>
        /// TextCreate: a link in the text box whose element is no longer in the drawing opens no
        /// dialog and leaves the drawing's drawing-info target as it was, instead of switched off.
        /// </summary>
        [Fact]
        public void LinkToAMissingElementKeepsTheDrawingInfoTarget()
        {
            Document doc = TheProgram.NewDrawing();
            string[] cmd = "Cmd.General.TextCreate".Split('.');
            TextCreate command = Assert.IsType<TextCreate>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { "Cmd.General.TextCreate" }, doc, doc.Database, TheProgram.Selection(doc)));
            command.Start();
            DocumentSettings.DrawingInfoTargets target = command.DrawingInfoTarget;
            Assert.NotEqual(DocumentSettings.DrawingInfoTargets.None, target);

            var link = new ValleLia.Forms.Controls.TextLinkBox { onLinkPropertyID = "Name", onLinkEntityID = 0x7FFFFFFF };
            typeof(TextCreate).GetMethod("LinkParameterClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(command, new object[] { link, System.EventArgs.Empty });

            Assert.Equal(target, command.DrawingInfoTarget);
            command.End();
        }

        /// <summary>
        /// A fillet whose radius is at least half the rectangle's shorter side is refused for that
        /// rectangle (as for a cube): the rectangle stays and no arcs or sides are made.
        /// </summary>
        [Fact]
        public void FilletTooLargeForARectangleKeepsTheRectangle()
        {
            Document doc = TheProgram.NewDrawing();
            Database db = doc.Database;
            db.BeginBackup("Test");
            Layout layoutEntity = (Layout)db.CreateEntity(typeof(Layout));
            Rectangle rectangle = (Rectangle)db.CreateEntity(typeof(Rectangle));
            rectangle.BasePoint = new Point(0, 0, 0);
            rectangle.Width = 100;
            rectangle.Height = 40;
            db.EndBackup(false, false, false);
            TheProgram.Selection(doc).Add(rectangle, doc.get_Layout(layoutEntity.ID), null);

            string[] cmd = "Cmd.General.TrimmingRadius.Arc".Split('.');
            TrimmingRadius command = Assert.IsType<TrimmingRadius>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { "Cmd.General.TrimmingRadius" }, doc, doc.Database, TheProgram.Selection(doc)));
            command.Start();
            Field<TrimmingRadiusPanel>(command, "panel").Radius = 30;
            TheProgram.CloseMessageBoxes(() => command.OnEnter());

            Assert.NotNull(db.FindEntity(rectangle.ID));
            Assert.Empty(db.FindEntities(typeof(Arc)).Values.Cast<DbEntity>());
            Assert.Empty(db.FindEntities(typeof(Line)).Values.Cast<DbEntity>());
        }

        /// <summary>
        /// The size a script names is selected in the size list, where user sizes stand sorted
        /// among the default ones: a user size after the defaults, a default after a user size, and
        /// the nearest default to a size that is not in the list.
        /// </summary>
        [Fact]
        public void ScriptSizeSelectsThatSizeAmongUserSizes()
        {
            TheProgram.NewDrawing();
            List<SteelSizeTable.Item> table = Application.SteelSizeTable.HTypeItems;
            var saved = table.ToList();
            try
            {
                table.Clear();
                foreach (double h in new[] { 100.0, 150.0, 200.0 })
                    table.Add(new SteelSizeTable.Item { H = h, B = h, T1 = 6, T2 = 8, IsDefault = true });
                Application.SteelSizeTable.AddHTypeItem(125, 125, 6, 8, 0);
                Application.SteelSizeTable.AddHTypeItem(250, 250, 6, 8, 0);

                using (var panel = new SteelCreatePanel())
                {
                    panel.SetSteelType(1);
                    panel.SetSteelSizeForRebroScript(new[] { 250.0, 250, 6, 8 });
                    Assert.Equal(250, panel.SelectedItem.H);
                    panel.SetSteelSizeForRebroScript(new[] { 150.0, 150, 6, 8 });
                    Assert.Equal(150, panel.SelectedItem.H);
                    panel.SetSteelSizeForRebroScript(new[] { 190.0, 190, 6, 8 });
                    Assert.Equal(200, panel.SelectedItem.H);
                }
            }
            finally
            {
                table.Clear();
                table.AddRange(saved);
            }
        }

        /// <summary>
        /// With a floor row that has a height but no name, the base floor falls back to the bottom
        /// named floor of the list instead of to nothing.
        /// </summary>
        [Fact]
        public void BaseFloorFallsBackToTheBottomNamedFloor()
        {
            TheProgram.NewDrawing();
            using (var dialog = new SystemDiagramCreateDlg(null))
            {
                dialog.FloorSetting = new List<SystemDiagramColumnFormatSetting>
                {
                    new SystemDiagramColumnFormatSetting { FloorName = "1F", FloorHeight = 3000, FloorWidthClass = SystemDiagramCreatePanel.FloorWidthClassList.Full },
                    new SystemDiagramColumnFormatSetting { FloorName = "", FloorHeight = 3000, FloorWidthClass = SystemDiagramCreatePanel.FloorWidthClassList.Full },
                    new SystemDiagramColumnFormatSetting { FloorName = "RF", FloorHeight = 0, FloorWidthClass = SystemDiagramCreatePanel.FloorWidthClassList.None },
                };
                typeof(SystemDiagramCreateDlg).GetMethod("UpdateBaseFloorComboBox", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, null);

                var box = Field<ValleLia.Forms.Controls.ComboBoxWithHeadline>(dialog, "comboBoxGLBaseFloor");
                Assert.Equal(new object[] { "RF", "1F" }, box.Items.Cast<object>().ToArray());
                Assert.Equal("1F", box.Text);
            }
        }
    }
}
