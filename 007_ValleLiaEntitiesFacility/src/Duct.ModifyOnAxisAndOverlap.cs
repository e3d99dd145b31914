/*
 * Handles the Duct's handle-driven length edits, spot-part parameter exchange, cost-aggregation
 * zone data, shape-similarity checks, IFC insulation hooks, overlap base points, script parameters
 * and alignment bounds. A length edit is turned into a move vector along the duct axis, and the
 * parent Container carries out the move. Zone aggregation takes one of two paths. A neck yields a
 * single centre-line record. A body is split across the supplied aggregate zones, either per zone
 * line for cardboard-wrapped rectangular ducts or through GetAggregatePipeDivideData with optional
 * T16 copies. Shape comparisons, overlap base points and the clip test all read the two chained
 * items at indexes 1 and 2.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
	/// <summary>
	/// ダクトを表すクラスです。
	/// </summary>
	public partial class Duct : FacilityEntity, IMeasure, IMeasureWHNotation, IRoute, IReverse, IModifyOnAxis, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		#region ModifyOnAxisCalcモードメソッド

		//--- ModifyOnAxis ---
		/// <summary>
		/// 軸方向の長さ変更を行います。
		/// </summary>
		/// <param name="arg">ModifyOnAxisで変更したオブジェクトの引数です。</param>
		public virtual void ModifyOnAxis(ModifyOnAxisArg arg)
		{
			// Only these six handle names are acted on; a ModifyOnAxisArg for any other handle
			// returns at once and leaves the duct unchanged.
			if (arg.Name != "EdgePointS" && arg.Name != "EdgePointE" && arg.Name != "SeparatePointS" && arg.Name != "SeparatePointE" && arg.Name != "DivideEdgePointS" && arg.Name != "DivideEdgePointE")
			{
				return;
			}

			//引数の取得
			bool basePointIsCenter = false;
			// basePointIsCenter is taken from the argument only for the two EdgePoint handles; the
			// Separate and DivideEdge handles always pass false to the container.
			if (arg.Name == "EdgePointS" || arg.Name == "EdgePointE")
			{
				basePointIsCenter = arg.basePointIsCenter;
			}

			// isStartEdge is true for both EdgePointS and EdgePointE, so it separates the
			// EdgePoint handles from the Separate and DivideEdge handles; which end moves is
			// decided by isStartPoint instead.
			bool isStartEdge = (arg.Name == "EdgePointS") || (arg.Name == "EdgePointE");
			// The -0.001 tolerance lets tiny negative rounding through. Clearly negative values
			// are dropped only for the Separate and DivideEdge handles, while EdgePoint handles
			// pass any value on.
			if (arg.Value < -0.001 && !isStartEdge)
			{
				// 端部寸法修正だった場合は、この操作をなかったことにしておく
				return;
			}
			// The side comes from the final letter, so every handle ending in "S" moves the start
			// and the rest move the end.
			bool isStartPoint = arg.Name.EndsWith("S");

			// 1820 is only the fallback cap for the automatic-division path; the other path
			// replaces it with arg.Value outright.
			const double maxLengthDuct = 1820d;//台付きダクトの最大長さ
			double length = maxLengthDuct;

			// The move itself is done by the container, so without a resolvable parent the edit
			// cannot be applied.
			var parentContainer = FindEntity(ContainerID) as Container;
			// 親の情報をとれなかったので、処理終了
			if (parentContainer == null)
			{
				return;
			}

			// Capping applies only when the setting is on (true when absent) and the handle is a
			// Separate or DivideEdge handle; EdgePoint edits always use the raw value.
			if (DrawingSettings.GetBoolean("StaticSettings.Facility.AutomaticDivisionDuct", true) == true
				&&(isStartEdge == false))
			{
				//じゃばらサイズ以上のダクトを圧縮した場合は、じゃばらサイズに短縮
				double value = 0.0;
				// A maximum reported by the container replaces the 1820 default. The result is
				// min(maximum, arg.Value), e.g. maximum 1820 and value 2500 give 1820, while value
				// 1200 gives 1200.
				if (parentContainer.GetDuctMaximumLength(this, ref value))
				{
					length = value;
				}
				if (length > arg.Value)
				{
					length = arg.Value;
				}
			}
			else
			{
				// 従来仕様
				length = arg.Value;
			}

			//増減量の計算
			double delta = length - LengthRealLines;
			// delta is the target length minus the current LengthRealLines, e.g. 1820 - 1500 =
			// 320, which gives a move of Vector * 320.
			Point moveVector = Vector * delta;
			// Negating for the start side makes the same delta move the start point in the
			// opposite direction along the axis from the end point.
			if (isStartPoint)
			{
				moveVector = -moveVector;
			}

			//ダクトの移動
			parentContainer.ModifyOnAxisMoveContainer(ID, isStartPoint, moveVector, basePointIsCenter);
		}
		#endregion

		#region スポットパーツ用パラメータメソッド

		/// <summary>
		/// ダクトのパラメータを必要に応じて修正し、スポットパーツ用パラメータに渡します。
		/// </summary>
		/// <returns>スポットパーツ用パラメータのコレクションです。</returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider result;
			string outValue = null;
			result = new SettingsProvider();

			// 各種パラメータに文字列を置く前に空文字列を入れる。
			outValue = string.Empty;

			// Width and height are read under FixedSizePropertyKey-prefixed names but stored under
			// the plain Duct_W and Duct_H keys, which SetSpotPartsParameters reads back.
			if (GetParameter(FixedSizePropertyKey + "Duct_W", ref outValue))
			{
				result.set_String("Duct_W", outValue);
			}

			if (GetParameter(FixedSizePropertyKey + "Duct_H", ref outValue))
			{
				result.set_String("Duct_H", outValue);
			}

			// Each key is added only when GetParameter reports success, so a caller may get a
			// provider missing any of the three entries.
			if (GetParameter("LengthRealLines", ref outValue))
			{
				result.set_String("LengthRealLines", outValue);
			}

			return (result);
		}
		/// <summary>
		/// 指定したスポットパーツ用パラメータをダクトのパラメータにセットします。
		/// </summary>
		/// <param name="params">ダクトにセットするパラメータです。</param>
		/// <param name="isSetSize">サイズをセットする場合はtrue、ない場合はfalseを指定します。</param>
		public override void SetSpotPartsParameters(SettingsProvider @params, bool isSetSize)
		{
			// Only Duct_W and Duct_H are read back here; the LengthRealLines entry written by
			// GetSpotPartsParameters is not applied.
			if (!isSetSize)
			{
				return;
			}
			var key = "Duct_W";
			// A missing width or height falls back to "300.0". The size is written only when
			// isSetSize is true.
			SetParameter(key, @params.GetString(key, "300.0"));

			key = "Duct_H";
			SetParameter(key, @params.GetString(key, "300.0"));
		}
		#endregion

		#region エラーチェックメソッド
		#region IntersectsViewportClipBoxメソッド

		/// <summary>
		/// クリップボックスとの交差を調べます。
		/// </summary>
		/// <param name="viewport">ビューポートです。</param>
		/// <returns>交差する場合はtrue、ない場合はfalseを返します。</returns>
		public override bool IntersectsViewportClipBox(Viewport viewport)
		{
			bool result;
			// The test uses only the straight segment between chained items 1 and 2, so the duct's
			// width, height and insulation do not widen the clip check.
			var line = new Line(this.items[1].Point, this.items[2].Point);
			result = viewport.ClipBox.Intersects(line);
			return (result);
		}
		#endregion
		#endregion

		#region 「検索ポイント順位」プロパティ

		/// <summary>
		/// Ducts report a constant rank of 1 regardless of their state.
		/// </summary>
		public override int SearchPointRank => 1;

        #endregion
        #region 工事費計算の処理
		#region ゾーン情報取得メソッド

		/// <summary>
		/// ゾーン属性情報を収集して集計用のゾーンの情報に収集します。
		/// </summary>
		/// <param name="zoneCategoryNameList">取得するゾーン属性のリストです。</param>
		/// <param name="aggregateZones">情報の集約先です。</param>
		/// <param name="isContainExternal">外部配管情報を含める場合はtrue、そうでない場合はfalseを指定します。</param>
		/// <param name="ignoreBendRoute">エルボと管の分一緒に計算した場合はtrue、そうでない場合はfalseを指定します。このパラメータはRouteBothEndsでのみ使用されます。</param>
		/// <returns>収集したゾーンの情報です。</returns>
		public override PropertiesOnZones GetBelongZonePropertyData(System.Collections.Generic.List<string> zoneCategoryNameList, AggregateZones aggregateZones, bool isContainExternal, bool ignoreBendRoute)
		{
			PropertiesOnZones ret_new;
			PropertiesOnZone wkhashTable_new;

			PropertyDataOnZone wkProperty_new;

			ret_new = new PropertiesOnZones();

			// The offset stays at the origin unless the duct is external. It is passed to every
			// CreateGeometryDataForRoute call, so external geometry is shifted by
			// ExternalBasePoint.
			Point wkExternalOffsetPoint = new Point(0.0, 0.0, 0.0);
			if (IsExternal)
			{
				//外部配管
				wkExternalOffsetPoint = ExternalBasePoint;
			}

			// The neck path builds a single PropertiesOnZone whose zone names come from
			// GetDependOnZone per requested category. It neither reads nor clears aggregateZones.
			if (this.IsNeck())
			{
				// ネック情報集計
				wkhashTable_new = new PropertiesOnZone();
				foreach (string zoneCategoryName in zoneCategoryNameList)
				{
					wkhashTable_new.AddZoneName(zoneCategoryName, GetDependOnZone(zoneCategoryName, isContainExternal));
				}

				var wkData = new PropertySaveZoneData();

				// 中心線を取得し、流れ方向が逆の場合は反転する。
				var wkCenterLine = GetRouteCenterLine();
				// The debug flag suppresses the flow-direction swap for necks only; the cardboard
				// path below swaps without checking it.
				if (!ValleLia.Application.get_Debug("RMCExportDebugNoFlowRev"))
				{
					if (this.GetPurpose()?.IsFlowReverse() == true)
					{
						wkCenterLine.Swap();
					}
				}

				// Length and end points follow the possibly swapped centre line, while RealLength
				// is measured from StartPoint to EndPoint and is unaffected by the swap.
				wkData.CenterLength = wkCenterLine.Length();

				wkData.StartPoint = wkCenterLine.S;

				wkData.EndPoint = wkCenterLine.E;

				wkData.RealLength = new Line(StartPoint, EndPoint).Length();

				wkProperty_new = wkData.CreateGeometryDataForRoute(wkExternalOffsetPoint);
				wkhashTable_new.Add(wkProperty_new);

				ret_new.Add(wkhashTable_new);

				return (ret_new);
			}

			//
			// ダクト本体集計
			//
			aggregateZones.ClearData();

			// calcZones is either aggregateZones itself (cardboard case) or a new list holding the
			// same zone objects plus any T16 clones. The closing loop reads calcZones in both
			// cases.
			AggregateZones calcZones;
			if (this.IsRectCardboardDuct())
			{
				// 角ダクト用段ボール巻きの場合は、中心線をゾーンごとに分割して集計します。
				calcZones = aggregateZones;
				var wkLine = GetRouteCenterLine();
				if (this.GetPurpose()?.IsFlowReverse() == true)
				{
					wkLine.Swap();
				}
				// One cache is shared across all zones so zone-line data can be reused between
				// iterations of the loop.
				var zoneLinesCache = new ZoneLinesCache();
				foreach (AggregateZone baseAggregateZone in aggregateZones)
				{
					this.GetAggregatePipeDivideData(
						true, wkLine, true, true,
						baseAggregateZone, 0, zoneLinesCache, isContainExternal);
				}
			}
			else
			{
				// 従来の集計です。
				calcZones = new AggregateZones();

				foreach (AggregateZone baseAggregateZone in aggregateZones)
				{
					calcZones.Add(baseAggregateZone);
					// With T16 in use every zone appears twice, as the original and a clone
					// flagged AggregateZoneT16; three zones therefore give six entries, and the
					// flag later selects the T16 thickness.
					if (this.IsUseT16())
					{
						// T16用に集計する場合、全てのゾーン情報をコピーしてT16用に一時的にマークしておきます。
						var baseAggregateZoneAdd = baseAggregateZone.Clone();
						baseAggregateZoneAdd.AggregateZoneT16 = true;
						calcZones.Add(baseAggregateZoneAdd);
					}
				}
				GetAggregatePipeDivideData(true, calcZones, isContainExternal);
			}

			foreach (AggregateZone wkData_new in calcZones)
			{
				// Every entry in calcZones is cast to PropertySaveZone. Zones that collected
				// nothing are skipped, so they produce no PropertiesOnZone in the result.
				var wkData = (PropertySaveZone)wkData_new;

				if (wkData.Count == 0)
				{
					continue;
				}
				// Zone data is unified before the per-item loop, so Count in the loop is the count
				// after unification.
				wkData.UnionZoneData(true);
				wkhashTable_new = new PropertiesOnZone();
				wkhashTable_new.SetZoneName(wkData_new);

				for (int i = 0; i < wkData.Count; ++i)
				{
					// Route用から表寸法も計算するように変更
					wkProperty_new = wkData[i].CreateGeometryDataForRoute(wkExternalOffsetPoint);
					wkProperty_new.AddData("Route.LengthCenterLines", wkData[i].CenterLength);
					wkProperty_new.AddData("Route.LengthRealLines", wkData[i].RealLength);
					wkProperty_new.AddData("Route.SurfaceAreaCenter", wkData[i].RectDuctSurfaceAreaCenter);
					wkProperty_new.AddData("Route.SurfaceAreaReal", wkData[i].RectDuctSurfaceAreaReal);

					// Clone zones flagged for T16 take the T16 thickness. The others call
					// base.GetDuctThickness directly, bypassing this class's override that would
					// choose by the duct's own T16 flag.
					if (wkData_new.AggregateZoneT16 == true)
					{
						// T16
						var ductThicknessT16 = GetDuctThicknessT16();
						wkProperty_new.AddData("Parts.ParameterWithUnit_板厚[mm]", ductThicknessT16);
						wkProperty_new.AddData("Aggregate.AggregateSize", ductThicknessT16);
					}
					else
					{
						var ductThickness = base.GetDuctThickness();
						wkProperty_new.AddData("Parts.ParameterWithUnit_板厚[mm]", ductThickness);
						wkProperty_new.AddData("Aggregate.AggregateSize", ductThickness);
					}

					wkhashTable_new.Add(wkProperty_new);

				}

				ret_new.Add(wkhashTable_new);
			}

			return (ret_new);
		}

		#endregion
		#endregion

		#region Indexerメソッド

		/// <summary>
		/// 近い形状のEntityかを返します。
		/// 保温部分は含めません
		/// </summary>
		/// <param name="entity">対象とするエンティティです。</param>
		/// <returns>近ければtrue、そうでなければfalse</returns>
		public override bool IsNearShape(Entity entity)
		{
			string s0 = null;
			string s1 = null;

			// Ducts only match other ducts. After the base check, a differing T16 flag rejects the
			// pair before any sizes are compared.
			Duct d = entity as Duct;
			if (d == null)
			{
				return false;
			}
			// 未固定はサイズ固定しないので、このように比較
			if (!base.IsNearShape(entity))
			{
				return false;
			}
			// ダクトの共通部分
			// T16かどうか
			if (T16 != d.T16)
			{
				return false;
			}
			// Unfixed-size ducts skip the size comparison entirely. Otherwise width and height are
			// parsed and compared with Calc.IsNearValue, e.g. "300" and "300.0" match, and a
			// dimension empty on either side is treated as matching.
			if (!UnfixedSize)
			{
				// ダクトの場合はサイズで見てしまう。丸の場合はパーツの「Duct_W」だが、角の場合はこっちが準備してある
				s0 = string.Empty;
				GetParameter("Duct_W", ref s0);
				// 相手を見る
				s1 = string.Empty;
				d.GetParameter("Duct_W", ref s1);
				if (!string.IsNullOrEmpty(s0) && !string.IsNullOrEmpty(s1))
				{
					//お互いにデータがある場合は比較
					var w0 = StringConvert.ToDouble(s0);
					var w1 = StringConvert.ToDouble(s1);
					if (!Calc.IsNearValue(w0, w1))
					{
						return false;
					}
				}
				s0 = string.Empty;
				GetParameter("Duct_H", ref s0);
				// 相手を見る
				s1 = string.Empty;
				d.GetParameter("Duct_H", ref s1);
				if (!string.IsNullOrEmpty(s0) && !string.IsNullOrEmpty(s1))
				{
					//お互いにデータがある場合は比較
					var h0 = StringConvert.ToDouble(s0);
					var h1 = StringConvert.ToDouble(s1);
					if (!Calc.IsNearValue(h0, h1))
					{
						return false;
					}
				}
			}

			return true;
		}
		#endregion

		/// <summary>
		/// ダクト板厚を取り出します。
		/// </summary>
		public override double GetDuctThickness()
		{
			// T16 ducts take the T16 thickness and others the base thickness, so callers get the
			// thickness matching this duct's flag.
			if (T16)
			{
				// ダクトT16
				return GetDuctThicknessT16();
			}
			// いわゆる普通の板厚
			return base.GetDuctThickness();
		}

        #region IIFCExportInsulationThicknessメンバ

        /// <summary>
        /// IFCエクスポート用 保温Primitiveリストを取得する
        /// </summary>
        public virtual PrimitiveList GetIfcInsulationPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide)
        {
            return this.GetIfcInsulationPrimitiveListIFCExport(drawingSurface, divide);
        }

        /// <summary>
        /// IFCエクスポート用 保温を作成するかを取得する
        /// </summary>
        public virtual bool IsCreateInsulation()
        {
            // The parameterless overload checks viewport 0.
            return this.IsDrawInsulationIFCExport(0u);
        }
        public virtual bool IsCreateInsulation(uint viewportID)
        {
            return this.IsDrawInsulationIFCExport(viewportID);
        }

        /// <summary>
        /// IFCエクスポート用 保温の図形IDを取得する
        /// </summary>
        public virtual string GetIfcInsulationShapeID()
        {
            string id = this.GetIfcShapeID();

            // Without a base shape ID no insulation ID is produced; otherwise the insulation
            // suffix is appended to the duct's shape ID.
            if (string.IsNullOrEmpty(id))
            {
                return string.Empty;
            }
            return id + GetIfcInsulationShapeIDIFCExport();
        }

        #endregion

        #region オーバーラップ関連

        /// <summary>
        /// Both chained points 1 and 2 are returned when both exist; otherwise only BasePoint is.
        /// External ducts shift all returned points by ExternalBasePoint.
        /// </summary>
        public override PointArray GetBasePointForOverlapEntity()
        {
            PointArray ret = new PointArray();
            ChainedItem chin0 = this.get_ChainedItem(1);
            ChainedItem chin1 = this.get_ChainedItem(2);
            if (chin0 != null && chin1 != null)
            {
                ret.Add(chin0.Point);
                ret.Add(chin1.Point);
            }
            else
            {
                // 参照図形が存在しない場合。
                Point BasePoint = this.BasePoint;
                ret.Add(BasePoint);
            }

            //外部配管
            if (IsExternal)
            {
                Point wkExternalOffsetPoint = ExternalBasePoint;
                ret.Move(wkExternalOffsetPoint);
            }

            return ret;
        }

        /// <summary>
        /// 近い形状のEntityかを返します。
        /// 保温部分は含めません
        /// </summary>
        /// <param name="dbEntity">対象とするエンティティです。</param>
        /// <returns>近ければtrue、そうでなければfalse</returns>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
        {
            string s0 = null;
            string s1 = null;

            // Follows the same rules as IsNearShape, except that the base comparison is the
            // overlap variant and receives the drawing surface.
            Duct d = dbEntity as Duct;
            if (d == null)
            {
                return false;
            }

            // 未固定はサイズ固定しないので、このように比較
            if (!base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface))
            {
                return false;
            }

            // ダクトの共通部分
            // T16かどうか
            if (T16 != d.T16)
            {
                return false;
            }
            if (!UnfixedSize)
            {
                // ダクトの場合はサイズで見てしまう。丸の場合はパーツの「Duct_W」だが、角の場合はこっちが準備してある
                s0 = string.Empty;
                GetParameter("Duct_W", ref s0);
                // 相手を見る
                s1 = string.Empty;
                d.GetParameter("Duct_W", ref s1);
                if (!string.IsNullOrEmpty(s0) && !string.IsNullOrEmpty(s1))
                {
                    //お互いにデータがある場合は比較
                    var w0 = StringConvert.ToDouble(s0);
                    var w1 = StringConvert.ToDouble(s1);
                    if (!Calc.IsNearValue(w0, w1))
                    {
                        return false;
                    }
                }
                s0 = string.Empty;
                GetParameter("Duct_H", ref s0);
                // 相手を見る
                s1 = string.Empty;
                d.GetParameter("Duct_H", ref s1);
                if (!string.IsNullOrEmpty(s0) && !string.IsNullOrEmpty(s1))
                {
                    //お互いにデータがある場合は比較
                    var h0 = StringConvert.ToDouble(s0);
                    var h1 = StringConvert.ToDouble(s1);
                    if (!Calc.IsNearValue(h0, h1))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 近い形状のEntityかを返します。
        /// 保温部分は含めません
        /// </summary>
        /// <param name="dbEntity">対象とするエンティティです。</param>
        /// <returns>近ければtrue、そうでなければfalse</returns>
        public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
        {
            // Delegates with a null drawing surface, so the base overlap comparison runs without
            // one.
            return this.IsNearShapeForOverlapEntity(dbEntity, null);
        }

        #endregion

        /// <summary>
        /// Pairs are appended in a fixed order: Layer, Material (only when the parts subset
        /// resolves), Size1, Size2, SD, Height, Floor and NotConnect. Each value string starts out
        /// empty before its GetParameter read.
        /// </summary>
        public override void GetParameterForRebroScript(List<Tuple<string, string>> @params, uint viewportID)
        {
            string outSize1 = null;
            string outSize2 = null;
            string outHeight = null;
            string outFloor = null;
            string strWay;

            var layerParam = new Tuple<string, string>("Layer", LayerName);
            @params.Add(layerParam);

            // 素材
            uint partsSubSetEntityID = this.GetPartsSubSetID();
            if (partsSubSetEntityID != 0)
            {
                PartsSubSet partsSubSet = FindEntity(partsSubSetEntityID) as PartsSubSet;
                if (partsSubSet != null)
                {
                    var matItem = new Tuple<string, string>("Material", partsSubSet.Name);
                    @params.Add(matItem);
                }
            }

            outSize1 = string.Empty;
            this.GetParameter("Duct_W", ref outSize1);
            var size1 = new Tuple<string, string>("Size1", outSize1);
            @params.Add(size1);

            outSize2 = string.Empty;
            this.GetParameter("Duct_H", ref outSize2);
            var size2 = new Tuple<string, string>("Size2", outSize2);
            @params.Add(size2);

            strWay = "Double";
            // SD is "Single" when IsSingle reports true for the given viewport, otherwise
            // "Double".
            if (this.IsSingle(viewportID) == true)
            {
                strWay = "Single";
            }

            var sd = new Tuple<string, string>("SD", strWay);
            @params.Add(sd);

            outHeight = string.Empty;
            this.GetParameter("Height", ref outHeight);
            var height = new Tuple<string, string>("Height", outHeight);
            @params.Add(height);

            outFloor = string.Empty;
            this.GetParameter("BaseFloorName", ref outFloor);
            var floor = new Tuple<string, string>("Floor", outFloor);
            @params.Add(floor);

            // NotConnect is always false.ToString(), i.e. "False".
            var ignoreConnect = new Tuple<string, string>("NotConnect", false.ToString());
            @params.Add(ignoreConnect);
        }

        #region ダクト限定

        /// <summary>
        /// The return value is marshalled as a one-byte boolean.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool GetCheckModeFireCompartmentColor(ref System.Drawing.Color color)
        {
            return this.GetCheckModeFireCompartmentColorForRoute(ref color);
        }

        #endregion

        /// <summary>
        /// The box is oriented by the duct's Normal and Vector and starts centred on BasePoint. If
        /// no primitive survives the filtering below, it stays there.
        /// </summary>
        public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
        {
            ContainerNode parentToChildReferenceNode = null;

            Box bound = new Box();
			var dirNormal = Normal;
			var dirVector = Vector;
			bound.Normal = dirNormal;
			bound.Vector = dirVector;
			var center = BasePoint;
            bound.Center = center;

            var prmitives = this.GetPrimitives(drawingSurface);
            // Insulated outlines are used only when the thickness is positive and insulation
            // display is on; otherwise the normal primitives are revised.
            if (this.InsulationThickness > 0 && this.InsulationDisp)
            {
                prmitives = this.ReviseInsulationPrimitives(prmitives, drawingSurface);
            }
            else
            {
                prmitives = this.ReviseNormalPrimitives(prmitives, drawingSurface, ref parentToChildReferenceNode);
            }
            if (prmitives != null)
            {
                bool isFirst = true;
                foreach (string key in prmitives.Keys)
                {
                    var primitive = prmitives[key];
                    // Text primitives are ignored unless their key starts with "NotSubScriptText".
                    // Flange and section-mark primitives never contribute to the box.
                    if (typeof(Text).IsInstanceOfType(primitive) && !key.StartsWith("NotSubScriptText"))
                    {
                        continue;
                    }
                    if (typeof(Text).IsInstanceOfType(primitive) && key.StartsWith("SubText"))
                    {
                        continue;
                    }
                    if (key.StartsWith("Flange") || key.StartsWith("SectionMark"))
                    {
                        continue;
                    }

                    var box = primitive.GetBoundingBox(dirNormal, dirVector);

                    // The centre is moved to the first kept primitive's box centre, and each kept
                    // box then grows the bounds.
                    if (isFirst)
                    {
                        bound.Center = box.Center;
                        isFirst = false;
                    }

                    // A box has eight corners, indexes 0 through 7, and each one is passed to
                    // ExpandArea.
                    int i = 0;
                    do
                    {
                        var wk_point = box.get_Edge(i);
                        bound.ExpandArea(wk_point);
                        ++i;
                    } while (i < 8);
                }
            }
            return bound;
        }

        #region ネック集計用 計算クラス

        /// <summary>
        /// Holds working values for one wedge in the neck calculation. Nodes is created empty in
        /// the constructor so it is never null after construction.
        /// </summary>
        private class CalcWedgeData
        {
			public List<ContainerNode> Nodes;

			public double BranchVolume;
            public double BeforeVolume;
            public double NextVolume;
            public double Length;
            public double Distance;
            public bool In;
            public bool Out;

            public CalcWedgeData()
            {
                Nodes = new List<ContainerNode>();
            }
        }
        #endregion

    }
}
