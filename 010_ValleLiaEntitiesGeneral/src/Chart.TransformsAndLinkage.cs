/*
 * Implements the chart entity's geometry edits, export output, overlap test, clipboard text and
 * linkage handling, all acting on BasePoint, Vector, YVector and the chart's form (chartForm /
 * ChartForm). Every geometry edit calls Backup before changing anything. The resize edits branch
 * on HaveWorkBook: with a workbook they rescale grouped entities and the form's display scale, and
 * without one they call ChangeWidth or ChangeHeight. Linkage flows from the four-argument
 * NotifyLinkage override, which visits cells and calls the per-cell NotifyLinkage. That method
 * splits a cell's StringFormat into parallel collections, re-reads one piece through
 * SetChangeLinkageValue and writes it back with UpdateCell; NotifyDeletedLinkage does the same for
 * deletions, dropping the sender's ID from each piece.
 */
#region using directives

#region from CSharp

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;

#endregion

#region from ValleLia

using ValleLia;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Databases;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using StringCollection = System.Collections.Specialized.StringCollection;

#endregion

#endregion
namespace ValleLia.Entities.General
{
	/// <summary>
	/// 仕様表を表わすエンティティ。
	/// </summary>
	///
	/// <remarks>
	/// スプレッドシートに関わる処理はすべて ChartForm クラスで実施し、
	/// Chart には表モデルを変更する処理を実装しない。
	/// </remarks>
	public partial class Chart : CommonEntity,IMove,IRotate,IScale,IReverse,IModifyOnAxis,IDeleteRange,IModifyRectangleVertex,ICopyToClipboard,IChart
	{

		#region メソッドのオーバーライド




		/// <summary>
		/// ディスプレイリスト生成
		/// </summary>
		///
		/// <param name="drawingSurface">
		/// 各種座標を取得する描画表面
		/// </param>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface	drawingSurface)
		{
			// Starts from the base class's export list; when that is null the chart exports
			// nothing.
			ExportPrimitives display =	base.CreateBasicExportPrimitives(drawingSurface);
			if (display == null)
			{
				return null;
			}

			// The chart's own primitives for this surface are added before the loop below, so the
			// defaults are filled in for both base and chart primitives.
			display.AddRange( GetPrimitives(drawingSurface) );
			// Stays the default Color unless CheckMode is on, and is only read when CheckMode is
			// true.
			System.Drawing.Color checkColor = new System.Drawing.Color();
			if (CheckMode == true)
			{
				checkColor = GetDisplayCheckColor();
			}
			foreach (Primitive primitive in display)
			{
				// A zero pen colour, width, pattern or CG colour means the primitive has no value
				// of its own, so it inherits the chart's setting; non-zero values are kept.
				if (primitive.GetPenColor() == 0)
				{
					primitive.SetPenColor( PenColor );
				}
				if (primitive.GetPenWidth() == 0)
				{
					primitive.SetPenWidth( PenWidth );
				}
				if (primitive.GetPenPattern() == 0)
				{
					primitive.SetPenPattern( PenPattern );
				}
				if (primitive.GetCGColor() == 0u)
				{
					primitive.SetCGColor( CGColor );
				}
				// In check mode the pen colour of every primitive is overridden, including colours
				// just filled in above, so the whole chart shows in the check colour.
				if (CheckMode)
				{
					primitive.SetPenColor(checkColor);
				}
			}

			// The same background flag decides whether CreateCuttingSpacesForExport2D returns an
			// outline.
			if (background == true)
			{
				display.SetSymbolDraw();
			}

			// GC.KeepAlive keeps this object reachable until this point; the same call appears
			// before returns throughout these methods.
			System.GC.KeepAlive(this);
			return display;
		}


		/// <summary>
		/// CreateCuttingSpacesForExport2DのChart用
		/// </summary>
		///
		/// <param name="drawingSurface">
		/// 各種座標を取得する描画表面
		/// </param>
		///
		/// <param name="export2DSettings">
		/// カットバブルで生成する基準点等パラメータ
		/// </param>
		///
		public override CuttingSpacesForExport2D	CreateCuttingSpacesForExport2D(IDrawingSurface	drawingSurface,
																					   Export2DSettings export2DSettings)
		{
			// Only background charts produce a cutting space; any other chart returns null.
			if (background == false)
			{
				return null;
			}

			PointArray inPoints = new PointArray();

			// Width and Height are divided by TransformScale to get lengths in the surface's
			// untransformed coordinates, e.g. Width 100 with TransformScale 2 gives 50; without a
			// surface they are used as they are.
			double depth = Height;
			double width = Width;
			if (drawingSurface != null)
			{
				depth = depth / drawingSurface.TransformScale;
				width = width / drawingSurface.TransformScale;
			}

			// The outline starts at BasePoint shifted by the export's external base point.
			Math.Point externalBasePoint = this.BasePoint + export2DSettings.ExternalBasePoint;

			// Corners are added in the order start, start − YVector·depth, start − YVector·depth +
			// Vector·width, start + Vector·width, walking the rectangle that runs along Vector and
			// against YVector from the start point.
			inPoints.Add(externalBasePoint);

			Math.Point point;
			Math.Point downLeftPoint = externalBasePoint - YVector * depth;
			inPoints.Add(downLeftPoint);

			Math.Point vector = Vector * width;
			Math.Point upVector = YVector * depth;
			Math.Point upLeftPoint = externalBasePoint - upVector + vector;
			inPoints.Add(upLeftPoint);

			Math.Point right = Vector * width;
			Math.Point upRightPoint = externalBasePoint + right;
			inPoints.Add(upRightPoint);

			PointArray outPoints = new PointArray();
			// Each corner is mapped to surface coordinates by matrix, then scale, then offset, the
			// reverse of the division above; with a null surface the points are left as computed.
			for (int point_index = 0; point_index < inPoints.Count; ++point_index)
			{
				point = inPoints[point_index];
				if (drawingSurface != null)
				{
					Matrix matrix = drawingSurface.TransformMatrix;
					point *= matrix;
					point *= drawingSurface.TransformScale;
					Math.Point offset = drawingSurface.TransformOffset;
					point += offset;
				}
				outPoints.Add(point);
			}

			// The single outline becomes the only entry of the cutting-space list.
			CuttingSpacesForExport2D cuttingSpaces = new ValleLia.Entities.CuttingSpacesForExport2D();
			cuttingSpaces.Add(outPoints);

			System.GC.KeepAlive(this);

			return cuttingSpaces;

		}

		/// <summary>
		/// このエンティティとビューポートが同じで
		/// エンティティが内部座標でほぼ同じ場合 true を返す。
		/// </summary>
		///
		/// <param name="dbEntity"> 比較するエンティティ </param>
		///
		/// <returns>
		/// もしほぼ同じなら true が返る。
		///
		/// 内部座標で同じでかつビューポートが違う場合は false が返る。
		/// 内部座標で違うときは false が返る。
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1) ]
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			// Anything that is not a Chart, or that lives in another viewport, is never the same
			// shape.
			Chart chart = dbEntity as Chart;
			if (chart == null)
			{
				return false;
			}
			if (ViewportName != chart.ViewportName)
			{
				System.GC.KeepAlive(this);
				return false;
			}
			if	(CurrentViewport == null)
			{
				return false;
			}

			// Both charts are turned into primitives for this chart's current viewport, so both
			// are compared under the same transform.
			ValleLia.Primitives.Primitives primitives = GetPrimitives(CurrentViewport);
			ValleLia.Primitives.Primitives chartPrimitives = chart.GetPrimitives(CurrentViewport);

			if (primitives != null)
			{
				if (chartPrimitives == null)
				{
					return false;
				}

				// Primitive sets of different sizes cannot match, which spares the per-key check.
				if (primitives.Count != chartPrimitives.Count)
				{
					System.GC.KeepAlive(this);
					return false;
				}

				// External charts are compared at their external base point; the move is applied
				// to a clone rather than to the list GetPrimitives returned.
				if (this.IsExternal == true)
				{
					primitives = primitives.Clone();
					Math.Point externalBasePoint = this.ExternalBasePoint;
					primitives.Move(externalBasePoint);
				}
				if (chart.IsExternal == true)
				{
					chartPrimitives = chartPrimitives.Clone();
					Math.Point externalBasePoint = chart.ExternalBasePoint;
					chartPrimitives.Move(externalBasePoint);
				}

				// Every key of this chart must exist in the other chart and its primitive must be
				// near the matching one; the first failure returns false.
				foreach (string key in primitives.Keys)
				{
					if (chartPrimitives.Contains(key) == false)
					{
						System.GC.KeepAlive(this);
						return false;
					}

					if (primitives[key].IsNearPrimitiveForOverlapEntity( chartPrimitives[key] )==false)
					{
						System.GC.KeepAlive(this);
						return false;
					}
				}
				return true;
			}
			else
			{
				// Two charts with no primitives at all count as the same shape; null against
				// non-null does not.
				if (chartPrimitives == null)
				{
					return true;
				}
			}

			return false;
		}


		/// <summary>
		/// エンティティを移動します。
		/// </summary>
		///
		/// <param name="arg">
		/// 移動に関するパラメータ
		/// </param>
		public virtual void Move(MoveArg arg)
		{
			this.Backup();

			// 基準点を移動します
			Math.Point newPoint = this.BasePoint + arg.MoveVector;
			this.BasePoint = newPoint;

			System.GC.KeepAlive(this);
		}


		/// <summary>
		/// エンティティを回転します。
		/// </summary>
		///
		/// <param name="arg">
		/// 回転に関するパラメータ
		/// </param>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();

			// Rotation about arg.BasePoint: the base point is made relative to the pivot, the
			// direction vectors and the relative point are turned by the same matrix, then the
			// pivot is added back. With a matrix that turns the X axis onto the Y axis, base
			// (10,0) about pivot (0,0) ends at (0,10).
			chartForm.BasePoint = chartForm.BasePoint - arg.BasePoint;
			chartForm.Vector = chartForm.Vector * arg.RotateMatrix;
			chartForm.Normal = chartForm.Normal * arg.RotateMatrix;
			chartForm.BasePoint = chartForm.BasePoint * arg.RotateMatrix;
			chartForm.BasePoint = chartForm.BasePoint + arg.BasePoint;

			System.GC.KeepAlive(this);
		}


		/// <summary>
		/// エンティティを拡大縮小します。
		/// </summary>
		///
		/// <param name="arg">
		/// 拡大縮小に関するパラメータ
		/// </param>
		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();

			// BasePoint is held relative to arg.BasePoint while chartForm.Scale runs and made
			// absolute again afterwards, so the three steps must stay in this order.
			this.BasePoint= this.BasePoint-arg.BasePoint;
			chartForm.Scale(arg.Scale);
			this.BasePoint= this.BasePoint+arg.BasePoint;

			System.GC.KeepAlive(this);
		}


		/// <summary>
		/// エンティティを反転します。
		/// </summary>
		///
		/// <param name="arg">
		/// 反転に関するパラメータ
		/// </param>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();

			// The base point is taken relative to arg.BasePoint and the pivot is added back
			// afterwards, the same bracketing as in Scale.
			this.BasePoint= this.BasePoint-arg.BasePoint;
			Math.Point p = this.BasePoint;
			p.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.BasePoint= this.BasePoint+arg.BasePoint;

			System.GC.KeepAlive(this);
		}


		/// <summary>
		/// 修正する。
		/// </summary>
		///
		/// <param name="arg">
		/// 軸上修正アーギュメント
		/// </param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			this.Backup();

			// The symbol-list edit data and data-link cell data are read before the geometry
			// changes and passed to UpdateDesignSymbol and ModifyDataLinkPictures at the end,
			// after text and rows are re-laid out.
			SymbolListEditCellDataList symbolListEditCellDataList	= this.GetSymbolListEditCellDataList();

			DataLinkCellDataList dataLinkCellDataList	= this.GetDataLinkCellData();

			// magnification turns a drag length into form size: it is the viewport's
			// TransformScale only for a scaling model chart with a viewport whose scale is
			// non-zero, otherwise 1. With scale 2, a drag of 30 asks for 60.
			double magnification = 1.0f;
			if (this.ChartForm.Scaling == true
				&& this.IsModel == true
				&& this.CurrentViewport != null
				&& this.CurrentViewport.TransformScale != 0.0f)
			{
				magnification = this.CurrentViewport.TransformScale;
			}

			// With a workbook the chart is resized by scaling: grouped entities are moved and
			// scaled, and the form's display scale is multiplied by new over original size.
			if (HaveWorkBook() == true)
			{
				// The size is recorded before any step below can change it, because every scale
				// factor divides by it.
				double originalWidth = this.Width;
				double originalHeight = this.Height;

				// 高さを修正する。

				if (arg.Name == "TopPoint" || arg.Name == "BottomPoint")
				{
					if (arg.basePointIsCenter == true)
					{
						// 高さは基準点から上下に伸ばす

						double beforeHeight = arg.Value * magnification * 2;
						// In the centred case arg.Value is half the height, so the request is
						// doubled before Calc.GetAboveMinimumValue gets it with the form's current
						// height. Example: display scale 1, original height 50, Value 30,
						// magnification 1 gives a request of 60 and, if accepted, inScaleY =
						// 1·60/50 = 1.2.
						double newHeight = Calc.GetAboveMinimumValue(false, chartForm.Height, beforeHeight);

						double inScaleY = this.ChartForm.GetDisplayScaleY()*newHeight/originalHeight;
						this.MoveGroupEntityByScale(1,inScaleY);
						this.ChartForm.SetDisplayScaleY(inScaleY);

						// After scaling, grouped entities and the base point are shifted by the
						// same YVector·Value, so they keep their relative position.
						Math.Point vector = YVector * arg.Value;
						this.MoveGroupEntityByVector(vector);

						Math.Point offset	= YVector * arg.Value;
						Math.Point point = BasePoint + offset;
						BasePoint		= point;
					}
					else
					{
						// 高さは基準点から片側に伸ばす

						double beforeHeight = arg.Value * magnification;
						double newHeight = Calc.GetAboveMinimumValue(false, chartForm.Height, beforeHeight);

						// Dragging the top edge keeps the bottom fixed by moving the base point by
						// the growth, divided by magnification to get back to model units.
						// Original 50, new 60, magnification 1 gives vector = YVector·(−10), so
						// BasePoint − vector lies 10 further along YVector; grouped entities get
						// the same shift. Dragging the bottom leaves the base point alone.
						if (arg.Name == "TopPoint")
						{
							//上を移動する場合
							Math.Point vector = YVector * (originalHeight - newHeight) / magnification;
							Math.Point negativeVector = -vector;
							this.MoveGroupEntityByVector(negativeVector);
							Math.Point point		= BasePoint - vector;
							BasePoint		= point;
						}

						// In this branch the scale is applied after the shift; the centred branch
						// scales first and shifts afterwards.
						double inScaleY = this.ChartForm.GetDisplayScaleY()*newHeight/originalHeight;
						this.MoveGroupEntityByScale(1,inScaleY);
						this.ChartForm.SetDisplayScaleY(inScaleY);
					}
				}

				// 幅を修正する。

				else if (arg.Name == "RightPoint" || arg.Name == "LeftPoint")
				{
					// The centred width case doubles the request like height, then moves grouped
					// entities and the base point against Vector by Value before applying the X
					// scale.
					if (arg.basePointIsCenter == true)
					{
						// 幅は展開図の基準点から左右に伸ばす

						double beforeWidth = arg.Value * magnification * 2;
						double newWidth = Calc.GetAboveMinimumValue(false, chartForm.Width, beforeWidth);

						Math.Point negativeVector = -Vector * arg.Value;
						this.MoveGroupEntityByVector(negativeVector);

						Math.Point offset	= Vector * arg.Value;
						Math.Point point 	= BasePoint - offset;
						BasePoint		= point;

						double inScaleX = this.ChartForm.GetDisplayScaleX()*newWidth/originalWidth;
						this.MoveGroupEntityByScale(inScaleX,1);
						this.ChartForm.SetDisplayScaleX(inScaleX);
					}
					else
					{
						// 展開図の基準点から右に伸ばす

						double beforeWidth = arg.Value * magnification;
						double newWidth = Calc.GetAboveMinimumValue(false, chartForm.Width, beforeWidth);

						// Any name other than RightPoint here is LeftPoint; moving the left edge
						// keeps the right edge fixed by shifting the base point along Vector by
						// (original − new)/magnification. Original 100, new 80, magnification 1
						// moves it 20 along Vector.
						if (arg.Name != "RightPoint")
						{
							//左を移動する場合
							Math.Point vector = Vector * (originalWidth - newWidth) / magnification;
							this.MoveGroupEntityByVector(vector);
							Math.Point offset	= vector;
							Math.Point point = BasePoint + offset;
							BasePoint		= point;
						}

						double inScaleX = this.ChartForm.GetDisplayScaleX()*newWidth/originalWidth;
						this.MoveGroupEntityByScale(inScaleX,1);
						this.ChartForm.SetDisplayScaleX(inScaleX);
					}
				}
			}
			else
			{
				// Without a workbook the same base-point shifts are made, but the one-sided shift
				// is measured against the form's current Height or Width and the size is set
				// through ChangeHeight or ChangeWidth.
				if (arg.Name == "TopPoint" || arg.Name == "BottomPoint")
				{
					if (arg.basePointIsCenter == true)
					{
						//高さは展開図の基準点から上下に伸ばす
						double beforeHeight = arg.Value * magnification * 2;
						double newHeight = Calc.GetAboveMinimumValue(false, chartForm.Height, beforeHeight);

						Math.Point offset	= YVector * arg.Value;
						Math.Point point 	= BasePoint + offset;
						BasePoint		= point;
						chartForm.ChangeHeight(newHeight, false);
					}
					else
					{
						//高さは基準点から片側に伸ばす
						double beforeHeight = arg.Value * magnification;
						double newHeight = Calc.GetAboveMinimumValue(false, chartForm.Height, beforeHeight);

						if (arg.Name == "TopPoint")
						{
							Math.Point offset = YVector * (chartForm.Height - newHeight) / magnification;
							Math.Point point = BasePoint - offset;
							BasePoint = point;
						}

						chartForm.ChangeHeight(newHeight, false);
					}
				}
				else if (arg.Name == "RightPoint" || arg.Name == "LeftPoint")
				{
					if (arg.basePointIsCenter == true)
					{
						//幅は展開図の基準点から左右に伸ばす

						double beforeWidth = arg.Value * magnification * 2;
						double newWidth = Calc.GetAboveMinimumValue(false, chartForm.Width, beforeWidth);

						Math.Point offset	= Vector * arg.Value;
						Math.Point point 	= BasePoint - offset;
						BasePoint		= point;
						chartForm.ChangeWidth(newWidth, false);
					}
					else
					{
						//幅は展開図の基準点から右に伸ばす
						double beforeWidth = arg.Value * magnification;
						double newWidth = Calc.GetAboveMinimumValue(false, chartForm.Width, beforeWidth);

						if (arg.Name != "RightPoint")
						{
							Math.Point offset = Vector * (chartForm.Width - newWidth) / magnification;
							Math.Point point = BasePoint + offset;
							BasePoint = point;
						}

						chartForm.ChangeWidth(newWidth, false);
					}
				}
			}

			// These refresh steps run for every name, so even a name matched by no branch above
			// re-lays out text, rows, symbols and data-link pictures.
			this.UpdateDisplayText();
			this.UpdateRowsHeight(false);
			UpdateDesignSymbol(symbolListEditCellDataList);
			this.ModifyDataLinkPictures(dataLinkCellDataList);
		}


		/// <summary>
		/// 修正する。
		/// </summary>
		///
		/// <param name="arg">
		/// 矩形四隅の修正アーギュメント
		/// </param>
		public virtual void ModifyRectangleVertex(ModifyRectangleVertexArg arg)
		{
			this.Backup();

			SymbolListEditCellDataList symbolListEditCellDataList	= this.GetSymbolListEditCellDataList();

			DataLinkCellDataList dataLinkCellDataList	= this.GetDataLinkCellData();

			// Same magnification rule as in ModifyOnAxis.
			double magnification = 1;
			if (this.ChartForm.Scaling == true
				&& this.IsModel == true
				&& this.CurrentViewport != null
				&& this.CurrentViewport.TransformScale != 0.0f)
			{
				magnification = this.CurrentViewport.TransformScale;
			}

			// The drag is split into its part along Vector (X, growing rightward) and along
			// −YVector (Y, growing in the direction the chart extends from BasePoint), both
			// multiplied by magnification.
			double moveDistanceX = arg.Vector.ComponentsOfVector(this.Vector) *magnification;
			double moveDistanceY = arg.Vector.ComponentsOfVector(-this.YVector) *magnification;

			if (HaveWorkBook() == true)
			{
				// With a workbook a near-zero drag returns at once, which also skips the refresh
				// calls at the end; the branch without a workbook has no such check.
				if (Calc.IsNearZero(moveDistanceX) && Calc.IsNearZero(moveDistanceY))
				{
					System.GC.KeepAlive(this);
					return;
				}

				double originalWidth = this.Width;
				double originalHeight = this.Height;

				// RightBottomPoint keeps the base point and grows by the drag: width 100, X drag
				// 20, display scale 1 gives inScaleX = 1·120/100 = 1.2.
				if (arg.Name == "RightBottomPoint")
				{
					double inScaleX = this.ChartForm.GetDisplayScaleX()*((originalWidth+moveDistanceX)/originalWidth);
					double inScaleY = this.ChartForm.GetDisplayScaleY()*((originalHeight+moveDistanceY)/originalHeight);

					this.MoveGroupEntityByScale(inScaleX,inScaleY);

					this.ChartForm.SetDisplayScaleX(inScaleX);
					this.ChartForm.SetDisplayScaleY(inScaleY);
				}
				else if (arg.Name == "LeftTopPoint")
				{
					// LeftTopPoint moves the base point and grouped entities by the whole drag and
					// shrinks by it: an X drag of 20 on width 100 gives a factor of 80/100.
					this.MoveGroupEntityByVector(arg.Vector);
					Math.Point newPoint = BasePoint + arg.Vector;
					BasePoint = newPoint;

					double inScaleX = this.ChartForm.GetDisplayScaleX()*((originalWidth-moveDistanceX)/originalWidth);
					double inScaleY = this.ChartForm.GetDisplayScaleY()*((originalHeight-moveDistanceY)/originalHeight);
					this.MoveGroupEntityByScale(inScaleX,inScaleY);
					this.ChartForm.SetDisplayScaleX(inScaleX);
					this.ChartForm.SetDisplayScaleY(inScaleY);
				}
				else if (arg.Name == "RightTopPoint")
				{
					// RightTopPoint moves the base point only along YVector, since the left edge
					// stays put; width grows by the X drag and height shrinks by the Y drag.
					Math.Point vectorComponents = this.YVector * arg.Vector.ComponentsOfVector(this.YVector);
					this.MoveGroupEntityByVector(vectorComponents);
					Math.Point offset	= this.YVector * arg.Vector.ComponentsOfVector(this.YVector);
					Math.Point point 	= BasePoint + offset;
					BasePoint		= point;

					double inScaleX = this.ChartForm.GetDisplayScaleX()*((originalWidth+moveDistanceX)/originalWidth);
					double inScaleY = this.ChartForm.GetDisplayScaleY()*((originalHeight-moveDistanceY)/originalHeight);
					this.MoveGroupEntityByScale(inScaleX,inScaleY);
					this.ChartForm.SetDisplayScaleX(inScaleX);
					this.ChartForm.SetDisplayScaleY(inScaleY);
				}
				else if (arg.Name == "LeftBottomPoint")
				{
					// LeftBottomPoint moves the base point only along Vector; width shrinks by the
					// X drag and height grows by the Y drag.
					Math.Point vectorComponents = this.Vector * arg.Vector.ComponentsOfVector(this.Vector);
					this.MoveGroupEntityByVector(vectorComponents);
					Math.Point offset	= this.Vector * arg.Vector.ComponentsOfVector(this.Vector);
					Math.Point point 	= BasePoint + offset;
					BasePoint		= point;

					double inScaleX = this.ChartForm.GetDisplayScaleX()*((originalWidth-moveDistanceX)/originalWidth);
					double inScaleY = this.ChartForm.GetDisplayScaleY()*((originalHeight+moveDistanceY)/originalHeight);
					this.MoveGroupEntityByScale(inScaleX,inScaleY);
					this.ChartForm.SetDisplayScaleX(inScaleX);
					this.ChartForm.SetDisplayScaleY(inScaleY);
				}
			}
			else
			{
				// Without a workbook the same corner rules set the new size directly from Width
				// and Height plus or minus the drag distances.
				if (arg.Name == "RightBottomPoint")
				{
					double newWidth = this.Width + moveDistanceX;
					this.chartForm.ChangeWidth(newWidth, false);

					double newHeight = this.Height + moveDistanceY;
					this.chartForm.ChangeHeight(newHeight, false);
				}
				else if (arg.Name == "LeftTopPoint")
				{
					Math.Point point 	= BasePoint + arg.Vector;
					BasePoint		= point;
					double newWidth = this.Width - moveDistanceX;
					this.chartForm.ChangeWidth(newWidth, false);

					double newHeight = this.Height - moveDistanceY;
					this.chartForm.ChangeHeight(newHeight, false);
				}
				else if (arg.Name == "RightTopPoint")
				{
					Math.Point offset	= this.YVector * arg.Vector.ComponentsOfVector(this.YVector);
					Math.Point point 	= BasePoint + offset;
					BasePoint		= point;
					double newWidth = this.Width + moveDistanceX;
					this.chartForm.ChangeWidth(newWidth, false);

					double newHeight = this.Height - moveDistanceY;
					this.chartForm.ChangeHeight(newHeight, false);
				}
				else if (arg.Name == "LeftBottomPoint")
				{
					Math.Point offset	= this.Vector * arg.Vector.ComponentsOfVector(this.Vector);
					Math.Point point 	= BasePoint + offset;
					BasePoint		= point;
					double newWidth = this.Width - moveDistanceX;
					this.chartForm.ChangeWidth(newWidth, false);

					double newHeight = this.Height + moveDistanceY;
					this.chartForm.ChangeHeight(newHeight, false);
				}
			}

			this.UpdateDisplayText();
			this.UpdateRowsHeight(false);
			UpdateDesignSymbol(symbolListEditCellDataList);
			this.ModifyDataLinkPictures(dataLinkCellDataList);
		}


		/// <summary>
		/// 仕様表のCSV形式テキストを取得する。
		/// </summary>
		///
		/// <param name="arg">
		/// クリップボードにコピー用のアーギュメント
		/// </param>
		[return: MarshalAs(UnmanagedType.U1) ]
		public virtual bool GetCopyToClipboard(CopyToClipboardArg arg)
		{
			// The CSV text comes from the form, and the method always reports success.
			arg.CSV = this.ChartForm.GetCSV();
			System.GC.KeepAlive(this);

			return true;
		}



		/// <summary>
		/// データリンク表かどうか
		/// </summary>
		///
		/// <returns>
		/// データリンク表なら true
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1) ]
		public virtual bool IsDataLinkChart()
		{
			// A chart counts as a data-link chart exactly when it has a workbook.
			return HaveWorkBook();
		}
		#endregion



		#region メソッドのオーバーライド リンケージに関するメソッド


		/// <summary>
		/// リンケージを受け取った時の処理。
		/// </summary>
		///
		/// <param name="linkageName">
		/// リンケージ名
		/// </param>
		///
		/// <param name="senderEntity">
		/// 送信エンティティ
		/// </param>
		///
		/// <param name="parameter1">
		/// リンケージパラメータ1
		/// </param>
		///
		/// <param name="parameter2">
		/// リンケージパラメータ2
		/// </param>
		///
		/// <returns>
		/// 自分が対象であった場合true、対象外の場合false
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1) ]
		public bool NotifyLinkage( ChartCell cell,
								   string linkageName,
								   DbEntity senderEntity,
								   string parameter1,
								   string parameter2,
								   Dictionary<string, string> valueDict,
								   ref bool isDifferent,
								   ref bool failMapping)
		{
			// valueDict is cleared first, so after the call it holds only what this cell
			// contributed.
			if (valueDict != null)
			{
				valueDict.Clear();
			}

			if (cell == null)
			{
				System.GC.KeepAlive(this);
				return false;
			}


			string linkName = null;
			string entityID = null;
			string propertyID = null;
			string parameterType = null;
			string value = null;
			string beforeValue = null;
			// A cell without a StringFormat carries no link, and the method returns false for it.
			if (string.IsNullOrEmpty( cell.StringFormat ) == false)
			{
				bool result = false;

				StringCollection linkNameCollection;
				StringCollection entityIDCollection;
				StringCollection propertyIDCollection;
				StringCollection parameterTypeCollection;
				StringCollection valueCollection;

				linkNameCollection = new StringCollection();
				entityIDCollection = new StringCollection();
				propertyIDCollection = new StringCollection();
				parameterTypeCollection = new StringCollection();
				valueCollection = new StringCollection();

				// The format is split into five parallel collections, one entry per linked piece;
				// the same index addresses that piece in all five.
				StringConvert.DivStringFormat(cell.StringFormat,
											  linkNameCollection,
											  entityIDCollection,
											  propertyIDCollection,
											  parameterTypeCollection,
											  valueCollection);

				int index = 0;
				bool found = false;
				// Finds the first piece whose link name is a prefix of linkageName; only that
				// piece is updated, even if later pieces also match.
				while (index < valueCollection.Count)
				{
					linkName = linkNameCollection[index];
					if (string.IsNullOrEmpty(linkName) == false
						&& linkageName.StartsWith(linkName) == true)
					{
						found = true;
						break;
					}

					++index;
				}

				if (found == true)
				{
					entityID = entityIDCollection[index];
					propertyID = propertyIDCollection[index];
					parameterType = parameterTypeCollection[index];
					value = valueCollection[index];
					beforeValue = value;

					// Drawing-marker mode with a multi-cell property goes through
					// SetChangeLinkageValueForDrawingMarkerMultiCells, and on this path nothing is
					// put into valueDict.
					if ((IsDataLinkDrawingMarkerMode() == true)
						&& (IsDataLinkMarkerMultiCellProperty(propertyID) == true))
					{
						// 部品表の範囲指定かつIDが複数（両立しないはず）

						StringConvert.FormatComponent formatComponent = new StringConvert.FormatComponent();
						formatComponent.LinkName = linkName;
						formatComponent.EntityID = entityID;
						formatComponent.PropertyID = propertyID;
						formatComponent.ParameterType = parameterType;
						formatComponent.Value = value;

						if (SetChangeLinkageValueForDrawingMarkerMultiCells(
								cell,
								formatComponent,
								senderEntity) == true)
						{
							linkNameCollection[index] = formatComponent.LinkName;
							entityIDCollection[index] = formatComponent.EntityID;
							propertyIDCollection[index] = formatComponent.PropertyID;
							parameterTypeCollection[index] = formatComponent.ParameterType;
							valueCollection[index] = formatComponent.Value;

							// The collections are written back through UpdateCell only when the
							// piece changed, and result follows UpdateCell's answer.
							if (this.UpdateCell(cell,
											linkNameCollection,
											entityIDCollection,
											propertyIDCollection,
											parameterTypeCollection,
											valueCollection) == true)
							{
								result = true;
							}
						}
					}
					else
					{
						// beforeValue starts as the stored value and comes back as the property's
						// raw text, while value may come back mapped; isDifferent and failMapping
						// pass straight through to the caller.
						if (SetChangeLinkageValue(ref linkName,
												  ref entityID,
												  ref propertyID,
												  ref parameterType,
												  ref value,
												  ref beforeValue,
												  ref isDifferent,
												  ref failMapping) == true)
						{
							linkNameCollection[index] = linkName;
							entityIDCollection[index] = entityID;
							propertyIDCollection[index] = propertyID;
							parameterTypeCollection[index] = parameterType;
							valueCollection[index] = value;

							if (this.UpdateCell(cell,
												linkNameCollection,
												entityIDCollection,
												propertyIDCollection,
												parameterTypeCollection,
												valueCollection) == true)
							{
								result = true;
							}
						}

						// The raw text is stored under the property's common key and makes the
						// call return true even if the cell itself did not change.
						if (valueDict != null
							&& beforeValue != null)
						{
							valueDict[GetDataLinkPropertyIDCommonKey(propertyID)] = beforeValue;
							result = true;
						}
					}
				}

				System.GC.KeepAlive(this);
				return result;
			}

			return false;
		}


		/// <summary>
		/// リンケージを受け取った時の処理。
		/// </summary>
		///
		/// <param name="linkageName">
		/// リンケージ名
		/// </param>
		///
		/// <param name="senderEntity">
		/// 送信エンティティ
		/// </param>
		///
		/// <param name="parameter1">
		/// リンケージパラメータ1
		/// </param>
		///
		/// <param name="parameter2">
		/// リンケージパラメータ2
		/// </param>
		///
		/// <returns>
		/// 自分が対象であった場合true、対象外の場合false
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1) ]
		public override bool NotifyLinkage(string linkageName,
										   DbEntity senderEntity,
										   string parameter1,
										   string parameter2)
		{
			// The base class gets the linkage first; if it claims it, this chart does nothing
			// more.
			if (base.NotifyLinkage(linkageName,
								   senderEntity,
								   parameter1,
								   parameter2) == true)
			{
				return true;
			}

			// Only linkage names starting with TextLink are handled, and Backup is taken only
			// after this check.
			if (linkageName.StartsWith("TextLink") == false)
			{
				System.GC.KeepAlive(this);
				return false ;
			}

			this.Backup();

			bool result = false;
			if (HaveWorkBook() == true)
			{
				// The number in parentheses in the linkage name selects the workbook range whose
				// attribute cells are visited.
				int rangeIndex = StringConvert.GetParameterParenthesisToInt(linkageName, 0);

				bool linkageEntityCellUpdate = false;

				// invalidMapping is shared by every cell of the range, so at most one error
				// message is stocked at the end however many cells failed.
				bool invalidMapping;
				invalidMapping = false;

				if (linkageName.StartsWith("TextLink") == true)
				{
					Dictionary<string, DataLinkCellAddress> workBookCellAddresses;
					workBookCellAddresses = chartForm.DataLinkSetting.ExcelSetting
							.GetAttrItemsInRange(rangeIndex);
					// A range with no attribute items ends the call with false and no message.
					if (workBookCellAddresses == null)
					{
						System.GC.KeepAlive(this);
						return false;
					}
					foreach (string workBookCellAddr in workBookCellAddresses.Keys)
					{
						DataLinkCellAddress workBookCellAddress;
						ChartCell chartCell;
						workBookCellAddress = workBookCellAddresses[workBookCellAddr];
						chartCell = chartForm.GetCellByWorkBookAddress(workBookCellAddress);

						bool isDifferent;
						isDifferent = false;

						Dictionary<string, string> valueDict;
						valueDict = new Dictionary<string, string>();
						// Each workbook cell gets a fresh isDifferent and dictionary, so one
						// cell's outcome does not carry into the next.
						if (NotifyLinkage(chartCell,
										  linkageName,
										  senderEntity,
										  parameter1,
										  parameter2,
										  valueDict,
										  ref	isDifferent,
										  ref	invalidMapping) == true)
						{
							result = true;
							linkageEntityCellUpdate = true;
						}

						// When the per-cell call stored a raw value under this workbook address,
						// the other cells mapped from that address are updated with it; when it
						// stored none but the linked entities disagreed, those cells are cleared.
						if (valueDict.ContainsKey(workBookCellAddr) == true)
						{
							if (UpdateOtherCellsForValueMapping(workBookCellAddress,
															   workBookCellAddr,
															   valueDict[workBookCellAddr],
															   isDifferent) == true)
							{
								linkageEntityCellUpdate = true;
							}
						}
						else
						{
							if (isDifferent == true)
							{
								if (ClearOtherCellsForValueMapping(workBookCellAddress,
																   workBookCellAddr) == true)
								{
									linkageEntityCellUpdate = true;
								}
							}
						}
					}

					// Display text is refreshed once after all cells, and only when some cell or
					// mapped cell changed.
					if (linkageEntityCellUpdate == true)
					{
						if (HaveWorkBook() == true)
						{
							this.UpdateDisplayText();
						}
					}
				}
				if (invalidMapping == true)
				{
					ValleLia.Application.Message.Stock.Error("変更したプロパティが値変換の設定にない値のため、表の値を更新しませんでした。「値変換の設定」を見直してください。");
				}
			}
			else
			{
				// Without a workbook every cell in the form is offered the linkage; isDifferent
				// and invalidMapping are shared across cells here and no error message is raised.
				SymbolListEditCellDataList symbolListEditCellDataList	= this.GetSymbolListEditCellDataList();
				bool isDifferent;
				bool invalidMapping;
				isDifferent = false;
				invalidMapping = false;
				foreach (ChartCell chartCell in chartForm.GetAllCells())
				{
					if (NotifyLinkage(chartCell,
									  linkageName,
									  senderEntity,
									  parameter1,
									  parameter2,
									  null,
									  ref	isDifferent,
									  ref	invalidMapping) == true)
					{
						result = true;
					}
				}

				// Design symbols are refreshed from the data read before the cells changed.
				UpdateDesignSymbol(symbolListEditCellDataList);
			}
			return result;
		}


		/// <summary>
		/// 削除系リンケージを受け取った時の処理。
		/// </summary>
		///
		/// <param name="linkageName">
		/// リンケージ名
		/// </param>
		///
		/// <param name="senderEntity">
		/// 送信エンティティ
		/// </param>
		///
		/// <param name="parameter1">
		/// リンケージパラメータ1
		/// </param>
		///
		/// <param name="parameter2">
		/// リンケージパラメータ2
		/// </param>
		///
		/// <returns>
		/// 自分が対象であった場合true、対象外の場合false
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1) ]
		public bool NotifyDeletedLinkage(ChartCell cell,
										 string linkageName,
										 DbEntity senderEntity,
										 string parameter1,
										 string parameter2,
										 Dictionary<string,string> valueDict,
										 ref bool isUpdate,
										 ref bool isDifferent,
										 ref bool failMapping)
		{
			// isUpdate is reset on entry, so it reflects only this call.
			isUpdate = false;

			if (valueDict != null)
			{
				valueDict.Clear();
			}

			if (cell == null)
			{
				System.GC.KeepAlive(this);
				return false;
			}

			string linkName = null;
			string entityID = null;
			string propertyID = null;
			string parameterType = null;
			string afterValue = null;
			string afterValue2 = null;
			// Only TextLink linkages are handled; any other returns false without touching the
			// cell. Every handled call returns true, and the local result only decides whether the
			// cell text is rewritten.
			if (linkageName.StartsWith("TextLink") == true)
			{
				bool result = false;

				StringCollection linkNameCollection;
				StringCollection entityIDCollection;
				StringCollection propertyIDCollection;
				StringCollection parameterTypeCollection;
				StringCollection valueCollection;

				linkNameCollection = new StringCollection();
				entityIDCollection = new StringCollection();
				propertyIDCollection = new StringCollection();
				parameterTypeCollection = new StringCollection();
				valueCollection = new StringCollection();

				StringConvert.DivStringFormat(cell.StringFormat,
											  linkNameCollection,
											  entityIDCollection,
											  propertyIDCollection,
											  parameterTypeCollection,
											  valueCollection);

				int index = 0;
				bool found = false;
				// Every piece whose link name is a prefix of linkageName is checked, unlike
				// NotifyLinkage, which stops at the first.
				while (index < linkNameCollection.Count)
				{
					linkName = linkNameCollection[index];
					if (string.IsNullOrEmpty(linkName) == false
						&& linkageName.StartsWith(linkName) == true)
					{
						// The marker test reads the property from the collection because the
						// locals are filled only when the sender's ID is found; if the update
						// leaves a null link name, the scan stops there.
						if ((IsDataLinkDrawingMarkerMode() == true)
							&& (IsDataLinkMarkerMultiCellProperty(propertyIDCollection[index]) == true))
						{
							// 部品表の範囲指定かつIDが複数（両立しないはず）

							StringConvert.FormatComponent formatComponent = new StringConvert.FormatComponent();
							formatComponent.LinkName = linkName;
							formatComponent.EntityID = entityIDCollection[index];
							formatComponent.PropertyID = propertyIDCollection[index];
							formatComponent.ParameterType = parameterTypeCollection[index];
							formatComponent.Value = valueCollection[index];

							if (SetChangeLinkageValueForDrawingMarkerMultiCells(
									cell,
									formatComponent,
									senderEntity) == true)
							{
								linkNameCollection[index] = formatComponent.LinkName;
								entityIDCollection[index] = formatComponent.EntityID;
								propertyIDCollection[index] = formatComponent.PropertyID;
								parameterTypeCollection[index] = formatComponent.ParameterType;
								valueCollection[index] = formatComponent.Value;

								isUpdate = true;

								if (linkNameCollection[index] == null)
								{
									break;
								}
							}
						}

						string	senderEntityIDString;
						uint	senderEntityID;

						// senderEntity must not be null here: its ID is compared as a decimal
						// string with the piece's comma-separated entity IDs.
						senderEntityID = senderEntity.ID;
						senderEntityIDString = senderEntityID.ToString();

						string[]	destinationEntityIDs;
						destinationEntityIDs = entityIDCollection[index]
								.Split(',');
						// A piece linked to the sender alone is marked found and the scan stops at
						// that index, so the clearing after the loop uses it.
						if ((destinationEntityIDs.Length == 1)
							&& (entityIDCollection[index] == senderEntityIDString))
						{
							found = true;
							break;
						}
						List<string> ids;
						ids = new List<string>(destinationEntityIDs);
						// A piece that lists the sender among several IDs keeps the others:
						// entityID "12,34" with sender 34 becomes "12" and is re-read through
						// SetChangeLinkageValue.
						if (ids.Contains(senderEntityIDString) == true)
						{
							entityID = entityIDCollection[index];
							propertyID = propertyIDCollection[index];
							parameterType = parameterTypeCollection[index];
							afterValue = valueCollection[index];
							afterValue2 = afterValue;

							ids.Remove(senderEntityIDString);
							entityID = string.Join(",", ids.ToArray());

							if (SetChangeLinkageValue(ref linkName,
													  ref entityID,
													  ref propertyID,
													  ref parameterType,
													  ref afterValue,
													  ref afterValue2,
													  ref isDifferent,
													  ref failMapping) == true)
							{
								this.Backup();

								// result marks that a data-link key property has become empty
								// while not saving all rows; it later keeps an empty text from
								// being written into the cell.
								if ((HaveWorkBook() == true)
									&& (string.IsNullOrEmpty(afterValue) == true)
									&& (chartForm.DataLinkSetting.IsSaveAll == false))
								{
									if (chartForm.IsDataLinkKeyProperty(propertyIDCollection[index]) == true)
									{
										result = true;
									}
								}

								linkNameCollection[index] = linkName;
								entityIDCollection[index] = entityID;
								propertyIDCollection[index] = propertyID;
								parameterTypeCollection[index] = parameterType;
								valueCollection[index] = afterValue;
							}

							// The re-read raw value goes into valueDict under the property's
							// common key even when SetChangeLinkageValue reported no change.
							if (valueDict != null
								&& afterValue2 != null)
							{
								valueDict[GetDataLinkPropertyIDCommonKey(propertyID)] = afterValue2;
							}

							isUpdate = true;
						}
					}
					++index;
				}

				// Removing the last link of a piece sets its four link fields to null and its
				// value to an empty string; a key property sets result as above.
				if (found == true)
				{
					this.Backup();

					if ((HaveWorkBook() == true)
						&& (chartForm.DataLinkSetting.IsSaveAll == false))
					{
						if (chartForm.IsDataLinkKeyProperty(propertyIDCollection[index]) == true)
						{
							result = true;
						}
					}

					linkNameCollection[index] = null;
					entityIDCollection[index] = null;
					propertyIDCollection[index] = null;
					parameterTypeCollection[index] = null;
					valueCollection[index] = "";

					isUpdate = true;
				}

				// The collections are joined back into the cell's StringFormat whether or not
				// anything changed.
				cell.StringFormat = StringConvert.JoinStringFormat(linkNameCollection,
											  entityIDCollection,
											  propertyIDCollection,
											  parameterTypeCollection,
											  valueCollection);

				// With a workbook and a change, the row is refreshed when the joined text is
				// non-empty or result is false; in that case the cell text is also replaced unless
				// some piece holds an image property.
				if ((HaveWorkBook() == true) && (isUpdate == true))
				{
					string text = StringConvert.JoinStringFormat(valueCollection);

					if (string.IsNullOrEmpty(text) == false
						|| result == false)
					{
						if (ContainsImagePropertyID(propertyIDCollection) == false)
						{
							cell.Text = text;
						}
						this.chartForm.UpdateDisplayTextRow(cell.RowIndex);
					}
				}

				System.GC.KeepAlive(this);
				return true;
			}

			return false;
		}
		#endregion
		/// <summary>
		/// Re-reads the linked value of one piece of a cell. entityID may list several entity IDs
		/// ("12,34,56"); IDs whose entity is gone are dropped. rawValue gets the property text, value
		/// the text shown in the cell (the workbook's value mapping applied when the property has
		/// one). isDifferent is set when the listed entities give different texts, failMapping when
		/// a mapping exists but has no entry for the text. With no entity left the link fields are
		/// cleared and the last shown text is kept, as Text does.
		/// </summary>
		/// <returns>True when any of the fields changed.</returns>
		protected bool SetChangeLinkageValue(ref string linkName, ref string entityID, ref string propertyID, ref string parameterType, ref string value, ref string rawValue, ref bool isDifferent, ref bool failMapping)
		{
			// The new values are built in these copies while the inputs stay as they came, so the
			// end can tell whether anything changed.
			var reLinkName = linkName;
			var reEntityID = entityID;
			var rePropertyID = propertyID;
			var reParameterType = parameterType;
			var reValue = value;
			var reRawValue = rawValue;

			List<string> ids = new List<string>();
			string text = null;
			bool different = false;
			if (string.IsNullOrEmpty(entityID) == false && string.IsNullOrEmpty(propertyID) == false)
			{
				// Each ID is trimmed before lookup and before being kept, so "12, 99" with 99 gone
				// is rewritten as "12".
				foreach (string id in entityID.Split(','))
				{
					DbEntity entity = FindEntity(StringConvert.ToUInt32(id.Trim()));
					if (entity == null)
						continue;
					ids.Add(id.Trim());
					string entityText = entity.GetPropertyText(ValleLia.Application.PropertyInfos[propertyID], parameterType);
					// The first found entity's text is kept; any later entity whose text differs
					// marks the piece as different.
					if (text == null)
						text = entityText;
					else if (text != entityText)
						different = true;
				}
			}

			if (ids.Count == 0)
			{
				reLinkName = null;
				reEntityID = null;
				rePropertyID = null;
				reParameterType = null;
			}
			else
			{
				reEntityID = string.Join(",", ids.ToArray());
				// isDifferent and failMapping are only ever set to true here, never cleared, so
				// callers that share them across calls see whether any call set them.
				reRawValue = different ? "" : text;
				reValue = reRawValue;
				if (different == true)
					isDifferent = true;
				else if (HaveWorkBook() == true)
				{
					string key = GetDataLinkPropertyIDCommonKey(propertyID);
					string[] values = null;
					// When the mapping returns several values, only the first is shown.
					if (chartForm.DataLinkSetting.ExcelSetting.TryGetValuesForExcel(key, text, ref values) && values.Length > 0)
						reValue = values[0];
					else if (chartForm.DataLinkSetting.ExcelSetting.GetRequestCountExcelValues(key) > 0)
						failMapping = true;
				}
			}

			// Nothing is written back when all six values equal their inputs, and false is
			// returned.
			if (reLinkName == linkName && reEntityID == entityID && rePropertyID == propertyID && reParameterType == parameterType && reValue == value && reRawValue == rawValue)
			{
				GC.KeepAlive(this);
				return false;
			}

			linkName = reLinkName;
			entityID = reEntityID;
			propertyID = rePropertyID;
			parameterType = reParameterType;
			value = reValue;
			rawValue = reRawValue;
			return true;
		}
	}
}
