/*
 * Forms one tab's page in a DockingTab and holds one child panel that fills it. IsShow and
 * ParentTab raise ShowChanged and ParentPanelChanged only on a real change. When the control sits
 * on a tab, showing, selecting and hiding go through that tab; without a tab, the control's own
 * flags are set. The floating window's owner calls OnFloatingActivated.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Forms.Docking
{
    /// <summary>
    /// ドッキングコントロールクラス（各ドッキング・バーの基底）
    /// DockingTab のタブ 1 つ分で、子コントロール（パネル）を 1 つ載せる。
    /// </summary>
    public class DockingControl : UserControl
    {
        /// <summary>
        /// 表示の有無
        /// </summary>
        private bool isShow = true;

        /// <summary>
        /// 載っているタブ
        /// </summary>
        private DockingTab parentTab;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DockingControl()
        {
        }

        /// <summary>
        /// ID（ドッキング設定のキー、アイコン "Main." + ID の名前）
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// タブに表示するタイトル
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 表示の有無が変わった時
        /// </summary>
        public event EventHandler ShowChanged;

        /// <summary>
        /// フローティング・ウィンドウがアクティブになった時
        /// </summary>
        public event EventHandler FloatingActivated;

        /// <summary>
        /// 載っているドッキングパネルが変わった時
        /// </summary>
        public event EventHandler ParentPanelChanged;

        /// <summary>
        /// 表示の有無（タブとして出ているかどうか）
        /// </summary>
        public bool IsShow
        {
            get { return isShow; }
            set
            {
                // Setting the same value does nothing, so ShowChanged fires only on a real change.
                if (isShow == value)
                    return;
                isShow = value;
                ShowChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// タブの中で選択されているかどうか
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// 表示されていて、かつ選択されているかどうか。true を設定するとタブを表示して選択する。
        /// </summary>
        public bool IsShowSelected
        {
            get { return IsShow && IsSelected; }
            set
            {
                if (parentTab != null)
                {
                    // With a tab, the tab handles showing and selecting, so both flags change the
                    // way the tab arranges them.
                    parentTab.OnShowSelected(this, value, true);
                }
                else
                {
                    // IsSelected is set before IsShow, so ShowChanged handlers already see the new
                    // selection.
                    IsSelected = value;
                    IsShow = value;
                }
            }
        }

        /// <summary>
        /// 載っているタブ。別のパネルのタブに移ると ParentPanelChanged を通知する。
        /// </summary>
        public DockingTab ParentTab
        {
            get { return parentTab; }
            set
            {
                // The panels are compared, not the tabs. Moving between two tabs of the same panel
                // raises nothing, while moving from no tab to a tab on a panel raises the event.
                DockingPanel oldPanel = parentTab != null ? parentTab.Panel : null;
                parentTab = value;
                DockingPanel newPanel = parentTab != null ? parentTab.Panel : null;
                if (!ReferenceEquals(oldPanel, newPanel))
                    ParentPanelChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// クイックアクセス・フローティングバーを上書きするかどうか
        /// </summary>
        public virtual bool OverrideQuickAccessFloatingBar
        {
            get { return false; }
        }

        /// <summary>
        /// 子コントロールを設定する（null で外すだけ。外したコントロールは破棄しない）
        /// </summary>
        /// <param name="control">子コントロール</param>
        public void SetChildControl(Control control)
        {
            SuspendLayout();
            Controls.Clear();
            if (control != null)
            {
                // The child fills the control and resizes with it.
                control.Dock = DockStyle.Fill;
                Controls.Add(control);
            }
            // ResumeLayout(true) lays out the new child right away.
            ResumeLayout(true);
        }

        /// <summary>
        /// タブを非表示にする
        /// </summary>
        public void HidePanel()
        {
            // Hiding goes through the tab when there is one, so the tab can update its own state.
            // Otherwise only IsShow is cleared.
            if (parentTab != null)
                parentTab.HideControl(this);
            else
                IsShow = false;
        }

        /// <summary>
        /// FloatingActivated を通知する（フローティング・ウィンドウの管理側から呼ぶ）
        /// </summary>
        public void OnFloatingActivated(EventArgs e)
        {
            FloatingActivated?.Invoke(this, e);
        }
    }
}
