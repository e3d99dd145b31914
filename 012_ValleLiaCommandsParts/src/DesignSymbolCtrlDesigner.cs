/*
 * Backs a picker panel where the user chooses a design symbol part from a list view and turns that
 * choice into arguments for placing parts and labelling them. GetSpotPartsCreateArg merges the
 * selected symbol part, the reference part from GetPartsItem and the control's mark and size
 * settings into one SpotPartsCreateArg. List view selection changes are batched through
 * BeginInvoke and end in FlushDetailPanel, which reloads the parameters, redraws the preview
 * bitmap in pictureBoxImg2 and rebuilds the part info text. For route information text, machines
 * are labelled just outside their bounding box and other facility entities at a mark offset, both
 * worked out in view space through the viewport matrices. Many methods end with
 * GC.KeepAlive(this), which keeps the control reachable up to that point.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Commands;
using Point = ValleLia.Math.Point;
using View = ValleLia.Math.View;
using Alignment = ValleLia.Drawing.Text.Alignment;
using Image = System.Drawing.Image;

namespace ValleLia.Commands.Parts
{
  public partial class DesignSymbolCtrl : SpotPartsControl, IMoveFocusByEnterKey
  {
    public override void GetSpotPartsCreateArg(SpotPartsCreateArg arg)
    {
      // Both the selected symbol part and the reference part are required; if either is null the
      // method returns and leaves arg unchanged.
      PartsItem symbolPartsItem = this.GetSelectedSymbolPartsItem();
      if (symbolPartsItem == null)
      {
        return;
      }
      PartsItem refPartsItem = this.GetPartsItem();
      if (refPartsItem == null)
      {
        return;
      }

      arg.IsBillboard = true;
      arg.DesignSymbolItemID = new PartsID(symbolPartsItem.FullID);
      arg.PanelMsgText = this.listView.SelectedItems[0].Text;
      arg.NonAggregate = this.GetNonAggregate();
      arg.DesignSymbolPartsID = symbolPartsItem.FullID;
      arg.DesignSymbolPartsItem = symbolPartsItem;

      // Size and paper-mode values come from this part. It starts as the selected symbol part. For
      // no-symbol entities it is replaced by the part named in the reference part's "記号" property,
      // unless that value is empty or "―". If FindPartsItem finds nothing, it becomes null and the
      // else branch below runs.
      PartsItem ssbolPartsItem = symbolPartsItem;
      if (DesignSymbolCreateDialog.IsNoSymbolEntitySelected(refPartsItem))
      {
        string symbol = refPartsItem.GetPropertyValue("記号");
        if (!string.IsNullOrEmpty(symbol) && (symbol != "―"))
        {
          PartsID symbolID = new PartsID(symbol);
          // When the property text is not itself a parts ID, an ID is derived from the reference
          // folder's entity type name and the symbol text.
          if (symbolID.IsEmpty())
          {
            symbolID = PartsID.GetSymbolPartsID(refPartsItem.ParentFolder.EntityTypeName, symbol);
          }
          if (!symbolID.IsEmpty())
          {
            ssbolPartsItem = this.Arg.FindPartsItem(symbolID);
          }
        }
      }

      if (ssbolPartsItem != null)
      {
        arg.SymbolSize = StringConvert.ToDouble(ssbolPartsItem.GetPropertyValue("記号サイズ"));
        arg.SymbolSizeX = StringConvert.ToDouble(ssbolPartsItem.GetPropertyValue("SymbolSizeX"));
        arg.SymbolSizeY = StringConvert.ToDouble(ssbolPartsItem.GetPropertyValue("SymbolSizeY"));
        arg.SymbolSizeZ = StringConvert.ToDouble(ssbolPartsItem.GetPropertyValue("SymbolSizeZ"));
        arg.IsPaperSymbol = ssbolPartsItem.SinglePaperMode;
      }
      else
      {
        // With no symbol part resolved, paper mode needs the reference part to be both
        // single-exist and in single paper mode.
        arg.IsPaperSymbol = refPartsItem.IsSingleExist && refPartsItem.SinglePaperMode;
      }

      // The view-scale ratios apply only to entity types that use them and only to paper symbols;
      // symbols sized by width and height also get the separate H ratio.
      if (refPartsItem.IsUseSymbolRatioByViewScaleEntityType() && arg.IsPaperSymbol)
      {
        if (this.IsSymbolSizeWH(symbolPartsItem))
        {
          arg.SymbolRatioByViewScale = this.symbolRatioByViewScale;
          arg.SymbolRatioByViewScaleH = this.symbolRatioByViewScaleH;
        }
        else
        {
          arg.SymbolRatioByViewScale = this.symbolRatioByViewScale;
        }
      }

      // スプリンクラー?
      string text = "Facility.Valve.Sprinkler";
      // Sprinkler parts are flagged as spot on both the arg and its SpotInfo; SpotInfo may be
      // null, so it is checked first.
      if (refPartsItem.ParentFolder.EntityTypeName == text)
      {
        arg.IsSpot = true;
        ValleLia.Databases.PartsSpotInfo spotInfo = arg.SpotInfo;
        if (spotInfo != null)
        {
          spotInfo.IsSpot = true;
        }
      }

      arg.FloorName = this.Arg.Command.FloorHeightSetting.CurrentFloorName;

      string aggregateGroupKey = this.AggregateGroupKey;
      // The ElBoard flag comes from the aggregate group key, but parts in a "Header" folder are
      // always forced to false.
      arg.ElBoard = AggregateData.IsElBoardKey(aggregateGroupKey);
      if (refPartsItem.ParentFolder.ClassName == "Header")
      {
        arg.ElBoard = false;
      }

      if (refPartsItem.IsAddMarkAvailableEntityType())
      {
        arg.AddRouteInfomationText = this.IsAddMark;
        arg.IsNoPrint = this.AddMarkIsNoPrint;
      }

      if (refPartsItem.IsDiffuserWithBoxEntityType())
      {
        arg.IsDiffuserWithBox = IsDiffuserWithBox;
      }

      // 空調ディフューザマーク
      arg.IsDiffuserMark = IsDiffuserMark;
      arg.MarkSize = DiffuserMarkSize;
      // DrawMark is a bit set: value 2 when the mark is not a balloon, plus value 1 when
      // DiffuserMarkDrawMarkFlag is false. For example, balloon with the draw flag off gives 0|1 =
      // 1, and non-balloon with the draw flag on gives 2.
      int markFlag = DiffuserMarkIsBalloon ? 0 : 2;
      int bitmapFlag = markFlag;
      if (!DiffuserMarkDrawMarkFlag)
      {
        bitmapFlag = markFlag | 1;
      }
      arg.DrawMark = bitmapFlag;
      arg.Separation = DiffuserMarkSeparation;
      arg.LineThickness = DiffuserMarkLineThickness;
      arg.AirDirection = DiffuserMarkAirDirection;

      // Light distribution data is loaded only for Luminaire machine or user parts, using the
      // symbol part's "Lp_Key". For the 2025 upper LP sheet type, the parent directory switches
      // from the common parts folder to the sharing-settings path.
      if (aggregateGroupKey == "Luminaire")
      {
        if (refPartsItem.ParentFolder.ClassName == "Machine"
            || refPartsItem.ParentFolder.ClassName == "UserPart")
        {
          string parent = ValleLia.Application.Directories.Parts.CommonLuminousPlanner;
          if (this.Arg.DlgFileType == PartsSheetFileTypes.PartsSheetLPLuminousUpper2025)
          {
            parent = ValleLia.Application.SharingSettings.FullPathLuminousPlanner;
          }

          arg.LightDistributionData = this.Arg.LoadLightDatas.GetLightDistributionDataFromFile(ValleLia.Application.Directories.Parts.GetProgramLuminousPlannerStandard(this.Arg.SelectedLanguage), parent, symbolPartsItem.GetPropertyValue("Lp_Key"), this.Arg.SelectedLanguage);
        }
      }

      GC.KeepAlive(this);
    }

    /// <summary>
    /// フォームのフォルダツリーの末尾項目に応じて部品集のフォルダ情報を更新
    /// </summary>
    /// <returns></returns>
    public override string GetTreeFolderFullPath()
    {
      // フォーム上部のタブで選択されているツリー
      SpotPartsTree selectTreeList = this.Arg.SelectTreeList;
      // Returns the full path of the tree selected in the tab, or an empty string when no tree is
      // selected.
      if (selectTreeList != null)
      {
        string fullPath = selectTreeList.FullPath;
        GC.KeepAlive(this);
        return fullPath;
      }
      GC.KeepAlive(this);
      return "";
    }

    public override void SetArgDefault()
    {
      // フォーム上部のタブで選択されているツリー
      SpotPartsTree selectTreeList = this.Arg.SelectTreeList;
      // The default goes to the selected symbol part's full ID. Without one it goes to the first
      // tree item's folder ID. Nothing is set when there is no tree or the tree is empty, and the
      // layer is always an empty string.
      if (selectTreeList != null)
      {
        PartsItem selectedSymbolPartsItem = this.GetSelectedSymbolPartsItem();
        if (selectedSymbolPartsItem != null)
        {
          string designSymbolLayer = "";
          this.Arg.SetDefault(selectTreeList.FullPath, selectedSymbolPartsItem.FullID, designSymbolLayer);
          return;
        }
        if (selectTreeList.TreeItemCount > 0)
        {
          string designSymbolLayer = "";
          this.Arg.SetDefault(selectTreeList.FullPath, selectTreeList.get_TreeItem(0).FolderFullID, designSymbolLayer);
        }
      }
      GC.KeepAlive(this);
    }

    public override Image GetButtonImage()
    {
      // パーツデータ取得（ツリーリストまたは検索で取得した追加部品情報）
      PartsItem symbolPartsItem = this.GetSelectedSymbolPartsItem();
      // Returns null when no symbol is selected; otherwise the icon is drawn under mLockObject
      // with the current Arg.
      if (symbolPartsItem != null)
      {
        Image result = CreateSymbolIcon(this.mLockObject, false, this.Arg, symbolPartsItem);
        GC.KeepAlive(this);
        return result;
      }
      GC.KeepAlive(this);
      return null;
    }

    public override bool GetRouteInfomationTextCreateData(ValleLia.Drawing.Viewport viewport, DbEntity entity, RouteInfomationTextCreateArg arg)
    {
      // Only facility entities can be labelled; anything else returns false. Machines get a label
      // outside their outline, and all other facility entities get a mark-style label.
      FacilityEntity fent = entity as FacilityEntity;
      if (fent == null)
      {
        return false;
      }

      // 機器情報追加ボタンから来た場合
      bool result = fent.IsMachine() ? this.SetMachineRouteInfomationTextCreateArg(fent, viewport, arg) : this.SetMarkInfomationTextCreateArg(fent, viewport, arg);
      return result;
    }

    public override Image GetPreviewImage(int w, int h)
    {
      // パーツデータ取得（ツリーリストまたは検索で取得した追加部品情報）
      PartsItem symbolPartsItem = this.GetSelectedSymbolPartsItem();
      // Returns null with no selected symbol; otherwise the image is rendered at exactly w by h.
      if (symbolPartsItem == null)
      {
        return null;
      }
      Size previewSize = new Size(w, h);
      Image result = CreateSymbolImage(this.mLockObject, false, this.Arg, symbolPartsItem, previewSize);
      GC.KeepAlive(this);
      return result;
    }

    #region PrivateMethods
    private bool SetMachineRouteInfomationTextCreateArg(FacilityEntity fent, Viewport viewport, RouteInfomationTextCreateArg arg)
    {
      // With no viewport, identity matrices and scale 1 are used, so the calculation runs in model
      // coordinates.
      Matrix transformMatrix = Matrix.Identity;
      Matrix transformReverseMatrix = Matrix.Identity;
      double viewScale = 1.0;
      if (viewport != null)
      {
        transformMatrix = viewport.TransformMatrix;
        transformReverseMatrix = viewport.TransformReverseMatrix;
        viewScale = viewport.Scale;
      }

      // 外形の中心から基点へのベクトル
      Box fentBox = fent.GetBoundingBox(viewport);
      // The direction from the box center to the base point is moved into view space and flattened
      // to the view plane by zeroing Z, so the label is placed on screen and not in depth.
      Point vec = fent.BasePoint - fentBox.Center;
      vec *= transformMatrix;
      vec.Z = 0.0;

      // When the base point sits on the box center the difference is near zero, so the Y axis is
      // used instead of normalizing a zero vector.
      if (vec.IsNear())
      {
        vec = Point.YVector;
      }
      else
      {
        vec = vec.UnitVector();
      }

      vec *= transformReverseMatrix;
      // A line through the box center along vec must cross the box exactly twice; otherwise the
      // method returns false with arg not yet changed.
      PointArray intPts = fentBox.GetCrossPoints(fentBox.Center, vec);
      if (intPts.Count != 2)
      {
        GC.KeepAlive(this);
        return false;
      }

      Point offsetPos = new Point();
      // 中心から交点に向けてのベクトル
      var vecCenter = intPts[0] - fentBox.Center;
      // Picks the crossing on the same side as vec. A non-negative component of intPts[0] along
      // vec means it is that crossing; otherwise intPts[1] is used.
      if (vecCenter.ComponentsOfVector(vec) >= 0)
      {
        // The 3-unit gap is divided by the view scale: scale 1 gives 3, and scale 0.5 gives 6. The
        // offset is measured from the box center, not from the base point.
        Point addPosY = vec * (3/viewScale);
        offsetPos = intPts[0] - fentBox.Center + addPosY;
      }
      else
      {
        Point addPosY = vec * (3/viewScale);
        offsetPos = intPts[1] - fentBox.Center + addPosY;
      }

      Alignment align = Alignment.Left;
      Point embedYVector = vec * transformMatrix;
      // Alignment follows the view-space angle of vec. 90° gives Bottom and 270° gives Top. From
      // 0° up to 90°, or from 270° to 360°, it gives Left, each range with a 0.001 tolerance.
      // Between 90° and 270° it gives Right.
      double angleZ = Angle.Revise360(embedYVector.AngleXY());

      if (Angle.IsNear(angleZ, 90.0)) //90度の場合
      {
        align = Alignment.Bottom;
      }
      else if (Angle.IsNear(angleZ, 270.0)) // 270度の場合
      {
        align = Alignment.Top;
      }
      else if ((angleZ >= -0.001 && angleZ < 90.001) || (angleZ > 269.999 && angleZ <= 360.001)) //0度-90度以内, 270度-360度以内の場合
      {
        align = Alignment.Left;
      }
      else if (angleZ > 90.0 && angleZ < 270.0) // 90度-270度以内の場合
      {
        align = Alignment.Right;
      }

      arg.Offset = offsetPos;

      // Normal and Vector are the view's Z and X axes expressed in model coordinates, so the text
      // lies flat in the view plane.
      Point normal = Point.ZVector * transformReverseMatrix;
      arg.Normal = normal;
      Point vector = Point.XVector * transformReverseMatrix;
      arg.Vector = vector;

      arg.BaseAlignment = align;
      arg.FormatType = "Machine";
      string embedText = "{#/Link#}";
      // The label links to the entity's Parts.名称 field, with 名称 as the shown field name.
      arg.StringFormat = "{#Link#}:{#EntityID/#}:Parts.名称::" + "名称" + embedText;
      arg.Tentative = true;
      arg.BaseAngleMode = RouteInfomationText.BaseAngleModeType.Direction;

      GC.KeepAlive(this);
      return true;
    }

    private bool SetMarkInfomationTextCreateArg(FacilityEntity fent, Viewport viewport, RouteInfomationTextCreateArg arg)
    {
      Matrix transformMatrix = Matrix.Identity;
      Matrix transformReverseMatrix = Matrix.Identity;
      double viewScale = 1.0;
      if (viewport != null)
      {
        transformMatrix = viewport.TransformMatrix;
        transformReverseMatrix = viewport.TransformReverseMatrix;
        viewScale = viewport.Scale;
      }

      // Uses the entity direction in view space. When that points along the line of sight it
      // cannot give an on-screen direction, so the entity's Y vector is used instead.
      Point viewVector = fent.Vector * transformMatrix;
      if (viewVector.IsParallel(Point.ZVector)) // エンティティの方向が視線方向と平行？
      {
        viewVector = fent.YVector * transformMatrix;
      }
      viewVector.Z = 0.0;
      viewVector.Normalize();

      // -75度～105度の範囲外なら向きを反転する
      double ang = viewVector.AngleXY();
      // A direction past 105°, or at or below -75°, is negated. For example, 120° is past 105°, so
      // the vector is reversed by 180°. A value near 105° itself is kept.
      if (ang > 105.0 && !Calc.IsNearValue(ang, 105.0) || ang < -75.0 || Calc.IsNearValue(ang, -75.0))
      {
        viewVector.op_MultiplicationAssignment(-1.0);
      }

      // The mark sits AddMarkWidthLocation along the direction, plus AddMarkHeightLocation along
      // the negated Vertical() of it.
      Point distance = viewVector.Vertical() * -1 * this.AddMarkHeightLocation;
      Point addPos = (viewVector * this.AddMarkWidthLocation) + distance;
      addPos.op_MultiplicationAssignment(transformReverseMatrix);

      double markScale = fent.GetMarkScale(viewport);
      // After moving back to model space, the offset is scaled by markScale/viewScale. For
      // example, width 10, height 0, markScale 1 and viewScale 2 put it 5 units along the
      // direction.
      Point addMarkPos = addPos * markScale/viewScale;
      arg.Offset = addMarkPos;

      Point pipeBase = fent.BasePoint;
      Point vectorSize = fent.MarkPoint - pipeBase;
      // 原点も図面系で正しく取得できないと矢印のもとからの引き出しが変
      arg.Offset.op_AdditionAssignment(vectorSize);

      Point normal = Point.ZVector * transformReverseMatrix;
      arg.Normal = normal;
      Point vector = Point.XVector * transformReverseMatrix;
      arg.Vector = vector;

      arg.BaseAlignment = Alignment.Center;
      arg.FormatType = "Pipe"; //「配管」を明示的に指定しておこう

      // The format defaults to "Pipe" and becomes "Duct" for dampers. A selected tab named
      // "ダクト付属品" or "機器器具" then overrides that choice, so the tab wins over the damper check.
      if (typeof(Damper).IsInstanceOfType(fent))
      {
        arg.FormatType = "Duct";
      }

      // 機器のカテゴリから文字列を識別したいな
      SpotPartsTree tree = this.Arg.SelectTreeTab;
      if (tree != null)
      {
        if (tree.Name == "ダクト付属品")
        {
          arg.FormatType = "Duct";
        }
        else if (tree.Name == "機器器具")
        {
          arg.FormatType = "Machine";
        }
      }

      // VAVとCAVは名称、それ以外は部品種類略号を挿入する
      string entityVAV = "Facility.AirVolume.VAV";
      string entityCAV = "Facility.AirVolume.CAV";
      if (fent.EntityTypeName == entityCAV || fent.EntityTypeName == entityVAV)
      {
        string embedText = "{#/Link#}";
        arg.StringFormat = "{#Link#}:{#EntityID/#}:Parts.名称::" + "名称" + embedText;
      }
      else
      {
        string embedText = "{#/Link#}";
        arg.StringFormat = "{#Link#}:{#EntityID/#}:PartsSubSet.PartsSubSetCode::" + "略号" + embedText;
      }
      arg.Tentative = true;
      arg.BaseAngleMode = RouteInfomationText.BaseAngleModeType.Direction;

      GC.KeepAlive(this);
      return true;
    }
    #endregion


    #region ユーザーメソッド
    // mm <-> m 変換
    private string ToKiroValue(string text, bool toKiro)
    {
      // Null or empty text, and text that does not parse as a number, are returned unchanged.
      // Parsing and formatting use the current culture.
      if (string.IsNullOrEmpty(text))
      {
        GC.KeepAlive(this);
        return text;
      }
      double g = 0.0;
      if (double.TryParse(text, out g))
      {
        // toKiro divides by 1000 and otherwise multiplies: "2500" becomes "2.5", and "2.5" becomes
        // "2500".
        if (toKiro)
        {
          g = g / 1000.0;
        }
        else
        {
          g = g * 1000.0;
        }
        double dvalue = g;
        text = dvalue.ToString();
      }
      GC.KeepAlive(this);
      return text;
    }

    /// <summary>
    /// プレビューパネルへDoubleType型の設備mark&記号のデータを表示する
    /// </summary>
    /// <param name="refPartsItem">データ構造体</param>
    private void DisplayDesignSymbolDoubleTypePreview(PartsItem refPartsItem)
    {
      // All three conditions must hold: a non-null item, a non-dummy ID and a selected view entry.
      // If any fails, the preview is cleared instead.
      if (refPartsItem != null)
      {
        if (!refPartsItem.PartsID.IsDummy())
        {
          if (this.valueBoxView.SelectedIndex >= 0)
          {
            this.valueBoxView.Enabled = true;
            this.checkBoxHidden.Enabled = true;

            Size imgSize = this.pictureBoxImg2.Size;
            Size size = this.pictureBoxImg2.Size;
            int height = imgSize.Height - 2;
            // The bitmap is 2 pixels smaller than the picture box in each dimension.
            Size bitmapSize = new Size(size.Width - 2, height);

            // 方向仰角はグローバル座標を指定します
            View view = new View(30.0, 70.0, 0.0);
            ValueBox valueBoxView = this.valueBoxView;
            ValueListItem item = this.valueBoxView.Items[valueBoxView.SelectedIndex] as ValueListItem;
            if (item != null)
            {
              char[] separator = new char[]
              {
                ','
              };
              // The selected entry's value must be "direction,elevation". It needs at least two
              // comma-separated parts, and it overrides the 30/70 default.
              string[] array = item.Value.Split(separator);
              view.Direction = StringConvert.ToDouble(array[0]);
              view.Elevation = StringConvert.ToDouble(array[1]);
            }

            SettingsProvider provider = new SettingsProvider();
            // Every parametric value of the part is copied into the provider so the preview is
            // drawn with the part's own parameters.
            foreach (string key in refPartsItem.ParametricValues.Keys)
            {
              provider.set_String(key, refPartsItem.ParametricValues.GetValue(key));
            }

            // 前回の画像を破棄
            if (this.pictureBoxImg2.Image != null)
            {
              Image image = this.pictureBoxImg2.Image;
              if (image != null)
              {
                image.Dispose();
              }
            }

            Matrix previewMatrix = new Matrix();
            PartsFolder parentFolder = refPartsItem.ParentFolder;
            // Valve parts use their folder's default spot matrix, falling back to
            // PartsSpotInfo.DefaultInfo when the folder has none; all other parts use identity.
            if (parentFolder != null && parentFolder.ClassName == "Valve")
            {
              ValleLia.Databases.PartsSpotInfo partsSpotInfo2 = refPartsItem.ParentFolder.SpotInfo ?? ValleLia.Databases.PartsSpotInfo.DefaultInfo;
              previewMatrix = partsSpotInfo2.GetDefaultMatrix();
            }
            else
            {
              previewMatrix = Matrix.Identity;
            }

            PreviewBitmapArg arg = new PreviewBitmapArg();
            arg.View = view;
            arg.ViewScale = 0.0;
            arg.BitmapSize = bitmapSize;
            Color backColor = this.pictureBoxImg2.BackColor;
            arg.BackColor = backColor;
            arg.Hidden = this.checkBoxHidden.Checked;
            arg.ShowBasepoint = true;

            PreviewBitmapPartsItemArg partsArg = new PreviewBitmapPartsItemArg();
            partsArg.Matrix = previewMatrix;
            partsArg.Params = provider;
            partsArg.Paint = true;
            partsArg.Single = false;
            partsArg.ShowNo = false;

            // LP 2025 upper-sheet parts replace the matrix with a -90° Z rotation, discarding any
            // valve matrix set above.
            if (refPartsItem.PartsID.IsLpLuminousSheetUpper2025())
            {
              Matrix rotationMatrix = Matrix.RotationZ(-90.0);
              partsArg.Matrix = rotationMatrix;
            }

            this.pictureBoxImg2.Image = (Image)this.Arg.Command.CreatePreviewBitmap(refPartsItem, arg, partsArg);

            GC.KeepAlive(this);
            return;
          }
        }
      }
      this.ClearDesignSymbolDoubleTypePreview();
    }

    private void DisplayDesignSymbolDoubleTypePreview()
    {
      var item = GetPartsItem();
      DisplayDesignSymbolDoubleTypePreview(item);
    }

    /// <summary>
    /// 部品情報パネルへ設備mark&記号のデータを表示する
    /// </summary>
    /// <param name="refPartsItem">部品データ</param>
    private void DisplayDesignSymbolInfo(PartsItem refPartsItem)
    {
      // The text always starts with the 「複線部材」 header. A null item leaves only that header with
      // the box disabled. A dummy ID adds a blank line and "(なし)".
      this.richTextBoxPartsCodeAssignedComponent.Text = "";
      string text = "「複線部材」";

      if (refPartsItem != null)
      {
        if (!refPartsItem.PartsID.IsDummy())
        {
          this.richTextBoxPartsCodeAssignedComponent.Enabled = true;

          SpotPartsTreeItem foundItem = null;
          // User parts are looked up in the local user tree. Other parts are looked up in the
          // system tree for the sheet's language, if that tree exists.
          if (refPartsItem.IsUserParts())
          {
            foundItem = ValleLia.Application.SpotPartsTreeItemsUserLocal.FindParts(refPartsItem.FolderFullID);
          }
          else
          {
            SpotPartsTreeLanguage spotPartsTreeLanguage = PartsID.GetPartsLanguage(refPartsItem.SheetID);
            if (ValleLia.Application.get_SpotPartsTreeItemsSystem(spotPartsTreeLanguage) != null)
            {
              foundItem = ValleLia.Application.get_SpotPartsTreeItemsSystem(spotPartsTreeLanguage).FindParts(refPartsItem.FolderFullID);
            }
          }
          List<string> partsPathName = new List<string>();
          if (foundItem != null)
          {
            // 自分に一番近い親から順番にパスを入れ替えていく、先頭の要素を親から順に入れていくように
            var currentB = foundItem.Parent;
            if (currentB != null)
            {
              while (!string.IsNullOrEmpty(currentB.Name))
              {
                if (partsPathName.Count == 0 || partsPathName.Count > 0 && partsPathName[0] != currentB.Name)
                {
                  partsPathName.Insert(0, currentB.Name);
                }
                currentB = currentB.Parent;
                if (currentB == null)
                {
                  break;
                }
              }
            }
          }

          PartsFolder parentFolder = refPartsItem.ParentFolder;
          if (parentFolder != null && parentFolder.ClassName != "Chamber")
          {
            // 最後に自身のフォルダ名を追加
            if (partsPathName.Count == 0 || partsPathName.Count > 0 && partsPathName[partsPathName.Count - 1] != refPartsItem.ItemName)
            {
              partsPathName.Add(refPartsItem.ItemName);
            }
          }
          // ルートは不要
          if (partsPathName.Count > 0)
          {
            partsPathName.RemoveAt(0);
          }

          // 部品IDを入れておくわ
          string partsIdLabel = "部材ID：";
          // The parts ID line is always added, so the join below always has at least one line.
          partsPathName.Add(partsIdLabel + refPartsItem.FullIDWithoutGUID);

          if (partsPathName.Count > 0)
          {
            text += "\n" + string.Join("\n", partsPathName);
          }
          
          richTextBoxPartsCodeAssignedComponent.Text = text;

          GC.KeepAlive(this);
          return;
        }
        else
        {
          this.richTextBoxPartsCodeAssignedComponent.Enabled = true;
          text = text + "\n\n" + "(なし)";
        }
      }
      else
      {
        this.richTextBoxPartsCodeAssignedComponent.Enabled = false;
      }
      richTextBoxPartsCodeAssignedComponent.Text = text;

      GC.KeepAlive(this);
    }
    private void DisplayDesignSymbolInfo()
    {
      var item = GetPartsItem();
      DisplayDesignSymbolInfo(item);
    }

    /// <summary>
    /// プレビューパネルの全ての値をクリアする
    /// </summary>
    private void ClearPreviewPanel()
    {
    }
    /// <summary>
    /// プレビューパネルのDoubleType表示をクリアする
    /// </summary>
    private void ClearDesignSymbolDoubleTypePreview()
    {
      // Disposes the old bitmap before clearing the reference, then disables the view and
      // hidden-line controls.
      if (this.pictureBoxImg2.Image != null)
      {
        Image image = this.pictureBoxImg2.Image;
        if (image != null)
        {
          image.Dispose();
        }
        this.pictureBoxImg2.Image = null;
      }
      this.valueBoxView.Enabled = false;
      this.checkBoxHidden.Enabled = false;
      GC.KeepAlive(this);
    }
    /// <summary>
    /// 部品情報パネル表示をクリアする
    /// </summary>
    private void ClearDesignSymbolInfo()
    {
      // Keeps only the first line, the header, and disables the box.
      string[] array = this.richTextBoxPartsCodeAssignedComponent.Text.Split(new char[]
      {
        '\n'
      });
      this.richTextBoxPartsCodeAssignedComponent.Text = array[0];
      this.richTextBoxPartsCodeAssignedComponent.Enabled = false;
      GC.KeepAlive(this);
    }
    /// <summary>
    /// パーツリストビューの項目を入れ替える
    /// </summary>
    /// <param name="sortUp">入れ替え方向（Up / Down）</param>
    private void SortDesignSymbol(bool sortUp)
    {
      // Swaps the selected item with its neighbour by rebuilding the whole list. Nothing happens
      // with no selection, fewer than two items, or a move past either end.
      this.NoChangedListViewSelectedIndex = true;
      if (this.listView.SelectedIndices.Count == 0)
      {
        GC.KeepAlive(this);
        return;
      }
      int selectedIndex = this.listView.SelectedIndices[0];
      if (this.listView.Items.Count < 2)
      {
        GC.KeepAlive(this);
        return;
      }
      if ((selectedIndex == 0 && sortUp) || (selectedIndex == this.listView.Items.Count - 1 && !sortUp))
      {
        GC.KeepAlive(this);
        return;
      }
      // The items are copied out first because listView.Clear() empties the collection.
      ListViewItem[] array = new ListViewItem[this.listView.Items.Count];
      for (int i = 0; i < this.listView.Items.Count; i++)
      {
        array[i] = this.listView.Items[i];
      }
      this.listView.Clear();
      int viewScrollIndex = 0;
      // Moving index 2 up in [a,b,c,d] puts c at 1 and b at 2, giving [a,c,b,d] with scroll index
      // 1. Moving index 1 down gives the same list with scroll index 2.
      for (int j = 0; j < array.Length; j++)
      {
        if (j == selectedIndex - 1 && sortUp)
        {
          ListViewItem value = array[selectedIndex];
          this.listView.Items.Add(value);
          viewScrollIndex = j;
        }
        else if (j == selectedIndex)
        {
          if (sortUp)
          {
            ListViewItem value3 = array[selectedIndex - 1];
            this.listView.Items.Add(value3);
          }
          else
          {
            ListViewItem value4 = array[selectedIndex + 1];
            this.listView.Items.Add(value4);
          }
        }
        else if (j == selectedIndex + 1 && !sortUp)
        {
          ListViewItem value5 = array[selectedIndex];
          this.listView.Items.Add(value5);
          viewScrollIndex = j;
        }
        else
        {
          ListViewItem value6 = array[j];
          this.listView.Items.Add(value6);
        }
      }
      this.listView.SetViewPositonForTileView(viewScrollIndex);
      this.NoChangedListViewSelectedIndex = false;
    }
    /// <summary>
    /// リストビューの選択が変更された時のイベントハンドラ
    /// </summary>
    private void ChangedListViewSelectedIndex()
    {
      if (this.resultSelectedIndex == null)
      {
        // Only one BeginInvoke is queued at a time. Further selection events while it is pending
        // are dropped, and the queued call reads the selection as it stands when it runs.
        this.resultSelectedIndex = this.BeginInvoke(new InvokeDelegate(this.ChangedDesignSymbolCtrlSelectedIndexInvoked));
      }
    }
    private void ChangedDesignSymbolCtrlSelectedIndexInvoked(int selectedIndex)
    {
      // Ends the pending call and clears the handle so the next change can queue a new one.
      IAsyncResult iAsyncResult = this.resultSelectedIndex;
      if (iAsyncResult != null)
      {
        this.EndInvoke(iAsyncResult);
        this.resultSelectedIndex = null;
      }
      // An unchanged index skips the refresh, except that -1 still disables the parameters.
      if (this.backupListViewSelectedIndex == selectedIndex)
      {
        if (selectedIndex < 0)
        {
          this.DisableDesignSymbolParameters();
        }
        return;
      }
      this.backupListViewSelectedIndex = selectedIndex;
      this.FlushDetailPanel(selectedIndex);
    }

    private void ChangedDesignSymbolCtrlSelectedIndexInvoked()
    {
      // -1 means nothing is selected.
      int selectedIndex = -1;
      var s = this.listView.SelectedIndices;
      if (s != null && s.Count > 0)
      {
        selectedIndex = s[0];
      }

      this.ChangedDesignSymbolCtrlSelectedIndexInvoked(selectedIndex);
    }

    /// <summary>
    /// リストビューとタブパネルの更新。更新種類に応じて引数指定
    /// </summary>
    /// <param name="selectedIndex">更新対象のインデックス</param>
    /// <param name="isResetName">ファイル内の名前</param>
    /// <param name="isResetAggregate">工事種類</param>
    /// <param name="isResetHeight">高さ</param>
    /// <param name="isResetVisibleOption">表示する付加情報文字</param>
    /// <param name="isResetElectricAttribute">電線管スイッチボックスの自動構築</param>
    /// <param name="isResetSymbolRatio">記号の大きさの変更比率</param>
    /// <param name="isResetIllumination">0.5m照度</param>
    private void FlushDetailPanel(int selectedIndex, bool isResetName, bool isResetAggregate, bool isResetHeight, bool isResetVisibleOption, bool isResetElectricAttribute, bool isResetSymbolRatio, bool isResetIllumination)
    {
      PartsItem partsItem = null;  
      PartsItem symbolPartsItem = null; // 記号設定可能な場合は記号パーツも取得?

      if (selectedIndex >= 0 && selectedIndex < this.listView.Items.Count)
      {
        // Each list item's Tag is a tuple of tree item, parts item and symbol part. Item2 feeds
        // the parameters; Item3 feeds the preview and info panels. An out-of-range index or a Tag
        // of another type disables the detail panel.
        System.Tuple<SpotPartsTreeItem, PartsItem, PartsItem> sptItem = this.listView.Items[selectedIndex].Tag as System.Tuple<SpotPartsTreeItem, PartsItem, PartsItem>;
        // ダミー要素を持った部材で異常終了したので対応
        if (sptItem !=null)
        {
          partsItem = sptItem.Item2;
          symbolPartsItem = sptItem.Item3;
        }
      }

      bool isPalette = partsItem != null;
      this.tabControlDetail.Enabled = isPalette;
      this.buttonSymbolRatio.Visible = isPalette;

      if (!isPalette)
      {
        this.DisableDesignSymbolParameters();
      }
      else
      {
        // パーツからデザインシンボルの内部パラメータへ値を代入
        this.AcquireDesignSymbolParameters(partsItem, isResetName, isResetAggregate, isResetHeight, isResetVisibleOption, isResetElectricAttribute, isResetSymbolRatio, isResetIllumination);
        this.DisplayDesignSymbolDoubleTypePreview(symbolPartsItem);
        this.DisplayDesignSymbolInfo(symbolPartsItem);
        this.ChangedEnabledDesignSymbolCtrlUpDownButton(selectedIndex);
      }
    }
    private void FlushDetailPanel(bool isResetName, bool isResetAggregate, bool isResetHeight, bool isResetVisibleOption, bool isResetElectricAttribute, bool isResetSymbolRatio, bool isResetIllumination)
    {
      // Uses the first selected index, or -1 when nothing is selected.
      int selectedIndex = -1;
      var s = this.listView.SelectedIndices;
      if (s != null && s.Count > 0)
      {
        selectedIndex = s[0];
      }
      this.FlushDetailPanel(selectedIndex, isResetName, isResetAggregate, isResetHeight, isResetVisibleOption, isResetElectricAttribute, isResetSymbolRatio, isResetIllumination);
    }

    private void FlushDetailPanel(int selectedIndex)
    {
      // A full refresh: every reset flag is true.
      this.FlushDetailPanel(selectedIndex, true, true, true, true, true, true, true);
    }

    private void FlushDetailPanel()
    {
      this.FlushDetailPanel(true, true, true, true, true, true, true);
    }

    /// <summary>
    /// リストビューの「上へ」ボタン、「リストビューの「下へ」ボタンの有効情報の更新
    /// </summary>
    /// <param name="selectedIndex">選択中のインデックス番号</param>
    private void ChangedEnabledDesignSymbolCtrlUpDownButton(int selectedIndex)
    {
      int count = this.listView.Items.Count;
      // Up is disabled on the first item and Down on the last, so a single item disables both.
      // With no selection, both are disabled.
      if (selectedIndex >= 0)
      {
        this.buttonDesignSymbolUp.Enabled = (selectedIndex != 0);
        this.buttonDesignSymbolDown.Enabled = (selectedIndex != count - 1);
      }
      else
      {
        this.buttonDesignSymbolUp.Enabled = false;
        this.buttonDesignSymbolDown.Enabled = false;
      }
      GC.KeepAlive(this);
    }
    #endregion
  }
}
