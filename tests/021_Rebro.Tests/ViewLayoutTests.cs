using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ValleLia.Tests
{
    public class ViewLayoutTests
    {
        /// <summary>The parts whose designer views the viewer's jobs open.</summary>
        private static readonly string[] Parts =
        {
            "Rebro", "ValleLia.Forms", "ValleLia.Drawing", "ValleLia.Forms.Controls", "ValleLia.Shading",
            "ValleLia.Entities.Drawing", "ValleLia.Commands", "ValleLia.Commands.Drawing",
            "ValleLia.Commands.Common", "ValleLia.Commands.General",
        };

        /// <summary>
        /// Views not checked: those whose constructor needs a running command or document beyond a new drawing,
        /// and those whose own code moves or sizes their controls after InitializeComponent (the layout script
        /// does not follow that code yet).
        /// </summary>
        private static readonly string[] NotChecked =
        {
            // constructors that need a command's state
            "ValleLia.Drawing.MarkerPanelDataGridContext", "ValleLia.Shading.SaveAVISettingDialog", "ValleLia.Shading.ShadingMarkupSubArrowPanel",
            "ValleLia.Commands.DataLinkDefineMarkerCommentDialog", "ValleLia.Commands.PartsSubsetBranchJointDialog",
            "ValleLia.Commands.Drawing.InterferenceOutputSceneDialog", "ValleLia.Commands.General.DrawoutLineChangeDialog",
            "ValleLia.Commands.General.HatchPatternEditPanel", "ValleLia.Commands.General.PolygonMeshCreatePanel",
            "ValleLia.Commands.General.TileCreatePanel",
            // laid out again by their own code
            "ValleLia.Forms.StatusPanel", "ValleLia.Forms.NowLoadingPanel", "ValleLia.Forms.SearchPointMaskDropDown", "ValleLia.Forms.SettingsPageDialog",
            "ValleLia.Forms.FilenameFormatItemDialog", "ValleLia.Forms.Controls.PartsSearchTarget.PartsSearchTargetWithRadioButton",
            "ValleLia.Drawing.CatendaHubNewIssuePanel", "ValleLia.Drawing.CatendaHubTopicPanel",
            "ValleLia.Shading.ShadingMarkupPanel",
            "ValleLia.Commands.DataLinkDefineExcelOptionPanel", "ValleLia.Commands.FilenameSettingDialog", "ValleLia.Commands.OptionDragMeasurePanel",
            "ValleLia.Commands.SaveFrameDialog", "ValleLia.Commands.SpotPartsAlignmentPanel", "ValleLia.Commands.SpotPartsCreatePanel",
            "ValleLia.Commands.SpotPartsRotateControlPlane", "ValleLia.Commands.TextCreatePanelArrowDropDown",
            "ValleLia.Commands.Drawing.CustomExpressionsPropertyEditDialog", "ValleLia.Commands.Drawing.CustomPatternsExportDialog",
            "ValleLia.Commands.Drawing.CustomPatternsMasterExportDialog", "ValleLia.Commands.Drawing.CustomPatternsMasterImportDialog",
            "ValleLia.Commands.Drawing.CustomPatternsSettingPanel", "ValleLia.Commands.Drawing.DataLinkMultipleProcessingDialog",
            "ValleLia.Commands.Drawing.DataLinkMultipleProcessingItemDialog", "ValleLia.Commands.Drawing.DataLinkPreviewEditDialog",
            "ValleLia.Commands.Drawing.DordeNoExportSelectFloorDialog", "ValleLia.Commands.Drawing.SectionViewMarkCreateTextFormatPanel",
            "ValleLia.Commands.Drawing.ViewportCreateOfDrawingInitialPanel", "ValleLia.Commands.Drawing.ViewportCreateOfSectionMarkDropDown",
            "ValleLia.Commands.Drawing.YFabricateNumberingDuctTargetPanel", "ValleLia.Commands.General.MeasureCreatePanelTypeLine",
            // hand-made sets with their combo choices only
            "ValleLia.Commands.Drawing.PropertyExportSettingPanel", "ValleLia.Commands.Drawing.ViewportGridSettingDialog",
        };

        /// <summary>
        /// Each designer view of those parts (a control with its own "Namespace.Class.resources" set) builds
        /// with its size from its layout, every shown control inside its parent's client area and of non-zero
        /// size, and no two shown siblings overlapping.
        /// </summary>
        [Fact]
        public void EveryViewShowsItsControlsWhole()
        {
            TheProgram.NewDrawing();
            var faults = new List<string>();
            foreach (Assembly assembly in Parts.Select(Assembly.Load))
            {
                var sets = new HashSet<string>(assembly.GetManifestResourceNames());
                foreach (Type type in assembly.GetTypes().Where(t => typeof(Control).IsAssignableFrom(t) && !t.IsAbstract
                    && sets.Contains(t.FullName + ".resources") && t.GetConstructor(Type.EmptyTypes) != null && !NotChecked.Contains(t.FullName)))
                {
                    if (!new ComponentResourceManager(type).GetResourceSet(CultureInfo.InvariantCulture, true, false).Cast<object>().Any())
                    {
                        faults.Add(type.FullName + ": no layout");
                        continue;
                    }
                    Control view;
                    try
                    {
                        view = (Control)Activator.CreateInstance(type);
                    }
                    catch (TargetInvocationException e)
                    {
                        faults.Add(type.FullName + ": " + e.InnerException.GetType().Name + " " + e.InnerException.Message);
                        continue;
                    }
                    Check(view, type.FullName, faults);
                    view.Dispose();
                }
            }
            Assert.True(faults.Count == 0, string.Join("\n", faults));
        }

        private static void Check(Control parent, string view, List<string> faults)
        {
            var shown = parent.Controls.Cast<Control>().Where(Shown).ToList();
            foreach (Control c in shown)
            {
                string name = view + ": " + (c.Name != "" ? c.Name : c.GetType().Name);
                if (c.Width <= 0 || c.Height <= 0)
                    faults.Add(name + " has no size");
                else if (!parent.ClientRectangle.Contains(c.Bounds))
                    faults.Add(name + " " + c.Bounds + " lies outside " + parent.ClientRectangle);
                else if (c is Label && c.BackColor.IsSystemColor && c.BackColor.Name.EndsWith("Text") && System.Math.Min(c.Width, c.Height) > 2)
                    faults.Add(name + " is a rule line laid as a text box " + c.Size);
                foreach (Control other in shown.TakeWhile(o => o != c))
                    if (c.Bounds.IntersectsWith(other.Bounds))
                        faults.Add(name + " covers " + other.Name);
                Check(c, view, faults);
            }
        }

        /// <summary>Whether the control itself is shown (Visible reads false for every control of a window not yet shown).</summary>
        private static bool Shown(Control c)
        {
            return (bool)typeof(Control).GetField("is_visible", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
        }
    }
}
