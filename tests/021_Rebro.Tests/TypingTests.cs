using System.Linq;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using Xunit;

namespace ValleLia.Tests
{
    public class TypingTests
    {
        /// <summary>
        /// Keys typed into the text box of the text marker's panel (on the ribbon's command tab) stay
        /// there: each character message goes the message loop's way (the program's message filter,
        /// the controls' key processing, the box's window procedure).
        /// </summary>
        [Fact]
        public void KeysTypedIntoTheTextMarkersPanelStayInItsBox()
        {
            TheProgram.NewDrawing();
            MainForm form = TheProgram.MainForm;
            form.OnCommand("Cmd.General.TextCreate.Marker|0");
            try
            {
                TextLinkBox box = All(form).OfType<TextLinkBox>().First(c => c.Visible);
                box.Focus();
                var filter = new MessageFilter(form);
                foreach (char c in "hello")
                {
                    Message m = Message.Create(box.Handle, 0x0102, (System.IntPtr)c, System.IntPtr.Zero); // WM_CHAR
                    if (!filter.PreFilterMessage(ref m) && box.PreProcessControlMessage(ref m) != PreProcessControlState.MessageProcessed)
                        box.WindowTarget.OnMessage(ref m);
                }

                Assert.Equal("hello", box.Text);
            }
            finally
            {
                form.OnCommand("Cmd.Operation.Cancel");
            }
        }

        private static System.Collections.Generic.IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }
    }
}
