/*
 * Represents a fixed reference point as a single XYZ axis triad. The base point is the triad's
 * origin, Vector is its X direction and Normal is its Z direction, and Y is rebuilt as their cross
 * product whenever either is set through its property. Property setters and the move, rotate,
 * scale and mirror edits call Backup before changing state, while Copy and Read assign fields
 * directly. The point round-trips through Read/Write and the string-keyed
 * GetParameter/SetParameter. It is drawn with red axes and offers editors one snap point plus a
 * move and a rotate tracker.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	[Serializable]
	public class PartsNotRotatePoint : CommonEntity, IMove, IScale, IReverse, IRotate , ICreatePrimitiveList, IPrimitiveHL_Flags
	{
		/// <summary>
		/// Starts with 5-unit axes along world X, Y and Z, which already satisfies the Y = Cross(Z,
		/// X) relation the setters maintain.
		/// </summary>
		public PartsNotRotatePoint()
		{
			primitive.Length = 5.0F;
			primitive.AxisColorX = System.Drawing.Color.Red;
			primitive.AxisColorY = System.Drawing.Color.Red;
			primitive.AxisColorZ = System.Drawing.Color.Red;
			primitive.XVector = Point.XVector;
			primitive.YVector = Point.YVector;
			primitive.ZVector = Point.ZVector;
		}

		/// <summary>
		/// Holds all geometry and highlight state; base point, directions and HL flags are read and
		/// written through this one object.
		/// </summary>
		private XYZAxis primitive = new XYZAxis();
		/// <summary>
		/// Stored, copied, serialized and exposed as a parameter, but no geometry method here reads
		/// it.
		/// </summary>
		private int rotateNo = 0;

		public Point Normal
		{
			get
			{
				return primitive.ZVector;
			}
			set
			{
				// An unchanged value returns before Backup, so a no-op assignment records no undo
				// state.
				if (primitive.ZVector == value){
					return;
				}

				Backup();
				// ZVector must be stored before Y is recomputed because the YVector getter reads
				// Normal; Normal (0,0,1) with Vector (1,0,0) gives Y = Cross(Z, X) = (0,1,0).
				primitive.ZVector = value;
				primitive.YVector = YVector;
			}
		}

		public Point Vector
		{
			get
			{
				return primitive.XVector;
			}
			set
			{
				if (primitive.XVector == value){
					return;
				}

				Backup();
				// X is stored first so the recomputed Y uses the new X together with the current
				// Normal.
				primitive.XVector = value;
				primitive.YVector = YVector;
			}
		}

		public Point YVector
		{
			get
			{
				Point vector = Vector;
				Point normal = Normal;

				// The order normal × vector keeps X, Y, Z right-handed; swapping the arguments
				// would flip Y.
				Point yAxis = Point.Cross(normal, vector);

				return yAxis;
			}
		}

		public int RotateNo
		{
			get
			{
				return rotateNo;
			}
			set
			{
				if (rotateNo == value){
					return;
				}

				// Backup precedes the change so the old number can be restored.
				Backup();
				rotateNo = value;
			}
		}

		public override Point BasePoint
		{
			get
			{
				return primitive.BasePoint;
			}
			set
			{
				// Compares through the getter, that is, against primitive.BasePoint.
				if (BasePoint == value){
					return;
				}

				Backup();
				primitive.BasePoint = value;
			}
		}

		public override string EntityType
		{
			get
			{
				return "Facility.PartsNotRotatePoint.PartsNotRotatePoint";
			}
		}

		public override System.String ToolTipMessage
		{
			get
			{
				string message = "";
				// Outside debug mode the tooltip is an empty string.
				if(Application.Debug){
					message = string.Format("基準点( {0} )",this.BasePoint.ToString());
				}

				return message;
			}
		}

		public override DbEntity Clone()
		{
			PartsNotRotatePoint sourceEntity = new PartsNotRotatePoint();
			// Clone depends entirely on Copy, so a new field added to the class must also be
			// copied there.
			sourceEntity.Copy(this);
			return sourceEntity;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			// Base state is copied from any entity, but the axis and rotateNo only from a
			// PartsNotRotatePoint; fields are assigned directly, so no Backup runs.
			base.Copy (sourceEntity);

			PartsNotRotatePoint pSourceEntity = sourceEntity as PartsNotRotatePoint;
			if (pSourceEntity == null){
				return;
			}

			this.primitive.Copy(pSourceEntity.primitive);
			this.rotateNo = pSourceEntity.rotateNo;
		}

		public override void Read(DictionaryReader reader)
		{
			base.Read (reader);

			// The axis uses an empty key prefix, and Read must use the same order and keys as
			// Write for a saved point to load back.
			this.primitive.Read(reader, "");
			reader.ReadInt32("RotateNo",ref this.rotateNo);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write (writer);

			this.primitive.Write(writer, "");
			writer.WriteInt32("RotateNo",this.rotateNo);
		}

		public override bool GetParameter(System.String name, ref System.String value)
		{
			if (base.GetParameter(name, ref value)){
				return true;
			}

			// Base handlers get the name first; only names they decline are normalized and matched
			// here.
			string parameterName = ValleLia.Math.StringConvert.GetParameterName(name);
			// Both names are compared after GetParameterName and return the same unrounded point text.
			if (parameterName == "BasePoint" || parameterName == "BasePointNoRound"){
				Point basePoint = BasePoint;
				value = basePoint.ToString();
			}
			else if (parameterName == "RotateNo"){
				int aValue  = this.RotateNo;
				value = aValue.ToString();
			}
			else{
				// Unknown names leave value untouched and report false so callers can try
				// elsewhere.
				return false;
			}

			return true;
		}

		public override bool SetParameter(System.String name, System.String value)
		{
			if (base.SetParameter(name, value)){
				return true;
			}

			name = ValleLia.Math.StringConvert.GetParameterName(name);
			if (name == "PenColor"){
				// The text is parsed as UInt16 and then cast, so in an unchecked context 40000
				// becomes -25536; the same holds for the two pen fields below.
				this.PenColor = (System.Int16)ValleLia.Math.StringConvert.ToUInt16(value);
			}
			else if (name == "PenWidth"){
				this.PenWidth = (System.Int16)ValleLia.Math.StringConvert.ToUInt16(value);
			}
			else if (name == "PenPattern"){
				this.PenPattern = (System.Int16)ValleLia.Math.StringConvert.ToUInt16(value);
			}
			else if (name == "BasePoint" || name == "BasePointNoRound"){
				Point basePoint = Point.Parse(value);
				// Assigning through the property means an equal point skips Backup.
				BasePoint = basePoint;
			}
			else if (name == "RotateNo"){
				// Parsed as UInt32, so values above int.MaxValue wrap negative under an unchecked
				// cast.
				this.RotateNo = (int)ValleLia.Math.StringConvert.ToUInt32(value);
			}
			else{
				return false;
			}

			return true;
		}

		public override System.Boolean CheckParameters(StringCollection errs)
		{
		    // Performs no validation; errs is left untouched.
		    return true;
		}

		public override StringCollection GetParameterNamesOfParameterLink()
		{
			StringCollection paramNames = base.GetParameterNamesOfParameterLink();

			paramNames.Add("Design.PenColor");
			paramNames.Add("Design.PenWidth");
			paramNames.Add("Design.PenPattern");

			// BasePointNoRound is not offered for parameter links, although GetParameter and
			// SetParameter accept it.
			paramNames.Add("Geometry.BasePoint");
			paramNames.Add("Geometry.RotateNo");
			return paramNames;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection propertyIDs = base.GetPropertyIDs (arg);

			propertyIDs.Add("Design.PenColor");
			propertyIDs.Add("Design.PenWidth");
			propertyIDs.Add("Design.PenPattern");

			// && binds tighter than ||, so the no-round ID is listed when the license and the
			// named debug switch are both on, or when PartsOption alone is on.
			if (Application.Info.OfficeLicense && Application.get_Debug("[部材]タブの表示") ||
				Application.Info.PartsOption){
				propertyIDs.Add("Geometry.BasePointNoRound");
			}
			propertyIDs.Add("Geometry.BasePoint");
			propertyIDs.Add("Geometry.RotateNo");
			return propertyIDs;
		}

		public override DbEntity.PropertyState GetPropertyState(System.String propertyID)
		{
			DbEntity.PropertyState state = base.GetPropertyState(propertyID);

			//プロパティID一覧
			if (state == DbEntity.PropertyState.Normal){
				if (propertyID == "Design.PenColor"){
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Design.PenWidth"){
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Design.PenPattern"){
					state = DbEntity.PropertyState.ReadOnly;
				}

				else if (propertyID == "Geometry.BasePoint"){
					state = DbEntity.PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.BasePointNoRound"){
					state = DbEntity.PropertyState.ReadOnly;
				}

				else if (propertyID == "Geometry.RotateNo"){
					state = DbEntity.PropertyState.ReadOnly;
				}
			}

			return state;
		}

		/// <summary>
		/// 描画エンティティを作成する
		/// </summary>
		/// <param name="drawingSurface">描画対象</param>
		/// <returns>描画エンティティ</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = base.CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null){
				return null;
			}

			// Reached only when base produced a draw entity; otherwise the method returns null
			// with nothing drawn.
			primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);

			return drawEntity;
		}

		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints searchPoints = new SearchPoints();

			Point point = this.BasePoint;
			// The single snap point sits at the axis origin.
			searchPoints.AddPoint("CenterPoint", point, drawingSurface);

			return searchPoints;
		}

		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();

			Tracker tracker = base.CreateMoveTracker(drawingSurface, this.BasePoint);
			trackers.Add(tracker);

			// The rotate handle's angle comes from the current Z and X directions, so it reflects
			// earlier rotations.
			double angle = base.GetRotateTrackerAngle(this.Normal, this.Vector, null);
			tracker = base.CreateRotateTracker(drawingSurface, this.BasePoint, angle);
			trackers.Add(tracker);

			return trackers;
		}

		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// Produces no hidden-line entity.
			return null;
		}

		public override Box GetBoundingBox()
		{
			return primitive.GetBoundingBox();
		}

		public override System.Boolean IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// Visibility is tested with the base point alone, not the box that GetBoundingBox
			// returns.
			return clipBox.Intersects(this.primitive.BasePoint);
		}

		public virtual void Move(MoveArg arg)
		{
			Backup();
			primitive.Move(arg.MoveVector);
		}

		public virtual void Rotate(RotateArg arg)
		{
			Backup();
			Point move = -arg.BasePoint;
			// Shifts to the origin, rotates, then shifts back, so the turn is about arg.BasePoint;
			// with base (10,0,0), a 90° turn about Z takes (11,0,0) to (1,0,0), then to (0,1,0),
			// then to (10,1,0).
			primitive.Move(move);
			primitive.Rotate(arg.RotateMatrix);
			primitive.Move(arg.BasePoint);
		}

		public virtual void Scale(ScaleArg arg)
		{
			Backup();
			Point move = -arg.BasePoint;
			// The same shift-transform-shift makes scaling centred on arg.BasePoint; with base
			// (10,0,0) and factor 2, the point (12,0,0) ends at (14,0,0).
			primitive.Move(move);
			primitive.Scale(arg.Scale);
			primitive.Move(arg.BasePoint);
		}

		public virtual void Reverse(ReverseArg arg)
		{
			Backup();
			Point move = -arg.BasePoint;
			primitive.Move(move);
			// Mirroring is likewise about arg.BasePoint, once for each axis whose flag is set.
			primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			primitive.Move(arg.BasePoint);
		}

		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitives = new PrimitiveList();
			primitives.Add(primitive.Clone());

			return primitives;
		}

		public virtual System.UInt16 PrimitiveHL_Flags
		{
			get
			{
				return this.primitive.HL_Flags;
			}
			set
			{
				// Backup runs only when the flags actually differ.
				if (PrimitiveHL_Flags != value){
					Backup();
					this.primitive.HL_Flags = value;
				}
			}
		}
	}
}
