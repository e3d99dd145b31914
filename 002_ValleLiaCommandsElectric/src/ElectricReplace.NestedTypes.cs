/*
 * Defines the nested data types that ElectricReplace uses, plus helpers that turn symbol template
 * primitives into parts and link overlapping wires. ElectricWireInfo and ArticleMarkItem hold wire
 * geometry and mark placement. GroupingEntities and its symbol and wire subclasses, along with the
 * template setting and info classes, group entity IDs with their primitives, boxes and transforms.
 * ElectricLinePattern is a comparable, hashable key, and ConnectResult encodes how two shapes meet
 * as bit flags. PrimitiveRegist, SetupAutoWiringHiddenLine and ProgressDialogClosed share the
 * partial class's isModelMode and progressDialog fields; progressDialog must exist while
 * hidden-line setup runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Primitives;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

using Primitive = ValleLia.Primitives.Primitive;
using PrimLine = ValleLia.Primitives.Line;
using PrimText = ValleLia.Primitives.Text;
using Point = ValleLia.Math.Point;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;


namespace ValleLia.Commands.Electric
{
	public partial class ElectricReplace : ElectricCommand
	{
		public enum SpuitTypes
		{
			None,
			Name,
			Height
		}

		/// <summary>
		/// Holds a mark's position and the alignment used for its subscript text.
		/// </summary>
		public class ArticleMarkItem
		{
			public Point Position;
			public ValleLia.Drawing.Text.Alignment SubscriptAlignment = ValleLia.Drawing.Text.Alignment.RightBottom;

			public ArticleMarkItem (Point point)
			{
				Position = point;
			}

			public ArticleMarkItem ()
			{
			}

			/// <summary>
			/// Copies both fields so that Clone can start from a default instance and take over
			/// every value.
			/// </summary>
			public void Copy (ArticleMarkItem source)
			{
				Position = source.Position;
				SubscriptAlignment = source.SubscriptAlignment;
			}

			public ArticleMarkItem Clone ()
			{
				ArticleMarkItem obj = new ArticleMarkItem ();
				obj.Copy (this);
				return obj;
			}

			/// <summary>
			/// Picks the subscript alignment from the direction of (x, y), with the angle
			/// normalised by Angle.Revise360 and the bucket bounds given in degrees. The buckets
			/// are below 60 RightBottom, 60–120 Bottom, up to 240 LeftBottom, up to 300 Bottom, and
			/// otherwise RightBottom. For example, (0, 1) gives 90 and so Bottom, and (-1, 0) gives
			/// 180 and so LeftBottom. The result is stored in SubscriptAlignment and also returned.
			/// </summary>
			public ValleLia.Drawing.Text.Alignment SetSubscriptAlignment (double x, double y)
			{
				Point2D vector2D;
				double angle;
				vector2D = new Point2D (x, y);
				angle = Angle.Revise360 (vector2D.Angle ());
				if (angle < 60) {
					SubscriptAlignment = ValleLia.Drawing.Text.Alignment.RightBottom;
				} else if (angle <= 120) {
					SubscriptAlignment = ValleLia.Drawing.Text.Alignment.Bottom;
				} else if (angle <= 180) {
					SubscriptAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
				} else if (angle < 240) {
					SubscriptAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
				} else if (angle <= 300) {
					SubscriptAlignment = ValleLia.Drawing.Text.Alignment.Bottom;
				} else {
					SubscriptAlignment = ValleLia.Drawing.Text.Alignment.RightBottom;
				}
				return (SubscriptAlignment);
			}
		}

		/// <summary>
		/// Holds one wire's polyline and drawing attributes; the points and mark lists are created
		/// in the constructor and never replaced.
		/// </summary>
		public class ElectricWireInfo
		{
			private PointArray points;
			private List<ArticleMarkItem> articleMarkPoints;
			public double BendRadius = 0;
			public ElectricWireMark.Type OmitMarkTypeS;
			public ElectricWireMark.Type OmitMarkTypeE;
			public short PenColor;
			public short PenWidth = 0;
			public short PenPattern = 0;
			public ArticleMarkInfo MarkInfo = null;
			public bool IsCurve;

			public ElectricWireInfo ()
			{
				points = new PointArray ();
				articleMarkPoints = new List<ArticleMarkItem> ();
			}

			public PointArray Points {
				get {
					return (points);
				}
			}

			public List<ArticleMarkItem> ArticleMarkPoints {
				get {
					return (articleMarkPoints);
				}
			}

			/// <summary>
			/// Flattens every point onto the given Z. Each point is written back into the array, so
			/// the change is kept even when the indexer hands out a copy.
			/// </summary>
			public void SetHeight (double height)
			{
				int idx;
				Point point;
				for (idx = 0; idx < points.Count; ++idx) {
					point = points [idx];
					point.Z = height;
					points [idx] = point;
				}
			}

			/// <summary>
			/// Runs the array's near-point removal only when there are at least two points, since a
			/// single point has nothing to merge with.
			/// </summary>
			public void Normalize ()
			{
				if (points != null && points.Count > 1) {
					points.RemoveNearPoint (false);
				}
			}

			/// <summary>
			/// A usable wire needs at least two points; a null array or one with fewer points gives
			/// false.
			/// </summary>
			public bool CheckPoints ()
			{
				return (points != null && points.Count >= 2);
			}
		}

		/// <summary>
		/// Bundles the entity IDs of one group with its layer, pen attributes, primitives, bounding
		/// boxes, base point and transform.
		/// </summary>
		public class GroupingEntities
		{
			public uint LayerID;
			public short PenColor;
			public short PenWidth;
			public short PenPattern;
			public UInt32Collection EntityIDs;
			public PrimitiveList PrimitiveList;
			public Box BoundingBox;
			public Box BoundingBoxOfSymbol;
			public Point BasePoint;
			public Matrix Matrix;
			public string SymbolReplacementText;
			List<GroupingEntities> replacementTextGroupingEntitiesList;

			public GroupingEntities ()
			{
				replacementTextGroupingEntitiesList = new List<GroupingEntities> ();
			}

			/// <summary>
			/// True only when SymbolReplacementText is neither null nor empty.
			/// </summary>
			public bool IsSymbolReplacementText {
				get {
					bool b = !string.IsNullOrEmpty (SymbolReplacementText);
					return (b);
				}
			}

			public List<GroupingEntities> ReplacementTextGroupingEntitiesList {
				get {
					return (replacementTextGroupingEntitiesList);
				}
			}
		}

		/// <summary>
		/// Adds the list of matching angles found for one symbol group.
		/// </summary>
		public class GroupingEntitiesForSymbol : GroupingEntities
		{
			List<double> machingAngles;

			public GroupingEntitiesForSymbol ()
			{
				machingAngles = new List<double> ();
			}

			public List<double> MachingAngles {
				get {
					return (machingAngles);
				}
			}
		}

		/// <summary>
		/// Adds the wire infos and hidden-mark primitives that belong to one wire group.
		/// </summary>
		public class GroupingEntitiesForWire : GroupingEntities
		{
			List<ElectricWireInfo> electricWireInfos;
			List<Primitive> hiddenMarkPrimitives;

			public GroupingEntitiesForWire ()
			{
				electricWireInfos = new List<ElectricWireInfo> ();
				hiddenMarkPrimitives = new List<Primitive> ();
			}

			public List<ElectricWireInfo> ElectricWireInfos {
				get {
					return (electricWireInfos);
				}
			}

			public List<Primitive> HiddenMarkPrimitives {
				get {
					return (hiddenMarkPrimitives);
				}
			}
		}

		public class ElectricSymbolTemplateSetting
		{
			public bool Enabled;
			public string Name;
			public double Height;
			public ValleLia.Drawing.Text.Alignment Aligment;
			public double RotateAngle;

			/// <summary>
			/// Makes a field-by-field copy, so changing the clone's settings leaves this template
			/// setting untouched.
			/// </summary>
			public ElectricSymbolTemplateSetting Clone ()
			{
				ElectricSymbolTemplateSetting obj;
				obj = new ElectricSymbolTemplateSetting ();
				obj.Enabled = Enabled;
				obj.Name = Name;
				obj.Height = Height;
				obj.Aligment = Aligment;
				obj.RotateAngle = RotateAngle;
				return (obj);
			}
		}

		/// <summary>
		/// Describes one symbol template: its part, entities, primitives, matching angle data,
		/// alignment offsets, paper box and setting. The grouping list and the checked
		/// replacement-text map are created in the constructor.
		/// </summary>
		public class ElectricSymbolTemplateInfo
		{
			public string ID;
			public PartsItem PartsItem;
			public UInt32Collection EntityIDs;
			public PrimitiveList PrimitiveList;
			public double MachingAngle;
			public int MachingAngleCount;
			public double AlignmentOffsetX;
			public double AlignmentOffsetY;
			public Box PaperBox;
			public ElectricSymbolTemplateSetting Setting;
			List<GroupingEntitiesForSymbol> groupingEntitiesList;
			Dictionary<string, bool> checkedReplacementTexts;

			public ElectricSymbolTemplateInfo ()
			{
				groupingEntitiesList = new List<GroupingEntitiesForSymbol> ();
				checkedReplacementTexts = new Dictionary<string, bool> ();
			}

			public List<GroupingEntitiesForSymbol> GroupingEntitiesList {
				get {
					return (groupingEntitiesList);
				}
			}
			public Dictionary<string, bool> CheckedReplacementTexts {
				get {
					return (checkedReplacementTexts);
				}
			}

			public int GetGroupingEntitiesCount ()
			{
				int cnt;
				cnt = groupingEntitiesList.Count;
				return (cnt);
			}
		}

		public class ArticleMarkLine : IComparable
		{
			public double Length;
			public PrimLine Line;
			public bool Earth;

			public Point CenterPoint {
				get {
					return (Line.Shape.Middle);
				}
			}

			/// <summary>
			/// Measures this line's direction along vector and along yVector, and counts each as 1
			/// when positive and 0 otherwise, with zero counting as 0. Earth is true only when the
			/// two counts differ. For example, components of 0.5 and -0.3 give 1 and 0, so Earth is
			/// true, while 0.5 and 0.2 give false.
			/// </summary>
			public void SetEarth (Point vector, Point yVector)
			{
				int a;
				int b;
				double r1;
				double r2;
				r1 = Line.Shape.Vector.ComponentsOfVector (vector);
				r2 = Line.Shape.Vector.ComponentsOfVector (yVector);
				if (r1 > 0) {
					a = 1;
				} else {
					a = 0;
				}
				if (r2 > 0) {
					b = 1;
				} else {
					b = 0;
				}
				if (a == b) {
					Earth = false;
				} else {
					Earth = true;
				}
			}

			/// <summary>
			/// Orders by Length, but only against objects whose exact type is ArticleMarkLine;
			/// subclasses and other types always compare as -1.
			/// </summary>
			public virtual int CompareTo (Object obj)
			{
				if ((obj).GetType () == typeof(ArticleMarkLine)) {
					ArticleMarkLine other;
					int n;
					other = (ArticleMarkLine)obj;
					n = this.Length.CompareTo (other.Length);
					return (n);
				}
				return (-1);
			}
		}


		/// <summary>
		/// Identifies a line style by pattern ID and single or dual drawing. Both Equals overloads
		/// and GetHashCode use those two fields only, so the type works as a dictionary or set key.
		/// </summary>
		public class ElectricLinePattern : IComparable, IEquatable<ElectricLinePattern>
		{
			public short LinePatternID;
			public bool DualLine;

			public ElectricLinePattern (short patternNo, bool dual)
			{
				LinePatternID = patternNo;
				DualLine = dual;
			}

			public ElectricLinePattern ()
			{
			}

			public virtual bool Equals (ElectricLinePattern other)
			{
				int n;
				if (LinePatternID == other.LinePatternID && DualLine == other.DualLine) {
					n = 1;
				} else {
					n = 0;
				}
				return (n != 0);
			}

			public override bool Equals (Object obj)
			{
				if (!(obj is ElectricLinePattern)) {
					return (false);
				}
				int n;
				if (LinePatternID == ((ElectricLinePattern)obj).LinePatternID && DualLine == ((ElectricLinePattern)obj).DualLine) {
					n = 1;
				} else {
					n = 0;
				}
				return (n != 0);
			}

			/// <summary>
			/// Negates the ID for dual lines so equal patterns hash alike: ID 5 hashes to -5 when
			/// dual and to 5 when single.
			/// </summary>
			public override int GetHashCode ()
			{
				int hashCode;
				if (DualLine) {
					hashCode = -(LinePatternID);
				} else {
					hashCode = LinePatternID;
				}
				return (hashCode);
			}

			/// <summary>
			/// When the line modes match, sorts by pattern ID. Otherwise bool ordering puts single
			/// lines before dual ones. For example, (3, dual) against (7, single) compares true
			/// with false and gives 1, so the dual pattern sorts after. Objects of any other exact
			/// type give -1.
			/// </summary>
			public virtual int CompareTo (Object obj)
			{
				if (obj.GetType () == typeof(ElectricLinePattern)) {
					bool patternMode1;
					bool patternMode2;
					ElectricLinePattern a;
					patternMode2 = DualLine;
					a = (ElectricLinePattern)obj;
					patternMode1 = a.DualLine;
					if (patternMode2 == patternMode1) {
						short n;
						n = LinePatternID;
						int i = n.CompareTo (a.LinePatternID);
						return (i);
					}
					bool b;
					b = patternMode2;
					int cmp = b.CompareTo (patternMode1);
					return (cmp);
				}
				return (-1);
			}
		}

		/// <summary>
		/// The high nibble marks this shape's point (0x10 online, 0x20 start, 0x40 end) and the low
		/// nibble the other shape's point (0x01 online, 0x02 start, 0x04 end). For example,
		/// StartToEnd is 0x20|0x04 = 0x24. Bits from 0x100 upward flag parallel, connected and
		/// extension states.
		/// </summary>
		public enum ConnectResult : short
		{
			None = 0x00,
			StartTo = 0x20,
			EndTo = 0x40,
			ToStart = 0x02,
			ToEnd = 0x04,
			OnlineToOnline = 0x11,
			OnlineToStart = 0x12,
			OnlineToEnd = 0x14,
			StartToOnline = 0x21,
			StartToStart = 0x22,
			StartToEnd = 0x24,
			EndToOnline = 0x41,
			EndToStart = 0x42,
			EndToEnd = 0x44,
			IsParallel = 0x100,
			IsConnect = 0x200,
			IsExtension = 0x400,
			// ElectricReplace.WireCore/.LacewayWireCore name the same flags this way: A_xPointyPointSC is "A's x point on B's y point",
			// _1 is the first shape's end, _2 the second's.
			A_SPointSPointSC = StartToStart,
			A_SPointEPointSC = StartToEnd,
			A_EPointSPointSC = EndToStart,
			A_EPointEPointSC = EndToEnd,
			START_1 = StartTo,
			END_1 = EndTo,
			START_2 = ToStart,
			END_2 = ToEnd,
			CONNECT = IsConnect,
			PARALLEL = IsParallel,
			// ElectricReplace.WireCore/.LacewayWireCheck/.LacewayWireCore's names: touching or lying on the extension, running the same
			// way (tangent or parallel), one of this wire's ends on the other shape.
			Overlap = IsConnect | IsExtension,
			NEAR = Overlap,
			TraceSameSide = IsParallel,
			/// <summary>
			/// Sets both endpoint bits (0x60), so a test against it matches either end of this
			/// shape.
			/// </summary>
			OverlapEndPoint = StartTo | EndTo,
			End = OverlapEndPoint,
			Hit = IsConnect,
		}


		/// <summary>
		/// Moves each primitive by -offset, rotates it by mat and scales it, then stores it in
		/// parts under a key that no existing part uses, and grows box by its extent. primIndex is
		/// passed by ref, so numbering continues across calls. Returns false for a null or empty
		/// list; otherwise returns true, even when every primitive was skipped.
		/// </summary>
		bool PrimitiveRegist (Dictionary<string, Part> parts, ref int primIndex, PrimitiveList primList, ValleLia.Drawing.Viewport viewport, Point offset, Matrix mat, double mul, ref Box box, bool hide)
		{
			int i;
			string nameKey;
			string partKey;
			Part item;
			Point pt;
			string searchPoint;
			string searchText;
			string numberText;
			string numberPointText;
			string primPortPipe;
			string primPortDuct;
			string primPortElctric;
			string primMultiPurpose;
			int n;
			double scale = 1.0;
			Primitive prim;
			PrimText prim2;
			ValleLia.Drawing.Text.Setting t;
			double scale2 = mul;
			// Model mode keeps both factors at 1. In paper mode the primitives are scaled by the
			// viewport scale (when a viewport is given) times mul.
			if (isModelMode) {
				scale2 = 1;
			} else if (viewport != null) {
				scale = viewport.Scale;
			}
			if (primList != null && primList.Count > 0) {
				for (i = 0; i < primList.Count; ++i) {
					prim = primList [i];
					prim.Move (-offset);
					prim.Rotate (mat);
					prim2 = (prim as PrimText);
					if (prim2 != null) {
						ValleLia.Drawing.Text.Setting tt;
						t = prim2.Setting;
						tt = prim2.Setting;
						// Bakes scaling into the text size, using StandardScale when it is set and
						// otherwise dividing by the viewport scale. Scaling is then cleared and
						// StandardScale set to 1, so the size is not scaled a second time.
						if (tt.Scaling) {
							if (prim2.StandardScale != 0) {
								t.Size *= prim2.StandardScale;
							} else if (viewport != null) {
								if (viewport.Scale != 0) {
									t.Size /= viewport.Scale;
								}
							}
							t.Scaling = false;
						}
						t.String = StringConvert.ConvertSlopeSymbol (t.String);
						prim2.Setting = t;
						prim2.StandardScale = 1;
					}
					prim.Scale (scale);
					prim.Scale (scale2);
					// Primitives whose box centre lies more than 1e6 from the origin are left out
					// of parts and box.
					if (!(prim.GetBoundingBox ().Center.Length () > 1.0e6)) {
						// Advances primIndex until none of the nine key forms built from it exist
						// in parts. Starting from 4, the loop first tries "Prim(5)",
						// "Prim(5)_5(SearchPoint)" and the other forms.
						do {
							++primIndex;
							nameKey = "Prim(" + primIndex + ")";
							searchPoint = "Prim(" + primIndex + ")_" + primIndex + "(SearchPoint)";
							searchText = "Prim(" + primIndex + ")_" + primIndex + "(SearchPointShow)";
							numberText = "Prim(" + primIndex + ")_" + primIndex + "(SearchPointS)";
							numberPointText = "Prim(" + primIndex + ")_" + primIndex + "(SearchPointShowS)";
							primPortPipe = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortPipe)";
							primPortDuct = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortDuct)";
							primPortElctric = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolConnectingPortElectric)";
							primMultiPurpose = "Prim(" + primIndex + ")_" + primIndex + "(DesignSymbolSearchPoint)";
						} while (parts.ContainsKey (nameKey) || parts.ContainsKey (searchPoint) || parts.ContainsKey (searchText) || parts.ContainsKey (numberText) || parts.ContainsKey (numberPointText) || parts.ContainsKey (primPortPipe) || parts.ContainsKey (primPortDuct) || parts.ContainsKey (primPortElctric) || parts.ContainsKey (primMultiPurpose));
						if (prim.GetType () == typeof(ValleLia.Primitives.Point)) {
							ValleLia.Primitives.Point point;
							Point pt2;
							// A point defaults to the SearchPointShowS key. A point with a
							// non-zero pen colour is treated as an electric connecting port: its
							// colour is reset and it takes the port key. Its location is rounded
							// by BasePointRound in both cases.
							partKey = numberPointText;
							point = prim as ValleLia.Primitives.Point;
							if (point.PenColor != 0) {
								point.PenColor = 0;
								partKey = primPortElctric;
							}
							pt2 = Point.BasePointRound (point.Location);
							point.Location = pt2;
						} else {
							if (prim.GetType () == typeof(ValleLia.Primitives.PaintArea) && prim.Paint == PaintFlags.Round45Degree) {
								prim.Paint = PaintFlags.None;
							}
							partKey = nameKey;
							// Hidden input and luminaires get the ElectricSymbolHideArea suffix on
							// their key.
							if (hide || prim.GetType () == typeof(ValleLia.Primitives.Luminaire)) {
								if (!nameKey.EndsWith ("(ElectricSymbolHideArea)")) {
									partKey = nameKey + "(ElectricSymbolHideArea)";
								}
							}
						}
						prim.SetPenColor (0);
						prim.SetPenWidth (0);
						prim.SetPenPattern (0);
						if (prim.GetPenPattern () >= 100) {
							prim.SetPenPattern (0);
						}

						Box primBox;
						primBox = prim.GetBoundingBox ();
						// Expands box by all eight corners of the primitive's bounding box.
						for (n = 0; n < 8; ++n) {
							pt = primBox.get_Edge (n);
							box.ExpandArea (pt);
						}
						item = new Part ();
						item.Primitive = prim;
						// Only connecting-port points are made selectable targets; everything else
						// becomes a symbol part.
						if (((prim) is ValleLia.Primitives.Point) && partKey.IndexOf ("DesignSymbolConnectingPort") >= 0) {
							item.ViewMask = Part.ViewMaskFlags.SelectTarget;
						} else {
							item.ViewMask = Part.ViewMaskFlags.SymbolPart;
						}
						parts [partKey] = item;
					}
				}
				return (true);
			}
			return (false);
		}

		/// <summary>
		/// Clears the dialog reference, re-enables the main form and finishes the command through
		/// the base class.
		/// </summary>
		void ProgressDialogClosed (object sender, EventArgs e)
		{
			progressDialog = null;
			Application.MainForm.Enabled = true;
			base.CommandEnd ();
		}

		/// <summary>
		/// Tests each unordered pair of infos once (target index above the current one) for
		/// inclusive 3D box overlap, so touching boxes count. Each wire checks separately whether
		/// it takes the other as a target, so a link may be set in one direction only.
		/// progressDialog must be non-null, because it steps once per info.
		/// </summary>
		void SetupAutoWiringHiddenLine (List<AutoWiringHiddenLineRangeInfo> infos)
		{
			AutoWiringHiddenLineRangeInfo target;
			AutoWiringHiddenLineRangeInfo info;
			ElectricWire wire;
			ElectricWire wire2;
			for (int i = 0; i < infos.Count; i++) {
				info = infos [i];
				int num = i + 1;
				while (num < infos.Count) {
					target = infos [num];
					if (info.Minimum.X <= target.Maximum.X && info.Minimum.Y <= target.Maximum.Y && info.Minimum.Z <= target.Maximum.Z && info.Maximum.X >= target.Minimum.X && info.Maximum.Y >= target.Minimum.Y && info.Maximum.Z >= target.Minimum.Z) {
						wire = (info.Entity as ElectricWire);
						wire2 = (target.Entity as ElectricWire);
						if (wire != null && wire2 != null) {
							if (wire.EnableAutoWiringHiddenLineTarget (wire2)) {
								wire.AddAutoWiringHiddenLineTarget (wire2.ID);
							}
							if (wire2.EnableAutoWiringHiddenLineTarget (wire)) {
								wire2.AddAutoWiringHiddenLineTarget (wire.ID);
							}
						}
					}
					num++;
				}
				progressDialog.Step ();
			}
		}

		/// <summary>
		/// Builds a range info for each ElectricWire among the entities, skipping wires that return
		/// null, and then links the overlapping pairs.
		/// </summary>
		void SetupAutoWiringHiddenLine (DbEntities entities)
		{
			AutoWiringHiddenLineRangeInfo info;
			ElectricWire wire;
			List<AutoWiringHiddenLineRangeInfo> result = new List<AutoWiringHiddenLineRangeInfo> ();
			for (var enumerator = entities.Values.GetEnumerator (); enumerator.MoveNext ();) {
				wire = (enumerator.Current as ElectricWire);
				if (wire != null) {
					info = wire.CreateAutoWiringHiddenLineRangeInfo ();
					if (info != null) {
						result.Add (info);
					}
				}
			}

			SetupAutoWiringHiddenLine (result);
		}

		/// <summary>
		/// Among points with a non-zero pen colour, keeps the first one at each rounded location
		/// and removes later duplicates. PrimitiveRegist resets that colour to 0, so this must run
		/// on a list before PrimitiveRegist does for any point to be found.
		/// </summary>
		void ReduceNearConnectPoints (PrimitiveList primList)
		{
			if (primList != null) {
				PointArray backPoints;
				ValleLia.Primitives.Point point;
				Point pt;
				PrimitiveList removeList;
				backPoints = new PointArray ();
				removeList = new PrimitiveList ();
				for (int i = 0; i < primList.Count; i++) {
					Primitive val = primList [i];
					point = (val as ValleLia.Primitives.Point);
					if (point != null && point.PenColor != 0) {
						pt = Point.BasePointRound (point.Location);
						if (backPoints.Contains (pt)) {
							removeList.Add (val);
						} else {
							backPoints.Add (pt);
						}
					}
				}
				// Removal waits until the scan is done so the indices used in the first loop stay
				// valid.
				for (int j = 0; j < removeList.Count; j++) {
					Primitive val2 = removeList [j];
					primList.Remove (val2);
				}
			}
		}
	}
}
