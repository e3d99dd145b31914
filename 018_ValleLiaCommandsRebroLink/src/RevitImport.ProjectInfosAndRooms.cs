/*
 * Imports project information, per-element management data and rooms from a linked model file into
 * the facility drawing, as one part of the RevitImport command. GetPartsSubSetSize picks a
 * fallback purpose and parts subset from mepMappings by the item's size category, prepares a
 * connection layer and converts the size into that subset's size category.
 * LoadEntities_Elements_SetManageProperties walks each imported element's entities and, according
 * to three debug flags in importSettingsDialog, marks equipment for single display, attaches IFC
 * and BE-Bridge data and recolours entities. CreateRoomNote and CreateRoom turn a room either into
 * a grouped text and closed outline or into a zone registered in the shared ZoneSetting.
 * GetNextZoneColor keeps its position in the field indexOfZoneColor between calls, so zone colours
 * rotate over the whole import.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

using RebroLinkForRevit.Documents;
using ValleLia.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing;
using SizeType = ValleLia.Entities.FacilityItems.SizeType;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Commands.RebroLink
{
  using ValleLia.Entities.Drawing;
  using ValleLia.Entities.General;
  using ValleLia.Forms;
  using ValleLia.Forms.Controls;
  using RebroLinkForRevit.Elements;

  /// <summary>
  /// Revit連携ファイルインポートコマンドクラス
  /// </summary>
  public partial class RevitImport : FacilityCommand
  {
    /// <summary>
    /// 用途未設定の接続用レイヤーを取得し、部材サブセットのサイズ分類に合わせたサイズを得る
    /// </summary>
    /// <param name="chainedItem"></param>
    /// <param name="pipingLayerID"></param>
    /// <param name="partsSubSetID"></param>
    private ValleLia.Entities.FacilityItems.Size GetPartsSubSetSize(ChainedItem chainedItem,ref uint pipingLayerID,ref uint partsSubSetID)
    {
      String? partsSetSizeCategory = null;
      PartsSubSet? undefinedPartsSubset = null;
      Purpose? undefinedPurpose = null;

      undefinedPartsSubset = null;

      // Only pipe and duct sizes have fallback settings; any other category leaves
      // undefinedPurpose null, so the method skips to the final return null.
      if (chainedItem.Size.IsPipeCategory())
      {
        undefinedPurpose = mepMappings.UndefinedPipePurpose;
        undefinedPartsSubset = mepMappings.UndefinedPipePartsSubSet;
      }
      else if (chainedItem.Size.IsDuctCategory())
      {
        undefinedPurpose = mepMappings.UndefinedDuctPurpose;
        // Any duct size that is not rectangular gets the circular-duct subset.
        if (chainedItem.Size.IsRectDuctCategory())
        {
          undefinedPartsSubset = mepMappings.UndefinedRectDuctPartsSubSet;
        }
        else
        {
          undefinedPartsSubset = mepMappings.UndefinedCircleDuctPartsSubSet;
        }
      }
      if (undefinedPurpose != null && undefinedPartsSubset != null)
      {
        //目的（配管系統）未設定
        string layerName = "接続用" + " (";
        layerName += undefinedPurpose.Name;
        layerName += ")";
        var layerID = GetLayerID(ValleLia.Drawing.Layer.LayerCategory.Facility
          , layerName
          , layerGrpName + "（設備）"
          , 7
          , 1, 1, 1, 1
          , layerGrpName);
        var newPipingLayer = FindEntity(layerID) as ValleLia.Entities.Drawing.Layer;
        // If no layer entity is found under that ID, null is returned and the ref parameters keep
        // the values the caller passed in.
        if (newPipingLayer == null)
        {
          return null;
        }
        // The fallback purpose and subset are bound to the layer, and both IDs are handed back
        // through ref, so the caller can place the item on this layer with matching parts.
        newPipingLayer.PurposeID    = undefinedPurpose.ID;
        newPipingLayer.PartsSubSetID = undefinedPartsSubset.ID;
        pipingLayerID = newPipingLayer.ID;
        partsSubSetID = undefinedPartsSubset.ID;

        var size = new ValleLia.Entities.FacilityItems.Size();

        partsSetSizeCategory = null;
        // GetSizeCategory fills partsSetSizeCategory, which the local ExchangeCategory reads as
        // its target category, so it must run before any conversion. If it fails or the item has
        // no category, size keeps its default values and is still passed to FindPipeSize.
        if (undefinedPartsSubset.GetSizeCategory(ref partsSetSizeCategory) && !string.IsNullOrEmpty(chainedItem.Size.Category))
        {
          size.Category = partsSetSizeCategory;
          // Three-value refrigerant sizes convert the gas, second gas and liquid inside sizes in
          // that order. Two-value refrigerant sizes convert gas and liquid.
          if (chainedItem.Size.Type == SizeType.RefrigerantPipe3    /* GIF管 */)
          {
            var mat1D = ExchangeCategory(chainedItem.Size.GasInside);
            var mat2D = ExchangeCategory(chainedItem.Size.Gas2Inside);
            var matLD = ExchangeCategory(chainedItem.Size.LiquidInside);
            size.Set( [mat1D, mat2D, matLD] );
          }
          else if (chainedItem.Size.Type == SizeType.RefrigerantPipe )/* 2個値タイプ*/
          {
            var matD = ExchangeCategory(chainedItem.Size.GasInside);
            var matL = ExchangeCategory(chainedItem.Size.LiquidInside);
            size.Set( [matD, matL] );
          }
          else
          {
            // One-value (pipe) sizes pass only Value1; every other type passes Value1 and Value2,
            // so a rectangular duct keeps its height.
            if (chainedItem.Size.Type == SizeType.Pipe)
            {
              var mat1 = ExchangeCategory(chainedItem.Size.Value1);
              size.Set( [mat1] );
            }
            else
            {
              var mat1 = ExchangeCategory(chainedItem.Size.Value1);
              var mat2 = ExchangeCategory(chainedItem.Size.Value2);
              size.Set( [mat1, mat2] );
            }
          }
        }
        undefinedPartsSubset.FindPipeSize(size);

        return size;

        // Local function: it reloads the size table from DocumentSettings on every call and
        // converts one value from the item's own size category to the subset's category captured
        // in partsSetSizeCategory.
        double ExchangeCategory(double matSize)
        {
          var sizeTable = ValleLia.Entities.FacilityItems.Size.GetSizeTable(DocumentSettings);
          matSize = ValleLia.Entities.FacilityItems.Size.ExchangeSizeCategory( sizeTable, matSize, chainedItem.Size.Category, partsSetSizeCategory);
          return matSize;
        }
      }
      return null;
    }


    /// <summary>
    /// Returns the family record for an MEP parts instance. It returns null when the element is
    /// another kind of instance or when its family ID is not in this contents' MEPFamilies.
    /// </summary>
    private RebroLinkForRevit.Documents.RevitMEPFamily? GetMEPFamily(ContentsItem contentsItem, RebroLinkForRevit.Elements.RevitPartsInstance element)
    {
      if( element is not RebroLinkForRevit.Elements.RevitMEPPartsInstance mepInstance)
      {
        return null;
      }
      var mepFamilyID = mepInstance.MEPFamilyID;
      RebroLinkForRevit.Documents.RevitMEPFamily? revitMEPFamily = null;
      if (!contentsItem.Contents.MEPFamilies.TryGetValue(mepFamilyID,out revitMEPFamily))
      {
        return null;
      }
      return revitMEPFamily;
    }

    /// <summary>
    /// 指定したエレメントがRGFのとき真
    /// </summary>
    /// <param name="contentsItem"></param>
    /// <param name="element"></param>
    /// <returns></returns>
    private bool IsRGFFamily(ContentsItem contentsItem, RebroLinkForRevit.Elements.RevitPartsInstance element)
    {
      string? typeName = null;
      List<RevitMEPFamilyMapping>? mepFamilyMappings = null;
      // Non-MEP elements, unknown family IDs and unknown type IDs all count as not RGF.
      if (element is not RebroLinkForRevit.Elements.RevitMEPPartsInstance mepInstance)
      {
        return false;
      }

      RebroLinkForRevit.Documents.RevitMEPFamily? mepFamily    = null;
      if (!contentsItem.Contents.MEPFamilies.TryGetValue(mepInstance.MEPFamilyID, out mepFamily))
      {
        return false;
      }

      typeName = null;
      if (!mepFamily.TypeNames.TryGetValue(mepInstance.MEPTypeID, out typeName))
      {
        return false;
      }

      // The lookup key joins the built-in category name, the family name and the type name. For
      // example, category OST_PipeFitting, family Elbow and type Standard give
      // "OST_PipeFitting|Elbow||Standard".
      var familyKey = ((RevitEnum.BuiltInCategory)mepFamily.CategoryID).ToString() + "|" + mepFamily.Name + "||" + typeName;
      mepFamilyMappings = null;
      if (!mepRgfMappings.FamilyMappings.TryGetValue(familyKey,out mepFamilyMappings))
      {
        return false;
      }

      var result = false;
      // The element counts as RGF when any one mapping for the key has UseRGF set; an empty list
      // yields false.
      foreach(var mepInfo in mepFamilyMappings)
      {
        if (mepInfo.UseRGF)
        {
          result = true;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// 次に使用すべきゾーン色を得る
    /// </summary>
    /// <returns></returns>
    private Color GetNextZoneColor()
    {
      // Reads the ZoneColors value list. When there is no list, black is returned and the index is
      // left unchanged.
      var valueList = ValleLia.Application.ValueLists["ZoneColors"];
      if (valueList == null)
      {
        return Color.Black;
      }
      // Each entry name is parsed as a hexadecimal ARGB integer, e.g. "FFFF0000" gives opaque red.
      var result = Color.FromArgb(int.Parse( valueList.get_NameOfIndex(indexOfZoneColor), System.Globalization.NumberStyles.AllowHexSpecifier));

      // The index advances and wraps to 0 at the end of the list, so with three entries successive
      // calls use entries 0, 1, 2, 0.
      indexOfZoneColor++;
      if (indexOfZoneColor >= valueList.Count)
      {
        indexOfZoneColor = 0;
      }
      return result;
    }

    /// <summary>
    /// 位置情報、プロパティ情報などをファイル情報へ格納する。
    /// </summary>
    private void LoadEntities_Elements_LoadProjectInfos()
    {
      if( revitFile.LoadFileFormatVersion >= 513u
       && importSettingsDialog.get_DebugFlag("ImportManageProperty") )
      {
        // The document keeps a single CustomPropertySettings entity, which is created when
        // missing. The settings read from it are extended below and written back at the end with
        // SetDocumentInfoPropertySettings.
        var fileInfos = FindEntity(typeof(ValleLia.Entities.Drawing.CustomPropertySettings)) as ValleLia.Entities.Drawing.CustomPropertySettings;
        if (fileInfos == null)
        {
          fileInfos = CreateEntity(typeof(ValleLia.Entities.Drawing.CustomPropertySettings)) as ValleLia.Entities.Drawing.CustomPropertySettings;
        }
        var settings = fileInfos.GetDocumentInfoPropertySettings();

        {
          var custom = new CustomTextPropertySetting();
          custom.SetPropertyName("UnCategorizedKey", "位置(緯度)");
          // Positive latitude is labelled north, and anything else, including 0, south, with the
          // absolute value shown. For example, -35.5 gives "南緯 35.5 °".
          if (revitFile.Latitude > 0)
          {
            custom.InitKey = "北緯 ";
          }
          else
          {
            custom.InitKey = "南緯 ";
          }
          custom.InitKey += System.Math.Abs(revitFile.Latitude).ToString() + " °";
          settings.Add(custom);
        }
        {
          var custom = new CustomTextPropertySetting();
          custom.SetPropertyName("UnCategorizedKey", "位置(経度)");
          // Longitude follows the same rule: positive is east, and zero or negative is west.
          if (revitFile.Longitude > 0)
          {
            custom.InitKey = "東経 ";
          }
          else
          {
            custom.InitKey = "西経 ";
          }
          custom.InitKey += System.Math.Abs(revitFile.Longitude).ToString() + " °";
          settings.Add(custom);
        }
        {
          var custom = new CustomTextPropertySetting();
          custom.SetPropertyName("UnCategorizedKey", "位置(海抜高度)");
          // Elevation is divided by 1000 and rounded to two places, e.g. 12345 becomes "12.35 m",
          // so the stored value is read as millimetres.
          custom.InitKey = ValleLia.Math.Calc.Round(revitFile.Elevation / 1000d, 2).ToString() + " m";
          settings.Add(custom);
        }
        {
          var ellipse = new ValleLia.Math.Ellipse()
          {
            XRadius = 6378137d,
            YRadius = 6356752.314d,
            Normal = -ValleLia.Math.Point.YVector,
            Vector = ValleLia.Math.Point.XVector
          };
          // The point on the ellipse at the latitude, rotated about Z by the longitude, is stored
          // under the geocentric-coordinates label. Each coordinate is rounded to two places and
          // given a (m) suffix.
          var point = ellipse.GetPointInCircumferenceInEccentric(revitFile.Latitude);
          point.RotateZ(revitFile.Longitude);

          var custom = new CustomTextPropertySetting();
          custom.SetPropertyName("UnCategorizedKey", "位置(地心直交座標)");
          custom.InitKey += ValleLia.Math.Calc.Round(point.X, 2).ToString()
                                 + " , " + ValleLia.Math.Calc.Round(point.Y, 2).ToString()
                                 + " , " + ValleLia.Math.Calc.Round(point.Z, 2).ToString()
                                 + " (m)";
          settings.Add(custom);
        }
        {
          var custom = new CustomTextPropertySetting();
          custom.SetPropertyName("UnCategorizedKey", "位置(マップ)");
          // A map URL is built from the unrounded latitude and longitude plus a fixed zoom suffix.
          custom.InitKey = "https://www.google.co.jp/maps/@"
              + revitFile.Latitude.ToString()
              + ","
              + revitFile.Longitude.ToString()
              + ","
              + "18z";
          settings.Add(custom);
        }    

        // After the five location entries, every project information parameter becomes an
        // uncategorized text property named after the parameter.
        foreach (RebroLinkForRevit.Documents.RevitParameter property in revitFile.ProjectInformation)
        {
          var custom = new CustomTextPropertySetting();
          custom.SetPropertyName("UnCategorizedKey", property.Name);
          custom.InitKey = property.Value;
          settings.Add(custom);
        }

        fileInfos.SetDocumentInfoPropertySettings(settings);
      }
    }

    /// <summary>
    /// 部材実体にユーザ情報をセット (LoadEntities_Elements_SetManageProperties)
    /// </summary>
    /// <param name="contentsItem"></param>
    /// <param name="mepEntityIDs"></param>
    private void LoadEntities_Elements_SetManageProperties(ContentsItem contentsItem, Dictionary<int, UInt32Collection> mepEntityIDs)
    {
      // Nothing is done unless at least one of the three debug flags is set.
      if( !importSettingsDialog.get_DebugFlag("ImportManageProperty")
       && !importSettingsDialog.get_DebugFlag("ReplaceColor")
       && !importSettingsDialog.get_DebugFlag("MachineSingleView"))
      {
        return;
      }

      foreach (var key in contentsItem.ImportedEntities.Keys)
      {
        var dbEntities = contentsItem.ImportedEntities[key];
        // Each key of ImportedEntities also indexes the contents' Elements; a null element skips
        // all of its entities.
        var revitElement = contentsItem.Contents.Elements[key];
        if (revitElement != null)
        {
          foreach (var dbEntity in dbEntities)
          {
            // Only entries of type Entity are processed; other database entries are skipped.
            if (dbEntity is not Entity entity)
            {
              continue;
            }
            var isMepEntity = false;
            UInt32Collection? entityIDs = null;
            // An entity counts as MEP when the list for its element key in mepEntityIDs holds its
            // ID. Keys absent from the map leave the flag false.
            if( mepEntityIDs.TryGetValue( key, out entityIDs) )
            {
              isMepEntity = entityIDs.Contains(entity.ID);
            }
            if(importSettingsDialog.get_DebugFlag("MachineSingleView"))
            {
              //一部の機器のみスキンモデルの見え方に変更する。
              LoadEntities_Elements_SetManageProperties_SetMachineSingle(
                contentsItem,
                revitElement,
                entity
              );
            }
            if (importSettingsDialog.get_DebugFlag("ImportManageProperty"))
            {
              //流用設備かどうかに拘わらず、基本的に、Revitの回収した情報は出しておく。
              LoadEntities_Elements_SetManageProperties_SetDebugData(
                contentsItem,
                mepEntityIDs,
                entity,
                revitElement
              );
            }
            // Colours are chosen in this order: listed MEP entities get DeepPink, external
            // references get DodgerBlue and everything else gets SeaShell.
            if (importSettingsDialog.get_DebugFlag("ReplaceColor"))
            {
              if (isMepEntity)
              {
                //２次利用設備の場合、専用色にして識別しやすくする。
                entity.CGColor = (UInt32)Color.DeepPink.ToArgb();
              }
              else if (entity.EntityCategoryType == EntityInfo.CategoryTypes.ExternalReference)
              {
                entity.CGColor = (UInt32)Color.DodgerBlue.ToArgb();
              }
              else
              {
                entity.CGColor = (UInt32)Color.SeaShell.ToArgb();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// 指定したエレメントがMEPパーツインスタンスかつ実体が設備のとき単独表示にする。
    /// </summary>
    /// <param name="contentsItem"></param>
    /// <param name="revitElement"></param>
    /// <param name="entity"></param>
    private void LoadEntities_Elements_SetManageProperties_SetMachineSingle(
          ContentsItem contentsItem,
          RebroLinkForRevit.Documents.RevitElement revitElement,
          Entity entity
        )
    {
      // Both conditions must hold: only facility entities created from MEP parts instances are
      // switched to single display.
      if ( (typeof(RebroLinkForRevit.Elements.RevitMEPPartsInstance).IsInstanceOfType(revitElement))
        && (typeof(FacilityEntity).IsInstanceOfType(entity)))
      {
        ((FacilityEntity)entity) .Single = true;
      }
    }

    /// <summary>
    /// 部材実体に管理用情報をセット
    /// </summary>
    /// <param name="contentsItem"></param>
    /// <param name="mepEntityIDs"></param>
    /// <param name="entity"></param>
    /// <param name="revitElement"></param>
    private void LoadEntities_Elements_SetManageProperties_SetDebugData(
          ContentsItem contentsItem,
          Dictionary<int, UInt32Collection> mepEntityIDs,
          Entity entity,
          RebroLinkForRevit.Documents.RevitElement revitElement
        )
    {
      // The entity's existing IFC information is reused when present, otherwise a new one is
      // started. Either way it is stored back on the entity at the end, which also attaches a
      // newly created object.
      var ifcInformation = entity.GetIfcInformation();
      if (ifcInformation == null)
      {
        ifcInformation = new IfcInformation();
      }

      // The element class name becomes the IFC entity class, with an empty type class and the
      // IFC4-only schema setting. The element ID is kept as the debug P21 ID.
      ifcInformation.SetIfcEntityClassIDAndTypeClassID(
        revitElement.ElementClassName,
        "",
        ValleLia.Tools.IfcSchemaVersionInfo.Versions.IFC4Only
      );
      ifcInformation.DebugP21ID = revitElement.ID.ToString();
      // Element-level debug information is added only when a map is passed, and BE-Bridge data
      // only when the element ID has a CEQ item.
      if (mepEntityIDs != null)
      {
        LoadEntities_Elements_SetManageProperties_SetRevitDebugInformation(
          contentsItem,
          mepEntityIDs,
          revitElement,
          ifcInformation
        );
      }

      var ceqItemOfElements = contentsItem.CeqItemOfElements;
      if (ceqItemOfElements != null)
      {
        CEQItem? ceqItem = null;
        if (ceqItemOfElements.TryGetValue(revitElement.ID, out ceqItem))
        {
          LoadEntities_Elements_SetManageProperties_SetBeBridgeDebugInformation(
            contentsItem,
            revitElement,
            ifcInformation,
            ceqItem
          );
        }
      }

      if(typeof(RebroLinkForRevit.Elements.RevitMEPPartsInstance).IsInstanceOfType(revitElement))
      {
        var mepInstance = (RebroLinkForRevit.Elements.RevitMEPPartsInstance)revitElement;
        var mepFamilyID  = mepInstance.MEPFamilyID;
        var mepFamily   = contentsItem.Contents.MEPFamilies[mepFamilyID];
        // Family and type names are written as properties only for facility entities whose MEP
        // family is found.
        if (mepFamily != null && typeof(FacilityEntity).IsInstanceOfType(entity))
        {
          var facilityEntity = (FacilityEntity)entity;
          facilityEntity.SetPropertyValue("ファミリ名", mepFamily.Name);
          var mepTypeID = mepInstance.MEPTypeID;
          facilityEntity.SetPropertyValue("タイプ名", mepFamily.TypeNames[mepTypeID]);
        }
      }

      entity.SetIfcInformation(ifcInformation);
    }
    /// <summary>
    /// 部材実体にBE-Bridge情報をセット
    /// </summary>
    /// <param name="contentsItem"></param>
    /// <param name="revitElement"></param>
    /// <param name="ifcInformation"></param>
    /// <param name="ceqItem"></param>
    private void LoadEntities_Elements_SetManageProperties_SetBeBridgeDebugInformation(
          ContentsItem contentsItem,
          RebroLinkForRevit.Documents.RevitElement revitElement,
          IfcInformation ifcInformation,
          CEQItem ceqItem
        )
    {
      // Common BE-Bridge items go into one property set, and pipe sizes go into a separate pipe
      // property set.
      string pSet = "Pset_BE-Bridge_Common";
      //大分類
      ifcInformation.PropertySet.Add(pSet, "large_pattern_number", ceqItem.BECodeT + string.Format("{0:D2}", ceqItem.BECodeL));
      //中分類
      ifcInformation.PropertySet.Add(pSet, "middle_pattern_number", string.Format("{0:D2}", ceqItem.BECodeM));
      //小分類
      ifcInformation.PropertySet.Add(pSet, "small_pattern_number", string.Format("{0:D2}", ceqItem.BECodeS));
      //分類用途
      ifcInformation.PropertySet.Add(pSet, "data_class", ceqItem.DataClass);
      //部材ID
      ifcInformation.PropertySet.Add(pSet, "sequence_number", ceqItem.CEQNo);
      //設置基準点
      ifcInformation.PropertySet.Add(pSet, "setting_basis_point", ceqItem.Facility.BasePoint.ToString());
      //主方向
      ifcInformation.PropertySet.Add(pSet, "main_vecter", ceqItem.Facility.MajorVector.ToString());
      //副方向
      ifcInformation.PropertySet.Add(pSet, "sub_vecter", ceqItem.Facility.MinorVector.ToString());

      if( ceqItem.Pipe != null)
      {
        //管径
        string  pSetPipe = "Pset_BE-Bridge_PipeCommon";
        // Size1 sets how many sizes are written. Size2 and Size3 values are appended only where
        // they have an entry at the same index, e.g. Size1 [50, 25] and Size2 [40] give
        // nominal_outer_size_1 "50,40" and nominal_outer_size_2 "25".
        for (var i = 0; i < ceqItem.Pipe.Size1.Count; i++)
        {
          var s = ceqItem.Pipe.Size1[i].ToString();
          if (ceqItem.Pipe.Size2.Count > i)
          {
            s += "," + ceqItem.Pipe.Size2[i].ToString();
          }
          if (ceqItem.Pipe.Size3.Count > i)
          {
            s += "," + ceqItem.Pipe.Size3[i].ToString();
          }
          ifcInformation.PropertySet.Add(pSetPipe, "nominal_outer_size_" + (i + 1), s);
        }
      }

      if(ceqItem.Facility != null)
      {
        //接続点
        var connectItems = ceqItem.Facility.ConnectItems;
        if (connectItems != null)
        {
          // Each non-null connect item becomes connecting_point_N, where N is its No plus one. The
          // value holds the point and, when set, the next CEQ number.
          foreach (var connectItem in connectItems)
          {
            if (connectItem != null)
            {
              var s = connectItem.Point.ToString();
              if (!string.IsNullOrEmpty(connectItem.NextCEQNo))
              {
                s += ("," + connectItem.NextCEQNo);
              }
              ifcInformation.PropertySet.Add(pSet, "connecting_point_" + (connectItem.No + 1), s);
            }
          }
        }
      }
    }

    /// <summary>
    /// 室・面積記号の文字列を図面枠に配置する（新規作成）
    /// 室。部屋。
    /// </summary>
    /// <param name="contentsItem"></param>
    /// <param name="name"></param>
    /// <param name="categoryID"></param>
    /// <param name="levelID"></param>
    /// <param name="basePoint"></param>
    /// <param name="pointsList"></param>
    /// <returns></returns>
    private bool CreateRoomNote(ContentsItem contentsItem, string name, int categoryID, int levelID, ValleLia.Math.Point basePoint, PointArray? pointsList)
    {
      // An empty name, a missing or empty outline, or a level whose base floor name cannot be
      // found produces nothing and returns false.
      if (string.IsNullOrEmpty(name))
      {
        return false;
      }
      if (pointsList != null && pointsList.Count != 0)
      {
        string? baseFloorName = null;
        if (!GetBaseFloorName(contentsItem, levelID, ref baseFloorName))
        {
          return false;
        }

        {
          var text = (ValleLia.Entities.General.Text)CreateEntity(typeof(ValleLia.Entities.General.Text));
          // Text style comes from roomTextSetting. The text lies flat in the XY plane, centred, in
          // the plan viewport named after the floor, e.g. floor "1F" gives "1F-平面".
          text.LayerID = GetRevitLayerID(contentsItem, categoryID, text);
          text.Size = roomTextSetting.TextSize;/* [mm] */
          text.FontRatio = roomTextSetting.Magnification;
          text.FontName = ControlPaint.GetFontFamilyName(roomTextSetting.FamilyName);
          text.Normal = ValleLia.Math.Point.ZVector;
          text.Vector = ValleLia.Math.Point.XVector;
          text.BaseAlignment = ValleLia.Drawing.Text.Alignment.Center;
          text.ViewportName = baseFloorName + "-平面";
          text.StringFormat = name;

          // The outline shares the text's layer and viewport and is closed over the given points.
          var polyline = (Polyline)CreateEntity(typeof(Polyline));
          polyline.LayerID = text.LayerID;
          polyline.ViewportName = text.ViewportName;
          polyline.Closed = true;
          foreach (ValleLia.Math.Point point in pointsList)
          {
            polyline.Add(point);
          }
          // The text is anchored at the polyline's BasePoint, which is read only after all points
          // have been added.
          var center = polyline.BasePoint;
          text.BasePoint = center;

          var dbEntities = new DbEntities()
          {
            text,polyline
          };
          // Grouping the text with its outline keeps the two together as one room note.
          Grouping(dbEntities);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// 部屋をゾーンとして配置する（新規作成）
    /// </summary>
    /// <param name="contentsItem"></param>
    /// <param name="name"></param>
    /// <param name="categoryID"></param>
    /// <param name="levelID"></param>
    /// <param name="basePoint"></param>
    /// <param name="edgeLoop"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    private bool CreateRoom(ContentsItem contentsItem, string name, int categoryID, int levelID, ValleLia.Math.Point basePoint, PointArray edgeLoop, double height)
    {
      // A null outline or an unknown level stops the method before any zone setting is touched.
      if (edgeLoop == null)
      {
        return false;
      }

      string? baseFloorName = null;
      if (!GetBaseFloorName(contentsItem, levelID, ref baseFloorName))
      {
        return false;
      }

      //１．ゾーン採用カテゴリを生成
      var categoryName = "___ROOM___";

      //２．ゾーン名を生成
      var zoneName = name;
      // Rooms without a name all map to the zone name "名前なし", so they share one zone entry and one
      // colour.
      if (string.IsNullOrEmpty(name))
      {
        zoneName = "名前なし";
      }

      // The document keeps a single ZoneSetting entity, which is created when missing.
      var zoneSetting = FindEntity(typeof(ValleLia.Entities.General.ZoneSetting)) as ValleLia.Entities.General.ZoneSetting;
      if (zoneSetting == null)
      {
        zoneSetting = CreateEntity(typeof(ValleLia.Entities.General.ZoneSetting)) as ValleLia.Entities.General.ZoneSetting;
      }
      // 設定取得
      var zoneAttributes = zoneSetting.Get();
      // Each zone name is registered once in the shared "___ROOM___" category. The first room with
      // a given name creates the category if needed and takes the next rotating colour. Later
      // rooms with the same name reuse that entry and do not advance the colour index.
      if (zoneAttributes.GetZoneData(categoryName, zoneName) == null)
      {
        if (!zoneAttributes.Contains(categoryName))
        {
          //ゾーン採用カテゴリを生成し登録する
          var zoneCategory = new ZoneCategory();
          zoneCategory.Name = categoryName;
          zoneAttributes[categoryName] = zoneCategory;
        }

        //採用カテゴリ内にゾーンを登録する
        var zoneData = new ZoneData();
        zoneData.Name = zoneName;

        var zoneColor = GetNextZoneColor();
        zoneData.Color = zoneColor;
        zoneAttributes[categoryName].Add(zoneData);

        //設定保存
        zoneSetting.Set(zoneAttributes);
      }

      // A zone entity is created for every room, even when its name was already registered.
      var zone = (Zone)CreateEntity(typeof(Zone));
      zone.LayerID = GetRevitLayerID(contentsItem, categoryID, zone);
      zone.Paint = ValleLia.Drawing.PaintFlags.Solid;    // ペイントフラグをソリッド表示

      // The zone's Height is taken from the base point's Z value and its Depth from the room
      // height.
      zone.Height = basePoint.Z;
      zone.Depth = height;

      zone.ZoneCategory = categoryName;
      zone.ZoneName = zoneName;
      zone.SetPoints(edgeLoop);
      zone.BaseFloorName = baseFloorName;
      return true;
    }
  }
}
