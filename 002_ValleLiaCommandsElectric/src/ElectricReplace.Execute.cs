/*
 * Replaces grouped drawing entities with electric wire entities and symbols, after the user
 * confirms article marks in a dialog. Execute drives the run: it builds wire infos for each wire
 * group, loops the mark dialog until it is confirmed or cancelled, and then creates symbols and
 * wires and deletes the source entities. It then connects the wires to symbols and applies
 * hidden-line handling. CreateElectricWires turns one group's wire infos into ElectricWire
 * entities. HiddenLineWires uses a dictionary keyed by new wire ID to check each wire's automatic
 * hidden-line points against its group's hidden-mark primitives. GetBaseAngles and
 * GetBaseAlignmentAngle derive reference angles from a primitive list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Primitives.Line;
using Arc = ValleLia.Primitives.Arc;
using Polyline = ValleLia.Primitives.Polyline;
using Lines = ValleLia.Primitives.Lines;
using Calc = ValleLia.Math.Calc;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Electric
{
    /// <summary>
    /// 電気記号の置換えを行います
    /// </summary>
    public partial class ElectricReplace : ElectricCommand
    {
        //コマンド開始
        private bool Execute()
        {
            // The field is filled from the drawing's setting entity only while it is still null,
            // so a value already held by this command is kept.
            var articleMarkSetting = FindEntity(typeof(Entities.Facility.ArticleMarkSetting)) as Entities.Facility.ArticleMarkSetting;
            if (this.articleMarkSetting == null && articleMarkSetting != null)
            {
                this.articleMarkSetting = articleMarkSetting.Get();
            }

            // Repaints the main form before disabling it, so the screen is current while input
            // stays blocked for the rest of the command.
            Application.MainForm.Update();
            Application.MainForm.Enabled = false;
            // Collects every wire entity created below; it supplies the wire count, feeds
            // ConnectToSymbols and HiddenLineWires, and is used to tell new wires from existing
            // ones.
            var electricWire = new DbEntities();
            // Maps each new wire entity ID to the hidden-mark primitives of the group it was built
            // from, for use in HiddenLineWires.
            var hiddenMarkPrimitivesDic = new Dictionary<uint, List<Primitive>>();
            CreateElectricSymbolPartsItems(electricSymbolTemplateInfos);

            var articleMarkInfos = new List<ArticleMarkInfo>();
            // Every group gets its wire infos here, and SetArticleMarkID receives the shared
            // articleMarkInfos list, which is what the mark dialog is built from.
            foreach (var wireEntitie in entitiesOfWireList)
            {
                var electricWireInfos = CreateElectricWireInfos(wireEntitie);
                // If the group's list stays empty, CreateElectricWires later returns null for it
                // and the group's source entities are not deleted.
                if (electricWireInfos != null)
                {
                    wireEntitie.ElectricWireInfos.AddRange(electricWireInfos);
                    SetArticleMarkID(wireEntitie.ElectricWireInfos, articleMarkInfos);
                }
            }

            var dic = articleMarkExchange;
            var dialogArticleMark = new ElectricReplaceArticleMarkDialog(articleMarkInfos, ArticleMarkSetting,
                ConstructDivisionSetting, Patterns, dic);
            // The same key is used to read and to save the dialog size, so the size carries over
            // between runs.
            var dialogID = @"ElectricReplace.ArticleMarkDialogSize";
            Parameters.GetWindowSize(dialogID, dialogArticleMark);

            var bArticleMarkOK = false;
            // OK is returned both for a final confirmation and after the setting button is
            // pressed; the loop tells them apart through SettingClicked.
            if (Application.ModalDialog.Show(dialogArticleMark) == DialogResult.OK)
            {
                // Each pass saves the dialog size, then either applies the marks and leaves, or
                // opens the setting dialog and shows the mark dialog again; cancelling the reshown
                // dialog leaves bArticleMarkOK false.
                while (true)
                {
                    dialogID = @"ElectricReplace.ArticleMarkDialogSize";
                    Parameters.SetWindowSize(dialogID, dialogArticleMark);

                    if (!dialogArticleMark.SettingClicked)
                    {
                        // This is the only place bArticleMarkOK becomes true, so marks and heights
                        // are written into the wire groups before any entity is created.
                        SetArticleMarkInfo(entitiesOfWireList, this.articleMarkExchange);
                        SetHeight(entitiesOfWireList);
                        bArticleMarkOK = true;
                        break;
                    }

                    // selectIndex stays -1 when no row is being edited; the two IDs start at 0,
                    // are filled by the dialog and may be changed by the setting dialog through
                    // ref.
                    int selectIndex = -1;
                    uint articleID = 0, constructionID = 0;
                    dialogArticleMark.GetEditArticleID(ref selectIndex, ref articleID, ref constructionID);
                    if (ArticleMarkSettingConfigure(Application.MainForm, ref articleID, ref constructionID, true) == DialogResult.OK)
                    {
                        // After the setting dialog is confirmed, the mark dialog receives the
                        // updated setting, and the edited row is reopened with the possibly
                        // changed construction ID when a row was selected.
                        dialogArticleMark.SetArticleMarkSetting(ArticleMarkSetting.Clone());
                        if (selectIndex >= 0)
                        {
                            dialogArticleMark.SetShowEditDialog(selectIndex, constructionID);
                        }
                    }

                    // Must be reset before the dialog is reshown, otherwise the next OK would
                    // again be read as a setting request and loop back into the setting dialog.
                    dialogArticleMark.SettingClicked = false;
                    if (Application.ModalDialog.Show(dialogArticleMark) != DialogResult.OK)
                    {
                        break;
                    }
                }
            }

            // Saved again here so the size is also stored when the dialog was cancelled on its
            // first showing.
            dialogID = @"ElectricReplace.ArticleMarkDialogSize";
            Parameters.SetWindowSize(dialogID, dialogArticleMark);
            // On cancel, nothing has been created or deleted yet; the form is re-enabled and false
            // is returned.
            if (bArticleMarkOK == false)
            {
                Application.MainForm.Enabled = true;
                return false;
            }

            // The progress dialog stays open after Execute returns, and its Closed event goes to
            // ProgressDialogClosed.
            progressDialog = new ElectricReplaceProgressDialog();
            progressDialog.Closed += ProgressDialogClosed;
            progressDialog.Show(Application.MainForm);
            progressDialog.Update();

            int wireCount = entitiesOfWireList.Count;
            // One step per template plus one per wire group; for example, 3 templates and 5 groups
            // give 8. The wire loop below steps once for each group.
            int progressCount = electricSymbolTemplateInfos.Count + wireCount;
            progressDialog.StartProgressExchange(progressCount);

            // Symbols are created before the wires, so both sets exist when ConnectToSymbols runs.
            var electricSymbols = CreateElectricSymbols(electricSymbolTemplateInfos);
            foreach (var entitiesOfWire in entitiesOfWireList)
            {
                var dbEntities = CreateElectricWires(entitiesOfWire);
                if (dbEntities != null)
                {
                    foreach (DbEntity dbEntity in dbEntities)
                    {
                        // Every wire built from one group is keyed to that group's single
                        // hidden-mark list, so a split wire shares it.
                        hiddenMarkPrimitivesDic[dbEntity.ID] = entitiesOfWire.HiddenMarkPrimitives;
                    }

                    electricWire.Add(dbEntities);
	
                    // Source entities are deleted only for groups that produced wires; IDs that no
                    // longer resolve to an entity are skipped.
                    foreach (var id in entitiesOfWire.EntityIDs)
                    {
                        var entity = FindEntity(id);
                        if (entity != null)
                        {
                            entity.Delete();
                        }
                    }

                    // Text entities grouped for replacement with the wire are deleted along with
                    // it, using the same null check.
                    if (entitiesOfWire.ReplacementTextGroupingEntitiesList != null)
                    {
                        foreach (var groupingEntitiesList in entitiesOfWire
                            .ReplacementTextGroupingEntitiesList)
                        {
                            foreach (var id in groupingEntitiesList.EntityIDs)
                            {
                                {
                                    var entity = FindEntity(id);
                                    if (entity != null)
                                    {
                                        entity.Delete();
                                    }
                                }
                            }
                        }
                    }
                }

                // Stepped for every group, including groups that produced nothing, so the bar
                // advances once per group whatever the outcome.
                progressDialog.Step();
            }

            progressDialog.EndProgress();

            //プログレスにシンボル数をセットする
            progressDialog.SetSymbolCount(electricSymbols.Count);
            //プログレスに配線数をセットする
            progressDialog.SetWireCount(electricWire.Count);

            // Connection runs on the new wires before hidden-line processing.
            ConnectToSymbols(electricWire, electricSymbols);
            HiddenLineWires(electricWire, hiddenMarkPrimitivesDic);

            // Existing wires of all three wire types are gathered, and the Contains check on ID
            // leaves out the wires created in this run, so only older wires are redrawn.
            var WireEntities = FindEntities(typeof(ElectricWire));
            WireEntities.Add(FindEntities(typeof(ElWireOfFreeType)));
            WireEntities.Add(FindEntities(typeof(ElWireOfRegularType)));
            foreach (var entity in WireEntities.Values)
            {
                if (!electricWire.Contains(entity.ID))
                {
                    entity.UpdateDrawEntity();
                }
            }

            // Pending entity updates are flushed once, after all creation, deletion and redraw
            // calls.
            FlushUpdateEntities();

            SelectItem = null;
            // The progress dialog is left open with its OK button shown for the user to close it.
            progressDialog.VisibleOKButtun();

            return true;
        }



        /// <summary>
        /// Returns the distinct XY angles of the longest line segments, falling back to the
        /// largest-radius arcs only when no line segment was found; a null list gives an empty
        /// result. Standalone lines, polyline segments and members of Lines all compete in one pool
        /// for the maximum length.
        /// </summary>
        private List<double> GetBaseAngles(PrimitiveList primitiveList)
        {
            List<double> resultAngle = new List<double>();
            if (primitiveList == null)
            {
                return resultAngle;
            }

            var linePrimitives = new List<Line>();
            // maxLength starts at 0, so zero-length segments count as near the maximum and are
            // collected until a longer segment clears the list.
            double maxLength = 0.0;
            var arcPrimitives = new List<Arc>();
            double maxRadius = 0.0;
            foreach (var primitive in primitiveList)
            {
                if (typeof(Line).IsInstanceOfType(primitive))
                {
                    var line = (Line)primitive;
                    double length = line.Shape.LengthXY();
                    // A length near the current maximum joins the set, a clearly longer one
                    // replaces the whole set, and shorter ones are dropped; for lengths 5, 8, 8
                    // the set becomes [5], then [8], then [8, 8].
                    if (Calc.IsNearValue(length, maxLength))
                    {
                        linePrimitives.Add(line);
                    }
                    else if (maxLength < length)
                    {
                        maxLength = length;
                        linePrimitives.Clear();
                        linePrimitives.Add(line);
                    }
                }
                else if (typeof(Arc).IsInstanceOfType(primitive))
                {
                    var arc = (Arc)primitive;
                    // Arcs follow the same rule by radius, in a set kept separate from the lines.
                    double radius = arc.Shape.Radius;
                    if (Calc.IsNearValue(radius, maxRadius))
                    {
                        arcPrimitives.Add(arc);
                    }
                    else if (maxRadius < radius)
                    {
                        maxRadius = radius;
                        arcPrimitives.Clear();
                        arcPrimitives.Add(arc);
                    }
                }
                else if (typeof(Polyline).IsInstanceOfType(primitive))
                {
                    var polyline = (Polyline)primitive;
                    // The last point starts no segment, so an open polyline gets no closing
                    // edge; a closed one's closing edge is left out as well.
                    int count = polyline.Points.Count - 1;

                    for (int i = 0; i < count; ++i)
                    {
                        int nextCount = i + 1;
                        nextCount = nextCount == polyline.Points.Count ? 0 : nextCount;
                        // Each polyline edge becomes a temporary Line so it can be measured and
                        // compared with the standalone lines.
                        Line line = new Line();
                        var point = polyline.Points[i];
                        line.Shape.S = point;
                        point = polyline.Points[nextCount];
                        line.Shape.E = point;
                        var length = line.Shape.LengthXY();
                        if (Calc.IsNearValue(length, maxLength))
                        {
                            linePrimitives.Add(line);
                        }
                        else if (maxLength < length)
                        {
                            maxLength = length;
                            linePrimitives.Clear();
                            linePrimitives.Add(line);
                        }
                    }
                }
                else if (typeof(Lines).IsInstanceOfType(primitive))
                {
                    var lines = (Lines)primitive;
                    for (int i = 0; i < lines.Count; ++i)
                    {
                        // Each member of a Lines primitive is taken as its own Line and enters the
                        // same length comparison.
                        var line = lines.GetLinePrimitive(i);
                        var length = line.Shape.LengthXY();
                        if (Calc.IsNearValue(length, maxLength))
                        {
                            linePrimitives.Add(line);
                        }
                        else if (maxLength < length)
                        {
                            maxLength = length;
                            linePrimitives.Clear();
                            linePrimitives.Add(line);
                        }
                    }
                }
            }

            // Any collected line takes priority, so arcs decide the angles only when the list has
            // no line segment at all.
            if (linePrimitives.Count > 0)
            {
                //文字列生成の基準角度の決定をする
                foreach (var line in linePrimitives)
                {
                    var vector = line.Shape.Vector;
                    double angle = vector.AngleXY();
                    bool isFound = false;
                    foreach (var a in resultAngle)
                    {
                        // An angle within ErrorRange of one already kept is dropped, so several
                        // longest segments sharing a direction yield a single entry.
                        if (Calc.IsNearValue(angle, a, ErrorRange))
                        {
                            isFound = true;
                            break;
                        }
                    }

                    if (!isFound)
                    {
                        resultAngle.Add(angle);
                    }
                }
            }
            else if (arcPrimitives.Count > 0)
            {
                foreach (var arc in arcPrimitives)
                {
                    double angle = arc.Shape.Vector.AngleXY();
                    bool isFound = false;
                    foreach (var a in resultAngle)
                    {
                        if (Calc.IsNearValue(angle, a, ErrorRange))
                        {
                            isFound = true;
                            break;
                        }
                    }

                    if (!isFound)
                    {
                        resultAngle.Add(angle);
                    }
                }
            }

            return resultAngle;
        }






        /// <summary>
        /// Sums segment lengths per direction and returns the XY angle of the direction with the
        /// largest total; arcs are ignored and a null list gives 0. For segments of 10 and 6 along
        /// one direction and 12 along another, the first direction totals 16 and wins.
        /// </summary>
        private double GetBaseAlignmentAngle(PrimitiveList primitiveList)
        {
            if (primitiveList == null)
            {
                return 0.0;
            }

            // Each key is the first vector seen for its direction group; later matching vectors
            // add their length under that key rather than creating a new one.
            var dic = new Dictionary<Point, double>();
            foreach (var primitive in primitiveList)
            {
                if (typeof(Line).IsInstanceOfType(primitive))
                {
                    var line = (Line)primitive;
                    var point = line.Shape.Vector;
                    bool isNear = false;
                    foreach (var pt in dic.Keys)
                    {
                        // A valvavan product near plus or minus 1 treats parallel and antiparallel
                        // segments as one direction. This assumes the vectors are unit length, so
                        // both directions sum under the first vector seen.
                        if (Calc.IsNearValue(System.Math.Abs(Point.Valvavan(pt, line.Shape.Vector)), 1.0))
                        {
                            isNear = true;
                            point = pt;
                            break;
                        }
                    }

                    // The segment's length is added to the matched key, or starts a new key
                    // holding its own length.
                    double length = line.Shape.LengthXY();
                    if (isNear)
                    {
                        dic[point] += length;
                    }
                    else
                    {
                        dic[point] = length;
                    }
                }
                else if (typeof(Polyline).IsInstanceOfType(primitive))
                {
                    var polyline = (Polyline)primitive;
                    // Polyline edges are walked the same way as in GetBaseAngles, each built as a
                    // temporary Line for its vector and length.
                    int count = polyline.Points.Count - 1;

                    for (int i = 0; i < count; ++i)
                    {
                        int nextCount = i + 1;
                        nextCount = nextCount == polyline.Points.Count ? 0 : nextCount;
                        Line line = new Line();
                        var point = polyline.Points[i];
                        line.Shape.S = point;
                        point = polyline.Points[nextCount];
                        line.Shape.E = point;
                        var vector = line.Shape.Vector;
                        bool isNear = false;
                        foreach (var pt in dic.Keys)
                        {
                            if (Calc.IsNearValue(System.Math.Abs(Point.Valvavan(pt, line.Shape.Vector)), 1.0))
                            {
                                isNear = true;
                                vector = pt;
                                break;
                            }
                        }

                        double length = line.Shape.LengthXY();
                        if (isNear)
                        {
                            dic[vector] += length;
                        }
                        else
                        {
                            dic[vector] = length;
                        }
                    }
                }
                else if (typeof(Lines).IsInstanceOfType(primitive))
                {
                    var lines = (Lines)primitive;
                    for (int i = 0; i < lines.Count; ++i)
                    {
                        // Members of Lines are read through GetLine, whose result supplies Vector
                        // and LengthXY directly.
                        var line = lines.GetLine(i);
                        var vector = line.Vector;
                        bool isNear = false;
                        foreach (var pt in dic.Keys)
                        {
                            if (Calc.IsNearValue(System.Math.Abs(Point.Valvavan(pt, line.Vector)), 1.0))
                            {
                                isNear = true;
                                vector = pt;
                                break;
                            }
                        }

                        double length = line.LengthXY();
                        if (isNear)
                        {
                            dic[vector] += length;
                        }
                        else
                        {
                            dic[vector] = length;
                        }
                    }
                }
            }

            var maxVector = Point.Empty;
            double maxLength = 0.0;
            foreach (var vector in dic.Keys)
            {
                // Strict less-than keeps the earlier key on equal totals, so ties go to the key
                // enumerated first.
                if (maxVector.IsEmpty() || maxLength < dic[vector])
                {
                    maxLength = dic[vector];
                    maxVector = vector;
                }
            }

            double angle =  maxVector.AngleXY();
            return angle;
        }





        /// <summary>
        /// For each new wire that has hidden-mark primitives, reads the wire's automatic
        /// hidden-line points and calls ExchangeAutoHiddenLineDiffItem for every point that lies on
        /// none of those primitives. Progress is sized at twice the wire count; the loop here steps
        /// once per wire.
        /// </summary>
        private void HiddenLineWires(DbEntities createElectricWires, Dictionary<uint, List<Primitive>> hiddenMarkPrimitivesDic)
        {
            progressDialog.StartProgressHidden(createElectricWires.Count * 2);
            // Setup is called for all new wires before any of their hidden-line points are read.
            SetupAutoWiringHiddenLine(createElectricWires);
            foreach (var dbentity in createElectricWires)
            {
                var electricWire = dbentity as ElectricWire;
                // Entities that are not ElectricWire, or that have no entry in the dictionary,
                // only advance the progress bar.
                if (electricWire != null && hiddenMarkPrimitivesDic.ContainsKey(electricWire.ID))
                {
                    var primitives = hiddenMarkPrimitivesDic[electricWire.ID];
                    var dic = electricWire.GetAutoHiddenLinePointsDictionary(viewport);
                    if (dic != null)
                    {
                        foreach (var no in dic.Keys)
                        {
                            bool isNear = false;
                            // Points are looked up by their key number, and that same number is
                            // passed to the exchange call when no primitive matches.
                            var point = dic[no];
                            foreach (var primitive in primitives)
                            {
                                if (typeof(Line).IsInstanceOfType(primitive))
                                {
                                    var line = (Line)primitive;
                                    // A line primitive matches when the point lies on it in XY,
                                    // and the search stops at the first match.
                                    if (line.Shape.IsOnLineXY(point))
                                    {
                                        isNear = true;
                                        break;
                                    }
                                }
                                else if (typeof(Arc).IsInstanceOfType(primitive))
                                {
                                    var arc = (Arc)primitive;
                                    var radius = arc.Shape.Radius;
                                    // An arc matches when the point's angle lies in the arc's
                                    // range and gosa is under 10% of the radius; with radius 20, a
                                    // point 21.5 from the centre gives 1.5 < 2 and matches, while
                                    // one at 23 gives 3 and does not.
                                    var gosa = System.Math.Abs(arc.Shape.Center.DistanceXY(point) - radius);
                                    if (arc.Shape.IsInAngleRange(arc.Shape.GetAngle(point)) && gosa < arc.Shape.Radius * 0.1)
                                    {
                                        isNear = true;
                                        break;
                                    }
                                }
                            }

                            // Only points lying on no hidden-mark primitive have their hidden-line
                            // item exchanged.
                            if (!isNear)
                            {
                                electricWire.ExchangeAutoHiddenLineDiffItem(no, viewport);
                            }
                        }
                    }
                }

                progressDialog.Step();
            }

            progressDialog.EndProgress();
        }

        /// <summary>
        /// エンティティから配線情報を作成して返します
        /// </summary>
        /// <param name="groupingEntities">作成元のグループエンティティ</param>
        /// <returns>作成された配線情報、作成できなかった場合はnull</returns>
        private DbEntities CreateElectricWires(GroupingEntitiesForWire groupingEntities)
        {
            var electricWireInfos = groupingEntities.ElectricWireInfos;
            // A null or empty info list returns null, which makes Execute skip the group entirely,
            // including the deletion of its sources.
            if (electricWireInfos == null || electricWireInfos.Count == 0)
            {
                return null;
            }

            var dbEntities = new DbEntities();
            foreach (var electricWireInfo in electricWireInfos)
            {
                // One ElectricWire is created per info and placed on the group's layer.
                var electricWire = (ElectricWire) CreateEntity(typeof(ElectricWire));
                electricWire.LayerID = groupingEntities.LayerID;
                //ブロックの編集コマンドでXY平面以外の配線に対する調整処理
                var normal = Point.ZVector;
                electricWire.Normal = normal;
                electricWire.BendRadius = electricWireInfo.BendRadius;
                electricWire.OmitMarkTypeS = electricWireInfo.OmitMarkTypeS;
                electricWire.OmitMarkTypeE = electricWireInfo.OmitMarkTypeE;
                electricWire.Points.Add(electricWireInfo.Points);
                electricWire.IsCurve = electricWireInfo.IsCurve;
                var info = electricWireInfo.MarkInfo;
                // Mark ID and construction division are set only when the info has a mark;
                // otherwise they stay as the new entity has them.
                if (info != null)
                {
                    electricWire.ArticleMarkInfoIDByProperty = info.ID;
                    electricWire.ConstructDivisionID = electricWireInfo.MarkInfo.ConstructionID;
                }

                // The floor name is stored only while the current-floor setting is enabled.
                if (FloorHeightSetting.EnableCurrentFloor)
                {
                    electricWire.BaseFloorName = FloorHeightSetting.CurrentFloorName;
                }

                // One article mark is added for each stored mark point, with its position and
                // subscript alignment; with no points a single mark is still added, so every wire
                // carries at least one mark.
                if (electricWireInfo.ArticleMarkPoints.Count > 0)
                {
                    foreach (var ArticleMarkPoint in electricWireInfo.ArticleMarkPoints)
                    {
                        var no = electricWire.AddArticleMark();
                        electricWire.SetArticleMarkPoint(CurrentViewport, no, ArticleMarkPoint.Position);
                        electricWire.set_ArticleMarkSubscriptAlignment(no, ArticleMarkPoint.SubscriptAlignment);
                    }
                }
                else
                {
                    //記号マークの付属データ加工　記号マーク下に表示
                    short no = electricWire.AddArticleMark();
                    electricWire.set_ArticleMarkSubscriptAlignment(no, Alignment.Bottom);
                }

                dbEntities.Add(electricWire);
            }

            //複数の要素に分かれたならグループ化する
            if (dbEntities.Count > 1)
            {
                // When one group yields several wires, they share a new group ID so they stay
                // together; a single wire is left ungrouped.
                var groupID = GetNewGroupID();
                foreach (var entity in dbEntities)
                {
                    var electricWire = (ElectricWire) entity;
                    if (electricWire != null)
                    {
                        electricWire.GroupID = groupID;
                    }
                }
            }

            return dbEntities;
        }
    }
}
