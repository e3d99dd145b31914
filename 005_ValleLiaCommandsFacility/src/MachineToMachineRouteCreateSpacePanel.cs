/*
 * A route-creation command uses this child panel to take three settings: a set of shaft zones, a
 * set of main-route zones, and whether the route is PS or multiple. Both zone lists refill from
 * the supplied room category each time they drop down. A change to either zone list raises
 * CheckedTexChanged. The checkbox is saved to the application-wide Parameters store, while the
 * zone texts are saved to a SettingsProvider that the caller passes in. MachineItem holds a
 * polyline with its ChainedItem and reads its end points, directions and last-segment length;
 * AdjustmentPoint moves the line's end. PseudoChainedItemInfo only holds values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Commands;
using static ValleLia.Application;
using ValleLia.Entities.FacilityItems;
using System.Runtime.CompilerServices;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// AcquireParameters and UpdateParameters handle only the checkbox, and the Command pair
    /// handles only the zone texts, so a host must call both pairs to restore or save the whole
    /// panel.
    /// </summary>
    public class MachineToMachineRouteCreateSpacePanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
        /// <summary>
        /// Shaft zone picker, read by GetShaftZones and stored under the Shaft key.
        /// </summary>
        private ValleLia.Forms.Controls.CheckedListComboBox checkedListComboBox1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Main-route zone picker, read by GetMainRouteZones and stored under the MainRoute key.
        /// </summary>
        private ValleLia.Forms.Controls.CheckedListComboBox checkedListComboBox2;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Checked selects a PS route and unchecked selects a multiple route, so IsPsRoute and
        /// IsMultipleRoute always return opposite values.
        /// </summary>
        private System.Windows.Forms.CheckBox rootTypeCheckBox;
        private ValleLia.Forms.Controls.HelpIcon helpIcon1;
        /// <summary> 
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Zone names offered in both dropdowns; when null or empty, the lists show only names that
        /// are already checked.
        /// </summary>
        private ZoneCategory roomCategory;

        /// <summary>
        /// Backing delegate for CheckedTexChanged; both combo-box text-change handlers invoke it.
        /// </summary>
        private EventHandler checkedTexChanged;

        public MachineToMachineRouteCreateSpacePanel(ValleLia.Tools.ZoneCategory roomCategory)
        {
            // Must run first, because the control fields stay null until it creates them.
            InitializeComponent();

            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            this.Text = "スペース";
            this.roomCategory = roomCategory;

            // Replaces the designer's Red and Lime swatch colors with the application's shaft and
            // main-route colors, which only works after InitializeComponent.
            label2.BackColor = ValleLia.Application.SystemColors.AutoConnectionShaft;
            label3.BackColor = ValleLia.Application.SystemColors.AutoConnectionMainRoute;
        }

        /// <summary> 
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナ生成コード
        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineToMachineRouteCreateSpacePanel));
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.checkedListComboBox2 = new ValleLia.Forms.Controls.CheckedListComboBox();
            this.checkedListComboBox1 = new ValleLia.Forms.Controls.CheckedListComboBox();
            this.rootTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            this.SuspendLayout();
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Red;
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Lime;
            this.label3.Name = "label3";
            // 
            // checkedListComboBox2
            // 
            resources.ApplyResources(this.checkedListComboBox2, "checkedListComboBox2");
            this.checkedListComboBox2.Name = "checkedListComboBox2";
            this.checkedListComboBox2.CheckedItemsTextChanged += new System.EventHandler(this.checkedListComboBox2_CheckedItemsTextChanged);
            this.checkedListComboBox2.DropDown += new System.EventHandler(this.checkedListComboBox2_DropDown);
            // 
            // checkedListComboBox1
            // 
            resources.ApplyResources(this.checkedListComboBox1, "checkedListComboBox1");
            this.checkedListComboBox1.Name = "checkedListComboBox1";
            this.checkedListComboBox1.CheckedItemsTextChanged += new System.EventHandler(this.checkedListComboBox1_CheckedItemsTextChanged);
            this.checkedListComboBox1.DropDown += new System.EventHandler(this.checkedListComboBox1_DropDown);
            // 
            // rootTypeCheckBox
            // 
            resources.ApplyResources(this.rootTypeCheckBox, "rootTypeCheckBox");
            this.rootTypeCheckBox.Name = "rootTypeCheckBox";
            this.rootTypeCheckBox.UseVisualStyleBackColor = true;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "MachineToMachineRouteCreateSpacePanel_RootTypeCheck";
            // 
            // MachineToMachineRouteCreateSpacePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.helpIcon1);
            this.Controls.Add(this.rootTypeCheckBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.checkedListComboBox2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.checkedListComboBox1);
            this.Name = "MachineToMachineRouteCreateSpacePanel";
            this.ResumeLayout(false);

        }
        #endregion

        public event EventHandler CheckedTexChanged
        {
            // Synchronized locks the instance, so concurrent add and remove calls cannot lose one
            // another's handler combination.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add => checkedTexChanged = (EventHandler)Delegate.Combine(checkedTexChanged, value);
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove => checkedTexChanged = (EventHandler)Delegate.Remove(checkedTexChanged, value);
        }

        #region ICommandChildPanel メンバ

        public virtual void AcquireParameters()
        {
            string rootTypeKey = "CmdPanel.Facility.MachineToMachineRouteCreateSpacePanel.RootType";
            // With no stored value this defaults to true, meaning a PS route.
            this.rootTypeCheckBox.Checked = Parameters.GetBoolean(rootTypeKey, true);
        }
        public virtual void UpdateParameters()
        {
            string rootTypeKey = "CmdPanel.Facility.MachineToMachineRouteCreateSpacePanel.RootType";
            // Uses the same key string as AcquireParameters; the two strings must stay identical
            // for the setting to round-trip.
            Parameters.set_Boolean(rootTypeKey, this.rootTypeCheckBox.Checked);
        }

        #endregion

        /// <summary>無筋水平（PS）ルート作成判定</summary>
        public bool IsPsRoute()
        {
            return this.rootTypeCheckBox.Checked;
        }
        /// <summary>複線ルート作成判定</summary>
        public bool IsMultipleRoute()
        {
            return !this.rootTypeCheckBox.Checked;

        }

        /// <summary>シャフトゾーンを返す</summary>
        public List<string> GetShaftZones()
        {
            return this.checkedListComboBox1.GetCheckedItems();
        }

        /// <summary>主動線ゾーンを返す</summary>
        public List<string> GetMainRouteZones()
        {
            return this.checkedListComboBox2.GetCheckedItems();
        }

        /// <summary>シャフトゾーンと主動線ゾーンの設定が矛盾していたらtrue</summary>
        public bool IsError()
        {

            // A name checked in both lists is a conflict. For example, shaft {"PS","シャフト"} and
            // main route {"廊下","PS"} collide on "PS" and return true, while an empty list on
            // either side returns false. Names are compared with ordinal string equality.
            List<string> shaftZones = GetShaftZones();
            List<string> mainRouteZones = GetMainRouteZones();

            for (int i = 0; i < shaftZones.Count; i++)
            {
                for (int j = 0; j < mainRouteZones.Count; j++)
                {
                    if (mainRouteZones[j] == shaftZones[i]) return true;
                }

            }

            return false;
        }

        /// <summary> コマンドキャッシュからパラメータを取り出す </summary>
        public void CommandAcquireParameters(SettingsProvider parameters)
        {
            // When a key is absent, the texts "PS,シャフト" and "廊下" become the initial checked
            // selections.
            this.checkedListComboBox1.CheckedItemsText = parameters.GetString("CmdPanel.Facility.MachineToMachineRouteCreateSpacePanel.Shaft", "PS,シャフト");
            this.checkedListComboBox2.CheckedItemsText = parameters.GetString("CmdPanel.Facility.MachineToMachineRouteCreateSpacePanel.MainRoute", "廊下");
        }

        /// <summary> コマンドキャッシュにパラメータを保存する </summary>
        public void CommandUpdateParameters(SettingsProvider parameters)
        {
            string key1 = "CmdPanel.Facility.MachineToMachineRouteCreateSpacePanel.Shaft";
            // These keys must match the ones read in CommandAcquireParameters.
            parameters.set_String(key1, this.checkedListComboBox1.CheckedItemsText);
            string key2 = "CmdPanel.Facility.MachineToMachineRouteCreateSpacePanel.MainRoute";
            parameters.set_String(key2, this.checkedListComboBox2.CheckedItemsText);
        }

        private void checkedListComboBox1_DropDown(object sender, EventArgs e)
        {
            // Rebuilds the items on every dropdown. After Clear, the names from GetCheckedItems
            // are added first, so checked names that are not in the category stay visible. Each
            // category name not already present is then appended, and IndexOfValue keeps
            // duplicates out.
            this.checkedListComboBox1.Items.Clear();

            foreach (string value in this.checkedListComboBox1.GetCheckedItems())
            {
                this.checkedListComboBox1.Items.Add(value);
            }

            // With a null or empty category, only the checked names are listed.
            if (this.roomCategory != null && this.roomCategory.Count > 0)
            {
                foreach (ZoneData zoneData in this.roomCategory)
                {
                    if (this.checkedListComboBox1.IndexOfValue(zoneData.Name) < 0)
                    {
                        this.checkedListComboBox1.Items.Add(zoneData.Name);
                    }
                }
            }
        }

        private void checkedListComboBox2_DropDown(object sender, EventArgs e)
        {
            // Same rebuild as the shaft dropdown, applied to the main-route list.
            this.checkedListComboBox2.Items.Clear();

            foreach (string value in this.checkedListComboBox2.GetCheckedItems())
            {
                this.checkedListComboBox2.Items.Add(value);
            }

            if (this.roomCategory != null && this.roomCategory.Count > 0)
            {
                foreach (ZoneData zoneData in this.roomCategory)
                {
                    if (this.checkedListComboBox2.IndexOfValue(zoneData.Name) < 0)
                    {
                        this.checkedListComboBox2.Items.Add(zoneData.Name);
                    }
                }
            }
        }

        private void checkedListComboBox1_CheckedItemsTextChanged(object sender, EventArgs e)
        {
            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot null it. Subscribers receive a null sender and null args.
            EventHandler handler = this.checkedTexChanged;
            if (handler != null) handler(null, null);
        }

        private void checkedListComboBox2_CheckedItemsTextChanged(object sender, EventArgs e)
        {
            // Same relay as the shaft handler, so one subscription covers changes to either list.
            EventHandler handler = this.checkedTexChanged;
            if (handler != null) handler(null, null);
        }

    }

    /// <summary>機器をつなぐ位置のポイントをもつクラス</summary>
    public class MachineItem
    {

        /// <summary>pointArray</summary>
        public PointArray Points;

        /// <param name="points">pointArray</param>
        /// <param name="item">chainedItem</param>
        public MachineItem(PointArray points, ChainedItem item)
        {
            this.Points = points;

            // A null argument becomes an empty PointArray, so the other members never see a null
            // Points.
            if (points == null) this.Points = new PointArray();

            this.ChainedItem = item;
        }

        /// <summary>ChainedItem</summary>
        public ChainedItem ChainedItem;

        /// <summary>線の終点での単位ベクトル</summary>
        public Point GetLastVector()
        {
            // With fewer than two points this returns Point.Empty. Otherwise the direction points
            // from the last point back toward the one before it: for (0,0),(10,0) it gives (-1,0).
            if (this.Points.Count < 2) return Point.Empty;

            Point lastPoint = this.Points[this.Points.Count - 1];
            Point vector = (this.Points[this.Points.Count - 2] - lastPoint).UnitVector();

            return vector;
        }

        /// <summary>線の始点での単位ベクトル</summary>
        public Point GetTopVector()
        {
            if (this.Points.Count < 2) return Point.Empty;

            Point firstPoint = this.Points[0];
            // The direction points from the first point toward the second: for (0,0),(10,0) it
            // gives (1,0).
            Point vector = (this.Points[1] - firstPoint).UnitVector();

            return vector;
        }

        /// <summary>線の終点</summary>
        public Point GetLastPoint()
        {
            // Requires at least one point; unlike the vector helpers, there is no count guard.
            return this.Points[this.Points.Count - 1];
        }

        /// <summary>線の始点</summary>
        public Point GetTopPoint()
        {
            return this.Points[0];
        }

        /// <summary>線の終点の長さを返す</summary>
        public double GetLastLength()
        {
            // A line with fewer than two points has no last segment, so the length is 0.
            if (this.Points.Count < 2) return 0;

            Point last = this.Points[this.Points.Count - 1];
            Point beforeLast = this.Points[this.Points.Count - 2];

            double length = beforeLast.DistanceXY(last);

            return length;
        }

        //--------------------------------機器配置関連
        /// <summary>幹線地点</summary>
        public Point OnMainPoint = Point.Empty;

        /// <summary>幹線地点からピンポイントに接続する地点へのベクトル  点の調整用</summary>
        public Point MainToVector = Point.Empty;


        /// <summary>逆PS</summary>
        /// <param name="movePoint"></param>
        public void AdjustmentPoint(Point movePoint)
        {
            // The offset is the distance from the current OnMainPoint to movePoint. A two-point
            // line first gets its midpoint inserted twice, so the end segment can move while the
            // start stays put. Lines with fewer than two points are left unchanged.
            Point item2Vector = movePoint - this.OnMainPoint;
            if (this.Points.Count == 2)
            {
                // For (0,0),(10,0) the points become (0,0),(5,0),(5,0),(10,0).
                Point mid = (this.Points[0] + this.Points[1]) * 0.5;
                this.Points.Insert(1, mid);
                this.Points.Insert(1, mid);
            }

            if (this.Points.Count > 2)
            {

                // The last two points shift by the offset. Continuing the example with OnMainPoint
                // (10,0) and movePoint (10,5), the offset is (0,5) and the line becomes
                // (0,0),(5,0),(5,5),(10,5).
                Point lastIndex = this.Points[this.Points.Count - 1] + item2Vector;
                this.Points[this.Points.Count - 1] = lastIndex;

                Point beforelastIndex = this.Points[this.Points.Count - 2] + item2Vector;
                this.Points[this.Points.Count - 2] = beforelastIndex;

                Point midPoint = this.Points[this.Points.Count - 1];
                // OnMainPoint follows the moved end, so the next call measures its offset from the
                // new position.
                this.OnMainPoint = midPoint;
            }
        }


        public MachineItem Clone()
        {
            // Points and ChainedItem are both cloned, so adjusting the copy leaves the original's
            // geometry intact. ChainedItem must be non-null for its Clone call.
            PointArray pt = this.Points.Clone();
            ChainedItem item = this.ChainedItem;
            MachineItem newItem = new MachineItem(pt, item.Clone());
            // The placement fields are assigned across so the copy keeps the same main-line anchor
            // and vector.
            newItem.OnMainPoint = this.OnMainPoint;
            newItem.MainToVector = this.MainToVector;
            return newItem;
        }

    }

    /// <summary>擬似チェインを初期の状態に戻すためのクラス</summary>
    public class PseudoChainedItemInfo
    {

        /// <summary>ids</summary>
        public UInt32Collection EntityIDs;

        /// <summary>チェイン番号</summary>
        public Int16 ChainNo;

        /// <summary>座標点</summary>
        public PointArray Points;

        /// <summary>ItemPoint</summary>
        public Point ItemPoint = Point.Empty;

        /// <summary>ItemVector</summary>
        public Point ItemVector = Point.Empty;

    }

}
