using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using SpreadsheetGear;
using Point = ValleLia.Math.Point;
using Color = System.Drawing.Color;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.General
{
	//=========================================================================================
	/// <summary>
	/// PartsSupportRoutePoint (部材支持経路線の支持点)
	/// </summary>
	[Serializable]
	public class PartsSupportRoutePoint : CommonEntity, IMove, IRotate, IScale, IReverse, ICreatePrimitiveList
	{
		/// <summary>
		/// Enumerator for Support Alignment Type (支持配置タイプの列挙子)
		/// </summary>
		public enum SupportAlignmentType : int
		{
			/// <summary>
			/// The order of these members gives their numeric values; saved files store this enum
			/// through WriteEnum, so keep the existing order.
			/// </summary>
			Center,     // Center
			Edge        // Edge
		}

		// Local Data
		XYZAxisAndSize primitiveAxis;

		//-------------------------------------------------------------------------------------
		// Member Acccess Properties (xAxis -> XYZAxisAndSize primitive)
		public override Math.Point BasePoint
		{
			get { return primitiveAxis.BasePoint; }
			set
			{
				if (BasePoint == value) return;
				// Backup() must run before the field changes so the undo step keeps the old value.
				Backup();
				primitiveAxis.BasePoint = value;
			}
		}
		public Math.Point XVector
		{
			get { return primitiveAxis.XVector; }
			set
			{
				if (XVector == value) return;
				Backup();
				primitiveAxis.XVector = value;
			}
		}
		public Math.Point YVector
		{
			get { return primitiveAxis.YVector; }
			set
			{
				if (YVector == value) return;
				Backup();
				primitiveAxis.YVector = value;
			}
		}
		public Math.Point ZVector
		{
			get { return primitiveAxis.ZVector; }
			set
			{
				if (ZVector == value) return;
				Backup();
				primitiveAxis.ZVector = value;
			}
		}
		public double Length
		{
			// Length is stored as the Y size of the axis primitive, so Length and the primitive's
			// YSize always hold the same value.
			get { return primitiveAxis.YSize; }
			set
			{
				if (Length == value) return;
				Backup();
				primitiveAxis.YSize = value;
			}
		}

		private SupportAlignmentType alignmentType;
		public SupportAlignmentType AlignmentType
		{
			get { return alignmentType; }
			set
			{
				// Every setter returns early on an unchanged value, so Backup() runs only for a
				// real change and no empty undo step is recorded.
				if (AlignmentType == value) return;
				Backup();
				alignmentType = value;
			}
		}
		//-------------------------------------------------------------------------------------
		// Constructor Method
		public PartsSupportRoutePoint()
		{
			// The axis primitive is created here and every property reads through it, so it must
			// exist before any member is used.
			this.primitiveAxis = new XYZAxisAndSize();
		}

		//-------------------------------------------------------------------------------------
		// Protected Method
		protected SearchPoints GetSearchPoints(Viewport viewport)
		{
			// This gives the same single "CenterPoint" snap as CreateSearchPoints, but measured
			// against a viewport.
			SearchPoints searchPoints = new SearchPoints();
			Math.Point pt = this.BasePoint;
			searchPoints.AddPoint("CenterPoint", pt, viewport);
			return (searchPoints);
		}

		//-------------------------------------------------------------------------------------
		// Entity Name (PartsSupportRoutePoint)
		public override string EntityType
		{
			// get : Name Getter
			get
			{
				// This name is the entity's type string; changing it may break lookups of entities
				// already saved under it.
				return "General.PartsSupportRoutePoint.PartsSupportRoutePoint"; ;
			}
		}

		//-------------------------------------------------------------------------------------
		// Clone Copy Method : override DbEntity.Clone()
		public override DbEntity Clone()
		{
			// The new entity builds its own axis primitive first, so Copy fills a separate
			// instance instead of sharing the source's primitive.
			PartsSupportRoutePoint newEntity = new PartsSupportRoutePoint();
			newEntity.Copy(this);
			return (newEntity);
		}

		//-------------------------------------------------------------------------------------
		// Copy Method : override DbEntity.Copy()
		public override void Copy(DbEntity sourceEntity)
		{
			// Copy base entity items
			base.Copy(sourceEntity);

			// Copy PartsSupportRoutePoint primitives
			PartsSupportRoutePoint partsSupportRoutePoint = sourceEntity as PartsSupportRoutePoint;
			// When the source is another entity type, only the base items are copied and the axis
			// and alignment stay as they were.
			if (partsSupportRoutePoint != null)
			{
				this.primitiveAxis.Copy(partsSupportRoutePoint.primitiveAxis);
				// The alignment type lives outside the axis primitive, so it must be copied
				// separately or clones would lose it.
				this.alignmentType = partsSupportRoutePoint.alignmentType;
			}
		}
		//-------------------------------------------------------------------------------------
		// Read Method : Read::(Reader reader) :: Read reader
		public override void Read(DictionaryReader reader)
		{
			// Read common entity items, pen info
			base.Read(reader);

			// read XYZAxis and Size primitive
			this.primitiveAxis.Read(reader, "");

			// Read alignment Type Enum (Center, Edge)
			reader.ReadEnum("AlignmentType", ref this.alignmentType);
		}
		//-------------------------------------------------------------------------------------
		// Write Method : Write::(Writer writer) :: Write writer
		public override void Write(DictionaryWriter writer)
		{
			// Write common entity items, pen info
			base.Write(writer);

			// Write XYZAxis and Size primitive
			this.primitiveAxis.Write(writer, "");

			// Write alignment Type Enum (Center, Edge)
			writer.WriteEnum("AlignmentType", this.alignmentType);
		}

		//-------------------------------------------------------------------------------------
		// Get parameter value for getting parameter items (GetParameter)
		public override bool GetParameter(string name, ref string value)
		{
			// Common parameter
			if (base.GetParameter(name, ref value)) return (true);

			// Get various parameter
			string parameterName = StringConvert.GetParameterName(name);

			if (parameterName == "PenColor") value = this.PenColor.ToString();
			else if (parameterName == "PenWidth") value = this.PenWidth.ToString();
			else if (parameterName == "PenPattern") value = this.PenPattern.ToString();

			else if (parameterName == "SupportAlignmentType") value = this.AlignmentType.ToString();
			else if (parameterName == "Length") value = this.Length.ToString();
			else if ((parameterName == "BasePoint") || (parameterName == "BasePointNoRound")) value = this.BasePoint.ToString();
			else if (parameterName == "CenterPoint") value = this.BasePoint.ToString();

			else return (false);

			// Return true when the parameter value has been acquired
			return (true);
		}

		//-------------------------------------------------------------------------------------
		// Set up the value of the parameter item (SetParameter)
		public override bool SetParameter(string name, string value)
		{
			// Names handled by the base class take priority; the local branches only see names the
			// base class rejected.
			if (base.SetParameter(name, value)) return (true);

			// Set the value by parameter name
			name = StringConvert.GetParameterName(name);
			if (name == "PenColor") this.PenColor = (short)StringConvert.ToUInt16(value);
			else if (name == "PenWidth") this.PenWidth = (short)StringConvert.ToUInt16(value);
			else if (name == "PenPattern") this.PenPattern = (short)StringConvert.ToUInt16(value);

			else if (name == "SupportAlignmentType") this.AlignmentType = StringConvert.ToEnum<SupportAlignmentType>(value);
			else if (name == "Length") this.Length = StringConvert.ToDouble(value);
			else if ((name == "BasePoint") || (name == "BasePointNoRound")) { Math.Point pt = Math.Point.Parse(value); this.BasePoint = pt; }
			else if (name == "CenterPoint") { Math.Point pt = Math.Point.Parse(value); this.BasePoint = pt; }

			else return (false);

			// Setup successful
			return (true);
		}
		//-------------------------------------------------------------------------------------
		// Get parameter name array (GetParameterNamesOfParameterLink) of parameter link
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// Common parameter
			StringCollection parameterNames = base.GetParameterNamesOfParameterLink();

			parameterNames.Add("Design.PenColor");
			parameterNames.Add("Design.PenWidth");
			parameterNames.Add("Design.PenPattern");

			parameterNames.Add("Shape.SupportAlignmentType");
			parameterNames.Add("Shape.Length");
			// The parameter link offers the position as "CenterPoint", which reads and writes the
			// same base point as "BasePoint".
			parameterNames.Add("Geometry.CenterPoint");

			return (parameterNames);
		}

		//-------------------------------------------------------------------------------------
		// Get the property ID of the partial item
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// Common parameter
			StringCollection propertyIDs = base.GetPropertyIDs(arg);

			propertyIDs.Add("Design.PenColor");
			propertyIDs.Add("Design.PenWidth");
			propertyIDs.Add("Design.PenPattern");

			propertyIDs.Add("Shape.SupportAlignmentType");
			propertyIDs.Add("Shape.Length");

			// "Geometry.BasePointNoRound" is listed only under these licence, debug or option
			// conditions, while "Geometry.BasePoint" is always listed.
			if (Application.Info.OfficeLicense && Application.get_Debug("[部材]タブの表示") || Application.Info.PartsOption) propertyIDs.Add("Geometry.BasePointNoRound");
			propertyIDs.Add("Geometry.BasePoint");

			return (propertyIDs);
		}
		//-------------------------------------------------------------------------------------
		// Get Partial Item Status (GetPropertyState)
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			// Base class state
			DbEntity.PropertyState returnState = base.GetPropertyState(propertyID);

			// If no state has been set by the base class, the ID decides accessibility
			if (returnState == DbEntity.PropertyState.None)
			{
				// These IDs are read-write only when the base class returned None; any state the
				// base class sets is kept as is.
				if (propertyID == "Design.PenColor") returnState = DbEntity.PropertyState.Normal;
				else if (propertyID == "Design.PenWidth") returnState = DbEntity.PropertyState.Normal;
				else if (propertyID == "Design.PenPattern") returnState = DbEntity.PropertyState.Normal;

				else if (propertyID == "Shape.SupportAlignmentType") returnState = DbEntity.PropertyState.Normal;
				else if (propertyID == "Shape.Length") returnState = DbEntity.PropertyState.Normal;
				else if (propertyID == "Geometry.BasePoint") returnState = DbEntity.PropertyState.Normal;
				else if (propertyID == "Geometry.BasePointNoRound") returnState = DbEntity.PropertyState.Normal;
			}
			// Returns the acquired status
			return (returnState);
		}

		//-------------------------------------------------------------------------------------
		// Drawing Entity Create Method (override DrawEntity CreateDrawEntity)
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// Draw entity create with by base method
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			// A null draw entity from the base class means nothing is drawn, and null is passed on
			// to the caller.
			if (drawEntity == null) return (null);

			// In check mode, draw a copy of the primitive with the display check color
			if (this.CheckMode) {
				// The primitive is cloned before the check colour is applied, so the stored pen
				// colour is left unchanged and normal drawing is not affected.
				Primitive primitive = primitiveAxis.Clone();
				Color c = GetDisplayCheckColor();
				primitive.SetPenColor(c);
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}

			// In normal mode, add the draw items of the primitive
			else this.primitiveAxis.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

			// Return a created draw entity
			return (drawEntity);
		}

		//-------------------------------------------------------------------------------------
		// Search Point Create Method 
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Prepare search point data
			SearchPoints searchPoints = new SearchPoints();

			// Add search point.
			Math.Point pt = this.BasePoint;
			// Only one snap point is offered, at the base point, whatever the length or alignment
			// is.
			searchPoints.AddPoint("CenterPoint", pt, drawingSurface);

			// Return search point
			return (searchPoints);
		}

		//-------------------------------------------------------------------------------------
		// Move, Rotate ... Tracker Create Method to create tracker, etc.
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			// Prepare tracker data
			Trackers trackers = new Trackers();
			Tracker tracker = null;

			// Create Move Tracker at center
			Math.Point basePoint = this.BasePoint;
			tracker = base.CreateMoveTracker(drawingSurface, basePoint);
			trackers.Add(tracker);

			// Create Rotate Tracker at the base point, angled by the axis vectors
			Math.Point xVector = this.XVector;
			Math.Point zVector = this.ZVector;
			XYZAxisAndSize xyAxisAndSize = this.primitiveAxis;
			// The rotate handle's angle is taken from the Z and X vectors, so it follows the
			// entity's current orientation rather than a fixed direction.
			tracker = base.CreateRotateTracker(drawingSurface, xyAxisAndSize.BasePoint, GetRotateTrackerAngle(zVector, xVector, null));
			trackers.Add(tracker);

			// Return prepared tracker
			return (trackers);
		}

		//-------------------------------------------------------------------------------------
		// Hidden Entity Creation Method (override CreateHiddenEntity)
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// No hidden line for this entity
			return (null);
		}

		//-------------------------------------------------------------------------------------
		// Bounding Box (BoundingBox) acquisition
		public override Box GetBoundingBox()
		{
			// Retrieve and return the bounding box of the primitive
			Box boundingBox = this.primitiveAxis.GetBoundingBox();
			// The bounding box comes from the axis primitive and so includes its size, unlike the
			// clip test above, which uses only the base point.
			return (boundingBox);
		}

		//-------------------------------------------------------------------------------------
		// Check whether the entity intersects the viewport clip box (override IntersectsViewportClipBox)
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			bool validity;
			Math.Point pt = this.BasePoint;
			// Visibility is tested against the base point only, so an entity whose base point is
			// outside the clip box counts as not intersecting even if part of its length is
			// inside.
			validity = clipBox.Intersects(pt);

			// Return the judgment result of the ViewportClipBox method
			return (validity);
		}

		//-------------------------------------------------------------------------------------
		// Move Method for moving (Move)
		public virtual void Move(MoveArg arg)
		{
			// Store for revocation operation
			this.Backup();

			// Move "primitiveAxis"
			this.primitiveAxis.Move(arg.MoveVector);
		}
		//-------------------------------------------------------------------------------------
		// Rotate  rotation methods (public  virtual void Rotate (RotateArg arg))   
		public virtual void Rotate(RotateArg arg)   
		{   
			//  Store for the undo operation.
			this.Backup();   

			//  Move the base point to the origin.
			Math.Point backMovePoint = -arg.BasePoint;
			// Rotation, scaling and mirroring all work about arg.BasePoint: the primitive is moved
			// so that point sits at the origin, transformed, then moved back. For example, with
			// base point (10,0,0) and a 90° turn about Z, a point at (20,0,0) goes to (10,0,0),
			// then (0,10,0), then (10,10,0).
			primitiveAxis.Move(backMovePoint);      //  Move the XYZ axis and size to the origin.

			//  Rotate.
			primitiveAxis.Rotate(arg.RotateMatrix);  //  Rotate the XYZ axis and size.

			//  Move back to the base point.
			primitiveAxis.Move(arg.BasePoint);   //  Move the XYZ axis and size back.
		}
		//-------------------------------------------------------------------------------------
		// Scale Method by Multiplication (public void Scale (ScaleArg arg))   
		public virtual void Scale(ScaleArg arg)   
		{   
			//  Store for the undo operation.
			this.Backup();   

			//  Move the base point to the origin.
			Math.Point backMovePoint = -arg.BasePoint;
			// Scaling about the origin after the shift keeps arg.BasePoint fixed; with base
			// (10,0,0) and scale 2, a point at (15,0,0) ends at (20,0,0).
			primitiveAxis.Move(backMovePoint);      //  Move the XYZ axis and size to the origin.

			//  Scale.
			primitiveAxis.Scale(arg.Scale);          //  Scale the XYZ axis and size.

			//  Move back to the base point.
			primitiveAxis.Move(arg.BasePoint);   //  Move the XYZ axis and size back.
		}
		//-------------------------------------------------------------------------------------
		// Reverse Method for symmetric inversion (public void Reverse (Reverse arg))   
		public virtual void Reverse(ReverseArg arg)   
		{   
			//  Store for the undo operation.
			this.Backup();   

			//  Move the base point to the origin.
			Math.Point backMovePoint = -arg.BasePoint;
			// The mirror flags apply in the shifted frame, so each mirror plane passes through
			// arg.BasePoint rather than the drawing origin.
			primitiveAxis.Move(backMovePoint);      //  Move the XYZ axis and size to the origin.

			//  Reverse.
			primitiveAxis.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);  //  Mirror the XYZ axis and size.

			//  Move back to the base point.
			primitiveAxis.Move(arg.BasePoint);   //  Move the XYZ axis and size back.

			return;   
		}
		//-------------------------------------------------------------------------------------
		// ICreatePrimitives (virtual PrimitiveList CreatePrimitiveList();)       
		public virtual PrimitiveList CreatePrimitiveList()              
		{                              
			//  Create a primitive list.   
			PrimitiveList primitiveList = new PrimitiveList();   

			//  XYZ axis and add a size.    
			primitiveList.Add(primitiveAxis.Clone());    

			return (primitiveList);   
		}     
	}
}
