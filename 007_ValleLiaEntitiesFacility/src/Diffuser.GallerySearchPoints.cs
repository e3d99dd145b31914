/*
 * Registers snap points for a gallery-type diffuser, using its properties to build two parallel
 * rectangles: a back face and a front face offset by the frame thickness. Each rectangle's four
 * corners and four edges are added to the search points, followed by the four edges that join
 * matching corners of the two faces. The method reads the property values and the alignment point,
 * normal and vector held on the part, and writes only into the points collection passed to it. The
 * nested parameter class stores box sizes and insulation settings and copies them field by field.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using System.Runtime.Serialization.Formatters.Binary;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;

namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 吹き出し口を表現したクラスです。
    /// </summary>
    public partial class Diffuser : DuctParts, IMeasure
    	, IUseSymbolRatioByViewScale
        , IDordeNoExport
        , ISmokeExhaustDiffuser
    {
        /// <summary>
        /// Adds 20 named entries to points in a fixed order: 4 back corners, 4 front corners, 4
        /// back edges, 4 front edges and 4 connecting edges.
        /// </summary>
        private void CreateGallerySearchPoints(
            ref SearchPoints points
            , IDrawingSurface drawingSurface
            )
        {
            //外枠の右下
            Point downlight;
            Point nextdownlight;
            //外枠の右上
            Point uplight;
            Point nextuplight;
            //外枠の左下
            Point downleft;
            Point nextdownleft;
            //外枠の左上
            Point upleft;
            Point nextupleft;

            // Holds the chamber height by default, but Gallery2 replaces it with the "高さ" property
            // below. It sets both the rectangle width and how far the centre sits from the
            // alignment point.
            var chamberHeight = StringConvert.ToDouble(GetPropertyValue("チャンバー高さ"));

            var faceFW = StringConvert.ToDouble(this.GetPropertyValue("FW(外枠の横)"));
            var faceFH = StringConvert.ToDouble(this.GetPropertyValue("FH(外枠の縦)"));
            var faceFD = StringConvert.ToDouble(this.GetPropertyValue("FD(外枠の厚み)"));

            Rectangle lineBackRec = new Rectangle();
            // Adds 60 to the chamber length, so a chamber length of 500 gives a rectangle height
            // of 560.
            lineBackRec.Height = (StringConvert.ToDouble(GetPropertyValue("チャンバー長さ")) + 60);

            // For Gallery2, the rectangle height comes from "幅" plus the frame width on both
            // sides. For example, 幅 400 with FW 20 gives a height of 440.
            if (IsGallery2())
            {
                chamberHeight = StringConvert.ToDouble(GetPropertyValue("高さ"));
                lineBackRec.Height = (StringConvert.ToDouble(GetPropertyValue("幅")) + (faceFW * 2));
            }

            // Adds the frame height on both sides to the chamber height. For example, FH 30 with a
            // chamber height of 200 gives a width of 260.
            lineBackRec.Width = (faceFH * 2) + chamberHeight;

            // Places the centre half the chamber height along the alignment normal, so that with a
            // height of 200 the centre is 100 from the alignment point.
            lineBackRec.Center = PartsAlignmentInfo.Point + ((PartsAlignmentInfo.Normal * chamberHeight) * 0.5);
            // Swaps the axes so that the rectangle's normal is the part's direction vector and its
            // in-plane vector is the reversed part normal.
            lineBackRec.Normal = PartsAlignmentInfo.Vector;
            lineBackRec.Vector = -PartsAlignmentInfo.Normal;
            Rectangle lineFrontRec = lineBackRec;
            // Moves the front face back by the frame thickness FD along the part vector, so the
            // two rectangles are parallel and FD apart.
            lineFrontRec.Center -= PartsAlignmentInfo.Vector * faceFD;
            
            // Each name is paired with the corner at the same index returned by GetEdgePointArray,
            // so the order of the names must match the order of the corners.
            String[] backPoNames ={
            "RightTopPointOfFace","LeftTopPointOfFace"
            ,"LeftBottomPointOfFace","RightBottomPointOfFace"
            };
            
            String[] frontPoNames ={
            "RightTopPointOfLower","LeftTopPointOfLower"
            ,"LeftBottomPointOfLower","RightBottomPointOfLower"
            };
            
            PointArray backPoints = lineBackRec.GetEdgePointArray();
            PointArray frontPoints = lineFrontRec.GetEdgePointArray();
            
            for (int pn = 0; pn < 4; pn++)
            {
                var po = backPoints[pn];
                points.AddPoint(backPoNames[pn], po, drawingSurface);
            }

            for (int pn = 0; pn < 4; pn++)
            {
                var fpo = frontPoints[pn];
                points.AddPoint(frontPoNames[pn], fpo, drawingSurface);
            }

            // Adds the four back-face edges, each running between consecutive corners: 0–1 top,
            // 1–2 left, 2–3 bottom and 3–0 right.
            upleft = backPoints[1];
            downleft = backPoints[0];
            var faceLine1 = new Line(downleft, upleft);
            points.AddOnLine("OnLineTopOfUpper", faceLine1, drawingSurface);

            nextupleft = backPoints[2];
            nextdownleft = backPoints[1];
            var faceLine2 = new Line(nextdownleft, nextupleft);
            points.AddOnLine("OnLineLeftOfUpper", faceLine2, drawingSurface);

            nextdownlight = backPoints[3];
            nextuplight = backPoints[2];
            var faceLine3 = new Line(nextuplight, nextdownlight);
            points.AddOnLine("OnLineBottomOfUpper", faceLine3, drawingSurface);

            uplight = backPoints[0];
            downlight = backPoints[3];
            var faceLine4 = new Line(downlight, uplight);
            points.AddOnLine("OnLineRightOfUpper", faceLine4, drawingSurface);


            // Adds the front-face edges using the same corner pairs and side names as the back
            // face.
            upleft = frontPoints[1];
            downleft = frontPoints[0];
            var faceLine11 = new Line(downleft, upleft);
            points.AddOnLine("OnLineTopOfLower", faceLine11, drawingSurface);

            nextupleft = frontPoints[2];
            nextdownleft = frontPoints[1];
            var faceLine12 = new Line(nextdownleft, nextupleft);
            points.AddOnLine("OnLineLeftOfLower", faceLine12, drawingSurface);

            nextdownlight = frontPoints[3];
            nextuplight = frontPoints[2];
            var faceLine13 = new Line(nextuplight, nextdownlight);
            points.AddOnLine("OnLineBottomOfLower", faceLine13, drawingSurface);

            uplight = frontPoints[0];
            downlight = frontPoints[3];
            var faceLine14 = new Line(downlight, uplight);
            points.AddOnLine("OnLineRightOfLower", faceLine14, drawingSurface);

            // Joins each back corner to the front corner at the same index, forming the four edges
            // that run through the thickness.
            Point linkLightUp = frontPoints[0];
            Point linkLightDown = backPoints[0];
            var linkLine1 = new Line(linkLightDown, linkLightUp);
            points.AddOnLine("OnLineRightTopUpperToLower", linkLine1, drawingSurface);

            Point linkLeftUp = frontPoints[1];
            Point linkLeftDown = backPoints[1];
            var linkLine2 = new Line(linkLeftDown, linkLeftUp);
            points.AddOnLine("OnLineLeftTopUpperToLower", linkLine2, drawingSurface);

            Point linkleftbackUp = frontPoints[2];
            Point linkleftbackDown = backPoints[2];
            var linkLine3 = new Line(linkleftbackDown, linkleftbackUp);
            points.AddOnLine("OnLineLeftBottomUpperToLower", linkLine3, drawingSurface);

            Point linkrightbattomUp = frontPoints[3];
            Point linkrightbattomDown = backPoints[3];
            var linkLine4 = new Line(linkrightbattomDown, linkrightbattomUp);
            points.AddOnLine("OnLineRightBottomUpperToLower", linkLine4, drawingSurface);

            // Keeps this instance reachable until this point.
            GC.KeepAlive(this);
        }

		/// <summary>
		/// 吹出し口の横幅・奥行長さ・高さ等の箱の形状を表現するパラメータです。
		/// </summary>
		class WithBoxParameters
		{
			/// <summary>
			/// 断熱する時の断熱材の厚さ
			/// </summary>
			public double InsulationThickness;

			/// <summary>
			/// 外側断熱の時はtrue、内側断熱の時はfalse。
			/// </summary>
			public bool IsInsulationOuter;
			
			/// <summary>
			/// 最後のEditCadItem()による編集で設定のあった吹出し口の横幅[mm]。
			/// </summary>
			public double WidthSizeL;

			/// <summary>
			/// 最後のEditCadItem()による編集で設定のあった吹出し口の奥行長さ[mm]。
			/// </summary>
			public double HeightSizeW;

			/// <summary>
			/// 最後のEditCadItem()による編集で設定のあった吹出し口の高さ[mm]。
			/// </summary>
			public double DepthSizeH;

			/// <summary>
			/// 断熱する時はtrue、しない時はfalsse。
			/// </summary>
			public bool IsInsulationEnabled
			{
				// Insulation counts as enabled whenever the thickness is non-zero.
				get
				{
					return InsulationThickness != 0;
				}
				set
				{
					// Setting this to true always sets the thickness to 25 and overwrites any
					// earlier value, while setting it to false sets the thickness to 0.
					if (value)
						InsulationThickness = 25;
					else
						InsulationThickness = 0;
				}
			}

			/// <summary>
			/// パラメータをコピーします。
			/// </summary>
			public void Copy(WithBoxParameters source)
			{
                // Copies all five fields, so this instance matches the source afterwards.
                this.InsulationThickness = source.InsulationThickness;
                this.IsInsulationOuter = source.IsInsulationOuter;
				this.WidthSizeL = source.WidthSizeL;
                this.HeightSizeW = source.HeightSizeW;
                this.DepthSizeH = source.DepthSizeH;
			}

			/// <summary>
			/// Builds a new instance and fills it through Copy, so adding a field later only
			/// requires a change in Copy.
			/// </summary>
			public Diffuser.WithBoxParameters Clone()
			{
				Diffuser.WithBoxParameters parameters = new Diffuser.WithBoxParameters();
				parameters.Copy(this);
				return parameters;
			}
		}
    }
}
