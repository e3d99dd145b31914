/*
 * Assigns sequential text numbers to one chosen custom property of drawing entities and previews
 * every non-empty value of that property as on-screen text rubbers. The target, number, method and
 * order panels raise change events, and the handlers rerun NumberingAndGetNextNumber and
 * ResetRubber. Each pass calls CancelUpdateEntities, sorts the selection, then writes values with
 * SetParameter, and OnEnter calls FlushUpdateEntities after a pass that returns a number. Single
 * mode orders picks by position from a chosen corner, Range numbers the route between a start pick
 * and an end pick held in two selection sets, and System expands picks through their containers.
 * The nested filter classes hold per-value check states that decide which entities qualify and
 * store the unchecked ones in the settings provider.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// カスタムプロパティ番号付け
	/// </summary>
	public class CustomPropertyNumber : Command
	{
		#region Fields
		/// <summary>
		/// 番号情報パネル コマンドの番号パネル
		/// </summary>
		private CustomPropertyNumberPanel panelNumber;

		/// <summary>
		/// 番号付けの順番のパネル
		/// </summary>
		private CustomPropertyNumberOrderPanel panelOrder;

		/// <summary>
		/// コンテキスト表示する 番号付けの順番のパネル
		/// </summary>
		private CustomPropertyNumberOrderPanel contextOrder;
		
		/// <summary>
		/// パネル 番号付け対象情報
		/// </summary>
		private CustomPropertyNumberTargetPanel panelTarget;

		/// <summary>
		/// パネル メソッド情報
		/// </summary>
		private CustomPropertyNumberMethodPanel panelMethod;
		
		/// <summary>
		/// 対象選択
		/// </summary>
		private SelectEntity selectEntity;

		/// <summary>
		/// 終了位置選択（範囲）
		/// </summary>
		private SelectEntity selectEntityForRangeEnd;

		/// <summary>
		/// ラバー
		/// </summary>
		private List<RubberOfElectricTexts> rubberItems;

		/// <summary>
		/// ビューポート
		/// </summary>
		private Viewport viewport;

		#endregion
		#region Constructors
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CustomPropertyNumber()
		{
		}
		#endregion
		#region Method
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="cmd">呼出しコマンド</param>
		/// <param name="args">引数パラメータ</param>
		/// <param name="selectEntity">選択対象</param>
		/// <returns></returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
            // ObjectStart is true when the command starts with entities already selected; the
            // block below then switches the panel's method to Single when its current method
            // cannot use such a preselection.
            ObjectStart = selectEntity.Count > 0;
            EnterByObjectStart = false;
            panelTarget = new CustomPropertyNumberTargetPanel(this, Document.Settings);
			panelOrder = new CustomPropertyNumberOrderPanel();
			panelNumber = new CustomPropertyNumberPanel();
			panelMethod = new CustomPropertyNumberMethodPanel();
			AddPanel(panelTarget, 10);
			AddPanel(panelNumber, 10);
			AddPanel(panelMethod, 10);
			AddPanel(panelOrder, 10);
            if (ObjectStart)
            {
                // A preselection gives no separate end pick, so Range falls back to Single.
                if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.Range)
                {
                    panelMethod.SelectMethod = CustomPropertyNumberMethodPanel.SelectMethodType.Single;
                }
                else if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.System)
                {
                    // System is kept only if at least one preselected entity passes
                    // IsEnableSystemNumbering, for example a pipe or an electrical device; a
                    // preselection of only electric wires switches to Single.
                    bool enableSystem = false;
                    foreach (DbEntity dbEntity in selectEntity.GetEntities())
                    {
                        if (IsEnableSystemNumbering(dbEntity))
                        {
                            enableSystem = true;
                            break;
                        }
                    }
                    if (!enableSystem)
                    {
                        panelMethod.SelectMethod = CustomPropertyNumberMethodPanel.SelectMethodType.Single;
                    }
                }
            }
			// The handlers are subscribed only after the method has been adjusted above, so that
			// adjustment does not fire OnSelectionMethodRadioCheckedChanged.
			panelTarget.TargetCustomPropertyChanged += OnTargetCustomPropertyChanged;
			panelTarget.TargetEntityOrFilterChanged += OnTargetEntityOrFilterChanged;
			panelOrder.OrderChanged += OnOrderChanged;
			panelNumber.NumberChanged += OnNumberChanged;
			panelNumber.NumberTypeChanged += OnNumberTypeChanged;
			panelNumber.PrefixChanged += OnPrefixChanged;
			panelNumber.SuffixChanged += OnSuffixChanged;
			panelMethod.CheckedChangedSelectionMethod += OnSelectionMethodRadioCheckedChanged;
			panelMethod.CheckedChangedSameNumber += OnSameNumberCheckedChanged;
			panelMethod.CheckedChangedEnterUpNumber += OnEnterUpNumberCheckedChanged;
			panelMethod.CheckedChangedUpdateNumber += OnUpdateNumberCheckedChanged;
			// The caller's selection set becomes the start set; selectEntityForRangeEnd is the
			// second set, used only by Range for the end pick.
			this.selectEntity = selectEntity;
			selectEntity.EnabledSelectModule = false;
			selectEntityForRangeEnd = new SelectEntity();
			selectEntityForRangeEnd.EnabledSelectModule = false;
			rubberItems = new List<RubberOfElectricTexts>();

			// The order panel matters only for Single, because the other methods take their order
			// from the route or the container; contextOrder is still null here unless a context
			// form has already been shown.
			if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.Single)
			{
				panelOrder.EnabledPanel(true);
				if (contextOrder != null)
				{
					contextOrder.EnabledPanel(true);
				}
			}
			else
			{
				panelOrder.EnabledPanel(false);
				if (contextOrder != null)
				{
					contextOrder.EnabledPanel(false);
				}
				// Range restricts both sets to single picks so each holds one entity; System keeps
				// group picks but turns off range selection.
				if (panelMethod.SelectMethod != CustomPropertyNumberMethodPanel.SelectMethodType.System)
				{
					this.selectEntity.SetSingleSelect();
					selectEntityForRangeEnd.SetSingleSelect();
				}
				else
				{
					this.selectEntity.EnabledSelectRange = false;
				}
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 開始時イベント
		/// </summary>
		public override void OnStart()
		{
			// Settings keys for custom properties that no longer exist are pruned at every start.
			RemoveGarbageSettings(Document.Settings);
			OperationMessage = "番号を設定する要素を選択します。";
			SelectItem = selectEntity;
			SetRedrawLayout(CurrentLayoutID);
			// Values already stored in the target property show as rubber text before anything is
			// picked.
			ResetRubber();
			// An empty TargetPropertyName means there is no custom property item to number; the
			// command stays open and shows this error.
			if (String.IsNullOrEmpty(panelTarget.TargetPropertyName))
			{
				ValleLia.Application.Message.Error("カスタムプロパティの項目を追加してください。");
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 終了時イベント
		/// </summary>
		public override void OnEnd()
		{
			// Both sets and the dummy highlight set by SortForRange are cleared, so the next
			// command starts without these picks.
			selectEntity.Clear();
			selectEntityForRangeEnd.Clear();
			ClearDummySelectEntity();
			SetRedrawLayout(CurrentLayoutID);
		}

		/// <summary>
		/// モード変更時イベント
		/// </summary>
		public override void OnModeChanged()
		{
			// A mode change drops the same state as OnEnd but does not request a redraw.
			selectEntity.Clear();
			selectEntityForRangeEnd.Clear();
			ClearDummySelectEntity();
		}

		/// <summary>
		/// Enterキーが押下された時のイベント
		/// </summary>
		public override void OnEnter()
		{
			// Enter with picks commits them; Enter with nothing picked ends the command.
			if (selectEntity.Count > 0)
			{
				// Numbering runs again so the committed values match the current panel state; an
				// empty result (selection emptied, number text not matching its type, or nothing
				// left after sorting) returns without flushing.
				String numberText = NumberingAndGetNextNumber();
				if (String.IsNullOrEmpty(numberText))
				{
					GC.KeepAlive(this);
					return;
				}
				// Pending values are flushed only after a non-empty next number was returned, then
				// the picks are cleared for the next round.
				FlushUpdateEntities();
				selectEntity.Clear();
				selectEntityForRangeEnd.Clear();
				ClearDummySelectEntity();
				panelNumber.UpdateHistories();
				// With IsEnterUpNumber, the panel number moves to the value after the last one
				// written; for example, if GetNextNumberText steps "1" to "2", writing three
				// entities starting at "1" leaves "4" in the panel.
				if (panelMethod.IsEnterUpNumber)
				{
					panelNumber.Number = numberText;
					ResetRubber();
				}
				SelectItem = selectEntity;
			}
			else
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// Status状態時の状態チェック
		/// </summary>
		/// <param name="status">状態情報</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter stays enabled even with an empty selection, because OnEnter then ends the
			// command.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 前を押下された時のイベント
		/// </summary>
		public override void OnBack()
		{
			// When FlushCount is positive, Back can undo an earlier commit; otherwise Back only
			// cancels picks or ends the command.
			if (FlushCount > 0)
			{
				// In Range, while the end set is active Back cancels the pending pick rather than
				// undoing; Undo runs only when no start pick is held, and with a start pick but
				// the start set active Back does nothing.
				if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.Range)
				{
					SelectEntity ent = selectEntityForRangeEnd;
					if (SelectItem == ent)
					{
						ent.Clear();
						selectEntity.Clear();
						ClearDummySelectEntity();
						SelectItem = selectEntity;
					}
					else if (selectEntity.Count == 0)
					{
						// ResetRubber follows Undo so the preview shows the restored property
						// values.
						Undo();
						ResetRubber();
					}
				}
				else
				{
					Undo();
					ResetRubber();
				}
			}
			else
			{
				// With nothing to undo, Back first cancels a pending Range end pick and returns to
				// the start set; with no pending pick it ends the command.
				SelectEntity ent = selectEntityForRangeEnd;
				if (SelectItem == ent)
				{
					ent.Clear();
					selectEntity.Clear();
					ClearDummySelectEntity();
					SelectItem = selectEntity;
					ResetRubber();
				}
				else
				{
					CommandEnd();
				}
			}
		}

		/// <summary>
		/// Status状態時の状態チェック
		/// </summary>
		/// <param name="status">状態情報</param>
		public override void OnBackStatus(CommandStatus status)
		{
			// Back is always enabled because OnBack always has a fallback, ending the command.
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 選択要素変更前の確認
		/// </summary>
		/// <param name="entity">選択要素</param>
		/// <returns></returns>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			// OnSelectingEntity vetoes an entity before it is added: System mode rejects entities
			// that fail IsEnableSystemNumbering, every mode rejects entities failing the type and
			// filter checks, and with updating off an entity whose property is already non-empty
			// is rejected.
			string value = null;
            if ((panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.System) && !IsEnableSystemNumbering(entity))
			{
				return false;
			}
			if (!IsTargetEntity(entity))
			{
				return false;
			}
			value = String.Empty;
			if (!panelMethod.IsUpdateNumber)
			{
				// The parameter key is "CustomProperty_" plus the property name, the same key
				// DoNumberTargetEntities writes; for a property named X the key is
				// "CustomProperty_X".
				String name = "CustomProperty_" + panelTarget.TargetPropertyName;
				if (entity.GetParameter(name, ref value) && value.Length > 0)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 選択要素変更後の（変更された選択要素参照）
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			// In Range the first pick into the start set makes the end set active; a new pick into
			// the end set removes Items[0], so with [A] held and B clicked the set becomes [A, B]
			// and then [B].
			if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.Range)
			{
				SelectEntity ent = selectEntity;
				if (SelectItem == ent)
				{
					if (ent.Count > 0)
					{
						SelectItem = selectEntityForRangeEnd;
					}
					else
					{
						selectEntity.Clear();
						SelectItem = selectEntity;
					}
				}
				else
				{
					if (selectEntityForRangeEnd.Count == 2)
					{
						DbEntity tmpEnt = selectEntityForRangeEnd.Items[0].Entity;
						selectEntityForRangeEnd.Remove(tmpEnt.ID);
					}
				}
			}
			else
			{
				// Methods other than Range use only the start set, so any end pick and route
				// highlight is dropped.
				SelectItem = selectEntity;
				selectEntityForRangeEnd.Clear();
				ClearDummySelectEntity();
			}
			// Range numbers only when both a start and an end pick exist; otherwise the highlight
			// and pending updates from an earlier route are cleared.
			if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.Range)
			{
				if (selectEntity.Count > 0 && selectEntityForRangeEnd.Count > 0)
				{
					Numbering();
				}
				else
				{
					ClearDummySelectEntity();
					CancelUpdateEntities();
					ResetRubber();
				}
			}
			else
			{
				Numbering();
			}
		}

		/// <summary>
		/// グリッドコンテキスト表示時のイベント
		/// </summary>
		/// <param name="contextForm">グリッドコンテキスト</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			// The context form gets its own panel instances initialised from the main panels
			// through InitContextPanel; only contextOrder is kept in a field, so later method
			// changes can enable or disable it.
			ContextPanel panel = new ContextPanel();
			CustomPropertyNumberTargetPanel targetPanel = new CustomPropertyNumberTargetPanel(this, this.Document.Settings);
			targetPanel.InitContextPanel(panelTarget);
			contextOrder = new CustomPropertyNumberOrderPanel();
			contextOrder.InitContextPanel(panelOrder);
			CustomPropertyNumberPanel numPanel = new CustomPropertyNumberPanel();
			numPanel.InitContextPanel(panelNumber);
			CustomPropertyNumberMethodPanel methodPanel = new CustomPropertyNumberMethodPanel();
			methodPanel.InitContextPanel(panelMethod);
			panel.AddControl(targetPanel);
			panel.AddSeparator();
			panel.AddControl(numPanel);
			panel.AddSeparator();
			panel.AddControl(methodPanel);
			panel.AddSeparator();
			panel.AddControl(contextOrder);
			// The context order panel follows the same rule as the main one: enabled only for
			// Single.
			contextOrder.EnabledPanel(panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.Single);
			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}
		#endregion
		#region Event
		/// <summary>
		/// コマンド実行イベントの登録
		/// カスタムプロパティ名の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnTargetCustomPropertyChanged(object sender, EventArgs e)
		{
			// After the target property changes, the existing picks are passed through ReSelecting
			// again, since the veto in OnSelectingEntity reads that property's value.
			SelectEntity ent = selectEntity;
			if (SelectItem == ent)
			{
				if (ent.Count > 0)
				{
					selectEntity.ReSelecting();
					OnSelectChangedEntity();
				}
			}
			else
			{
				// In Range with the end set active, each set is made the active SelectItem before
				// its ReSelecting; if either set comes back empty, both are cleared and the start
				// set is active again.
				if (selectEntityForRangeEnd.Count > 0)
				{
					SelectItem = selectEntity;
					selectEntity.ReSelecting();
					SelectItem = selectEntityForRangeEnd;
					selectEntityForRangeEnd.ReSelecting();
					if (selectEntity.Count == 0 || selectEntityForRangeEnd.Count == 0)
					{
						selectEntity.Clear();
						selectEntityForRangeEnd.Clear();
						ClearDummySelectEntity();
						SelectItem = selectEntity;
					}
					OnSelectChangedEntity();
				}
			}
			// Numbering and ResetRubber run at the end of every branch, including when nothing was
			// reselected.
			Numbering();
			ResetRubber();
		}

		/// <summary>
		/// コマンド実行イベントの登録
		/// 対象図面情報または対象データ情報の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnTargetEntityOrFilterChanged(object sender, EventArgs e)
		{
			// Same flow as OnTargetCustomPropertyChanged, except CancelUpdateEntities is called
			// before the picks are reselected against the changed target types or filters.
			SelectEntity ent = selectEntity;
			if (SelectItem == ent)
			{
				if (ent.Count > 0)
				{
					CancelUpdateEntities();
					selectEntity.ReSelecting();
					OnSelectChangedEntity();
				}
			}
			else
			{
				if (selectEntityForRangeEnd.Count > 0)
				{
					CancelUpdateEntities();
					SelectItem = selectEntity;
					selectEntity.ReSelecting();
					SelectItem = selectEntityForRangeEnd;
					selectEntityForRangeEnd.ReSelecting();
					if (selectEntity.Count == 0 || selectEntityForRangeEnd.Count == 0)
					{
						selectEntity.Clear();
						selectEntityForRangeEnd.Clear();
						ClearDummySelectEntity();
						SelectItem = selectEntity;
					}
					OnSelectChangedEntity();
				}
			}
			Numbering();
			ResetRubber();
		}

		/// <summary>
		/// コマンド実行イベント登録
		/// 番号情報の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnNumberChanged(object sender, EventArgs e)
		{
			// A number change needs only a new numbering pass and a preview redraw; the other
			// format and option handlers below do the same.
			Numbering();
			ResetRubber();
		}

		/// <summary>
		/// コマンド実行イベントの登録
		/// 数値種別の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnNumberTypeChanged(object sender, EventArgs e)
		{
			Numbering();
			ResetRubber();
		}

		/// <summary>
		/// コマンド実行イベントの登録
		/// 接頭符号の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnPrefixChanged(object sender, EventArgs e)
		{
			Numbering();
			ResetRubber();
		}

		/// <summary>
		/// コマンド実行イベントの登録
		/// 接尾符号の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnSuffixChanged(object sender, EventArgs e)
		{
			Numbering();
			ResetRubber();
		}

		/// <summary>
		/// コマンド実行イベントの登録
		/// 選択方法のラジオボタンチェック状態の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnSelectionMethodRadioCheckedChanged(object sender, EventArgs e)
		{
			// A method change always returns to the start set and drops any end pick and route
			// highlight.
			SelectItem = selectEntity;
			selectEntityForRangeEnd.Clear();
			ClearDummySelectEntity();
			if (selectEntity.Count > 0)
			{
				// With updating off, picks that already hold a value are removed, so a set built
				// under another method obeys the same rule as OnSelectingEntity.
				if (!panelMethod.IsUpdateNumber)
				{
					CancelUpdateEntities();
					UInt32Collection removeEntityIds = new UInt32Collection();
					String customPropertyName = panelTarget.TargetPropertyName;
					foreach (SelectedEntity selEnt in selectEntity.Items)
					{
						if (!String.IsNullOrEmpty(GetCustomPropertyValue(customPropertyName, selEnt.Entity)))
						{
							removeEntityIds.Add(selEnt.Entity.ID);
						}
					}
					if (removeEntityIds.Count > 0)
					{
						selectEntity.Remove(removeEntityIds);
					}
					if (selectEntity.Count > 0)
					{
						selectEntity.ReSelecting();
					}
				}
			}
			// Single allows range and group picks and enables the order panels.
			if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.Single)
			{
				selectEntity.EnabledSelectRange = true;
				selectEntity.EnabledSelectGroup = true;
				selectEntity.EnabledMiniBar = true;
				panelOrder.EnabledPanel(true);
				if (contextOrder != null)
				{
					contextOrder.EnabledPanel(true);
				}
			}
			else
			{
				panelOrder.EnabledPanel(false);
				if (contextOrder != null)
				{
					contextOrder.EnabledPanel(false);
				}
				// System allows group picks but not range selection; the order panels are disabled
				// because SortForSystem sets the order.
				if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.System)
				{
					selectEntity.EnabledSelectRange = false;
					selectEntity.EnabledSelectGroup = true;
					selectEntity.EnabledMiniBar = true;
				}
				else
				{
					// Range keeps only the first existing pick as the start and makes the end set
					// active; for example, a selection [A, B, C] removes B and C and waits for an
					// end pick.
					selectEntity.SetSingleSelect();
					selectEntityForRangeEnd.SetSingleSelect();
					if (selectEntity.Count > 0)
					{
						SelectItem = selectEntityForRangeEnd;
						// The ids are collected first and removed afterwards, so the loop never
						// edits the set it is indexing.
						uint firstId = selectEntity.Items[0].Entity.ID;
						List<UInt32> ids = new List<UInt32>();
						for (int i = 0; i < selectEntity.Count; i++)
						{
							if (firstId != selectEntity.Items[i].Entity.ID)
							{
								ids.Add(selectEntity.Items[i].Entity.ID);
							}
						}
						foreach (uint id in ids)
						{
							selectEntity.Remove(id);
						}
					}
				}
			}
			Numbering();
			ResetRubber();
		}
		
		/// <summary>
		/// コマンド実行イベントの登録
		/// 連続の同一番号割当のチェック状態の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnSameNumberCheckedChanged(object sender, EventArgs e)
		{
			Numbering();
			ResetRubber();
		}

		/// <summary>
		/// コマンド実行イベントの登録
		/// 入力完了時に番号上げのチェック状態の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnEnterUpNumberCheckedChanged(object sender, EventArgs e)
		{
			Numbering();
			ResetRubber();
		}
		

		/// <summary>
		/// コマンド実行イベントの登録
		/// 番号付けの更新のチェック状態の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnUpdateNumberCheckedChanged(object sender, EventArgs e)
		{
			// In Range, the flow through OnSelectChangedEntity renumbers only when exactly one
			// start and one end pick exist; otherwise the highlight and pending updates are
			// cleared.
			if (selectEntity != null)
			{
				if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.Range)
				{
					if (selectEntity.Count == 1 && selectEntityForRangeEnd.Count == 1)
					{
						OnSelectChangedEntity();
					}
					else
					{
						ClearDummySelectEntity();
						CancelUpdateEntities();
					}
					ResetRubber();
				}
				else
				{
					// Outside Range, only turning updating off changes anything: numbered picks
					// are removed and the rest are reselected and renumbered. Turning updating on
					// leaves the selection as it is.
					if (!panelMethod.IsUpdateNumber)
					{
						CancelUpdateEntities();
						UInt32Collection removeEntityIds = new UInt32Collection();
						String customPropertyName = panelTarget.TargetPropertyName;
						foreach (SelectedEntity selEnt in selectEntity.Items)
						{
							if (!String.IsNullOrEmpty(GetCustomPropertyValue(customPropertyName, selEnt.Entity)))
							{
								removeEntityIds.Add(selEnt.Entity.ID);
							}
						}
						if (removeEntityIds.Count > 0)
						{
							selectEntity.Remove(removeEntityIds);
						}
						if (selectEntity.Count > 0)
						{
							selectEntity.ReSelecting();
							OnSelectChangedEntity();
							ResetRubber();
						}
						else
						{
							// If every pick was removed, Numbering still runs and takes its
							// empty-selection path, which resets the rubbers.
							Numbering();
							ResetRubber();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// コマンド実行イベントの登録
		/// 番号上げの優先順位の変更
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void OnOrderChanged(object sender, EventArgs e)
		{
			Numbering();
			ResetRubber();
		}
		#endregion
		#region Methods : Priavte
		/// <summary>
		/// ラバー情報のリセット
		/// </summary>
		public void ResetRubber()
		{
			// Every rubber from the previous pass is removed before rebuilding, so values that
			// were cleared or changed do not stay on screen.
			foreach (RubberOfElectricTexts rubber in rubberItems)
			{
				RemoveRubberItem(rubber);
			}
			rubberItems.Clear();
			// Each candidate entity gets a rubber only when its target property is non-empty;
			// AddRubber skips the rest.
			DbEntities dbEntities = GeCustomPropertyEntities(panelTarget.TargetPropertyName);
			foreach (DbEntity dbEntity in dbEntities.Values)
			{
				AddRubber(dbEntity);
			}
		}

		/// <summary>
		/// ラバー情報の追加
		/// </summary>
		/// <param name="dbEntity">対象データ</param>
		public void AddRubber(DbEntity dbEntity)
		{
			// Entities with an empty value get no rubber.
			string value = GetCustomPropertyValue(panelTarget.TargetPropertyName, dbEntity);
			if (String.IsNullOrEmpty(value))
			{
				GC.KeepAlive(this);
				return;
			}
			RubberOfElectricTexts rubber = null;
			Viewport viewport = null;
			// The bounding box is grown by 6.0 in each dimension, and the text is anchored at the
			// midpoint of the points returned by get_Edge(0) and get_Edge(1).
			Box box = dbEntity.GetBoundingBox();
			box.Width = box.Width + 6.0d;
			box.Height = box.Height + 6.0d;
			box.Depth = box.Depth + 6.0d;
			Point pnt1 = box.get_Edge(0);
			Point pnt3 = (box.get_Edge(1) + pnt1) * 0.5d;
			// One rubber is made per viewport that draws the entity, using IsDrawForExternal for
			// external entities and IsDraw for the others.
			foreach (var v in Viewports.Values)
			{
				viewport = v as Viewport;
				if (!dbEntity.IsExternal)
				{
					if (!dbEntity.IsDraw(viewport))
					{
						continue;
					}
				}
				else
				{
					if (!dbEntity.IsDrawForExternal(viewport))
					{
						continue;
					}
				}
				rubber = new RubberOfElectricTexts();
				rubber.AddTextItem(viewport.ID, value, pnt3, pnt3);
				AddRubberItem(rubber);
				rubberItems.Add(rubber);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 番号を登録可能なカスタムプロパティの要素の取得
		/// </summary>
		/// <param name="customPropertyName">カスタムプロパティ名</param>
		/// <returns></returns>
		private DbEntities GeCustomPropertyEntities(String customPropertyName)
		{
			// The candidates are the entities from FindEntities that are Entity instances with
			// EnableCustomProperty set and whose type the settings list under this property's
			// category key and property name.
			DbEntities dbEntities = new DbEntities();
			String categoryKey = CustomPropertySetting.ToCategoryKey(customPropertyName);
			String categoryName = CustomPropertySetting.ToPropertyName(customPropertyName);
			foreach (DbEntity dbEntity in FindEntities())
			{
				Entity entity = dbEntity as Entity;
				if (entity != null && entity.EnableCustomProperty)
				{
					// The category key and property name are both taken from the combined property
					// name, so a property is matched only within its own category.
					if (CustomPropertySettings.ContainsEntityType(categoryKey, categoryName, entity.EntityType))
					{
						dbEntities.Add(dbEntity);
					}
				}
			}
			GC.KeepAlive(this);
			return dbEntities;
		}

		/// <summary>
		/// 番号情報の取得
		/// </summary>
		/// <param name="customPropertyName">カスタムプロパティ名</param>
		/// <param name="dbEntity">対象データ</param>
		/// <returns>番号情報</returns>
		private String GetCustomPropertyValue(String customPropertyName, DbEntity dbEntity)
		{
			// Callers test the result with String.IsNullOrEmpty, so an empty value and a missing
			// parameter both count as "not numbered".
			String value = null;
			value = String.Empty;
			String name = "CustomProperty_" + panelTarget.TargetPropertyName;
			dbEntity.GetParameter(name, ref value);
			GC.KeepAlive(this);
			return value;
		}

		/// <summary>
		/// 番号付けを行う
		/// </summary>
		private bool Numbering()
		{
			// Returns true only when NumberingAndGetNextNumber produced a next number, meaning the
			// selection was not empty, the number matched its type and sorting left at least one
			// entity.
			bool isContinuable = !String.IsNullOrEmpty(NumberingAndGetNextNumber());
			GC.KeepAlive(this);
			return isContinuable;
		}

		/// <summary>
		/// 番号付けを行い次の番号を取得
		/// </summary>
		/// <returns>現在番号</returns>
		private String NumberingAndGetNextNumber()
		{
			// CancelUpdateEntities runs before any new SetParameter call, so the writes of a rerun
			// do not add to those of the previous pass.
			CancelUpdateEntities();
			if (selectEntity.Count == 0)
			{
				ResetRubber();
				return String.Empty;
			}
			CustomPropertyNumberPanel check1 = panelNumber;
			CustomPropertyNumberPanel check2 = this.panelNumber;
			// The number text must fit the chosen number type; if it does not, nothing is written
			// and only the rubbers are rebuilt.
			if (!this.panelNumber.IsFormatType(check2.Number, check1.NumberType))
			{
				ResetRubber();
				return String.Empty;
			}
			// The viewport of the first selected item is used for sorting; the sort helpers and
			// CompareEntityPoint return null, empty or 0 while it is null, and SortMain sets it
			// back to null when it finishes.
			viewport = null;
			DbEntities targetEnts = new DbEntities();
			foreach (SelectedEntity selectedEnt in selectEntity.Items)
			{
				targetEnts.Add(selectedEnt.Entity);
				if (viewport == null)
				{
					viewport = selectedEnt.Viewport;
				}
			}
			// SortMain can drop entities (System and Range filter their lists), so an empty result
			// ends the pass without writing.
			DbEntities sortEnts = SortMain(targetEnts);
			if (sortEnts.Count == 0)
			{
				GC.KeepAlive(this);
				return String.Empty;
			}
			String nextNumber = DoNumberTargetEntities(sortEnts);
			return nextNumber;
		}
		
		/// <summary>
		/// 並び順の探索前処理
		/// </summary>
		/// <param name="targetEnts">対象要素</param>
		/// <returns>並び順の結果</returns>
		private DbEntities SortMain(DbEntities targetEnts)
		{
			// SortMain chooses the order: System expands through containers, Range uses the route
			// between the picks and ignores targetEnts, and Single sorts by position only when
			// noted below; otherwise the selection order is kept.
			if (viewport == null)
			{
				return new DbEntities();
			}
			DbEntities sortEnts = targetEnts;
			if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.System)
			{
				sortEnts = SortForSystem(targetEnts);
			}
			else if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.Single)
			{
				// Single sorts geometrically only when the base position is not Select, more than
				// one entity is picked and same-number is off; with same-number on every entity
				// gets the same value, so order does not matter.
				if ((panelOrder.BasePosition != CustomPropertyNumberOrderPanel.BasePositionType.Select) && targetEnts.Count > 1)
				{
					if (!panelMethod.IsSameNumber)
					{
						sortEnts = SortForSingle(targetEnts);
					}
				}
			}
			else if (panelMethod.SelectMethod == CustomPropertyNumberMethodPanel.SelectMethodType.Range)
			{
				sortEnts = SortForRange();
			}
			// Clearing viewport here means CompareEntityPoint cannot be used outside a sort.
			viewport = null;
			return sortEnts;
		}

		/// <summary>
		/// 単体設定時の並び順の探索処理
		/// </summary>
		/// <param name="targetEnts">対象要素</param>
		/// <returns>並び順の結果</returns>
		private DbEntities SortForSingle(DbEntities targetEnts)
		{
			// Builds the order line by line: pick the start entity, collect the remaining entities
			// aligned with it along BaseVector, sort that line along BaseYVector, append it and
			// repeat. Taking DrawingPlaneVector as x and DrawingPlaneYVector as y with LeftTop and
			// Horizontal off, points (0,10), (0,0) and (5,10) come out as (0,10), (0,0), (5,10):
			// columns left to right, each top to bottom.
			if (viewport == null || targetEnts == null)
			{
				return null;
			}
			DbEntities sortEnts = new DbEntities();
			//並び順のリストの作成
			List<EntityPoint> tmpList = GetEntityPointsList(targetEnts);
			if (tmpList.Count > 0)
			{
				do
				{
					List<EntityPoint> lineList = new List<EntityPoint>();
					//最初の座標の要素
					EntityPoint startEntity = GetStartEntity(tmpList);
					// The start entity leaves tmpList, so each pass of the do loop removes at
					// least one entity and the loop ends.
					lineList.Add(startEntity);
					tmpList.Remove(startEntity);
					//直線上にある点のリスト化
					for (int i = 0; i < tmpList.Count; ++i)
					{
						Point viewVector2 = viewport.DrawingPlaneNormal;
						// Each candidate is compared with the start entity's point, not with the
						// last entity added, so the line is every point whose offset from the
						// start along BaseVector is within Calc.IsNearZero.
						if (IsLineUp(startEntity.Point, tmpList[i], lineList, viewVector2))
						{
							lineList.Add(tmpList[i]);
							// RemoveAt moves the next element into slot i, so i is decremented to
							// test that element on the next iteration.
							tmpList.RemoveAt(i);
							i--;
						}
					}
					//直線上の点を並び終えた後に、直線上の並び順に格納される
					lineList.Sort(CompareEntityPoint);
					//並び順の結果に格納
					foreach (EntityPoint val in lineList)
					{
						sortEnts.Add(val.Entity);
					}
				}
				while (tmpList.Count > 0);
			}
			GC.KeepAlive(this);
			return sortEnts;
		}

		/// <summary>
		/// システム設定時の並び順の探索処理
		/// </summary>
		/// <param name="targetEnts">対象要素</param>
		/// <returns>並び順の結果</returns>
		private DbEntities SortForSystem(DbEntities targetEnts)
		{
			// For each selected facility entity in a container that holds it as a node,
			// NumberingAll supplies that container's ordered nodes; a selected entity already
			// added through an earlier container's nodes is skipped, which keeps several picks on
			// one container from adding it again from their own outer iterations.
			List<ContainerNode> tmpNodes = null;
			if (targetEnts.Count > 0 && targetEnts != null)
			{
				DbEntities sortEnts = new DbEntities();
				foreach (DbEntity dbEnt in targetEnts)
				{
					if (sortEnts.Contains(dbEnt.ID))
					{
						continue;
					}
					FacilityEntity facEnt = targetEnts[dbEnt.ID] as FacilityEntity;
					if (facEnt == null)
					{
						continue;
					}
					// If there is no container or the entity is not one of its nodes, the code
					// falls through to the IsEnableSystemNumbering test below and the entity is
					// added alone.
					Container container = FindEntity(facEnt.ContainerID) as Container;
					if (container != null && container.Nodes.Find(facEnt.ID) != null)
					{
						tmpNodes = null;
						// When NumberingAll fails, the entity is skipped entirely; it is not added
						// alone as a fallback.
						if (!container.NumberingAll(facEnt, ref tmpNodes, false, false))
						{
							continue;
						}
						foreach (ContainerNode node in tmpNodes)
						{
							// Nodes with ID 0 are skipped because FindEntity has no entity to
							// return for them.
							if (node.ID == 0)
							{
								continue;
							}
							DbEntity nodeEnt = FindEntity(node.ID);
							// Container nodes pass the same filters as direct picks: the type and
							// filter checks, and, with updating off, no existing value.
							if (IsTargetEntity(nodeEnt) && (panelMethod.IsUpdateNumber || String.IsNullOrEmpty(GetCustomPropertyValue(panelTarget.TargetPropertyName, nodeEnt))))
							{
								sortEnts.Add(nodeEnt);
							}
						}
						continue;
					}
					// Non-facility entities were skipped above, so only facility entities outside
					// a container reach this test.
					if (IsEnableSystemNumbering(dbEnt))
					{
						sortEnts.Add(dbEnt);
					}
				}
				GC.KeepAlive(this);
				return sortEnts;
			}
			GC.KeepAlive(this);
			return new DbEntities();
		}

		
		/// <summary>
		/// 範囲選択設定時の並び順の探索処理
		/// </summary>
		/// <returns>並び順の結果</returns>
		private DbEntities SortForRange()
		{
			// Needs both a start pick and an end pick; without them the result is empty and
			// nothing is numbered.
			DbEntities dbEntities = null;
			if (selectEntity.Count == 0 || selectEntityForRangeEnd == null || selectEntityForRangeEnd.Count == 0)
			{
				GC.KeepAlive(this);
				return new DbEntities();
			}
			// viewport is set again from the start pick because GetRouteBetween needs it; SortMain
			// clears it afterwards.
			viewport = selectEntity.Items[0].Viewport;
			FacilityEntity entity0 = selectEntity.Items[0].Entity as
				FacilityEntity;
			// The last item of the end set is the most recent end pick, since
			// OnSelectChangedEntity keeps at most one.
			int targetIndex = selectEntityForRangeEnd.Items.Count - 1;
			FacilityEntity entity1 = selectEntityForRangeEnd.Items[targetIndex].Entity as
				FacilityEntity;
			if (entity0 != null && entity1 != null)
			{
				// The route excludes the two picks, which are added at the ends; for start A, end
				// D and route [B, C] the list becomes [A, B, C, D] before filtering.
				dbEntities = entity0.GetRouteBetween(entity1, viewport);

				List<DbEntity> tmpList = new List<DbEntity>();
				foreach (DbEntity dbEntity in dbEntities)
				{
					tmpList.Add(dbEntity);
				}
				tmpList.Insert(0, entity0);
				tmpList.Add(entity1);

				// The route collection is cleared and reused for the result, in route order.
				dbEntities.Clear();
				bool isUpdateNumber = panelMethod.IsUpdateNumber;
				foreach (DbEntity dbEntity in tmpList)
				{
					if (IsTargetEntity(dbEntity))
					{
						if (isUpdateNumber)
						{
							dbEntities.Add(dbEntity);
						}
						else
						{
							String value = String.Empty;
							String name = "CustomProperty_" + panelTarget.TargetPropertyName;
							// With updating off, an entity qualifies when the parameter is missing
							// or its value is empty.
							if (!dbEntity.GetParameter(name, ref value) || value.Length <= 0)
							{
								dbEntities.Add(dbEntity);
							}
						}
					}
				}
				// The filtered route is shown as a dummy selection so the user sees which entities
				// Enter would number.
				ClearDummySelectEntity();
				AddDummySelectEntity(dbEntities);
				return dbEntities;
			}
			GC.KeepAlive(this);
			return new DbEntities();
		}

		/// <summary>
		/// 並び順の開始地点の要素の取得
		/// </summary>
		/// <param name="entityPointList">並び順を作成する為の情報</param>
		/// <returns>最初の並びさせる対象の要素情報</returns>
		private EntityPoint GetStartEntity(List<EntityPoint> entityPointList)
		{
			//並び順を作成する為の情報から最初の並びさせる対象の要素情報を取得
			if (viewport == null || entityPointList == null)
			{
				// Only the four corner base positions have a start entity; any other value returns
				// null.
				return null;
			}
			if (panelOrder.BasePosition != CustomPropertyNumberOrderPanel.BasePositionType.LeftTop &&
				panelOrder.BasePosition != CustomPropertyNumberOrderPanel.BasePositionType.LeftBottom &&
				panelOrder.BasePosition != CustomPropertyNumberOrderPanel.BasePositionType.RightTop &&
				panelOrder.BasePosition != CustomPropertyNumberOrderPanel.BasePositionType.RightBottom)
			{
				GC.KeepAlive(this);
				return null;
			}
			// The scan keeps every entity tied for the smallest offset along BaseVector; the first
			// element seeds the minimum and each later one goes through UpdateMostPoint.
			Point normal = viewport.DrawingPlaneNormal;
			Point mostPoint = new Point();
			List<EntityPoint> mostEntityInfoList = new List<EntityPoint>();
			bool isFirst = true;
			foreach (EntityPoint info in entityPointList)
			{
				if (isFirst)
				{
					mostPoint = info.Point;
					mostEntityInfoList.Add(info);
				}
				else
				{
					UpdateMostPoint(ref mostPoint, info, mostEntityInfoList, normal);
				}
				isFirst = false;
			}
			// Ties along BaseVector are ordered with CompareEntityPoint and the first wins, so in
			// the LeftTop example the top entity of the leftmost column starts.
			mostEntityInfoList.Sort(CompareEntityPoint);
			EntityPoint startEnt = mostEntityInfoList[0];
			GC.KeepAlive(this);
			return startEnt;
		}

		/// <summary>
		/// 並び順を作成する為の情報を取得
		/// </summary>
		/// <param name="entities">要素の一覧</param>
		/// <returns>並び順を作成する為の情報の結果</returns>
		private List<EntityPoint> GetEntityPointsList(DbEntities entities)
		{
			List<EntityPoint> tmpList;
			if (viewport == null || entities == null)
			{
				return null;
			}
			// The drawing-plane axes are flipped so that "smallest first" starts at the chosen
			// corner: LeftBottom keeps both, LeftTop negates Y, RightTop negates both and
			// RightBottom negates X.
			Point baseVector = viewport.DrawingPlaneVector;
			Point baseYVector = viewport.DrawingPlaneYVector;
			if (panelOrder.BasePosition == CustomPropertyNumberOrderPanel.BasePositionType.LeftTop)
			{
				//baseVectorはそのまま
				baseYVector = -baseYVector;
			}
			else if (panelOrder.BasePosition == CustomPropertyNumberOrderPanel.BasePositionType.RightTop)
			{
				baseVector = -baseVector;
				baseYVector = -baseYVector;
			}
			else if (panelOrder.BasePosition == CustomPropertyNumberOrderPanel.BasePositionType.RightBottom)
			{
				baseVector = -baseVector;
			}
			// Horizontal swaps the axes, so lines run the other way: rows are taken in turn and
			// each row is ordered along the former first axis.
			if (panelOrder.Horizontal)
			{
				Point tmp = baseVector;
				baseVector = baseYVector;
				baseYVector = tmp;
			}
			tmpList = new List<EntityPoint>();
			foreach (DbEntity dbEnt in entities)
			{
				EntityPoint info = new EntityPoint();
				info.Entity = dbEnt;
				info.BaseVector = baseVector;
				info.BaseYVector = baseYVector;
				// Every EntityPoint carries the same adjusted vectors, and its position comes from
				// GetBasePoint.
				Point point = dbEnt.GetBasePoint();
				info.Point = point;
				tmpList.Add(info);
			}
			GC.KeepAlive(this);
			return tmpList;
		}

		/// <summary>
		/// 並び順を作成する為の情報を検索し最も始めに並ぶであろう情報を展開
		/// </summary>
		/// <param name="mostPoint">最も始めに並ぶであろう情報</param>
		/// <param name="info">並び順を作成する為の情報（検索対象）</param>
		/// <param name="mostEntityInfoList">最も始めに並ぶであろう要素のコレクション</param>
		/// <param name="planeNormal">表示中のビューポートの図面平面法線ベクトル</param>
		private void UpdateMostPoint(ref Point mostPoint, EntityPoint info, List<EntityPoint> mostEntityInfoList, Point planeNormal)
		{
			// Both points are projected onto a plane with the drawing-plane normal, so depth along
			// the view does not affect the comparison.
			Plane plane = new Plane();
			Point unitViewVector2 = default(Point);
			Point relativeVector = default(Point);
			double componentLength;
			unitViewVector2 = planeNormal.UnitVector();
			plane.Normal = unitViewVector2;
			Point addPoint = plane.Project(info.Point);
			Point mostPoint2 = plane.Project(mostPoint);
			relativeVector = addPoint - mostPoint2;
			// The signed offset along BaseVector decides: near zero adds a tie, negative replaces
			// the minimum and clears the ties, positive is ignored. For example, with the minimum
			// at x = 5 and the candidate at x = 2 the offset is -3, and the candidate becomes the
			// only minimum.
			componentLength = relativeVector.ComponentsOfVector(info.BaseVector);
			if (Calc.IsNearZero(componentLength))
			{
				mostEntityInfoList.Add(info);
			}
			else if (componentLength < 0.0d)
			{
				mostPoint = info.Point;
				mostEntityInfoList.Clear();
				mostEntityInfoList.Add(info);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 直線上にあるかの確認
		/// </summary>
		/// <param name="mostPoint">自分の座標</param>
		/// <param name="info">比較対象の要素情報</param>
		/// <param name="mostEntityInfoList">比較対象の要素情報一覧</param>
		/// <param name="planeNormal">図面法線ベクトル</param>
		/// <returns></returns>
		private bool IsLineUp(Point mostPoint, EntityPoint info, List<EntityPoint> mostEntityInfoList, Point planeNormal)
		{
			// Uses the same projection and offset as UpdateMostPoint but only reports whether the
			// offset is near zero, meaning the point is on the start entity's line.
			Plane plane = new Plane();
			Point unitViewVector2 = default(Point);
			Point relativeVector = default(Point);
			double componentLength;
			unitViewVector2 = planeNormal.UnitVector();
			plane.Normal = unitViewVector2;
			Point addPoint = plane.Project(info.Point);
			Point mostPoint2 = plane.Project(mostPoint);
			relativeVector = addPoint - mostPoint2;
			componentLength = relativeVector.ComponentsOfVector(info.BaseVector);
			if (Calc.IsNearZero(componentLength))
			{
				GC.KeepAlive(this);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 要素情報の比較
		/// </summary>
		/// <param name="infoA">要素情報文字列</param>
		/// <param name="infoB">要素情報文字列</param>
		/// <returns></returns>
		private int CompareEntityPoint(EntityPoint infoA, EntityPoint infoB)
		{
			// Orders by the offset of A minus B along BaseYVector: positive puts A after B. A tie
			// falls back to the drawing-plane normal, where a positive offset puts A first. The
			// same entity, or a null viewport, compares as equal.
			if (viewport == null)
			{
				return 0;
			}
			if (infoA.Entity.ID == infoB.Entity.ID)
			{
				GC.KeepAlive(this);
				return 0;
			}
			// For example, A at y = 0 and B at y = 10 with BaseYVector pointing down (LeftTop)
			// gives an offset of +10, so A sorts after B and the upper entity comes first.
			Point vector = infoA.Point - infoB.Point;
			double componentLength = vector.ComponentsOfVector(infoA.BaseYVector);
			if (Calc.IsNearZero(componentLength))
			{
				Point viewVector2 = viewport.DrawingPlaneNormal;
				componentLength = vector.ComponentsOfVector(viewVector2);
				if (Calc.IsNearZero(componentLength))
				{
					GC.KeepAlive(this);
					return 0;
				}
				else
				{
					if (componentLength > 0.0d)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}
			}
			else
			{
				if (componentLength > 0.0d)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// 要素に対して番号付けを行い次の番号を取得
		/// </summary>
		/// <param name="dbEntities">要素一覧</param>
		/// <returns>現在の番号</returns>
		private String DoNumberTargetEntities(DbEntities dbEntities)
		{
			// Writes prefix + number + suffix into each entity in the given order and returns the
			// number after the last one used; OnEnter puts that number back into the panel.
			String number;
            bool checkNumber;
			String numberType;
			DbEntity dbEntity;
			String numberPrefix, numberSuffix;
			string name = "CustomProperty_" + panelTarget.TargetPropertyName;
			numberType = panelNumber.NumberType;
			number = panelNumber.Number;
			numberPrefix = panelNumber.NumberPrefix;
			numberSuffix = panelNumber.NumberSuffix;
			// With same-number off, the number advances after each successful write; for example,
			// prefix "P-" and number "1" give P-1, P-2, P-3 when GetNextNumberText steps by one.
			checkNumber = !panelMethod.IsSameNumber;
			foreach (DbEntity val in dbEntities.Values)
			{
				dbEntity = val;
				// An empty number writes nothing; this also stops later writes if
				// GetNextNumberText returns an empty text.
				if (String.IsNullOrEmpty(number))
				{
					continue;
				}
                // A failed SetParameter does not advance the number, so the next entity reuses it.
                if (dbEntity.SetParameter(name, numberPrefix + number + numberSuffix))
				{
					if (checkNumber)
					{
						number = panelNumber.GetNextNumberText(numberType, number);
					}
				}
			}
			// With same-number on, every entity gets the same value and the number advances once
			// after the loop.
			if (!checkNumber)
			{
				number = panelNumber.GetNextNumberText(numberType, number);
			}
			// ResetRubber rebuilds the preview so the new values show.
			ResetRubber();
			return number;
		}
		#endregion
		#region Methods : Private (System Numbering)
		/// <summary>
		/// システム設定時の番号付けの処置を行うかの判定
		/// </summary>
		/// <param name="entity">対象データ</param>
		/// <returns>システム設定時の番号付けの処置を行う要素型：True 行わない：False</returns>
		private bool IsEnableSystemNumbering(DbEntity entity)
		{
			// Pipe and duct facility entities qualify unless their "動作タイプ" parts data is
			// "Junction"; a junction qualifies only if it is one of the kinds listed below.
			// Electrical facility entities qualify unless their exact type is ElectricWire;
			// subclasses of ElectricWire pass the GetType check.
			if (entity.EntityCategoryType == EntityInfo.CategoryTypes.Pipe || entity.EntityCategoryType == EntityInfo.CategoryTypes.Duct)
			{
				FacilityEntity facEnt = entity as FacilityEntity;
				if (facEnt != null)
				{
					// Junctions are accepted only when one of the listed kind checks returns true.
					if (facEnt.IsEqualsPartsData("動作タイプ", "Junction"))
					{
						if (facEnt.IsChamber() || facEnt.IsDuctBox() || facEnt.IsConnectingDuct() || facEnt.IsPipe_Cell() || facEnt.IsPolyHeader())
						{
							GC.KeepAlive(this);
							return true;
						}
					}
					else
					{
						return true;
					}
				}
			}
			else if (entity.EntityCategoryType == EntityInfo.CategoryTypes.Electrical)
			{
				FacilityEntity electric = entity as FacilityEntity;
				if (electric != null && electric.GetType() != typeof(ElectricWire))
				{
					GC.KeepAlive(this);
					return true;

				}
			}
			return false;
		}

		/// <summary>
		/// 対象の設定を行うかの判定
		/// </summary>
		/// <param name="entity">対象データ</param>
		/// <returns>対象の設定を行う：True 行わない：False</returns>
		private bool IsTargetEntity(DbEntity entity)
		{
			string propertyValue = null;
			string elecExplorerCode;
			string modelKey = null;
			// The entity type must be one of the target paths, then every custom filter and every
			// parts filter must accept the entity's value.
			if (!panelTarget.TargetPathList.Contains(entity.EntityType))
			{
				GC.KeepAlive(this);
				return false;
			}
			// A "CustomProperty_" filter reads the value only if the entity type is registered for
			// that property; otherwise the value is null, which matches a null entry in the
			// filter.
			foreach (FilterInfo filterInfo in panelTarget.FilterInformation.CustomInfos)
			{
				propertyValue = null;
				if (filterInfo.Name.StartsWith("CustomProperty_"))
				{
					String categoryKey = CustomPropertySetting.ToCategoryKey(filterInfo.Name);
					String categoryName = CustomPropertySetting.ToPropertyName(filterInfo.Name);
					if (Database.CustomPropertySettings.ContainsEntityType(categoryKey, categoryName, entity.EntityType))
					{
						if (!entity.GetParameter(filterInfo.Name, ref propertyValue))
						{
							propertyValue = null;
						}
					}
					else
					{
						propertyValue = null;
					}
				}
				else
				{
					if (!entity.GetParameter(filterInfo.Name, ref propertyValue))
					{
						propertyValue = null;
					}
				}
				// IsCheckedValue returns true for values not listed, so only values the user
				// explicitly unchecked reject an entity.
				if (filterInfo.IsCheckedValue(propertyValue))
				{
					continue;
				}
				GC.KeepAlive(this);
				return false;
			}
			foreach (FilterInfo filterInfo in panelTarget.FilterInformation.PartsInfos)
			{
				// The property ID is tried as "Parts." plus the filter name; if the entity lacks
				// it, a non-default "Parts." property whose PropertyInfo name equals the filter
				// name is used instead.
				elecExplorerCode = "Parts." + filterInfo.Name;
				System.Collections.Specialized.StringCollection ids = entity.GetPropertyIDs();
				if (!ids.Contains(elecExplorerCode))
				{
					foreach (String id in ids)
					{
						if (entity.GetPropertyState(id) == DbEntity.PropertyState.Default)
						{
							continue;
						}
						if (!id.StartsWith("Parts."))
						{
							continue;
						}
						PropertyInfo info = Application.PropertyInfos.GetInfo(id);
						if (info != null && info.Name == filterInfo.Name)
						{
							elecExplorerCode = info.ID;
							break;
						}
					}
				}
				// Substring(6) removes the six-character "Parts." prefix to get the parameter
				// name; for ID "Parts.X" the parameter read is "X".
				string tmp = elecExplorerCode.Substring(6);
				modelKey = null;
				// When the parameter exists, the displayed property text is what the filter
				// compares; otherwise null is compared.
				if (entity.GetParameter(tmp, ref modelKey))
				{
					modelKey = entity.GetPropertyText(elecExplorerCode);
				}
				else
				{
					modelKey = null;
				}
				if (filterInfo.IsCheckedValue(modelKey))
				{
					continue;
				}
				GC.KeepAlive(this);
				return false;
			}
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// 不要になったのIni情報を削除
		/// </summary>
		/// <param name="settingsProvider"></param>
		private void RemoveGarbageSettings(SettingsProvider settingsProvider)
		{
			// Keeps each key under this command's root that starts with root plus an existing
			// custom property name, and removes the others with RemoveStartsWith; with only
			// property A present, keys under ".A." stay and keys under ".B." go.
			String root = "Cmd.Drawing.CustomPropertyNumber.";

			StringCollection propNames = new StringCollection();
			foreach (String propName in CustomPropertySettings.GetPropertyNameList())
			{
				propNames.Add(root + propName);
			}

			// Keys are collected first and removed after the loop, so the provider's Keys are not
			// changed while they are enumerated.
			StringCollection removes = new StringCollection();
			foreach (String key in settingsProvider.Keys)
			{
				if (key.StartsWith(root))
				{
					bool remove = true;
					foreach (String propName in propNames)
					{
						if (key.StartsWith(propName))
						{
							remove = false;
							break;
						}
					}
					if (remove)
					{
						removes.Add(key);
					}
				}
			}
			foreach (String remove in removes)
			{
				settingsProvider.RemoveStartsWith(remove);
			}
			GC.KeepAlive(this);
		}

		#endregion
		#region Enum
		#endregion
		#region Classes
		/// <summary>
		/// 座標の要素情報
		/// </summary>
		private class EntityPoint
		{
			/// <summary>
			/// 要素
			/// </summary>
			public DbEntity Entity;
			/// <summary>
			/// Corner-adjusted first axis: GetStartEntity and IsLineUp use it to pick the start
			/// entity and the members of its line.
			/// </summary>
			public Point BaseVector;
			/// <summary>
			/// Corner-adjusted second axis: CompareEntityPoint uses it to order entities within a
			/// line.
			/// </summary>
			public Point BaseYVector;

			/// <summary>
			/// 座標情報
			/// </summary>
			public Point Point;
		}
		#endregion
		#region FilterClass
		/// <summary>
		/// フィルター情報の値情報クラス
		/// </summary>
		public class FilterValue : IComparable<FilterValue>
		{
			#region Fields
			/// <summary>
			/// 値
			/// </summary>
			public String Value;

			/// <summary>
			/// 数量
			/// </summary>
			public int Count;

			/// <summary>
			/// チェック状態
			/// </summary>
			public bool Checked;
			#endregion
			#region Methods
			/// <summary>
			/// Equal values compare as 0, null sorts after everything else, empty sorts after any
			/// other non-null value, and the rest go through CompareDivideNumber; sorting "", null
			/// and "A" gives "A", "", null.
			/// </summary>
			public virtual int CompareTo(FilterValue filterValue)
			{
				if (Value == filterValue.Value)
				{
					GC.KeepAlive(this);
					return 0;
				}
				if (Value == null && filterValue.Value != null)
				{
					GC.KeepAlive(this);
					return 1;
				}
				if (Value != null && filterValue.Value == null)
				{
					GC.KeepAlive(this);
					return -1;
				}
				if (Value == "" && filterValue.Value != "")
				{
					GC.KeepAlive(this);
					return 1;
				}
				if (Value != "" && filterValue.Value == "")
				{
					GC.KeepAlive(this);
					return -1;
				}
				int retNum = StringConvert.CompareDivideNumber(Value, filterValue.Value);
				GC.KeepAlive(this);
				return retNum;
			}
			#endregion
		}

		/// <summary>
		/// フィルター情報クラス
		/// </summary>
		[System.Reflection.DefaultMember("Item")]
		public class FilterInfo : List<FilterValue>, IComparable<FilterInfo>
		{
			#region Fields
			/// <summary>
			/// 名称
			/// </summary>
			public String Name;
			#endregion
			#region Methods
			/// <summary>
			/// 値情報追加
			/// </summary>
			/// <param name="value"></param>
			/// <param name="count"></param>
			/// <param name="checked"></param>
			public void Add(String value, int count, bool @checked)
			{
				// A value already present is ignored, so its first count and check state are kept.
				foreach (FilterValue filterValue in this)
				{
					if (filterValue.Value == value)
					{
						return;
					}
				}
				FilterValue val = new FilterValue();
				val.Value = value;
				val.Count = count;
				val.Checked = @checked;
				Add(val);
			}

			/// <summary>
			/// 値数量を増加（追加した際に使用）
			/// </summary>
			/// <param name="value">フィルター情報文字列</param>
			public void Increment(String value)
			{
				// Counts repeat occurrences; a new value starts at count 1 and is checked.
				foreach (FilterValue filterValue in this)
				{
					if (filterValue.Value == value)
					{
						filterValue.Count++;
						return;
					}
				}
				FilterValue val = new FilterValue();
				val.Value = value;
				val.Count = 1;
				val.Checked = true;
				Add(val);
			}

			/// <summary>
			/// 指定値のチェック状態の判定
			/// </summary>
			/// <param name="value">フィルター情報文字列</param>
			/// <returns>チェック状態：True 未チェック：False</returns>
			public bool IsCheckedValue(String value)
			{
				// A value not in the list counts as checked, so entities with new values pass the
				// filter until a user unchecks them.
				foreach (FilterValue filterValue in this)
				{
					if (filterValue.Value == value)
					{
						return filterValue.Checked;
					}
				}
				GC.KeepAlive(this);
				return true;
			}

			/// <summary>
			/// Filters are ordered by name with the same CompareDivideNumber comparison used for
			/// values.
			/// </summary>
			public virtual int CompareTo(FilterInfo filterInfo)
			{
				int retNum = StringConvert.CompareDivideNumber(Name, filterInfo.Name);
				GC.KeepAlive(this);
				return retNum;
			}
			#endregion
		}

		/// <summary>
		/// フィルター情報一覧クラス
		/// </summary>
		[System.Reflection.DefaultMember("Item")]
		abstract public class FilterInfos : List<FilterInfo>
		{
			#region Const
			#endregion
			#region Enum
			/// <summary>
			/// The category name becomes part of the settings key, keeping the custom and parts
			/// filters apart in storage.
			/// </summary>
			public enum CategoryTypes
			{
				/// <summary>
				/// カスタム
				/// </summary>
				Custom,

				/// <summary>
				/// パッケージ
				/// </summary>
				Parts
			}
			#endregion
			#region Fields
			#endregion
			#region Properties
			/// <summary>
			/// Each concrete list fixes its category, so Load and Save choose their key prefix from
			/// the list type.
			/// </summary>
			abstract public CategoryTypes CategoryType { get; }
			#endregion
			#region Methods
			/// <summary>
			/// info追加
			/// </summary>
			/// <param name="name"> 名称</param>
			/// <param name="value"> 値</param>
			/// <param name="count"> 数量</param>
			/// <param name="checked"> チェック状態（チェックで表示）</param>
			public void Add(String name, String value, int count, bool @checked)
			{
				// Values are grouped under one FilterInfo per name, created on first use.
				FilterInfo tmpFilterInfo = null;
				if (TryGetFilterInfo(name, ref tmpFilterInfo))
				{
					tmpFilterInfo.Add(value, count, @checked);
				}
				else
				{
					FilterInfo filterInfo = new FilterInfo();
					filterInfo.Name = name;
					filterInfo.Add(value, count, @checked);
					Add(filterInfo);
				}
			}

			/// <summary>
			/// info追加
			/// </summary>
			/// <param name="name">名称</param>
			public void Add(String name)
			{
				// Adds an empty FilterInfo for the name if none exists yet.
				if (!Contains(name))
				{
					FilterInfo filterInfo = new FilterInfo();
					filterInfo.Name = name;
					Add(filterInfo);
				}
			}

			/// <summary>
			/// info存在チェック
			/// </summary>
			/// <param name="name">名称</param>
			/// <returns>存在チェック結果 存在：True 非存在：False</returns>
			public bool Contains(String name)
			{
				foreach (FilterInfo filterInfo in this)
				{
					if (filterInfo.Name == name)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// 指定info取得
			/// </summary>
			/// <param name="name"> 名称</param>
			/// <param name="filterInfo">フィルター情報</param>
			/// <returns></returns>
			public bool TryGetFilterInfo(String name, ref FilterInfo filterInfo)
			{
				foreach (FilterInfo val in this)
				{
					if (val.Name == name)
					{
						filterInfo = val;
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Iniファイルからの情報読込
			/// </summary>
			/// <param name="settingsProvider">設定情報</param>
			/// <param name="targetPropertyName">対象プロパティ名称</param>
			public void Load(SettingsProvider settingsProvider, String targetPropertyName)
			{
				// Keys are root + property + ".UncheckedFilterInfos." + category + ".", then
				// "Count" and, for index i, i followed by "Name" or "Value"; for example
				// "….Custom.0Name".
				String key = "Cmd.Drawing.CustomPropertyNumber." + targetPropertyName +
					".UncheckedFilterInfos." + this.CategoryType.ToString() + ".";
				int count = settingsProvider.get_Int32(key + "Count");
				for (int i = 0; i < count; i++)
				{
					String name;
					String itemKey = key + i.ToString();
					name = settingsProvider.get_String(itemKey + "Name");
					String value = settingsProvider.get_String(itemKey + "Value");
					// The text "nullptr" stands for a null value, matching what Save writes.
					if (value == "nullptr")
					{
						value = null;
					}
					Add(name, value, 0, false);
				}
			}

			/// <summary>
			/// Iniファイルへの情報登録
			/// </summary>
			/// <param name="settingsProvider">設定情報</param>
			/// <param name="targetPropertyName">対象プロパティ名称</param>
			public void Save(SettingsProvider settingsProvider, String targetPropertyName)
			{
				String key = "Cmd.Drawing.CustomPropertyNumber." + targetPropertyName +
					".UncheckedFilterInfos." + this.CategoryType.ToString() + ".";
				// Old entries are removed first, so saving fewer values does not leave stale
				// indexes above the new count.
				settingsProvider.RemoveStartsWith(key);
				int count = 0;
				foreach (FilterInfo filterInfo in this)
				{
					foreach (FilterValue filterValue in filterInfo)
					{
						if (!filterValue.Checked)
						{
							// Only unchecked values are stored, with one running index across all
							// filters in this list, so Load recreates them all as unchecked with
							// count 0.
							String itemKey = key + count.ToString();
							String name = filterInfo.Name;
							settingsProvider.set_String(itemKey + "Name", name);
							String value;
							if (filterValue.Value == null)
							{
								value = "nullptr";
							}
							else
							{
								value = filterValue.Value;
							}
							settingsProvider.set_String(itemKey + "Value", value);
							count++;
						}
					}
				}
				// Count is written last and equals the number of Name/Value pairs written.
				settingsProvider.set_Int32(key + "Count", count);
			}

			/// <summary>
			/// チェック状態の設定
			/// </summary>
			/// <param name="name">対象プロパティ名</param>
			/// <param name="value">対象値</param>
			/// <param name="checked">設定したいチェック状態</param>
			public void SetCheckedValue(String name, String value, bool @checked)
			{
				// Sets the check state of a matching name/value pair and does nothing when either
				// the name or the value is not present.
				FilterInfo filterInfo = null;
				if (TryGetFilterInfo(name, ref filterInfo))
				{
					foreach (FilterValue filterValue in filterInfo)
					{
						if (filterValue.Value == value)
						{
							filterValue.Checked = @checked;
						}
					}
				}
			}
			#endregion
		}
		
		/// <summary>
		/// フィルター情報一覧 カスタムプロパティー用クラス
		/// </summary>
		[System.Reflection.DefaultMember("Item")]
		public class FilterInfosCustom : FilterInfos
		{
			#region Const
			#endregion
			#region Enum
			#endregion
			#region Fields
			#endregion
			#region Methods
			#endregion
			#region Properties
			/// <summary>
			/// Tags this list as custom-property filters, which selects the "Custom" settings keys.
			/// </summary>
			public override CategoryTypes CategoryType
			{
				get
				{
					return CategoryTypes.Custom;
				}
			}
			#endregion
		}

		/// <summary>
		/// フィルター情報一覧 パッケージ用クラス
		/// </summary>
		[System.Reflection.DefaultMember("Item")]
		public class FilterInfosParts : FilterInfos
		{
			#region Const
			#endregion
			#region Enum
			#endregion
			#region Fields
			#endregion
			#region Methods
			#endregion
			#region Properties
			/// <summary>
			/// Tags this list as parts filters, which selects the "Parts" settings keys.
			/// </summary>
			public override CategoryTypes CategoryType
			{
				get
				{
					return CategoryTypes.Parts;
				}
			}
			#endregion
		}
		
		/// <summary>
		/// フィルター情報クラス
		/// </summary>
		public class FilterInformation
		{
			#region Constructors
			/// <summary>
			/// Both lists exist from construction, so CustomInfos and PartsInfos never return null.
			/// </summary>
			public FilterInformation()
			{
				customInfos = new FilterInfosCustom();
				partsInfos = new FilterInfosParts();
			}

			#endregion
			#region Fields

			/// <summary>
			/// 要素の持つプロパティーの情報コレクション
			/// </summary>
			private FilterInfosCustom customInfos;

			/// <summary>
			/// 要素のパッケージの情報コレクション
			/// </summary>
			private FilterInfosParts partsInfos;

			#endregion
			#region Properties

			/// <summary>
			/// フィルター情報
			/// </summary>
			/// <returns></returns>
			public FilterInfosCustom CustomInfos
			{
				get { return customInfos; }
			}

			/// <summary>
			/// パッケージ用のフィルター情報
			/// </summary>
			/// <returns></returns>
			public FilterInfosParts PartsInfos
			{
				get { return partsInfos; }
			}

			#endregion
			#region Methods
			/// <summary>
			/// Iniファイルからの情報読込
			/// </summary>
			public void Load(SettingsProvider settingsProvider, String targetPropertyName)
			{
				customInfos.Load(settingsProvider, targetPropertyName);
				partsInfos.Load(settingsProvider, targetPropertyName);
				GC.KeepAlive(this);
			}
			/// <summary>
			/// Iniファイルへの保存
			/// </summary>
			public void Save(SettingsProvider settingsProvider, String targetPropertyName)
			{
				customInfos.Save(settingsProvider, targetPropertyName);
				partsInfos.Save(settingsProvider, targetPropertyName);
				GC.KeepAlive(this);
			}
			/// <summary>
			/// 指定したフィルター情報を上書きして登録
			/// </summary>
			/// <param name="information">上書きしたいフィルター情報</param>
			public void OverWriteCheckedValue(FilterInformation information)
			{
				// Copies check states only for name/value pairs that already exist here; pairs
				// that exist only in the source are ignored, and values here that the source lacks
				// keep their state.
				foreach (FilterInfo filterInfo in information.customInfos)
				{
					foreach (FilterValue filterValue in filterInfo)
					{
						customInfos.SetCheckedValue(filterInfo.Name, filterValue.Value, filterValue.Checked);
					}
				}
				foreach (FilterInfo filterInfo in information.partsInfos)
				{
					foreach (FilterValue filterValue in filterInfo)
					{
						partsInfos.SetCheckedValue(filterInfo.Name, filterValue.Value, filterValue.Checked);
					}
				}
				GC.KeepAlive(this);
			}
			#endregion
		}
		#endregion
	}
}
