/*
 * Turns the parsed point list orgpoints into drawing entities. The points are first scaled to
 * millimeters into points. Then come line or arrow segments, a filled closed polyline when
 * painting is set, and, for each point, a marker and an index label as the panel settings ask.
 */
using System;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.General;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// DrawPointArray の描画部分です。
	/// </summary>
	public partial class DrawPointArray
	{
		/// <summary>
		/// DoDraw: 解析した点列を、パネルの設定どおりに図形として作成します。
		/// </summary>
		private void DoDraw()
		{
			//------------------------------
			// 単位の変換（メートルはミリメートルへ）
			//------------------------------
			double scale = inMillMeter ? 1.0 : 1000.0;
			// Because points is rebuilt from orgpoints on every call, repeated draws never apply
			// the scale twice.
			points = new PointArray();
			foreach(Point point in orgpoints)
			{
				points.Add(point * scale);
			}

			//------------------------------
			// 線（閉じる場合は最後の点から最初の点へも）
			//------------------------------
			if(linePanel.UseLine && points.Count > 1)
			{
				PointArray linePoints = points.Clone();
				if(linePanel.Closed)
				{
					linePoints.Add(points[0]);
				}
				// With n points, an open run gives n-1 segments and a closed run gives n. For
				// example, 3 closed points give segments 0-1, 1-2 and 2-0.
				for(int index = 0; index + 1 < linePoints.Count; index++)
				{
					if(linePanel.ShowArrow)
					{
						CreateArrowEntities(linePoints, index);
					}
					else
					{
						CreateLineEntity(linePoints, index);
					}
				}

				// 塗り（閉じた点列のときだけ None 以外になる）
				if(linePanel.Paint != PaintFlags.None)
				{
					Polyline polyline = (Polyline)CreateEntity(typeof(Polyline));
					SetCommonEntityProperties(polyline);
					polyline.Paint = linePanel.Paint;
					polyline.Closed = true;
					polyline.ClearPoints();
					foreach(Point point in points)
					{
						polyline.Add(point);
					}
				}
			}

			//------------------------------
			// 点と順番
			//------------------------------
			for(int index = 0; index < points.Count; index++)
			{
				if(linePanel.AlwaysValvavan)
				{
					CreateValvavanEntity(points[index]);
				}
				if(panel.ShowValvavanOrder)
				{
					CreateTextEntity(points[index], index.ToString());
				}
			}
		}
	}
}
