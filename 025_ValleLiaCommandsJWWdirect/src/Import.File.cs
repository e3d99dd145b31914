using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using Layout = ValleLia.Drawing.Layout;
using Calc = ValleLia.Math.Calc;
using Message = ValleLia.Application.Message;
using Line = ValleLia.Entities.General.Line;
using Arc = ValleLia.Entities.General.Arc;
using Circle = ValleLia.Entities.General.Circle;
using EllipseArc = ValleLia.Entities.General.EllipseArc;
using Ellipse = ValleLia.Entities.General.Ellipse;
using PointEntity = ValleLia.Entities.General.Point;
using Text = ValleLia.Entities.General.Text;
using PaintArea = ValleLia.Entities.General.PaintArea;

namespace ValleLia.Commands.JWWdirect
{
    /// <summary>
    /// Reading the file: the settings dialog (none when the file is opened, or in an external run),
    /// then one entity of the drawing for each JWW record, on a layer named after the record's JWW
    /// layer group and layer, placed on the layout's paper (or in the chosen view, at the scale) at
    /// the origin.
    /// </summary>
    public partial class Import
    {
        /// <summary>Sides of the polygons that stand for filled circles, rings and ellipses.</summary>
        private const int SolidDivision = 72;

        /// <summary>How the export marks a text that stands for a picture.</summary>
        private const string ImageMark = "^@BM";

        private Point origin;
        private double importScale = 1;
        private bool createNewLayout;
        private Layout importLayout;

        /// <summary>Reads the file with no dialog, the settings as they stand; false when it cannot be read.</summary>
        private bool OpenFile(string path)
        {
            if (!ReadFile(path))
                return false;
            return CreateEntities();
        }

        /// <summary>
        /// Reads the file and, unless it is being opened, asks for the settings first (while the user
        /// picks an origin clickFlag is 1 and nothing is created yet); false when it cannot be read or
        /// the dialog is cancelled.
        /// </summary>
        private bool LoadFile(string path)
        {
            if (!ReadFile(path))
                return false;

            if (!openMode)
            {
                if (importSettingsDialog == null)
                {
                    importSettingsDialog = new ImportSettingsDialog();
                    importSettingsDialog.OriginClick += buttonOrigin_Click;
                    importSettingsDialog.FormClosed += ImportSettingsDialog_FormClosed;
                    SetImportSettingsDialog(importSettingsDialog);
                }
                System.Windows.Forms.DialogResult result = ModalDialog.Show(importSettingsDialog);
                if (clickFlag == 1)
                    return true;
                if (result != System.Windows.Forms.DialogResult.OK)
                    return false;
                SaveSettings(importSettingsDialog);
                TakeSettings(importSettingsDialog);
            }
            return CreateEntities();
        }

        private bool ReadFile(string path)
        {
            filePath = path;
            fileFullName = Path.GetFullPath(path);
            directoryName = Path.GetDirectoryName(fileFullName);
            layerFileFullName = Path.GetFileName(fileFullName);
            jss = new JWWSystemServices();
            patternIDs.Clear();
            layerIDs.Clear();
            try
            {
                if (jss.Load(fileFullName))
                    return true;
                errorBuffer.Add(fileFullName);
            }
            catch (Exception ex)
            {
                errorBuffer.Add(ex.Message);
            }
            if (!IsExternalRun)
                Message.Error(String.Join("\n", ToArray(errorBuffer)));
            return false;
        }

        private static string[] ToArray(System.Collections.Specialized.StringCollection strings)
        {
            string[] array = new string[strings.Count];
            strings.CopyTo(array, 0);
            return array;
        }

        private void TakeSettings(ImportSettingsDialog dialog)
        {
            layerOn = dialog.LayerOn;
            viewFit = dialog.ViewFit;
            colorByLayer = dialog.ColorByLayer;
            colorByPrint = dialog.ColorByPrint;
            isPaintSolid = dialog.IsPaintSolid;
            usePolyline = dialog.UsePolyline;
            simplifyPolyline = dialog.SimplifyPolyline;
            createNewLayout = dialog.CreateNewLayout;
            origin = dialog.Origin;
            if (dialog.SurfaceView)
            {
                spaceFlag = 1;
                importViewportName = null;
            }
            else
            {
                spaceFlag = 0;
                importViewportName = dialog.ViewportName;
            }
            // Into a view the paper millimetres become model lengths at the file's scale, or at
            // the scale given.
            scaleArg.Scale = dialog.CheckScale ? dialog.Scale : jss.LayerGroups[0].Scale;
        }

        /// <summary>Creates the entities of every record, groups them when composition is on.</summary>
        private unsafe bool CreateEntities()
        {
            if (spaceFlag == 0 && importViewportName == null)
                importViewportName = viewportName;
            importScale = spaceFlag == 1 ? 1 : (scaleArg.Scale > 0 ? scaleArg.Scale : 1);
            importLayout = CurrentLayout;
            // Onto the paper of a new layout named after the file, when asked.
            if (spaceFlag == 1 && createNewLayout)
            {
                ValleLia.Entities.Drawing.Layout layoutEntity = (ValleLia.Entities.Drawing.Layout)CreateEntity(typeof(ValleLia.Entities.Drawing.Layout));
                layoutEntity.Name = Path.GetFileNameWithoutExtension(fileFullName);
                importLayout = Layouts[layoutEntity.ID];
            }
            layoutBasePoint = importLayout != null && spaceFlag == 1 ? importLayout.TransformOffset : Point.Empty;

            DbEntities entities = new DbEntities();
            List<JWWLine> lines = new List<JWWLine>();
            foreach (JWWEntity jwwEntity in jss.Entities)
            {
                JWWLine jwwLine = jwwEntity as JWWLine;
                if (usePolyline && jwwLine != null)
                {
                    if (!IsNotImportLayer(jwwLine))
                        lines.Add(jwwLine);
                }
                else
                    CreateEntity(jwwEntity, entities, null);
            }
            CreatePolylines(lines, entities);

            if (importSettingsDialog == null || importSettingsDialog.Composition)
                Grouping(entities);
            return true;
        }

        /// <summary>
        /// Lines of the same layer and pen that meet end to end become one polyline (closed when the
        /// chain comes back to its start); a line that meets none stays a line. With simplifyPolyline
        /// the points a polyline runs straight through are dropped.
        /// </summary>
        private unsafe void CreatePolylines(List<JWWLine> lines, DbEntities entities)
        {
            Dictionary<string, List<int>> ends = new Dictionary<string, List<int>>();
            for (int i = 0; i < lines.Count; ++i)
            {
                foreach (Point p in new[] { lines[i].StartPoint, lines[i].EndPoint })
                {
                    List<int> at;
                    string key = EndKey(lines[i], p);
                    if (!ends.TryGetValue(key, out at))
                        ends.Add(key, at = new List<int>());
                    at.Add(i);
                }
            }

            bool[] used = new bool[lines.Count];
            for (int i = 0; i < lines.Count; ++i)
            {
                if (used[i])
                    continue;
                used[i] = true;
                List<Point> chain = new List<Point> { lines[i].StartPoint, lines[i].EndPoint };
                // Forward from the end, then backward from the start.
                for (int side = 0; side < 2; ++side)
                {
                    while (true)
                    {
                        Point tip = side == 0 ? chain[chain.Count - 1] : chain[0];
                        int next = -1;
                        foreach (int j in ends[EndKey(lines[i], tip)])
                            if (!used[j])
                            {
                                next = j;
                                break;
                            }
                        if (next < 0)
                            break;
                        used[next] = true;
                        Point far = lines[next].StartPoint.IsNear(tip) ? lines[next].EndPoint : lines[next].StartPoint;
                        if (side == 0)
                            chain.Add(far);
                        else
                            chain.Insert(0, far);
                    }
                }

                if (chain.Count == 2)
                {
                    CreateEntity(lines[i], entities, null);
                    continue;
                }
                bool closed = chain[0].IsNear(chain[chain.Count - 1]);
                if (closed)
                    chain.RemoveAt(chain.Count - 1);
                if (simplifyPolyline)
                {
                    int before = chain.Count;
                    for (int k = chain.Count - 2; k >= 1; --k)
                        if (ValleLia.Math.Line.Distance(chain[k - 1], chain[k + 1], chain[k]) < 1e-6 &&
                            Point.Valvavan(chain[k] - chain[k - 1], chain[k + 1] - chain[k]) > 0)
                            chain.RemoveAt(k);
                    ++simplifyPolylineCount;
                    simplifyPolylinePointBeforeCount += before;
                    simplifyPolylinePointAfterCount += chain.Count;
                }

                ValleLia.Entities.General.Polyline polyline = (ValleLia.Entities.General.Polyline)CreateEntity(typeof(ValleLia.Entities.General.Polyline));
                foreach (Point p in chain)
                    polyline.Add(Place(p, null));
                polyline.Closed = closed;
                SetCommon(polyline, lines[i], entities);
            }
        }

        /// <summary>Lines join where they share layer, pen and an end point (to 1e-6).</summary>
        private static string EndKey(JWWLine line, Point p)
        {
            return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}:{5:F6},{6:F6}",
                line.GLayerID, line.LayerID, line.PenColor, line.PenStyle, line.PenWidth, p.X, p.Y);
        }

        /// <summary>A point of the file where it goes in the drawing: through the block, scaled, turned, moved to the origin.</summary>
        private unsafe Point Place(Point p, BlockInfo* pBlockInfo)
        {
            if (pBlockInfo != null)
                p = pBlockInfo->Transform(p);
            p = new Point(p.X * importScale, p.Y * importScale, 0);
            p = p * rotateArg.RotateMatrix;
            return p + origin + layoutBasePoint;
        }

        private unsafe double PlaceLength(double length, BlockInfo* pBlockInfo)
        {
            return length * importScale * (pBlockInfo != null ? pBlockInfo->Scale : 1);
        }

        /// <summary>A direction of the file (radians) in the drawing, in degrees.</summary>
        private unsafe double PlaceAngle(double radian, BlockInfo* pBlockInfo)
        {
            if (pBlockInfo != null)
                radian += pBlockInfo->Angle;
            return ValleLia.Math.Angle.ToDegree(radian) + rotateAngle;
        }

        /// <summary>The layer of a JWW layer: group name "-" layer name (¥ as space), in the file's layer group.</summary>
        private uint GetLayerID(JWWEntity jwwEntity)
        {
            int g = jwwEntity.GLayerID >= 0 && jwwEntity.GLayerID < 16 ? jwwEntity.GLayerID : 0;
            int l = jwwEntity.LayerID >= 0 && jwwEntity.LayerID < 16 ? jwwEntity.LayerID : 0;
            uint key = (uint)(g * 16 + l);
            uint id;
            if (layerIDs.TryGetValue(key, out id))
                return id;
            string name = StringConvert.ConvertYenToSpace(jss.LayerGroupNames[g] + "-" + jss.LayerNames[g][l]);
            id = GetLayerID(name, layerFileFullName, 7, 1, 1);
            if (layerOn)
            {
                layerMask.set_Display(id, true);
                layerMask.set_Search(id, true);
            }
            layerIDs.Add(key, id);
            return id;
        }

        /// <summary>The pen, layer and place (paper of the layout, or the view) every entity takes.</summary>
        private void SetCommon(CommonEntity entity, JWWEntity jwwEntity, DbEntities entities)
        {
            entity.LayerID = GetLayerID(jwwEntity);
            entity.PenColor = ConvertColor(jwwEntity.PenColor);
            entity.PenWidth = ConvertWidth(jwwEntity.PenWidth, jwwEntity.PenColor);
            entity.PenPattern = ConvertPattern(jwwEntity.PenStyle);
            if (spaceFlag == 1)
            {
                entity.LayoutID = importLayout != null ? importLayout.ID : 0;
            }
            else
            {
                entity.LayoutID = 0;
                entity.ViewportName = importViewportName;
            }
            entities.Add(entity);
        }

        private unsafe void CreateEntity(JWWLine jwwLine, DbEntities entities, BlockInfo* pBlockInfo)
        {
            Line line = (Line)CreateEntity(typeof(Line));
            line.StartPoint = Place(jwwLine.StartPoint, pBlockInfo);
            line.EndPoint = Place(jwwLine.EndPoint, pBlockInfo);
            SetCommon(line, jwwLine, entities);
        }

        private unsafe void CreateEntity(JWWArc jwwArc, DbEntities entities, BlockInfo* pBlockInfo)
        {
            Point center = Place(jwwArc.CenterPoint, pBlockInfo);
            double radius = PlaceLength(jwwArc.Radius, pBlockInfo);
            double oblique = PlaceAngle(jwwArc.obliqueAngle, pBlockInfo);
            Point vector = new Point(System.Math.Cos(Angle.ToRadian(oblique)), System.Math.Sin(Angle.ToRadian(oblique)), 0);
            bool whole = jwwArc.CircleFlag == 1 || Calc.IsNearValue(System.Math.Abs(jwwArc.SweepAngle), Angle.ToRadian(360.0));

            if (Calc.IsNearValue(jwwArc.radiusRatio, 1.0))
            {
                if (whole)
                {
                    Circle circle = (Circle)CreateEntity(typeof(Circle));
                    circle.Normal = Point.ZVector;
                    circle.Vector = vector;
                    circle.CenterPoint = center;
                    circle.Radius = radius;
                    SetCommon(circle, jwwArc, entities);
                }
                else
                {
                    Arc arc = (Arc)CreateEntity(typeof(Arc));
                    arc.Normal = Point.ZVector;
                    arc.Vector = vector;
                    arc.CenterPoint = center;
                    arc.Radius = radius;
                    double start = jwwArc.SweepAngle < 0 ? jwwArc.StartAngle + jwwArc.SweepAngle : jwwArc.StartAngle;
                    arc.StartAngle = Angle.Revise360(Angle.ToDegree(start));
                    arc.SweepAngle = Angle.ToDegree(System.Math.Abs(jwwArc.SweepAngle));
                    SetCommon(arc, jwwArc, entities);
                }
                return;
            }

            ValleLia.Math.EllipseArc shape = new ValleLia.Math.EllipseArc();
            shape.Normal = Point.ZVector;
            shape.Vector = vector;
            shape.Center = center;
            shape.XRadius = radius;
            shape.YRadius = radius * jwwArc.radiusRatio;
            EllipseArc ellipseArc;
            if (whole)
            {
                ellipseArc = (Ellipse)CreateEntity(typeof(Ellipse));
            }
            else
            {
                ellipseArc = (EllipseArc)CreateEntity(typeof(EllipseArc));
                ConvertEllipseArc(ref shape, jwwArc.StartAngle, jwwArc.SweepAngle);
            }
            ellipseArc.Normal = Point.ZVector;
            ellipseArc.Vector = vector;
            ellipseArc.CenterPoint = center;
            ellipseArc.RadiusX = shape.XRadius;
            ellipseArc.RadiusY = shape.YRadius;
            if (!whole)
            {
                ellipseArc.StartAngle = shape.StartAngle;
                ellipseArc.SweepAngle = shape.SweepAngle;
            }
            SetCommon(ellipseArc, jwwArc, entities);
        }

        private unsafe void CreateEntity(JWWPoint jwwPoint, DbEntities entities, BlockInfo* pBlockInfo)
        {
            PointEntity point = (PointEntity)CreateEntity(typeof(PointEntity));
            point.Location = Place(jwwPoint.PositionPoint, pBlockInfo);
            SetCommon(point, jwwPoint, entities);
        }

        /// <summary>
        /// The text keeps its start (the lower left of its first character) where the file has it:
        /// its base point is the point of the text box that the base position names.
        /// </summary>
        private unsafe void CreateEntity(JWWText jwwText, DbEntities entities, BlockInfo* pBlockInfo)
        {
            if (jwwText.String != null && jwwText.String.StartsWith(ImageMark))
            {
                CreateImage(jwwText, entities, pBlockInfo);
                return;
            }
            string s = jwwText.String;
            DeleteMark(ref s);
            if (String.IsNullOrEmpty(s))
                return;

            Point start = Place(jwwText.StartPoint, pBlockInfo);
            Point end = Place(jwwText.EndPoint, pBlockInfo);
            double height = PlaceLength(jwwText.Height, pBlockInfo);
            double angle = PlaceAngle(Angle.ToRadian(jwwText.Angle), pBlockInfo);
            Point along = new Point(System.Math.Cos(Angle.ToRadian(angle)), System.Math.Sin(Angle.ToRadian(angle)), 0);
            Point up = new Point(-along.Y, along.X, 0);
            double length = Point.Valvavan(along, end - start);

            Alignment alignment = SetTextBaseAlignment(jwwText.BaseSit);
            int place = (int)Setting.Plain(alignment);
            Point basePoint = start + along * (length * 0.5 * (place % 3)) + up * (height * 0.5 * (place / 3));

            Text text = (Text)CreateEntity(typeof(Text));
            text.StringFormat = s;
            if (!String.IsNullOrEmpty(jwwText.FontName))
                text.FontName = jwwText.FontName;
            text.Size = height;
            if (jwwText.Height > 0 && jwwText.Width > 0)
                text.FontRatio = jwwText.Width / jwwText.Height;
            text.BaseAlignment = alignment;
            text.Angle = angle;
            text.BasePoint = basePoint;
            SetCommon(text, jwwText, entities);
        }

        /// <summary>
        /// A picture the export wrote as a text "^@BM" name, width, height, clip x, clip y, clip width,
        /// angle: its lower left corner at the text's start. The picture is the one kept in the file
        /// for a "%temp%" name, else the file of that name beside the drawing; a picture that cannot be
        /// found is left out. The clip is not taken: the whole picture is placed.
        /// </summary>
        private unsafe void CreateImage(JWWText jwwText, DbEntities entities, BlockInfo* pBlockInfo)
        {
            string[] fields = jwwText.String.Substring(ImageMark.Length).Split(',');
            double width, height, angle;
            System.Globalization.CultureInfo c = System.Globalization.CultureInfo.InvariantCulture;
            if (fields.Length < 7 || !Double.TryParse(fields[1], System.Globalization.NumberStyles.Float, c, out width) ||
                !Double.TryParse(fields[2], System.Globalization.NumberStyles.Float, c, out height) ||
                !Double.TryParse(fields[6], System.Globalization.NumberStyles.Float, c, out angle))
                return;

            System.Drawing.Image bitmap = null;
            const string temp = "%temp%";
            if (fields[0].StartsWith(temp))
                bitmap = jss.Images[fields[0].Substring(temp.Length)];
            else
            {
                string path = Path.Combine(directoryName, fields[0]);
                if (File.Exists(path))
                    bitmap = new System.Drawing.Bitmap(new MemoryStream(File.ReadAllBytes(path)));
            }
            if (bitmap == null)
                return;

            Point start = Place(jwwText.StartPoint, pBlockInfo);
            double a = Angle.ToRadian(PlaceAngle(Angle.ToRadian(angle), pBlockInfo));
            Point along = new Point(System.Math.Cos(a), System.Math.Sin(a), 0);
            Point up = new Point(-along.Y, along.X, 0);
            width = PlaceLength(width, pBlockInfo);
            height = PlaceLength(height, pBlockInfo);

            ValleLia.Entities.General.Image image = (ValleLia.Entities.General.Image)CreateEntity(typeof(ValleLia.Entities.General.Image));
            image.Bitmap = bitmap;
            image.Lock = false;
            image.Normal = Point.ZVector;
            image.Vector = along;
            image.Width = width;
            image.Height = height;
            image.BasePoint = start + along * (width * 0.5) + up * (height * 0.5);
            SetCommon(image, jwwText, entities);
        }

        /// <summary>The pen of a fill: the palette colour nearest its own colour, or the pen's colour.</summary>
        private short SolidColor(JWWEntity jwwEntity, int color)
        {
            if (jwwEntity.PenColor == 10 && !colorByLayer)
                return (short)Colors.NearIndexOf((byte)(color & 0xff), (byte)((color >> 8) & 0xff), (byte)((color >> 16) & 0xff));
            return ConvertColor(jwwEntity.PenColor);
        }

        /// <summary>
        /// A fill: solid when isPaintSolid is set, else a fill the export wrote with pen 10 (semi
        /// transparent ones) comes back semi transparent.
        /// </summary>
        private PaintFlags SolidPaint(JWWEntity jwwEntity)
        {
            return !isPaintSolid && jwwEntity.PenColor == 10 ? PaintFlags.SemiTransparency : PaintFlags.Paint;
        }

        private unsafe void CreatePaintArea(JWWEntity jwwEntity, int color, List<Point> points, DbEntities entities)
        {
            // Repeated corners (a triangle repeats its third) are one corner.
            List<Point> corners = new List<Point>();
            foreach (Point p in points)
                if (corners.Count == 0 || !corners[corners.Count - 1].IsNear(p))
                    corners.Add(p);
            if (corners.Count > 1 && corners[0].IsNear(corners[corners.Count - 1]))
                corners.RemoveAt(corners.Count - 1);
            if (corners.Count < 3)
                return;

            PaintArea paintArea = (PaintArea)CreateEntity(typeof(PaintArea));
            foreach (Point p in corners)
                paintArea.AddPoint(p, false);
            paintArea.Paint = SolidPaint(jwwEntity);
            SetCommon(paintArea, jwwEntity, entities);
            paintArea.PenColor = SolidColor(jwwEntity, color);
        }

        private unsafe void CreateEntity(JWWSolid jwwSolid, DbEntities entities, BlockInfo* pBlockInfo)
        {
            List<Point> points = new List<Point>();
            points.Add(Place(jwwSolid.StartPoint, pBlockInfo));
            points.Add(Place(jwwSolid.EndPoint, pBlockInfo));
            points.Add(Place(jwwSolid.Point2, pBlockInfo));
            points.Add(Place(jwwSolid.Point3, pBlockInfo));
            CreatePaintArea(jwwSolid, jwwSolid.Color, points, entities);
        }

        /// <summary>The points of an (elliptic) arc of the file, placed, from start over sweep (radians).</summary>
        private unsafe List<Point> ArcPoints(JWWArc jwwArc, double radius, double start, double sweep, BlockInfo* pBlockInfo)
        {
            List<Point> points = new List<Point>();
            int n = System.Math.Max(2, (int)System.Math.Ceiling(SolidDivision * System.Math.Abs(sweep) / (2 * System.Math.PI)));
            double c = System.Math.Cos(jwwArc.obliqueAngle), s = System.Math.Sin(jwwArc.obliqueAngle);
            for (int i = 0; i <= n; ++i)
            {
                double a = start + sweep * i / n;
                double x = radius * System.Math.Cos(a), y = radius * jwwArc.radiusRatio * System.Math.Sin(a);
                points.Add(Place(new Point(jwwArc.CenterPoint.X + x * c - y * s, jwwArc.CenterPoint.Y + x * s + y * c, 0), pBlockInfo));
            }
            return points;
        }

        private unsafe void CreateEntity(JWWCircleSolid jwwCircleSolid, DbEntities entities, BlockInfo* pBlockInfo)
        {
            if (Calc.IsNearValue(jwwCircleSolid.radiusRatio, 1.0) && Calc.IsNearValue(System.Math.Abs(jwwCircleSolid.SweepAngle), Angle.ToRadian(360.0)))
            {
                Circle circle = (Circle)CreateEntity(typeof(Circle));
                circle.Normal = Point.ZVector;
                circle.Vector = Point.XVector;
                circle.CenterPoint = Place(jwwCircleSolid.CenterPoint, pBlockInfo);
                circle.Radius = PlaceLength(jwwCircleSolid.Radius, pBlockInfo);
                circle.Paint = PaintFlags.PaintPitch;
                SetCommon(circle, jwwCircleSolid, entities);
                circle.PenColor = SolidColor(jwwCircleSolid, jwwCircleSolid.Color);
                return;
            }
            // A filled ellipse or sector: the centre and the arc.
            List<Point> points = ArcPoints(jwwCircleSolid, jwwCircleSolid.Radius, jwwCircleSolid.StartAngle, jwwCircleSolid.SweepAngle, pBlockInfo);
            if (!Calc.IsNearValue(System.Math.Abs(jwwCircleSolid.SweepAngle), Angle.ToRadian(360.0)))
                points.Insert(0, Place(jwwCircleSolid.CenterPoint, pBlockInfo));
            CreatePaintArea(jwwCircleSolid, jwwCircleSolid.Color, points, entities);
        }

        /// <summary>A ring: the outer arc out and the inner arc back.</summary>
        private unsafe void CreateEntity(JWWCirRingSolid jwwCirRingSolid, DbEntities entities, BlockInfo* pBlockInfo)
        {
            double start = jwwCirRingSolid.StartAngle, sweep = jwwCirRingSolid.SweepAngle;
            List<Point> points = ArcPoints(jwwCirRingSolid, jwwCirRingSolid.Radius, start, sweep, pBlockInfo);
            points.AddRange(ArcPoints(jwwCirRingSolid, jwwCirRingSolid.InnerRadius, start + sweep, -sweep, pBlockInfo));
            CreatePaintArea(jwwCirRingSolid, jwwCirRingSolid.Color, points, entities);
        }

        private unsafe void CreateEntity(JWWEllRingSolid jwwEllRingSolid, DbEntities entities, BlockInfo* pBlockInfo)
        {
            CreateEntity((JWWCirRingSolid)jwwEllRingSolid, entities, pBlockInfo);
        }

        /// <summary>The segment between an arc and its chord.</summary>
        private unsafe void CreateEntity(JWWCirEdgeSolid jwwCirEdgeSolid, DbEntities entities, BlockInfo* pBlockInfo)
        {
            List<Point> points = ArcPoints(jwwCirEdgeSolid, jwwCirEdgeSolid.Radius, jwwCirEdgeSolid.StartAngle, jwwCirEdgeSolid.SweepAngle, pBlockInfo);
            CreatePaintArea(jwwCirEdgeSolid, jwwCirEdgeSolid.Color, points, entities);
        }

        /// <summary>The block's entities, each through the block's placement.</summary>
        private unsafe void CreateEntity(JWWBlock jwwBlock, DbEntities entities, BlockInfo* pBlockInfo)
        {
            BlockInfo blockInfo = BlockInfo.Create(jwwBlock.DataPoint, jwwBlock.ScaleX, jwwBlock.ScaleY, jwwBlock.Angle, pBlockInfo);
            foreach (JWWEntity jwwEntity in jwwBlock.Entities)
                CreateEntity(jwwEntity, entities, &blockInfo);
        }
    }
}
