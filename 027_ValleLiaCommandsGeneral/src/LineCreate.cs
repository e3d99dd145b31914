/*
 * Draws straight lines from a start point to an end point, either one line per pair of picks or,
 * when the panel's Continuous option is on, as a chain in which each end point becomes the next
 * start. The start point is kept in basePoint with the setBasePoint flag, and selectPoint is
 * cleared after every pick, so only selectPoint[0] is ever read. In continuous mode each committed
 * line pushes an OnBackArg holding its start point onto onBackArgList, which OnBack pops to take
 * back the last segment and move the start back. setTwoPoint records that a chained segment was
 * committed; OnEnter clears the list and both flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Line = ValleLia.Entities.General.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 線の作図時の取消し情報クラス
	/// </summary>
	public class OnBackArg
	{
		/// <summary>
		/// 取り消しのモードを格納する変数宣言
		/// </summary>
		public BackMode backMode;

		/// <summary>
		/// 描画位置を格納する変数宣言
		/// </summary>
		public Point point;

		/// <summary>
		/// 線の作図時取消し情報クラスの初期化時の
		/// 取消し実行モードⅡと描画位置を設定する処理を行います
		/// </summary>
		/// <param name="point">描画位置です</param>
		public OnBackArg(Point point)
		{
			// LineCreate uses this constructor when a chained line is committed, storing that
			// line's start point for OnBack.
			this.backMode = BackMode.UndoRubber;
			this.point = point;
		}


		/// <summary>
		/// 線の作図時取消し情報クラスの初期化時の
		///　取消し実行モードⅠを設定する処理を行います
		/// </summary>
		public OnBackArg()
		{
			// The parameterless form carries Point.Empty instead of a real start point.
			this.backMode = BackMode.UndoSkip;
			Point emptyPoint = Point.Empty;
			this.point = emptyPoint;
		}

	}
	/// <summary>
	/// 線の作図時( 始点指定→終点指定 ) 処理クラス
	/// </summary>
	public class LineCreate : Command
	{
		/// <summary>
		/// 作図要素を格納する変数宣言
		/// </summary>
		private Line entity;

		/// <summary>
		/// 選択点を格納する変数宣言
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// 基準点を格納する変数宣言
		/// </summary>
		private Point basePoint;

		/// <summary>
		/// 始点が設定済みかを格納する変数宣言
		/// </summary>
		private bool setBasePoint;

		/// <summary>
		/// 終点設定が先だって設定済みかを格納する変数宣言
		/// </summary>
		private bool setTwoPoint;

		/// <summary>
		/// コマンドパネルのリボン内の連続作図と作図方法を選択する
		/// パネルである作図方法を格納する変数宣言
		/// </summary>
		private LineCreatePanel panel;

		/// <summary>
		/// 線の作図取り消し情報を格納するリスト変数宣言
		/// </summary>
		private List<OnBackArg> onBackArgList;

		/// <summary>
		/// 保存キー用の文字列
		/// </summary>
		private const string LayerInitialKey = "図形\\2D図形\\";

		/// <summary>
		/// 線の作図クラスを初期化します
		/// </summary>
		public LineCreate()
		{
		}
		
		/// <summary>
		/// 選択している点の情報により線の情報を更新する処理を行います
		/// </summary>
		/// <param name="point">対象の選択点です</param>
		private void SetEntity(SelectedPoint point)
		{
			// A null point does nothing. The line always runs from basePoint, so setBasePoint must
			// be true before this is called, which OnMovePoint and OnSelectChangedPoint check.
			if (point != null)
			{
				if (entity == null)
				{
					entity = (Line)CreateEntity(typeof(Line));
				}
				string baseFloor = point.BaseFloor;
				Viewport viewport = point.Viewport;
				Layout layout = point.Layout;
				entity.SetCommonMode(layout, viewport, DesignPanel.ModelMode, baseFloor);
				entity.StartPoint = basePoint;
				entity.EndPoint = point.Point;
				entity.LayerID = GetLayerID();
				entity.PenColor = DesignPanel.Color;
				entity.PenWidth = DesignPanel.Width;
				entity.PenPattern = DesignPanel.Pattern;
				GC.KeepAlive(this);
			}
		}
		

		/// <summary>
		/// ｺﾝﾃｷｽﾄﾌｫｰﾑのリボン上に表示する文字列を更新する処理を行います
		/// </summary>
		private void SetOperationMessage()
		{
			// The prompt follows setBasePoint rather than selectPoint.Count, because selectPoint
			// is emptied after each pick.
			if (setBasePoint)
			{
				this.OperationMessage = "線の終点を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
			}
			else
			{
				this.OperationMessage = "線の始点を指定します";
			}
		}		
		
		/// <summary>
		/// 線の作図時の初期化処理を行います
		/// </summary>
		/// <param name="cmd">実行するコマンドです</param>
		/// <param name="args">先行して指定した引数です</param>
		/// <param name="selectEntity">対象要素です</param>
		/// <returns>終了する時はtrue､継続する時はfalse</returns>
		public override bool OnInitialize(string[] cmd, string[] args,SelectEntity selectEntity)
		{
			selectEntity.Clear();
			AddLayerPanel(LayerPanelValueType.LayerPanelNoLayer, LayerInitialKey);
			AddDesignPanel(DesignPanelValueType.DesignPanelNoWdAnWrAsCr,true, true, true, false, true);
			LineCreatePanel newVarPanel = new LineCreatePanel();
			panel = newVarPanel;
			AddPanel(newVarPanel, 20);
			AddHeightPanel("Figure2D");
			selectPoint = new SelectPoint();
			selectPoint.CheckLayerAndBaseFloor = true;
			// The undo list starts empty for each run of the command.
			onBackArgList = new List<OnBackArg>();
			return true;
		}
		
		/// <summary>
		/// コマンドの開始時の処理を行います
		/// </summary>
		public override void OnStart()
		{
			SelectItem = selectPoint;
			SetOperationMessage();
			SetLayerInitial(LayerInitialKey);
		}

		/// <summary>
		/// コマンドの終了時の処理を行います
		/// </summary>
		public override void OnEnd()
		{
			selectPoint.Clear();
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 作図方法が変更された時の処理を行います
		/// </summary>
		public override void OnModeChanged()
		{
			// A mode change drops the preview and start point; onBackArgList and setTwoPoint are
			// left as they are.
			CancelUpdateEntities();
			selectPoint.Clear();
			selectPoint.SetBasePoint();
			entity = null;
			setBasePoint = false;
			Invalidate();
		}
		/// <summary>
		/// 作図終了 (リターンキー相当)時の処理を行います
		/// </summary>
		public override void OnEnter()
		{

			// In continuous mode, Enter with a start point breaks the chain so the next pick
			// starts a new one, and without a start point ends the command. In single mode, Enter
			// ends the command only when no start point is pending.
			if (panel.Continuous)
			{
				if (setBasePoint)
				{
					CancelUpdateEntities();
					selectPoint.Clear();
					selectPoint.SetBasePoint();
					entity = null;
					SetOperationMessage();
				}
				else
				{
					CommandEnd();
				}
			}
			else if (! setBasePoint)
			{
				CommandEnd();
			}
			// Whichever branch ran, the undo list and both flags are reset.
			onBackArgList.Clear();
			setTwoPoint = false;
			setBasePoint = false;
		}

		/// <summary>
		/// ボタンのステータスを設定する処理を行います
		/// </summary>
		/// <param name="status">ボタンのステータスです</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			if (panel.Continuous)
			{
				// In continuous mode Enter is disabled only for a lone start point with no
				// committed segment yet; in single mode it is disabled while a start point is
				// pending.
				if (setBasePoint && onBackArgList.Count < 1)
				{
					status.Enabled = false;
				}
				else
				{
					status.Enabled = true;
				}
			}
			else if(setBasePoint)
			{
				status.Enabled = false;
			}
			else
			{
				status.Enabled = true;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 作図途中の取消し処理(ESCキー､Cancelボタン)時の処理を行います
		/// </summary>
		public override void OnBack()
		{
			// A pending preview is dropped first, but setBasePoint stays true, so the block below
			// can move the start back. Example: picks A, B, C in continuous mode leave the list as
			// [A, B]; Back pops B, calls Undo, and basePoint becomes B.
			if (setBasePoint)
			{
				CancelUpdateEntities();
				selectPoint.Clear();
				selectPoint.SetBasePoint();
				entity = null;
				SetOperationMessage();
			}
			if (onBackArgList.Count > 0)
			{
				int saveCount;
				OnBackArg tmpOnBackArg = onBackArgList[onBackArgList.Count - 1];
				saveCount = onBackArgList.Count - 1;
				onBackArgList.RemoveAt(saveCount);
				if ( FlushCount > 0 )
				{
					Undo();
				}
				basePoint = tmpOnBackArg.point;
				selectPoint.SetBasePoint(basePoint);
				SetOperationMessage();
				if (onBackArgList.Count == 0)
				{
					setTwoPoint = false;
				}
			}
			else
			{
				// With an empty list, a pending start in single mode is just dropped; otherwise
				// the last committed line is undone, or the command ends when nothing was
				// committed.
				if (!setBasePoint || (panel.Continuous && setTwoPoint))
				{
					if (FlushCount > 0)
					{
						Undo();
						entity = null;
					}
					else
					{
						CommandEnd();
					}
				}
				setBasePoint = false;
				setTwoPoint = false;
			}
		}
		
		/// <summary>
		/// 取り消しボタンを有効にする処理を行います
		/// </summary>
		/// <param name="status">ボタンのステータスです</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}
		

		/// <summary>
		/// コンテキストフォーム表示時の処理を行います
		/// </summary>
		/// <param name="contextForm">表示対象のフォームです</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ContextPanel contextPanel = new ContextPanel();
			// The context form gets a separate panel initialized from the main panel, plus a
			// height panel.
			LineCreatePanel tmpPanel = new LineCreatePanel();
			tmpPanel.InitContextPanel(panel);
			contextPanel.AddControl(tmpPanel);
			AddHeightPanelToContextPanel(contextPanel);
			contextForm.Panel = contextPanel;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 図面上にポインタを移動した場合に動的に作成する
		/// エンティティの情報を更新する処理を行います
		/// </summary>
		/// <param name="tempItem">移動された対象の選択点です</param>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// The preview exists only after a start point is set.
			if (setBasePoint)
			{
				SetEntity(tempItem);
			}
			Invalidate();
		}

		/// <summary>
		/// 図面上にポインタカーソルが残りながら、
		/// 他の作図途中処理を行う場合の残留ポインタカーソルを削除する
		/// 処理を行います
		/// </summary>
		public override void OnLeavePoint()
		{
			// Only the preview is removed; basePoint and setBasePoint stay, so the next pointer
			// move rebuilds it.
			if (entity != null)
			{
				CancelUpdateEntities();
				entity = null;
				Invalidate();
			}
		}

		/// <summary>
		/// 選択点情報が変更された時の処理を行います
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			// setTwoPoint is cleared first and set again only if this pick commits a chained
			// segment.
			setTwoPoint = false;
			//選択中の点に合わせて要素を更新
			if (setBasePoint)
			{
				if (selectPoint.Count > 0)
				{
					SetEntity(selectPoint[0]);
					var error = new StringCollection();
					if (entity.CheckParameters(error))
					{
						// In continuous mode the committed line's start point is pushed so that
						// OnBack can return to it.
						FlushUpdateEntities();
						//連続作図する場合はonback用の情報を保存する
						if (panel.Continuous)
						{
							onBackArgList.Add(new OnBackArg(basePoint));
							setTwoPoint = true;
						}
					}
					else
					{
						Application.Message.Error(error);
						CancelUpdateEntities();
					}
				}
				else if ( entity != null )
				{
					CancelUpdateEntities();
				}
			}
			//次の線は新しい要素として作成する
			entity = null;
			// In continuous mode each pick becomes the new start; setTwoPoint stays true only if
			// this pick committed a segment after an existing start. An empty selection resets the
			// chain.
			if (panel.Continuous)
			{
				if (selectPoint.Count > 0)
				{
					setTwoPoint = setBasePoint && setTwoPoint;
					setBasePoint = true;
					basePoint = selectPoint[0].Point;
					selectPoint.SetBasePoint(basePoint);
				}
				else if (selectPoint.Count == 0)
				{
					setTwoPoint = false;
					setBasePoint = false;
					selectPoint.SetBasePoint();
				}
			}
			else
			{
				onBackArgList.Clear();
				// In single mode the first pick sets the start and the next one commits and clears
				// it, so lines come in separate pairs.
				if (selectPoint.Count == 1 && ! setBasePoint)
				{
					setBasePoint = true;
					basePoint = selectPoint[0].Point;
					selectPoint.SetBasePoint(basePoint);
				}
				else
				{
					setBasePoint = false;
					selectPoint.SetBasePoint();
				}
			}
			// selectPoint is always cleared here; the start point is kept only in basePoint.
			selectPoint.Clear();
			Invalidate();
			SetOperationMessage();
		}


	}
}
