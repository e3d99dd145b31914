/*
 * Moves route-information text labels along a chosen axis and snaps their link point onto the
 * route they are attached to. OnInitialize gathers the selected RouteInfomationText entities and,
 * when the arguments carry "TrackerInfo", the base point and vector. OnStart sets up the axis
 * cursor from them. Each drag or pick step calls GetBasePoint to turn the axis value into a point
 * on the linked wire, arc or straight route, then applies it with UpdateLinkPoint. Drag steps call
 * CancelUpdateEntities before updating, and only the final pick calls FlushUpdateEntities before
 * ending the command.
 */
namespace ValleLia.Commands.Facility {
	using System;
	using Forms;
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Math;
	using Entities;
	using ValleLia.Entities.Facility;

	//矢印内容移動.
	public class RouteInfomationMove : Command {

		//選択された文字.
		private SelectEntity selectEntity = null;
		//処理対象文字列.
		private DbEntities entities = null;
		//文字配置用カーソル.
		private SelectVectorOnAxis selectVectorOnAxis = null;
		//基準位置.
		private Point basePoint = new Point();
		//基準ベクトル.
		private Point baseVector = new Point();

		//コンストラクタ.
		public RouteInfomationMove() : base() {
		}

		//基準点取得：指定ベクトルまでの移動先を求める.
		private Point GetBasePoint(SelectedVectorOnAxis p) {
			// The selection is filtered again here rather than reusing the entities field. If
			// nothing qualifies, or no linked route is found, control falls through to return
			// basePoint unchanged.
			DbEntities ents = GetEntities(selectEntity);
			if (ents != null) {
				if (0 < ents.Count) {
					//リンクしてる参照線を求める.
					bool bFrame = false;
					DbEntities linkedEntities = new DbEntities();
					foreach (DbEntity e in ents.Values) {
						RouteInfomationText text = e as RouteInfomationText;
						if (text != null) {
							// Once any text has UseConnectCenter set, bFrame stays true for the
							// rest of the loop.
							bFrame = (text.UseConnectCenter ? true : bFrame);
							DbEntity linkedEntity = text.GetBaseLinkEntity();
							if (linkedEntity != null) {
								linkedEntities.Add(linkedEntity);
							}
						}
					}
					// Only the first linked entity in enumeration order is used. If none was found
					// it stays null, route is null below, and the method returns basePoint.
					DbEntity linkedEntity2 = null;
					foreach (DbEntity e in linkedEntities.Values) {
						linkedEntity2 = e;
						break;
					}
					//読み取ったエンティティを加工する.
					Point r = new Point();
					// The cursor point is the base point moved along the base vector by the axis
					// value, e.g. base (0,0,0), vector (1,0,0) and value 5 give (5,0,0).
					Point tp = basePoint + baseVector * p.Value;
					Viewport drv = p.Viewport;
					IRoute route = linkedEntity2 as IRoute;
					IRouteInfomation info = linkedEntity2 as IRouteInfomation;
					Point st = new Point();
					Point ed = new Point();
					// The target and the route ends are projected onto the plane through the
					// correction base point, normal to the view. Without an info interface or a
					// viewport, st and ed stay default Points and tp stays unprojected.
					if (info != null && drv != null) {
						//補正基準点.
						Point tbp = info.GetRouteInfomationBasePoint(bFrame);
						//垂直補正後移動先.
						tp = Plane.Project(tbp, drv.Normal, tp);
						if (route != null) {
							//線の座標読み込み.
							st = Plane.Project(tbp, drv.Normal, route.StartPoint);
							ed = Plane.Project(tbp, drv.Normal, route.EndPoint);
						}
					}
					//基線上の指定点を求める.
					if (route != null) {
						// The exact type check sends subclasses of ElectricWire to the arc or line
						// branch instead.
						if (linkedEntity2.GetType() == typeof(ElectricWire)) {
							ElectricWire ew = (ElectricWire)linkedEntity2;
							double distance = 0;
							double position = 0;
							// A negative index means no segment was matched, and r is returned as
							// a default Point.
							int idx = ew.GetNearLineIndex(drv, tp, ref distance, ref position);
							if (0 <= idx) {
								var post = "]";
								var pre = "[";
								// A parameter name is built from the segment index with the
								// position in brackets. The wire's string value for it is parsed
								// as the point. If GetParameter fails, r remains a default Point.
								var op = PrmName.get_OnLinkedLines(idx) + pre + position + post;
								string ps = null;
								if(ew.GetParameter(op, ref ps)) {
									r = Point.Parse(ps);
								}
							}
						} else {
							//Arc判定：配線オフセットが有ればArcに射影.
							Arc arc = new Arc();
							if (GetFrameRouteArc(linkedEntity2, ref arc)) {
								Circle cir = new Circle();
								cir.Center = arc.Center;
								cir.Radius = arc.Radius;
								cir.Vector = arc.Vector;
								cir.Normal = arc.Normal;
								r = cir.Project(tp);
							} else {
								// The ratio is found on the view-projected line but applied
								// between the real endpoints, so the result lies on the actual 3D
								// route. For example, a ratio of 0.25 gives the point a quarter of
								// the way from StartPoint.
								r = Line.Project(st, ed, tp);
								//線上の座標を求める.
								double rto = Line.GetProjectInterpolater(st, ed, r);
								r = Line.Lerp(route.StartPoint, route.EndPoint, rto);
							}
						}
						return r;
					}
				}
			}
			return basePoint;
		}

		//円弧経路取得.
		private bool GetFrameRouteArc(DbEntity ent, ref Arc arc) {
			// All three interfaces and a nonzero arc offset are needed. Otherwise this returns
			// false and arc is left untouched.
			IRoute route = ent as IRoute;
			IFrameRoute frame = ent as IFrameRoute;
			IFrameArcRoute frameArc = ent as IFrameArcRoute;
			if (route != null && frame != null && frameArc != null) {
				if (frameArc.GetFrameRouteOffsetOfArc() != 0) {
					Point frv = frame.GetFrameRouteVector();
					Point normal = frame.GetFrameRouteNormal();
					Point onv = Point.Cross(normal, frv);
					Point tmp = (route.StartPoint + route.EndPoint) * 0.5;
					double hl = (route.StartPoint).Distance(route.EndPoint) * 0.5;
					// Worked case: half chord hl=1 and offset 1 give atan2=π/4, ha=π/2 and
					// radius=1. The center is then the chord midpoint, and the sweep is 180
					// degrees, a semicircle.
					double ha = System.Math.PI - System.Math.Atan2(hl, frameArc.GetFrameRouteOffsetOfArc()) * 2;
					double radius = hl / System.Math.Sin(ha);
					Point arcvec = onv * (radius - frameArc.GetFrameRouteOffsetOfArc());
					Point cp = tmp - arcvec;
					Point vector = (route.StartPoint - cp).UnitVector();
					Point nn = -normal;
					// For a negative offset, atan2 exceeds π/2, so ha and the computed radius come
					// out negative. Negating the radius makes it positive again, and the normal is
					// flipped so the arc bulges the other way.
					if (frameArc.GetFrameRouteOffsetOfArc() < 0) {
						nn = -nn;
						radius = -radius;
					}
					double hr = System.Math.Abs(Angle.ToDegree(ha * 2));
					arc.Center = cp;
					arc.Vector = vector;
					arc.Normal = nn;
					arc.StartAngle = 0;
					arc.SweepAngle = hr;
					arc.Radius = radius;
					return true;
				}
			}
			return false;
		}

		//初期化.
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			this.selectEntity = selectEntity;
			entities = GetEntities(selectEntity);
			// With no route-information text selected, the command does not start.
			if (0 >= entities.Count) {
				return false;
			}
			// At least six arguments are needed before args[4] and args[5] are read. Otherwise
			// basePoint and baseVector stay at their zero defaults.
			if (5 < args.Length) {
				if (args[1] == "TrackerInfo") {
					basePoint = Point.Parse(args[4]);
					baseVector = Point.Parse(args[5]);
				}
			}
			//ベクトル選択実装.
			selectVectorOnAxis = new SelectVectorOnAxis();
			var grpName = "Cmd.Facility.RouteInfomationModifyPoint";
			var num = "15";
			selectVectorOnAxis.Panel.SetParameterKey(grpName, false
				, true, 10, 10, num);
			return true;
		}

		//コマンド開始処理(一度呼ばれる).
		public override void OnStart() {
			OperationMessage = "移動先を指定します";
			selectVectorOnAxis.SetAxis(DrawingMode, basePoint, baseVector);
			this.SelectItem = selectVectorOnAxis;
		}

		//コマンド終了処理(一度呼ばれる).
		public override void OnEnd() {
			CancelUpdateEntities();
		}

		//SPACE入力.
		public override void OnEnter() {
		}

		//SPACE入力ステータス.
		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status) {
			// Enter is disabled, so the move is confirmed only by picking a point.
			status.Enabled = false;
		}

		//BS入力.
		public override void OnBack() {
			// Back ends the command and asks for the selection to be made again.
			this.ReSelectOnEnd = true;
			CommandEnd();
		}

		//BS入力ステータス.
		public override void OnBackStatus(ValleLia.Tools.CommandStatus status) {
			status.Enabled = true;
		}

		//モード変更時.
		public override void OnModeChanged() {
		}

		//垂直ベクトル移動中.
		public override void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem) {
			CancelUpdateEntities();
			//選択物確定前の移動ドラッグ中.
			foreach (DbEntity e in entities.Values) {
				RouteInfomationText text = e as RouteInfomationText;
				if (text != null) {
					//移動先を求める.
					Point tp = GetBasePoint(tempItem);
					text.UpdateLinkPoint(tp);
				}
			}
			SetRedrawRubber();
		}

		//垂直ベクトル終了した場合(OnMoveが呼ばれない場合も含む).
		public override void OnLeaveVectorOnAxis() {
			// Removes the preview updates made while dragging and redraws.
			CancelUpdateEntities();
			SetRedrawRubber();
		}

		//垂直ベクトル.
		public override void OnSelectVectorOnAxis(SelectedVectorOnAxis item) {
			CancelUpdateEntities();
			foreach (DbEntity e in entities.Values) {
				RouteInfomationText text = e as RouteInfomationText;
				if (text != null) {
					//移動先を求める.
					Point tp = GetBasePoint(item);
					text.UpdateLinkPoint(tp);
				}
			}
			// Commits the updates before ending, so the CancelUpdateEntities call in OnEnd has
			// nothing left to undo here.
			FlushUpdateEntities();
			CommandEnd();
		}

		//選択文字取得.
		public DbEntities GetEntities(SelectEntity selectEntity) {
			DbEntities result = new DbEntities();
			foreach (SelectedEntity i in selectEntity.Items) {
				// The exact type match leaves out subclasses of RouteInfomationText.
				if (i.Entity.GetType() == typeof(RouteInfomationText)) {
					result.Add(i.Entity);
				}
			}
			return result;
		}
	}
}
