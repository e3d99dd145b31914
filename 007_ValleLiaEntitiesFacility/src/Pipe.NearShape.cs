/*
 * Gathers zone-based takeoff data for a pipe route, decides whether another entity counts as a
 * duplicate of this pipe, and supplies overlap base points, script parameters, an alignment box
 * and the IFC class for the pipe. GetBelongZonePropertyData first picks the entities to measure:
 * the bend route when it holds a PipeBend or ElPipeBend, otherwise this pipe alone. Neck and
 * flexible items then give one route-wide record, while other pipes are split per aggregate zone
 * into records of length, fabrication method, weight and thickness. IsNearShape and
 * IsNearShapeForOverlapEntity both check the base class, the T16 flag, the size and the connection
 * types at ends 1 and 2. Many methods call GC.KeepAlive(this) just before returning so the object
 * stays reachable until that point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;

using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;

using ValleLia.Drawing;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
  /// <summary>配管図形モデルインターフェースクラス</summary>
  /// <remarks>配管図形モデルのインターフェースに使用します。</remarks>
  public partial class Pipe : FacilityEntity
      , IModifyOnAxis
      , IRoute
      , IRotate
      , IReverse
      , IShowSectionMark
      , IDordeNoExport
      , IIFCExportInsulationThickness
  {
    /// <summary>属性ゾーン情報取得</summary>
    /// <remarks>属性ゾーンの登録情報を取得する。（拾い集計用）</remarks>
    /// <param name="zoneCategoryNameList">ゾーン分類名リスト</param>
    /// <param name="aggregateZones">集計ゾーンデータ</param>
    /// <param name="isContainExternal">外部参照を含めるか否か</param>
    /// <param name="ignoreBendRoute">曲がり部分の配管経路拾いを無視するフラグ</param>
    /// <returns>ゾーン毎の拾い情報</returns>
    public override PropertiesOnZones GetBelongZonePropertyData(List<string> zoneCategoryNameList, AggregateZones aggregateZones, bool isContainExternal, bool ignoreBendRoute)
    {
      // divisionitems is the list of entities whose lengths are measured, and flg records whether
      // the bend route holds a PipeBend or ElPipeBend; both decide which path the method takes
      // later.
      DbEntities divisionitems = null;
      bool flg = false;
      bool isCalculate = false;
      // The bend route is gathered only when the caller does not ask to ignore bends and the
      // entity type string is not the flexible pipe bend type.
      if (!ignoreBendRoute && !(EntityType == "Facility.PipeBend.FlexiblePipeBend"))
      {
        divisionitems = this.GetBendRouteEntities();
        if (divisionitems != null && divisionitems.Count > 0)
        {
          foreach (DbEntity entity in divisionitems)
          {
            // One bend entity is enough to treat the route as bent, so the scan stops at the first
            // match.
            if (entity is PipeBend || entity is ElPipeBend)
            {
              flg = true;
              break;
            }
          }
        }
      }

      // When no bend was found, or the bend route was skipped, any gathered entities are dropped
      // and this pipe alone is measured.
      if (flg == false)
      {
        divisionitems = new DbEntities();
        divisionitems.Add(this);
      }

      // The origin is the default offset; for an external reference the external base point is
      // used instead, and this offset is passed to each CreateGeometryDataForRoute call below.
      Point externalpoint = new Point(0, 0, 0);
      if (IsExternal)
      {
        externalpoint = this.ExternalBasePoint;
      }

      PropertiesOnZones belongZonePropertyData = new PropertiesOnZones();

      // ネック・フレキ類は経路全体を１データとして取得
      if (this.IsElectric() == false && (IsNeck() || EntityType == "Facility.Pipe.FlexibleDuct" || PartsID.IsSprinklerFlex()))
      {
        // Zone names for the whole route are resolved once from this pipe, so a neck or flexible
        // route lands in one set of zones no matter how many segments it has.
        PropertiesOnZone routePropertySet = new PropertiesOnZone();
        foreach (string zoneName in zoneCategoryNameList)
        {
          routePropertySet.AddZoneName(zoneName, this.GetDependOnZone(zoneName, isContainExternal));
        }

        PropertySaveZone saveZone = new PropertySaveZone();
        foreach (DbEntity entity in divisionitems)
        {
          // Each entity gives one save record: a Pipe gives centre and real lengths with end
          // points, while a PipeBend or ElPipeBend gives its arc length, radius and IsBend, with
          // both end points at its base point.
          Pipe pipe = entity as Pipe;
          if (pipe != null)
          {
            PropertySaveZoneData saveData = new PropertySaveZoneData();
            var centerLine = GetBendLengthCenterLine(entity);
            Purpose purpose = pipe.GetPurpose();
            if (purpose != null && purpose.IsFlowReverse())
            {
              // Swapping the centre line for a reversed-flow purpose puts StartPoint and EndPoint
              // in flow order; the length is the same either way.
              centerLine.Swap();
            }
            saveData.CenterLength = centerLine.Length();
            saveData.StartPoint = centerLine.S;
            saveData.EndPoint = centerLine.E;
            var realLine = GetBendLengthRealLine(entity);
            saveData.RealLength = realLine.Length();
            saveZone.Add(saveData);
            continue;
          }

          PipeBend pipeBend = entity as PipeBend;
          if (pipeBend != null)
          {
            PropertySaveZoneData saveData = new PropertySaveZoneData();
            saveData.RealLength = pipeBend.BendArc.Length();
            saveData.StartPoint = pipeBend.BasePoint;
            saveData.EndPoint = pipeBend.BasePoint;
            saveData.Radius = pipeBend.BendRadius;
            saveData.IsBend = true;
            saveZone.Add(saveData);
            continue;
          }

          ElPipeBend elPipeBend = entity as ElPipeBend;
          if (elPipeBend != null)
          {
            PropertySaveZoneData saveData = new PropertySaveZoneData();
            saveData.RealLength += elPipeBend.BendArc.Length();
            saveData.StartPoint = elPipeBend.BasePoint;
            saveData.EndPoint = elPipeBend.BasePoint;
            saveData.Radius = elPipeBend.BendRadius;
            saveData.IsBend = true;
            saveZone.Add(saveData);
          }
        }

        // UnionZoneData runs before the records are read back, so the loop below uses
        // saveZone.Count as it stands after that call.
        saveZone.UnionZoneData(true);
        for (int i = 0; i < saveZone.Count; i++)
        {
          routePropertySet.Add(saveZone[i].CreateGeometryDataForRoute(externalpoint));
        }

        belongZonePropertyData.Add(routePropertySet);
        System.GC.KeepAlive(this);
        return belongZonePropertyData;
      }

      //配管データ取得
      aggregateZones.ClearData();
      // zones_ is a working list holding each given zone and, when T16 is in use, a clone flagged
      // AggregateZoneT16 right after it; for example 3 zones with T16 become 6 entries, each later
      // giving its own property set.
      AggregateZones zones_ = null;
      if (aggregateZones != null)
      {
        zones_ = new AggregateZones();
        foreach (AggregateZone z in aggregateZones)
        {
          zones_.Add(z);
          if (this.IsUseT16())
          {
            AggregateZone z2 = z.Clone() as AggregateZone;
            z2.AggregateZoneT16 = true;    // T16
            zones_.Add(z2);
          }
        }
      }

      // GetAggregatePipeDivideData fills the zones_ entries with segment records; the loop treats
      // each entry as a PropertySaveZone for its records and as an AggregateZone for its zone name
      // and T16 flag.
      GetAggregatePipeDivideData(divisionitems, true, zones_, isContainExternal);
      foreach (PropertySaveZone data in zones_)
      {
        // A zone with no records adds no property set to the result.
        if (data.Count == 0)
          continue;

        // Records are merged only when a bend route is really being measured, so a plain pipe
        // keeps its records as split.
        if (!ignoreBendRoute && flg == true)
        {
          data.UnionZoneData(true);
        }

        PropertiesOnZone belongZonePropertySet = new PropertiesOnZone();
        belongZonePropertySet.SetZoneName((AggregateZone)data);  // ゾーン情報取得

        for (int i = 0; i < data.Count; i++)
        {
          PropertyDataOnZone BelongZonePropertyData = data[i].CreateGeometryDataForRoute(externalpoint);
          double CenterLength = data[i].CenterLength;
          double RealLength = data[i].RealLength;
          // Poly pipes without a faked length are rounded up at digit -1 when the setting is on
          // (its default is true); a near-zero length is left alone so an empty length does not
          // grow to a positive value.
          if (IsPolyPipe() && !HaveFakedLength())
          {
            if (Application.Settings.GetBoolean("PolyCenterLengthSettings.PolyRoundUp10mm", true))
            {
              if (!Calc.IsNearZero(CenterLength))
              {
                CenterLength = Calc.RoundUp(CenterLength, -1);
              }
              if (!Calc.IsNearZero(RealLength))
              {
                RealLength = Calc.RoundUp(RealLength, -1);
              }
            }
          }
          BelongZonePropertyData.AddData("Route.LengthCenterLines", CenterLength);
          BelongZonePropertyData.AddData("Route.LengthRealLines", RealLength);

          // 曲がり部分の長さは曲がり部分プロパティがあるときに設定
          if (this.IsBendRoute())
          {
            // Bend part lengths are the unrounded record values, even where the route lengths
            // above were rounded.
            var BendCenterLength = data[i].CenterLength;
            BelongZonePropertyData.AddData("Route.BendPartLengthCenterLines", BendCenterLength);
            var BendRealLength = data[i].RealLength;
            BelongZonePropertyData.AddData("Route.BendPartLengthRealLines", BendRealLength);
          }
          
          // fakedLength serves as the output buffer for each TryGet call below; its value is
          // written only when that call returns true, otherwise an empty entry is added for the
          // key.
          double fakedLength = 0;
          if (data[i].TryGetFakeLength(ref fakedLength))
          {
            BelongZonePropertyData.AddData("Route.FakedLengthRealLines", fakedLength);
          }
          else
          {
            // Adding an empty entry keeps each key in this block present on each record, whether
            // or not it has a value.
            BelongZonePropertyData.AddEmptyData("Route.FakedLengthRealLines");
          }

          if (this.IsPipe())
          {
            var unitWeight = "";
            this.GetParameter("単位重量", ref unitWeight);
            var length = data[i].RealLength;
            // Weight is the unit weight parameter parsed to a number, times the unrounded real
            // length, divided by MaxPaperMarkSize, then passed to Calc.Round.
            var weight = StringConvert.ToDouble(unitWeight) * length / MaxPaperMarkSize;
            weight = Calc.Round(weight);
            // The weight is stored as a string, unlike the length entries, which are stored as
            // numbers.
            var kgVal = (System.Double)weight;
            BelongZonePropertyData.AddData("Parts.重量[kg]", kgVal.ToString());
          }
          
          if (!string.IsNullOrEmpty(data[i].ProcessingMethodS))
          {
            var processingMethod = data[i].ProcessingMethodS;
            BelongZonePropertyData.AddData("Fabricate.ProcessingMethodS", processingMethod);
          }
          else
          {
            BelongZonePropertyData.AddEmptyData("Fabricate.ProcessingMethodS");
          }

          if (!string.IsNullOrEmpty(data[i].ProcessingMethodE))
          {
            var processingMethod = data[i].ProcessingMethodE;
            BelongZonePropertyData.AddData("Fabricate.ProcessingMethodE", processingMethod);
          }
          else
          {
            BelongZonePropertyData.AddEmptyData("Fabricate.ProcessingMethodE");
          }

          // The same fakedLength buffer now takes the weld value; after a false return it is left
          // unchanged and only the empty entry is added.
          if (data[i].TryGetMethodWeld(ref fakedLength, ref isCalculate))
          {
            BelongZonePropertyData.AddData("Fabricate.MethodWeld", fakedLength);
          }
          else
          {
            BelongZonePropertyData.AddEmptyData("Fabricate.MethodWeld");
          }

          if (data[i].TryGetMethodFlare(ref fakedLength, ref isCalculate))
          {
            BelongZonePropertyData.AddData("Fabricate.MethodFlare", fakedLength);
          }
          else
          {
            BelongZonePropertyData.AddEmptyData("Fabricate.MethodFlare");
          }

          if (data[i].TryGetMethodGrooving(ref fakedLength, ref isCalculate))
          {
            BelongZonePropertyData.AddData("Fabricate.MethodGrooving", fakedLength);
          }
          else
          {
            BelongZonePropertyData.AddEmptyData("Fabricate.MethodGrooving");
          }
          if (data[i].TryGetMethodExpansion(ref fakedLength, ref isCalculate))
          {
            BelongZonePropertyData.AddData("Fabricate.MethodExpansion", fakedLength);
          }
          else
          {
            BelongZonePropertyData.AddEmptyData("Fabricate.MethodExpansion");
          }

          if (data[i].TryGetMethodClincher(ref fakedLength, ref isCalculate))
          {
            BelongZonePropertyData.AddData("Fabricate.MethodClincher", fakedLength);
          }
          else
          {
            BelongZonePropertyData.AddEmptyData("Fabricate.MethodClincher");
          }
          if (data[i].TryGetMethodBend(ref fakedLength, ref isCalculate))
          {
            BelongZonePropertyData.AddData("Fabricate.MethodBend", fakedLength);
          }
          else
          {
            BelongZonePropertyData.AddEmptyData("Fabricate.MethodBend");
          }

          if (data[i].TryGetMethodBurring(ref fakedLength, ref isCalculate))
          {
            BelongZonePropertyData.AddData("Fabricate.MethodBurring", fakedLength);
          }
          else
          {
            BelongZonePropertyData.AddEmptyData("Fabricate.MethodBurring");
          }

          //--------------------------------------------------
          // 板厚（T16使用時のみ）
          if (this.IsUseT16())
          {
            // The T16 flag set on the clone when zones_ was built picks T16 thickness for that
            // copy and normal thickness for the original zone.
            if (((AggregateZone)data).AggregateZoneT16)
            {
              var dValT16 = this.GetDuctThicknessT16();
              BelongZonePropertyData.AddData("Parts.ParameterWithUnit_板厚[mm]", dValT16);
            }
            else
            {
              var dVal = this.GetDuctThickness();
              BelongZonePropertyData.AddData("Parts.ParameterWithUnit_板厚[mm]", dVal);
            }
          }

          // Each record becomes one entry in the zone set, so a zone set has as many entries as
          // its record count after any merge.
          belongZonePropertySet.Add(BelongZonePropertyData);
        }
        // ゾーンをセットに格納
        belongZonePropertyData.Add(belongZonePropertySet);
      }


        // Keeps this object reachable until the result is returned.
        System.GC.KeepAlive(this);
      return belongZonePropertyData;
    }

    /// <summary>複製可能判定</summary>
    /// <remarks>引数として与えられた図形情報が、自分自身と同等の複製図形となりうるか否かを判定する。</remarks>
    /// <param name="entity">判定を行う図形情報</param>
    /// <returns>判定結果（複製可能であればtrue、そうでなければfalse）</returns>
    public override bool IsNearShape(Entity entity)
    {
      // Only another Pipe can match; any other entity type or a null argument returns false at
      // once.
      Pipe entity2 = entity as Pipe;
      if (object.ReferenceEquals(entity2, null) == true)
      {
        return false;
      }
      else if (base.IsNearShape(entity) == false)
      {
        return false;
      }
      else if (this.T16 != entity2.T16)
      {
        // Pipes with different T16 flags never match, even when their shape and size agree.
        System.GC.KeepAlive(this);
        return false;
      }
      else if (UnfixedSize == false && !Size.IsEquals(entity2.Size, Application.SizeTable))
      {
        // Size is compared through Application.SizeTable only when this pipe's size is fixed; with
        // UnfixedSize set any size passes.
        System.GC.KeepAlive(this);
        return false;
      }
      else
      {
        // Ends 1 and 2 are compared in turn: both missing passes, one missing fails, and when
        // neither end is a connect end the connection type names must be both empty or equal; an
        // end with ConnectEnd set on either side skips the name check.
        for (short i = 1; i <= 2; i += 1)
        {
          ChainedItem chainedItem = this.get_ChainedItem(i);
          ChainedItem chainedItem2 = entity2.get_ChainedItem(i);
          if ((object)chainedItem == null && (object)chainedItem2 == null)
          {
            continue;
          }
          else if ((object)chainedItem == null || (object)chainedItem2 == null)
          {
            return false;
          }
          else
          {
            if (chainedItem.ConnectEnd == false && chainedItem2.ConnectEnd == false)
            {
              if (string.IsNullOrEmpty(chainedItem.ConnectTypeName) != string.IsNullOrEmpty(chainedItem2.ConnectTypeName))
              {
                return false;
              }
              else if (string.IsNullOrEmpty(chainedItem.ConnectTypeName) == false && chainedItem.ConnectTypeName != chainedItem2.ConnectTypeName)
              {
                return false;
              }
            }
          }
        }

        System.GC.KeepAlive(this);
        return true;
      }
    }

    /// <summary>当たり判定基本点取得</summary>
    /// <returns>特定点</returns>
    public override PointArray GetBasePointForOverlapEntity()
    {
      // With both chained ends present their two points are returned; otherwise only the base
      // point is.
      PointArray point = new PointArray();
      ChainedItem chainedItem1 = this.get_ChainedItem(1);
      var chainedItem2 = this.get_ChainedItem(2);
      if (chainedItem1 != null &&
          chainedItem2 != null)
      {
        point.Add(chainedItem1.Point);
        point.Add(chainedItem2.Point);
      }
      else
      {
        var p = this.BasePoint;
        point.Add(p);
      }

      if (this.IsExternal)
      {
        var worked = this.ExternalBasePoint;
        // For an external reference all points are moved by ExternalBasePoint, matching the offset
        // used for zone data above.
        point.Move(worked);
      }

        System.GC.KeepAlive(this);
      return point;
    }

    /// <summary>複製可能判定</summary>
    /// <remarks>引数として与えられた図形情報が、自分自身と同等の複製図形となりうるか否かを判定する。</remarks>
    /// <param name="dbEntity">判定を行う図形情報</param>
    /// <param name="drawingSurface">描画用サーフェースフォーム</param>
    /// <returns>判定結果（複製可能であればtrue、そうでなければfalse）</returns>
    public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity, IDrawingSurface drawingSurface)
    {
      Pipe entity2 = dbEntity as Pipe;
      if (entity2 == null)
      {
        return false;
      }
      else if (base.IsNearShapeForOverlapEntity(dbEntity, drawingSurface) == false)
      {
        return false;
      }
      else if (this.T16 != entity2.T16)
      {
        System.GC.KeepAlive(this);
        return false;
      }
      else if (UnfixedSize == false && !Size.IsEquals(entity2.Size, Application.SizeTable))
      {
        System.GC.KeepAlive(this);
        return false;
      }
      else
      {
        for (short i = 1; i <= 2; i += 1)
        {
          ChainedItem item1 = this.get_ChainedItem(i);
          ChainedItem item2 = entity2.get_ChainedItem(i);

          if ((item1 == null) && (item2 == null))
          {
            continue;
          }
          else if ((item1 == null) || (item2 == null))
          {
            return false;
          }
          else
          {
            if (item1.ConnectEnd == false && item2.ConnectEnd == false)
            {
              string chainedItem1 = item1.ConnectTypeName;
              string chainedItem2 = item2.ConnectTypeName;

              if (string.IsNullOrEmpty(chainedItem1) != string.IsNullOrEmpty(chainedItem2))
              {
                return false;
              }
              else if (string.IsNullOrEmpty(chainedItem1) == false && chainedItem1 != chainedItem2)
              {
                // Unlike IsNearShape, differing type names fail only when the other pipe's
                // opposite end exists, is not a connect end, and this end's name on the other pipe
                // is not empty; for example names "A" and "B" at end 1 still match when the other
                // pipe has no end 2.
                short WorkALTValue = (short)(i == 1 ? 2 : 1);
                var WorkChainedItem = entity2.get_ChainedItem(WorkALTValue);
                if (WorkChainedItem != null && WorkChainedItem.ConnectEnd == false && !string.IsNullOrEmpty(chainedItem2))
                {
                  if (chainedItem1 != chainedItem2)
                  {
                    return false;
                  }
                }
              }
            }
          }
        }

        System.GC.KeepAlive(this);
        return true;
      }
    }

    /// <summary>複製可能判定（オーバーロード）</summary>
    /// <remarks>引数として与えられた図形情報が、自分自身と同等の複製図形となりうるか否かを判定する。</remarks>
    /// <param name="dbEntity">判定を行う図形情報</param>
    /// <returns>判定結果（複製可能であればtrue、そうでなければfalse）</returns>
    public override bool IsNearShapeForOverlapEntity(DbEntity dbEntity)
    {
      // Passes a null drawing surface to the two-argument check, which forwards it to the base
      // class.
      return this.IsNearShapeForOverlapEntity(dbEntity, null);
    }

    /// <summary>Parameter情報取得</summary>
    /// <param name="params">パラメータセット</param>
    /// <param name="viewportID">取得元ビューポート</param>
    public override void GetParameterForRebroScript(List<Tuple<string, string>> @params, uint viewportID)
    {
      // Pairs are appended in a fixed order: Layer, optional Material, Size entries, SD, Height,
      // Floor, optional Sloop and NotConnect.
      @params.Add(new Tuple<string, string>("Layer", this.LayerName));

      if (!this.IsPipe())
      {
        // Material is added only for entities that are not plain pipes, have a non-zero sub-set
        // ID, and whose ID resolves to a PartsSubSet.
        uint matId = GetPartsSubSetID();
        if (matId != 0)
        {
          PartsSubSet mat = FindEntity(matId) as PartsSubSet;
          if (mat != null)
          {
            @params.Add(new Tuple<string, string>("Material", mat.Name));
          }
        }
      }

      if (IsRefrigerantPipe())
      {
        string param = "";
        // The size type of chained item 1 picks two or three parameters joined by spaces, for
        // example gas "12.7" and liquid "6.35" give "12.7 6.35"; other size types leave param
        // empty, so no Size pair is added.
        if(this.ChainedItems[1] != null)
        {
          var sizeType = this.ChainedItems[1].Size.Type;
          if (sizeType == SizeType.RefrigerantPipe)
          {
            var param1 = "";
            this.GetParameter("Pipe_Gas", ref param1);
            var param2 = "";
            this.GetParameter("Pipe_Liquid", ref param2);
            param = string.Format("{0} {1}", param1, param2);
          }
          else if (sizeType == SizeType.RefrigerantPipe3)
          {
            var param1 = "";
            this.GetParameter("Pipe_InGas", ref param1);
            var param2 = "";
            this.GetParameter("Pipe_OutGas", ref param2);
            var param3 = "";
            this.GetParameter("Pipe_3Liquid", ref param3);
            param = string.Format("{0} {1} {2}", param1, param2, param3);
          }
        }
        if(!string.IsNullOrEmpty(param))
        {
          @params.Add(new Tuple<string, string>("Size", param));
        }
      }
      else
      {
        // Each property ID sharing the ID of Route.PipeSize that this entity also carries adds its
        // own Size pair when its parameter can be read, so several Size pairs can appear.
        var SameNames = Application.PropertyInfos.GetSameIDs("Route.PipeSize");
        var SetNames = this.GetPropertyIDs();

        foreach (string infoID in SameNames)
        {
          if (SetNames.Contains(infoID))
          {
            PropertyInfo info = Application.PropertyInfos.GetInfo(infoID);
            if (info != null)
            {
              string parameterText = null;
              if (this.GetParameter(info.ParameterName, ref parameterText) == true)
              {
                @params.Add(new Tuple<string, string>("Size", parameterText));
              }
            }

          }
        }
      }

      string sd = "Double";
      // Single or double line drawing is judged for the given viewport, so the same pipe can give
      // different SD values per viewport.
      if (this.IsSingle(viewportID))
      {
        sd = "Single";
      }

      @params.Add(new Tuple<string, string>("SD", sd));

      var heightText = "";
      // Height is added even if the parameter cannot be read, in which case it stays an empty
      // string; the floor name below works the same way.
      this.GetParameter("Height", ref heightText);
      @params.Add(new Tuple<string, string>("Height", heightText));

      //-----------------------------------------------------------------------------------
      // フロア取得
      var baseFloorName = "";
      this.GetParameter("BaseFloorName", ref baseFloorName);
      @params.Add(new Tuple<string, string>("Floor", baseFloorName));

      // 傾斜部分のみ
      if (IsPipe() && IsVerticalRoute() == false)
      {
        // A slope pair, under the key "Sloop", is added only for pipes whose route is not
        // vertical, using the text of the Route.Slope property.
        var PropertyID = "Route.Slope";
        PropertyInfo info = Application.PropertyInfos[PropertyID];
        @params.Add(new Tuple<string, string>("Sloop", GetPropertyText(info)));
      }

      // 切断設定
      @params.Add(new Tuple<string, string>("NotConnect", "False"));
        System.GC.KeepAlive(this);
    }

    /// <summary>防火区画チェックモードの場合の色を取得する。</summary>
    /// <remarks>防火区画の色取得への処理を延期させる。</remarks>
    public override bool GetCheckModeFireCompartmentColor(ref Color color)
    {
      // The colour is chosen by the route-level fire compartment check, which also sets the return
      // value.
      return GetCheckModeFireCompartmentColorForRoute(ref color);
    }

    /// <summary>水平垂直点取得</summary>
    /// <remarks>図形描画面に対して、水平垂直方向に拘束を掛ける際の基準点を返却する。</remarks>
    /// <param name="drawingSurface">図形描画面</param>
    /// <returns>水平垂直拘束取得点</returns>
    public override Box GetAlignmentBoundingBox(IDrawingSurface drawingSurface)
    {
      // The box starts at the base point with the entity's normal and vector; with no primitives,
      // or none keyed with "pipe", it is returned that way.
      Box pRet = new Box();
      Point normal = this.Normal;
      Point vector = this.Vector;
      pRet.Normal = normal;
      pRet.Vector = vector;
      pRet.Center = this.BasePoint;
      Primitives.Primitives mPrimitives = this.GetPrimitives(drawingSurface);
      if (mPrimitives != null)
      {
        // The first "pipe" primitive sets the box centre, and the corners of each "pipe"
        // primitive's box, taken in the entity's own axes, then widen the area.
        bool isSameCenter = true;
        foreach (string s in mPrimitives.Keys)
        {
          Primitives.Primitive primitive = mPrimitives[s];
          if (s.StartsWith("pipe"))
          {
            Box boundingBox = primitive.GetBoundingBox(normal, vector);
            if (isSameCenter == true)
            {
              pRet.Center = boundingBox.Center;
              isSameCenter = false;
            }
            // The do-while reads corners 0 to 7, the eight corners of a box.
            int n = 0;
            do
            {
              Point point = boundingBox.get_Edge(n);
              pRet.ExpandArea(point);
              ++n;
            }
            while (n < 8);
          }
        }
      }
        System.GC.KeepAlive(this);
      return pRet;
    }


    /// <summary>
    /// IFC変換用の分類名をを取得します
    /// </summary>
    /// <param name="representationType">図形データの表現タイプ</param>
    /// <param name="schemaVersion">IFCスキーマバージョン</param>
    /// <returns>IFC変換用の分類名</returns>
    public override IfcEntityClass GetIfcEntityClass(string representationType, IfcSchemaVersionInfo.Versions schemaVersion)
    {
      // Unit chart entities take their IFC class from OriginEntityTypeName instead of from their
      // own type.
      if(IsUnitChart())
      {
        return base.GetIfcEntityClass(OriginEntityTypeName, representationType, schemaVersion);
      }

      return base.GetIfcEntityClass(representationType, schemaVersion);
    }
  }
}
