/*
 * Turns picked points into a vector. In OnePoint mode, set by the SetBasePoint overloads that take
 * a base point, the vector is each picked point minus a fixed base point. In TwoPoint mode, set by
 * SetBasePoint(drawingMode), the first pick becomes the base and the second gives the vector. The
 * overridden hooks OnSelectChangedPoint, OnMovePoint and OnLeavePoint all fill one reused
 * tempItem; hover changes are reported to Command only when the result differs from the copy kept
 * in lastTempItem. The snap, revise and pitch properties feed correction from selectPointSettings,
 * which Start loads, End saves, and Operation and OperationStatus toggle and report.
 */
using System;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Tools;
using Document = ValleLia.Drawing.Document;

//------------------------------------------------------------------------------
namespace ValleLia.Commands
{
	public class SelectVector : SelectPointBase
	{
		//--------------------------------------------------------------------------
		// [enum] 座標選択モード

		private enum SelectVectorMode
		{
			OnePoint,                   // １点を補正元としてベクトルを求める
			TwoPoint                    // ２点を差を求める
		};

		//--------------------------------------------------------------------------

		SelectPointSettings selectPointSettings;
		/// <summary>
		/// GetSelectDrawingMode returns this value, so the length pitch and the pitch list name
		/// follow the mode passed to SetBasePoint.
		/// </summary>
		DrawingMode drawingMode;
		/// <summary>
		/// The vector objects are reused and never null, so these flags mark whether each one
		/// currently holds a valid result.
		/// </summary>
		bool enableTempItem = false;
		SelectedVector tempItem;
		bool enableLastTempItem = false;
		SelectedVector lastTempItem;
		SelectVectorMode selectVectorMode;
		/// <summary>
		/// Applies only in TwoPoint mode: the first pick is kept after each vector, so later picks
		/// all measure from the same base.
		/// </summary>
		public bool RepeatBasePoint = false;
		/// <summary>
		/// In OnePoint mode this is the fixed origin; in TwoPoint mode OnSelectChangedPoint
		/// rewrites it to the first pick.
		/// </summary>
		Point basePoint;
		Point baseVector;

		public SelectVector()
		{
			tempItem = new SelectedVector();
			lastTempItem = new SelectedVector();
			selectPointSettings = new SelectPointSettings();
		}

		//---[派生]---------------------------------------------------------------
		// プロパティ

		protected override bool SnapMode
		{
			get
			{
				bool result = selectPointSettings.Search;
				GC.KeepAlive(this);
				return result;
			}
		}

		protected override bool HoldViewportMode
		{
			get
			{
				return HoldMode;
			}
		}

		protected override bool ReviseMode
		{
			get
			{
				bool result;
				// Holding Ctrl inverts the stored revise setting for as long as it is held.
				if (Application.ModifierKeys.Ctrl)
				{
					result = !(selectPointSettings.Revise);
				}
				else
				{
					result = selectPointSettings.Revise;
				}
				GC.KeepAlive(this);
				return result;
			}
		}

		protected override bool HoldMode
		{
			get
			{
				bool result = Application.ModifierKeys.Shift;
				GC.KeepAlive(this);
				return result;
			}
		}

		protected override bool XYReviseMode
		{
			get
			{
				bool result = selectPointSettings.AnglePitchIsXY;
				GC.KeepAlive(this);
				return result;
			}
		}

		protected override bool EnabledReviseBasePoint
		{
			get
			{
				// False only in TwoPoint mode before the first pick, when there is no base point
				// to correct from yet.
				return !(SelectedPoints.Count <= 0 && selectVectorMode == SelectVectorMode.TwoPoint);
			}
		}

		protected override Point ReviseBasePoint
		{
			get
			{
				return basePoint;
			}
		}

		protected override Point ReviseBaseVector
		{
			get
			{
				return baseVector;
			}
		}

		protected override double ReviseAnglePitch
		{
			get
			{
				double result = selectPointSettings.AnglePitchValue;
				GC.KeepAlive(this);
				return result;
			}
		}

		protected override double ReviseLengthPitch
		{
			get
			{
				double result = selectPointSettings.GetLengthPitch(GetSelectDrawingMode());
				GC.KeepAlive(this);
				return result;
			}
		}

		//---[独自]---------------------------------------------------------------

		public bool TwoPointMode
		{
			get
			{
				return (selectVectorMode == SelectVectorMode.TwoPoint);
			}
		}

		public ISelectPointPanel Panel
		{
			get
			{
				return selectPointSettings;
			}
		}

		public SelectedPoint FirstSelectedPoint
		{
			get
			{
				// Returns null until a point has been picked.
				if (SelectedPoints.Count > 0)
				{
					SelectedPoint result = SelectedPoints[0];
					GC.KeepAlive(this);
					return result;
				}
				GC.KeepAlive(this);
				return null;
			}
		}

		//--------------------------------------------------------------------------
		// 操作履歴 

		private void SetLastTempItem()
		{
			// Snapshot taken before the item is recomputed, so IsChangedTempItem can compare the
			// old and new results.
			enableLastTempItem = enableTempItem;
			lastTempItem.Copy(tempItem);

			GC.KeepAlive(this);
		}

		private bool IsChangedTempItem()
		{
			bool enableTempItem = this.enableTempItem;
			// A change of the valid flag always counts as a change. Two invalid items count as
			// equal whatever they contain, and only two valid items are compared by content.
			if (enableLastTempItem != enableTempItem)
			{
				return true;
			}
			if (!enableTempItem)
			{
				return false;
			}
			bool result = !(lastTempItem.IsEqual(tempItem));
			GC.KeepAlive(this);
			return result;
		}

		private bool IsEnabledTempItem()
		{
			return enableTempItem;
		}

		private void ResetTempItem()
		{
			enableTempItem = false;
			tempItem.Reset();

			GC.KeepAlive(this);
		}

		private void SetTempItem(Point vector)
		{
			// Both overloads clear the item first, so a branch that returns early leaves it
			// invalid.
			enableTempItem = false;
			tempItem.Reset();

			switch (selectVectorMode)
			{
				case SelectVectorMode.OnePoint:
					SetTempItemOnePoint(vector);
					break;

				case SelectVectorMode.TwoPoint:
					SetTempItemTwoPoint(vector);
					break;
			}
		}

		private void SetTempItem(SelectedPoint selectedPoint)
		{
			enableTempItem = false;
			tempItem.Reset();

			switch (selectVectorMode)
			{
				case SelectVectorMode.OnePoint:
					SetTempItemOnePoint(selectedPoint);
					break;

				case SelectVectorMode.TwoPoint:
					SetTempItemTwoPoint(selectedPoint);
					break;
			}
		}

		private void SetTempItemOnePoint(Point vector)
		{
			tempItem.Vector = vector;

			tempItem.Viewport = null;
			// With base (100,50) and vector (20,-10), the point becomes (120,40).
			Point tempItemPoint = vector + basePoint;
			tempItem.Point = tempItemPoint;
			tempItem.BasePoint = basePoint;

			tempItem.SelectedPoint = null;
			tempItem.InputKey = true;
			enableTempItem = true;
		}

		private void SetTempItemOnePoint(SelectedPoint selectedPoint)
		{
			// The reverse of the key-input case: point (130,70) with base (100,50) gives vector
			// (30,20).
			Point vector = selectedPoint.Point - basePoint;
			tempItem.Vector = vector;

			tempItem.Viewport = selectedPoint.Viewport;
			tempItem.Point = selectedPoint.Point;
			tempItem.BasePoint = basePoint;

			tempItem.SelectedPoint = selectedPoint;
			tempItem.InputKey = selectedPoint.InputKey;
			enableTempItem = true;
		}

		private void SetTempItemTwoPoint(Point vector)
		{
			Point tempItemPoint;
			// With no first pick yet, the typed vector is taken as an absolute point with an empty
			// base.
			if (SelectedPoints.Count < 1)
			{
				tempItem.Vector = vector;

				tempItem.Viewport = null;
				tempItem.Point = vector;
				Point emptyPoint = Point.Empty;
				tempItem.BasePoint = emptyPoint;
			}
			else
			{
				tempItem.Vector = vector;

				tempItem.Viewport = SelectedPoints[0].Viewport;
				tempItemPoint = vector + SelectedPoints[0].Point;
				tempItem.Point = tempItemPoint;
				Point tempItemBasePoint = SelectedPoints[0].Point;
				tempItem.BasePoint = tempItemBasePoint;
			}
			tempItem.SelectedPoint = null;
			tempItem.InputKey = true;
			enableTempItem = true;
		}

		private void SetTempItemTwoPoint(SelectedPoint selectedPoint)
		{
			// The second point has nothing to measure from yet, so the item stays invalid.
			if (SelectedPoints.Count < 1)
			{
				GC.KeepAlive(this);
				return;
			}
			Point vector = selectedPoint.Point - SelectedPoints[0].Point;
			tempItem.Vector = vector;

			tempItem.Viewport = selectedPoint.Viewport;
			tempItem.Point = selectedPoint.Point;
			Point tempItemBasePoint = SelectedPoints[0].Point;
			tempItem.BasePoint = tempItemBasePoint;

			tempItem.SelectedPoint = selectedPoint;
			tempItem.InputKey = selectedPoint.InputKey;
			enableTempItem = true;
		}

		//--------------------------------------------------------------------------
		// 補正基準の設定

		public void SetBasePoint(DrawingMode drawingMode)
		{
			selectVectorMode = SelectVectorMode.TwoPoint;
			this.drawingMode = drawingMode;
			basePoint = Point.Empty;
			baseVector = Point.Empty;
			ClearSelectedPoint();
			ResetRevise();
			ResetTempItem();
		}

		public void SetBasePoint(DrawingMode drawingMode, Point basePoint)
		{
			// The short overloads default resetSearchMethod to true.
			SetBasePoint(drawingMode, basePoint, Point.Empty, true);

			GC.KeepAlive(this);
		}

		public void SetBasePoint(DrawingMode drawingMode, Point basePoint, Point baseVector)
		{
			SetBasePoint(drawingMode, basePoint, baseVector, true);
		}

		public void SetBasePoint(DrawingMode drawingMode, Point basePoint, Point baseVector, bool resetSearchMethod)
		{
			selectVectorMode = SelectVectorMode.OnePoint;
			this.drawingMode = drawingMode;
			this.basePoint = basePoint;
			this.baseVector = baseVector;
			ClearSelectedPoint(resetSearchMethod);
			ResetRevise();
			ResetTempItem();
		}

		/// <summary>
		/// Returns the shared instance, which the next SetTempItem overwrites; a caller that keeps
		/// it must copy it.
		/// </summary>
		public SelectedVector GetTempItem(Point vector)
		{
			SetTempItem(vector);
			return tempItem;
		}

		//--------------------------------------------------------------------------
		// 補正の変更

		protected override void OnSelectChangedPoint()
		{
			// This is the pick that completes a vector: the 1st in OnePoint mode and the 2nd in
			// TwoPoint mode. With fewer picks nothing is emitted.
			int selectedPointIndex = 0;
			switch (selectVectorMode)
			{
				case SelectVectorMode.OnePoint:
					selectedPointIndex = 1;
					break;

				case SelectVectorMode.TwoPoint:
					if (SelectedPoints.Count > 0)
					{
						basePoint = SelectedPoints[0].Point;
					}
					else
					{
						basePoint = Point.Empty;
					}
					selectedPointIndex = 2;
					break;
			}
			if (SelectedPoints.Count >= selectedPointIndex)
			{
				SetTempItem(SelectedPoints[selectedPointIndex - 1]);
				if (enableTempItem)
				{
					// The result is copied into fresh objects because tempItem and its point are
					// rewritten on the next hover.
					SelectedVector selectedVector = new SelectedVector();
					selectedVector.SelectedPoint = new SelectedPoint();
					selectedVector.Copy(tempItem);
					selectedVector.SelectedPoint.Copy(tempItem.SelectedPoint);
					Command.OnSelectVector(selectedVector);
				}
				// 連続の同軸コピーの場合
				if (selectVectorMode == SelectVectorMode.TwoPoint && RepeatBasePoint)
				{
					// Removing index 1 until one point is left keeps the base. Otherwise all picks
					// are cleared and the next vector starts over.
					if (SelectedPoints.Count >= 2)
					{
						while (SelectedPoints.Count >= 2)
						{
							RemoveSelectedPoint(1);
						}
					}
				}
				else
				{
					ClearSelectedPoint();
				}
			}
		}

		protected override void OnMovePoint(SelectedPoint tempItem)
		{
			SetLastTempItem();
			SetTempItem(tempItem);
			// Notifying only on a change avoids repeating the same move event while the hover
			// result stays the same.
			if (IsChangedTempItem())
			{
				if (enableTempItem)
				{
					// Unlike a confirmed pick, a hover passes the shared item itself, not a copy.
					SelectedVector tempVectorItem = this.tempItem;
					Command.OnMoveVector(tempVectorItem);
				}
				else
				{
					Command.OnLeaveVector();
				}
			}

			GC.KeepAlive(this);
		}

		protected override void OnLeavePoint()
		{
			// OnLeaveVector is sent only when a result was being shown.
			if (enableTempItem)
			{
				ResetTempItem();
				Command.OnLeaveVector();
			}

			GC.KeepAlive(this);
		}

		//--------------------------------------------------------------------------
		// ユーザー操作

		internal override bool IsEnableDrawingModeChange()
		{
			return false;
		}

		internal override DrawingMode GetSelectDrawingMode()
		{
			return drawingMode;
		}

		internal override void Start()
		{
			base.Start();
			// Settings are loaded when the command starts and saved in End.
			selectPointSettings.Load();
			((Document)Command.Document).ShowSelectPointPanel();

			GC.KeepAlive(this);
		}

		internal override void End()
		{
			base.End();
			enableTempItem = false;
			selectPointSettings.Save();

			GC.KeepAlive(this);
		}

		internal override void Activated()
		{
			base.Activated();
			((Document)Command.Document).ShowSelectPointPanel();

			GC.KeepAlive(this);
		}

		internal override void ModeChanged()
		{
			base.ModeChanged();
		}

		internal override void MouseMove(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			base.MouseMove(drawingPanel, point);
		}

		internal override void SetCursor(DrawingPanel drawingPanel, System.Drawing.Point point)
		{
			base.SetCursor(drawingPanel, point);
		}

		internal override void Operation(string operation, string value)
		{
			if (operation == "Revise")
			{
				// Toggles flip the stored setting; the Ctrl inversion in ReviseMode does not
				// affect what is stored.
				bool revise = (!selectPointSettings.Revise);
				selectPointSettings.SetRevise(revise);
			}
			else if (operation == "Search")
			{
				bool search = (!selectPointSettings.Search);
				selectPointSettings.SetSearch(search);
			}
			else if (operation == "LengthPitch")
			{
				double pitch = StringConvert.ToDouble(value);
				selectPointSettings.SetLengthPitch(GetSelectDrawingMode(), pitch);
			}
			else if (operation == "AnglePitch")
			{
				string text = "X,Y";
				// A value equal to X,Y sets the XY flag, and the pitch is parsed from the same
				// value.
				bool isXY = (value == text);
				double pitch = StringConvert.ToDouble(value);
				selectPointSettings.SetAnglePitch(isXY, pitch);
			}
			else if (operation == "LengthPitchList" || operation == "AnglePitchList")
			{
			}
			else
			{
				base.Operation(operation, value);
			}
		}

		internal override void OperationStatus(string operation, CommandStatus status)
		{
			if (operation == "Revise")
			{
				status.Enabled = true;
				// Reports ReviseMode, not the stored setting, so the Ctrl-inverted state is shown
				// while Ctrl is held.
				status.Checked = this.ReviseMode;
			}
			else if (operation == "Search")
			{
				status.Enabled = true;
				status.Checked = this.SnapMode;
			}
			else if (operation == "LengthPitch")
			{
				status.Enabled = true;
				double lengthPitch = this.selectPointSettings.GetLengthPitch(GetSelectDrawingMode());
				status.Value = lengthPitch.ToString();
			}
			else if (operation == "AnglePitch")
			{
				status.Enabled = true;
				status.Value = this.selectPointSettings.AnglePitch;
			}
			else if (operation == "LengthPitchList")
			{
				status.Enabled = true;
				// The list name depends on whether the selection is in paper or model mode.
				if (GetSelectDrawingMode() == DrawingMode.Paper)
				{
					status.Value = "RevisePitchPaper";
				}
				else
				{
					status.Value = "RevisePitchModel";
				}
			}
			else if (operation == "AnglePitchList")
			{
				status.Enabled = true;
				status.Value = "ReviseAngleXY";
			}
			else
			{
				base.OperationStatus(operation, status);
			}
		}
	}
}
