/*
 * Represents a connection port of a facility part as a drawable, editable entity. Two arrowed
 * lines share one base point: the X line carries the port direction and the Y line a second axis,
 * and the port's normal is derived from their cross product. Connection attributes such as type
 * names, sizes, flow direction and scope live in a chained-item object, and most properties here
 * forward to it, calling Backup before a change and skipping unchanged values. Parameter get/set
 * and property-state methods expose these through string names, many suffixed with the current
 * connecting type, and drawing turns the sizes into a rectangle, ellipse or circle around the base
 * point.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Circle = ValleLia.Primitives.Circle;
using Ellipse = ValleLia.Primitives.Ellipse;
using Rectangle = ValleLia.Primitives.Rectangle;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	#region PartsConnectingPort
	/// <summary>
	/// 接続ポート
	/// </summary>
	[Serializable]
	public class PartsConnectingPort : CommonEntity, IMove, IScale, IReverse, IRotate, ICreatePrimitiveList, IPrimitiveHL_Flags
	{
		#region ConnectingTypes

		/// <summary>
		/// 接続タイプ
		/// </summary>
		[Serializable]
		public enum ConnectingTypes
		{
			/// <summary>
			/// 不明
			/// </summary>
			None = 0,

			/// <summary>
			/// 管
			/// </summary>
			Pipe = 1,

			/// <summary>
			/// ダクト
			/// </summary>
			Duct = 2,

			/// <summary>
			/// 電気
			/// </summary>
			Electric = 3,

			/// <summary>
			/// 電線
			/// </summary>
			ElectricWire = 4,

			/// <summary>
			/// 電線管
			/// </summary>
			ElPipe = 5,

			/// <summary>
			/// 管（キャンバス付き、長さを持つ）
			/// </summary>
			PipeCanvas = 6,
		}

		#endregion
		#region 作成

		/// <summary>
		/// 接続ポート
		/// </summary>
		public PartsConnectingPort()
		{
			// A new port starts as a pipe with a fresh chained item; Read and Copy later overwrite
			// these defaults on the same objects.
			this.partsChainedItem = new PartsChainedItem();
			this.connectingType = ConnectingTypes.Pipe;

			// The X line holds the base point and the port direction; it has no start mark and an
			// arrow at its end, with mark length 2, width 1 and diameter 1, in a plane whose
			// normal is +Z.
			this.lineArrowedX = new LineArrowedPlane();
			this.lineArrowedX.MarkTypeS = EdgeMark.Type.None;
			this.lineArrowedX.MarkTypeE = EdgeMark.Type.Arrow;
			this.lineArrowedX.MarkSize.Length = 2;
			this.lineArrowedX.MarkSize.Width = 1;
			this.lineArrowedX.MarkSize.Diameter = 1;
			this.lineArrowedX.Normal = Point.ZVector;

			// The Y line is set up exactly like the X line, so both axes draw alike; only the
			// vector assigned later tells them apart.
			this.lineArrowedY = new LineArrowedPlane();
			this.lineArrowedY.MarkTypeS = EdgeMark.Type.None;
			this.lineArrowedY.MarkTypeE = EdgeMark.Type.Arrow;
			this.lineArrowedY.MarkSize.Length = 2;
			this.lineArrowedY.MarkSize.Width = 1;
			this.lineArrowedY.MarkSize.Diameter = 1;
			this.lineArrowedY.Normal = Point.ZVector;

			GC.KeepAlive(this);
		}

		#endregion

		/// <summary>
		/// 型式ベクトル
		/// </summary>
		public Point Vector
		{
			get
			{
				// The port direction is stored only as the X line's vector; no separate field
				// holds it.
				return this.lineArrowedX.Vector;
			}
			set
			{
				// An equal vector returns before Backup, so a no-op assignment does not touch the
				// backup state.
				if (this.Vector == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				// Only the X line changes; YVector is left as is, so Normal, which is derived from
				// both vectors, changes with this assignment.
				this.lineArrowedX.Vector = value;
			}
		}

		/// <summary>
		/// Y軸ベクトル
		/// </summary>
		public Point YVector
		{
			get
			{
				// The second axis is the Y line's vector; it feeds Normal, the rotate-tracker
				// fallback for Z-facing ports and the orientation of the drawn size outline.
				return this.lineArrowedY.Vector;
			}
			set
			{
				if (this.YVector == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				this.lineArrowedY.Vector = value;
			}
		}

		/// <summary>
		/// Z軸ベクトル
		/// </summary>
		public Point Normal
		{
			get
			{
				// The normal is never stored but computed as Vector × YVector; for Vector (1,0,0)
				// and YVector (0,1,0) it is (0,0,1). No normalisation is applied here, so its
				// length follows the two vectors.
				Point result = Point.Cross(this.Vector, this.YVector);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 基準点
		/// </summary>
		public override Point BasePoint
		{
			get
			{
				// The base point is read from the X line only, because the setter keeps both lines
				// on the same point.
				return this.lineArrowedX.Point;
			}
			set
			{
				if (this.BasePoint == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				// Both lines move to the new point so they keep one shared origin; writing only
				// one line would split the two axes apart.
				this.lineArrowedX.Point = value;
				this.lineArrowedY.Point = value;
			}
		}

		/// <summary>
		/// ペン色
		/// </summary>
		public override short PenColor
		{
			get
			{
				// Pen attributes are read from the X line; each pen setter writes both lines so
				// the two arrows look alike.
				return this.lineArrowedX.PenColor;
			}
			set
			{
				if (this.PenColor == value)
				{
					return;
				}

				this.Backup();
				this.lineArrowedX.PenColor = value;
				this.lineArrowedY.PenColor = value;
			}
		}

		/// <summary>
		/// ペン幅
		/// </summary>
		public override short PenWidth
		{
			get
			{
				return this.lineArrowedX.PenWidth;
			}
			set
			{
				if (this.PenWidth == value)
				{
					return;
				}

				this.Backup();
				this.lineArrowedX.PenWidth = value;
				this.lineArrowedY.PenWidth = value;
			}
		}

		/// <summary>
		/// ペン種別(Solid, Broken1, Dashed)
		/// </summary>
		public override short PenPattern
		{
			get
			{
				return this.lineArrowedX.PenPattern;
			}
			set
			{
				if (this.PenPattern == value)
				{
					return;
				}

				this.Backup();
				this.lineArrowedX.PenPattern = value;
				this.lineArrowedY.PenPattern = value;
			}
		}

		#region partsChainedItem

		/// <summary>
		/// PartsChainedItem
		/// </summary>
		public PartsChainedItem PartsChainedItem
		{
			get
			{
				// The object returned by Clone has its Vector, Normal and Point overwritten from
				// the lines, because the geometry setters of this class update the lines and not
				// the stored item's own geometry fields.
				PartsChainedItem result = this.partsChainedItem.Clone();
				result.Vector = this.Vector;
				result.Normal = this.Normal;
				result.Point = this.BasePoint;
				return result;
			}
			set
			{
				// A null assignment is ignored, so this setter never leaves partsChainedItem null;
				// the constructor creates it and no other assignment in this class sets null.
				if (value != null)
				{
					// After Backup the item is stored by reference, and then the three geometry
					// setters push its vector, Y axis and point onto the lines; each of those
					// setters calls Backup again when its value differs.
					this.Backup();

					// PartsChained
					this.partsChainedItem = value;

					// ポイント
					this.Vector = value.Vector;
					this.YVector = this.partsChainedItem.YVector;
					this.BasePoint = this.partsChainedItem.Point;
				}
			}
		}

		#endregion
		#region connectingTypes

		/// <summary>
		/// 接続タイプ
		/// </summary>
		public ConnectingTypes ConnectingType
		{
			get
			{
				return this.connectingType;
			}
			set
			{
				// Changing the type also changes which suffixed parameter and property names
				// match, for example from "ConnectTypeName.Pipe" to "ConnectTypeName.Duct".
				if (this.connectingType == value)
				{
					return;
				}

				this.Backup();
				this.connectingType = value;
			}
		}

		#endregion
		#region ConnectTypeName

		/// <summary>
		/// ConnectTypeName
		/// </summary>
		public string ConnectTypeName
		{
			get
			{
				// The raw name on the chained item is passed through the judge table's
				// GetConnectTypeNameWithoutCanvasModify before it is returned, so the getter need
				// not return the exact string the setter stored; with no item the result is an
				// empty string.
				if (this.partsChainedItem != null)
				{
					return this.GetConnectTypeName(this.partsChainedItem.ConnectTypeName);
				}

				return "";
			}
			set
			{
				// The comparison uses the converted getter value, so assigning the name already
				// shown returns without Backup.
				if (this.ConnectTypeName == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					// The stored name is not replaced by value as given:
					// GetConnectTypeNameByConnectTypeName merges it with the current stored name
					// and can carry over the current canvas type.
					this.partsChainedItem.ConnectTypeName = this.GetConnectTypeNameByConnectTypeName(this.partsChainedItem.ConnectTypeName, value);
				}
			}
		}

		#endregion
		#region CanvasTypeName

		/// <summary>
		/// CanvasTypeName
		/// </summary>
		public string CanvasTypeName
		{
			get
			{
				// The canvas type is derived from the same stored connect-type name;
				// GetCanvasTypeName yields an empty string when that name is not canvas-related.
				return this.GetCanvasTypeName(this.partsChainedItem.ConnectTypeName);
			}
			set
			{
				if (this.CanvasTypeName == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					// Setting a canvas type rewrites the stored connect-type name through the
					// judge table, so ConnectTypeName and CanvasTypeName are two views of one
					// stored string.
					this.partsChainedItem.ConnectTypeName = this.GetConnectTypeNameByCanvasTypeName(this.partsChainedItem.ConnectTypeName, value);
				}
			}
		}

		#endregion

		#region InsertTypeName

		/// <summary>
		/// InsertTypeName
		/// </summary>
		public string InsertTypeName
		{
			get
			{
				// This property and the attribute properties that follow share one pattern: they
				// read from the chained item, fall back to an empty string, zero or None when it
				// is null, and write only after an equality check and Backup.
				if (this.partsChainedItem != null)
				{
					return this.partsChainedItem.InsertTypeName;
				}

				return "";
			}
			set
			{
				if (this.InsertTypeName == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					this.partsChainedItem.InsertTypeName = value;
				}
			}
		}

		#endregion
		#region PipeTypeName

		/// <summary>
		/// PipeTypeName
		/// </summary>
		public string PipeTypeName
		{
			get
			{
				if (this.partsChainedItem != null)
				{
					return this.partsChainedItem.PipeTypeName;
				}

				return "";
			}
			set
			{
				if (this.PipeTypeName == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					this.partsChainedItem.PipeTypeName = value;
				}
			}
		}

		#endregion
		#region InsertLength

		/// <summary>
		/// InsertLength
		/// </summary>
		public double InsertLength
		{
			get
			{
				if (this.partsChainedItem != null)
				{
					return this.partsChainedItem.InsertLength;
				}

				return 0;
			}
			set
			{
				// Exact double equality is used, so a value that differs only by rounding still
				// triggers Backup and a write.
				if (this.InsertLength == value)
				{
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					this.partsChainedItem.InsertLength = value;
				}
			}
		}

		#endregion
		#region Length

		/// <summary>
		/// Length
		/// </summary>
		public double Length
		{
			get
			{
				if (this.partsChainedItem != null)
				{
					return this.partsChainedItem.Length;
				}

				return 0;
			}
			set
			{
				if (this.Length == value)
				{
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					this.partsChainedItem.Length = value;
				}
			}
		}

		#endregion

		#region PurposeName

		/// <summary>
		/// PurposeName
		/// </summary>
		public string PurposeName
		{
			get
			{
				if (this.partsChainedItem != null)
				{
					return this.partsChainedItem.PurposeName;
				}

				return "";
			}
			set
			{
				if (this.PurposeName == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					this.partsChainedItem.PurposeName = value;
				}
			}
		}

		#endregion
		#region SizeCategory

		/// <summary>
		/// SizeCategory
		/// </summary>
		public string SizeCategory
		{
			get
			{
				if (this.partsChainedItem != null)
				{
					return this.partsChainedItem.SizeCategory;
				}

				return "";
			}
			set
			{
				if (this.SizeCategory == value)
				{
					GC.KeepAlive(this);
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					this.partsChainedItem.SizeCategory = value;
				}
			}
		}

		#endregion
		#region FlowDirection

		/// <summary>
		/// FlowDirection
		/// </summary>
		public PartsChainedItem.FlowDirections FlowDirection
		{
			get
			{
				if (this.partsChainedItem != null)
				{
					return this.partsChainedItem.FlowDirection;
				}

				return PartsChainedItem.FlowDirections.None;
			}
			set
			{
				if (this.FlowDirection == value)
				{
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					this.partsChainedItem.FlowDirection = value;
				}
			}
		}

		#endregion
		#region ConnectScope

		/// <summary>
		/// ConnectScope
		/// </summary>
		public PartsChainedItem.ConnectScopes ConnectScope
		{
			get
			{
				if (this.partsChainedItem != null)
				{
					return this.partsChainedItem.ConnectScope;
				}

				return PartsChainedItem.ConnectScopes.None;
			}
			set
			{
				if (this.ConnectScope == value)
				{
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					this.partsChainedItem.ConnectScope = value;
				}
			}
		}

		#endregion

		#region SizeList0

		/// <summary>
		/// SizeList0
		/// </summary>
		public double SizeList0
		{
			get
			{
				// Index 0 is read only when the list exists and has at least one element; a
				// missing or empty list reads as 0, and the drawing code then uses that as a zero
				// width or diameter.
				if (this.partsChainedItem != null &&
					this.partsChainedItem.SizeList != null &&
					this.partsChainedItem.SizeList.Count > 0)
				{
					double result = this.partsChainedItem.SizeList[0];
					GC.KeepAlive(this);
					return result;
				}

				GC.KeepAlive(this);
				return 0;
			}
			set
			{
				// Because the comparison uses the getter, writing 0 into a missing or empty list
				// counts as unchanged and returns, so no list is created.
				if (this.SizeList0 == value)
				{
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					// SizeListを取得
					System.Collections.Generic.List<double> sizeList =
						new System.Collections.Generic.List<double>();

					// When the item already has a list, that list object is edited and assigned
					// back; otherwise the new empty list created above is used.
					if (this.partsChainedItem.SizeList != null)
					{
						sizeList = this.partsChainedItem.SizeList;
					}

					// 必要なだけ要素を増やして上書き
					while (sizeList.Count <= 0)
					{
						sizeList.Add(0);
					}

					sizeList[0] = value;

					// 戻す
					this.partsChainedItem.SizeList = sizeList;
				}
			}
		}

		#endregion
		#region SizeList1

		/// <summary>
		/// SizeList1
		/// </summary>
		public double SizeList1
		{
			get
			{
				// Index 1 needs at least two elements; a shorter or missing list reads as 0.
				if (this.partsChainedItem != null &&
					this.partsChainedItem.SizeList != null &&
					this.partsChainedItem.SizeList.Count > 1)
				{
					double result = this.partsChainedItem.SizeList[1];
					GC.KeepAlive(this);
					return result;
				}

				GC.KeepAlive(this);
				return 0;
			}
			set
			{
				if (this.SizeList1 == value)
				{
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					// SizeListを取得
					System.Collections.Generic.List<double> sizeList =
						new System.Collections.Generic.List<double>();

					if (this.partsChainedItem.SizeList != null)
					{
						sizeList = this.partsChainedItem.SizeList;
					}

					// 必要なだけ要素を増やして上書き
					while (sizeList.Count <= 1)
					{
						sizeList.Add(0);
					}

					sizeList[1] = value;

					// 戻す
					this.partsChainedItem.SizeList = sizeList;
				}
			}
		}

		#endregion
		#region SizeList2

		/// <summary>
		/// SizeList2
		/// </summary>
		public double SizeList2
		{
			get
			{
				// Index 2 needs at least three elements; this third size is used only by the
				// triple-pipe ellipse in drawing.
				if (this.partsChainedItem != null &&
					this.partsChainedItem.SizeList != null &&
					this.partsChainedItem.SizeList.Count > 2)
				{
					double result = this.partsChainedItem.SizeList[2];
					GC.KeepAlive(this);
					return result;
				}

				GC.KeepAlive(this);
				return 0;
			}
			set
			{
				if (this.SizeList2 == value)
				{
					return;
				}

				this.Backup();

				if (this.partsChainedItem != null)
				{
					// SizeListを取得
					System.Collections.Generic.List<double> sizeList =
						new System.Collections.Generic.List<double>();

					if (this.partsChainedItem.SizeList != null)
					{
						sizeList = this.partsChainedItem.SizeList;
					}

					// 必要なだけ要素を増やして上書き
					while (sizeList.Count <= 2)
					{
						sizeList.Add(0);
					}

					sizeList[2] = value;

					// 戻す
					this.partsChainedItem.SizeList = sizeList;
				}
			}
		}

		#endregion

		#region IsDuctCanvasRelatedConnectType

		/// <summary>
		/// IsDuctCanvasRelatedConnectType
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsDuctCanvasRelatedConnectType()
		{
			// Without a chained item there is no name to classify, so the method returns false
			// without consulting the judge table.
			if (this.partsChainedItem == null)
			{
				return false;
			}

			bool result = Application.PartAttributeJudgeTable.IsDuctCanvasRelatedConnectType(this.partsChainedItem.ConnectTypeName);
			GC.KeepAlive(this);
			return result;
		}

		#endregion
		#region GetConnectTypeNameByCanvasTypeName

		/// <summary>
		/// GetConnectTypeNameByCanvasTypeName
		/// </summary>
		/// <param name="connectTypeName"></param>
		/// <param name="canvasTypeName"></param>
		/// <returns></returns>
		private string GetConnectTypeNameByCanvasTypeName(string connectTypeName, string canvasTypeName)
		{
			// The call delegates both names to the judge table method of the same name and returns
			// its result unchanged.
			string result = Application.PartAttributeJudgeTable.GetConnectTypeNameByCanvasTypeName(connectTypeName, canvasTypeName);
			GC.KeepAlive(this);
			return result;
		}

		#endregion
		#region GetConnectTypeNameByConnectTypeName

		/// <summary>
		/// キャンバス関連接続タイプ名から接続タイプ名を取得
		/// </summary>
		/// <param name="connectTypeName"></param>
		/// <param name="newConnectTypeName"></param>
		/// <returns></returns>
		private string GetConnectTypeNameByConnectTypeName(string connectTypeName, string newConnectTypeName)
		{
			// 新しい名称がキャンバスに関連しているか
			bool newIsCanvas = Application.PartAttributeJudgeTable.IsDuctCanvasRelatedConnectType(newConnectTypeName);

			// 新しい名称がキャンバスに関連しているか
			bool typeIsCanvas = Application.PartAttributeJudgeTable.IsDuctCanvasRelatedConnectType(newConnectTypeName);

			// When the new name is canvas-related, the canvas type held by the old stored name, or
			// an empty string if the old name has none, is passed with the new name to
			// GetConnectTypeNameByCanvasTypeName; otherwise the new name is returned as given.
			if (newIsCanvas == true && typeIsCanvas == true)
			{
				GC.KeepAlive(this);
				return this.GetConnectTypeNameByCanvasTypeName(newConnectTypeName, this.GetCanvasTypeName(connectTypeName));
			}

			return newConnectTypeName;
		}

		#endregion
		#region GetConnectTypeName

		/// <summary>
		/// ConnectTypeNameを取得
		/// </summary>
		/// <param name="connectTypeName"></param>
		/// <returns></returns>
		private string GetConnectTypeName(string connectTypeName)
		{
			// The judge table does the conversion, and its result is returned unchanged.
			string result = Application.PartAttributeJudgeTable.GetConnectTypeNameWithoutCanvasModify(connectTypeName);
			GC.KeepAlive(this);
			return result;
		}

		#endregion
		#region GetCanvasTypeName

		/// <summary>
		/// CanvasTypeNameを取得
		/// </summary>
		/// <param name="connectTypeName"></param>
		/// <returns></returns>
		private string GetCanvasTypeName(string connectTypeName)
		{
			// Names the judge table does not classify as canvas-related give an empty string, and
			// the table is not asked for a canvas type.
			if (Application.PartAttributeJudgeTable.IsDuctCanvasRelatedConnectType(connectTypeName) == false)
			{
				GC.KeepAlive(this);
				return "";
			}

			string result = Application.PartAttributeJudgeTable.GetCanvasTypeName(connectTypeName);
			GC.KeepAlive(this);
			return result;
		}

		#endregion
		#region GetSearchPoints

		/// <summary>
		/// GetSearchPoints
		/// </summary>
		/// <param name="viewport"></param>
		/// <returns></returns>
		protected SearchPoints GetSearchPoints(Viewport viewport)
		{
			// Only the base point is offered, under the key "BasePoint" for the given viewport;
			// CreateSearchPoints does the same for a drawing surface.
			SearchPoints result = new SearchPoints();
			Point point = this.BasePoint;
			result.AddPoint("BasePoint", point, viewport);
			GC.KeepAlive(this);
			return result;
		}

		#endregion

		#region IsPipe

		/// <summary>
		/// IsPipe
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsPipe()
		{
			// These type tests compare only the stored enum and do not look at the chained item's
			// names.
			return this.connectingType == ConnectingTypes.Pipe;
		}

		#endregion
		#region IsDuct

		/// <summary>
		/// IsDuct
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsDuct()
		{
			return this.connectingType == ConnectingTypes.Duct;
		}

		#endregion
		#region IsElectric

		/// <summary>
		/// IsElectric
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsElectric()
		{
			return this.connectingType == ConnectingTypes.Electric;
		}

		#endregion
		#region IsElectricWire

		/// <summary>
		/// IsElectricWire
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsElectricWire()
		{
			return this.connectingType == ConnectingTypes.ElectricWire;
		}

		#endregion
		#region IsElPipe

		/// <summary>
		/// IsElPipe
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsElPipe()
		{
			// The size category decides the result only for Electric ports; every other connecting
			// type returns false before the category is checked.
			if (this.IsElectric() == false)
			{
				return false;
			}

			bool result = Size.IsElPipeCategory(this.partsChainedItem.SizeCategory);
			GC.KeepAlive(this);
			return result;
		}

		#endregion
		#region IsElCablePipe

		/// <summary>
		/// IsElCablePipe
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsElCablePipe()
		{
			if (this.IsElectric() == false)
			{
				return false;
			}

			// This uses the same Electric gate as IsElPipe but applies a different category test
			// from Size.
			bool result = Size.IsElCablePipeCategory(this.partsChainedItem.SizeCategory);
			GC.KeepAlive(this);
			return result;
		}

		#endregion

		#region EntityType
		/// <summary>
		/// 属性用タイプ名を取得
		/// </summary>
		public override string EntityType
		{
			get
			{
				// The type key is fixed and does not change with the connecting type.
				return "Facility.PartsConnectingPort.PartsConnectingPort";
			}
		}
		#endregion
		#region Clone
		/// <summary>
		/// コピーを作成
		/// </summary>
		/// <returns>コピー</returns>
		public override DbEntity Clone()
		{
			// A fresh port with default lines and item is filled by Copy, so cloning and copying
			// share one path.
			PartsConnectingPort result = new PartsConnectingPort();
			result.Copy(this);
			return result;
		}
		#endregion
		#region Copy
		/// <summary>
		/// 指定されたエンティティからコピー
		/// </summary>
		/// <param name="sourceEntity">エンティティ</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			PartsConnectingPort entity = sourceEntity as PartsConnectingPort;
			if (entity != null)
			{
				// The nested objects are filled through their own Copy methods, so this port keeps
				// its own object references; a source that is not a port receives only the
				// base-class copy.
				this.connectingType = entity.connectingType;

				this.partsChainedItem.Copy(entity.partsChainedItem);
				this.lineArrowedX.Copy(entity.lineArrowedX);
				this.lineArrowedY.Copy(entity.lineArrowedY);
			}

			GC.KeepAlive(this);
		}
		#endregion

		#region Read
		/// <summary>
		/// 辞書読込
		/// </summary>
		/// <param name="reader"></param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			bool isPipe = false;
			// When the ConnectingType key reads successfully, the type is restored directly;
			// otherwise the IsPipe flag decides, with true giving Pipe and false, or a flag that
			// leaves isPipe unchanged, giving Duct.
			if (reader.ReadEnum<ConnectingTypes>("ConnectingType.", ref this.connectingType) == false)
			{
				reader.ReadBoolean("IsPipe.", ref isPipe);
				if (isPipe == true)
				{
					this.connectingType = ConnectingTypes.Pipe;
				}
				else
				{
					this.connectingType = ConnectingTypes.Duct;
				}
			}

			// Each nested object reads under its own key prefix, and these prefixes must match the
			// ones used in Write.
			this.partsChainedItem.Read(reader, "PartsChainedItem.");
			this.lineArrowedX.Read(reader, "LineArrowedX.");
			this.lineArrowedY.Read(reader, "LineArrowedY.");

			GC.KeepAlive(this);
		}
		#endregion
		#region Write
		/// <summary>
		/// 辞書書込
		/// </summary>
		/// <param name="writer"></param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			writer.WriteEnum<ConnectingTypes>("ConnectingType.", this.connectingType);
			// IsPipe is written as true for every type except Duct, so a reader that uses only
			// this flag sees Pipe for all other types, including the electric ones.
			bool isPipe = !this.IsDuct();
			writer.WriteBoolean("IsPipe.", isPipe);

			this.partsChainedItem.Write(writer, "PartsChainedItem.");
			this.lineArrowedX.Write(writer, "LineArrowedX.");
			this.lineArrowedY.Write(writer, "LineArrowedY.");

			GC.KeepAlive(this);
		}
		#endregion
		#region GetParameter
		/// <summary>
		/// パラメータを取得
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>取得できたか</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool GetParameter(string name, ref string value)
		{
			// 基底側
			if (base.GetParameter(name, ref value))
			{
				return true;
			}

			// Names that the base class resolves take priority, and only names it does not handle
			// reach the checks below.
			bool result = false;
			// Several keys carry the connecting type as a suffix; for a Duct port
			// "SizeCategory.Duct" matches, while "SizeCategory.Pipe" falls through and returns
			// false.
			string connectingTypeName = this.connectingType.ToString();

			if (name == "PenColor")
			{
				result = true;
				value = this.PenColor.ToString();
			}
			else if (name == "PenWidth")
			{
				result = true;
				value = this.PenWidth.ToString();
			}
			else if (name == "PenPattern")
			{
				result = true;
				value = this.PenPattern.ToString();
			}
			else if (name == "BasePoint")
			{
				result = true;
				value = this.BasePoint.ToString();
			}
			else if (name == "Normal")
			{
				result = true;
				// Normal is computed on demand from the two axes, so its text reflects the current
				// Vector and YVector.
				value = this.Normal.ToString();
			}
			else if (name == "Vector")
			{
				result = true;
				value = this.Vector.ToString();
			}
			else if (name == "ConnectTypeName.ElRack")
			{
				// The ElRack key matches whatever the connecting type is and returns the same
				// converted name as the suffixed key.
				result = true;
				value = this.ConnectTypeName;
			}
			else if (name == ("ConnectTypeName." + connectingTypeName))
			{
				result = true;
				value = this.ConnectTypeName;
			}
			else if (name == ("CanvasTypeName." + connectingTypeName))
			{
				result = true;
				value = this.CanvasTypeName;
			}
			else if (name == ("PurposeName." + connectingTypeName))
			{
				result = true;
				value = this.PurposeName;
			}
			else if (name == "PurposeName")
			{
				result = true;
				value = this.PurposeName;
			}
			else if (name == ("SizeCategory." + connectingTypeName))
			{
				result = true;
				value = this.SizeCategory;
			}
			else if (name == ("PipeTypeName." + connectingTypeName))
			{
				result = true;
				value = this.PipeTypeName;
			}
			else if (name == "InsertTypeName")
			{
				result = true;
				value = this.InsertTypeName;
			}
			else if (name == "InsertLength")
			{
				result = true;
				value = this.InsertLength.ToString();
			}
			else if (name == "Length")
			{
				result = true;
				value = this.Length.ToString();
			}
			else if (name == "FlowDirection")
			{
				result = true;
				// The enum makes a round trip through int before ToString, which gives the same
				// member name as calling ToString directly.
				int directionValue = (int)this.FlowDirection;
				value = ((PartsChainedItem.FlowDirections)directionValue).ToString();
			}
			else if (name == "ConnectScope")
			{
				result = true;
				int scopeValue = (int)this.ConnectScope;
				value = ((PartsChainedItem.ConnectScopes)scopeValue).ToString();
			}
			else if (
				name == "SizeList0" ||
				name == "SizeList0.Duct" ||
				name == "SizeList0.Ref2" ||
				name == "SizeList0.Ref3")
			{
				// All four key variants read the same index; the suffixes do not select different
				// lists.
				result = true;
				value = this.SizeList0.ToString();
			}
			else if (
				name == "SizeList1" ||
				name == "SizeList1.Duct" ||
				name == "SizeList1.Ref2" ||
				name == "SizeList1.Ref3")
			{
				result = true;
				value = this.SizeList1.ToString();
			}
			else if (
				name == "SizeList2" ||
				name == "SizeList2.Duct" ||
				name == "SizeList2.Ref2" ||
				name == "SizeList2.Ref3")
			{
				result = true;
				value = this.SizeList2.ToString();
			}
			// An unknown name leaves value as it was passed in and returns false.
			GC.KeepAlive(this);
			return result;
		}
		#endregion
		#region SetParameter
		/// <summary>
		/// パラメータを変更
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">パラメータ値</param>
		/// <returns>変更できたか</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SetParameter(string name, string value)
		{
			// 基底側
			if (base.SetParameter(name, value))
			{
				return true;
			}

			bool result = false;
			// The same suffix scheme applies here, but Normal, Vector and the unsuffixed
			// PurposeName, which GetParameter can read, fall through here and return false.
			string connectingTypeName = this.connectingType.ToString();

			if (name == "PenColor")
			{
				result = true;
				// Text is converted with StringConvert, and each property setter below still
				// applies its own unchanged-value check and Backup.
				this.PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				result = true;
				this.PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				result = true;
				this.PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "BasePoint")
			{
				result = true;
				// The text is parsed into a point before the BasePoint setter moves both lines.
				Point point = Point.Parse(value);
				this.BasePoint = point;
			}
			else if (name == "ConnectTypeName.ElRack")
			{
				result = true;
				this.ConnectTypeName = value;
			}
			else if (name == ("ConnectTypeName." + connectingTypeName))
			{
				result = true;
				this.ConnectTypeName = value;
			}
			else if (name == ("CanvasTypeName." + connectingTypeName))
			{
				result = true;
				this.CanvasTypeName = value;
			}
			else if (name == ("PurposeName." + connectingTypeName))
			{
				result = true;
				this.PurposeName = value;
			}
			else if (name == ("SizeCategory." + connectingTypeName))
			{
				result = true;
				this.SizeCategory = value;
			}
			else if (name == ("PipeTypeName." + connectingTypeName))
			{
				result = true;
				this.PipeTypeName = value;
			}
			else if (name == "InsertTypeName")
			{
				result = true;
				this.InsertTypeName = value;
			}
			else if (name == "InsertLength")
			{
				result = true;
				this.InsertLength = StringConvert.ToDouble(value);
			}
			else if (name == "Length")
			{
				result = true;
				this.Length = StringConvert.ToDouble(value);
			}
			else if (
				name == "SizeList0" ||
				name == "SizeList0.Duct" ||
				name == "SizeList0.Ref2" ||
				name == "SizeList0.Ref3")
			{
				result = true;
				this.SizeList0 = StringConvert.ToDouble(value);
			}
			else if (
				name == "SizeList1" ||
				name == "SizeList1.Duct" ||
				name == "SizeList1.Ref2" ||
				name == "SizeList1.Ref3")
			{
				result = true;
				this.SizeList1 = StringConvert.ToDouble(value);
			}
			else if (
				name == "SizeList2" ||
				name == "SizeList2.Duct" ||
				name == "SizeList2.Ref2" ||
				name == "SizeList2.Ref3")
			{
				result = true;
				this.SizeList2 = StringConvert.ToDouble(value);
			}
			else if (name == "FlowDirection")
			{
				result = true;
				this.FlowDirection = StringConvert.ToEnum<PartsChainedItem.FlowDirections>(value);
			}
			else if (name == "ConnectScope")
			{
				result = true;
				this.ConnectScope = StringConvert.ToEnum<PartsChainedItem.ConnectScopes>(value);
			}

			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region GetParameterNamesOfParameterLink
		/// <summary>
		/// パラメータリンクで使えるパラメータ名を配列で取得
		/// </summary>
		/// <returns>パラメータ名</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// The base list is extended with the pen and geometry names that parameter links may
			// use for this entity.
			StringCollection result = base.GetParameterNamesOfParameterLink();

			result.Add("Design.PenColor");
			result.Add("Design.PenWidth");
			result.Add("Design.PenPattern");

			result.Add("Geometry.BasePoint");
			result.Add("Geometry.CenterPoint");

			GC.KeepAlive(this);
			return result;
		}
		#endregion
		#region GetPropertyState

		/// <summary>
		/// プロパティの状態を取得
		/// </summary>
		/// <param name="propertyID">プロパティID</param>
		/// <returns>プロパティの状態</returns>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			// Only properties that the base class leaves Normal are refined; any stricter state
			// from the base is kept.
			PropertyState result = base.GetPropertyState(propertyID);
			if (result == PropertyState.Normal)
			{
				// Suffixed IDs use the current connecting type, for example
				// "Chained.SizeCategory.Pipe" for a pipe port.
				string connectTypeName = this.connectingType.ToString();

				if (propertyID == "Design.PenColor")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Design.PenWidth")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Design.PenPattern")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.Normal")
				{
					// Normal, Vector and the unsuffixed PurposeName get None, while the pen, base
					// point and chained attributes listed here become ReadOnly.
					result = PropertyState.None;
				}
				else if (propertyID == "Geometry.Vector")
				{
					result = PropertyState.None;
				}
				else if (propertyID == "Chained.PipeTypeName." + connectTypeName)
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Chained.PurposeName." + connectTypeName)
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Chained.PurposeName")
				{
					result = PropertyState.None;
				}
				else if (propertyID == "Chained.SizeCategory." + connectTypeName)
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Chained.ConnectTypeName.ElRack")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Chained.ConnectTypeName." + connectTypeName)
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Chained.CanvasTypeName." + connectTypeName)
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Chained.ConnectScope")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Chained.InsertTypeName")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Chained.InsertLength")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Chained.Length")
				{
					result = PropertyState.ReadOnly;
				}
				else if (propertyID == "Chained.FlowDirection")
				{
					result = PropertyState.ReadOnly;
				}
				else if (
					propertyID == "Chained.SizeList0" ||
					propertyID == "Chained.SizeList0.Duct" ||
					propertyID == "Chained.SizeList0.Ref2" ||
					propertyID == "Chained.SizeList0.Ref3")
				{
					result = PropertyState.ReadOnly;
				}
				else if (
					propertyID == "Chained.SizeList1" ||
					propertyID == "Chained.SizeList1.Duct" ||
					propertyID == "Chained.SizeList1.Ref2" ||
					propertyID == "Chained.SizeList1.Ref3")
				{
					result = PropertyState.ReadOnly;
				}
				else if (
					propertyID == "Chained.SizeList2" ||
					propertyID == "Chained.SizeList2.Duct" ||
					propertyID == "Chained.SizeList2.Ref2" ||
					propertyID == "Chained.SizeList2.Ref3")
				{
					result = PropertyState.ReadOnly;
				}
			}

			GC.KeepAlive(this);
			return result;
		}

		#endregion

		#region CreateDrawEntity
		/// <summary>
		/// 描画エンティティを作成
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>描画エンティティ</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// When the base builder returns no draw entity, the method returns null before adding
			// any port items.
			DrawEntity result = this.CreateBasicDrawEntity(drawingSurface);
			if (result == null)
			{
				return null;
			}

			// 最小チェックを無効
			result.DisableMinimumCheck = true;

			// ポイント描画
			if (
				drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.Facility &&
				drawingSurface.CreateDrawEntityMode != CreateDrawEntityMode.Hide &&
				drawingSurface.Type != DrawingSurfaceType.Tile1 &&
				drawingSurface.Type != DrawingSurfaceType.Library &&
				drawingSurface.Type != DrawingSurfaceType.LibraryMini)
			{
				// 方向を表示
				Point zVector = Point.ZVector * drawingSurface.TransformReverseMatrix;

				// 図面をモデルの+Xに向けた時に+Zとなる方向を取得。
				// 接続ポート方向が軸移動方向と平行の時は表示しない
				if (this.IsElectricWire() == false)
				{
					// The X arrow is drawn only when it is not parallel to the view's depth axis
					// and has non-zero length; a port pointing straight at the viewer would
					// collapse to a valvavan, and a zero vector has no direction to draw.
					if (zVector.IsParallel(this.lineArrowedX.Vector) == false &&
						Calc.IsNearZero(this.lineArrowedX.Vector.Length()) == false)
					{
						// 現在設定を退避
						LineArrowedPlane lineArrowedX = this.lineArrowedX;
						// The line's current length and normal are saved because drawing
						// overwrites them for a moment; they are restored right after the draw
						// items are added.
						double lineArrowedX_Length = lineArrowedX.Length;
						Point lineArrowedX_Normal = lineArrowedX.Normal;

						// 描画時は少し大きく
						double x_length = (5 / drawingSurface.TransformScale);
						// The arrow length is fixed in screen terms as 5 divided by
						// TransformScale, so at scale 2 the model length is 2.5 and the on-screen
						// size stays the same at any zoom.
						this.lineArrowedX.Length = x_length;

						// X方向の描画
						Matrix x_matrix = Matrix.RotationV(Point.Cross(zVector, this.lineArrowedX.Vector), 90);
						// The new normal is the direction turned 90 degrees about an axis
						// perpendicular to both the view direction and the port direction, so the
						// arrow's plane contains that axis, which lies across the screen.
						Point x_normal = this.lineArrowedX.Vector * x_matrix;
						this.lineArrowedX.Normal = x_normal;
						this.lineArrowedX.AddDrawItemsToDrawEntity(result, drawingSurface);

						// 設定を戻す
						this.lineArrowedX.Length = lineArrowedX_Length;
						this.lineArrowedX.Normal = lineArrowedX_Normal;
					}

					// 寸法系なら
					// 接続ポート方向が軸移動方向と平行の時は表示しない
					if (this.partsChainedItem.SizeType == PartsChainedItem.SizeTypes.Length &&
						zVector.IsParallel(this.lineArrowedY.Vector) == false &&
						Calc.IsNearZero(this.lineArrowedY.Vector.Length()) == false)
					{
						// 現在設定を退避
						LineArrowedPlane lineArrowedY = this.lineArrowedY;
						double lineArrowedY_Length = lineArrowedY.Length;
						Point lineArrowedY_Normal = lineArrowedY.Normal;

						// 描画時は少し大きく
						double y_length = (5 / drawingSurface.TransformScale) * 0.5;
						// The Y arrow is half the X length, 2.5 / TransformScale, for example 1.25
						// at scale 2, and is drawn only for Length size types.
						this.lineArrowedY.Length = y_length;

						// Y方向の描画
						Matrix y_matrix = Matrix.RotationV(Point.Cross(zVector, this.lineArrowedY.Vector), 90);
						Point y_normal = this.lineArrowedY.Vector * y_matrix;
						this.lineArrowedY.Normal = y_normal;
						this.lineArrowedY.AddDrawItemsToDrawEntity(result, drawingSurface);

						// 設定を戻す
						this.lineArrowedY.Length = lineArrowedY_Length;
						this.lineArrowedY.Normal = lineArrowedY_Normal;
					}
				}

				// 基準点を描画
				Point point = this.BasePoint;
				if (drawingSurface != null)
				{
					// The base point goes into surface space through the transform matrix and then
					// the scale, because the plus mark is a GDI item, while the primitives receive
					// the surface and transform themselves.
					point *= drawingSurface.TransformMatrix;
					point *= drawingSurface.TransformScale;
				}

				GdiPointItem gdiPointItem = new GdiPointItem();
				gdiPointItem.Hide = false;
				gdiPointItem.Point = point;
				gdiPointItem.Type = PointMark.Type.Plus;
				result.AddGdiItem(gdiPointItem);

				// 大きさを表示(寸法系)
				if (this.partsChainedItem.SizeType == PartsChainedItem.SizeTypes.Length)
				{
					// 長方形を描画
					Rectangle rectangle = new Rectangle();
					// For Length size types the outline is a rectangle centred on the base point,
					// with its normal along the port direction and its orientation taken from
					// YVector, using width SizeList0 and height SizeList1; missing sizes draw as
					// zero.
					Point rectanglePoint = this.BasePoint;
					rectangle.Shape.Center = rectanglePoint;
					Point rectangleNormal = this.Vector;
					rectangle.Shape.Normal = rectangleNormal;
					Point rectangleVector = this.YVector;
					rectangle.Shape.Vector = rectangleVector;
					rectangle.Shape.Width = this.SizeList0;
					rectangle.Shape.Height = this.SizeList1;
					rectangle.Paint = PaintFlags.None;
					rectangle.HL_NoneHideMesh = true;
					rectangle.HL_NoneGapHideMesh = true;
					rectangle.HL_NoneCrossLineMesh = true;
					rectangle.HL_NoneHideMeshInEntity = true;
					rectangle.HL_NoneCrossLineMeshInEntity = true;
					rectangle.HL_NoneHiddenLine = true;
					rectangle.HL_NotHiddenInEntity = true;
					rectangle.PenWidth = 1;
					rectangle.PenPattern = 21;
					rectangle.AddDrawItemsToDrawEntity(result, drawingSurface);
				}
				// 大きさを表示(サイズ系)
				else
				{
					// Categories are matched by exact string equality with the literals here; any
					// other category, including an empty one, falls through to the circle.
					string categoryRefrigerant = "冷媒ペア管系";
					if (this.SizeCategory == categoryRefrigerant)
					{
						// 楕円を描画
						Ellipse ellipseC = new Ellipse();
						Point ellipseCPoint = this.BasePoint;
						ellipseC.Shape.Center = ellipseCPoint;
						Point ellipseCNormal = this.Vector;
						ellipseC.Shape.Normal = ellipseCNormal;
						Point ellipseCVector = this.YVector;
						ellipseC.Shape.Vector = ellipseCVector;
						// For this category the ellipse has the mean of the two sizes as XRadius
						// and half the larger size as YRadius, so sizes 10 and 6 give XRadius 8
						// and YRadius 5.
						ellipseC.Shape.XRadius = (this.SizeList0 + this.SizeList1) * 0.5;
						ellipseC.Shape.YRadius = System.Math.Max(this.SizeList0, this.SizeList1) * 0.5;
						ellipseC.Paint = PaintFlags.None;
						ellipseC.HL_NoneHideMesh = true;
						ellipseC.HL_NoneGapHideMesh = true;
						ellipseC.HL_NoneCrossLineMesh = true;
						ellipseC.HL_NoneHideMeshInEntity = true;
						ellipseC.HL_NoneCrossLineMeshInEntity = true;
						ellipseC.HL_NoneHiddenLine = true;
						ellipseC.HL_NotHiddenInEntity = true;
						ellipseC.PenWidth = 1;
						ellipseC.PenPattern = 21;
						ellipseC.AddDrawItemsToDrawEntity(result, drawingSurface);
					}
					else
					{
						string categoryRefrigerant2 = "冷媒トリプル管系";
						if (this.SizeCategory == categoryRefrigerant2)
						{
							// The three sizes are ranked before the ellipse is built; with
							// SizeList0..2 = 10, 20, 15 the second branch picks large 20, middle
							// 15 and small 10.
							double largeSize = 0;
							double middleSize = 0;
							double smallSize = 0;

							// 値の大きさから小・中・大を判別
							if (this.SizeList0 > this.SizeList1 &&
								this.SizeList0 > this.SizeList2)
							{
								largeSize = this.SizeList0;

								if (this.SizeList1 > this.SizeList2)
								{
									middleSize = this.SizeList1;
									smallSize = this.SizeList2;
								}
								else
								{
									middleSize = this.SizeList2;
									smallSize = this.SizeList1;
								}
							}
							else if (
								this.SizeList1 > this.SizeList0 &&
								this.SizeList1 > this.SizeList2)
							{
								largeSize = this.SizeList1;

								if (this.SizeList0 > this.SizeList2)
								{
									middleSize = this.SizeList0;
									smallSize = this.SizeList2;
								}
								else
								{
									middleSize = this.SizeList2;
									smallSize = this.SizeList0;
								}
							}
							else
							{
								// Any case not caught by the two strict comparisons above lands
								// here with SizeList2 as the large size, including cases where
								// sizes tie.
								largeSize = this.SizeList2;

								if (this.SizeList0 > this.SizeList1)
								{
									middleSize = this.SizeList0;
									smallSize = this.SizeList1;
								}
								else
								{
									middleSize = this.SizeList1;
									smallSize = this.SizeList0;
								}
							}

							// 楕円を描画
							Ellipse EllipseR = new Ellipse();
							Point EllipseCR = this.BasePoint;
							EllipseR.Shape.Center = EllipseCR;
							Point EllipseNormalR = this.Vector;
							EllipseR.Shape.Normal = EllipseNormalR;
							Point EllipseVectorR = this.YVector;
							EllipseR.Shape.Vector = EllipseVectorR;
							// Each radius averages one smaller size with the largest, so for 10,
							// 20, 15 XRadius is (15 + 20) / 2 = 17.5 and YRadius is (10 + 20) / 2
							// = 15.
							EllipseR.Shape.XRadius = (middleSize + largeSize) * 0.5;
							EllipseR.Shape.YRadius = (smallSize + largeSize) * 0.5;
							EllipseR.Paint = PaintFlags.None;
							EllipseR.HL_NoneHideMesh = true;
							EllipseR.HL_NoneGapHideMesh = true;
							EllipseR.HL_NoneCrossLineMesh = true;
							EllipseR.HL_NoneHideMeshInEntity = true;
							EllipseR.HL_NoneCrossLineMeshInEntity = true;
							EllipseR.HL_NoneHiddenLine = true;
							EllipseR.HL_NotHiddenInEntity = true;
							EllipseR.PenWidth = 1;
							EllipseR.PenPattern = 21;
							EllipseR.AddDrawItemsToDrawEntity(result, drawingSurface);
						}
						else
						{
							// 円を描画-接続ポート
							Circle circle = new Circle();
							Point circlePoint = this.BasePoint;
							circle.Shape.Center = circlePoint;
							Point circleNormal = this.Vector;
							circle.Shape.Normal = circleNormal;
							Point circleVector = this.YVector;
							circle.Shape.Vector = circleVector;
							// SizeList0 is treated as a diameter, so a size of 20 draws a circle
							// of radius 10 facing along the port direction.
							circle.Shape.Radius = this.SizeList0 * 0.5;
							circle.Paint = PaintFlags.None;
							circle.HL_NoneHideMesh = true;
							circle.HL_NoneGapHideMesh = true;
							circle.HL_NoneCrossLineMesh = true;
							circle.HL_NoneHideMeshInEntity = true;
							circle.HL_NoneCrossLineMeshInEntity = true;
							circle.HL_NoneHiddenLine = true;
							circle.HL_NotHiddenInEntity = true;
							circle.PenWidth = 1;
							circle.PenPattern = 21;
							circle.AddDrawItemsToDrawEntity(result, drawingSurface);
						}
					}
				}
			}

			GC.KeepAlive(this);
			return result;
		}
		#endregion
		#region CreateSearchPoints
		/// <summary>
		/// 探索ポイント群を作成
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>探索ポイント群</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			// Only the base point can be found by search; the arrow tips add no search points.
			SearchPoints result = new SearchPoints();

			Point point = this.BasePoint;
			result.AddPoint("BasePoint", point, drawingSurface);

			GC.KeepAlive(this);
			return result;
		}
		#endregion
		#region CreateTrackers
		/// <summary>
		/// トラッカー群を作成
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>トラッカー群</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers result = new Trackers();

			// 方向を回転。電線の時は表示しない
			if (this.IsElectricWire() == false)
			{
				// The direction is taken into surface space to decide whether it can give an
				// on-screen rotation angle.
				Matrix matrixV = drawingSurface.TransformMatrix;
				Point vector = (this.Vector * matrixV) * drawingSurface.TransformScale;

				// A direction along screen Z has no usable angle in the XY plane, so YVector is
				// tried next; when both are parallel to Z no rotate tracker is added.
				if (vector.IsParallel(Point.ZVector) == false)
				{
					// 回転トラッカー
					Point rotatePoint = this.BasePoint;
					// The rotate tracker sits on the base point, and its starting angle is the XY
					// angle of the projected direction.
					Tracker rotateTracker = base.CreateRotateTracker(drawingSurface, rotatePoint, vector.AngleXY());
					result.Add(rotateTracker);
				}
				else
				{
					// Z方向の時、Y軸を参照
					Matrix matrixY = drawingSurface.TransformMatrix;
					Point yVector = (this.YVector * matrixY) * drawingSurface.TransformScale;

					if (yVector.IsParallel(Point.ZVector) == false)
					{
						// 回転トラッカー
						Point rotatePoint = this.BasePoint;
						Tracker rotateTracker = base.CreateRotateTracker(drawingSurface, rotatePoint, yVector.AngleXY());
						result.Add(rotateTracker);
					}
				}
			}

			// 移動トラッカー
			Point point = this.BasePoint;
			// A move tracker at the base point is added for every port type, including electric
			// wires, which get no rotate tracker.
			Tracker tracker = base.CreateMoveTracker(drawingSurface, point);
			result.Add(tracker);

			GC.KeepAlive(this);
			return result;
		}
		#endregion
		#region CreateHiddenEntity
		/// <summary>
		/// 仮想描画エンティティを作成
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="gap">隠線間隔</param>
		/// <returns></returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// 隠線対象としない。。
			return null;
		}
		#endregion

		#region GetBoundingBox
		/// <summary>
		/// バウンディングボックスを取得
		/// </summary>
		/// <returns></returns>
		public override Box GetBoundingBox()
		{
			// Only the X line defines the bounding box; the Y arrow and the size outline are not
			// included.
			Box result = this.lineArrowedX.GetBoundingBox();
			GC.KeepAlive(this);
			return result;
		}
		#endregion
		#region IntersectsViewportClipBox
		/// <summary>
		/// クリップボックスと交差しているか
		/// </summary>
		/// <param name="clipBox"></param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// The clip test uses the base point alone, so a port counts as inside when that point
			// lies within the clip box, whatever its arrows reach.
			bool result = clipBox.Intersects(this.BasePoint);
			GC.KeepAlive(this);
			return result;
		}
		#endregion

		#region IsNearShapeForOverlapEntity
		/// <summary>
		/// 形状的に同じ位置にあるエンティティであるか
		/// 
		/// 移動元と移動先に同じものを配置した時に消去するかを判定する材料を使う。
		/// 
		/// 元々の形状に対して一致していれば、
		/// プロパティに差異があったとしても同じエンティティとして処理してしまう。
		/// </summary>
		/// <param name="dbEntity">dbEntity</param>
		/// <returns></returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			// An entity that is not a port is never treated as overlapping.
			PartsConnectingPort entity = dbEntity as PartsConnectingPort;
			if (entity == null)
			{
				return false;
			}

			// ビューポート
			if (this.ViewportName != entity.ViewportName)
			{
				GC.KeepAlive(this);
				return false;
			}


			// ポイント位置
			if (this.Vector.IsNear(entity.Vector) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.Normal.IsNear(entity.Normal) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.YVector.IsNear(entity.YVector) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 接続タイプ
			if (this.connectingType != entity.connectingType)
			{
				return false;
			}

			// 自身
			PartsChainedItem singMe = this.PartsChainedItem;

			// An external entity is compared at its placed position: the point of the object
			// returned by Clone is offset by ExternalBasePoint, and this port's own item is not
			// modified.
			if(this.IsExternal == true)
			{
				singMe = singMe.Clone();
				singMe.Point += this.ExternalBasePoint;
			}

			// 相手
			PartsChainedItem target = entity.PartsChainedItem;

			if (entity.IsExternal == true)
			{
				target = target.Clone();
				target.Point += entity.ExternalBasePoint;
			}

			// パーツチェーン移動先データ
			if (singMe.IsNearPartsChainedItem(target) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 自身
			Primitive singLineArrowedX = this.lineArrowedX;

			// Each line gets the same offset on a clone before the primitive-level comparison, so
			// an external port and a local port at the same placed position can match.
			if(this.IsExternal == true)
			{
				singLineArrowedX = singLineArrowedX.Clone();
				singLineArrowedX.Move(this.ExternalBasePoint);
			}

			// 相手
			Primitive lineArrowedX = entity.lineArrowedX;

			if(entity.IsExternal == true)
			{
				lineArrowedX = lineArrowedX.Clone();
				lineArrowedX.Move(entity.ExternalBasePoint);
			}

			// 線-X
			if (singLineArrowedX.IsNearPrimitiveForOverlapEntity(lineArrowedX) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			// 自身
			Primitive singLineArrowedY = this.lineArrowedY;

			if(this.IsExternal == true)
			{
				singLineArrowedY = singLineArrowedY.Clone();
				singLineArrowedY.Move(this.ExternalBasePoint);
			}

			// 相手
			Primitive lineArrowedY = entity.lineArrowedY;

			if(entity.IsExternal == true)
			{
				lineArrowedY = lineArrowedY.Clone();
				lineArrowedY.Move(entity.ExternalBasePoint);
			}

			// 線-Y
			if (singLineArrowedY.IsNearPrimitiveForOverlapEntity(lineArrowedY) == false)
			{
				GC.KeepAlive(this);
				return false;
			}

			// Reaching this point means the viewport, all three axes, the connecting type, the
			// chained item and both lines agree, even if other properties differ.
			return true;
		}
		#endregion

		#region Move
		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="arg">MoveArg</param>
		public virtual void Move(MoveArg arg)
		{
			// Backup comes first, then both lines shift by the same vector so they keep a shared
			// base point.
			this.Backup();

			this.lineArrowedX.Move(arg.MoveVector);
			this.lineArrowedY.Move(arg.MoveVector);

			GC.KeepAlive(this);
		}
		#endregion
		#region Rotate
		/// <summary>
		/// 回転
		/// </summary>
		/// <param name="arg">RotateArg</param>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();
			// Rotation is about arg.BasePoint: shift to the origin, rotate, shift back; with base
			// point (1,0,0) and a 90-degree turn about Z, a port at (2,0,0) becomes (1,0,0), then
			// (0,1,0), and ends at (1,1,0).
			this.lineArrowedX.Move(-arg.BasePoint);
			this.lineArrowedX.Rotate(arg.RotateMatrix);
			this.lineArrowedX.Move(arg.BasePoint);

			this.lineArrowedY.Move(-arg.BasePoint);
			this.lineArrowedY.Rotate(arg.RotateMatrix);
			this.lineArrowedY.Move(arg.BasePoint);

			GC.KeepAlive(this);
		}
		#endregion
		#region Scale
		/// <summary>
		/// 拡大
		/// </summary>
		/// <param name="arg">ScaleArg</param>
		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();
			// Scaling follows the same shift, transform and shift-back pattern, so arg.BasePoint
			// stays fixed; with factor 2 about (1,0,0), a port at (2,0,0) goes to (3,0,0).
			this.lineArrowedX.Move(-arg.BasePoint);
			this.lineArrowedX.Scale(arg.Scale);
			this.lineArrowedX.Move(arg.BasePoint);

			this.lineArrowedY.Move(-arg.BasePoint);
			this.lineArrowedY.Scale(arg.Scale);
			this.lineArrowedY.Move(arg.BasePoint);

			GC.KeepAlive(this);
		}
		#endregion
		#region Reverse
		/// <summary>
		/// 反転
		/// </summary>
		/// <param name="arg">ReverseArg</param>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();
			// Mirroring also happens about arg.BasePoint; the three flags choose which axes are
			// reversed, and both lines receive the same flags.
			this.lineArrowedX.Move(-arg.BasePoint);
			this.lineArrowedX.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.lineArrowedX.Move(arg.BasePoint);

			this.lineArrowedY.Move(-arg.BasePoint);
			this.lineArrowedY.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.lineArrowedY.Move(arg.BasePoint);

			GC.KeepAlive(this);
		}
		#endregion

		#region CreatePrimitiveList
		/// <summary>
		/// プリミティブリストを作成
		/// </summary>
		/// <returns>プリミティブリスト</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList result = new PrimitiveList();

			// An electric wire port contributes a single point primitive at the base point,
			// matching its drawing without arrows; other types contribute the results of each
			// line's Clone.
			if (this.IsElectricWire() == true)
			{
				ValleLia.Primitives.Point point = new ValleLia.Primitives.Point();
				Point location = this.BasePoint;
				point.Location = location;
				result.Add(point);
			}
			else
			{
				result.Add(this.lineArrowedX.Clone());
				result.Add(this.lineArrowedY.Clone());
			}

			GC.KeepAlive(this);
			return result;
		}
		#endregion
		#region PrimitiveHL_Flags
		/// <summary>
		/// プリミティブ単位での座標モニタ用 保存フラグ
		/// </summary>
		public virtual UInt16 PrimitiveHL_Flags
		{
			get
			{
				// The flags are read from the X line; the setter writes both lines after Backup,
				// and only when the value differs.
				UInt16 result = this.lineArrowedX.HL_Flags;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (this.PrimitiveHL_Flags != value)
				{
					this.Backup();
					this.lineArrowedX.HL_Flags = value;
					this.lineArrowedY.HL_Flags = value;
				}

				GC.KeepAlive(this);
			}
		}
		#endregion

		#region パーツチェーン

		/// <summary>
		/// パーツチェーン
		/// </summary>
		private PartsChainedItem partsChainedItem;

		#endregion

		#region 線

		/// <summary>
		/// 線-X
		/// </summary>
		private LineArrowedPlane lineArrowedX;

		/// <summary>
		/// 線-Y
		/// </summary>
		private LineArrowedPlane lineArrowedY;

		#endregion

		#region 接続タイプ

		/// <summary>
		/// 接続タイプ
		/// </summary>
		private ConnectingTypes connectingType;

		#endregion
	}
	#endregion


}
