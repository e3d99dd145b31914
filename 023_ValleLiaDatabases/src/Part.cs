using System;
using System.Runtime.CompilerServices;
using ValleLia.Math;
using ValleLia.Primitives;

using Point = ValleLia.Math.Point;
namespace ValleLia.Databases
{
	[Serializable]
	public class Part
	{
		[Flags]
		public enum ViewMaskFlags : uint
		{
			None = 0u,
			Top = 1u,
			Bottom = 2u,
			Left = 4u,
			Right = 8u,
			Front = 0x10u,
			Back = 0x20u,
			SingleTop = 0x40u,
			SingleBottom = 0x80u,
			SingleLeft = 0x100u,
			SingleRight = 0x200u,
			SingleFront = 0x400u,
			SingleBack = 0x800u,
			Vector = 0x1000u,
			Billboard = 0x2000u,
			NotRotate = 0x4000u,
			Other = 0x10000u,
			SingleOther = 0x20000u,
			FreeDirection = 0x40000u,
			SingleFreeDirection = 0x80000u,
			HiddenLine = 0x1000000u,
			Interference = 0x2000000u,
			Shading = 0x4000000u,
			All = 0xFFFFFFFFu,
			/// <summary>
			/// Single is the union of the Single view flags.
			/// </summary>
			Single = 0x20FC0u,
			// the names that callers write
			RightSide = Right, LeftSide = Left, Plan = Top,
			AdditionalFix = 134217728,
			AllShow = 268435456,
			BackSide = Back,
			CEQAxonometricView = 1073741824,
			Visible = All, Shade = Shading, Symbol = Single, SymbolPart = Single,
			ShowInsulation = 0x100000u, VIEW_MASK_INSULATINON_SOLID = ShowInsulation,
			HitByMirrorReal = 0x200000u, MainPaperMode = 0x400000u,
			// the user parts dialogs' view names: Plane the plan, Side the side view, Side2 the other
			// view; a design symbol's view after its rotation (seen along X is the side, along Y the front)
			Plane = Top, Side = Right, Side2 = Other,
			SeenInPlan = Top, SeenInElevationX = Right, SeenInElevationY = Front,
			// a part that is picked and snapped to but not drawn (a design symbol's connecting port)
			SelectTarget = 0x800000u,
			// the names an imported user part's parts carry: its 3D model shows in every view but the
			// single ones (D3M), its 2D symbol in the single views (D2M, SYMBOL) and holds the
			// properties (PROPERTIES, a bit of its own)
			D3M = Top | Bottom | Left | Right | Front | Back | Other,
			D2M = Single, SYMBOL = Single,
			PROPERTIES = 0x20000000u,
			// the IFC import's names: a part shown in the 3D (not single) views, and the first view type (1)
			View3D = D3M, ViewType1 = Top,
			// the views a design symbol's parts show in (012's AllViewsMask for them)
			Design = D3M,
		}

		public ViewMaskFlags ViewMask;

		public Primitive Primitive;

		public Point FreeDirection;

		[IndexerName("IsShow")]
		public bool this[ViewMaskFlags flags]
		{
			get
			{
				ViewMaskFlags viewMask = ViewMask;
				// Any overlap between the mask and the queried flags counts as shown, so querying
				// several flags means "shown in any of them". The All check is redundant for
				// non-zero queries but makes a query with None return true.
				return (uint)(viewMask & flags) != 0 || viewMask == ViewMaskFlags.All;
			}
		}

		public Part Clone()
		{
			Part part = new Part();
			part.ViewMask = ViewMask;
			part.FreeDirection = FreeDirection;
			// Deep copy: the clone gets its own Primitive, unlike SimpleClone. Throws if Primitive
			// is null.
			part.Primitive = Primitive.Clone();
			GC.KeepAlive(this);
			return part;
		}

		public Part SimpleClone()
		{
			Part part = new Part();
			part.ViewMask = ViewMask;
			part.FreeDirection = FreeDirection;
			// The shape is shared, so edits to it show in both parts.
			part.Primitive = Primitive;
			return part;
		}
	}
}
