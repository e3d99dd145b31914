/*
 * Wraps a ValleLia.Primitives.Image as a drawing-database entity. Its picture is either a bitmap
 * or page 0 of a PDF document looked up by pdfID. Setters skip unchanged values and call Backup
 * before changing anything. Width and height are rounded and, while Lock is on, kept in the aspect
 * ratio of BaseSize. Geometry is exposed as center, edge midpoints and corners under string names:
 * GetParameter resolves them, CreateSearchPoints and CreateTrackers publish them, and MeasureMove,
 * ModifyOnAxis and ModifyRectangleEdge consume them. Draw, shading and export either pass the
 * primitive on or rasterize the PDF page on demand.
 */
using System;
using System.Collections.Specialized;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

using StringCollection = System.Collections.Specialized.StringCollection;


namespace ValleLia.Entities.General
{
    /// <summary>
    /// Image entity.
    /// </summary>
	[Serializable]
    public class Image : CommonEntity
                         , IMove
                         , IRotate
                         , IScale
                         , IReverse
                         , ICreatePrimitiveList
                         , IMeasure
                         , IModifyOnAxis
                         , IDeleteRange
                         , IModifyRectangleEdge
    {
        /// <summary>
        /// Factor applied to millimetre sizes (Width, Height, the clipped export rectangle) to get
        /// the pixel size passed to PDF rasterization. Example: a 100 mm width at scale 2 gives
        /// (int)755.9..., which is 755 pixels.
        /// </summary>
        const double MillimeterToPixel = 3.7795275590551185;

        /// <summary>
        /// Holds the shape, bitmap and display flags; every geometry property reads and writes
        /// through it, and Copy, Read and Write carry it along with pdfID and behindExternal.
        /// </summary>
        ValleLia.Primitives.Image primitive;

		#region Constructors
		/// <summary>
		/// Create a instance.
		/// </summary>
        public Image()
        {
            // Created once here and never reassigned, so Copy fills this same object rather than
            // replacing it.
            primitive = new ValleLia.Primitives.Image();
        }
		#endregion

        #region Angle properties
        /// <summary>
        /// Normal vector.
        /// </summary>
        public Math.Point Normal
        {
            get
            {
                return primitive.Shape.Normal;
            }
            set
            {
                // An equal value returns early without Backup, so an unchanged assignment records
                // no undo state; the other setters follow the same rule.
                if (primitive.Shape.Normal == value)
                {
                    // GC.KeepAlive(this) keeps the entity reachable up to this call; the same call
                    // precedes returns throughout the class.
                    GC.KeepAlive(this);
                    return;
                }

                // Backup runs before the shape changes, so the state saved is the earlier one.
                Backup();

                primitive.Shape.Normal = value;
            }
        }

        /// <summary>
        /// X vector.
        /// </summary>
        public Math.Point Vector
        {
            get
            {
                return primitive.Shape.Vector;
            }
            set
            {
                if (primitive.Shape.Vector == value)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Backup();

                primitive.Shape.Vector = value;
            }
        }

        /// <summary>
        /// Get Y vector.
        /// </summary>
        public Math.Point YVector
        {
            get
            {
                // Has no setter; CreateTrackers and ModifyOnAxis use it as the direction along
                // which Height is measured.
                var result = primitive.Shape.YVector;
                GC.KeepAlive(this);
                return result;
            }
        }
        #endregion

        #region Image properties
        /// <summary>
        /// Bitmap.
        /// </summary>
        public System.Drawing.Image Bitmap
        {
            get
            {
                return primitive.Bitmap;
            }
            set
            {
                // Bitmap and PDF page are alternatives: assigning a bitmap clears pdfID, which
                // turns PDFImageMode false. The equality test compares image references.
                if (primitive.Bitmap == value)
                    return;

                Backup();

                primitive.Bitmap = value;
                this.pdfID = null;
            }
        }

        /// <summary>
        /// Key of a PDF document in Database; a non-empty value means the entity shows page 0 of
        /// that document instead of a bitmap.
        /// </summary>
        string pdfID;
        /// <summary>
        /// PDF ID.
        /// </summary>
        public string PDFID
        {
            get
            {
                return this.pdfID;
            }
            set
            {
                if (this.pdfID == value)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Backup();

                this.pdfID = value;
                // Setting an ID drops the bitmap from the primitive, so after either setter only
                // one picture source remains.
                primitive.Bitmap = null;
            }
        }

        /// <summary>
        /// Has PDF image?
        /// </summary>
        public bool PDFImageMode
        {
            get
            {
                // Null and empty both count as no PDF, so the null written by the Bitmap setter
                // ends PDF mode.
                var result = !string.IsNullOrEmpty(this.pdfID);
                GC.KeepAlive(this);
                return result;
            }
        }
        #endregion

        #region Arrangement properties
        /// <summary>
        /// Paper model?
        /// </summary>
        public bool PaperModel
        {
            get
            {
                // Paper mode is the opposite of the base entity's IsModel.
                return !this.IsModel;
            }
            set
            {
                if (PaperModel == value)
                    return;

                Backup();

                // Switching to paper carries the shape from model coordinates onto the sheet: the
                // current drawing surface's matrix first, then its scale, then its offset. With no
                // surface, only the layout assignment below happens.
                if (value)
                {
                    var drawingSurface = OwnerDrawingSurface;
                    if (drawingSurface != null)
                    {
                        Matrix tm = drawingSurface.TransformMatrix;
                        primitive.Shape.op_MultiplicationAssignment(tm);
                        primitive.Shape.op_MultiplicationAssignment(drawingSurface.TransformScale);
                        Math.Point p = drawingSurface.TransformOffset;
                        primitive.Shape.Move(p);
                    }

                    // Assigns the current layout and clears BehindExternal, so a paper image
                    // reports only Front or Back.
                    LayoutID = CurrentLayoutID;

                    BehindExternal = false;
                }
                else
                {
                    // Switching back reverses the paper mapping in the opposite order: remove the
                    // viewport offset, apply its reverse matrix, divide by its scale. Example with
                    // scale 0.5, offset (10,0,0) and an identity matrix: paper point (15,0,0)
                    // becomes (5,0,0), then (10,0,0).
                    var viewport = CurrentViewport;
                    if (viewport != null)
                    {
                        Math.Point p = -viewport.TransformOffset;
                        primitive.Shape.Move(p);
                        Matrix tm = viewport.TransformReverseMatrix;
                        primitive.Shape.op_MultiplicationAssignment(tm);
                        primitive.Shape.op_MultiplicationAssignment(1.0 / viewport.Scale);

                        // LayoutID and the viewport name change only when a viewport exists;
                        // without one this branch changes nothing after Backup.
                        LayoutID = 0;
                        ViewportName = viewport.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Arrangement type.
        /// </summary>
        public ArrangementTypes ArrangementType
        {
            get
            {
                // BehindExternal takes priority over Front, so an image with both flags set
                // reports BehindExternal.
                if (BehindExternal)
                    return ArrangementTypes.BehindExternal;

                return (Front ? ArrangementTypes.Front : ArrangementTypes.Back);
            }
            set
            {
                // Writes both flags. Back and BehindExternal both set Front to false; only
                // BehindExternal also sets the extra flag.
                Front = (value == ArrangementTypes.Front);
                BehindExternal = (value == ArrangementTypes.BehindExternal);
            }
        }

        /// <summary>
        /// Paper front?
        /// </summary>
        public bool Front
        {
            get
            {
                return primitive.Front;
            }
            set
            {
                if (primitive.Front == value)
                    return;

                Backup();

                primitive.Front = value;
            }
        }

        /// <summary>
        /// Arrangement type.
        /// </summary>
        public enum ArrangementTypes : int
        {
			/// <summary>Front.</summary>
            Front = 0,
			/// <summary>Back.</summary>
            Back = 1,
			/// <summary>Behind external.</summary>
            BehindExternal = 2
        }

        /// <summary>
        /// Lock image proportion?
        /// </summary>
        public bool Lock
        {
            get
            {
                return primitive.Lock;
            }
            set
            {
                if (primitive.Lock == value)
                    return;

                Backup();

                // Turning the lock on first trims the image to the base aspect ratio by shrinking
                // the relatively longer side. Example: base 200 x 100 and size 50 x 50 give hr 0.5
                // and wr 0.25, so Height becomes 100 x 0.25 = 25.
                if (value)
                {
                    System.Drawing.SizeF basesize = BaseSize;
                    // A zero base size, as with a PDF document that cannot be found, skips the
                    // trim.
                    if (basesize.Width > 0 &&
                        basesize.Height > 0)
                    {
                        double hr = Height / basesize.Height;
                        double wr = Width / basesize.Width;
                        if (hr > wr)
                            Height = basesize.Height * wr;
                        else if (hr < wr)
                            Width = basesize.Width * hr;
                    }
                }

                // The flag is stored last, so the Height or Width assignment above runs with Lock
                // still off and does not recompute the other side.
                primitive.Lock = value;
            }
        }

        /// <summary>
        /// Depth of color in the printing.
        /// </summary>
        public int PrintColorDepth
        {
            get
            {
                // The primitive stores thinness in 0..1; depth is its complement in percent,
                // rounded. Example: thinness 0.25 gives 75.
                var result = (int)System.Math.Round((1.0 - primitive.PrintThinness) * 100);
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                if (PrintColorDepth == value)
                    return;

                // Values outside 0..100 are ignored silently, with no Backup.
                if (value < 0 ||
                    value > 100)
                    return;

                Backup();

                // Example: 75 stores thinness (100 - 75) / 100 = 0.25.
                primitive.PrintThinness = (float)((100.0 - value) / 100.0);
            }
        }

        /// <summary>
        /// Exclude inside clipping?
        /// </summary>
        public bool ClipExclude
        {
            get
            {
                return primitive.ClipExclude;
            }
            set
            {
                if (ClipExclude == value)
                    return;

                Backup();

                primitive.ClipExclude = value;
            }
        }

        /// <summary>
        /// Hide the back?
        /// </summary>
        public bool HideBack
        {
            get
            {
                return primitive.HideBack;
            }
            set
            {
                if (HideBack == value)
                    return;

                Backup();

                primitive.HideBack = value;
            }
        }

        /// <summary>
        /// Used base floor flag.
        /// </summary>
        public override bool UsedBaseFloor
        {
            get
            {
                // Only model-space images report use of the base floor.
                return this.IsModel;
            }
        }

        /// <summary>
        /// Base size.
        /// </summary>
        public System.Drawing.SizeF BaseSize
        {
            get
            {
                // Stays 0 x 0 when the PDF document cannot be found; the Lock code then keeps no
                // ratio.
                var result = new System.Drawing.SizeF(0, 0);
                if (PDFImageMode == true)
                {
                    var id = this.pdfID;
                    var document = Database.GetPDFDocument(id);
                    // Uses the size of page 0, the same page CreateImage renders elsewhere in this
                    // class.
                    if (document != null)
                        result = document.GetPageSize(0);
                }
                else
                {
                    // For bitmaps, the primitive's base image dimensions define the aspect ratio.
                    result.Width = (float)primitive.ImageBaseWidth;
                    result.Height = (float)primitive.ImageBaseHeight;
                }

                GC.KeepAlive(this);
                return result;
            }
        }
        #endregion

        #region Shape properties
        /// <summary>
        /// Height.
        /// </summary>
        public double Height
        {
            get { return primitive.Shape.Height; }
            set
            {
                // Rounding happens before the equality test, so a value that rounds to the current
                // height changes nothing.
                value = Math.Calc.RoundEntity(value);
                if (primitive.Shape.Height == value)
                    return;

                Backup();

                primitive.Shape.Height = value;

                // With Lock on, width follows the new height at the base ratio. It is written
                // straight to the shape, so the Width setter does not run again. Example: base 200
                // x 100 and Height 30 give ratio 0.15 and width 30.
                if (Lock)
                {
                    System.Drawing.SizeF basesize = BaseSize;
                    if (basesize.Height > 0)
                    {
                        double hr = primitive.Shape.Height / basesize.Height;
                        double w = basesize.Width * hr;
                        primitive.Shape.Width = w;
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Width.
        /// </summary>
        public double Width
        {
            get { return primitive.Shape.Width; }
            set
            {
                value = Math.Calc.RoundEntity(value);
                if (primitive.Shape.Width == value)
                    return;

                Backup();

                primitive.Shape.Width = value;

                // Mirrors Height: height follows the new width. Example: base 200 x 100 and Width
                // 50 give ratio 0.25 and height 25.
                if (Lock)
                {
                    System.Drawing.SizeF basesize = BaseSize;
                    if (basesize.Width > 0)
                    {
                        double wr = primitive.Shape.Width / basesize.Width;
                        double h = basesize.Height * wr;
                        primitive.Shape.Height = h;
                    }
                }

                GC.KeepAlive(this);
            }
        }
        #endregion

        #region Geometry properties
        /// <summary>
        /// Base point.
        /// </summary>
        public override Math.Point BasePoint
        {
            get
            {
                // The base point is the rectangle's center, so setting it translates the image
                // without resizing it.
                return primitive.Shape.Center;
            }
            set
            {
                if (primitive.Shape.Center == value)
                {
                    GC.KeepAlive(this);
                    return;
                }

                Backup();

                primitive.Shape.Center = value;
            }
        }

        /// <summary>
        /// Center point.
        /// </summary>
        public Math.Point CenterPoint
        {
            get
            {
                // Same value as BasePoint. There is no setter here; SetParameter maps
                // "CenterPoint" onto BasePoint.
                return primitive.Shape.Center;
            }
        }

        #region On line point
        /// <summary>
        /// Center of the right edge
        /// </summary>
        public Math.Point RightPoint
        {
            get
            {
                var line = primitive.Shape.get_EdgeLine(3);
                var result = line.Middle;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Center of the top edge
        /// </summary>
        public Math.Point TopPoint
        {
            get
            {
                var line = primitive.Shape.get_EdgeLine(0);
                var result = line.Middle;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Center of the left edge
        /// </summary>
        public Math.Point LeftPoint
        {
            get
            {
                var line = primitive.Shape.get_EdgeLine(1);
                var result = line.Middle;
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Center of the bottom edge.
        /// </summary>
        public Math.Point BottomPoint
        {
            get
            {
                var line = primitive.Shape.get_EdgeLine(2);
                var result = line.Middle;
                GC.KeepAlive(this);
                return result;
            }
        }
        #endregion

        #region On edge point
        /// <summary>
        /// Bottom-left edge
        /// </summary>
        public Math.Point LeftBottomPoint
        {
            get
            {
                // Corners are indexed 0 right-top, 1 left-top, 2 left-bottom, 3 right-bottom;
                // GetExportPrimitives relies on this order when mapping corners to pixels.
                var result = primitive.Shape.get_Edge(2);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Top-left edge
        /// </summary>
        public Math.Point LeftTopPoint
        {
            get
            {
                var result = primitive.Shape.get_Edge(1);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Bottom-right edge
        /// </summary>
        public Math.Point RightBottomPoint
        {
            get
            {
                var result = primitive.Shape.get_Edge(3);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Top-right edge
        /// </summary>
        public Math.Point RightTopPoint
        {
            get
            {
                var result = primitive.Shape.get_Edge(0);
                GC.KeepAlive(this);
                return result;
            }
        }
        #endregion

        #region On line-vertex point
		/// <summary>
		/// Specify point of the interpolation from 0 to 1 on right line
		/// </summary>
		/// <param name="interpolater">Interpolater.</param>
		/// <returns>Point.</returns>
        [System.Runtime.CompilerServices.IndexerName("OnLineRightPoint")]
        public Math.Point this[double interpolater]
        {
            get
            {
                // Right-edge member of the OnLine family. IndexerName exposes it as
                // OnLineRightPoint, and GetParameter uses it for "OnLineRight"; interpolater runs
                // from 0 to 1 along the edge line through Lerp.
                var line = primitive.Shape.get_EdgeLine(3);
                var result = line.Lerp(interpolater);
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Specify point of the interpolation from 0 to 1 on top line
        /// </summary>
        /// <param name="interpolater">Interpolater.</param>
        /// <returns>Point.</returns>
        public Math.Point get_OnLineTopPoint(double interpolater)
        {
            // Same scheme on the top edge; GetParameter calls this for the "OnLineTop" name with
            // its bracketed value.
            var line = primitive.Shape.get_EdgeLine(0);
            var result = line.Lerp(interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Specify point of the interpolation from 0 to 1 on left line
        /// </summary>
        /// <param name="interpolater">Interpolater.</param>
        /// <returns>Point.</returns>
        public Math.Point get_OnLineLeftPoint(double interpolater)
        {
            var line = primitive.Shape.get_EdgeLine(1);
            var result = line.Lerp(interpolater);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Specify point of the interpolation from 0 to 1 on bottom line
        /// </summary>
        /// <param name="interpolater">Interpolater.</param>
        /// <returns>Point.</returns>
        public Math.Point get_OnLineBottomPoint(double interpolater)
        {
            var line = primitive.Shape.get_EdgeLine(2);
            var result = line.Lerp(interpolater);
            GC.KeepAlive(this);
            return result;
        }
        #endregion
        #endregion

        #region Methods
		/// <summary>
		/// Set clip path.
		/// </summary>
		/// <param name="points">Clip points.</param>
		public void SetClipPath(PointArray points)
        {
            // Forwards to the primitive without Backup, so the clip change records no undo state
            // for this entity.
            primitive.SetClipPath(points);
            GC.KeepAlive(this);
        }

		/// <summary>
		/// Set arrangement type.
		/// </summary>
		/// <param name="type">Arrangement type.</param>
        public void SetArrangementType(ArrangementTypes type)
        {
            // Flags are set, with Backup, before the reorder so the database sees the new state.
            this.ArrangementType = type;

            // Wrapped in a one-element DbEntities for the database reorder calls. Back and
            // BehindExternal both send the image to the back of the drawing order.
            var entities  = new DbEntities();
            entities.Add(this);
            if (type == ArrangementTypes.Front)
                Database.EntityToFront(entities);
            else
                Database.EntityToBack(entities);

            GC.KeepAlive(this);
        }

		/// <summary>
		/// Convert to image instance from PDF.
		/// </summary>
		/// <param name="scale">Scale.</param>
        public void ConvertToImageFromPDF(double scale)
        {
            // Bitmap images need no conversion.
            if (PDFImageMode == false)
                return;

            // Pixel size is millimetre size times scale times MillimeterToPixel, truncated.
            // Example: 100 x 50 at scale 1 gives 377 x 188.
            var width = (int)(Width * scale * MillimeterToPixel);
            var height = (int)(Height * scale * MillimeterToPixel);
            var size = new System.Drawing.Size(width, height);
            var pdfid = this.pdfID;
            var document = Database.GetPDFDocument(pdfid);
            if (document != null)
            {
                // Backup and the switch happen only when the document is found; otherwise the
                // entity stays in PDF mode, unchanged.
                Backup();

                // The rendered page replaces the PDF link. pdfID is cleared directly because the
                // PDFID setter would also null the new bitmap.
                primitive.Bitmap = document.CreateImage(0, size);
                this.pdfID = null;
            }
        }
        #endregion

        #region Virtual properties
        /// <summary>
        /// Entity type.
        /// </summary>
        public override string EntityType
        {
            get
            {
                return @"General.Image.Image";
            }
        }

        /// <summary>
        /// 2D Export sorting number.
        /// </summary>
        public override int SortNoForExport2D
        {
            get
            {
                // Front images sort as 6 in 2D export and all others as 0; the export code decides
                // how these numbers are ordered.
                return (Front ? 6 : 0);
            }
        }

        /// <summary>
        /// 3D Export sorting number.
        /// </summary>
        public override int SortNoForExport3D
        {
            get
            {
                return (Front ? 3 : 0);
            }
        }

        /// <summary>
        /// Stored here rather than in the primitive, so Copy, Read and Write handle it separately.
        /// </summary>
        bool behindExternal = false;
        /// <summary>
        /// Behind external.
        /// </summary>
        public override bool BehindExternal
        {
            get
            {
                return behindExternal;
            }
            set
            {
                if (behindExternal == value)
                    return;

                Backup();

                behindExternal = value;
            }
        }
        #endregion

        #region Virtual methods
		/// <summary>
		/// Clone the instance.
		/// </summary>
		/// <returns>DbEntity.</returns>
        public override DbEntity Clone()
        {
            // Builds a fresh entity and lets Copy fill both the base and the image state.
            Image newobj = new Image();
			newobj.Copy(this);
            return newobj;
        }

		/// <summary>
		/// Copy from the source instance.
		/// </summary>
		/// <param name="sourceEntity">Source instance.</param>
        public override void Copy(DbEntity sourceEntity)
        {
            // Base state comes first. The image fields are copied only when the source is an
            // Image; otherwise the primitive keeps its current values.
            base.Copy(sourceEntity);

            Image srcprim = sourceEntity as Image;
            if (srcprim != null)
            {
                primitive.Copy(srcprim.primitive);
                this.pdfID = srcprim.pdfID;
                behindExternal = srcprim.behindExternal;
            }
        }

		/// <summary>
		/// Read entity from the reader.
		/// </summary>
		/// <param name="reader">Reader.</param>
        public override void Read(DictionaryReader reader)
        {
            base.Read(reader);

            string label = string.Empty;
            // Primitive fields are read with an empty label, matching Write; the "PDFID" and
            // "BehindExternal" keys below must also match Write.
            primitive.Read(reader, label);

            reader.ReadString("PDFID", ref this.pdfID);
            reader.ReadBoolean("BehindExternal", ref behindExternal);

            GC.KeepAlive(this);
        }

		/// <summary>
		/// Write entity into the writer.
		/// </summary>
		/// <param name="writer">Writer.</param>
        public override void Write(DictionaryWriter writer)
        {
            base.Write(writer);

            string label = string.Empty;
            primitive.Write(writer, label);

            writer.WriteString("PDFID", this.pdfID);
            writer.WriteBoolean("BehindExternal", behindExternal);
            GC.KeepAlive(this);
        }

		/// <summary>
		/// Get parameter.
		/// </summary>
		/// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
		/// <returns>True if successful.</returns>
        public override bool GetParameter(string name, ref string value)
        {
            // Base parameters take priority; only names the base does not handle reach the image
            // lookup.
            if (base.GetParameter(name, ref value))
                return true;

            // Matching uses the reduced name p; for the OnLine names, the bracketed argument is
            // parsed later from the full name.
            var p = StringConvert.GetParameterName(name);
            if (p == "Normal")
            {
                value = Normal.ToString();
            }
            else if (p == "Vector")
            {
                value = Vector.ToString();
            }
            else if (p == "YVector")
            {
                value = YVector.ToString();
            }
            else if (p == "PaperModel")
            {
                value = PaperModel.ToString();
            }
            else if (p == "Front")
            {
                // Both arrangement names return the same ArrangementType text; the property lists
                // offer only one of them, depending on PaperModel.
                value = ArrangementType.ToString();
            }
            else if (p == "FrontForModel")
            {
                value = ArrangementType.ToString();
            }
            else if (p == "Lock")
            {
                value = Lock.ToString();
            }
            else if (p == "PrintColorDepth")
            {
                value = PrintColorDepth.ToString();
            }
            else if (p == "HideBack")
            {
                value = HideBack.ToString();
            }
            else if (p == "Height")
            {
                // Rounded again for display with the same RoundEntity the setters use.
                double roundheight = Math.Calc.RoundEntity(Height);
                value = roundheight.ToString();
            }
            else if (p == "Width")
            {
                double roundwidth = Math.Calc.RoundEntity(Width);
                value = roundwidth.ToString();
            }
            else if (p == "BasePoint")
            {
                value = BasePoint.ToString();
            }
            else if (p == "CenterPoint")
            {
                value = CenterPoint.ToString();
            }
            else if (p == "RightTopPoint")
            {
                value = RightTopPoint.ToString();
            }
            else if (p == "LeftTopPoint")
            {
                value = LeftTopPoint.ToString();
            }
            else if (p == "LeftBottomPoint")
            {
                value = LeftBottomPoint.ToString();
            }
            else if (p == "RightBottomPoint")
            {
                value = RightBottomPoint.ToString();
            }
            else
            {
                // Parsed for every name not matched above, with 0 as the default, before checking
                // for an OnLine name. Example: "OnLineTop" with a bracketed 0.5 yields the
                // midpoint of the top edge.
                var parameters = StringConvert.GetParameterBracketToDouble(name, 0);
                if (p == "OnLineTop")
                {
                    value = this.get_OnLineTopPoint(parameters).ToString();
                }
                else if (p == "OnLineLeft")
                {
                    value = this.get_OnLineLeftPoint(parameters).ToString();
                }
                else if (p == "OnLineBottom")
                {
                    value = this.get_OnLineBottomPoint(parameters).ToString();
                }
                else if (p == "OnLineRight")
                {
                    value = this[parameters].ToString();
                }
                else
                {
                    // Unknown names return false so callers such as MeasureMove can reject them.
                    GC.KeepAlive(this);
                    return false;
                }
            }

            return true;
        }

		/// <summary>
		/// Set parameter.
		/// </summary>
		/// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
		/// <returns>True if successful.</returns>
        public override bool SetParameter(string name, string value)
        {
            if (base.SetParameter(name, value))
                return true;

            // Matches the raw name rather than a reduced one, and accepts no corner, edge or
            // OnLine names.
            if (name == "PaperModel")
            {
                PaperModel = StringConvert.ToBoolean(value);
            }
            else if (name == "Front")
            {
                // Goes through SetArrangementType, so the database drawing order is updated as
                // well as the flags.
                SetArrangementType(StringConvert.ToEnum<ArrangementTypes>(value));
            }
            else if (name == "FrontForModel")
            {
                SetArrangementType(StringConvert.ToEnum<ArrangementTypes>(value));
            }
            else if (name == "Lock")
            {
                Lock = StringConvert.ToBoolean(value);
            }
            else if (name == "PrintColorDepth")
            {
                // Out-of-range numbers are dropped by the PrintColorDepth setter, yet this method
                // still returns true.
                PrintColorDepth = StringConvert.ToInt32(value);
            }
            else if (name == "HideBack")
            {
                HideBack = StringConvert.ToBoolean(value);
            }
            else if (name == "Height")
            {
                Height = StringConvert.ToDouble(value);
            }
            else if (name == "Width")
            {
                Width = StringConvert.ToDouble(value);
            }
            else if (name == "BasePoint")
            {
                var p = Math.Point.Parse(value);
                BasePoint = p;
            }
            else if (name == "CenterPoint")
            {
                // CenterPoint and BasePoint are the same point, so both names write BasePoint.
                var p = Math.Point.Parse(value);
                BasePoint = p;
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

            return true;
        }

		/// <summary>
		/// Check entity parameters.
		/// </summary>
		/// <param name="errs">Error messages.</param>
		/// <returns>True if successful.</returns>
        public override bool CheckParameters(StringCollection errs)
        {
            bool isok = true;

            // Both dimensions are checked even after the first fails, so errs can receive two
            // messages; errs may be null when only the result is needed. The 0.01 threshold equals
            // the minimum ModifyRectangleEdge enforces.
            if (Width < 0.01)
            {
                isok = false;
                if (errs != null)
                    errs.Add("横に0以下の数値は指定できません");
            }

            if (Height < 0.01)
            {
                isok = false;
                if (errs != null)
                    errs.Add("縦に0以下の数値は指定できません");
            }

            GC.KeepAlive(this);
            return isok;
        }

		/// <summary>
		/// Get parameter names of the parameter link.
		/// </summary>
		/// <returns>Parameter names.</returns>
        public override StringCollection GetParameterNamesOfParameterLink()
        {
            var result = base.GetParameterNamesOfParameterLink();
            result.Add("Common.PaperModel");
            // Only one of the two arrangement names is listed, chosen by PaperModel; GetParameter
            // and SetParameter accept both.
            if (PaperModel)
                result.Add("Image.Front");
            else
                result.Add("Image.FrontForModel");
            result.Add("Image.Lock");
            // PrintColorDepth is not offered for PDF images.
            if (PDFImageMode == false)
                result.Add("Image.PrintColorDepth");
            result.Add("Image.HideBack");
            result.Add("Shape.Height");
            result.Add("Shape.Width");
            // The link list offers CenterPoint, while GetPropertyIDs lists BasePoint, Normal and
            // Vector instead.
            result.Add("Geometry.CenterPoint");

            GC.KeepAlive(this);
            return result;
        }

		/// <summary>
		/// Get property IDs.
		/// </summary>
        /// <param name="arg">Argument.</param>
		/// <returns>Property IDs.</returns>
        public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
        {
            var result = base.GetPropertyIDs(arg);
            result.Add("Common.PaperModel");
            if (PaperModel)
                result.Add("Image.Front");
            else
                result.Add("Image.FrontForModel");
            result.Add("Image.Lock");
            if (PDFImageMode == false)
                result.Add("Image.PrintColorDepth");
            result.Add("Image.HideBack");
            result.Add("Shape.Height");
            result.Add("Shape.Width");
            result.Add("Geometry.BasePoint");
            result.Add("Geometry.Normal");
            result.Add("Geometry.Vector");

            GC.KeepAlive(this);
            return result;
        }

		/// <summary>
		/// Create draw entity.
		/// </summary>
		/// <param name="drawingSurface">Drawing surface.</param>
		/// <returns>Draw entity.</returns>
        public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
        {
            // Returns null when the base helper gives no draw entity, before any image work.
            var drawentity = CreateBasicDrawEntity(drawingSurface);
            if (drawentity == null)
                return null;

            // PDF images draw through a temporary PDFImage that shares this shape and the Front
            // and HideBack flags; no bitmap is rendered here.
            if (PDFImageMode)
            {
                var pdfimage = new PDFImage();
                var id = this.pdfID;
                pdfimage.PDFDocument = Database.GetPDFDocument(id);
                pdfimage.Shape = primitive.Shape;
                pdfimage.Front = primitive.Front;
                pdfimage.HideBack = primitive.HideBack;
                pdfimage.AddDrawItemsToDrawEntity(drawentity, drawingSurface);
            }
            else
            {
                // Bitmap images draw straight from the primitive.
                primitive.AddDrawItemsToDrawEntity(drawentity, drawingSurface);
            }

            GC.KeepAlive(this);
            return drawentity;
        }

		/// <summary>
		/// Create search points.
		/// </summary>
		/// <param name="drawingSurface">Drawing surface.</param>
		/// <returns>Search points.</returns>
        public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
        {
            var result = new SearchPoints();

            #region On edge points
            {
                // Search point names match GetParameter keys, so a snapped point name can be
                // turned back into coordinates, as MeasureMove does.
                var p = CenterPoint;
                result.AddPoint("CenterPoint", p, drawingSurface);
            }
            {
                var p = RightTopPoint;
                result.AddPoint("RightTopPoint", p, drawingSurface);
            }
            {
                var p = LeftTopPoint;
                result.AddPoint("LeftTopPoint", p, drawingSurface);
            }
            {
                var p = LeftBottomPoint;
                result.AddPoint("LeftBottomPoint", p, drawingSurface);
            }
            {
                var p = RightBottomPoint;
                result.AddPoint("RightBottomPoint", p, drawingSurface);
            }
            #endregion

            #region On line points
            {
                // Edge lines are registered as OnLine targets under the names GetParameter parses
                // with a bracketed interpolation value.
                var line = primitive.Shape.get_EdgeLine(0);
                result.AddOnLine("OnLineTop", line, drawingSurface);
            }
            {
                var line = primitive.Shape.get_EdgeLine(1);
                result.AddOnLine("OnLineLeft", line, drawingSurface);
            }
            {
                var line = primitive.Shape.get_EdgeLine(2);
                result.AddOnLine("OnLineBottom", line, drawingSurface);
            }
            {
                var line = primitive.Shape.get_EdgeLine(3);
                result.AddOnLine("OnLineRight", line, drawingSurface);
            }
            #endregion

            GC.KeepAlive(this);
            return result;
        }

		/// <summary>
		/// Create trackers.
		/// </summary>
		/// <param name="drawingSurface">Drawing surface.</param>
		/// <returns>Trackers.</returns>
        public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
        {
            var result = new Trackers();

            #region Modify rectangle edge trackers
            // Corner trackers appear only when the normal, mapped into surface coordinates, has a
            // Z part not near zero, that is, when the rectangle is not seen edge-on. With a null
            // surface the untransformed normal is tested.
            var normal = Normal;
            if (drawingSurface != null)
            {
                var matrix = drawingSurface.TransformMatrix;
                normal *= matrix;
            }
            if (Math.Calc.IsNearZero(normal.Z) == false)
            {
                {
                    // Each corner tracker takes the diagonally opposite corner as its base, the
                    // corner ModifyRectangleEdge keeps fixed.
                    var p = LeftTopPoint;
                    var basep = RightBottomPoint;
                    var normal1 = Normal;
                    var vector = Vector;
                    var tracker = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftTopPoint", p, basep, normal1, vector);
                    result.Add(tracker);
                }
                {
                    var p = LeftBottomPoint;
                    var basep = RightTopPoint;
                    var normal1 = Normal;
                    var vector = Vector;
                    var tracker = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftBottomPoint", p, basep, normal1, vector);
                    result.Add(tracker);
                }
                {
                    var p = RightTopPoint;
                    var basep = LeftBottomPoint;
                    var normal1 = Normal;
                    var vector = Vector;
                    var tracker = CreateModifyRectangleEdgeTracker(drawingSurface, "RightTopPoint", p, basep, normal1, vector);
                    result.Add(tracker);
                }
                {
                    var p = RightBottomPoint;
                    var basep = LeftTopPoint;
                    var normal1 = Normal;
                    var vector = Vector;
                    var tracker = CreateModifyRectangleEdgeTracker(drawingSurface, "RightBottomPoint", p, basep, normal1, vector);
                    result.Add(tracker);
                }
            }
            #endregion

            #region Modify on axis trackers
            {
                // Axis trackers start at their edge midpoint and point outward: top along YVector,
                // bottom along its negation, left along -Vector, right along Vector. Their names
                // are the cases ModifyOnAxis switches on.
                var p = TopPoint;
                var basep = TopPoint;
                var vector = YVector;
                var tracker = CreateModifyOnAxisTracker(drawingSurface, "TopPoint", p, basep, vector);
                result.Add(tracker);
            }
            {
                var p = BottomPoint;
                var basep = BottomPoint;
                var vector = YVector * -1.0;
                var tracker = CreateModifyOnAxisTracker(drawingSurface, "BottomPoint", p, basep, vector);
                result.Add(tracker);
            }
            {
                var p = LeftPoint;
                var basep = LeftPoint;
                var vector = Vector * -1.0;
                var tracker = CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", p, basep, vector);
                result.Add(tracker);
            }
            {
                var p = RightPoint;
                var basep = RightPoint;
                var vector = Vector;
                var tracker = CreateModifyOnAxisTracker(drawingSurface, "RightPoint", p, basep, vector);
                result.Add(tracker);
            }
            #endregion

            #region Rotate and move trackers
            {
                var vector = Vector;
                var normal1 = Normal;
                // The rotate handle's angle comes from the base helper, given Normal and Vector;
                // the rotate and move trackers both sit at the center.
                var rotateangle = base.GetRotateTrackerAngle(normal1, vector, drawingSurface);
                var tracker = CreateRotateTracker(drawingSurface, BasePoint, rotateangle);
                result.Add(tracker);
            }
            {
                var tracker = CreateMoveTracker(drawingSurface, BasePoint);
                result.Add(tracker);
            }
            #endregion

            GC.KeepAlive(this);
            return result;
        }

		/// <summary>
		/// Create hidden entity.
		/// </summary>
		/// <param name="drawingSurface">Drawing surface.</param>
        /// <param name="gap">Gap.</param>
		/// <returns>Hidden entity.</returns>
        public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
        {
            // Images produce no hidden-line entity.
            return null;
        }

		/// <summary>
		/// Create shading entity.
		/// </summary>
		/// <param name="shadingDocument">Shading document.</param>
		/// <returns>Shading entity.</returns>
        public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
        {
            // Images are skipped entirely when the shading settings turn off image output.
            if (shadingDocument.Settings.CreateImage == false)
                return null;

            var shadingentity = CreateBasicShadingEntity(shadingDocument);
            if (shadingentity == null)
                return null;

            if (PDFImageMode)
            {
                // PDF pages render at Width x Height times the shading scale, without
                // MillimeterToPixel. Example: 100 x 50 at scale 4 gives 400 x 200.
                var width = Width * shadingDocument.Settings.Scale;
                var height = Height * shadingDocument.Settings.Scale;
                var size = new System.Drawing.Size((int)width, (int)height);
                var id = this.pdfID;
                var document = Database.GetPDFDocument(id);
                if (document != null)
                {
                    // Assigned to the primitive directly, bypassing the Bitmap setter, so pdfID
                    // survives and no Backup is taken.
                    primitive.Bitmap = document.CreateImage(0, size);
                    if (primitive.Bitmap != null)
                    {
                        primitive.AddShadingItemsToShadingEntity(shadingentity, shadingDocument.Settings);

                        // After the shading items are added, the temporary bitmap is disposed and
                        // cleared, leaving the entity in PDF mode again.
                        System.Drawing.Image bitmap = primitive.Bitmap;
                        if (bitmap != null)
                            bitmap.Dispose();
                        primitive.Bitmap = null;
                    }
                }
            }
            else
            {
                primitive.AddShadingItemsToShadingEntity(shadingentity, shadingDocument.Settings);
            }

            GC.KeepAlive(this);
            return shadingentity;
        }

		/// <summary>
		/// Get export primitives.
		/// </summary>
		/// <param name="drawingSurface">Drawing surface.</param>
		/// <returns>Export primitives.</returns>
        public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
        {
            // Returns null when the base helper gives no export list.
            var result = CreateBasicExportPrimitives(drawingSurface);
            if (result == null)
                return null;

            // Works on a clone of the primitive; the transforms and bitmap assignments below
            // target the clone, not this entity's primitive.
            var newprimitive = (ValleLia.Primitives.Image)primitive.Clone();
            if (PDFImageMode)
            {
                var id = this.pdfID;
                var document = Database.GetPDFDocument(id);
                if (document != null)
                {
                    // Shading surfaces get a page rendered at the application-wide shading scale
                    // instead of going through the surface transform.
                    if (drawingSurface.Type == DrawingSurfaceType.ShadingSurface)
                    {
                        var width = (int)(Width * ValleLia.Application.ShadingSettings.Scale);
                        var height = (int)(Height * ValleLia.Application.ShadingSettings.Scale);
                        var size = new System.Drawing.Size(width, height);
                        newprimitive.Bitmap = document.CreateImage(0, size);
                    }
                    else
                    {
                        // Other surfaces: the copy is moved into surface coordinates, matrix
                        // first, then scale, the same order PaperModel uses.
                        Matrix tm = drawingSurface.TransformMatrix;
                        newprimitive.Shape.op_MultiplicationAssignment(tm);
                        newprimitive.Shape.op_MultiplicationAssignment(drawingSurface.TransformScale);

                        // Nothing is exported when the copy faces away with HideBack set (normal Z
                        // below 0.001) or is seen edge-on.
                        if ((newprimitive.HideBack &&
                             newprimitive.Shape.Normal.Z < 0.001) ||
                            Math.Calc.IsNearZero(newprimitive.Shape.Normal.Z))
                        {
                            GC.KeepAlive(this);
                            return null;
                        }
                        // p0 collects the maximum and p1 the minimum of the four transformed
                        // corners, giving an axis-aligned bounding rectangle in surface units.
                        var points = newprimitive.Shape.Edges;
                        var p0 = points[0];
                        var p1 = points[0];
                        for (int i = 1; i < points.Length; i++)
                        {
                            p0.Maximize(points[i]);
                            p1.Minimize(points[i]);
                        }
                        var y = p1.Y;
                        var x = p1.X;
                        var imagerect = new System.Drawing.RectangleF((float)x, (float)y, (float)(p0.X - x), (float)(p0.Y - y));
                        var drawrange = drawingSurface.DrawRange;
                        // For external entities the draw range is shifted by the negated,
                        // transformed external base point before clipping.
                        if (IsExternal)
                        {
                            tm = drawingSurface.TransformMatrix;
                            var offset = -(ExternalBasePoint * tm * drawingSurface.TransformScale);
                            System.Drawing.PointF pt = (System.Drawing.PointF)offset;
                            drawrange.Offset(pt);
                        }
                        // Only the visible part of the image is rasterized; an empty intersection
                        // returns null.
                        imagerect.Intersect(drawrange);
                        if (imagerect.Width != 0.0f &&
                            imagerect.Height != 0.0f)
                        {
                            // The copy becomes an axis-aligned rectangle over the clipped area,
                            // keeping its center Z. It is then taken back to model space by
                            // dividing by the scale and applying the reverse matrix, the forward
                            // steps undone in reverse order.
                            newprimitive.Shape.Vector = Math.Point.XVector;
                            newprimitive.Shape.Normal = Math.Point.ZVector;
                            newprimitive.Shape.Width = imagerect.Width;
                            newprimitive.Shape.Height = imagerect.Height;
                            var imagecenterz = newprimitive.Shape.Center.Z;
                            var imagecentery = imagerect.Top + (imagerect.Height * 0.5);
                            var imagecenterx = imagerect.Left + (imagerect.Width * 0.5);
                            var imagecenterpoint = new Math.Point(imagecenterx, imagecentery, imagecenterz);
                            newprimitive.Shape.Center = imagecenterpoint;
                            newprimitive.Shape.op_MultiplicationAssignment(1.0 / drawingSurface.TransformScale);
                            tm = drawingSurface.TransformReverseMatrix;
                            newprimitive.Shape.op_MultiplicationAssignment(tm);
                            // Each corner's pixel position is measured from the clipped
                            // rectangle's left and bottom, with Y negated so the larger Y lands on
                            // row 0. Example: Left 10, Bottom 50 and corner (20, 50) map to pixel
                            // (37, 0). Corners are passed as left-top, right-top, left-bottom,
                            // right-bottom (edges 1, 0, 2, 3).
                            var si = new System.Drawing.Size((int)(imagerect.Width * MillimeterToPixel), (int)(imagerect.Height * MillimeterToPixel));
                            var l0 = imagerect.Bottom;
                            var pi0 = new System.Drawing.Point((int)((points[1].X - imagerect.Left) * MillimeterToPixel), (int)(-(points[1].Y - l0) * MillimeterToPixel));
                            var l1 = imagerect.Bottom;
                            var pi1 = new System.Drawing.Point((int)((points[0].X - imagerect.Left) * MillimeterToPixel), (int)(-(points[0].Y - l1) * MillimeterToPixel));
                            var l2 = imagerect.Bottom;
                            var pi2 = new System.Drawing.Point((int)((points[2].X - imagerect.Left) * MillimeterToPixel), (int)(-(points[2].Y - l2) * MillimeterToPixel));
                            var l3 = imagerect.Bottom;
                            var pi3 = new System.Drawing.Point((int)((points[3].X - imagerect.Left) * MillimeterToPixel), (int)(-(points[3].Y - l3) * MillimeterToPixel));
                            newprimitive.Bitmap = document.CreateImage(0, si, pi0, pi1, pi2, pi3);
                        }
                        else
                        {
                            GC.KeepAlive(this);
                            return null;
                        }
                    }
                }
            }

            // A copy left without a bitmap exports nothing, whether from a missing PDF document or
            // from a bitmap image with none set.
            if (newprimitive.Bitmap == null)
            {
                GC.KeepAlive(this);
                return null;
            }

            result.Add(newprimitive);

            GC.KeepAlive(this);
            return result;
        }

		/// <summary>
		/// Get the bounding box.
		/// </summary>
		/// <returns>Bounding box.</returns>
        public override Box GetBoundingBox()
        {
            var result = primitive.GetBoundingBox();
            GC.KeepAlive(this);
            return result;
        }

		/// <summary>
		/// Intersects viewport clip box.
		/// </summary>
        /// <param name="clipBox">Clip box.</param>
		/// <returns>True if successful.</returns>
        public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
        {
            bool result = clipBox.Intersects(primitive.Shape);
            GC.KeepAlive(this);
            return result;
        }

		/// <summary>
		/// Use PDF document.
		/// </summary>
		/// <param name="pdfIDs">PDF IDs.</param>
        public override void UsePDFDocument(Tools.StringCollection pdfIDs)
        {
            if (PDFImageMode)
            {
                // Adds the ID only if absent, so a list shared across entities holds each
                // referenced PDF document once.
                if (pdfIDs.Contains(this.pdfID) == false)
                    pdfIDs.Add(this.pdfID);
            }

            GC.KeepAlive(this);
            return;
        }
        #endregion

        #region Method of IMove
		/// <summary>
		/// Move entity.
		/// </summary>
		/// <param name="arg">Move argument.</param>
        public virtual void Move(MoveArg arg)
        {
            // Backup comes before the move; each transform method below opens the same way.
            Backup();

            primitive.Move(arg.MoveVector);

            GC.KeepAlive(this);
            return;
        }
        #endregion

        #region Methods of IRotate
		/// <summary>
		/// Rotate entity.
		/// </summary>
		/// <param name="arg">Rotate argument.</param>
        public virtual void Rotate(RotateArg arg)
        {
            Backup();

            // Rotates about arg.BasePoint by translating it to the origin, rotating, then
            // translating back. Example: base (10,0,0) and a matrix turning X onto Y take (11,0,0)
            // to (1,0,0), then (0,1,0), then (10,1,0).
            Math.Point invmove = -arg.BasePoint;
            primitive.Move(invmove);
            primitive.Rotate(arg.RotateMatrix);
            primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
            return;
        }
        #endregion

        #region Methods of IScale
		/// <summary>
		/// Scale entity.
		/// </summary>
		/// <param name="arg">Scale argument.</param>
        public virtual void Scale(ScaleArg arg)
        {
            Backup();

            // Same scheme for scaling. Example: base (10,0,0) and scale 2 take (12,0,0) to
            // (2,0,0), then (4,0,0), then (14,0,0).
            Math.Point invmove = -arg.BasePoint;
            primitive.Move(invmove);
            primitive.Scale(arg.Scale);
            primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
            return;
        }
        #endregion

        #region Methods of IReverse
		/// <summary>
		/// Reverse entity.
		/// </summary>
		/// <param name="arg">Reverse argument.</param>
        public virtual void Reverse(ReverseArg arg)
        {
            Backup();

            // Mirrors per axis flag about the base point, with the same translate, operate,
            // translate steps.
            Math.Point invmove = -arg.BasePoint;
            primitive.Move(invmove);
            primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
            primitive.Move(arg.BasePoint);

            GC.KeepAlive(this);
            return;
        }
        #endregion

        #region Methods of IMeasure
		/// <summary>
		/// Measure move entity
		/// </summary>
		/// <param name="arg">Measure argument.</param>
		/// <returns>True if successful.</returns>
        public virtual bool MeasureMove(MeasureArg arg)
        {
            string value;
            Math.Point basep;
            Math.Point p;

            // Identical names give no distance to measure, so they are rejected before any Backup.
            if (arg.BasePointName == arg.MovePointName)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Backup is taken before the lookups, so a later failure still leaves a backup entry.
            Backup();

            value = null;
            // Points are resolved by name through GetParameter and parsed back from text, so any
            // name CreateSearchPoints publishes works, including bracketed OnLine names.
            if (GetParameter(arg.BasePointName, ref value) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            basep = Math.Point.Parse(value);

            if (GetParameter(arg.MovePointName, ref value) == false)
            {
                GC.KeepAlive(this);
                return false;
            }
            p = Math.Point.Parse(value);

            var rect = primitive.Shape;
            // The argument reshapes rect from the two points; false returns before anything is
            // applied.
            if (arg.MeasureMoveRectangle(ref rect, basep, p) == false)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Applied through the setters, so rounding and Lock apply. With Lock on, Width is set
            // after Height and its setter recomputes the height, so the width result decides.
            Height = rect.Height;
            Width = rect.Width;
            BasePoint = rect.Center;

            return true;
        }
        #endregion

        #region Methods of ICreatePrimitiveList
		/// <summary>
		/// Create primitive list.
		/// </summary>
		/// <returns>Primitive list.</returns>
        public virtual PrimitiveList CreatePrimitiveList()
        {
            var newobj = new PrimitiveList();

            // The list receives a clone of the primitive rather than the entity's own instance.
            newobj.Add(primitive.Clone());

            GC.KeepAlive(this);
            return newobj;
        }
        #endregion

        #region Methods of IModifyOnAxis
		/// <summary>
		/// Modify on axis.
		/// </summary>
		/// <param name="arg">Modify on axis argument.</param>
        public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
        {
            Backup();

            switch (arg.Name)
            {
                case "TopPoint":
                case "BottomPoint":
                    // With the center as base, arg.Value is taken as a half extent and doubled to
                    // give the full height; the center stays where it is.
                    if (arg.basePointIsCenter)
                    {
                        var newvalue = arg.Value * 2.0;
                        Height = Math.Calc.GetAboveMinimumValue(false, Height, newvalue);
                    }
                    else
                    {
                        // Otherwise the opposite edge stays fixed and the center moves by half the
                        // size change. Example: Height 10 dragged to 14 at TopPoint gives m =
                        // YVector x -2, so the center moves 2 up and the bottom edge stays 5 below
                        // the old center.
                        var newvalue = arg.Value;
                        var result = Math.Calc.GetAboveMinimumValue(false, Height, newvalue);
                        if (arg.Name == "TopPoint")
                        {
                            var m = YVector * ((Height - result) * 0.5);
                            var p = BasePoint - m;
                            BasePoint = p;
                        }
                        else
                        {
                            var m = YVector * ((Height - result) * 0.5);
                            var p = BasePoint + m;
                            BasePoint = p;
                        }
                        // Height is set after the center; with Lock on, the Height setter then
                        // resizes the width around the new center.
                        Height = result;
                    }
                    break;
                case "RightPoint":
                case "LeftPoint":
                    if (arg.basePointIsCenter)
                    {
                        var newvalue = arg.Value * 2.0;
                        Width = Math.Calc.GetAboveMinimumValue(false, Width, newvalue);
                    }
                    else
                    {
                        var newvalue = arg.Value;
                        var result = Math.Calc.GetAboveMinimumValue(false, Width, newvalue);
                        if (arg.Name == "RightPoint")
                        {
                            // Same rule along Vector: RightPoint keeps the left edge fixed and
                            // LeftPoint keeps the right edge fixed.
                            var m = Vector * ((Width - result) * 0.5);
                            var p = BasePoint - m;
                            BasePoint = p;
                        }
                        else
                        {
                            var m = Vector * ((Width - result) * 0.5);
                            var p = BasePoint + m;
                            BasePoint = p;
                        }
                        Width = result;
                    }
                    break;
            }

            GC.KeepAlive(this);
            return;
        }
        #endregion

        #region Methods of IModifyRectangleEdge
		/// <summary>
		/// Modify rectangle edge point.
		/// </summary>
		/// <param name="arg">Modify rectangle edge argument.</param>
        public virtual void ModifyRectangleEdge(ModifyRectangleEdgeArg arg)
        {
            double xsign, ysign;
            // The corner name sets the sign along Vector and YVector; any other name returns
            // before Backup.
            switch (arg.Name)
            {
                case "LeftTopPoint":
                    xsign = -1.0;
                    ysign = 1.0;
                    break;
                case "LeftBottomPoint":
                    xsign = -1.0;
                    ysign = -1.0;
                    break;
                case "RightTopPoint":
                    xsign = 1.0;
                    ysign = 1.0;
                    break;
                case "RightBottomPoint":
                    xsign = 1.0;
                    ysign = -1.0;
                    break;
                default:
                    GC.KeepAlive(this);
                    return;
            }

            Backup();

            // The corner's signs turn XValue and YValue into width and height, never below 0.01.
            // Example: LeftTopPoint with XValue -12 and YValue 8 gives width 12 and height 8.
            double width = System.Math.Max(arg.XValue * xsign, 0.01);
            double height = System.Math.Max(arg.YValue * ysign, 0.01);

            // With Lock on, the larger base ratio wins and the other side grows to match. Example:
            // base 200 x 100 and a drag to 50 x 50 give ratiow 0.25 and ratioh 0.5, so width
            // becomes 100 and the result is 100 x 50.
            if (Lock)
            {
                System.Drawing.SizeF basesize = BaseSize;
                double ratiow = 0.0;
                double ratioh = 0.0;
                if (basesize.Width > 0.0)
                    ratiow = width / basesize.Width;
                if (basesize.Height > 0.0)
                    ratioh = height / basesize.Height;
                if (ratiow < ratioh)
                {
                    width = basesize.Width * ratioh;
                }
                else
                {
                    height = basesize.Height * ratiow;
                }
            }

            // The center shifts by half of each size change toward the dragged corner, keeping the
            // opposite corner fixed. Example: RightTopPoint growing the width from 10 to 16 moves
            // the center 3 along Vector.
            var ym = YVector * ((height - Height) * 0.5) * ysign;
            var xm = Vector * ((width - Width) * 0.5) * xsign;
            var move = xm + ym;
            var newbasep = BasePoint + move;
            // Center first, then size; with Lock on, the final Height setter recomputes the width
            // from the height at the base ratio.
            BasePoint = newbasep;
            Width = width;
            Height = height;

            GC.KeepAlive(this);
            return;
        }
        #endregion
    }
}
