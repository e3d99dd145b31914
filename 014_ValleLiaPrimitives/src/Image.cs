using System;
using System.Drawing;
using System.Drawing.Imaging;

using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using PointF = System.Drawing.PointF;

namespace ValleLia.Primitives
{
  /// <summary>
  /// The Primitive for Image.
  /// </summary>
  [Serializable]
  public class Image : Primitive
  {
    /// <summary>
    /// gets the height in the spatial coordinate system of Image.
    /// </summary>
    public double ImageBaseHeight
    {
      // The pixel count is multiplied by the resolution divided by 25.4 (millimetres per inch).
      // For example, 300 pixels at 96 dpi gives 300 × 3.78 ≈ 1134.
      get
      {
        var image = this.Bitmap;
        if (image == null)
        {
          return 0.0;
        }

        var yScale = image.VerticalResolution / 25.4;
        var result = this.Bitmap.Height * yScale;

        GC.KeepAlive(this);

        return result;
      }
    }

    /// <summary>
    /// gets the width in the spatial coordinate system of Image.
    /// </summary>
    public double ImageBaseWidth
    {
      // The width is derived the same way as the height, using the horizontal resolution.
      get
      {
        var image = this.Bitmap;
        if (image == null)
        {
          return 0.0;
        }

        var xScale = image.HorizontalResolution / 25.4;
        var result = this.Bitmap.Width * xScale;

        GC.KeepAlive(this);

        return result;
      }
    }

    /// <summary>
    /// Returns whether it is two dimensional.
    /// </summary>
    public override bool Is2D
    {
      get { return true; }
    }

    /// <summary>
    /// The Image to show.
    /// </summary>
    public System.Drawing.Image Bitmap;

    /// <summary>
    /// The rectangle which locates the Image.
    /// </summary>
    public Math.Rectangle Shape;

    /// <summary>
    /// Whether it is shown in the top of other components.
    /// </summary>
    public bool Front;

    /// <summary>
    /// Whether the selection is locked.
    /// </summary>
    public bool Lock;

    /// <summary>
    /// The rate of fading.
    /// </summary>
    public float PrintThinness;

    public Point2DArray ClipPath;

    /// <summary>
    /// To exclude the clipped part or to show only the clipping part.
    /// </summary>
    public bool ClipExclude;

    /// <summary>
    /// Whether the image is not shown when backing it.
    /// </summary>
    public bool HideBack;

    /// <summary>
    /// The clipping path is added and it does.
    /// </summary>
    /// <param name="points">The clipping path.</param>
    /// <param name="mode">The character of the clipping calculation.</param>
    /// <returns>-1 is nothing display. 0 normality. 1 excluded.</returns>
    private int AddClipPath(PointArray points, int mode)
    {
      // Indices of the closest vertex pair found while bridging result rings; x indexes the ring
      // being merged, y indexes the accumulated ring.
      int x = 0, y = 0;

      // With no clip path yet, the new points become the path directly, whatever the mode.
      if (this.ClipPath == null)
      {
        this.SetClipPath(points);
        return 0;
      }

      // The current clip outline (or the full shape when unclipped) is set up as a polyface in the
      // image plane so boolean operations can run against it.
      Polyface polyface = new Polyface();
      polyface.Point = this.Shape.Center;
      polyface.Normal = this.Shape.Normal;
      polyface.Vector = this.Shape.Vector;
      polyface.SetPoints(this.GetClipPath());
      // The boolean operations below expect counter-clockwise vertices, so a clockwise outline is
      // reversed first.
      if (polyface.Vertexs.IsClockwise())
      {
        polyface.Vertexs.Reverse();
      }

      Point2DArrayArray unitPointsList = new Point2DArrayArray();
      unitPointsList.Add(polyface.CreateOpeningPoints(points));
      var resultPolyfaces = new System.Collections.Generic.List<Polyface>();
      // Mode 0 unions the range with the path, 1 cuts the range out of it, and 2 keeps only the
      // overlap. Any other mode leaves the list empty, so the method returns -1.
      switch (mode)
      {
        case 0:
          resultPolyfaces = polyface.Combine(unitPointsList, null);
          break;

        case 1:
          resultPolyfaces = polyface.Opening(unitPointsList, null);
          break;

        case 2:
          polyface.Cliping(unitPointsList[0], resultPolyfaces);
          break;
      }

      // The shape's own corners, in the same 2D frame, are used to test whether the result still
      // touches the image rectangle.
      var unitShapePointArray = new PointArray();
      unitShapePointArray.Add(this.Shape.Edges);
      var unitShapePointList = polyface.CreateOpeningPoints(unitShapePointArray);
      if (resultPolyfaces != null)
      {
        // No polygon is left, so nothing of the image remains visible.
        if (resultPolyfaces.Count == 0)
        {
          GC.KeepAlive(this);
          return -1;
        }

        if (resultPolyfaces.Count == 1)
        {
          this.SetClipPath(resultPolyfaces[0].GetPoints());
          // If no shape corner lies inside the result, the result is reported as excluded (1)
          // rather than normal (0).
          if ((resultPolyfaces[0].Vertexs.Spatial(unitShapePointList) & SpatialResult.In) == 0)
          {
            GC.KeepAlive(this);
            return 1;
          }
        }
        else
        {
          // Several polygons are joined into one ring. Each remaining polygon is spliced in at its
          // vertex nearest the accumulated ring, with a doubled bridge vertex at each end.
          var resultPointArray = resultPolyfaces[0].GetPoints();
          resultPolyfaces.RemoveAt(0);
          if (resultPolyfaces.Count != 0)
          {
            do
            {
              var registerPointArray = resultPolyfaces[0].GetPoints();

              var exist = false;
              var length = 0.0;
              // This is a brute-force search over every vertex pair, so its cost grows with the
              // product of the two vertex counts.
              for (var i = 0; i < resultPointArray.Count; i++)
              {
                for (var z = 0; z < registerPointArray.Count; z++)
                {
                  var p1 = registerPointArray[z];
                  var p2 = resultPointArray[i];
                  var columnLength = p2.DistanceXY(p1);
                  if (exist == false || columnLength < length)
                  {
                    exist = true;
                    y = i;
                    x = z;
                    length = columnLength;
                  }
                }
              }

              // The accumulated vertex is duplicated so the ring leaves from it and later returns
              // to it.
              var cutPoint = resultPointArray[y];

              resultPointArray.Insert(y, cutPoint);

              if (0 < registerPointArray.Count)
              {
                // The other ring is walked once from its nearest vertex x, wrapping round at the
                // end. For example, with 4 vertices and x = 2 the order is 2, 3, 0, 1.
                var zz = x;
                for (var i = 0; i < registerPointArray.Count; i++, zz++)
                {
                  if (zz >= registerPointArray.Count)
                  {
                    zz = zz - registerPointArray.Count;
                  }

                  var p2 = registerPointArray[zz];
                  resultPointArray.Insert((y + 1) + i, p2);
                }
              }
              
              // Vertex x is repeated after the spliced ring to close the bridge before the path
              // continues from the duplicated vertex y.
              var second = registerPointArray[x];
              resultPointArray.Insert(registerPointArray.Count + y + 1, second);

              resultPolyfaces.RemoveAt(0);
            }
            while (resultPolyfaces.Count != 0);
          }

          this.SetClipPath(resultPointArray);
          if ((polyface.CreateOpeningPoints(resultPointArray).Spatial(unitShapePointList) & SpatialResult.In) == 0)
          {
            GC.KeepAlive(this);
            return 1;
          }
        }
      }

      return 0;
    }

    /// <summary>
    /// The clipping path for the selection range is set to the bitmap display by the same 3D plane as the drawing range.
    /// </summary>
    /// <param name="points">The clipping path.</param>
    /// <param name="vector">The clipping path of the point which is uninvolved in the plane is considered to project in the vector.</param>
    public void SetClipPath(PointArray points, Math.Point vector)
    {
      if (points == null)
      {
        this.ClipPath = null;
        return;
      }

      // Fewer than three points cannot form an area, so the existing clip path is left unchanged
      // rather than cleared.
      if (points.Count < 3)
      {
        GC.KeepAlive(this);
        return;
      }

      this.ClipPath = new Point2DArray();

      Math.Point ep;
      Point2D p = new Point2D();

      var baseVector = this.Shape.Vector;
      var baseYVector = this.Shape.YVector;
      var xDivisor = this.Shape.Width * 0.5;
      var yDivisor = this.Shape.Height * 0.5;
      foreach (Math.Point p3 in points)
      {
        ep = p3;
        // Points off the image plane are first projected onto it along the given vector, so their
        // height above the plane does not skew the normalized coordinates.
        ep = Plane.Project(this.Shape.Center, this.Shape.Normal, ep, vector);
        ep -= this.Shape.Center;
        p.X = Math.Point.Valvavan(baseVector, ep) / xDivisor;
        p.Y = Math.Point.Valvavan(baseYVector, ep) / yDivisor;
        this.ClipPath.Add(p);
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// The clipping path for the selection range is set to the bitmap display.
    /// </summary>
    /// <param name="points">The clipping path.</param>
    public void SetClipPath(PointArray points)
    {
      if (points == null)
      {
        this.ClipPath = null;
        return;
      }

      if (points.Count < 3)
      {
        GC.KeepAlive(this);
        return;
      }

      this.ClipPath = new Point2DArray();

      Math.Point ep;
      Point2D p = new Point2D();

      var baseVector = this.Shape.Vector;
      var baseYVector = this.Shape.YVector;
      var xDivisor = this.Shape.Width * 0.5;
      var yDivisor = this.Shape.Height * 0.5;

      foreach (Math.Point p2 in points)
      {
        ep = p2;
        ep -= this.Shape.Center;
        p.X = Math.Point.Valvavan(baseVector, ep) / xDivisor;
        p.Y = Math.Point.Valvavan(baseYVector, ep) / yDivisor;
        this.ClipPath.Add(p);
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// The clipping path for the selection range is set to the bitmap display.
    /// </summary>
    /// <returns>The clipping path to set it to a clipping path for the selection range.</returns>
    public PointArray GetClipPath()
    {
      // A null or empty clip path stands for the whole image, so the four shape corners are
      // returned instead.
      if (this.ClipPath == null || this.ClipPath.Count <= 0)
      {
        var shapePointArray = this.Shape.GetEdgePointArray();
        GC.KeepAlive(this);
        return shapePointArray;
      }
      
      PointArray points = new PointArray();

      var baseVector = this.Shape.Vector;
      var baseYVector = this.Shape.YVector;
      var xDivisor = this.Shape.Width * 0.5;
      var yDivisor = this.Shape.Height * 0.5;

      Math.Point xp; 
      Math.Point yp; 

      Math.Point p = new Math.Point();
      // This is the inverse of SetClipPath: it maps normalized coordinates back to world points on
      // the shape plane.
      for (var i = 0; i < this.ClipPath.Count; i++)
      {
        p = this.Shape.Center;
        xp = baseVector * (this.ClipPath[i].X * xDivisor);
        p += xp;
        yp = baseYVector * (this.ClipPath[i].Y * yDivisor);
        p += yp;
        points.Add(p);
      }

      GC.KeepAlive(this);
      return points;
    }

    /// <summary>
    /// It returns the enclosing rectangle and the clipping path.
    /// </summary>
    /// <returns>The enclosing rectangle and the clipping path.</returns>
    public Math.Rectangle GetClipRectangle()
    {
      var result = this.Shape;

      // The normalized bounding box of the clip path is mapped back to world space. For example,
      // with Width 200 and X ranging from -0.5 to 1, the center shifts by 100 × 0.25 = 25 along
      // Vector and the width becomes 100 × 1.5 = 150.
      if (this.ClipPath != null && this.ClipPath.Count > 0)
      {
        Point2D lp = this.ClipPath[0];
        Point2D tp = this.ClipPath[0];
        for (var i = 1; i < this.ClipPath.Count; i++)
        {
          var p = this.ClipPath[i];
          lp.Minimize(p);
          p = this.ClipPath[i];
          tp.Maximize(p);
        }

        var yp = this.Shape.YVector * (this.Shape.Height * 0.5 * ((tp.Y + lp.Y) * 0.5));
        var xp = this.Shape.Vector * (this.Shape.Width * 0.5 * ((tp.X + lp.X) * 0.5));
        var center = this.Shape.Center + xp + yp;
        result.Center = center;
        result.Width = this.Shape.Width * 0.5 * (tp.X - lp.X);
        result.Height = this.Shape.Height * 0.5 * (tp.Y - lp.Y);
      }

      return result;
    }

    /// <summary>
    /// Returns it by duplicating it.
    /// </summary>
    public override Primitive Clone()
    {
      Image image = new Image();
      image.Copy(this);

      return image;
    }

    /// <summary>
    /// The replication processing.
    /// </summary>
    /// <param name="sourcePrimitive">Primitive to replicate.</param>
    public override void Copy(Primitive sourcePrimitive)
    {
      base.Copy(sourcePrimitive);

      Image image = sourcePrimitive as Image;
      if (image != null)
      {
        // The bitmap object is shared with the source, not duplicated. The clip path, in contrast,
        // gets its own copy so that later clipping on one image does not change the other.
        this.Bitmap = image.Bitmap;
        this.Shape = image.Shape;
        this.Front = image.Front;
        this.Lock = image.Lock;
        this.PrintThinness = image.PrintThinness;
        this.ClipExclude = image.ClipExclude;
        this.HideBack = image.HideBack;
        var sourceClipPath = image.ClipPath;
        if (sourceClipPath == null)
        {
          this.ClipPath = null;
        }
        else
        {
          this.ClipPath = sourceClipPath.Clone();
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// Reads from it.
    /// </summary>
    /// <param name="reader">The reader used to read.</param>
    /// <param name="key">The data identifier.</param>
    public override void Read(DictionaryReader reader, string key)
    {
      base.Read(reader, key);

      reader.ReadVector(key + "Normal", ref this.Shape.Normal);
      reader.ReadVector(key + "Vector", ref this.Shape.Vector);
      reader.ReadPoint(key + "Center", ref this.Shape.Center);
      reader.ReadDouble(key + "Width", ref this.Shape.Width);
      reader.ReadDouble(key + "Height", ref this.Shape.Height);

      reader.ReadBoolean(key + "Front", ref this.Front);

      reader.ReadBoolean(key + "Lock", ref this.Lock);

      reader.ReadSingle(key + "PrintThinness", ref this.PrintThinness);
      reader.ReadBoolean(key + "ClipExclude", ref this.ClipExclude);
      reader.ReadBoolean(key + "HideBack", ref this.HideBack);

      object obj = null;
      reader.ReadObject(key + "Bitmap", ref obj);
      this.Bitmap = obj as System.Drawing.Image;

      // A missing or zero count reads back as no clip path, which matches Write skipping the block
      // when ClipPath is null.
      var classKey = key + "ClipPath.";
      var count = 0;
      reader.ReadInt32(classKey + "Count", ref count);
      if (count > 0)
      {
        this.ClipPath = new Point2DArray();
        var p = new Point2D();
        for (var i = 0; i < count; i++)
        {
          reader.ReadDouble(classKey + i + ".X", ref p.X);
          reader.ReadDouble(classKey + i + ".Y", ref p.Y);
          this.ClipPath.Add(p);
        }
      }
      else
      {
        this.ClipPath = null;
      }
    }

    /// <summary>
    /// Writes it.
    /// </summary>
    /// <param name="writer">The writer used to write.</param>
    /// <param name="key">The data identifier.</param>
    public override void Write(DictionaryWriter writer, string key)
    {
      base.Write(writer, key);

      writer.WriteVector(key + "Normal", this.Shape.Normal);
      writer.WriteVector(key + "Vector", this.Shape.Vector);

      writer.WritePoint(key + "Center", this.Shape.Center);
      var width = this.Shape.Width;
      writer.WriteDouble(key + "Width", width);

      var height = this.Shape.Height;
      writer.WriteDouble(key + "Height", height);

      var front = this.Front;
      writer.WriteBoolean(key + "Front", front);

      var isLock = this.Lock;
      writer.WriteBoolean(key + "Lock", isLock);

      var printThinness = this.PrintThinness;
      writer.WriteSingle(key + "PrintThinness", printThinness);

      var clipExclude = this.ClipExclude;
      writer.WriteBoolean(key + "ClipExclude", clipExclude);

      var hideBack = this.HideBack;
      writer.WriteBoolean(key + "HideBack", hideBack);

      var bitmap = this.Bitmap;
      writer.WriteObject(key + "Bitmap", bitmap);

      // Without a clip path no count key is written. Read then sees count 0 and restores a null
      // path.
      if (this.ClipPath != null)
      {
        var classKey = key + "ClipPath.";
        writer.WriteInt32(classKey + "Count", this.ClipPath.Count);
        for (var i = 0; i < this.ClipPath.Count; i++)
        {
          var p = this.ClipPath[i];
          writer.WriteDouble(classKey + i + ".X", p.X);
          p = this.ClipPath[i];
          writer.WriteDouble(classKey + i + ".Y", p.Y);
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// The draw item is added to the entity list of drawing.
    /// </summary>
    /// <param name="drawEntity">Entity list of drawing.</param>
    /// <param name="drawingSurface">Image surface of drawing.</param>
    public override void AddDrawItemsToDrawEntity(DrawEntity drawEntity, IDrawingSurface drawingSurface)
    {
      BitmapImageItem imageItem;

      var shape = this.Shape;
      if (drawingSurface != null)
      {
        var matrix = drawingSurface.TransformMatrix;
        shape *= matrix;
        shape *= drawingSurface.TransformScale;
      }

      // An image whose normal does not point toward the viewer (Z below 0.001) is skipped when
      // HideBack is set.
      if (this.HideBack && shape.Normal.Z < 0.001)
      {
        return;
      }

      PointArray points = null;
      if (this.ClipPath != null)
      {
        points = new PointArray();
        var xp = shape.Vector;
        var yp = shape.YVector;
        var xDivisor = shape.Width * 0.5;
        var yDivisor = shape.Height * 0.5;
        Math.Point p = new Math.Point();
        for (var i = 0; i < this.ClipPath.Count; i++)
        {
          p = shape.Center;
          var mp = xp * (this.ClipPath[i].X * xDivisor);
          p += mp;
          mp = yp * (this.ClipPath[i].Y * yDivisor);
          p += mp;
          points.Add(p);
        }
      }

      if (!this.NoneShowPart && !this.HideShowPart)
      {
        // An image seen edge-on has no visible area. It is drawn as a hidden outline rectangle
        // instead of a bitmap.
        if (!Calc.IsNearZero(shape.Normal.Z))
        {
          imageItem = new BitmapImageItem();
          // The fading rate applies only in Detail mode. Other modes always draw at thinness 0.
          if (drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.Detail)
          {
            // The corners are passed in the order 1, 0, 2, 3, which is the corner mapping Set
            // expects for the bitmap. Reordering them would mirror or rotate the picture.
            var ep4c = (PointF)shape.get_Edge(3);
            var ep3c = (PointF)shape.get_Edge(2);
            var ep2c = (PointF)shape.get_Edge(0);
            var ep1c = (PointF)shape.get_Edge(1);
            imageItem.Set(this.Bitmap, this.PrintThinness, ep1c, ep2c, ep3c, ep4c);
          }
          else
          {
            var ep4 = (PointF)shape.get_Edge(3);
            var ep3 = (PointF)shape.get_Edge(2);
            var ep2 = (PointF)shape.get_Edge(0);
            var ep1 = (PointF)shape.get_Edge(1);
            imageItem.Set(this.Bitmap, 0.0f, ep1, ep2, ep3, ep4);
          }

          if (points != null)
          {
            imageItem.SetClipPath(points, this.ClipExclude);
          }

          drawEntity.AddImageItem(imageItem, this.Front);
        }
        else
        {
          var item = new GdiItem();
          item.Hide = true;
          item.PenColor = 0;
          item.PenWidth = 1;
          item.PenPattern = 1;
          item.AddRectangle(shape);
          drawEntity.AddGdiItem(item);
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// The hide item is added to the hidden entity.
    /// </summary>
    /// <param name="hiddenEntity">The hidden entity.</param>
    /// <param name="drawingSurface">The drawing surface.</param>
    public override void AddHiddenItemsToHiddenEntity(HiddenEntity hiddenEntity, IDrawingSurface drawingSurface)
    {
    }

    /// <summary>
    /// The shade item is added to the entity of the shade.
    /// </summary>
    /// <param name="shadingEntity">The entity of the shade.</param>
    /// <param name="createSettings">The creation setting of shade.</param>
    public override void AddShadingItemsToShadingEntity(ShadingEntity shadingEntity, ShadingCreateSettings createSettings)
    {
      if (this.NoneShowPart || this.HideShowPart || this.Bitmap == null)
      {
        return;
      }

      ShadingTextureItem item = new ShadingTextureItem();
      item.Bitmap = this.Bitmap;
      item.AlphaType = this.ShadingAlphaType;
      item.HideBack = this.HideBack;
      if (this.ClipPath != null)
      {
        // In exclude mode the visible area is the rectangle with the clip path cut out, which may
        // yield several polyfaces. Each of these is textured with the same corner mapping.
        if (this.ClipExclude)
        {
          Polyface polyface = new Polyface();
          polyface.Normal = this.Shape.Normal;
          polyface.Vector = this.Shape.Vector;
          polyface.Point = this.Shape.Center;
          polyface.SetPoints(this.Shape.GetEdgePointArray());
          Point2DArrayArray unitPointsList = new Point2DArrayArray();
          unitPointsList.Add(polyface.CreateOpeningPoints(this.GetClipPath()));
          foreach (Polyface shadingPolyface in polyface.Opening(unitPointsList, null))
          {
            var ep3 = this.Shape.get_Edge(2);
            var ep1 = this.Shape.get_Edge(0);
            var ep2 = this.Shape.get_Edge(1);
            item.AddPolyface(shadingPolyface, ep2, ep1, ep3);
          }
        }
        else
        {
          // In include mode only the clip outline is textured.
          Polyface polyface = new Polyface();
          polyface.Normal = this.Shape.Normal;
          polyface.Vector = this.Shape.Vector;
          polyface.Point = this.Shape.Center;
          polyface.SetPoints(this.GetClipPath());
          var ep3 = this.Shape.get_Edge(2);
          var ep1 = this.Shape.get_Edge(0);
          var ep2 = this.Shape.get_Edge(1);
          item.AddPolyface(polyface, ep2, ep1, ep3);
        }
      }
      else
      {
        item.AddRectangle(this.Shape);
      }

      shadingEntity.Add(item);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// The 2DCAD of the primitive is resolved.
    /// </summary>
    /// <param name="explode2DSettings">The 2DCAD setting.</param>
    /// <param name="envelopeData">The envelope data.</param>
    /// <returns>The primitive list after the 2DCAD analysis.</returns>
    public override PrimitiveList Explode2D(Explode2DSettings explode2DSettings, EnvelopeData envelopeData)
    {
      var result = new PrimitiveList();
      // Back-facing images with HideBack, and images lying edge-on to the view, contribute nothing
      // to a 2D view.
      if (this.HideBack && this.Shape.Normal.Z < 0.001 || Calc.IsNearZero(this.Shape.Normal.Z))
      {
        GC.KeepAlive(this);
        return result;
      }

      if (this.NoneShowPart || this.HideShowPart || explode2DSettings.PaintOnly)
      {
        return result;
      }

      var points = this.GetClipPath();
      var spatialResult = explode2DSettings.Range.Contains3D(points);
      // Fully inside the range, the image is kept unchanged.
      if (spatialResult == Math.Rectangle.ContainsRes.In)
      {
        result.Add(this);
        return result;
      }

      // Only ranges that cross or touch the clip outline need clipping. Anything else lies outside
      // and yields nothing.
      if (spatialResult != Math.Rectangle.ContainsRes.InEdge && spatialResult != Math.Rectangle.ContainsRes.Part)
      {
        return result;
      }

      // The clip runs in the XY view plane, and the result is projected back onto the image plane
      // along Z.
      var clipPolyface = new Polyface();
      clipPolyface.Normal = Math.Point.ZVector;
      clipPolyface.Vector = Math.Point.XVector;
      clipPolyface.Point = points[0];
      clipPolyface.SetPoints(points);
      
      if (clipPolyface.Cliping(explode2DSettings.Range.GetEdgePointArray()))
      {
        this.SetClipPath(clipPolyface.GetPoints(), Math.Point.ZVector);
        result.Add(this);
      }
      else
      {
        // If clipping yields nothing but the outline only touches the range edge, the image is
        // kept whole.
        if (spatialResult == Math.Rectangle.ContainsRes.InEdge)
        {
          result.Add(this);
        }
        
        return result;
      }

      return result;
    }

    /// <summary>
    /// The primitive is cut by the cutting surface.
    /// </summary>
    /// <param name="explode2DSettings">The 2DCAD setting.</param>
    /// <param name="cuttingPoints">The cutting points.</param>
    /// <returns>The primitive list after the cutting.</returns>
    public override PrimitiveList CuttingForExplode2D(Explode2DSettings explode2DSettings, PointArray cuttingPoints)
    {
      Bitmap baseBitmap = this.Bitmap as Bitmap;
      if (baseBitmap == null)
      {
        return null;
      }

      var edgeNo = 0;
      Math.Point pp;
      // This looks for a shape corner strictly inside the cutting outline, not on it. If none of
      // the four qualifies, the cut does not apply and an empty list is returned.
      while ((cuttingPoints.SpatialXY(this.Shape.get_Edge(edgeNo)) & SpatialResult.On) != 0 || (cuttingPoints
        .SpatialXY(this.Shape.get_Edge(edgeNo)) & SpatialResult.In) == 0)
      {
        edgeNo++;
        if (edgeNo >= 4)
        {
          GC.KeepAlive(this);
          return new PrimitiveList();
        }
      }

      // The copy is 24-bit RGB over a white background, so any transparency in the source is lost.
      var newBitmap = new Bitmap(baseBitmap.Width, baseBitmap.Height, PixelFormat.Format24bppRgb);
      var g = Graphics.FromImage(newBitmap);
      g.Clear(Color.White);
      g.DrawImage(baseBitmap, 0, 0, baseBitmap.Width, baseBitmap.Height);
      Matrix.ToPlane(this.Shape.Normal, this.Shape.Vector);
      var clipPointArray = new PointF[cuttingPoints.Count];

      Point2D p;
      Plane plane = new Plane();
      plane.Point = Math.Point.Empty;
      plane.Normal = this.Shape.Normal;
      // Cutting points are mapped to pixel coordinates. Dividing by the full width and height
      // gives values in about -0.5 to 0.5, and Y is flipped because bitmap rows run downward. For
      // example, with a 100 px wide bitmap and p.X 0.25, fp.X = 50 + 25 = 75.
      for (var i = 0; i < cuttingPoints.Count; i++)
      {
        Math.Point ep = Math.Point.ZVector;
        pp = cuttingPoints[i] - this.Shape.Center;
        pp = plane.Project(pp, ep);
        var shapeWidth = this.Shape.Width;
        p.X = Math.Point.Valvavan(pp, this.Shape.Vector) / shapeWidth;
        ep = this.Shape.YVector;
        var shapeHeight = this.Shape.Height;
        p.Y = Math.Point.Valvavan(pp, ep) / shapeHeight;
        var fp = new PointF();
        var value = baseBitmap.Width * p.X;
        fp.X = (float)(baseBitmap.Width * 0.5 + value);
        var value2 = baseBitmap.Height * 0.5;
        fp.Y = (float)(value2 - baseBitmap.Height * p.Y);
        clipPointArray[i] = fp;
      }

      // The cut region is painted white, not made transparent.
      var br = new SolidBrush(Color.FromArgb(255, 255, 255));
      g.FillPolygon(br, clipPointArray);
      var results = new PrimitiveList();
      // The clone keeps the shape and clip path and only swaps in the new bitmap. The source image
      // itself is not modified.
      var imageData = this.Clone() as Image;
      imageData.Bitmap = newBitmap;
      results.Add(imageData);
      GC.KeepAlive(this);
      return results;
    }

    /// <summary>
    /// The partial deletion is performed.
    /// </summary>
    /// <param name="rangePoints">The point lists of the range.</param>
    /// <param name="inside">To show its in the range or outside of it.</param>
    /// <returns>The primitive list after the partial deletion.</returns>
    public override PrimitiveList DeleteRange(PointArray rangePoints, bool inside)
    {
      var newImage = this.Clone() as Image;
      // On an unclipped image, the range becomes the clip path. ClipExclude set to inside hides
      // the range when deleting inside and keeps only the range otherwise.
      if (newImage.ClipPath == null)
      {
        newImage.SetClipPath(rangePoints);
        newImage.ClipExclude = inside;
      }
      else if (newImage.ClipExclude)
      {
        // With an exclude path, deleting inside unions the range into the hidden area. If the
        // hidden area then covers the whole shape, the image is dropped.
        if (inside)
        {
          if (newImage.AddClipPath(rangePoints, 0) > 0)
          {
            newImage = null;
          }
        }
        else
        {
          // Deleting outside an exclude path hides the complement of the range: the rectangle
          // minus the range, added piece by piece.
          PointArray pointArray = new PointArray();
          pointArray.Add(this.Shape.Edges);
          Polyface polyface = new Polyface();
          polyface.Point = this.Shape.Center;
          polyface.Normal = this.Shape.Normal;
          polyface.Vector = this.Shape.Vector;
          polyface.SetPoints(pointArray);
          Point2DArrayArray unitPointsList = new Point2DArrayArray();
          unitPointsList.Add(polyface.CreateOpeningPoints(rangePoints));
          foreach (Polyface polyface2 in polyface.Opening(unitPointsList, null))
          {
            if (newImage.AddClipPath(polyface2.GetPoints(), 0) > 0)
            {
              newImage = null;
              break;
            }
          }
        }
      }
      else if (inside)
      {
        // With an include path, deleting inside cuts the range out of the visible area. The image
        // is dropped once nothing is left.
        if (newImage.AddClipPath(rangePoints, 1) < 0)
        {
          newImage = null;
        }
      }
      else if (newImage.AddClipPath(rangePoints, 2) < 0)
      {
        newImage = null;
      }

      var ret = new PrimitiveList();
      if (newImage != null)
      {
        ret.Add(newImage);
      }

      GC.KeepAlive(this);
      return ret;
    }

    /// <summary>
    /// It is parallel to move.
    /// </summary>
    /// <param name="vector">The amount of movement.</param>
    public override void Move(Math.Point vector)
    {
      this.Shape.Move(vector);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// It is rotated with the specified rotation matrix.
    /// </summary>
    /// <param name="mat">The rotation matrix.</param>
    public override void Rotate(Matrix mat)
    {
      this.Shape.Rotate(mat);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// It zooms by only a specified rate.
    /// </summary>
    /// <param name="scale">The scale.</param>
    public override void Scale(double scale)
    {
      this.Shape.Scale(scale);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// The copy that reverses it is made with a specified position.
    /// </summary>
    /// <param name="x">True in the case of what X values is inversed.</param>
    /// <param name="y">True in the case of what Y values is inversed.</param>
    /// <param name="z">True in the case of what Z values is inversed.</param>
    public override void Reverse(bool x, bool y, bool z)
    {
      this.Shape.Reverse(x, y, z);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// It acquires the rectangular range that contains it.
    /// </summary>
    /// <returns>The boxed range.</returns>
    public override Box GetBoundingBox()
    {
      Box box = new Box();
      box.Width = this.Shape.Width;
      box.Height = this.Shape.Height;
      box.Depth = 0.0;
      box.Center = this.Shape.Center;
      box.Normal = this.Shape.Normal;
      box.Vector = this.Shape.Vector;

      return box;
    }

    /// <summary>
    /// The parameter for the Geometry editor is read.
    /// </summary>
    /// <param name="targetName">The name of the target.</param>
    /// <param name="parameter">The Geometry editor.</param>
    public override void GetParameter(string targetName, SettingsProvider parameter)
    {
      parameter.SetValue(targetName + "Center", this.Shape.Center);
      parameter.SetValue(targetName + "Normal", this.Shape.Normal);
      parameter.SetValue(targetName + "Vector", this.Shape.Vector);

      var width = this.Shape.Width;
      parameter.SetValue(targetName + "Width", width);
      var height = this.Shape.Height;
      parameter.SetValue(targetName + "Height", height);
      var front = this.Front;
      parameter.SetValue(targetName + "Front", front);
      var thinness = this.PrintThinness;
      parameter.SetValue(targetName + "PrintThinness", thinness);
      var exclude = this.ClipExclude;
      parameter.SetValue(targetName + "ClipExclude", exclude);
      var hideBack = this.HideBack;
      parameter.SetValue(targetName + "HideBack", hideBack);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// The parameter for the Geometry editor is reflected.
    /// </summary>
    /// <param name="targetName">The name of the target.</param>
    /// <param name="parameter">The Geometry editor.</param>
    public override void SetParameter(string targetName, SettingsProvider parameter)
    {
      parameter.GetValue(targetName + "Center", ref this.Shape.Center);
      parameter.GetValue(targetName + "Normal", ref this.Shape.Normal);
      parameter.GetValue(targetName + "Vector", ref this.Shape.Vector);

      parameter.GetValue(targetName + "Width", ref this.Shape.Width);
      parameter.GetValue(targetName + "Height", ref this.Shape.Height);
      parameter.GetValue(targetName + "Front", ref this.Front);
      parameter.GetValue(targetName + "PrintThinness", ref this.PrintThinness);
      parameter.GetValue(targetName + "ClipExclude", ref this.ClipExclude);
      parameter.GetValue(targetName + "HideBack", ref this.HideBack);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// The point for the pointer parameter is acquired.
    /// </summary>
    /// <param name="targetName">The name of the target.</param>
    /// <param name="parameter">The property of place.</param>
    public override void GetParametricPointParameter(string targetName, SettingsProvider parameter)
    {
      parameter.SetValue(targetName + "Center", this.Shape.Center);

      GC.KeepAlive(this);
    }

    /// <summary>
    /// The axis for the pointer parameter is acquired.
    /// </summary>
    /// <param name="vectorBaseAxis">The bases of the vector.</param>
    /// <param name="axis">The axis.</param>
    /// <param name="targetName">The name of the target.</param>
    /// <param name="parameter">The property of place.</param>
    public override void GetParametricAxisParameter(Math.Point[] vectorBaseAxis, Primitive.ParameterAxis axis, string targetName, SettingsProvider parameter)
    {
      // The requested axis is matched to the shape's own X, Y or normal direction. The normal has
      // no size parameter, so it writes nothing.
      var shapeAxisList = new Math.Point[] { this.Shape.Vector, this.Shape.YVector, this.Shape.Normal };
      Primitive.ParameterAxis parameterAxis = this.GetNearAxis(axis, vectorBaseAxis, shapeAxisList);
      switch (parameterAxis)
      {
        case Primitive.ParameterAxis.X:
          var width = this.Shape.Width;
          parameter.SetValue(targetName + "Width", width);
          break;

        case Primitive.ParameterAxis.Y:
          var height = this.Shape.Height;
          parameter.SetValue(targetName + "Height", height);
          break;
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// It returns the by-level color.
    /// </summary>
    /// <returns>About Image, the by-level color does not exist.</returns>
    public override short GetPenColor()
    {
      return 0;
    }

    /// <summary>
    /// It returns the by-level width.
    /// </summary>
    /// <returns>About Image, the by-level width does not exist.</returns>
    public override short GetPenWidth()
    {
      return 0;
    }

    /// <summary>
    /// It returns the by-level pattern.
    /// </summary>
    /// <returns>About Image, the by-level pattern does not exist.</returns>
    public override short GetPenPattern()
    {
      return 0;
    }

    /// <summary>
    /// It returns the by-level kind of hatching.
    /// </summary>
    /// <returns>About Image, the by-level kind of hatching does not exist.</returns>
    public override short GetHatchStyle()
    {
      return 0;
    }

    /// <summary>
    /// It returns the pitch of the by-level hatching.
    /// </summary>
    /// <returns>About Image, the pitch of the by-level hatching does not exist.</returns>
    public override float GetHatchPitch()
    {
      return 0.0f;
    }

    /// <summary>
    /// It returns the width of the by-level hatching.
    /// </summary>
    /// <returns>About Image, the width of the by-level hatching does not exist.</returns>
    public override short GetHatchWidth()
    {
      return 0;
    }

    /// <summary>
    /// It returns the by-level gray tone.
    /// </summary>
    /// <returns>About Image, the by-level gray tone does not exist.</returns>
    public override uint GetCGColor()
    {
      return 0;
    }

    /// <summary>
    /// It sets the by-level color.
    /// </summary>
    /// <param name="penColor">The by-level color.</param>
    public override void SetPenColor(short penColor)
    {
    }

    /// <summary>
    /// It sets the by-level width.
    /// </summary>
    /// <param name="penWidth">The by-level width.</param>
    public override void SetPenWidth(short penWidth)
    {
    }

    /// <summary>
    /// It sets the by-level pattern.
    /// </summary>
    /// <param name="penPattern">The by-level pattern.</param>
    public override void SetPenPattern(short penPattern)
    {
    }

    /// <summary>
    /// It sets the by-level kind of hatching.
    /// </summary>
    /// <param name="hatchStyle">The by-level kind of hatching.</param>
    public override void SetHatchStyle(short hatchStyle)
    {
    }

    /// <summary>
    /// It sets the pitch of the by-level hatching.
    /// </summary>
    /// <param name="hatchPitch">The pitch of the by-level hatching.</param>
    public override void SetHatchPitch(float hatchPitch)
    {
    }

    /// <summary>
    /// It sets the width of the by-level hatching.
    /// </summary>
    /// <param name="hatchWidth">The width of the by-level hatching.</param>
    public override void SetHatchWidth(short hatchWidth)
    {
    }

    /// <summary>
    /// It sets the gray tone to the by-level.
    /// </summary>
    /// <param name="cgColor">The gray tone to the by-level.</param>
    public override void SetCGColor(uint cgColor)
    {
    }

    /// <summary>
    /// It returns the by-level base point.
    /// </summary>
    /// <returns>About Image, It returns the center.</returns>
    public override Math.Point GetBasePoint()
    {
      return this.Shape.Center;
    }
  }
}
