/*
 * Numbers the object snap kinds: None through PrimitiveLine take 0 to 15 in declaration order, and
 * Count, at 16, is how many there are. The caller-used members after it are explicit and run
 * without gaps from Apparent at 17 to Vertex at 51. Adding one documented member before Count
 * would make Count 17, the same value as Apparent.
 */
namespace ValleLia.Tools {
	/// <summary>
	/// 図形スナップの種別列挙
	/// </summary>
	public enum OSnapType {
		/// <summary:"なし" />
		None = 0,

		/// <summary:"端点" />
		Edge = 1,

		/// <summary:"中点" />
		Middle = 2,

		/// <summary:"中心" />
		Center = 3,

		/// <summary:"交点" />
		Cross = 4,

		/// <summary:"線上点" />
		OnLine = 5,

		/// <summary:"ダクト配管中心線" />
		RouteEdge = 6,

		/// <summary:"文字" />
		Text = 7,

		/// <summary:"接続点" />
		Connect = 8,

		/// <summary:"基準点" />
		Base = 9,

		/// <summary:"建築線" />
		ArchLine = 10,

		/// <summary:"グリッド" />
		Grid = 11,

		/// <summary:"原点" />
		Origin = 12,

		/// <summary:"作図点" />
		DrawPoint = 13,

		/// <summary:"プリミティブ点" />
		PrimitivePoint = 14,

		/// <summary:"プリミティブ線" />
		PrimitiveLine = 15,

		/// <summary:"最大数" />
		Count
		,
		// 呼び出し側が使う項目
		Apparent = 17,
		Arch = 18,
		ArchArchLine = 19,
		ArchBase = 20,
		ArchCenter = 21,
		ArchColumn = 22,
		ArchCross = 23,
		ArchEdge = 24,
		ArchMiddle = 25,
		ArchOnLine = 26,
		BasePoint = 27,
		CONNECTPOINT = 28,
		End = 29,
		/// <summary>
		/// End (29), Endpoint (30), Midpoint (35) and Intersection (33) are values of their own,
		/// not Edge (1), Middle (2) or Cross (4).
		/// </summary>
		Endpoint = 30,
		FloorLevel = 31,
		GridCenter = 32,
		Intersection = 33,
		Joint = 34,
		Midpoint = 35,
		Nearest = 36,
		On = 37,
		OnLineCenter = 38,
		OnLineNearest = 39,
		OnLinePerpendicular = 40,
		Perpendicular = 41,
		Quadrant = 42,
		Route = 43,
		RouteNode = 44,
		SearchCenter = 45,
		SearchEnd = 46,
		SearchExternalFloorPoint = 47,
		SearchMidPoint = 48,
		TextInsert = 49,
		Tip = 50,
		Vertex = 51,
	}
}
