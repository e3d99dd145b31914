/*
 * Runs an interactive command that changes the length of selected straight base lines by dragging
 * along an axis, or their balloon offset when the command type is BalloonOffset. OnInitialize
 * reads the tracker arguments into the end point name, base point, drag vector and viewport, then
 * builds an ArchiBaseLineModifyLengthPanel. OnStart gives that axis to the vector picker. Every
 * pointer move cancels the previous pending updates and reruns Modify with floating display
 * hidden. The final pick reruns Modify, flushes the updates and ends the command. The parallel
 * option adds lines of matching orientation through OnRadioChanged, and the trimming option makes
 * Modify measure the drag from each line's own end.
 */
using ValleLia.Commands;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Windows.Forms;
using ValleLia.Databases;

namespace ValleLia.Commands.Architecture
{
	/// <summary>コマンド</summary>
	public class ArchiBaseLineModifyLength : Command
	{
		#region プロパティ

		/// <summary>コマンドパネル</summary>
		private ArchiBaseLineModifyLengthPanel panel = null;

		/// <summary>ベクトル線選択ユーザインターフェース</summary>
		private SelectVectorOnAxis selectVectorOnAxis = null;

		/// <summary>テンポラリ選択座標</summary>
		private SelectedVectorOnAxis tempSelectedVectorOnAxis = null;

		/// <summary>要素選択</summary>
		private SelectEntity selectEntity = null;

		/// <summary>ポイント選択</summary>
		private SelectPoint selectPoint = null;

		/// <summary>構造物コレクション</summary>
		private DbEntities entities = null;

		/// <summary>ビューポート</summary>
		private Viewport viewport = null;

		/// <summary>レイアウトID</summary>
		private uint layoutID = 0u;

		/// <summary>ビューポートID</summary>
		private uint viewportID = 0u ;

		/// <summary>トリミング有効</summary>
		private bool enabledTrimming = false;

		/// <summary>オフセット長さ編集モード</summary>
		private bool modifyOffsetMode = false;

		/// <summary>端点名</summary>
		private string name;

		/// <summary>基点</summary>
		private Point basePoint;

		/// <summary>ベクトル</summary>
		private Point vector;

		/// <summary>コマンド種別</summary>
		private string cmdType;

		/// <summary>複数</summary>
		private bool isMultiple;

		#endregion

		#region コンストラクタ・デストラクタ

		/// <summary>構築</summary>
		public ArchiBaseLineModifyLength()
		{
		}

		#endregion

		#region パブリックメソッド

		/// <summary>初期化</summary>
		/// <param name="cmd">コマンドライン</param>
		/// <param name="args">引数</param>
		/// <param name="selectEntity">要素選択ユーザインターフェース</param>
		/// <returns>初期化成否</returns>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			if (selectEntity.Count <= 0) return false;
			// cmd[3] is read later as the command type, so at least four command words are
			// required.
			if (cmd.Length <= 3) return false;

			//操縦用0:コマンド,1:TrackerInfo,2:端点名,3:基点,4:ベクトル,5:レイアウトID,6:ビューポートID
			if (args.Length < 7) return false;
			// Only arguments produced by a tracker drag are accepted.
			if (args[1] != "TrackerInfo") return false;
			// The BalloonOffset command type sends every later Modify call to ModifyOffset instead
			// of ModifyLength.
			if (cmd[3] == "BalloonOffset") this.modifyOffsetMode = true;
			this.name = args[2];
			this.basePoint = Point.Parse(args[3]);
			this.vector = Point.Parse(args[4]);
			this.layoutID = StringConvert.ToUInt32(args[5]);
			uint viewportID = StringConvert.ToUInt32(args[6]);
			this.viewportID = viewportID;
			if (viewportID != 0)
			{
				this.viewport = base.Viewports[viewportID];
			}
			else
			{
				this.viewport = null;
			}
			this.selectVectorOnAxis = new SelectVectorOnAxis();
			this.selectPoint = new SelectPoint();
			this.cmdType = cmd[3];
			// With two or more selected lines the panel runs in multiple mode, where its
			// AcquireParameters resets the parallel option instead of loading it.
			this.isMultiple = (this.selectEntity.Count >= 2);
			ArchiBaseLineModifyLengthPanel panel = new ArchiBaseLineModifyLengthPanel(cmdType,isMultiple);
			this.panel = panel;
			base.AddPanel(panel, 20);
			this.panel.RadioChanged += new EventHandler(this.OnRadioChanged);
			// tempSelectedVectorOnAxis is still null during this direct call, so the entity set is
			// filled but no preview is drawn.
			this.OnRadioChanged(this, null);
			this.tempSelectedVectorOnAxis = new SelectedVectorOnAxis();
			return true;
		}

		/// <summary>開始時処理</summary>
		public override void OnStart()
		{
			// The picker is constrained to the axis through the base point along the drag vector.
			this.selectVectorOnAxis.SetAxis(base.DrawingMode, this.basePoint, this.vector);
			this.SelectItem = this.selectVectorOnAxis;
			this.OperationMessage = "Specify position of movement of ruled line";
		}

		/// <summary>終了時処理</summary>
		public override void OnEnd()
		{
			// Removes the lines that OnRadioChanged showed as extra selections in parallel mode.
			this.ClearDummySelectEntity();
		}

		/// <summary>Enter時処理</summary>
		public override void OnEnter()
		{
		}

		/// <summary>Enterの有効無効の設定を行う</summary>
		/// <param name="status">Enter有効無効状態保持インスタンス</param>
		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is disabled, so only a pick or Back ends the command.
			status.Enabled = false;
		}

		/// <summary>BackSpace時処理</summary>
		public override void OnBack()
		{
			// Back ends the command without calling Modify and sets ReSelectOnEnd first.
			this.ReSelectOnEnd = true;
			base.CommandEnd();
		}

		/// <summary>Back時の有効無効の設定を行う</summary>
		/// <param name="status">Enter有効無効状態保持インスタンス</param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>コンテキストフォーム表示時のイベント</summary>
		/// <param name="contextForm">コンテキストフォーム</param>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			
			ArchiBaseLineModifyLengthPanel panel = null;
			ContextPanel resultControl = new ContextPanel();
		
			// The context copy takes its checkbox state from this.panel. Its later checkbox
			// changes are pushed back to this.panel, which then raises RadioChanged and reruns
			// OnRadioChanged.
			panel = new ArchiBaseLineModifyLengthPanel(this.cmdType, this.isMultiple);
			panel.InitContextPanel(this.panel);
			resultControl.AddControl(panel);
			contextForm.Panel = resultControl;	
		}

		/// <summary>ベクトル選択項目の移動時処理</summary>
		/// <param name="tempItem">テンポラリ要素の長さ</param>
		public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			// Keeps the latest dragged value so that an option change can redraw the preview at
			// the same position.
			this.tempSelectedVectorOnAxis.Copy(tempItem);
			// Each move first cancels the pending updates from the previous move, then applies
			// Modify again.
			this.CancelUpdateEntities();
			this.Modify(this.entities, tempItem, true);
			this.SetRedrawRubber();
		}

		/// <summary>ベクトル線選択ユーザインターフェース解除時処理</summary>
		public override void OnLeaveVectorOnAxis()
		{
			// Leaving the picker drops the pending preview.
			this.CancelUpdateEntities();
			this.SetRedrawRubber();
		}

		/// <summary>ベクトル選択項目の選択時処理</summary>
		/// <param name="item">長さ</param>
		public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
		{
			this.CancelUpdateEntities();
			this.Modify(this.entities, item, false);
			// Pending updates are flushed only here; every preview path cancels them instead.
			this.FlushUpdateEntities();
			base.CommandEnd();
		}

		/// <summary>ラジオボタン変更時の処理</summary>
		/// <param name="sender">イベントソース オブジェクト</param>
		/// <param name="e">イベントデータ</param>
		private void OnRadioChanged(object sender, EventArgs e)
		{
			// The set is rebuilt from the user's selection each time, so unticking parallel drops
			// the lines added earlier.
			this.entities = this.selectEntity.GetEntities();
			if (this.panel.IsParallel)
			{
				// In parallel mode, every other base line whose IsTopBottom result in this
				// viewport matches that of a selected line is added once. If the selection holds
				// lines of both results, lines of both kinds are added.
				DbEntities findEntities = base.FindEntities(typeof(ArchiBaseLine));
				DbEntities dbEntities = new DbEntities();
				foreach (DbEntity dbEntity in this.entities.Values)
				{
					ArchiBaseLine archiBaseLine = dbEntity as ArchiBaseLine;
					if (archiBaseLine != null)
					{
						foreach (DbEntity dbEntity2 in findEntities.Values)
						{
							ArchiBaseLine archiBaseLine2 = (ArchiBaseLine)dbEntity2;
							if ((!this.entities.Contains(archiBaseLine2.ID)) && (!dbEntities.Contains(archiBaseLine2.ID)))
							{
								bool isTopBottom = archiBaseLine.IsTopBottom(this.viewport);
								bool otherIsTopBottom = archiBaseLine2.IsTopBottom(this.viewport);
								if (isTopBottom == otherIsTopBottom)
								{
									dbEntities.Add(archiBaseLine2);
								}
							}
						}
					}
				}
				this.entities.Add(dbEntities);
				// The added lines are shown as dummy selections, cleared in the else branch and in
				// OnEnd.
				this.AddDummySelectEntity(dbEntities);
			}
			else
			{
				this.ClearDummySelectEntity();
			}
			// After initialization this replays the last dragged value, so ticking an option
			// updates the preview at once.
			if (this.tempSelectedVectorOnAxis != null)
			{
				this.CancelUpdateEntities();
				this.Modify(this.entities, this.tempSelectedVectorOnAxis, true);
				this.SetRedrawRubber();
			}
		}

		/// <summary>修正</summary>
		/// <param name="entities">要素コレクション</param>
		/// <param name="selectedItem">座標</param>
		/// <param name="hideFloating">フローティングを非アクティブに</param>
		private void Modify(DbEntities entities, SelectedVectorOnAxis selectedItem, bool hideFloating)
		{
			// GetShapeVector sets this for each trimmed line. When it is true, the end point names
			// are matched to the opposite ends: Point1 to the end point, Point2 to the start
			// point, and the balloon centres likewise.
			bool reversed = default(bool);
			// One argument object is reused for every line. Name stays fixed and only Value is
			// rewritten for each line.
			ModifyOnAxisArg modifyLengthArg = new ModifyOnAxisArg();
			modifyLengthArg.Name = this.name;
			foreach (DbEntity dbEntity in entities.Values)
			{
				ArchiBaseLine archiBaseLine = dbEntity as ArchiBaseLine;
				if (archiBaseLine != null && archiBaseLine.IsDrawShape(this.viewport))
				{
					//長さを設定
					Line line = archiBaseLine.GetDrawShape(this.viewport);
					Point shapeVector = archiBaseLine.GetShapeVector(this.viewport);
					Point basePoint = archiBaseLine.BasePoint;
					Point point = line.S - basePoint;
					Point point2 = -shapeVector;
					uint iD = this.viewport.ID;
					archiBaseLine.set_LengthS(iD, Point.Valvavan(point, point2));
					Point basePoint2 = archiBaseLine.BasePoint;
					Point point3 = line.E - basePoint2;
					uint iD2 = this.viewport.ID;
					archiBaseLine.set_LengthE(iD2, Point.Valvavan(point3, shapeVector));
					
					if (hideFloating)
					{
						archiBaseLine.set_ShowFloating(viewportID, false);
					}

					// This stays false when trimming is off or the orientation test below fails.
					// In either case the raw picked value is used.
					bool trimmed = false;
					if (this.panel.IsTrimming)
					{
						// Trimming applies only to lines whose IsTopBottom result equals
						// IsArchiBaseLineXType of the drag vector converted to paper space.
						Point point4 = this.viewport.VectorToPaper(this.vector);
						bool isTopBottom = archiBaseLine.IsTopBottom(this.viewport);
						if (point4.IsArchiBaseLineXType() == isTopBottom)
						{
							trimmed = true;
							// point6 is the dragged position: the base point moved along the drag
							// vector by the picked value.
							Point point5 = this.vector * selectedItem.Value;
							Point point6 = this.basePoint + point5;
							Point shapeVector2 = archiBaseLine.GetShapeVector(this.viewport, ref reversed);
							// Converts distance along the drag vector into distance along the
							// line. For example, a line at 60 degrees to the drag gives a valvavan
							// product of 0.5, so the value is doubled. A perpendicular line would
							// divide by zero.
							double lengthScale = 1.0 / System.Math.Abs(Point.Valvavan(shapeVector2, this.vector));
							// The end point name picks the point the drag is measured from. The
							// offset from that point to point6 is combined with the drag vector
							// through Point.Valvavan and multiplied by lengthScale.
							if (this.name == "Point1")
							{
								if (reversed)
								{
									Point endPoint = archiBaseLine.get_EndPoint(this.viewport);
									Point point7 = point6 - endPoint;
									modifyLengthArg.Value = Point.Valvavan(point7, this.vector) * lengthScale;
								}
								else
								{
									Point startPoint = archiBaseLine.get_StartPoint(this.viewport);
									Point point8 = point6 - startPoint;
									modifyLengthArg.Value = Point.Valvavan(point8, this.vector) * lengthScale;
								}
							}
							else if (this.name == "Point2")
							{
								if (reversed)
								{
									Point startPoint2 = archiBaseLine.get_StartPoint(this.viewport);
									Point point9 = point6 - startPoint2;
									modifyLengthArg.Value = Point.Valvavan(point9, this.vector) * lengthScale;
								}
								else
								{
									Point endPoint2 = archiBaseLine.get_EndPoint(this.viewport);
									Point point10 = point6 - endPoint2;
									modifyLengthArg.Value = Point.Valvavan(point10, this.vector) * lengthScale;
								}
							}
							else if (this.name == "PointC1")
							{
								if (reversed)
								{
									Point endBalloonCenterPoint = archiBaseLine.get_EndBalloonCenterPoint(this.viewport);
									Point point11 = point6 - endBalloonCenterPoint;
									modifyLengthArg.Value = Point.Valvavan(point11, this.vector) * lengthScale;
								}
								else
								{
									Point startBalloonCenterPoint = archiBaseLine.get_StartBalloonCenterPoint(this.viewport);
									Point point12 = point6 - startBalloonCenterPoint;
									modifyLengthArg.Value = Point.Valvavan(point12, this.vector) * lengthScale;
								}
							}
							else if (this.name == "PointC2")
							{
								if (reversed)
								{
									Point startBalloonCenterPoint2 = archiBaseLine.get_StartBalloonCenterPoint(this.viewport);
									Point point13 = point6 - startBalloonCenterPoint2;
									modifyLengthArg.Value = Point.Valvavan(point13, this.vector) * lengthScale;
								}
								else
								{
									Point endBalloonCenterPoint2 = archiBaseLine.get_EndBalloonCenterPoint(this.viewport);
									Point point14 = point6 - endBalloonCenterPoint2;
									modifyLengthArg.Value = Point.Valvavan(point14, this.vector) * lengthScale;
								}
							}
						}
					}
					if (!trimmed)
					{
						// Lines that were not trimmed receive the picked value unchanged.
						modifyLengthArg.Value = selectedItem.Value;
					}
					// modifyOffsetMode was fixed by the command type at initialization.
					if (this.modifyOffsetMode)
					{
						archiBaseLine.ModifyOffset(modifyLengthArg, this.viewport);
					}
					else
					{
						archiBaseLine.ModifyLength(modifyLengthArg, this.viewport);
					}
				}
			}
		}

		#endregion
	}
}
