/*
 * Models a ceiling slab as a 2D outline in a local frame (base point, Vector, Normal and YVector)
 * pushed out by a thickness, with a separately tilted upper face (normalOfUpper) and a list of
 * polygon or circle openings stored in the same local 2D coordinates. Every setter that changes
 * state calls Backup first, and only when the value really changes, so undo history gets one entry
 * per real edit. Vertex and opening edits follow a fixed order: rewrite the link parameters of
 * linked entities using the old indices, change the list, then run OptimizationOpenings to drop
 * openings no longer inside the outline. Drawing, hidden-line, shading, snapping, area and export
 * all build their geometry from GetPolyfaceSolid(s) and the opening helpers. Read and Write store
 * the fields under dictionary keys that mirror each other, and the parameter-name lists feed the
 * property grid and the link system.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Primitives;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using Color = System.Drawing.Color;
using Line = ValleLia.Math.Line;
using Circle = ValleLia.Math.Circle;

namespace ValleLia.Entities.Architecture
{
	#region クラス説明
	/// <summary>
	/// 天井
	/// </summary>
	[Serializable]
	public partial class ACeiling : ArchitectureEntity,
		IMove,
		IRotate,
		IScale,
		IReverse,
		ICreatePrimitiveList,
		IMeasure,
		IModifyOnAxis,
		IRouteInfomation,
		IBaseFloorName,
		IModifyTilt,
		IOpeningEdit
	{

		/// <summary>
		/// 天井タイプ
		/// </summary>
		public enum CeilingType
		{
			/// <summary>指定</summary>
			Normal,
			/// <summary>変厚天井</summary> 
			StrangeThickness,
			/// <summary>
			/// The explicit values keep the numbering going after the two implied members (0 and
			/// 1). The whole enum is saved under the key BeamType. ArchitectureTypeName gives an
			/// empty string for both of these members.
			/// </summary>
			CeilingNormalType = 2,
			吊り天井 = 3,
		}
		#endregion

		/// <summary>天井タイプ</summary>
		private CeilingType type;
		/// <summary>平面</summary>
		private ValleLia.Math.Polyface polyface;
		/// <summary>基準階名</summary>
		private string baseFloorName;
		/// <summary>厚み</summary>
		private double thickness;
		/// <summary>上面の法線ベクトル</summary>
		private ValleLia.Math.Point normalOfUpper;
		/// <summary>塗潰方法</summary>
		private PaintFlags paint;
		/// <summary>ペン色</summary>
		private short penColor;
		/// <summary>ペン幅</summary>
		private short penWidth;
		/// <summary>ペン線種</summary>
		private short penPattern;
		/// <summary>塗り潰しハッチング</summary>
		private short hatchStyle;
		/// <summary>ハッチング配置単位</summary>
		private float hatchPitch;
		/// <summary>ハッチング 線の太さ</summary>
		private short hatchWidth;
		/// <summary>GDIplus用の色</summary>
		private uint cgColor;
		/// <summary>オープニング</summary>
		private ValleLia.Tools.OpeningList openingList;

		#region デフォルトコンストラクタ
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public ACeiling() : base()
		{
			//
			// データ構造のインスタンス化
			//

			this.polyface = new ValleLia.Math.Polyface();
			// Both containers are created here and never replaced. Copy and Read fill these
			// instances, so the other members can rely on them being non-null.
			this.openingList = new ValleLia.Tools.OpeningList();
		}
		#endregion

		/// <summary>手動で包絡データを作成できること</summary>
		public override bool CanManualEnvelope
		{
			get
			{
				// A ceiling never gets envelope data made for it automatically, so it allows
				// manual envelope data instead. Move, Rotate, Scale and Reverse keep that data in
				// step.
				return true;						//自動的に包絡データが作成されない場合は手動で作成する
			} // Get プロパティ (P)
		} // CanManualEnvelope プロパティ (P)

		/// <summary> 自動的に包絡データを作成できること</summary>
		public override bool CanAutoEnvelope
		{
			get
			{
				return false;				//自動的には包絡データを作成しない
			} // Get プロパティ (P)
		} // CanAutoEnvelope プロパティ (P)

		#region enityType
		/// <summary>
		/// エンティティ
		/// </summary>
		public override string EntityType
		{
			get
			{
				// GetExpSelGroup and GetExpSelItem also use this string as the first part of their
				// paths.
				return "Architecture.ACeiling.ACeiling";
			} // Get プロパティ (P)
		} // EntityType プロパティ (P)
		#endregion

		#region 一行情報
		/// <summary>
		/// 一行情報
		/// </summary>
		public override string ToolTipMessage
		{
			get
			{
				// Builds the floor name followed by the signed bottom height. For example, floor
				// "2F" with bottom text "300mm" gives "2F+300", and "-150mm" gives "2F-150",
				// because the minus sign is already in the text.
				string floorName, unit, sHeight;
				PropertyInfo propertyInfo;
				string name;
				PropertyInfo propertyInfo2;
				name = "Route.BaseFloorName";
				propertyInfo2 = Application.PropertyInfos[name];
				floorName = this.GetPropertyText(propertyInfo2);
				name = "Route.BottomHeight";
				propertyInfo = Application.PropertyInfos[name];
				unit = "";
				sHeight = "mm";
				sHeight = GetPropertyText(propertyInfo).Replace(sHeight, unit);
				// Zero and positive values need an explicit plus sign. Negative values already
				// carry their minus sign.
				if (StringConvert.ToDouble(sHeight) >= 0)
				{
					floorName = floorName + '+' + sHeight;
				}
				else
				{
					floorName = floorName + sHeight;
				}
				// GC.KeepAlive(this) keeps this instance reachable until the calls before it have
				// finished. The same call ends most members below and has no other effect.
				GC.KeepAlive(this);
				return floorName;
			}
		}
		/// <summary>ペン色</summary>
		public override short PenColor
		{
			set
			{
				// Backup runs only when the value differs, so assigning the same pen color again
				// adds no undo step. Most setters below use this same guard.
				if (this.penColor != value)
				{
					this.Backup();
					this.penColor = value;
				}
			}
			get
			{
				return this.penColor;
			}
		}
		#endregion

		/// <summary>ペン幅</summary>
		public override short PenWidth
		{
			set
			{
				if (this.penWidth != value)
				{
					this.Backup();
					this.penWidth = value;
				}
			}
			get
			{
				return this.penWidth;
			}
		}

		/// <summary>ペン線種</summary>
		public override short PenPattern
		{
			set
			{
				if (this.penPattern != value)
				{
					this.Backup();
					this.penPattern = value;
				}
			}
			get
			{
				return this.penPattern;
			}
		}


		/// <summary>塗り潰しハッチング</summary>
		public override short HatchStyle
		{
			set
			{
				if (this.hatchStyle != value)
				{
					this.Backup();
					this.hatchStyle = value;
					// Choosing a style also resets the pitch to that style's table default, so any
					// custom pitch is replaced.
					this.hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch(value);
					GC.KeepAlive(this);
				}
			}
			get
			{
				return (this.hatchStyle);
			}

		}

		#region オブジェクトの塗り潰し種別

		/// <summary>
		/// オブジェクトの塗り潰し種別を指定します
		/// </summary>
		public override short HatchStyleType
		{
			get
			{
				short retVal;
				short hatchStyleType = this.hatchStyle;
				// The stored value is a hatch style ID. The application hatch table maps it to its
				// type.
				retVal = ValleLia.Application.HatchStyles.GetHatchStyleType(hatchStyleType);
				GC.KeepAlive(this);
				return retVal;
			}

			set
			{
				int nearID;
				// Picks the style ID nearest the requested type at the current pitch. It reads the
				// HatchPitch getter, so an unset pitch becomes the style default first.
				nearID = ValleLia.Application.HatchStyles.GetNearID(value, this.HatchPitch);
				if (this.hatchStyle != nearID)
				{
					this.Backup();
					this.hatchStyle = (short)nearID;
					// A custom pitch is kept. The table pitch is stored only when a real style (ID
					// above 0) is chosen and no pitch has been set yet.
					if (nearID > 0 && this.hatchPitch < 0.1f)
					{
						this.hatchPitch = ValleLia.Application.HatchStyles.GetHatchPitch((short)nearID);
					}
					GC.KeepAlive(this);
				}
			}
		}

		#endregion
		#region ハッチング配置単位

		/// <summary>
		/// ハッチング配置単位
		/// </summary>
		public override float HatchPitch
		{
			get
			{
				float retval = this.hatchPitch;
				// Below 0.1 counts as unset. For example, a stored 0 returns the table pitch for
				// hatchStyle, and that value is not written back.
				if (retval < 0.1f)
				{
					short hatchStyle = this.hatchStyle;
					retval = ValleLia.Application.HatchStyles.GetHatchPitch(hatchStyle);
				}
				GC.KeepAlive(this);
				return retval;
			}

			set
			{
				// Values below 0.1 are ignored without any message. Setting 0.05 changes neither
				// the pitch nor the style, and adds no undo step.
				if (this.hatchPitch != value && value >= 0.1f)
				{
					this.Backup();
					this.hatchPitch = value;
					// After storing the pitch, the style ID is chosen again for the same type at
					// the new pitch, so style and pitch stay consistent. HatchStyleType still
					// reads the old style at this point.
					this.hatchStyle = (short)ValleLia.Application.HatchStyles.GetNearID(this.HatchStyleType, this.HatchPitch);
					GC.KeepAlive(this);
				}
			}
		}

		#endregion
		#region ハッチング 線の太さ

		/// <summary>
		/// ハッチング 線の太さ
		/// </summary>
		public override short HatchWidth
		{
			get
			{
				short hatchWidth = this.hatchWidth;
				int hatchWidth2;
				// 0 means default and is reported as width 1.
				if (hatchWidth == 0)
				{
					hatchWidth2 = 1;
				}
				else
				{
					hatchWidth2 = hatchWidth;
				}
				return (short)hatchWidth2;
			}

			set
			{
				// Assigning 0 is ignored, so this setter cannot bring a width back to the default
				// 0.
				if (this.hatchWidth != value && value != 0)
				{
					this.Backup();
					this.hatchWidth = value;
				}
			}
		}

		#endregion

		/// <summary>塗潰方法設定</summary>
		public override PaintFlags Paint
		{
			get
			{
				return this.paint;
			} // Get プロパティ (P)
			set
			{
				if (this.paint != value)
				{
					Backup();
					this.paint = value;
				}
			} // Set プロパティ (P)
		} // Paint プロパティ (P)

		#region GDIplus用の色

		/// <summary>
		/// GDIplus用の色
		/// </summary>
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
		#endregion

		/// <summary>基準点</summary>
		public override ValleLia.Math.Point BasePoint
		{
			get
			{
				return this.polyface.Point;
			} // Get プロパティ (P)
			set
			{
				// The base point is the origin of the local frame. Changing it moves the outline
				// and the openings, because both are stored relative to it.
				if (this.polyface.Point != value)
				{
					this.Backup();
					this.polyface.Point = value;
				}
				else
				{
					GC.KeepAlive(this);
				}


			} // Set プロパティ (P)
		} // BasePoint プロパティ (P)

		/// <summary>法線ベクトル</summary>
		public Point Normal
		{
			get
			{
				return this.polyface.Normal;
			} // Get プロパティ (P)
			set
			{
				// Changing Normal turns the frame, and YVector is derived from it. Openings and
				// vertices keep their local coordinates and move with the frame.
				if (value != this.polyface.Normal)
				{
					Backup();
					this.polyface.Normal = value;
				}
				else
				{
					GC.KeepAlive(this);
				}
			} // Set プロパティ (P)
		} // Normal プロパティ (P)

		#region ベクトルベクトル

		/// <summary>
		/// ベクトルベクトル
		/// </summary>
		public ValleLia.Math.Point Vector
		{
			get
			{
				return this.polyface.Vector;
			}
			set
			{
				// Vector is the local X axis. Vertex X values and opening X values are measured
				// along it.
				if (value != this.polyface.Vector)
				{
					this.Backup();
					this.polyface.Vector = value;
				}
				else
				{
					GC.KeepAlive(this);
				}

			}
		}

		#endregion
		#region Y方向のベクトル

		/// <summary>
		/// ベクトルに直交してZ軸を含む平面に置かれるベクトル
		/// </summary>
		public ValleLia.Math.Point YVector
		{
			get
			{
				ValleLia.Math.Point vector = this.Vector;
				// The cross product of Normal and Vector, made unit length, gives the local Y
				// axis. For example, Normal (0,0,1) and Vector (1,0,0) give (0,1,0).
				ValleLia.Math.Point vector2 = ValleLia.Math.Point.Cross(this.Normal, vector);
				ValleLia.Math.Point unitVector = vector2.UnitVector();
				GC.KeepAlive(this);
				return unitVector;
			}

		}
		#endregion

		/// <summary>
		/// 天井タイプ
		/// </summary>
		public CeilingType Type
		{
			get
			{
				return this.type;
			}
			set
			{
				// Only Normal and StrangeThickness change behaviour elsewhere. The other members
				// act like Normal in most branches, except where code checks for Normal
				// explicitly.
				if (value != this.type)
				{
					this.Backup();
					this.type = value;
				}
			}
		}
		#region Width
		/// <summary>
		/// 横幅
		/// </summary>
		public double Width
		{
			get
			{
				double retVal;
				// The width of the outline's range rectangle, rounded with RoundEntity so that it
				// compares equal to values rounded the same way in the setter.
				ValleLia.Math.Rectangle rect = this.polyface.GetRange();
				retVal = ValleLia.Math.Calc.RoundEntity(rect.Width);
				GC.KeepAlive(this);
				return retVal;
			}
			set
			{
				// Rounding the request first stops a tiny rounding difference from counting as a
				// change and adding an undo step.
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (value != this.Width)
				{
					//Undo用に履歴クラスにThisを保管
					this.Backup();
					int count;
					ValleLia.Math.Point2D vertex;
					// Scale factor for vertex X values. For example, going from width 2000 to 3000
					// gives 1.5. Scaling is about the local origin (the base point), not about an
					// edge of the outline.
					double curWidth = value / this.Width;
					count = this.polyface.Vertexs.Count;
					for (int i = 0; i < count; i++)
					{
						vertex = this.polyface.Vertexs[i];
						vertex.X = vertex.X * curWidth;
						this.polyface.Vertexs[i] = vertex;
					}
					// Openings are not scaled along with the outline. Any opening that no longer
					// lies inside the resized outline is removed.
					this.OptimizationOpenings();
				}
			}
		}
		#endregion
		#region 高さ
		/// <summary>
		/// 高さ
		/// </summary>
		public double Height
		{
			get
			{
				double retVal;
				ValleLia.Math.Rectangle rect = this.polyface.GetRange();
				// The same as Width, but uses the range rectangle's height, which is measured
				// along the local Y axis.
				retVal = ValleLia.Math.Calc.RoundEntity(rect.Height);
				GC.KeepAlive(this);
				return retVal;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (value != this.Height)
				{
					//Undo用に履歴クラスにThisを保管
					this.Backup();
					int count;
					ValleLia.Math.Point2D vertex;
					// Only vertex Y values are scaled, about the base point. For example, 1000 to
					// 500 halves every Y value.
					double curHeight = value / this.Height;
					count = this.polyface.Vertexs.Count;
					for (int i = 0; i < count; i++)
					{
						vertex = this.polyface.Vertexs[i];
						vertex.Y = vertex.Y * curHeight;
						this.polyface.Vertexs[i] = vertex;
					}
					this.OptimizationOpenings();
				}
			}
		}
		#endregion
		#region ブロックの厚み

		/// <summary>
		/// ブロックの厚み
		/// </summary>
		public double Thickness
		{
			get
			{
				return this.thickness;
			}
			set
			{
				// The value is rounded the same way as Width and Height before comparing, so the
				// stored thickness is always a rounded value.
				value = ValleLia.Math.Calc.RoundEntity(value);
				if (value != this.thickness)
				{
					this.Backup();
					this.thickness = value;
				}

			}
		}

		#endregion
		#region 上面の法線ベクトル

		/// <summary>
		/// 上面の法線ベクトル
		/// </summary>
		public ValleLia.Math.Point NormalOfUpper
		{
			get
			{
				return this.normalOfUpper;
			}
			set
			{
				if (value != this.normalOfUpper)
				{
					this.Backup();
					this.normalOfUpper = value;
				}
				else
				{
					GC.KeepAlive(this);
				}
			}

		}


		#endregion
		#region 下面の法線ベクトル
		/// <summary>
		/// 下面の法線ベクトル
		/// </summary>
		public ValleLia.Math.Point NormalOfLower
		{
			get
			{
				return this.normalOfUpper;
			}
			set
			{
				if (value != this.normalOfUpper)
				{
					this.Backup();
					this.normalOfUpper = value;
				}
				else
				{
					GC.KeepAlive(this);
				}
			}

		}
		#endregion
		#region 天端と現在階のFLとのギャップ

		/// <summary>
		/// 天端と現在階のFLとのギャップ
		/// </summary>
		public double IntervalFromTop
		{
			get
			{
				double retVal;
				double floorHight;
				Point basePoint = this.BasePoint;
				// The top elevation is base Z plus Thickness. FloorHeightSetting turns it into a
				// height relative to the floor named by BaseFloorName.
				floorHight = this.Thickness + basePoint.Z;
				retVal = this.FloorHeightSetting.GetReviceHeightFromFloor(floorHight, this.BaseFloorName);
				GC.KeepAlive(this);
				return retVal;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				// Backup runs every time here, even when the requested gap equals the current one.
				this.Backup();
				// The difference between the requested gap and the current gap is added to base Z.
				// For example, a current gap of 2700 and a request of 2800 raise the base by 100.
				double newValue = value - this.IntervalFromTop;
				this.polyface.Point.Z = this.polyface.Point.Z + newValue;
			}
		}

		#endregion
		#region 底部と現在階のFLとのギャップ

		/// <summary>
		/// 底部と現在階のFLとのギャップ
		/// </summary>
		public double IntervalFromBottom
		{
			get
			{
				double retVal;
				Point basePoint = this.BasePoint;
				// The bottom face is at base Z. It is measured against the same floor as
				// IntervalFromTop.
				retVal = this.FloorHeightSetting.GetReviceHeightFromFloor(basePoint.Z, this.BaseFloorName);
				GC.KeepAlive(this);
				return retVal;
			}
			set
			{
				value = ValleLia.Math.Calc.RoundEntity(value);
				this.Backup();
				// Works the same way as IntervalFromTop, but for the bottom. For example, a bottom
				// gap of 2400 set to 2350 lowers the base by 50.
				double newValue = value - this.IntervalFromBottom;
				this.polyface.Point.Z = this.polyface.Point.Z + newValue;
			}
		}

		#endregion

		#region 基準階名

		/// <summary>
		/// 基準階名
		/// </summary>
		public virtual string BaseFloorName
		{
			set
			{
				if (this.baseFloorName != value)
				{
					this.Backup();
					this.baseFloorName = value;
				}
				else
				{
					GC.KeepAlive(this);
				}
			}
			get
			{
				string retVal = this.baseFloorName;
				// When no name is stored, the floor is found from the base elevation. The result
				// is not stored, so it keeps following the ceiling as it moves.
				if (string.IsNullOrEmpty(retVal))
				{
					// GetReviceHeight also returns a height through this argument. The height is
					// not used here.
					double dummy = 0;
					Point basePoint = this.BasePoint;
					this.FloorHeightSetting.GetReviceHeight(basePoint.Z, ref retVal, ref dummy);
				}
				GC.KeepAlive(this);
				return retVal;
			}
		}

		#endregion
		#region 頂点列

		/// <summary>
		/// 頂点列
		/// </summary>
		public ValleLia.Math.Point2DArray Vertexs
		{
			get
			{
				ValleLia.Math.Point2DArray vertexs;
				// Returns the polyface vertex list for reading. The indexer, InsertVertex and
				// RemoveVertex are the members that also handle undo, links and openings.
				vertexs = this.polyface.Vertexs;
				GC.KeepAlive(this);
				return vertexs;
			}
		}
		#endregion
		#region インデクサ

		/// <summary>
		/// インデクサ
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Vertex")]
		public ValleLia.Math.Point2D this[int index]
		{
			get
			{
				ValleLia.Math.Point2D vertex;
				vertex = this.polyface.Vertexs[index];
				GC.KeepAlive(this);
				return vertex;
			}
			set
			{
				// Compares through the getter so that an unchanged vertex adds no undo step. After
				// a change, openings are checked again because the outline may have shrunk away
				// from them.
				if (this[index] != value)
				{
					this.Backup();
					this.polyface.Vertexs[index] = value;
					this.OptimizationOpenings();
				}
				GC.KeepAlive(this);
			}
		}
		#endregion
		#region 平面

		/// <summary>
		/// 平面
		/// </summary>
		public ValleLia.Math.Polyface Polyface
		{
			get
			{
				return this.polyface;
			}
		}
		#endregion

		/// <summary>
		/// 建物部材種別名
		/// </summary>
		public override string ArchitectureTypeName
		{
			get
			{
				string name = "";
				// Only the first two enum members have a display name. The other members give an
				// empty string.
				if (this.Type == CeilingType.Normal)
				{
					name = "天井";
				}
				else if (this.Type == CeilingType.StrangeThickness)
				{
					name = "変厚天井";
				}
				return name;
			} // Get プロパティ (P)
		} // ArchitectureTypeName プロパティ (P)

		#region 面積

		/// <summary>
		/// 面積
		/// </summary>
		public double Area
		{
			get
			{
				double retVal;
				// The outline is turned into 3D points and near-duplicate points are removed. A
				// self-crossing outline makes the area 0 before any triangulation happens.
				ValleLia.Math.PointArray points = this.polyface.Vertexs.GetPointArray();
				points.RemoveNearPointXY(true);
				if (points.IsCrossAreaXY())
				{
					GC.KeepAlive(this);
					return 0.0;
				}
				retVal = 0;
				// Uses the solids with openings cut (setOpening true) in the current viewport,
				// without a clip check, so the area leaves out the openings.
				PrimitiveList polyfaceList = this.GetPolyfaceSolids(this.CurrentViewport, true, false);
				ValleLia.Math.Polyface polyface;
				System.Collections.Generic.List<short> list;
				int priIndex;
				for (priIndex = 0; priIndex < polyfaceList.Count; priIndex++)
				{
					polyface = ((PolyfaceSolid)polyfaceList[priIndex]).GetPolyface();
					list = polyface.DivideTriangle();
					// DivideTriangle returns triples of vertex indices. The bound Count - 2 stops
					// the loop before a partial triple at the end.
					for (int index = 0; index < list.Count - 2; index += 3)
					{
						ValleLia.Math.PointArray retPoints = new ValleLia.Math.PointArray();
						ValleLia.Math.Point point;
						point = polyface.Vertexs[list[index]];
						retPoints.Add(point);
						// index + 2 - 1 is simply index + 1, the second corner of the triangle.
						point = polyface.Vertexs[list[index + 2 - 1]];
						retPoints.Add(point);
						point = polyface.Vertexs[list[index + 3 - 1]];
						retPoints.Add(point);
						// Each triangle's XY area is divided by 1.0E+06. For example, a triangle
						// of 1,000,000 square units adds 1.0.
						retVal = retPoints.AreaXY() / 1.0E+06 + retVal;
					}
				}
				GC.KeepAlive(this);
				return retVal;
			}
		}
		#endregion
		#region サイズの書式指定

		/// <summary>
		/// サイズの書式指定
		/// </summary>
		/// <returns>試算表記</returns>
		public string FormatedSize
		{
			get
			{
				string sizeString, settingName, formatName;
				// The default format is the thickness rounded to a whole number followed by H, for
				// example 150.4 gives "150H". The settings key can replace it, and
				// base.GetPropertyTextByFormat fills in the placeholders.
				formatName = ValleLia.Math.Calc.Round(this.Thickness, 0) + "H";
				settingName = "StaticSettings.Facility.SizeFormatCeiling";
				sizeString = Application.Settings.GetString(settingName, formatName);
				GC.KeepAlive(this);
				return base.GetPropertyTextByFormat(sizeString);
			}
		}
		#endregion


		#region オープニング編集の基点

		/// <summary>
		/// オープニング編集の基点
		/// </summary>
		public virtual Point OpeningEditBasePoint
		{
			get
			{
				return this.BasePoint;
			}
		}
		#endregion

		/// <summary>天井切りタイプ</summary>
		public override ViewportClip.CutTypes ClipCutType
		{
			get
			{
				// Clipping decides by bounding box (reference points) instead of cutting the
				// geometry, as the existing comment notes.
				return ViewportClip.CutTypes.BoundingBox;	//境界ボックス（参照点）単位の切り
			} // Get プロパティ (P)
		} // ClipCutType プロパティ (P)



		#region プリミティブリスト作成メソッド
		/// <summary>
		/// プリミティブリスト作成メソッド
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>プリミティブリスト</returns>
		protected PrimitiveList GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface, bool clipCheck, ref bool clipped, List<Line> envelopeLines)
		{
			// All drawing paths come here. Openings are always cut (setOpening true). The clipped
			// flag and any envelope lines are passed on to GetPolyfaceSolids for the caller to
			// read.
			PrimitiveList retPrimitives = new PrimitiveList();
			retPrimitives.AddRange(this.GetPolyfaceSolids(drawingSurface, true, clipCheck, ref clipped, envelopeLines));
			GC.KeepAlive(this);
			return retPrimitives;
		}
		#endregion

		#region プリミティブリスト作成メソッド
		/// <summary>
		/// プリミティブリスト作成メソッド（クリップされたか否かを求めない）
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>プリミティブリスト</returns>
		protected PrimitiveList GetPrimitives(IDrawingSurface drawingSurface, bool clipCheck, List<Line> envelopeLines)
		{
			// For callers that want envelope lines but do not care whether clipping happened.
			bool clipped = false;
			return this.GetPrimitives(drawingSurface, clipCheck, ref clipped, envelopeLines);
		}
		#endregion

		#region プリミティブリスト作成メソッド
		/// <summary>
		/// プリミティブリスト作成メソッド（クリップされたか否かを求める）
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>プリミティブリスト</returns>
		protected override PrimitiveList GetPrimitives(ValleLia.Drawing.IDrawingSurface drawingSurface, bool clipCheck)
		{
			bool clipped = false;
			// Passes null for envelope lines, so no envelope lines are collected.
			return GetPrimitives(drawingSurface, clipCheck, ref clipped, null);
		}
		#endregion

		#region プリミティブリスト作成メソッド
		/// <summary>
		/// プリミティブリスト作成メソッド（クリップされたか否かを求めない）
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>プリミティブリスト</returns>
		protected override PrimitiveList GetPrimitives(IDrawingSurface drawingSurface)
		{
			bool clipped = false;
			// No clip check. Shading and CreatePrimitiveList call this with a null surface.
			return this.GetPrimitives(drawingSurface, false, ref clipped, null);
		}
		#endregion


		#region オープニング情報を検索して削除する
		/// <summary>
		/// 削除したオープニングより後のオープニングの参照リンク情報を一つ前にする
		/// </summary>
		/// <param name="deleteOpeningIndex">削除したオープニングのインデックス</param>
		protected void DeleteOpeningChangeLinkedItem(int deleteOpeningIndex)
		{
			// Backup runs before the null check, so an undo step is recorded even when no entity
			// is linked.
			this.Backup();
			List<uint> idList = base.GetLinkedList();
			if (idList == null)
			{
				return;
			}
			DbEntity entity;
			List<LinkageItem> newItemList = new List<LinkageItem>();
			string retVal;
			string parameter;
			string parameterName;
			// Goes through every entity linked to this ceiling. It rewrites link parameters of the
			// form Name(index)(index2)[t] that point at an opening. For example, deleting opening
			// 1 drops OpeningPassPointOfLower(1)(0) and turns OnLineOpening(3)(2)[0.25] into
			// OnLineOpening(2)(2)[0.25].
			foreach (uint id in idList)
			{
				entity = this.FindEntity(id);
				if (entity == null)
				{
					continue;
				}
				int lIndex;
				int index, index2;
				LinkageItem linkageItem;
				LinkageItem newLinkageItem;
				double param;
				// CountLinkageItem is read again on each pass because deleting items shrinks the
				// list.
				for (lIndex = 0; lIndex < entity.CountLinkageItem(); lIndex++)
				{
					linkageItem = entity.GetLinkageItem(lIndex);
					// Only link items that point at this ceiling and carry a parameter are
					// considered. Other items are left alone.
					if (linkageItem.ID != this.ID || string.IsNullOrEmpty(linkageItem.Parameter1))
					{
						continue;
					}
					parameter = linkageItem.Parameter1;
					parameterName = StringConvert.GetParameterName(parameter);
					if (parameterName != "OpeningPassPointOfLower" &&
						parameterName != "OpeningPassPointOfUpper" &&
						parameterName != "OnLineOpeningOfLower" &&
						parameterName != "OnLineOpeningOfUpper" &&
						parameterName != "OnLineOpening")
					{
						continue;
					}
					index = StringConvert.GetParameterParenthesisToInt(parameter, 0);
					index2 = StringConvert.GetParameterParenthesisToInt(parameter, 1);
					param = StringConvert.GetParameterBracketToDouble(parameter, 0);
					// A link to the deleted opening cannot be moved anywhere else, so it is
					// dropped. lIndex-- makes the loop visit the item that moved into this slot.
					if (index == deleteOpeningIndex)
					{
						entity.DeleteLinkageItem(linkageItem.Name);
						lIndex--;
					}
					else if (index > deleteOpeningIndex)
					{
						// Openings after the deleted one move down by one index. The link is
						// copied, removed and re-added later with the new index.
						newLinkageItem = new LinkageItem(linkageItem);
						entity.DeleteLinkageItem(linkageItem.Name);
						if (parameterName != "OpeningPassPointOfLower" &&
							parameterName != "OpeningPassPointOfUpper")
						{
							// OnLine-type opening names keep their bracket parameter. Pass-point
							// names have none.
							retVal = parameterName + "(" + (index - 1) +
								")(" + index2 + ")[" + param + "]";
						}
						else
						{
							retVal = parameterName + "(" + (index - 1) +
								")(" + index2 + ")";
						}
						newLinkageItem.Parameter1 = retVal;
						newItemList.Add(newLinkageItem);
						lIndex--;
					}
				}
				// Items are re-added only after the scan. Adding them during the scan would let
				// the loop meet and shift them a second time.
				foreach (LinkageItem item in newItemList)
				{
					entity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
				}
				newItemList.Clear();
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region 通過点情報を検索して削除する
		/// <summary>
		/// 通過点情報を検索して削除する
		/// </summary>
		/// <param name="deletePointIndex">通過点が削除されたときのインデックス</param>
		protected void DeletePassPointChangeLinkedItem(int deletePointIndex)
		{
			// Called before the vertex is removed, so Vertexs.Count below is still the old count.
			// Edge OnLineOfLower(i)[t] runs from vertex i to vertex i+1 at fraction t, so removing
			// vertex d joins edges d-1 and d into one edge.
			this.Backup();
			List<uint> idList = base.GetLinkedList();
			if (idList == null)
			{
				return;
			}
			DbEntity entity;
			string parameterName;
			int index;
			LinkageItem linkageItem;
			List<LinkageItem> newItemList = new List<LinkageItem>();
			string parameter;
			string retVal;
			foreach (uint id in idList)
			{
				entity = this.FindEntity(id);
				if (entity == null)
				{
					continue;
				}
				int lIndex;
				double param;
				LinkageItem newLinkageItem;
				for (lIndex = 0; lIndex < entity.CountLinkageItem(); lIndex++)
				{
					linkageItem = entity.GetLinkageItem(lIndex);
					if (linkageItem.ID != this.ID || string.IsNullOrEmpty(linkageItem.Parameter1))
					{
						continue;
					}
					parameter = linkageItem.Parameter1;
					parameterName = StringConvert.GetParameterName(parameter);
					index = StringConvert.GetParameterParenthesisToInt(parameter, 0);
					param = StringConvert.GetParameterBracketToDouble(parameter, 0);
					// PassPoint and OnLine names mark single vertices, or the vertical edges at a
					// vertex. Every other name falls into this branch, and only the lower and
					// upper outline edges are rewritten there.
					if (parameterName != "PassPointOfLower" &&
						parameterName != "PassPointOfUpper" &&
						parameterName != "OnLine")
					{
						if ((parameterName == "OnLineOfLower" ||
							parameterName == "OnLineOfUpper") &&
							index >= deletePointIndex - 1)
						{
							newLinkageItem = new LinkageItem(linkageItem);
							entity.DeleteLinkageItem(linkageItem.Name);
							// The edge before the removed vertex becomes the first half of the
							// joined edge. For example, removing vertex 2 turns
							// OnLineOfLower(1)[0.4] into OnLineOfLower(1)[0.2].
							if (index == deletePointIndex - 1)
							{
								newLinkageItem.Parameter1 = parameterName + "(" + index +
								")[" + (param * 0.5) + "]";
							}
							else if (index == deletePointIndex)
							{
								// The edge that started at the removed vertex becomes the second
								// half of the joined edge. For example, removing vertex 2 turns
								// (2)[0.4] into (1)[0.7]. When vertex 0 is removed, index -1 wraps
								// to Count-2, the last index after removal.
								newLinkageItem.Parameter1 = parameterName + "(" +
									((index - 1) < 0 ? (this.Vertexs.Count - 2) : (index - 1)) +
									")[" + (param * 0.5 + 0.5) + "]";
							}
							else if (deletePointIndex == 0 && index == this.Vertexs.Count - 1)
							{
								// When vertex 0 is removed, the closing edge from the last vertex
								// to vertex 0 becomes the first half of the new closing edge at
								// Count-2.
								newLinkageItem.Parameter1 = parameterName + "(" +
									(this.Vertexs.Count - 2) + ")[" + (param * 0.5) + "]";
							}
							else
							{
								// Later edges only move down by one index and keep their fraction.
								// For example, (5)[0.4] becomes (4)[0.4].
								newLinkageItem.Parameter1 = parameterName + "(" +
									((index - 1) < 0 ? (this.Vertexs.Count - 2) : (index - 1)) +
									")[" + param + "]";
							}
							newItemList.Add(newLinkageItem);
							lIndex--;
						}
					}
					else if (index == deletePointIndex)
					{
						// A link to the removed vertex, or to its vertical edge, is dropped.
						entity.DeleteLinkageItem(linkageItem.Name);
						lIndex--;
					}
					else if (index > deletePointIndex)
					{
						newLinkageItem = new LinkageItem(linkageItem);
						entity.DeleteLinkageItem(linkageItem.Name);
						// Vertical edge names keep their bracket fraction. Pass-point names have
						// none.
						if (parameterName == "OnLine")
						{
							retVal = parameterName + "(" + (index - 1) +
								")[" + param + "]";
						}
						else
						{
							retVal = parameterName + "(" + (index - 1) + ")";
						}
						newLinkageItem.Parameter1 = retVal;
						newItemList.Add(newLinkageItem);
						lIndex--;
					}
				}
				foreach (LinkageItem item in newItemList)
				{
					entity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
				}
				newItemList.Clear();
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region 通過点を追加したときに、参照リンク情報を更新する
		/// <summary>
		/// 通過点を追加したときに、参照リンク情報を更新する
		/// </summary>
		/// <param name="addPointIndex">追加した通過点のインデックス</param>
		protected void AddPassPointChangeLinkedItem(int addPointIndex)
		{
			// This is the mirror of DeletePassPointChangeLinkedItem. Inserting at index a splits
			// edge a-1 into two halves, and every vertex index from a upward moves up by one.
			this.Backup();
			List<uint> idList = base.GetLinkedList();
			if (idList == null)
			{
				return;
			}
			DbEntity entity;
			LinkageItem linkageItem;
			string parameterName;
			int index;
			double param;
			LinkageItem newLinkageItem;
			List<LinkageItem> newItemList = new List<LinkageItem>();
			string parameter;
			string retVal;
			foreach (uint id in idList)
			{
				entity = this.FindEntity(id);
				if (entity == null)
				{
					continue;
				}
				int lIndex;
				for (lIndex = 0; lIndex < entity.CountLinkageItem(); lIndex++)
				{
					linkageItem = entity.GetLinkageItem(lIndex);
					if (linkageItem.ID != this.ID || string.IsNullOrEmpty(linkageItem.Parameter1))
					{
						continue;
					}
					parameter = linkageItem.Parameter1;
					parameterName = StringConvert.GetParameterName(parameter);
					index = StringConvert.GetParameterParenthesisToInt(parameter, 0);
					param = StringConvert.GetParameterBracketToDouble(parameter, 0);
					if (parameterName != "PassPointOfLower" &&
						parameterName != "PassPointOfUpper" &&
						parameterName != "OnLine")
					{
						if ((parameterName == "OnLineOfLower" ||
							parameterName == "OnLineOfUpper") &&
							index >= addPointIndex - 1)
						{
							newLinkageItem = new LinkageItem(linkageItem);
							entity.DeleteLinkageItem(linkageItem.Name);
							// The split edge keeps links on its first half by doubling the
							// fraction, for example (2)[0.25] becomes (2)[0.5] when inserting at
							// 3. Links on the second half move to the new edge, for example
							// (2)[0.75] becomes (3)[0.5].
							if (index == addPointIndex - 1)
							{
								if (param >= 0.5)
								{
									newLinkageItem.Parameter1 = parameterName + "(" +
										(index + 1) + ")[" + ((param - 0.5) * 2.0) +
										"]";
								}
								else
								{
									newLinkageItem.Parameter1 = parameterName + "(" + index +
									")[" + (param * 2.0) + "]";
								}
							}
							else
							{
								// Edges after the split only move up by one index, for example
								// (4)[0.3] becomes (5)[0.3].
								newLinkageItem.Parameter1 = parameterName + "(" +
									(index + 1) + ")[" + param + "]";
							}
							newItemList.Add(newLinkageItem);
							lIndex--;
						}
					}
					else if (index >= addPointIndex)
					{
						newLinkageItem = new LinkageItem(linkageItem);
						entity.DeleteLinkageItem(linkageItem.Name);
						if (parameterName == "OnLine")
						{
							retVal = parameterName + "(" + (index + 1) +
								")[" + param + "]";
						}
						else
						{
							retVal = parameterName + "(" + (index + 1) + ")";
						}
						newLinkageItem.Parameter1 = retVal;
						newItemList.Add(newLinkageItem);
						lIndex--;
					}
				}
				foreach (LinkageItem item in newItemList)
				{
					entity.AddLinkageItem(item.Name, this, item.Parameter1, item.Parameter2);
				}
				newItemList.Clear();
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region PolyfaceSolid取得メソッド
		/// <summary>
		/// PolyfaceSolid取得メソッド
		/// </summary>
		/// <param name="drawingSurface">視点</param>
		/// <returns>PolyfaceSolid取得メソッド</returns>
		public PrimitiveList GetPolyfaceSolids(ValleLia.Drawing.IDrawingSurface drawingSurface, bool setOpening, bool clipCheck, List<Line> envelopeLines)
		{
			bool clipped = false;
			// Throws away the clipped flag.
			return this.GetPolyfaceSolids(drawingSurface, setOpening, clipCheck, ref clipped, envelopeLines);
		}
		#endregion

		#region PolyfaceSolid取得メソッド
		/// <summary>
		/// PolyfaceSolid取得メソッド
		/// </summary>
		/// <param name="drawingSurface">視点</param>
		/// <returns>PolyfaceSolid取得メソッド</returns>
		public PrimitiveList GetPolyfaceSolids(ValleLia.Drawing.IDrawingSurface drawingSurface, bool setOpening, bool clipCheck)
		{
			bool clipped = false;
			// Throws away the clipped flag and collects no envelope lines.
			return this.GetPolyfaceSolids(drawingSurface, setOpening, clipCheck, ref clipped, null);
		}
		#endregion

		#region 値設定メソッド
		/// <summary>
		/// 値設定メソッド
		/// </summary>
		/// <param name="points">値</param>
		public void SetPoints(ValleLia.Math.PointArray points)
		{
			this.Backup();
			// Replaces the outline with the given 3D points. The base point is moved to the center
			// next, and then openings are checked against the re-centred outline, in that order.
			this.polyface.SetPoints(points);
			this.SetBasePointToCenter();
			this.OptimizationOpenings();
		}
		#endregion
		#region 頂点列挿入メソッド
		/// <summary>
		/// 頂点列挿入メソッド
		/// </summary>
		/// <param name="index">頂点位置インデックス</param>
		/// <param name="vertex">頂点</param>
		public void InsertVertex(int index, ValleLia.Math.Point2D vertex)
		{
			this.Backup();
			//リンク図形の参照データを更新する
			this.AddPassPointChangeLinkedItem(index);
			this.polyface.Vertexs.Insert(index, vertex);
			GC.KeepAlive(this);
		}
		#endregion

		#region 頂点列削除メソッド
		/// <summary>
		/// 頂点列削除メソッド
		/// </summary>
		/// <param name="index">頂点位置インデックス</param>
		public void RemoveVertex(int index)
		{
			this.Backup();
			//リンク図形の参照リンク情報を更新する
			this.DeletePassPointChangeLinkedItem(index);
			this.polyface.Vertexs.RemoveAt(index);
			// Removing a vertex can shrink the outline, so openings are checked again.
			this.OptimizationOpenings();
		}
		#endregion

		#region 頂点間隔調整メソッド
		/// <summary>
		/// 頂点間隔調整メソッド
		/// </summary>
		public void RemoveContinueSamePoint()
		{
			this.Backup();
			// Joins runs of coincident vertices. The true argument is passed straight to the
			// polyface method.
			this.polyface.Vertexs.RemoveContinueSamePoint(true);
			GC.KeepAlive(this);
		}
		#endregion

		#region 開口部が重なっている開口部を除去する
		/// <summary>
		/// 開口部が重なっている開口部を除去する
		/// </summary>
		public void RemoveSameOpening()
		{
			this.Backup();
			// Removes openings that overlap. Link parameters are not rewritten here.
			this.openingList.RemoveSameOpening();
			GC.KeepAlive(this);
		}
		#endregion


		#region 最大天井ふところ取得メソッド
		/// <summary>
		/// 最大天井ふところ取得メソッド
		/// </summary>
		/// <returns></returns>
		public double GetMaxThickness()
		{
			int index;
			PointArray bottomPoints;
			double retVal, tmpThick;
			Point point, normalO, beamNormal, offsetVector;
			Plane upperBottomPlane;
			Point upperBottomPoint;
			Plane beamPlane;
			// bottomRect is the range rectangle moved back along its normal by Thickness, and
			// beamPlane passes through its center with the ceiling Normal. The upper plane passes
			// through the unshifted center with NormalOfUpper.
			Rectangle bottomRect = this.polyface.GetRange();
			offsetVector = bottomRect.Normal * this.Thickness;
			bottomRect.Center -= offsetVector;
			Rectangle rect = this.polyface.GetRange();
			upperBottomPlane = new Plane();
			normalO = this.NormalOfUpper;
			upperBottomPlane.Normal = normalO;
			upperBottomPlane.Point = rect.Center;
			beamPlane = new Plane();
			beamNormal = this.Normal;
			beamPlane.Normal = beamNormal;
			beamPlane.Point = bottomRect.Center;
			retVal = 0.0;
			// Each outline vertex is placed on the tilted upper plane. The largest distance from
			// such a point to beamPlane is the result. When the two planes are parallel and, for
			// example, 200 apart, the result is 200.
			bottomPoints = this.polyface.GetPoints(upperBottomPlane);
			for (index = 0; index < bottomPoints.Count; index++)
			{
				normalO = this.Normal;
				upperBottomPoint = bottomPoints[index] - beamPlane.Point;
				// Points on the far side of beamPlane, against Normal, are skipped. The result
				// starts at 0, so it stays 0 when no point qualifies.
				if (!(upperBottomPoint.ComponentsOfVector(normalO) < 0))
				{
					point = bottomPoints[index];
					tmpThick = beamPlane.GetDistance(point);
					if (retVal < tmpThick)
					{
						retVal = tmpThick;
					}
				}
			}
			GC.KeepAlive(this);
			return retVal;
		}
		#endregion
		#region ふところの中間面
		/// <summary>
		/// ふところの中間面
		/// </summary>
		/// <returns>ふところの中間面</returns>
		private Plane GetMiddlePlane()
		{
			Point normal, vector, point, normal2;
			Plane middlePlane;
			middlePlane = new Plane();
			normal = this.NormalOfUpper;
			// For StrangeThickness the plane normal is the unit average of Normal and
			// NormalOfUpper, which bisects the two faces. For every other type, NormalOfUpper is
			// used as it is.
			if (this.Type == CeilingType.StrangeThickness)
			{
				normal2 = this.NormalOfUpper;
				Point middleNormal = (this.Normal + normal2) / 2.0;
				normal = middleNormal.UnitVector();
			}
			middlePlane.Normal = normal;
			// The plane passes halfway through the slab along Normal. For example, with thickness
			// 300 it lies 150 from the base point.
			vector = this.Normal * this.Thickness * 0.5;
			point = this.BasePoint + vector;
			middlePlane.Point = point;
			GC.KeepAlive(this);
			return middlePlane;
		}
		#endregion
		#region 天井の中間面に投影したPolyface
		/// <summary>
		/// 天井の中間面に投影したPolyface
		/// </summary>
		/// <returns>天井の中間面に投影したPolyface</returns>
		private Polyface GetProjectPolyfaceByMiddlePlane()
		{
			Polyface polyface;
			int index;
			PointArray polyfacePoints, points;
			Point point, vector, cross, normal, normal2, basePoint;
			Plane upperBottomPlane;
			Point upperBottomPoint;

			Plane middlePlane = this.GetMiddlePlane();
			upperBottomPlane = new Plane();
			basePoint = this.Normal * this.Thickness * 0.5;
			upperBottomPoint = this.BasePoint + basePoint;
			upperBottomPlane.Point = upperBottomPoint;
			normal = this.NormalOfUpper;
			upperBottomPlane.Normal = normal;
			polyface = this.polyface.Clone();
			// The vertices are taken on a plane through the half-thickness point with
			// NormalOfUpper. They are then slid along -Normal onto the middle plane, so the result
			// is a flat slice through the middle of the slab.
			polyfacePoints = this.polyface.GetPoints(upperBottomPlane);
			points = new PointArray();
			for (index = 0; index < polyfacePoints.Count; index++)
			{
				normal2 = -this.Normal;
				point = polyfacePoints[index];
				vector = middlePlane.Project(point, normal2);
				points.Add(vector);
			}
			normal = -this.Normal;
			// The base point is moved onto the middle plane the same way, so the cloned polyface
			// keeps a matching origin.
			vector = middlePlane.Project(this.polyface.Point, normal);
			polyface.Point = vector;
			polyface.Normal = middlePlane.Normal;
			// The new X axis is YVector crossed with the middle-plane normal, made unit length.
			// This keeps the local Y direction while following the tilt.
			cross = Point.Cross(this.YVector, middlePlane.Normal);
			point = cross.UnitVector();
			polyface.Vector = point;
			polyface.SetPoints(points);
			polyface.Vertexs.RemovePricklePoint(true);
			// Prickle points are removed first, then the winding is made counterclockwise, so
			// IntersectsViewportClipBox always gets a clean outline with the same orientation.
			if (polyface.Vertexs.IsClockwise())
			{
				polyface.Vertexs.Reverse();
			}
			GC.KeepAlive(this);
			return polyface;
		}
		#endregion

		#region IFC用のプリミティブリストの取得
		/// <summary>
		/// IFC用のプリミティブリストの取得
		/// </summary>
		/// <param name="drawingSurface">描画面</param>
		/// <returns>プリミティブリスト</returns>
		public override ValleLia.Primitives.PrimitiveList GetIfcPrimitiveList(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Math.DivideSetting divide)
		{
			ValleLia.Primitives.PrimitiveList retList = new ValleLia.Primitives.PrimitiveList();
			// The IFC body is a single solid without cut openings. GetIfcOpeningPrimitiveList
			// gives the openings as separate solids.
			retList.Add(this.GetPolyfaceSolid());
			GC.KeepAlive(this);
			return retList;
		}
		#endregion

		/// <summary>ＩＦＣ開口部プリミティブリストメソッド</summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="divide">分割数</param>
		/// <returns>ＩＦＣ開口部プリミティブリスト</returns>
		public override ValleLia.Primitives.PrimitiveList GetIfcOpeningPrimitiveList(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Math.DivideSetting divide)
		{
			int index;
			ValleLia.Primitives.PrimitiveList retList = new ValleLia.Primitives.PrimitiveList();
			PolyfaceSolid solid;
			solid = this.GetPolyfaceSolid();
			// The ceiling solid is reused as a template. Its outline is replaced by each opening's
			// outline, so every opening solid keeps the ceiling's planes and thickness.
			for (index = 0; index < this.openingList.Count(); index++)
			{
				if (this.openingList.IsCircle(index))
				{
					Circle circle;
					Point point;
					circle = this.GetOpeningEditCircle(index);
					// A circle opening's point list is just its center on the upper plane. The
					// center is moved there before the circle is divided with the given setting.
					point = this.GetOpeningPoints(index)[0];
					circle.Center = point;
					solid.SetPoints(circle.Divide(divide));
				}
				else
				{
					solid.SetPoints(this.GetOpeningPoints(index));
				}
				// Each iteration changes the same solid object, so a clone is stored. Without the
				// clone, every list entry would end up as the last opening.
				retList.Add(solid.Clone());
			}
			GC.KeepAlive(this);
			return retList;
		}

		/// <summary>
		/// ブロックのふところを取得する
		/// </summary>
		/// <returns>ブロックのふところ</returns>
		public override double GetThicknessForOpeningCEQFormat()
		{
			return this.Thickness;
		}

		#region CEQ建物部材データ出力取得メソッド
		/// <summary>
		/// CEQ建物部材データ出力取得メソッド
		/// </summary>
		/// <param name="fileVersion">fileVersion</param>
		/// <param name="activeViewport">アクティブビューポート</param>
		/// <param name="isIfcLoad">IFC読込時はtrue</param>
		/// <returns>CEQ建物部材データ出力取得メソッド</returns>
		public override List<string[]> GetArchitectureCEQFormatList(double fileVersion, Viewport activeViewport, bool isIfcLoad)
		{
			string sWork;
			string[] intArray;
			int index;
			int count;
			int offset;
			PointArray points;
			List<short> dividedTriangles;
			bool isOver;
			double thickness;
			Point2DArray projectPoints2D;
			ValleLia.Math.Polyface polyface;
			double upThick, offsetHeight;
			List<string[]> retList;
			PointArray openningPoints;
			List<PointArray> openningPointsList;
			Point center;
			Circle circle;
			Point point, axis, openndNormal, openningVector, openndPoint, offsetVector, openingCross;
			Plane upperBottomPlane;
			sWork = null;
			// Formats older than version 4 get no ceiling records. The caller receives null, not
			// an empty list.
			if (fileVersion < 4)
			{
				return null;
			}
			retList = new List<string[]>();
			thickness = this.GetMaxThickness();
			Point normalO = this.NormalOfUpper;
			Point beamNormal = this.Normal;
			// theta is the angle in degrees between the lower and upper face normals. It is turned
			// into radians below.
			double theta = beamNormal.Angle(normalO);
			upThick = 0;
			if (this.Type == CeilingType.Normal)
			{
				Rectangle range = this.polyface.GetRange();
				// For Normal ceilings, upThick is the rise of the tilted top over half the width.
				// For example, theta 30 and width 4000 give 0.5 x 2000 = 1000.
				upThick = System.Math.Sin(Angle.ToRadian(theta)) * (range.Width * 0.5);
			}
			isOver = false;
			// The first axis that Normal is not perpendicular to is tried in the order Z, X, Y.
			// isOver is set when Normal points toward the negative side of that axis by more than
			// 0.001. For example, Normal (0,0,-1) sets it, and (0,1,0) falls through to Y and does
			// not.
			axis = Point.ZVector;
			beamNormal = this.Normal;
			if (beamNormal.IsVertical(axis))
			{
				axis = Point.XVector;
				if (beamNormal.IsVertical(axis))
				{
					axis = Point.YVector;
					if (beamNormal.ComponentsOfVector(axis) < -0.001)
					{
						isOver = true;
					}
				}
				else
				{
					if (beamNormal.ComponentsOfVector(axis) < -0.001)
					{
						isOver = true;
					}
				}
			}
			else
			{
				if (beamNormal.ComponentsOfVector(axis) < -0.001)
				{
					isOver = true;
				}
			}
			sWork = null;
			GetParameter("CenterPointOfLower", ref sWork);
			openndNormal = this.Normal;
			openningVector = this.Normal * thickness;
			// The export plane starts one maximum thickness above the lower center, along Normal.
			openndPoint = Point.Parse(sWork) + openningVector;
			// For a ceiling facing the other way, the normal is flipped. The point is moved back
			// by the thickness and then by upThick, so it ends up upThick beyond the lower center
			// on the flipped side.
			if (isOver)
			{
				openndNormal.Reverse();
				openningVector = openndNormal * thickness;
				openndPoint += openningVector;
				point = openndNormal * upThick;
				openndPoint += point;
			}
			upperBottomPlane = new Plane();
			upperBottomPlane.Normal = openndNormal;
			upperBottomPlane.Point = openndPoint;
			polyface = this.polyface.Clone();
			polyface.Vertexs.RemovePricklePoint(true);
			// The outline is split into pieces of at most 16 points, which matches the 16 CP slots
			// written for each record below.
			openningPointsList = polyface.DivideFace(16, upperBottomPlane);
			// When splitting gives nothing, the outline is cut into triangles instead. More than
			// 600 indices (200 triangles) makes the whole export return null.
			if (openningPointsList.Count == 0)
			{
				dividedTriangles = polyface.DivideTriangle();
				if (dividedTriangles.Count > 600)
				{
					GC.KeepAlive(this);
					return null;
				}
				points = polyface.GetPoints();
				for (index = 0; index < dividedTriangles.Count - 2; index += 3)
				{
					openningPoints = new PointArray(3);
					point = points[dividedTriangles[index]];
					openningPoints.Add(point);
					point = points[dividedTriangles[index + 2 - 1]];
					openningPoints.Add(point);
					point = points[dividedTriangles[index + 2]];
					openningPoints.Add(point);
					openningPointsList.Add(openningPoints);
				}
			}
			// The same height value is written into every outline record and is passed on to every
			// opening record.
			offsetHeight = upThick + thickness;
			foreach (PointArray cPoints in openningPointsList)
			{
				// Each record has 37 fields. Fields 0 and 1 are left null for the caller, 2 and 3
				// hold fixed codes, and 4 and 5 hold the height and the point count.
				intArray = new string[37];
				intArray[2] = "5";
				intArray[3] = "2";
				intArray[4] = "H=" + offsetHeight;
				// The first point of a piece goes into fields 24 and 25. CPN therefore counts the
				// remaining points. For example, a 4-point piece gives CPN=3 and CP1 to CP3.
				count = cPoints.Count - 1;
				intArray[5] = "CPN=" + count;
				offset = 1;
				do
				{
					// Point number offset goes into field offset+5, so CP1 is field 6. Slots past
					// the end of the piece are filled with "0".
					if (cPoints.Count > offset)
					{
						point = cPoints[offset];
						intArray[offset + 5] = "CP" + offset + "=" + point.ToCEQString();
					}
					else
					{
						intArray[offset + 5] = "0";
					}
					offset++;
				}
				while (offset <= 16);
				intArray[21] = "0";
				intArray[22] = "0";
				intArray[23] = "0";
				point = cPoints[0];
				intArray[24] = point.ToCEQString();
				point = cPoints[0];
				intArray[25] = point.ToCEQString();
				intArray[26] = "0";
				intArray[27] = "0";
				intArray[28] = "0";
				intArray[29] = "0";
				intArray[30] = "0";
				intArray[31] = "0";
				intArray[32] = "0";
				intArray[33] = "0";
				intArray[34] = "0";
				// The last two fields are "0" before version 7 and empty from version 7 on.
				if (fileVersion < 7)
				{
					intArray[35] = "0";
					intArray[36] = "0";
				}
				else
				{
					intArray[35] = "";
					intArray[36] = "";
				}
				retList.Add(intArray);
			}
			// Opening records are added only when at least one ceiling record was written.
			if (retList.Count != 0)
			{
				for (index = 0; index < this.openingList.Count(); index++)
				{
					// The opening center is projected onto the export plane. For a ceiling facing
					// the other way it is pushed along Normal by the full export height.
					point = this.GetOpeningPoints(index).CenterPoint;
					center = upperBottomPlane.Project(point);
					if (isOver)
					{
						offsetVector = this.Normal * offsetHeight;
						center += offsetVector;
					}
					openningVector = this.OpeningVector;
					openingCross = Point.Cross(this.OpeningNormal, openningVector);
					// Circle openings are divided and turned into 2D outline coordinates. Polygon
					// openings use their stored 2D points directly.
					if (this.openingList.IsCircle(index))
					{
						circle = this.GetOpeningEditCircle(index);
						point = this.GetOpeningPoints(index)[0];
						circle.Center = point;
						projectPoints2D = this.polyface.CreateOpeningPoints(circle.Divide());
					}
					else
					{
						projectPoints2D = this.openingList.GetOpeningPoints2D(index);
					}
					openndNormal = -this.OpeningNormal;
					openningVector = this.OpeningVector;
					retList.Add(GetOpeningCEQFormat(fileVersion, projectPoints2D, CEQOpeningType.Other, center, openningVector, openingCross, openndNormal, offsetHeight));
				}
			}
			GC.KeepAlive(this);
			return retList;
		}
		#endregion

		#region オープニング
		#region オープニングを指定したCanvasを開けられるかの判定

		/// <summary>
		/// オープニングを指定したCanvasを開けられるかの判定
		/// </summary>
		public override bool CanHaveOpening
		{
			get
			{
				return true;
			}
		}

		#endregion
		#region オープニングの追加

		/// <summary>
		/// オープニングの追加
		/// </summary>
		/// <param name="points">追加を行う座標の配列</param>
		public override void AddOpening(PointArray points)
		{
			this.Backup();
			// A null placeholder is added first so that SetOpeningPoints, which ignores indices
			// beyond the list, has a slot to fill.
			this.openingList.Add((Point2DArray)null);
			this.SetOpeningPoints(this.openingList.Count() - 1, points);
			GC.KeepAlive(this);
		}
		#endregion
		#region オープニングの値セット
		/// <summary>
		/// オープニングの値セット
		/// </summary>
		/// <param name="index">挿入するOpeningRectのIndex</param>
		/// <param name="points">挿入を行う座標の配列</param>
		public override void SetOpeningPoints(int index, PointArray points)
		{
			// An index past the end is ignored without Backup, so no undo step is recorded.
			if (this.openingList.Count() <= index)
			{
				GC.KeepAlive(this);
				return;
			}
			this.Backup();
			// The 3D points are converted by the polyface into the 2D opening coordinates that the
			// list stores.
			Point2DArray projectPoints2D = this.polyface.CreateOpeningPoints(points);
			this.openingList.SetOpeningPoints(index, projectPoints2D);
			GC.KeepAlive(this);
		}
		#endregion
		#region オープニングの値セット
		/// <summary>
		/// オープニングの値セット
		/// </summary>
		/// <param name="index">挿入するOpeningRectのIndex</param>
		/// <param name="points">挿入を行う座標の配列</param>
		public override void SetOpeningVertexs(int index, Point2DArray points)
		{
			// Unlike SetOpeningPoints, this stores 2D points as given, with no range check and no
			// conversion.
			this.Backup();
			this.openingList.SetOpeningPoints(index, points);
			GC.KeepAlive(this);
		}
		#endregion

		#region オープニングの取得
		/// <summary>
		/// オープニングの取得
		/// </summary>
		/// <param name="index">返還させたいオープニングのインデックス</param>
		/// <returns></returns>
		public override ValleLia.Math.PointArray GetOpeningPoints(int index)
		{
			Point normal;
			Plane plane;
			Point point;
			plane = new Plane();
			// The default target plane passes through the base point and tilts with the upper
			// face.
			point = this.BasePoint;
			plane.Point = point;
			normal = this.NormalOfUpper;
			plane.Normal = normal;
			return this.GetOpeningPoints(index, plane);
		}
		#endregion

		#region オープニングの取得

		/// <summary>
		/// オープニングの取得
		/// </summary>
		/// <param name="index">返還させたいオープニングのインデックス</param>
		/// <param name="plane">投影する平面</param>
		/// <returns></returns>
		public override PointArray GetOpeningPoints(int index, Plane plane)
		{
			Point retVal;
			int index2;
			PointArray retVertexs;
			ValleLia.Math.Point2DArray vertexs;
			vertexs = this.openingList.GetOpeningPoints2D(index);
			retVertexs = new PointArray(vertexs.Count);
			double result;
			Point retPlanePoint;
			Point name = this.Vector;
			Point yVector = this.YVector;
			retVal = new Point();
			Point zVector = this.Normal;
			// This Valvavan value is the divisor when each point is slid along Normal. When it is
			// near zero, an empty array is returned instead of dividing.
			result = Point.Valvavan(plane.Normal, zVector);
			if (Calc.IsNearZero(result))
			{
				GC.KeepAlive(this);
				return retVertexs;
			}

			// A circle gives one point, its center. Callers read [0] and get the radius from
			// GetOpeningEditCircle.
			if (this.openingList.IsCircle(index))
			{
				Circle openingCircle = this.GetOpeningEditCircle(index);
				Point coY = yVector * openingCircle.Center.Y;
				Point coX = name * openingCircle.Center.X;
				// The local coordinates are laid out from the plane point, with X along Vector and
				// Y along YVector.
				retVal = plane.Point + coX + coY;
				Point normalPoint = plane.Point - retVal;
				double baseDis = Point.Valvavan(plane.Normal, normalPoint);
				// Each opening point lies in the ceiling's local X/Y frame and is slid along
				// Normal onto the target plane. The step along Normal is valvavan(n, P0 - R) / valvavan(n,
				// Normal).
				zVector = this.Normal * (baseDis / result);
				retPlanePoint = zVector + retVal;
				retVertexs.Add(retPlanePoint);
			}
			else
			{
				Point2D vertex;
				// Each stored vertex becomes one output point in the same order, so output indices
				// match stored indices.
				for (index2 = 0; index2 < vertexs.Count; index2++)
				{
					vertex = vertexs[index2];
					Point coY = yVector * vertex.Y;
					Point coX = name * vertex.X;
					retVal = plane.Point + coX + coY;
					Point normalPoint = plane.Point - retVal;
					double baseDis = Point.Valvavan(plane.Normal, normalPoint);
					zVector = this.Normal * (baseDis / result);
					retPlanePoint = zVector + retVal;
					retVertexs.Add(retPlanePoint);
				}
			}
			GC.KeepAlive(this);
			return retVertexs;
		}
		#endregion

		#region オープニングの取得
		/// <summary>
		/// オープニングの取得
		/// </summary>
		/// <param name="index">返還させたいオープニングのインデックス</param>
		/// <returns></returns>
		public override Point2DArray GetOpeningVertexs(int index)
		{
			Point2DArray openingVertexs;
			// Returns the stored 2D points, or null for a placeholder slot.
			openingVertexs = this.openingList.GetOpeningPoints2D(index);
			GC.KeepAlive(this);
			return openingVertexs;
		}
		#endregion

		#region オープニングの削除
		/// <summary>
		/// オープニングの削除
		/// </summary>
		/// <param name="index">削除するOpeningRectのIndex</param>
		public override void RemoveOpeningAt(int index)
		{
			this.Backup();
			//リンク図形の参照リンク情報を更新する
			this.DeleteOpeningChangeLinkedItem(index);
			this.openingList.RemoveAt(index);
			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// オープニングをクリアする
		/// </summary>
		public override void ClearOpening()
		{
			this.Backup();
			// Empties the opening list. Link parameters are not rewritten here.
			this.openingList.Clear();
			GC.KeepAlive(this);
		}

		#region オープニングの設置数を取得
		/// <summary>
		/// オープニングの設置数を取得
		/// </summary>
		/// <returns>オープニングの設置数</returns>
		public override int GetOpeningCount()
		{
			int count = this.openingList.Count();
			GC.KeepAlive(this);
			return count;
		}
		#endregion

		#region オープニングの形状が不正な物を除去する
		/// <summary>
		/// オープニングの形状が不正な物を除去する
		/// </summary>
		public override void OptimizationOpenings()
		{
			int index;
			List<int> errIndexList = new List<int>();
			// An opening is marked when the Spatial test against the outline finds no Inside flag.
			for (index = 0; index < this.openingList.Count(); index++)
			{
				if (this.openingList.IsCircle(index))
				{
					Point2DArray projectPoints2D;
					Point point;
					Circle circle = this.GetOpeningEditCircle(index);
					point = this.GetOpeningPoints(index)[0];
					circle.Center = point;
					int level = ValleLia.Application.DrawingSettings.DivideLevel;
					// The divide level is set to 5 for this test and restored afterwards, so the
					// check does not depend on the user's setting.
					ValleLia.Application.DrawingSettings.DivideLevel = 5;
					projectPoints2D = this.polyface.CreateOpeningPoints(circle.Divide(Calc.DefaultDivideSetting));
					ValleLia.Application.DrawingSettings.DivideLevel = level;
					if ((this.polyface.Vertexs.Spatial(projectPoints2D) & SpatialResult.Inside) == SpatialResult.None)
					{
						errIndexList.Add(index);
					}
				}
				else
				{
					if ((this.polyface.Vertexs.Spatial(this.openingList.GetOpeningPoints2D(index)) & SpatialResult.Inside) == SpatialResult.None)
					{
						errIndexList.Add(index);
					}
				}
			}
			int count;
			int errIndex;
			// Links are removed in descending index order. Each call renumbers links above its
			// index. For example, with errors [1,3], handling 1 first would rename the links of 3
			// to 2, and the call for 3 would miss them.
			for (count = errIndexList.Count - 1; count >= 0; count--)
			{
				errIndex = errIndexList[count];
				this.DeleteOpeningChangeLinkedItem(errIndex);
			}
			// Bad slots are set to null instead of being removed, so the indices in errIndexList
			// stay valid until every slot is marked.
			for (count = 0; count < errIndexList.Count; count++)
			{
				errIndex = errIndexList[count];
				this.openingList.SetOpeningPoints(errIndex, (Point2DArray)null);
			}
			int cnt = this.openingList.Count();
			// Compacts the list and removes every null slot, including placeholders left unfilled
			// by AddOpening.
			for (index = 0; index < cnt; index++)
			{
				if (this.openingList.GetOpeningPoints2D(index) == null)
				{
					this.openingList.RemoveAt(index);
					cnt--;
					index--;
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
		#region オープニングの編集時に使用するボディから投影する平面の法線
		/// <summary>
		/// オープニングの編集時に使用するボディから投影する平面の法線
		/// </summary>
		public override Point OpeningVector
		{
			get
			{
				// Openings use Vector as their X axis, the same axis GetOpeningEditCircle uses.
				return this.Vector;
			}
		}
		#endregion
		#region オープニングの編集時に使用する基本の平面の法線
		/// <summary>
		/// オープニングの編集時に使用する基本の平面の法線
		/// </summary>
		public override Point OpeningNormal
		{
			get
			{
				return this.Normal;
			}
		}
		#endregion
		#region オープニングの形状が不正の場合はtrueを返す
		/// <summary>
		/// オープニングの形状が不正の場合はtrueを返す
		/// </summary>
		/// <returns>オープニングの形状が不正の場合はtrue</returns>
		public override bool IsOpeningError()
		{
			Point2DArray points;
			Point point;
			// Runs the same inside test as OptimizationOpenings, but changes nothing and stops at
			// the first opening that fails.
			for (int index = 0; index < this.openingList.Count(); index++)
			{
				if (this.openingList.IsCircle(index))
				{
					Circle circle = this.GetOpeningEditCircle(index);
					point = this.GetOpeningPoints(index)[0];
					circle.Center = point;
					int level = ValleLia.Application.DrawingSettings.DivideLevel;
					// The divide level is set to 5 for the test and restored afterwards, as in
					// OptimizationOpenings.
					ValleLia.Application.DrawingSettings.DivideLevel = 5;
					points = this.polyface.CreateOpeningPoints(circle.Divide(Calc.DefaultDivideSetting));
					ValleLia.Application.DrawingSettings.DivideLevel = level;
					if ((this.polyface.Vertexs.Spatial(points) & SpatialResult.Inside) == SpatialResult.None)
					{
						return true;
					}
				}
				else
				{
					if ((this.polyface.Vertexs.Spatial(this.openingList.GetOpeningPoints2D(index)) & SpatialResult.Inside) == SpatialResult.None)
					{
						return true;
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}
		#endregion
		#endregion

		#region 複製生成メソッド
		/// <summary>
		/// 複製生成メソッド
		/// </summary>
		/// <returns></returns>
		public override DbEntity Clone()
		{
			// Copy decides what a clone gets, so new fields must be added to Copy.
			ACeiling clone = new ACeiling();
			clone.Copy(this);
			return clone;
		}
		#endregion

		#region 複写メソッド
		/// <summary>
		/// 複写メソッド
		/// </summary>
		public override void Copy(ValleLia.Databases.DbEntity sourceEntity)
		{
			// Base state is always copied. The ceiling fields are copied only when the source is
			// an ACeiling.
			base.Copy(sourceEntity);
			ACeiling copyEntity = sourceEntity as ACeiling;
			if (copyEntity != null)
			{
				// The polyface and the opening list are filled in place. The opening list is
				// cleared first so that no old openings remain.
				this.polyface.Copy(copyEntity.polyface);
				this.type = copyEntity.type;
				this.baseFloorName = copyEntity.baseFloorName;
				this.thickness = copyEntity.thickness;
				this.normalOfUpper = copyEntity.normalOfUpper;
				this.paint = copyEntity.paint;
				this.penColor = copyEntity.penColor;
				this.penWidth = copyEntity.penWidth;
				this.penPattern = copyEntity.penPattern;
				this.hatchStyle = copyEntity.hatchStyle;
				this.hatchPitch = copyEntity.hatchPitch;
				this.hatchWidth = copyEntity.hatchWidth;
				this.cgColor = copyEntity.cgColor;
				this.openingList.Clear();
				this.openingList.Copy(copyEntity.openingList);
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region ディクショナリ読込メソッド
		/// <summary>
		/// ディクショナリ読込メソッド
		/// </summary>
		/// <param name="reader">ディクショナリデータのリーダ</param>
		public override void Read(DictionaryReader reader)
		{
			const bool sucess = true;
			base.Read(reader);
			// The ceiling type is read from the key BeamType, the same key Write uses.
			reader.ReadEnum<CeilingType>("BeamType", ref this.type);
			// Base point, Vector and Normal are read straight into the polyface frame.
			reader.ReadPoint("BasePoint", ref this.polyface.Point);
			reader.ReadVector("Vector", ref this.polyface.Vector);
			reader.ReadVector("Normal", ref this.polyface.Normal);
			reader.ReadString("BaseFloorName", ref this.baseFloorName);
			reader.ReadDouble("Thickness", ref this.thickness);
			reader.ReadVector("NormalOfUpper", ref this.normalOfUpper);


			// 属性
			reader.ReadInt16("PenColor", ref this.penColor);
			reader.ReadInt16("PenWidth", ref this.penWidth);
			reader.ReadInt16("PenPattern", ref this.penPattern);
			reader.ReadInt16("HatchStyle", ref this.hatchStyle);
			reader.ReadSingle("HatchPitch", ref this.hatchPitch);
			reader.ReadInt16("HatchWidth", ref this.hatchWidth);
			reader.ReadEnum<PaintFlags>("Paint", ref this.paint);
			int tmpCount = 0;
			int index;

			// When a file has no CGColor key, the color comes from the palette entry for penColor,
			// or is 0 when that index is not valid.
			if (!reader.ReadUInt32("CGColor", ref this.cgColor))
			{
				index = this.penColor;
				if (ValleLia.Application.Colors.IsEnableIndex(index))
				{
					index = this.penColor;
					this.cgColor = (uint)ValleLia.Application.Colors[index].Color.ToArgb();
				}
				else
				{
					this.cgColor = 0;
				}
			}
			// Newer data stores local 2D vertices (VertexCount, X.i, Y.i) and appends them to the
			// outline. Older data stores 3D points (PointCount, Point[i]), which SetPoints
			// converts.
			if (reader.ReadInt32("VertexCount", ref tmpCount) == sucess)
			{
				this.polyface.Vertexs.Capacity = tmpCount;
				for (int i = 0; i < tmpCount; i++)
				{
					Point2D point = new Point2D();
					reader.ReadDouble("X." + i, ref point.X);
					reader.ReadDouble("Y." + i, ref point.Y);
					this.polyface.Vertexs.Add(point);
				}
			}
			else
			{
				ValleLia.Math.PointArray pointArray = new PointArray();
				tmpCount = 0;
				if (reader.ReadInt32("PointCount", ref tmpCount))
				{
					for (int i = 0; i < tmpCount; i++)
					{
						Point point = new Point();
						reader.ReadPoint("Point[" + i + "]", ref point);
						pointArray.Add(point);
					}
					this.polyface.SetPoints(pointArray);
				}
			}
			int count = 0;
			if (reader.ReadInt32("OpeningCount", ref count))
			{
				// OpeningCount is optional. Without it, the opening list stays as constructed.
				this.openingList.SetCapacity(count);
				for (int level = 0; level < count; level++)
				{
					int len = 0;
					reader.ReadInt32("Opening." + level + ".VertexCount", ref len);
					// VertexCount 1 marks a circle saved as center and radius, matching Write. A
					// missing count leaves len at 0, and an empty polygon is added.
					if (len == 1)
					{
						Point2D point = new Point2D();
						double radius = 0;
						reader.ReadDouble("Opening." + level + ".X.Center", ref point.X);
						reader.ReadDouble("Opening." + level + ".Y.Center", ref point.Y);
						reader.ReadDouble("Opening." + level + ".Radius", ref radius);
						this.openingList.Add(point, radius);
					}
					else
					{
						Point2DArray vertex = new Point2DArray();
						vertex.Capacity = len;
						for (index = 0; index < len; index++)
						{
							Point2D point = new Point2D();
							reader.ReadDouble("Opening." + level + ".X." + index, ref point.X);
							reader.ReadDouble("Opening." + level + ".Y." + index, ref point.Y);
							vertex.Add(point);
						}
						this.openingList.Add(vertex);
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region ディクショナリ書出メソッド
		/// <summary>
		/// ディクショナリ書出メソッド
		/// </summary>
		/// <param name="writer">ディクショナリデータのライタ</param>
		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			// The keys and their order mirror Read.
			writer.WriteEnum<CeilingType>("BeamType", this.type);
			writer.WritePoint("BasePoint", this.polyface.Point);
			writer.WriteVector("Vector", this.polyface.Vector);
			writer.WriteVector("Normal", this.polyface.Normal);
			writer.WriteString("BaseFloorName", this.baseFloorName);
			writer.WriteDouble("Thickness", this.thickness);
			writer.WriteVector("NormalOfUpper", this.normalOfUpper);
			// 属性
			writer.WriteInt16("PenColor", this.penColor);
			writer.WriteInt16("PenWidth", this.penWidth);
			writer.WriteInt16("PenPattern", this.penPattern);
			writer.WriteInt16("HatchStyle", this.hatchStyle);
			writer.WriteSingle("HatchPitch", this.hatchPitch);
			writer.WriteInt16("HatchWidth", this.hatchWidth);
			writer.WriteEnum<PaintFlags>("Paint", this.paint);
			writer.WriteUInt32("CGColor", this.cgColor);
			writer.WriteInt32("VertexCount", this.polyface.Vertexs.Count);
			int index, cnt;
			for (index = 0; index < this.polyface.Vertexs.Count; index++)
			{
				writer.WriteDouble("X." + index, this.polyface.Vertexs[index].X);
				writer.WriteDouble("Y." + index, this.polyface.Vertexs[index].Y);
			}
			cnt = this.openingList.Count();
			// Null openings are removed before writing. This changes the entity and does not call
			// Backup.
			for (index = 0; index < cnt; index++)
			{
				if (this.openingList.GetOpeningPoints2D(index) == null)
				{
					this.openingList.RemoveAt(index);
					cnt--;
					index--;
				}
			}
			int count = this.openingList.Count();
			writer.WriteInt32("OpeningCount", count);
			for (int level = 0; level < count; level++)
			{
				// Circles are saved with VertexCount 1 plus center and radius, which is how Read
				// recognises them.
				if (this.openingList.IsCircle(level))
				{
					Circle circle = this.GetOpeningEditCircle(level);
					writer.WriteInt32("Opening." + level + ".VertexCount", 1);
					writer.WriteDouble("Opening." + level + ".X.Center", circle.Center.X);
					writer.WriteDouble("Opening." + level + ".Y.Center", circle.Center.Y);
					writer.WriteDouble("Opening." + level + ".Radius", circle.Radius);
				}
				else
				{
					int len = this.openingList.GetOpeningPoints2D(level).Count;
					writer.WriteInt32("Opening." + level + ".VertexCount", len);
					for (index = 0; index < len; index++)
					{
						writer.WriteDouble("Opening." + level + ".X." + index, this.openingList.GetOpeningPoints2D(level)[index].X);
						writer.WriteDouble("Opening." + level + ".Y." + index, this.openingList.GetOpeningPoints2D(level)[index].Y);
					}
				}
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region パラメータ設定メソッド
		/// <summary>
		/// パラメータ設定メソッド
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">値</param>
		/// <returns>設定できればtrue</returns>
		public override bool SetParameter(string name, string value)
		{
			Point basePoint, normvector;
			// Base parameters are tried first. Each name below goes through its property setter,
			// so Backup, rounding and value guards still apply.
			if (base.SetParameter(name, value))
			{
				return true;
			}
			else if (name == "Normal")
			{
				Point tmpNormal;
				tmpNormal = Point.Parse(value);
				this.Normal = tmpNormal;
			}
			else if (name == "Vector")
			{
				Point vector;
				vector = Point.Parse(value);
				this.Vector = vector;
			}
			else if (name == "PenColor")
			{
				this.PenColor = StringConvert.ToInt16(value);
			}
			else if (name == "PenWidth")
			{
				this.PenWidth = StringConvert.ToInt16(value);
			}
			else if (name == "PenPattern")
			{
				this.PenPattern = StringConvert.ToInt16(value);
			}
			else if (name == "HatchStyleType")
			{
				this.HatchStyleType = StringConvert.ToInt16(value);
			}
			else if (name == "HatchPitch")
			{
				this.HatchPitch = StringConvert.ToSingle(value);
			}
			else if (name == "HatchWidth")
			{
				this.HatchWidth = StringConvert.ToInt16(value);
			}
			else if (name == "Paint")
			{
				this.Paint = StringConvert.ToEnum<PaintFlags>(value);
			}
			else if (name == "CGColor")
			{
				this.CGColor = StringConvert.ToUInt32(value);
			}
			else if (name == "CeilingType")
			{
				this.Type = StringConvert.ToEnum<CeilingType>(value);
			}
			else if (name == "HeightSize")
			{
				// HeightSize sets Height, the outline size along YVector. BottomHeight sets
				// IntervalFromBottom.
				this.Height = StringConvert.ToDouble(value);
			}
			else if (name == "Width")
			{
				this.Width = StringConvert.ToDouble(value);
			}
			else if (name == "Thickness")
			{
				this.Thickness = StringConvert.ToDouble(value);
			}
			else if (name == "NormalOfUpper")
			{
				normvector = Point.Parse(value);
				this.NormalOfUpper = normvector;
			}
			else if (name == "BottomHeight")
			{
				this.IntervalFromBottom = StringConvert.ToDouble(value);
			}
			else if (name == "BaseFloorName")
			{
				this.BaseFloorName = value;
			}
			else if (name == "BasePoint")
			{
				basePoint = Point.Parse(value);
				this.BasePoint = basePoint;
			}
			else
			{
				GC.KeepAlive(this);
				return false;
			}
			// Returns true for any known name, even when the value did not change.
			return true;
		}
		#endregion
		#region パラメータチェック

		/// <summary>
		/// パラメータチェック
		/// </summary>
		/// <param name="errs">パラメータのエラー</param>
		/// <returns>OKならtrue</returns>
		public override bool CheckParameters(StringCollection errs)
		{
			bool retVal = true;
			double booksCount = this.Thickness;
			// All three checks always run, so every problem is reported. For example, thickness 0
			// and width 0.5 give two messages. errs may be null when only the result is needed.
			if (booksCount < 0.01)
			{
				retVal = false;
				if (errs != null)
				{
					errs.Add("厚みに0以下の数値は指定できません");
				}
			}
			booksCount = this.Width;
			if (booksCount < 1)
			{
				retVal = false;
				if (errs != null)
				{
					errs.Add("横に1未満の数値は指定できません");
				}
			}
			booksCount = this.Height;
			if (booksCount < 1)
			{
				retVal = false;
				if (errs != null)
				{
					errs.Add("縦に1未満の数値は指定できません");
				}
			}
			GC.KeepAlive(this);
			return retVal;
		}
		#endregion

		#region パラメータの一覧を取得
		/// <summary>
		/// パラメータの一覧を取得
		/// </summary>
		/// <returns>パラメータの一覧</returns>
		public override StringCollection GetParameterNamesOfParameterLink()
		{
			// The same names as GetPropertyIDs, except FormatedString.FormatedSize.
			StringCollection names = base.GetParameterNamesOfParameterLink();
			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("Design.HatchStyleType");
			names.Add("Design.HatchPitch");
			names.Add("Design.HatchWidth");
			names.Add("Design.Paint");
			names.Add("Design.CGColor");
			names.Add("Route.CeilingType");
			names.Add("Route.HeightSize");
			names.Add("Route.Width");
			names.Add("Route.Thickness");
			names.Add("Route.BottomHeight");
			names.Add("Route.BaseFloorName");
			names.Add("Route.Area");
			names.Add("Geometry.BasePoint");
			GC.KeepAlive(this);
			return names;
		}
		#endregion

		#region パラメータIDの一覧の取得
		/// <summary>
		/// パラメータIDの一覧の取得
		/// </summary>
		/// <param name="arg">取得情報</param>
		/// <returns>パラメータの捕捉情報</returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			// The Route names match the names SetParameter accepts without their prefix.
			// Route.HeightSize maps to Height.
			StringCollection names = base.GetPropertyIDs(arg);
			names.Add("Design.PenColor");
			names.Add("Design.PenWidth");
			names.Add("Design.PenPattern");
			names.Add("Design.HatchStyleType");
			names.Add("Design.HatchPitch");
			names.Add("Design.HatchWidth");
			names.Add("Design.Paint");
			names.Add("Design.CGColor");
			names.Add("Route.CeilingType");
			names.Add("Route.HeightSize");
			names.Add("Route.Width");
			names.Add("Route.Thickness");
			names.Add("Route.BottomHeight");
			names.Add("Route.BaseFloorName");
			names.Add("Route.Area");
			names.Add("Geometry.BasePoint");
			names.Add("FormatedString.FormatedSize");
			GC.KeepAlive(this);
			return names;
		}
		#endregion
		#region パラメータの状態を取得
		/// <summary>
		/// パラメータの状態を取得
		/// </summary>
		/// <param name="propertyID">パラメータ名</param>
		/// <returns>パラメータの状態</returns>
		public override PropertyState GetPropertyState(string propertyID)
		{
			PropertyState retVal = base.GetPropertyState(propertyID);
			if (retVal == PropertyState.None)
			{
				if (propertyID == "Design.PenColor")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Design.PenWidth")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Design.PenPattern")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchStyleType")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Design.HatchPitch")
				{
					// Pitch and line width become read-only when HatchStyleType is 0 or less,
					// because there is no hatch pattern for them to affect.
					retVal = (this.HatchStyleType <= 0 ? PropertyState.ReadOnly : PropertyState.Normal);
				}
				else if (propertyID == "Design.HatchWidth")
				{
					retVal = (this.HatchStyleType <= 0 ? PropertyState.ReadOnly : PropertyState.Normal);
				}
				else if (propertyID == "Design.Paint")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Design.CGColor")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Route.CeilingType")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Route.HeightSize")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Route.Width")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Route.Thickness")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Route.BottomHeight")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Route.BaseFloorName")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "Route.Area")
				{
					// Area and FormatedSize are computed, so they are read-only.
					retVal = PropertyState.ReadOnly;
				}
				else if (propertyID == "Geometry.BasePoint")
				{
					retVal = PropertyState.Normal;
				}
				else if (propertyID == "FormatedString.FormatedSize")
				{
					retVal = PropertyState.ReadOnly;
				}
			}
			GC.KeepAlive(this);
			return retVal;
		}

		#endregion

		#region 採寸ＩＤの一覧の取得
		/// <summary>
		/// 採寸ＩＤの一覧の取得
		/// </summary>
		/// <param name="arg">取得情報</param>
		/// <returns>採寸ＩＤの一覧</returns>
		public override StringCollection GetMeasureIDs(GetMeasureIDsArg arg)
		{
			int index;
			StringCollection retList = new StringCollection();
			PointArray points, polyfacePoints;
			// One Line ID is made for each lower-face edge and each upper-face edge, named the
			// same way as in CreateSearchPoints.
			ValleLia.Primitives.PolyfaceSolid solid = this.GetPolyfaceSolid();
			polyfacePoints = this.polyface.GetPoints(solid.PlaneOfLower);
			for (index = 0; index < polyfacePoints.Count; index++)
			{
				retList.Add("Line." + PrmName.get_OnLinesOfLower(index));
			}
			points = this.polyface.GetPoints(solid.PlaneOfUpper);
			for (index = 0; index < points.Count; index++)
			{
				retList.Add("Line." + PrmName.get_OnLinesOfUpper(index));
			}
			GC.KeepAlive(this);
			return retList;
		}
		#endregion

		#region 表示作成
		/// <summary>
		/// 図形の生成
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override DrawEntity CreateDrawEntity(IDrawingSurface drawingSurface)
		{
			// When the base gives no draw entity, nothing is drawn and null is returned.
			DrawEntity retEntity = this.CreateBasicDrawEntity(drawingSurface);
			if (retEntity == null)
			{
				return null;
			}
			EnvelopeData entityData;
			Color checkColor = new Color();
			if (this.CheckMode)
			{
				checkColor = this.GetDisplayCheckColor();
			}
			entityData = null;
			// Envelope data is fetched only when hidden-line processing has not been done yet. A
			// temporary color turns off both clip checking and that data.
			if (!retEntity.FinishedHiddenLine)
			{
				entityData = this.GetEnvelopeData(drawingSurface, !retEntity.TemporaryColor);
				if (entityData != null)
				{
					entityData.Transform(drawingSurface, false);
				}
			}
			List<Line> envelopeLines = new List<Line>();
			bool clipped = false;
			Matrix tMatrix;
			Line transformLine;
			PrimitiveList primitives = this.GetPrimitives(drawingSurface, !retEntity.TemporaryColor, ref clipped, envelopeLines);
			// When the shape was clipped and the surface shows clipped parts, the unclipped
			// primitives are also drawn. They use pen color 1000 with hidden-line processing
			// turned off.
			if (clipped)
			{
				if (this.IsShowClipped(drawingSurface))
				{
					EnvelopeData cutEntityData = this.GetEnvelopeData(drawingSurface, false);
					if (cutEntityData != null)
					{
						cutEntityData.Transform(drawingSurface, false);
					}
					List<Line> cutEnvelopeLines = new List<Line>();
					bool cutClipped = false;
					PrimitiveList cutPrimitives = this.GetPrimitives(drawingSurface, false, ref cutClipped, cutEnvelopeLines);
					if (cutEnvelopeLines.Count > 0)
					{
						if (cutEntityData == null)
						{
							cutEntityData = new EnvelopeData();
						}
						foreach (Line cutLine in cutEnvelopeLines)
						{
							// The collected lines are in model space. They are transformed by the
							// surface matrix and scale so they match the envelope data that was
							// Transformed above.
							transformLine = cutLine;
							tMatrix = drawingSurface.TransformMatrix;
							transformLine *= tMatrix;
							transformLine *= drawingSurface.TransformScale;
							cutEntityData.AddLine(transformLine.S, transformLine.E);
						}
					}
					foreach (Primitive cutPrimitive in cutPrimitives)
					{
						Primitive clonePrimitive = cutPrimitive.Clone();
						clonePrimitive.HL_NoneHiddenLine = true;
						clonePrimitive.SetPenColor((short)1000);
						clonePrimitive.AddDrawItemsToDrawEntity(retEntity, drawingSurface, cutEntityData);
					}
				}
			}
			// Envelope lines gathered while building the primitives are added to the envelope data
			// before any primitive is drawn against it.
			if (!retEntity.FinishedHiddenLine && envelopeLines.Count != 0)
			{
				if (entityData == null)
				{
					entityData = new EnvelopeData();
				}
				foreach (Line envelopeLine in envelopeLines)
				{
					transformLine = envelopeLine;
					tMatrix = drawingSurface.TransformMatrix;
					transformLine *= tMatrix;
					transformLine *= drawingSurface.TransformScale;
					entityData.AddLine(transformLine.S, transformLine.E);
				}
			}
			foreach (Primitive primitive in primitives)
			{
				// In drawings comparison, unpainted primitives are filled so that they still show.
				if ((this.DrawingsComparison && primitive.Paint == PaintFlags.None))
				{
					primitive.Paint = PaintFlags.Fill;
				}
				if (this.CheckMode)
				{
					primitive.SetPenColor(checkColor);
				}
				primitive.AddDrawItemsToDrawEntity(retEntity, drawingSurface, entityData);
			}
			GC.KeepAlive(this);
			return retEntity;
		}
		#endregion

		#region 捕捉点生成
		/// <summary>
		/// 図形の捕捉点の生成
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override SearchPoints CreateSearchPoints(IDrawingSurface drawingSurface)
		{
			SearchPoints retSearch;
			int index, nextIndex, openingIndex;
			PointArray lowerPoints, upperPoints;
			PointArray[] lowerOpeningPoints, upperOpeningPoints;
			Circle circle;
			Line line;
			Point point;
			ValleLia.Primitives.PolyfaceSolid solid = this.GetPolyfaceSolid();
			retSearch = new SearchPoints();

			// Each vertex on the lower face gives a pass point and an edge to the next vertex. The
			// last vertex wraps back to 0.
			lowerPoints = this.polyface.GetPoints(solid.PlaneOfLower);
			for (index = 0; index < lowerPoints.Count; index++)
			{
				point = lowerPoints[index];
				retSearch.AddPoint(PrmName.get_PassPointsOfLower(index), point, drawingSurface);
				if (index == lowerPoints.Count - 1)
				{
					nextIndex = 0;
				}
				else
				{
					nextIndex = index + 1;
				}
				line = new Line(lowerPoints[index], lowerPoints[nextIndex]);
				retSearch.AddOnLine(PrmName.get_OnLinesOfLower(index), line, drawingSurface);
			}
			upperPoints = this.polyface.GetPoints(solid.PlaneOfUpper);
			for (index = 0; index < upperPoints.Count; index++)
			{
				point = upperPoints[index];
				retSearch.AddPoint(PrmName.get_PassPointsOfUpper(index), point, drawingSurface);
				if (index == upperPoints.Count - 1)
				{
					nextIndex = 0;
				}
				else
				{
					nextIndex = index + 1;
				}
				line = new Line(upperPoints[index], upperPoints[nextIndex]);
				retSearch.AddOnLine(PrmName.get_OnLinesOfUpper(index), line, drawingSurface);
				//下面と上面を結ぶ線分も捕捉線に含める
				line = new Line(lowerPoints[index], upperPoints[index]);
				retSearch.AddOnLine(PrmName.get_OnLines(index), line, drawingSurface);
			}
			// Each opening is placed on the lower plane. A circle gives its outline, four edge
			// points and its center. A polygon gives a pass point and an edge for each vertex.
			lowerOpeningPoints = new PointArray[this.GetOpeningCount()];
			for (openingIndex = 0; openingIndex < this.GetOpeningCount(); openingIndex++)
			{
				lowerOpeningPoints[openingIndex] = this.GetOpeningPoints(openingIndex, solid.PlaneOfLower);
				if (this.openingList.IsCircle(openingIndex))
				{
					circle = this.GetOpeningEditCircle(openingIndex);
					point = lowerOpeningPoints[openingIndex][0];
					circle.Center = point;
					retSearch.AddOnLine(PrmName.get_OnLinesOpeningOfLower(openingIndex, 0), circle, drawingSurface);
					retSearch.AddPoint(PrmName.get_OpeningCenterPointsOfLower(openingIndex, 0), circle.Edges[0], drawingSurface);
					retSearch.AddPoint(PrmName.get_OpeningCenterPointsOfLower(openingIndex, 1), circle.Edges[1], drawingSurface);
					retSearch.AddPoint(PrmName.get_OpeningCenterPointsOfLower(openingIndex, 2), circle.Edges[2], drawingSurface);
					retSearch.AddPoint(PrmName.get_OpeningCenterPointsOfLower(openingIndex, 3), circle.Edges[3], drawingSurface);
					retSearch.AddPoint(PrmName.get_OpeningCentersOfLower(openingIndex), circle.Center, drawingSurface);
				}
				else
				{
					for (index = 0; index < lowerOpeningPoints[openingIndex].Count; index++)
					{
						point = lowerOpeningPoints[openingIndex][index];
						retSearch.AddPoint(
							PrmName.get_OpeningPassPointsOfLower(openingIndex, index),
							point, drawingSurface);

						if (index == lowerOpeningPoints[openingIndex].Count - 1)
						{
							nextIndex = 0;
						}
						else
						{
							nextIndex = index + 1;
						}
						line = new Line(lowerOpeningPoints[openingIndex][index], lowerOpeningPoints[openingIndex][nextIndex]);
						retSearch.AddOnLine(PrmName.get_OnLinesOpeningOfLower(openingIndex, index), line, drawingSurface);
					}
				}
			}
			// The upper pass adds vertical edges for polygon openings. It reuses the lower arrays
			// filled above, so the lower pass must run first.
			upperOpeningPoints = new PointArray[this.GetOpeningCount()];
			for (openingIndex = 0; openingIndex < this.GetOpeningCount(); openingIndex++)
			{
				upperOpeningPoints[openingIndex] = this.GetOpeningPoints(openingIndex, solid.PlaneOfUpper);
				if (this.openingList.IsCircle(openingIndex))
				{
					circle = this.GetOpeningEditCircle(openingIndex);
					point = upperOpeningPoints[openingIndex][0];
					circle.Center = point;
					retSearch.AddOnLine(
						PrmName.get_OnLinesOpeningOfUpper(openingIndex, 0),
						circle, drawingSurface);
					retSearch.AddPoint(
						PrmName.get_OpeningCenterPointsOfUpper(openingIndex, 0),
						circle.Edges[0], drawingSurface);
					retSearch.AddPoint(
						PrmName.get_OpeningCenterPointsOfUpper(openingIndex, 1),
						circle.Edges[1], drawingSurface);
					retSearch.AddPoint(
						PrmName.get_OpeningCenterPointsOfUpper(openingIndex, 2),
						circle.Edges[2], drawingSurface);
					retSearch.AddPoint(
						PrmName.get_OpeningCenterPointsOfUpper(openingIndex, 3),
						circle.Edges[3], drawingSurface);
					retSearch.AddPoint(
						PrmName.get_OpeningCentersOfUpper(openingIndex),
						circle.Center, drawingSurface);
				}
				else
				{
					for (index = 0; index < upperOpeningPoints[openingIndex].Count; index++)
					{
						point = upperOpeningPoints[openingIndex][index];
						retSearch.AddPoint(
							PrmName.get_OpeningPassPointsOfUpper(openingIndex, index),
							point, drawingSurface);

						if (index == upperOpeningPoints[openingIndex].Count - 1)
						{
							nextIndex = 0;
						}
						else
						{
							nextIndex = index + 1;
						}
						line = new Line(upperOpeningPoints[openingIndex][index], upperOpeningPoints[openingIndex][nextIndex]);
						retSearch.AddOnLine(PrmName.get_OnLinesOpeningOfUpper(openingIndex, index), line, drawingSurface);
						line = new Line(lowerOpeningPoints[openingIndex][index], upperOpeningPoints[openingIndex][index]);
						retSearch.AddOnLine(PrmName.get_OnLinesOpening(openingIndex, index), line, drawingSurface);
					}
				}
			}
			point = this.BasePoint;
			retSearch.AddPoint("BasePoint", point, drawingSurface);
			GC.KeepAlive(this);
			return retSearch;
		}
		#endregion

		#region トラッカーの作成
		/// <summary>
		/// トラッカーの作成
		/// </summary>
		/// <returns>作成したトラッカー</returns>
		public override Trackers CreateTrackers(IDrawingSurface drawingSurface)
		{
			Trackers trackers;
			string value = null;
			trackers = new Trackers();
			value = null;
			Tracker tracker;
			Point axis;
			// The same variable is reused for each GetParameter call, and each call overwrites it
			// before it is parsed.
			this.GetParameter("RightPointOfLower", ref value);
			Point rightPoint = Point.Parse(value);
			this.GetParameter("TopPointOfLower", ref value);
			Point topPoint = Point.Parse(value);
			this.GetParameter("LeftPointOfLower", ref value);
			Point leftPoint = Point.Parse(value);
			this.GetParameter("BottomPointOfLower", ref value);
			Point bottomPoint = Point.Parse(value);
			this.GetParameter("CenterPointOfLower", ref value);
			Point centerPoint = Point.Parse(value);
			this.GetParameter("RightPointOfUpper", ref value);
			Point rightPointOfUpper = Point.Parse(value);
			this.GetParameter("TopPointOfUpper", ref value);
			Point topPointOfUpper = Point.Parse(value);
			this.GetParameter("LeftPointOfUpper", ref value);
			Point leftPointOfUpper = Point.Parse(value);
			this.GetParameter("BottomPointOfUpper", ref value);
			Point bottomPointOfUpper = Point.Parse(value);
			this.GetParameter("CenterPointOfUpper", ref value);
			Point centerPointOfUpper = Point.Parse(value);
			axis = this.YVector;
			// The lower-face side trackers move along plus or minus YVector and Vector, and
			// ModifyOnAxis turns them into size changes. The names must match the branches in
			// ModifyOnAxis.
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "TopPointOfLower", topPoint, topPoint, axis);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Move;
				trackers.Add(tracker);
			}
			axis = -this.YVector;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "BottomPointOfLower", bottomPoint, bottomPoint, axis);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Move;
				trackers.Add(tracker);
			}
			axis = -this.Vector;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "LeftPointOfLower", leftPoint, leftPoint, axis);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Move;
				trackers.Add(tracker);
			}
			axis = this.Vector;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "RightPointOfLower", rightPoint, rightPoint, axis);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Move;
				trackers.Add(tracker);
			}
			axis = -this.Normal;
			// The two center trackers run along Normal in opposite directions. They change the
			// thickness through the center branch of ModifyOnAxis.
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfLower", centerPoint, centerPoint, axis);
			if (tracker != null)
			{
				trackers.Add(tracker);
			}
			axis = this.Normal;
			tracker = base.CreateModifyOnAxisTracker(drawingSurface, "CenterPointOfUpper", centerPointOfUpper, centerPointOfUpper, axis);
			if (tracker != null)
			{
				trackers.Add(tracker);
			}
			axis = this.Normal;
			// The upper-face trackers run in Tilt mode, and ModifyTilt handles them by name.
			tracker = this.CreateModifyTiltTracker(drawingSurface, "TopPointOfUpper", topPointOfUpper, topPointOfUpper, axis);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Tilt;
				trackers.Add(tracker);
			}
			axis = this.Normal;
			tracker = this.CreateModifyTiltTracker(drawingSurface, "BottomPointOfUpper", bottomPointOfUpper, bottomPointOfUpper, axis);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Tilt;
				trackers.Add(tracker);
			}
			axis = this.Normal;
			tracker = this.CreateModifyTiltTracker(drawingSurface, "LeftPointOfUpper", leftPointOfUpper, leftPointOfUpper, axis);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Tilt;
				trackers.Add(tracker);
			}
			axis = this.Normal;
			tracker = this.CreateModifyTiltTracker(drawingSurface, "RightPointOfUpper", rightPointOfUpper, rightPointOfUpper, axis);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Tilt;
				trackers.Add(tracker);
			}
			Point basePoint = this.BasePoint;
			tracker = base.CreateMoveTracker(drawingSurface, basePoint);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Move;
				trackers.Add(tracker);
			}
			Point vector = this.Vector;
			Point normal = this.Normal;
			basePoint = this.BasePoint;
			// The rotate tracker angle comes from the frame's Normal and Vector.
			double angle = base.GetRotateTrackerAngle(normal, vector, (IDrawingSurface)null);
			tracker = base.CreateRotateTracker(drawingSurface, basePoint, angle);
			if (tracker != null)
			{
				tracker.Mode = TrackerMode.Move;
				trackers.Add(tracker);
			}
			GC.KeepAlive(this);
			return trackers;
		}
		#endregion

		#region 隠線処理図形を作成
		/// <summary>
		/// 隠線処理図形を作成する
		/// </summary>
		/// <returns>隠線処理図形</returns>
		public override HiddenEntity CreateHiddenEntity(IDrawingSurface drawingSurface, float gap)
		{
			EnvelopeData entityData;
			List<Line> envelopeLines;
			HiddenEntity retEntity = this.CreateBasicHiddenEntity(drawingSurface, gap);
			if (retEntity == null)
			{
				return null;
			}
			entityData = base.GetEnvelopeData(drawingSurface);
			if (entityData != null)
			{
				entityData.Transform(drawingSurface, false);
			}
			envelopeLines = new List<Line>();
			Matrix tMatrix;
			Line transformLine;
			// Clip checking is always on here. The collected envelope lines are transformed the
			// same way as in CreateDrawEntity.
			PrimitiveList primitives = this.GetPrimitives(drawingSurface, true, envelopeLines);
			if (envelopeLines.Count != 0)
			{
				if (entityData == null)
				{
					entityData = new EnvelopeData();
				}
				foreach (Line envelopeLine in envelopeLines)
				{
					transformLine = envelopeLine;
					tMatrix = drawingSurface.TransformMatrix;
					transformLine *= tMatrix;
					transformLine *= drawingSurface.TransformScale;
					entityData.AddLine(transformLine.S, transformLine.E);
				}
			}
			foreach (Primitive primitive in primitives)
			{
				primitive.AddHiddenItemsToHiddenEntity(retEntity, drawingSurface, entityData);
			}
			GC.KeepAlive(this);
			return retEntity;
		}
		#endregion

		#region シェーディング図形作成
		/// <summary>
		/// シェーディング図形の生成
		/// </summary>
		/// <param name="shadingDocument"></param>
		/// <returns></returns>
		public override ShadingEntity CreateShadingEntity(ShadingDocument shadingDocument)
		{
			ShadingEntity retEntity = this.CreateBasicShadingEntity(shadingDocument);
			if (retEntity == null)
			{
				return null;
			}
			Color checkColor = new Color();
			if (this.CheckMode)
			{
				checkColor = this.GetDisplayCheckColor();
			}
			// There is no drawing surface, so no clipping applies. In check mode, the check color
			// is used in place of each primitive's own color.
			foreach (Primitive primitive in this.GetPrimitives(null))
			{
				if (this.CheckMode)
				{
					primitive.SetCGColor(checkColor);
				}
				primitive.AddShadingItemsToShadingEntity(retEntity, (ShadingCreateSettings)shadingDocument.Settings);
			}
			GC.KeepAlive(this);
			return retEntity;
		}
		#endregion

		#region バウンディングボックスを取得
		/// <summary>
		/// バウンディングボックスを取得
		/// </summary>
		/// <returns></returns>
		public virtual Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			Point point;
			Box bodyBox;
			// Returns a new Box whose only set property is its center at the base point.
			bodyBox = new Box();
			point = this.BasePoint;
			bodyBox.Center = point;
			return bodyBox;
		}
		#endregion


		#region バウンディングボックスを取得
		/// <summary>
		/// バウンディングボックスを取得
		/// </summary>
		/// <returns></returns>
		public override Box GetBoundingBox()
		{
			Box bodyBox;
			// The full box comes from the solid.
			bodyBox = this.GetPolyfaceSolid().GetBoundingBox();
			GC.KeepAlive(this);
			return bodyBox;
		}
		#endregion
		#region ビューポートのクリップ境界線と交差するかのチェック
		/// <summary>
		/// ビューポートのクリップ境界線と交差するかのチェック
		/// </summary>
		/// <param name="viewport">ビューポート</param>
		/// <returns>交差する場合はtrue、交差しない場合はfalse</returns>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			Rectangle determinantRange;
			Polyface projectPolyfaceByMiddlePlane;
			// The slice through the middle of the slab stands in for the whole slab. A quick
			// range-rectangle test comes first, then a real clip of the polyface.
			projectPolyfaceByMiddlePlane = this.GetProjectPolyfaceByMiddlePlane();
			determinantRange = projectPolyfaceByMiddlePlane.GetRange();
			if (viewport.ClipBox != null && !viewport.ClipBox.Intersects(determinantRange, true))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (viewport.ClipBox != null)
			{
				if (viewport.ClipBox.ClipPolyface(projectPolyfaceByMiddlePlane).Count == 0)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			// Without a clip box, the ceiling always counts as intersecting.
			return true;
		}

		#endregion

		/// <summary>式選択の対象か</summary>
		public override bool IsExpSelItem()
		{
			return true;
		}

		/// <summary>Exp式選択パネルフロアリスト名</summary>
		public override string GetExpSelFloor()
		{
			return BaseFloorName;
		}


		/// <summary>
		/// Exp式選択パネルグループ名
		/// </summary>
		/// <returns>Exp式選択パネルグループ名</returns>
		public override string GetExpSelGroup()
		{
			string retVal;
			// For example, "Architecture.ACeiling.ACeiling\Normal". The item name adds the
			// thickness, as in "...\Normal\150".
			retVal = EntityType + "\\" + Type.ToString(); 
			GC.KeepAlive(this);
			return retVal;
		}
		/// <summary>
		/// Exp式選択パネルアイテム名
		/// </summary>
		/// <returns>Exp式選択パネルアイテム名</returns>
		public override string GetExpSelItem()
		{
			string retVal;
			retVal = EntityType + "\\" + Type.ToString() +
				"\\" + Thickness;
			GC.KeepAlive(this);
			return retVal;
		}

		#region 正規化された包絡データを作成する
		/// <summary>
		/// 正規化された包絡データを作成する
		/// </summary>
		public override ValleLia.Drawing.EnvelopeData GetNormalizedEnvelopeData(ValleLia.Drawing.IDrawingSurface drawingSurface, ValleLia.Drawing.EnvelopeData envelopeData)
		{
			if (envelopeData != null && !envelopeData.IsEmpty)
			{
				// A transformed clone is checked against each primitive, and the flags it returns
				// remove lines from a second, untransformed clone. The caller's data is never
				// changed.
				ValleLia.Drawing.EnvelopeData checkEnvelopeData = envelopeData.Clone();
				checkEnvelopeData.Transform(drawingSurface, false);
				checkEnvelopeData.StartCheck();
				PrimitiveList primitives = this.GetPrimitives(drawingSurface);
				if (primitives != null && primitives.Count > 0)
				{
					foreach (Primitive primitive in primitives)
					{
						primitive.CheckEnvelopeData(drawingSurface, checkEnvelopeData);
					}
				}
				bool[] flags = checkEnvelopeData.EndCheck();
				ValleLia.Drawing.EnvelopeData tmpEnvelopeData = envelopeData.Clone();
				tmpEnvelopeData.RemoveLines(flags);
				GC.KeepAlive(this);
				return tmpEnvelopeData;
			}
			GC.KeepAlive(this);
			return null;
		}
		#endregion
		#region 包絡データを取得
		/// <summary>
		/// 包絡データを取得
		/// </summary>
		/// <returns>包絡データ</returns>
		public override EnvelopeData GetEnvelopeData(IDrawingSurface drawingSurface)
		{
			EnvelopeData entityData = base.GetEnvelopeData(drawingSurface);
			// Only ceilings with more than 10 openings get envelope lines from their own
			// primitives. Here the lines are added without the surface transform.
			if (this.GetOpeningCount() > 10)
			{
				List<Line> dummyLines = new List<Line>();
				this.GetPrimitives(drawingSurface, true, dummyLines);
				if (dummyLines.Count != 0)
				{
					if (entityData == null)
					{
						entityData = new EnvelopeData();
					}
					foreach (Line dummyLine in dummyLines)
					{
						entityData.AddLine(dummyLine.S, dummyLine.E);
					}
				}
			}
			GC.KeepAlive(this);
			return entityData;
		}
		#endregion

		#region 干渉チェックフィルターカテゴリ
		/// <summary>
		/// 干渉チェックフィルターカテゴリ
		/// </summary>
		public override InterferenceFilterCategory InterferenceFilterCategory
		{
			get
			{
				return InterferenceFilterCategory.Ceiling;
			} // Get プロパティ (P)
		} // InterferenceFilterCategory プロパティ (P)
		#endregion

		#region 図形ベクトル取得メソッド
		/// <summary>
		/// 図形ベクトル取得メソッド
		/// </summary>
		/// <returns>図形ベクトル</returns>
		public override ValleLia.Math.Point GetInterferenceNormal()
		{
			return this.Normal;
		}
		#endregion
		#region 図形傾斜取得メソッド
		/// <summary>
		/// 図形傾斜取得メソッド
		/// </summary>
		/// <returns>図形傾斜</returns>
		public override ValleLia.Math.Point GetInterferenceVector()
		{
			return this.Vector;
		}
		#endregion

		#region 参照数値リンクの参照点の文字列の取得
		/// <summary>
		/// 参照数値リンクの参照点の文字列の取得
		/// </summary>
		/// <param name="item">数値リンクの情報</param>
		public override string GetNewParameterOfMeasureLink(MeasureLinkItem item)
		{
			int index;
			string retParameter;
			int index2;
			double parameter;
			string value, parameter2, passPointName;
			int onLine;
			double param;
			string resultPoint = null;
			parameter2 = null;
			// Finds a new name for a measured point by trying every vertex index and keeping the
			// first whose evaluated point lies within 0.0001 of item.Point.
			retParameter = StringConvert.GetParameterName(item.Parameter1);
			if (retParameter.StartsWith("OnLine"))
			{
				param = StringConvert.GetParameterBracketToDouble(item.Parameter1, 0);
				// The first pass tries fraction t. The second tries 1 - t, which catches the same
				// point on an edge measured from the other end. For example, 0.3 fails, then 0.7
				// is tried.
				for (onLine = 0; onLine < 2; onLine++)
				{
					if (onLine == 0)
					{
						parameter = param;
					}
					else
					{
						parameter = 1.0 - param;
					}
					param = parameter;
					for (index = 0; index < this.polyface.Vertexs.Count; index++)
					{
						if (retParameter == "OnLineOfLower")
						{
							value = PrmName.get_OnLinesOfLower(index) + "[" + parameter + "]";
						}
						else if (retParameter == "OnLineOfUpper")
						{
							value = PrmName.get_OnLinesOfUpper(index) + "[" + parameter + "]";
						}
						else
						{
							value = PrmName.get_OnLines(index) + "[" + parameter + "]";
						}
						resultPoint = null;
						if (!this.GetParameter(value, ref resultPoint))
						{
							continue;
						}
						Point endPoint;
						endPoint = Point.Parse(resultPoint);
						if (!(item.Point.IsNear(endPoint, 0.0001)))
						{
							continue;
						}
						// 点が線上にあるので、パラメータに追加する
						GC.KeepAlive(this);
						return value;
					}
				}
			}
			else if (retParameter.StartsWith("PassPoint"))
			{
				// Pass points are matched the same way, by comparing each vertex point. When
				// nothing matches, the method returns null.
				for (index2 = 0; index2 < this.polyface.Vertexs.Count; index2++)
				{
					passPointName = null;
					if (retParameter == "PassPointOfLower")
					{
						passPointName = PrmName.get_PassPointsOfLower(index2);
					}
					else if (retParameter == "PassPointOfUpper")
					{
						passPointName = PrmName.get_PassPointsOfUpper(index2);
					}
					parameter2 = null;
					if (!this.GetParameter(passPointName, ref parameter2))
					{
						continue;
					}
					Point endPoint = Point.Parse(parameter2);
					if (!(item.Point.IsNear(endPoint, 0.0001)))
					{
						continue;
					}
					GC.KeepAlive(this);
					return passPointName;
				}
			}
			return null;
		}
		#endregion

		#region IMoveメンバ

		/// <summary>移動</summary>
		public virtual void Move(MoveArg arg)
		{
			this.Backup();
			// Only the base point moves. Vertices and openings are local, so they follow it.
			this.polyface.Point += arg.MoveVector;
			this.MoveManualEnvelopeData(arg);
		}

		#endregion

		#region IRotateメンバ

		/// <summary>回転</summary>
		public virtual void Rotate(RotateArg arg)
		{
			this.Backup();
			// The point is moved to the pivot, rotated together with all three direction vectors,
			// and moved back. Local vertices and openings need no change because the frame turns
			// with them.
			this.polyface.Point -= arg.BasePoint;

			this.polyface.Point *= arg.RotateMatrix;
			this.polyface.Normal *= arg.RotateMatrix;
			this.polyface.Vector *= arg.RotateMatrix;
			this.normalOfUpper *= arg.RotateMatrix;

			this.polyface.Point += arg.BasePoint;

			this.RotateManualEnvelopeData(arg);
		}

		#endregion

		#region IScaleメンバ

		/// <summary>スケール</summary>
		public virtual void Scale(ScaleArg arg)
		{
			this.Backup();
			this.polyface.Point -= arg.BasePoint;
			// The outline is scaled about the pivot, and the thickness and the opening coordinates
			// are scaled by the same factor so the openings stay aligned.
			this.polyface.Scale(arg.Scale);
			this.thickness = arg.Scale * this.thickness;
			this.polyface.Point += arg.BasePoint;

			this.openingList.Scale(arg.Scale);

			this.ScaleManualEnvelopeData(arg);
		}

		#endregion

		#region IReverseメンバ

		/// <summary>反転</summary>
		public virtual void Reverse(ReverseArg arg)
		{
			this.Backup();
			this.polyface.Point -= arg.BasePoint;

			int index;
			PointArray points;
			List<PointArray> openingPointsList;
			openingPointsList = new List<PointArray>();
			// Openings are read out as 3D points before the frame is mirrored, then mirrored point
			// by point. Reading them afterwards would use the mirrored Vector and Normal.
			for (index = 0; index < this.GetOpeningCount(); index++)
			{
				points = this.GetOpeningPoints(index);
				for (int pointIndex = 0; pointIndex < points.Count; pointIndex++)
				{
					Point point = points[pointIndex];
					point.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
					points[pointIndex] = point;
				}
				openingPointsList.Add(points);
			}
			this.polyface.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			this.normalOfUpper.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
			// The mirrored points are written back through the new frame. Circles keep their
			// radius and take the mirrored center.
			for (index = 0; index < openingPointsList.Count; index++)
			{
				if (this.openingList.IsCircle(index))
				{
					Circle openingCircle = this.GetOpeningEditCircle(index);
					this.SetOpeningEditCircle(null, index,
						openingPointsList[index][0], openingCircle.Radius);
				}
				else
				{
					this.SetOpeningPoints(index, openingPointsList[index]);
				}
			}
			this.polyface.Point += arg.BasePoint;

			this.ReverseManualEnvelopeData(arg);
		}

		#endregion

		#region ICreatePrimitiveListメンバ

		/// <summary>プリミティブリスト作成</summary>
		public virtual PrimitiveList CreatePrimitiveList()
		{
			return this.GetPrimitives(null);
		}

		#endregion

		#region IMeasureメンバ

		/// <summary>採寸による移動</summary>
		public virtual bool MeasureMove(MeasureArg arg)
		{
			// Records an undo step and returns false, so measuring never moves a ceiling.
			this.Backup();
			return false;
		}

		#endregion

		#region IModifyOnAxisメンバ

		/// <summary>軸上修正</summary>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			this.Backup();
			if (arg.Name == "TopPointOfLower" ||
				arg.Name == "BottomPointOfLower")
			{
				// With a centered base, the size is twice the tracker value, so both sides move.
				// It is raised to 1 when smaller.
				if (arg.basePointIsCenter)
				{
					double height;
					height = arg.Value * 2.0;
					this.Height = Calc.GetAboveMinimumValue(false, this.Height, height);
					if (this.Height < 1)
					{
						this.Height = 1;
					}
				}
				else
				{
					double thickness;
					Point offset;
					Point point;
					thickness = arg.Value;
					double thickness2 = Calc.GetAboveMinimumValue(false, this.Height, thickness);
					if (thickness2 < 1)
					{
						thickness2 = 1;
					}
					Point vector = new Point();
					// For Normal ceilings the shift runs along the tilted face, scaled by 1/cos of
					// the tilt angle. For every other type it runs along YVector.
					if (this.Type == CeilingType.Normal)
					{
						Point cross = Point.Cross(this.NormalOfUpper, this.Vector);
						Point vector2 = this.NormalOfUpper;
						double angle = this.Normal.Angle(vector2);
						vector = cross.UnitVector() / System.Math.Cos(Angle.ToRadian(angle));
					}
					else
					{
						vector = this.YVector;
					}
					if (arg.Name == "TopPointOfLower")
					{
						// Moving one side keeps the opposite side fixed. The base moves by half
						// the size change, and the openings move the other way so they stay put in
						// the world. For example, 3000 to 2000 shifts the base by 500 and the
						// opening Y values by +500.
						offset = vector * ((this.Height - thickness2) * 0.5);
						point = this.BasePoint - offset;
						this.BasePoint = point;
						for (int index = 0; index < this.openingList.Count(); index++)
						{
							thickness = (this.Height - thickness2) * 0.5;
							this.openingList.ModifyOpeningPoints(index, 0, thickness);
						}
					}
					else
					{
						offset = vector * ((this.Height - thickness2) * 0.5);
						point = this.BasePoint + offset;
						this.BasePoint = point;
						for (int index = 0; index < this.openingList.Count(); index++)
						{
							thickness = -(this.Height - thickness2) * 0.5;
							this.openingList.ModifyOpeningPoints(index, 0, thickness);
						}
					}
					// Setting Height last scales vertex Y values about the moved base point.
					this.Height = thickness2;
				}
			}
			else if (arg.Name == "LeftPointOfLower" ||
				arg.Name == "RightPointOfLower")
			{
				if (arg.basePointIsCenter)
				{
					double width;
					width = arg.Value * 2.0;
					this.Width = Calc.GetAboveMinimumValue(false, this.Width, width);
					if (this.Width < 1)
					{
						this.Width = 1;
					}
				}
				else
				{
					double param;
					Point offset;
					Point point;
					param = arg.Value;
					double width2 = Calc.GetAboveMinimumValue(false, this.Width, param);
					if (width2 < 1)
					{
						width2 = 1;
					}
					Point vector = new Point();
					// Width follows the same steps as height, but along the tilted X direction,
					// which is made unit length, or along Vector.
					if (this.Type == CeilingType.Normal)
					{
						Point cross = Point.Cross(this.YVector, this.NormalOfUpper);
						Point vector2 = this.NormalOfUpper;
						double angle = this.Normal.Angle(vector2);
						vector = (cross.UnitVector() / System.Math.Cos(Angle.ToRadian(angle))).UnitVector();
					}
					else
					{
						vector = this.Vector;
					}
					if (arg.Name == "RightPointOfLower")
					{
						offset = vector * ((this.Width - width2) * 0.5);
						point = this.BasePoint - offset;
						this.BasePoint = point;
						for (int index = 0; index < this.openingList.Count(); index++)
						{
							param = (this.Width - width2) * 0.5;
							this.openingList.ModifyOpeningPoints(index, param, 0);
						}
					}
					else
					{
						offset = vector * ((this.Width - width2) * 0.5);
						point = this.BasePoint + offset;
						this.BasePoint = point;
						for (int index = 0; index < this.openingList.Count(); index++)
						{
							param = -(this.Width - width2) * 0.5;
							this.openingList.ModifyOpeningPoints(index, param, 0);
						}
					}
					this.Width = width2;
				}
			}
			else if (arg.Name == "CenterPointOfLower" ||
				arg.Name == "CenterPointOfUpper")
			{
				// A centered change keeps the mid-plane in place by moving the base by half the
				// thickness change.
				if (arg.basePointIsCenter)
				{
					Point point;
					double thickness = arg.Value * 2.0;
					thickness = Calc.GetAboveMinimumValue(false, this.Thickness, thickness);
					point = this.Normal * ((this.Thickness - thickness) * 0.5);
					Point basePoint = this.BasePoint + point;
					this.BasePoint = basePoint;
					this.Thickness = thickness;
				}
				else
				{
					double basethickness = arg.Value;
					double thickness = Calc.GetAboveMinimumValue(false, this.Thickness, basethickness);
					// The lower tracker moves the base by the full difference so the top stays
					// fixed, for example 200 to 150 moves the base 50 along Normal. The upper
					// tracker changes only the thickness, so the bottom stays fixed.
					if (arg.Name == "CenterPointOfLower")
					{
						Point offset = this.Normal * (this.Thickness - thickness);
						Point basePoint = this.BasePoint + offset;
						this.BasePoint = basePoint;
					}
					this.Thickness = thickness;
				}
			}
		}
		#endregion

		#region IModifyTiltメンバ

		/// <summary>傾斜修正</summary>
		public virtual void ModifyTilt(ModifyTiltArg arg)
		{
			double value;
			string retVal = null;
			this.Backup();
			if (arg.Name == "TopPointOfUpper" ||
				arg.Name == "BottomPointOfUpper")
			{
				Point topPoint, bottomPoint, offset, point;
				double angle, height;
				Line line1;
				Point vector1;
				Line line2;
				Point vector2;
				value = arg.Value;
				retVal = null;
				this.GetParameter("TopPointOfUpper", ref retVal);
				topPoint = Point.Parse(retVal);
				this.GetParameter("BottomPointOfUpper", ref retVal);
				bottomPoint = Point.Parse(retVal);
				line2 = new Line(topPoint, bottomPoint);
				vector2 = line2.Vector;
				// The face's slope is measured as the angle between Normal and the line between
				// the two points, minus 90. A line perpendicular to Normal gives 0.
				angle = this.Normal.Angle(vector2) - 90.0;
				if (arg.Name == "TopPointOfUpper")
				{
					point = this.Normal * value;
					topPoint += point;
				}
				else
				{
					offset = this.Normal * value;
					bottomPoint += offset;
				}
				line1 = new Line(topPoint, bottomPoint);
				vector1 = line1.Vector;
				// One point is moved along Normal, and the slope is measured again. normalOfUpper
				// is rotated about Vector by the difference between the new and old slope.
				height = this.Normal.Angle(vector1) - 90.0 - angle;
				this.normalOfUpper.RotateV(this.Vector, height);
				// The base moves by half the tracker value along Normal.
				offset = this.Normal * (value * 0.5);
				point = this.BasePoint + offset;
				this.BasePoint = point;
			}
			else if (arg.Name == "LeftPointOfUpper" ||
				arg.Name == "RightPointOfUpper")
			{
				value = arg.Value;
				Point rightPoint, leftPoint, offset, point, vector, vector2;
				double xAngle, yAngle;
				Line line1;
				Line line2;
				retVal = null;
				this.GetParameter("LeftPointOfUpper", ref retVal);
				rightPoint = Point.Parse(retVal);
				this.GetParameter("RightPointOfUpper", ref retVal);
				leftPoint = Point.Parse(retVal);
				line2 = new Line(rightPoint, leftPoint);
				vector2 = line2.Vector;
				// Works the same way for the left and right points, but turns normalOfUpper about
				// YVector.
				yAngle = this.Normal.Angle(vector2) - 90.0;
				if (arg.Name == "LeftPointOfUpper")
				{
					offset = this.Normal * value;
					rightPoint += offset;
				}
				else
				{
					point = this.Normal * value;
					leftPoint += point;
				}
				line1 = new Line(rightPoint, leftPoint);
				vector = line1.Vector;
				xAngle = this.Normal.Angle(vector) - 90.0 - yAngle;
				this.normalOfUpper.RotateV(this.YVector, xAngle);
				point = this.Normal * (value * 0.5);
				offset = this.BasePoint + point;
				this.BasePoint = offset;
			}
			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>経路情報の基準点</summary>
		public virtual Point GetRouteInfomationBasePoint(bool connectCenter)
		{
			return this.BasePoint;
		}

		#region 図形がNearして良いかの判定
		/// <summary>
		/// 図形がNearして良いかの判定
		/// </summary>
		public override bool IsNearShape(Entity entity)
		{
			ACeiling otherCeiling;
			Point baseCenter, basePoint, nVector, xVector, point, normal;
			otherCeiling = entity as ACeiling;
			if (otherCeiling == null)
			{
				return false;
			}
			// External entities are compared at their external base points, so the base point test
			// compares positions where both are shown.
			basePoint = this.BasePoint;
			point = otherCeiling.BasePoint;
			if (this.IsExternal)
			{
				basePoint += this.ExternalBasePoint;
			}
			if (otherCeiling.IsExternal)
			{
				point += otherCeiling.ExternalBasePoint;
			}
			if (!(basePoint.IsNear(point)))
			{
				GC.KeepAlive(this);
				return false;
			}
			// Vector, Normal, type, upper normal, thickness, vertices and openings must all match.
			// The first mismatch returns false.
			xVector = otherCeiling.Vector;
			nVector = this.Vector;
			if (!(nVector.IsNear(xVector)))
			{
				GC.KeepAlive(this);
				return false;
			}
			baseCenter = otherCeiling.Normal;
			normal = this.Normal;
			if (!(normal.IsNear(baseCenter)))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (this.Type != otherCeiling.Type)
			{
				GC.KeepAlive(this);
				return false;
			}
			baseCenter = otherCeiling.NormalOfUpper;
			nVector = this.NormalOfUpper;
			if (!(nVector.IsNear(baseCenter)))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!(Calc.IsNearValue(this.Thickness, otherCeiling.Thickness)))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!(this.Polyface.Vertexs.IsNear(otherCeiling.Polyface.Vertexs)))
			{
				GC.KeepAlive(this);
				return false;
			}
			if (!(OpeningList.IsNearShape(this.openingList, otherCeiling.openingList)))
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}
		#endregion

		#region IOpeningEditメンバ

		#region IOpeningEditメンバ

		/// <summary>オープニング編集時ベクトル</summary>
		public virtual Point GetOpeningEditVector(IDrawingSurface drawingSurface)
		{
			return this.Vector;
		}

		/// <summary>オープニング編集時法線</summary>
		public virtual Point GetOpeningEditNormal(IDrawingSurface drawingSurface)
		{
			return this.Normal;
		}

		#endregion

		#region IOpeningEditメンバ

		/// <summary>オープニング対象視点かの判定</summary>
		/// <param name="drawingSurface">基準面</param>
		/// <returns>オープニング対象視点ならば真</returns>
		public virtual bool CanOpeningSurface(IDrawingSurface drawingSurface)
		{
			Viewport viewport;
			viewport = drawingSurface as Viewport;
			if (viewport != null)
			{
				double result;
				Point point;
				point = viewport.Normal;
				// Opening editing is allowed only from viewports whose normal gives a Valvavan
				// value with Normal that is not near zero. Drawing surfaces that are not viewports
				// are refused.
				result = Point.Valvavan(this.Normal, point);
				if (!(Calc.IsNearZero(result)))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>オープニング編集時の対象面の取得</summary>
		/// <returns>下面と上面</returns>
		public virtual Plane[] GetOpeningEditSurface()
		{
			Plane[] retPlanes;
			ValleLia.Primitives.PolyfaceSolid solid = this.GetPolyfaceSolid();
			retPlanes = new Plane[2];
			// Index 0 is the lower face and index 1 is the upper face, as in CreateSearchPoints.
			retPlanes[0] = solid.PlaneOfLower;
			retPlanes[1] = solid.PlaneOfUpper;
			return retPlanes;
		}

		#endregion

		#region IOpeningEditメンバ

		/// <summary>オープニング編集時のインデックス毎の点列取得</summary>
		public virtual PointArray GetOpeningEditPoints(int index)
		{
			return this.GetOpeningPoints(index);
		}

		#endregion

		#region IOpeningEditメンバ

		/// <summary>オープニング編集時のインデックス毎の円形情報取得</summary>
		/// <param name="index">オープニングインデックス</param>
		public virtual Circle GetOpeningEditCircle(int index)
		{
			Point name, yVector;
			yVector = this.Normal;
			name = this.Vector;
			// The circle is rebuilt from the list using Vector and Normal as axes. Callers set the
			// center from GetOpeningPoints before using it in world space.
			Circle circle = this.openingList.GetOpeningCircle(index, name, yVector);
			GC.KeepAlive(this);
			return circle;
		}

		#endregion

		#region IOpeningEditメンバ

		/// <summary>オープニング編集時のインデックス毎の点列設定</summary>
		public virtual void SetOpeningEditPoints(IDrawingSurface drawingSurface,
			int index, PointArray points, IOpeningEdit.PointsDetail pointsDetail)
		{
			this.SetOpeningPoints(index, points);
		}

		#endregion

		#region IOpeningEditメンバ

		/// <summary>オープニング編集時のインデックス毎の円形情報設定</summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="index">オープニングインデックス</param>
		/// <param name="center">円の中心点</param>
		/// <param name="radius">円の半径</param>
		public virtual void SetOpeningEditCircle(
			IDrawingSurface drawingSurface, int index, Point center, double radius)
		{
			// An index past the end is ignored without Backup. The center is converted to local 2D
			// in the same way as for polygon openings.
			if (this.openingList.Count() <= index)
			{
				GC.KeepAlive(this);
				return;
			}
			this.Backup();
			PointArray tmpPoints = new PointArray();
			tmpPoints.Add(center);
			Point2D openningCenter = this.polyface.CreateOpeningPoints(tmpPoints)[0];
			this.openingList.SetOpeningPoints(index, openningCenter, radius);
			GC.KeepAlive(this);
		}

		#endregion

		#region IOpeningEditメンバ

		/// <summary>オープニング編集時のオープニング追加</summary>
		/// <param name="drawingSurface">描画面</param>
		/// <param name="center">中心点とサイズ</param>
		/// <param name="radius">円の半径</param>
		public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, Point center, double radius)
		{
			// Adds a circle at the end without a range check. It is not checked against the
			// outline until OptimizationOpenings runs.
			this.Backup();
			PointArray tmpPoints = new PointArray();
			tmpPoints.Add(center);
			Point2D openningCenter = this.polyface.CreateOpeningPoints(tmpPoints)[0];
			this.openingList.Add(openningCenter, radius);
			GC.KeepAlive(this);
		}

		/// <summary>オープニング編集時のオープニング追加点列追加</summary>
		/// <param name="drawingSurface">描画面</param>
		public virtual void AddOpeningEdit(IDrawingSurface drawingSurface, PointArray points)
		{
			AddOpening(points);
		}

		#endregion

		#region IOpeningEditメンバ

		/// <summary>オープニング編集時のオープニング不正判定</summary>
		public virtual bool IsOpeningEditError()
		{
			return this.IsOpeningError();
		}

		/// <summary>オープニング編集時のインデックス毎のオープニング削除</summary>
		public virtual void RemoveOpeningEditAt(int index)
		{
			this.RemoveOpeningAt(index);
		}

		/// <summary>オープニング編集時のオープニング数</summary>
		public virtual int GetOpeningEditCount()
		{
			return this.GetOpeningCount();
		}

		/// <summary>オープニング編集時のインデックス毎の円形判定</summary>
		public virtual bool IsOpeningEditCircle(int index)
		{
			bool retVal;
			retVal = this.openingList.IsCircle(index);
			GC.KeepAlive(this);
			return retVal;
		}
		#endregion

		/// <summary>円形のオープニングを2Dのポリゴンに変更する</summary> 
		public virtual void OpeningCircleToRect()
		{
			this.Backup();
			Point2DArray openingPoints2D;
			// Each circle is turned into a polygon by dividing it with the default setting and
			// converting the points to local 2D. Polygon openings are left as they are.
			for (int index = 0; index < this.openingList.Count(); index++)
			{
				if (this.openingList.IsCircle(index))
				{
					Circle circle = this.GetOpeningEditCircle(index);
					Point point;
					point = this.GetOpeningPoints(index)[0];
					circle.Center = point;
					openingPoints2D = this.polyface.CreateOpeningPoints(circle.Divide(Calc.DefaultDivideSetting));
					this.openingList.SetOpeningPoints(index, openingPoints2D);
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
	}
}
