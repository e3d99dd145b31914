/*
 * Handles the wall's named parameters and the data built from them. SetParameter assigns one
 * parsed value per parameter name, and CheckParameters reports which size rules the current values
 * break. Three methods list the parameter, property and measurement IDs the wall offers, each
 * extending the base class list where one exists. CreateDrawEntity merges the wall's primitives,
 * its clipped primitives and hidden-line envelopes into one draw entity. CreateSearchPoints
 * collects named snap points and snap lines for the lower and upper faces, the vertical edges, and
 * each opening's top and bottom outline.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Entities.Architecture
{
	/// <summary>
	/// 壁(AWall)の各パラメータを指定・設定
	/// </summary>
	public partial class AWall : ValleLia.Entities.Architecture.ArchitectureEntity, ValleLia.Entities.IMove, ValleLia.Entities.IRotate, ValleLia.Entities.IScale, ValleLia.Entities.IReverse, ValleLia.Entities.ICreatePrimitiveList, ValleLia.Entities.IMeasure, ValleLia.Entities.IModifyOnAxis, ValleLia.Entities.IModifyAngle, ValleLia.Entities.IRoute, ValleLia.Entities.IRouteInfomation, ValleLia.Entities.IFrameRoute, ValleLia.Entities.IFrameArcRoute, ValleLia.Entities.IBaseFloorName, ValleLia.Entities.IOpeningEdit, ValleLia.Entities.IFireCompartmentArchitecture
	{
		/// <summary>
		/// パラメータの値を変更する
		/// </summary>
		public override System.Boolean SetParameter(System.String name, System.String value)
		{
			// The base class gets the first chance at every name, so a name it accepts never
			// reaches the wall-specific branches below.
			if (base.SetParameter(name, value))
			{
				return true;
			}
			else if (name == "Normal")
			{
				ValleLia.Math.Point normal = ValleLia.Math.Point.Parse(value);
				this.Normal = normal;
			}
			else if (name == "Vector")
			{
				ValleLia.Math.Point vector = ValleLia.Math.Point.Parse(value);
				this.Vector = vector;
			}
			else if (name == "PenColor")
			{
				this.PenColor = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				this.PenWidth = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				this.PenPattern = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyleType")
			{
				this.HatchStyleType = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				this.HatchPitch = ValleLia.Math.StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				this.HatchWidth = ValleLia.Math.StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				this.Paint = ValleLia.Math.StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				this.CGColor = ValleLia.Math.StringConvert.ToUInt32(value);
			}
			else if (name == "WallType")
			{
				// Only WallType, ThicknessOfWall, Depth, BreadthOfWall, OffsetOfDepth, OffsetOfArc
				// and BottomHeight call UpdateAttachFixtures after assignment; every other name
				// here only stores its value.
				this.Type = ValleLia.Math.StringConvert.ToEnum<WallType>(value);
				// 付属した建具とペアでなければならない
				this.UpdateAttachFixtures();
			}
			else if (name == "ThicknessOfWall")
			{
				this.ThicknessOfWall = ValleLia.Math.StringConvert.ToDouble(value);
				// 付属した建具とペアでなければならない
				this.UpdateAttachFixtures();
			}
			else if (name == "Depth")
			{
				this.Depth = ValleLia.Math.StringConvert.ToDouble(value);
				// 付属した建具とペアでなければならない
				this.UpdateAttachFixtures();
			}
			else if (name == "BreadthOfWall")
			{
				this.BreadthOfWall = ValleLia.Math.StringConvert.ToDouble(value);
				// 付属した建具とペアでなければならない
				this.UpdateAttachFixtures();
			}
			else if (name == "OffsetOfDepth")
			{
				this.OffsetOfDepth = ValleLia.Math.StringConvert.ToDouble(value);
				// 付属した建具とペアでなければならない
				this.UpdateAttachFixtures();
			}
			else if (name == "OffsetOfThickness")
			{
				// Unlike the other size parameters, OffsetOfThickness does not call
				// UpdateAttachFixtures.
				this.OffsetOfThickness = ValleLia.Math.StringConvert.ToDouble(value);
			}
			else if (name == "OffsetOfArc")
			{
				this.OffsetOfArc = ValleLia.Math.StringConvert.ToDouble(value);
				// 付属した建具とペアでなければならない
				this.UpdateAttachFixtures();
			}
			else if (name == "CutAngle1")
			{
				this.CutAngle1 = ValleLia.Math.StringConvert.ToDouble(value);
			}
			else if (name == "CutAngle2")
			{
				this.CutAngle2 = ValleLia.Math.StringConvert.ToDouble(value);
			}
			else if (name == "BottomHeight")
			{
				// The parameter name is BottomHeight, matching the link ID Route.BottomHeight, but
				// the value goes into IntervalFromBottom.
				this.IntervalFromBottom = ValleLia.Math.StringConvert.ToDouble(value);
				// 付属した建具とペアでなければならない
				this.UpdateAttachFixtures();
			}
			else if (name == "BaseFloorName")
			{
				this.BaseFloorName = value;
			}
			else if (name == "WallMaterialName")
			{
				// The material name is stored even when null or empty, but only a non-empty name
				// goes on to the fire-proof lookup.
				this.WallMaterialName = value;
				if (!System.String.IsNullOrEmpty(value))
				{
					ValleLia.Tools.WallInfos wallInfos = new ValleLia.Tools.WallInfos();
					// The wall info table is reloaded from the application settings on every call
					// with this name, not cached.
					wallInfos.Load(ValleLia.Application.Settings);

					ValleLia.Tools.FireProofStructure fireProofStructure = default(ValleLia.Tools.FireProofStructure);
					// FireProof keeps its previous value when the lookup finds no entry for the
					// material.
					if (wallInfos.GetFireProofStructureByWallMaterialName(value, ref fireProofStructure))
					{
						this.FireProof = fireProofStructure;
					}
				}
			}
			else if (name == "FireProofStructure")
			{
				// WallMaterialName and FireProofStructure both write FireProof, so whichever of
				// the two is applied last decides the stored value.
				this.FireProof = ValleLia.Math.StringConvert.ToEnum<FireProofStructure>(value);
			}
			else if (name == "BasePoint")
			{
				ValleLia.Math.Point basePoint= ValleLia.Math.Point.Parse(value);
				this.BasePoint = basePoint;
			}
			else
			{
				// Returning false tells the caller that neither this class nor its base recognises
				// the name; every handled branch falls through to true.
				return false;
			}
			return true;
		}

		/// <summary>
		/// パラメータが正しいか検証する
		/// </summary>
		/// <param name="errs">関連する違反行に対するエラーメッセージリスト</param>
		/// <returns>値が正しい時はtrue、正しくない場合はfalseを返します。</returns>
		public override System.Boolean CheckParameters(StringCollection errs)
		{
			// Each rule is checked even after an earlier one fails, so errs receives one message
			// per broken rule. errs may be null when the caller only needs the result.
			System.Boolean check = true;

			// The three size checks reject values below 1, so 0.5 fails while exactly 1 passes.
			if (this.ThicknessOfWall < 1)
			{
				check = false;
				if (errs != null)
				{
					errs.Add("壁厚に1未満の数値は指定できません");
				}
			}
			if (this.Depth < 1)
			{
				check = false;
				if (errs != null)
				{
					errs.Add("高さに1未満の数値は指定できません");
				}
			}
			if (this.BreadthOfWall < 1)
			{
				check = false;
				if (errs != null)
				{
					errs.Add("壁幅に1未満の数値は指定できません");
				}
			}
			// For example, Depth 100 with OffsetOfDepth -150 fails because 150 > 100, while
			// OffsetOfDepth of 100 or -100 passes.
			if (System.Math.Abs(this.OffsetOfDepth) > this.Depth)
			{
				check = false;
				if (errs != null)
				{
					errs.Add("高さと高さのずれの関係は、高さが高さのずれの絶対値以上である必要があります");
				}
			}
			return check;
		}

		/// <summary>
		/// パラメータリンクで使用できるパラメータ名を取得する
		/// </summary>
		/// <returns>パラメータリンクで使用できるパラメータ名のリスト。</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// The wall IDs are appended to the list returned by the base class, and each ID
			// carries a category prefix before the dot. This list leaves out the ArchitectureInfo
			// entries and Geometry.StartPoint/EndPoint that GetPropertyIDs includes.
			StringCollection names = base.GetParameterNamesOfParameterLink();

			// (仕上デザイン)			
			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("Design.HatchStyleType");
			names.Add("Design.HatchPitch");
			names.Add("Design.HatchWidth");
			names.Add("Design.Paint");
			names.Add("Design.CGColor");

			// (曲面ルート)
			names.Add("Route.WallType");
			names.Add("Route.ThicknessOfWall");
			names.Add("Route.Depth");
			names.Add("Route.BreadthOfWall");
			names.Add("Route.OffsetOfDepth");
			names.Add("Route.OffsetOfThickness");
			names.Add("Route.OffsetOfArc");
			names.Add("Route.CutAngle1");
			names.Add("Route.CutAngle2");
			names.Add("Route.BottomHeight");
			names.Add("Route.BaseFloorName");

			// (図形の形状)			
			names.Add("Geometry.BasePoint");

			// (書式付き文字列)			
			names.Add("FormatedString.FormatedSize");

			return names;
		}

		/// <summary>
		/// プロパティIDのリストを取得する
		/// </summary>
		/// <param name="arg">プロパティ取得の定義情報</param>
		/// <returns>プロパティIDのリスト</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Property IDs are a superset of the parameter-link names: they add the two
			// ArchitectureInfo entries and Geometry.StartPoint/EndPoint.
			StringCollection names = base.GetPropertyIDs(arg);

			// (仕上デザイン)			
			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("Design.HatchStyleType");
			names.Add("Design.HatchPitch");
			names.Add("Design.HatchWidth");
			names.Add("Design.Paint");
			names.Add("Design.CGColor");

			// (曲面ルート)
			names.Add("Route.WallType");
			names.Add("Route.ThicknessOfWall");
			names.Add("Route.Depth");
			names.Add("Route.BreadthOfWall");
			names.Add("Route.OffsetOfDepth");
			names.Add("Route.OffsetOfThickness");
			names.Add("Route.OffsetOfArc");
			names.Add("Route.CutAngle1");
			names.Add("Route.CutAngle2");
			names.Add("Route.BottomHeight");
			names.Add("Route.BaseFloorName");

			// (建築情報)			
			names.Add("ArchitectureInfo.WallMaterialName");
			names.Add("ArchitectureInfo.FireProofStructure");

			// (図形の形状)			
			names.Add("Geometry.BasePoint");
			names.Add("Geometry.StartPoint");
			names.Add("Geometry.EndPoint");

			// (書式付き文字列)			
			names.Add("FormatedString.FormatedSize");

			return names;
		}

		/// <summary>
		/// 測長のタグとポイントを取得するメソッド
		/// </summary>
		public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
		{
			// The list is built fresh, with no base entries, and arg is not read. An arc wall
			// offers only its base point. A straight wall offers four lines whose names match the
			// OnLine keys that CreateSearchPoints registers.
			StringCollection list = new StringCollection();

			if (this.IsShapeArc())
			{
				list.Add("Point." + "BasePoint");
			}
			else
			{
				list.Add("Line." + "OnLineTopOfLower");
				list.Add("Line." + "OnLineBottomOfLower");
				list.Add("Line." + "OnLineTopOfUpper");
				list.Add("Line." + "OnLineBottomOfUpper");
			}
			return list;
		}

		/// <summary>
		/// 図形描画用の DrawEntity を作成します
		/// </summary>
		/// <param name="drawingSurface">描画サーフェス</param>
		public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// When the basic draw entity cannot be created, the wall draws nothing and the caller
			// receives null.
			ValleLia.Drawing.DrawEntity drawEn = this.CreateBasicDrawEntity(drawingSurface);
			if (drawEn == null)
			{
				return null;
			}

			// The check color stays empty unless CheckMode is on, and it is applied only in the
			// final primitive loop below.
			System.Drawing.Color drColor = System.Drawing.Color.Empty;
			if (this.CheckMode)
			{
                drColor = this.GetDisplayCheckColor();
			}

			ValleLia.Drawing.EnvelopeData env = null;
			// Envelope data is built and moved into surface coordinates only while hidden-line
			// processing is still pending for this draw entity.
			if (drawEn.FinishedHiddenLine == false)
			{
                env = this.GetEnvelopeData(drawingSurface, !drawEn.TemporaryColor);
				if(env!=null)
				{
					env.Transform(drawingSurface, false);
				}
			}

			ValleLia.Drawing.EnvelopeData envClip = null;
			List<ValleLia.Math.Line> noHiddenLineList = new List<ValleLia.Math.Line>();
			bool isExistClip =false;
			// This call returns the main primitives, reports through isExistClip whether any
			// clipped part exists, and fills noHiddenLineList with lines to add to the envelope.
			PrimitiveList priList = this.GetPrimitives(drawingSurface, !drawEn.TemporaryColor, ref isExistClip, noHiddenLineList);
			if (isExistClip  && this.IsShowClipped(drawingSurface))
			{
				envClip = this.GetEnvelopeData(drawingSurface, false);
				if (envClip != null)
				{
					envClip.Transform(drawingSurface, false);
				}

				List<ValleLia.Math.Line> clipNoHiddenLineList = new List<ValleLia.Math.Line>();
				bool dummy = false;
				// The clipped geometry comes from a second GetPrimitives call made with the color
				// flag false. Its clip flag result is not used.
				PrimitiveList priListClip = this.GetPrimitives(drawingSurface, false, ref dummy, clipNoHiddenLineList);
				// クリップ部の陰線
				if (clipNoHiddenLineList.Count > 0)
				{
					if (envClip == null)
					{
						envClip = new ValleLia.Drawing.EnvelopeData();
					}
					foreach (ValleLia.Math.Line line in clipNoHiddenLineList)
					{
						ValleLia.Math.Line clipNoHiddenLine = line;
						ValleLia.Math.Matrix mat = drawingSurface.TransformMatrix;
						// Each line is multiplied by the surface transform matrix and then by the
						// transform scale, so its ends are in surface coordinates before going
						// into the envelope.
						clipNoHiddenLine.op_MultiplicationAssignment(mat);
						clipNoHiddenLine.op_MultiplicationAssignment(drawingSurface.TransformScale);
						envClip.AddLine(clipNoHiddenLine.S, clipNoHiddenLine.E);
					}
				}
				// クリップされている図形
				foreach (Primitive prm in priListClip)
				{
					// Clipped primitives are cloned before being changed, so the primitives in
					// priListClip keep their own settings. The clones are added to the draw entity
					// before the main primitives.
					Primitive primitiveClip = prm.Clone();
					primitiveClip.HL_NoneHiddenLine = true;
					// Every clipped primitive is drawn with the fixed pen color value 1000 and
					// with HL_NoneHiddenLine set.
					primitiveClip.SetPenColor((Int16)1000);
					primitiveClip.AddDrawItemsToDrawEntity(drawEn, drawingSurface, envClip);
				}
			}

			// The main hidden lines join the envelope only while hidden-line processing is
			// pending. The clip lines above are added whenever a clip is shown.
			if (drawEn.FinishedHiddenLine == false && noHiddenLineList.Count != 0)
			{
				if (env == null)
				{
					env = new ValleLia.Drawing.EnvelopeData();
				}

				// 陰線
				foreach (ValleLia.Math.Line line in noHiddenLineList)
				{
					ValleLia.Math.Line noHiddenLine = line;
					ValleLia.Math.Matrix mat = drawingSurface.TransformMatrix;
					noHiddenLine.op_MultiplicationAssignment(mat);
					noHiddenLine.op_MultiplicationAssignment(drawingSurface.TransformScale);
					env.AddLine(noHiddenLine.S, noHiddenLine.E);
				}
			}

			foreach (Primitive prm in priList)
			{
				Primitive primitive = prm;
				// In drawing-comparison mode, primitives with no paint are switched to painted.
				// Unlike the clip branch, these primitives are changed in place, not cloned.
				if (this.DrawingsComparison)
				{
					if (primitive.Paint == ValleLia.Drawing.PaintFlags.None)
					{
						primitive.Paint = ValleLia.Drawing.PaintFlags.Paint;
					}
				}
				if (this.CheckMode)
				{
					primitive.SetPenColor(drColor);
				}
				// env may still be null here when hidden-line processing is already finished and
				// no envelope was produced.
				primitive.AddDrawItemsToDrawEntity(drawEn, drawingSurface, env);
			}
			return drawEn;
		}

		/// <summary>
		/// 検索点群を求めるメソッド
		/// </summary>
		public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			ValleLia.Drawing.SearchPoints sps = new ValleLia.Drawing.SearchPoints();
			
			// Nine named points are registered for the lower face and nine for the upper face,
			// plus the overall center point.
			sps.AddPoint("CenterPointOfLower", this.CenterPointOfLower, drawingSurface);
			sps.AddPoint("RightTopPointOfLower", this.RightTopPointOfLower, drawingSurface);
			sps.AddPoint("RightBottomPointOfLower", this.RightBottomPointOfLower, drawingSurface);
			sps.AddPoint("LeftTopPointOfLower", this.LeftTopPointOfLower, drawingSurface);
			sps.AddPoint("LeftBottomPointOfLower", this.LeftBottomPointOfLower, drawingSurface);
			sps.AddPoint("RightPointOfLower", this.RightPointOfLower, drawingSurface);
			sps.AddPoint("TopPointOfLower", this.TopPointOfLower, drawingSurface);
			sps.AddPoint("LeftPointOfLower", this.LeftPointOfLower, drawingSurface);
			sps.AddPoint("BottomPointOfLower", this.BottomPointOfLower, drawingSurface);

			sps.AddPoint("CenterPointOfUpper", this.CenterPointOfUpper, drawingSurface);
			sps.AddPoint("RightTopPointOfUpper", this.RightTopPointOfUpper, drawingSurface);
			sps.AddPoint("RightBottomPointOfUpper", this.RightBottomPointOfUpper, drawingSurface);
			sps.AddPoint("LeftTopPointOfUpper", this.LeftTopPointOfUpper, drawingSurface);
			sps.AddPoint("LeftBottomPointOfUpper", this.LeftBottomPointOfUpper, drawingSurface);
			sps.AddPoint("RightPointOfUpper", this.RightPointOfUpper, drawingSurface);
			sps.AddPoint("TopPointOfUpper", this.TopPointOfUpper, drawingSurface);
			sps.AddPoint("LeftPointOfUpper", this.LeftPointOfUpper, drawingSurface);
			sps.AddPoint("BottomPointOfUpper", this.BottomPointOfUpper, drawingSurface);

			sps.AddPoint("CenterPoint", this.CenterPoint, drawingSurface);

			ValleLia.Math.Matrix mat = drawingSurface.TransformMatrix;
			// The wall's center line is offered as a snap line only when its normal, transformed
			// by the surface matrix, passes IsNearXY.
			ValleLia.Math.Point normal = Normal * mat;
			if (normal.IsNearXY())
			{
				if (this.IsShapeArc())
				{
					ValleLia.Math.Arc wallLineArc = this.GetWallLineArc();
					sps.AddOnLine("OnLine", wallLineArc, drawingSurface);
				}
				else
				{
					ValleLia.Math.Line wallLineArc = this.GetWallLine();
					sps.AddOnLine("OnLine", wallLineArc, drawingSurface);					
				}
			}
			// These four lines are the side edges of the lower and upper faces, each running
			// between its top and bottom corner.
			ValleLia.Math.Line buf0 = new ValleLia.Math.Line(this.RightBottomPointOfLower, this.RightTopPointOfLower);
			sps.AddOnLine("OnLineRightOfLower", buf0, drawingSurface);

			ValleLia.Math.Line buf1 = new ValleLia.Math.Line(this.LeftTopPointOfLower, this.LeftBottomPointOfLower);
			sps.AddOnLine("OnLineLeftOfLower", buf1, drawingSurface);

			ValleLia.Math.Line buf2 = new ValleLia.Math.Line(this.RightBottomPointOfUpper, this.RightTopPointOfUpper);
			sps.AddOnLine("OnLineRightOfUpper", buf2, drawingSurface);

			ValleLia.Math.Line buf3 = new ValleLia.Math.Line(this.LeftTopPointOfUpper, this.LeftBottomPointOfUpper);
			sps.AddOnLine("OnLineLeftOfUpper", buf3, drawingSurface);

			// On an arc wall the top and bottom edges of each face are arcs around one shared
			// center. On a straight wall they are plain lines between the corners.
			if (this.IsShapeArc())
			{
				ValleLia.Math.Arc buf4 = new ValleLia.Math.Arc();
				ValleLia.Math.Arc buf5 = new ValleLia.Math.Arc();
				ValleLia.Math.Arc buf6 = new ValleLia.Math.Arc();
				ValleLia.Math.Arc buf7 = new ValleLia.Math.Arc();

				double yy = 0.5 * this.BreadthOfWall;
                // theta = PI - 2*atan2(half breadth, OffsetOfArc). For BreadthOfWall 2000 and
                // OffsetOfArc 1000, atan2(1000, 1000) = PI/4, so theta = PI/2.
                double theta = System.Math.PI - System.Math.Atan2(yy, this.OffsetOfArc) * 2.0;
				double xx = 0.5 * this.BreadthOfWall;
				// tt works out to (half breadth squared + OffsetOfArc squared) / (2*OffsetOfArc),
				// the radius of a circle through a chord of BreadthOfWall with sagitta
				// OffsetOfArc. In the example, tt = 1000/sin(PI/2) = 1000.
				double tt = xx / System.Math.Sin( theta );
				ValleLia.Math.Point yv = this.YVector * ( tt - this.OffsetOfArc );
				// The center sits radius minus OffsetOfArc back along YVector from BasePoint. In
				// the example yv is zero, so the center equals BasePoint.
				ValleLia.Math.Point center = this.BasePoint - yv;

				ValleLia.Math.Point vector = this.RightPointOfLower - center;
				ValleLia.Math.Point unitVector0 = vector.UnitVector();

				ValleLia.Math.Point normal0 ;
				// The two arcs start from opposite ends, the right and left lower points, with
				// opposite normals. A negative OffsetOfArc swaps both normals, so each arc still
				// sweeps from its start toward the other end.
				if(OffsetOfArc<0) { normal0 = -Normal; }
				else              { normal0 = Normal;  }

				ValleLia.Math.Point vector2 = this.LeftPointOfLower - center;
				ValleLia.Math.Point uniVec1 = vector2.UnitVector();

				ValleLia.Math.Point normal1;
				if(OffsetOfArc<0) { normal1 = Normal;  }
				else              { normal1 = -Normal; }

				// The sweep is |2*theta| in degrees, which gives 180 in the example, a half
				// circle.
				System.Double th = System.Math.Abs(ValleLia.Math.Angle.ToDegree( theta * 2.0 ));

				buf4.Center     = center;
				buf4.Vector     = unitVector0;
				buf4.Normal     = normal0;
				buf4.StartAngle = 0.0;
				buf4.SweepAngle = th;
				// The top and bottom arcs share the center but take their radii from the distances
				// of TopPointOfLower and BottomPointOfLower to it.
				buf4.Radius     = this.TopPointOfLower.Distance(center);

				buf5.Center     = center;
				buf5.Vector     = uniVec1;
				buf5.Normal     = normal1;
				buf5.StartAngle = 0.0;
				buf5.SweepAngle = th;
				buf5.Radius     = this.BottomPointOfLower.Distance(center);

				// The upper-face arcs are the lower ones moved along Normal by Depth. Their radii
				// are still measured from the lower center.
				ValleLia.Math.Point normalDepth = Normal * this.Depth;
				ValleLia.Math.Point dcenter0 = center + normalDepth;

				buf6.Center     = dcenter0;
				buf6.Vector     = unitVector0;
				buf6.Normal     = normal0;
				buf6.StartAngle = 0.0;
				buf6.SweepAngle = th;
				buf6.Radius     = this.TopPointOfLower.Distance(center);

				ValleLia.Math.Point normalDepth2 = Normal * this.Depth;
				ValleLia.Math.Point dcenter1 = center + normalDepth2;

				buf7.Center     = dcenter1;
				buf7.Vector     = uniVec1;
				buf7.Normal     = normal1;
				buf7.StartAngle = 0.0;
				buf7.SweepAngle = th;
				buf7.Radius     = this.BottomPointOfLower.Distance(center);

				sps.AddOnLine("OnLineTopOfLower",buf4,drawingSurface);
				sps.AddOnLine("OnLineBottomOfLower",buf5,drawingSurface);
				sps.AddOnLine("OnLineTopOfUpper",buf6,drawingSurface);
				sps.AddOnLine("OnLineBottomOfUpper",buf7,drawingSurface);
			}
			else
			{
				// On a straight wall the four top and bottom lines run between the matching
				// corners of each face.
				ValleLia.Math.Line buf8 = new ValleLia.Math.Line(this.RightTopPointOfLower, this.LeftTopPointOfLower);
				sps.AddOnLine("OnLineTopOfLower", buf8, drawingSurface);

				ValleLia.Math.Line buf9 = new ValleLia.Math.Line(this.LeftBottomPointOfLower, this.RightBottomPointOfLower);
				sps.AddOnLine("OnLineBottomOfLower", buf9, drawingSurface);

				ValleLia.Math.Line buf10 = new ValleLia.Math.Line(this.RightTopPointOfUpper, this.LeftTopPointOfUpper);
				sps.AddOnLine("OnLineTopOfUpper", buf10, drawingSurface);

				ValleLia.Math.Line buf11 = new ValleLia.Math.Line(this.LeftBottomPointOfUpper, this.RightBottomPointOfUpper);
				sps.AddOnLine("OnLineBottomOfUpper", buf11, drawingSurface);
			}

			// These four lines join each lower corner to the same corner on the upper face.
			ValleLia.Math.Line buf12 = new ValleLia.Math.Line(this.RightBottomPointOfLower, this.RightBottomPointOfUpper);
			sps.AddOnLine("OnLineRightBottom", buf12, drawingSurface);

			ValleLia.Math.Line buf13 = new ValleLia.Math.Line(this.RightTopPointOfLower, this.RightTopPointOfUpper);
			sps.AddOnLine("OnLineRightTop", buf13, drawingSurface);

			ValleLia.Math.Line buf14 = new ValleLia.Math.Line(this.LeftTopPointOfLower, this.LeftTopPointOfUpper);
			sps.AddOnLine("OnLineLeftTop", buf14, drawingSurface);

			ValleLia.Math.Line buf15 = new ValleLia.Math.Line(this.LeftBottomPointOfLower, this.LeftBottomPointOfUpper);
			sps.AddOnLine("OnLineLeftBottom", buf15, drawingSurface);

			// Opening snap data is built only for plain walls that have at least one opening.
			if (this.type == WallType.PlainWall && this.openingList.Count() > 0)
			{
				// ---------------------------------------------
				// 上面を構成する線群
				// ---------------------------------------------
				ValleLia.Math.Plane plane1 = new ValleLia.Math.Plane();
				ValleLia.Math.Plane plane2 = new ValleLia.Math.Plane();
				// plane1 sits half the wall thickness along -YVector from BasePoint, and plane2
				// half the thickness along +YVector. Both start with normal -YVector.
				ValleLia.Math.Point buf16 = -this.YVector * (this.ThicknessOfWall * 0.5);
				ValleLia.Math.Point p1 = this.BasePoint + buf16;
				plane1.Point = p1;

				ValleLia.Math.Point p2 = -this.YVector;
				plane1.Normal = p2;

				ValleLia.Math.Point buf17 = -this.YVector * (this.ThicknessOfWall * 0.5);
				ValleLia.Math.Point p3 = this.BasePoint - buf17;
				plane2.Point = p3;

				ValleLia.Math.Point p4 = -this.YVector;
				plane2.Normal = p4;

				if (this.OffsetOfThickness != 0.0)
				{
					// A nonzero OffsetOfThickness tilts both plane normals about -Vector by
					// atan2(OffsetOfThickness, Depth) in degrees; an offset of 100 on Depth 100
					// gives 45.
					System.Double buf18 = ValleLia.Math.Angle.ToDegree( System.Math.Atan2(this.OffsetOfThickness, this.Depth) );

					ValleLia.Math.Point vect0 = -this.Vector;
					plane1.Normal.RotateV(vect0, buf18);

					ValleLia.Math.Point vect1 = -this.Vector;
					plane2.Normal.RotateV(vect1, buf18);
				}

				// Points cut on plane2 feed the top-face names and points cut on plane1 feed the
				// bottom-face names. Each array has one entry per opening index.
				ValleLia.Math.PointArray[] dpaa = new PointArray[this.GetOpeningCount()];
				for( System.Int32 i = 0; i < this.GetOpeningCount(); ++i )
				{
					dpaa[i] = this.GetOpeningPoints(i, plane2);
				}
				ValleLia.Math.PointArray[] dpaa2 = new PointArray[this.GetOpeningCount()];
				for( System.Int32 j = 0; j < this.GetOpeningCount(); ++j )
				{
					dpaa2[j] = this.GetOpeningPoints(j, plane1);
				}
				for (int k = 0; k < this.GetOpeningCount(); k++)
				{
					// 開口が円形の場合
					if (this.openingList.IsCircle(k))
					{
						ValleLia.Math.Circle buf19 = this.GetOpeningEditCircle(k);
						
						// For a circular opening, the first point cut on the plane becomes the
						// circle center. The circle's four edge points and its center are then
						// registered.
						ValleLia.Math.Point center = dpaa[k][0];
						buf19.Center = center;
						
						sps.AddOnLine(PrmName.get_OnLinesOpeningOfTopFace(k, 0), buf19, drawingSurface);

						ValleLia.Math.Point edge0 = buf19.Edges[0];
						sps.AddPoint(PrmName.get_OpeningCenterPointsOfTopFace(k, 0), edge0, drawingSurface);

						ValleLia.Math.Point edge1 = buf19.Edges[1];
						sps.AddPoint(PrmName.get_OpeningCenterPointsOfTopFace(k, 1), edge1, drawingSurface);

						ValleLia.Math.Point edge2 = buf19.Edges[2];
						sps.AddPoint(PrmName.get_OpeningCenterPointsOfTopFace(k, 2), edge2, drawingSurface);

						ValleLia.Math.Point edge3 = buf19.Edges[3];
						sps.AddPoint(PrmName.get_OpeningCenterPointsOfTopFace(k, 3), edge3, drawingSurface);

						sps.AddPoint(PrmName.get_OpeningCentersOfTopFace(k), buf19.Center, drawingSurface);
					}
					// 矩形の場合
					else
					{
						// For a polygonal opening, each vertex is a pass point, and each edge runs
						// from that vertex to the next one with wrap-around. With four vertices
						// the edges are 0-1, 1-2, 2-3 and 3-0.
						for (int j2 = 0; j2 < dpaa[k].Count; j2++)
						{
							ValleLia.Math.Point pp = dpaa[k][j2];
							sps.AddPoint(PrmName.get_OpeningPassPointsOfTopFace(k, j2), pp, drawingSurface);

							int nextIndex;
							if (j2 == dpaa[k].Count - 1)
							{
								nextIndex = 0;
							}
							else
							{
								nextIndex = j2 + 1;
							}
							ValleLia.Math.Point st = dpaa[k][nextIndex];
							ValleLia.Math.Point ed = dpaa[k][j2];
							ValleLia.Math.Line buf20 = new ValleLia.Math.Line(ed, st);
							sps.AddOnLine(PrmName.get_OnLinesOpeningOfTopFace(k, j2), buf20, drawingSurface);
						}
					}
				}

				// ---------------------------------------------
				// 下面を構成する線群
				// ---------------------------------------------
				for (int s = 0; s < this.GetOpeningCount(); s++)
				{
					// 開口が円形の場合
					if (this.openingList.IsCircle(s))
					{
						ValleLia.Math.Circle circle = this.GetOpeningEditCircle(s);
						ValleLia.Math.Point center = dpaa2[s][0];
						circle.Center = center;
						sps.AddOnLine(PrmName.get_OnLinesOpeningOfBottomFace(s, 0), circle, drawingSurface);

						ValleLia.Math.Point edge0 = circle.Edges[0];
						sps.AddPoint(PrmName.get_OpeningCenterPointsOfBottomFace(s, 0), edge0, drawingSurface);

						ValleLia.Math.Point edge1 = circle.Edges[1];
						sps.AddPoint(PrmName.get_OpeningCenterPointsOfBottomFace(s, 1), edge1, drawingSurface);

						ValleLia.Math.Point edge2 = circle.Edges[2];
						sps.AddPoint(PrmName.get_OpeningCenterPointsOfBottomFace(s, 2), edge2, drawingSurface);

						ValleLia.Math.Point edge3 = circle.Edges[3];
						sps.AddPoint(PrmName.get_OpeningCenterPointsOfBottomFace(s, 3), edge3, drawingSurface);

						sps.AddPoint(PrmName.get_OpeningCentersOfBottomFace(s), circle.Center, drawingSurface);
					}
					// 矩形の場合
					else
					{
						// The bottom loop also registers, for each vertex index, a line joining
						// the top-face point to the bottom-face point with the same index. This
						// requires the top array to have at least as many points as the bottom
						// array.
						for (int ss = 0; ss < dpaa2[s].Count; ss++)
						{
							ValleLia.Math.Point pp = dpaa2[s][ss];
							sps.AddPoint(PrmName.get_OpeningPassPointsOfBottomFace(s, ss), pp, drawingSurface);

							int nextIndex2;
							if (ss == dpaa2[s].Count - 1)
							{
								nextIndex2 = 0;
							}
							else
							{
								nextIndex2 = ss + 1;
							}
							ValleLia.Math.Point s2 = dpaa2[s][nextIndex2];
							ValleLia.Math.Point s3 = dpaa2[s][ss];
							ValleLia.Math.Line buf21 = new ValleLia.Math.Line(s3, s2);
							sps.AddOnLine(PrmName.get_OnLinesOpeningOfBottomFace(s, ss), buf21, drawingSurface);
							ValleLia.Math.Point s4 = dpaa2[s][ss];
							ValleLia.Math.Point st2 = dpaa[s][ss];
							ValleLia.Math.Line buf22 = new ValleLia.Math.Line(st2, s4);
							sps.AddOnLine(PrmName.get_OnLinesOpening(s, ss), buf22, drawingSurface);
						}
					}
				}
			}

			// The returned set is rebuilt from the current geometry on every call.
			return sps;
		}
	}
}
