#define _MODIFY_ON_LINE_AND_LINE_SYMBOL_DICISION_
#define _MODIFY_MINHEIGHT_OF_SIDE_
using System;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Circle = ValleLia.Primitives.Circle;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility;
/// <summary>
/// 換気口クラス。
/// </summary>
public partial class Diffuser
:	DuctParts
,	IMeasure
,	IUseSymbolRatioByViewScale
,	IDordeNoExport
,	ISmokeExhaustDiffuser
{
	#region "メソッドの実装"
	#if	_MODIFY_ON_LINE_AND_LINE_SYMBOL_DICISION_
	/// <summary>
	/// 検索に渡されたパラメータをもとに円を検索。
	/// </summary>
	/// <param name="name">パラメータ名。</param>
	/// <param name="value">値。</param>
	/// <returns>検索成功ならTrue,失敗ならFalse。</returns>
	private bool GetAnemoSearchPoint(string name, ref string value) {
		bool result = false;
		if (this.GetPropertyValue("種別") == "角型") {
			double faceWidth = (StringConvert.ToDouble(this.GetPropertyValue("FW(外枠の横)")));
			double faceHeight = (StringConvert.ToDouble(this.GetPropertyValue("FH(外枠の縦)")));
			double faceDepth = (StringConvert.ToDouble(this.GetPropertyValue("FD(外枠の厚み)")));
			Rectangle upper = new Rectangle();
			upper.Center = this.PartsAlignmentInfo.Point;
			upper.Normal = this.PartsAlignmentInfo.Normal;
			upper.Vector = this.PartsAlignmentInfo.Vector;
			upper.Width = faceWidth;
			upper.Height = faceHeight;
			Rectangle lower = upper.Clone();
			Point normalVector = this.PartsAlignmentInfo.Normal * faceDepth;
			lower.Center -= normalVector;
			PointArray upperPointArray = upper.GetEdgePointArray();
			PointArray lowerPointArray = lower.GetEdgePointArray();
			double parameter = StringConvert.GetParameterBracketToDouble(name, 0);
			#region "長方形の場合"
			if (name == "RightTopPointOfFace") {
				result = true;
				value = upperPointArray[0].ToString();
			}
			else if (name == "LeftTopPointOfFace") {
				result = true;
				value = upperPointArray[1].ToString();
			}
			else if (name == "LeftBottomPointOfFace") {
				result = true;
				value = upperPointArray[2].ToString();
			}
			else if (name == "RightBottomPointOfFace") {
				result = true;
				value = upperPointArray[3].ToString();
			}
			else if (name == "RightTopPointOfLower") {
				result = true;
				value = lowerPointArray[0].ToString();
			}
			else if (name == "LeftTopPointOfLower") {
				result = true;
				value = lowerPointArray[1].ToString();
			}
			else if (name == "LeftBottomPointOfLower") {
				result = true;
				value = lowerPointArray[2].ToString();
			}
			else if (name == "RightBottomPointOfLower") {
				result = true;
				value = lowerPointArray[3].ToString();
			}
			else if (name.StartsWith("OnLineTopOfUpper")) {
				Point end = upperPointArray[1];
				result = true;
				value = Line.Lerp(upperPointArray[0], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineLeftOfUpper")) {
				Point end = upperPointArray[2];
				result = true;
				value = Line.Lerp(upperPointArray[1], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineBottomOfUpper")) {
				Point end = upperPointArray[3];
				result = true;
				value = Line.Lerp(upperPointArray[2], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineRightOfUpper")) {
				Point end = upperPointArray[0];
				result = true;
				value = Line.Lerp(upperPointArray[3], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineTopOfLower")) {
				Point end = lowerPointArray[1];
				result = true;
				value = Line.Lerp(lowerPointArray[0], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineLeftOfLower")) {
				Point end = lowerPointArray[2];
				result = true;
				value = Line.Lerp(lowerPointArray[1], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineBottomOfLower")) {
				Point end = lowerPointArray[3];
				result = true;
				value = Line.Lerp(lowerPointArray[2], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineRightOfLower")) {
				Point end = lowerPointArray[0];
				result = true;
				value = Line.Lerp(lowerPointArray[3], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineRightTopUpperToLower")) {
				Point end = lowerPointArray[0];
				result = true;
				value = Line.Lerp(upperPointArray[0], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineLeftTopUpperToLower")) {
				Point end = lowerPointArray[1];
				result = true;
				value = Line.Lerp(upperPointArray[1], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineLeftBottomUpperToLower")) {
				Point end = lowerPointArray[2];
				result = true;
				value = Line.Lerp(upperPointArray[2], end, parameter).ToString();
			}
			else if (name.StartsWith("OnLineRightBottomUpperToLower")) {
				Point end = lowerPointArray[3];
				result = true;
				value = Line.Lerp(upperPointArray[3], end, parameter).ToString();
			}
			#endregion
			#region "相対座標を指定した場合"
			else if (this.IsAnemo() || this.IsPan()) {
				#region "接続ボックスの下方形を求める場合。"
				if (name == "RightTopPointOfBoxLower") {
					result = true;
					value = this.GetConnectableBox()
						.get_Edge(0)
						.ToString()
						;
				}
				else if (name == "LeftTopPointOfBoxLower") {
					result = true;
					value = this.GetConnectableBox()
						.get_Edge(1)
						.ToString()
						;
				}
				else if (name == "LeftBottomPointOfBoxLower") {
					result = true;
					value = this.GetConnectableBox()
						.get_Edge(2)
						.ToString()
						;
				}
				else if (name == "RightBottomPointOfBoxLower") {
					result = true;
					value = this.GetConnectableBox()
						.get_Edge(3)
						.ToString()
						;
				}
				#endregion
				#region "接続ボックスの上方形を求める場合。"
				else if (name == "RightTopPointOfBoxUpper") {
					result = true;
					value = this.GetConnectableBox()
						.get_Edge(4)
						.ToString()
						;
				}
				else if (name == "LeftTopPointOfBoxUpper") {
					result = true;
					value = this.GetConnectableBox()
						.get_Edge(5)
						.ToString()
						;
				}
				else if (name == "LeftBottomPointOfBoxUpper") {
					result = true;
					value = this.GetConnectableBox()
						.get_Edge(6)
						.ToString()
						;
				}
				else if (name == "RightBottomPointOfBoxUpper") {
					result = true;
					value = this.GetConnectableBox()
						.get_Edge(7)
						.ToString()
						;
				}
				#endregion
			}
			#endregion
		}
		else {
			double faceDiameter = (StringConvert.ToDouble(this.GetPropertyValue("FD(外枠の直径)")));
			double faceHeight = (StringConvert.ToDouble(this.GetPropertyValue("FH(外枠の厚み)")));
			Circle upper = new Circle();
			upper.Shape.Center = this.PartsAlignmentInfo.Point;
			upper.Shape.Normal = this.PartsAlignmentInfo.Normal;
			upper.Shape.Vector = this.PartsAlignmentInfo.Vector;
			double radius = faceDiameter * 0.5d;
			upper.Shape.Radius = radius;
			Circle lower = new Circle();
			Point normalVector = this.PartsAlignmentInfo.Normal * faceHeight;
			lower.Shape.Center = this.PartsAlignmentInfo.Point - normalVector;
			lower.Shape.Normal = this.PartsAlignmentInfo.Normal;
			lower.Shape.Vector = this.PartsAlignmentInfo.Vector;
			lower.Shape.Radius = radius;
			double parameter = StringConvert.GetParameterBracketToDouble(name, 0);
			#region "円の場合"
			if (name.StartsWith("TopPointOfUpperCircle")) {
				result = true;
				Point m = this.PartsAlignmentInfo.YVector * radius;
				value = (upper.Shape.Center + m).ToString();
			}
			else if (name.StartsWith("LeftPointOfUpperCircle")) {
				result = true;
				Point m = this.PartsAlignmentInfo.Vector * radius;
				value = (upper.Shape.Center - m).ToString();
			}
			else if (name.StartsWith("BottomPointOfUpperCircle")) {
				result = true;
				Point m = this.PartsAlignmentInfo.YVector * radius;
				value = (upper.Shape.Center - m).ToString();
			}
			else if (name.StartsWith("RightPointOfUpperCircle")) {
				result = true;
				Point m = this.PartsAlignmentInfo.Vector * radius;
				value = (upper.Shape.Center + m).ToString();
			}
			else if (name.StartsWith("TopPointOfLowerCircle")) {
				result = true;
				Point m = this.PartsAlignmentInfo.YVector * radius;
				value = (lower.Shape.Center + m).ToString();
			}
			else if (name.StartsWith("LeftPointOfLowerCircle")) {
				result = true;
				Point m = this.PartsAlignmentInfo.Vector * radius;
				value = (lower.Shape.Center - m).ToString();
			}
			else if (name.StartsWith("BottomPointOfLowerCircle")) {
				result = true;
				Point m = this.PartsAlignmentInfo.YVector * radius;
				value = (lower.Shape.Center - m).ToString();
			}
			else if (name.StartsWith("RightPointOfLowerCircle")) {
				result = true;
				Point m = this.PartsAlignmentInfo.Vector * radius;
				value = (lower.Shape.Center + m).ToString();
			}
			else if (name.StartsWith("OnLineOfUpper")) {
				result = true;
				value = upper.Shape.GetPointInCircumference(parameter).ToString();
			}
			else if (name.StartsWith("OnLineOfLower")) {
				result = true;
				value = lower.Shape.GetPointInCircumference(parameter).ToString();
			}
			#endregion
		}
		GC.KeepAlive(this);//\050IDisposableオブジェクトをスタックに確定するため。\051
		return result;
	}
	/// <summary>
	/// 検索に渡されたパラメータをもとに登録型換気扇を検索。
	/// </summary>
	/// <param name="name">パラメータ名。</param>
	/// <param name="value">値。</param>
	/// <returns>検索成功ならTrue,失敗ならFalse。</returns>
	private bool GetRegisterSearchPoint(string name, ref string value) {
		bool result = false;
		double width = StringConvert.ToDouble(this.GetPropertyValue("横サイズ"));
		double height = StringConvert.ToDouble(this.GetPropertyValue("縦サイズ"));
		double faceWidth = StringConvert.ToDouble(this.GetPropertyValue("FW(外枠の横)"));
		double faceHeight = StringConvert.ToDouble(this.GetPropertyValue("FH(外枠の縦)"));
		double faceDepth = StringConvert.ToDouble(this.GetPropertyValue("FD(外枠の厚み)"));
		Rectangle upper = new Rectangle();
		upper.Center = this.PartsAlignmentInfo.Point;
		upper.Normal = this.PartsAlignmentInfo.Normal;
		upper.Vector = this.PartsAlignmentInfo.Vector;
		upper.Width = faceWidth * 2d + width;
		upper.Height = faceHeight * 2d + height;
		Rectangle lower = upper.Clone();
		Point normalVector = this.PartsAlignmentInfo.Normal * faceDepth;
		lower.Center -= normalVector;
		PointArray upperPointArray = upper.GetEdgePointArray();
		PointArray lowerPointArray = lower.GetEdgePointArray();
		double parameter = StringConvert.GetParameterBracketToDouble(name, 0);
		#region "長方形の場合"
		if (name == "RightTopPointOfFace") {
			result = true;
			value = upperPointArray[0].ToString();
		}
		else if (name == "LeftTopPointOfFace") {
			result = true;
			value = upperPointArray[1].ToString();
		}
		else if (name == "LeftBottomPointOfFace") {
			result = true;
			value = upperPointArray[2].ToString();
		}
		else if (name == "RightBottomPointOfFace") {
			result = true;
			value = upperPointArray[3].ToString();
		}
		else if (name == "RightTopPointOfLower") {
			result = true;
			value = lowerPointArray[0].ToString();
		}
		else if (name == "LeftTopPointOfLower") {
			result = true;
			value = lowerPointArray[1].ToString();
		}
		else if (name == "LeftBottomPointOfLower") {
			result = true;
			value = lowerPointArray[2].ToString();
		}
		else if (name == "RightBottomPointOfLower") {
			result = true;
			value = lowerPointArray[3].ToString();
		}
		else if (name.StartsWith("OnLineTopOfUpper")) {
			Point end = upperPointArray[1];
			result = true;
			value = Line.Lerp(upperPointArray[0], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineLeftOfUpper")) {
			Point end = upperPointArray[2];
			result = true;
			value = Line.Lerp(upperPointArray[1], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineBottomOfUpper")) {
			Point end = upperPointArray[3];
			result = true;
			value = Line.Lerp(upperPointArray[2], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineRightOfUpper")) {
			Point end = upperPointArray[0];
			result = true;
			value = Line.Lerp(upperPointArray[3], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineTopOfLower")) {
			Point end = lowerPointArray[1];
			result = true;
			value = Line.Lerp(lowerPointArray[0], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineLeftOfLower")) {
			Point end = lowerPointArray[2];
			result = true;
			value = Line.Lerp(lowerPointArray[1], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineBottomOfLower")) {
			Point end = lowerPointArray[3];
			result = true;
			value = Line.Lerp(lowerPointArray[2], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineRightOfLower")) {
			Point end = lowerPointArray[0];
			result = true;
			value = Line.Lerp(lowerPointArray[3], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineRightTopUpperToLower")) {
			Point end = lowerPointArray[0];
			result = true;
			value = Line.Lerp(upperPointArray[0], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineLeftTopUpperToLower")) {
			Point end = lowerPointArray[1];
			result = true;
			value = Line.Lerp(upperPointArray[1], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineLeftBottomUpperToLower")) {
			Point end = lowerPointArray[2];
			result = true;
			value = Line.Lerp(upperPointArray[2], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineRightBottomUpperToLower")) {
			Point end = lowerPointArray[3];
			result = true;
			value = Line.Lerp(upperPointArray[3], end, parameter).ToString();
		}
		#endregion
		#region "相対座標を指定した場合"
		else if (this.IsRegister() || this.IsSmoke()) {
			#region "接続ボックスの上方形を求める場合。"
			if (name == "RightTopPointOfBox") {
				result = true;
				value = this.GetConnectableBox()
					.get_Edge(4)
					.ToString()
					;
			}
			else if (name == "LeftTopPointOfBox") {
				result = true;
				value = this.GetConnectableBox()
					.get_Edge(5)
					.ToString()
					;
			}
			else if (name == "LeftBottomPointOfBox") {
				result = true;
				value = this.GetConnectableBox()
					.get_Edge(6)
					.ToString()
					;
			}
			else if (name == "RightBottomPointOfBox") {
				result = true;
				value = this.GetConnectableBox()
					.get_Edge(7)
					.ToString()
					;
			}
			#endregion
		}
		#endregion
		GC.KeepAlive(this);//\050IDisposableオブジェクトをスタックに確定するため。\051
		return result;
	}
	/// <summary>
	/// 検索に渡されたパラメータをもとにリニア吹出口を検索。
	/// </summary>
	/// <param name="name">パラメータ名。</param>
	/// <param name="value">値。</param>
	/// <returns>検索成功ならTrue,失敗ならFalse。</returns>
	private bool GetLinerSearchPoint(string name, ref string value) {
		bool result = false;
		double boxHeight = StringConvert.ToDouble(this.GetPropertyValue("ボックス高さ"));
		#if	_MODIFY_MINHEIGHT_OF_SIDE_
		double boxHeightSize = StringConvert.ToDouble(this.GetPropertyValue("ボックス高さサイズ(側面)"));
		if (boxHeight < boxHeightSize) {
			boxHeight = boxHeightSize;
		}
		#endif//\043\043if\040_MODIFY_MINHEIGHT_OF_SIDE_
		double length = StringConvert.ToDouble(this.GetPropertyValue("長さ"));
		double boxWidth = StringConvert.ToDouble(this.GetPropertyValue("ボックスの幅"));
		double boxLength = StringConvert.ToDouble(this.GetPropertyValue("ボックス横サイズ(天端)"));
		if (this.IsLinear2()) {
			boxWidth = StringConvert.ToDouble(this.GetPropertyValue("幅"));
		}
		double faceWidth = StringConvert.ToDouble(this.GetPropertyValue("FW(外枠の横)"));
		double faceHeight = StringConvert.ToDouble(this.GetPropertyValue("FH(外枠の縦)"));
		double faceDepth = StringConvert.ToDouble(this.GetPropertyValue("FD(外枠の厚み)"));
		Rectangle lower = new Rectangle();
		Point normalVector = this.PartsAlignmentInfo.Normal * boxHeight;
		lower.Center = this.PartsAlignmentInfo.Point + normalVector;
		lower.Normal = this.PartsAlignmentInfo.Normal;
		lower.Vector = this.PartsAlignmentInfo.Vector;
		lower.Width = boxLength;
		lower.Height = boxWidth;
		Rectangle upper = new Rectangle();
		upper.Center = this.PartsAlignmentInfo.Point;
		upper.Normal = this.PartsAlignmentInfo.Normal;
		upper.Vector = this.PartsAlignmentInfo.Vector;
		upper.Height = faceHeight * 2d + boxWidth;
		upper.Width = faceWidth * 2d + length;
		Rectangle lower2 = upper.Clone();
		{
			Point m = this.PartsAlignmentInfo.Normal * faceDepth;
			lower2.Center -= m;
		}
		double center = boxHeightSize + boxHeight;
		Point leftCenterPoint = this.PartsAlignmentInfo.Point
			+ this.PartsAlignmentInfo.YVector * boxWidth * 0.5d
			+ this.PartsAlignmentInfo.Normal * center * 0.5d
			;
		Point actualRightPoint = this.PartsAlignmentInfo.YVector * boxWidth * 0.5d;
		Point rightCenterPoint = this.PartsAlignmentInfo.Point
			- actualRightPoint
			+ this.PartsAlignmentInfo.Normal * center * 0.5d
			;
		double chordLength = length + boxLength;
		Point leftLeftPoint = leftCenterPoint - this.PartsAlignmentInfo.Vector * chordLength * 0.125d;
		Point leftRightPoint = leftCenterPoint + this.PartsAlignmentInfo.Vector * chordLength * 0.125d;
		Point rightLeftPoint = rightCenterPoint - this.PartsAlignmentInfo.Vector * chordLength * 0.125d;
		Point rightRightPoint = rightCenterPoint + this.PartsAlignmentInfo.Vector * chordLength * 0.125d;
		PointArray lowerPointArray = lower.GetEdgePointArray();
		PointArray lower2PointArray = lower2.GetEdgePointArray();
		PointArray upperPointArray = upper.GetEdgePointArray();
		double parameter = StringConvert.GetParameterBracketToDouble(name, 0);
		#region "長方形の場合"
		if (name == "RightTopPointOfFace") {
			result = true;
			value = upperPointArray[0].ToString();
		}
		else if (name == "LeftTopPointOfFace") {
			result = true;
			value = upperPointArray[1].ToString();
		}
		else if (name == "LeftBottomPointOfFace") {
			result = true;
			value = upperPointArray[2].ToString();
		}
		else if (name == "RightBottomPointOfFace") {
			result = true;
			value = upperPointArray[3].ToString();
		}
		else if (name == "RightTopPointOfLower") {
			result = true;
			value = lower2PointArray[0].ToString();
		}
		else if (name == "LeftTopPointOfLower") {
			result = true;
			value = lower2PointArray[1].ToString();
		}
		else if (name == "LeftBottomPointOfLower") {
			result = true;
			value = lower2PointArray[2].ToString();
		}
		else if (name == "RightBottomPointOfLower") {
			result = true;
			value = lower2PointArray[3].ToString();
		}
		else if (name.StartsWith("OnLineTopOfUpper")) {
			Point end = upperPointArray[1];
			result = true;
			value = Line.Lerp(upperPointArray[0], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineLeftOfUpper")) {
			Point end = upperPointArray[2];
			result = true;
			value = Line.Lerp(upperPointArray[1], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineBottomOfUpper")) {
			Point end = upperPointArray[3];
			result = true;
			value = Line.Lerp(upperPointArray[2], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineRightOfUpper")) {
			Point end = upperPointArray[0];
			result = true;
			value = Line.Lerp(upperPointArray[3], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineTopOfLower")) {
			Point end = lower2PointArray[1];
			result = true;
			value = Line.Lerp(lower2PointArray[0], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineLeftOfLower")) {
			Point end = lower2PointArray[2];
			result = true;
			value = Line.Lerp(lower2PointArray[1], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineBottomOfLower")) {
			Point end = lower2PointArray[3];
			result = true;
			value = Line.Lerp(lower2PointArray[2], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineRightOfLower")) {
			Point end = lower2PointArray[0];
			result = true;
			value = Line.Lerp(lower2PointArray[3], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineRightTopUpperToLower")) {
			Point end = lower2PointArray[0];
			result = true;
			value = Line.Lerp(upperPointArray[0], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineLeftTopUpperToLower")) {
			Point end = lower2PointArray[1];
			result = true;
			value = Line.Lerp(upperPointArray[1], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineLeftBottomUpperToLower")) {
			Point end = lower2PointArray[2];
			result = true;
			value = Line.Lerp(upperPointArray[2], end, parameter).ToString();
		}
		else if (name.StartsWith("OnLineRightBottomUpperToLower")) {
			Point end = lower2PointArray[3];
			result = true;
			value = Line.Lerp(upperPointArray[3], end, parameter).ToString();
		}
		#endregion
		#region "相対座標を指定した場合"
		else if (this.IsLinear()) {
			if (name == "RightTopPointOfBox") {
				result = true;
				value = lowerPointArray[0].ToString();
			}
			else if (name == "LeftTopPointOfBox") {
				result = true;
				value = lowerPointArray[1].ToString();
			}
			else if (name == "LeftBottomPointOfBox") {
				result = true;
				value = lowerPointArray[2].ToString();
			}
			else if (name == "RightBottomPointOfBox") {
				result = true;
				value = lowerPointArray[3].ToString();
			}
			else if (name == "LeftPointOfBoxLeft") {
				result = true;
				value = leftLeftPoint.ToString();
			}
			else if (name == "CenterPointOfBoxLeft") {
				result = true;
				value = leftCenterPoint.ToString();
			}
			else if (name == "RightPointOfBoxLeft") {
				result = true;
				value = leftRightPoint.ToString();
			}
			else if (name == "LeftPointOfBoxRight") {
				result = true;
				value = rightLeftPoint.ToString();
			}
			else if (name == "CenterPointOfBoxRight") {
				result = true;
				value = rightCenterPoint.ToString();
			}
			else if (name == "RightPointOfBoxRight") {
				result = true;
				value = rightRightPoint.ToString();
			}
			else if (name.StartsWith("CenterLineOf")) {
				result = true;
				double parameter2 = StringConvert.GetParameterBracketToDouble(name, 0);
				Box box = this.GetConnectableBox();
				Point point = new Point();
				if (name.StartsWith("CenterLineOfVerticalFront")) {
					Point start = box.get_EdgeLine(2).Middle;
					Point end = box.get_EdgeLine(6).Middle;
					Line line = new Line(start, end);
					point = line.Lerp(parameter2);
				}
				else if (name.StartsWith("CenterLineOfFront")) {
					Point start = box.get_EdgeLine(10).Middle;
					Point end = box.get_EdgeLine(11).Middle;
					Line line = new Line(start, end);
					point = line.Lerp(parameter2);
				}
				else if (name.StartsWith("CenterLineOfVerticalBack")) {
					Point start = box.get_EdgeLine(0).Middle;
					Point end = box.get_EdgeLine(4).Middle;
					Line line = new Line(start, end);
					point = line.Lerp(parameter2);
				}
				else if (name.StartsWith("CenterLineOfBack")) {
					Point start = box.get_EdgeLine(8).Middle;
					Point end = box.get_EdgeLine(9).Middle;
					Line line = new Line(start, end);
					point = line.Lerp(parameter2);
				}
				value = point.ToString();
			}
			else if (name == "BoxTopHeight") {
				result = true;
				value = boxHeight.ToString();
			}
		}
		#endregion
		GC.KeepAlive(this);//\050IDisposableオブジェクトをスタックに確定するため。\051
		return result;
	}
	#endif//\043\043if\040_MODIFY_ON_LINE_AND_LINE_SYMBOL_DICISION_
	#endregion
}
