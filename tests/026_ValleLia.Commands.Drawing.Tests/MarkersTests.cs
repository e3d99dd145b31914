using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tests;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing.Tests
{
    /// <summary>The viewer's drawing markers, from the marker bar as its buttons run them.</summary>
    public class MarkersTests
    {
        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>Runs the action while a timer on this thread hands each open form to onForm.</summary>
        private static void WithForms(Action<Form> onForm, Action action)
        {
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) => System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList().ForEach(onForm);
                timer.Start();
                action();
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>The marker bar's add button; the add dialog it opens takes the comment and OK.</summary>
        private static ValleLia.Entities.Drawing.Marker AddMarker(Document doc, string comment)
        {
            TheProgram.MainForm.OnCommand("Main.MarkerBar|True");
            MarkerPanel panel = doc.Database.MarkerPanel;
            WithForms(f =>
            {
                if (f is MarkerAddDlg dialog && dialog.Visible)
                {
                    ((Control)Field(dialog, "commentTextBox")).Text = comment;
                    dialog.DialogResult = DialogResult.OK;
                    dialog.Close();
                }
            }, () => typeof(MarkerPanel).GetMethod("MarkerAddButton_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { null, EventArgs.Empty }));
            return Assert.Single(doc.Database.FindEntities(typeof(ValleLia.Entities.Drawing.Marker)).Values.Cast<ValleLia.Entities.Drawing.Marker>());
        }

        /// <summary>A cloud marker of two picks (the command the add dialog's cloud button starts), ended with Enter.</summary>
        private static void DrawCloud(Document doc, uint markerID)
        {
            doc.OnCommand("Cmd.General.CloudMarkCreate.Marker|" + markerID);
            Command command = TheProgram.ActiveCommand(doc);
            foreach (Point point in new[] { new Point(0, 0, 0), new Point(2000, 1000, 0) })
            {
                ((SelectPoint)command.SelectItem).Items.Add(new SelectedPoint { Point = point, Normal = Point.ZVector, Vector = Point.XVector, Layout = command.CurrentLayout });
                command.OnSelectChangedPoint();
            }
            command.OnEnter();
        }

        /// <summary>
        /// The add button makes a marker whose comment carries the user's display name and the
        /// text typed in the dialog, and the bar lists it; painting its row draws the condition
        /// buttons, whose images the program lacks (blank).
        /// </summary>
        [Fact]
        public void MarkerIsAddedWithTheUsersComment()
        {
            Document doc = TheProgram.NewDrawing();
            Application.UserInfo.CommandDispName = "検査者";
            ValleLia.Entities.Drawing.Marker marker = AddMarker(doc, "配管の干渉を確認");

            var comment = Assert.Single(marker.Comments);
            Assert.Equal("検査者", comment.Author);
            Assert.Equal("配管の干渉を確認", comment.CommentText);
            var grid = (DataGridView)Field(doc.Database.MarkerPanel, "dataGridViewMarkers");
            Assert.Equal(1, grid.Rows.Count);
            using (var bitmap = new Bitmap(grid.Width, grid.Height))
            {
                grid.DrawToBitmap(bitmap, new Rectangle(0, 0, grid.Width, grid.Height));
            }
        }

        /// <summary>
        /// A layer that leaves the drawing, and one that a command makes (the cloud marker's layer,
        /// once the drawing lacks it), leave and join the layer bar at the next idle.
        /// </summary>
        [Fact]
        public void LayerBarListsTheLayerACommandMakes()
        {
            Document doc = TheProgram.NewDrawing();
            TheProgram.MainForm.OnCommand("Main.LayerBar");
            var grid = (DataGridView)Field(doc.LayersPanel, "dataGridView");
            Func<string[]> listed = () => grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].Value).ToArray();
            var cloudLayer = doc.Database.FindEntities(typeof(ValleLia.Entities.Drawing.Layer)).Values
                .Cast<ValleLia.Entities.Drawing.Layer>().Single(layer => layer.Name == "図面マーカー(雲)");
            doc.Database.BeginBackup("Delete");
            doc.Database.DeleteEntity(cloudLayer.ID);
            doc.Database.EndBackup(false, true, false);
            doc.Idle();
            Assert.DoesNotContain("図面マーカー(雲)", listed());

            DrawCloud(doc, 0);
            doc.Idle();
            Assert.Contains("図面マーカー(雲)", listed());
        }

        /// <summary>
        /// A marker with its cloud, saved to a marker file (Cmd.Drawing.Marker.Save, as MarkerSave
        /// sends it) and read into another drawing (Load, its marker choice confirmed): the marker
        /// keeps its comment and its cloud, and the bar lists it.
        /// </summary>
        [Fact]
        public void MarkersAreSavedAndReadBack()
        {
            Document doc = TheProgram.NewDrawing();
            Application.UserInfo.CommandDispName = "検査者";
            ValleLia.Entities.Drawing.Marker marker = AddMarker(doc, "雲の範囲");
            DrawCloud(doc, marker.ID);
            string file = Path.Combine(Path.GetTempPath(), "MarkersTests.RebroMarker");
            doc.OnCommand("Cmd.Drawing.Marker.Save|" + file + "|" + marker.ID);
            Assert.False(doc.Database.MarkerDirty);

            Document reopened = TheProgram.NewDrawing();
            TheProgram.MainForm.OnCommand("Main.MarkerBar|True");
            WithForms(f =>
            {
                if (f is MarkerSelectDialog dialog && dialog.Visible)
                {
                    dialog.DialogResult = DialogResult.OK;
                    dialog.Close();
                }
            }, () => reopened.OnCommand("Cmd.Drawing.Marker.Load|" + file));

            var loaded = Assert.Single(reopened.Database.FindEntities(typeof(ValleLia.Entities.Drawing.Marker)).Values.Cast<ValleLia.Entities.Drawing.Marker>());
            Assert.Equal(marker.GUID, loaded.GUID);
            Assert.Equal("雲の範囲", Assert.Single(loaded.Comments).CommentText);
            Assert.IsType<ValleLia.Entities.General.CloudMark>(reopened.Database.FindEntity(Assert.Single(loaded.GetLinkedListOnlyShape())));
            Assert.Equal(1, ((DataGridView)Field(reopened.Database.MarkerPanel, "dataGridViewMarkers")).Rows.Count);
        }
    }
}
