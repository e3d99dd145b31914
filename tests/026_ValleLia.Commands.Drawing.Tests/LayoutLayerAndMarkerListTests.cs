using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tests;
using Xunit;
using Layout = ValleLia.Entities.Drawing.Layout;
using LayoutOrder = ValleLia.Entities.Drawing.LayoutOrder;

namespace ValleLia.Commands.Drawing.Tests
{
    /// <summary>
    /// Deleting a layout that the stored tab order lacks, the bordered rows of the layer list
    /// that the layers dialog writes to Excel, and reading a marker file into a drawing whose
    /// marker list still names a deleted marker.
    /// </summary>
    public class LayoutLayerAndMarkerListTests
    {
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

        private static IEnumerable<ValleLia.Entities.Drawing.Marker> Markers(Document doc)
        {
            return doc.Database.FindEntities(typeof(ValleLia.Entities.Drawing.Marker)).Values.Cast<ValleLia.Entities.Drawing.Marker>();
        }

        /// <summary>
        /// A layout missing from the stored tab order is deleted and the order is left as it is,
        /// instead of the command failing once the layout is already gone.
        /// </summary>
        [Fact]
        public void ALayoutMissingFromTheTabOrderIsDeleted()
        {
            IdleMainForm.Install();
            Database database = new Database((ValleLia.Databases.Document)null);
            database.BeginBackup("Test");
            Layout first = (Layout)database.CreateEntity(typeof(Layout));
            Layout second = (Layout)database.CreateEntity(typeof(Layout));
            LayoutOrder order = (LayoutOrder)database.CreateEntity(typeof(LayoutOrder));
            order.Order = new[] { first.ID };
            database.EndBackup(false, true, false);

            string[] cmd = "Cmd.Drawing.LayoutDelete".Split('.');
            Command command = Command.CreateInstance(cmd);
            Assert.True(command.Initialize(cmd, new[] { "", second.ID.ToString() }, null, database, new SelectEntity()));
            command.Start();
            command.End();

            Assert.Null(database.FindEntity(second.ID));
            Assert.NotNull(database.FindEntity(first.ID));
            Assert.Equal(new[] { first.ID }, order.Order);
        }

        /// <summary>
        /// Every cell of the layer list gets its borders: the list's cells have no top border, and
        /// the inner cells copy that style.
        /// </summary>
        [Fact]
        public void TheLayerListRowsAreBordered()
        {
            TheProgram.NewDrawing();
            using (var dialog = new LayersSettingDialog())
            {
                dialog.Colors = ValleLia.Application.ColorSettings.DisplayColors;
                var rows = new List<List<string>> { new List<string> { "G", "", "A", "一般" } };
                var result = (IList)typeof(LayersSettingDialog).GetMethod("GetLayerListTextWithWriteCellData", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(dialog, new object[] { rows, new List<int>() });

                var row = (IList)Assert.Single(result);
                Assert.Equal(4, row.Count);
                foreach (object cell in row)
                {
                    object style = cell.GetType().GetField("Style").GetValue(cell);
                    Assert.Null(style.GetType().GetProperty("Top").GetValue(style));
                    Assert.NotNull(style.GetType().GetProperty("Bottom").GetValue(style));
                }
            }
        }

        /// <summary>
        /// A marker saved to a marker file is read back (its choice confirmed) into the drawing
        /// after the marker itself was deleted from the drawing while the marker list still names
        /// it: the marker is read in again.
        /// </summary>
        [Fact]
        public void AMarkerFileIsReadWhileTheListNamesADeletedMarker()
        {
            Document doc = TheProgram.NewDrawing();
            Application.UserInfo.CommandDispName = "検査者";
            TheProgram.MainForm.OnCommand("Main.MarkerBar|True");
            WithForms(f =>
            {
                if (f is MarkerAddDlg dialog && dialog.Visible)
                {
                    dialog.DialogResult = DialogResult.OK;
                    dialog.Close();
                }
            }, () => typeof(MarkerPanel).GetMethod("MarkerAddButton_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(doc.Database.MarkerPanel, new object[] { null, EventArgs.Empty }));
            ValleLia.Entities.Drawing.Marker marker = Assert.Single(Markers(doc));
            string guid = marker.GUID;
            string file = Path.Combine(Path.GetTempPath(), "LayoutLayerAndMarkerListTests.RebroMarker");
            doc.OnCommand("Cmd.Drawing.Marker.Save|" + file + "|" + marker.ID);
            doc.Database.BeginBackup("Delete");
            doc.Database.DeleteEntity(marker.ID);
            doc.Database.EndBackup(false, true, false);
            Assert.Empty(Markers(doc));

            WithForms(f =>
            {
                if (f is MarkerSelectDialog dialog && dialog.Visible)
                {
                    dialog.DialogResult = DialogResult.OK;
                    dialog.Close();
                }
            }, () => doc.OnCommand("Cmd.Drawing.Marker.Load|" + file));

            Assert.Equal(guid, Assert.Single(Markers(doc)).GUID);
        }
    }
}
