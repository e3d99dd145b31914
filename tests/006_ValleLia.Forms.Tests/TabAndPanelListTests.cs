/*
 * Checks that TabPanel and SwitchListPanel keep selection and positions consistent as items are
 * removed or inserted. It also checks that TaskWaitDialog stays visible after Cancel until its
 * task finishes. The dialog test runs a real message loop: Shown clicks Cancel and starts a timer,
 * and the timer's tick, on the UI thread, records whether the dialog is still open before it
 * releases the task.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace ValleLia.Forms.Tests
{
    /// <summary>
    /// Lists of tabs and panels that keep their positions right when items come and go, and the
    /// wait dialog that stays open after Cancel until its task ends.
    /// </summary>
    public class TabAndPanelListTests
    {
        [Fact]
        public void RemovingAnEarlierTabKeepsTheSelectedTab()
        {
            using (TabPanel panel = new TabPanel())
            {
                panel.AddItem(1, "one");
                panel.AddItem(2, "two");
                panel.AddItem(3, "three");
                // Item 2 sits at position 1 before the removal.
                panel.SelectItemID = 2;

                // Removing item 1 shifts the rest left, so item 2 stays selected and moves to
                // position 0.
                panel.RemoveItem(1);

                Assert.Equal(2u, panel.SelectItemID);
                Assert.Equal(0, panel.SelectItemPos);
            }
        }

        [Fact]
        public void SwitchPanelPositionsCountFromZero()
        {
            using (SwitchListPanel list = new SwitchListPanel())
            {
                SwitchPanel first = new SwitchPanel();
                SwitchPanel last = new SwitchPanel();
                SwitchPanel middle = new SwitchPanel();
                list.AddSwitchPanel(first);
                list.AddSwitchPanel(last);
                // Inserting at 1 puts middle between the other two and pushes last to position 2.
                list.InsertSwitchPanel(1, middle);

                Assert.Equal(0, list.IndexSwitchPanel(first));
                Assert.Equal(1, list.IndexSwitchPanel(middle));
                Assert.Equal(2, list.IndexSwitchPanel(last));
            }
        }

        [Fact]
        public void WaitDialogStaysOpenAfterCancelUntilTheTaskEnds()
        {
            using (ManualResetEventSlim gate = new ManualResetEventSlim(false))
            using (CancellationTokenSource source = new CancellationTokenSource())
            using (TaskWaitDialog dialog = new TaskWaitDialog())
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                bool openAfterCancel = false;
                // The task blocks until the gate is set, so it cannot finish before the timer
                // fires.
                dialog.Task = Task.Run(() => gate.Wait());
                dialog.CancellationTokenSource = source;
                timer.Interval = 300;
                timer.Tick += (sender, e) =>
                {
                    // The timer is stopped first so the tick body runs only once.
                    timer.Stop();
                    // This is read about 300 ms after Cancel, while the task is still blocked.
                    openAfterCancel = dialog.Visible;
                    gate.Set();
                };
                dialog.Shown += (sender, e) =>
                {
                    dialog.CancelButton.PerformClick();
                    timer.Start();
                };

                DialogResult result = dialog.ShowDialog();

                Assert.True(source.IsCancellationRequested);
                Assert.True(openAfterCancel);
                // Cancel asks the source to cancel, yet the dialog still closes with OK once the
                // task ends.
                Assert.Equal(DialogResult.OK, result);
            }
        }
    }
}
