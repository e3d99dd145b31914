/*
 * Extends the facility entity with several jobs: copying settings back from an edited design
 * symbol, deciding whether the entity draws on a surface or floor-plan viewport, answering IFC/CEQ
 * export queries, choosing single-line or double-line drawing, and building flow-direction mark
 * primitives. Most of these read instance fields shared across the class, such as viewportName,
 * sharedViewportNames, the viewport ID lists and the insulation settings. Flow marks are built by
 * GetFlowDispPrimitive, which takes its size from GetFlowDispSize and can override it with the
 * purpose-mark ratio. The parameterless CEQ check passes the built-in code list to the overload
 * that does the work. Many methods call GC.KeepAlive(this) before returning, which keeps the
 * instance reachable until that point.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Entities.Facility {
  /// <summary>
  /// 施設要素基本クラス
  /// </summary>
  public abstract partial class FacilityEntity : PartsEntity, IMove, IRotate, IScale, IReverse, IDeleteRange, IModifyPieceMove, IModifyPieceRotate, IModifyPieceDelete,
                                         IContainerMove, IRouteInfomation, IBaseFloorName, IPrivateViewport, IElBoard, ISymbolSubscript, ISharedViewport {

    #region デザイン部品編集

    /// <summary>
    /// デザイン部品編集時にデザイン部品の状態からＣＡＤ要素の状態に代入する.<br/>
    /// デザイン部品編集を行う際にＣＡＤ要素の代入プロセスへ帰ってきます.<br/>
    /// 継承先でデザイン部品のみ使用されるパラメータを代入する場合オーバーライドする.<br/>
    /// </summary>
    /// <param name="entity">代入元ＣＡＤ要素</param>
    /// <param name="isNotch">ノッチ展開かどうか</param>
    public virtual void CopyByDesignSymbolEdit(FacilityEntity entity, bool isNotch) {
      // A null source leaves this entity untouched. Backup runs before any field is overwritten,
      // so it sees the state before the copy.
      if (entity != null) {
        Backup();
        // A notch expansion copies only the hidden-viewport list; every other setting of this
        // entity keeps its current value.
        if (isNotch) {
          //ノッチ展開であれば非表示ビューを代入
          if (hideViewportIDs == null) {
            // The list is created only when missing and is then cleared and refilled. This entity
            // keeps its own list object and receives the source's IDs as copied elements.
            hideViewportIDs = new List<uint>();
          }
          hideViewportIDs.Clear();
          if (entity.hideViewportIDs != null) {
            foreach (uint viewportID in entity.hideViewportIDs) {
              hideViewportIDs.Add(viewportID);
            }
          }
        } else {
          // The non-notch path copies pen, layer, flow, scale and insulation settings one field at
          // a time.
          LayerID = entity.LayerID;
          penColor = entity.penColor;
          penWidth = entity.penWidth;
          penPattern = entity.penPattern;
          singlePenWidth = entity.singlePenWidth;
          singlePenPattern = entity.singlePenPattern;
          cgColor = entity.cgColor;
          purposeID = entity.purposeID;
          single = entity.single;
          flowVolume = entity.flowVolume;
          airVolume = entity.airVolume;
          flowVolumeDistribution = entity.flowVolumeDistribution;
          flowVolumeInput = entity.flowVolumeInput;
          airVolumeInput = entity.airVolumeInput;
          autoDistributeCalcVolume = entity.autoDistributeCalcVolume;
          reverseFlowDirectionDisplay = entity.reverseFlowDirectionDisplay;
          viewportName = entity.viewportName;
          // Both branches end with sharedViewportNames equal to the source's value, including
          // null.
          if (entity.sharedViewportNames != null) {
            sharedViewportNames = entity.sharedViewportNames;
          } else {
            sharedViewportNames = null;
          }
          singleScaleX = entity.singleScaleX;
          singleScaleY = entity.singleScaleY;
          singleScaleZ = entity.singleScaleZ;
          // viewportIDs, hideViewportIDs and insulationDispViewportIDs follow the same pattern. A
          // missing list is created, then cleared, then filled from the source when the source
          // list is not null. A null source list therefore leaves an empty list, not null.
          if (viewportIDs == null) {
            viewportIDs = new List<uint>();
          }
          viewportIDs.Clear();
          if (entity.viewportIDs != null) {
            foreach (uint key in entity.viewportIDs) {
              viewportIDs.Add(key);
            }
          }
          if (hideViewportIDs == null) {
            hideViewportIDs = new List<uint>();
          }
          hideViewportIDs.Clear();
          if (entity.hideViewportIDs != null) {
            foreach (uint key in entity.hideViewportIDs) {
              hideViewportIDs.Add(key);
            }
          }
          if (insulationDispViewportIDs == null) {
            insulationDispViewportIDs = new List<uint>();
          }
          insulationDispViewportIDs.Clear();
          if (entity.insulationDispViewportIDs != null) {
            foreach (uint key in entity.insulationDispViewportIDs) {
              insulationDispViewportIDs.Add(key);
            }
          }
          // The dictionary is cleared just before refilling, so Add cannot meet a key already
          // present.
          if (singleScales == null) {
            singleScales = new Dictionary<uint, double>();
          }
          singleScales.Clear();
          if (entity.singleScales != null) {
            foreach (uint key in entity.singleScales.Keys) {
              singleScales.Add(key, entity.singleScales[key]);
            }
          }
          singleScale = entity.singleScale;
          singleScaleVerticalPipe = entity.singleScaleVerticalPipe;
          singleScaleVerticalDuctW = entity.singleScaleVerticalDuctW;
          singleScaleVerticalDuctH = entity.singleScaleVerticalDuctH;
          // singleHides is filled through the indexer rather than Add. The result is the same
          // because the dictionary starts empty.
          if (singleHides == null) {
            singleHides = new Dictionary<uint, bool>();
          }
          singleHides.Clear();
          if (entity.singleHides != null) {
            foreach (uint key in entity.singleHides.Keys) {
              singleHides[key] = entity.singleHides[key];
            }
          }
          // flangeTypes is reset to null first. It is rebuilt as a new dictionary only when the
          // property is enabled for this entity and the source has one. Otherwise it stays null,
          // even if it held entries before.
          flangeTypes = null;
          if (EnablePropertyFlangeType) {
            if (entity.flangeTypes != null) {
              flangeTypes = new Dictionary<uint, FlangeTypeFlag>();
              foreach (uint key in entity.flangeTypes.Keys) {
                flangeTypes[key] = entity.flangeTypes[key];
              }
            }
          }
          // displayLevels works the same way as flangeTypes, gated by EnablePropertyDisplayLevel.
          displayLevels = null;
          if (EnablePropertyDisplayLevel) {
            if (entity.displayLevels != null) {
              displayLevels = new Dictionary<uint, DisplayLevelFlag>();
              foreach (uint key in entity.displayLevels.Keys) {
                displayLevels[key] = entity.displayLevels[key];
              }
            }
          }
          //品番添字
          symbolSubScriptItems.Clear();
          // Each subscript item is cloned, so edits to this entity's items do not reach the
          // source's. Neither list is null-checked here, so both must already exist.
          foreach (SymbolSubScriptItem item in entity.symbolSubScriptItems) {
            symbolSubScriptItems.Add(item.Clone());
          }
          insulationFlag = entity.insulationFlag;
          isAutoInsulation = entity.isAutoInsulation;
          insulationThickness = entity.insulationThickness;
          insulationBasicNotDisp = entity.insulationBasicNotDisp;
          baseFloorName = entity.baseFloorName;
          flowDisp = entity.flowDisp;
          unfixedSize = entity.unfixedSize;
          singleUnContinuumDisp = entity.singleUnContinuumDisp;
          // yFabricateDatas becomes a new dictionary with cloned values, or null when the source
          // has none.
          if (entity.yFabricateDatas != null) {
            yFabricateDatas = new Dictionary<string, YFabricateData>();
            foreach (string itemKey in entity.yFabricateDatas.Keys) {
              yFabricateDatas.Add(itemKey, entity.yFabricateDatas[itemKey].Clone());
            }
          } else {
            yFabricateDatas = null;
          }
          floorDisplayCheckType = entity.floorDisplayCheckType;
          // The method database is cloned when present, or set to null to match the source.
          MethodDB methodDB = entity.methodDB;
          if (methodDB != null) {
            this.methodDB = methodDB.Clone();
          } else {
            this.methodDB = null;
          }
        }
      }
    }

    /// <summary>
    /// デザインシンボルリストに使用できるかどうか
    /// </summary>
    /// <returns>使用できるかどうか</returns>
    public virtual bool IsAvailableOnDesignSymbolList() {
      // The result follows IsElectricDesignSymbol unless a subclass overrides it.
      return IsElectricDesignSymbol();
    }

    #endregion

    #region プロパティ編集

    /// <summary>
    /// 図形の塗り潰しを常に有効し、ソリッドの立体面を描画します.
    /// </summary>
    /// <param name="key">指定キー</param>
    /// <returns>常に塗り潰しを有効するかどうか</returns>
    public virtual bool IsAlwaysPaintPrimitiveSolid(string key) {
      return true;
    }

    #region T16機械室検討

    /// <summary>
    /// T16機械室検討にてビューポート名を使用するかどうか
    /// </summary>
    /// <returns>使用するかどうか</returns>
    public virtual bool IsUseT16() {
      return false;
    }

    #endregion

    #endregion

    public virtual string GetViewportName() {
      // A null viewport name is reported as an empty string, so callers never receive null.
      if (viewportName == null) {
        GC.KeepAlive(this);
        return string.Empty;
      }
      return viewportName;
    }

    public virtual void SetViewportName(string name) {
      // The value goes through the ViewportName property rather than the field, so any logic in
      // that setter also runs.
      ViewportName = name;
    }

    /// <summary>
    /// 描画を行うかどうか
    /// </summary>
    public override bool IsDraw(ValleLia.Drawing.IDrawingSurface drawingSurface) {
      // The base class can veto drawing; only after it passes does the surface type decide.
      if (!base.IsDraw(drawingSurface)) {
        return false;
      }

      // Other surfaces (3D export, shading, interference) draw the entity; a layout does not, since
      // a model entity reaches paper only through its viewports.
      bool ret = drawingSurface.Type != DrawingSurfaceType.Viewport && drawingSurface.Type != DrawingSurfaceType.Layout;
      // On a viewport, an entity with no viewport name draws everywhere. A named entity draws only
      // where the viewport accepts its name or one of its shared names. A layout surface keeps
      // false from the line above.
      if (drawingSurface.Type == DrawingSurfaceType.Viewport) {
        if (string.IsNullOrEmpty(viewportName)) {
          ret = true;
        } else {
          if (((Viewport)drawingSurface).IsDrawViewportName(viewportName, sharedViewportNames)) {
            ret = true;
          }
        }
      }

      GC.KeepAlive(this);
      return ret;
    }

    /// <summary>
    /// 床伏図の範囲内に収まっているかを判定する
    /// </summary>
    /// <returns>判定結果</returns>
    public override bool IsDrawFloorRange(Viewport viewport) {
      // The line starts as a default Line and is replaced by a wire line or a route's start–end
      // line. Non-route, non-wire parts never reach the clip test below and return from the
      // container-node search instead.
      ValleLia.Math.Line line = new Math.Line();
      IRoute iRoute = this as IRoute;
      if (iRoute == null) {
        if (IsElectricWireSymbol()) {
          //電線のみのパーツの場合
          line = (this as Machine).GetVerticalElectricWireLine();
        } else {
          //配管ではない場合
          //ＣＡＤ要素がビューポートの範囲内にあるかを確認する
          if (IntersectsFloorRange(viewport)) {
            //範囲内に収まっていたらそのまま返す
            return true;
          }

          //パーツを所有する処理ノードを取得する
          ContainerNode pointerNode = GetContainerNode();
          // A part with no owning container node cannot be traced to a route, so it is treated as
          // outside the floor range.
          if (pointerNode == null) {
            return false;
          }

          //処理ノードを移動できない場合
          if (!IsCollectingPipe() && !pointerNode.Movement.CanChangeParts()) {
            GC.KeepAlive(this);
            return false;
          }

          //処理ノードツリーをメインノードより下位に確認します
          ContainerNode node = pointerNode.GetMainNode();
          ContainerNode exceptNode = null;
          // When the owner is not the main node, only routes that pass through the owner are
          // checked. When it is the main node, every route is checked.
          if (!pointerNode.IsMainNode()) {
            exceptNode = pointerNode;
          }

          int routeNodeIndex = 0;
          // The walk covers ParentNodeCount + BranchNodeCount route indexes of the main node. For
          // example, one parent and two branches check indexes 0, 1 and 2. Routes with fewer than
          // two nodes are skipped.
          while (routeNodeIndex < (node.ParentNodeCount + node.BranchNodeCount)) {
            List<ContainerNode> containerNodes = node.GetNodesToRouteNode(routeNodeIndex);
            if (containerNodes != null && containerNodes.Count >= 2) {

              if (exceptNode == null || containerNodes.Contains(exceptNode)) {

                //末端の処理ノードよりＣＡＤ要素を取得する
                int containerNodeCount = containerNodes.Count - 1;
                // The entity of the last node in the route decides. The part counts as in range if
                // that entity is not a shaft and draws on this floor. The first such route ends
                // the search with true.
                FacilityEntity entity = FindEntity(containerNodes[containerNodeCount].ID) as FacilityEntity;
                if (entity != null) {

                  //通常のシャフトではない場合
                  if (!entity.IsShaft) {
                    //要素の描画確認をする

                    if (entity.IsDrawFloor(viewport)) {

                      GC.KeepAlive(this);
                      return true;
                    }
                  }
                }
              }
            }
            ++routeNodeIndex;
          }

          return false;
        }

      } else {
        Point endPoint = iRoute.EndPoint;
        Point startPoint = iRoute.StartPoint;
        // For a route, the clip test uses the straight segment from StartPoint to EndPoint.
        ValleLia.Math.Line startEndLine = new ValleLia.Math.Line(startPoint, endPoint);
        line = startEndLine;
      }

      //ビューポートクリップLineの作成（ビューポート上側と下側の勾配しきい値の考慮）
      ViewportClipBox.ClipLineResultList shaftClipLine = GetShaftClipLine(viewport, line);
      //範囲外に作りなおされた場合には描画を行わない
      if (shaftClipLine == null || shaftClipLine.Count != 0) {
        //全体描画または、ビューポートに収まるLineが作られた場合には描画を行う
        GC.KeepAlive(this);
        return true;
      }

      GC.KeepAlive(this);
      return false;
    }

    public override MoveEntityInfo GetMoveEntityInfo() {
      MoveEntityInfo info = new MoveEntityInfo();

      //基点 vector
      Point bpoint = BasePoint;

      info.Point = bpoint;
      //法線 normal
      Point fnormal = Normal;

      info.Normal = fnormal;
      //方向 vector
      Point vector = Vector;
      info.Vector = vector;

      // Route entities get X movement disabled in the move info; Y and Z stay enabled for every
      // entity.
      info.EnabledX = !IsRoute();

      info.EnabledY = true;
      info.EnabledZ = true;

      return info;
    }

    #region IFC出力

    /// <summary>
    /// IFC出力用に形状を取得する
    /// </summary>
    /// <param name="drawingSurface">描画面</param>
    /// <param name="divide">曲線の分割設定</param>
    /// <returns>IFC出力用の形状情報</returns>
    public override PrimitiveList GetIfcPrimitiveList(IDrawingSurface drawingSurface, DivideSetting divide) {
      // Null primitives give a null list rather than an empty one, so callers must handle null.
      // Otherwise each primitive value is added to a new list.
      PrimitiveList primitiveList = null;
      Primitives.Primitives primitives = GetPrimitives(drawingSurface);
      if (primitives != null) {
        primitiveList = new PrimitiveList();
        foreach (Primitives.Primitive primitive in primitives.Values) {
          primitiveList.Add(primitive);
        }
      }
      GC.KeepAlive(this);
      return primitiveList;
    }

    /// <summary>
    /// 公団向けArchitectureIFCAndCEQ出力時にエラーとならず、かつ出力するｺｰﾄﾞ
    /// </summary>
    public static StringCollection GetCodesNotOldFactIFCorCEQ() {
      // Codes on this list are the ones for which the CEQ/IFC check below does not return true. A
      // code parsed from the entity that is absent from the list makes that check true.
      StringCollection codes = new StringCollection();
      codes.Add("A010000");
      codes.Add("A010101");
      codes.Add("B000000");
      codes.Add("B010109");
      codes.Add("B010103");
      codes.Add("B010104");
      codes.Add("B010101");
      codes.Add("B010102");
      codes.Add("B010105");
      codes.Add("B010106");
      codes.Add("B010109");
      codes.Add("B010112");
      codes.Add("B010501");
      codes.Add("B010502");
      codes.Add("B010505");
      codes.Add("B010506");
      codes.Add("B010506");
      codes.Add("B010509");
      codes.Add("B100102");
      codes.Add("C010000");
      codes.Add("C060000");
      codes.Add("0301");
      codes.Add("1301");
      codes.Add("1701");
      codes.Add("0709");
      codes.Add("1804");
      codes.Add("0801");
      codes.Add("0302");
      codes.Add("1302");
      codes.Add("0101");
      codes.Add("1101");
      codes.Add("0504");
      codes.Add("1501");
      codes.Add("0601");
      codes.Add("1601");
      codes.Add("0602");
      codes.Add("0603");
      codes.Add("1602");
      codes.Add("1603");
      codes.Add("0107");
      codes.Add("D0101");
      codes.Add("D0105");
      codes.Add("D0116");
      codes.Add("D0106");
      codes.Add("D0109");
      codes.Add("A0101");
      codes.Add("A0102");
      return codes;
    }

    /// <summary>
    /// 公団向けArchitecture図面作成システム,Architecture図面作成システム(CEQ),CEQ,IFCインポートデータであるかどうか
    /// </summary>
    public bool IsImportFileTypeOfOldFactIFCorCEQ() {
      // Passing null layer IDs makes the overload fall back to testing the layer file name's
      // extension.
      bool ret = IsImportFileTypeOfOldFactIFCorCEQ(GetCodesNotOldFactIFCorCEQ(), null);
      GC.KeepAlive(this);
      return ret;
    }

    /// <summary>
    /// 公団向けArchitecture図面作成システム,Architecture図面作成システム(CEQ),CEQ,IFCインポートデータであるかどうか
    /// </summary>
    public bool IsImportFileTypeOfOldFactIFCorCEQ(StringCollection ceqSafeCodes, UInt32Collection ceqAndIfcLayerIDs) {
      // Only entities whose import type is CEQ can qualify; every other type returns false at
      // once.
      if (ImportFileType != ImportFileTypes.CEQ) {
        return false;
      }
      string ceqCode = "";

      // The CEQ code comes from the container node when it has one. Otherwise it comes from the
      // parts system data entry "CEQCodeNo". With neither, the code stays empty and the result is
      // false.
      ContainerNode node = GetContainerNode();
      if (node == null) {
        string strCEQCodeNo = get_PartsSystemData("CEQCodeNo");
        if (!string.IsNullOrEmpty(strCEQCodeNo)) {
          ceqCode = strCEQCodeNo;
        }
      } else {
        if (!string.IsNullOrEmpty(node.CEQCodeNo)) {
          ceqCode = node.CEQCodeNo;
        } else {
          string strCEQCodeNo = get_PartsSystemData("CEQCodeNo");
          if (!string.IsNullOrEmpty(strCEQCodeNo)) {
            ceqCode = strCEQCodeNo;
          }
        }
      }

      if (!string.IsNullOrEmpty(ceqCode)) {
        if (ceqAndIfcLayerIDs == null) {
          // Without a layer ID list, a layer file ending in ".ceq" or ".ifc" qualifies, compared
          // without regard to case. With a list, membership of this entity's LayerID decides
          // instead.
          if (!string.IsNullOrEmpty(LayerFilename)
            && (LayerFilename.EndsWith(".ceq", true, null) || LayerFilename.EndsWith(".ifc", true, null))) {
            GC.KeepAlive(this);
            return true;
          }
        } else {
          if (ceqAndIfcLayerIDs.Contains(LayerID)) {
            GC.KeepAlive(this);
            return true;
          }
        }

        string strCode;
        // Only the text after the first ':' is used, and a code with no ':' gives false. Example:
        // "X: B010101 ⇒Y" gives " B010101 ⇒Y", trimmed to "B010101 ⇒Y". "⇒" is found at index 8,
        // and Substring(0, 7) yields "B010101", so the character just before "⇒" is dropped as
        // well.
        string[] codes = ceqCode.Split(new char[] { ':' });
        if (codes.Length >= 2) {
          strCode = codes[1].Trim();
          int length = strCode.IndexOf("⇒");
          if (length > 0) {
            strCode = strCode.Substring(0, length - 1);
          }

          // ceqSafeCodes is not null-checked, so callers must supply a list whenever a code has
          // been parsed.
          if (!ceqSafeCodes.Contains(strCode)) {
            GC.KeepAlive(this);
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// 絶縁シャフト情報が描画を行うかどうか
    /// </summary>
    /// <param name="viewportID">ビューポートID</param>
    public bool IsDrawInsulationIFCExport(uint viewportID) {
      // Entities without insulation never draw insulation for export, whatever the viewport.
      if (!IsInsulation) {
        return false;
      }

      bool isDraw;
      // Viewport ID 0 selects the basic display setting. Any other ID asks IsInsulationDisp for
      // that viewport.
      if (viewportID == 0) {
        isDraw = !InsulationBasicNotDisp;
      } else {
        isDraw = IsInsulationDisp(viewportID);
      }
      return isDraw;
    }

    /// <summary>
    /// 絶縁シャフトの形状IDを取得する.
    /// </summary>
    /// <returns>絶縁シャフトの形状ID</returns>
    public string GetIfcInsulationShapeIDIFCExport() {
      double thickness = InsulationThickness;
      // The ID is "|" followed by the thickness, for example 50 gives "|50". double.ToString uses
      // the current culture, so 12.5 can appear as "|12.5" or "|12,5".
      string ret = "|" + thickness.ToString();
      GC.KeepAlive(this);
      return ret;
    }

    #endregion

    #region 線色単線複線

    /// <summary>
    /// CAD要素が単線描画かどうか
    /// </summary>
    /// <param name="drawingSurface">ビューポート</param>
    /// <returns>単線描画かどうか</returns>
    public bool canSingleDepiction(IDrawingSurface drawingSurface) {
      // Section, vertical and two-pane bar surfaces always draw double line.
      if (drawingSurface.Type == DrawingSurfaceType.SectionBar) {
        GC.KeepAlive(this);
        return false;
      }
      if (drawingSurface.Type == DrawingSurfaceType.VerticalBar) {
        GC.KeepAlive(this);
        return false;
      }
      if (drawingSurface.Type == DrawingSurfaceType.TwoPaneViewportBar) {
        GC.KeepAlive(this);
        return false;
      }
      if (drawingSurface.Type == DrawingSurfaceType.Viewport) {
        Viewport viewport = (Viewport)drawingSurface;
        if (viewport.IsViewportBar) {
          uint viewportBarBaseViewportID = viewport.BaseViewportIDOfViewportBar;

          // A viewport bar whose shading document is enabled draws double line before any other
          // setting is consulted.
          if (Database.IsEnableShadingDocumentOfViewportBar(Viewport.ToViewportBarNo(viewport.ID))) {
            GC.KeepAlive(this);
            return false;
          }

          // The global viewport-bar setting overrides per-entity choices when it is Double or
          // Single. Only the remaining value falls through to the checks below.
          if (StaticSettings.DoubleSingleOfViewportBar == StaticSettings.DoubleSingleFlags.Double) {
            return false;
          }
          if (StaticSettings.DoubleSingleOfViewportBar == StaticSettings.DoubleSingleFlags.Single) {
            return true;
          }
          // External entities first use the per-entity status stored on the bar's base viewport,
          // looked up by EntityKey. Next they use the bar's external base viewport. Only then do
          // they use the bar's base viewport ID.
          if (IsExternal) {
            Viewport baseViewport = Database.ParentDatabase.Viewports[viewportBarBaseViewportID];
            if (baseViewport != null) {
              if (baseViewport.ExternalDoubleSingleStatus.IsSingle(EntityKey)) {
                GC.KeepAlive(this);
                return true;
              }
              if (baseViewport.ExternalDoubleSingleStatus.IsDouble(EntityKey)) {
                GC.KeepAlive(this);
                return false;
              }
            }
            Viewport extViewport = viewport.ExternalBaseViewport;
            if (extViewport != null) {
              return IsSingle(extViewport.ID);
            }
          }
          return IsSingle(viewport.BaseViewportIDOfViewportBar);
        } else {
          // On an ordinary viewport, an external entity's per-entity status wins. Next comes the
          // external base viewport. Otherwise control falls to the final IsSingle call with the
          // surface's own viewport ID.
          if (IsExternal) {
            if (viewport.ExternalDoubleSingleStatus.IsSingle(EntityKey)) {
              GC.KeepAlive(this);
              return true;
            }
            if (viewport.ExternalDoubleSingleStatus.IsDouble(EntityKey)) {
              GC.KeepAlive(this);
              return false;
            }

            Viewport extViewport = viewport.ExternalBaseViewport;
            if (extViewport != null) {
              return IsSingle(extViewport.ID);
            }
          }
        }
      }
      // Every surface type not handled above, and internal entities on ordinary viewports, decide
      // by IsSingle for the surface's viewport ID.
      bool value = IsSingle(drawingSurface.ViewportID);
      GC.KeepAlive(this);
      return value;
    }

    #endregion

    #region ゼロ台帳

    /// <summary>
    /// ゼロ台帳のパーツであるかを判定します
    /// </summary>
    /// <returns>ゼロ台帳であるかどうか</returns>
    public bool IsZeroParts() {
      // A null PartsID means the part is not a zero-ledger part.
      if (PartsID != null && PartsID.IsZeroPartsID()) {
        GC.KeepAlive(this);
        return true;
      }
      return false;
    }

    #endregion

    #region 流れマーク表示

    /// <summary>
    /// 流れマークを表示するかどうかを取得する.
    /// </summary>
    /// <returns>流れマークを表示するかどうか</returns>
    public bool IsFlowDisp() {
      return FlowDisp;
    }

    /// <summary>
    /// 流れマークの表示サイズを取得する.
    /// </summary>
    /// <param name="drawingSurface">描画面</param>
    /// <returns>流れマークの表示サイズ</returns>
    public virtual double GetFlowDispSize(IDrawingSurface drawingSurface) {
      // The result starts at the fixed size from the parameterless overload and only routes can
      // reduce it. It is capped at the size of chained item 1. Example: a rectangular duct with
      // Width 300 and Height 80 gives 80 in a plan view but stays at 100 otherwise.
      double ret = GetFlowDispSize();
      if (IsRoute()) {
        ChainedItem chainedItem = get_ChainedItem(1);
        if (chainedItem != null && chainedItem.Size != null) {
          //現在の視線ベクトルを求める
          bool isXY = false;
          if (drawingSurface != null) {
            // The chained item's normal is transformed into surface axes and normalised. When the
            // value ComponentsOfVector returns against Z has magnitude below 0.5, the view is
            // treated as XY.
            Matrix tm = drawingSurface.TransformMatrix;

            Point temp = chainedItem.Normal * tm;
            Point viewingDirection = temp.UnitVector();
            Point zVector = Point.ZVector;
            double angle = zVector.ComponentsOfVector(viewingDirection);

            //法線ベクトルが概ね鉛直方向ではない場合
            if (System.Math.Abs(angle) < 0.5) {
              //XY方向(平面)図であることを示すフラグを立てる
              isXY = true;
            }
          }

          double diameter;
          if (chainedItem.Size.IsRefrigerantPipeType() || chainedItem.Size.IsRectDuctType()) {
            if (isXY) {
              //XY方向のときは短辺長を求める
              diameter = chainedItem.Size.Height;
            } else {
              //XZ方向（側面図）・YZ方向（正面図）のときは長辺長を求める
              diameter = chainedItem.Size.Width;
            }
          } else {
            diameter = chainedItem.Size.Width;
          }

          // A diameter near zero is ignored, so a missing size never shrinks the mark to nothing.
          if (ret > diameter && !Calc.IsNearZero(diameter)) {
            ret = diameter;
          }
        }
      }
      GC.KeepAlive(this);
      return ret;
    }

    /// <summary>
    /// 流れマーク線（逆流れ方向を含む）のプリミティブを取得する.
    /// </summary>
    /// <param name="line">線分</param>
    /// <param name="drawingSurface">描画面</param>
    /// <returns>流れマーク線（逆流れ方向を含む）のプリミティブ</returns>
    public Primitives.Primitives GetFlowDispPrimitive(ValleLia.Math.Line line, IDrawingSurface drawingSurface) {
      // The two-argument form never forces the purpose-mark size, apart from the SingleLine case
      // inside the overload.
      return GetFlowDispPrimitive(line, drawingSurface, false);
    }

    public double GetFlowDispSize() {
      // This fixed size sets the UP/DN text height and its offsets, and is the starting size for
      // the cone.
      return 100;
    }

    public Primitives.Primitives GetFlowDispPrimitive(ValleLia.Math.Line line, IDrawingSurface drawingSurface, bool isSingleSize) {
      Primitives.Primitives primitives = new Primitives.Primitives();
      // The method works on a new Line built from the input's end points, so Swap and the
      // transforms act on that object. Reversed flow swaps the ends, so the mark points from E to
      // S of the input.
      ValleLia.Math.Line theLine = new Math.Line(line.S, line.E);
      if (IsReverseFlowDirection()) {
        theLine.Swap();
      }

      // theDispLine holds the segment in surface coordinates and is used only for the Z-parallel
      // test, the UP/DN choice and the length caps. The primitives themselves are placed with
      // theLine in model coordinates.
      ValleLia.Math.Line theDispLine = new Math.Line(theLine.S, theLine.E);
      if (drawingSurface != null) {
        theDispLine.S *= drawingSurface.TransformMatrix;
        theDispLine.E *= drawingSurface.TransformMatrix;
      }

      // A segment running along the surface's Z axis gets "UP"/"DN" text and a leader line instead
      // of a cone. The text axes are defined in surface terms and mapped back by the reverse
      // matrix.
      if (theDispLine.Vector.IsParallel(Point.ZVector)) {
        //Z方向の場合
        Primitives.Text text = new Primitives.Text();
        text.Normal = Point.ZVector;
        text.Vector = Point.XVector;
        if (drawingSurface != null) {
          text.Normal *= drawingSurface.TransformReverseMatrix;
          text.Vector *= drawingSurface.TransformReverseMatrix;
        }
        text.Point = theLine.Middle;
        text.TypeOfText = Primitives.Text.DrawingType.Text;
        text.Decoration = ValleLia.Primitives.Text.DecorationType.None;
        ValleLia.Drawing.Text.Setting textSetting = new ValleLia.Drawing.Text.Setting();
        textSetting.FamilyName = "ＭＳ ゴシック";
        textSetting.Fitting = ValleLia.Drawing.Text.Alignment.Left;
        textSetting.Scaling = false;
        textSetting.Size = GetFlowDispSize();

        // Rising Z after transformation gives "UP", with the text moved by (+100, +200) from the
        // midpoint and anchored LeftTop. Otherwise it gives "DN", moved by (−100, −200) and
        // anchored LeftBottom.
        if (theDispLine.S.Z < theDispLine.E.Z) {
          textSetting.String = "UP";
          text.Point.X += GetFlowDispSize();
          text.Point.Y += GetFlowDispSize() * 2;
          textSetting.Position = ValleLia.Drawing.Text.Alignment.LeftTop;

        } else {
          textSetting.String = "DN";
          text.Point.X -= GetFlowDispSize();
          text.Point.Y -= GetFlowDispSize() * 2;
          textSetting.Position = ValleLia.Drawing.Text.Alignment.LeftBottom;

        }
        textSetting.Magnification = 1;
        text.Setting = textSetting;
        text.Background = true;
        text.HL_NoneHiddenLine = true;
        text.HL_NoneHideMesh = true;
        text.HL_NoneGapHideMesh = true;
        text.HL_NoneCrossLineMesh = true;
        text.HL_NoneHideMeshInEntity = true;
        text.HL_NoneCrossLineMeshInEntity = true;
        text.HL_NotHiddenInEntity = true;

        // The same seven HL_ flags are set on the text, the leader and the cone, under the keys
        // "flowDispText", "flowDispLine" and "flowDisp".
        primitives.Add("flowDispText", text);

        ValleLia.Primitives.Line flowDispLine = new Primitives.Line();
        // The leader runs from the shifted text position back to the segment midpoint.
        flowDispLine.Shape.S = text.Point;
        flowDispLine.Shape.E = theLine.Middle;
        flowDispLine.HL_NoneHiddenLine = true;
        flowDispLine.HL_NoneHideMesh = true;
        flowDispLine.HL_NoneGapHideMesh = true;
        flowDispLine.HL_NoneCrossLineMesh = true;
        flowDispLine.HL_NoneHideMeshInEntity = true;
        flowDispLine.HL_NoneCrossLineMeshInEntity = true;
        flowDispLine.HL_NotHiddenInEntity = true;
        primitives.Add("flowDispLine", flowDispLine);
        GC.KeepAlive(this);
        return primitives;
      }


      double flowDispSize = GetFlowDispSize(drawingSurface);

      // The exact type SingleLine, not a subclass, or a caller asking for single size, replaces
      // the size. The new size is the purpose-mark ratio divided by TransformScale, for example 3
      // / 0.5 = 6. drawingSurface must be non-null on this path.
      if (isSingleSize || GetType() == typeof(SingleLine)) {
        FacilityEntity singleEntity = null;
        if (GetType() == typeof(SingleLine)) {
          // Among the single-line IDs for the base viewport, the last one that resolves to a route
          // entity supplies the ratio. If none does, this entity's own ratio is used.
          foreach (uint id in (this as SingleLine).GetSingleLineIDs(drawingSurface.BaseViewportID)) {
            FacilityEntity singleLine = FindEntity(id) as FacilityEntity;
            if (singleLine != null) {
              if (singleLine.IsRoute()) {
                singleEntity = FindEntity(id) as FacilityEntity;
              }
            }
          }
        } else {
          singleEntity = this;
        }
        double toSize;
        if (singleEntity != null) {
          toSize = singleEntity.GetPurposeMarkRatio(drawingSurface);
        } else {
          toSize = GetPurposeMarkRatio(drawingSurface);
        }
        flowDispSize = toSize / drawingSurface.TransformScale;
      }
      // Under the debug display-extension switch, the size is quartered. It is then reduced to one
      // eighth of the XY length if it exceeds a quarter of it, raised to at least 1, and capped at
      // half of chained item 1's Value1.
      if (Application.Debug && Application.get_Debug("表示_拡張")) {
        flowDispSize *= 0.25;
        if (flowDispSize > theDispLine.LengthXY() * 0.25) {
          flowDispSize = theDispLine.LengthXY() * 0.125;
        }
        if (flowDispSize < 1) {
          flowDispSize = 1;
        }
        if (get_ChainedItem(1) != null &&
            get_ChainedItem(1).Size != null &&
            flowDispSize > get_ChainedItem(1).Size.Value1 * 0.5) {
          flowDispSize = get_ChainedItem(1).Size.Value1 * 0.5;
        }
      } else {
        // Normally the mark is capped at a quarter of the displayed XY length. Example: size 100
        // on a segment 200 long becomes 50.
        if (flowDispSize > theDispLine.LengthXY() * 0.25) {
          flowDispSize = theDispLine.LengthXY() * 0.25;
        }
      }

      Primitives.CylinderLean flowDisp = new ValleLia.Primitives.CylinderLean();
      flowDisp.PenPattern = 0;
      flowDisp.PenWidth = 0;
      Point tPos = theLine.Vector * flowDispSize;
      // The base circle has radius equal to the size and is centred at Middle − Vector·size. The
      // depth is twice the size and the upper radius is 0.001, which narrows the cone to a point.
      // With size 50 the cone is 100 deep with a base radius of 50.
      Point entity = theLine.Middle - tPos;
      flowDisp.ShapeOfLower.Center = entity;
      flowDisp.ShapeOfLower.Radius = flowDispSize;
      Point center = theLine.Vector.Vertical();
      flowDisp.ShapeOfLower.Vector = center;
      Point shape = theLine.Vector;
      flowDisp.ShapeOfLower.Normal = shape;
      flowDisp.Depth = flowDispSize * 2;
      flowDisp.RadiusOfUpper = 0.001;
      flowDisp.Paint = PaintFlags.NoFilling;
      flowDisp.HL_NoneHiddenLine = true;
      flowDisp.HL_NoneHideMesh = true;
      flowDisp.HL_NoneGapHideMesh = true;
      flowDisp.HL_NoneCrossLineMesh = true;
      flowDisp.HL_NoneHideMeshInEntity = true;
      flowDisp.HL_NoneCrossLineMeshInEntity = true;
      flowDisp.HL_NotHiddenInEntity = true;
      primitives.Add("flowDisp", flowDisp);
      GC.KeepAlive(this);
      return primitives;
    }

    #endregion
  }
}
