/*
 * Holds the viewport and layout placement shared by all drawing elements and decides from it where
 * each element appears, shades, clips and exports. Layout ID 0 means model space; in model space
 * the viewport name is either null (every viewport), a reserved marker name (common top plane) or
 * a private viewport name, and only a private one may carry extra shared viewport names. The
 * property setters call Backup before any real change and drop shared names once they stop being
 * allowed, while Copy, Read and ReplacedEntityID write the fields directly without a backup.
 * IsDraw, OwnerDrawingSurface and IsMarginClip all rest on these three fields.
 */
namespace ValleLia.Entities 
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Drawing;

	using ValleLia.Databases;
	using ValleLia.Drawing;
	using ValleLia.Math;
	using ValleLia.Primitives;
	using ValleLia.Shading;
	using ValleLia.Tools;

	using Point = ValleLia.Math.Point;
	using Rectangle = ValleLia.Math.Rectangle;
	using Line = ValleLia.Math.Line;
	using StringCollection = System.Collections.Specialized.StringCollection;

	/// <summary>
	/// すべての図形の基底となる図面要素クラスです。
	/// </summary>
    [Serializable]
	public abstract class CommonEntity : Entity, IPrivateViewport, ISharedViewport
	{
		/// <summary>
		/// 描画モード
		/// </summary>
		private DrawingMode drawingMode;

		/// <summary>
		/// 描画面ＩＤ
		/// </summary>
		private uint drawingSurfaceID;

		/// <summary>
		/// 図面レイアウトＩＤ
		/// </summary>
		private uint layoutID;

		/// <summary>
		/// ビューポート名称
		/// </summary>
		private string viewportName;

		/// <summary>
		/// 共有ビューポート名称
		/// </summary>
		private string[] sharedViewportNames;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CommonEntity()
		{
		}

		/// <summary>
		/// 図面レイアウトＩＤ
		/// </summary>
		public uint LayoutID
		{
			get
			{
				return layoutID;
			}
			
			set
			{
				// Returning on an unchanged value keeps Backup from recording a no-op change.
				if (layoutID == value)
				{
					return;
				}

				Backup();

				layoutID = value;

				// Moving to paper space (non-zero ID) makes shared names invalid, so they are
				// dropped here rather than left stale.
				if (!EnabledSharedViewportNames)
				{
					sharedViewportNames = null;
				}
			}
		}

		/// <summary>
		/// ビューポート名称
		/// </summary>
		public string ViewportName
		{
			get
			{
				if (viewportName == null)
				{
					return string.Empty;
				}

				return viewportName;
			}
			
			set
			{
				// An empty name is stored as null, so null alone means "no private viewport" and
				// the later null checks cover both cases.
				if (string.IsNullOrEmpty(value))
				{
					value = null;
				}
				
				if (viewportName == value)
				{
					return;
				}	
				
				Backup();

				viewportName = value;

				if (!EnabledSharedViewportNames)
				{
					sharedViewportNames = null;
				}
			}
		}

		/// <summary>
		/// 共有ビューポート名称を設定可能かどうか
		/// </summary>
		public virtual bool EnabledSharedViewportNames
		{
			get
			{
				// Shared names are allowed only for a model-space element that has a private
				// viewport other than the common-top-plane marker.
				return IsModel && viewportName != null && viewportName != "#####_CommonTopPlane_$$$$$";
			}
		}

		/// <summary>
		/// 共有ビューポート名称
		/// </summary>
		public virtual string[] SharedViewportNames
		{
			get
			{
				if (sharedViewportNames == null)
				{
					return Array.Empty<string>();
				}

				// A clone is returned so callers cannot change the stored array; the setter
				// likewise stores a clone of its input.
				return (string[])sharedViewportNames.Clone();
			}
			
			set
			{
				// Equal arrays skip the Backup; a null value clears the list.
				if (StringConvert.IsEqualStringArray(sharedViewportNames, value))
				{
					return;
				}

				Backup();

				if (value == null)
				{
					sharedViewportNames = null;
				}
				else
				{
					sharedViewportNames = (string[])value.Clone();
				}
			}
		}

		/// <summary>
		/// 共有ビューポート名称表示用テキスト属性
		/// </summary>
		public virtual string SharedViewportNamesText
		{
			get
			{
				if (!EnabledSharedViewportNames)
				{
					return string.Empty; 
				}

				string[] names = sharedViewportNames;
				// For example, names {"A","B"} give "A,B", while an empty or null list gives "なし".
				if (names == null || names.Length == 0)
				{
					return "なし";
				}
				else
				{
					return string.Join(",", names);
				}
			}
		}
		
		/// <summary>
		/// モデル空間か？モデル空間ならtrue、ペーパー空間ならfalse
		/// </summary>
		public bool IsModel
		{
			get
			{
				return 0 == layoutID;
			}
		}

		/// <summary>
		/// 基準高さ設定ビューポートが切り出された部材か
		/// </summary>
		public bool IsCommonTopPlaneViewport
		{
			get
			{
				return IsModel && viewportName == "#####_CommonTopPlane_$$$$$";
			}
		}

		/// <summary>
		/// 専用ビューポートが設定されているか
		/// </summary>
		public bool IsPrivateViewport
		{
			get
			{
				return IsModel && viewportName != null;
			}
		}

		/// <summary>
		/// 所属ビューポート
		/// </summary>
		public IDrawingSurface OwnerDrawingSurface
		{
			get 
			{
				IDrawingSurface surface = null;

				// Model-space lookup order: the current viewport if it shows this element, then
				// the current layout's viewport list, then every viewport in the database.
				if (IsModel)
				{
					Viewport viewport;

					viewport = this.CurrentViewport as Viewport;
					if (viewport != null)
					{
						if (viewport.IsDrawViewportName(viewportName, sharedViewportNames))
						{
							surface = viewport as IDrawingSurface;
						}
					}
					if (surface == null)
					{
						Layout layout;

						layout = this.CurrentLayout;
						if (layout != null)
						{
							string name;
							
							name = viewportName;
							
							surface = layout.ViewportList.FindDrawViewport(name) as IDrawingSurface;
						}
						if (surface == null)
						{
							string name;
							
							name = viewportName;
							
							surface = Database.Viewports.FindDrawViewport(name) as IDrawingSurface;
						}
					}
				}
				else
				{
					uint id;
					
					id = layoutID;
		
					// In paper space the owning surface is the layout whose ID is stored.
					surface = Database.Layouts[id];
				}

				return surface;
			}
		}

		/// <summary>
		/// 値により長い方から比較
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <returns></returns>
		private int CompareLineForLongToShort(Line line1, Line line2)
		{
			// Lengths within Calc.IsNearValue tolerance count as equal; otherwise the longer line
			// sorts first, e.g. lengths 5 and 3 give -1, putting the 5 first.
			if (Calc.IsNearValue(line2.Length(), line1.Length()))
			{
				return 0;
			}
			else if (line2.Length() < line1.Length())
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}
		
		/// <summary>
		/// 値により広い方から比較
		/// </summary>
		/// <param name="rect1"></param>
		/// <param name="rect2"></param>
		/// <returns></returns>
		private int CompareRectangleForWideToNarrow(Rectangle rect1, Rectangle rect2)
		{
			// Same descending order by area, so the largest rectangle ends up at index 0 after
			// sorting.
			if (Calc.IsNearValue(rect2.AreaSize, rect1.AreaSize))
			{
				return 0;
			}
			else if (rect2.AreaSize < rect1.AreaSize)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}

		/// <summary>
		/// IFC構造部材、IFC壁の場合のレイアウトビューポートへの交差判定
		/// </summary>
		/// <param name="clipBox"></param>
		/// <param name="isIntersects"></param>
		/// <returns>IFC構造部材、IFC壁の場合true</returns>
		protected bool IntersectsViewportClipBoxOnIfcEntity(ViewportClipBox clipBox, ref bool isIntersects)
		{
			// The result is returned through isIntersects; the return value only says whether this
			// IFC path handled the element, and false means the caller must test some other way.
			var ifcEntityClass = this.GetIfcEntityClass("Default", IfcSchemaVersionInfo.Versions.IFC4_ADD2_TC1);

			if (ifcEntityClass.EntityClass == "IfcColumn" || 
				ifcEntityClass.EntityClass == "IfcBeam" ||
				ifcEntityClass.EntityClass == "IfcColumnStandardCase" || 
				ifcEntityClass.EntityClass == "IfcBeamStandardCase")
			{
				var lineList = new List<Line>();

				Box box = this.GetBoundingBox();
				var vectorCenterLine = box.CenterLineOfVector;
				lineList.Add(vectorCenterLine);
				var yVectorCenterLine = box.CenterLineOfYVector;
				lineList.Add(yVectorCenterLine);
				var normalCenterLine = box.CenterLineOfNormal;
				lineList.Add(normalCenterLine);

				// Columns and beams are tested by the longest of the three bounding-box center
				// lines, taken as the member's axis.
				lineList.Sort(this.CompareLineForLongToShort);

				var longestLine = lineList[0];

				isIntersects = clipBox.IntersectsForIfcFrame(longestLine);

				return true;
			}
			else if (ifcEntityClass.EntityClass == "IfcWall" || 
				ifcEntityClass.EntityClass == "IfcWallStandardCase")
			{
				var rectList = new List<Rectangle>();

				Box box = this.GetBoundingBox();
				var normalCenterPlate = box.CentralPlaneByVectorNormal;
				rectList.Add(normalCenterPlate);
				var vectorCenterPlate = box.CentralPlaneByVectorYVector;
				rectList.Add(vectorCenterPlate);
				var yVectorCenterPlate = box.CentralPlaneByYVectorVector;
				rectList.Add(yVectorCenterPlate);

				// Walls are tested by the widest of the three central planes of the bounding box,
				// taken as the wall's face.
				rectList.Sort(this.CompareRectangleForWideToNarrow);

				var widestRectangle = rectList[0];

				isIntersects = clipBox.IntersectsForIfcFrame(widestRectangle);

				return true;
			}

			return false;
		}

		/// <summary>
		/// 比較時ならプリミティブの塗りを強制的に変更
		/// チェックモードならプリミティブの色を変更 
		/// </summary>
		/// <param name="copyPrimitives"></param>
		/// <param name="color"></param>
		protected Primitive GetDrawingsComparisonAndCheckModePrimitive(Primitive copyPrimitives, Color color)
		{
			Primitive primitives = copyPrimitives;
			bool isChange = false;
			
			// Comparison fill is forced only on primitives with no paint set, and on a clone, so
			// the caller's primitive is left unchanged.
			if (DrawingsComparison)
			{
				if (copyPrimitives.Paint == PaintFlags.None)
				{
					isChange = true;
					primitives = copyPrimitives.Clone();
					primitives.Paint = PaintFlags.DrawingsComparison;
				}
			}

			if (CheckMode)
			{
				// isChange avoids cloning twice when the comparison step already produced a
				// private copy.
				if (!isChange)
				{
					primitives = primitives.Clone();
				}
				
				primitives.SetPenColor(color);
			}
			
			return primitives;
		}		

		/// <summary>
		/// 全プロパティを複写する
		/// </summary>
		/// <param name="entity"></param>
		public void CopyCommonMember(CommonEntity entity)
		{
			this.LayerID = entity.LayerID;
			this.GroupID = entity.GroupID;
			this.LayoutID = entity.LayoutID;
			this.ViewportName = entity.ViewportName;
			// Shared names are copied after LayoutID and ViewportName because those setters may
			// clear them; reversing the order could lose the copied list.
			this.SharedViewportNames = entity.SharedViewportNames;
			
			this.PenColor = entity.PenColor;
			this.PenWidth = entity.PenWidth;
			this.PenPattern = entity.PenPattern;
			this.HatchStyle = entity.HatchStyle;
			this.HatchPitch = entity.HatchPitch;
			this.HatchWidth = entity.HatchWidth;
			this.Paint = entity.Paint;
			this.CGColor = entity.CGColor;
			
			this.BaseFloor = entity.BaseFloor;

			// Each assignment above goes through its setter, so each changed value may call
			// Backup.
			this.CopyEntityMember(entity);
		}
		
		/// <summary>
		/// インスタンスを生成する時のパラメータからレイアウトとビューポートを設定
		/// </summary>
		/// <param name="layout"></param>
		/// <param name="viewport"></param>
		/// <param name="modelMode"></param>
		/// <param name="baseFloor"></param>
		public void SetCommonMode(Layout layout, Viewport viewport, ModelMode modelMode, string baseFloor)
		{
			// A viewport wins over a layout and puts the element in model space; when both are
			// null nothing is changed.
			if (viewport != null)
			{
				LayoutID = 0;

				if (modelMode == ModelMode.None)
				{
					ViewportName = null;
				}
				else if (modelMode == ModelMode.CommonTopPlane && viewport.CommonTopPlane)
				{
					ViewportName = "#####_CommonTopPlane_$$$$$";
				}
				else
				{
					ViewportName = viewport.Name;
				}

				BaseFloor = baseFloor;
			}
			else if (layout != null)
			{
				// The layout branch leaves BaseFloor untouched, since only the viewport branch
				// sets it.
				LayoutID = layout.ID;
				ViewportName = null;
			}
		}

		/// <summary>
		/// インスタンスを生成する時のパラメータからレイアウトとビューポートを設定
		/// </summary>
		/// <param name="layout"></param>
		/// <param name="viewport"></param>
		/// <param name="modelMode"></param>
		public void SetCommonMode(Layout layout, Viewport viewport, ModelMode modelMode)
		{
			// Delegates with an empty base floor.
			SetCommonMode(layout, viewport, modelMode, string.Empty);
		}
			
		/// <summary>
		/// ビューポートの名称を得る
		/// </summary>
		/// <returns></returns>
		public virtual string GetViewportName()
		{
			// Paper-space elements report no viewport name even if the field holds one.
			if (!IsModel)
			{
				return string.Empty;
			}

			if (viewportName == null)
			{
				return string.Empty;
			}
			else
			{
				return viewportName;
			}
		}

		/// <summary>
		/// ビューポートの名称を設定する
		/// </summary>
		/// <param name="name"></param>
		public virtual void SetViewportName(string name)
		{
			// Paper-space elements ignore the request.
			if (IsModel)
			{
				ViewportName = name;
			}
		}

		#region Parameter
		/// <summary>
		/// リンクテキストを得る
		/// </summary>
		/// <param name="propertyID"></param>
		/// <param name="formatCode"></param>
		/// <returns></returns>
		public static string GetLinkText(string propertyID, string formatCode)
		{
			string linkText = "";
			
			PropertyInfo info = Application.PropertyInfos[propertyID];
			if (info != null)
			{
				// For example, ID "P", format "F" and property name "N" give
				// "{#Link#}:0:P:F:N{#/Link#}"; an unknown ID gives an empty string.
				linkText = "{#Link#}:0:" + propertyID + ":" + formatCode + ":" + info.Name + "{#/Link#}";
			}
			
			return linkText;
		}
		#endregion

		#region Entity
		/// <summary>
		/// ＩＦＣ情報ツールチップ白紙テキスト属性
		/// </summary>
		public override string ToolTipIfcName
		{
			get
			{
				var ifcInformation = this.GetIfcInformation();

				if (ifcInformation != null)
				{
					var entityClassIfc2x3 = "IFC2x3情報「" + ifcInformation.get_EntityClass(IfcSchemaVersionInfo.Versions.IFC2x3_TC1) + "」";
					var entityClassIfc4 = "IFC4.0情報「" + ifcInformation.get_EntityClass(IfcSchemaVersionInfo.Versions.IFC4_ADD2_TC1) + "」";

					// Shows the IFC2x3 and IFC4 class names on two lines; null when the element
					// has no IFC information.
					return entityClassIfc2x3 + "\r\n" + entityClassIfc4;
				}

				return null;
			}
		}
		
		/// <summary>
		/// プロパティを表示できるかどうか
		/// </summary>
		public override bool EnableCustomProperty
		{
			get
			{
				return IsModel;
			}
		}

		/// <summary>
		/// ＧＵＩＤを表示出来るかどうか
		/// </summary>
		public override bool EnableGUID
		{
			get
			{
				// Only member, worksheet and guide-handle categories expose a GUID.
				if (EntityCategoryType == EntityInfo.CategoryTypes.Member || EntityCategoryType == EntityInfo.CategoryTypes.Worksheet || EntityCategoryType == EntityInfo.CategoryTypes.GuideHandle)
				{					
					return true;
				}				
				return false;
			}
		}

		/// <summary>
		/// シートバーに表示しない
		/// </summary>
		public override bool NotFitForViewportBar
		{
			get
			{
				return IsPrivateViewport;
			}
		}

		/// <summary>
		/// 内容を複写する
		/// </summary>
		/// <param name="sourceEntity"></param>
		public override void Copy(DbEntity sourceEntity)
		{
			// Fields are assigned directly here, so unlike CopyCommonMember no Backup is made and
			// shared names are not cleared.
			base.Copy(sourceEntity);

			CommonEntity source = sourceEntity as CommonEntity;
			if (source != null)
			{
				drawingMode = source.drawingMode;
				drawingSurfaceID = source.drawingSurfaceID;
				layoutID = source.layoutID;
				viewportName = source.viewportName;

				string[] names = source.sharedViewportNames;
				if (names != null)
				{
					sharedViewportNames = names;
				}
				else
				{
					sharedViewportNames = null;
				}
			}
		}

		/// <summary>
		/// 読み込み
		/// </summary>
		/// <param name="reader"></param>
		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);

			// Keys match Write exactly, so a written element reads back with the same layout,
			// viewport and shared names.
			reader.ReadID("LayoutID", ref layoutID);
			reader.ReadString("ViewportName", ref viewportName);
			reader.ReadStringArray("SharedViewportNames", ref sharedViewportNames);
		}

		/// <summary>
		/// 書き出し
		/// </summary>
		/// <param name="writer"/>
		public override void Write(DictionaryWriter writer)
		{	
			base.Write(writer);
		
			writer.WriteID("LayoutID", layoutID);
			writer.WriteString("ViewportName", viewportName);
			writer.WriteStringArray("SharedViewportNames", sharedViewportNames);
		}

		/// <summary>
		/// パラメータのエレメントを得る
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">値</param>
		/// <returns>取得したらtrue</returns>
		public override bool GetParameter(string name, ref string value)
		{
			// Base parameters take priority; only unknown names reach the two viewport parameters.
			if (base.GetParameter(name, ref value))
			{
				return true;
			}

			bool isProcessed = false;

			if (name == "ViewportName")
			{
				isProcessed = true;
				value = ViewportName;
			}
			else if (name == "SharedViewportNamesText")
			{
				isProcessed = true;
				value = SharedViewportNamesText;
			}
			
			return isProcessed;			
		}
		
		/// <summary>
		/// パラメータのエレメントを設定する
		/// </summary>
		/// <param name="name">パラメータ名</param>
		/// <param name="value">値</param>
		/// <returns>設定したらtrue</returns>
		public override bool SetParameter(string name, string value)
		{
			if (base.SetParameter(name, value))
			{
				return true;
			}

			bool isProcessed = false;

			if (name == "ViewportName")
			{
				isProcessed = true;
				ViewportName = value;
			}
			else if (name == "SharedViewportNamesText")
			{
				isProcessed = true;
				// A comma-separated text becomes the shared list, e.g. "A,B" gives {"A","B"}.
				SharedViewportNames = value.Split(new char[] { ',' });
			}

			return isProcessed;
		}

		/// <summary>
		/// プロパティＩＤの一覧
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		public override StringCollection GetPropertyIDs(GetPropertyIDsArg arg)
		{
			StringCollection ids = base.GetPropertyIDs(arg);

			// Viewport properties are listed only in model space, and the shared-name text only
			// when shared names are allowed.
			if (IsModel)
			{
				ids.Add("Common.ViewportName");

				if (EnabledSharedViewportNames)
				{
					ids.Add("Common.SharedViewportNamesText");
				}
			}
			
			return ids;
		}

		/// <summary>
		/// ＩＤをクリアする
		/// </summary>
		public override void ReplacedEntityID(ReplacedInformation info)
		{
			base.ReplacedEntityID(info);

			if (IsModel)
			{
				if (info.ReplacePrivateViewport)
				{
					// Elements shown in every viewport and common-top-plane elements keep their
					// name; a private name is replaced, or cleared when no replacement name is
					// given.
					if (viewportName != null && viewportName != "#####_CommonTopPlane_$$$$$")
					{
						if (string.IsNullOrEmpty(info.PrivateViewportName))
						{
							viewportName = null;
						}
						else
						{
							viewportName = info.PrivateViewportName;
						}
					}
				}
			}
			else
			{
				if (info.ReplaceLayout)
				{
					uint newID;
					uint key = layoutID;
					
					// Paper-space elements are moved to their mapped layout, falling back to the
					// default layout when the old ID has no entry.
					if (info.Dictionary.TryGetValue(key, out newID))
					{
						layoutID = newID;
					}
					else
					{
						layoutID = info.DefaultLayout;
					}
				}
			}
		}
		
		/// <summary>
		/// 表示するモードかどうか
		/// </summary>
		/// <param name="drawingMode"></param>
		/// <returns></returns>
		public override bool IsSelectDrawingMode(DrawingMode drawingMode)
		{
			// Model mode selects model-space entities. Every other mode selects paper ones.
			if (drawingMode == DrawingMode.Model)
			{
				return IsModel;
			}
			return !IsModel;
		}
		
		/// <summary>
		/// 表示できるかどうか
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override bool IsDraw(IDrawingSurface drawingSurface)
		{
			bool isDraw = false;
			
			if (IsModel)
			{
				// Model elements with no private viewport appear in every viewport.
				if (drawingSurface.Type == DrawingSurfaceType.Viewport)
				{
					if (viewportName == null)
					{
						isDraw = true;
					}
					else
					{
						Viewport viewport = (Viewport)drawingSurface;
						// In the viewport bar, common-top-plane and private elements are shown
						// according to two separate static settings.
						if (viewport.IsViewportBar)
						{
							if (this.IsCommonTopPlaneViewport)
							{
								isDraw = Application.StaticSettings.ShowCommonTopPlaneEntitiesInViewportBar;
							}
							else if (this.IsPrivateViewport)
							{
								isDraw = Application.StaticSettings.ShowPrivateEntitiesInViewportBar;
							}
						}
						else
						{
							Viewport base_viewport = null;
							// External elements are matched against the viewport's external base
							// viewport when one exists, otherwise against the viewport itself.
							if (this.IsExternal)
							{
								base_viewport = viewport.ExternalBaseViewport;
							}

							if (base_viewport != null)
							{
								if (base_viewport.IsDrawViewportName(viewportName, sharedViewportNames))
								{
									isDraw = true;
								}
							}
							else
							{
								if (viewport.IsDrawViewportName(viewportName, sharedViewportNames))
								{
									isDraw = true;
								}
							}
						}
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.PaperSpace)
				{
					// Paper space, pick and check surfaces show only model elements that have no
					// private viewport.
					if (viewportName == null)
					{
						isDraw = true;
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Pick)
				{
					if (viewportName == null)
					{
						isDraw = true;
					}
				}
				else if (drawingSurface.Type == DrawingSurfaceType.Check)
				{
					if (viewportName == null)
					{
						isDraw = true;
					}
				}
			}
			else
			{
				if (drawingSurface.Type == DrawingSurfaceType.Layout)
				{
					uint id = layoutID;
					// Paper elements are drawn only on their own layout.
					if (drawingSurface.LayoutID == id)
					{
						isDraw = true;
					}
				}
			}

			if (isDraw)
			{
				// The base check can only turn a positive answer into false; it is never consulted
				// when isDraw is already false.
				if (!base.IsDraw(drawingSurface))
				{
					return false;
				}
			}

			return isDraw;
		}

		/// <summary>
		/// ＩＦＣエンティティクラスの名称を得る
		/// </summary>
		/// <param name="representationType"></param>
		/// <param name="schemaVersion"></param>
		/// <returns></returns>
		public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
		{
			if (this.EntityCategoryType == EntityInfo.CategoryTypes.Member)
			{
				var information = this.GetIfcInformation();
				if (information != null)
				{
					// Only a manually chosen class is used; the wall standard case is first
					// rewritten to the plain wall class in the stored information, so the change
					// persists on the element.
					if (!information.IsAutoSelect)
					{
						if (information.get_EntityClassID(schemaVersion) == "IfcWallStandardCase")
						{
							var entityClassID = "IfcWall";
							information.SetIfcEntityClassIDAndTypeClassID(entityClassID, information.get_TypeClassID(schemaVersion), schemaVersion);
						}

						var ifcEntityClass = information.GetIfcEntityClass(schemaVersion);
						if (ifcEntityClass != null)
						{
							return ifcEntityClass;
						}
					}
				}
			}

			return base.GetIfcEntityClass(representationType, schemaVersion);
		}

		/// <summary>
		/// 投影するかどうか
		/// </summary>
		/// <param name="viewport"></param>
		/// <returns></returns>
		public override bool IsShading(Viewport viewport)
		{
			if (!IsModel)
			{
				return false;
			}
			
			// Outside the viewport bar, an element bound to any named viewport is never shaded;
			// paper-space elements are never shaded at all.
			if (viewport == null || !viewport.IsViewportBar)
			{
				if (viewportName != null)
				{
					return false;
				}
			}

			return base.IsShading(viewport);
		}

		/// <summary>
		/// プリミティブの配列を得る
		/// </summary>
		/// <param name="drawingSurface"></param>
		/// <returns></returns>
		public override ExportPrimitives GetExportPrimitives(IDrawingSurface drawingSurface)
		{
			// プリミティブを得る
			var primitives = this.CreateBasicExportPrimitives(drawingSurface);
			if (primitives == null)
			{
				return null;
			}
				
			// The check colour is computed once and reused for every extra primitive below; it
			// uses the check point when zone properties are enabled.
			var color = new Color();
			if (CheckMode)
			{
				if (EnableZoneProperty)
				{
					var point = this.CheckModePoint;
					color = GetDisplayCheckColor(point);
				}
				else
				{
					color = GetDisplayCheckColor();
				}
			}

			var primitiveList = this as ICreatePrimitiveList;
			if (primitiveList != null)
			{
				foreach (Primitive primitive in primitiveList.CreatePrimitiveList())
				{
					if (CheckMode)
					{
						// Extra primitives are recoloured on clones so the list from
						// CreatePrimitiveList keeps its own colours.
						Primitive copyPrimitive = primitive.Clone();
						copyPrimitive.SetPenColor(color);
					    primitives.Add(copyPrimitive);
					}
					else
					{
						primitives.Add(primitive);
					}
				}
			}
			
			return primitives;
		}
		
		/// <summary>
		/// ビューポートのクリップＢＯＸと交差するか
		/// </summary>
		/// <param name="clipBox"></param>
		/// <returns></returns>
		public virtual bool IntersectsViewportClipBox(ViewportClipBox clipBox)
		{
			Point point = this.BasePoint;

			// The default test only checks whether the base point lies inside the clip box;
			// subclasses may override it.
			return clipBox.Intersects(point);
		}

		/// <summary>
		/// ビューポートのクリップＢＯＸと交差するか
		/// </summary>
		/// <param name="viewport"></param>
		/// <returns></returns>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			if (!IsModel)
			{
				return false;
			}
			
			if (IsPrivateViewport)
			{
				// Private-viewport elements count as intersecting unless the clip targets all
				// elements.
				if (!viewport.Clip.TargetAll)
				{
					return true;
				}
			}

			return this.IntersectsViewportClipBox(viewport.ClipBox);
		}

		/// <summary>
		/// マージンの範囲でクリップされているか
		/// </summary>
		/// <param name="viewport"></param>
		/// <returns>true:マージンの範囲でクリップされている false:マージンの範囲でクリップされていない（ビューポート全体でクリップされている）</returns>
		public override bool IsMarginClip(Viewport viewport)
		{
			if (viewport == null)
			{
				return false;
			}

			// With no private viewport the element is clipped by the whole viewport, not by the
			// margin.
			if (this.viewportName == null)
			{
				//ビューポート全体でクリップされている
				return true;
			}

			string[] viewportList = SharedViewportNames;
			for (int i = 0; i < viewportList.Length ; i++)
			{
				// A viewport listed among the shared names counts as inside the margin.
				if (viewportList[i] == viewport.Name)
				{
					//マージン内にあると判定する
					return false;
				}
			}

			// For example, name "A" and shared {"B"}: viewport "B" gives false, "A" gives false,
			// "C" gives true.
			return viewport.Name != viewportName;
		}

		/// <summary>
		/// イベントの数値可視化でチェック対象とするか？
		/// </summary>
		public override bool CheckMode
		{
			get
			{
				// Paper-space elements never take part in check-mode colouring.
				if (!IsModel)
				{
					return false;
				}

				return base.CheckMode;
			}
		}

		/// <summary>
		/// イベントの数値可視化の属性取得
		/// </summary>
		public override CheckModeSetting CheckModeSetting
		{
			get
			{
				if (!IsModel)
				{
					// A fresh default setting is returned for paper space instead of the inherited
					// one.
					return new CheckModeSetting();
				}

				return base.CheckModeSetting;
			}
		}

		/// <summary>
		/// 同種のエンティティかどうか
		/// </summary>
		/// <param name="entity"></param>
		/// <returns></returns>
		public override bool IsNearShape(Entity entity)
		{
			// Any CommonEntity counts as the same kind, whatever its subclass.
			return (entity as CommonEntity != null);
		}

		/// <summary>
		/// ビューポートＩＤ情報を修正する
		/// </summary>
		/// <param name="sourceViewportID"></param>
		/// <param name="copyViewportID"></param>
		public override void CopyViewportInfo(uint sourceViewportID, uint copyViewportID)
		{			
		}

		#endregion

	}
}
