/*
 * Models a search-point marker as one point primitive that holds pen values, mark type, location
 * and HL_Flags. Setters compare first and call Backup only on change. Move, rotate, scale and
 * reverse each call Backup and then transform the primitive about the given base point. Read and
 * Write hand all primitive data to the primitive itself with an empty key prefix. Drawing is
 * skipped for some creation modes and surface types, while search points, trackers, bounds and
 * overlap checks always use the location.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.InteropServices;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Entities;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	///  探索点設備線図記号
	/// </summary>
	[Serializable]
	public class DesignSymbolSearchPoint : CommonEntity, IMove, IScale, IReverse, IRotate, ICreatePrimitiveList, IPrimitiveHL_Flags
	{
		// private field

		private ValleLia.Primitives.Point primitive;

		// public constructor
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DesignSymbolSearchPoint()
		{
			// Mark type and pen values keep the primitive's defaults. No mark type is set here.
			this.primitive = new ValleLia.Primitives.Point();
		}

		// public property

		/// <summary>ペンカラーを取得/設定する</summary>
		/// <value>ペンカラー</value>
		public override short PenColor
		{
			get
			{
				return this.primitive.PenColor;
			}
			set
			{
				// The pen setters compare first, so an unchanged value never reaches Backup.
				if(this.primitive.PenColor != value)
				{
					this.Backup();
					this.primitive.PenColor = value;
				}
			}
		}

		/// <summary>ペン幅を取得/設定する</summary>
		/// <value>ペン幅</value>
		public override short PenWidth
		{
			get
			{
				return this.primitive.PenWidth;
			}
			set
			{
				if(this.primitive.PenWidth != value)
				{
					this.Backup();
					this.primitive.PenWidth = value;
				}
			}
		}

		/// <summary>ペンの点線模様を取得/設定する</summary>
		/// <value>ペン模様</value>
		/// <seealso cref="ValleLia.Primitives.Line">Line</seealso>
		/// <include file='ShareDocument.xml' path='der/define[@name="Design.PenPattern"]'/>
		public override short PenPattern
		{
			get
			{
				return this.primitive.PenPattern;
			}
			set
			{
				if(this.primitive.PenPattern != value)
				{
					this.Backup();
					this.primitive.PenPattern = value;
				}
			}
		}

		/// <summary>点を取得する</summary>
		/// <value>点</value>
		/// <seealso cref="ValleLia.Primitives.Point.Location">Point.Location</seealso>
		public Point Location
		{
			get
			{
				return this.primitive.Location;
			}
			set
			{
				// Location and BasePoint both address the primitive's location, and either setter
				// returns early on an equal value.
				if(this.primitive.Location == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.primitive.Location = value;
			}
		}

		/// <summary>基点マークタイプを取得/設定する</summary>
		/// <value>マークタイプ</value>
		/// <since>10.3.0.0</since>
		/// <seealso cref="ValleLia.Primitives.Point.Type">Point.Type</seealso>
		public PointMark.Type Type
		{
			get
			{
				return this.primitive.Type;
			}
			set
			{
				// The mark type is also compared in IsNearShapeForOverlapEntity, so changing it
				// affects overlap detection.
				if(this.primitive.Type != value)
				{
					this.Backup();
					this.primitive.Type = value;
				}
			}
		}

		// override property

		/// <summary>基点を取得する</summary>
		/// <value>点</value>
		/// <seealso cref="ValleLia.Primitives.Point.Location">Point.Location</seealso>
		public override Point BasePoint
		{
			get
			{
				return this.primitive.Location;
			}
			set
			{
				if(this.BasePoint == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.primitive.Location = value;
			}
		}

		/// <summary>エンティティタイプ名を取得する</summary>
		/// <value>エンティティタイプ文字列</value>
		public override string EntityType
		{
			get { return "Facility.DesignSymbolSearchPoint.DesignSymbolSearchPoint"; }
		}

		// override method

		/// <summary>複写する</summary>
		/// <returns>複写先のエンティティ</returns>
		public override DbEntity Clone()
		{
			DesignSymbolSearchPoint destEntity = new DesignSymbolSearchPoint();
			destEntity.Copy(this);
			return destEntity;
		}

		/// <summary>ソースのエンティティを複写する</summary>
		/// <param name="sourceEntity">複写元のエンティティ</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			DesignSymbolSearchPoint source = sourceEntity as DesignSymbolSearchPoint;
			if(source != null)
			{ 
				// Primitive data is copied only from another search-point entity. The base fields
				// are copied in every case.
				this.primitive.Copy(source.primitive); 
			}
			GC.KeepAlive(this);
		}

		/// <summary>読込む</summary>
		/// <param name="reader">DictionaryReader</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			// The primitive reads its own keys with an empty prefix, so stored names are exactly
			// the ones the primitive uses.
			this.primitive.Read(reader, "");
			GC.KeepAlive(this);
		}

		/// <summary>書込む</summary>
		/// <param name="writer">DictionaryWriter</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			// Writes with the same empty prefix Read uses, so the two stay symmetric.
			this.primitive.Write(writer, "");
			GC.KeepAlive(this);
		}

		/// <summary>パラメータを取得する</summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">値</param>
		[
			return:MarshalAs(UnmanagedType.U1)
		]
		public override bool GetParameter(string name, ref string value)
		{
			if(base.GetParameter(name, ref value) == true)
			{
				return true;
			}
			// The name is normalised through StringConvert.GetParameterName before matching.
			// SetParameter compares the raw name instead.
			string parameterName = StringConvert.GetParameterName(name);
			if(parameterName == "PenColor")
			{
				short penColor = this.PenColor;
				value = ((short)penColor).ToString();
			}
			else if(parameterName == "PenWidth")
			{
				short penWidth = this.PenWidth;
				value = ((short)penWidth).ToString();
			}
			else if(parameterName == "PenPattern")
			{
				short penPattern = this.PenPattern;
				value = ((short)penPattern).ToString();
			}
			else if(parameterName == "PointType")
			{
				// Reports the mark type by its enum member name.
				int type = (int)Type;
				value = ((PointMark.Type)type).ToString();
			}
			else if(parameterName == "BasePoint")
			{
				Point basePoint = this.BasePoint;
				value = basePoint.ToString();
			}
			else if(parameterName == "CenterPoint")
			{
				// CenterPoint is an alias that reports the same location as BasePoint.
				Point basePoint = this.BasePoint;
				value = basePoint.ToString();
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			// Reached only when one of the branches above matched.
			return true;
		}

		/// <summary>パラメータを設定する</summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">値</param>
		[
			return:MarshalAs(UnmanagedType.U1)
		]
		public override bool SetParameter(string name, string value)
		{
			if(base.SetParameter(name, value) == true)
			{
				return true;
			}

			if(name == "PenColor")
			{
				// Pen values are parsed as unsigned 16-bit numbers and cast to short. For example,
				// "65535" becomes -1 after the cast.
				short penColor = (short)StringConvert.ToUInt16(value);
				this.PenColor = penColor;
			}
			else if(name == "PenWidth")
			{
				short penWidth = (short)StringConvert.ToUInt16(value);
				this.PenWidth = penWidth;
			}
			else if(name == "PenPattern")
			{
				short penPattern = (short)StringConvert.ToUInt16(value);
				this.PenPattern = penPattern;
			}
			else if(name == "PointType")
			{
				// The text is converted through StringConvert.ToEnum, and the Type setter calls
				// Backup only on a real change.
				PointMark.Type type = StringConvert.ToEnum<PointMark.Type>(value);
				this.Type = type; 
			}
			else if(name == "BasePoint")
			{
				Point point = Point.Parse(value);
				this.BasePoint = point;
			}
			else if(name == "CenterPoint")
			{
				// CenterPoint sets the same location as BasePoint.
				Point point = Point.Parse(value);
				this.BasePoint = point;
			}
			else
			{
				// Unknown names return false and leave the entity unchanged.
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>パラメータの検査を行う</summary>
		/// <param name="errs">エラーメッセージのリストを格納するコレクション</param>
		/// <returns>かならず真</returns>
		/// <remarks>
		///  このエンティティでは何も検査しない
		/// </remarks>
		[
			return:MarshalAs(UnmanagedType.U1)
		]
		public override bool CheckParameters(StringCollection errs)
		{
			// No checks are made, and the result is always true.
			return true;
		}

		/// <summary>パラメータ名の StringCollection を取得する</summary>
		/// <returns>パラメータ名の StringCollection</returns>
		/// <remarks>GetParameterNamesOfParameterLink 設定用でプロパティ呼び出し可能でプロパティがnullでない</remarks>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// This list offers Geometry.CenterPoint, while GetPropertyIDs offers
			// Geometry.BasePoint. Both reach the same location.
			StringCollection ret = base.GetParameterNamesOfParameterLink();
			ret.Add("Design.PenColor");
			ret.Add("Design.PenWidth");
			ret.Add("Design.PenPattern");
			ret.Add("Shape.PointType");
			ret.Add("Geometry.CenterPoint");

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>プロパティID取得用のメソッドになる</summary>
		/// <param name="arg">プロパティID取得用の引数</param>
		/// <returns>プロパティID</returns>
		/// <remarks>呼び出すと各派生エンティティのプロパティIDが返ります</remarks>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection ret = base.GetPropertyIDs(arg);
			ret.Add("Design.PenColor");
			ret.Add("Design.PenWidth");
			ret.Add("Design.PenPattern");
			ret.Add("Shape.PointType");
			ret.Add("Geometry.BasePoint");

			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>プロパティの状態を取得する</summary>
		/// <param name="propertyID">プロパティ名</param>
		/// <returns>プロパティの状態</returns>
		public override DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			DbEntity.PropertyState state = base.GetPropertyState(propertyID);
			// This class's IDs are marked Normal only when the base returns None. Any other state
			// passes through.
			if(state == DbEntity.PropertyState.None)
			{
				if(propertyID == "Design.PenColor")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if(propertyID == "Design.PenWidth")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if(propertyID == "Design.PenPattern")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if(propertyID == "Shape.PointType")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
				else if(propertyID == "Geometry.BasePoint")
				{
					state = ValleLia.Databases.DbEntity.PropertyState.Normal;
				}
			}
			GC.KeepAlive(this);
			return state;
		}

		/// <summary>描画エンティティを作成する</summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>描画エンティティ</returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			DrawEntity drawEntity = this.CreateBasicDrawEntity(drawingSurface);
			if(drawEntity == null)
			{
				return null;
			}
			drawEntity.DisableMinimumCheck = true;
			// For LPL and ENUM_AOA creation modes, and for Greek, Browser and Dxf surfaces, the
			// draw entity comes back with no items, so the marker is not drawn there.
			if((drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.LPL) ||
				(drawingSurface.CreateDrawEntityMode == CreateDrawEntityMode.ENUM_AOA) ||
				(drawingSurface.Type == DrawingSurfaceType.Greek) ||
				(drawingSurface.Type == DrawingSurfaceType.Browser) ||
				(drawingSurface.Type == DrawingSurfaceType.Dxf)
				)
			{
				GC.KeepAlive(this);
				return drawEntity;
			}
			// In check mode a recoloured clone is drawn and the stored pen colour is left
			// unchanged.
			if (this.CheckMode == true)
			{
				Primitive drawPrimitive = this.primitive.Clone();
				Color checkColor = this.GetDisplayCheckColor();
				drawPrimitive.SetPenColor(checkColor);
				drawPrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			else
			{
				this.primitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			GC.KeepAlive(this);
			return drawEntity;
		}

		/// <summary>探索点を作成する</summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>探索点</returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints searchPoints = new SearchPoints();
			Point point = this.BasePoint;
			// The single search point is named "CenterPoint".
			searchPoints.AddPoint("CenterPoint", point, drawingSurface);
			GC.KeepAlive(this);
			return searchPoints;
		}

		/// <summary>ドラッグ用トラッカーを作成する</summary>
		/// <param name="drawingSurface">描画面</param>
		/// <remarks>ドラッグ用トラッカーが１つ作成されます</remarks>
		/// <returns>ドラッグ用トラッカー</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();

			// Exactly one move tracker is created, at the primitive's location, and added as
			// returned.
			Tracker tracker = this.CreateMoveTracker(drawingSurface, this.primitive.Location);
			trackers.Add(tracker);
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>隠エンティティを作成する</summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="gap">余白</param>
		/// <returns>null</returns>
		/// <remarks>基点マークもコンストラクションラインも作成しない</remarks>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			// This entity never produces a hidden entity.
			return null;
		}

		/// <summary>バウンダリーを取得する</summary>
		/// <returns>バウンダリー</returns>
		public override Box GetBoundingBox()
		{
			// The bounds come from the primitive alone.
			Box box = this.primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return box;
		}

		/// <summary>指定されたクリップ矩形に含まれたならば真となる</summary>
		/// <param name="clipBox">クリップ矩形</param>
		/// <returns>指定されたクリップ矩形に含まれたならば真</returns>
		[
			return:MarshalAs(UnmanagedType.U1)
		]
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			// Tests only the location against the clip box.
			bool ret = clipBox.Intersects(this.primitive.Location);
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>指定されたエンティティが近いかどうか調べる</summary>
		/// <param name="dbEntity">対象のエンティティ</param>
		/// <returns>近いかどうかによって真偽値が返される</returns>
		[
			return:MarshalAs(UnmanagedType.U1)
		]
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			// A match requires the same entity type, the same viewport name, nearby primitives and
			// the same mark type. The mark type is checked only after proximity has passed.
			DesignSymbolSearchPoint designSymbolSearchPoint = dbEntity as DesignSymbolSearchPoint;
			if(designSymbolSearchPoint == null)
			{
				return false;
			}
			if(this.ViewportName != designSymbolSearchPoint.ViewportName)
			{
				GC.KeepAlive(this);
				return false;
			}
			// An external entity is compared through a clone shifted by its ExternalBasePoint, so
			// the stored primitive is never moved.
			Primitive thisPoint = this.primitive;
			if (this.IsExternal == true)
			{
				thisPoint = thisPoint.Clone();
				Point externalBasePoint = this.ExternalBasePoint;
				thisPoint.Move(externalBasePoint);
			}
			Primitive thatPoint = designSymbolSearchPoint.primitive;
			if (designSymbolSearchPoint.IsExternal == true)
			{
				thatPoint = thatPoint.Clone();
				Point externalBasePoint = designSymbolSearchPoint.ExternalBasePoint;
				thatPoint.Move(externalBasePoint);
			}
			if(thisPoint.IsNearPrimitiveForOverlapEntity(thatPoint) == false)
			{
				GC.KeepAlive(this);
				return false;
			}
			if(this.Type != designSymbolSearchPoint.Type)
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>移動する</summary>
		/// <param name="arg">移動の引数</param>
		public virtual void Move(MoveArg arg)
		{
			this.Backup();
			this.primitive.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		/// <summary>回転する</summary>
		/// <param name="arg">回転の引数</param>
		public virtual void Rotate(RotateArg arg)
		{
			// Rotates about arg.BasePoint by shifting the base to the origin, rotating, then
			// shifting back.
			this.Backup();
			Point minusBasePoint = -arg.BasePoint;
			this.primitive.Move(minusBasePoint);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>拡大縮小する</summary>
		/// <param name="arg">拡大縮小の引数</param>
		public virtual void Scale(ScaleArg arg)
		{
			// Scales about arg.BasePoint. For example, with base (2,0), a uniform factor of 3 and
			// location (3,0), the point shifts to (1,0), scales to (3,0) and returns to (5,0).
			this.Backup();
			Point minusBasePoint = -arg.BasePoint;
			this.primitive.Move(minusBasePoint);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>反転する</summary>
		/// <param name="arg">反転の引数</param>
		public virtual void Reverse(ReverseArg arg)
		{
			// Mirrors about arg.BasePoint on each axis whose flag is set.
			this.Backup();
			Point minusBasePoint = -arg.BasePoint;
			this.primitive.Move(minusBasePoint);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>プリミティブのリストを作成する</summary>
		/// <returns>プリミティブのリスト</returns>
		/// <remarks>作成されたプリミティブは後に取り出し用目印をつけて統合エンティティを分解して作成されるライン、アーク、ポイントのいずれか</remarks>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList primitiveList = new PrimitiveList();

			// The list holds one clone, so callers can change it without affecting this entity.
			primitiveList.Add(this.primitive.Clone());

			GC.KeepAlive(this);
			return primitiveList;
		}

		/// <summary>プリミティブのHL_Flagsプロパティ</summary>
		/// <value>整数値</value>
		/// <remarks>交点が幾つかなどの任意用途で使用できます</remarks>
		/// <since>10.1.0.0</since>
		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				// Passes through the primitive's HL_Flags value.
				ushort value = this.primitive.HL_Flags;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				// Backup runs only when the flag value actually changes.
				if (this.PrimitiveHL_Flags != value)
				{
					this.Backup();
					this.primitive.HL_Flags = value;
				}
				GC.KeepAlive(this);
			}
		}

	}
}
