using ValleLia.Tools;
using Xunit;

namespace ValleLia.Tests
{
    public class DrawingWindowTests
    {
        /// <summary>
        /// A new drawing's view paints once it is open (it builds the entities a click picks from),
        /// and the ribbon's state of a selection command is asked while another command runs, with
        /// nothing selected: it is on (the command asks for the text to change).
        /// </summary>
        [Fact]
        public void ANewDrawingsViewPaintsAndACommandsStateNeedsNoSelection()
        {
            TheProgram.NewDrawing();
            MainForm form = TheProgram.MainForm;
            Assert.False(form.ActiveChildForm.DrawingPanel.NoPaint);

            form.OnCommand("Cmd.Drawing.Measure");
            CommandStatus status = new CommandStatus();
            form.OnCommandStatus("Cmd.General.TextResize", status);
            Assert.True(status.Enabled);
        }
    }
}
