/*
 * Models a wiring height-change mark as one 3D segment, wireLine, whose upper and lower ends are
 * chosen by Z, not by which end is S or E. Property setters compare first and call Backup only
 * before a real change. Linked ElectricWire entities are found by scanning their linkage items for
 * this entity's ID and a start or end port name, and those links steer orientation, moves and
 * trackers. GetPrimitives picks a vertical or tilted builder that clips the segment to the
 * surface, drawing an end symbol where the view normal passes IsNearXY and lines elsewhere. Read,
 * Write, GetParameter and SetParameter expose the fields by string keys.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Drawing.ViewportClip;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Color = System.Drawing.Color;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Arc = ValleLia.Primitives.Arc;
using Circle = ValleLia.Primitives.Circle;
using EllipseArc = ValleLia.Primitives.EllipseArc;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// The transform interfaces are met by changing wireLine in place, each time after Backup.
	/// </summary>
	[Serializable]
	public class ElectricWireHeightSymbol : Entity, IMove, IRotate, IScale, IReverse, IBaseFloorName,
		IModifyOnAxis, IDeleteRange, IRouteInfomation
	{
		#region フィールド

		/// <summary>
		/// Backing fields for the PenColor, PenWidth, PenPattern and CGColor overrides. End symbols
		/// are drawn with pen pattern 1 and wire lines with ConstructDivisionPenPattern, so
		/// penPattern itself does not reach the primitives built in this class.
		/// </summary>
		short penColor;

		short penWidth;

		short penPattern;

		uint cgColor;

		/// <summary>
		/// Floor name used as the reference for the floor-relative heights that GetParameter
		/// reports and SetParameter accepts; the constructor leaves it null.
		/// </summary>
		string baseFloorName;

		/// <summary>
		/// The segment itself. S and E are the StartPoint and EndPoint connection ports; UpperPoint
		/// and LowerPoint pick between them by Z, so which port is on top changes whenever a height
		/// edit passes the other end.
		/// </summary>
		Line wireLine;

		/// <summary>
		/// Key into ArticleMarkSetting.Infos; ToolTipMessage treats 0 as no mark, and
		/// GetAggregateData writes a placeholder when the key is not registered.
		/// </summary>
		uint articleMarkInfoID;

		/// <summary>
		/// Key into ConstructDivisionSetting.Infos, which supplies the double-line flag, the
		/// double-line width and the line pen pattern; an unknown key falls back to a single line,
		/// width 2 and pattern 0.
		/// </summary>
		uint constructDivisionID;

		/// <summary>
		/// When set, no circle, arc or ellipse is drawn, both wire offsets are 0, and the mark type
		/// parameter reads None_None.
		/// </summary>
		bool hideSymbol;

		/// <summary>
		/// Per-viewport symbol scale. Stays null until a scale other than 1 is stored, and entries
		/// set back to 1 are removed, so a missing key means 1.
		/// </summary>
		Dictionary<uint, double> symbolScales;

		/// <summary>
		/// Circuit identification strings; IsNearShape and IsNearShapeForOverlapEntity require all
		/// of them to match, and aggregation into a file substitutes placeholders for a blank board
		/// name or circuit number.
		/// </summary>
		string boardName;

		/// <summary>
		/// Circuit category; copied, persisted and exposed as a parameter, but not part of either
		/// shape comparison.
		/// </summary>
		ElectricCircuitType circuitType;

		string circuitNumberName;

		string circuitNumberSubScript;

		string circuitNumberSubScript2;

		string circuitNumberSubScript3;

		#endregion

		#region 構築、消滅

		/// <summary>
		/// Starts every circuit string as empty rather than null so equality checks and aggregation
		/// see an empty value; the other fields are left at their default values.
		/// </summary>
		public ElectricWireHeightSymbol()
		{
			boardName = "";
			circuitNumberName = "";
			circuitNumberSubScript = "";
			circuitNumberSubScript2 = "";
			circuitNumberSubScript3 = "";
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// The setter returns without Backup when the value is unchanged, otherwise calls Backup
		/// before writing; the same compare-then-Backup order is used by the other setters of this
		/// class. Only S moves, so the segment may become tilted.
		/// </summary>
		public Point StartPoint
		{
			get {
				return wireLine.S;
			}
			set {
				if (wireLine.S == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				wireLine.S = value;
			}
		}

		public Point EndPoint
		{
			get {
				return wireLine.E;
			}
			set {
				if (wireLine.E == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				wireLine.E = value;
			}
		}

		/// <summary>
		/// Interpolates along wireLine with Lerp, so 0 gives StartPoint and 1 gives EndPoint;
		/// GetParameter uses it for the OnLine parameter, whose bracketed number is the
		/// interpolator.
		/// </summary>
		public virtual Point get_OnLinePoint(double interpolater)
		{
			Point retval = wireLine.Lerp(interpolater);
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Ties go to S: with S.Z equal to E.Z this returns S while LowerPoint returns E, so the
		/// two properties never name the same end.
		/// </summary>
		public Point UpperPoint
		{
			get {
				Point retval;
				if (wireLine.S.Z >= wireLine.E.Z) {
					retval = wireLine.S;
				} else {
					retval = wireLine.E;
				}
				return retval;
			}
		}

		/// <summary>
		/// The strict comparison mirrors UpperPoint's tie rule, so an equal-height segment has E as
		/// its lower end.
		/// </summary>
		public Point LowerPoint
		{
			get {
				Point retval;
				if (wireLine.S.Z < wireLine.E.Z) {
					retval = wireLine.S;
				} else {
					retval = wireLine.E;
				}
				return retval;
			}
		}

		public double UpperHeight
		{
			get {
				Point retval = UpperPoint;
				return retval.Z;
			}
			// Writes the Z of the end that is currently upper. A value below the other end swaps
			// the roles: with S.Z 3000 and E.Z 1000, setting 500 makes S.Z 500, after which E is
			// the upper end.
			set {
				if (UpperHeight != value) {
					Backup();
					if (wireLine.S.Z >= wireLine.E.Z) {
						wireLine.S.Z = value;
					} else {
						wireLine.E.Z = value;
					}
				}
			}
		}

		public double LowerHeight
		{
			get {
				Point retval = LowerPoint;
				return retval.Z;
			}
			// Same rule for the lower end: with S.Z 1000 and E.Z 3000, setting LowerHeight to 3500
			// moves S above E, so later calls see S as upper.
			set {
				if (LowerHeight != value) {
					Backup();
					if (wireLine.S.Z < wireLine.E.Z) {
						wireLine.S.Z = value;
					} else {
						wireLine.E.Z = value;
					}
				}
			}
		}

		/// <summary>
		/// True when the ends differ in X or Y beyond IsNearXY's tolerance; a purely vertical mark
		/// is not tilted. Tilt selects GetTiltPrimitives and the tilted tracker directions, and it
		/// guarantees a non-zero wire length for the divisions that depend on it.
		/// </summary>
		public bool IsTilt
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				bool retval = !(wireLine.S.IsNearXY(wireLine.E));
				GC.KeepAlive(this);
				return retval;
			}
		}

		public string BoardName
		{
			get {
				return boardName;
			}
			set {
				if (boardName == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				boardName = value;
			}
		}

		public ElectricCircuitType CircuitType
		{
			get {
				return circuitType;
			}
			set {
				if (circuitType != value) {
					Backup();
					circuitType = value;
				}
			}
		}

		public string CircuitNumberName
		{
			get {
				return circuitNumberName;
			}
			set {
				if (circuitNumberName == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				circuitNumberName = value;
			}
		}

		public string CircuitNumberSubScript
		{
			get {
				return circuitNumberSubScript;
			}
			set {
				if (circuitNumberSubScript == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				circuitNumberSubScript = value;
			}
		}

		public string CircuitNumberSubScript2
		{
			get {
				return circuitNumberSubScript2;
			}
			set {
				if (circuitNumberSubScript2 == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				circuitNumberSubScript2 = value;
			}
		}

		public string CircuitNumberSubScript3
		{
			get {
				return circuitNumberSubScript3;
			}
			set {
				if (circuitNumberSubScript3 == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				circuitNumberSubScript3 = value;
			}
		}

		public bool HideSymbol
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return hideSymbol;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set {
				if (HideSymbol != value) {
					Backup();
					hideSymbol = value;
				}
			}
		}

		/// <summary>
		/// Indexed by viewport ID; IndexerName exposes the indexer under the name SymbolScales.
		/// </summary>
		[IndexerName("SymbolScales")]
		public double this[uint viewportID]
		{
			// Returns 1 for a null dictionary or a missing viewport, matching the rule that 1 is
			// never stored.
			get {
				Dictionary<uint, double> ss = symbolScales;
				if (ss == null) {
					return 1;
				}
				if (ss.ContainsKey(viewportID)) {
					double retval = symbolScales[viewportID];
					GC.KeepAlive(this);
					return retval;
				}
				GC.KeepAlive(this);
				return 1;
			}
			set {
				// Negative scales are ignored without error; zero passes this check and is stored.
				if (value < 0) {
					GC.KeepAlive(this);
					return;
				}
				Dictionary<uint, double> ss = symbolScales;
				// No dictionary yet: 1 is already the default, so nothing changes and no Backup is
				// taken; any other value creates the dictionary with one entry.
				if (ss == null) {
					if (value == 1) {
						GC.KeepAlive(this);
						return;
					}
					Backup();
					ss = new Dictionary<uint, double>();
					symbolScales = ss;
					ss.Add(viewportID, value);
					GC.KeepAlive(this);
					return;
				}
				// Same rule for a viewport that has no entry yet.
				if (!(ss.ContainsKey(viewportID))) {
					if (value == 1) {
						GC.KeepAlive(this);
						return;
					}
					Backup();
					symbolScales.Add(viewportID, value);
					GC.KeepAlive(this);
					return;
				}
				// Existing entry: Backup only if the value differs, and a change to 1 removes the
				// key rather than storing it. Example: viewport 7 at 1.5 set to 1 drops key 7,
				// leaving an empty but non-null dictionary.
				if (symbolScales[viewportID] != value) {
					Backup();
					if (value == 1) {
						symbolScales.Remove(viewportID);
					} else {
						symbolScales[viewportID] = value;
					}
				}
				GC.KeepAlive(this);
			}
		}

		public uint ArticleMarkInfoID
		{
			get {
				return articleMarkInfoID;
			}
			set {
				if (articleMarkInfoID != value) {
					Backup();
					articleMarkInfoID = value;
				}
			}
		}

		public uint ConstructDivisionID
		{
			get {
				return constructDivisionID;
			}
			set {
				if (constructDivisionID != value) {
					Backup();
					constructDivisionID = value;
				}
			}
		}

		/// <summary>
		/// Reads LinesFlag of the construct division; false when ConstructDivisionID is not
		/// registered.
		/// </summary>
		public bool IsDoubleLine
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				if (ConstructDivisionSetting.Infos.Contains(ConstructDivisionID)) {
					bool retval = ConstructDivisionSetting.Infos[ConstructDivisionID].LinesFlag;
					GC.KeepAlive(this);
					return retval;
				}
				GC.KeepAlive(this);
				return false;
			}
		}

		/// <summary>
		/// Spacing of the two parallel lines before view scaling; 2 when the construct division is
		/// unknown. GetDoubleLineDistance multiplies it by the view scale.
		/// </summary>
		public double DoubleLineDistance
		{
			get {
				if (ConstructDivisionSetting.Infos.Contains(ConstructDivisionID)) {
					double retval = ConstructDivisionSetting.Infos[ConstructDivisionID].Width;
					GC.KeepAlive(this);
					return retval;
				}
				GC.KeepAlive(this);
				return 2;
			}
		}

		/// <summary>
		/// Pen pattern for the wire lines built by CreateLinePrimitive; 0 when the construct
		/// division is unknown.
		/// </summary>
		public short ConstructDivisionPenPattern
		{
			get {
				if (ConstructDivisionSetting.Infos.Contains(constructDivisionID)) {
					short retval = ConstructDivisionSetting.Infos[constructDivisionID].PatternID;
					GC.KeepAlive(this);
					return retval;
				}
				GC.KeepAlive(this);
				return 0;
			}
		}

		#endregion

		#region メソッド

		/// <summary>
		/// How far a wire joined at StartPoint should stop short of it. Non-zero only when
		/// StartPoint is strictly below EndPoint, the symbol is shown, and the surface is a
		/// Viewport whose normal passes IsNearXY. The base is half the symbol diameter; a tilted
		/// mark scales it by vertical drop over 3D length. Example: diameter 10, drop 300, length
		/// 500 gives 5 × 0.6 = 3.
		/// </summary>
		public double StartOffsetElectricWire(IDrawingSurface drawingSurface)
		{
			if (hideSymbol || (wireLine.S.Z >= wireLine.E.Z)) {
				GC.KeepAlive(this);
				return 0;
			}
			double retval = 0;
			Viewport viewport = drawingSurface as Viewport;
			if (viewport != null) {
				if (viewport.Normal.IsNearXY()) {
					retval = GetHeightChangeSymbolDiameter(drawingSurface, 0) * 0.5;
					if (IsTilt) {
						double tiltLength = System.Math.Abs(wireLine.S.Z - wireLine.E.Z);
						retval = (tiltLength / wireLine.Length()) * retval;
					}
				}
			}
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Mirror of StartOffsetElectricWire for EndPoint: non-zero only when EndPoint is at or
		/// below StartPoint, so on an equal-height mark only this end gets an offset.
		/// </summary>
		public double EndOffsetElectricWire(IDrawingSurface drawingSurface)
		{
			if (hideSymbol || (wireLine.S.Z < wireLine.E.Z)) {
				GC.KeepAlive(this);
				return 0;
			}
			double retval = 0;
			Viewport viewport = drawingSurface as Viewport;
			if (viewport != null) {
				if (viewport.Normal.IsNearXY()) {
					retval = GetHeightChangeSymbolDiameter(drawingSurface, 0) * 0.5;
					if (IsTilt) {
						double tiltLength = System.Math.Abs(wireLine.S.Z - wireLine.E.Z);
						retval = (tiltLength / wireLine.Length()) * retval;
					}
				}
			}
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Moves the whole mark in X and Y, keeping both heights, so it sits on the display
		/// polylines of its linked wires. Each linked wire contributes the segment at its end that
		/// touches this mark, taken from its first two or last two display points.
		/// </summary>
		public void MovePointOfElectricWire(IDrawingSurface drawingSurface)
		{
			ElectricWire lowerLink;
			ElectricWire startLink = StartLinkElectricWire();
			lowerLink = EndLinkElectricWire();
			Line upperLine = new Line();
			Line lowerLine = new Line();
			if (startLink != null) {
				if (lowerLink != null) {
					bool isStart = false;
					if (startLink.IsConnected(this, ref isStart)) {
						PointArray pts = startLink.GetDisplayPoints(drawingSurface);
						if (isStart) {
							upperLine.S = pts[0];
							upperLine.E = pts[1];
						} else {
							upperLine.S = pts[pts.Count - 1];
							upperLine.E = pts[pts.Count - 2];
						}
					}
					if (lowerLink.IsConnected(this, ref isStart)) {
						PointArray pts = lowerLink.GetDisplayPoints(drawingSurface);
						if (isStart) {
							lowerLine.S = pts[0];
							lowerLine.E = pts[1];
						} else {
							lowerLine.S = pts[pts.Count - 1];
							lowerLine.E = pts[pts.Count - 2];
						}
					}
					// With both links, non-parallel segments meet at their XY crossing, and the
					// mark is shifted so EndPoint lands there at its own Z; if GetCrossPointXY
					// fails nothing moves.
					Point v1 = upperLine.Vector;
					Point v2 = lowerLine.Vector;
					if (!v2.IsParallel(v1)) {
						Point ip = new Point();
						if (lowerLine.GetCrossPointXY(upperLine, ref ip)) {
							ip.Z = EndPoint.Z;
							Backup();
							Point oldDispPoint = EndPoint;
							Point newDispPoint = ip - oldDispPoint;
							wireLine += newDispPoint;
						}
					} else {
						// Parallel segments have no single crossing, so StartPoint is moved onto
						// the start-linked wire's end point instead.
						Point pos1 = upperLine.S;
						pos1.Z = StartPoint.Z;
						Backup();
						Point oldDispPoint = StartPoint;
						Point newDispPoint = pos1 - oldDispPoint;
						wireLine += newDispPoint;
					}
				} else {
					bool isStart = false;
					if (startLink.IsConnected(this, ref isStart)) {
						PointArray pts = startLink.GetDisplayPoints(drawingSurface);
						if (isStart) {
							upperLine.S = pts[0];
							upperLine.E = pts[1];
						} else {
							upperLine.S = pts[pts.Count - 1];
							upperLine.E = pts[pts.Count - 2];
						}
					}
					// Only a start link: StartPoint is moved onto that wire's end point; the shift
					// has zero Z because ip takes StartPoint.Z.
					var ip = upperLine.S;
					ip.Z = StartPoint.Z;
					Backup();
					Point oldDispPoint = StartPoint;
					Point newDispPoint = ip - oldDispPoint;
					wireLine += newDispPoint;
				}
			} else if (lowerLink != null) {
				bool isStart = false;
				if (lowerLink.IsConnected(this, ref isStart)) {
					PointArray pts = lowerLink.GetDisplayPoints(drawingSurface);
					if (isStart) {
						lowerLine.S = pts[0];
						lowerLine.E = pts[1];
					} else {
						lowerLine.S = pts[pts.Count - 1];
						lowerLine.E = pts[pts.Count - 2];
					}
				}
				// Only an end link: StartPoint, not EndPoint, is moved onto that wire's end point.
				var pos1 = lowerLine.S;
				pos1.Z = StartPoint.Z;
				Backup();
				Point oldDispPoint = StartPoint;
				Point newDispPoint = pos1 - oldDispPoint;
				wireLine += newDispPoint;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Connects entity to a free port and returns false only when both ports already have a
		/// linked wire. The chosen end takes entity.StartPoint.Z, whatever start says, and the link
		/// is recorded on entity through AddSymbolLinkageItem with that port's parameter name.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool AddLinkWire(ElectricWire entity, [MarshalAs(UnmanagedType.U1)] bool start)
		{
			ElectricWire lowerLink;
			ElectricWire upperLink = StartLinkElectricWire();
			lowerLink = EndLinkElectricWire();
			if ((upperLink != null) && (lowerLink != null)) {
				return false;
			}
			double z = entity.StartPoint.Z;
			if (upperLink == null) {
				if (lowerLink == null) {
					// Both ports free: pick the end whose height is closer to the wire, ties going
					// to EndPoint. Example: S.Z 1000, E.Z 3000 and a wire at 2800 give 1800
					// against 200, so EndPoint is used and its Z becomes 2800.
					if (System.Math.Abs(StartPoint.Z - z) < System.Math.Abs(EndPoint.Z - z)) {
						var nn = StartPoint;
						nn.Z = z;
						StartPoint = nn;
						entity.AddSymbolLinkageItem(start, this, "SymbolConnectPoint(StartPoint(DesignSymbolConnectingPortElectric))", null);
					} else {
						var nn = EndPoint;
						nn.Z = z;
						EndPoint = nn;
						entity.AddSymbolLinkageItem(start, this, "SymbolConnectPoint(EndPoint(DesignSymbolConnectingPortElectric))", null);
					}
				} else {
					// Only the end port is taken, so the start port is used.
					var nn = StartPoint;
					nn.Z = z;
					StartPoint = nn;
					entity.AddSymbolLinkageItem(start, this, "SymbolConnectPoint(StartPoint(DesignSymbolConnectingPortElectric))", null);
				}
			} else if (lowerLink == null) {
				// Only the start port is taken, so the end port is used.
				var nn = EndPoint;
				nn.Z = z;
				EndPoint = nn;
				entity.AddSymbolLinkageItem(start, this, "SymbolConnectPoint(EndPoint(DesignSymbolConnectingPortElectric))", null);
			}
			return true;
		}

		/// <summary>
		/// Ignores connectCenter and reports the midpoint of the segment.
		/// </summary>
		public virtual Point GetRouteInfomationBasePoint([MarshalAs(UnmanagedType.U1)] bool connectCenter)
		{
			return BasePoint;
		}

		/// <summary>
		/// Flat box along the segment: width is the 3D length, height and depth 0, centred on the
		/// midpoint, with Vector along the wire and Normal from Vertical of that vector.
		/// </summary>
		public override Box GetBoundingBox()
		{
			Box retval = new Box();
			retval.Width = wireLine.Length();
			retval.Height = 0;
			retval.Depth = 0;
			Point lp = wireLine.Middle;
			retval.Center = lp;
			Point lp1 = wireLine.Vector;
			lp = lp1.Vertical();
			retval.Normal = lp;
			lp = wireLine.Vector;
			retval.Vector = lp;
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// The surface does not change the box.
		/// </summary>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			return GetBoundingBox();
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// Finds the first ElectricWire among the linked IDs that holds a linkage item pointing at
		/// this ID with Parameter1 naming the start port; null when GetLinkedList returns null or
		/// nothing matches. The scan visits every linkage item of every linked wire and is repeated
		/// on each call.
		/// </summary>
		private ElectricWire StartLinkElectricWire()
		{
			var linkedList = GetLinkedList();
			if (linkedList == null) {
				return null;
			}
			foreach (uint linkedID in linkedList) {
				DbEntity linkedEntity = FindEntity(linkedID);
				if (linkedEntity != null) {
					var linkedWire = linkedEntity as ElectricWire;
					if (linkedWire != null) {
						for (int j = 0; (j < linkedWire.CountLinkageItem()); j++) {
							LinkageItem item = linkedWire.GetLinkageItem(j);
							if (item.ID == ID) {
								if (item.Parameter1 == "StartPoint(DesignSymbolConnectingPortElectric)") {
									GC.KeepAlive(this);
									return linkedWire;
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Same scan as StartLinkElectricWire, matching the end port name.
		/// </summary>
		private ElectricWire EndLinkElectricWire()
		{
			var linkedList = GetLinkedList();
			if (linkedList == null) {
				return null;
			}
			foreach (uint linkedID in linkedList) {
				DbEntity linkedEntity = FindEntity(linkedID);
				if (linkedEntity != null) {
					var linkedWire = linkedEntity as ElectricWire;
					if (linkedWire != null) {
						for (int j = 0; (j < linkedWire.CountLinkageItem()); j++) {
							LinkageItem item = linkedWire.GetLinkageItem(j);
							if (item.ID == ID) {
								if (item.Parameter1 == "EndPoint(DesignSymbolConnectingPortElectric)") {
									GC.KeepAlive(this);
									return linkedWire;
								}
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Unit vector from the connected end of the start-linked wire's display polyline toward
		/// its neighbouring point. Returns the zero vector when there is no link or IsConnected
		/// fails, which CreateTrackers detects with IsNear to skip the tracker.
		/// </summary>
		private Point StartLinkElectricWireVector(IDrawingSurface drawingSurface)
		{
			Point retval = new Point(0, 0, 0);
			ElectricWire linkedEntity = StartLinkElectricWire();
			bool isStart = false;
			if ((linkedEntity != null) && linkedEntity.IsConnected(this, ref isStart)) {
				PointArray pts = linkedEntity.GetDisplayPoints(drawingSurface);
				if (isStart) {
					Point pp = pts[0];
					retval = pts[1] - pp;
				} else {
					Point nn = pts[pts.Count - 1];
					retval = pts[pts.Count - 2] - nn;
				}
				retval.Normalize();
			}
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// End-port counterpart of StartLinkElectricWireVector, with the same zero-vector result
		/// when unlinked.
		/// </summary>
		private Point EndLinkElectricWireVector(IDrawingSurface drawingSurface)
		{
			Point retval = new Point(0, 0, 0);
			ElectricWire linkedEntity = EndLinkElectricWire();
			bool isStart = false;
			if ((linkedEntity != null) && linkedEntity.IsConnected(this, ref isStart)) {
				PointArray pts = linkedEntity.GetDisplayPoints(drawingSurface);
				if (isStart) {
					Point pp = pts[0];
					retval = pts[1] - pp;
				} else {
					Point nn = pts[pts.Count - 1];
					retval = pts[pts.Count - 2] - nn;
				}
				retval.Normalize();
			}
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Maps upper to a port with the same tie rule as UpperPoint: equal heights treat the start
		/// port as upper.
		/// </summary>
		private ElectricWire UpperLinkElectricWire()
		{
			ElectricWire retval;
			if (wireLine.S.Z >= wireLine.E.Z) {
				retval = StartLinkElectricWire();
			} else {
				retval = EndLinkElectricWire();
			}
			return retval;
		}

		/// <summary>
		/// Lower counterpart; equal heights treat the end port as lower.
		/// </summary>
		private ElectricWire LowerLinkElectricWire()
		{
			ElectricWire retval;
			if (wireLine.S.Z < wireLine.E.Z) {
				retval = StartLinkElectricWire();
			} else {
				retval = EndLinkElectricWire();
			}
			return retval;
		}

		/// <summary>
		/// Direction of the wire linked at the upper end, pointing away from this mark. Defaults to
		/// the X axis rather than zero when unlinked.
		/// </summary>
		private Point UpperLinkElectricWireVector(IDrawingSurface drawingSurface)
		{
			Point retval = new Point(1, 0, 0);
			ElectricWire linkedEntity = UpperLinkElectricWire();
			bool isStart = false;
			if ((linkedEntity != null) && linkedEntity.IsConnected(this, ref isStart)) {
				PointArray pts = linkedEntity.GetDisplayPoints(drawingSurface);
				if (isStart) {
					// With three or more points, a second point that coincides with the first is
					// dropped so the direction is not a zero vector; only one duplicate is
					// removed, and two-point polylines are left as they are. Example: [A, A, B]
					// becomes [A, B], giving B - A.
					if (pts.Count >= 3) {
						Point pp1 = pts[1];
						Point pp2 = pts[0];
						if (pp2.IsNear(pp1)) {
							pts.RemoveAt(1);
						}
					}

					Point pp = pts[0];
					retval = pts[1] - pp;
				} else {
                    // Same duplicate check at the far end of the polyline.
                    if (pts.Count >= 3)
                    {
                        Point pp1 = pts[pts.Count - 2];
                        Point pp2 = pts[pts.Count - 1];
                        if (pp2.IsNear(pp1))
                        {
                            pts.RemoveAt(pts.Count - 2);
                        }
                    }

					Point pp = pts[pts.Count - 1];
					retval = pts[pts.Count - 2] - pp;
				}
				retval.Normalize();
			}
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Symbol diameter in the surface's units. viewscale is 1/dispScale when dispScale is
		/// positive; otherwise it comes from TransformScale, or BaseScaleOfCG on a shading surface,
		/// or the base viewport scale on an export surface, and is then inverted. The setting's
		/// diameter for that viewscale is multiplied by viewscale and by this mark's scale for the
		/// surface's viewport. Example: dispScale 50 gives 0.02; a setting of 250 and scale 1 give
		/// 5.
		/// </summary>
		private double GetHeightChangeSymbolDiameter(IDrawingSurface drawingSurface, double dispScale)
		{
			double viewscale;
			if (dispScale > 0) {
				viewscale = 1 / dispScale;
			} else {
				viewscale = drawingSurface.TransformScale;
				var sds = drawingSurface as ShadingDrawingSurface;
				if (sds != null) {
					viewscale = sds.BaseScaleOfCG;
				}
				var exports = drawingSurface as Export3DDrawingSurface;
				if (exports != null) {
					if (exports.BaseViewport != null) {
						viewscale = exports.BaseViewport.Scale;
					}
				}
				// A zero scale would divide by zero, so viewscale falls back to 1.
				if (viewscale != 0) {
					viewscale = 1 / viewscale;
				} else {
					viewscale = 1;
				}
			}
			double retval = WiringMarkSetting.GetHeightChangeSymbolDiameter(viewscale);
			retval = viewscale * retval;
			retval = (this[drawingSurface.ViewportID] * retval);
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Parallel-line spacing for the surface: DoubleLineDistance times the same viewscale as
		/// GetHeightChangeSymbolDiameter, without the per-viewport scale. Example: width 2 with
		/// TransformScale 0.5 and dispScale 0 gives viewscale 2 and a spacing of 4.
		/// </summary>
		private double GetDoubleLineDistance(IDrawingSurface drawingSurface, double dispScale)
		{
			double viewscale;
			if (dispScale > 0) {
				viewscale = 1 / dispScale;
			} else {
				viewscale = drawingSurface.TransformScale;
				var sds = drawingSurface as ShadingDrawingSurface;
				if (sds != null) {
					viewscale = sds.BaseScaleOfCG;
				}
				var exports = drawingSurface as Export3DDrawingSurface;
				if (exports != null) {
					if (exports.BaseViewport != null) {
						viewscale = exports.BaseViewport.Scale;
					}
				}
				if (viewscale != 0) {
					viewscale = 1 / viewscale;
				} else {
					viewscale = 1;
				}
			}
			return (DoubleLineDistance * viewscale);
		}

		/// <summary>
		/// True only when at least one linked wire references this mark with a WireStartPoint or
		/// WireEndPoint item and every such wire has BasePoint inside its hidden line ranges. The
		/// break leaves only the inner loop, but b1 stays set, so one wire with BasePoint outside
		/// is enough to return false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsElectricWireHideArea(IDrawingSurface drawingSurface)
		{
			var linkedList = GetLinkedList();
			if (linkedList != null) {
				bool b1 = false;
				bool b2 = false;
				foreach (uint linkedID in linkedList) {
					var linkedWire = FindEntity(linkedID) as ElectricWire;
					if (linkedWire != null) {
						foreach (LinkageItem item in linkedWire.GetLinkageItems()) {
							if (item.ID == ID) {
								if ((item.Name == "WireStartPoint") || ((item.Name == "WireEndPoint"))) {
									Point symPoint = BasePoint;
									if (!linkedWire.ContainsPointInHiddenLineRanges(drawingSurface,
										symPoint, false)) {
										b1 = true;
										break;
									}
									b2 = true;
								}
							}
						}
					}
				}
				if (b2 && (!b1)) {
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Turns off painting and sets the hidden-line flags on every primitive; a null or empty
		/// list is left alone.
		/// </summary>
		private void SetHideAreaMode(PrimitiveList primitiveList)
		{
			if ((primitiveList != null) && (primitiveList.Count != 0)) {
				foreach (var primitive in primitiveList) {
					primitive.Paint = PaintFlags.Disable;
					primitive.NoneShowPart = false;
					primitive.NoneHidePart = true;
					primitive.HideShowPart = true;
					primitive.HL_NoneHiddenLine = true;
					primitive.HL_NoneHideMesh = true;
					primitive.HL_NoneGapHideMesh = true;
					primitive.HL_NoneCrossLineMesh = true;
					primitive.HL_NoneHideMeshInEntity = true;
					primitive.HL_NoneCrossLineMeshInEntity = true;
					primitive.HL_NotHiddenInEntity = true;
				}
				GC.KeepAlive(this);
				return;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Tilted marks are built by GetTiltPrimitives, others by GetVerticalPrimitives, and hide
		/// mode is applied after either builder.
		/// </summary>
		private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool clipCheck,
			ref bool clipped, double dispScale)
		{
			PrimitiveList retval;
			if (IsTilt) {
				retval = GetTiltPrimitives(drawingSurface, clipCheck, ref clipped, dispScale);
			} else

			{
				retval = GetVerticalPrimitives(drawingSurface, clipCheck, ref clipped, dispScale);
			}
			if (IsElectricWireHideArea(drawingSurface)) {
				SetHideAreaMode(retval);
			}
			return retval;
		}

		/// <summary>
		/// These overloads fill in clipped and dispScale; a dispScale of 0 tells the scale helpers
		/// to read the scale from the surface.
		/// </summary>
		private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool clipCheck,
			double dispScale)
		{
			bool clipped = false;
			return GetPrimitives(drawingSurface, clipCheck, ref clipped, dispScale);
		}

		private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool clipCheck,
			ref bool clipped)
		{
			return GetPrimitives(drawingSurface, clipCheck, ref clipped, 0);
		}

		private PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool clipCheck)
		{
			bool clipped = false;
			return GetPrimitives(drawingSurface, clipCheck, ref clipped, 0);
		}

		/// <summary>
		/// Builds primitives for a mark whose ends share X and Y. The segment from upper to lower
		/// is clipped first, and no clip results means nothing is drawn. Views whose normal passes
		/// IsNearXY get an end symbol and no lines; all other surfaces get lines along the clip
		/// results.
		/// </summary>
		private PrimitiveList GetVerticalPrimitives(IDrawingSurface drawingSurface,
			[MarshalAs(UnmanagedType.U1)] bool clipCheck,
			ref bool clipped, double dispScale)
		{
			clipped = false;
			PrimitiveList primitives = new PrimitiveList();
			if (drawingSurface == null) {
				return primitives;
			}
			double heightsymbolDiameter = GetHeightChangeSymbolDiameter(drawingSurface, dispScale);
			bool isArc = true;
			bool isVerticalPlan = false;
			var vp = drawingSurface as Viewport;
			if (vp != null) {
				if (vp.Normal.IsNearXY()) {
					isArc = false;
					isVerticalPlan = true;
				}
			}
			Line line = new Line {
				S = UpperPoint,
				E = LowerPoint
			};
			ViewportClipBox.ClipLineResultList results = GetClipLineResult(ClipCutType, false, line, drawingSurface, clipCheck,
				ref clipped);
			if (results.Count == 0) {
				GC.KeepAlive(this);
				return primitives;
			}
			// The symbol sits at UpperPoint unless clipping moved the start, in which case it sits
			// at the clipped start and is drawn as a full circle. notlinked also holds when the
			// upper link's direction is near zero.
			Point edgePoint = UpperPoint;
			ElectricWire upperLink = UpperLinkElectricWire();
			bool notlinked;
			if (upperLink != null) {
				Point linkPt = UpperLinkElectricWireVector(drawingSurface);
				notlinked = linkPt.IsNear();
			} else {
				notlinked = true;
			}

			if (results[0].IsChangeS()) {
				edgePoint = results[0].S;
				notlinked = true;
			}
			if (isVerticalPlan) {
				// A hidden symbol still yields a Point primitive with no mark at edgePoint.
				if (hideSymbol) {
					ValleLia.Primitives.Point point = new ValleLia.Primitives.Point {
						PenColor = PenColor,
						PenWidth = PenWidth,
						PenPattern = 1,
						Type = PointMark.Type.None,
						Location = edgePoint
					};
					primitives.Add(point);
				} else if (notlinked) {
					Circle circle = new Circle {
						PenColor = PenColor,
						PenWidth = PenWidth,
						PenPattern = 1,
						CGColor = CGColor,
						Shape = {
							Normal = Point.ZVector,
							Vector = Point.XVector,
							Center = edgePoint,
							Radius = heightsymbolDiameter * 0.5
						}
					};
					primitives.Add(circle);
				} else {
					// Linked: an arc from 30° sweeping 300° about the upper link's direction,
					// leaving the 60° between -30° and 30° open toward that wire.
					Arc arc = new Arc {
						PenColor = PenColor,
						PenWidth = PenWidth,
						PenPattern = 1,
						CGColor = CGColor,
						Shape = {
							Normal = Point.ZVector,
							Vector = UpperLinkElectricWireVector(drawingSurface),
							Center = edgePoint,
							StartAngle = 30,
							SweepAngle = 300,
							Radius = heightsymbolDiameter * 0.5
						}
					};
					primitives.Add(arc);
				}
			}
			if (isArc) {
				if (IsDoubleLine) {
					Point basePointLineVector = Point.ZVector;
					Point normal = -Point.YVector;
					var vp1 = drawingSurface as Viewport;
					if (vp1 != null) {
						normal = vp1.Normal;
					}
					var doubleLineWidth = GetDoubleLineDistance(drawingSurface, dispScale);
					var lnv = Point.Cross(basePointLineVector, normal);
					var pp = (lnv.UnitVector() * (doubleLineWidth * 0.5));
					foreach (var result in results) {
						Point s = result.E + pp;
						Point e = result.S + pp;
						primitives.Add(CreateLinePrimitive(e, s));
						Point s1 = result.E - pp;
						Point e1 = result.S - pp;
						primitives.Add(CreateLinePrimitive(e1, s1));
					}
				} else

				{
					foreach (var result in results) {
						primitives.Add(CreateLinePrimitive(result.S, result.E));
					}
				}
			}
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// Builds primitives for a mark whose ends differ in X or Y. yGridMult is vertical drop
		/// over 3D length and normalVector the horizontal direction from the lower to the upper
		/// end; both are computed before clipping.
		/// </summary>
		private PrimitiveList GetTiltPrimitives(IDrawingSurface drawingSurface,
			[MarshalAs(UnmanagedType.U1)] bool clipCheck, ref bool clipped, double dispScale)
		{
			clipped = false;
			PrimitiveList primitives = new PrimitiveList();
			if (drawingSurface == null) {
				return primitives;
			}
			double heightsymbolDiameter = GetHeightChangeSymbolDiameter(drawingSurface, dispScale);
			double length = System.Math.Abs(wireLine.S.Z - wireLine.E.Z);
			double normalWidth;
			normalWidth = heightsymbolDiameter * 0.5;
			double yGridMult;
			yGridMult = length / wireLine.Length();
			Point normalVector = UpperPoint - LowerPoint;
			normalVector.Z = 0;
			normalVector.Normalize();
			bool isVerticalPlan = false;
			var vp = drawingSurface as Viewport;
			if (vp != null) {
				if (vp.Normal.IsNearXY()) {
					isVerticalPlan = true;
				}
			}
			Line line = new Line {
				S = UpperPoint,
				E = LowerPoint
			};
			ViewportClipBox.ClipLineResultList results = GetClipLineResult(ClipCutType, false, line, drawingSurface, clipCheck,
				ref clipped);
			if (results.Count == 0) {
				GC.KeepAlive(this);
				return primitives;
			}
			Point offset = new Point();
			// End symbols appear only in views whose normal passes IsNearXY, and only at ends not
			// moved by clipping.
			if ((isVerticalPlan) && (!hideSymbol)) {
				if (results[0].IsNotChangeS()) {
					// The ellipse is squashed along normalVector by yGridMult: radius 5, drop 300
					// and length 500 give XRadius 3 and YRadius 5. Its start angle is
					// Angle.ToPolarc of the radii and 30, and the sweep of 360 minus twice that
					// leaves a gap symmetric about Vector.
					if (!Calc.IsNearZero(yGridMult)) {
						EllipseArc ellipseArc = new EllipseArc {
							PenColor = PenColor,
							PenWidth = PenWidth,
							PenPattern = 1,
							CGColor = CGColor,
							Shape = {
								Normal = Point.ZVector,
								Vector = normalVector,
								Center = UpperPoint,
								XRadius = normalWidth * yGridMult,
								YRadius = normalWidth
							}
						};
						double ddenc = Angle.ToPolarc(ellipseArc.Shape.XRadius, normalWidth, 30);
						ellipseArc.Shape.StartAngle = ddenc;
						ellipseArc.Shape.SweepAngle = 360 - (ddenc * 2);
						primitives.Add(ellipseArc);
						// offset is the ellipse's reach along normalVector, later subtracted from
						// the start of unclipped lines so they begin at the ellipse rather than at
						// its centre.
						offset = ellipseArc.Shape.Vector * ellipseArc.Shape.XRadius;
					}
					else {
						// A near-zero ratio would flatten the ellipse to nothing, so a short line
						// across the wire, one diameter long and centred on UpperPoint, is drawn
						// instead.
						ValleLia.Primitives.Line newline = new ValleLia.Primitives.Line {
							PenColor = PenColor,
							PenWidth = PenWidth,
							PenPattern = 1,
							CGColor = CGColor
						};
						Point oshiwake = Point.Cross(Point.ZVector, normalVector) * (heightsymbolDiameter * 0.5);
						newline.Shape.S = UpperPoint + oshiwake;
						newline.Shape.E = UpperPoint - oshiwake;
						primitives.Add(newline);
					}
				}
				// Same symbol at LowerPoint when the last clip result kept its end; no offset is
				// taken here, so lines reach LowerPoint.
				if (results[results.Count - 1].IsNotChangeE()) {
					if (!Calc.IsNearZero(yGridMult)) {
						EllipseArc ellipseArc = new EllipseArc {
							PenColor = PenColor,
							PenWidth = PenWidth,
							PenPattern = 1,
							CGColor = CGColor,
							Shape = {
								Normal = Point.ZVector,
								Vector = normalVector,
								Center = LowerPoint,
								XRadius = normalWidth * yGridMult,
								YRadius = normalWidth
							}
						};
						double ddenc = Angle.ToPolarc(ellipseArc.Shape.XRadius, normalWidth, 30);
						ellipseArc.Shape.StartAngle = ddenc;
						ellipseArc.Shape.SweepAngle = 360 - (ddenc * 2);
						primitives.Add(ellipseArc);
					}
					else {
						ValleLia.Primitives.Line newline = new ValleLia.Primitives.Line {
							PenColor = PenColor,
							PenWidth = PenWidth,
							PenPattern = 1,
							CGColor = CGColor
						};
						Point oshiwake = Point.Cross(Point.ZVector, normalVector) * (heightsymbolDiameter * 0.5);
						newline.Shape.S = LowerPoint + oshiwake;
						newline.Shape.E = LowerPoint - oshiwake;
						primitives.Add(newline);
					}
				}
			}
			// Double lines are offset by half the spacing along Vertical of the wire vector, and
			// pulled back by offset only for results whose start was not clipped.
			if (IsDoubleLine) {
				double doublewidth = GetDoubleLineDistance(drawingSurface, dispScale);
				Point v = wireLine.Vector;
				Point shimebase = v.Vertical() * (doublewidth * 0.5);
				foreach (var result in results) {
					if (result.IsNotChangeS()) {
						var p1 = result.E + shimebase;
						var p2 = result.S + shimebase - offset;
						primitives.Add(CreateLinePrimitive(p1, p2));
						var p3 = result.E - shimebase;
						var p4 = result.S - shimebase - offset;
						primitives.Add(CreateLinePrimitive(p3, p4));
					} else {
						var p1 = result.E + shimebase;
						var p2 = result.S + shimebase;
						primitives.Add(CreateLinePrimitive(p1, p2));
						var p3 = result.E - shimebase;
						var p4 = result.S - shimebase;
						primitives.Add(CreateLinePrimitive(p3, p4));
					}
				}
			} else

			{
				// One line per clip result, drawn from end to start, with the same pull-back at an
				// unclipped start.
				foreach (var result in results) {
					if (result.IsNotChangeS()) {
						var pp = result.S - offset;
						primitives.Add(CreateLinePrimitive(result.E, pp));
					} else

					{
						primitives.Add(CreateLinePrimitive(result.E, result.S));
					}
				}
			}
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// Wire lines use the construct division's pattern, while the end symbols use pattern 1.
		/// </summary>
		private ValleLia.Primitives.Line CreateLinePrimitive(Point s, Point e)
		{
			ValleLia.Primitives.Line line = new ValleLia.Primitives.Line {
				PenColor = PenColor,
				PenWidth = PenWidth,
				PenPattern = ConstructDivisionPenPattern,
				CGColor = CGColor,
				Shape = {
					S = s,
					E = e
				}
			};
			return line;
		}

		#endregion

		#region オーバライド

		// 集計
		public override bool EnableAggregate
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return true;
			}
		}

		/// <summary>
		/// Type key; GetAggregateData also uses it to look up the EntityInfo whose category and
		/// name build the material text.
		/// </summary>
		public override string EntityType
		{
			get {
				return "Facility.ElectricWireHeightSymbol.ElectricWireHeightSymbol";
			}
		}

		// グループ化。
		public override bool EnableGUID
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return true;
			}
		}

		public override short PenColor
		{
			get {
				return penColor;
			}
			set {
				if (penColor != value) {
					Backup();
					penColor = value;
				}
			}
		}

		public override short PenWidth
		{
			get {
				return penWidth;
			}
			set {
				if (penWidth != value) {
					Backup();
					penWidth = value;
				}
			}
		}

		public override short PenPattern
		{
			get {
				return penPattern;
			}
			set {
				if (penPattern != value) {
					Backup();
					penPattern = value;
				}
			}
		}

		public override uint CGColor
		{
			get {
				return cgColor;
			}
			set {
				if (cgColor != value) {
					Backup();
					cgColor = value;
				}
			}
		}

		/// <summary>
		/// The midpoint of the segment. The setter translates both ends by the difference: with S
		/// at (0,0,0) and E at (0,0,1000), setting (100,0,500) shifts the mark by (100,0,0).
		/// </summary>
		public override Point BasePoint
		{
			get {
				Point retval = wireLine.Middle;
				GC.KeepAlive(this);
				return retval;
			}
			set {
				if (BasePoint == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				Point moveVector = value - BasePoint;
				wireLine += moveVector;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Builds the article mark name and a newline when one is set, then floor+lower～floor+upper
		/// from the property texts with mm stripped. A plus sign is added only for non-negative
		/// values, since negatives carry their own minus: floor 2FL, lower -200 and upper 300 give
		/// 2FL-200～2FL+300. With no mark s starts null, which string concatenation treats as empty.
		/// </summary>
		public override string ToolTipMessage
		{
			get {
				string s = null;
				if ((ArticleMarkInfoID != 0) && (ArticleMarkSetting.Infos[ArticleMarkInfoID] != null)) {
					s = ArticleMarkSetting.Infos[ArticleMarkInfoID].Name + "\n";
				}
				string floorName = GetPropertyText(Application.PropertyInfos["Route.BaseFloorName"]);
				string lower = GetPropertyText(Application.PropertyInfos["Route.ElectricWireSymbolLowerHeight"]).Replace("mm", "");
				if (StringConvert.ToDouble(lower) >= 0) {
					s += floorName + "+" + lower;
				} else {
					s += floorName + lower;
				}
				s += "～";
				string upper = GetPropertyText(Application.PropertyInfos["Route.ElectricWireSymbolUpperHeight"]).Replace("mm", "");
				if (StringConvert.ToDouble(upper) >= 0) {
					s += floorName + "+" + upper;
				} else {
					s += floorName + upper;
				}
				GC.KeepAlive(this);
				return s;
			}
		}

		#endregion

		#region IBaseFloorName メンバ

		public virtual string BaseFloorName
		{
			get {
				return baseFloorName;
			}
			set {
				if (baseFloorName == value) {
					GC.KeepAlive(this);
					return;
				}
				Backup();
				baseFloorName = value;
			}
		}

		#endregion

		public override bool EnableZoneProperty
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return true;
			}
		}

		public override bool UpdateDrawEntityInUpdateDrawLayer
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get {
				return true;
			}
		}

		/// <summary>
		/// GetClipLineResult receives this cut type when the segment is clipped for drawing.
		/// </summary>
		public override CutTypes ClipCutType
		{
			get {
				return CutTypes.Line;
			}
		}

		/// <summary>
		/// Creates a new instance and fills it through Copy.
		/// </summary>
		public override DbEntity Clone()
		{
			ElectricWireHeightSymbol elecwire = new ElectricWireHeightSymbol();
			elecwire.Copy(this);
			return elecwire;
		}

		/// <summary>
		/// base.Copy runs first, then every field is taken from the source when it is an
		/// ElectricWireHeightSymbol. symbolScales is rebuilt as a new dictionary so the copy never
		/// shares scale entries with the source.
		/// </summary>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			ElectricWireHeightSymbol source = sourceEntity as ElectricWireHeightSymbol;
			if (source != null) {
				penColor = source.penColor;
				penWidth = source.penWidth;
				penPattern = source.penPattern;
				cgColor = source.cgColor;
				baseFloorName = source.baseFloorName;
				wireLine = source.wireLine;
				articleMarkInfoID = source.articleMarkInfoID;
				constructDivisionID = source.constructDivisionID;
				hideSymbol = source.hideSymbol;
				if (source.symbolScales == null) {
					symbolScales = null;
				} else {
					symbolScales = new Dictionary<uint, double>();
					foreach (uint key in source.symbolScales.Keys) {
						symbolScales[key] = source.symbolScales[key];
					}
				}
				boardName = source.boardName;
				circuitType = source.circuitType;
				circuitNumberName = source.circuitNumberName;
				circuitNumberSubScript = source.circuitNumberSubScript;
				circuitNumberSubScript2 = source.circuitNumberSubScript2;
				circuitNumberSubScript3 = source.circuitNumberSubScript3;
			}
		}

		/// <summary>
		/// Reads the keys Write emits. When the count read is not positive, symbolScales is not
		/// replaced, so a fresh instance keeps null. Entries come from SymbolScaleID.i and
		/// SymbolScale.i for i from 0 to count - 1.
		/// </summary>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			reader.ReadInt16("PenColor", ref penColor);
			reader.ReadInt16("PenWidth", ref penWidth);
			reader.ReadInt16("PenPattern", ref penPattern);
			reader.ReadUInt32("CGColor", ref cgColor);
			reader.ReadString("BaseFloorName", ref baseFloorName);
			reader.ReadPoint("WireLine.S", ref wireLine.S);
			reader.ReadPoint("WireLine.E", ref wireLine.E);
			reader.ReadUInt32("ArticleMarkInfoID", ref articleMarkInfoID);
			reader.ReadUInt32("ConstructDivisionID", ref constructDivisionID);
			reader.ReadBoolean("HideSymbol", ref hideSymbol);
			int count = 0;
			reader.ReadInt32("SymbolScalesCount", ref count);
			if (count > 0) {
				symbolScales = new Dictionary<uint, double>();
				for (int i = 0; i < count; ++i) {
					uint id = 0;
					double scale = 1;
					reader.ReadID("SymbolScaleID." + i, ref id);
					reader.ReadDouble("SymbolScale." + i, ref scale);
					// Dictionary.Add throws on a viewport ID repeated within the same data.
					symbolScales.Add(id, scale);
				}
			}
			reader.ReadString("BoardName", ref boardName);
			reader.ReadEnum<ElectricCircuitType>("CircuitType", ref circuitType);
			reader.ReadString("CircuitNumberName", ref circuitNumberName);
			reader.ReadString("CircuitNumberSubScript", ref circuitNumberSubScript);
			reader.ReadString("CircuitNumberSubScript2", ref circuitNumberSubScript2);
			reader.ReadString("CircuitNumberSubScript3", ref circuitNumberSubScript3);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the fields under the same key names Read expects. The scale count is written
		/// after the entries because i counts what was emitted; a null dictionary writes a count of
		/// 0.
		/// </summary>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			writer.WriteInt16("PenColor", penColor);
			writer.WriteInt16("PenWidth", penWidth);
			writer.WriteInt16("PenPattern", penPattern);
			writer.WriteUInt32("CGColor", cgColor);
			writer.WriteString("BaseFloorName", baseFloorName);
			writer.WritePoint("WireLine.S", wireLine.S);
			writer.WritePoint("WireLine.E", wireLine.E);
			writer.WriteUInt32("ArticleMarkInfoID", articleMarkInfoID);
			writer.WriteUInt32("ConstructDivisionID", constructDivisionID);
			writer.WriteBoolean("HideSymbol", hideSymbol);
			if (symbolScales != null) {
				int i = 0;
				foreach (uint id in symbolScales.Keys) {
					writer.WriteID("SymbolScaleID." + i, id);
					writer.WriteDouble("SymbolScale." + i, symbolScales[id]);
					++i;
				}
				writer.WriteInt32("SymbolScalesCount", i);
			} else

			{
				writer.WriteInt32("SymbolScalesCount", 0);
			}
			writer.WriteString("BoardName", boardName);
			writer.WriteEnum<ElectricCircuitType>("CircuitType", circuitType);
			writer.WriteString("CircuitNumberName", circuitNumberName);
			writer.WriteString("CircuitNumberSubScript", circuitNumberSubScript);
			writer.WriteString("CircuitNumberSubScript2", circuitNumberSubScript2);
			writer.WriteString("CircuitNumberSubScript3", circuitNumberSubScript3);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Base parameters win. Most names are compared after StringConvert.GetParameterName, but
		/// the port, mark type, SingleScale and aggregate length names are compared as given.
		/// Returns false for any name not handled here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			if (base.GetParameter(name, ref value)) {
				return true;
			}
			string parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "PenColor") {
				value = PenColor.ToString();
			}
			else if (parameterName == "PenWidth") {
				value = PenWidth.ToString();
			}
			else if (parameterName == "PenPattern") {
				value = PenPattern.ToString();
			}
			else if (parameterName == "CGColor") {
				value = CGColor.ToString();
			}
			else if ((parameterName == "BoardName") || (parameterName == "EntityTreeBoardName")) {
				value = BoardName;
			}
			else if (parameterName == "CircuitType") {
				value = CircuitType.ToString();
			}
			else if (parameterName == "CircuitNumberName") {
				value = CircuitNumberName;
			}
			else if (parameterName == "CircuitNumberSubScript") {
				value = CircuitNumberSubScript;
			}
			else if (parameterName == "CircuitNumberSubScript2") {
				value = CircuitNumberSubScript2;
			}
			else if (parameterName == "CircuitNumberSubScript3") {
				value = CircuitNumberSubScript3;
			}
			else if (parameterName == "BaseFloorName") {
				value = BaseFloorName;
			}
			else if (parameterName == "ElectricWireSymbolUpperHeight") {
				// Heights are reported relative to BaseFloorName through FloorHeightSetting;
				// SetParameter converts back with FloorHeightSetting.GetHeight.
				double height = FloorHeightSetting.GetReviceHeightFromFloor(UpperHeight, BaseFloorName);
				value = height.ToString();
			} else if (parameterName == "ElectricWireSymbolLowerHeight") {
				double height = FloorHeightSetting.GetReviceHeightFromFloor(LowerHeight, BaseFloorName);
				value = height.ToString();
			} else if (parameterName == "BasePoint") {
				value = BasePoint.ToString();
			} else if (parameterName == "StartPoint") {
				value = StartPoint.ToString();
			} else if (parameterName == "EndPoint") {
				value = EndPoint.ToString();
			} else if (parameterName == "OnLine") {
				double interpolater = StringConvert.GetParameterBracketToDouble(name, 0);
				Point retval = get_OnLinePoint(interpolater);
				value = retval.ToString();
			} else if (name == "SymbolConnectPoint(StartPoint(DesignSymbolConnectingPortElectric))") {
				Point retval = StartPoint;
				value = retval.ToString();
			} else if (name == "SymbolConnectPoint(EndPoint(DesignSymbolConnectingPortElectric))") {
				Point retval = EndPoint;
				value = retval.ToString();
			} else if (name == "SingleElectricWireSymbolBaseTypeHeightChange") {
				string s;
				if (hideSymbol) {
					s = "None_None";
				} else

				{
					s = "SingleCircle_None";
				}
				value = s;
			} else if (name == "SingleScale") {
				// Reported as a percentage of the current viewport's scale: 1.25 reads as 125.
				double scale = this[CurrentViewportID] * 100;
				value = scale.ToString();
			} else if (parameterName == "ArticleMarkInfoID") {
				uint u32 = ArticleMarkInfoID;
				value = u32.ToString();
			} else if (parameterName == "ConstructDivisionID") {
				uint u32 = ConstructDivisionID;
				value = u32.ToString();
			} else if (parameterName == "ArticleMarkTypeName") {
				string sname = "";
				if (ArticleMarkSetting.Infos[ArticleMarkInfoID] != null) {
					sname = ArticleMarkSetting.Infos[ArticleMarkInfoID].Name;
				}
				value = sname;
			} else if ((name == "StraightLineLength") || (name == "RightAngleLength") ||
			           (name == "ShortestLength") || (name == "StartExtraLength") || (name == "EndExtraLength")) {
				// Length aggregates other than the start section distance are always 0 for this
				// mark.
				value = 0.ToString();
			} else if ((name == "StraightLineLength_Meter") || (name == "RightAngleLength_Meter") ||
			           (name == "ShortestLength_Meter") || (name == "StartExtraLength_Meter") ||
			           (name == "EndExtraLength_Meter")) {
				value = 0.ToString();
			} else if (name == "StartSectionDistance") {
				// The section length is the 3D length of the segment; the meter variant rounds to
				// whole units first and then multiplies by 0.001, so 1234.6 becomes 1.235.
				double distance = wireLine.Length();
				value = distance.ToString();
			} else if (name == "StartSectionDistance_Meter") {
				double distance = Calc.Round(wireLine.Length(), 0) * 0.001;
				value = distance.ToString();
			} else if (name == "EndSectionDistance") {
				value = 0.ToString();
			} else if (name == "EndSectionDistance_Meter") {
				value = 0.ToString();
			} else

			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Names are compared exactly, without GetParameterName. Each assignment goes through its
		/// property, so unchanged values take no Backup. Returns false for names not handled here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value)) {
				return true;
			}
			if (name == "PenColor") {
				PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth") {
				PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern") {
				PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "CGColor") {
				CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "BoardName") {
				BoardName = value;
			}
			else if (name == "CircuitType") {
				CircuitType = StringConvert.ToEnum<ElectricCircuitType>(value);
			}
			else if (name == "CircuitNumberName") {
				CircuitNumberName = value;
			}
			else if (name == "CircuitNumberSubScript") {
				CircuitNumberSubScript = value;
			}
			else if (name == "CircuitNumberSubScript2") {
				CircuitNumberSubScript2 = value;
			}
			else if (name == "CircuitNumberSubScript3") {
				CircuitNumberSubScript3 = value;
			}
			else if (name == "BaseFloorName") {
				BaseFloorName = value;
			}
			else if (name == "ElectricWireSymbolUpperHeight") {
				UpperHeight = FloorHeightSetting.GetHeight(BaseFloorName, StringConvert.ToDouble(value));
			} else if (name == "ElectricWireSymbolLowerHeight") {
				LowerHeight = FloorHeightSetting.GetHeight(BaseFloorName, StringConvert.ToDouble(value));
			} else if (name == "BasePoint") {
				var ptb = Point.Parse(value);
				BasePoint = ptb;
			} else if (name == "SingleElectricWireSymbolBaseTypeHeightChange") {
				// Only the exact text None_None hides the symbol; any other value shows it.
				HideSymbol = value == "None_None";
			} else if (name == "SingleScale") {
				// Percent in, factor stored: 125.04 rounds to 125.0 and becomes 1.25. 100 becomes
				// 1, which removes the viewport's entry, and negative values are ignored by the
				// indexer.
				double ddenc = StringConvert.ToDouble(value);
				ddenc = Calc.Round(ddenc, 1) / 100;
				this[CurrentViewportID] = ddenc;
			} else if (name == "ArticleMarkInfoID") {
				ArticleMarkInfoID = StringConvert.ToUInt32(value);
			} else if (name == "ConstructDivisionID") {
				ConstructDivisionID = StringConvert.ToUInt32(value);
			} else if (name == "ArticleMarkInfoIDForRead") {
				ArticleMarkInfoID = StringConvert.ToUInt32(value);
			} else if (name == "ConstructDivisionIDForRead") {
				ConstructDivisionID = StringConvert.ToUInt32(value);
			} else

			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(StringCollection errs)
		{
			return true;
		}

		/// <summary>
		/// Property IDs offered for parameter links, in group.name form.
		/// </summary>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			var retval = base.GetParameterNamesOfParameterLink();
			retval.Add("Design.PenColor");
			retval.Add("Design.PenWidth");
			retval.Add("Design.PenPattern");
			retval.Add("Design.CGColor");
			retval.Add("FloorAndHeight.BaseFloorName");
			retval.Add("Geometry.BasePoint");
			retval.Add("ElParentBoard.BoardName");
			retval.Add("ElParentBoard.CircuitType");
			retval.Add("ElParentBoard.CircuitNumberName");
			retval.Add("ElParentBoard.CircuitNumberSubScript");
			retval.Add("ElParentBoard.CircuitNumberSubScript2");
			retval.Add("ElParentBoard.CircuitNumberSubScript3");
			retval.Add("ElWire.ArticleMarkInfoID");
			retval.Add("ElWire.ConstructDivisionID");
			GC.KeepAlive(this);
			return retval;
		}

		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			var retval = base.GetPropertyIDs(arg);
			retval.Add("Design.PenColor");
			retval.Add("Design.PenWidth");
			retval.Add("Design.CGColor");
			retval.Add("FloorAndHeight.BaseFloorName");
			retval.Add("Route.ElectricWireSymbolUpperHeight");
			retval.Add("Route.ElectricWireSymbolLowerHeight");
			retval.Add("ElParentBoard.BoardName");
			retval.Add("ElParentBoard.CircuitType");

			retval.Add("ElParentBoard.CircuitNumberName");
			retval.Add("ElParentBoard.CircuitNumberSubScript");
			retval.Add("ElParentBoard.CircuitNumberSubScript2");
			retval.Add("ElParentBoard.CircuitNumberSubScript3");
			retval.Add("Geometry.BasePoint");
			retval.Add("SingleMark.SingleElectricWireSymbolBaseTypeHeightChange");
			retval.Add("SingleMark.SingleScale");
			retval.Add("ElWire.ArticleMarkInfoID");
			retval.Add("ElWire.ConstructDivisionID");
			// Aggregate IDs are added unless the entity is NonAggregate, in which case only
			// arg.IgnoreNonAggregate adds them; whenever they are added, AggregateUnit is removed
			// from the base list.
			if ((!this.NonAggregate) || (arg.IgnoreNonAggregate)) {
				retval.Add("Aggregate.StraightLineLength");
				retval.Add("Aggregate.RightAngleLength");
				retval.Add("Aggregate.ShortestLength");
				retval.Add("Aggregate.StartSectionDistance");
				retval.Add("Aggregate.EndSectionDistance");
				retval.Add("Aggregate.StartExtraLength");
				retval.Add("Aggregate.EndExtraLength");
				retval.Remove("Aggregate.AggregateUnit");
			}

			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Only promotes a ReadOnly state from the base to Normal for the listed IDs; any other
		/// state, and any unlisted ID, is returned unchanged.
		/// </summary>
		public override PropertyState GetPropertyState(string propertyID)
		{
			PropertyState retval = base.GetPropertyState(propertyID);
			if (retval == PropertyState.ReadOnly) {
				if (propertyID == "Design.PenColor") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "Design.PenWidth") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "Design.CGColor") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "FloorAndHeight.BaseFloorName") {
					retval = PropertyState.Normal;
				} else if (propertyID == "Route.ElectricWireSymbolUpperHeight") {
					retval = PropertyState.Normal;
				} else if (propertyID == "Route.ElectricWireSymbolLowerHeight") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "ElParentBoard.BoardName") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "ElParentBoard.CircuitType") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "ElParentBoard.CircuitNumberName") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "ElParentBoard.CircuitNumberSubScript") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "ElParentBoard.CircuitNumberSubScript2") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "ElParentBoard.CircuitNumberSubScript3") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "Geometry.BasePoint") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "SingleMark.SingleElectricWireSymbolBaseTypeHeightChange") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "SingleMark.SingleScale") {
					retval = PropertyState.Normal;
				} else if (propertyID == "ElWire.ArticleMarkInfoID") {
					retval = PropertyState.Normal;
				} else if (propertyID == "ElWire.ConstructDivisionID") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "Aggregate.StraightLineLength") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "Aggregate.RightAngleLength") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "Aggregate.ShortestLength") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "Aggregate.StartSectionDistance") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "Aggregate.EndSectionDistance") {
					retval = PropertyState.Normal;
				}
				else if (propertyID == "Aggregate.StartExtraLength") {
					retval = PropertyState.Normal;
				} else if (propertyID == "Aggregate.EndExtraLength") {
					retval = PropertyState.Normal;
				}
			}
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Rewrites viewport keys after viewports are replaced. Each old key found in
		/// info.Dictionary is stored under its new ID with the same scale; keys not in the
		/// dictionary are dropped.
		/// </summary>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			base.ReplacedEntityID(info);
			if (symbolScales != null && symbolScales.Count > 0) {
				var prevScales = symbolScales;
				symbolScales = new Dictionary<uint, double>();
				bool matchDouble = false;
				double matchScale = 0;
				foreach (uint vpID in prevScales.Keys) {
					if (vpID == info.CopyViewportID) {
						matchScale = prevScales[vpID];
						matchDouble = true;
					}
                    if (info.Dictionary.ContainsKey(vpID))
                    {
                        symbolScales[info.Dictionary[vpID]] = prevScales[vpID];
					}
				}
				// When a copy viewport is set and it had a scale, that scale goes to each non-zero
				// same-name viewport. If it had none, same-name viewports that had entries before
				// are removed from the new map, so they read as 1. Example: old {5:1.5},
				// CopyViewportID 5 and same-name IDs {8} give symbolScales[8] = 1.5 besides the
				// remapped entries.
				if (info.CopyViewportID != 0) {
					if (matchDouble) {
						foreach (uint svpID in info.ViewportSameNameIDs) {
							if (svpID != 0) {
								symbolScales[svpID] = matchScale;
							}
						}
					} else

					{
						foreach (uint svpID in info.ViewportSameNameIDs) {
							if (svpID != 0 && (prevScales.ContainsKey(svpID))) {
								symbolScales.Remove(svpID);
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsExpSelElectricWireHeightSymbol()
		{
			return true;
		}

		public override uint GetExpSelArticleMarkMaterial()
		{
			return ArticleMarkInfoID;
		}

		/// <summary>
		/// Returns a clone of the mark detail so callers can change it without touching
		/// ArticleMarkSetting; null when the ID is not registered.
		/// </summary>
		public override ArticleMarkDetail GetExpSelArticleMark()
		{
			var info = ArticleMarkSetting.Infos[ArticleMarkInfoID];
			if (info == null) {
				GC.KeepAlive(this);
				return null;
			}
			ArticleMarkDetail retval = info.Detail.Clone();
			GC.KeepAlive(this);
			return retval;
		}

		public override uint GetExpSelConstruct()
		{
			return ConstructDivisionID;
		}

		/// <summary>
		/// Clip checking is on only when the draw entity is not in temporary color. If clipping
		/// happened and IsShowClipped allows it, the unclipped primitives are added first as copies
		/// in color 1000 with hidden lines off, before the normal primitives.
		/// </summary>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			var drawEntity = CreateBasicDrawEntity(drawingSurface);
			if (drawEntity == null) {
				return null;
			}
			byte collectList = (byte) ((drawEntity.TemporaryColor) ? 0 : 1);
			bool clipped = false;
			PrimitiveList primitives = GetPrimitives(drawingSurface, collectList != 0, ref clipped);
			if (clipped && (IsShowClipped(drawingSurface))) {
				foreach (var p in GetPrimitives(drawingSurface, false)) {
					var clone = p.Clone();
					clone.HL_NoneHiddenLine = true;
					clone.SetPenColor((short) 1000);
					clone.SetCGColor(1000u);
					clone.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
				}
			}
			Color colorL = new Color();
			// In check mode one color, taken at BasePoint, is applied to every primitive.
			if (CheckMode) {
				var search = BasePoint;
				colorL = GetDisplayCheckColor(search);
			}
			foreach (var primitive in primitives) {
				if (CheckMode) {
					primitive.SetPenColor(colorL);
					primitive.SetCGColor(colorL);
				}
				primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			GC.KeepAlive(this);
			return drawEntity;
		}

		/// <summary>
		/// Offers both ports as connect points under the same names GetParameter resolves, plus an
		/// OnLine snap along the segment whose position GetParameter computes with get_OnLinePoint.
		/// </summary>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints retval = new SearchPoints();
			Point pt = StartPoint;
			retval.AddConnectPoint("SymbolConnectPoint(StartPoint(DesignSymbolConnectingPortElectric))",
				"電気(配線)", true,
				pt, drawingSurface, true);
			pt = EndPoint;
			retval.AddConnectPoint("SymbolConnectPoint(EndPoint(DesignSymbolConnectingPortElectric))",
				"電気(配線)", true, pt, drawingSurface, true);
			retval.AddOnLine("OnLine", wireLine, drawingSurface);
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Adds a base move tracker, then height trackers at the upper and lower points along Z
		/// whose names ModifyOnAxis reads.
		/// </summary>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface, Point point)
		{
			Trackers trackers = new Trackers();
			var trackerM = CreateMoveTracker(drawingSurface, BasePoint);
			if (trackerM != null) {
				trackerM.Mode = TrackerMode.Base;
				trackers.Add(trackerM);
			}

			Point norm = Point.ZVector;
			Point start = UpperPoint;
			Point insPt = UpperPoint;

			var tracker = CreateModifyNoMenuOnAxisTracker(drawingSurface, "UpperHeight", insPt, start, norm);
			if (tracker != null) {
				tracker.ToolTipText = "高さを変更します。";
				tracker.Type = TrackerType.Height;
				tracker.Mode = TrackerMode.Base;
				trackers.Add(tracker);
			}

			Point norm1 = Point.ZVector;
			Point start1 = LowerPoint;
			Point insPt1 = LowerPoint;

			var tracker1 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "LowerHeight", insPt1, start1, norm1);
			if (tracker1 != null) {
				tracker1.ToolTipText = "高さを変更します。";
				tracker1.Type = TrackerType.Height;
				tracker1.Mode = TrackerMode.Base;
				trackers.Add(tracker1);
			}

			// A vertical mark gets start and end offset trackers only for ports with a linked
			// wire, moving along that wire's direction; a zero vector means no link and no
			// tracker.
			if (!(IsTilt)) {
				Point startV = StartLinkElectricWireVector(drawingSurface);
				if (!(startV.IsNear())) {
					Point start2 = StartPoint;
					Point insPt2 = StartPoint;
					var tracker2 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "StartOffset", insPt2, start2, startV);
					if (tracker2 != null) {
						tracker2.ToolTipText = "傾きを変更します。";
						tracker2.Type = TrackerType.Length;
						tracker2.ClientColorNo = SystemColorNo.WiringSymbolTilt;
						tracker2.Mode = TrackerMode.Side;
						trackers.Add(tracker2);
					}
				}
				Point endV = EndLinkElectricWireVector(drawingSurface);
				if (!(endV.IsNear())) {
					Point start3 = EndPoint;
					Point insPt3 = EndPoint;
					var tracker3 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "EndOffset", insPt3, start3, endV);
					if (tracker3 != null) {
						tracker3.ToolTipText = "傾きを変更します。";
						tracker3.Type = TrackerType.Length;
						tracker3.ClientColorNo = SystemColorNo.WiringSymbolTilt;
						tracker3.Mode = TrackerMode.Side;
						trackers.Add(tracker3);
					}
				}
			} else

			{
				// A tilted mark gets both offset trackers along the horizontal start-to-end
				// direction, the same direction for both ends.
				Point startV1 = wireLine.E - wireLine.S;
				startV1.Z = 0;
				startV1.Normalize();
				Point start4 = StartPoint;
				Point insPt4 = StartPoint;
				var tracker4 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "StartOffset", insPt4, start4, startV1);
				if (tracker4 != null) {
					tracker4.ToolTipText = "傾きを変更します。";
					tracker4.Type = TrackerType.Length;
					tracker4.ClientColorNo = SystemColorNo.WiringSymbolTilt;
					tracker4.Mode = TrackerMode.Side;
					trackers.Add(tracker4);
				}
				Point endV1 = EndPoint - wireLine.S;
				endV1.Z = 0;
				endV1.Normalize();
				Point start5 = EndPoint;
				Point insPt5 = EndPoint;
				var tracker5 = CreateModifyNoMenuOnAxisTracker(drawingSurface, "EndOffset", insPt5, start5, endV1);
				if (tracker5 != null) {
					tracker5.ToolTipText = "傾きを変更します。";
					tracker5.Type = TrackerType.Length;
					tracker5.ClientColorNo = SystemColorNo.WiringSymbolTilt;
					tracker5.Mode = TrackerMode.Side;
					trackers.Add(tracker5);
				}
			}
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>
		/// No hidden-line entity is produced for this mark.
		/// </summary>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface,
			HiddenLineSettings hiddenLineSettings)
		{
			return null;
		}

		/// <summary>
		/// Draws onto a temporary shading surface whose CG scale is the settings scale, and passes
		/// the same scale as dispScale, so the symbol size is derived from 1/scale. Check coloring
		/// is skipped in zone check mode.
		/// </summary>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity entity = CreateBasicShadingEntity(shadingDocument);
			if (entity == null) {
				return null;
			}
			ShadingDrawingSurface shadingSurface = new ShadingDrawingSurface();
			shadingSurface.BaseScaleOfCG = shadingDocument.Settings.Scale;
			foreach (var primitive in GetPrimitives(shadingSurface, true,
					shadingDocument.Settings.Scale)) {
				if (CheckMode && (!CheckModeSetting.IsZoneCheckMode())) {
					Color color = GetDisplayCheckColor();
					primitive.SetCGColor(color);
				}
				primitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
			}
			GC.KeepAlive(this);
			return entity;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			bool retval = viewport.ClipBox.Intersects(wireLine);
			GC.KeepAlive(this);
			return retval;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsMarginClip(Viewport viewport)
		{
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsSelectDrawingMode(DrawingMode drawingMode)
		{
			return drawingMode == DrawingMode.Automatic;
		}

		/// <summary>
		/// Shading surfaces never draw this mark; other surfaces defer to the base.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsDraw(IDrawingSurface drawingSurface)
		{
			if (drawingSurface.Type == DrawingSurfaceType.Shading) {
				GC.KeepAlive(this);
				return false;
			}

			int draw;
			if (base.IsDraw(drawingSurface)) {
				draw = 1;
			} else {
				draw = 0;
			}
			return draw != 0;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsShading(Viewport viewport)
		{
			return base.IsShading(viewport);
		}

		/// <summary>
		/// Aggregates by wiring material instead of item category and electric size.
		/// </summary>
		public override ValleLia.Tools.StringCollection GetAggregateKeys()
		{
			var retval = base.GetAggregateKeys();
			retval.Remove("ItemCategory");
			retval.Remove("SizeElectric");
			retval.Add("WiringMaterial");
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// Returns null when a file is given without the ElWire group. Otherwise builds one
		/// AggregateDataElectric and returns it with all wiring materials joined when there is no
		/// file, or one copy per material when there is one.
		/// </summary>
		public override AggregateData[] GetAggregateData(AggregateArg arg, AggregateFile aggregateFile,
			AggregateZones zones)
		{
			if ((aggregateFile != null) && (!(aggregateFile.ContainsGroupKey("ElWire")))) {
				GC.KeepAlive(this);
				return null;
			}
			var data = new AggregateDataElectric();
			data.GroupKey = "ElWire";
			data.AssortGroup = GetAggregateGroupName("Electric", "ElWire");
			Layer layer = FindLayer(LayerID);
			string layerName = "";
			if (layer != null) {
				layerName = layer.Name;
			}
			data.Layer = layerName;
			data.ItemCategory = null;
			const char spl = '.';
			EntityInfo eInfo = Application.EntityInfos[EntityType];
			// Category must have at least two dot-separated parts: for A.B.C the classification is
			// B, looked up in the AggregateMaterial list and kept as is when the list has no name
			// for it.
			string[] lastCategories = eInfo.Category.Split(spl);
			const string materialsKey = "AggregateMaterial";
			ValueList materialsList = Application.ValueLists[materialsKey];
			string classificationStyle = materialsList.get_NameOfValue(lastCategories[1]);
			if (string.IsNullOrEmpty(classificationStyle)) {
				classificationStyle = lastCategories[1];
			}
			string materialName = materialsList.get_NameOfValue(eInfo.Name);
			if (string.IsNullOrEmpty(materialName)) {
				materialName = eInfo.Name;
			}
			data.ElectricMaterial = classificationStyle + "/" + materialName;
			data.SizeElectric = null;
			data.BoardName = BoardName;
			// A blank board name or circuit number gets placeholder text only when aggregating
			// into a file.
			if ((aggregateFile != null) && string.IsNullOrWhiteSpace(BoardName)) {
				data.BoardName = "[盤名称未設定]";
			}
			data.CircuitNumber = CircuitNumberName;
			if ((aggregateFile != null) && string.IsNullOrWhiteSpace(CircuitNumberName)) {
				data.CircuitNumber = "[回路番号未設定]";
			}
			if (ArticleMarkSetting.Infos.Contains(ArticleMarkInfoID)) {
				data.ArticleMark = ArticleMarkSetting.Infos[ArticleMarkInfoID].Name;
			} else {
				data.ArticleMark = "未設定";
			}
			if (ConstructDivisionSetting.Infos.Contains(ConstructDivisionID)) {
				data.ConstructDivision = ConstructDivisionSetting.Infos[ConstructDivisionID].Name;
			} else {
				data.ConstructDivision = "未設定";
			}
			data.Floor = BaseFloorName;
			// Without a file the value is 0; with a file the 3D length is used only when
			// IsElHeight is set, otherwise Value keeps its default.
			if (aggregateFile == null) {
				data.Value = 0;
				SetAggregateCustomPropertyZoneData(arg, data);
			} else

			{
				SetAggregateCustomPropertyZoneData(arg, data);
				if (aggregateFile.IsElHeight) {
					if (aggregateFile.ContainsItemKey("LengthCategorize")) {
						data.LengthCategorize = "断面";
					}
					data.Value = wireLine.Length();
				}
			}
			string[] wmaterials = GetWiringMaterials(ArticleMarkInfoID);
			List<AggregateData> dataList = new List<AggregateData>();
			if (aggregateFile == null) {
				data.WiringMaterial = string.Join("､ ", wmaterials);
				dataList.Add(data);
			} else

			{
				// One row per wiring material; an empty material list yields an empty array.
				for (int i = 0; i < wmaterials.Length; ++i) {
					string wmaterialName = wmaterials[i];
					AggregateDataElectric newData = new AggregateDataElectric();
					newData.Copy(data);
					newData.WiringMaterial = wmaterialName;
					dataList.Add(newData);
				}
			}
			AggregateData[] retval = dataList.ToArray();
			GC.KeepAlive(this);
			return retval;
		}

		/// <summary>
		/// The base viewport scale, held in heightsymbolDiameter, is passed as dispScale; with no
		/// base viewport it stays 0 and the scale comes from the surface. Check mode recolors
		/// everything in primitives, including what CreateBasicExportPrimitives put there.
		/// </summary>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			ExportPrimitives primitives = CreateBasicExportPrimitives(drawingSurface);
			if (primitives == null) {
				return null;
			}
			double heightsymbolDiameter = 0;
			if (drawingSurface.BaseViewport != null) {
				heightsymbolDiameter = drawingSurface.BaseViewport.Scale;
			}

			primitives.AddRange(GetPrimitives(drawingSurface, true, heightsymbolDiameter));
			if (CheckMode) {
				Color color = GetDisplayCheckColor();
				foreach (var primitive in primitives) {
					primitive.SetPenColor(color);
					primitive.SetCGColor(color);
				}
			}
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// Gives copyViewportID the source viewport's scale, first discarding any scale it had; if
		/// the source has no entry the copy ends with none and reads as 1. Backup uses LayerOnly
		/// mode here.
		/// </summary>
		public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{
			base.CopyViewportInfo(sourceViewportID, copyViewportID);
			base.Backup(BackupHiddenLinesMode.LayerOnly);
			if (symbolScales != null) {
				if (symbolScales.ContainsKey(copyViewportID)) {
					symbolScales.Remove(copyViewportID);
				}
				if (symbolScales.ContainsKey(sourceViewportID)) {
					symbolScales.Add(copyViewportID, symbolScales[sourceViewportID]);
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The same shape means equal segments after adding ExternalBasePoint for external
		/// entities, the same article mark and construct division, and equal board and circuit
		/// strings.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShape(Entity entity)
		{
			var wire = entity as ElectricWireHeightSymbol;
			if (wire == null) {
				return false;
			}

			{
				Line middle2 = wireLine;
				if (IsExternal) {
					middle2 += ExternalBasePoint;
				}
				Line middle3 = wire.wireLine;
				if (wire.IsExternal) {
					middle3 += wire.ExternalBasePoint;
				}
				if (!middle2.IsNear(middle3)) {
					GC.KeepAlive(this);
					return false;
				}
			}
			if (ArticleMarkInfoID != wire.ArticleMarkInfoID) {
				GC.KeepAlive(this);
				return false;
			}
			if (ConstructDivisionID != wire.ConstructDivisionID) {
				GC.KeepAlive(this);
				return false;
			}
			if (BoardName != wire.BoardName) {
				GC.KeepAlive(this);
				return false;
			}
			if (CircuitNumberName != wire.CircuitNumberName) {
				GC.KeepAlive(this);
				return false;
			}
			if (CircuitNumberSubScript != wire.CircuitNumberSubScript) {
				GC.KeepAlive(this);
				return false;
			}
			if (CircuitNumberSubScript2 != wire.CircuitNumberSubScript2) {
				GC.KeepAlive(this);
				return false;
			}
			if (CircuitNumberSubScript3 != wire.CircuitNumberSubScript3) {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Like IsNearShape but without the article mark and construct division checks.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			var wire = dbEntity as ElectricWireHeightSymbol;
			if (wire == null) {
				return false;
			}

			{
				Line middle2 = wireLine;
				if (IsExternal) {
					middle2 += ExternalBasePoint;
				}
				Line middle3 = wire.wireLine;
				if (wire.IsExternal) {
					middle3 += wire.ExternalBasePoint;
				}
				if (!middle2.IsNear(middle3)) {
					GC.KeepAlive(this);
					return false;
				}
			}
			if (BoardName != wire.BoardName) {
				GC.KeepAlive(this);
				return false;
			}
			if (CircuitNumberName != wire.CircuitNumberName) {
				GC.KeepAlive(this);
				return false;
			}
			if (CircuitNumberSubScript != wire.CircuitNumberSubScript) {
				GC.KeepAlive(this);
				return false;
			}
			if (CircuitNumberSubScript2 != wire.CircuitNumberSubScript2) {
				GC.KeepAlive(this);
				return false;
			}
			if (CircuitNumberSubScript3 != wire.CircuitNumberSubScript3) {
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		#region IMove メンバ

		/// <summary>
		/// Translates both ends by the move vector.
		/// </summary>
		public virtual void Move(MoveArg arg)
		{
			Backup();
			wireLine += arg.MoveVector;
			GC.KeepAlive(this);
		}

		#endregion

		#region IRotate メンバ

		/// <summary>
		/// Applies only the Z-axis part of the rotation about arg.BasePoint, so heights and tilt
		/// stay as they were. The images of X and Y are cleaned of tiny components and projected to
		/// XY; if X has no XY image, Y's image turned by -90° stands in, and if neither has one
		/// nothing rotates.
		/// </summary>
		public virtual void Rotate(RotateArg arg)
		{
			Point x = Point.XVector * arg.RotateMatrix;
			Point y = Point.YVector * arg.RotateMatrix;
			x = x.UnitVector();
			y = y.UnitVector();
			if (Calc.IsNearZero(x.X)) {
				x.X = 0;
			}
			if (Calc.IsNearZero(x.Y)) {
				x.Y = 0;
			}
			if (Calc.IsNearZero(x.Z)) {
				x.Z = 0;
			}
			if (Calc.IsNearZero(y.X)) {
				y.X = 0;
			}
			if (Calc.IsNearZero(y.Y)) {
				y.Y = 0;
			}
			if (Calc.IsNearZero(y.Z)) {
				y.Z = 0;
			}
			Point vx = x.UnitVectorXY();
			Point vy = y.UnitVectorXY();
			if (vx.IsNearXY()) {
				if (vy.IsNearXY()) {
					GC.KeepAlive(this);
					return;
				}
				var emtxZ = Matrix.RotationZ(-90);
				vx = vy * emtxZ;
				if (vx.IsNearXY()) {
					GC.KeepAlive(this);
					return;
				}
			}
			// value is the XY angle from the X axis to vx. The first check negates it when
			// rotating X by it is not parallel to vx or IsParallel sets b; the second flips it
			// when vy lies opposite to vx turned by 90°. Example: a 90° turn about Z maps X to Y,
			// giving vx (0,1,0) and value 90.
			Point ln = Point.XVector;
			double value = Point.AngleXY(vx, ln);
			Matrix torigin = Matrix.RotationZ(value);
			Point temp = Point.XVector * torigin;
			bool b = false;
			if (!vx.IsParallel(temp, ref b) || b) {
				value *= -1;
			}
			Matrix matrix = Matrix.RotationZ(90);
			Point normal = vx * matrix;
			if (normal.ComponentsOfVector(vy) < 0) {
				value *= -1;
			}
			Matrix rotateMatrix = Matrix.RotationZ(value);
			Backup();
			wireLine -= arg.BasePoint;
			wireLine *= rotateMatrix;
			wireLine += arg.BasePoint;
			GC.KeepAlive(this);
		}

		#endregion

		#region IScale メンバ

		/// <summary>
		/// Scales both ends about arg.BasePoint by arg.Scale.
		/// </summary>
		public virtual void Scale(ScaleArg arg)
		{
			Backup();
			wireLine -= arg.BasePoint;
			wireLine *= arg.Scale;
			wireLine += arg.BasePoint;
			GC.KeepAlive(this);
		}

		#endregion

		#region IReverse メンバ

		/// <summary>
		/// Mirrors about arg.BasePoint in X and/or Y as arg says, with the third Reverse argument
		/// passed as false.
		/// </summary>
		public virtual void Reverse(ReverseArg arg)
		{
			Backup();
			wireLine -= arg.BasePoint;
			wireLine.Reverse(arg.ReverseX, arg.ReverseY, false);
			wireLine += arg.BasePoint;
			GC.KeepAlive(this);
		}

		#endregion

		#region IModifyOnAxis メンバ

		/// <summary>
		/// Applies tracker edits by name. Heights add arg.Value as a delta; offsets move one port
		/// along arg.Vector. Example: StartOffset with vector (1,0,0) and value 200 moves
		/// StartPoint 200 in X, which tilts a vertical mark. Unknown names change nothing.
		/// </summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			if (arg.Name == "UpperHeight") {
				double length = arg.Value;
				UpperHeight += length;
			} else if (arg.Name == "LowerHeight") {
				double length = arg.Value;
				LowerHeight += length;
			} else if (arg.Name == "StartOffset") {
				Point offset = arg.Vector * arg.Value;
				Point newpos = StartPoint + offset;
				StartPoint = newpos;
			} else if (arg.Name == "EndOffset") {
				Point offset = arg.Vector * arg.Value;
				Point newpos = EndPoint + offset;
				EndPoint = newpos;
			}
			GC.KeepAlive(this);
		}

		#endregion
	}
}
