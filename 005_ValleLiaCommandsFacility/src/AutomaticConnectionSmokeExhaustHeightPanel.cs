/*
 * A Windows Forms user control holding one millimetre value box for an absolute height, with a
 * drop-down history of recent values. AcquireParameters loads the last value (default 3000) and up
 * to HistoryMax history entries from the application parameters, and UpdateParameters writes them
 * back. SetExistMainLineHeightMode locks the box to a duct entity's BottomHeight and keeps the
 * user's own value in backupAbsoluteHeight. ResetExistMainLineHeightMode restores that value, and
 * both parameter methods read or write the backup while the mode is on. The HeightChanged event
 * fires when editing in the box ends.
 */
namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 排煙自動接続の高さ入力をまとめたサブパネルです。
    /// </summary>
    public class AutomaticConnectionSmokeExhaustHeightPanel : System.Windows.Forms.UserControl, ValleLia.Commands.ICommandChildPanel
    {
        private ValleLia.Forms.Controls.ValueBox absoluteHeightValueBox;
        private System.ComponentModel.Container components = null;
        private const string AbsoluteHeightKey = "Cmd.Facility.AutomaticConnectionSmokeExhaustHeightPanel.AbsoluteHeight";
        /// <summary>
        /// Prefix only; a history slot index from 0 to HistoryMax - 1 is appended, giving keys
        /// ending in ".0" to ".9".
        /// </summary>
        private const string AbsoluteHeightHistoryKey = "Cmd.Facility.AutomaticConnectionSmokeExhaustHeightPanel.AbsoluteHeightHistory.";
        private const int HistoryMax = 10;
        /// <summary>
        /// 高さが変更された時に発生するイベントです。
        /// </summary>
        public event System.EventHandler HeightChanged;
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public AutomaticConnectionSmokeExhaustHeightPanel()
        {
            // If InitializeComponent or the font setup throws, the finally block disposes the
            // half-built control before the exception propagates.
            bool initialized = false;
            try
            {
                InitializeComponent();
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);
                this.Text = "高さ";
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    this.Dispose();
                }
            }
        }
        /// <summary>
        /// 高さの絶対値を得る、又は指定をします。
        /// </summary>
        public double AbsoluteHeight
        {
            get { return absoluteHeightValueBox.ValueDouble; }
            set { absoluteHeightValueBox.ValueDouble = value; }
        }
        /// <summary>
        /// 保存されたパラメータから前回値と履歴を取得する。
        /// </summary>
        public virtual void AcquireParameters()
        {
            double absoluteHeight = ValleLia.Application.Parameters.GetDouble(AbsoluteHeightKey, 3000d);
            // While the main line mode is on, the box shows the duct's height, so the saved value
            // goes to the backup instead of overwriting it.
            if (this.isExistMainLineHeightMode)
            {
                this.backupAbsoluteHeight = absoluteHeight;
            }
            else
            {
                this.absoluteHeightValueBox.ValueDouble = absoluteHeight;
            }

            // Only slots present in the parameters are read, in index order, so a gap in the slots
            // leaves no gap in the list.
            for (int index = 0; index < HistoryMax; index++)
            {
                string key = AbsoluteHeightHistoryKey + index;
                if (ValleLia.Application.Parameters.ContainsKey(key))
                {
                    double historyValue = ValleLia.Application.Parameters.get_Double(key);
                    this.absoluteHeightValueBox.Items.Add(historyValue);
                }
            }
        }
        /// <summary>
        /// 指定値と履歴をパラメータに格納する。
        /// </summary>
        public virtual void UpdateParameters()
        {
            double absoluteHeight;
            // In main line mode the box holds the borrowed BottomHeight, so the backup is stored;
            // the entity's height never becomes the saved value.
            if (this.isExistMainLineHeightMode)
            {
                absoluteHeight = this.backupAbsoluteHeight;
            }
            else
            {
                absoluteHeight = this.absoluteHeightValueBox.ValueDouble;
            }
            ValleLia.Application.Parameters.set_Double(AbsoluteHeightKey, absoluteHeight);

            int index = 0;
            // Items are written in list order from slot 0, so the most recent entry, kept at the
            // front by AddHistoryHeight, lands in slot 0.
            foreach (double historyValue in this.absoluteHeightValueBox.Items)
            {
                string key = AbsoluteHeightHistoryKey + index;
                ValleLia.Application.Parameters.set_Double(key, historyValue);
                index++;
            }
        }
        private bool isExistMainLineHeightMode = false; //本線高さ取り込みモード状態フラグ
        private double backupAbsoluteHeight = 0.0;//パラメータのバックアップ用
        /// <summary>
        /// 本線高さ取り込みモードを設定する。データのバックアップ操作はコマンドが担当
        /// </summary>
        /// <param name="ductEntity"></param>
        public void SetExistMainLineHeightMode(ValleLia.Databases.DbEntity ductEntity)
        {
            // Calling this again while the mode is on does nothing, so the backup is not replaced
            // by the BottomHeight already on display.
            if (!this.isExistMainLineHeightMode)
            {
                this.isExistMainLineHeightMode = true;
                this.backupAbsoluteHeight = this.absoluteHeightValueBox.ValueDouble;
                this.absoluteHeightValueBox.Enabled = false;
                this.absoluteHeightValueBox.ValueDouble = ductEntity.GetParameterDouble("BottomHeight");
            }
        }
        /// <summary>
        /// 本線高さ取り込みモードを解除する。
        /// </summary>
        public void ResetExistMainLineHeightMode()
        {
            // Calling this when the mode is off does nothing, which leaves the user's current
            // value in place.
            if (this.isExistMainLineHeightMode)
            {
                this.isExistMainLineHeightMode = false;
                this.absoluteHeightValueBox.Enabled = true;
                this.absoluteHeightValueBox.ValueDouble = backupAbsoluteHeight;
            }
        }
        /// <summary>
        /// 高さの履歴を追加する。
        /// </summary>
        /// <param name="heightValue"></param>
        public void AddHistoryHeight(double heightValue)
        {
            // A value already in the list is moved to the front instead of being duplicated: with
            // [3000, 2500], adding 2500 gives [2500, 3000].
            if (this.absoluteHeightValueBox.Items.Contains(heightValue))
            {
                this.absoluteHeightValueBox.Items.Remove(heightValue);
            }

            // Entries are dropped from the end until fewer than HistoryMax remain, so after the
            // insert the list holds at most HistoryMax: 10 items plus a new value gives 10, with
            // the oldest gone.
            if (this.absoluteHeightValueBox.Items.Count >= HistoryMax)
            {
                do
                {
                    int index = this.absoluteHeightValueBox.Items.Count - 1;
                    this.absoluteHeightValueBox.Items.RemoveAt(index);
                } while (this.absoluteHeightValueBox.Items.Count >= HistoryMax);
            }
            this.absoluteHeightValueBox.Items.Insert(0, heightValue);
        }
        private void AbsoluteHeightValueBox_ValueEditEnd(object sender, System.EventArgs e)
        {
            // The event is raised with null event args, so handlers must not rely on the second
            // argument.
            this.HeightChanged?.Invoke(this, null);
        }
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region コンポーネント デザイナーで生成されたコード
        /// <summary> 
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionSmokeExhaustHeightPanel));
            this.absoluteHeightValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.SuspendLayout();
            // 
            // absoluteHeightValueBox
            // 
            resources.ApplyResources(this.absoluteHeightValueBox, "absoluteHeightValueBox");
            this.absoluteHeightValueBox.Name = "absoluteHeightValueBox";
            this.absoluteHeightValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Format90;
            this.absoluteHeightValueBox.ValueType = ValleLia.Forms.Controls.ValueType.MilliMeter;
            this.absoluteHeightValueBox.ValueEditEnd += new System.EventHandler(this.AbsoluteHeightValueBox_ValueEditEnd);
            // 
            // AutomaticConnectionSmokeExhaustHeightPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.absoluteHeightValueBox);
            this.Name = "AutomaticConnectionSmokeExhaustHeightPanel";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
