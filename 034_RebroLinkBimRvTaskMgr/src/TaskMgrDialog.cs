/*
 * Shows one grid row per task XML file in Program.XmlBasePath, and each row's cell value is a
 * RebroLinkBimRvTask that draws itself and handles its own mouse input within inset bounds. Rows
 * are added on load and whenever message 32784 arrives, oldest file first, and a file whose name
 * matches an existing task's TaskGuid is skipped. A new task starts exporting only if it reports
 * ready and no listed task is busy. A 50 ms timer advances a shared animated image, and each frame
 * change repaints the grid. Message 32785 reports whether every task is resting, and closing is
 * refused while any task is not.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RebroLinkBimRvTaskMgr
{
    public partial class TaskMgrDialog : Form
    {
        /// <summary>
        /// The one animated image that every row's drawing uses; the timer advances its frames and
        /// each frame change repaints the grid.
        /// </summary>
        private Bitmap ProgressAnimatedImage = null;
        private System.Windows.Forms.Timer ProgressAnimatedTimer = null;
        //-------------------------------------
        public TaskMgrDialog()
        {
            InitializeComponent();
            // DpiHelper is initialized before any row exists, because AddRebroLinkBimRvTask sizes
            // rows with DpiHelper.ToDevice.
            DpiHelper.Initialize();

            // DoubleBuffered is not public on DataGridView, so it is set through reflection with
            // NonPublic; the grid is invalidated on every animation frame and would otherwise
            // flicker.
            this.dataGridView.GetType().InvokeMember(
            "DoubleBuffered",
            System.Reflection.BindingFlags.Instance |
            System.Reflection.BindingFlags.NonPublic |
            System.Reflection.BindingFlags.SetProperty,
            null,
            this.dataGridView,
            new object[] { true });

            //ここでアニメーションタイマーを作ります
            this.ProgressAnimatedTimer = new System.Windows.Forms.Timer();
            // UpdateFrames runs about 20 times a second; ImageAnimator only moves to the next
            // frame once that frame's own delay has passed.
            this.ProgressAnimatedTimer.Interval = 50;
            this.ProgressAnimatedTimer.Tick += new System.EventHandler(this.ProgressAnimatedTimer_Tick);
            //Properties.Resource.resxから画像を取り出して設定します。
            this.ProgressAnimatedImage = Properties.Resources.ProgressAnimation;
            //このメソッドを1回呼ぶ必要があります。どこか1箇所でOK
            System.Drawing.ImageAnimator.Animate(this.ProgressAnimatedImage, new System.EventHandler(this.Image_FrameChanged));
        }
        //-------------------------------------
        protected override void WndProc(ref Message m)
        {
            // Base handling runs first so ordinary messages work as usual; the two numbered
            // messages are checked afterwards.
            base.WndProc(ref m);
            // Message 32784 rescans the folder; tasks already listed are skipped, so repeating it
            // only adds new files.
            if (m.Msg == 32784)
            {
                UpdateBimRvTasks();
                return;
            }
            if (m.Msg == 32785)
            {
                // Message 32785 answers through m.Result: 1 when every task is resting, or when
                // there are no rows, and 0 otherwise.
                m.Result = new System.IntPtr(System.Convert.ToInt64(IsTaskAllResting()));
                return;
            }
        }
        //-------------------------------------
        void Image_FrameChanged(object o, EventArgs e)
        {
            // The whole grid is invalidated so every row redraws with the new frame.
            this.dataGridView.Invalidate();
        }
        //---------------------------------------
        void ProgressAnimatedTimer_Tick(object o, EventArgs e)
        {
            System.Drawing.ImageAnimator.UpdateFrames(this.ProgressAnimatedImage);
        }
        //---------------------------------------
        //ダイアログがロードされたとき
        void TaskMgrDialog_Load(object sender, System.EventArgs e)
        {
            //set text.
            this.Text = LanguageText.DialogTitle;
            // Rows are loaded before the timer is enabled.
            UpdateBimRvTasks();
            //アニメーション開始
            this.ProgressAnimatedTimer.Enabled = true;
        }
        //---------------------------------------
        int XmlFileComparison(Tuple<string, DateTime> x, Tuple<string, DateTime> y)
        {
            // Ascending by creation time: a file created at 10:00 sorts before one created at
            // 10:05.
            return x.Item2.CompareTo(y.Item2);
        }
        //---------------------------------------
        bool IsTaskAllResting()
        {
            // Starts true so that an empty grid counts as all resting; the loop stops at the first
            // task that is not resting.
            bool IsAllResting = true;
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                var taskObj = (RebroLinkBimRvTask)row.Cells[0].Value;
                if (!taskObj.IsTaskResting)
                {
                    IsAllResting = false;
                    break;
                }
            }
            return IsAllResting;
        }
        //---------------------------------------
        void UpdateBimRvTasks()
        {
            List<Tuple<string, DateTime>> xmlFiles = new List<Tuple<string, DateTime>>();
            // Only *.xml files directly in the folder are read, each paired with its creation time
            // for sorting.
            foreach (string file in System.IO.Directory.GetFiles(Program.XmlBasePath, "*.xml", System.IO.SearchOption.TopDirectoryOnly))
            {
                // 作成日時を出力
                xmlFiles.Add(new Tuple<string, DateTime>(file, System.IO.File.GetCreationTime(file)));
            }
            // 昇順に並べ替える
            xmlFiles.Sort(new Comparison<Tuple<string, DateTime>>(XmlFileComparison));
            // Adding in creation order means the oldest ready file is the one started when no task
            // is busy.
            foreach (Tuple<string, DateTime> item in xmlFiles)
            {
                AddRebroLinkBimRvTask(item.Item1);
            }
        }
        //---------------------------------------
        void WatcherCreated(object source, FileSystemEventArgs e)
        {
            // A file reported as created goes through the same duplicate check as a folder scan.
            AddRebroLinkBimRvTask(e.FullPath);
        }
        //---------------------------------------
        void AddRebroLinkBimRvTask(string xmlFileName)
        {
            // The name without extension identifies the task, e.g. "abc.xml" gives "abc"; if any
            // row's TaskGuid equals it, nothing is added.
            string taskGuid = Path.GetFileNameWithoutExtension(xmlFileName);
            bool newFlag = true;
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                var taskObj = (RebroLinkBimRvTask)row.Cells[0].Value;
                if (taskObj.TaskGuid == taskGuid)
                {
                    newFlag = false;
                    break;
                }
            }
            if (!newFlag)
            {
                return;
            }
            // The empty row is created first so the task can be built around its own cell and then
            // stored as that cell's value.
            var index = this.dataGridView.Rows.Add();
            var task = new RebroLinkBimRvTask(this.dataGridView, this.dataGridView.Rows[index].Cells[0]);
            // Rounded to the nearest pixel by adding 0.5 before the int cast, e.g. 107.6 becomes
            // 108.
            this.dataGridView.Rows[index].Height = (int)(DpiHelper.ToDevice(72d) + 0.5);
            this.dataGridView.Rows[index].Cells[0].Value = task;
            //-------
            this.dataGridView.CurrentCell = this.dataGridView.Rows[index].Cells[0];

            // Initialize runs after the task is in the grid, so the check below also includes this
            // task.
            task.Initialize(xmlFileName);

            // Starts the new task only if no task, this one included, is busy and it reports
            // ready; otherwise it is left as it is.
            if (IsTaskAllResting() && task.IsTaskReadyStatus)
            {
                task.ExportTaskStart();
            }

        }
        //---------------------------------------
        Rectangle GetTargetClientBounds(Rectangle bounds)
        {
            // Insets the cell by 4 px on each side, e.g. a 484x72 cell at (0,0) gives (4,4) with
            // size 476x64.
            Rectangle clientBounds = bounds;
            clientBounds.X += 4;
            clientBounds.Y += 4;
            clientBounds.Width -= 8;
            clientBounds.Height -= 8;
            return clientBounds;
        }
        //----------------------
        private void dataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            var hti = this.dataGridView.HitTest(e.X, e.Y);
            // HitTest gives -1 indexes outside any cell, such as below the last row, so these
            // clicks are ignored.
            if (hti.RowIndex < 0 || hti.RowIndex >= this.dataGridView.RowCount ||
                hti.ColumnIndex < 0 || hti.ColumnIndex >= this.dataGridView.ColumnCount)
            {
                return;
            }
            var targetDataGridView = this.dataGridView;
            var targetCell = targetDataGridView.Rows[hti.RowIndex].Cells[hti.ColumnIndex];
            // The cell value is the task; the mouse position is passed unchanged, together with
            // the inset bounds that the task draws into.
            RebroLinkBimRvTask task = (RebroLinkBimRvTask)(targetCell.Value);
            var cellBounds = targetDataGridView.GetCellDisplayRectangle(hti.ColumnIndex, hti.RowIndex, false);
            Rectangle clientBounds = GetTargetClientBounds(cellBounds);
            //-------
            task.OnMouseDown(e, clientBounds);
        }
        //---------------------------------------
        private void dataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            var hti = this.dataGridView.HitTest(e.X, e.Y);
            if (hti.RowIndex < 0 || hti.RowIndex >= this.dataGridView.RowCount ||
                hti.ColumnIndex < 0 || hti.ColumnIndex >= this.dataGridView.ColumnCount)
            {
                return;
            }
            var targetDataGridView = this.dataGridView;
            var targetCell = targetDataGridView.Rows[hti.RowIndex].Cells[hti.ColumnIndex];
            RebroLinkBimRvTask task = (RebroLinkBimRvTask)(targetCell.Value);
            var cellBounds = targetDataGridView.GetCellDisplayRectangle(hti.ColumnIndex, hti.RowIndex, false);
            Rectangle clientBounds = GetTargetClientBounds(cellBounds);
            //-------
            task.OnMouseMove(e, clientBounds);
        }
        //---------------------------------------
        private void dataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            var hti = this.dataGridView.HitTest(e.X, e.Y);
            if (hti.RowIndex < 0 || hti.RowIndex >= this.dataGridView.RowCount ||
                hti.ColumnIndex < 0 || hti.ColumnIndex >= this.dataGridView.ColumnCount)
            {
                return;
            }
            var targetDataGridView = this.dataGridView;
            var targetCell = targetDataGridView.Rows[hti.RowIndex].Cells[hti.ColumnIndex];
            RebroLinkBimRvTask task = (RebroLinkBimRvTask)(targetCell.Value);
            var cellBounds = targetDataGridView.GetCellDisplayRectangle(hti.ColumnIndex, hti.RowIndex, false);
            Rectangle clientBounds = GetTargetClientBounds(cellBounds);
            //-------
            task.OnMouseUp(e, clientBounds);
        }
        //---------------------------------------
        private void dataGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // The same index guard as in the mouse handlers, applied to the indexes of the cell
            // the pointer left.
            if (e.RowIndex < 0 || e.RowIndex >= this.dataGridView.RowCount ||
                e.ColumnIndex < 0 || e.ColumnIndex >= this.dataGridView.ColumnCount)
            {
                return;
            }
            var targetDataGridView = this.dataGridView;
            var targetCell = targetDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
            RebroLinkBimRvTask task = (RebroLinkBimRvTask)(targetCell.Value);
            var cellBounds = targetDataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            Rectangle clientBounds = GetTargetClientBounds(cellBounds);
            //-------
            task.OnMouseLeave(e, clientBounds);
        }
        //--------------------------------
        private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {


            // Only the text color follows the selection state; the background is filled white in
            // both cases.
            bool isCellSelected = (e.State & DataGridViewElementStates.Selected) != 0;
            var cellForeColor = isCellSelected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
            var cellBkColor = isCellSelected ? e.CellStyle.SelectionBackColor : e.CellStyle.BackColor;

            //背景色を塗る
            if (!isCellSelected)
            {
                e.Graphics.FillRectangle(
                    new SolidBrush(Color.FromKnownColor(KnownColor.White)), e.CellBounds);
            }
            else
            {
                e.Graphics.FillRectangle(
                new SolidBrush(Color.FromKnownColor(KnownColor.White)), e.CellBounds);

                // 選択行の色をつける
                var targetBounds = e.CellBounds;
                // Shrinks the outline so it stays inside the cell: from X+1 with width W-3, the
                // pen covers X+1 to X+W-2, which leaves a 1 px margin on each side.
                targetBounds.Width -= 3;
                targetBounds.Height -= 3;
                targetBounds.X += 1;
                targetBounds.Y += 1;
                e.Graphics.DrawRectangle(
                    new Pen(Color.FromKnownColor(KnownColor.MenuHighlight)), targetBounds);

            }

            RebroLinkBimRvTask task = (RebroLinkBimRvTask)(e.Value);
            //-------
            Rectangle clientBounds = GetTargetClientBounds(e.CellBounds);
            // The shared animated image is passed in, so any row can draw the current frame.
            task.DrawTaskRow(e, clientBounds, cellForeColor, this.ProgressAnimatedImage);


            // Handled stops the grid's default painting, which would draw the cell value's text
            // over the custom drawing.
            e.Handled = true;
        }
        private void TaskMgrDialog_Layout(object sender, LayoutEventArgs e)
        {

        }

        private void TaskMgrDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled with an information message while any task is not resting.
            if (!IsTaskAllResting())
            {
                MessageBox.Show(LanguageText.MessageBoxInformation01, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                e.Cancel = true;
            }
        }
    }
}
