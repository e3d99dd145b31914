/*
 * Groups of wiring entities that draw the same symbol shape are turned into shared design-symbol
 * parts, and a machine entity is placed for each group. CreateElectricSymbolTemplateInfos compares
 * each group's primitives, rotated back by each of its matching angles, against the templates
 * found so far; a group either joins a matching template or starts a new one with its own ID and a
 * default setting. CreateElectricSymbolPartsItems then builds each template's drawing, adds joint
 * and base point marks, aligns it, and registers it as a user design symbol. It also stores the
 * alignment offset and paper box on the template. CreateElectricSymbols reads those parts items
 * and offsets to create one dummy machine entity per group, attach replacement texts and delete
 * the source entities, so the three must run in that order. GetConstructDivisionHeight separately
 * derives a height from the construct division and floor height settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using SpreadsheetGear;
using ValleLia.Entities;
using Point = ValleLia.Math.Point;
using Text = ValleLia.Primitives.Text;
using Circle = ValleLia.Primitives.Circle;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 配線シンボルの置き換えコマンドです。
    /// </summary>
    public partial class ElectricReplace : ElectricCommand
    {
        #region Private method

        /// <summary>
        /// 配線の分割線を作成するための高さを返します。
        /// </summary>
        /// <param name="info">配線情報</param>
        /// <returns>配線の分割線を作成するための高さ</returns>
        private double GetConstructDivisionHeight(ElectricWireInfo info)
        {
            // Starts at zero; in the floor-height branch GetFloorHeight fills it through ref, and
            // the other branch overwrites it.
            double height = 0;

            // 配線系列
            ArticleMarkInfo mInfo = info.MarkInfo;
            // With the floor height type, the result is a floor height minus the division's
            // FloorHeight. Any other type takes the division's fixed Height unchanged.
            if (ConstructDivisionSetting.Infos[mInfo.ConstructionID].Type == ConstructDivisionInfo.HeightType.FloorHeightType)
            {
                int floorIndex = FloorHeightSetting.CurrentFloorNo;
                // If a floor exists above the current one (index + 1 < count), the current floor's
                // height is read. Otherwise the height of the floor named at index - 1 is read.
                // With three floors and current index 2, the floor at index 1 is used.
                if (floorIndex + 1 < FloorHeightSetting.FloorCount)
                {
                    FloorHeightSetting.GetFloorHeight(
                        FloorHeightSetting.CurrentFloorName,
                        ref height);
                }
                else
                {
                    FloorHeightSetting.GetFloorHeight(
                        FloorHeightSetting.get_FloorName(floorIndex - 1),
                        ref height);
                }
                ArticleMarkInfo mInfo1 = info.MarkInfo;
                // For example, a floor height of 3000 and a FloorHeight of 500 give 2500.
                height -= ConstructDivisionSetting.Infos[mInfo1.ConstructionID].FloorHeight;
            }
            else
            {
                ArticleMarkInfo mInfo1 = info.MarkInfo;
                height = ConstructDivisionSetting.Infos[mInfo1.ConstructionID].Height;
            }

            // GC.KeepAlive keeps this instance reachable until this point, so it cannot be
            // collected while the settings calls above are running.
            GC.KeepAlive(this);

            return height;
        }

        /// <summary>
        /// 配線のシンボル記号テンプレート情報を作成します。
        /// </summary>
        /// <param name="entitiesOfSymbolList">配線情報エンティティグループ</param>
        /// <returns>配線のシンボル記号テンプレート情報</returns>
        private List<ElectricSymbolTemplateInfo> CreateElectricSymbolTemplateInfos(List<GroupingEntitiesForSymbol> entitiesOfSymbolList)
        {
            List<ElectricSymbolTemplateInfo> templateInfos;

            templateInfos = new List<ElectricSymbolTemplateInfo>();

            // Template IDs are decimal strings counting up in creation order: the first new
            // template gets "100", the next "101", and so on.
            uint templateIDNo = 100;
            foreach (var ents in entitiesOfSymbolList)
            {
                // 同一ジオメトリを検索
                ElectricSymbolTemplateInfo templateInfo = null;
                // A group matches an existing template only if its primitive count and
                // matching-angle count both equal the template's, and if, for one of its angles,
                // every rotated primitive pairs with a distinct template primitive.
                foreach (ElectricSymbolTemplateInfo tinfo in templateInfos)
                {
                    int primitiveCount = tinfo.PrimitiveList.Count;

                    // プリミティブ数をチェック
                    if (ents.PrimitiveList.Count != primitiveCount)
                    {
                        continue;
                    }

                    // 角度数をチェック
                    if (ents.MachingAngles.Count != tinfo.MachingAngleCount)
                    {
                        continue;
                    }

                    // 全回転角度に対する同一判定
                    bool isFind = false;
                    // Angles are tried in list order, and the first angle that matches ends the
                    // search for this template.
                    for (int i = 0; i < ents.MachingAngles.Count; i++)
                    {
                        // 回転行列
                        Matrix matrix1 = Matrix.RotationV(viewport.Normal, -ents.MachingAngles[i]);

                        // 回転したプリミティブリスト
                        PrimitiveList bPrimitives = new PrimitiveList();
                        foreach (Primitive prim in ents.PrimitiveList)
                        {
                            Primitive p2 = prim.Clone();
                            p2.Rotate(matrix1);
                            bPrimitives.Add(p2);
                        }

                        // プリミティブ数分の長さの確認用リストを作る
                        bool[] checkList = new bool[tinfo.PrimitiveList.Count];

                        // 回転したプリミティブをテンプレートのプリミティブと比較する。
                        int rCount = 0;
                        // A group with no primitives counts as a match at once, because there is
                        // nothing to compare.
                        if (bPrimitives.Count == 0)
                        {
                            isFind = true;
                        }
                        // Each rotated primitive takes the first unclaimed template primitive that
                        // IsNear accepts within the 0.001 and ErrorRange tolerances. checkList
                        // stops one template primitive from being claimed twice. If one rotated
                        // primitive finds no partner, the loop ends and this angle fails.
                        while (rCount < bPrimitives.Count)
                        {
                            int j = 0;
                            while (j < tinfo.PrimitiveList.Count)
                            {
                                if (!checkList[j])
                                {
                                    PrimitiveList aPrimitives = tinfo.PrimitiveList;
                                    if (bPrimitives[rCount].IsNear(aPrimitives[j], 0.001d, ErrorRange, 0.001d))
                                    {
                                        break;
                                    }
                                }
                                j++;
                            }
                            // j stopping below the count means a partner was found before the
                            // inner loop ran out.
                            if (j < tinfo.PrimitiveList.Count)
                            {
                                checkList[j] = true;
                                rCount++;
                                if (rCount >= bPrimitives.Count)
                                {
                                    isFind = true;
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        // この角度で一致した
                        if (isFind)
                        {
                            // 既登録された要素から角度を除外する
                            Matrix mt1 = matrix1.Inverse();
                            // The group's Matrix becomes the inverse of the back-rotation, that
                            // is, a rotation by the matched angle. CreateElectricSymbols later
                            // uses it to orient this group's entity.
                            ents.Matrix = mt1;
                            break;
                        }
                    }
                    if (isFind)
                    {
                        templateInfo = tinfo;
                        break;
                    }
                }

                // 新規に登録する
                if (templateInfo == null)
                {
                    templateInfo = new ElectricSymbolTemplateInfo();
                    // The post-increment assigns the current number and then advances the counter
                    // for the next new template.
                    templateInfo.ID = templateIDNo++.ToString();

                    templateInfo.EntityIDs = ents.EntityIDs.Clone();
                    // The group must carry at least one matching angle here. Its first angle
                    // becomes the template's reference angle and is used both for the stored
                    // primitives and, later, to undo that angle on every member's entity.
                    templateInfo.MachingAngle = ents.MachingAngles[0];
                    templateInfo.MachingAngleCount = ents.MachingAngles.Count;
                    templateInfo.GroupingEntitiesList.Add(ents);

                    // シンボル記号を生成する
                    templateInfo.PrimitiveList = new PrimitiveList();
                    // The template's primitives are stored in the unrotated orientation, so later
                    // groups rotated back by their own angles can be compared against them
                    // directly.
                    Matrix matrix1 = Matrix.RotationV(viewport.Normal, -templateInfo.MachingAngle);
                    foreach (Primitive prim in ents.PrimitiveList)
                    {
                        Primitive p2 = prim.Clone();
                        p2.Rotate(matrix1);
                        templateInfo.PrimitiveList.Add(p2);
                    }

                    // 座標系を元に戻す
                    Matrix mt1 = matrix1.Inverse();
                    ents.Matrix = mt1;

                    // A new template gets an empty name, is enabled, uses bottom alignment and a
                    // zero height. Its RotateAngle is the negative of the base alignment angle
                    // measured on the group's original primitives.
                    ElectricSymbolTemplateSetting setting = new ElectricSymbolTemplateSetting();
                    setting.Name = "";
                    setting.Enabled = true;
                    setting.Aligment = ValleLia.Drawing.Text.Alignment.Bottom;
                    setting.Height = 0.0d;
                    setting.RotateAngle = -GetBaseAlignmentAngle(ents.PrimitiveList);
                    templateInfo.Setting = setting;

                    templateInfos.Add(templateInfo);
                }
                else
                {
                    templateInfo.GroupingEntitiesList.Add(ents);
                }

                // 文字列置換
                if (ents.ReplacementTextGroupingEntitiesList != null)
                {
                    // Each replacement text is recorded as true only when it is not yet a key. An
                    // existing entry keeps its value, so a text already marked false stays false.
                    foreach (var tents in ents.ReplacementTextGroupingEntitiesList)
                    {
                        //おそらく本来はありえないが if文を追加
                        if (!templateInfo.CheckedReplacementTexts.ContainsKey(tents.SymbolReplacementText))
                        {
                            templateInfo.CheckedReplacementTexts[tents.SymbolReplacementText] = true;
                        }
                    }
                }
            }

            // Keeps this instance alive until the template list is complete.
            GC.KeepAlive(this);

            return templateInfos;
        }

        /// <summary>
        /// シンボル記号テンプレートのシンボル記号部品を作成します。
        /// </summary>
        /// <param name="templateInfos">シンボル記号テンプレート群</param>
        private void CreateElectricSymbolPartsItems(
            List<ElectricSymbolTemplateInfo> templateInfos
            )
        {
            // 用紙との相対マトリックス
            Matrix transMatrix = this.viewport.ToPaperMatrix;

            transMatrix = Matrix.Identity * transMatrix;

            // 記号化の逆変換用マトリックス
            double symbolScale = 1.0d / 
                         (SymbolRatioByViewScale.GetDefaultSymbolRatio(
                                        1.0d / this.viewport.TransformScale));

            foreach (ElectricSymbolTemplateInfo templateInfo in templateInfos)
            {
                // Templates without groups get no PartsItem or PaperBox. CreateElectricSymbols
                // only walks GroupingEntitiesList, so it never reads them for these templates.
                if (templateInfo.GroupingEntitiesList.Count == 0)
                {
                    continue;
                }

                // The area box starts with zero size at the origin. PrimitiveRegist widens it through
                // ref. Each template starts with its own box.
                Box areaBox = new Box();
                areaBox.Center = Point.Empty;
                areaBox.Vector = Point.XVector;
                areaBox.Normal = Point.ZVector;
                areaBox.Width = 0.0d;
                areaBox.Height = 0.0d;

                // 部品項目
                Dictionary<string, Part> parts = new Dictionary<string, Part>();
                // Running part number that PrimitiveRegist advances through ref as it adds parts
                // to the dictionary.
                int no = 0;

                PrimitiveList primitiveDest = new PrimitiveList();

                // Template primitives are rotated first by the matching angle, back to the first
                // group's orientation, and then by the setting's RotateAngle, which by default
                // cancels the base alignment angle.
                Matrix machTransAngle = Matrix.RotationV(
                                                    viewport.Normal, 
                                                    templateInfo.MachingAngle);
                Matrix settingTransAngle = Matrix.RotationV(
                                                    viewport.Normal,
                                                    templateInfo.Setting.RotateAngle);
                PointArray jointPoints = new PointArray();
                Box jointBoundingBox = new Box();
                // The first non-text primitive's box replaces jointBoundingBox outright, and later
                // ones widen it point by point. If every primitive is text, the box keeps only the
                // Vector and Normal set here.
                bool isFirstJointBoundingBox = true;

                jointBoundingBox.Vector = viewport.Vector;
                jointBoundingBox.Normal = viewport.Normal;
                foreach (Primitive tprim in templateInfo.PrimitiveList)
                {
                    Primitive prim = tprim.Clone();

                    prim.Rotate(machTransAngle);
                    prim.Rotate(settingTransAngle);
                    if (prim.GetType() == typeof(Circle))
                    {
                        Circle c = (Circle)prim;
                        // A circle lying in the view plane has its Vector reset to the viewport's,
                        // so its edge points follow the view axes.
                        if (c.Shape.Normal.IsParallel(viewport.Normal))
                        {
                            c.Shape.Vector = viewport.Vector;
                        }
                    }
                    // Text is left out of the joint box, so label size does not shift the joint
                    // points.
                    if (prim.GetType() != typeof(Text))
                    {
                        Box bbox = prim.GetBoundingBox();
                        PointArray bp = bbox.GetEdges();
                        if (isFirstJointBoundingBox)
                        {
                            jointBoundingBox = bbox;
                            isFirstJointBoundingBox = false;
                        }
                        else
                        {
                            foreach (Point p in bp)
                            {
                                jointBoundingBox.ExpandArea(p);
                            }
                        }
                    }
                    if (prim.GetType() == typeof(Circle))
                    {
                        Circle c = (Circle)prim;
                        // The circle's edge points and centre become joint points for snapping.
                        jointPoints.Add(c.Shape.Edges);
                        jointPoints.Add(c.Shape.Center);
                    }
                    primitiveDest.Add(prim);
                }
                // 記号用境界四辺の端点を補助位置合わせ点に追加する
                Point horizontalLeft = jointBoundingBox.get_PlaneCenter(2);
                jointPoints.Add(horizontalLeft);
                Point rightHorizontal = jointBoundingBox.get_PlaneCenter(3);
                jointPoints.Add(rightHorizontal);
                Point topVertical = jointBoundingBox.get_PlaneCenter(4);
                jointPoints.Add(topVertical);
                Point bottomVertical = jointBoundingBox.get_PlaneCenter(5);
                jointPoints.Add(bottomVertical);

                // 補助点印を追加する
                foreach (Point p in jointPoints)
                {
                    // Each joint point becomes a point-only mark with pen colour 1 in the same
                    // list as the drawing.
                    ValleLia.Primitives.Point point = new ValleLia.Primitives.Point();
                    point.PenColor = 1;
                    point.Location = p;
                    point.Type = PointMark.Type.PointOnly;
                    primitiveDest.Add(point);
                }

                // 登録用に再度記号領域を求める
                Box baseBox = new Box();

                // The area is measured again over every non-text primitive, now including the
                // joint marks. Unlike the joint box, it is grown from a new Box by each edge
                // point.
                baseBox.Vector = Point.XVector;
                baseBox.Normal = Point.ZVector;
                foreach (Primitive prim in primitiveDest)
                {
                    if (prim.GetType() == typeof(Text))
                    {
                        continue;
                    }
                    Box bbox = prim.GetBoundingBox();
                    foreach (Point p in bbox.GetEdges())
                    {
                        baseBox.ExpandArea(p);
                    }
                }

                // 文字位置合わせによる移動を行う
                Point alingmentMove = Point.Empty;
                string alignmentHeadName = templateInfo.Setting.Aligment.ToString();

                // The alignment is read from the enum name. A Left or Right prefix shifts by half
                // the width, and a Top or Bottom suffix by half the height. With Bottom and
                // a height of 10, the move is Y = +5.
                if (alignmentHeadName.StartsWith("Left"))
                {
                    alingmentMove.X = baseBox.Width * 0.5d;
                }
                else if (alignmentHeadName.StartsWith("Right"))
                {
                    alingmentMove.X = -baseBox.Width * 0.5d;
                }

                if (alignmentHeadName.EndsWith("Top"))
                {
                    alingmentMove.Y = -baseBox.Height * 0.5d;
                }
                else if (alignmentHeadName.EndsWith("Bottom"))
                {
                    alingmentMove.Y = baseBox.Height * 0.5d;
                }

                // A centred alignment leaves the move empty, and nothing is shifted. Otherwise
                // every primitive, marks included, moves by the same vector.
                if (!alingmentMove.IsEmpty())
                {
                    foreach (Primitive prim in primitiveDest)
                    {
                        prim.Move(alingmentMove);
                    }
                }

                // シンボル基準基点マークを追加する
                ValleLia.Primitives.Point point1 = new ValleLia.Primitives.Point();
                // The base point mark is added after the alignment move, so it is not shifted with
                // the rest of the drawing.
                point1.PenColor = 1;
                point1.Type = PointMark.Type.PointOnly;
                primitiveDest.Add(point1);

                // 近接点マーキング
                ReduceNearConnectPoints(primitiveDest);


                // 基準位置合わせオフセットを記録する
                templateInfo.AlignmentOffsetX = -alingmentMove.X;
                // The offsets are stored negated. With Bottom alignment and a height of 10,
                // AlignmentOffsetY is -5. CreateElectricSymbols applies them to each entity's base
                // point and to replacement texts to undo the shift.
                templateInfo.AlignmentOffsetY = -alingmentMove.Y;

                // プリミティブリストを部品項目に登録する
                Point origin = Point.Empty;
                // PrimitiveRegist fills parts, advances no and widens areaBox through ref, using
                // the paper matrix and a scale that is the reciprocal of the default symbol ratio
                // for the view scale.
                PrimitiveRegist(
                            parts, ref no,
                            primitiveDest,
                            this.viewport,
                            origin,
                            transMatrix,
                            symbolScale,
                            ref areaBox,
                            false);

                // 新しい部品設計シンボルを記号から作り出す
                string symbolFullID = GUID.NewID;

                // The symbol ID is prefixed with the tree language name, unless the language is
                // JP, whose IDs go unprefixed as the parts IDs do.
                if (Application.SpotPartsTreeLanguage != SpotPartsTreeLanguage.JP)
                {
                    // The resulting ID takes the form "<language>-<guid>".
                    symbolFullID = Application.SpotPartsTreeLanguage.ToString() 
                                + "-"
                                + symbolFullID;
                }
                // The second GUID.NewID is a separate value from the one in symbolFullID.
                PartsItem newItem
                = base.Database.CachePartsSheets.CreateUserDesignSymbol(symbolFullID, GUID.NewID);

                // データベースの参照切れ対策
                newItem.Parts = parts;

                // 属性を置き換える
                newItem.SingleBaseScale = this.viewport.Scale;
                // The parts item is in paper mode exactly when the command is not in model mode.
                newItem.SinglePaperMode = !this.isModelMode;

                // 属性を記録する
                string aligmentInfo;
                // The 記号縮尺 property records the mode as a label: 実寸 in model mode and 用紙
                // otherwise.
                if (this.isModelMode)
                {
                    aligmentInfo = "実寸";
                }
                else
                {
                    aligmentInfo = "用紙";
                }
                newItem.PropertyDatasReferrer.SetValue("記号縮尺", aligmentInfo);
                // The symbol size is the larger of the registered area's width and height; a 12 by
                // 8 area gives 12. The three axes are also stored separately.
                double maximumSize = System.Math.Max(areaBox.Width, areaBox.Height);
                newItem.PropertyDatasReferrer.SetValue("記号サイズ", maximumSize.ToString());
                double width = areaBox.Width;
                newItem.PropertyDatasReferrer.SetValue("SymbolSizeX", width.ToString());
                double height = areaBox.Height;
                newItem.PropertyDatasReferrer.SetValue("SymbolSizeY", height.ToString());
                double depth = areaBox.Depth;
                newItem.PropertyDatasReferrer.SetValue("SymbolSizeZ", depth.ToString());

                // Electrical values start as zero, empty or false, and the aggregate group fields
                // file the item under electrical equipment.
                newItem.PropertyDatasReferrer.SetData("ElExtraLength", "0", null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("ElLoadCapacityKW", "0", null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("ElLoadCapacityVA", "0", null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("UseElLoadCapacityW", false.ToString(), null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("UseElLoadCapacityKVA", false.ToString(), null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("ElPhase", "", null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("ElVoltage", "0", null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("ElOpeRatedCurrent", "0", null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("ElOpeMaxCurrent", "0", null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("ElConstructionSection", "", null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("ElStartMethod", "", null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("MoveWithWire", false.ToString(), null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("IsAutoOffsetForElectricWire", false.ToString(), null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("IsDiffuserMark", false.ToString(), null, PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("AggregateGroup1", "Electric equipment", "", PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("AggregateGroup2", "Electric equipment", "", PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("AggregateGroup3", "", "", PartsDataTypes.PartsDataType);
                newItem.PropertyDatasReferrer.SetData("AggregateGroupKey", "ElectricalAppliances", "", PartsDataTypes.PartsDataType);
                var na =  "";
                newItem.PropertyDatasReferrer.SetData("備考", "", na, PartsDataTypes.PartsDataTextType);
                // The parts item and paper box are stored on the template for
                // CreateElectricSymbols to read.
                templateInfo.PartsItem = newItem;
                templateInfo.PaperBox = areaBox;

                // 新規部品を記憶する
                base.AddPartsItemToTemporary(newItem.FullID + "\\" + newItem.SheetRevisionID);
            }

            // Keeps this instance alive until all parts items are registered.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// シンボル記号テンプレートから配線シンボルエンティティを作成します。
        /// </summary>
        /// <param name="templateInfos">シンボル記号テンプレート群</param>
        /// <returns>配線シンボルエンティティ群</returns>
        private DbEntities CreateElectricSymbols(
            List<ElectricSymbolTemplateInfo> templateInfos)
        {
            // 部品アイテム用ダミー
            PartsItem dummyItem = base.CachePartsSheets.GetPartsItem(PartsID.GetDummyPartsID().FullID);

            // 消去対象ID
            HashSet<uint> eraseIDs = new HashSet<uint>();

            // 場所取得
            DbEntities ents = new DbEntities();
            // The progress dialog steps once per enabled template, because disabled templates
            // continue before reaching it.
            foreach (ElectricSymbolTemplateInfo templateInfo in templateInfos)
            {
                // 無効ならば作らない
                if (!templateInfo.Setting.Enabled)
                {
                    continue;
                }

                // Each group of the template yields exactly one machine entity.
                foreach (GroupingEntitiesForSymbol gEntities in templateInfo.GroupingEntitiesList)
                {
                    // アライメント情報
                    PartsAlignmentInfo alignnment = new PartsAlignmentInfo();
                    alignnment.Scale = 1.0d;

                    // The group's Matrix turns the axes to the group's matched angle. The
                    // template's matching angle and RotateAngle are then removed, so the net turn
                    // is group angle minus template angle minus RotateAngle. A group at 90 in a
                    // template at 90 with a RotateAngle of 0 ends at 0.
                    Point xs = Point.XVector * gEntities.Matrix;
                    alignnment.Vector = xs;

                    Point zs = Point.ZVector * gEntities.Matrix;
                    alignnment.Normal = zs;

                    // テンプレートでの配線角度取り消し
                    Matrix matrix1 = Matrix.RotationV(viewport.Normal, -templateInfo.MachingAngle);
                    alignnment.Vector *= matrix1;
                    alignnment.Normal *= matrix1;

                    // シンボル記号の回転を取り消す
                    Matrix matrix2 = Matrix.RotationV(viewport.Normal, -templateInfo.Setting.RotateAngle);
                    alignnment.Vector *= matrix2;
                    alignnment.Normal *= matrix2;

                    // プロパティ
                    PartsDatas partsDatas = templateInfo.PartsItem.GetDesignSymbolPartsProperties(dummyItem);

                    // エンティティを作る
                    var equip = (Entities.Facility.Machine)CreateEntity(typeof (Entities.Facility.Machine));

                    // 配線の属しているレイヤーを反映する
                    equip.LayerID = gEntities.LayerID;

                    // 配置情報をセットする
                    equip.PartsAlignmentInfo = alignnment;

                    // 基準点を設定する
                    Point height = Point.ZVector * templateInfo.Setting.Height;
                    // The base point is the group's base point raised along Z by the setting's
                    // Height.
                    Point bias = gEntities.BasePoint + height;

                    equip.BasePoint = bias;

                    // 基準点を修正する
                    Point xmove = equip.Vector * templateInfo.AlignmentOffsetX;
                    Point ymove = equip.YVector * templateInfo.AlignmentOffsetY;
                    Point totalMove = xmove + ymove;
                    
                    // The alignment offsets are applied along the entity's own X and Y vectors, so
                    // the shift made while building the symbol is undone in the entity's
                    // orientation.
                    Point basePoint = equip.BasePoint + totalMove;
                    
                    equip.BasePoint = basePoint;

                    // 分解なし
                    equip.Single = true;

                    // プロパティを設定する
                    equip.SetPropertiesCache(partsDatas);

                    // ダミー闇状態でシンボルを登録する
                    equip.EntityTypeName = "Facility.Machine.Dummy";
                    // The entity carries the dummy parts ID and the dummy type name. Its drawing
                    // comes from the design symbol parts item referenced just below.
                    equip.SetPartsID(dummyItem.PartsID, dummyItem.SheetRevisionID);

                    // シンボル記号の場所を教える
                    equip.DesignSymbolPartsID = templateInfo.PartsItem.FullID;
                    equip.DesignSymbolPartsRevID = templateInfo.PartsItem.SheetRevisionID;

                    // シンボル記号の名称を変更する
                    equip.SetPropertyValue("名称", templateInfo.Setting.Name, "", PartsDataTypes.PartsDataTextType);

                    // 型番
                    string no = "";
                    // The model number is set to an empty value and an empty display value.
                    equip.SetPropertyValue("型番", no, no, PartsDataTypes.PartsDataTextType);

                    // 部品番号
                    equip.PartsCode = "";


                    // 文字列置換付与を行う
                    foreach (GroupingEntities repGEntities in gEntities.ReplacementTextGroupingEntitiesList)
                    {
                        // A replacement text is attached only if its group is flagged as a symbol
                        // replacement text and the template maps that text to true. A text missing
                        // from the map counts as false.
                        if (!repGEntities.IsSymbolReplacementText)
                        {
                            continue;
                        }

                        bool isCombineText = true;

                        //おそらく本来はありえないが if文を追加
                        if (!templateInfo.CheckedReplacementTexts.TryGetValue(repGEntities.SymbolReplacementText, out isCombineText))
                        {
                            isCombineText = false;
                        }

                        if (!isCombineText)
                        {
                            continue;
                        }

                        // 基準点をずらして追加する
                        Point delta = repGEntities.BasePoint - gEntities.BasePoint;
                        foreach (Primitive prim in repGEntities.PrimitiveList)
                        {
                            if (typeof (Text).IsInstanceOfType(prim))
                            {
                                // カレント文字列
                                var text = (Text)prim.Clone();

                                // The text is moved by the offset between its group's base point
                                // and the symbol group's base point. It is then rotated by the
                                // inverse of the group matrix into the symbol's local orientation
                                // and shifted opposite the alignment offsets.
                                text.Move(delta);
                                var matirx3 = gEntities.Matrix.Inverse();
                                text.Rotate(matirx3);

                                // テンプレート側の文字列を消去することと表示文字列を取り消す移動
                                Point move2 = -Point.XVector * templateInfo.AlignmentOffsetX;
                                text.Move(move2);
                                Point move3 = -Point.YVector * templateInfo.AlignmentOffsetY;
                                text.Move(move3);

                                // スタイルを初期化する
                                text.SetPenColor(0);
                                // Pen colour, width and pattern are all reset to 0 before the text
                                // joins the symbol.
                                text.SetPenWidth(0);

                                // カレント文字列のスタイルを初期化する
                                text.SetPenPattern(0);


                                // 記号の部品記号部分に文字記号を追加する
                                equip.AddSymbolSubScript(text);

                                // 標準縮尺を適用する
                                equip.InitializeStandardScale(1.0d);

                            }
                        }

                        // 記号化によって不要となる配線／文字列を消去する
                        foreach (uint id in repGEntities.EntityIDs)
                        {
                            // 消去済
                            if (eraseIDs.Contains(id))
                            {
                                continue;
                            }

                            // 消去記録
                            DbEntity entity = this.FindEntity(id);
                            // eraseIDs makes sure each ID is deleted at most once, even when it
                            // appears in several groups or in both lists. IDs whose entity cannot
                            // be found are skipped and not recorded.
                            if (entity != null)
                            {
                                entity.Delete();
                                eraseIDs.Add(id);
                            }
                        }
                    }
                    // 記号化によって不要となる配線を消去する
                    foreach (uint id in gEntities.EntityIDs)
                    {
                        // 消去済
                        if (eraseIDs.Contains(id))
                        {
                            continue;
                        }

                        // 消去記録
                        DbEntity entity = this.FindEntity(id);
                        if (entity != null)
                        {
                            entity.Delete();
                            eraseIDs.Add(id);
                        }
                    }

                    // The source entities are already deleted at this point, so the returned
                    // collection holds only the new machine entities.
                    ents.Add(equip);
                }

                // 進捗を更新
                progressDialog.Step();
            }

            // Keeps this instance alive until every entity has been created and the source
            // entities deleted.
            GC.KeepAlive(this);

            return ents;
        }

        #endregion Private method

    }
}
