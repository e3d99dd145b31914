/*
 * Shows a spreadsheet as a rectangular picture in the drawing database. SetWorkBook loads a
 * workbook, renders the used range of its first sheet to a bitmap and sizes the rectangle to that
 * bitmap. All geometry and image state lives in one image primitive whose Shape holds the centre,
 * in-plane axes Vector and YVector, and Normal. Most setters return early on an unchanged value
 * and call Backup before changing anything. Editor input reaches the shape through named
 * parameters, trackers and the IModifyOnAxis and IModifyRectangleEdge handlers, which resize the
 * rectangle and shift its centre so that the opposite side or corner stays put.
 */
#pragma warning disable 1591

namespace ValleLia.Entities.General
{
	using System;
	using System.Drawing;
	using static ValleLia.Application;
	using ValleLia.Tools;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Shading;
	using System.Collections.Specialized;
	using System.Windows.Forms;
	using SpreadsheetGear;
	using SpreadsheetGear.Drawing;
	using Point = ValleLia.Math.Point;
	using Rectangle = ValleLia.Math.Rectangle;
	using Image = ValleLia.Primitives.Image;
	using StringCollection = System.Collections.Specialized.StringCollection;

	/// <summary>
	/// Draw-database entity that keeps its picture, rectangle and print flags in one image
	/// primitive. Copy, Read and Write carry only that primitive and the base entity state, so the
	/// loaded workbook is not duplicated or persisted by them.
	/// </summary>
	[Serializable()]
	public class Excel : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList
		, IMeasure, IModifyOnAxis, IDeleteRange, IModifyRectangleEdge
	{
		/// <summary>
		/// Holds the shape, bitmap, lock, front, clip and print settings. It is created in the
		/// constructor and never reassigned, so members can use it without a null check.
		/// </summary>
		private ValleLia.Primitives.Image primitive;	// プリミティブデータ
		/// <summary>
		/// Set only by SetWorkBook; no other member here reads it.
		/// </summary>
		private IWorkbook workBook;	// ワークブック

		/// <summary>
		/// Positional indices passed to Shape.get_EdgeLine to select one side of the rectangle.
		/// </summary>
		private const int TopEdgeIndex = 0;
		private const int LeftEdgeIndex = 1;
		private const int BottomEdgeIndex = 2;
		private const int RightEdgeIndex = 3;

		/// <summary>
		/// Positional indices passed to Shape.get_Edge to select one corner of the rectangle.
		/// </summary>
		private const int RightTopCornerIndex = 0;
		private const int LeftTopCornerIndex = 1;
		private const int LeftBottomCornerIndex = 2;
		private const int RightBottomCornerIndex = 3;

		// コンストラクタ

		public Excel()
		{
			// Starts with an empty image primitive; the bitmap and size come later from
			// SetWorkBook, Read or Copy.
			primitive = new ValleLia.Primitives.Image();
		}

		// プロパティ

		#region "Normal"

		public ValleLia.Math.Point Normal
		{
			get
			{
				return primitive.Shape.Normal;
			}
			set
			{
				// An equal value returns before Backup, so assigning the current normal records
				// nothing.
				if (primitive.Shape.Normal == value) {
					return;
				}
				Backup();
				primitive.Shape.Normal = value;
			}
		}

		#endregion

		#region "Vector"

		public ValleLia.Math.Point Vector
		{
			get
			{
				return primitive.Shape.Vector;
			} 
			set
			{
				if (primitive.Shape.Vector == value) {
					return;
				}
				Backup();
				primitive.Shape.Vector = value;
			}
		}

		#endregion

		#region "YVector"

		/// <summary>
		/// Read-only; it can change only through operations on the shape, such as Rotate.
		/// </summary>
		public ValleLia.Math.Point YVector
		{
			get
			{
				return primitive.Shape.YVector;
			} 
		}

		#endregion

		#region "Bitmap"

		public System.Drawing.Image Bitmap
		{
			get
			{
				return primitive.Bitmap;
			}
			set
			{
				// Assigning the same instance returns at once. Without this check the disposal
				// below would destroy the image that is being kept.
				if (primitive.Bitmap == value) {
					return;
				}
				Backup();
				// The previous image is disposed. Any reference a caller got from the getter
				// becomes unusable once a new bitmap is assigned.
				System.Drawing.Image before = primitive.Bitmap; 
				if (before != null) {
					before.Dispose();
				}
				primitive.Bitmap = value;
			}
		}
		#endregion

		#region "PaperModel"

		public bool PaperModel
		{
			get
			{
				// Paper placement is the inverse of the base IsModel flag.
				return !IsModel;
			}
			set
			{
				if (PaperModel == value) {
					return;
				}
				Backup();
				if (value == true) {
					// Model to paper: the shape goes through the current surface's matrix, then
					// its scale, then its offset. It is then tied to the current layout. With no
					// surface, only LayoutID changes.
					IDrawingSurface drawingSurface = OwnerDrawingSurface;
					if (drawingSurface != null) {
						Matrix transformMatrix = drawingSurface.TransformMatrix;
						primitive.Shape *= transformMatrix;
						primitive.Shape *= drawingSurface.TransformScale;
						ValleLia.Math.Point transformOffset = drawingSurface.TransformOffset;
						primitive.Shape.Move(transformOffset);
					}
					LayoutID = CurrentLayoutID;
				} else {
					// Paper to model undoes the forward conversion in reverse order: remove the
					// viewport offset, apply its reverse matrix, divide by its scale. The shape
					// then joins layout 0 under the viewport's name. With no current viewport,
					// nothing but Backup happens.
					Viewport viewport = CurrentViewport;
					if (viewport != null) {
						ValleLia.Math.Point invOffset = -viewport.TransformOffset;
						primitive.Shape.Move(invOffset);
						Matrix transformReverseMatrix = viewport.TransformReverseMatrix;
						primitive.Shape *= transformReverseMatrix;
						primitive.Shape *= 1 / viewport.Scale;
						LayoutID = 0;
						ViewportName = viewport.Name;
					}
				}
			}
		}

		#endregion

		#region "Front"

		public bool Front
		{
			get
			{
				return primitive.Front;
			}
			set
			{
				if (primitive.Front == value) {
					return;
				}
				Backup();
				primitive.Front = value;
			}
		}

		#endregion
	
		#region "Lock"

		public bool Lock
		{
			get
			{
				return primitive.Lock;
			} 
			set
			{
				if (primitive.Lock == value) {
					return;
				}
				Backup();
				// Turning the lock on shrinks whichever side is too large, so the rectangle takes
				// the base image's aspect. Example: base 200x100, current 300x300 gives rvHeight 3
				// and rvWidth 1.5, so Height becomes 100*1.5 = 150 and the result is 300x150.
				SizeF baseSize = BaseSize;
				if (value == true && baseSize.Width > 0f && baseSize.Height > 0f) {
					double rvHeight = Height / baseSize.Height;
					double rvWidth = Width / baseSize.Width;
					if (rvHeight > rvWidth) {
						// primitive.Lock is still false here, so the Height and Width setters do
						// not run their own aspect correction again.
						Height = baseSize.Height * rvWidth;
					} else if (rvHeight < rvWidth) {
						Width = baseSize.Width * rvHeight;
					}
				}
				// The flag is stored only after the resize, and it is stored even when the base
				// size is zero and no resize took place.
				primitive.Lock = value;
			}
		}
		#endregion

		#region "PrintColorDepth"

		public int PrintColorDepth
		{
			get
			{
				// Exposes the stored thinness as a 0–100 depth. Thinness 0.25 reads as depth 75.
				int value = (int)System.Math.Round((1 - primitive.PrintThinness) * 100);
				return value;
			}
			set
			{
				// Values outside 0–100 are ignored silently rather than clamped.
				if (PrintColorDepth == value || value < 0 || value > 100) {
					return;
				}
				Backup();
				// Depth 75 is stored as thinness (100-75)/100 = 0.25, the inverse of the getter.
				primitive.PrintThinness = (float)((100 - value) / 100.0);
			}
		}
		#endregion

		#region "ClipExclude"

		public bool ClipExclude
		{
			get
			{
				return primitive.ClipExclude;
			}
			set
			{
				if (ClipExclude == value) {
					return;
				}
				Backup();
				primitive.ClipExclude = value;
			}
		}

		#endregion

		#region "HideBack"

		public bool HideBack
		{
			get
			{
				return primitive.HideBack;
			} 
			set
			{
				if (HideBack == value) {
					return;
				}
				Backup();
				primitive.HideBack = value;
			}
		}

		#endregion

		#region "BaseSize"

		public SizeF BaseSize
		{
			get
			{
				// Read from the primitive's image base width and height, so a zero component means
				// no base size is known. The lock logic skips aspect work in that case.
				SizeF value = new SizeF(0f, 0f);
				value.Width = (float)primitive.ImageBaseWidth;
				value.Height = (float)primitive.ImageBaseHeight;
				return value;
			} 
		}
		#endregion

		#region "Height"

		public double Height
		{
			get
			{
				return primitive.Shape.Height;
			} 
			set
			{
				// The value is rounded before the equality test, so two inputs that round the same
				// count as no change.
				value = Calc.RoundEntity(value);
				if (primitive.Shape.Height == value) {
					return;
				}
				Backup();
				primitive.Shape.Height = value;
				SizeF baseSize = BaseSize;
				// With the lock on, Width follows the base aspect. Example: base 200x100 with
				// Height set to 50 gives aspect 0.5, so Width becomes 100.
				if (Lock == true && baseSize.Height > 0f) {
					double aspect = primitive.Shape.Height / baseSize.Height;
					double wideth = baseSize.Width * aspect;
					primitive.Shape.Width = wideth;
				}
			}
		}

		#endregion

		#region "Width"

		public double Width
		{
			get
			{
				return primitive.Shape.Width;
			} 
			set
			{
				value = Calc.RoundEntity(value);
				if (primitive.Shape.Width == value) {
					return;
				}
				Backup();
				primitive.Shape.Width = value;
				SizeF baseSize = BaseSize;
				// The mirror of the Height setter. Base 200x100 with Width set to 400 gives aspect
				// 2, so Height becomes 200.
				if (Lock == true && baseSize.Width > 0f) {
					double aspect = primitive.Shape.Width / baseSize.Width;
					double height = baseSize.Height * aspect;
					primitive.Shape.Height = height;
				}
			}
		}

		#endregion

		#region "BasePoint"

		/// <summary>
		/// The base point is the rectangle's centre, so setting it moves the whole picture without
		/// resizing it.
		/// </summary>
		public override ValleLia.Math.Point BasePoint
		{
			get
			{
				return primitive.Shape.Center;
			}
			set
			{
				if (primitive.Shape.Center == value) {
					return;
				}

				Backup();
				primitive.Shape.Center = value;
			}
		}

		#endregion

		#region "CenterPoint"

		public ValleLia.Math.Point CenterPoint
		{
			get
			{
				return primitive.Shape.Center;
			}
		}

		#endregion

		#region "RightPoint"

		public ValleLia.Math.Point RightPoint
		{
			get
			{
				// The midpoint of the right side, taken from that edge line; the top, left and
				// bottom midpoints below work the same way.
				ValleLia.Math.Line rightLine = primitive.Shape.get_EdgeLine(RightEdgeIndex);
				ValleLia.Math.Point result = rightLine.Middle;
				return result;
			}
		}
		#endregion

		#region "TopPoint"

		public ValleLia.Math.Point TopPoint
		{
			get
			{
				ValleLia.Math.Line rightLine = primitive.Shape.get_EdgeLine(TopEdgeIndex);
				ValleLia.Math.Point result = rightLine.Middle;
				return result;
			}
		}
		#endregion

		#region "LeftPoint"

		public ValleLia.Math.Point LeftPoint
		{
			get
			{
				ValleLia.Math.Line rightLine = primitive.Shape.get_EdgeLine(LeftEdgeIndex);
				ValleLia.Math.Point result = rightLine.Middle;
				return result;
			}
		}
		#endregion

		#region "BottomPoint"

		public ValleLia.Math.Point BottomPoint
		{
			get
			{
				ValleLia.Math.Line rightLine = primitive.Shape.get_EdgeLine(BottomEdgeIndex);
				ValleLia.Math.Point result = rightLine.Middle;
				return result;
			}
		}
		#endregion

		#region "LeftBottomPoint"

		public ValleLia.Math.Point LeftBottomPoint
		{
			get
			{
				// A corner read directly from the shape by its corner index.
				ValleLia.Math.Point result = primitive.Shape.get_Edge(LeftBottomCornerIndex);
				return result;
			}
		}
		#endregion

		#region "LeftTopPoint"

		public ValleLia.Math.Point LeftTopPoint
		{
			get
			{
				ValleLia.Math.Point result = primitive.Shape.get_Edge(LeftTopCornerIndex);
				return result;
			}
		}
		#endregion

		#region "RightBottomPoint"

		public ValleLia.Math.Point RightBottomPoint
		{
			get
			{
				ValleLia.Math.Point result = primitive.Shape.get_Edge(RightBottomCornerIndex);
				return result;
			}
		}
		#endregion

		#region "RightTopPoint"

		public ValleLia.Math.Point RightTopPoint
		{
			get
			{
				ValleLia.Math.Point result = primitive.Shape.get_Edge(RightTopCornerIndex);
				return result;
			}
		}
		#endregion

		#region "OnLineTopPoint"

		/// <summary>
		/// Linear interpolation along the top side. Rate 0 and 1 are its two ends and 0.5 is
		/// halfway; the direction depends on how the shape orders that edge's points.
		/// </summary>
		public ValleLia.Math.Point get_OnLineTopPoint(double interpolater)
		{
			ValleLia.Math.Line topLine = primitive.Shape.get_EdgeLine(TopEdgeIndex);
			ValleLia.Math.Point result = topLine.Lerp(interpolater);
			return result;
		}
		#endregion

		#region "OnLineLeftPoint"

		public ValleLia.Math.Point get_OnLineLeftPoint(double interpolater)
		{
			ValleLia.Math.Line leftLine = primitive.Shape.get_EdgeLine(LeftEdgeIndex);
			ValleLia.Math.Point result = leftLine.Lerp(interpolater);
			return result;
		}
		#endregion

		#region "OnLineBottomPoint"

		public ValleLia.Math.Point get_OnLineBottomPoint(double interpolater)
		{
			ValleLia.Math.Line bottomLine = primitive.Shape.get_EdgeLine(BottomEdgeIndex);
			ValleLia.Math.Point result = bottomLine.Lerp(interpolater);
			return result;
		}
		#endregion

		#region "OnLineRightPoint"

		/// <summary>
		/// The right-side counterpart is exposed as an indexer named OnLineRightPoint for other
		/// .NET languages. GetParameter reaches it through this[rate].
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("OnLineRightPoint")]
		public ValleLia.Math.Point this[double interpolater]
		{
			get
			{
				ValleLia.Math.Line rightLine = primitive.Shape.get_EdgeLine(RightEdgeIndex);
				ValleLia.Math.Point result = rightLine.Lerp(interpolater);
				return result;
			}
		}
	
		#endregion

		// メソッド

		#region "SetClipPath"

		public void SetClipPath(PointArray points)
		{
			// Passed straight to the primitive with no Backup, unlike the property setters.
			primitive.SetClipPath(points);
		}
		#endregion

		#region "SetFront"

		public void SetFront(bool flag)
		{
			// The flag is set first, then the entity alone is moved to the front or back of the
			// database draw order, so the flag and the ordering stay in step.
			Front = flag;
			DbEntities entities = new DbEntities();
			entities.Add(this);
			if (flag == true) {
				Database.EntityToFront(entities);
			} else {
				Database.EntityToBack(entities);
			}
		}

		#endregion

		#region "SetWorkBook"

		public bool SetWorkBook(string path)
		{
			// Backup runs before loading, so it happens even when loading fails.
			Backup();
			try
			{
				IWorkbook workBook = Factory.GetWorkbook(path);
				this.workBook = workBook;
				// A zoom of 400 on the first sheet raises the pixel size of the rendered bitmap,
				// which becomes the rectangle's size below.
				workBook.Worksheets[0].WindowInfo.Zoom = 400;
				SpreadsheetGear.Drawing.Image imggg = new SpreadsheetGear.Drawing.Image(workBook.Worksheets[0].UsedRange);
				if (imggg != null) {
					// The rendered bitmap replaces the current one through the Bitmap setter,
					// which disposes the old image. The rectangle then takes the bitmap's pixel
					// height and width, each passing through the rounding and lock logic of its
					// setter.
					Bitmap = imggg.GetBitmap();
					Height = Bitmap.Height;
					Width = Bitmap.Width;
				} else {
					Bitmap = null;
				}
			}
			catch (Exception)
			{
				// Any exception from loading or rendering clears the picture and reports false;
				// the exception itself is discarded.
				Bitmap = null;
				return false;
			}
			return true;
		}
		#endregion

		// DbEntity メソッド

		#region "EntityType"

		public override string EntityType
		{
			get
			{
				return "General.Excel.Excel";
			}
		}
		#endregion

		#region "SortNoForExport2D"

		public override int SortNoForExport2D
		{
			get
			{
				// Front pictures sort after non-front ones in 2D export (6 versus 0).
				int sortNo = Front ? 6 : 0;
				return sortNo;
			}
		}

		#endregion

		#region "SortNoForExport3D"

		public override int SortNoForExport3D
		{
			get
			{
				int sortNo = Front ? 3 : 0;
				return sortNo;
			}
		}

		#endregion

		#region "Clone"

		public override DbEntity Clone()
		{
		    Excel clone = new Excel();
            clone.Copy(this);
		    return clone;
		}

		#endregion

		#region "Copy"

		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			// Primitive state is copied only when the source is also an Excel entity; otherwise
			// only the base state is taken.
			if (sourceEntity is Excel tmpentity) {
				primitive.Copy(tmpentity.primitive);
			}
		}

		#endregion

		#region "Read"

		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			// The primitive reads its keys with an empty prefix, in the same order Write uses
			// after the base data.
			primitive.Read(reader, "");
		}
		#endregion

		#region "Write"

		public override void Write(DictionaryWriter writer)
		{
 			base.Write(writer);
			primitive.Write(writer, "");
		}
		#endregion

		#region "GetParameter"

		public override bool GetParameter(string name, ref string value)
		{
			// Base-class parameters take priority; only names the base does not answer are handled
			// here.
			if (base.GetParameter(name, ref value) == true) {
				return true;
			}
			// Matching uses the reduced name from GetParameterName, while SetParameter compares
			// the raw name.
			string modName = StringConvert.GetParameterName(name);
			if (modName == "Normal") {
				String value2 = (this.Normal).ToString();
				value = value2;
			} else if (modName == "Vector") {
				String value3 = (this.Vector).ToString();
				value = value3;
			} else if (modName == "YVector") {
				String value4 = (this.YVector).ToString();
				value = value4;
			} else if (modName == "PaperModel") {
				String value5 = (this.PaperModel).ToString();
				value = value5;
			} else if (modName == "Front") {
				String value6 = (this.Front).ToString();
				value = value6;
			} else if (modName == "Lock") {
				String value7 = (this.Lock).ToString();
				value = value7;
			} else if (modName == "PrintColorDepth") {
				String value8 = (this.PrintColorDepth).ToString();
				value = value8;
			} else if (modName == "HideBack") {
				String value9 = (this.HideBack).ToString();
				value = value9;
			} else if (modName == "Height") {
				// Sizes are rounded the same way as in their setters, so a value read here and
				// written back does not change the shape.
				String value10 = (Calc.RoundEntity(this.Height)).ToString();
				value = value10;
			} else if (modName == "Width") {
				String value11 = (Calc.RoundEntity(this.Width)).ToString();
				value = value11;
			} else if (modName == "BasePoint") {
				String value12 = (this.BasePoint).ToString();
				value = value12;
			} else if (modName == "CenterPoint") {
				String value13 = (this.CenterPoint).ToString();
				value = value13;
			} else if (modName == "RightTopPoint") {
				String value14 = (this.RightTopPoint).ToString();
				value = value14;
			} else if (modName == "LeftTopPoint") {
				String value15 = (this.LeftTopPoint).ToString();
				value = value15;
			} else if (modName == "LeftBottomPoint") {
				String value16 = (this.LeftBottomPoint).ToString();
				value = value16;
			} else if (modName == "RightBottomPoint") {
				String value17 = (this.RightBottomPoint).ToString();
				value = value17;
			} else {
				// Any name not listed above is read as an on-edge point, with its rate taken from
				// the bracket in the full name (default 0). An on-edge name with rate 0.5 yields
				// the midpoint of that side. Unknown names return false.
				double rate = StringConvert.GetParameterBracketToDouble(name, 0);
				if (modName == "OnLineTop") {
					String value18 = (this.get_OnLineTopPoint(rate)).ToString();
					value = value18;
				} else if (modName == "OnLineLeft") {
					String value19 = (this.get_OnLineLeftPoint(rate)).ToString();
					value = value19;
				} else if (modName == "OnLineBottom") {
					String value20 = (this.get_OnLineBottomPoint(rate)).ToString();
					value = value20;
				} else if (modName == "OnLineRight") {
					String value21 = (this[rate]).ToString();
					value = value21;
				} else {
					return false;
				}
			}
			return true;
		}
		#endregion

		#region "SetParameter"

		public override bool SetParameter(string name, string value)
		{
			// Only writable names are accepted; the derived corner and on-edge points cannot be
			// set.
			if (base.SetParameter(name, value) == true) {
				return true;
			}
			if (name == "PaperModel") {
				PaperModel = StringConvert.ToBoolean(value);
			} else if (name == "Front") {
				// Goes through SetFront rather than the property so the database draw order is
				// updated too.
				SetFront(StringConvert.ToBoolean(value));
			} else if (name == "Lock") {
				Lock = StringConvert.ToBoolean(value);
			} else if (name == "PrintColorDepth") {
				PrintColorDepth = StringConvert.ToInt32(value);
			} else if (name == "HideBack") {
				HideBack = StringConvert.ToBoolean(value);
			} else if (name == "Height") {
				Height = StringConvert.ToDouble(value);
			} else if (name == "Width") {
				Width = StringConvert.ToDouble(value);
			} else if (name == "BasePoint") {
				ValleLia.Math.Point rvValue = ValleLia.Math.Point.Parse(value);
				BasePoint = rvValue;
			} else if (name == "CenterPoint") {
				// CenterPoint and BasePoint are the same point, so both names move the centre.
				ValleLia.Math.Point rvValue2 = ValleLia.Math.Point.Parse(value);
				BasePoint = rvValue2;
			} else {
				return false;
			}
			return true;
		}
		#endregion

		#region "CheckParameters"

		public override bool CheckParameters(StringCollection errs)
		{
			bool result = true;
			// Sizes under 0.01 fail the check. Each failing side adds its own message when a list
			// is given; a null list still gets the false result.
			if (Width < 0.01) {
				result = false;
				if (errs != null) {
					errs.Add("横に0以下の数値は指定できません");
				}
			}
			if (Height < 0.01) {
				result = false;
				if (errs != null) {
					errs.Add("縦に0以下の数値は指定できません");
				}
			}
			return result;
		}

		#endregion

		#region "GetParameterNamesOfParameterLink"

		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// The names offered for parameter links; CenterPoint appears here while GetPropertyIDs
			// lists BasePoint.
			StringCollection value = base.GetParameterNamesOfParameterLink();
			value.Add("Common.PaperModel");
			value.Add("Excel.Front");
			value.Add("Excel.Lock");
			value.Add("Excel.PrintColorDepth");
			value.Add("Excel.HideBack");
			value.Add("Shape.Height");
			value.Add("Shape.Width");
			value.Add("Geometry.CenterPoint");
			return value;
		}

		#endregion

		#region "GetPropertyIDs"

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection value = base.GetPropertyIDs(arg);
			value.Add("Common.PaperModel");
			value.Add("Excel.Front");
			value.Add("Excel.Lock");
			value.Add("Excel.PrintColorDepth");
			value.Add("Excel.HideBack");
			value.Add("Shape.Height");
			value.Add("Shape.Width");
			value.Add("Geometry.BasePoint");
			value.Add("Geometry.Normal");
			value.Add("Geometry.Vector");
			return value;
		}

		#endregion

		#region "GetPropertyState"

		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState value = base.GetPropertyState(propertyID);
			// Only IDs the base leaves at 0 are classified here. Normal and Vector are read-only
			// because they change only through transforms. Any other unknown ID keeps 0.
			if (value == 0) {
				if (propertyID == "Common.PaperModel") {
					value = DbEntity.PropertyState.Normal;
				} else if (propertyID == "Excel.Front") {
					value = DbEntity.PropertyState.Normal;
				} else if (propertyID == "Excel.Lock") {
					value = DbEntity.PropertyState.Normal;
				} else if (propertyID == "Excel.PrintColorDepth") {
					value = DbEntity.PropertyState.Normal;
				} else if (propertyID == "Excel.HideBack") {
					value = DbEntity.PropertyState.Normal;
				} else if (propertyID == "Shape.Height") {
					value = DbEntity.PropertyState.Normal;
				} else if (propertyID == "Shape.Width") {
					value = DbEntity.PropertyState.Normal;
				} else if (propertyID == "Geometry.BasePoint") {
					value = DbEntity.PropertyState.Normal;
				} else if (propertyID == "Geometry.Normal") {
					value = DbEntity.PropertyState.ReadOnly;
				} else {
					DbEntity.PropertyState localValue = value;
					if (propertyID == "Geometry.Vector") {
						localValue = DbEntity.PropertyState.ReadOnly;
					}
					value = localValue;
				}
			}
			return value;
		}

		#endregion

		#region "CreateDrawEntity"

		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// Draw items are added only when the base creates a draw entity; a null from the base
			// passes through.
			DrawEntity drawEntity = CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null) {
				return null;
			}
			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			return drawEntity;
		}

		#endregion

		#region "CreateSearchPoints"

		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// The centre and four corners are offered as fixed snap points, and each side as a
			// line snap target, under the same names GetParameter accepts.
			SearchPoints searchPoints = new SearchPoints();
			ValleLia.Math.Point value = CenterPoint;
			searchPoints.AddPoint("CenterPoint", value, drawingSurface);
			ValleLia.Math.Point value2 = RightTopPoint;
			searchPoints.AddPoint("RightTopPoint", value2, drawingSurface);
			ValleLia.Math.Point value3 = LeftTopPoint;
			searchPoints.AddPoint("LeftTopPoint", value3, drawingSurface);
			ValleLia.Math.Point value4 = LeftBottomPoint;
			searchPoints.AddPoint("LeftBottomPoint", value4, drawingSurface);
			ValleLia.Math.Point value5 = RightBottomPoint;
			searchPoints.AddPoint("RightBottomPoint", value5, drawingSurface);
			ValleLia.Math.Line topLine = primitive.Shape.get_EdgeLine(TopEdgeIndex);
			searchPoints.AddOnLine("OnLineTop", topLine, drawingSurface);
			ValleLia.Math.Line leftLine = primitive.Shape.get_EdgeLine(LeftEdgeIndex);
			searchPoints.AddOnLine("OnLineLeft", leftLine, drawingSurface);
			ValleLia.Math.Line bottomLine = primitive.Shape.get_EdgeLine(BottomEdgeIndex);
			searchPoints.AddOnLine("OnLineBottom", bottomLine, drawingSurface);
			ValleLia.Math.Line rightLine = primitive.Shape.get_EdgeLine(RightEdgeIndex);
			searchPoints.AddOnLine("OnLineRight", rightLine, drawingSurface);
			return searchPoints;
		}

		#endregion

		#region "CreateTrackers"

		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();
			// The normal is mapped into view space. Corner trackers appear only when its Z is not
			// near zero, that is when the picture's plane is not seen edge-on.
			ValleLia.Math.Point point = Normal;
			if (drawingSurface != null) {
				Matrix modMatrix = drawingSurface.TransformMatrix;
				point *= modMatrix;
			}
			if (Calc.IsNearZero(point.Z) == false) {
				ValleLia.Math.Point vector;
				Tracker leftTopTracker;
				vector = Vector;
				ValleLia.Math.Point normal;
				normal = Normal;
				ValleLia.Math.Point toPoint;
				toPoint = RightBottomPoint;
				ValleLia.Math.Point fromPoint;
				fromPoint = LeftTopPoint;
				// Each corner tracker gets the diagonally opposite corner as its other point,
				// matching ModifyRectangleEdge, which keeps that corner fixed.
				leftTopTracker = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftTopPoint", fromPoint, toPoint, normal, vector);
				trackers.Add(leftTopTracker);
				ValleLia.Math.Point vector2;
				Tracker leftBottomTracker;
				vector2 = Vector;
				ValleLia.Math.Point normal2;
				normal2 = Normal;
				ValleLia.Math.Point toPoint2;
				toPoint2 = RightTopPoint;
				ValleLia.Math.Point fromPoint2;
				fromPoint2 = LeftBottomPoint;
				leftBottomTracker = CreateModifyRectangleEdgeTracker(drawingSurface, "LeftBottomPoint", fromPoint2, toPoint2, normal2, vector2);
				trackers.Add(leftBottomTracker);
				ValleLia.Math.Point vector3;
				Tracker rightTopTracker;
				vector3 = Vector;
				ValleLia.Math.Point normal3;
				normal3 = Normal;
				ValleLia.Math.Point toPoint3;
				toPoint3 = LeftBottomPoint;
				ValleLia.Math.Point fromPoint3;
				fromPoint3 = RightTopPoint;
				rightTopTracker = CreateModifyRectangleEdgeTracker(drawingSurface, "RightTopPoint", fromPoint3, toPoint3, normal3, vector3);
				trackers.Add(rightTopTracker);
				ValleLia.Math.Point vector4;
				Tracker rightBottomTracker;
				vector4 = Vector;
				ValleLia.Math.Point normal4;
				normal4 = Normal;
				ValleLia.Math.Point toPoint4;
				toPoint4 = LeftTopPoint;
				ValleLia.Math.Point fromPoint4;
				fromPoint4 = RightBottomPoint;
				rightBottomTracker = CreateModifyRectangleEdgeTracker(drawingSurface, "RightBottomPoint", fromPoint4, toPoint4, normal4, vector4);
				trackers.Add(rightBottomTracker);
			}
			Tracker topTracker;
			ValleLia.Math.Point vector5;
			vector5 = YVector;
			ValleLia.Math.Point fromPoint5;
			fromPoint5 = TopPoint;
			ValleLia.Math.Point toPoint5;
			toPoint5 = TopPoint;
			// Side trackers slide along an axis that points outward from that side: YVector for
			// top, -YVector for bottom, -Vector for left, Vector for right. Their drags reach
			// ModifyOnAxis.
			topTracker = CreateModifyOnAxisTracker(drawingSurface, "TopPoint", toPoint5, fromPoint5, vector5);
			trackers.Add(topTracker);
			Tracker bottomTracker;
			ValleLia.Math.Point vector6;
			vector6 = YVector * -1;
			ValleLia.Math.Point fromPoint6;
			fromPoint6 = BottomPoint;
			ValleLia.Math.Point toPoint6;
			toPoint6 = BottomPoint;
			bottomTracker = CreateModifyOnAxisTracker(drawingSurface, "BottomPoint", toPoint6, fromPoint6, vector6);
			trackers.Add(bottomTracker);
			Tracker leftTracker;
			ValleLia.Math.Point vector7;
			vector7 = Vector * -1;
			ValleLia.Math.Point fromPoint7;
			fromPoint7 = LeftPoint;
			ValleLia.Math.Point toPoint7;
			toPoint7 = LeftPoint;
			leftTracker = CreateModifyOnAxisTracker(drawingSurface, "LeftPoint", toPoint7, fromPoint7, vector7);
			trackers.Add(leftTracker);
			Tracker rightTracker;
			ValleLia.Math.Point vector8;
			vector8 = Vector;
			ValleLia.Math.Point fromPoint8;
			fromPoint8 = RightPoint;
			ValleLia.Math.Point toPoint8;
			toPoint8 = RightPoint;
			rightTracker = CreateModifyOnAxisTracker(drawingSurface, "RightPoint", toPoint8, fromPoint8, vector8);
			trackers.Add(rightTracker);
			ValleLia.Math.Point vector9;
			vector9 = Vector;
			ValleLia.Math.Point normal5;
			normal5 = Normal;
			ValleLia.Math.Point basePoint;
			basePoint = BasePoint;
			Tracker rotateTracker;
			// Rotation and move trackers are always added, both anchored at the centre.
			rotateTracker = CreateRotateTracker(drawingSurface, basePoint, GetRotateTrackerAngle(normal5, vector9, drawingSurface));
			trackers.Add(rotateTracker);
			ValleLia.Math.Point basePoint2;
			Tracker moveTracker;
			basePoint2 = BasePoint;
			moveTracker = CreateMoveTracker(drawingSurface, basePoint2);
			trackers.Add(moveTracker);
			return trackers;
		}

		#endregion

		#region "CreateHiddenEntity"

		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			return null;
		}
		#endregion

		#region "CreateShadingEntity"

		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			// No shading output unless the shading settings ask for images.
			if (!shadingDocument.Settings.CreateImage) {
				return null;
			}
			ShadingEntity shadingEntity = CreateBasicShadingEntity(shadingDocument);
			if (shadingEntity == null) {
				return null;
			}
			primitive.AddShadingItemsToShadingEntity(shadingEntity, shadingDocument.Settings);
			return shadingEntity;
		}

		#endregion

		#region "GetExportPrimitives"

		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			ExportPrimitives rvItems = CreateBasicExportPrimitives(drawingSurface);
			if (rvItems == null) {
				return null;
			}
			// Export uses a clone so that exporters cannot alter the live primitive. A picture
			// with no bitmap exports nothing at all, not even the basic primitives.
			ValleLia.Primitives.Image rvPrimitive = (ValleLia.Primitives.Image)primitive.Clone();
			if (rvPrimitive.Bitmap == null) {
				return null;
			}
			rvItems.Add(rvPrimitive);
			return rvItems;
		}

		#endregion

		#region "GetBoundingBox"

		public override Box GetBoundingBox()
		{
			Box value = primitive.GetBoundingBox();
			return value;
		}
		#endregion

		#region "IntersectsViewportClipBox"

		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// The test uses the rectangle shape, not the bitmap, so an empty picture still counts
			// for clipping.
			bool result = clipBox.Intersects(primitive.Shape);
			return result;
		}
		#endregion

		// 操作メソッド
	
		#region "Move"

		public virtual void Move(MoveArg arg)
		{
			Backup();
			primitive.Move(arg.MoveVector);
		}
		#endregion

		#region "Rotate"

		public virtual void Rotate(RotateArg arg)
		{
			Backup();
			// Translate so the pivot sits at the origin, rotate, then translate back, so the
			// rotation turns about arg.BasePoint instead of the world origin.
			ValleLia.Math.Point point1 = -arg.BasePoint;
			primitive.Move(point1);
			Matrix rotateMatrix = arg.RotateMatrix;
			primitive.Rotate(rotateMatrix);
			primitive.Move(arg.BasePoint);
		}
		#endregion

		#region "Scale"

		public virtual void Scale(ScaleArg arg)
		{
			Backup();
			// Same pivot pattern as Rotate. Scale 2 about (10,0) takes a point at (20,0) to
			// (10,0), then to (20,0), then back to (30,0).
			ValleLia.Math.Point point1 = -arg.BasePoint;
			primitive.Move(point1);
			double value = arg.Scale;
			primitive.Scale(value);
			primitive.Move(arg.BasePoint);
		}
		#endregion

		#region "Reverse"

		public virtual void Reverse(ReverseArg arg)
		{
			Backup();
			ValleLia.Math.Point point1 = -arg.BasePoint;
			primitive.Move(point1);
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);
		}
		#endregion

		#region "MeasureMove"

		public virtual bool MeasureMove(MeasureArg arg)
		{
			string basePoint = null;
			// Measuring a point against itself is rejected before Backup.
			if (arg.BasePointName == arg.MovePointName) {
				return false;
			}
			Backup();
			basePoint = null;
			// Both points are fetched as text through GetParameter, so any name it answers works,
			// including on-edge names with a rate. The string variable is reused for the second
			// point.
			if (GetParameter(arg.BasePointName, ref basePoint) == false) {
				return false;
			}
			ValleLia.Math.Point toPoint = ValleLia.Math.Point.Parse(basePoint);
			if (GetParameter(arg.MovePointName, ref basePoint) == false) {
				return false;
			}
			ValleLia.Math.Point fromPoint = ValleLia.Math.Point.Parse(basePoint);
			ValleLia.Math.Rectangle measuredShape = primitive.Shape;
			// The helper works on measuredShape, which starts as primitive.Shape; a false result
			// leaves the entity's size and position untouched.
			if (arg.MeasureMoveRectangle(ref measuredShape, toPoint, fromPoint) == false) {
				return false;
			}
			// The result goes through the normal setters, so rounding and, when locked, aspect
			// correction apply; the final rectangle can therefore differ from measuredShape.
			Height = measuredShape.Height;
			Width = measuredShape.Width;
			BasePoint = measuredShape.Center;
			return true;
		}

		#endregion

		// ICreatePrimitiveList メソッド

		#region "CreatePrimitiveList"

		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList value = new PrimitiveList();
			// The list gets a clone, so changes to it do not reach this entity.
			value.Add(primitive.Clone());
			return value;
		}

		#endregion

		// IModifyOnAxis メソッド

		#region "ModifyOnAxis"

		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			Backup();
			// TopPoint and BottomPoint change Height, RightPoint and LeftPoint change Width. Any
			// other name only runs Backup.
			if (!(arg.Name == "TopPoint") && !(arg.Name == "BottomPoint")) {
				if (arg.Name == "RightPoint" || arg.Name == "LeftPoint") {
					if (arg.basePointIsCenter) {
						// Centre-based drag: the value is half the size, so it is doubled and the
						// rectangle grows evenly on both sides.
						double value = arg.Value * 2;
						Width = Calc.GetAboveMinimumValue(false, Width, value);
					} else {
						double value2 = arg.Value;
						// One-sided drag: the centre moves half the size change so that the
						// opposite side stays fixed. Example: Width 10 and RightPoint to 14 gives
						// vector -2*Vector, so the centre moves +2*Vector. The left side stays at
						// -5 and the right side moves to +9.
						double strValue = Calc.GetAboveMinimumValue(false, Width, value2);
						if (arg.Name == "RightPoint") {
							ValleLia.Math.Point fromPoint = BasePoint;
							ValleLia.Math.Point vector = Vector * ((Width - strValue) * 0.5);
							ValleLia.Math.Point toPoint = fromPoint - vector;
							BasePoint = toPoint;
						} else {
							ValleLia.Math.Point fromPoint2 = BasePoint;
							ValleLia.Math.Point vector2 = Vector * ((Width - strValue) * 0.5);
							ValleLia.Math.Point toPoint2 = fromPoint2 + vector2;
							BasePoint = toPoint2;
						}
						// Width is assigned after the centre so the half-difference above uses the
						// old width.
						Width = strValue;
					}
				}
			} else if (arg.basePointIsCenter == true) {
				double value3 = arg.Value * 2;
				Height = Calc.GetAboveMinimumValue(false, Height, value3);
			} else {
				double value4 = arg.Value;
				double strValue2 = Calc.GetAboveMinimumValue(false, Height, value4);
				if (arg.Name == "TopPoint") {
					ValleLia.Math.Point fromPoint3 = BasePoint;
					// TopPoint moves the centre along YVector, matching the top tracker's axis,
					// and BottomPoint moves it the other way; the bottom or top side stays fixed.
					ValleLia.Math.Point vector3 = YVector * ((Height - strValue2) * 0.5);
					ValleLia.Math.Point toPoint3 = fromPoint3 - vector3;
					BasePoint = toPoint3;
				} else {
					ValleLia.Math.Point fromPoint4 = BasePoint;
					ValleLia.Math.Point vector4 = YVector * ((Height - strValue2) * 0.5);
					ValleLia.Math.Point toPoint4 = fromPoint4 + vector4;
					BasePoint = toPoint4;
				}
				Height = strValue2;
			}
		}
		#endregion

		// IModifyRectangleEdge メソッド

		#region "ModifyRectangleEdge"

		public virtual void ModifyRectangleEdge(ModifyRectangleEdgeArg arg)
		{
			double aspect = 0;
			double aspect2 = 0;
			double rateX = 0;
			double rateY = 0;
			// Each corner picks signs for the X and Y values: aspect is -1 on the left and +1 on
			// the right, aspect2 is +1 on top and -1 on the bottom. Any other name returns before
			// Backup.
			if (arg.Name == "LeftTopPoint") {
				aspect = -1.0;
				aspect2 = 1.0;
			} else if (arg.Name == "LeftBottomPoint") {
				aspect = -1.0;
				aspect2 = -1.0;
			} else if (arg.Name == "RightTopPoint") {
				aspect = 1.0;
				aspect2 = 1.0;
			} else if (arg.Name == "RightBottomPoint") {
				aspect = 1.0;
				aspect2 = -1.0;
			} else {
				return;
			}
			Backup();
			// The local height comes from XValue and later becomes Width, while width comes from
			// YValue and becomes Height. Both have a floor of 0.01.
			double height = System.Math.Max(arg.XValue * aspect, 0.01);
			double width = System.Math.Max(arg.YValue * aspect2, 0.01);
			// With the lock on, the side with the larger ratio to the base size wins and the other
			// side is scaled to match. Example: base 200x100 with inputs 300 and 200 gives rateX
			// 1.5 and rateY 2, so height becomes 200*2 = 400 and the result is 400x200.
			if (Lock == true) {
				SizeF baseSize = BaseSize;
				if (baseSize.Width > 0f) {
					rateX = height / baseSize.Width;
				}
				if (baseSize.Height > 0f) {
					rateY = width / baseSize.Height;
				}
				if (rateX < rateY) {
					height = baseSize.Width * rateY;
				} else {
					width = baseSize.Height * rateX;
				}
			}
			// The centre moves half of each size change toward the dragged corner, which keeps the
			// opposite corner fixed. For RightTopPoint with Width going from 100 to 400, the
			// centre moves +150 along Vector, and the left side stays at -50.
			ValleLia.Math.Point yvector = YVector * ((width - Height) * 0.5) * aspect2;
			ValleLia.Math.Point vector = Vector * ((height - Width) * 0.5) * aspect + yvector;
			ValleLia.Math.Point toPoint = BasePoint + vector;
			ValleLia.Math.Point fromPoint = toPoint;
			BasePoint = fromPoint;
			// The centre is set before the sizes because the offsets above use the old Width and
			// Height. With the lock on, the Width setter also resets Height from the base aspect
			// before Height is assigned directly.
			Width = height;
			Height = width;
		}
		#endregion
	}
}
