/*
 * Keeps one selected piping route, shows its two names on a button, and keeps a most-recent-first
 * history of earlier routes that the drop-down button lists. AcquireParameters rebuilds the
 * current route from four stored user parameters, and UpdateParameters writes the same four keys
 * back, so the pair carries the selection across sessions. Choosing a route in the dialog or from
 * the history replaces the current route, refreshes the button text and raises StemPartsChanged.
 * The dialog and GetCategoryCode both use whatever table was last given to the Table setter;
 * GetCategoryCode returns "" while none is set.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 配管ルートの設定を行う UserControl
    /// </summary>
    public class StemCreatePanel : UserControl, ICommandChildPanel
    {
        private Button button;
        private System.ComponentModel.Container components;
        private FlatButton dropDownButton1;
        private StemTable table;              //配管テーブル
        private StemParts currentStemParts;   //現在の柱パーツ
        /// <summary>
        /// Most recent first and free of duplicates. It is created on the first AddHistory call, so
        /// it stays null until a route has been replaced.
        /// </summary>
        private List<StemParts> history;
        /// <summary>
        /// 配管テーブルを設定します。
        /// </summary>
        public StemTable Table
        {
            set
            {
                this.table = value;
            }
        }
        /// <summary>
        /// 配管ルートが変更されたことを示すイベント
        /// </summary>
        public event EventHandler StemPartsChanged;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StemCreatePanel()
        {
            // If InitializeComponent or the font setup throws, the finally block disposes the
            // half-built control before the exception leaves the constructor.
            bool success = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.Text = "設備機器ライブラリ";
                success = true;
            }
            finally
            {
                if (!success)
                    base.Dispose(true);
            }
        }
        /// <summary>
        /// 現在の配管ルートを返します
        /// </summary>
        /// <returns></returns>
        public StemParts GetStemParts()
        {
            return this.currentStemParts;
        }
        /// <summary>
        /// 現在の入力値を取得する
        /// </summary>
        public virtual void AcquireParameters()
        {
            // ユーザーパラメータを読み出します。
            string path;
            int indexNo;
            string titleCSV;
            string dataCSV;
            // The index number falls back to 0 when it is absent, so only the path, title and data
            // strings decide whether a route can be rebuilt.
            path = Parameters.GetString("CmdPanel.Facility.StemCreatePanel.IdxPath", null);
            indexNo = Parameters.GetInt32("CmdPanel.Facility.StemCreatePanel.IdxIndexNo", 0);
            titleCSV = Parameters.GetString("CmdPanel.Facility.StemCreatePanel.IdxTitle", null);
            dataCSV = Parameters.GetString("CmdPanel.Facility.StemCreatePanel.IdxData", null);

            //値がとれた場合にStemPartsオブジェクトの生成を行います。
            if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(titleCSV) && !string.IsNullOrEmpty(dataCSV))
            {
                List<string> titleList = new List<string>();
                List<string> valueList = new List<string>();

                // Split keeps empty entries, so "A,,B" yields three titles with an empty one in
                // the middle, and the lists are passed on in that order.
                string[] titleValArray = titleCSV.Split(',');
                for (int i = 0; i < titleValArray.Length; i++)
                    titleList.Add(titleValArray[i]);

                string[] valueValArray = dataCSV.Split(',');
                for (int i = 0; i < valueValArray.Length; i++)
                    valueList.Add(valueValArray[i]);
                //パラメータから配管ルートオブジェクトを生成
                this.currentStemParts = new StemParts(path, indexNo, titleList, valueList);
            }
            else
            {
                // If any of the three strings is missing or empty, the selection is cleared and
                // the button shows the prompt text.
                this.currentStemParts = null;
            }
            UpdateButtonText();
        }
        /// <summary>
        /// 入力値を保存する
        /// </summary>
        public virtual void UpdateParameters()
        {
            //配管ルートオブジェクトをパラメータ化します。
            StemParts parts = this.currentStemParts;
            // With no route selected nothing is written, so the previously stored values stay and
            // the next AcquireParameters reads them back.
            if (parts != null)
            {
                Parameters.set_String("CmdPanel.Facility.StemCreatePanel.IdxPath", parts.Path);
                Parameters.set_Int32("CmdPanel.Facility.StemCreatePanel.IdxIndexNo", this.currentStemParts.IndexNo);
                Parameters.set_String("CmdPanel.Facility.StemCreatePanel.IdxTitle", this.currentStemParts.TitleCSV);
                Parameters.set_String("CmdPanel.Facility.StemCreatePanel.IdxData", this.currentStemParts.DataCSV);
            }
        }
        /// <summary>
        /// 配管ルートの選択ダイアログ
        /// </summary>
        /// <returns></returns>
        public bool OpenSelectDialog()
        {
            StemCreateDialog dlg = new StemCreateDialog(this.table);
            // Opens the dialog positioned on the current route.
            dlg.SelectCurrent(this.currentStemParts);
            if (ModalDialog.Show(dlg) == DialogResult.OK)
            {
                StemParts oldParts = this.currentStemParts;
                this.currentStemParts = dlg.GetStemParts();

                // The old route goes into the history only when both the old and the new route are
                // non-null. The new one is not added here. For example, with A current and B
                // chosen, the history becomes [A], and B joins the list only when it is replaced
                // later.
                if (this.currentStemParts != null && oldParts != null)
                    AddHistory(oldParts);

                UpdateButtonText();
                // This path passes null event args, while a history pick forwards the menu click
                // args.
                if (this.StemPartsChanged != null)
                    this.StemPartsChanged(this, null);
                return true;
            }
            return false;
        }
        /// <summary>
        /// カテゴリコードを取得
        /// </summary>
        /// <returns></returns>
        public string GetCategoryCode()
        {
            StemParts parts = GetStemParts();
            if (parts != null && this.table != null)
            {
                int size = parts.Count;
                for (int i = 0; i < size; i++)
                {
                    // Only the first column titled "CGRYCODE" is used. Its value is resolved to
                    // three category names and then to a code. If the name lookup fails, the
                    // method returns "" without checking any later columns.
                    if (parts.get_Title(i) == "CGRYCODE")
                    {
                        string category1 = null;
                        string category2 = null;
                        string category3 = null;
                        if (this.table.GetCategoryName(parts[i], ref category1, ref category2, ref category3))
                        {
                            return this.table.GetCategoryCode(category1, category2, category3);
                        }
                        return "";
                    }
                }
            }
            return "";
        }
        private void button_Click(object sender, EventArgs e)
        {
            OpenSelectDialog();
        }
        /// <summary>
        /// 履歴のドロップダウンボタンクリックイベント発生時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dropDownButton1_Click(object sender, EventArgs e)
        {
            // With no history yet, the drop-down shows no menu.
            if (this.history == null)
                return;
            ContextMenuStrip cms = new ContextMenuStrip();
            cms.MinimumSize = new System.Drawing.Size(268, 0);
            cms.Name = "contextMenuStrip";
            cms.ShowImageMargin = false;
            cms.Size = new System.Drawing.Size(268, 26);
            EventHandler clickHandler = ClickContextMenuItem;
            // Each item's Name is its position in the history, and ClickContextMenuItem parses it
            // back. Separators go between items, never before the first.
            for (int i = 0; i < this.history.Count; i++)
            {
                if (i != 0)
                    cms.Items.Add(new ValleLia.Forms.Controls.ToolStripSeparator());
                ToolStripMenuItem menuItem = new ToolStripMenuItem();
                menuItem.Text = GetButtonText(this.history[i]);
                menuItem.Name = i.ToString();
                menuItem.Enabled = true;
                menuItem.Click += clickHandler;
                cms.Items.Add(menuItem);
            }
            // The menu opens just below the main button, not below the drop-down button.
            ValleLia.Application.ContextMenu.Show(cms, this.button, new System.Drawing.Point(0, this.button.Height));
        }
        /// <summary>
        /// ドロップダウンメニュー選択時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickContextMenuItem(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                // The index refers to the history as it was when the menu was built.
                int index = StringConvert.ToInt32(menuItem.Name);
                StemParts oldParts = this.currentStemParts;
                this.currentStemParts = this.history[index];

                // Example: history [B, A] with C current, and A picked (index 1). C is added
                // first, giving [C, B, A]. Then A is moved to the front, giving [A, C, B]. Unlike
                // the dialog path, the current route ends up at the head of the history.
                if (oldParts != null)
                    AddHistory(oldParts);

                AddHistory(this.currentStemParts);

                UpdateButtonText();
                if (this.StemPartsChanged != null)
                    this.StemPartsChanged(this, e);
            }
        }
        /// <summary>
        /// ボタンのテキストを更新
        /// </summary>
        private void UpdateButtonText()
        {
            this.button.Text = GetButtonText(this.currentStemParts);
        }
        /// <summary>
        /// 履歴の追加
        /// </summary>
        /// <param name="parts"></param>
        private void AddHistory(StemParts parts)
        {
            if (this.history == null)
                this.history = new List<StemParts>();
            // Contains and Remove use StemParts equality. An entry that is already present is
            // moved to the front instead of being listed twice.
            if (this.history.Contains(parts))
                this.history.Remove(parts);
            this.history.Insert(0, parts);
        }
        /// <summary>
        /// ボタンに表示するテキストの生成
        /// </summary>
        /// <param name="parts"></param>
        /// <returns></returns>
        private string GetButtonText(StemParts parts)
        {
            // A null route gives the prompt text, so a button with no selection still reads as
            // something to click.
            if (parts == null)
                return "このボタンを押して選択します";

            string name1 = parts.Name1;
            string name2 = parts.Name2;
            // The two names go on separate lines. The button's AutoEllipsis cuts off text that
            // does not fit.
            const string separator = "\n";

            return name1 + separator + name2;
        }
        #region コンポーネントデザイナで生成されたコード
        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージリソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            // The base class is disposed whether or not managed resources are released.
            base.Dispose(disposing);
        }
        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// The sizes and positions of both buttons come from the resource file through
        /// ApplyResources, not from values in this code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StemCreatePanel));
            this.button = new Button();
            this.dropDownButton1 = new ValleLia.Forms.Controls.FlatButton();
            this.SuspendLayout();
            // 
            // button
            // 
            resources.ApplyResources(this.button, "button");
            this.button.AutoEllipsis = true;
            this.button.Name = "button";
            this.button.UseVisualStyleBackColor = true;
            this.button.Click += new EventHandler(this.button_Click);
            // 
            // dropDownButton1
            // 
            resources.ApplyResources(this.dropDownButton1, "dropDownButton1");
            this.dropDownButton1.DropDownButton = true;
            this.dropDownButton1.FlatStyle = false;
            this.dropDownButton1.Name = "dropDownButton1";
            this.dropDownButton1.ShowText = false;
            this.dropDownButton1.ButtonClick += new EventHandler(this.dropDownButton1_Click);
            // 
            // StemCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            FlatButton flatButton = this.dropDownButton1; this.Controls.Add(flatButton);
            Button button = this.button; this.Controls.Add(button);
            this.Name = "StemCreatePanel";
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
