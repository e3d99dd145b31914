/*
 * Collects drawing primitives and entity IDs from entities into grouping objects, decides whether
 * entities or groups of entities are joined wires, merges such groups, and shows the layer and
 * symbol-replacement dialogs. Two entities count as joined when they share a layer and pen pattern
 * and one endpoint of either lies within ErrorRange of an endpoint of the other. The chain runs
 * from CanSummary to MatchStartEndPoint, then to TryGetStartOrEndPoint or
 * GetLinePrimitivesFromLines, and finally to IsConnectPoint. SummarizeGroup reads wireLayers,
 * which ShowLayerDialog fills on OK. ShowDialog caches its groups and templates in fields across
 * reopenings, and only clears them on Cancel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
using PaintArea = ValleLia.Primitives.PaintArea;

namespace ValleLia.Commands.Electric
{
    public partial class ElectricReplace : ElectricCommand
    {
        #region 独自メソッド

        /// <summary>
        /// 作成図記号のコンポーネント（主に図形）を取得する
        /// </summary>
        /// <param name="groupingEntities"></param>
        /// <param name="figureEntities"></param>
        /// <param name="isCreateSymbol"></param>
        private void SetPrimitiveListAndEntityIDs(GroupingEntities groupingEntities, DbEntities figureEntities, bool isCreateSymbol)
        {
            // The collections are created only when missing, so repeated calls append to the same
            // group instead of resetting it.
            if (groupingEntities.EntityIDs == null) groupingEntities.EntityIDs = new UInt32Collection();
            if (groupingEntities.PrimitiveList == null) groupingEntities.PrimitiveList = new PrimitiveList();
            foreach (DbEntity entity in figureEntities)
            {
                //方位記号を除外する
                if (entity.EntityType != "Facility.PartsConnectingPort.PartsConnectingPort") //PartsConnectingPort
                {
                    // Only entities that both implement ICreatePrimitiveList and are Entity
                    // contribute; any other entity adds neither primitives nor an ID.
                    if (entity is ICreatePrimitiveList &&
                        entity as Entity != null)
                    {
                        // A null primitive list also leaves the group untouched, including its ID
                        // list. A non-null but empty list still records the entity ID.
                        var primitiveList = (entity as ICreatePrimitiveList).CreatePrimitiveList();
                        if (primitiveList != null)
                        {
                            foreach (var primitive in primitiveList)
                            {
                                #region プリミティブの原点を図記号の原点から計算しなおす                                
                                // In symbol mode each primitive is shifted by the negative base
                                // point so it becomes relative to the symbol origin. For example,
                                // base (10,5) moves a point at (12,7) to (2,2). The primitive then
                                // falls through to the cleanup below, so a Lines primitive is kept
                                // whole and not split.
                                if (isCreateSymbol)
                                {
                                    var inversePoint = -groupingEntities.BasePoint;
                                    primitive.Move(inversePoint);
                                }
                                #endregion

                                #region プリミティブリストにLineの点を追加する
                                else if(typeof(ValleLia.Primitives.Lines).IsInstanceOfType(primitive))
                                {
                                    // Outside symbol mode a Lines primitive is replaced by one
                                    // Line primitive per segment, so later endpoint tests see each
                                    // segment. The continue skips the cleanup and keeps the Lines
                                    // object itself out of the list.
                                    var l = (ValleLia.Primitives.Lines)primitive;
                                    for (int j=0; j<l.Count; j++)
                                    {
                                        groupingEntities.PrimitiveList.Add(l.GetLinePrimitive(j));
                                    }
                                    continue;
                                }
                                #endregion

                                #region 連続する重なりあった座標を削除
                                // The polyline's own Closed flag is passed so RemoveOnLinePoint
                                // treats the last-to-first edge the same way the shape does. The
                                // tolerance is 0.001 drawing units.
                                if (typeof(ValleLia.Primitives.Polyline).IsInstanceOfType(primitive))
                                {
                                    var polyline = (ValleLia.Primitives.Polyline)primitive;
                                    var closed = polyline.Closed;
                                    const double error = 0.001;
                                    polyline.Points.RemoveOnLinePoint(closed, error);
                                }

                                else if (typeof(PaintArea).IsInstanceOfType(primitive))
                                {
                                    // A paint area is always handled as closed, whatever its
                                    // stored points suggest.
                                    var polyline = (PaintArea)primitive;
                                    var closed = true;
                                    const double error = 0.001;
                                    polyline.Points.RemoveOnLinePoint(closed, error);
                                    // After points are removed, the spline flags are rebuilt as
                                    // one false per remaining point, so the flag count matches the
                                    // point count. For example, 6 points reduced to 4 give 4 false
                                    // flags.
                                    polyline.IsSplines.Clear();
                                    for (int i = 0; i < polyline.Points.Count; i++)
                                    {
                                        polyline.IsSplines.Add(false);
                                    }
                                }
                                #endregion

                                // Primitives reach this line after any move or cleanup above; only
                                // Lines in non-symbol mode bypass it.
                                groupingEntities.PrimitiveList.Add(primitive);
                            }
                            //作成図記号のエンティティIDは更新しないと例えば図記号の複製先が、複製元の図記号のプリミティブを編集しても再作図されない
                            groupingEntities.EntityIDs.Add(entity.ID);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 作成図記号のコンポーネント（主に図形）を取得する（オーバーライド）
        /// </summary>
        /// <param name="groupingEntities"></param>
        /// <param name="dbEntity"></param>
        /// <param name="isCreateSymbol"></param>
        private void SetPrimitiveListAndEntityIDs(GroupingEntities groupingEntities, DbEntity dbEntity, bool isCreateSymbol)
        {
            // Wraps the single entity so the same filtering, splitting and ID recording rules
            // apply as for a collection.
            DbEntities dbEntities = new DbEntities();
            dbEntities.Add(dbEntity);
            this.SetPrimitiveListAndEntityIDs(groupingEntities, dbEntities, isCreateSymbol);
        }

        /// <summary>
        /// LineもしくはArcのスタート点もしくは終点を取得する
        /// </summary>
        /// <param name="dbEntity">取得対象物</param>
        /// <param name="isStart">true:始点を求める、false:終点を求める</param>
        /// <param name="getPoint">獲得した座標点</param>
        /// <returns>true:始点もしくは終点のどちらかを求めた、もしくは求めようとしている、false:線ではないために求められない</returns>
        private bool  TryGetStartOrEndPoint(DbEntity dbEntity, bool isStart, ref Point getPoint)
        {
            // Only Line and Arc entities have endpoints here. For any other type getPoint is left
            // unchanged and false is returned, so callers must check the result.
            if (typeof(ValleLia.Entities.General.Line).IsInstanceOfType(dbEntity))
            {
                var line = (ValleLia.Entities.General.Line)dbEntity;
                getPoint = isStart ? line.StartPoint : line.EndPoint;
                return true;
            }
            else if (typeof(ValleLia.Entities.General.Arc).IsInstanceOfType(dbEntity))
            {
                var arc = (ValleLia.Entities.General.Arc)dbEntity;
                getPoint = isStart ? arc.StartPoint : arc.EndPoint;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Linesクラスの始点、終点のプリミティブを配列に変換する
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        private List<ValleLia.Primitives.Line> GetLinePrimitivesFromLines(ValleLia.Entities.General.Lines lines)
        {
            // Returns an empty list when the entity yields no primitives; primitives other than
            // Lines are ignored, so only their segments take part in matching.
            List<ValleLia.Primitives.Line> lineList = new List<ValleLia.Primitives.Line>();
            PrimitiveList primitiveList = lines.CreatePrimitiveList();
            if (primitiveList == null)
                return lineList;
            
            foreach (var primitive in primitiveList)
            {
                if (typeof(ValleLia.Primitives.Lines).IsInstanceOfType(primitive))
                {
                    var l = (ValleLia.Primitives.Lines)primitive;
                    for (int j = 0; j < l.Count; j++)
                    {
                        lineList.Add(l.GetLinePrimitive(j));
                    }
                }
            }
            return lineList;
        }

        /// <summary>
        /// 端点が一致するか判定する
        /// </summary>
        /// <param name="startPoint1"></param>
        /// <param name="endPoint1"></param>
        /// <param name="startPoint2"></param>
        /// <param name="endPoint2"></param>
        /// <returns></returns>
        private bool IsConnectPoint(Point startPoint1, Point endPoint1,
            Point startPoint2, Point endPoint2)
        {
            //確かに判定しているのは、LineもしくはArcのみだが、PolylineやRectangleなどの複雑な図形は、プリミティブのLineもしくはArcが端点となり判定する
            if (startPoint1.IsNearXY(startPoint2, ErrorRange))
                return true;
            // The crossed pairings make direction irrelevant. For example, segments (0,0)-(10,0)
            // and (20,0)-(10,0) meet at both end points and are caught by the fourth check.
            if (startPoint1.IsNearXY(endPoint2,ErrorRange))
                return true;
            if (endPoint1.IsNearXY(startPoint2, ErrorRange))
                return true;
            if (endPoint1.IsNearXY(endPoint2, ErrorRange))
                return true;
            // Reached only when none of the four endpoint pairs lies within ErrorRange.
            return false;
        }
        /// <summary>
        /// 端点が一致するか判定する
        /// </summary>
        /// <param name="dbEntity1"></param>
        /// <param name="dbEntity2"></param>
        /// <returns></returns>
        private bool MatchStartEndPoint(DbEntity dbEntity1, DbEntity dbEntity2)
        {
            // Direct endpoint comparison is used only when neither side is a Lines entity; if
            // either is, the segment-by-segment test below is used.
            if (typeof(ValleLia.Entities.General.Lines).IsInstanceOfType(dbEntity1) == false &&
                typeof(ValleLia.Entities.General.Lines).IsInstanceOfType(dbEntity2) == false)
            {
                // These defaults are overwritten only for Line or Arc, so a Circle, Polyline or
                // Rectangle on either side makes the whole test false.
                Point startPoint1 = new Point();
                Point endPoint1 = new Point();
                Point startPoint2 = new Point();
                Point endPoint2 = new Point();

                //片方のエンティティが始点もしく終点が求められない
                if (!TryGetStartOrEndPoint(dbEntity1, true, ref startPoint1))
                    return false;
                if (!TryGetStartOrEndPoint(dbEntity1, false, ref endPoint1))
                    return false;
                if (!TryGetStartOrEndPoint(dbEntity2, true, ref startPoint2))
                    return false;
                if (!TryGetStartOrEndPoint(dbEntity2, false, ref endPoint2))
                    return false;

                // All four endpoints were found, so the answer depends only on the tolerance
                // comparison.
                return IsConnectPoint(startPoint1, endPoint1, startPoint2, endPoint2);
            }
            else
            {
                return this.MatchStartEndPointForLines(dbEntity1, dbEntity2);
            }
        }
        /// <summary>
        /// 端点が一致するか判定する
        /// </summary>
        /// <param name="line"></param>
        /// <param name="dbEntity"></param>
        /// <returns></returns>
        private bool MatchStartEndPoint(ValleLia.Primitives.Line line, DbEntity dbEntity)
        {
            // Compares one segment of a Lines entity with another entity, which must be a Line or
            // Arc to have endpoints.
            Point startPoint1 = new Point();
            Point endPoint1 = new Point();

            if (!TryGetStartOrEndPoint(dbEntity, true, ref startPoint1))
                return false;
            if (!TryGetStartOrEndPoint(dbEntity, false, ref endPoint1))
                return false;

            // S and E of the segment shape act as its start and end points.
            return IsConnectPoint(line.Shape.S, line.Shape.E, startPoint1, endPoint1);
        }
        /// <summary>
        /// 端点が一致するか判定する
        /// </summary>
        /// <param name="line1"></param>
        /// <param name="line2"></param>
        /// <returns></returns>
        private bool MatchStartEndPoint(ValleLia.Primitives.Line line1, ValleLia.Primitives.Line line2)
        {
            // Used when both sides are Lines, so every segment is an already split primitive.
            return IsConnectPoint(line1.Shape.S, line1.Shape.E, line2.Shape.S, line2.Shape.E);            
        }
        /// <summary>
        /// 片方もしくは両方のdbEntityがLinesの場合の一致判定
        /// </summary>
        /// <param name="dbEntity1"></param>
        /// <param name="dbEntity2"></param>
        /// <returns></returns>
        private bool MatchStartEndPointForLines(DbEntity dbEntity1, DbEntity dbEntity2)
        {
            // Each flag decides which side is split into segments. A side that is not Lines must
            // be a Line or Arc, or every comparison returns false.
            bool isLines1 = typeof(ValleLia.Entities.General.Lines).IsInstanceOfType(dbEntity1);
            bool isLines2 = typeof(ValleLia.Entities.General.Lines).IsInstanceOfType(dbEntity2);

            if (isLines1 == true)
            {
                if (isLines2 == true)
                {
                    // When both sides are Lines, every segment pair is compared, stopping at the
                    // first touching pair. The cost grows with the product of the two segment
                    // counts.
                    var lines1 = (ValleLia.Entities.General.Lines)dbEntity1;
                    var lineList1 = this.GetLinePrimitivesFromLines(lines1);

                    var lines2 = (ValleLia.Entities.General.Lines)dbEntity2;
                    var lineList2 = this.GetLinePrimitivesFromLines(lines2);

                    foreach (var line1 in lineList1)
                    {
                        foreach (var line2 in lineList2)
                        {
                            if (this.MatchStartEndPoint(line1, line2) == true)
                                return true;
                        }
                    }
                    return false;
                }
                else
                {
                    // Only the first entity is split; each of its segments is tested against the
                    // second entity's endpoints.
                    var lines = (ValleLia.Entities.General.Lines)dbEntity1;
                    var lineList = this.GetLinePrimitivesFromLines(lines);

                    foreach (var line in lineList)
                    {
                        if (this.MatchStartEndPoint(line, dbEntity2) == true)
                            return true;
                    }
                    return false;
                }
            }
            else if (isLines2 == true)
            {
                // Mirror of the case above, with the second entity split and the first compared
                // whole.
                var lines = (ValleLia.Entities.General.Lines)dbEntity2;
                var lineList = this.GetLinePrimitivesFromLines(lines);

                foreach (var line in lineList)
                {
                    if (this.MatchStartEndPoint(line, dbEntity1) == true)
                        return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// 2つのグループに属するEntity同士に対して結線かどうか判定する
        /// </summary>
        /// <param name="dbEntities1"></param>
        /// <param name="dbEntities2"></param>
        /// <returns></returns>
        private bool CanSummary(DbEntities dbEntities1, DbEntities dbEntities2)
        {
            // Two groups connect as soon as any entity of the second touches any entity of the
            // first. Both groups are scanned fully when they do not touch.
            foreach (DbEntity dbEntity2 in dbEntities2)
            {
                if (this.CanSummary(dbEntities1, dbEntity2) == true)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// グループに対してEntityが結線かどうか判定する
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <param name="targetEntity"></param>
        /// <returns></returns>
        private bool CanSummary(DbEntities dbEntities, DbEntity targetEntity)
        {
            // The first connecting pair ends the scan; an empty group never connects.
            foreach (DbEntity dbEntity in dbEntities)
            {                
                if (CanSummary(dbEntity, targetEntity) == true)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Entity同士に対して結線かどうか判定する
        /// </summary>
        /// <param name="dbEntity1"></param>
        /// <param name="dbEntity2"></param>
        /// <returns></returns>
        private bool CanSummary(DbEntity dbEntity1, DbEntity dbEntity2)
        {
            // Geometry is checked only after layer and pen pattern match. For example, touching
            // lines on different layers, or with different pen patterns, are not joined.
            if (dbEntity1 is CommonEntity commonEntity1 &&
                dbEntity2 is CommonEntity commonEntity2)
            {
                if (commonEntity1.LayerID != commonEntity2.LayerID)
                    return false;

                if (commonEntity1.PenPattern != commonEntity2.PenPattern)
                    return false;

                if (this.MatchStartEndPoint(dbEntity1, dbEntity2))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 結線になっているグループを、さらに結合して１つの結線にする
        /// </summary>
        /// <param name="groupings"></param>
        private void SummarizeGroup( Dictionary<ulong, DbEntities> groupings)
        {
            //グループリストkeyのList
            var keys = new List<ulong>();
            // Keys are copied into a list because groups are removed from the dictionary below;
            // removing entries while enumerating Keys would throw.
            foreach (var key in groupings.Keys)
            {
                keys.Add(key);
            }
            //全て非線となるグループを除外する
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so RemoveAt(i) never shifts unvisited indices. A layer
                // ID of 0 means the group's layer is not set yet. result marks an exclusion, and
                // resultNotLines stays true until an entity that is not a Polyline is seen.
                var figureLayerID = 0u;
                var result = false;
                var resultNotLines = true;
                foreach (DbEntity dbEntity in groupings[keys[i]])
                {
                    var entity = (CommonEntity)dbEntity;
                    // The first entity with a non-zero layer fixes the group's layer. The group is
                    // dropped if that layer cannot be found or is not one of the wire layers.
                    if (figureLayerID == 0)
                    {
                        figureLayerID = entity.LayerID;
                        var layer = this.Layers.FindLayer(figureLayerID);
                        if (layer == null)
                        {
                            result = true;
                            break;
                        }                            
                        if (!this.wireLayers.Contains(layer.ID))
                        {
                            result = true;
                            break;
                        }
                    }
                    // A group whose entities lie on more than one layer is dropped.
                    if (figureLayerID != entity.LayerID)
                    {
                        result = true;
                        break;
                    }
                    //線のみのグループは削除しない
                    if (typeof(ValleLia.Entities.General.Rectangle).IsInstanceOfType(entity) ||
                        typeof(ValleLia.Entities.General.Circle).IsInstanceOfType(entity) ||
                        typeof(ValleLia.Entities.General.Ellipse).IsInstanceOfType(entity))
                    {
                        result = true;
                        break;
                    }
                    else if (!typeof(ValleLia.Entities.General.Polyline).IsInstanceOfType(dbEntity))
                    {
                        // Any entity other than Polyline and the three shapes above marks the
                        // group as holding line-type entities. So {Polyline, Line} on a wire layer
                        // is kept, while {Polyline, Polyline}, or an empty group, is dropped.
                        resultNotLines = false;
                    }
                }
                if (resultNotLines || result)
                    keys.RemoveAt(i);
            }

            #region 結合処理のプロセスバーを開始する
            // The progress range is the number of surviving groups with a step of 1, so one step
            // is performed per group index.
            var processingName = "Search for wires to group";
            var maximum = keys.Count;
            var step = 1;
            var minimum = 0;
            ValleLia.Application.ProgressBar.Start(false, processingName, minimum, maximum, step, 1000);
            #endregion

            //全部比較
            var beforeIndex = -1;
            // beforeIndex stops a second step when i is revisited after a merge. For example, if
            // group 0 absorbs group 2, i drops to -1 and returns to 0, and no extra step is made.
            for (int i = 0; i < keys.Count; i++)
            {
                #region プロセスバーの進捗状況を更新
                if (beforeIndex < i)
                    ValleLia.Application.ProgressBar.PerformStep();
                beforeIndex = i;
                #endregion

                for (int j = i + 1; j < keys.Count; j++)
                {
                    // Only groups after i are compared, since earlier groups were already tested
                    // against every later one that still existed.
                    if (this.CanSummary(groupings[keys[i]], groupings[keys[j]]))
                    {
                        // Group j's entities are appended to group i, and j leaves both the
                        // dictionary and the key list. The i-- then retests the enlarged group i
                        // against the remaining keys until nothing more attaches.
                        groupings[keys[i]].Add(groupings[keys[j]]);
                        groupings.Remove(keys[j]);
                        keys.RemoveAt(j);
                        i--;
                        break;
                    }
                }
            }
            #region プロセスバーの終了処理
            // Closes the progress display once every remaining group has been compared.
            ValleLia.Application.ProgressBar.End();
            #endregion
        }

        /// <summary>
        /// レイヤ指定ダイアログを表示する
        /// </summary>
        /// <returns></returns>
        private DialogResult ShowLayerDialog()
        {
            ElectricReplaceLayerDialog dialog;

            //選択した部分の元ファイルのレイヤのみを図記号作成用レイヤ、ワイヤ作成用レイヤリストに追加する
            var fileNameLayers = new Layers();
            // With a selection, layers come only from the selected entities; otherwise every
            // entity with a non-zero layer is scanned. In both cases only layers with a non-empty
            // Filename are offered, once per ID.
            if (this.cmdSelectEntity.Count > 0)
            {
                //選択した部分にあるレイヤーから図記号を検索する
                for (int i = 0; i < this.cmdSelectEntity.Count; i++)
                {
                    // Selected items that are not CommonEntity have no layer and are skipped.
                    var entity = this.cmdSelectEntity[i].Entity as CommonEntity;
                    if (entity == null)
                        continue;
                    var layer = this.Layers.FindLayer(entity.LayerID);

                    if (layer != null)
                    {
                        if (!string.IsNullOrEmpty(layer.Filename) && !fileNameLayers.Contains(layer.ID))
                        {
                            fileNameLayers.AddLayer(layer);
                        }
                    }
                }
            }
            else
            {
                //保持しているレイヤーから図記号を検索する
                foreach (var entity in this.Entities)
                {
                    var commonEntity = entity as CommonEntity;
                    if (commonEntity != null && commonEntity.LayerID != 0)
                    {
                        var layer = this.Layers.FindLayer(commonEntity.LayerID);
                        if (layer != null)
                        {
                            if (!string.IsNullOrEmpty(layer.Filename) && !fileNameLayers.Contains(layer.ID))
                            {
                                fileNameLayers.AddLayer(layer);
                            }
                        }
                    }
                }
            }

            //ダイアログにパラメータを渡す
            dialog = new ElectricReplaceLayerDialog(fileNameLayers, this.symbolLayers, this.wireLayers);

            //前回のダイアログサイズで開く
            var sizeKey = "ElectricReplace.LayerDialogSize";
            // The size saved under this key is restored before showing and saved again afterwards,
            // whatever the result.
            this.Parameters.GetWindowSize(sizeKey, dialog);

            //ダイアログの表示
            DialogResult result = ValleLia.Application.ModalDialog.Show(dialog);

            //ダイアログから値を取得する
            if (result == DialogResult.OK)
            {
                // Only OK copies the chosen layers into symbolLayers and wireLayers and updates
                // isWireGrouping; any other result keeps the previous values.
                dialog.GetUseLayers(this.symbolLayers, this.wireLayers);
                this.isWireGrouping = dialog.WireGroupingChecked;
            }

            //ダイアログサイズの保存
            this.Parameters.SetWindowSize(sizeKey, dialog);

            return result;
        }

        /// <summary>
        /// 図記号入替ダイアログを表示する
        /// </summary>
        /// <returns></returns>
        private DialogResult ShowDialog()
        {
            var dialog = new ElectricReplaceDialog(this);

            //前回のダイアログサイズで開く
            var sizeKey = "ElectricReplace.DialogSize";
            this.Parameters.GetWindowSize(sizeKey, dialog);

            #region 特定部分の元ファイルから読み込んだ場合のパネル構築処理
            // Null templates mean a first entry or a reset after Cancel, so groups and templates
            // are rebuilt and passed with true. Otherwise the stored templates are reused and
            // passed with false.
            if (this.electricSymbolTemplateInfos == null)
            {                
                //Primitive配列とEntityIDとの配列
                this.entitiesOfWireList = new List<GroupingEntitiesForWire>();
                this.entitiesOfSymbolList = new List<GroupingEntitiesForSymbol>();

                //配線対象図形を、グループごとに仕分ける
                AssortGroupingEntities(this.entitiesOfWireList, this.entitiesOfSymbolList);

                //図記号に関するグループリストを取得する
                var infos = CreateElectricSymbolTemplateInfos(this.entitiesOfSymbolList);

                this.electricSymbolTemplateInfos = infos;
                dialog.SymbolPanel.SetTemplates(this.CurrentLayout, viewport, infos, true);
            }
            #endregion

            else
            {
                //保持したインフォで構築
                dialog.SymbolPanel.SetTemplates(this.CurrentLayout, viewport, this.electricSymbolTemplateInfos, false);
            }

            // The dialog opens only when at least one wire or symbol group exists. A null list
            // makes its comparison false; otherwise an error is shown, the command ends, and
            // Cancel is returned.
            if (this.entitiesOfWireList?.Count > 0 || this.entitiesOfSymbolList?.Count > 0)
            {
                //前回の選択したタブを引き継ぐ
                dialog.SymbolPanel.CurrentRowIndex = this.currentRowIndex;
                // The stored tab is used once and then reset to 0, so it survives only when Abort
                // stores it again.
                this.currentRowIndex = 0;

                //ダイアログの表示
                var ret = ValleLia.Application.ModalDialog.Show(dialog);

                //ダイアログサイズの保存
                this.Parameters.SetWindowSize(sizeKey, dialog);

                switch (ret)
                {
                    //作成時のパネルを作成して描画
                    case DialogResult.OK:
                        this.electricSymbolTemplateInfos = dialog.SymbolPanel.GetTemplates();
                        // When Execute returns false, the dialog reopens with the templates just
                        // saved, so nothing is rebuilt.
                        if (this.Execute() == false)
                        {
                            this.ShowDialog();
                        }
                        break;

                    //終了してコマンドに戻る
                    case DialogResult.Cancel:
                        // Cancel clears all cached groups and templates so the next ShowDialog
                        // rebuilds them from the drawing.
                        this.entitiesOfWireList = null;
                        this.entitiesOfSymbolList = null;
                        this.electricSymbolTemplateInfos = null;
                        StartExchange();
                        break;

                    //スポイトで取得する
                    case DialogResult.Abort:
                        // Abort keeps the edited templates and the picked spuit data, then
                        // switches selection to spuitSelectEntity so the command waits for a pick.
                        this.electricSymbolTemplateInfos = dialog.SymbolPanel.GetTemplates();
                        this.spuitTemplateInfos = dialog.SymbolPanel.SpuitingTemplateInfos;
                        this.spuitType = dialog.SymbolPanel.SpuitType;

                        //タブ位置を保持しておく
                        this.currentRowIndex = dialog.SymbolPanel.CurrentRowIndex;
                        //コマンドを終えて、スポイト入力に戻る
                        this.SelectItem = this.spuitSelectEntity;
                        break;

                    default:
                        break;
                }
                // After a reopening from the OK case, this is still the outer dialog's result.
                return dialog.DialogResult;
            }
            else
            {
                ValleLia.Application.Message.Error("There is no conversion target.");
                this.CommandEnd();
                return DialogResult.Cancel;
            }
        }
        #endregion
    }//public class ElectricReplace : ElectricCommand
}//namespace ValleLia.Commands.Electric
