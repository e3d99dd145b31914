/*
 * Turns the visible shapes of a chart's linked workbook range into drawing database entities:
 * lines, text boxes, rectangles, ellipses and pictures. Each shape's size and position are
 * multiplied by 0.35, and Y is negated so that the sheet's downward direction becomes negative.
 * DataLinkCreateShapeEntities works out the range's bounds, keeps the shapes that fall within
 * them, and hands each one to a per-type builder. It then shifts the whole set so that the range's
 * top-left corner sits at the origin, and the move, rotate and scale helpers can then be applied
 * to that set. The remaining members write cell strings onto entities as hyperlinks, image
 * properties, air volume or flow volume, and turn display names into inner values through language
 * value lists.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using ValleLia.Tools;
using System;
using System.IO;
using Point = ValleLia.Math.Point;
using Calc = ValleLia.Math.Calc;
using Rectangle = ValleLia.Entities.General.Rectangle;
using Line = ValleLia.Entities.General.Line;
using Ellipse = ValleLia.Entities.General.Ellipse;
using DecorationType = ValleLia.Primitives.Text.DecorationType;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Returns an empty collection when the chart has no workbook or the range's worksheet
        /// can't be found. Otherwise it returns one entity per accepted shape, positioned relative
        /// to the range's top-left corner.
        /// </summary>
        protected DbEntities DataLinkCreateShapeEntities(ChartForm chart)
        {
            var shapesEntities = new DbEntities();
            var workBook = chart.WorkBook;
            if (workBook == null)
            {
                return shapesEntities;
            }
            var sheetName = chart.WorkBookRange.Worksheet.Name;
            // The sheet is looked up again by name in the chart's workbook, and a failed lookup
            // also yields an empty collection.
            var worksheet = workBook.Worksheets[sheetName];
            var range = chart.WorkBookRange;
            if (worksheet == null)
            {
                return shapesEntities;
            }

            var windowInfo = worksheet.WindowInfo;
            // The range bounds are in sheet points: left and top come from the range's first
            // column and row, and right and bottom add the range's width and height.
            var left = windowInfo.ColumnToPoints(range.Column);
            var top = windowInfo.RowToPoints(range.Row);
            var right = range.Width + left;
            var bottom = range.Height + top;
            // Shapes registered in this sheet's ShapeManager are kept if they overlap the range at
            // all, while other shapes are kept only if they lie fully inside it. Example with
            // range top 100 and bottom 300: a shape at top 290 with height 40 is kept when
            // registered, but dropped when unregistered because 330 > 300.
            foreach (SpreadsheetGear.Shapes.IShape shape in worksheet.Shapes)
            {
                if (!shape.Visible)
                {
                    continue;
                }
                if (chart.ShapeManager[sheetName].Contains(shape.ID))
                {
                    // The 0.001 tolerance keeps a registered shape whose edge only touches the
                    // range border.
                    if (shape.Top + shape.Height + 0.001 < top || shape.Top - 0.001 > bottom || shape.Left + shape.Width + 0.001 < left || shape.Left - 0.001 > right)
                    {
                        continue;
                    }
                }
                else if (shape.Top < top || shape.Top + shape.Height > bottom || shape.Left < left || shape.Left + shape.Width > right)
                {
                    continue;
                }
                // Only lines, text boxes, rectangle and oval AutoShapes, and pictures become
                // entities; every other shape type and AutoShape kind is skipped without notice.
                if (shape.Type == SpreadsheetGear.Shapes.ShapeType.Line)
                {
                    var line = this.DataLinkCreateLine(shape);
                    if (line != null)
                    {
                        shapesEntities.Add(line);
                    }
                }
                else if (shape.Type == SpreadsheetGear.Shapes.ShapeType.TextBox)
                {
                    // Text boxes are added without a null check, as the collection returned by
                    // DataLinkCreateText.
                    shapesEntities.Add(this.DataLinkCreateText(shape));
                }
                else if (shape.Type == SpreadsheetGear.Shapes.ShapeType.AutoShape)
                {
                    if (shape.AutoShapeType == SpreadsheetGear.Shapes.AutoShapeType.Rectangle)
                    {
                        var rectangle = this.DataLinkCreateRectangle(shape);
                        if (rectangle != null)
                        {
                            shapesEntities.Add(rectangle);
                        }
                    }
                    else if (shape.AutoShapeType == SpreadsheetGear.Shapes.AutoShapeType.Oval)
                    {
                        var ellipse = this.DataLinkCreateEllipse(shape);
                        if (ellipse != null)
                        {
                            shapesEntities.Add(ellipse);
                        }
                    }
                }
                else if (shape.Type == SpreadsheetGear.Shapes.ShapeType.Picture)
                {
                    var image = this.DataLinkCreatePicture(shape);
                    if (image != null)
                    {
                        shapesEntities.Add(image);
                        // For a registered picture, the new image's ID is stored in its
                        // ShapeManager entry, linking the sheet shape to the entity.
                        if (chart.ShapeManager[sheetName].Contains(shape.ID))
                        {
                            chart.ShapeManager[sheetName][shape.ID].PictEntityID = image.ID;
                        }
                    }
                }
            }
            // The range's top-left corner, converted like the shapes (scaled by 0.35, Y negated),
            // is moved to the origin. Example: left 72 and top 36 give the vector (25.2, -12.6),
            // so every entity moves by (-25.2, 12.6). The move is skipped when IsNear holds for
            // the vector.
            Point vector = new Point(left, -top, 0);
            vector *= 0.35;
            if (!vector.IsNear())
            {
                Point point = -vector;
                this.DataLinkMoveEntities(shapesEntities, point);
            }
            return shapesEntities;
        }

        /// <summary>
        /// When both flips are equal, the line runs from the shape's top-left to its bottom-right;
        /// otherwise it runs from bottom-left to top-right. Example: Left 10, Top 20, Width 30,
        /// Height 40 with no flip gives start (3.5, -7) and end (14, -21); with one flip it gives
        /// start (3.5, -21) and end (14, -7).
        /// </summary>
        private Entities.General.Line DataLinkCreateLine(SpreadsheetGear.Shapes.IShape shape)
        {
            Type type = typeof(Line);
            DbEntity entity = this.database.CreateEntity(type);

            var line = (Line)entity;
            if (shape.HorizontalFlip == shape.VerticalFlip)
            {
                line.StartPoint = new Point(shape.Left * 0.35, -shape.Top * 0.35, 0);
                line.EndPoint = line.StartPoint + new Point(shape.Width * 0.35, -shape.Height * 0.35, 0);
            }
            else
            {
                line.StartPoint = new Point(shape.Left * 0.35, -shape.Top * 0.35 - shape.Height * 0.35, 0);
                line.EndPoint = line.StartPoint + new Point(shape.Width * 0.35, shape.Height * 0.35, 0);
            }
            var foreColor = shape.Line.ForeColor;
            // The outline's RGB colour is mapped to the nearest index in the database colour
            // table. The scaled line weight is mapped to the nearest width index, and both indexes
            // are stored as short.
            line.PenColor = (short)this.database.Colors.NearIndexOf(foreColor.RGB.R, foreColor.RGB.G, foreColor.RGB.B);
            line.PenWidth = (short)this.database.Widths.NearIndexOf((float)(shape.Line.Weight * 0.35));
            line.PenPattern = ChartForm.GetPenPatternNoByExcel(shape.Line.DashStyle);
            line.FrontDraw = true;
            return line;
        }

        /// <summary>
        /// The rectangle's base point is the shape's centre. Example: Left 10, Top 20, Width 30,
        /// Height 40 give base point (8.75, -14), with width 10.5 and height 14.
        /// </summary>
        private Rectangle DataLinkCreateRectangle(SpreadsheetGear.Shapes.IShape shape)
        {
            Type type = typeof(Rectangle);
            DbEntity entity = this.database.CreateEntity(type);

            var rectangle = (Rectangle)entity;
            rectangle.BasePoint = new Point(shape.Left * 0.35 + shape.Width * 0.5 * 0.35, -shape.Top * 0.35 - shape.Height * 0.5 * 0.35, 0);
            rectangle.Vector = Point.XVector;
            rectangle.Normal = Point.ZVector;
            rectangle.Width = shape.Width * 0.35;
            rectangle.Height = shape.Height * 0.35;
            var foreColor = shape.Line.ForeColor;
            rectangle.PenColor = (short)this.database.Colors.NearIndexOf(foreColor.RGB.R, foreColor.RGB.G, foreColor.RGB.B);
            rectangle.PenWidth = (short)this.database.Widths.NearIndexOf((float)(shape.Line.Weight * 0.35));
            rectangle.PenPattern = ChartForm.GetPenPatternNoByExcel(shape.Line.DashStyle);
            // Paint is set only for a visible fill with Transparency below 1: fully opaque fills
            // become Solid, and partly transparent fills become Hatch. In every other case Paint
            // keeps the value the new entity was created with.
            if (shape.Fill.Visible && shape.Fill.Transparency < 1)
            {
                if (shape.Fill.Transparency == 0)
                {
                    rectangle.Paint = PaintFlags.Solid;
                }
                else
                {
                    rectangle.Paint = PaintFlags.Hatch;
                }
            }
            rectangle.FrontDraw = true;
            return rectangle;
        }

        private Ellipse DataLinkCreateEllipse(SpreadsheetGear.Shapes.IShape shape)
        {
            Type type = typeof(Ellipse);
            DbEntity entity = this.database.CreateEntity(type);

            var ellipse = (Ellipse)entity;
            // The ellipse is centred like the rectangle, and its radii are half of the scaled
            // width and height.
            ellipse.BasePoint = new Point(shape.Left * 0.35 + shape.Width * 0.5 * 0.35, -shape.Top * 0.35 - shape.Height * 0.5 * 0.35, 0);
            ellipse.Vector = Point.XVector;
            ellipse.Normal = Point.ZVector;
            ellipse.RadiusX = shape.Width * 0.35 * 0.5;
            ellipse.RadiusY = shape.Height * 0.35 * 0.5;
            var foreColor = shape.Line.ForeColor;
            ellipse.PenColor = (short)this.database.Colors.NearIndexOf(foreColor.RGB.R, foreColor.RGB.G, foreColor.RGB.B);
            ellipse.PenWidth = (short)this.database.Widths.NearIndexOf((float)(shape.Line.Weight * 0.35));
            ellipse.PenPattern = ChartForm.GetPenPatternNoByExcel(shape.Line.DashStyle);
            ellipse.FrontDraw = true;
            return ellipse;
        }

        /// <summary>
        /// Builds a single Text entity and wraps it in a new collection, anchored at the shape's
        /// scaled top-left corner. Font name, bold, italic, size (scaled by 0.35) and string come
        /// from the shape's TextFrame characters.
        /// </summary>
        private DbEntities DataLinkCreateText(SpreadsheetGear.Shapes.IShape shape)
        {
            Type type = typeof(Text);
            DbEntity entity = this.database.CreateEntity(type);

            DbEntities entities = new DbEntities();
            var text = (Text)entity;
            text.Vector = Point.XVector;
            text.Normal = Point.ZVector;
            text.BasePoint = new Point(shape.Left * 0.35, -shape.Top * 0.35, 0);
            text.BaseAlignment = Alignment.Center;
            text.Placement = Alignment.LeftBottom;
            text.BaseAlignmentAuto = false;
            text.StandardScale = 0;
            text.ScaleModePaper = true;
            text.Background = false;
            text.FontName = shape.TextFrame.Characters.Font.Name;
            text.Bold = shape.TextFrame.Characters.Font.Bold;
            text.Italic = shape.TextFrame.Characters.Font.Italic;
            text.Size = shape.TextFrame.Characters.Font.Size * 0.35;
            text.StringFormat = shape.TextFrame.Characters.Text;
            text.FontRatio = 1.0;
            text.TextType = DrawingType.Plane;
            // Any underline style other than None becomes a plain underline decoration.
            if (shape.TextFrame.Characters.Font.Underline != SpreadsheetGear.UnderlineStyle.None)
            {
                text.Decoration = DecorationType.Underline;
            }
            // For Upward or Downward orientation the text is marked Lateral, and the left and top
            // margins are swapped between the vertical and horizontal margin fields.
            if (shape.TextFrame.Orientation != SpreadsheetGear.Shapes.TextOrientation.Upward && shape.TextFrame.Orientation != SpreadsheetGear.Shapes.TextOrientation.Downward)
            {
                text.HorizontalMargin = (double)shape.TextFrame.MarginLeft * 0.35;
                text.VerticalMargin = (double)shape.TextFrame.MarginTop * 0.35;
            }
            else
            {
                text.Lateral = true;
                text.VerticalMargin = (double)shape.TextFrame.MarginLeft * 0.35;
                text.HorizontalMargin = (double)shape.TextFrame.MarginTop * 0.35;
            }
            text.AutoResizeOfOffset = false;
            var foreColor = shape.TextFrame.Characters.Font.Color;
            // The pen colour comes from the font colour, not from the outline; pen width and
            // pattern still come from the shape's outline.
            text.PenColor = (short)this.database.Colors.NearIndexOf(foreColor.R, foreColor.G, foreColor.B);
            text.PenWidth = (short)this.database.Widths.NearIndexOf((float)(shape.Line.Weight * 0.35));
            text.PenPattern = ChartForm.GetPenPatternNoByExcel(shape.Line.DashStyle);
            text.FrontDraw = true;
            entities.Add(text);
            return entities;
        }

        /// <summary>
        /// Builds the picture and then places it relative to the chart. Layout, viewport and layer
        /// come from pictInfo when it is given, and otherwise from the chart.
        /// </summary>
        private Entities.General.Image DataLinkCreatePicture(Chart chart, SpreadsheetGear.Shapes.IShape shape, DataLinkPictureInfo pictInfo)
        {
            var image = this.DataLinkCreatePicture(shape);
            if (image != null)
            {
                image.GroupID = chart.GroupID;
                if (pictInfo != null)
                {
                    image.LayoutID = pictInfo.LayoutID;
                    image.ViewportName = pictInfo.ViewportName;
                    image.LayerID = pictInfo.LayerID;
                }
                else
                {
                    image.LayoutID = chart.LayoutID;
                    image.ViewportName = chart.ViewportName;
                    image.LayerID = chart.LayerID;
                }
                var range = chart.ChartForm.WorkBookRange;
                var windowInfo = shape.TopLeftCell.Worksheet.WindowInfo;
                // This is the range's top-left corner, converted the same way as shape
                // coordinates, so that subtracting it makes the image's position relative to the
                // range.
                var point = new Point(windowInfo.ColumnToPoints(range.Column), -windowInfo.RowToPoints(range.Row), 0);
                point *= 0.35;
                Point point2;
                // When image and chart share the same space, the offset is simply the chart's base
                // point minus the range corner. Otherwise the chart's base point is first
                // converted into the image's space.
                if (image.IsModel == chart.IsModel)
                {
                    point2 = chart.BasePoint - point;
                }
                else
                {
                    point2 = chart.BasePoint;
                    if (chart.IsModel)
                    {
                        // For a model-space chart, the base point goes through the owner surface's
                        // matrix, then its scale, then its offset. This order must be kept for the
                        // result to match.
                        if (chart.OwnerDrawingSurface != null)
                        {
                            point2 *= chart.OwnerDrawingSurface.TransformMatrix;
                            point2 *= chart.OwnerDrawingSurface.TransformScale;
                            var ownerDrawingSurface = chart.OwnerDrawingSurface;
                            var vector2 = ownerDrawingSurface.TransformOffset;
                            point2 += vector2;
                        }
                    }
                    else if (image.CurrentViewport != null)
                    {
                        var currentViewport = image.CurrentViewport;
                        // For a chart outside model space, the viewport transform is undone in
                        // reverse order: remove the offset, apply the reverse matrix, then divide
                        // by the viewport scale unless that scale is near zero.
                        point2 -= currentViewport.TransformOffset;
                        point2 *= currentViewport.TransformReverseMatrix;
                        if (!Calc.IsNearZero(image.CurrentViewport.Scale))
                        {
                            point2 /= image.CurrentViewport.Scale;
                        }
                    }
                    point2 -= point;
                }
                if (!point2.IsNear())
                {
                    var arg = new MoveArg();
                    arg.MoveVector = point2;
                    image.Move(arg);
                }
                // Only model-space images are rescaled, by the reciprocal of the relevant
                // TransformScale about the chart's base point. The base point is itself converted
                // back through the viewport when the spaces differ, and near-zero scales skip the
                // step.
                if (image.IsModel)
                {
                    if (image.IsModel == chart.IsModel)
                    {
                        if (chart.OwnerDrawingSurface != null && !Calc.IsNearZero(chart.OwnerDrawingSurface.TransformScale))
                        {
                            var arg2 = new ScaleArg();
                            var basePoint = chart.BasePoint;
                            arg2.BasePoint = basePoint;
                            double scale = 1 / chart.OwnerDrawingSurface.TransformScale;
                            arg2.Scale = scale;
                            arg2.PartsScale = true;
                            arg2.SymbolScale = true;
                            image.Scale(arg2);
                        }
                    }
                    else if (image.CurrentViewport != null && !Calc.IsNearZero(image.CurrentViewport.TransformScale))
                    {
                        var basePoint2 = chart.BasePoint;
                        var currentViewport2 = image.CurrentViewport;
                        basePoint2 -= currentViewport2.TransformOffset;
                        basePoint2 *= currentViewport2.TransformReverseMatrix;
                        if (!Calc.IsNearZero(image.CurrentViewport.Scale))
                        {
                            basePoint2 /= image.CurrentViewport.Scale;
                        }
                        var arg3 = new ScaleArg();
                        arg3.BasePoint = basePoint2;
                        var currentViewport3 = image.CurrentViewport;
                        double scale2 = 1 / currentViewport3.TransformScale;
                        arg3.Scale = scale2;
                        arg3.PartsScale = true;
                        arg3.SymbolScale = true;
                        image.Scale(arg3);
                    }
                }
            }
            return image;
        }

        /// <summary>
        /// Returns null when the shape has no PictureFormat or no image can be obtained from it.
        /// Otherwise it returns a locked, front-drawn image centred on the shape, with the size
        /// scaled by 0.35.
        /// </summary>
        private Entities.General.Image DataLinkCreatePicture(SpreadsheetGear.Shapes.IShape shape)
        {
            var pictFormat = shape.PictureFormat;
            if (pictFormat == null)
            {
                return null;
            }
            var bitmap = SpreadsheetGear.Drawing.Image.GetImage(pictFormat);
            if (bitmap == null)
            {
                return null;
            }

            var l = shape.Left + shape.Width * 0.5;
            var t = -(shape.Top + shape.Height * 0.5);

            var basePoint = new Point(l * 0.35, t * 0.35, 0);
            var type = typeof(Entities.General.Image);
            DbEntity entity = this.database.CreateEntity(type);

            var image = (Entities.General.Image)entity;
            image.BasePoint = basePoint;
            image.Normal = Point.ZVector;
            image.Vector = Point.XVector;
            image.Bitmap = bitmap;
            image.Height = shape.Height * 0.35;
            image.Width = shape.Width * 0.35;
            image.Front = true;
            image.Lock = true;
            image.FrontDraw = true;
            return image;
        }

        /// <summary>
        /// Does nothing for an empty vector. Each entity implementing IMove is moved with one
        /// shared argument that also carries the whole collection; other entities stay where they
        /// are.
        /// </summary>
        protected void DataLinkMoveEntities(DbEntities shapesEntities, Point vector)
        {
            if (vector.IsEmpty())
            {
                return;
            }
            var arg = new MoveArg();
            arg.MoveVector = vector;
            arg.Entities = shapesEntities;
            foreach (var current in shapesEntities.Values)
            {
                var move = current as IMove;
                if (move != null)
                {
                    move.Move(arg);
                }
            }
        }

        /// <summary>
        /// Unlike the move and scale helpers, it has no early exit, so an identity matrix still
        /// calls Rotate on every IRotate entity.
        /// </summary>
        protected void DataLinkRotateEntities(DbEntities shapesEntities, Point basePoint, Matrix mat)
        {
            var rotateArg = new RotateArg();
            rotateArg.RotateMatrix = mat;
            rotateArg.BasePoint = basePoint;
            rotateArg.Entities = shapesEntities;
            foreach (var current in shapesEntities.Values)
            {
                var rotate = current as IRotate;
                if (rotate != null)
                {
                    rotate.Rotate(rotateArg);
                }
            }
        }

        protected void DataLinkScaleEntities(DbEntities shapesEntities, Point basePoint, double scale)
        {
            // Scales of zero or below, and scales near 1, are ignored.
            if (scale <= 0 || Calc.IsNearValue(scale, 1))
            {
                return;
            }
            var arg = new ScaleArg();
            arg.BasePoint = basePoint;
            arg.Scale = scale;
            arg.PartsScale = true;
            arg.SymbolScale = true;
            foreach (var current in shapesEntities.Values)
            {
                // Only exact Text entities have just their base point scaled about the base point,
                // so their size stays the same. Example: base point (0, 0) and scale 2 move a text
                // at (5, 3) to (10, 6); every other IScale entity scales fully.
                if (current.GetType() == typeof(Text))
                {
                    var text = (Text)current;
                    var newPoint = (text.BasePoint - arg.BasePoint) * arg.Scale + arg.BasePoint;
                    text.BasePoint = newPoint;
                }
                else
                {
                    var scale2 = current as IScale;
                    if (scale2 != null)
                    {
                        scale2.Scale(arg);
                    }
                }
            }
        }

        /// <summary>
        /// The value is resolved against the document's folder, and the absolute path replaces it
        /// only when that file exists. Otherwise the string is stored as given. The link named
        /// linkName is updated or added, with RelativePath set to true.
        /// </summary>
        protected bool SetHyperLinkValueToEntity(DbEntity ent, string linkName, string value)
        {
            var links = ent.GetHyperLinks();
            if (links == null)
            {
                links = new HyperLinks();
            }

            if (!string.IsNullOrEmpty(this.DocumentFileName))
            {
                var str = StringConvert.MakeAbsolutePath(StringConvert.MakeBasePath(this.DocumentFileName), value);
                if (File.Exists(str))
                {
                    value = str;
                }
            }

            var index = links.Find(linkName);
            if (index >= 0)
            {
                links[index].Path = value;
                links[index].RelativePath = true;
            }
            else
            {
                var link = new HyperLink();
                link.Name = linkName;
                link.Path = value;
                link.RelativePath = true;
                links.Add(link);
            }

            // Returns false when the entity isn't an Entity, and in that case the edited links are
            // not written back.
            var entity = ent as Entity;
            if (entity != null)
            {
                entity.SetHyperLinks(links);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works like the hyperlink setter but stores RelativePath as false. It refuses, returning
        /// false without changes, when an existing property of that name is Embedded.
        /// </summary>
        protected bool SetImageSettingValueToEntity(DbEntity ent, string name, string value)
        {
            var links = ent.GetImageProperties();
            if (links == null)
            {
                links = new ImageProperties();
            }

            if (!string.IsNullOrEmpty(this.DocumentFileName))
            {
                var str = StringConvert.MakeAbsolutePath(StringConvert.MakeBasePath(this.DocumentFileName), value);
                if (File.Exists(str))
                {
                    value = str;
                }
            }

            var index = links.Find(name);
            if (index >= 0)
            {
                if (links[index].Embedded)
                {
                    return false;
                }
                links[index].Path = value;
                links[index].RelativePath = false;
            }
            else
            {
                var link = new ImageProperty();
                link.Name = name;
                link.Path = value;
                link.RelativePath = false;
                links.Add(link);
            }

            var entity = ent as Entity;
            if (entity != null)
            {
                entity.SetImageProperties(links);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both outputs are reset to 0 first, so a false return leaves them at zero. Diffusers need
        /// CanSetAirVolumeDiffuser, chamber ducts need Calc_IsNoDivideChamber, other ducts are
        /// accepted, and every other facility kind returns false.
        /// </summary>
        protected bool SetAirVolumeValueFromExcel(DbEntity ent, string value, ref double doubleValue, ref double prevValue)
        {
            doubleValue = 0;
            prevValue = 0;
            var entity = ent as FacilityEntity;
            if (entity == null)
            {
                return false;
            }

            bool ret = false;
            if (entity.IsDiffuser())
            {
                if (!entity.CanSetAirVolumeDiffuser())
                {
                    return ret;
                }

            }
            else if (entity.IsDuct())
            {
                if (entity.IsChamber())
                {
                    if (!Calc_IsNoDivideChamber(entity))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return ret;
            }
            ret = true;
            // When DivideString yields pieces, only the first is parsed; otherwise the whole
            // string is parsed.
            var splits = StringConvert.DivideString(value);
            if (splits.Count > 0)
            {
                doubleValue = StringConvert.ToDouble(splits[0].ToString());
            }
            else
            {
                doubleValue = StringConvert.ToDouble(value);
            }
            // The current AirVolume is captured before AirVolumeInput is set, so the caller gets
            // the old value alongside the new one.
            prevValue = entity.AirVolume;
            entity.AirVolumeInput = doubleValue;
            return ret;
        }

        /// <summary>
        /// Only pipes are accepted. The value is parsed like the air volume, and the previous
        /// FlowVolume is returned before FlowVolumeInput is set.
        /// </summary>
        protected bool SetFlowVolumeValueFromExcel(DbEntity ent, string value, ref double doubleValue, ref double prevValue)
        {
            doubleValue = 0;
            prevValue = 0;
            var entity = ent as FacilityEntity;
            if (entity == null)
            {
                return false;
            }

            bool ret = false;
            if (entity.IsPipe())
            {
                ret = true;
                var splits = StringConvert.DivideString(value);
                if (splits.Count > 0)
                {
                    doubleValue = StringConvert.ToDouble(splits[0].ToString());
                }
                else
                {
                    doubleValue = StringConvert.ToDouble(value);
                }
                prevValue = entity.FlowVolume;
                entity.FlowVolumeInput = doubleValue;
            }

            return ret;
        }

        /// <summary>
        /// hasInnerValue becomes true as soon as the property has a value list ID, even when no
        /// name matches. Lists are tried in JP, EN, CN order, and the first list containing the
        /// name supplies the inner value. When none matches, value is left unchanged and false is
        /// returned.
        /// </summary>
        protected bool TryReplacePropertyInnerValue(string propertyID, ref string value, ref bool hasInnerValue)
        {
            hasInnerValue = false;
            var propertyInfo = Application.PropertyInfos.GetInfo(propertyID);
            if (propertyInfo != null && !string.IsNullOrEmpty(propertyInfo.ValueListID))
            {
                hasInnerValue = true;
                ValueList valueList = null;
                var lanIDArray = new SpotPartsTreeLanguage[] { SpotPartsTreeLanguage.JP, SpotPartsTreeLanguage.EN, SpotPartsTreeLanguage.CN };
                for (int i = 0; i < lanIDArray.Length; i++)
                {
                    var lanid = lanIDArray[i];
                    var id = propertyInfo.ValueListID;
                    valueList = Application.get_ValueLists(lanid)[id];

                    if (valueList != null && valueList.ContainsName(value))
                    {
                        value = valueList.get_ValueOfName(value);
                        return true;
                    }
                }
            }
            return false;
        }

        protected bool TryReplaceNonAggregateInnerValue(ref string value)
        {
            bool b = false;
            // Checks only the Aggregate.NonAggregate property and discards the hasInnerValue flag.
            return TryReplacePropertyInnerValue("Aggregate.NonAggregate", ref value, ref b);
        }

        /// <summary>
        /// Returns false for a null user part. value is replaced only when
        /// TranslateAggregateGroupKeyName succeeds for the part's AggregateBunruiKey.
        /// </summary>
        protected bool TryReplaceAggregateGroupKeyNameForUserParts(UserPart userPart, ref string value)
        {
            if (userPart == null)
            {
                return false;
            }

            var tempValue = value;
            string str = null;
            if (TranslateAggregateGroupKeyName(userPart.AggregateBunruiKey, tempValue, ref str))
            {
                value = str;
                return true;

            }
            return false;
        }
    }
}
