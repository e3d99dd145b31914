/*
 * Provides an owner-drawn combo box for choosing an ArticleMarkInfo entry, the drop-down form it
 * opens, and a designer for it. ArticleMarkComboBox keeps its own entry list and tracks the choice
 * only as a selected ID. Opening it creates a new DropDownArticleMarkComboBox and copies in the
 * list, the selection, the mark width, the alignment, the construct division setting and the
 * patterns, then places the form against the control's screen rectangle. The form draws each entry
 * as a mark box followed by its name, and stores its size in Settings when it closes. If it was
 * closed by Enter or a click, it passes the chosen ID back through its Selected delegate, and the
 * combo box turns that into SelectedID and a SelectedChanged event. Both drawing paths look up a
 * construction ID in ConstructDivisionSetting.Infos and use that entry's PatternID to index
 * Patterns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ListBox = System.Windows.Forms.ListBox;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 物品符号が選ばれたときに、その物品符号の ID を渡す (DropDownArticleMarkComboBox.Selected)
    /// </summary>
    public delegate void DropDownArticleMarkComboBoxSelectedEventHandler(uint id);

    /// <summary>
    /// ドロップダウン表示される DropDownArticleMarkComboBox の概要の説明です。
    /// </summary>
    public class DropDownArticleMarkComboBox : Form
    {
        /// <summary>
        /// Set by SetDropDownItems. OnDropDown passes the owner's own list object, so this field
        /// refers to that same list and is not a copy.
        /// </summary>
        private System.Collections.Generic.List<ArticleMarkInfo> articleMarkInfos;

        private ListBox patternListBox;

        private System.ComponentModel.Container components;

        /// <summary>
        /// Holds one delegate. The owner subscribes with += on the Selected property, which reads
        /// this value, combines the new handler and writes the result back.
        /// </summary>
        private DropDownArticleMarkComboBoxSelectedEventHandler eventHandler;

        /// <summary>
        /// Drawn as text: each item passes baseAlignment.ToString() to DrawArticleMarkItem.
        /// </summary>
        private Alignment baseAlignment;
        private Rectangle cellBounds;
        /// <summary>
        /// Set only by Enter or a click on an item. OnClosed reads it to choose between reporting a
        /// selection and closing silently, as Escape does.
        /// </summary>
        private bool selected;
        /// <summary>
        /// Width in pixels of the mark column. The name text starts at this offset inside each
        /// item.
        /// </summary>
        private int itemMarkWidth;
        private ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting;
        private PatternsEx patterns;

        /// <summary>
        /// The width passed in is applied first, but LoadSize runs afterwards and replaces the size
        /// with any stored value. The caller's width therefore only matters until a size has been
        /// saved.
        /// </summary>
        public DropDownArticleMarkComboBox(int DefaultWidth,int itemHeight)
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            this.Width = DefaultWidth;
            // Requires the list box's OwnerDrawFixed mode, set in InitializeComponent, so that
            // this height applies to every row.
            this.patternListBox.ItemHeight = itemHeight;
            // Gives drawing a non-null setting to read before the owner assigns its own through
            // the ConstructDivisionSetting property.
            constructDivisionSetting = new ValleLia.Tools.ConstructDivisionSetting();

            LoadSize();
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード 
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。コード エディタで変更
        /// しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropDownArticleMarkComboBox));
            this.patternListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // patternListBox
            // 
            resources.ApplyResources(this.patternListBox, "patternListBox");
            this.patternListBox.AllowDrop = true;
            this.patternListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.patternListBox.FormattingEnabled = true;
            this.patternListBox.Name = "patternListBox";
            this.patternListBox.Click += new System.EventHandler(this.ListBox_Click);
            this.patternListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);
            // 
            // DropDownArticleMarkComboBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.patternListBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "DropDownArticleMarkComboBox";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Reads the list box selection directly and returns null when nothing is selected.
        /// OnClosed relies on this value to decide which ID to report.
        /// </summary>
        public ArticleMarkInfo SelectedArticleMarkInfo 
        {
            get 
            {
                ArticleMarkInfo articleMarkInfo = patternListBox.SelectedItem as ArticleMarkInfo;
                // GC.KeepAlive only keeps this instance reachable up to this point; it changes no
                // state. The same call recurs throughout the file.
                GC.KeepAlive(this);
                return articleMarkInfo;
            }
            set 
            { 
                this.patternListBox.SelectedItem = value; 
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// The setter replaces any earlier handler. Only one combined delegate is invoked, and that
        /// happens in OnClosed.
        /// </summary>
        public DropDownArticleMarkComboBoxSelectedEventHandler Selected
        {
            get
            {
                return eventHandler;
            }
            set
            {
                eventHandler = value;
            }
        }

        #region 再描画

        public ValleLia.Tools.ConstructDivisionSetting ConstructDivisionSetting
        {
            get { return constructDivisionSetting; }
            set { constructDivisionSetting = value; }
        }
        
        public PatternsEx Patterns
        {
            get { return this.patterns; }
            set { this.patterns = value; }
        }

        #endregion

        /// <summary>
        /// Must be called before SetSelectedID, because that method searches the list box items
        /// that SetListView fills.
        /// </summary>
        public void SetDropDownItems(System.Collections.Generic.List<ArticleMarkInfo> value)
        {
            this.articleMarkInfos = value;
            SetListView();
        }

        /// <summary>
        /// Invalidates the list box so that rows already drawn are repainted with the new alignment
        /// string.
        /// </summary>
        public void SetBaseAlignment(ValleLia.Drawing.Text.Alignment value)
        {
            this.baseAlignment = value;
            this.patternListBox.Invalidate();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The owner passes its client rectangle converted to screen coordinates. The form's
        /// current size, already restored by LoadSize, is the size that GetDropDownBounds places
        /// against that rectangle.
        /// </summary>
        public void CalcBounds( Rectangle cellBounds )
        {
            this.cellBounds = cellBounds;
            Size DefaultSize = new Size();
            DefaultSize.Width = this.Width;
            DefaultSize.Height = this.Height;
            Rectangle bounds =
                ValleLia.Forms.ControlPaint.GetDropDownBounds( cellBounds, DefaultSize );
            this.Bounds = bounds;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Walks the list box items and selects the first one whose ID matches. If none matches,
        /// the selection is left as it was, which is empty on a newly built form.
        /// </summary>
        public void SetSelectedID(uint id)
        {
            // Index で扱うのでIDの場合はIndexに変換する
            for (int i = 0; i < this.patternListBox.Items.Count; i++)
            {
                ArticleMarkInfo articleMarkInfo = (ArticleMarkInfo)this.patternListBox.Items[i];
                if (articleMarkInfo != null
                    && articleMarkInfo.ID == id)
                {
                    this.patternListBox.SelectedIndex = i;
                    break;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Does not invalidate. OnDropDown calls it before Show, so the first paint already uses
        /// this width.
        /// </summary>
        public void SetItemMarkWidth(int value)
        {
            this.itemMarkWidth = value;
        }

        /// <summary>
        /// Clearing first means that a second call replaces the items rather than appending to
        /// them. The stored list must not be null, because the foreach reads it directly.
        /// </summary>
        private void SetListView()
        {
            this.patternListBox.Items.Clear();
            foreach (ArticleMarkInfo articleMarkInfo in this.articleMarkInfos)
            {
                this.patternListBox.Items.Add(articleMarkInfo);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Reads the same two keys that SaveSize writes, falling back to the current size for each.
        /// The keys are fixed strings, so every drop-down of this type shares one remembered size.
        /// </summary>
        private void LoadSize()
        {
            Size defaultSize = this.Size;
            string widthSettings = "DropDownArticleMarkComboBox.Size.W";
            int width = Settings.GetInt32(widthSettings, defaultSize.Width);
            string heightSettings = "DropDownArticleMarkComboBox.Size.H";
            int height = Settings.GetInt32(heightSettings, defaultSize.Height);

            Size size = new Size(width, height);
            this.Size = size;
        }

        /// <summary>
        /// Called from OnClosed. A size the user set by resizing the tool window is therefore
        /// reused by the next drop-down that opens.
        /// </summary>
        private void SaveSize()
        {
            string widthSettings = "DropDownArticleMarkComboBox.Size.W";
            Settings.set_Int32(widthSettings, this.Width);
            string heightSettings = "DropDownArticleMarkComboBox.Size.H";
            Settings.set_Int32(heightSettings, this.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Enter sets the selected flag before closing, so OnClosed reports the highlighted entry.
        /// Escape closes without the flag, so nothing is reported. All other keys go to the base
        /// handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Return)
            {
                this.selected = true;
                Close();
                return true;
            }
            else if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            else
            {
                return base.ProcessDialogKey(keyData);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Registers the form with FormManager as a drop-down. OnClosed removes it again, so
            // each showing is registered exactly once.
            FormManager.AddDropDown(this);
        }

        /// <summary>
        /// The steps run in order: save the size, run base closing, unregister, then report the
        /// selection. The handler is invoked only when all three hold: the selected flag is set, an
        /// item is selected, and a handler is attached.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            SaveSize();
            base.OnClosed(e);
            FormManager.Remove(this);
            if (this.selected)
            {
                ArticleMarkInfo selectedInfo = SelectedArticleMarkInfo;
                if (selectedInfo != null && this.eventHandler != null)
                {
                    this.eventHandler(selectedInfo.ID);
                }
            }
            GC.KeepAlive(this);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Items are repainted after a resize because the text box width in ListBox_DrawItem
            // depends on the item width.
            this.patternListBox.Invalidate();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The background is always painted. A negative or out-of-range index, for example -1 when
        /// the list is empty, paints only that background.
        /// </summary>
        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                ListBox listBox = this.patternListBox;
                if (e.Index < listBox.Items.Count)
                {
                    var itemBound = e.Bounds;

                    ArticleMarkInfo articleMarkInfo = (ArticleMarkInfo)this.patternListBox.Items[e.Index];
                    if (articleMarkInfo != null)
                    {
                        // Worked example, assuming DpiHelper.ToDevice returns 5: an item at (0,0)
                        // that is 300 wide and 36 high, with itemMarkWidth 130, gets a mark box of
                        // (5,5,120,26) and a text box of (130,5,170,26).
                        const int MARGIN = 5;
                        int itemPadding = DpiHelper.ToDevice(MARGIN);
                        var itemsBound = itemBound;
                        itemsBound.X += itemPadding;
                        itemsBound.Y += itemPadding;
                        int padding = itemPadding * 2;
                        itemsBound.Width = this.itemMarkWidth - padding;
                        itemsBound.Height -= padding;

                        uint patternID = 0;
                        bool lineOnlyFlag = false;
                        // Indexed by the entry's construction ID. A null result leaves pattern ID
                        // 0 and lineOnlyFlag false.
                        var info = ConstructDivisionSetting.Infos[articleMarkInfo.ConstructionID];
                        if (info != null)
                        {
                            patternID = (uint)info.PatternID;
                            lineOnlyFlag = info.LinesFlag;
                        }
                        // Stays null when no Patterns object has been assigned. That null is
                        // passed on to DrawArticleMarkItem.
                        Patterns.Item patternItem = null;
                        if (Patterns != null)
                        {
                            patternItem = Patterns[(int)patternID];
                        }
                        ValleLia.Forms.ControlPaint.DrawArticleMarkItem(
                            e.Graphics,articleMarkInfo ,"Tahoma", this.baseAlignment.ToString(), patternItem,
                            itemsBound, e.ForeColor, e.BackColor, lineOnlyFlag);

                        // The text box starts at the end of the mark column and keeps the vertical
                        // inset, but no horizontal one.
                        var textsBound = itemBound;
                        textsBound.X += this.itemMarkWidth;
                        textsBound.Y += itemPadding;
                        textsBound.Width -= this.itemMarkWidth;
                        textsBound.Height -= padding;
                        ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, articleMarkInfo.Name, e.Font,textsBound, e.ForeColor );
                    }
                    GC.KeepAlive(this);
                    return;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Converts the current screen mouse position into list box coordinates to find the row
        /// that was clicked. This assumes the list box has already selected that row, because
        /// OnClosed reports the list box selection and not this index.
        /// </summary>
        private void ListBox_Click(object sender, EventArgs e)
        {
            Point mousePosition = Control.MousePosition;
            
            // クリックされたアイテムのインデックス番号を取得 
            Point point = this.patternListBox.PointToClient(mousePosition);
            int index = this.patternListBox.IndexFromPoint(point);

            // IndexFromPoint returns a negative value when the click is below the last row, so the
            // form stays open.
            if (index < 0)
            {
                GC.KeepAlive(this);
                return;
            }

            var pb = this.patternListBox.Items[index] as ArticleMarkInfo == null;
            if (pb)
            {
                GC.KeepAlive(this);
                return;
            }

            // Marks the click as a choice, so closing the form reports the selected entry's ID.
            this.selected = true;
            Close();
        }
    }


    /// <summary>
    /// Removes the listed property names from the set the designer exposes, which keeps them off
    /// the property grid for ArticleMarkComboBox at design time.
    /// </summary>
    public class ArticleMarkComboBoxDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(System.Collections.IDictionary Properties)
        {
            base.PostFilterProperties(Properties);
            Properties.Remove("DrawMode");
            Properties.Remove("DropDownStyle");
            Properties.Remove("Items");
            Properties.Remove("AutoCompleteCustomSource");
            Properties.Remove("AutoCompleteMode");
            Properties.Remove("AutoCompleteSource");
            Properties.Remove("FormatString");
            Properties.Remove("FormattingEnabled");
            Properties.Remove("DataSource");
            Properties.Remove("DisplayMember");
            Properties.Remove("ValueMember");
            Properties.Remove("Font");
            Properties.Remove("Text");
            Properties.Remove("ArticleMarkInfoList");
            Properties.Remove("SelectedArticleMarkInfo");
            Properties.Remove("SelectedID");
            Properties.Remove("SelectedIndex");
            Properties.Remove("ConstructDivisionSetting");
            Properties.Remove("Patterns");
            Properties.Remove("CurrentConstructionID");
            GC.KeepAlive(this);
        }
    }

    /// <summary>
    /// ArticleMarkComboBox の概要の説明です。
    /// </summary>
    [Designer(typeof(ArticleMarkComboBoxDesigner))]
    public class ArticleMarkComboBox : CustomComboBox
    {
        #region インスタンス変数

        private System.ComponentModel.Container components; 

        /// <summary>
        /// 条数記号情報一覧
        /// </summary>
        private System.Collections.Generic.List<ArticleMarkInfo> articleMarkInfoList;

        /// <summary>
        /// 配置位置
        /// </summary>
        private Alignment baseAlignment;

        /// <summary>
        /// 選択されている条数記号のID
        /// </summary>
        private uint selectedID;

        /// <summary>
        /// ドロップダウンアイテムの高さ
        /// </summary>
        private float itemHeight;

        /// <summary>
        /// 記号部分の幅
        /// </summary>
        private float itemMarkWidth;

        /// <summary>
        /// 条数記号の名前・記号の設定内容を非表示にするかどうか
        /// </summary>
        private bool lineOnly;

        #endregion
        #region 再描画
        
        /// <summary>
        /// 工事区分設定
        /// </summary>
        private ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting;

        /// <summary>
        /// パターン情報
        /// </summary>
        private PatternsEx patterns;

        /// <summary>
        /// 表示している再描画IDの工事区分ID
        /// </summary>
        private uint currentConstructionID;
        
        /// <summary>
        /// 現在の条数記号詳細
        /// </summary>
        private ArticleMarkDetail currentArticleMarkDetail;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ArticleMarkComboBox()
        {
            // These starting values match the DefaultValue attributes on ItemHeight (36) and
            // ItemMarkWidth (130).
            this.itemHeight = 36;
            this.itemMarkWidth = 130;
            // Created once. The ArticleMarkInfoList setter copies into this object instead of
            // replacing it, so references handed out, including the one given to the drop-down,
            // stay attached to the current contents.
            this.articleMarkInfoList = new System.Collections.Generic.List<ArticleMarkInfo>();
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                    this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region プロパティ

        /// <summary>
        /// ListBoxs の内容を取得または設定します。
        /// </summary>
        public System.Collections.Generic.List<ArticleMarkInfo> ArticleMarkInfoList
        {
            get { return this.articleMarkInfoList; }
            set
            {
                // Clearing and copying means a null value leaves the list empty. Neither
                // selectedID nor the display is touched, so a stale ID can remain until the next
                // redraw.
                this.articleMarkInfoList.Clear();
                if (value != null)
                {
                    this.articleMarkInfoList.AddRange(value);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 選択されている条数記号を取得または設定します。
        /// </summary>
        public ArticleMarkInfo SelectedArticleMarkInfo
        {
            get
            {
                // Returns the first entry whose ID equals SelectedID. With duplicate IDs, later
                // entries are never returned, and a missing ID gives null.
                foreach (var item in this.articleMarkInfoList)
                {
                    if (item.ID == this.SelectedID)
                    {
                        return item;
                    }
                }
                return null;
            }
            set
            {
                // Null maps to uint.MaxValue rather than 0, so OnDrawItem treats it as an unknown
                // ID and uses base drawing, not the "without setting" text.
                if (value == null)
                {
                    this.selectedID = uint.MaxValue;
                }
                else
                {
                    this.selectedID = value.ID;
                }
                OnSelectedChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// 選択されている条数記号を取得または設定します。
        /// </summary>
        public uint SelectedID
        {
            get
            {
                return this.selectedID;
            }
            set
            {
                // There is no check against the list and no comparison with the old value. Every
                // assignment raises SelectedChanged and repaints.
                this.selectedID = value;
                OnSelectedChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// 現在選択されている項目の 0 から始まるインデックスを取得または設定します。
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Returns the position of the first entry matching SelectedID, or -1 if there is
                // none.
                int result = -1;
                for (int i = 0; i < this.articleMarkInfoList.Count; i++)
                {
                    if (this.articleMarkInfoList[i].ID == this.SelectedID)
                    {
                        result = i;
                        break;
                    }
                }
                return result;
            }
            set
            {
                // With three entries, 1 selects the second entry's ID. Both 5 and -1 are ignored.
                // When the list is empty, any value sets SelectedID to 0, which is the "not set"
                // state.
                if (value >= 0 && value < this.articleMarkInfoList.Count)
                {
                    this.SelectedID = this.articleMarkInfoList[value].ID;
                }
                else
                {
                    if (this.articleMarkInfoList.Count == 0)
                    {
                        this.SelectedID = 0;
                    }
                }
            }
        }

        /// <summary>
        /// ドロップダウンアイテムの高さを取得・設定します。
        /// </summary>
        [Description("ドロップダウンアイテムの高さを取得・設定します。")]
        [Category("ArticleMarkComboBox")]
        [Browsable(true)]
        [DefaultValue(36)]
        public int ItemHeight
        {
            get
            {
                // Rounds the scaled float. For example, 36 scaled by 1.5 reads back as 54.
                int result = (int)System.Math.Round(this.itemHeight);
                GC.KeepAlive(this);
                return result;
            }
            set { this.itemHeight = value; }
        }

        /// <summary>
        /// 記号部分の幅を取得・設定します。
        /// </summary>
        [Description("記号部分の幅を取得・設定します。")]
        [Category("ArticleMarkComboBox")]
        [Browsable(true)]
        [DefaultValue(130)]
        public int ItemMarkWidth
        {
            get
            {
                int result = (int)System.Math.Round(this.itemMarkWidth);
                GC.KeepAlive(this);
                return result;
            }
            set { this.itemMarkWidth = value; }
        }

        /// <summary>
        /// 条数記号の名前・記号の設定内容を非表示にする場合、trueを指定します。
        /// </summary>
        [Description("条数記号の名前・記号の設定内容を非表示にする場合、trueを指定します。")]
        [Category("ArticleMarkComboBox")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool LineOnly
        {
            get { return this.lineOnly; }
            set { this.lineOnly = value; }
        }
        
        /// <summary>
        /// 条数記号数
        /// </summary>
        public int Count
        {
            get
            {
                int count = this.articleMarkInfoList.Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        #region 再描画
        
        /// <summary>
        /// 工事区分設定
        /// </summary>
        public ValleLia.Tools.ConstructDivisionSetting ConstructDivisionSetting
        {
            get { return this.constructDivisionSetting; }
            set { this.constructDivisionSetting = value; }
        }
        
        /// <summary>
        /// パターン情報
        /// </summary>
        public PatternsEx Patterns
        {
            get { return this.patterns; }
            set { this.patterns = value; }
        }

        /// <summary>
        /// 現在の工事区分ID名
        /// </summary>
        public uint CurrentConstructionID
        {
            get { return this.currentConstructionID; }
            set
            {
                if (this.currentConstructionID != value)
                {
                    this.currentConstructionID = value;
                    // 再描画
                    this.Invalidate();
                }
            }
        }
        
        /// <summary>
        /// 現在の条数記号詳細
        /// </summary>
        public ArticleMarkDetail CurrentArticleMarkDetail
        {
            get { return this.currentArticleMarkDetail; }
            set
            {
                if (this.currentArticleMarkDetail != value)
                {
                    this.currentArticleMarkDetail = value;
                    // 再描画
                    this.Invalidate();
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Left is stored as Center. Any other value is kept as given. OnDropDown passes this
        /// mapped value on to the drop-down.
        /// </summary>
        public void SetBaseAlignment(Alignment value)
        {
            if (value == Alignment.Left)
            {
                this.baseAlignment = Alignment.Center;
            }
            else
            {
                this.baseAlignment = value;
            }
            this.Invalidate();
        }

        /// <summary>
        /// コントロールのサイズ変更に合わせてアイテムのサイズ変更をスケーリングする
        /// </summary>
        /// <param name="factor">0～1の範囲で指定する、コントロールの新しいサイズに適用する比率</param>
        /// <param name="specified">スケーリングプロセスの影響を受けるコントロールの境界の値を表すBoundsSpecified</param>
        protected override void ScaleControl( SizeF factor, BoundsSpecified specified )
        {
            base.ScaleControl(factor, specified);

            // Both values are multiplied by the scaling factor. With 1.25, itemHeight goes from 36
            // to 45 and itemMarkWidth from 130 to 162.5. ItemMarkWidth then returns 162, because
            // Math.Round rounds a midpoint to the even neighbour.
            double heightRatio = factor.Height;
            this.itemHeight = (float)(this.itemHeight * heightRatio);
            
            double widthRatio = factor.Width;
            this.itemMarkWidth = (float)(this.itemMarkWidth * widthRatio);
            GC.KeepAlive(this);
        }

        protected override void OnDropDown(EventArgs e)
        {
            // A new form is built on every opening. Items must be set before SetSelectedID, which
            // searches them. CalcBounds runs after the constructor has restored the saved size.
            // The handler is attached before Show, so a choice made in the form reaches
            // SelectedID.
            DropDownArticleMarkComboBox ddcb = new DropDownArticleMarkComboBox(this.Width,this.ItemHeight);
            ddcb.SetDropDownItems(this.articleMarkInfoList);
            ddcb.SetSelectedID(this.SelectedID);
            ddcb.SetItemMarkWidth(this.ItemMarkWidth);
            Rectangle rc = this.ClientRectangle;
            Rectangle bounds = this.RectangleToScreen(rc);
            ddcb.CalcBounds(bounds);
            ddcb.SetBaseAlignment(this.baseAlignment);
            ddcb.ConstructDivisionSetting = this.ConstructDivisionSetting;
            ddcb.Patterns = this.Patterns;
            ddcb.Selected += new DropDownArticleMarkComboBoxSelectedEventHandler(DropDownArticleMark_Selected);
            ddcb.Show(this);
        }

        protected override void OnNextItem(EventArgs e)
        {
            // Finds the position of the current ID. Nothing changes if the ID is not in the list
            // or is already on the last entry, so stepping does not wrap around.
            int index = -1;
            // IDの一致するアイテム番号を取りだす
            for (int i = 0; i < this.articleMarkInfoList.Count; i++)
            {
                if (this.articleMarkInfoList[i].ID == this.SelectedID)
                {
                    index = i;
                    break;
                }
            }

            // 一番後ろでなければ、次のアイテムを選択する
            if (index != -1
                && index < this.articleMarkInfoList.Count - 1)
            {
                this.SelectedID = this.articleMarkInfoList[index + 1].ID;
            }

            GC.KeepAlive(this);
        }

        protected override void OnPrevItem(EventArgs e)
        {
            // Mirrors OnNextItem: nothing changes when the ID is missing or is already on the
            // first entry.
            int index = -1;
            // IDの一致するアイテム番号を取りだす
            for (int i = 0; i < this.articleMarkInfoList.Count; i++)
            {
                if (this.articleMarkInfoList[i].ID == this.SelectedID)
                {
                    index = i;
                    break;
                }
            }

            // 一番前でなければ、前のアイテムを選択する
            if (index != -1
                && index > 0)
            {
                this.SelectedID = this.articleMarkInfoList[index - 1].ID;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Draws the closed box in three cases. A selected ID found in the list draws its mark and
        /// name. A nonzero ID not in the list falls back to base drawing. An ID of 0 draws either a
        /// placeholder mark or the text "without setting".
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();

            bool exits = false;
            foreach (ArticleMarkInfo articleMarkInfo in this.articleMarkInfoList)
            {
                if (articleMarkInfo.ID == this.SelectedID)
                {
                    exits = true;
                    break;
                }
            }

            // Covers a nonzero ID that is missing from the list, including uint.MaxValue from a
            // null selection. That case returns before DrawFocusRectangle is reached.
            if (!exits
                && this.SelectedID != 0)
            {
                base.OnDrawItem(e);
                return;
            }

            var itemForeColor = e.ForeColor;
            var itemBackColor = e.BackColor;
            var itemBound = e.Bounds;
            var itemsMarkWidth = this.ItemMarkWidth;
            const int MARGIN = 5;
            int itemPadding = DpiHelper.ToDevice(MARGIN);
            var itemsBound = itemBound;
            itemsBound.X += itemPadding;
            itemsBound.Y += itemPadding;
            int padding = itemPadding * 2;
            // The mark and text boxes are laid out as in the drop-down's DrawItem, using the
            // rounded ItemMarkWidth.
            itemsBound.Width = itemsMarkWidth - padding;
            itemsBound.Height -= padding;

            var textsBound = itemBound;
            textsBound.X += itemsMarkWidth;
            textsBound.Y += itemPadding;
            textsBound.Width -= itemsMarkWidth;
            textsBound.Height -= padding;

            if (exits)
            {
                if (SelectedArticleMarkInfo != null)
                {
                    // Drawing uses a clone, so that replacing Detail with CurrentArticleMarkDetail
                    // does not alter the entry stored in the list.
                    var articleMarkInfo = (ArticleMarkInfo)SelectedArticleMarkInfo.Clone();
                    if (this.CurrentArticleMarkDetail != null)
                    {
                        articleMarkInfo.Detail = CurrentArticleMarkDetail;
                    }
                    uint patternID = 0;
                    bool lineOnlyFlag = false;
                    // Example: with an entry whose construction ID is 2 and a
                    // CurrentConstructionID of 5, the lookup uses Infos[5]. With
                    // CurrentConstructionID at 0, it uses Infos[2].
                    var constructDivision = CurrentConstructionID == 0
                                                ? ConstructDivisionSetting.Infos[articleMarkInfo.ConstructionID]
                                                : ConstructDivisionSetting.Infos[CurrentConstructionID];
                    if (constructDivision != null)
                    {
                        patternID = (uint)constructDivision.PatternID;
                        lineOnlyFlag = constructDivision.LinesFlag;
                    }
                    Patterns.Item patternItem = null;
                    if (this.Patterns != null)
                    {
                        patternItem = this.Patterns[(int)patternID];
                    }
                    // The closed box passes this extra lineOnly argument. The drop-down's
                    // DrawArticleMarkItem call does not pass it.
                    bool lineOnly = this.lineOnly;
                    ValleLia.Forms.ControlPaint.DrawArticleMarkItem(
                        e.Graphics, articleMarkInfo, "Tahoma", this.baseAlignment.ToString(), patternItem,
                        itemsBound, itemForeColor, itemBackColor, lineOnlyFlag, lineOnly );
                    // The name is drawn only when LineOnly is false, which keeps the box to the
                    // mark alone in line-only mode.
                    if (!this.LineOnly)
                    {
                        ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, articleMarkInfo.Name, e.Font, textsBound, itemForeColor);
                    }
                }
            }
            else if (this.CurrentConstructionID != 0
                && this.LineOnly
                && this.ConstructDivisionSetting.Infos.Count >= this.CurrentConstructionID)
            {
                // 「未設定」を表示する条数記号を生成
                var constructionId = this.currentConstructionID;
                // Reached only when SelectedID is 0, CurrentConstructionID is nonzero, LineOnly is
                // set, and Infos.Count is at least that ID. For example, Count 3 allows ID 3,
                // while ID 4 falls through to the "without setting" text.
                var constructDivision = this.ConstructDivisionSetting.Infos[constructionId];
                uint patternID = 0;
                bool lineOnlyFlag = false;
                if (constructDivision != null)
                {
                    patternID = (uint)constructDivision.PatternID;
                    lineOnlyFlag = constructDivision.LinesFlag;
                }
                Patterns.Item patternItem = null;
                if (this.Patterns != null)
                {
                    patternItem = this.Patterns[(int)patternID];
                }
                bool lineOnly = this.lineOnly;
                // A fresh ArticleMarkInfo(0) stands in as the placeholder entry. It is drawn with
                // the current construction's pattern.
                ValleLia.Forms.ControlPaint.DrawArticleMarkItem(
                    e.Graphics, new ArticleMarkInfo(0), "Tahoma", this.baseAlignment.ToString(), patternItem,
                    itemsBound, itemForeColor, itemBackColor, lineOnlyFlag, lineOnly);
            }
            else
            {
                //記号を描かず未設定と表示する。
                ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, "without setting", e.Font, textsBound, itemForeColor);
            }
            e.DrawFocusRectangle();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Raises SelectedChanged first and then invalidates, so the closed box repaints with the
        /// new selection.
        /// </summary>
        protected virtual void OnSelectedChanged(EventArgs e)
        {
            if (this.SelectedChanged != null)
            {
                this.SelectedChanged(this, e);
            }
            this.Invalidate();
        }

        /// <summary>
        /// 選択されている条数記号が変更された場合に発生します。
        /// </summary>
        [Description("選択されている条数記号が変更された場合に発生します。")]
        [Category("ArticleMarkComboBox")]
        [Browsable(true)]
        public event EventHandler SelectedChanged;

        /// <summary>
        /// Called through the drop-down's Selected delegate. Assigning through the SelectedID
        /// property, rather than the field, is what raises SelectedChanged.
        /// </summary>
        protected void DropDownArticleMark_Selected( uint id)
        {
            this.SelectedID = id;
        }
    }
}
