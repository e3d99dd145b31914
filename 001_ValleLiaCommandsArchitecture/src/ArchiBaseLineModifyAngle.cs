/*
 * Runs an interactive command that changes the angle of selected arc base lines by dragging on a
 * plane, or their balloon offset when the command type is BalloonOffset. OnInitialize reads the
 * tracker arguments into the end point name, base point, normal, vector, start angle and viewport,
 * then builds the option panel. OnStart gives that plane to the angle picker. Each pointer move
 * cancels the previous pending updates and reruns Modify with floating display hidden. The final
 * pick reruns Modify, flushes the updates and ends the command. The panel's parallel option widens
 * the entity set through OnRadioChanged, which the panel raises and which also runs once during
 * initialization.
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
	public class ArchiBaseLineModifyAngle : Command
	{
		#region プロパティ

		/// <summary>コマンドパネル</summary>
		private ArchiBaseLineModifyAnglePanel panel = null;

		/// <summary>角度選択ユーザインターフェース</summary>
		private SelectAngleOnPlane selectAngleOnPlane = null;

		/// <summary>テンポラリ選択角度</summary>
		private SelectedAngleOnPlane tempSelectedAngleOnPlane = null;

		/// <summary>要素選択</summary>
		private SelectEntity selectEntity = null;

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

		/// <summary>法線</summary>
		private Point normal;

		/// <summary>角度</summary>
		private double startAngle;

		/// <summary>コマンド種別</summary>
		private string cmdType;

		/// <summary>複数</summary>
		private bool isMultiple;

		#endregion

		#region コンストラクタ・デストラクタ

		/// <summary>構築</summary>
		public ArchiBaseLineModifyAngle()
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

			//操縦用0:コマンド,1:TrackerInfo,2:端点名,3:基点,4:法線,5:ベクトル,6:角度,7:レイアウトID,8:ビューポートID
			if (args.Length < 9) return false;
			// Only arguments produced by a tracker drag are accepted; anything else fails
			// initialization.
			if (args[1] != "TrackerInfo") return false;
			// The BalloonOffset command type sends every later Modify call to ModifyOffset instead
			// of ModifyAngle.
			if (cmd[3] == "BalloonOffset") this.modifyOffsetMode = true;
			this.name = args[2];
			this.basePoint = Point.Parse(args[3]);
			this.normal = Point.Parse(args[4]);
			this.vector = Point.Parse(args[5]);
			// The angle where the drag began. It seeds the picker and is the reference subtracted
			// in the trimming branch of Modify.
			this.startAngle = StringConvert.ToDouble(args[6]);
			this.layoutID = StringConvert.ToUInt32(args[7]);
			uint viewportID = StringConvert.ToUInt32(args[8]);
			this.viewportID = viewportID;
			// A viewport ID of zero means no viewport; Modify then changes no arc, since
			// ArchiBaseLineArc.IsDrawShape and the balloon branches need one.
			if (viewportID != 0)
			{
				this.viewport = base.Viewports[viewportID];
			}
			else
			{
				this.viewport = null;
			}
			this.selectAngleOnPlane = new SelectAngleOnPlane();
			this.cmdType = cmd[3];
			// Two or more selected entities put the panel into multiple mode.
			this.isMultiple = (this.selectEntity.Count >= 2);
			ArchiBaseLineModifyAnglePanel panel = new ArchiBaseLineModifyAnglePanel(cmdType,isMultiple);
			this.panel = panel;
			base.AddPanel(panel, 20);
			// The handler is subscribed before the direct call, so later checkbox changes also
			// rebuild the entity set.
			this.panel.RadioChanged += new EventHandler(this.OnRadioChanged);
			// The direct call fills entities before any drag. tempSelectedAngleOnPlane is still
			// null here, so no preview is drawn yet.
			this.OnRadioChanged(this, null);
			// This is created only after the first OnRadioChanged call. Later radio changes replay
			// whatever angle this object last copied.
			this.tempSelectedAngleOnPlane = new SelectedAngleOnPlane();
			return true;
		}

		/// <summary>開始時処理</summary>
		public override void OnStart()
		{
			double startAngle = this.startAngle;
			// The picker measures angles on the plane through the base point with the given normal
			// and reference vector, starting from the angle the tracker reported.
			this.selectAngleOnPlane.SetPlane(base.DrawingMode, this.basePoint, this.normal, this.vector, startAngle, SelectAngleOnPlane.AngleRangeMode.SigneedOrNone);
			this.SelectItem = this.selectAngleOnPlane;
			this.OperationMessage = "Specify position of movement of ruled line";
		}

		/// <summary>終了時処理</summary>
		public override void OnEnd()
		{
			// Removes the arcs that OnRadioChanged showed as extra selections in parallel mode.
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
			// Enter is disabled, so the command finishes only when an angle is picked or Back is
			// used.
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
			ArchiBaseLineModifyAnglePanel panel = null;
			ContextPanel resultControl = new ContextPanel();
			// A fresh panel is initialised from the command's own panel through InitContextPanel
			// and shown in the context form.
			panel = new ArchiBaseLineModifyAnglePanel(cmdType, isMultiple);
			panel.InitContextPanel(this.panel);
			resultControl.AddControl(panel);
			contextForm.Panel = resultControl;	
		}

		/// <summary>角度選択項目の移動時処理</summary>
		/// <param name="tempItem">テンポラリ要素の角度</param>
		public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem)
		{
			// Keeps a copy of the latest dragged angle so that a later option change can redraw
			// the preview at the same position.
			this.tempSelectedAngleOnPlane.Copy(tempItem);
			// Each move first cancels the pending updates from the previous move, then applies
			// Modify again.
			this.CancelUpdateEntities();
			this.Modify(this.entities, tempItem, true);
			this.SetRedrawRubber();
		}

		/// <summary>角度選択ユーザインターフェース解除時処理</summary>
		public override void OnLeaveAngleOnPlane()
		{
			// Leaving the picker drops the pending preview without applying anything.
			this.CancelUpdateEntities();
			this.SetRedrawRubber();
		}

		/// <summary>角度選択項目の選択時処理</summary>
		/// <param name="item">角度</param>
		public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item)
		{
			this.CancelUpdateEntities();
			// The final apply passes false, so floating display is not switched off here.
			this.Modify(this.entities, item, false);
			// Pending updates are flushed only on this path; the preview paths cancel them
			// instead.
			this.FlushUpdateEntities();
			base.CommandEnd();
		}

		/// <summary>ラジオボタン変更時の処理</summary>
		/// <param name="sender">イベントソース オブジェクト</param>
		/// <param name="e">イベントデータ</param>
		private void OnRadioChanged(object sender, EventArgs e)
		{
			// The set is rebuilt from the user's selection each time, so unticking parallel drops
			// the arcs added earlier.
			this.entities = this.selectEntity.GetEntities();
			if (this.panel.IsParallel)
			{
				// In parallel mode, every other arc whose base point is near a selected arc's base
				// point in XY is added. The dbEntities check keeps an arc from being added twice
				// when it matches several selected arcs.
				DbEntities findEntities = base.FindEntities(typeof(ArchiBaseLineArc));
				DbEntities dbEntities = new DbEntities();
				foreach (DbEntity dbEntity in this.entities.Values)
				{
					ArchiBaseLineArc archiBaseLineArc = dbEntity as ArchiBaseLineArc;
					if (archiBaseLineArc != null)
					{
						foreach (DbEntity dbEntity2 in findEntities.Values)
						{
							ArchiBaseLineArc archiBaseLineArc2 = (ArchiBaseLineArc)dbEntity2;
							if ((!this.entities.Contains(archiBaseLineArc2.ID)) && (!dbEntities.Contains(archiBaseLineArc2.ID)))
							{
								Point basePoint = archiBaseLineArc2.BasePoint;
								Point basePoint2 = archiBaseLineArc.BasePoint;
								if (basePoint2.IsNearXY(basePoint))
								{
									dbEntities.Add(archiBaseLineArc2);
								}
							}
						}
					}
				}
				this.entities.Add(dbEntities);
				// The added arcs are shown as dummy selections, which the else branch and OnEnd
				// clear.
				this.AddDummySelectEntity(dbEntities);
			}
			else
			{
				this.ClearDummySelectEntity();
			}
			if (this.tempSelectedAngleOnPlane != null)
			{
				this.CancelUpdateEntities();
				this.Modify(this.entities, this.tempSelectedAngleOnPlane, true);
				this.SetRedrawRubber();
			}
		}

		/// <summary>修正</summary>
		/// <param name="entities">要素コレクション</param>
		/// <param name="selectedItem">角度</param>
		/// <param name="hideFloating">フローティングを非アクティブに</param>
		private void Modify(DbEntities entities, SelectedAngleOnPlane selectedItem, bool hideFloating)
		{
			// One argument object is reused for every arc. Name stays fixed and only Angle is
			// rewritten for each arc.
			ModifyAngleArg modifyAngleArg = new ModifyAngleArg();
			modifyAngleArg.Name = this.name;
			foreach (DbEntity dbEntity in entities.Values)
			{
				ArchiBaseLineArc archiBaseLineArc = dbEntity as ArchiBaseLineArc;
				// An arc is skipped when there is no viewport or the arc is not drawn in that
				// viewport.
				if (archiBaseLineArc != null && this.viewport != null && archiBaseLineArc.IsDrawShape(this.viewport))
				{
					if (hideFloating)
					{
						archiBaseLineArc.set_ShowFloating(this.viewportID,false);
					}
					// With trimming, the picked angle is corrected by the gap between this arc's
					// matching end angle and the drag start angle. That gap is measured after the
					// arc has been turned out of its own vector's direction and into the command
					// vector's direction.
					if (this.panel.IsTrimming)
					{
						Point point = Point.XVector;
						Point point2 = archiBaseLineArc.Vector;
						// The angle of the arc's vector takes its sign from the vector's Y
						// component and is then passed through Angle.Revise360.
						double arcVectorAngle = point2.AngleXY(point);
						Point point3 = archiBaseLineArc.Vector;
						if (point3.Y < 0.0)
						{
							arcVectorAngle = -arcVectorAngle;
						}
						arcVectorAngle = Angle.Revise360(arcVectorAngle);
						RotateArg rotateArg = new RotateArg();
						rotateArg.BasePoint = this.basePoint;
						// The arc is rotated about the command's base point by the negated vector
						// angle. Its per-viewport start and end angles are raised by the same
						// amount.
						Matrix rotateMatrix = Matrix.RotationZ(-arcVectorAngle);
						rotateArg.RotateMatrix = rotateMatrix;
						archiBaseLineArc.Rotate(rotateArg);
						double newStartAngle = archiBaseLineArc.get_StartAngle(viewportID) + arcVectorAngle;
						archiBaseLineArc.set_StartAngle(viewportID, newStartAngle);
						double newEndAngle = archiBaseLineArc.get_EndAngle(viewportID) + arcVectorAngle;
						archiBaseLineArc.set_EndAngle(viewportID, newEndAngle);
						Point point4 = Point.XVector;
						// The command's own vector gets the same signed treatment. The opposite
						// turn is then applied: the arc is rotated by planeAngle and planeAngle is
						// taken off its start and end angles.
						double planeAngle = point4.AngleXY(this.vector);
						if (this.vector.Y < 0.0)
						{
							planeAngle = -planeAngle;
						}
						planeAngle = Angle.Revise360(planeAngle);
						RotateArg rotateArg2 = new RotateArg();
						rotateArg2.BasePoint = this.basePoint;
						Matrix rotateMatrix2 = Matrix.RotationZ(planeAngle);
						rotateArg2.RotateMatrix = rotateMatrix2;
						archiBaseLineArc.Rotate(rotateArg2);
						double turnedStartAngle = archiBaseLineArc.get_StartAngle(viewportID) - planeAngle;
						archiBaseLineArc.set_StartAngle(viewportID, turnedStartAngle);
						double turnedEndAngle = archiBaseLineArc.get_EndAngle(viewportID) - planeAngle;
						archiBaseLineArc.set_EndAngle(viewportID, turnedEndAngle);
						// angleShift stays zero for any end point name other than the four handled
						// below.
						double angleShift = 0.0;
						if (this.name == "StartPoint")
						{
							double dragStartAngle = this.startAngle;
							angleShift = archiBaseLineArc.get_StartAngle(viewportID) - dragStartAngle;
						}
						else if (this.name == "StartBalloonCenterPoint")
						{
							uint viewportID1 = this.viewportID;
							uint viewportID2 = this.viewportID;
							// The balloon offset plus its radius is a length. Multiplying it by
							// 360 and dividing by the arc's circumference times TransformScale
							// turns it into degrees. For example, 3 plus 2 on an arc of radius 100
							// at scale 1 gives 1800 / 628.3, about 2.86 degrees, which is taken
							// off the start angle.
							double balloonOffsetS = archiBaseLineArc.get_BalloonOffsetS(viewportID2)+ archiBaseLineArc.get_BalloonRadius(viewportID1);
							double scaledOffset = balloonOffsetS * 360.0;
							double transformScale = viewport.TransformScale;
							double offsetAngle = scaledOffset / (archiBaseLineArc.Radius * 2.0 * 3.141592653589793 * transformScale);
							double balloonAngle = archiBaseLineArc.get_StartAngle(viewportID2) - offsetAngle;
							angleShift = balloonAngle - this.startAngle;
						}
						else if (this.name == "EndPoint")
						{
							double dragStartAngle = this.startAngle;
							angleShift = archiBaseLineArc.get_EndAngle(viewportID) - dragStartAngle;
						}
						else if (this.name == "EndBalloonCenterPoint")
						{
							uint viewportID3 = this.viewportID;
							double balloonOffsetE = archiBaseLineArc.get_BalloonOffsetE(viewportID3) + archiBaseLineArc.get_BalloonRadius(viewportID3);
							double scaledOffset = balloonOffsetE * 360.0;
							double transformScale = viewport.TransformScale;
							double offsetAngle = scaledOffset / (archiBaseLineArc.Radius * 2.0 * 3.141592653589793 * transformScale);
							// The end balloon lies beyond the end angle, so its angular offset is
							// added rather than subtracted.
							double balloonAngle = archiBaseLineArc.get_EndAngle(viewportID3) + offsetAngle;
							angleShift = balloonAngle - this.startAngle;
						}
						double newAngle = selectedItem.Angle - angleShift;
						modifyAngleArg.Angle = newAngle;
						// Angles above 360 are lowered in whole turns until they are at most 360.
						// For example, 725 becomes 365 and then 5. Angles below -360 are raised
						// the same way, so the value passed on stays within -360 to 360.
						if (newAngle > 360.0)
						{
							double wrappedAngle = newAngle;
							do
							{
								wrappedAngle -= 360.0;
							}
							while (wrappedAngle > 360.0);
							modifyAngleArg.Angle = wrappedAngle;
						}
						double angle = modifyAngleArg.Angle;
						if (angle < -360.0)
						{
							double wrappedAngle = angle;
							do
							{
								wrappedAngle += 360.0;
							}
							while (wrappedAngle < -360.0);
							modifyAngleArg.Angle = wrappedAngle;
						}
					}
					else
					{
						// Without trimming, every arc receives the picked angle unchanged.
						modifyAngleArg.Angle = selectedItem.Angle;
					}
					
					if (this.modifyOffsetMode)
					{
						archiBaseLineArc.ModifyOffset(modifyAngleArg, this.panel.IsTrimming, this.viewport);
					}
					else
					{
						archiBaseLineArc.ModifyAngle(modifyAngleArg, this.panel.IsTrimming, this.viewport);
					}
				}
			}
			
		}

		#endregion
	}
}
