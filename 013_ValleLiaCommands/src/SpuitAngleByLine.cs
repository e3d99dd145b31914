/*
 * Measures the angle of a picked line against the view's base-plane direction and passes it,
 * rounded to four decimals, to Command.SpuitedAngleByLine. When the selection changes, the first
 * selected line goes through CalcAngle and the selection is cleared. While hovering,
 * GetToolTipText shows the same angle for the line under the cursor. CalcAngle maps the line onto
 * the paper in one of three ways, depending on the viewport.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Entities.Facility;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands {
	//	==============================================================
	//			
	//				クラス(線角度入力)  SpuitAngleByLine
	//	
	//	==============================================================
	[DefaultMember("Item")]
	public class SpuitAngleByLine : SelectLine {
		public DrawingMode DrawingMode;
		public String ToolTipText;
		public String OperationMessage;
		public ValleLia.Drawing.Viewport Viewport;
		public bool DisabledPointReviseOnPaperl;

		private double tempAngle;

		public SpuitAngleByLine():  base() {
			tempAngle = 0.0;
		}
		protected override void OnSelectedItemsChanged() {
			if (Items.Count == 0) {
				return;
			}
			double angle =0.0;
			if (!CalcAngle(Items[0],out angle)) {
				return;
			}
			// Calc.Round keeps four decimals, e.g. 30.123456 becomes 30.1235; the selection is
			// cleared only after a successful calculation.
			Command.SpuitedAngleByLine((double)Calc.Round(angle,4));
			Items.Clear();
		}
		protected override  void OnSearchItemChanged(SelectedLine last) {
			return ;
		}
		protected  override string GetToolTipText() {
			string text = this.ToolTipText;

			SelectedLine linem = GetSearchItem();
			if (linem != null) {
				double anglem;
				// A line without a viewport blanks the whole tooltip, including the configured
				// text.
				if(!CalcAngle(linem, out anglem)) {
					return "";
				}
				string stringm;
				// Shows up to four decimals with trailing zeros dropped, e.g. 45.5 shows as "45.5
				// °".
				stringm =  "\n{0:0.####} °\n";
				text += String.Format(stringm, (double)Calc.Round(anglem,4));
				text += "" + base.GetToolTipText();
			}
			return text;
		}

		internal override bool IsEnableDrawingModeChange() {
			return false;
		}
		internal override DrawingMode GetSelectDrawingMode() {
			return this.DrawingMode;
		}
		internal override string GetOperationMessage() {
			return this.OperationMessage;
		}
		internal override bool EnterStatus(CommandStatus status) {
			status.Enabled  = false;
			return true;
		}
		//	角度算出
		private bool CalcAngle(SelectedLine item, 
					out double angle) {
			//	2Dビュー取得
			Viewport view;
			view =  item.Viewport;
			if (view == null) {
				angle = 0.0;
				return false;
			}

			Line  linem;
			linem = item.Line;

			//	平面判定
			Point ptBasePlaneVector = Point.Empty;
			// Forced placement measures against the paper X axis rather than the base-plane
			// vector.
			if(view.PointReviseOnPaper && DisabledPointReviseOnPaperl == false) {
				//	強制配置
				linem.S *= view.TransformMatrix;
				linem.E *= view.TransformMatrix;
				ptBasePlaneVector = Point.XVector;
			} else {
				if (view.BasePlaneNormalOnPaper.IsNearXY()) {
					//	X-Y平面
					linem.S *= view.TransformMatrix;
					linem.E *= view.TransformMatrix;
					ptBasePlaneVector = view.BasePlaneVector * view.TransformMatrix;
				} else {
					//	X-Y平面でない
					Point ptNormal;
					linem.S *= view.TransformMatrix;
					linem.E *= view.TransformMatrix;

					Point ptZVector;
					ptZVector = Point.ZVector;
					ptNormal = view.BasePlaneNormalOnPaper;
					// Each end is projected along Z onto the plane through the origin with the
					// base-plane normal. It is then moved back and into base-plane coordinates, so
					// the angle is taken within that plane.
					linem.S = Plane.Project(Point.Empty,ptNormal,linem.S,ptZVector);

					ptZVector = Point.ZVector;
					ptNormal = view.BasePlaneNormalOnPaper;
					linem.E = Plane.Project(Point.Empty,ptNormal,linem.E,ptZVector);
					linem.S *= view.TransformReverseMatrix;
					linem.E *= view.TransformReverseMatrix;

					Point ptBasePlaneVectorm;
					ptBasePlaneVectorm = view.BasePlaneVector;
					Matrix matrixm;
					matrixm = Matrix.ToPlane(
						view.BasePlaneNormal,ptBasePlaneVectorm);
					linem.S *= matrixm;
					linem.E *= matrixm;

					ptBasePlaneVector = view.BasePlaneVector * matrixm;
				}
			}

			Point ptVector;
			ptVector = linem.Vector;
			angle = ptBasePlaneVector.AngleXY(ptVector);
			// Lines on the right side of the reference are mirrored, e.g. 30 becomes 150.
			if(ptBasePlaneVector.IsRightVectorXY(linem.Vector)) {
				angle = 180.0 - angle;
			}
			// A result near 180 is snapped to 0, so opposite directions report the same angle.
			if(Calc.IsNearValue(angle, 180.0)) {
				angle = 0.0;
			}
			return true;
		}
	} //	Class
}	//	Namespace
