/*
 * Hosts a system-group list panel inside a user control, passes the list's link and delete events
 * on to its own subscribers, and keeps the document's highlight state in step with the list. When
 * the list's check state or filter changes, every entity colour recorded in the fixed-colour key
 * set is reset to normal. Entities of the filtered, checked systems then get the rubber node
 * colour, and selected systems get interval-name rubber items. Both are tracked so the next pass
 * can undo them. Fan codes are copied between the list and the smoke-exhaust group or document,
 * and the command buttons either raise add events or send an Excel export command to the document.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
    public class SimulationMainSystemGroupPanel : System.Windows.Forms.UserControl
    {
        #region コンストラクタ
        /// <summary>コンストラクター</summary>
        /// <param name="document">ドキュメント</param>
        /// <param name="parentSimulationPanel">親の換気シミュレーションパネル(IsInitializedPanelの判定用)</param>
        public SimulationMainSystemGroupPanel(Document document, UserControl parentSimulationPanel, SimulationClassification classification)
        {
            // If any construction step throws, the control is disposed before the exception is
            // rethrown, so child controls already created are released.
            try
            {
                // Must run first: groupListPanel and the buttons used below are created here.
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                this.document = document;
                this.parentSimulationPanel = parentSimulationPanel;

                rubberTextItems = new RubberItems();

                this.fixedColorEntityKeySet = new EntityKeySet();

                this.classification = classification;

                // 系統グループパネル
                SimulationMainSystemGroupListPanel panel = new SimulationMainSystemGroupListPanel(document, "SimulationMainSystemGroupPanel.", true, classification);
                // Stored in the field before the event hookups, because every handler below reads
                // systemGroupListPanel.
                this.systemGroupListPanel = panel;
                panel.Dock = System.Windows.Forms.DockStyle.Fill;

                //系統一覧のチェックボックスの状態が変わった
                this.systemGroupListPanel.SystemSelectionChanged += new EventHandler(this.SimulationMainSystemGroupListPanel_SelectionChanged);

                //各種リンクがクリックされた
                this.systemGroupListPanel.SystemLinkClicked += new SimulationMainSystemGroupListPanel.SystemLinkClickedEventHandler(this.SimulationMainSystemGroupListPanel_SystemLinkClicked);
                // Both link events share one delegate type that carries the clicked system's ID.
                // This panel re-raises them unchanged through its own events.
                this.systemGroupListPanel.MaxFlowSpeedLinkClicked += new SimulationMainSystemGroupListPanel.SystemLinkClickedEventHandler(this.SimulationMainSystemGroupListPanel_MaxFlowSpeedLinkClicked);

                //削除ボタンがクリックされた
                this.systemGroupListPanel.SystemDeleteClicked += new EventHandler(this.SimulationMainSystemGroupListPanel_SystemDeleteClicked);

                //送り込みファンのコードが変更された
                this.systemGroupListPanel.FanCodeChanged += new System.EventHandler(this.SimulationMainSystemGroupListPanel_FanCodeChanged);

                //フィルターが更新された
                this.systemGroupListPanel.FilterUpdated += new System.EventHandler(this.SimulationMainSystemGroupListPanel_FilterUpdated);

                //リストを表示
                this.groupListPanel.Controls.Clear();
                // After the clear, the list panel is the only child of groupListPanel and fills it
                // through Dock.Fill.
                this.groupListPanel.Controls.Add(this.systemGroupListPanel);

                // Keeps this instance reachable up to this point. The same call closes most
                // methods in the class.
                GC.KeepAlive(this);
            }
            catch
            {
                // Calls the base implementation directly, so the override's DisposeComponents step
                // does not run on this path.
                base.Dispose(true);
                throw;
            }
        }
        #endregion


        // イベント /////////////////////////////////////////////////////////

        #region SystemLinkClicked イベント
		/// <summary>リンクがクリックされた際の処理を行うイベント</summary>
		public event SimulationMainSystemGroupListPanel.SystemLinkClickedEventHandler SystemLinkClicked;

		/// <summary>$event() の代わりに使用します</summary>
		protected void raise_SystemLinkClicked(object sender, uint systemId)
		{
			// The handler is copied to a local before the null check, so a handler removed between
			// the check and the call cannot lead to invoking null.
			SimulationMainSystemGroupListPanel.SystemLinkClickedEventHandler e = SystemLinkClicked;
			if (e != null) e.Invoke(sender, systemId);
		}
		#endregion

		#region MaxFlowSpeedLinkClicked イベント
		/// <summary>リンクがクリックされた際の処理を行うイベント</summary>
		public event SimulationMainSystemGroupListPanel.SystemLinkClickedEventHandler MaxFlowSpeedLinkClicked;

		/// <summary>$event() の代わりに使用します</summary>
		protected void raise_MaxFlowSpeedLinkClicked(object sender, uint systemId)
		{
			SimulationMainSystemGroupListPanel.SystemLinkClickedEventHandler e = MaxFlowSpeedLinkClicked;
			if (e != null) e.Invoke(sender, systemId);
		}
		#endregion



		#region SystemMultiAddButtonClicked イベント
		/// <summary>系統まとめて追加ボタンがクリックされた場合の処理を行うイベント</summary>
		public event System.EventHandler SystemMultiAddButtonClicked;

		/// <summary>$event() の代わりに使用します</summary>
		protected void raise_SystemMultiAddButtonClicked(object sender, System.EventArgs e)
		{
			// Named e2 because e is already the EventArgs parameter.
			System.EventHandler e2 = SystemMultiAddButtonClicked;
			if (e2 != null) e2.Invoke(sender, e);
		}
		#endregion



		#region SystemMultiAddButtonCheckOff  イベント
		/// <summary>系統まとめて追加ボタンのチェックをはずしたときに呼ばれます</summary>
		public event System.EventHandler SystemMultiAddButtonCheckOff;

		/// <summary>$event() の代わりに使用します</summary>
		protected void raise_SystemMultiAddButtonCheckOff(object sender, System.EventArgs e)
		{
			System.EventHandler e2 = SystemMultiAddButtonCheckOff;
			if (e2 != null) e2.Invoke(sender, e);
		}
		#endregion



		#region SystemDeleteButtonClicked イベント
		/// <summary>系統の削除ボタンがクリックされた際の処理を行うイベント</summary>
		public event System.EventHandler SystemDeleteButtonClicked;

		/// <summary>$event() の代わりに使用します</summary>
		protected void raise_SystemDeleteButtonClicked(object sender, System.EventArgs e)
		{
			System.EventHandler e2 = SystemDeleteButtonClicked;
			if (e2 != null) e2.Invoke(sender, e);
		}
		#endregion



		#region SystemBrowseButtonClicked イベント
		/// <summary>系統の参照ボタンがクリックされた際の処理を行うイベント</summary>
		public event System.EventHandler SystemBrowseButtonClicked;

		/// <summary>$event() の代わりに使用します</summary>
		protected void raise_SystemBrowseButtonClicked(object sender, System.EventArgs e)
		{
			System.EventHandler e2 = SystemBrowseButtonClicked;
			if (e2 != null) e2.Invoke(sender, e);
		}
		#endregion


		// フィールド ///////////////////////////////////////////////////////

		private System.Windows.Forms.Panel groupListPanel;
		private ValleLia.Forms.Controls.FlatButton excelExportButton;
		private ValleLia.Forms.Controls.FlatButton systemMultiAddButton;
		private System.Windows.Forms.Panel commandsPanel;
		private System.ComponentModel.Container components;

		/// <summary>[static] 系統の表示に使用するカラム</summary>
		private const int colIndexCheckBox = 0;
		/// <summary>[static] 系統の表示に使用するカラム</summary>
		private const int colIndexSystemName = 1;

		/// <summary>[static] 系統の表示に使用するカラム</summary>
		private const int colIndexTotalPressure = 2;
		/// <summary>[static] 系統の表示に使用するカラム</summary>
		private const int colIndexFlowVolume = 3;
		/// <summary>[static] 系統の表示に使用するカラム</summary>
		private const int colIndexTotalLength = 4;

		/// <summary>[static] 系統の表示に使用するカラム</summary>
		private const int colIndexFixtureName = 5;

		private Document document;

		/// <summary>親の換気シミュレーションパネル(IsInitializedPanelの判定用)</summary>
		private UserControl parentSimulationPanel;

		// スクロールビューへのオブジェクトの表示用アイテム
		private RubberItems rubberTextItems;

		/// <summary>このパネルの本体部分となる系統グループ一覧パネル</summary>
		private SimulationMainSystemGroupListPanel systemGroupListPanel;

		#region 接続要素で＃付きのキーを使用して管理する、現在のモードで固定色表示に使用中の要素キー集合
		/// <summary>
		/// Holds each (external ID, entity ID) pair whose fix colour was set to
		/// NODE_COLOR_AT_RUBBER, so the clear and update passes can restore exactly those entities
		/// to NORMAL.
		/// </summary>
		private EntityKeySet fixedColorEntityKeySet;
		#endregion

		#region 管理対象分類(読み取りのみ)
		/// <summary>
		/// Selects which simulation document is read from document, and which export command the
		/// Excel button sends.
		/// </summary>
		private SimulationClassification classification;
		#endregion


		// SimulationMainSystemGroupPanel メソッド //////////////////////////////

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationMainSystemGroupPanel));
			this.groupListPanel = new System.Windows.Forms.Panel();
			this.excelExportButton = new ValleLia.Forms.Controls.FlatButton();
			this.systemMultiAddButton = new ValleLia.Forms.Controls.FlatButton();
			this.commandsPanel = new System.Windows.Forms.Panel();
			this.commandsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupListPanel
			// 
			resources.ApplyResources(this.groupListPanel, "groupListPanel");
			this.groupListPanel.Name = "groupListPanel";
			// 
			// excelExportButton
			// 
			resources.ApplyResources(this.excelExportButton, "excelExportButton");
			this.excelExportButton.ButtonImageKey = "SimulationPanel.Excel";
			this.excelExportButton.FlatStyle = false;
			this.excelExportButton.Name = "excelExportButton";
			this.excelExportButton.ShowImage = true;
			this.excelExportButton.ButtonClick += new System.EventHandler(this.ExcelExportButton_ButtonClick);
			// 
			// systemMultiAddButton
			// 
			resources.ApplyResources(this.systemMultiAddButton, "systemMultiAddButton");
			this.systemMultiAddButton.ButtonImageKey = "SimulationPanel.SelRoute";
			this.systemMultiAddButton.FlatStyle = false;
			this.systemMultiAddButton.Name = "systemMultiAddButton";
			this.systemMultiAddButton.ShowImage = true;
			this.systemMultiAddButton.ButtonClick += new System.EventHandler(this.SystemMultiAddButton_ButtonClick);
			// 
			// commandsPanel
			// 
			resources.ApplyResources(this.commandsPanel, "commandsPanel");
			this.commandsPanel.Controls.Add(this.systemMultiAddButton);
			this.commandsPanel.Controls.Add(this.excelExportButton);
			this.commandsPanel.Name = "commandsPanel";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.commandsPanel);
			this.Controls.Add(this.groupListPanel);
			this.Name = "SimulationMainSystemGroupPanel";
			this.commandsPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>コンポーネントを破棄します</summary>
		private void DisposeComponents()
		{
			// The container is copied and null-checked, so disposal is skipped when no components
			// were created.
			System.ComponentModel.Container container = components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>現在選択されている系統をすべて返します</summary>
		public List<SimulationSystem> SelectedSystems
		{
			get
			{
				List<SimulationSystem> res = this.systemGroupListPanel.SelectedSystems;
				GC.KeepAlive(this);
				return res;
			}
		}

		/// <summary>グループ内で現在、「発生日時」,「プラント名」,「系統の色」,「系統の種類」で
		/// フィルターされている系統一覧を返します。また、引数から、チェック状態が反映されます
		/// </summary>
		/// <param name="filterChecked">チェック状態で絞り込みを行うかどうか</param>
		public List<SimulationSystem> GetSystems(bool filterChecked)
		{
			// With filterChecked true, the list is further narrowed to checked systems;
			// UpdateIntervalRubbers relies on this to choose which entities to colour.
			List<SimulationSystem> res = this.systemGroupListPanel.GetSystems(filterChecked);
			GC.KeepAlive(this);
			return res;
		}

		/// <summary>グループ内で現在、「発生日時」,「プラント名」,「系統の色」,「系統の種類」で
		/// フィルターされている系統一覧を返します。また、チェック状態が反映されます
		/// </summary>
		public List<SimulationSystem> GetSystems()
		{
			List<SimulationSystem> res = this.systemGroupListPanel.GetSystems();
			GC.KeepAlive(this);
			return res;
		}

		/// <summary>系統群を設定する</summary>
		public void SetSystemGroup(SimulationDocument simulationDocument)
		{
			// The list is filled first even when no group is selected. In that case the export
			// button and fan code keep their previous state.
			this.systemGroupListPanel.SetSystemGroup(simulationDocument);

			SimulationSystemGroup selectedGroup = simulationDocument.SelectedSystemGroup;
			if(selectedGroup == null)
			{
				GC.KeepAlive(this);
				return ;
			}

			// Export is enabled only when the selected group holds at least one system; a group
			// with a count of 0 disables the button.
			bool elementExist = 0 < simulationDocument.GetSystemsInGroup(selectedGroup.ID).Count;
            excelExportButton.Enabled = elementExist;

            // A smoke-exhaust group carries its own fan code. The default group takes the
            // document-level code, but only when this classification's document is a smoke-exhaust
            // document. Any other group leaves the list's FanCode unchanged.
            if (selectedGroup is SimulationSystemGroupSmokeExhaust)
			{
				SimulationSystemGroupSmokeExhaust group = (SimulationSystemGroupSmokeExhaust)selectedGroup;
				this.systemGroupListPanel.FanCode = group.FanCode;
			}
			else if (selectedGroup.IsDefaultGroup)
			{
				SimulationDocumentSmokeExhaust doc = document.get_SimulationDocument(classification) as SimulationDocumentSmokeExhaust;
				if (doc != null)
				{
					this.systemGroupListPanel.FanCode = doc.FanCodeOfDefaultGroup;
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>チェックされている系統のID集合をセットします
		/// グループは、指定したID集合から逆算します
		/// </summary>
		/// <param name="systemIds">チェックされている系統のID集合</param>
		public void SetSystemCheckIds(UInt32Collection systemIds)
		{
			// Passes true as the second argument; the list panel works out the groups from the
			// IDs.
			this.systemGroupListPanel.SetSystemCheckIds(systemIds, true);
			GC.KeepAlive(this);
		}

		/// <summary>ルーバーを更新する</summary>
		public void UpdateAllRubbers()
		{
			// Clearing first removes both tracked rubber items and colours, so the update pass
			// does not add text rubber items on top of old ones.
			ClearRubbers();
			UpdateIntervalRubbers();
		}

		/// <summary>ルーバーを削除する</summary>
		public void ClearRubbers()
		{
			ClearIntervalRubbers();
		}

		/// <summary>チェックされている系統の区間名ルーバーをすべて削除する</summary>
		private void ClearIntervalRubbers()
		{
			// The parent passed to the constructor must be a SimulationPanel, or this cast throws.
			// While the parent is not initialized, nothing is cleared and the colours and rubber
			// items stay in the document.
			if (!((SimulationPanel)parentSimulationPanel).IsInitializedPanel)
			{
				GC.KeepAlive(this);
				return;
			}

			//固定色を元に戻す
			ClearIntervalFixColors();

			//区間名ルーバーを消す
			ClearIntervalNameRubberItems();

			// When the parent cannot take focus, a rubber redraw is requested so the removal shows
			// later.
			if (!parentSimulationPanel.CanFocus)
			{
				document.SetRedrawRubber();
				GC.KeepAlive(this);
				return;
			}
		}

		/// <summary>現在の系統に該当し、色が変えられている接続要素の元の色を戻す</summary>
		private void ClearIntervalFixColors()
		{
			// Becomes true only if the key set held at least one entry. An empty set therefore
			// triggers no clear and no layout or shading redraw.
			bool colorChanged = false;
			foreach (EntityKey key in this.fixedColorEntityKeySet)
			{
				document.SetEntityFixColor(key.ExternalID, key.EntityID, (short)EntityColor.NORMAL);
				colorChanged = true;
			}

			if (colorChanged)
			{
				this.fixedColorEntityKeySet.Clear();

				document.SetRedrawLayout();
				document.RedrawShading();
			}

			GC.KeepAlive(this);
		}

		/// <summary> テキストを表示させるために使用したルーバーをすべて削除する
		/// </summary>
		private void ClearIntervalNameRubberItems()
		{
			// Each tracked item is removed from the document, then the list is emptied so a later
			// pass cannot remove the same items twice.
			foreach (IRubberItem rubberItem in this.rubberTextItems.List)
			{
				document.RemoveCalcRubberItem(rubberItem);
			}
			this.rubberTextItems.Clear();

			GC.KeepAlive(this);
		}

		/// <summary>チェックされている系統の区間名のルーバーをすべて削除し、新たに読み込み直して、
		/// ルーバー、固定色を更新する
		/// </summary>
		private void UpdateIntervalRubbers()
		{
			// Same initialization guard as the clear pass. Before the parent is ready, no colours
			// are reset or added.
			if (!((SimulationPanel)parentSimulationPanel).IsInitializedPanel)
			{
				GC.KeepAlive(this);
				return ;
			}

			// Collects whether anything was reset, coloured or added, so the redraw calls at the
			// end run at most once per pass.
			bool colorChanged = false;

			//現在固定色を設定している線分の色を元に戻す
			foreach (EntityKey key in this.fixedColorEntityKeySet)
			{
				colorChanged = true;
				document.SetEntityFixColor(key.ExternalID, key.EntityID, (short)EntityColor.NORMAL);
			}
			// Emptied unconditionally, so the set only ever holds the colours this pass is about
			// to add.
			this.fixedColorEntityKeySet.Clear();

			// When the parent cannot take focus, the pass stops after the reset. No new colours or
			// rubber items are added until a later update runs while the parent can focus.
			if (!parentSimulationPanel.CanFocus)
			{
				if (colorChanged)
				{
					document.SetRedrawRubber();
				}

				GC.KeepAlive(this);
				return ;
			}

			//表示中の系統の接続要素に固定色を設定する
			foreach (SimulationSystem currentSystem in this.GetSystems(true))
			{
				// Maps external ID to entity ID to a bool flag. Only the keys are used: every
				// listed entity is coloured, whatever its flag.
				Dictionary<UInt32 /*外部ID*/, Dictionary<UInt32 /*接続要素ID*/, bool>> combotodisplayID
					= SimulationMainSystemPanel.GetRubberDisplayStates(currentSystem);

				// For example, the map {5: {10: true, 11: false}} colours entities (5,10) and
				// (5,11) and adds two keys to the set.
				foreach (UInt32 combotodisplayID1 in combotodisplayID.Keys)
				{

					foreach (UInt32 combotodisplayID2 in combotodisplayID[combotodisplayID1].Keys)
					{
						colorChanged = true;

						document.SetEntityFixColor(combotodisplayID1, combotodisplayID2, (short)EntityColor.NODE_COLOR_AT_RUBBER);
						EntityKey key = new EntityKey(combotodisplayID1, combotodisplayID2);
						this.fixedColorEntityKeySet.Add(key);
					}
				}
			}

			// 区間名のルーバーを追加する
			foreach (var currentItem in this.SelectedSystems)
			{
				// Text rubber items come from SelectedSystems, while colours came from
				// GetSystems(true), so the two sets of systems can differ. This method adds items
				// without removing existing ones; each caller in this class clears the tracked
				// items first.
				foreach (RubberOfRouteText rubber in SimulationMainSystemPanel.CreateIntervalNameRubberItems(document, currentItem, true))
				{
					colorChanged = true;

					//名前を表示する
					document.AddCalcRubberItem(rubber);
					//削除しやすいように管理しておく
					rubberTextItems.Add(rubber);
				}
			}

			// Rubber, layout and shading are all redrawn once if any reset, colour or text item
			// happened in this pass.
			if (colorChanged)
			{
				document.SetRedrawRubber();
				document.SetRedrawLayout();
				document.RedrawShading();
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets the state that SystemMultiAddButton_ButtonClick reads to decide which event to
		/// raise.
		/// </summary>
		internal void SimulationSetSelRouteButtonChecked(bool value)
		{
			systemMultiAddButton.Checked = value;
			GC.KeepAlive(this);
		}

		// メソッド //////////////////////////////////////////////////////////

		/// <summary>系統一覧で、一つ以上の系統が選択された状態が変わったら呼ばれる</summary>
		private void SimulationMainSystemGroupListPanel_SelectionChanged(object sender, EventArgs e)
		{
			//元のルーバーやその固定色などをクリアして
			//現在選択、表示されている系統に合わせて再度固定色、区間名ルーバーを行う
			ClearIntervalNameRubberItems();
			// Text rubber items are cleared here because the update pass only resets colours.
			// Without this step the old interval names would remain next to the new ones.
			UpdateIntervalRubbers();
		}

		private void SimulationMainSystemGroupListPanel_SystemLinkClicked(object sender, uint systemId)
		{
			// Re-raised with the original sender, not this panel.
			raise_SystemLinkClicked(sender, systemId);
		}

		private void SimulationMainSystemGroupListPanel_MaxFlowSpeedLinkClicked(object sender, uint systemId)
		{
			raise_MaxFlowSpeedLinkClicked(sender, systemId);
		}

		/// <summary>カレントの系の削除ボタンが押されたら
		/// 呼ばれる
		/// </summary>
		private void SimulationMainSystemGroupListPanel_SystemDeleteClicked(object sender, EventArgs e)
		{
			raise_SystemDeleteButtonClicked(sender, e);
		}

		private void SimulationMainSystemGroupListPanel_FanCodeChanged(object sender, System.EventArgs e)
		{
			// Reads the selected group from the document for this classification, not from the
			// list panel.
			SimulationSystemGroup selectedGroup = document.get_SimulationDocument(classification).SelectedSystemGroup;
			if (selectedGroup == null)
			{
				GC.KeepAlive(this);
				return ;
			}

			// Writes the list's fan code back along the same branches that SetSystemGroup reads it
			// from. Groups that are neither smoke-exhaust nor default are left untouched.
			if (selectedGroup is SimulationSystemGroupSmokeExhaust)
			{
				((SimulationSystemGroupSmokeExhaust)selectedGroup).SetFanCode(this.systemGroupListPanel.FanCode);
			}
			else if (selectedGroup.IsDefaultGroup)
			{
				SimulationDocumentSmokeExhaust doc = document.get_SimulationDocument(classification) as SimulationDocumentSmokeExhaust;
				if (doc != null)
				{
					doc.SetFanCodeOfDefaultGroup(this.systemGroupListPanel.FanCode);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>　グループリストのフィルター条件が変わった</summary>
		private void SimulationMainSystemGroupListPanel_FilterUpdated(object sender, EventArgs e)
		{
			//元のルーバーやその固定色などをクリアして
			//現在選択、表示されている系統に合わせて再度固定色、区間名ルーバーを行う
			ClearIntervalNameRubberItems();
			// Same clear-then-update order as the selection handler, because a filter change
			// alters which systems GetSystems(true) returns.
			UpdateIntervalRubbers();
		}

		private void SystemMultiAddButton_ButtonClick(object sender, EventArgs e)
		{
			// While the button is checked, a click raises the check-off event; otherwise it raises
			// the add event. This method does not change Checked itself, and both events carry
			// null EventArgs.
			if (systemMultiAddButton.Checked)
			{
				this.raise_SystemMultiAddButtonCheckOff(this, null);
			}
			else
			{
				this.raise_SystemMultiAddButtonClicked(this, null);
			}
		}

		private void ExcelExportButton_ButtonClick(object sender, EventArgs e)
		{
            // Smoke-exhaust export is sent without checking the selection. For example, with 0
            // selected systems it still sends its command.
            if (classification == SimulationClassification.SmokeExhaust)
			{
				document.OnCommand("Cmd.Facility.StaticPressureExcelExport" + "|Group|SmokeFromSimulationPanel");
				GC.KeepAlive(this);
				return ;
			}
			// Other classifications need at least one selected system and show an error message
			// otherwise.
			if (this.systemGroupListPanel.SelectedSystems.Count == 0)
			{
				Application.Message.Error("出力する系統を一つ以上選択してください");
				GC.KeepAlive(this);
				return ;
			}
			SimulationClassification currentClassification = this.classification;
			// A classification that is neither LiftingHeight nor StaticPressure passes the
			// selection check but sends no command.
			if (currentClassification == SimulationClassification.LiftingHeight)
			{
				document.OnCommand("Cmd.Facility.LiftingHeightExcelExport" + "|Group");
			}
			else if (currentClassification == SimulationClassification.StaticPressure)
			{
				document.OnCommand("Cmd.Facility.StaticPressureExcelExport" + "|Group");
			}

			GC.KeepAlive(this);
		}

		/// <summary>使用中のリソースをすべてクリーンアップします</summary>
		protected override void Dispose(bool disposing)
		{
			// When disposing, owned components are released first, and base disposal runs in
			// finally even if that throws. The finalizer path calls only base.Dispose(false).
			if (disposing)
			{
				try
				{
					DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
