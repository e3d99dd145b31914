using System;
using System.Collections;
using System.Collections.Generic;
using StringCollection = System.Collections.Specialized.StringCollection;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tests;
using ValleLia.Tools;
using Xunit;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility.Tests
{
    /// <summary>
    /// Choices a user makes in facility panels and dialogs: the connection shape and the tab
    /// control of the route command's context panel, the route and fitting boxes of the
    /// numbering command, the purpose order written by the master export; and the pieces the
    /// route-from-lines command joins.
    /// </summary>
    public class FacilityPanelChoiceTests
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, Members).GetValue(target);
        }

        // The context panel the route command shows for its other materials, over the command's
        // own setting panels; without an insulation panel (the tree holds no insulation lists).
        private static PipingCreateContextPanel2 NewContextPanel(PipingCreate command)
        {
            var layerPanel = (LayerPanel)typeof(PipingCreate).GetProperty("LayerPanel", Members).GetValue(command);
            return new PipingCreateContextPanel2((PipingCreatePanel)Field(command, "panel"),
                (PipingCreateSettingPanel)Field(command, "settingPanel"), (PipingCreateConditionPanel)Field(command, "conditionPanel"),
                (PipingCreateUpDnPanel)Field(command, "updnPanel"), (PipingCreateAngleSettingPanel)Field(command, "angleSettingPanel"),
                null, layerPanel, false, 0);
        }

        private static PipingCreate Start(Document doc)
        {
            string[] cmd = "Cmd.Facility.PipingCreate".Split('.');
            PipingCreate command = Assert.IsType<PipingCreate>(Command.CreateInstance(cmd));
            Assert.True(command.Initialize(cmd, new[] { "Cmd.Facility.PipingCreate" }, doc, doc.Database, TheProgram.Selection(doc)));
            command.Start();
            return command;
        }

        /// <summary>
        /// A vertical branch given as the T shape with no used shapes is stored as "T", which the
        /// command reads as a tee, not as an elbow.
        /// </summary>
        [Fact]
        public void VerticalBranchShapeWithoutUsedShapesIsStoredAsItIs()
        {
            Document doc = TheProgram.NewDrawing();
            PipingCreate command = Start(doc);
            using (PipingCreateContextPanel2 context = NewContextPanel(command))
            {
                context.SetFlatButton("T");
                Assert.Equal("T", context.GetVerticalRouteShapeType());
                context.SetFlatButton("DnL|UpL");
                Assert.Equal("DnL|UpL", context.GetVerticalRouteShapeType());
            }
            command.End();
        }

        /// <summary>
        /// The context panel cut to its small size and grown again lets its tabs be used again.
        /// </summary>
        [Fact]
        public void ContextPanelGrownAgainEnablesItsTabs()
        {
            Document doc = TheProgram.NewDrawing();
            PipingCreate command = Start(doc);
            using (PipingCreateContextPanel2 context = NewContextPanel(command))
            {
                var tabControl = (Control)Field(context, "tabControl");
                context.ResizeHeightToSmall();
                Assert.False(tabControl.Enabled);
                context.ResizeHeightToLarge();
                Assert.True(tabControl.Enabled);
            }
            command.End();
        }

        /// <summary>
        /// Route and fitting boxes the user clears are read as cleared while the panel's page is
        /// hidden, as the command reads and saves them when it starts and ends.
        /// </summary>
        [Fact]
        public void NumberingTargetBoxesAreReadWhileThePanelIsHidden()
        {
            TheProgram.NewDrawing();
            using (var page = new Panel { Visible = false })
            using (var panel = new RouteInfomationTextCreateFabricateApproachPanel("FabricateNumber"))
            {
                page.Controls.Add(panel);
                panel.CheckedRoute = false;
                panel.CheckedFitting = true;
                Assert.False(panel.CheckedRoute);
                Assert.True(panel.CheckedFitting);
            }
        }

        /// <summary>
        /// Exporting all purposes writes the drawing's order first, then the master's own
        /// purposes that the drawing does not hold: exported A,B over a master ordered C,A give
        /// A,B,C.
        /// </summary>
        [Fact]
        public void ExportOfAllPurposesKeepsTheMastersOtherPurposesInTheOrder()
        {
            TheProgram.NewDrawing();
            using (var dialog = new PurposeConfigureMasterExportDialog())
            {
                var exported = new PurposeOrder();
                exported.Add("A");
                exported.Add("B");
                var master = new PurposeCreateItem();
                master.PurposeOrder = new PurposeOrder();
                master.PurposeOrder.Add("C");
                master.PurposeOrder.Add("A");
                dialog.PurposeOrder = exported;
                dialog.ExportMode = 0;
                typeof(PurposeConfigureMasterExportDialog).GetField("purposeCreateItem", Members).SetValue(dialog, master);

                typeof(PurposeConfigureMasterExportDialog).GetMethod("SetOrder", Members).Invoke(dialog, new object[] { new StringCollection() });

                PurposeOrder order = master.PurposeOrder;
                Assert.Equal(new[] { "A", "B", "C" }, new[] { order[0], order[1], order[2] });
                Assert.Equal(3, order.Count);
            }
        }

        // A selected straight piece as the route-from-lines command reads it.
        private static object Piece(Type type, Point s, Point e)
        {
            object piece = Activator.CreateInstance(type);
            type.GetField("SPoint").SetValue(piece, s);
            type.GetField("EPoint").SetValue(piece, e);
            return piece;
        }

        /// <summary>
        /// Without a tolerance, two pieces on one line with a gap between them stay two pieces;
        /// pieces that meet end to end are still joined.
        /// </summary>
        [Fact]
        public void PiecesOnOneLineAreJoinedOnlyWhereTheyMeetWithoutTolerance()
        {
            TheProgram.NewDrawing();
            var command = new PipingCreateFromLines();
            using (var expansion = new PipingCreateFromLinesExpansionPanel(0))
            {
                expansion.IsExpansion = false;
                typeof(PipingCreateFromLines).GetField("expansionPanel", Members).SetValue(command, expansion);
                Type type = typeof(PipingCreateFromLines).GetNestedType("EntityToPointAttribute", BindingFlags.NonPublic);
                MethodInfo join = typeof(PipingCreateFromLines).GetMethod("JoinStraightLine", Members);

                var apart = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
                apart.Add(Piece(type, new Point(0, 0, 0), new Point(1000, 0, 0)));
                apart.Add(Piece(type, new Point(3000, 0, 0), new Point(4000, 0, 0)));
                join.Invoke(command, new object[] { apart });
                Assert.Equal(2, apart.Count);

                var meeting = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
                meeting.Add(Piece(type, new Point(0, 0, 0), new Point(1000, 0, 0)));
                meeting.Add(Piece(type, new Point(1000, 0, 0), new Point(2000, 0, 0)));
                join.Invoke(command, new object[] { meeting });
                Assert.Equal(1, meeting.Count);
            }
        }
    }
}
