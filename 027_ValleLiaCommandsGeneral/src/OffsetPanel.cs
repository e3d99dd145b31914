/*
 * A "parallel line" (平行線) command panel with an integer interval text box, a count combo box and a
 * debug-only checkbox. AcquireParameters fills the controls before the dialog opens: the interval
 * and debug flag come from the application Parameters store, and the count comes from a static
 * field shared by all instances. UpdateParameters writes them back when the dialog closes. A
 * second panel can be linked to an existing one through InitContextPanel, after which its change
 * handlers push each edit to that panel instead of calling CommandOperation.RepeatTemp.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// 「平行線」コマンドの専用パネルクラス
    /// </summary>
    public partial class OffsetPanel : UserControl, ICommandChildPanel
    {
        #region プロパティ

        /// <summary>
        /// 間隔を得る・設定する
        /// </summary>
        public double Interval
        {
            // The getter returns the magnitude, so an entry of -50 reads as 50, while the setter
            // stores the value unchanged.
            get { return System.Math.Abs(this.textBoxInterval.ValueDouble); }
            set { this.textBoxInterval.ValueDouble = value; return; }
        }
        /// <summary>
        /// コンボボックスで指定した個数を返す
        /// </summary>
        public int Count
        {
            get
            {
                int count = this.comboBoxCount.ValueInteger;
                // Zero or negative values become 1, so callers always get at least one line.
                count = count > 0 ? count : 1;
                return count;
            }
            set
            {
                this.comboBoxCount.ValueInteger = value;
                return;
            }
        }

		/// <summary>
		/// ラバーバンドを作成するか
		/// </summary>
		public bool DebugRubber
		{
			get
			{
				// The value is true only in debug mode, so a checked box left over from earlier
				// has no effect otherwise.
				return (this.debugFlag && this.debugRubberCheckBox.Checked);
			}
			set
			{
				this.debugRubberCheckBox.Checked = value;
				return;
			}
		}

        #endregion

        #region 構築関係

        /// <summary>
        /// The count is kept here, not in Parameters, so it carries over between panel instances
        /// but starts again at 1 each run.
        /// </summary>
        static int countBackup = 1;

        /// <summary>
        /// 初期化
        /// </summary>
        public OffsetPanel(bool debugFlag)
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);

            // 「作図方法」
            this.Text = "作図方法";

            // The combo box offers "1" to "10", and index 0 selects "1".
            for (int i=1; i <= 10; i++)
                this.comboBoxCount.Items.Add(i.ToString());
            this.comboBoxCount.SelectedIndex = 0;
			// The checkbox is shown only when the panel is built in debug mode.
			this.debugRubberCheckBox.Visible = debugFlag;
			this.debugFlag = debugFlag;
            return;
        }

        #endregion

        #region public メソッド

        /// <summary>
        /// ダイアログボックスが表示される直前に呼出され、
        /// ダイアログボックスの初期化をする
        /// </summary>
        public virtual void AcquireParameters()
        {
            // A stored count below 1 is raised to 1.
            this.Count = countBackup < 1 ? 1 : countBackup;

            string ID1 = "OffsetPanel.Interval";
            // The interval is 100.0 when nothing is stored under this key.
            this.Interval = ValleLia.Application.Parameters.GetDouble(ID1, 100.0);

			// In non-debug mode the key is neither read nor changed, so the checkbox keeps its
			// state.
			if (this.debugFlag)
			{
				string ID2 = "OffsetPanel.DebugRubber";
				this.DebugRubber = Parameters.GetBoolean(ID2, false);
			}

			return;
        }

        /// <summary>
        /// ダイアログボックスが閉じられた時に呼ばれ、
        /// データ処理を行なう
        /// </summary>
        public virtual void UpdateParameters()
        {
            // Only the in-memory static is updated for the count; the interval and debug flag go
            // to Parameters.
            countBackup = this.Count;

            // パラメータ：間隔
            string ID1 = "OffsetPanel.Interval";
            ValleLia.Application.Parameters.set_Double(ID1, this.Interval);

			if (this.debugFlag)
			{
				// パラメータ：ラバーバンドを作成するか
				string ID2 = "OffsetPanel.DebugRubber";
				ValleLia.Application.Parameters.set_Boolean(ID2, this.DebugRubber);
			}
			return;
        }

        /// <summary>
        /// リボンコントロールの初期化
        /// この関数で元となるパネルから、リボンをコントロールを行うパネルに
        /// 現在の設定状態を引き継ぐ
        /// </summary>
        /// <param name="control">現状の設定を含むパネル</param>
        public void InitContextPanel(OffsetPanel control)
        {
            // プロパティで戻り値の初期化
            this.Interval = control.Interval;
            this.Count = control.Count;
            this.SuspendLayout();
            // A height of 44 logical units is converted to device pixels for the current DPI.
            this.Height = DpiHelper.ToDevice(44);
            this.ResumeLayout(false);

            // イベント用に参照を持つ
            this.contextRibbon = control;
            return;
        }

        #endregion

        #region Implement

        /// <summary>
        /// 間隔が変更されたとき内部コントロールの間隔も変更する
        /// </summary>
        private void textBoxInterval_TextChanged(object sender, EventArgs e)
        {
            // On a linked panel each edit is copied to the source panel, so both show the same
            // interval; an unlinked panel calls RepeatTemp instead.
            if (this.contextRibbon != null)
                this.contextRibbon.Interval = this.Interval;
            else
                CommandOperation.RepeatTemp();
            return;
        }

        /// <summary>
        /// コンボボックスの個数が変更されたとき、内部コントロールの個数も変更する
        /// </summary>
        private void comboBoxCount_TextChanged(object sender, EventArgs e)
        {
            // The count is forwarded in the same way, already raised to at least 1 by the Count
            // getter.
            if (this.contextRibbon != null)
                this.contextRibbon.Count = this.Count;
            else
                CommandOperation.RepeatTemp();
            return;
        }

        /// <summary>
        /// ラバーバンドのデバック表示ON/OFF
        /// </summary>
        private void debugRubberCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The value forwarded is the debug-gated DebugRubber, not the raw checkbox state.
            if (this.contextRibbon != null)
                this.contextRibbon.DebugRubber = this.DebugRubber;
            else
                CommandOperation.RepeatTemp();
            return;
        }
        #endregion

        #region フィールド

        // コマンドパネルからリボンに処理を投げる場合に、リボンのインスタンスを持つ変数
        // コマンドパネルの参照のとき非 null
        private OffsetPanel contextRibbon = null;

        // デバッグモードで起動しているか
        private bool debugFlag;

        #endregion
    }
}
