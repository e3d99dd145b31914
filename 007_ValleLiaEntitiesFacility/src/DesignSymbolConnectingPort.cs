/*
 * Models a connecting-port marker as one point primitive plus a port kind of Pipe, Duct or
 * Electric. Pen, position and geometry changes all act on that primitive, and each setter calls
 * Backup before writing, but only when the value really changes. Read and Write persist pen
 * values, location and kind under flat keys, and Read falls back to "Point."-prefixed keys.
 * GetParameter and SetParameter expose the same values by name to the generic property code, as do
 * the property-ID lists. Drawing, search points, trackers, bounds, clip tests and overlap tests
 * are all taken from the primitive.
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
	///  メクラ配管ポート設備線図記号
	/// </summary>
	/// <include file='ShareDocument.xml' path='der/define[@name="Entities.DesignSymbolConnectingPort"]'/>
	/// <include file='ShareDocument.xml' path='der/define[@name="Entities.RotatePoint"]'/>
	/// <include file='ShareDocument.xml' path='der/define[@name="Entities.RevisePointCenter"]'/>
	/// <include file='ShareDocument.xml' path='der/define[@name="Example.CreateDraw1.Entity"]'/>
	/// <include file='ShareDocument.xml' path='der/define[@name="Example.CreateDraw1.File"]'/>
	[Serializable]
	public class DesignSymbolConnectingPort : CommonEntity, IMove, IRotate, IReverse, ICreatePrimitiveList
	{
		// private field

		private bool isPipe;
		/// <summary>
		/// Holds the port kind. IsPipe, IsElectric, PortType and PortTypeText read it, and it is
		/// written under "PortTypeFlag". The separate isPipe field only decides the kind during
		/// Read, and only when no "PortTypeFlag" entry is present.
		/// </summary>
		private PortTypeFlags portTypeflag;
		/// <summary>
		/// The single primitive that carries location, pen colour, width, pattern and mark type.
		/// Copy fills this existing instance rather than replacing it, so each entity keeps its own
		/// primitive.
		/// </summary>
		private ValleLia.Primitives.Point point;

		// public getter/setter property

		/// <summary>
		/// 位置を取得/設定する
		/// </summary>
		/// <value>位置</value>
		/// <include file='ShareDocument.xml' path='der/define[@name="Source.Entity.Point"]'/>
		public Point Point
		{
			get { return this.point.Location; }
			set 
			{
				// Assigning an equal location returns early, so a no-op assignment records no
				// Backup.
				if(this.Point == value)
				{
					GC.KeepAlive(this);
					return;
				}
				this.Backup();
				this.point.Location = value;
			}
		}

		// public property

		/// <summary>
		///  点を取得する
		/// </summary>
		///   <value>点</value>
		public override Point BasePoint
		{
			// BasePoint is an alias of Point. Both setters share the same equality check and
			// Backup.
			get { return this.Point; }
			set { this.Point = value; }
		}

		/// <summary>
		///  スプールポートマークなら真
		/// </summary>
		/// <remarks>true=スプールポートマーク</remarks>
		public bool IsPipe
		{
			// The result is computed from PortTypeFlag, not from the isPipe field.
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (this.PortTypeFlag == PortTypeFlags.Pipe); }
		}
		/// <summary>
		///  電気配線ポートマークなら真
		/// </summary>
		/// <remarks>true=電気配線ポートマーク</remarks>
		public bool IsElectric
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return (this.PortTypeFlag == PortTypeFlags.Electric); }
		}

		/// <summary>
		///  ポートのタイプを文字列を取得する
		/// </summary>
		/// <value>タイプ文字列</value>
		/// <remarks>パイプならば"配管"
		/// 電気ならば"電気"
		///  他は"ダクト"</remarks>
		/// <since>10.0.0.30</since>
		public string PortType
		{
			get
			{
				// Any flag that is neither Pipe nor Electric falls through to the duct text. These
				// strings are fixed; PortTypeText returns the translated versions.
				if(this.IsPipe)
				{
					return "配管";
				}
				else if(this.IsElectric)
				{
					return "電気";
				}
				else
				{
					return "ダクト";
				}
			}
		}

		/// <summary>ポートタイプを取得/設定する</summary>
		/// <value>ポートタイプ</value>
		/// <since>11.2.0.0</since>
		public PortTypeFlags PortTypeFlag
		{
			get { return this.portTypeflag; }
			set
			{
				// Backup runs only when the kind actually changes. Assigning the current kind is a
				// no-op.
				if (this.portTypeflag != value)
				{
					this.Backup();
					this.portTypeflag = value;
				}
			}
		}

		/// <summary>
		///  ポートのタイプを翻訳済み文字列を取得する
		/// </summary>
		/// <value>タイプ文字列</value>
		/// <remarks>パイプならば"配管"
		/// 電気ならば"電気"
		///  他は"ダクト"</remarks>
		/// <since>11.1.0.0</since>
		public string PortTypeText
		{
			get
			{
				// Uses the same three-way choice as PortType, but looks each key up through
				// GetLanguageTranslateText. The result can be null when the translation list is
				// missing.
				if(this.IsPipe)
				{
					return this.GetLanguageTranslateText("Facility.DesignSymbolConnectingPort.PortType.Pipe");
				}
				else if(this.IsElectric)
				{
					return this.GetLanguageTranslateText("Facility.DesignSymbolConnectingPort.PortType.Electric");
				}
				else
				{
					return this.GetLanguageTranslateText("Facility.DesignSymbolConnectingPort.PortType.Duct");
				}
			}
		}

		/// <summary>ポートの色を変更する</summary>
		/// <value>ポートの色</value>
		/// <since>11.2.0.0</since>
		public override short PenColor
		{
			get { return this.point.PenColor; }
			set
			{
				// PenColor, PenWidth and PenPattern share one pattern: compare, call Backup, then
				// write into the primitive. An unchanged value never reaches Backup.
				if (this.PenColor != value)
				{
					this.Backup();
					this.point.PenColor = value;
				}
			}
		}

		/// <summary>ポートの線幅を変更する</summary>
		/// <value>ポートの線幅</value>
		/// <since>11.2.0.0</since>
		public override short PenWidth
		{
			get { return this.point.PenWidth; }
			set
			{
				if (this.PenWidth != value)
				{
					this.Backup();
					this.point.PenWidth = value;
				}
			}
		}

		/// <summary>ポートの線種を変更する</summary>
		/// <value>ポートの線種</value>
		/// <since>11.2.0.0</since>
		public override short PenPattern
		{
			get { return this.point.PenPattern; }
			set
			{
				if (this.PenPattern != value)
				{
					this.Backup();
					this.point.PenPattern = value;
				}
			}
		}

		/// <summary>
		/// Finds the "PartsTranslate" value list for the application's default parts-tree language
		/// and returns the entry for the given key. If that list is absent it returns null at once
		/// and does not look the key up.
		/// </summary>
		private string GetLanguageTranslateText(string name)
		{
			SpotPartsTreeLanguage language = Application.SpotPartsTreeDefaultLanguage;
			ValueList valueList = Application.get_ValueLists(language)["PartsTranslate"];
			if (valueList == null)
			{
				GC.KeepAlive(this);
				return null;
			}
			string ret = valueList.get_ValueOfName(name);
			GC.KeepAlive(this);
			return ret;
		}

		// public method

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DesignSymbolConnectingPort()
		{
		// Spool port mark at initial time
			this.point = new ValleLia.Primitives.Point();
			// New ports use the Plus mark type. Read in this class never sets the mark type, so it
			// changes only through Copy.
			this.point.Type = PointMark.Type.Plus;

			// Default type is pipe
			this.isPipe  = true;
			// The field already holds Pipe, which is 0 and the default for an unset enum. This
			// assignment therefore sees no change and does not call Backup.
			this.PortTypeFlag = PortTypeFlags.Pipe;
		}

		// protected method

		/// <summary>
		/// 探索点のポイントを取得する
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <returns>探索点のポイント</returns>
		protected SearchPoints GetSearchPoints(Viewport viewport)
		{
			// Builds a search-point set for a viewport with one entry named "Point".
			// CreateSearchPoints builds the same kind of set for a drawing surface but names its
			// entry "BasePoint".
			SearchPoints searchPoints = new SearchPoints();

			Point point = this.Point;
			searchPoints.AddPoint("Point", point, viewport);
			GC.KeepAlive(this);
			return searchPoints;
		}

		// override property

		/// <summary>
		///  エンティティタイプ名を取得する
		/// </summary>
		/// <value>エンティティタイプ文字列</value>
		public override string EntityType
		{
			// A fixed string that identifies this entity kind.
			get { return "Facility.DesignSymbolConnectingPort.DesignSymbolConnectingPort"; }
		}

		/// <summary>
		/// ツールチップメッセージを取得する
		/// </summary>
		/// <value>ツールチップメッセージ</value>
		public override string ToolTipMessage
		{
			get
			{
				// The tooltip is always an empty string for this entity.
				string ret = "";
				GC.KeepAlive(this);
				return ret;
			}
		}

		// override method

		/// <summary>複写する</summary>
		/// <returns>複写先のエンティティ</returns>
		public override DbEntity Clone()
		{
			// The constructor gives the new instance its own primitive, and Copy then fills it.
			// The clone therefore never shares a primitive with this entity.
			DesignSymbolConnectingPort destEntity = new DesignSymbolConnectingPort();
			destEntity.Copy(this);
			return destEntity;
		}

		/// <summary>ソースのエンティティを複写する</summary>
		/// <param name="sourceEntity">複写元のエンティティ</param>
		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			// Base fields are always copied. Port fields are copied only when the source is also a
			// connecting port; otherwise they keep their current values.
			DesignSymbolConnectingPort source = sourceEntity as DesignSymbolConnectingPort;
			if(source != null)
			{ 
				this.isPipe  = source.isPipe;
				this.portTypeflag = source.portTypeflag;
				this.point.Copy(source.point); 
			}
			GC.KeepAlive(this);
		}

		/// <summary>読込む</summary>
		/// <param name="reader">DictionaryReader</param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// Each value is tried first under its flat key, and only if that read fails under the
			// "Point."-prefixed key, so data in either layout loads. Write always uses the flat
			// keys.
			string prefix = "Point.";
			if(reader.ReadInt16("PenColor", ref this.point.PenColor) == false)
			{
				reader.ReadInt16(prefix + "PenColor", ref this.point.PenColor);
			}
			if(reader.ReadInt16("PenWidth", ref this.point.PenWidth) == false)
			{
				reader.ReadInt16(prefix + "PenWidth", ref this.point.PenWidth);
			}
			if(reader.ReadInt16("PenPattern", ref this.point.PenPattern) == false)
			{
				reader.ReadInt16(prefix + "PenPattern", ref this.point.PenPattern);
			}
			// The location is stored as "BasePoint", with "Point.Location" as the fallback key.
			if(reader.ReadPoint("BasePoint", ref this.point.Location) == false)
			{
				reader.ReadPoint(prefix + "Location", ref this.point.Location);
			}
			if(reader.ReadBoolean("IsPipe", ref this.isPipe) == false)
			{
				reader.ReadBoolean("IsPipe.", ref this.isPipe);
			}
			// Without a "PortTypeFlag" entry, isPipe decides the kind: true gives Pipe and false
			// gives Duct. Electric can only come from an explicit flag.
			if(reader.ReadEnum<PortTypeFlags>("PortTypeFlag", ref this.portTypeflag) == false)
			{
				if (this.isPipe == true)
					this.portTypeflag = PortTypeFlags.Pipe;
				else
					this.portTypeflag = PortTypeFlags.Duct;
			}
		}

		/// <summary>書込む</summary>
		/// <param name="writer">DictionaryWriter</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);

			// These keys match the first key each Read step tries, so reading back this output
			// takes the primary branch every time.
			writer.WriteInt16("PenColor", this.point.PenColor);
			writer.WriteInt16("PenWidth", this.point.PenWidth);
			writer.WriteInt16("PenPattern", this.point.PenPattern);
			writer.WritePoint("BasePoint", this.point.Location);
			writer.WriteBoolean("IsPipe", this.isPipe);
			writer.WriteEnum<PortTypeFlags>("PortTypeFlag", this.portTypeflag);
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
			// Names the base class handles win and return here. Only unknown names reach the
			// checks below.
			if(base.GetParameter(name, ref value) == true)
			{
				return true;
			}
			bool ret = false;
			if(name == "PenColor")
			{
				ret = true;
				short penColor = this.PenColor;
				value = penColor.ToString();
			}
			else if(name == "PenWidth")
			{
				ret = true;
				short penWidth = this.PenWidth;
				value = penWidth.ToString();
			}
			else if(name == "PenPattern")
			{
				ret = true;
				short penPattern = this.PenPattern;
				value = penPattern.ToString();
			}
			else if(name == "PortTypeFlag")
			{
				ret = true;
				// Reports the enum member name, for example Electric gives "Electric".
				// SetParameter passes text in that form to StringConvert.ToEnum.
				int type = (int)this.PortTypeFlag;
				value = ((PortTypeFlags)type).ToString();
			}
			else if(name == "Point")
			{
				ret = true;
				Point point = this.Point;
				value = point.ToString();
			}
			else if(name == "CenterPoint" || name == "CenterPointNoRound")
			{
				// Point, CenterPoint and BasePoint, including the NoRound variants, all report the
				// same location string. The NoRound names are not treated differently here.
				ret = true;
				Point point = this.Point;
				value = point.ToString();
			}
			else if(name == "BasePoint" || name == "BasePointNoRound")
			{
				ret = true;
				Point point = this.Point;
				value = point.ToString();
			}
			else if(name == "PortType")
			{
				// PortType and PortTypeText can be read here, but SetParameter has no branch for
				// them, so setting either returns false.
				ret = true;
				value = this.PortType;
			}
			else if(name == "PortTypeText")
			{
				ret = true;
				value = this.PortTypeText;
			}
			// Stays false for any name not matched above.
			return ret;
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

			bool ret = false;
			// Each branch goes through the matching property setter, so an unchanged value skips
			// Backup.
			if(name == "PenColor")
			{
				ret = true;
				this.PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				ret = true;
				this.PenWidth = StringConvert.ToInt16(value);
			}
			else if(name == "PenPattern")
			{
				ret = true;
				this.PenPattern = StringConvert.ToInt16(value);
			}
			else if(name == "PortTypeFlag")
			{
				ret = true;
				// The text is converted by StringConvert.ToEnum, and the PortTypeFlag setter calls
				// Backup only on a real change.
				this.PortTypeFlag = StringConvert.ToEnum<PortTypeFlags>(value);
			}
			else if(name == "Point")
			{
				ret = true;
				Point point = Point.Parse(value);
				this.Point = point;
			}
			else if(name == "BasePoint" || name == "BasePointNoRound")
			{
				ret = true;
				Point point = Point.Parse(value);
				this.Point = point;
			}
			else if(name == "CenterPoint" || name == "CenterPointNoRound")
			{
				ret = true;
				Point point = Point.Parse(value);
				this.Point = point;
			}
			// Returns false for unknown names and for the read-only PortType and PortTypeText.
			GC.KeepAlive(this);
			return ret;
		}

		/// <summary>パラメータ名の StringCollection を取得する</summary>
		/// <returns>パラメータ名の StringCollection</returns>
		/// <remarks>GetParameterNamesOfParameterLink 設定用でプロパティ呼び出し可能でプロパティがnullでない</remarks>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// This list includes Geometry.CenterPoint, which GetPropertyIDs does not add. Both
			// names address the same location in the parameter methods.
			StringCollection ret = base.GetParameterNamesOfParameterLink();
			ret.Add("Design.PenColor");
			ret.Add("Design.PenWidth");
			ret.Add("Design.PenPattern");
			ret.Add("Chained.PortTypeFlag");
			ret.Add("Geometry.BasePoint");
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
			// The five IDs added here are exactly the ones GetPropertyState marks Normal when the
			// base class returns None.
			StringCollection ret = base.GetPropertyIDs(arg);
			ret.Add("Design.PenColor");
			ret.Add("Design.PenWidth");
			ret.Add("Design.PenPattern");
			ret.Add("Chained.PortTypeFlag");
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
			// This class's IDs are marked Normal only when the base returns None. Any other base
			// state passes through unchanged.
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
				else if(propertyID == "Chained.PortTypeFlag")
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
			// Set on every draw entity this class creates.
			drawEntity.DisableMinimumCheck = true;
			// In check mode a clone is recoloured with the check colour, so the stored pen colour
			// stays untouched. Otherwise the primitive adds its own draw items.
			if (this.CheckMode == true)
			{
				Primitive drawPrimitive = this.point.Clone();
				Color checkColor = this.GetDisplayCheckColor();
				drawPrimitive.SetPenColor(checkColor);
				drawPrimitive.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
			}
			else
			{
				this.point.AddDrawItemsToDrawEntity(drawEntity, drawingSurface);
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
			searchPoints.AddPoint("BasePoint", point, drawingSurface);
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

			Point basePoint = this.Point;
			// CreateMoveTracker may return null. In that case the collection comes back empty.
			Tracker tracker = this.CreateMoveTracker(drawingSurface, basePoint);
			if (tracker != null)
			{
				trackers.Add(tracker);
			}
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
			Box box = this.point.GetBoundingBox();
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
			// Tests only the location point against the clip box, not the bounding box.
			bool ret = clipBox.Intersects(this.point.Location);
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
			// A match requires the same entity type, the same viewport name, the same port kind,
			// and primitives that are near each other.
			DesignSymbolConnectingPort obj = dbEntity as DesignSymbolConnectingPort;
			if(obj == null)
			{
				return false;
			}
			if(this.ViewportName != obj.ViewportName)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.portTypeflag != obj.portTypeflag)
				return false;
			// An external entity is compared through a clone moved by its ExternalBasePoint, so
			// the stored primitive stays put. For example, location (1,1) with external base
			// (10,0) is compared at (11,1).
			Primitive thisPoint = this.point;
			if (this.IsExternal == true)
			{
				thisPoint = thisPoint.Clone();
				Point externalBasePoint = this.ExternalBasePoint;
				thisPoint.Move(externalBasePoint);
			}
			Primitive thatPoint = obj.point;
			if (obj.IsExternal == true)
			{
				thatPoint = thatPoint.Clone();
				Point externalBasePoint = obj.ExternalBasePoint;
				thatPoint.Move(externalBasePoint);
			}
			if(thisPoint.IsNearPrimitiveForOverlapEntity(thatPoint) == false)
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
			// Backup runs before the translation by arg.MoveVector.
			this.Backup();
			this.point.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		/// <summary>回転する</summary>
		/// <param name="arg">回転の引数</param>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();
			// Rotates about arg.BasePoint by shifting the base to the origin, applying the matrix,
			// then shifting back. For example, with base (5,5), point (6,5) and a matrix mapping
			// (1,0) to (0,1), the point goes to (1,0), then (0,1), then (5,6).
			Point minusBasePoint = -arg.BasePoint;
			this.point.Move(minusBasePoint);
			this.point.Rotate(arg.RotateMatrix);
			this.point.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>反転する</summary>
		/// <param name="arg">反転の引数</param>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();
			// Uses the same shift, transform and shift-back sequence as Rotate, mirroring on each
			// axis whose flag is set.
			Point minusBasePoint = -arg.BasePoint;
			this.point.Move(minusBasePoint);
			this.point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.point.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>プリミティブのリストを作成する</summary>
		/// <returns>プリミティブのリスト</returns>
		/// <remarks>作成されたプリミティブは後に取り出し用目印をつけて統合エンティティを分解して作成されるライン、アーク、ポイントのいずれか</remarks>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			// The list holds one clone, so callers can change it without affecting this entity.
			PrimitiveList primitiveList = new PrimitiveList();

			primitiveList.Add(this.point.Clone());

			GC.KeepAlive(this);
			return primitiveList;
		}


		// public enum

		public enum PortTypeFlags
		{
			/// <summary>
			/// Pipe is 0, the default value of an unset field of this type.
			/// </summary>
			Pipe     = 0,
			Duct     = 1, 
			Electric = 2
		}
	}
}
