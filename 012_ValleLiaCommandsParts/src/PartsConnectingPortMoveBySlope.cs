/*
 * Raises or lowers a connecting port by a slope over the port's plan distance from a picked point.
 * The user first selects a connecting port; OnSelectingEntity accepts nothing else. Selection then
 * switches to a point pick. On the pick, MoveConnectingPort shifts the port's base point in Z, the
 * change is flushed, and both selections are cleared so another port can be chosen. Back undoes
 * the last flushed move, or ends the command when nothing has been flushed.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;
using ValleLia.Math;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Parts
{
	public class PartsConnectingPortMoveBySlope : Command
	{
		#region 初期化、終了

		public PartsConnectingPortMoveBySlope()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;

			// コマンドのパネルの追加
			PartsConnectingPortMoveBySlopePanel panel = new PartsConnectingPortMoveBySlopePanel();
			this.panel = panel;
			this.AddPanel(panel, 20);

			//---------- 配置点指示 ------------------
			SelectPoint select = new SelectPoint();
			this.selectPoint = select;
			select.SelectMode = SelectPoint.SelectModeFlags.EntityThinking;

			return true;
		}
		#endregion

		#region オーバーライド メソッド

		public override void OnStart()
		{
			this.OperationMessage = "接続口の位置、向きを指定します";
			this.SelectItem = this.selectEntity;
		}

		public override void OnEnd()
		{
			selectPoint.Clear();
		}

		public override void OnModeChanged()
		{
		}

		public override void OnEnter()
		{
			this.CommandEnd();
		}
		public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
		{
		}

		public override void OnBack()
		{
			// Each completed move adds to FlushCount, so Back steps through the moves in reverse
			// before it ends the command.
			if (FlushCount > 0)
			{
				Undo();
			}
			else
			{
				this.CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			return entity is ConnectingPort ? true : false;
		}

		public override void OnSelectChangedEntity()
		{
			if (this.selectEntity.Count > 0)
			{
				this.OperationMessage = "部材の配置基準点を指定します";
				this.SelectItem = this.selectPoint;
			}
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
		}
		public override void OnLeavePoint()
		{
		}

		public override void OnSelectChangedPoint()
		{
			// After the move is flushed, both selections are cleared and entity selection is
			// active again, so the command repeats.
			if (this.selectPoint.Count >= 1)
			{
				MoveConnectingPort();
				FlushUpdateEntities();
				this.selectEntity.Clear();
				this.selectPoint.Clear();
				this.OperationMessage = "接続口の位置、向きを指定します";
				this.SelectItem = this.selectEntity;
			}
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
		}
		#endregion

		#region メンバ関数
		private void MoveConnectingPort()
		{
			if (this.selectEntity.Count == 0 || this.selectPoint.Count == 0)
				return;

			ConnectingPort connectingPort = this.selectEntity[0].Entity as ConnectingPort;
			if (connectingPort == null)
				return;

			// 平面距離を求める。
			double distance;
			Point point = selectPoint[0].Point;
			Point vector = connectingPort.Vector;
			// A port whose direction has no X or Y part (it points along Z) uses the plain plan
			// distance; for example, base (0,0) and pick (3,4) give 5.
			if (vector.IsEmptyXY())
			{
				// X と Y がゼロ、つまり、Z方向　直管・ひざの時
				Point basePoint = connectingPort.BasePoint;
				// 配置点から配置基準点への距離を算出
				distance = point.DistanceXY(basePoint);
			}
			else
			{
				// Otherwise the direction is flattened to XY and made a unit vector; the distance
				// is the absolute size of the offset's component along it, so picks on either side
				// give a positive value.
				Point vec3d = connectingPort.Vector;
				vec3d.Z = 0;
				vec3d = vec3d.UnitVector();	// 単位ベクトルを求める。
				Point subPoint = connectingPort.BasePoint - point;
				// 斜めまたは、Z方向　Y字　の時
				distance = System.Math.Abs(subPoint.ComponentsOfVector(vec3d));
			}

			Point basePoint2 = connectingPort.BasePoint;

			// Slope is a tangent, negated when the panel's Reverse is set; for example, 0.02 ×
			// 1500 gives an offset of 30, or -30 when reversed.
			double tanTheta = panel.Slope;
			double offsetHeight = ValleLia.Math.Calc.Round(tanTheta * distance, 2);
			Point temp = new Point(0, 0, offsetHeight);

			// Only Z changes; the port's X, Y and direction stay as they were.
			connectingPort.BasePoint += temp;
			Application.Message.Information(string.Format("中心からの平面距離 {0}、勾配による差分 {1}、接続口の高さ( {2} → {3} )", distance, offsetHeight, basePoint2.Z, connectingPort.BasePoint.Z));
		}
		#endregion

		#region メンバ変数
		private SelectEntity selectEntity;
		private PartsConnectingPortMoveBySlopePanel panel;
		private SelectPoint selectPoint;
		#endregion
	}
}
