/*
 * Draws one arrowed line from two picked points, showing a preview while the pointer moves and
 * committing it when the second point is picked. OnInitialize builds the panels and the point
 * selector, OnStart hooks the arrow panel's change event and loads the saved layer settings, and
 * the point callbacks all feed SetEntity, which creates the entity on first use and copies the
 * design and arrow settings onto it. When cmd[3] is "Marker" the command runs in marker mode: it
 * links the new line to the entity whose ID came in args[1], switches the drawing mode from a
 * saved parameter, and on finish or back issues a "Cmd.Drawing.Marker.EditMarker" command key
 * instead of ending. The entity field holds the pending preview and is set back to null whenever
 * that preview is cancelled or committed.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// 矢印線の作図時処理クラス
	/// </summary>
	public class LineArrowedCreate : Command
	{
		/// <summary>
		/// 作図する矢印線を格納する変数宣言
		/// </summary>
		private LineArrowed entity;

		/// <summary>
		/// 選択点を格納する変数宣言
		/// </summary>
		private SelectPoint selectPoint;

		/// <summary>
		/// 設定画面(パネル)を格納する変数宣言
		/// </summary>
		private LineArrowedCreatePanel panel;

		/// <summary>
		/// 図面マーカーからの起動かを格納する変数宣言
		/// </summary>
		private bool isMarkerCommand;

		/// <summary>
		/// 図面マーカーからの起動の場合の関連付ける要素のIDを格納する変数宣言
		/// </summary>
		private uint markerID = 0U;

		/// <summary>
		/// 保存パラメータキー文字列を格納する変数宣言
		/// </summary>
		private const string LayerInitialKey = "図形\\2D図形\\";

		/// <summary>
		/// 図面マーカーからの起動時の保存パラメータキー文字列を格納する変数宣言
		/// </summary>
		private const string LineMarkerLayerInitialKey = "図形\\図面マーカー\\図面マーカー(矢印)";
		/// <summary>
		/// 矢印付き線分描画コマンドクラスを初期化します
		/// </summary>
		public LineArrowedCreate()
		{
		}

		/// <summary>
		/// 選択点とパネルの設定値から矢印線の情報を設定する処理を行います
		/// 
		/// スナップ位置により、基準縮尺とレイヤ位置の変更をする処理を行います
		/// </summary>
		/// <param name="point">選択点</param>
		private void SetEntity(SelectedPoint point)
		{
			// The entity is created once per line; later calls from pointer moves and panel
			// changes update the same preview object, so the marker link is added only at
			// creation.
			if (entity == null)
			{
				entity = (LineArrowed)CreateEntity(typeof(LineArrowed));
				// 図面マーカーからの起動の場合は、指定された要素を関連付ける
				if (isMarkerCommand && markerID != 0)
				{
					// A markerID of 0 means no ID was passed, so no link is attempted; if the
					// lookup returns null the line is drawn without a link.
					DbEntity mEntity = FindEntity(markerID);
					if (mEntity != null)
					{
						entity.AddLinkageItem("Marker", mEntity, null, null);
					}
				}
			}
			// PanelChanged passes null, so the mode and end point keep their last values and only
			// the start point and the panel-derived settings are reapplied.
			if (point != null)
			{
				string baseFloor = point.BaseFloor;
				Viewport viewport = point.Viewport;
				Layout layout = point.Layout;
				entity.SetCommonMode(layout, viewport, DesignPanel.ModelMode, baseFloor);
				entity.EndPoint = point.Point;
			}
			// The start point is always the first picked point, so selectPoint must hold at least
			// one point; every caller checks Count > 0 or passes a selection of one or two points.
			var p = selectPoint[0].Point;
			entity.StartPoint = p;
			// The scale is derived only when the panel value is below zero; otherwise the entered
			// value is used as is. Example: a viewport TransformScale of 0.01 gives StandardScale
			// = 1 / 0.01 = 100.
			if (panel.StandardScale < 0)
			{
				// The zero check keeps 1 / TransformScale from dividing by zero; a missing
				// viewport or a zero scale falls back to the owning drawing surface, and then to
				// 1.
				if (point != null && point.Viewport != null && point.Viewport.TransformScale != 0)
				{
					// スナップ位置より基準縮尺を設定する
					double standardScale = 1 / point.Viewport.TransformScale;
					entity.StandardScale = standardScale;
				}
				else
				{
					// スナップ位置から基準縮尺を取得できない場合は、下記の条件で基準縮尺を設定する
					if (entity.OwnerDrawingSurface != null && entity.OwnerDrawingSurface.TransformScale != 0)
					{
						//  - 所属する図面面の縮尺を使用する
						double standardScale = 1 / entity.OwnerDrawingSurface.TransformScale;
						entity.StandardScale = standardScale;
					}
					else
					{
						//  - 図面面が無い場合 : 基準縮尺を1にする
						entity.StandardScale = 1;
					}
				}
			}
			else
			{
				// 初期値縮尺入力時はその値を設定する
				entity.StandardScale = panel.StandardScale;
			}
			// Layer and pen come from the shared layer and design panels, the arrow shape from
			// this command's own panel; all are reapplied on each call so panel edits show on the
			// preview at once.
			entity.LayerID = GetLayerID();
			entity.PenColor = DesignPanel.Color;
			entity.PenWidth = DesignPanel.Width;
			entity.PenPattern = DesignPanel.Pattern;
			entity.ArrowTypeE = panel.ArrowTypeE;
			entity.ArrowTypeS = panel.ArrowTypeS;
			entity.ArrowD = panel.ArrowD;
			entity.ArrowL = panel.ArrowL;
			entity.ArrowW = panel.ArrowW;
			GC.KeepAlive(this);
		}       

		/// <summary>
		/// オペレーションメッセージ表示文字列を変更する処理を行います
		/// </summary>
		private void SetOperationMessage()
		{
			// The prompt switches to the end point as soon as the start point is held in
			// selectPoint.
			if (selectPoint.Count > 0)
			{
				this.OperationMessage = "矢印の終点を指定します。角度の補正はリボン[座標指定]の座標補正(Ctrlキー)で行い､一時的に固定するにはShiftキーを押したままにします";
			}
			else
			{
				this.OperationMessage = "矢印の始点を指定します";
			}
		}


		/// <summary>
		/// コマンドの初期化時の処理を行います
		/// </summary>
		/// <param name="cmd">実行するコマンドです</param>
		/// <param name="args">先行して指定した引数です</param>
		/// <param name="selectEntity">対象要素です</param>
		/// <returns>終了する時はtrue､継続する時はfalse</returns>
		public override bool OnInitialize(string[] cmd, string[] args,SelectEntity selectEntity)
		{
			// Any preselected entities are dropped, since this command works only from picked
			// points.
			selectEntity.Clear();

			panel = new LineArrowedCreatePanel(this.ID,this);

			// A fourth command token of "Marker" selects marker mode; with fewer than two args
			// markerID stays 0 and the line gets no link.
			if (cmd.Length >= 4 && cmd[3] == "Marker")
			{
				isMarkerCommand = true;
				// 図面マーカーで作図する場合は、プロパティ情報の取得設定を図面マーカー用のものにする
				AddLayerPanel(LayerPanelValueType.LayerPanelNoLayer, LineMarkerLayerInitialKey);

				if (args.Length >= 2)
				{
					markerID = StringConvert.ToUInt32(args[1]);
				}
			}
			else
			{
				AddLayerPanel(LayerPanelValueType.LayerPanelNoLayer, LayerInitialKey);
			}
			AddDesignPanel(DesignPanelValueType.DesignPanelNoWidth,true, true, true, false, true);
			AddPanel(panel, 20);
			AddHeightPanel("Figure2D");
			selectPoint = new SelectPoint();
			selectPoint.CheckLayerAndBaseFloor = true;
			return true;
		}

		/// <summary>
		/// コマンド初期化処理(OnInitialize)後の処理を行います
		/// </summary>
		public override void OnStart()
		{
			// パネルの値が変更された時の実行を可能にする
			panel.PanelChanged += new EventHandler(PanelChanged);
			// Assigning the selector routes picked points to OnSelectChangedPoint and pointer
			// positions to OnMovePoint.
			this.SelectItem = selectPoint;
			SetOperationMessage();
			// 図面マーカーから起動された時は「図面マーカー(矢印)」の中にある設定値取得のキー文字列をセットする
			if (isMarkerCommand)
			{
				// 保存された作図モードが無い場合の既定値
				string setModeParam = "Model";
				// If no drawing mode was saved, "Model" is used; the mode is switched by issuing
				// "Doc.ModeChange|" plus that value before the marker layer defaults are loaded.
				string defaultMode = Parameters.GetString("Cmd.Drawing.Marker.EditMarker.DrawingMode", setModeParam);
				string modeChabgeInitializeKey = "Doc.ModeChange|";
				Application.MainForm.OnCommand(modeChabgeInitializeKey + defaultMode);
				
				SetLayerInitial(LineMarkerLayerInitialKey);
			}
			else
			{
				SetLayerInitial(LayerInitialKey);
			}           
		}

		/// <summary>
		/// コマンドの終了時の処理をを行います
		/// </summary>
		public override void OnEnd()
		{
			// In marker mode the current DrawingMode is stored so that the next marker run
			// restores it in OnStart.
			selectPoint.Clear();
			if (isMarkerCommand)
			{
				// 現在の作図モードを図面マーカーのパラメータに保存して終了する
				Parameters.SetValue("Cmd.Drawing.Marker.EditMarker.DrawingMode", DrawingMode.ToString());
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 作図方法が変更された時の処理を行います
		/// </summary>
		public override void OnModeChanged()
		{
			// A mode change discards the preview and any picked point and resets the base point,
			// so drawing restarts from the start point.
			panel.OnModeChanged();
			CancelUpdateEntities();
			selectPoint.Clear();
			selectPoint.SetBasePoint();
			entity = null;
			Invalidate();
		}

		/// <summary>
		/// 作図終了(リターンキー相当)時の処理を行います
		/// </summary>
		public override void OnEnter()
		{
			CommandEnd();
		}

		/// <summary>
		/// ボタンのステータスを設定する処理を行います
		/// </summary>
		/// <param name="status">ボタンのステータスです</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is enabled only while no start point is picked.
			if (selectPoint.Count > 0)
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
		/// 作図途中処理(ESCキー､Cancelボタン)時の処理を行います
		/// </summary>
		public override void OnBack()
		{
			// Back works in three steps: with a start point picked it drops the preview and asks
			// for the start again; otherwise, if lines were committed (FlushCount > 0), it calls
			// Undo; only when neither holds does it leave, returning to the marker edit command in
			// marker mode.
			if (selectPoint.Count > 0)
			{
				CancelUpdateEntities();
				selectPoint.Clear();
				selectPoint.SetBasePoint();
				entity = null;
				SetOperationMessage();
			}
			else if (FlushCount > 0)
			{
				Undo();
				entity = null;
			}
			else
			{
				// 図面マーカーからの起動では図面マーカーの編集に戻る
				if (isMarkerCommand)
				{
					// 図面マーカーの選択ファイルリストに戻る
					string initKey = "Cmd.Drawing.Marker.EditMarker|0|True";
					Application.MainForm.OnCommand(initKey);
					GC.KeepAlive(this);
				}
				else
				{
					CommandEnd();
				}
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
			LineArrowedCreatePanel tmpPanel = new LineArrowedCreatePanel(this.ID,this);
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
			// The preview is built only once the start point exists; before that the pointer move
			// only redraws.
			if (selectPoint.Count > 0)
			{
				SetEntity(tempItem);
			}
			Invalidate();
		}

		/// <summary>
		/// 図面上にポインタカーソルが残りながら他の作図途中処理を行う場合の
		/// 残留ポインタカーソルを削除する処理を行います
		/// </summary>
		public override void OnLeavePoint()
		{
			// Leaving drops the preview but keeps the picked start point, so the next pointer move
			// creates a fresh entity.
			if (selectPoint.Count > 0)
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
			// Count 0 cancels the preview; count 1 makes the start point the base point for the
			// next pick and starts the preview; count 2 commits the line.
			switch (selectPoint.Count)
			{
				case 0:
					CancelUpdateEntities();
					selectPoint.SetBasePoint();
					entity = null;
					break;
				case 1:
					var p = selectPoint[0].Point;
					selectPoint.SetBasePoint(p);
					SetEntity(selectPoint[0]);
					break;
				case 2:
					// If CheckParameters passes, the preview is committed with
					// FlushUpdateEntities; otherwise its errors are shown and the preview is
					// dropped.
					SetEntity(selectPoint[1]);
					var error = new StringCollection();
					if (entity.CheckParameters(error))
					{
						FlushUpdateEntities();
						// 図面マーカーから作図されたときには処理を終了する
						if (isMarkerCommand&&entity!=null )
						{
							uint id = entity.ID;

							// 図面マーカーの作図ファイルリストに戻る
							string lineEditCommand = "Cmd.Drawing.Marker.EditMarker|";
							string initKey = "|False";
							Application.MainForm.OnCommand(lineEditCommand + id + initKey);
							return;
						}
					}
					else
					{
						Application.Message.Error(error);
						CancelUpdateEntities();
					}
					// In normal mode the points are cleared so the next pick starts a new line.
					entity = null;
					selectPoint.Clear();
					selectPoint.SetBasePoint();

					break;
			}
			SetOperationMessage();
		}
		       
		/// <summary>
		/// 各種設定パネルが値変更された時の処理を行います
		/// </summary>
		/// <param name="sender">送信元です</param>
		/// <param name="e">発生したイベントです</param>
		private void PanelChanged(object sender, EventArgs e)
		{
			// A panel edit is reapplied only to an open preview; SetEntity(null) keeps the end
			// point where the pointer last was.
			if (selectPoint.Count > 0 && entity != null)
			{
				SetEntity(null);
			}
			SetOperationMessage();
			this.Invalidate();
		}

	}
}
