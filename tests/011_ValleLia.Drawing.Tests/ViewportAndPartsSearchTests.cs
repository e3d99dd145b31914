using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Drawing;
using Xunit;

namespace ValleLia.Drawing.Tests
{
    /// <summary>
    /// Viewport and parts-search repairs.
    /// </summary>
    public class ViewportAndPartsSearchTests
    {
        /// <summary>Opens the protected copy constructor, as CloneForExternal uses it.</summary>
        private class CopiedViewport : Viewport
        {
            public CopiedViewport(Viewport source) : base(source) { }
        }

        /// <summary>
        /// A copied viewport keeps the print settings, so an external drawing printed through
        /// the copy is fitted and placed like the viewport it came from.
        /// </summary>
        [Fact]
        public void ViewportCopyKeepsThePrintSettings()
        {
            Viewport source = new Viewport();
            source.HideBasepoint = true;
            source.IsFitArchiBaseLine = true;
            source.IsPrintFloating = true;
            source.PrintBounds = new RectangleF(10, 20, 300, 200);
            source.PrintMargin = new SizeF(5, 7);

            Viewport copy = new CopiedViewport(source);

            Assert.True(copy.HideBasepoint);
            Assert.True(copy.IsFitArchiBaseLine);
            Assert.True(copy.IsPrintFloating);
            Assert.Equal(new RectangleF(10, 20, 300, 200), copy.PrintBounds);
            Assert.Equal(new SizeF(5, 7), copy.PrintMargin);
        }

        /// <summary>
        /// A shared list name is drawn in this viewport when it is the name asked for, not
        /// when it is the viewport's own name.
        /// </summary>
        [Fact]
        public void SharedNamesAreComparedWithTheRequestedName()
        {
            Viewport viewport = new Viewport();
            viewport.Name = "Plan";
            string[] sharedNames = { "Plan", "Section" };

            Assert.True(viewport.IsDrawViewportName("Section", sharedNames));
            Assert.False(viewport.IsDrawViewportName("Elevation", sharedNames));
        }

        /// <summary>
        /// A mixed subscript choice turns the box from Unchecked to Indeterminate and keeps the
        /// three flags as chosen, rather than turning them all on.
        /// </summary>
        [Fact]
        public void MixedSubscriptFlagsSurviveTheIndeterminateBox()
        {
            using (PartsSearchDlg dialog = new PartsSearchDlg())
            {
                CheckBox box = (CheckBox)typeof(PartsSearchDlg).GetField("checkBoxKeySubScript", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
                box.CheckState = CheckState.Unchecked;
                dialog.SubscriptChecked1 = true;

                box.CheckState = CheckState.Indeterminate;

                Assert.True(dialog.SubscriptChecked1);
                Assert.False(dialog.SubscriptChecked2);
                Assert.False(dialog.SubscriptChecked3);
            }
        }
    }
}
