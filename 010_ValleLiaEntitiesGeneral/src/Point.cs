/*
 * Defines a drawing point entity that wraps one geometric point primitive and adds a separately
 * stored CG display color. Pen properties, location, mark type, highlight flags and alpha type are
 * forwarded to the primitive, and each setter calls Backup only when the new value differs, before
 * assigning it. Geometry edits (move, rotate, scale, reverse, paper/model switching) change the
 * primitive's location in place. Display, shading, search-point and tracker objects are built from
 * the primitive, using a recolored clone in check mode so the stored colors stay untouched.
 * Persistence and the string-based parameter interface go through the base class first and handle
 * only names the base did not accept.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.General
{
	#region Entity
	/// <summary>
	/// 点クラス
	/// </summary>
	[Serializable]
	public class Point : CommonEntity, IMove, IScale, IReverse, IRotate, ICreatePrimitiveList, IDeleteRange, IPrimitiveHL_Flags,IShadingAlphaType
	{
		/// <summary>
		/// Owned primitive holding the location, mark type and pen attributes; created in the
		/// constructor and never replaced, so Copy overwrites its contents rather than the
		/// reference.
		/// </summary>
		private ValleLia.Primitives.Point primitive;
		/// <summary>
		/// CG color is kept on the entity rather than in the primitive; 0 until set, copied or
		/// read.
		/// </summary>
		private uint cgColor = 0;

		#region Constructors
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Point()
		{
			this.primitive = new ValleLia.Primitives.Point();
		}
		#endregion Constructors

		#region Properties
		/// <summary>ペン色（AutoCAD 色インデックス番号）</summary>
		public override short PenColor
		{
			get
			{
				return this.primitive.PenColor;
			}
			set
			{
				// Equal values return without calling Backup, so redundant assignments record
				// nothing; the same pattern is used by every setter below.
				if (this.primitive.PenColor != value)
				{
					this.Backup();
					this.primitive.PenColor = value;
				}
			}
		}

		/// <summary>ペン太さ（0:線幅ゼロ、1:線幅ゼロより太い、-1:デフォルト）</summary>
		public override short PenWidth
		{
			get
			{
				return this.primitive.PenWidth;
			}
			set
			{
				if (this.primitive.PenWidth != value)
				{
					this.Backup();
					this.primitive.PenWidth = value;
				}
			}
		}

		/// <summary>ペン種類（-1:デフォルト）</summary>
		public override short PenPattern
		{
			get
			{
				return this.primitive.PenPattern;
			}
			set
			{
				if (this.primitive.PenPattern != value)
				{
					this.Backup();
					this.primitive.PenPattern = value;
				}
			}
		}
		/// <summary>CG表示色</summary>
		public override uint CGColor
		{
			get
			{
				return this.cgColor;
			}
			set
			{
				if (this.cgColor != value)
				{
					this.Backup();
					this.cgColor = value;
				}
			}
		}

		/// <summary>ペーパー空間のモデルビューポート上に点を作成するために true に設定する。</summary>
		public bool PaperModel
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Paper-model is simply the negation of IsModel; the setter changes it only
				// through LayoutID and the coordinate conversion below.
				return (!this.IsModel);
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// Comparing with the current state first means setting the same value is a no-op
				// and does not convert the location twice.
				if (this.PaperModel != value)
				{
					this.Backup();

					if (value)
					{
						// Model to paper: apply the surface matrix, then its scale, then add its
						// offset. Example with an identity matrix, scale 2 and offset (10,0):
						// (1,1) becomes (2,2), then (12,2).
						IDrawingSurface drawingSurface = this.OwnerDrawingSurface;
						if (drawingSurface != null)
						{
							// モデルビューポートの座標系
							Matrix trans = drawingSurface.TransformMatrix;
							this.primitive.Location *= trans;
							this.primitive.Location *= drawingSurface.TransformScale;
							ValleLia.Math.Point offset = drawingSurface.TransformOffset;
							this.primitive.Location += offset;
						}
						// The layout is switched even when there is no drawing surface, in which
						// case the location keeps its model coordinates.
						this.LayoutID = this.CurrentLayoutID;
					}
					else
					{
						// Paper to model runs the inverse steps in reverse order: subtract the
						// offset, apply the reverse matrix, divide by the viewport scale.
						// Continuing the example, (12,2) becomes (2,2), then (1,1).
						Viewport viewport = this.CurrentViewport;
						if (viewport != null)
						{
							// ペーパー空間の座標系
							ValleLia.Math.Point offset = -viewport.TransformOffset;
							this.primitive.Location += offset;
							Matrix trans = viewport.TransformReverseMatrix;
							this.primitive.Location *= trans;
							this.primitive.Location *= (1.0 / viewport.Scale);
							// Layout 0 together with the viewport name ties the point back to
							// model space; with no current viewport nothing changes apart from the
							// Backup call above.
							this.LayoutID = 0;
							this.ViewportName = viewport.Name;
						}
					}
				}
			}
		}

		/// <summary>基準床を使用しているかどうか</summary>
		public override bool UsedBaseFloor
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// Only model-space points report using the base floor.
				return this.IsModel;
			}
		}

		/// <summary>位置</summary>
		public ValleLia.Math.Point Location
		{
			get
			{
				return this.primitive.Location;
			}
			set
			{
				// Equal value: no Backup and no change.
				if (this.primitive.Location == value)
				{
					GC.KeepAlive(this);
				}
				else
				{
					this.Backup();
					this.primitive.Location = value;
				}
			}
		}

		/// <summary>点マークの種類</summary>
		public PointMark.Type Type
		{
			get
			{
				return this.primitive.Type;
			}
			set
			{
				if (this.primitive.Type != value)
				{
					this.Backup();
					this.primitive.Type = value;
				}
			}
		}
		#endregion Properties

		#region VirtualOverrideProperties
		/// <summary>基点（外部参照変換前）</summary>
		public override ValleLia.Math.Point BasePoint
		{
			get
			{
				// BasePoint and Location are two views of the same primitive location, so setting
				// either moves the point.
				return this.primitive.Location;
			}
			set
			{
				if (this.BasePoint == value)
				{
					GC.KeepAlive(this);
				}
				else
				{
					this.Backup();
					this.primitive.Location = value;
				}
			}
		}

		/// <summary>エンティティ・タイプ</summary>
		public override string EntityType
		{
			get
			{
				return "General.Point.Point";
			}
		}
		#endregion VirtualOverrideProperties

		#region VirtualOverrideMethods
		/// <summary>コピーを作成する</summary>
		/// <returns>生成したコピー</returns>
		public override ValleLia.Databases.DbEntity Clone()
		{
			Point entity = new Point();
			entity.Copy(this);
			return entity;
		}

		/// <summary>コピーする</summary>
		/// <param name="sourceEntity">コピー元エンティティ</param>
		public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
		{
			// Base fields are copied for any source type; primitive data and CG color are copied
			// only when the source is also a Point, otherwise they keep their current values.
			base.Copy(sourceEntity);
			Point src = sourceEntity as Point;
			if (src != null)
			{
				this.primitive.Copy(src.primitive);
				this.cgColor = src.cgColor;
			}
		}

		/// <summary>データを読み込む</summary>
		/// <param name="reader">ディクショナリ読み込み機能</param>
		public override void Read(ValleLia.Tools.DictionaryReader reader)
		{
			base.Read(reader);
			// Primitive values are read with an empty key prefix, matching Write below.
			this.primitive.Read(reader, "");
			// When the data has no CGColor entry, a value is derived from the pen color: a valid
			// palette index gives that color's ARGB bits, anything else gives 0. For opaque red,
			// ToArgb is -65536, which as uint is 4294901760 in the default unchecked context.
			if (reader.ReadUInt32("CGColor", ref this.cgColor) == false)
			{
				int colorIndex = this.primitive.PenColor;
				if (ValleLia.Application.Colors.IsEnableIndex(colorIndex))
				{
					colorIndex = this.primitive.PenColor;
					this.cgColor = (UInt32)(ValleLia.Application.Colors[colorIndex].Color.ToArgb());
				}
				else
				{
					this.cgColor = 0;
				}
			}
		}

		/// <summary>データを書き込む</summary>
		/// <param name="writer">ディクショナリ書き込み機能</param>
		public override void Write(ValleLia.Tools.DictionaryWriter writer)
		{
			base.Write(writer);
			this.primitive.Write(writer, "");
			// Always writes CGColor, so data written here takes the direct path in Read instead of
			// the pen-color fallback.
			writer.WriteUInt32("CGColor", this.cgColor);
			GC.KeepAlive(this);
		}

		/// <summary>引数の編集に使用するプロパティの値を取得する</summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">プロパティを文字列化した値</param>
		/// <returns>取得成功か</returns>
		[return: MarshalAs(UnmanagedType.U1)]

		public override bool GetParameter(string name, ref string value)
		{
			// Names the base class handles take priority; this method only sees names the base
			// rejected.
			if (base.GetParameter(name, ref value))
			{
				return true;
			}

			// Lookup uses the normalised parameter name, as SetParameter below does.
			string parameterName = StringConvert.GetParameterName(name);
			if (parameterName == "PenColor")
			{
				short penColor = this.PenColor;
				value = penColor.ToString();
			}
			else if (parameterName == "PenWidth")
			{
				short penWidth = this.PenWidth;
				value = penWidth.ToString();
			}
			else if (parameterName == "PenPattern")
			{
				short penPattern = this.PenPattern;
				value = penPattern.ToString();
			}
			else if (parameterName == "CGColor")
			{
				uint tgColor = this.CGColor;
				value = tgColor.ToString();
			}
			else if (parameterName == "PaperModel")
			{
				bool paperModel = this.PaperModel;
				value = paperModel.ToString();
			}
			else if (parameterName == "PointType")
			{
				// The type is converted to int and back, so the result is the enum member name, or
				// its number if the value has no name.
				int type = (int)this.Type;
				value = ((PointMark.Type)type).ToString();
			}
			else if (parameterName == "BasePoint")
			{
				ValleLia.Math.Point basePoint = this.BasePoint;
				value = basePoint.ToString();
			}
			else if (parameterName == "CenterPoint")
			{
				// CenterPoint is an alias that reports the same location as BasePoint.
				ValleLia.Math.Point basePoint = this.BasePoint;
				value = basePoint.ToString();
			}
			else
			{
				// Unknown names leave value unchanged and return false.
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>引数の編集に使用するプロパティの値を設定する</summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">プロパティを文字列化した値</param>
		/// <returns>設定成功か</returns>
		[return: MarshalAs(UnmanagedType.U1)]

		public override bool SetParameter(string name, string value)
		{
			// As in GetParameter, the base class gets the first chance to apply the name.
			if (base.SetParameter(name, value))
			{
				return true;
			}

			name = StringConvert.GetParameterName(name);
			if (name == "PenColor")
			{
				// Pen values are parsed as 32-bit integers and then cast to short, so "-1"
				// (default) is accepted and 65535 maps to -1.
				this.PenColor = (short)StringConvert.ToInt32(value);
			}
			else if (name == "PenWidth")
			{
				this.PenWidth = (short)StringConvert.ToInt32(value);
			}
			else if (name == "PenPattern")
			{
				this.PenPattern = (short)StringConvert.ToInt32(value);
			}
			else if (name == "CGColor")
			{
				// Each assignment goes through the property setter, so Backup, paper/model
				// conversion and equality checks apply exactly as for direct property sets.
				this.CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "PaperModel")
			{
				this.PaperModel = StringConvert.ToBoolean(value);
			}
			else if (name == "PointType")
			{
				// Parsed by name into the mark-type enum; an unrecognized string is handled by
				// StringConvert, not here.
				this.Type = StringConvert.ToEnum<PointMark.Type>(value);
			}
			else if (name == "BasePoint")
			{
				ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse(value);
				this.BasePoint = basePoint;
			}
			else if (name == "CenterPoint")
			{
				// CenterPoint writes the same location as BasePoint.
				ValleLia.Math.Point basePoint = ValleLia.Math.Point.Parse(value);
				this.BasePoint = basePoint;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>編集パラメータは指定範囲内か調べる</summary>
		/// <param name="errs">エラーパラメータ文字列格納エリア</param>
		/// <returns>編集パラメータは指定範囲内</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CheckParameters(System.Collections.Specialized.StringCollection errs)
		{
			// No range check is done for this entity; every parameter set is reported as valid.
			return true;
		}

		/// <summary>パラメータ・リンクに使用可能なパラメータ名の一覧を取得する</summary>
		/// <returns>パラメータ名の一覧</returns>
		public override System.Collections.Specialized.StringCollection GetParameterNamesOfParameterLink()
		{
			System.Collections.Specialized.StringCollection list = base.GetParameterNamesOfParameterLink();
			// The link list offers Geometry.CenterPoint, while GetPropertyIDs below offers
			// Geometry.BasePoint; both names resolve to the same location in the parameter
			// methods.
			list.Add("Common.PaperModel");
			list.Add("Design.PenColor");
			list.Add("Design.PenWidth");
			list.Add("Design.PenPattern");
			list.Add("Design.CGColor");
			list.Add("Shape.PointType");
			list.Add("Geometry.CenterPoint");
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>指定プロパティの「プロパティID」のコレクションを取得する関数。</summary>
		/// <param name="arg">取得条件</param>
		/// <returns>プロパティIDのコレクション</returns>
		public override System.Collections.Specialized.StringCollection GetPropertyIDs(ValleLia.Databases.GetPropertyIDsArg arg)
		{
			System.Collections.Specialized.StringCollection list = base.GetPropertyIDs(arg);
			list.Add("Common.PaperModel");
			list.Add("Design.PenColor");
			list.Add("Design.PenWidth");
			list.Add("Design.PenPattern");
			list.Add("Design.CGColor");
			list.Add("Shape.PointType");
			list.Add("Geometry.BasePoint");
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>指定プロパティの状態を取得する関数。</summary>
		/// <param name="propertyID">プロパティID</param>
		/// <returns>プロパティ状態</returns>
		public override ValleLia.Databases.DbEntity.PropertyState GetPropertyState(string propertyID)
		{
			ValleLia.Databases.DbEntity.PropertyState state = base.GetPropertyState(propertyID);
			// Only IDs the base leaves at None are considered; each ID added in GetPropertyIDs
			// becomes ReadOnly, any other ID stays None. At most one comparison can match, so the
			// order of the lines does not matter.
			if (state == ValleLia.Databases.DbEntity.PropertyState.None)
			{
				state = (propertyID == "Common.PaperModel") ? ValleLia.Databases.DbEntity.PropertyState.ReadOnly : state;
				state = (propertyID == "Design.PenColor") ? ValleLia.Databases.DbEntity.PropertyState.ReadOnly : state;
				state = (propertyID == "Design.PenWidth") ? ValleLia.Databases.DbEntity.PropertyState.ReadOnly : state;
				state = (propertyID == "Design.PenPattern") ? ValleLia.Databases.DbEntity.PropertyState.ReadOnly : state;
				state = (propertyID == "Design.CGColor") ? ValleLia.Databases.DbEntity.PropertyState.ReadOnly : state;
				state = (propertyID == "Shape.PointType") ? ValleLia.Databases.DbEntity.PropertyState.ReadOnly : state;
				state = (propertyID == "Geometry.BasePoint") ? ValleLia.Databases.DbEntity.PropertyState.ReadOnly : state;
			}
			GC.KeepAlive(this);
			return state;
		}

		/// <summary>描画エンティティを作成する</summary>
		/// <param name="drawingSurface">描画サーフェース</param>
		/// <returns>生成した描画エンティティ</returns>
		public override ValleLia.Drawing.DrawEntity CreateDrawEntity(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// A null from the base means no drawable is produced, and it is passed through.
			DrawEntity entity = base.CreateBasicDrawEntity(drawingSurface);
			if (entity == null)
			{
				return null;
			}

			// Minimum checking is turned off for this draw entity, which is set before the draw
			// items are added.
			entity.DisableMinimumCheck = true;
			if (this.CheckMode)
			{
				// Check mode draws a clone recolored with the check color, so the stored pen color
				// is not changed by displaying it.
				Primitive primitive = this.primitive.Clone();
				System.Drawing.Color checkColor = base.GetDisplayCheckColor();
				primitive.SetPenColor(checkColor);
				primitive.AddDrawItemsToDrawEntity(entity, drawingSurface);
			}
			else
			{
				this.primitive.AddDrawItemsToDrawEntity(entity, drawingSurface);
			}
			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>サーチ・ポイントを作成する</summary>
		/// <param name="drawingSurface">描画サーフェース</param>
		/// <returns>生成したサーチ・ポイント</returns>
		public override ValleLia.Drawing.SearchPoints CreateSearchPoints(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			// One search point named CenterPoint is exposed, at the base point.
			SearchPoints sps = new SearchPoints();
			ValleLia.Math.Point basePoint = this.BasePoint;
			sps.AddPoint("CenterPoint", basePoint, drawingSurface);
			GC.KeepAlive(this);
			return sps;
		}

		/// <summary>トラッカーを作成する</summary>
		/// <param name="drawingSurface">描画サーフェース</param>
		/// <returns>生成したトラッカー（トラッカーの中でインスタンスを作っているので、各自で削除すること）</returns>
		public override ValleLia.Drawing.Trackers CreateTrackers(ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			Trackers trackers = new Trackers();
			// A single move tracker placed at the point's location.
			Tracker tracker = base.CreateMoveTracker(drawingSurface, this.primitive.Location);
			trackers.Add(tracker);
			GC.KeepAlive(this);
			return trackers;
		}

		/// <summary>隠れフラグを持つエンティティを作成する</summary>
		/// <param name="drawingSurface">描画サーフェース</param>
		/// <param name="gap">隙間</param>
		/// <returns>生成した隠れフラグを持つエンティティ</returns>
		public override ValleLia.Drawing.HiddenEntity CreateHiddenEntity(ValleLia.Drawing.IDrawingSurface drawingSurface, float gap)
		{
			// Always null: this entity produces no hidden-line entity.
			return null;
		}

		/// <summary>隠線処理のための実体を作成する</summary>
		/// <param name="shadingDocument">シェーディング・ドキュメント</param>
		/// <returns>生成したエンティティ</returns>
		public override ValleLia.Shading.ShadingEntity CreateShadingEntity(ValleLia.Shading.ShadingDocument shadingDocument)
		{
			ShadingEntity entity = base.CreateBasicShadingEntity(shadingDocument);
			if (entity == null)
			{
				return null;
			}

			// Check mode recolors a clone's CG color and uses the general shading path; normal
			// mode uses the cube-point path and passes the entity's own CG color, since the
			// primitive does not store it.
			if (this.CheckMode)
			{
				Primitive primitive = this.primitive.Clone();
				System.Drawing.Color checkColor = base.GetDisplayCheckColor();
				primitive.SetCGColor(checkColor);
				primitive.AddShadingItemsToShadingEntity(entity, shadingDocument.Settings);
			}
			else
			{
				ShadingSettings settings = shadingDocument.Settings;
				this.primitive.AddShadingItemsToCubePoint(entity, settings,this.CGColor);
			}
			GC.KeepAlive(this);
			return entity;
		}

		/// <summary>最小包囲矩形をもとめる関数</summary>
		/// <returns>最小包囲矩形</returns>
		public override ValleLia.Math.Box GetBoundingBox()
		{
			ValleLia.Math.Box box = this.primitive.GetBoundingBox();
			GC.KeepAlive(this);
			return box;
		}

		/// <summary>エンティティがビューポートのクリップ枠に入っているかどうかを調べる</summary>
		/// <param name="clipBox">ビューポートのクリップ枠</param>
		/// <returns>エンティティはビューポートのクリップ枠に入っていれば true、そうでなければ false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			bool result = clipBox.Intersects(this.primitive.Location);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>エンティティ上書き関係の判定を行う関数</summary>
		/// <param name="dbEntity">比較エンティティ</param>
		/// <returns>指定エンティティが近くにあるかどうか判定する</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
		{
			// Only another Point can overlap; any other entity type returns false.
			Point entity = dbEntity as Point;
			if (entity == null)
			{
				return false;
			}

			// Points in different viewports never count as overlapping.
			if (this.ViewportName != entity.ViewportName)
			{
				GC.KeepAlive(this);
				return false;
			}

			ValleLia.Primitives.Point primi1 = this.primitive;
			ValleLia.Primitives.Point primi2 = entity.primitive;
			// External points are compared at their external base position; the move is applied to
			// a clone so neither entity's stored location changes.
			if (this.IsExternal)
			{
				primi1 = (ValleLia.Primitives.Point)primi1.Clone();
				ValleLia.Math.Point externalBasePoint = this.ExternalBasePoint;
				primi1.Move(externalBasePoint);
			}
			if (entity.IsExternal)
			{
				primi2 = (ValleLia.Primitives.Point)primi2.Clone();
				ValleLia.Math.Point externalBasePoint = entity.ExternalBasePoint;
				primi2.Move(externalBasePoint);
			}
			// Nearness uses a fixed tolerance of 0.001.
			bool result = primi1.IsNear(primi2, 0.001);
			GC.KeepAlive(this);
			return result;
		}
		#endregion VirtualOverrideMethods

		#region Methods
		/// <summary>エンティティを移動する関数</summary>
		/// <param name="arg">移動引数</param>
		public virtual void Move(MoveArg arg)
		{
			// Backup is called before the change so it precedes the new location.
			this.Backup();
			this.primitive.Move(arg.MoveVector);
			GC.KeepAlive(this);
		}

		/// <summary>エンティティを回転する関数</summary>
		/// <param name="arg">回転引数</param>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();

			// Rotation about an arbitrary base point: shift the base point to the origin, rotate,
			// then shift back.
			ValleLia.Math.Point offset = -arg.BasePoint;
			this.primitive.Move(offset);
			this.primitive.Rotate(arg.RotateMatrix);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>エンティティを拡大・縮小する関数</summary>
		/// <param name="arg">拡大・縮小引数</param>
		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();

			// Same shift-apply-shift pattern. Scaling (3,0) by 2 about (1,0): (2,0), then (4,0),
			// then (5,0).
			ValleLia.Math.Point offset = -arg.BasePoint;
			this.primitive.Move(offset);
			this.primitive.Scale(arg.Scale);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>エンティティを反転する関数</summary>
		/// <param name="arg">反転引数</param>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();

			// Mirroring about the base point per selected axis, using the same shift-apply-shift
			// steps.
			ValleLia.Math.Point offset = -arg.BasePoint;
			this.primitive.Move(offset);
			this.primitive.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.primitive.Move(arg.BasePoint);
			GC.KeepAlive(this);
		}

		/// <summary>プリミティブ・リストを作成する</summary>
		/// <returns>生成したプリミティブ・リスト</returns>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			PrimitiveList list = new PrimitiveList();
			// A clone is listed, so callers editing the list do not alter this entity.
			list.Add(this.primitive.Clone());
			GC.KeepAlive(this);
			return list;
		}
		#endregion Methods

		#region IPrimitiveHL_Flags Members
		/// <summary>プリミティブのハイライトフラグ</summary>
		public virtual ushort PrimitiveHL_Flags
		{
			get
			{
				ushort flags = this.primitive.HL_Flags;
				GC.KeepAlive(this);
				return flags;
			}
			set
			{
				// Compared through the getter, then Backup is called before the new flags are
				// stored.
				if (this.PrimitiveHL_Flags != value)
				{
					this.Backup();
					this.primitive.HL_Flags = value;
				}
				GC.KeepAlive(this);
			}
		}
		#endregion Properties

		#region IShadingAlphaType Members

		/// <summary>
		/// 透明度タイプ
		/// </summary>
		public virtual ShadingSettings.AlphaTypes ShadingAlphaType
		{
			get
			{
				var type = this.primitive.ShadingAlphaType;
				GC.KeepAlive(this);
				return type;
			}

			set
			{
				// Same pattern: Backup only on a real change, before the primitive is updated.
				if(this.primitive.ShadingAlphaType != value)
				{
					this.Backup();
					this.primitive.ShadingAlphaType = value;
				}
				GC.KeepAlive(this);
			}
		}
		#endregion

	}
	#endregion Entity
}
