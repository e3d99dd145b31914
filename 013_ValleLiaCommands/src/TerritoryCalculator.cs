/*
 * Turns drawing entities into outline geometry for one viewport and then traces connected outlines
 * through that geometry. CreateTerritoryInfos converts the following into TerritoryInfo objects,
 * each holding two pages of line and arc lists: walls, pillars, beams, floors, machine
 * foundations, and 2D lines, polylines, rectangles, circles and arcs. The same method then scales
 * these infos, applies automatic and manual envelope cuts, and trims overlaps between infos. When
 * IsDoubleLine is set, it also splits every info at its crossings with the others and mirrors list
 * 1 into list 2. The result is stored in territoryInfos, together with the viewport, and
 * GetTerritoryInfos returns per-call copies of it. CreateObjectList_GetFirstArchiFrameSettings
 * picks the element nearest a point. CreateObjectList then walks forward and backward from that
 * element into a TerritoryShapes chain, removing each element it uses from the info lists it was
 * given.
 */
namespace ValleLia.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.Architecture;
    using ValleLia.Entities.Facility;
    using ValleLia.Math;
    using ValleLia.Primitives;
    using System.Linq;
    using Point = ValleLia.Math.Point;
    using Line = ValleLia.Math.Line;
    using Arc = ValleLia.Math.Arc;
    using Circle = ValleLia.Math.Circle;
    using Mesh = ValleLia.Math.Mesh;

    /// <summary>
    /// 縄張り計算のための縄張り情報を取得し図形情報リストを形成するクラス
    /// </summary>
    /// <auto_generated>On</auto_generated>
    public partial class TerritoryCalculator
    {
        /// <summary>
        /// 包絡データの取得モード

        /// </summary>
        /// <auto_generated>On</auto_generated>
        public enum EnvelopeModeFlags
        {
            /// <summary>
            /// 包絡部品の使用しない

            /// </summary>
            None = 0,

            /// <summary>
            /// 建具による包絡のみ使用

            /// </summary>
            OnlyFixture = 1,

            /// <summary>
            /// 選択した包絡部品のみ使用
            /// </summary>
            OnlySelecting = 2,
            /// <summary>
            /// Used by CreateTerritoryInfos as a combined mode. It turns on fixture outlines for
            /// walls, like OnlyFixture and All do. Like every mode other than None and OnlyFixture,
            /// it also runs the automatic envelope step and the overlap trimming, taking envelope
            /// candidates only from the entities passed in.
            /// </summary>
            OnlySelectingWithFixture = 3,
            /// <summary>
            /// Like OnlySelectingWithFixture, but the automatic envelope candidates come from every
            /// entity returned by database.FindEntities rather than only from the entities passed
            /// in.
            /// </summary>
            All = 4,
        }

        /// <summary>
        /// 中心線を求める図形のインスタンスから生成される作業用構造体

        /// </summary>
        /// <auto_generated>On</auto_generated>
        private class TagStartArchiFrameSettings
        {
            /// <summary>
            /// The info whose line or arc lists contain the chosen element.
            /// </summary>
            public TerritoryCalculator.TerritoryInfo ArchiFrame;
            /// <summary>
            /// The comparer reads lists 2 only when this is 1 and lists 1 for any other value,
            /// while CreateObjectList reads lists 1 only when it is 0; both agree for the values 0
            /// and 1 that CreateObjectList_GetFirstArchiFrameSettings assigns.
            /// </summary>
            public int ListPage; //図形情報リストの連番号(0～1)
            /// <summary>
            /// Index into the line list or the arc list of the chosen page, depending on IsArc.
            /// </summary>
            public int FigureIndex;
            /// <summary>
            /// Selects whether FigureIndex points into the arc list (true) or into the line list
            /// (false).
            /// </summary>
            public bool IsArc; //図形情報の図形が円弧か
            /// <summary>
            /// XY distance from the selected point to the element, filled in by
            /// CreateObjectList_GetFirstArchiFrameSettings; it is the first sort key of
            /// TagStartArchiFrameSettingsComparer.
            /// </summary>
            public double MinDistance; //指定した座標からの最短距離
        }

        /// <summary>
        /// TagStartArchiFrameSettingsオブジェクト同士の比較



        /// </summary>
        /// <auto_generated>On</auto_generated>
        private class TagStartArchiFrameSettingsComparer : IComparer<TagStartArchiFrameSettings>
        {
            /// <summary>
            /// 点

            /// </summary>
            /// <auto_generated>On</auto_generated>
            public Point point;

            /// <summary>
            /// 指定した座標を持つTagStartArchiFrameSettingsクラスを初期化します。

            /// </summary>
            /// <param name="point">座標</param>
            /// <auto_generated>On</auto_generated>
            public TagStartArchiFrameSettingsComparer(Point point)
            {
                // Kept for Compare, which measures each candidate's side relative to this point.
                this.point = point;
            }

            /// <summary>
            /// 2つのオブジェクトを距離と向きで比較します。

            /// </summary>
            /// <param name="a">TagStartArchiFrameSettingsオブジェクト</param>
            /// <param name="b">TagStartArchiFrameSettingsオブジェクト</param>
            /// <returns>比較結果</returns>
            /// <auto_generated>On</auto_generated>
            public int Compare(TagStartArchiFrameSettings a, TagStartArchiFrameSettings b)
            {
                // Distance is the primary key, and the sort is ascending, so the nearer element
                // comes first. Two distances that are equal within Calc.IsNearValue's tolerance
                // fall through to the side test below, for example 2.0 and 2.0 plus a tiny
                // rounding error.
                if (!ValleLia.Math.Calc.IsNearValue(a.MinDistance, b.MinDistance))
                {
                    if (a.MinDistance > b.MinDistance)
                    {
                        return 1;
                    }

                    return -1;
                }

                List<Arc> arcListB;
                List<Line> lineListB;
                List<Arc> arcListA;
                List<Line> lineListA;

                // Page 1 reads lists 2, and every other page value reads lists 1.
                if (a.ListPage == 1)
                {
                    lineListA = a.ArchiFrame.LineList2;
                }
                else
                {
                    lineListA = a.ArchiFrame.LineList1;
                }

                if (a.ListPage == 1)
                {
                    arcListA = a.ArchiFrame.ArcList2;
                }
                else
                {
                    arcListA = a.ArchiFrame.ArcList1;
                }

                Point point0 = default(Point);
                Point point1;

                // The element's direction is taken from S to E: the chord for an arc, the segment
                // itself for a line. The second vector runs from the selected point to its
                // projection on the element; both are unit vectors in XY.
                if (a.IsArc)
                {
                    Arc arc1 = arcListA[a.FigureIndex];
                    Point point6 = arc1.E - arc1.S;
                    point0 = point6.UnitVectorXY();
                    // For an arc, Project gives the foot point on the arc; for a line, ProjectXY
                    // gives the foot point on the line, so point1 points from the selected point
                    // toward the element.
                    Point point10 = arc1.Project(point) - point;
                    point1 = point10.UnitVectorXY();
                }
                else
                {
                    Line line1 = lineListA[a.FigureIndex];
                    Point point12 = line1.E - line1.S;
                    point0 = point12.UnitVectorXY();
                    Point point16 = line1.ProjectXY(point) - point;
                    point1 = point16.UnitVectorXY();
                }

                // IsRightVectorXY reports on which side of the element's direction the
                // point-to-element vector lies in XY; only this boolean feeds the tie-break.
                bool aIsRight = point0.IsRightVectorXY(point1);

                // The same page, direction and side computation is repeated for b.
                if (b.ListPage == 1)
                {
                    lineListB = b.ArchiFrame.LineList2;
                }
                else
                {
                    lineListB = b.ArchiFrame.LineList1;
                }

                if (b.ListPage == 1)
                {
                    arcListB = b.ArchiFrame.ArcList2;
                }
                else
                {
                    arcListB = b.ArchiFrame.ArcList1;
                }

                Point point17 = default(Point);
                Point point18 = default(Point);

                if (b.IsArc)
                {
                    Arc arc5 = arcListB[b.FigureIndex];
                    Point point22 = arc5.E - arc5.S;
                    point17 = point22.UnitVectorXY();
                    Point point25 = arc5.Project(point) - point;
                    point18 = point25.UnitVectorXY();
                }
                else
                {
                    Line line4 = lineListB[b.FigureIndex];
                    Point point27 = line4.E - line4.S;
                    point17 = point27.UnitVectorXY();
                    Point point30 = line4.ProjectXY(point) - point;
                    point18 = point30.UnitVectorXY();
                }

                // For example, a candidate where the selected point sits on the right of its
                // direction gets bIsRight true when it is b.
                bool bIsRight = point17.IsRightVectorXY(point18);

                // When distances tie, the element with the point on its right sorts first. For
                // example, aIsRight=true and bIsRight=false give 0-1=-1, so a comes first.
                if (aIsRight != bIsRight)
                {
                    return (bIsRight ? 1 : 0) - (aIsRight ? 1 : 0);
                }

                // Equal distance and the same side give 0. List.Sort is not stable, so the order
                // of such ties is not fixed.
                return 0;
            }
        }

        /// <summary>
        /// 中心線を求める図形のインスタンスから生成される作業用構造体

        /// </summary>
        /// <auto_generated>On</auto_generated>
        private class TagResultNextObject
        {
            /// <summary>
            /// The shape that continues the chain if this candidate is chosen; CreateObjectList
            /// makes it the new current shape.
            /// </summary>
            public TerritoryShape NextObject;
            /// <summary>
            /// The info whose list holds the candidate element; CreateObjectList marks it passed
            /// and edits its list.
            /// </summary>
            public TerritoryInfo ArchiFrame;
            public bool IsArc; //図形情報の図形が円弧か
            /// <summary>
            /// Chooses the list: 0 means lists 1 and 1 means lists 2; CreateObjectList edits no
            /// list for any other value.
            /// </summary>
            public int ListPage; //図形情報リストの連番号(0～1)
            /// <summary>
            /// Index of the candidate inside the chosen line or arc list.
            /// </summary>
            public int FigureIndex;
            /// <summary>
            /// A boxed Line or null. When set, CreateObjectList overwrites the element with this
            /// remaining piece instead of removing it from the list.
            /// </summary>
            public System.ValueType ChangeSourceLine;
            /// <summary>
            /// A boxed Arc or null, used the same way as ChangeSourceLine but for arc lists.
            /// </summary>
            public System.ValueType ChangeSourceArc;
        }

        /// <summary>
        /// TagResultNextObjectオブジェクト同士の比較



        /// </summary>
        /// <auto_generated>On</auto_generated>
        private partial class TagResultNextObjectComparer : IComparer<TagResultNextObject>
        {
            /// <summary>
            /// 図形

            /// </summary>
            /// <auto_generated>On</auto_generated>
            public TerritoryShape shape;

            /// <summary>
            /// 図形を逆方向に処理しているか
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public bool reverse;

            /// <summary>
            /// 指定した図形情報と方向を持つTagResultNextObjectクラスを初期化します。

            /// </summary>
            /// <param name="shape">図形</param>
            /// <param name="reverse">図形を逆方向に処理しているか</param>
            /// <auto_generated>On</auto_generated>
            public TagResultNextObjectComparer(TerritoryShape shape, [MarshalAs(UnmanagedType.U1)] bool reverse)
            {
                // Stored so that CreateObjectList can sort the candidates gathered in double-line
                // mode; reverse is the isSameSide flag of the current pass.
                this.shape = shape;
                this.reverse = reverse;
            }
        }

        /// <summary>
        /// 縄張り図形のインスタンスを生成するために必要な些少な情報



        /// </summary>
        /// <auto_generated>On</auto_generated>
        private const double epsilonDivision = 0.001;

        /// <summary>
        /// 縄張り情報のリスト

        /// </summary>
        /// <auto_generated>On</auto_generated>
        private List<TerritoryInfo> territoryInfos;

		/// <summary>
		/// 目的のビューポート
		/// </summary>
		/// <auto_generated>On</auto_generated>
		private Viewport viewport;

		/// <summary>
		/// 対象とするデータベースへのインスタンス

		/// </summary>
		/// <auto_generated>On</auto_generated>
		private Database database;

        /// <summary>
        /// ダブルラインで取得するか

        /// </summary>
        /// <auto_generated>On</auto_generated>
        public bool IsDoubleLine;

        /// <summary>
        /// 建築物を取得するか

        /// </summary>
        /// <auto_generated>On</auto_generated>
        public bool IncludeArchitecture;

        /// <summary>
        /// 2次元図形を取得するか

        /// </summary>
        /// <auto_generated>On</auto_generated>
        public bool IncludeFigure2D;

        /// <summary>
        /// When false, CreateTerritoryInfos rejects viewports whose normal is neither parallel nor
        /// perpendicular to Z. When true, a member that its type-specific builder rejects is
        /// rebuilt from its primitive meshes.
        /// </summary>
        public bool Enabled3DViewport;
        /// <summary>
        /// Enables walls in CreateTerritoryInfos; a disabled type falls to the final else and is
        /// skipped without the mesh fallback.
        /// </summary>
        public bool EnabledWall;
        /// <summary>
        /// Enables pillars in CreateTerritoryInfos.
        /// </summary>
        public bool EnabledPillar;
        /// <summary>
        /// Enables beams in CreateTerritoryInfos.
        /// </summary>
        public bool EnabledBeam;
        /// <summary>
        /// Enables floors in CreateTerritoryInfos.
        /// </summary>
        public bool EnabledFloor;
        /// <summary>
        /// Enables machine foundations in CreateTerritoryInfos.
        /// </summary>
        public bool EnabledMachineFoundation;

        /// <summary>
        /// 対象となるビューポートを指定してTerritoryCalculatorクラスを初期化します。

        /// </summary>
        /// <param name="command">ValvavanCADアプリケーションコマンドオブジェクト
        /// </param>
        /// <auto_generated>On</auto_generated>
        public TerritoryCalculator(Command command)
        {
            // Only the database is captured here. The viewport field is set by
            // CreateTerritoryInfos, and only when that method returns true.
            this.database = command.Database;
// GC.KeepAlive(this) only keeps this instance reachable up to the call and changes no state; the
// same holds at its other uses in this file.
System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 現在のCreateTerritoryInfosメソッドで作られた縄張り図形のインスタンスの配列を(既に生成されている場合)返却する
        /// </summary>
        /// <returns>図形情報リストの配列</returns>
        /// <auto_generated>On</auto_generated>
        public List<TerritoryInfo> GetTerritoryInfos()
        {
            List<TerritoryInfo> territorys;
            // territoryInfos is null until CreateTerritoryInfos succeeds, and it is reset to null
            // when CreateTerritoryInfos rejects a 3D viewport.
            List<TerritoryInfo> list = territoryInfos;

            // When there is no result, the null is passed straight back, not an empty list.
            if (list == null)
            {
                return list;
            }

            territorys = new List<TerritoryInfo>();

            {
                foreach (TerritoryInfo t in territoryInfos)
                {
                    // Each Clone builds new line and arc lists, so a caller that consumes elements
                    // (as CreateObjectList does by removing them) leaves the stored infos
                    // unchanged. Fixture PointArray objects, however, are added to the copy by
                    // reference.
                    territorys.Add((TerritoryInfo)t.Clone());
                }
            }

System.GC.KeepAlive(this);
            return territorys;
        }

        /// <summary>
		/// エンベロープモードに応じて縄張り図形情報リストを生成する。生成に成功した場合はTrueを返却する
		/// </summary>
		/// <param name="entities">縄張の対象とする図形情報リスト</param>
		/// <param name="viewport">目的のビューポート</param>
		/// <param name="envelopeMode">包絡データのモード</param>
		/// <returns>成否</returns>
		/// <auto_generated>On</auto_generated>
		[return: MarshalAs(UnmanagedType.U1)]
        public bool CreateTerritoryInfos(DbEntities entities, Viewport viewport, EnvelopeModeFlags envelopeMode)
        {
            // Loop counters for the separate passes below, declared up front; each pass resets its
            // own counter.
            int index0;
            int index1;
            int index2;
            int index3;
            int index4;
            int index5;
            int index6;
            int index7;
            int index8;
            int index9;
            int index10;
            int index11;
            int index12;
            int index13;
            bool isError = false;
            // A plan viewport has its normal parallel to Z with no error reported by IsParallel.
            bool isPlaneViewport = viewport.Normal.IsParallel(Point.ZVector, ref isError) && !isError;
            Point normal = viewport.Normal;
            // A vertical (elevation) viewport has its normal perpendicular to Z.
            bool isVerticalViewport = normal.IsVertical(Point.ZVector);
            // Any other orientation counts as 3D.
            bool is3DViewport = !isPlaneViewport && !isVerticalViewport;

            // The stored result is cleared before returning false, so GetTerritoryInfos does not
            // return data from an earlier viewport.
            if (!this.Enabled3DViewport && is3DViewport)
            {
                this.territoryInfos = null;
                return false;
            }

            // Built locally and assigned to territoryInfos only at the end of the method.
            List<TerritoryInfo> list = new List<TerritoryInfo>();

            // Fixture outlines are collected for walls in exactly these three modes.
            bool isEnvelopeFixture = (envelopeMode == EnvelopeModeFlags.OnlyFixture ||
                 envelopeMode == EnvelopeModeFlags.OnlySelectingWithFixture ||
                 envelopeMode == EnvelopeModeFlags.All);

            // First pass: building members drawn in the viewport become infos appended to list.
            // envelope is false here, so each builder adds to the list instead of cutting another
            // info.
            if (this.IncludeArchitecture)
            {
                if (!is3DViewport || this.Enabled3DViewport)
                {
                    foreach (DbEntity entity in entities.Values)
                    {
                        // Entities not drawn in this viewport are ignored entirely, including for
                        // the mesh fallback.
                        if (entity.IsDraw(viewport))
                        {
                            bool added = false;

                            // The type checks run in a fixed order, and the first enabled type
                            // that matches wins. Entities of any other type, or of a disabled
                            // type, reach the final else and are skipped.
                            if (this.EnabledWall && entity as AWall != null)
                            {
                                // Only the wall builder gets isEnvelopeFixture, because only walls
                                // carry fixture outlines.
                                added = this.CreateArchiFrameList_Add(false, entity as AWall, isPlaneViewport, viewport, list, null, null, isEnvelopeFixture);
                            }
                            else if (this.EnabledPillar && entity as APillar != null)
                            {
                                added = this.CreateArchiFrameList_Add(false, entity as APillar, isPlaneViewport, viewport, list, null, null);
                            }
                            else if (this.EnabledBeam && entity as ABeam != null)
                            {
                                added = this.CreateArchiFrameList_Add(false, entity as ABeam, isPlaneViewport, viewport, list, null, null);
                            }
                            else if (this.EnabledFloor && entity as AFloor != null)
                            {
                                added = this.CreateArchiFrameList_Add(false, entity as AFloor, isPlaneViewport, viewport, list, null, null);
                            }
                            else if (EnabledMachineFoundation && entity as MachineFoundation != null)
                            {
                                added = this.CreateArchiFrameList_Add(false, entity as MachineFoundation, isPlaneViewport, viewport, list, null, null);
                            }
                            else
                            {
                                continue;
                            }

                            // A false result means the builder rejected the member's orientation
                            // or offsets. If 3D viewports are enabled, the member is then rebuilt
                            // face by face from its primitive meshes.
                            if (!added && this.Enabled3DViewport)
                            {
                                // Each of the two casts is tried on its own, and each one that
                                // succeeds runs its own mesh builder.
                                ArchitectureEntity architectureEntity = entity as ArchitectureEntity;

                                if (architectureEntity != null)
                                {
                                    this.CreateArchiFrameList_AddByMesh(architectureEntity, isPlaneViewport, viewport, list);
                                }

                                MachineFoundation machineFoundationEntity = entity as MachineFoundation;

                                if (machineFoundationEntity != null)
                                {
                                    CreateArchiFrameList_AddByMesh(machineFoundationEntity, isPlaneViewport, viewport, list);
                                }
                            }
                        }
                    }
                }
            }

            // Automatic envelope: every built info is cut by the outlines of the other members it
            // may touch. Every mode except None and OnlyFixture takes this branch.
            if (envelopeMode != EnvelopeModeFlags.None && envelopeMode != EnvelopeModeFlags.OnlyFixture)
            {
                List<AutoEnvelopeRangeInfo> autoEnvelopeRangeInfoList = new List<AutoEnvelopeRangeInfo>();
                DbEntities tmpEntities;

                // All takes candidates from every entity in the database; the other modes take
                // them only from the entities passed in.
                if (envelopeMode == EnvelopeModeFlags.All)
                {
                    tmpEntities = this.database.FindEntities();
                }
                else
                {
                    tmpEntities = entities;
                }

                // Only architecture entities that are drawn in the viewport and return a non-null
                // range info become candidates.
                foreach (DbEntity entity in tmpEntities.Values)
                {
                    ArchitectureEntity architectureEntity = entity as ArchitectureEntity;

                    if (architectureEntity != null && architectureEntity.IsDraw(viewport))
                    {
                        AutoEnvelopeRangeInfo info = architectureEntity.CreateAutoEnvelopeRangeInfo();

                        if (info != null)
                        {
                            autoEnvelopeRangeInfoList.Add(info);
                        }
                    }
                }

                // For each info, the cut shapes are gathered in a new EnvelopeData, the info is
                // scaled, and then the automatic and manual cuts are applied.
                for (index0 = 0; index0 < list.Count; index0++)
                {
                    // A fresh EnvelopeData for each info, so the cuts from one member never leak
                    // into another.
                    EnvelopeData envelopeData = new EnvelopeData();
                    AutoEnvelopeRangeInfo rangeInfo = list[index0].RangeInfo;

                    foreach (AutoEnvelopeRangeInfo info0 in autoEnvelopeRangeInfoList)
                    {
                        // The info's own entity is skipped. Mesh-built infos share their entity's
                        // ID, so none of the faces of one member cut each other.
                        if (list[index0].EntityID != info0.Entity.ID)
                        {
                            // In a plan viewport, a candidate must overlap the info's range box on
                            // all three axes; the comparisons are inclusive, so ranges [0,10] and
                            // [10,20] on X count as overlapping. rangeInfo is only read in plan
                            // viewports, and the machine foundation builder, which passes a null
                            // range, only adds infos for non-plan viewports. Other viewports test
                            // every candidate.
                            if (!isPlaneViewport ||
                                (rangeInfo.Minimum.X <= info0.Maximum.X && rangeInfo.Minimum.Y <= info0.Maximum.Y && rangeInfo.Minimum.Z <= info0.Maximum.Z &&
                                rangeInfo.Maximum.X >= info0.Minimum.X && rangeInfo.Maximum.Y >= info0.Minimum.Y && rangeInfo.Maximum.Z >= info0.Minimum.Z))
                            {
                                DbEntity entity = info0.Entity;

                                // With envelope true, each builder passes the candidate's outline
                                // to list[index0].Envelope. That info's own override decides
                                // whether to add cut lines to envelopeData. Machine foundations
                                // are never used as cutters here.
                                if (entity is AWall WallEntityTmp)
                                {
                                    this.CreateArchiFrameList_Add(true, WallEntityTmp, isPlaneViewport, viewport, null, list[index0], envelopeData, isEnvelopeFixture);
                                }
                                else if (entity is APillar PillarEntityTmp)
                                {
                                    this.CreateArchiFrameList_Add(true, PillarEntityTmp, isPlaneViewport, viewport, null, list[index0], envelopeData);
                                }
                                else if (entity is ABeam BeamEntityTmp)
                                {
                                    this.CreateArchiFrameList_Add(true, BeamEntityTmp, isPlaneViewport, viewport, null, list[index0], envelopeData);
                                }
                                else if (entity is AFloor FloorEntityTmp)
                                {
                                    this.CreateArchiFrameList_Add(true, FloorEntityTmp, isPlaneViewport, viewport, null, list[index0], envelopeData);
                                }
                            }
                        }
                    }

                    // The cut shapes were gathered in unscaled coordinates, so the info and
                    // envelopeData are scaled by the same factor before the cuts are applied.
                    // Every info is scaled here, which is why the else branch below scales only
                    // when this branch is skipped.
                    list[index0].Scale(viewport.TransformScale);

                    // With no gathered cuts, the info's lists stay as built.
                    if (envelopeData.Count != 0)
                    {
                        envelopeData.Scale(viewport.TransformScale);
                        list[index0].Envelope(envelopeData); //ここで包絡の図形作成の処理に入る
                    }

                    // Manual envelope data is stored per viewport ID on the entity and is applied
                    // after the automatic cuts.
                    ArchitectureEntity architectureEntity = this.database.FindEntity(list[index0].EntityID) as ArchitectureEntity;

                    if (architectureEntity != null && architectureEntity.HasManualEnvelopeData(viewport.ID))
                    {
                        EnvelopeData envData = architectureEntity.GetManualEnvelopeData(viewport.ID);

                        if (envData.Count != 0)
                        {
                            envData.Scale(viewport.TransformScale);

							// Unlike the automatic data, which was built from points already moved
							// by the transform matrix, manual data is rotated into viewport
							// coordinates here, and only for non-plan viewports.
							if (!isPlaneViewport)
							{
								envData.Rotate(viewport.TransformMatrix);
							}

							list[index0].Envelope(envData);
                        }
                    }

                    // An info whose lists were all cut away is dropped. The index steps back so
                    // that the item that moves into this slot is not skipped.
                    if (list[index0].IsEmpty)
                    {
                        list.RemoveAt(index0);
                        index0--;
                    }
                }
            }
            else
            {
                // Without envelope processing, each info still needs the viewport scale.
                for (index1 = 0; index1 < list.Count; index1++)
                {
                    list[index1].Scale(viewport.TransformScale);
                }
            }

            if (this.IncludeFigure2D)
            {
                // size marks where the 2D figures start, so the scaling loop below touches only
                // them; the building infos were already scaled above.
                int size = list.Count;

                // 2D entities drawn in the viewport are added as open or closed polylines, circles
                // or arcs. The arc and circle builders skip shapes whose plane does not match the
                // viewport.
                foreach (DbEntity entity in entities.Values)
                {
                    if (entity.IsDraw(viewport))
                    {
                        if (entity is ValleLia.Entities.General.Line lineTmp)
                        {
                            this.CreateArchiFrameList_Add(lineTmp, viewport, list);
                        }
                        else if (entity is ValleLia.Entities.General.Polyline polylineTmp)
                        {
                            this.CreateArchiFrameList_Add(polylineTmp, viewport, list);
                        }
                        else if (entity is ValleLia.Entities.General.Rectangle rectangleTmp)
                        {
                            this.CreateArchiFrameList_Add(rectangleTmp, viewport, list);
                        }
                        else if (entity is ValleLia.Entities.General.Circle circleTmp)
                        {
                            this.CreateArchiFrameList_Add(circleTmp, viewport, list);
                        }
                        else if (entity is ValleLia.Entities.General.Arc arcTmp)
                        {
                            this.CreateArchiFrameList_Add(arcTmp, viewport, list);
                        }
                    }
                }

                // Scales only the infos appended by this block.
                for (index2 = size; index2 < list.Count; index2++)
                {
                    list[index2].Scale(viewport.TransformScale);
                }
            }

            // Overlap trimming between different infos, run in the same modes as the automatic
            // envelope and including the 2D figures. Only lists 1 are examined.
            if (envelopeMode != EnvelopeModeFlags.None && envelopeMode != EnvelopeModeFlags.OnlyFixture)
            {
                for (index3 = 0; index3 < list.Count; index3++)
                {
                    for (index4 = 0; index4 < list.Count; index4++)
                    {
                        if (index3 != index4)
                        {
                            // Each line l0 of info index3 is compared with each line l1 of every
                            // other info.
                            for (index5 = 0; index5 < list[index3].LineList1.Count; index5++)
                            {
                                for (index6 = 0; index6 < list[index4].LineList1.Count; index6++)
                                {
                                    Line l0 = list[index3].LineList1[index5];
                                    Line l1 = list[index4].LineList1[index6];

                                    // Collinear test: the directions are parallel in XY, and l1's
                                    // midpoint lies within epsilonDivision of l0's line.
                                    if (l0.Vector.IsParallelXY(l1.Vector))
                                    {
                                        Point point = l1.Middle;

                                        // If l1 lies on l0's line only somewhere else along it,
                                        // the end tests below both fail and l0 is kept as it is.
                                        if (Calc.IsNearZero(l0.DistanceXY(point), epsilonDivision))
                                        {
                                            bool startOnLine = l1.IsOnLineXY(l0.S, epsilonDivision);
                                            bool endOnLine = l1.IsOnLineXY(l0.E, epsilonDivision);

                                            // If both ends of l0 lie on l1, l0 is fully covered
                                            // and is removed. If only its start lies on l1, the
                                            // start moves to whichever end of l1 is nearer l0's
                                            // end. Example: l0 (0,0)-(10,0) and l1 (-5,0)-(4,0);
                                            // l1.E is 6 from (10,0) and l1.S is 15, so l0 becomes
                                            // (4,0)-(10,0).
                                            if (startOnLine)
                                            {
                                                // The index steps back so that the line which moves
                                                // into this slot is tested against the same info.
                                                if (endOnLine)
                                                {
                                                    list[index3].LineList1.RemoveAt(index5);
                                                    index5--;
                                                }
                                                else
                                                {
                                                    // l3 is the same element as l0; only l0's end E is
                                                    // kept in the trimmed line.
                                                    Line l3 = list[index3].LineList1[index5];
                                                    Point pStart; // 始点側の点を整理

                                                    if (l0.E.DistanceXY(l1.S) < l0.E.DistanceXY(l1.E))
                                                    {
                                                        pStart = l1.S;
                                                    }
                                                    else
                                                    {
                                                        pStart = l1.E;
                                                    }

                                                    Line l4 = new Line(pStart, l3.E);

                                                    list[index3].LineList1[index5] = l4;
                                                }

                                                // After a change, the search leaves the inner loop,
                                                // so l0 is trimmed against at most one line of each
                                                // other info per pass. A line l1 lying strictly
                                                // inside l0, with neither end of l0 on it, is left
                                                // alone.
                                                break;
                                            }
                                            else if (endOnLine)
                                            {
                                                // The mirror case: only l0's end lies on l1, so the
                                                // end moves to whichever end of l1 is nearer l0's
                                                // start. Example: l0 (0,0)-(10,0) and l1
                                                // (6,0)-(15,0); l1.S is 6 from (0,0), so l0 becomes
                                                // (0,0)-(6,0).
                                                Point pEnd; // 終点側の点を整理

                                                if (l0.S.DistanceXY(l1.S) < l0.S.DistanceXY(l1.E))
                                                {
                                                    pEnd = l1.S;
                                                }
                                                else
                                                {
                                                    pEnd = l1.E;
                                                }

                                                Line lineTmp = list[index3].LineList1[index5];
                                                Line l2 = new Line(lineTmp.S, pEnd);

                                                list[index3].LineList1[index5] = l2;

                                                // As in the start case, only one trim per other info
                                                // is applied before moving on.
                                                break;
                                            }
                                        }
                                    }
                                }
                            } // 直線

                            // Arcs are trimmed only when they lie on the same circle: parallel
                            // normals, and centers and radii within epsilonDivision. An arc is
                            // removed only when both of its ends lie on the other arc; partial
                            // overlaps are kept.
                            for (index7 = 0; index7 < list[index3].ArcList1.Count; index7++)
                            {
                                for (index8 = 0; index8 < list[index4].ArcList1.Count; index8++)
                                {
                                    Arc a0 = list[index3].ArcList1[index7];
                                    Arc a1 = list[index4].ArcList1[index8];

                                    if (a0.Normal.IsParallel(a1.Normal)
                                        && a0.Center.IsNearXY(a1.Center, epsilonDivision)
                                        && Calc.IsNearValue(a0.Radius, a1.Radius, epsilonDivision))
                                    {
                                        Point pS = a0.S;
                                        bool startOnLine = a1.IsOnLineXY(pS, epsilonDivision);
                                        Point pE = a0.E;
                                        bool endOnLine = a1.IsOnLineXY(pE, epsilonDivision);

                                        // Only full coverage counts, for example an arc from 30 to
                                        // 90 lying on an arc from 0 to 180.
                                        if (startOnLine && endOnLine)
                                        {
                                            list[index3].ArcList1.RemoveAt(index7);
                                            index7--;

                                            break;
                                        }
                                    }
                                }
                            } // Arc
                        }
                    }

                    // Infos left empty are removed, stepping back so that the shifted next info is
                    // still processed.
                    if (list[index3].IsEmpty)
                    {
                        list.RemoveAt(index3);
                        index3--;
                    }
                }
            } // ダブる要素の削除

            // Double-line mode: each info's list-1 geometry is split at every crossing with the
            // other infos' list-1 lines and arcs. Each info then copies its list 1 reversed into
            // list 2.
            if (this.IsDoubleLine)
            {
                for (index9 = 0; index9 < list.Count; index9++)
                {
                    for (index10 = 0; index10 < list.Count; index10++)
                    {
                        if (index9 != index10)
                        {
                            for (index11 = 0; index11 < list[index10].LineList1.Count; index11++)
                            {
                                Line line = list[index10].LineList1[index11];

                                // Divide replaces the target's elements with their split pieces,
                                // and the target may later serve as a cutter for other infos. The
                                // splitting therefore depends on the order of the infos.
                                list[index9].Divide(line);
                            }

                            for (index12 = 0; index12 < list[index10].ArcList1.Count; index12++)
                            {
                                Arc arc = list[index10].ArcList1[index12];

                                list[index9].Divide(arc);
                            }
                        }
                    }
                }

                // Mirroring runs only after all splitting is done, so list 2 mirrors the final
                // split lines.
                for (index13 = 0; index13 < list.Count; index13++)
                {
                    list[index13].ToDoubleLine();
                }
            }

            // The result and the viewport are replaced together, so GetTerritoryInfos and the
            // later searches use the geometry of this call.
            this.territoryInfos = list;
            this.viewport = viewport;

            return true;
        }

        /// <summary>
        /// 機械基礎の図形情報リストを生成する。有効な図形の場合はTrueを返す。
        /// </summary>
        /// <param name="envelope">包絡処理するか</param>
        /// <param name="machineFoundation">取得する機械基礎</param>
        /// <param name="isPlaneViewport">縄張り計算に用いるビューポートが平面ビューポートか</param>
        /// <param name="viewport">目的のビューポート</param>
        /// <param name="archiFrameList">縄張り計算に用いる部材の情報リスト</param>
        /// <param name="archiFrameEnvelope">包絡縄張り計算に用いる部材の情報オブジェクト</param>
        /// <param name="autoEnvelopeData">包絡縄張り計算に用いる自動包絡データ</param>
        /// <returns>成否</returns>
        /// <auto_generated>On</auto_generated>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CreateArchiFrameList_Add(
            [MarshalAs(UnmanagedType.U1)]
            bool envelope, MachineFoundation machineFoundation,
            [MarshalAs(UnmanagedType.U1)]
            bool isPlaneViewport, Viewport viewport, List<TerritoryInfo> archiFrameList,
            TerritoryInfo archiFrameEnvelope,
            EnvelopeData autoEnvelopeData)
		{
            // Builds a rectangle for a machine foundation seen edge-on. It is accepted only in
            // non-plan viewports where the foundation's normal, its upper normal, Z and the
            // viewport's YVector are all parallel. A false result lets CreateTerritoryInfos fall
            // back to the mesh builder.
            int index0;
            double thickness;
            PointArray points;
            Point centerLower;
            double maxZ;
            double minZ;
            double diffLength;
            PointArray points0;
            bool isSuccess = false;

			// Plan viewports are rejected here, so every info from this builder is an
			// elevation-style rectangle.
			if (machineFoundation.Normal.IsParallel(Point.ZVector) && !isPlaneViewport)
			{
                if (machineFoundation.Normal.IsParallel(machineFoundation.NormalOfUpper) &&
                machineFoundation.Normal.IsParallel(viewport.YVector))
                {
                    // Only the polyface points feed the horizontal extent; thickness comes from
                    // the entity itself.
                    points = machineFoundation.Polyface.GetPoints();
                    thickness = machineFoundation.Thickness;

                    // The rectangle's center is offset from BasePoint by half the thickness along
                    // the viewport's YVector.
                    Point heigthVector = viewport.YVector * thickness * 0.5;

                    centerLower = machineFoundation.BasePoint + heigthVector;
                    // The horizontal span is the spread of the Point.Valvavan values of all
                    // polyface points taken with viewport.Vector; diffLength is the largest value
                    // minus the smallest. The first point seeds both bounds.
                    minZ = Point.Valvavan(points[0], viewport.Vector);
                    maxZ = Point.Valvavan(points[0], viewport.Vector);

                    for (index0 = 1; index0 < points.Count; index0++)
                    {
                        double value = Point.Valvavan(points[index0], viewport.Vector);

                        if (value < minZ)
                        {
                            minZ = value;
                        }

                        if (value > maxZ)
                        {
                            maxZ = value;
                        }
                    }

                    // For example, values of -2, 1 and 3 give diffLength 5.
                    diffLength = maxZ - minZ;

                    points0 = new PointArray();

                    // The corners are the center plus or minus half diffLength along
                    // viewport.Vector and half the thickness along viewport.YVector, in the order
                    // (+,+), (-,+), (-,-), (+,-). With center (0,0), diffLength 4 and thickness 2
                    // this gives (2,1), (-2,1), (-2,-1), (2,-1).
                    Point point0 = viewport.YVector * thickness * 0.5;
                    Point point1 = viewport.Vector * diffLength * 0.5;
                    Point point2 = centerLower + point1 + point0;

                    points0.Add(point2);

                    Point point3 = viewport.YVector * thickness * 0.5;
                    Point point4 = viewport.Vector * diffLength * 0.5;
                    Point point5 = centerLower - point4 + point3;

                    points0.Add(point5);

                    Point point6 = viewport.YVector * thickness * 0.5;
                    Point point7 = viewport.Vector * diffLength * 0.5;
                    Point point8 = centerLower - point7 - point6;

                    points0.Add(point8);

                    Point point9 = viewport.YVector * thickness * 0.5;
                    Point point10 = viewport.Vector * diffLength * 0.5;
                    Point point11 = centerLower + point10 - point9;

                    points0.Add(point11);

                    // The corners are moved into viewport coordinates; scaling happens later in
                    // CreateTerritoryInfos.
                    points0 *= viewport.TransformMatrix;

                    Point normal0 = Point.ZVector;
                    Point vector0 = Point.XVector;

                    // The info is added with XVector as its direction, ZVector as its normal and
                    // no range info. IsWall makes PassLine, PassArc and IsEdgeLine apply wall
                    // rules to it.
                    archiFrameList.Add(new TerritoryInfoPolygon(machineFoundation.ID, vector0, normal0, null, points0));
                    archiFrameList[archiFrameList.Count - 1].IsWall = true;
                    isSuccess = true;
                }
            }
			
            // isSuccess is true only when a rectangle was added.
            return isSuccess;
        }

        /// <summary>
		/// 床の図形情報リストを生成する。有効な図形の場合はTrueを返す。
		/// </summary>
		/// <param name="envelope">包絡処理するか</param>
		/// <param name="floor">取得する床</param>
		/// <param name="isPlaneViewport">縄張り計算に用いるビューポートが平面ビューポートか</param>
		/// <param name="viewport">目的のビューポート</param>
		/// <param name="archiFrameList">縄張り計算に用いる部材の情報リスト</param>
		/// <param name="archiFrameEnvelope">包絡縄張り計算に用いる部材の情報オブジェクト</param>
		/// <param name="autoEnvelopeData">包絡縄張り計算に用いる自動包絡データ</param>
		/// <returns>成否</returns>
		/// <auto_generated>On</auto_generated>
		[return: MarshalAs(UnmanagedType.U1)]
        private bool CreateArchiFrameList_Add(
            [MarshalAs(UnmanagedType.U1)]
            bool envelope, AFloor floor,
            [MarshalAs(UnmanagedType.U1)]
            bool isPlaneViewport, Viewport viewport, List<TerritoryInfo> archiFrameList,
            TerritoryInfo archiFrameEnvelope,
            EnvelopeData autoEnvelopeData)
		{
            // Same edge-on rectangle as the machine foundation builder, using ThicknessOfSlab. In
            // envelope mode the rectangle is passed to archiFrameEnvelope as a cutter instead of
            // being added to the list.
            int index0;
            double thickness;
            PointArray points;
            Point centerLower;
            double maxZ;
            double minZ;
            double diffLength;
            PointArray points0;
            bool isSuccess = false;

			// Accepted only in non-plan viewports, with the floor normal, its upper normal, Z and
			// viewport.YVector all parallel.
			if (floor.Normal.IsParallel(Point.ZVector) && !isPlaneViewport)
			{
                if (floor.Normal.IsParallel(floor.NormalOfUpper) &&
                floor.Normal.IsParallel(viewport.YVector))
                {
                    // The horizontal span again comes from the Point.Valvavan values of the
                    // polyface points with viewport.Vector.
                    points = floor.Polyface.GetPoints();
                    thickness = floor.ThicknessOfSlab;

                    // Unlike the machine foundation builder, the center is BasePoint minus half
                    // the thickness along the floor's own normal.
                    Point heigthVector = floor.Normal * thickness * 0.5;

                    centerLower = floor.BasePoint - heigthVector;
                    minZ = Point.Valvavan(points[0], viewport.Vector);
                    maxZ = Point.Valvavan(points[0], viewport.Vector);

                    for (index0 = 1; index0 < points.Count; index0++)
                    {
                        double value = Point.Valvavan(points[index0], viewport.Vector);

                        if (value < minZ)
                        {
                            minZ = value;
                        }

                        if (value > maxZ)
                        {
                            maxZ = value;
                        }
                    }

                    diffLength = maxZ - minZ;
                    points0 = new PointArray();

                    Point point0 = viewport.YVector * thickness * 0.5;
                    Point point1 = viewport.Vector * diffLength * 0.5;
                    Point point2 = centerLower + point1 + point0;

                    points0.Add(point2);

                    Point point3 = viewport.YVector * thickness * 0.5;
                    Point point4 = viewport.Vector * diffLength * 0.5;
                    Point point5 = centerLower - point4 + point3;

                    points0.Add(point5);

                    Point point6 = viewport.YVector * thickness * 0.5;
                    Point point7 = viewport.Vector * diffLength * 0.5;
                    Point point8 = centerLower - point7 - point6;

                    points0.Add(point8);

                    Point point9 = viewport.YVector * thickness * 0.5;
                    Point point10 = viewport.Vector * diffLength * 0.5;
                    Point point11 = centerLower + point10 - point9;

                    points0.Add(point11);

                    points0 *= viewport.TransformMatrix;

                    // In envelope mode nothing is added to the list; archiFrameEnvelope's override
                    // decides whether this rectangle cuts it.
                    if (envelope)
                    {
                        archiFrameEnvelope.Envelope(autoEnvelopeData, points0);
                    }
                    else
                    {
                        Point normal0 = Point.ZVector;
                        Point vector0 = Point.XVector;

                        // Carries the floor's range info, which the automatic envelope uses for
                        // its box overlap test in plan viewports.
                        archiFrameList.Add(new TerritoryInfoPolygon(floor.ID, vector0, normal0, floor.CreateAutoEnvelopeRangeInfo(), points0));
                        archiFrameList[archiFrameList.Count - 1].IsWall = true;
                    }

                    isSuccess = true;
                }
            }

            return isSuccess;
        }

        /// <summary>
		/// 梁の図形情報リストを生成する。有効な図形の場合はTrueを返す。
		/// </summary>
		/// <param name="envelope">包絡処理するか</param>
		/// <param name="beam">取得する長方体の梁</param>
		/// <param name="isPlaneViewport">縄張り計算に用いるビューポートが平面ビューポートか</param>
		/// <param name="viewport">目的のビューポート</param>
		/// <param name="archiFrameList">縄張り計算に用いる部材の情報リスト</param>
		/// <param name="archiFrameEnvelope">包絡縄張り計算に用いる部材の情報オブジェクト</param>
		/// <param name="autoEnvelopeData">包絡縄張り計算に用いる自動包絡データ</param>
		/// <returns>成否</returns>
		/// <auto_generated>On</auto_generated>
		[return: MarshalAs(UnmanagedType.U1)]
        private bool CreateArchiFrameList_Add(
            [MarshalAs(UnmanagedType.U1)]
            bool envelope, ABeam beam,
            [MarshalAs(UnmanagedType.U1)]
            bool isPlaneViewport, Viewport viewport, List<TerritoryInfo> archiFrameList,
            TerritoryInfo archiFrameEnvelope,
            EnvelopeData autoEnvelopeData)
		{
            // Builds a rectangle for a beam seen end-on in a non-plan viewport. The beam's normal
            // must be parallel to Z, and viewport.Vector parallel to the beam's YVector.
            bool isSuccess = false;

			// Plan viewports and other beam orientations return false, which lets
			// CreateTerritoryInfos fall back to the mesh builder.
			if (beam.Normal.IsParallel(Point.ZVector) && !isPlaneViewport &&
                viewport.Vector.IsParallel(beam.YVector))
			{
				Matrix transformMatrix = viewport.TransformMatrix;
				Point normal = beam.Normal * transformMatrix;
				Matrix transformMatrix0 = viewport.TransformMatrix;
				Point vector = beam.Vector * transformMatrix0;

				// An arc beam with a nonzero OffsetOfArc is rejected, as is a square beam with a
				// back offset or a haunch on either end. Every other beam gets the rectangle.
				if (beam.Type == ABeam.BeamType.Arc && beam.OffsetOfArc != 0d)
				{
				}
                else if (!(beam.Type == ABeam.BeamType.Square && (beam.OffsetOfBack != 0d ||
                    beam.HaunchStyle1 != ABeam.HaunchStyle.Flat || beam.HaunchStyle2 != ABeam.HaunchStyle.Flat)))
                {
                    // The rectangle is centered on the midpoint of the lower and upper center
                    // points, is BackOfBeam tall along viewport.YVector and BreadthOfBeam wide
                    // along viewport.Vector.
                    PointArray points = new PointArray();
                    Point centerLower = beam.CenterPointOfLower;
                    Point centerUpper = beam.CenterPointOfUpper;
                    Point point = (centerUpper + centerLower) * 0.5;
                    // Example: BackOfBeam 6 and BreadthOfBeam 4 around center (0,0) give corners
                    // (2,3), (-2,3), (-2,-3), (2,-3) in the (+,+), (-,+), (-,-), (+,-) order.
                    Point point0 = viewport.YVector * beam.BackOfBeam * 0.5;
                    Point point1 = viewport.Vector * beam.BreadthOfBeam * 0.5;
                    Point point2 = point + point1 + point0;

                    points.Add(point2);

                    Point point3 = viewport.YVector * beam.BackOfBeam * 0.5;
                    Point point4 = viewport.Vector * beam.BreadthOfBeam * 0.5;
                    Point point5 = point - point4 + point3;

                    points.Add(point5);

                    Point point6 = viewport.YVector * beam.BackOfBeam * 0.5;
                    Point point7 = viewport.Vector * beam.BreadthOfBeam * 0.5;
                    Point point8 = point - point7 - point6;

                    points.Add(point8);

                    Point point9 = viewport.YVector * beam.BackOfBeam * 0.5;
                    Point point10 = viewport.Vector * beam.BreadthOfBeam * 0.5;
                    Point point11 = point + point10 - point9;

                    points.Add(point11);

                    // Moved into viewport coordinates before use, like every other builder.
                    points *= viewport.TransformMatrix;

                    // In envelope mode the rectangle becomes a cutter for archiFrameEnvelope;
                    // otherwise it is added as a wall-flagged info.
                    if (envelope)
                    {
                        archiFrameEnvelope.Envelope(autoEnvelopeData, points);
                    }
                    else
                    {
                        // The transformed normal and vector computed above are passed, in this
                        // order, as the info's vector and normal arguments.
                        archiFrameList.Add(new TerritoryInfoPolygon(beam.ID, normal, vector, beam.CreateAutoEnvelopeRangeInfo(), points));
                        archiFrameList[archiFrameList.Count - 1].IsWall = true;
                    }

                    isSuccess = true;
                }
            }
			
            // isSuccess is true for both envelope and list use whenever a rectangle was built.
            return isSuccess;
        }

        /// <summary>
		/// 柱の図形情報リストを生成する。有効な図形の場合はTrueを返す。
		/// </summary>
		/// <param name="envelope">包絡処理するか</param>
		/// <param name="pillar">取得する柱</param>
		/// <param name="isPlaneViewport">縄張り計算に用いるビューポートが平面ビューポートか</param>
		/// <param name="viewport">目的のビューポート</param>
		/// <param name="archiFrameList">縄張り計算に用いる部材の情報リスト</param>
		/// <param name="archiFrameEnvelope">包絡縄張り計算に用いる部材の情報オブジェクト</param>
		/// <param name="autoEnvelopeData">包絡縄張り計算に用いる自動包絡データ</param>
		/// <returns>成否</returns>
		/// <auto_generated>On</auto_generated>
		[return: MarshalAs(UnmanagedType.U1)]
        private bool CreateArchiFrameList_Add(
            [MarshalAs(UnmanagedType.U1)]
            bool envelope, APillar pillar,
            [MarshalAs(UnmanagedType.U1)]
            bool isPlaneViewport, Viewport viewport, List<TerritoryInfo> archiFrameList,
            TerritoryInfo archiFrameEnvelope,
            EnvelopeData autoEnvelopeData)
		{
            // Pillars are handled only when their normal is parallel to Z. Plan viewports use the
            // pillar's own outline; other viewports use an edge-on rectangle.
            bool isSuccess = false;

			// Any other pillar orientation returns false.
			if (pillar.Normal.IsParallel(Point.ZVector))
			{
				if (isPlaneViewport)
				{
					// In plan view, only pillars without width or height offsets qualify.
					if (pillar.OffsetOfWidth == 0d && pillar.OffsetOfHeight == 0d)
					{
						Matrix transformMatrix = viewport.TransformMatrix;
						Point vector0 = pillar.Vector * transformMatrix;
						Matrix transformMatrix0 = viewport.TransformMatrix;
						Point normal0 = Point.ZVector * transformMatrix0;

						// Round pillars become a TerritoryInfoCylinder: one 360-degree arc from
						// the pillar's circle.
						if (pillar.Type == APillar.PillarType.Round)
						{
							// The circle is moved into viewport coordinates like the polygon
							// points below.
							Circle circle = pillar.GetCircle();
							Matrix transformMatrix1 = viewport.TransformMatrix;

							circle *= transformMatrix1;

                            if (envelope)
                            {
                                archiFrameEnvelope.Envelope(autoEnvelopeData, circle);
                            }
                            else
                            {
                                // Plan-view pillar infos are not wall-flagged, so PassLine and
                                // IsEdgeLine treat them as ordinary shapes.
                                archiFrameList.Add(new TerritoryInfoCylinder(pillar.ID, vector0, normal0, pillar.CreateAutoEnvelopeRangeInfo(), circle));

                            }

                            isSuccess = true;
						}
						else if (pillar.Type == APillar.PillarType.Square)
						{
							// Square pillars use their polygon points. Other pillar types reach no
							// branch and return false.
							PointArray points = pillar.GetPolygonPoints();
							Matrix transformMatrix1 = viewport.TransformMatrix;

							points *= transformMatrix1;

                            if (envelope)
                            {
                                archiFrameEnvelope.Envelope(autoEnvelopeData, points);
                            }
                            else
                            {
                                archiFrameList.Add(new TerritoryInfoPolygon(pillar.ID, vector0, normal0, pillar.CreateAutoEnvelopeRangeInfo(), points));
                            }

                            isSuccess = true;
                        }
                    }
				}
				else
				{
					// In non-plan viewports, either the pillar's YVector or its Vector must be
					// parallel to viewport.Vector, otherwise it returns false.
					if ((!pillar.YVector.IsParallel(viewport.Vector) &&
                        !pillar.Vector.IsParallel(viewport.Vector)))
					{
					}
                    else
                    {
                        Matrix transformMatrix = viewport.TransformMatrix;
                        Point normal0 = pillar.Normal * transformMatrix;
                        Matrix transformMatrix0 = viewport.TransformMatrix;
                        Point vector0 = pillar.Vector * transformMatrix0;

                        // Polygon pillars and pillars with width or height offsets are rejected,
                        // as is any pillar whose CutVector is not parallel to its normal.
                        if (!(pillar.Type == APillar.PillarType.Polygon ||
                            pillar.OffsetOfWidth != 0d || pillar.OffsetOfHeight != 0d))
                        {
                            if (pillar.CutVector.IsParallel(pillar.Normal))
                            {
                                double value;

                                // The visible width is Width when the pillar's Vector runs along
                                // viewport.Vector or the pillar is round, and Height otherwise.
                                // The rectangle's vertical size is Depth.
                                if ((pillar.Vector.IsParallel(viewport.Vector)
                                    || pillar.Type == APillar.PillarType.Round))
                                {
                                    value = pillar.Width;
                                }
                                else
                                {
                                    value = pillar.Height;
                                }

                                // Corners are CenterPoint plus or minus half the chosen width
                                // along viewport.Vector and half Depth along viewport.YVector, in
                                // the same four-corner order as the other builders.
                                PointArray points = new PointArray();

                                Point point = viewport.YVector * pillar.Depth * 0.5;
                                Point point0 = viewport.Vector * value * 0.5;
                                Point point1 = pillar.CenterPoint + point0 + point;

                                points.Add(point1);

                                Point point2 = viewport.YVector * pillar.Depth * 0.5;
                                Point point3 = viewport.Vector * value * 0.5;
                                Point point4 = pillar.CenterPoint - point3 + point2;

                                points.Add(point4);

                                Point point5 = viewport.YVector * pillar.Depth * 0.5;
                                Point point6 = viewport.Vector * value * 0.5;
                                Point point7 = pillar.CenterPoint - point6 - point5;

                                points.Add(point7);

                                Point point8 = viewport.YVector * pillar.Depth * 0.5;
                                Point point9 = viewport.Vector * value * 0.5;
                                Point point10 = pillar.CenterPoint + point9 - point8;

                                points.Add(point10);

                                points *= viewport.TransformMatrix;

                                if (envelope)
                                {
                                    archiFrameEnvelope.Envelope(autoEnvelopeData, points);
                                }
                                else
                                {
                                    // Edge-on pillars are wall-flagged, unlike plan-view pillars.
                                    archiFrameList.Add(new TerritoryInfoPolygon(pillar.ID, normal0, vector0, pillar.CreateAutoEnvelopeRangeInfo(), points));
                                    archiFrameList[archiFrameList.Count - 1].IsWall = true;
                                }

                                isSuccess = true;
                            }
                        }
                    }
				}
			}
			
            return isSuccess;
        }

        /// <summary>
		/// 壁の図形情報リストを生成する。有効な図形の場合はTrueを返す。
		/// </summary>
		/// <param name="envelope">包絡するか</param>
		/// <param name="wall">取得する長方体の壁</param>
		/// <param name="isPlaneViewport">縄張り計算に用いるビューポートが平面ビューポートか</param>
		/// <param name="viewport">目的のビューポート</param>
		/// <param name="archiFrameList">縄張り計算に用いる部材の情報リスト</param>
		/// <param name="archiFrameEnvelope">包絡縄張り計算に用いる部材の情報オブジェクト</param>
		/// <param name="autoEnvelopeData">包絡縄張り計算に用いる自動包絡データ</param>
		/// <param name="isEnvelopeFixture">建具による包絡図形を取得するか</param>
		/// <returns>成否</returns>
		/// <auto_generated>On</auto_generated>
		[return: MarshalAs(UnmanagedType.U1)]
        private bool CreateArchiFrameList_Add(
            [MarshalAs(UnmanagedType.U1)]
            bool envelope, AWall wall,
            [MarshalAs(UnmanagedType.U1)]
            bool isPlaneViewport, Viewport viewport, List<TerritoryInfo> archiFrameList,
            TerritoryInfo archiFrameEnvelope,
            EnvelopeData autoEnvelopeData,
            [MarshalAs(UnmanagedType.U1)]
            bool isEnvelopeFixture)
		{
            // Walls are handled only when their normal is parallel to Z. Plan view gives a bend or
            // polygon outline, optionally with fixture outlines; other viewports give an edge-on
            // rectangle.
            PointArray points;
            bool isSuccess = false;

			// Any other wall orientation returns false.
			if (wall.Normal.IsParallel(Point.ZVector))
			{
				if (isPlaneViewport)
				{
					Matrix transformMatrix = viewport.TransformMatrix;
					Point vector0 = wall.Vector * transformMatrix;
					Matrix transformMatrix0 = viewport.TransformMatrix;
					Point normal0 = Point.ZVector * transformMatrix0;
					bool wallAdded = false;

					// Only arc walls with a nonzero OffsetOfArc become a TerritoryInfoBend. An arc
					// wall with zero OffsetOfArc falls to the polygon branch.
					if (wall.Type == AWall.WallType.Arc && wall.OffsetOfArc != 0d)
					{
						Arc arc = wall.GetArc();
						Matrix transformMatrix1 = viewport.TransformMatrix;

						arc *= transformMatrix1;

                        if (envelope)
						{
                            // In envelope mode the wall's arc and thickness become a cutter for
                            // archiFrameEnvelope.
                            archiFrameEnvelope.Envelope(autoEnvelopeData, arc, wall.ThicknessOfWall);
                        }
                        else
                        {
                            // The bend info builds its two end caps and its two arcs from this arc
                            // and thickness.
                            archiFrameList.Add(new TerritoryInfoBend(wall.ID, vector0, normal0, wall.CreateAutoEnvelopeRangeInfo(), arc, wall.ThicknessOfWall));
                            archiFrameList[archiFrameList.Count - 1].IsWall = true;
                            wallAdded = true;
                        }

                        isSuccess = true;
					}
					else if (wall.OffsetOfThickness == 0d)
					{
						// Straight walls without a thickness offset use their polygon outline.
						// Walls with a thickness offset reach no branch and return false.
						PointArray points0 = wall.GetPolygonPoints();
						Matrix transformMatrix1 = viewport.TransformMatrix;

						points0 *= transformMatrix1;

                        if (envelope)
						{
                            archiFrameEnvelope.Envelope(autoEnvelopeData, points0);
                        }
                        else
                        {
                            archiFrameList.Add(new TerritoryInfoPolygon(wall.ID, vector0, normal0, wall.CreateAutoEnvelopeRangeInfo(), points0));
                            archiFrameList[archiFrameList.Count - 1].IsWall = true;
                            wallAdded = true;
                        }

                        isSuccess = true;
					}

					// Fixture outlines are attached only to a wall that was just added to the
					// list. wallAdded is false in envelope mode, so archiFrameList[Count-1] is that
					// wall.
					if (isEnvelopeFixture && wallAdded) // ここから LinkageItem の包絡図形処理
					{
						// Only linkage items whose name starts with "AutoEnvelope." and whose
						// entity is a Fixture drawn in this viewport contribute an outline.
						List<LinkageItem> linkageItems = wall.GetLinkageItems();

                        if (linkageItems != null)
                        {
                            foreach (LinkageItem linkage in linkageItems)
                            {
                                // Null or empty names are skipped before the prefix test.
                                if (!string.IsNullOrEmpty(linkage.Name))
                                {
                                    if (linkage.Name.StartsWith("AutoEnvelope."))
                                    {
                                        Fixture fixture = this.database.FindEntity(linkage.ID) as Fixture;

                                        if (fixture != null && fixture.IsDraw(viewport))
                                        {

                                            // Fixture points are rotated and scaled right away,
                                            // because the wall info is scaled later by
                                            // CreateTerritoryInfos while this list is not.
                                            points = fixture.GetPolygonPoints();

                                            Matrix transformMatrix2 = viewport.TransformMatrix;

                                            points.Rotate(transformMatrix2);
                                            points.Scale(viewport.TransformScale);

                                            // The list is created on the first fixture, so a wall
                                            // with no matching fixtures keeps FixturePointsList
                                            // null.
                                            if (archiFrameList[archiFrameList.Count - 1].FixturePointsList == null)
                                            {
                                                archiFrameList[archiFrameList.Count - 1].FixturePointsList = new List<PointArray>();
                                            }

                                            archiFrameList[archiFrameList.Count - 1].FixturePointsList.Add(points);
                                        }
                                    }
                                }
                            }
                        }
					}
                }
				else
				{
					// In non-plan viewports, only walls whose YVector is parallel to
					// viewport.Vector, that are not offset arc walls, and that have no depth or
					// thickness offset are accepted.
					if (wall.YVector.IsParallel(viewport.Vector))
					{
						if (!(wall.Type == AWall.WallType.Arc && wall.OffsetOfArc != 0d))
						{
							if (wall.OffsetOfDepth == 0d && wall.OffsetOfThickness == 0d)
							{
								Matrix transformMatrix = viewport.TransformMatrix;
								Point normal0 = wall.Normal * transformMatrix;
								Point vector0 = default(Point);

								// The info's direction is the wall's Vector, flipped when the
								// wall's YVector points against viewport.Vector, so that facing
								// walls get a consistent direction.
								if (wall.YVector.ComponentsOfVector(viewport.Vector) >= 0d)
								{
									Matrix transformMatrix0 = viewport.TransformMatrix;

									vector0 = wall.Vector * transformMatrix0;
								}
								else
								{
									Matrix transformMatrix1 = viewport.TransformMatrix;

									vector0 = -wall.Vector * transformMatrix1;
								}

								// Corners are CenterPoint plus or minus half Depth along
								// viewport.YVector and half ThicknessOfWall along viewport.Vector,
								// in the (+,+), (-,+), (-,-), (+,-) order.
								points = new PointArray();

								Point point = viewport.YVector * wall.Depth * 0.5;
								Point point0 = viewport.Vector * wall.ThicknessOfWall * 0.5;
								Point point1 = wall.CenterPoint + point0 + point;

								points.Add(point1);

								Point point2 = viewport.YVector * wall.Depth * 0.5;
								Point point3 = viewport.Vector * wall.ThicknessOfWall * 0.5;
								Point point4 = wall.CenterPoint - point3 + point2;

								points.Add(point4);

								Point point5 = viewport.YVector * wall.Depth * 0.5;
								Point point6 = viewport.Vector * wall.ThicknessOfWall * 0.5;
								Point point7 = wall.CenterPoint - point6 - point5;

								points.Add(point7);

								Point point8 = viewport.YVector * wall.Depth * 0.5;
								Point point9 = viewport.Vector * wall.ThicknessOfWall * 0.5;
								Point point10 = wall.CenterPoint + point9 - point8;

								points.Add(point10);

                                points *= viewport.TransformMatrix;

                                if (envelope)
                                {
                                    archiFrameEnvelope.Envelope(autoEnvelopeData, points);
                                }
                                else
                                {
                                    // The transformed normal and vector are passed, in this order,
                                    // as the info's vector and normal arguments.
                                    archiFrameList.Add(new TerritoryInfoPolygon(wall.ID, normal0, vector0, wall.CreateAutoEnvelopeRangeInfo(), points));
                                    archiFrameList[archiFrameList.Count - 1].IsWall = true;
                                }

                                isSuccess = true;
                            }
                        }
                    }
                }
			}

            return isSuccess;
        }

        /// <summary>
        /// 円弧の図形情報リストを生成する。
        /// </summary>
        /// <param name="arc">取得する円弧</param>
        /// <param name="viewport">目的のビューポート</param>
        /// <param name="archiFrameList">縄張り計算に用いる部材の情報リスト</param>
        /// <auto_generated>On</auto_generated>
        private void CreateArchiFrameList_Add(ValleLia.Entities.General.Arc arc, Viewport viewport, List<TerritoryInfo> archiFrameList)
        {
            // A 2D arc is used only when its normal is parallel to the viewport's normal, so arcs
            // drawn in another plane are ignored.
            Point normal = viewport.Normal;

            // The entity's center, normal, vector, radius and angles are copied into a math Arc
            // before transforming.
            if (arc.Normal.IsParallel(normal))
            {
                Arc arc0 = default(Arc);
                Point centerPoint = arc.CenterPoint;

                arc0.Center = centerPoint;

                Point normal0 = arc.Normal;

                arc0.Normal = normal0;

                Point vector = arc.Vector;

                arc0.Vector = vector;
                arc0.Radius = arc.Radius;
                arc0.StartAngle = arc.StartAngle;
                arc0.SweepAngle = arc.SweepAngle;

                Matrix transformMatrix = viewport.TransformMatrix;

                // Transforming the copy leaves the entity unchanged.
                arc0 *= transformMatrix;

                // TerritoryInfoArc puts this arc into ArcList1 as its only element.
                archiFrameList.Add(new TerritoryInfoArc(arc.ID, arc0));
            }
System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 円環の図形情報リストを生成する。
        /// </summary>
        /// <param name="circle">取得する円</param>
        /// <param name="viewport">目的のビューポート</param>
        /// <param name="archiFrameList">縄張り計算に用いる部材の情報リスト</param>
        /// <auto_generated>On</auto_generated>
        private void CreateArchiFrameList_Add(ValleLia.Entities.General.Circle circle, Viewport viewport, List<TerritoryInfo> archiFrameList)
        {
            // A circle is used only when its normal is parallel to the viewport's normal.
            Point normal = viewport.Normal;

            if (circle.Normal.IsParallel(normal))
            {
                // Copies the circle into a math Circle, then transforms that copy.
                Circle circle0 = default(Circle);
                Point centerPoint = circle.CenterPoint;

                circle0.Center = centerPoint;

                Point normal0 = circle.Normal;

                circle0.Normal = normal0;

                Point vector = circle.Vector;

                circle0.Vector = vector;
                circle0.Radius = circle.Radius;

                Matrix transformMatrix = viewport.TransformMatrix;

                circle0 *= transformMatrix;

                // TerritoryInfoCircle stores the circle as two half arcs so that the chain search
                // has endpoints to join.
                archiFrameList.Add(new TerritoryInfoCircle(circle.ID, circle0));
            }
System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 長方形の座標配列リストを生成する。
        /// </summary>
        /// <param name="rectangle">取得する長方形</param>
        /// <param name="viewport">目的のビューポート</param>
        /// <param name="archiFrameList">縄張り計算に用いる部材の情報リスト</param>
        /// <auto_generated>On</auto_generated>
        private void CreateArchiFrameList_Add(ValleLia.Entities.General.Rectangle rectangle, Viewport viewport, List<TerritoryInfo> archiFrameList)
        {
            // Corners are added in the order right-top, left-top, left-bottom, right-bottom, and
            // the polyline is closed, giving four lines.
            PointArray points = new PointArray();
            Point rightTopPoint = rectangle.RightTopPoint;

            points.Add(rightTopPoint);

            Point leftTopPoint = rectangle.LeftTopPoint; points.Add(leftTopPoint);

            Point leftBottomPoint = rectangle.LeftBottomPoint;

            points.Add(leftBottomPoint);

            Point rightBottomPoint = rectangle.RightBottomPoint;

            points.Add(rightBottomPoint);

            Matrix transformMatrix = viewport.TransformMatrix;

            points *= transformMatrix;

            // Unlike arcs and circles, rectangles are not checked against the viewport's plane.
            archiFrameList.Add(new TerritoryInfoPolyline(rectangle.ID, points, true));
System.GC.KeepAlive(this);
        }

        /// <summary>
        /// ポリラインのインスタンスから座標配列リストを生成する。
        /// </summary>
        /// <param name="polyline">取得するポリライン</param>
        /// <param name="viewport">目的のビューポート</param>
        /// <param name="archiFrameList">縄張り計算に用いる部材の情報リスト</param>
        /// <auto_generated>On</auto_generated>
        private void CreateArchiFrameList_Add(ValleLia.Entities.General.Polyline polyline, Viewport viewport, List<TerritoryInfo> archiFrameList)
        {
            // The points are cloned so that transforming them leaves the entity's own points
            // unchanged.
            PointArray points = polyline.Points.Clone();
            Matrix transformMatrix = viewport.TransformMatrix;
            points *= transformMatrix;

            // The polyline keeps the entity's Closed flag, so an open polyline gets one line fewer
            // than it has points.
            TerritoryInfoPolyline polylineInfo = new TerritoryInfoPolyline(polyline.ID, points, polyline.Closed);

            List<Line> lineList = new List<Line>();

            // The polyline's own lines are copied into a separate list because Divide changes
            // LineList1 while it runs.
            lineList.AddRange(polylineInfo.LineList1);

            foreach (Line l in lineList)
            {
                // Splitting the polyline by each of its own segments cuts self-crossings into
                // separate lines; shared endpoints are not split, because Divide ignores crossings
                // at a line's ends.
                polylineInfo.Divide(l);
            }

            archiFrameList.Add(polylineInfo);
System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 線分のインスタンスから座標配列リストを生成する。
        /// </summary>
        /// <param name="line">取得する線</param>
        /// <param name="viewport">目的のビューポート</param>
        /// <param name="archiFrameList">縄張り計算に用いる部材の情報リスト</param>
        /// <auto_generated>On</auto_generated>
        private void CreateArchiFrameList_Add(ValleLia.Entities.General.Line line, Viewport viewport, List<TerritoryInfo> archiFrameList)
        {
            // A single line becomes an open two-point polyline with one segment.
            PointArray points = new PointArray();
            Point startPoint = line.StartPoint;

            points.Add(startPoint);

            Point endPoint = line.EndPoint;

            points.Add(endPoint);

            Matrix transformMatrix = viewport.TransformMatrix;

            points *= transformMatrix;

            // As with rectangles, no plane check is applied to lines.
            archiFrameList.Add(new TerritoryInfoPolyline(line.ID, points, false));
System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 機械基礎のメッシュと座標の情報からなる図形情報を生成する。
        /// </summary>
        /// <param name="entity">図形</param>
        /// <param name="isPlaneViewport">縄張り計算に用いるビューポートが平面ビューポートか</param>
        /// <param name="viewport">目的のビューポート</param>
        /// <param name="territoryInfos">縄張り計算に用いる部材の情報リスト</param>
        /// <auto_generated>On</auto_generated>
        private void CreateArchiFrameList_AddByMesh(
            MachineFoundation entity,
            [MarshalAs(UnmanagedType.U1)]
            bool isPlaneViewport, Viewport viewport, List<TerritoryInfo> territoryInfos)
        {
            // Builds infos for a machine foundation from the PolyfaceSolid primitives in its
            // primitive list. Each primitive can yield a top outline, a bottom outline and its
            // side faces.
            if (entity != null)
            {
                if (entity is ICreatePrimitiveList primitiveListEntity)
                {
                    PrimitiveList primitiveList = primitiveListEntity.CreatePrimitiveList();

                    if (primitiveList != null)
                    {
                        foreach (Primitive primitive in primitiveList)
                        {
                            // The divide settings copy the defaults, with the epsilon divided by
                            // the viewport scale.
                            DivideSetting dividerSetting = new DivideSetting();
                            dividerSetting.AnglePitchMaximum = Calc.DefaultDivideSetting.AnglePitchMaximum;
                            dividerSetting.Minimum = Calc.DefaultDivideSetting.Minimum;
                            dividerSetting.Maximum = Calc.DefaultDivideSetting.Maximum;
                            dividerSetting.Epsilon = Calc.DefaultDivideSetting.Epsilon / viewport.TransformScale;

                            // Matches the exact type, so subclasses of PolyfaceSolid are not
                            // handled.
                            if (primitive.GetType() == typeof(PolyfaceSolid))
                            {
                                PolyfaceSolid primitiveTemp = (PolyfaceSolid)primitive;
                                // Both outlines are moved into viewport coordinates. The lower
                                // outline is reversed, so that walking the upper outline forward
                                // and the lower one backward pairs the matching vertices when
                                // building the side faces.
                                PointArray upperPoints = primitiveTemp.GetPointsOfUpper();

                                upperPoints *= viewport.TransformMatrix;

                                PointArray lowerPoints = primitiveTemp.GetPointsOfLower();

                                lowerPoints *= viewport.TransformMatrix;
                                lowerPoints.Reverse();
                                int cutCount = 0;

                                // The top is added only if its transformed normal has a clear
                                // positive Z, meaning it faces the viewer.
                                Point normal0 = primitiveTemp.PlaneOfUpper.Normal * viewport.TransformMatrix;
                                double value0 = normal0.Z;
                                // One range info is shared by every info made from this primitive.
                                // Entity is null, and the foundation is stored in
                                // MachineFoundationEntity.
                                AutoEnvelopeRangeInfo info = new AutoEnvelopeRangeInfo();
                                info.MachineFoundationEntity = entity;
                                info.Entity = null;

                                // The Z range is the slab between BasePoint.Z and a point one
                                // thickness away, shrunk by 0.1 at each end. For a downward normal
                                // it lies above BasePoint.Z, otherwise below it. Example: base Z
                                // 5, thickness 2, upward normal gives [3.1, 4.9].
                                if (entity.Normal.Z < 0)
                                {
                                    info.Minimum.Z = entity.BasePoint.Z + 0.1;
                                    info.Maximum.Z = entity.Thickness + entity.BasePoint.Z - 0.1;
                                }
                                else
                                {
                                    info.Minimum.Z = entity.BasePoint.Z - entity.Thickness + 0.1;
                                    info.Maximum.Z = entity.BasePoint.Z - 0.1;
                                }

                                Point centerPoint = default(Point);
                                // Exact equality against XVector and YVector picks the faster
                                // size-based box; any other direction measures the mesh points.
                                bool isXVectorParallelToBasePoint = (entity.Vector == Point.XVector);
                                bool isYVectorParallelToBasePoint = (entity.Vector == Point.YVector);

                                // For a rotated foundation, the XY box is the bounding box of all
                                // polyface points, grown by 0.1 on each side.
                                if (!(isXVectorParallelToBasePoint || isYVectorParallelToBasePoint))
                                {
                                    PointArray meshPoints = entity.Polyface.GetPoints();

                                    // 近似矩形の領域を求める
                                    Point basePointOfMesh = meshPoints[0];

                                    double maxX = basePointOfMesh.X;
                                    double minX = maxX;
                                    double maxY = basePointOfMesh.Y;
                                    double minY = maxY;

                                    // A point updates either the max or the min on each axis; it
                                    // cannot do both, because max starts at least as large as min.
                                    // Example: x values 0, 4, -2 give max 4 and min -2.
                                    for (int i = 1; i < meshPoints.Count; i++)
                                    {
                                        Point meshPoint = meshPoints[i];
                                        double x = meshPoint.X;
                                        double y = meshPoint.Y;

                                        if (x > maxX)
                                        {
                                            maxX = x;
                                        }
                                        else if (x < minX)
                                        {
                                            minX = x;
                                        }

                                        if (y > maxY)
                                        {
                                            maxY = y;
                                        }
                                        else if (y < minY)
                                        {
                                            minY = y;
                                        }
                                    }

                                    // Center and half-extent are derived from the bounds and then
                                    // added back, which gives the bounds themselves plus the 0.1
                                    // margin.
                                    centerPoint.X = (minX + maxX) * 0.5;
                                    centerPoint.Y = (minY + maxY) * 0.5;

                                    double diffX = (maxX - minX) * 0.5;
                                    double diffY = (maxY - minY) * 0.5;

                                    // Example: X from -2 to 4 gives center 1, half-extent 3, and a
                                    // range of -2.1 to 4.1.
                                    info.Minimum.X = centerPoint.X - diffX - 0.1;
                                    info.Minimum.Y = centerPoint.Y - diffY - 0.1;
                                    info.Maximum.X = diffX + centerPoint.X + 0.1;
                                    info.Maximum.Y = diffY + centerPoint.Y + 0.1;
                                }
                                else
                                {
                                    // For an axis-aligned foundation, the box is centered on
                                    // BasePoint moved one thickness against the normal, with half
                                    // of Width and half of HeightSize as its extents.
                                    Point offsetFromBasePoint = entity.Normal * entity.Thickness;
                                    Point basePoint = entity.BasePoint - offsetFromBasePoint;
                                    double diffX; // 近似矩形の領域を求める
                                    double diffY;

                                    // When the direction is Y, width and height swap axes.
                                    if (isYVectorParallelToBasePoint)
                                    {
                                        diffX = entity.HeightSize * 0.5;
                                        diffY = entity.Width * 0.5;
                                    }
                                    else
                                    {
                                        diffX = entity.Width * 0.5;
                                        diffY = entity.HeightSize * 0.5;
                                    }

                                    info.Minimum.X = basePoint.X - diffX - 0.1;
                                    info.Minimum.Y = basePoint.Y - diffY - 0.1;
                                    info.Maximum.X = diffX + basePoint.X + 0.1;
                                    info.Maximum.Y = diffY + basePoint.Y + 0.1;
                                }

                                // cutCount counts the cap outlines just added (0, 1 or 2), so the
                                // cleanup loop below visits only those.
                                if (!Calc.IsNearZero(value0) && value0 > 0)
                                {
                                    Point vector0 = primitiveTemp.Vector;

                                    territoryInfos.Add(
                                        new TerritoryInfoPolygon(entity.ID, vector0, primitiveTemp.PlaneOfUpper.Normal, info, upperPoints));

                                    cutCount = 1;
                                }

                                Matrix transformMatrix = viewport.TransformMatrix;
                                Point normal1 = primitiveTemp.PlaneOfLower.Normal * transformMatrix;
                                double value1 = normal1.Z;

                                // The bottom is added only when its transformed normal has a clear
                                // negative Z. It is stored with the negated normal and the
                                // reversed points.
                                if (!Calc.IsNearZero(value1) && value1 < 0)
                                {
                                    Point normal = -primitiveTemp.PlaneOfLower.Normal;
                                    Point vector0 = primitiveTemp.Vector;

                                    territoryInfos.Add(
                                        new TerritoryInfoPolygon(entity.ID, vector0, normal, info, lowerPoints));
                                    cutCount++;
                                }

                                // Removes pairs of lines that are exact reverses of each other in
                                // XY within a cap outline. Such back-and-forth edges enclose no
                                // area.
                                for (int index = territoryInfos.Count - cutCount; index < territoryInfos.Count; index++)
                                {
                                    List<Line> lineList = territoryInfos[index].LineList1;

                                    for (int i = 0; i < lineList.Count; i++)
                                    {
                                        for (int j = i + 1; j < lineList.Count; j++)
                                        {
                                            Line l0 = lineList[i];
                                            Line l1 = lineList[j];

                                            // Line j is removed before line i so that index i
                                            // stays valid, and i steps back to test the line that
                                            // moves into that slot.
                                            if (l0.S.IsNearXY(l1.E) && l0.E.IsNearXY(l1.S))
                                            {
                                                lineList.RemoveAt(j);
                                                lineList.RemoveAt(i);
                                                i--;

                                                break;
                                            }
                                        }
                                    }
                                }

                                // Builds one four-point side face for each upper edge.
                                List<PointArray> pointsList = new List<PointArray>(); // 側面の座標リストを生成

                                // Upper edge index0 to index1, wrapping to 0 at the end, is paired
                                // with lower points indexU and indexU-1, wrapping to the last
                                // point. With four points each, the first face uses upper 1,0 and
                                // lower 3,2.
                                for (int index0 = 0, indexU = lowerPoints.Count - 1; index0 < upperPoints.Count;)
                                {
                                    int index1 = index0 + 1;

                                    if (index0 + 1 == upperPoints.Count)
                                    {
                                        index1 = 0;
                                    }

                                    int index2 = indexU - 1;

                                    if (indexU < 1)
                                    {
                                        index2 = lowerPoints.Count - 1;
                                    }

                                    PointArray points0 = new PointArray();
                                    Point point1 = upperPoints[index1];

                                    points0.Add(point1);
                                    Point point0 = upperPoints[index0];

                                    points0.Add(point0);
                                    Point point = lowerPoints[indexU];
                                    points0.Add(point);

                                    points0.Add(lowerPoints[index2]);
                                    pointsList.Add(points0);

                                    index0++;
                                    indexU--;
                                }

                                // Two faces whose points match pairwise as (0,1) and (2,3) swapped
                                // describe the same side traversed the other way; both are
                                // removed.
                                for (int index0 = 0; index0 < pointsList.Count - 1; index0++) // 重複する座標リストは削除
                                {
                                    PointArray points0 = pointsList[index0];

                                    for (int index1 = index0 + 1; index1 < pointsList.Count;)
                                    {
                                        PointArray points1 = pointsList[index1];

                                        // Uses IsNear in 3D, not only XY.
                                        if (points0[0].IsNear(points1[1]) && points0[1].IsNear(points1[0]) &&
                                            points0[2].IsNear(points1[3]) && points0[3].IsNear(points1[2]))
                                        {
                                            pointsList.RemoveAt(index1);
                                            pointsList.RemoveAt(index0);
                                            // Stepping back and breaking makes the outer loop
                                            // revisit this slot, which now holds the next face.
                                            index0--;
                                            break;
                                        }

                                        index1++;
                                    }
                                }

                                // Only faces not clockwise in XY, in viewport coordinates, are
                                // added.
                                foreach (PointArray pointsTemp in pointsList)
                                {
                                    PointArray points0 = pointsTemp;

                                    // Clockwise faces are skipped, so only one winding of the side
                                    // faces produces infos.
                                    if (!points0.IsClockwiseXY())
                                    {
                                        Matrix transformReverseMatrix = viewport.TransformReverseMatrix;
                                        points0 *= transformReverseMatrix;
                                        // Direction and normal are computed in model coordinates.
                                        // The points go back through TransformReverseMatrix, then
                                        // direction is the unit of p0-p1 and normal is the unit
                                        // cross of that direction with p1-p2. Finally the points
                                        // are transformed forward again.
                                        Point vectortmp = (points0[0] - points0[1]).UnitVector();
                                        Point point0 = Point.Cross(vectortmp, points0[1] - points0[2]);
                                        Point normalTmp = point0.UnitVector();
                                        Matrix transformMatrix0 = viewport.TransformMatrix;
                                        points0 *= transformMatrix0;

                                        territoryInfos.Add(
                                            new TerritoryInfoPolygon(entity.ID, vectortmp, normalTmp, info, points0));
                                    }
                                }
                            }
                        }
                    }
                }
            }
System.GC.KeepAlive(this);
        }

        /// <summary>
        /// 自動縄張りの建築物のメッシュと座標の情報からなる図形情報を生成する。
        /// </summary>
        /// <param name="entity">図形</param>
        /// <param name="isPlaneViewport">縄張り計算に用いるビューポートが平面ビューポートか</param>
        /// <param name="viewport">目的のビューポート</param>
        /// <param name="territoryInfos">縄張り計算に用いる部材の情報リスト</param>
        /// <auto_generated>On</auto_generated>
        private void CreateArchiFrameList_AddByMesh(ArchitectureEntity entity,
            [MarshalAs(UnmanagedType.U1)]
            bool isPlaneViewport, Viewport viewport, List<TerritoryInfo> territoryInfos)
        {
            // Shared counters passed by ref to every Join call for this entity.
            int exactMatchOnRight = 0;
            int exactMatchOnLeft = 0;
            int imitationOnRight = 0;
            int imitationOnLeft = 0;

            if (entity is ICreatePrimitiveList primitiveListEntity)
            {
                PrimitiveList primitiveList = primitiveListEntity.CreatePrimitiveList();

                if (primitiveList != null)
                {
                    // size marks the first info added for this entity, so the wall marking at the
                    // end touches only this entity's infos.
                    int size = territoryInfos.Count;

                    foreach (Primitive primitive in primitiveList)
                    {
                        // Same divide settings as the machine foundation builder, used here when
                        // the meshes are created.
                        DivideSetting dividerSetting = new DivideSetting();
                        dividerSetting.AnglePitchMaximum = Calc.DefaultDivideSetting.AnglePitchMaximum;
                        dividerSetting.Minimum = Calc.DefaultDivideSetting.Minimum;
                        dividerSetting.Maximum = Calc.DefaultDivideSetting.Maximum;
                        dividerSetting.Epsilon = Calc.DefaultDivideSetting.Epsilon / viewport.TransformScale;

                        // Box primitives: every mesh face whose transformed normal has a clear
                        // positive Z becomes its own polygon. Four vertices are read from each
                        // face.
                        if (primitive.GetType() == typeof(Cube) || primitive.GetType() == typeof(CubeLean))
                        {
                            // A null mesh contributes nothing.
                            Mesh mesh = primitive.CreateMesh(dividerSetting);

                            if (mesh != null)
                            {
                                foreach (Mesh.Face face in mesh.Faces)
                                {
                                    Matrix transformMatrix0 = viewport.TransformMatrix;
                                    Point normal0 = face.Normal * transformMatrix0;
                                    double value0 = normal0.Z;

                                    // Faces facing sideways or away from the viewer are skipped.
                                    if (!Calc.IsNearZero(value0) && value0 > 0)
                                    {
                                        PointArray points = new PointArray();

                                        Point point0 = face.Vertexs[0].Point;

                                        points.Add(point0);

                                        Point point1 = face.Vertexs[1].Point;

                                        points.Add(point1);

                                        Point point = face.Vertexs[2].Point;

                                        points.Add(point);

                                        Point point2 = face.Vertexs[3].Point;

                                        points.Add(point2);

                                        Matrix transformMatrix = viewport.TransformMatrix;

                                        points *= transformMatrix;

                                        Point vector0 = default(Point);

										{
											// The direction comes from the first edge from vertex
											// 0 that has length: to vertex 1, else vertex 2, else
											// vertex 3. This avoids a zero vector on faces with
											// merged corners.
											if (!face.Vertexs[0].Point.IsNear(face.Vertexs[1].Point))
											{
												PointF unitVector = (face.Vertexs[1].Point - face.Vertexs[0].Point).UnitVector();
                                                vector0 = unitVector;
                                            }
                                            else if (!face.Vertexs[0].Point.IsNear(face.Vertexs[2].Point))
											{
												PointF unitVector = (face.Vertexs[2].Point - face.Vertexs[0].Point).UnitVector();
                                                vector0 = unitVector;
                                            }
                                            else
                                            {
												PointF unitVector = (face.Vertexs[3].Point - face.Vertexs[0].Point).UnitVector();
                                                vector0 = unitVector;
                                            }
                                        }

                                        // The normal is stored in model coordinates, while the
                                        // points are in viewport coordinates.
                                        Point normal = face.Normal;

                                        territoryInfos.Add(new TerritoryInfoPolygon(entity.ID, vector0, normal,
                                            entity.CreateAutoEnvelopeRangeInfo(), points));

                                        // Wall faces are flagged one by one here; the final loop
                                        // flags them again, with the same result.
                                        if (entity is AWall)
                                        {
                                            territoryInfos[territoryInfos.Count - 1].IsWall = true;
                                        }
                                    }
                                }
                            }
                        }
                        else if (primitive.GetType() == typeof(CubeBend) || primitive.GetType() == typeof(Cylinder) || primitive.GetType() == typeof(CylinderPenne))
                        {
                            PointArray points;
                            Mesh mesh = primitive.CreateMesh(dividerSetting);

                            if (mesh != null)
                            {
                                // passFaceList marks faces already used. addingShapeList holds one
                                // merged outline per seed face, keyed by the seed's face index.
                                Dictionary<Mesh.Face, bool> passFaceList = new Dictionary<Mesh.Face, bool>();
                                // The keys are face indices, so the final loop can recover each
                                // seed face for its direction and normal.
                                Dictionary<int, PointArray> addingShapeList = new Dictionary<int, PointArray>();

                                bool isNeedLoop;

                                // The full scan repeats as long as any face was joined during the
                                // last pass, and stops after a pass that joins nothing.
                                do
                                {
                                    isNeedLoop = false;

                                    for (int index0 = 0; index0 < mesh.Faces.Count; index0++)
                                    {
                                        Mesh.Face face = mesh.Faces[index0];

                                        if (!passFaceList.ContainsKey(face))
                                        {
                                            Matrix transformMatrix0 = viewport.TransformMatrix;
                                            Point normal0 = face.Normal * transformMatrix0;
                                            double value0 = normal0.Z;

                                            // A face that is not yet used and whose transformed
                                            // normal has a clear positive Z starts a new outline.
                                            if (!Calc.IsNearZero(value0) && value0 >= 0)
                                            {
                                                passFaceList[face] = true;
                                                addingShapeList[index0] = new PointArray();

                                                Point point0 = face.Vertexs[0].Point;

                                                addingShapeList[index0].Add(point0);

                                                Point point1 = face.Vertexs[1].Point;

                                                addingShapeList[index0].Add(point1);

                                                Point point = face.Vertexs[2].Point;

                                                addingShapeList[index0].Add(point);

                                                Point point2 = face.Vertexs[3].Point;

                                                addingShapeList[index0].Add(point2);
                                                // RemoveNearPoint collapses coincident corners, for
                                                // example the apex of a quad that degenerates to a
                                                // triangle.
                                                addingShapeList[index0].RemoveNearPoint(true);

                                                Mesh.Face faceTemp = face;
                                                // The growth below runs twice from the same seed
                                                // face, because faceTemp is never advanced. The
                                                // second run starts again from the seed after the
                                                // first run has stopped.
                                                uint count = 2;

                                                // Each run repeatedly moves to a neighbor of the
                                                // current face and stops when no neighbor qualifies.
                                                do
                                                {
                                                    Mesh.Face nextFace = faceTemp;
                                                    bool isFound;

                                                    do
                                                    {
                                                        isFound = false;
                                                        Mesh.Face addingFace = default(Mesh.Face);

                                                        // Neighbors are faces sharing any vertex with the
                                                        // current face. The first one that qualifies is
                                                        // taken.
                                                        for (int indexV = 0; indexV < nextFace.Vertexs.Length && !isFound; indexV++)
                                                        {
                                                            foreach (Mesh.Face candidateFace in nextFace.Vertexs[indexV].Faces)
                                                            {
                                                                if (!passFaceList.ContainsKey(candidateFace))
                                                                {
                                                                    Matrix transformMatrix = viewport.TransformMatrix;
                                                                    PointF newFaceNormal =
                                                                        candidateFace.Normal * transformMatrix;
                                                                    float value1 = newFaceNormal.Z;

                                                                    // This neighbor test only requires a Z above zero,
                                                                    // with no near-zero check, unlike the seed test.
                                                                    if (value1 > 0)
                                                                    {
                                                                        Point nextFaceNormal = nextFace.Normal;
                                                                        Point candidateFaceNormal = candidateFace.Normal;

                                                                        // A neighbor qualifies only if its normal is within
                                                                        // 60 of the current face's normal, so a smooth curve
                                                                        // is merged while sharp turns stay separate.
                                                                        if (Point.Angle(
                                                                                nextFaceNormal,
                                                                                candidateFaceNormal) < 60) // 内積判定は接線の角度が0度に近づくためreal < 0.5は危ない
                                                                        {
                                                                            addingFace = candidateFace;
                                                                            isFound = true;

                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        if (isFound)
                                                        {
                                                            points = new PointArray();

                                                            Point point3 = addingFace.Vertexs[0].Point;

                                                            points.Add(point3);

                                                            Point point4 = addingFace.Vertexs[1].Point;

                                                            points.Add(point4);

                                                            Point point5 = addingFace.Vertexs[2].Point;

                                                            points.Add(point5);

                                                            Point point6 = addingFace.Vertexs[3].Point;

                                                            points.Add(point6);
                                                            points.RemoveNearPoint(true);

                                                            // Join merges the neighbor's outline into the seed's
                                                            // outline with tolerance 0.01.
                                                            addingShapeList[index0].Join(
                                                                points,
                                                                0.01, ref exactMatchOnRight,
                                                                ref exactMatchOnLeft,
                                                                ref imitationOnRight,
                                                                ref imitationOnLeft);

                                                            passFaceList[addingFace] = true;
                                                            // Marking the neighbor as used keeps it out of both
                                                            // seeding and later joins, and it becomes the face
                                                            // to grow from next.
                                                            nextFace = addingFace;
                                                            isNeedLoop = true;
                                                        }
                                                    } while (isFound);

                                                    // count starts at 2 and drops once per run, giving
                                                    // exactly two runs.
                                                    count--;
                                                } while (count > 0);
                                            }
                                        }
                                    }
                                } while (isNeedLoop);

                                // Each merged outline becomes one polygon in viewport coordinates,
                                // with its direction taken from the seed face's first edge and its
                                // normal being the seed face's model normal.
                                foreach (int key in addingShapeList.Keys)
                                {
                                    PointArray points0 = addingShapeList[key];

                                    points0 *= viewport.TransformMatrix;

                                    // This assumes the seed face's first two vertices differ;
                                    // unlike the box branch, there is no fallback edge here.
                                    PointF pointA = mesh.Faces[key].Vertexs[1].Point - mesh.Faces[key].Vertexs[0].Point;
                                    PointF unitVector = pointA.UnitVector();
                                    Point vector0 = unitVector;
                                    Point normal = mesh.Faces[key].Normal;
                                    territoryInfos.Add(new TerritoryInfoPolygon(entity.ID, vector0, normal,
                                            entity.CreateAutoEnvelopeRangeInfo(), points0));
                                }
                            }
                        }
                        else if (primitive.GetType() == typeof(PolyfaceSolid))
                        {
                            // Same top, bottom and side construction as the machine foundation
                            // builder, but each info gets its own range info from
                            // entity.CreateAutoEnvelopeRangeInfo.
                            PolyfaceSolid primitiveTemp = (PolyfaceSolid)primitive;
                            PointArray upperPoints = primitiveTemp.GetPointsOfUpper();

                            upperPoints *= viewport.TransformMatrix;

                            PointArray lowerPoints = primitiveTemp.GetPointsOfLower();

                            lowerPoints *= viewport.TransformMatrix;
                            lowerPoints.Reverse();
                            int cutCount = 0;

                            Point normal0 = primitiveTemp.PlaneOfUpper.Normal * viewport.TransformMatrix;
                            double value0 = normal0.Z;

                            // The top is added only when its transformed normal has a clear
                            // positive Z.
                            if (!Calc.IsNearZero(value0) && value0 > 0)
                            {
                                Point vector0 = primitiveTemp.Vector;

                                territoryInfos.Add(
                                    new TerritoryInfoPolygon(entity.ID, vector0, primitiveTemp.PlaneOfUpper.Normal,
                                        entity.CreateAutoEnvelopeRangeInfo(), upperPoints));

                                cutCount = 1;
                            }

                            Point normal1 = primitiveTemp.PlaneOfLower.Normal * viewport.TransformMatrix;
                            double value1 = normal1.Z;

                            // The bottom is added only when its transformed normal has a clear
                            // negative Z, with its normal negated.
                            if (!Calc.IsNearZero(value1) && value1 < 0)
                            {
                                Point normal = -primitiveTemp.PlaneOfLower.Normal;
                                Point vector0 = primitiveTemp.Vector;

                                territoryInfos.Add(
                                    new TerritoryInfoPolygon(entity.ID, vector0, normal,
                                        entity.CreateAutoEnvelopeRangeInfo(), lowerPoints));
                                cutCount++;
                            }

                            // Removes back-and-forth line pairs from the cap outlines just added,
                            // as in the machine foundation builder.
                            for (int index = territoryInfos.Count - cutCount; index < territoryInfos.Count; index++)
                            {
                                List<Line> lineList = territoryInfos[index].LineList1;

                                for (int i = 0; i < lineList.Count; i++)
                                {
                                    for (int j = i + 1; j < lineList.Count; j++)
                                    {
                                        Line l0 = lineList[i];
                                        Line l1 = lineList[j];

                                        if (l0.S.IsNearXY(l1.E) && l0.E.IsNearXY(l1.S))
                                        {
                                            lineList.RemoveAt(j);
                                            lineList.RemoveAt(i);
                                            i--;

                                            break;
                                        }
                                    }
                                }
                            }

                            List<PointArray> pointsList = new List<PointArray>(); // 側面の座標リストを生成

                            // Pairs each upper edge with the matching points of the reversed lower
                            // outline to form side faces.
                            for (int index0 = 0, indexU = lowerPoints.Count - 1; index0 < upperPoints.Count;)
                            {
                                int index1 = index0 + 1;

                                if (index0 + 1 == upperPoints.Count)
                                {
                                    index1 = 0;
                                }

                                int index2 = indexU - 1;

                                if (indexU < 1)
                                {
                                    index2 = lowerPoints.Count - 1;
                                }

                                PointArray points0 = new PointArray();

                                points0.Add(upperPoints[index1]);
                                points0.Add(upperPoints[index0]);
                                points0.Add(lowerPoints[indexU]);
                                points0.Add(lowerPoints[index2]);
                                pointsList.Add(points0);

                                index0++;
                                indexU--;
                            }

                            // Removes pairs of side faces that are the same face traversed the
                            // other way.
                            for (int index0 = 0; index0 < pointsList.Count - 1; index0++) // 重複する座標リストは削除
                            {
                                PointArray points0 = pointsList[index0];

                                for (int index1 = index0 + 1; index1 < pointsList.Count;)
                                {
                                    PointArray points1 = pointsList[index1];

                                    if (points0[0].IsNear(points1[1]) && points0[1].IsNear(points1[0]) &&
                                        points0[2].IsNear(points1[3]) && points0[3].IsNear(points1[2]))
                                    {
                                        pointsList.RemoveAt(index1);
                                        pointsList.RemoveAt(index0);
                                        index0--;
                                        break;
                                    }

                                    index1++;
                                }
                            }

                            foreach (PointArray pointsTemp in pointsList)
                            {
                                PointArray points0 = pointsTemp;

                                // Only faces that are not clockwise in XY become infos, with their
                                // direction and normal computed in model coordinates.
                                if (!points0.IsClockwiseXY())
                                {
                                    Matrix transformReverseMatrix = viewport.TransformReverseMatrix;
                                    points0 *= transformReverseMatrix;
                                    Point vectortmp = (points0[0] - points0[1]).UnitVector();
                                    Point point0 = Point.Cross(vectortmp, points0[1] - points0[2]);
                                    Point normalTmp = point0.UnitVector();
                                    Matrix transformMatrix = viewport.TransformMatrix;
                                    points0 *= transformMatrix;

                                    territoryInfos.Add(
                                        new TerritoryInfoPolygon(entity.ID, vectortmp, normalTmp,
                                            entity.CreateAutoEnvelopeRangeInfo(), points0));
                                }
                            }
                        }
                    }

                    // Every polygon info added for a wall is flagged, including merged bend
                    // outlines and polyface faces, which were not flagged when created.
                    if (entity is AWall)
                    {
                        for (int index0 = size; index0 < territoryInfos.Count; index0++)
                        {
                            TerritoryInfoPolygon temp = territoryInfos[index0] as TerritoryInfoPolygon;

                            if (temp != null)
                            {
                                temp.IsWall = true;
                            }
                        }
                    }
System.GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// 縄張りの線分インスタンスのリストを生成します。
        /// </summary>
        /// <param name="archiFrameList">縄張りのタグオブジェクトリスト</param>
        /// <param name="startShapeSettings">縄張りリストから探索を始めるタグオブジェクト</param>
        /// <param name="notTurnWall">縄張り中に曲がる壁部分を描画しない。
        /// </param>
        /// <returns>縄張り図形リストを返す</returns>
        /// <auto_generated>On</auto_generated>
        private TerritoryShapes CreateObjectList(List<TerritoryInfo> archiFrameList, TagStartArchiFrameSettings startShapeSettings,
            [MarshalAs(UnmanagedType.U1)]
            bool notTurnWall)
        {
            // Traces one outline chain starting from the chosen element. It adds the start shape,
            // then walks forward and then backward through elements whose ends connect, until the
            // chain closes or runs out. Used elements are marked passed and removed from, or
            // replaced in, their info's lists.
            TerritoryShape shapePart;
            TerritoryShapes shapes = new TerritoryShapes();
            bool isRemove = false;

            // The start shape is read from lists 1 for page 0 and from lists 2 for any other page.
            if (startShapeSettings.IsArc)
            {
                if (startShapeSettings.ListPage == 0)
                {
                    shapePart = new TerritoryShape(startShapeSettings.ArchiFrame.ArcList1[startShapeSettings.FigureIndex], null);
                }
                else
                {
                    shapePart = new TerritoryShape(startShapeSettings.ArchiFrame.ArcList2[startShapeSettings.FigureIndex], null);
                }
            }
            else
            {
                if (startShapeSettings.ListPage == 0)
                {
                    shapePart = new TerritoryShape(startShapeSettings.ArchiFrame.LineList1[startShapeSettings.FigureIndex], null);
                }
                else
                {
                    shapePart = new TerritoryShape(startShapeSettings.ArchiFrame.LineList2[startShapeSettings.FigureIndex], null);
                }
            }

            // Records the start info's entity ID and any fixture outlines on the start shape.
            shapePart.AddBaseArchiFrame(startShapeSettings.ArchiFrame);

            Point nextVector;

            // Arcs are never wall edges. Lines ask the info; for a wall, a line not parallel to
            // the wall's direction counts as an edge, and for a bend every line does.
            if (startShapeSettings.IsArc)
            {
                shapePart.IsWallEdge = false;
                int listPage = startShapeSettings.ListPage;

                shapePart.ListPage = listPage;

                // Pass is called before RemoveAt because it reads the element at this index; the
                // element is then removed so that the search cannot reuse it.
                startShapeSettings.ArchiFrame.PassArc(listPage, startShapeSettings.FigureIndex);

                // Removing the start element before the search keeps it from being found again as
                // a neighbor of itself.
                if (startShapeSettings.ListPage == 0)
                {
                    startShapeSettings.ArchiFrame.ArcList1.RemoveAt(startShapeSettings.FigureIndex);
                }
                else
                {
                    startShapeSettings.ArchiFrame.ArcList2.RemoveAt(startShapeSettings.FigureIndex);
                }
            }
            else
            {
                // shapePart.ListPage is still 0 at this point, because it is set from the settings
                // on the next lines. The edge test therefore reads the page from the settings.
                shapePart.IsWallEdge = startShapeSettings.ArchiFrame.IsEdgeLine(startShapeSettings.ListPage, startShapeSettings.FigureIndex);
                int listPage = startShapeSettings.ListPage;

                shapePart.ListPage = listPage;

                // Records the wall direction first, then removes the line.
                startShapeSettings.ArchiFrame.PassLine(listPage, startShapeSettings.FigureIndex);

                if (startShapeSettings.ListPage == 0)
                {
                    startShapeSettings.ArchiFrame.LineList1.RemoveAt(startShapeSettings.FigureIndex);
                }
                else
                {
                    startShapeSettings.ArchiFrame.LineList2.RemoveAt(startShapeSettings.FigureIndex);
                }
            }

            // nextVector holds the start shape's start point, which the forward pass tests for
            // closure.
            nextVector = shapePart.S;

            // Probes the infos in order with CreateObjectList_GetNext and stops at the first
            // non-null result, re-reading nextVector from shapePart.S.
            for (int index0 = 0; index0 < archiFrameList.Count; index0++)
            {
                if (this.CreateObjectList_GetNext(
                    true, shapes, archiFrameList[index0], nextVector, shapePart, true) != null)
                {
                    nextVector = shapePart.S;

                    break;
                }
            }

            TerritoryShape forShape;

            // forShape keeps the start shape so the second pass can restart from it.
            forShape = shapePart;

            int startIndex = 0;

            // A true result means the start shape was not added, because the info was already
            // passed under notTurnWall. The forward pass is then skipped, and nextVector takes the
            // last shape's end if the chain has any shapes.
            if (this.CreateObjectList_AddObject(false, notTurnWall, shapes, archiFrameList, startShapeSettings.ArchiFrame, nextVector, shapePart, ref isRemove))
            {
                startIndex = 1;

                if (shapes.Count > 0)
                {
                    nextVector = shapes[shapes.Count - 1].E;
                }
            }

            // Pass 0 extends the chain forward, appending shapes and closing when a new shape's
            // end meets nextVector. Pass 1 extends it backward, inserting at the front and closing
            // when a new start meets it. Either pass stops once the chain is closed.
            for (int index1 = startIndex; index1 < 2 && !shapes.Closed; index1++) // 登録された図形情報分ループする
            {
                // The reverse pass is the one in which CreateObjectList_AddObject inserts at the
                // front.
                bool isSameSide = index1 != 0;
                bool isSearch;

                do
                {
                    isSearch = false;

                    // Double-line mode gathers candidates from every info and takes the best after
                    // sorting. Single-line mode takes the first candidate from each info in turn.
                    if (this.IsDoubleLine)
                    {
                        List<TagResultNextObject> resultList = new List<TagResultNextObject>();

                        for (int index = 0; index < archiFrameList.Count; index++)
                        {
                            resultList.AddRange(this.CreateObjectList_GetNext(isSameSide, shapes,
                                archiFrameList[index], nextVector, shapePart, false));
                        }

                        // The comparer gets the current shape and direction so the choice can
                        // depend on them.
                        resultList.Sort(new TagResultNextObjectComparer(shapePart, isSameSide));

                        if (resultList.Count == 0)
                        {
                            isSearch = false;
                        }
                        else
                        {
                            // The chosen element is consumed: Pass first, then it is replaced by
                            // its remaining piece when one is given, or removed otherwise.
                            TagResultNextObject tag = resultList[0];

                            // Pages other than 0 and 1 change no list.
                            if (tag.IsArc)
                            {
                                tag.ArchiFrame.PassArc(tag.ListPage, tag.FigureIndex);

                                if (tag.ListPage == 0)
                                {
                                    // A remaining piece means only part of the element was used,
                                    // so the rest stays available for later steps.
                                    if (tag.ChangeSourceArc != null)
                                    {
                                        tag.ArchiFrame.ArcList1[tag.FigureIndex] = (Arc)tag.ChangeSourceArc;
                                    }
                                    else
                                    {
                                        tag.ArchiFrame.ArcList1.RemoveAt(tag.FigureIndex);
                                    }
                                }
                                else if (tag.ListPage == 1)
                                {
                                    if (tag.ChangeSourceArc != null)
                                    {
                                        tag.ArchiFrame.ArcList2[tag.FigureIndex] = (Arc)tag.ChangeSourceArc;
                                    }
                                    else
                                    {
                                        tag.ArchiFrame.ArcList2.RemoveAt(tag.FigureIndex);
                                    }
                                }
                            }
                            else
                            {
                                tag.ArchiFrame.PassLine(tag.ListPage, tag.FigureIndex);

                                if (tag.ListPage == 0)
                                {
                                    if (tag.ChangeSourceLine != null)
                                    {
                                        tag.ArchiFrame.LineList1[tag.FigureIndex] = (Line)tag.ChangeSourceLine;
                                    }
                                    else
                                    {
                                        tag.ArchiFrame.LineList1.RemoveAt(tag.FigureIndex);
                                    }
                                }
                                else if (tag.ListPage == 1)
                                {
                                    if (tag.ChangeSourceLine != null)
                                    {
                                        tag.ArchiFrame.LineList2[tag.FigureIndex] = (Line)tag.ChangeSourceLine;
                                    }
                                    else
                                    {
                                        tag.ArchiFrame.LineList2.RemoveAt(tag.FigureIndex);
                                    }
                                }
                            }

                            // The candidate's shape becomes the current shape that the next search
                            // continues from.
                            shapePart = tag.NextObject;
                            isSearch = true;

                            // A true result means the shape was not added, so this pass stops
                            // searching.
                            if (this.CreateObjectList_AddObject(
                                isSameSide, notTurnWall, shapes, archiFrameList, tag.ArchiFrame,
                                nextVector, shapePart, ref isRemove))
                            {
                                isSearch = false;
                            }

                            // Forward pass: the chain closes when the new shape ends at
                            // nextVector, which is the start point for this pass. Reverse pass: it
                            // closes when the new shape starts there.
                            if (!isSameSide)
                            {
                                Point tagE = shapePart.E;

                                if (tagE.IsNearXY(nextVector, epsilonDivision))
                                {
                                    shapes.Closed = true;
                                }
                            }
                            else
                            {
                                Point tagS = shapePart.S;

                                if (tagS.IsNearXY(nextVector, epsilonDivision))
                                {
                                    shapes.Closed = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Walks the infos by index. After a success the same index is retried when
                        // the info was removed, and the next index is used otherwise.
                        int index = 0;

                        while (index < archiFrameList.Count)
                        {
                            // Only the first candidate from this info is used; no sorting happens
                            // in this mode.
                            List<TagResultNextObject> resultList = this.CreateObjectList_GetNext(isSameSide, shapes,
                                archiFrameList[index], nextVector, shapePart, false);

                            // An info with no candidate is passed over without changes.
                            if (resultList.Count == 0)
                            {
                                index++;

                                continue;
                            }

                            if (resultList[0].IsArc)
                            {
                                resultList[0].ArchiFrame.PassArc(resultList[0].ListPage, resultList[0].FigureIndex);

                                if (resultList[0].ListPage == 0)
                                {
                                    if (resultList[0].ChangeSourceArc != null)
                                    {
                                        resultList[0].ArchiFrame.ArcList1[resultList[0].FigureIndex] =
                                            (Arc)resultList[0].ChangeSourceArc;
                                    }
                                    else
                                    {
                                        resultList[0].ArchiFrame.ArcList1.RemoveAt(resultList[0].FigureIndex);
                                    }
                                }
                                else if (resultList[0].ListPage == 1)
                                {
                                    if (resultList[0].ChangeSourceArc != null)
                                    {
                                        resultList[0].ArchiFrame.ArcList2[resultList[0].FigureIndex] =
                                            (Arc)resultList[0].ChangeSourceArc;
                                    }
                                    else
                                    {
                                        resultList[0].ArchiFrame.ArcList2.RemoveAt(resultList[0].FigureIndex);
                                    }
                                }
                            }
                            else
                            {
                                resultList[0].ArchiFrame.PassLine(resultList[0].ListPage, resultList[0].FigureIndex);

                                if (resultList[0].ListPage == 0)
                                {
                                    if (resultList[0].ChangeSourceLine != null)
                                    {
                                        resultList[0].ArchiFrame.LineList1[resultList[0].FigureIndex] =
                                            (Line)resultList[0].ChangeSourceLine;
                                    }
                                    else
                                    {
                                        resultList[0].ArchiFrame.LineList1.RemoveAt(resultList[0].FigureIndex);
                                    }
                                }
                                else if (resultList[0].ListPage == 1)
                                {
                                    if (resultList[0].ChangeSourceLine != null)
                                    {
                                        resultList[0].ArchiFrame.LineList2[resultList[0].FigureIndex] =
                                            (Line)resultList[0].ChangeSourceLine;
                                    }
                                    else
                                    {
                                        resultList[0].ArchiFrame.LineList2.RemoveAt(resultList[0].FigureIndex);
                                    }
                                }
                            }

                            // The chosen candidate's shape becomes current, and it is passed to
                            // CreateObjectList_AddObject together with the info at this index.
                            shapePart = resultList[0].NextObject;

                            // A true result ends the pass, because the shape could not be added.
                            if (this.CreateObjectList_AddObject(
                                isSameSide, notTurnWall, shapes, archiFrameList, archiFrameList[index],
                                nextVector, shapePart, ref isRemove))
                            {
                                isSearch = false;

                                break;
                            }

                            // CreateObjectList_AddObject may already have closed the chain by
                            // reaching the base point.
                            if (shapes.Closed)
                            {
                                break;
                            }

                            if (!isRemove)
                            {
                                index++; // 削除されていたら、インデックスは+1せず同じ番地の見るべき図形が繰り上がるので、探索を続ける
                            }

                            isSearch = true;

                            // The same closure test as in double-line mode, checked again after
                            // each accepted shape.
                            if (!isSameSide)
                            {
                                Point p0 = shapePart.E;

                                if (p0.IsNearXY(nextVector, epsilonDivision))
                                {
                                    shapes.Closed = true;
                                }
                            }
                            else
                            {
                                Point point = shapePart.S;

                                if (point.IsNearXY(nextVector, epsilonDivision))
                                {
                                    shapes.Closed = true;
                                }
                            }

                            if (shapes.Closed)
                            {
                                break;
                            }
                        }
                    }
                } while (!shapes.Closed && isSearch); // 描画できた図形情報が見つからなくなるまで

                // For the reverse pass, nextVector becomes the chain's last end point, so the
                // backward walk closes when it reaches the far end of the chain.
                if (shapes.Count > 0)
                {
                    nextVector = shapes[shapes.Count - 1].E;
                }

                // Both passes start from the original start shape.
                shapePart = forShape;
            }

            // With notTurnWall, an open chain loses a wall-edge shape at its front and one at its
            // back, at most one at each end.
            if (notTurnWall && !shapes.Closed)
            {
                if (shapes.Count != 0 && shapes[0].IsWallEdge) // 線分が壁部分だった場合は、描画しない
                {
                    shapes.ShapeList.RemoveAt(0);
                }

                if (shapes.Count != 0 && shapes[shapes.Count - 1].IsWallEdge) // 線分が壁部分だった場合は、描画しない
                {
                    int count = shapes.Count - 1;
                    shapes.ShapeList.RemoveAt(count);
                }
            }

            // Returns null rather than an empty chain, so callers can test for no result.
            if (shapes.Count == 0)
            {
                return null;
            }

            return shapes;
        }

        /// <summary>
        /// 指定したビューポートに描画できる図形インスタンスのインデックス、リストのページ、始点、終点を持つ配列を取得する。
        /// </summary>
        /// <param name="archiFrameList">縄張りのタグオブジェクトリスト</param>
        /// <param name="selectPoint">縄張り対象と認識する座標</param>
        /// <param name="skipStartArchiShapeSettingsList">探索から除外する図形情報配列</param>
        /// <returns>縄張り処理を開始する図形</returns>
        /// <auto_generated>On</auto_generated>
        private TagStartArchiFrameSettings CreateObjectList_GetFirstArchiFrameSettings(
            List<TerritoryInfo> archiFrameList, Point selectPoint,
            List<TagStartArchiFrameSettings> skipStartArchiShapeSettingsList)
        {
            // Finds, for each page, the element nearest selectPoint among those the point projects
            // onto, leaving out the elements in the skip list. Up to two candidates, one per page,
            // are then sorted by the comparer and the best is returned.
            double minDistance = default(double);
            List<TagStartArchiFrameSettings> tagsList = new List<TagStartArchiFrameSettings>();
            TagStartArchiFrameSettings tag;

            // Pages are searched separately, so page 0 and page 1 each contribute at most one
            // candidate.
            for (int listPage = 0; listPage < 2; listPage++)
            {
                // A new tag per page; isExist tells whether this page found anything.
                tag = new TagStartArchiFrameSettings();
                bool isExist = false;

                foreach (TerritoryInfo archiFrame in archiFrameList)
                {
                    List<Line> lineList;
                    if (listPage == 0)
                    {
                        lineList = archiFrame.LineList1;
                    }
                    else
                    {
                        lineList = archiFrame.LineList2;
                    }
                    List<Arc> arcList;
                    if (listPage == 0)
                    {
                        arcList = archiFrame.ArcList1;
                    }
                    else
                    {
                        arcList = archiFrame.ArcList2;
                    }

                    // Lines qualify only when the point's projection parameter lies in [0,1].
                    // Example: line (0,0)-(10,0) and point (12,1) give 1.2 and are skipped even
                    // though the end is close.
                    for (int index = 0; index < lineList.Count; index++)
                    {
                        Line line = lineList[index];
                        // The parameter is measured in XY.
                        double projectValue = line.GetProjectInterpolaterXY(selectPoint);

                        if (projectValue >= 0 && projectValue <= 1)
                        {
                            Line lineTemp = lineList[index];
                            double distance = lineTemp.DistanceXY(selectPoint);

                            // The strict less-than keeps the first of two equally near elements on
                            // a page.
                            if (isExist == false || distance < minDistance)
                            {
                                bool isSkip = false;

                                // An element in the skip list is matched by info, page, index and
                                // kind; arcs and lines with the same index are kept apart.
                                foreach (TagStartArchiFrameSettings otherTag in skipStartArchiShapeSettingsList)
                                {
                                    if (otherTag.ArchiFrame == archiFrame && otherTag.ListPage == listPage && otherTag.FigureIndex == index && otherTag.IsArc == false)
                                    {
                                        isSkip = true;
                                        break;
                                    }
                                }

                                if (!isSkip)
                                {
                                    isExist = true;

                                    minDistance = distance;
                                    tag.ArchiFrame = archiFrame;
                                    tag.FigureIndex = index;
                                    tag.IsArc = false;
                                    tag.ListPage = listPage;
                                    tag.MinDistance = distance;
                                }
                            }
                        }
                    }

                    // For arcs, the point's angle is raised by 360 until it is at least
                    // StartAngle, and is then tested against the arc's range. Example: angle -30
                    // with StartAngle 0 becomes 330.
                    for (int index = 0; index < arcList.Count; index++)
                    {
                        Arc a = arcList[index];
                        double angle = a.GetAngle(selectPoint);
                        Arc arcTemp = arcList[index];

                        // Angles already above StartAngle are left as they are.
                        if (angle < arcTemp.StartAngle)
                        {
                            do
                            {
                                angle += 360;
                                arcTemp = arcList[index];
                            } while (angle < arcTemp.StartAngle);
                        }

                        Arc arcTemp0 = arcList[index];
                        Arc arcTemp1 = arcList[index];

                        // Only arcs whose angular range contains the point's angle qualify; the
                        // distance is then measured to the arc point at that angle.
                        if (Angle.IsInRange(arcTemp1.StartAngle, arcTemp0.SweepAngle, angle))
                        {
                            Arc arcTemp2 = arcList[index];
                            // GetPointInCircumference at the raised angle gives the foot point on
                            // the arc, from which the XY distance is measured.
                            Point point = arcTemp2.GetPointInCircumference(angle);
                            double distance = point.DistanceXY(selectPoint);

                            if (isExist == false || distance < minDistance)
                            {
                                bool isSkip = false;

                                foreach (TagStartArchiFrameSettings otherTag in skipStartArchiShapeSettingsList)
                                {
                                    if (otherTag.ArchiFrame == archiFrame && otherTag.ListPage == listPage && otherTag.FigureIndex == index && otherTag.IsArc == true)
                                    {
                                        isSkip = true;
                                        break;
                                    }
                                }

                                if (!isSkip)
                                {
                                    isExist = true;

                                    minDistance = distance;
                                    tag.ArchiFrame = archiFrame;
                                    tag.FigureIndex = index;
                                    tag.IsArc = true;
                                    tag.ListPage = listPage;
                                    tag.MinDistance = distance;
                                }
                            }
                        }
                    }
                }

                // Pages with no qualifying element add no tag, so the list has zero, one or two
                // entries.
                if (isExist)
                {
                    tagsList.Add(tag);
                }
            }

            // 「直線なのか円弧なのか」による有利不利を調整するために、始点、終点からのベクトルで整理する
            tagsList.Sort(new TagStartArchiFrameSettingsComparer(selectPoint));

            // null means no element lies under the point on either page.
            if (tagsList.Count == 0)
            {
                return null;
            }

            return tagsList[0];
        }

        /// <summary>
        /// 図形情報と最終構成部分情報を生成する
        /// </summary>
        /// <param name="reverseMode">現在の図形の処理方向</param>
        /// <param name="notTurnWall">折れ線で便宜上足された図形を図形情報として扱わない</param>
        /// <param name="shapeList">縄張り図形リスト</param>
        /// <param name="archiFrameList">縄張りのタグオブジェクトリスト</param>
        /// <param name="archiFrame">縄張り図形情報</param>
        /// <param name="basePoint">開始地点の座標</param>
        /// <param name="shape">折れ線情報</param>
        /// <param name="isRemove">削除したか</param>
        /// <returns>成否</returns>
        /// <auto_generated>On</auto_generated>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CreateObjectList_AddObject(
            [MarshalAs(UnmanagedType.U1)]
            bool reverseMode,
            [MarshalAs(UnmanagedType.U1)]
            bool notTurnWall,
            TerritoryShapes shapeList, List<TerritoryInfo> archiFrameList, TerritoryInfo archiFrame,
            Point basePoint, TerritoryShape shape, ref bool isRemove)
        {
            // Only lists 1 are read, for the emptiness test at the end.
            List<Line> lineList = archiFrame.LineList1;
            List<Arc> arcList = archiFrame.ArcList1;
            TerritoryShape newShape;

            // Cleared first, so callers see false unless this call removed the info.
            isRemove = false;

            // Under notTurnWall, a shape whose info is already passed for it is refused, and the
            // chain stays unchanged.
            if (notTurnWall && archiFrame.IsPassed(shape))
            {
System.GC.KeepAlive(this);
                return true; // trueを図形を足せなかった時に返します
            }

            // The shape is copied into a new TerritoryShape that keeps the fixture outlines, the
            // edge flag and the page of the shape it came from. A line is stored as a two-point
            // array.
            if (shape.IsLine)
            {
                PointArray points = new PointArray();
                Point sPoint = shape.S;

                points.Add(sPoint);

                Point point = shape.E;

                points.Add(point);
                // The second constructor leaves the copy's closed flag false.
                newShape = new TerritoryShape(points, shape);

                // Reverse mode puts the shape at the front, because the backward pass grows the
                // chain from its start.
                if (reverseMode)
                {
                    shapeList.ShapeList.Insert(0, newShape);
                }
                else
                {
                    shapeList.Add(newShape);
                }
            }
            else if (shape.IsArc)
            {
                // For an arc, the shape's Arc value is cast to Arc and stored as an arc shape.
                newShape = new TerritoryShape((Arc)shape.Arc, shape);

                if (reverseMode)
                {
                    shapeList.ShapeList.Insert(0, newShape);
                }
                else
                {
                    shapeList.Add(newShape);
                }
            }

            // The chain is closed when the new shape meets basePoint: its start in reverse mode,
            // its end otherwise, within epsilonDivision.
            if (reverseMode)
            {
                Point s = shape.S;

                if (s.IsNearXY(basePoint, epsilonDivision))
                {
                    shapeList.Closed = true;
                }
            }
            else
            {
                Point e = shape.E;

                if (e.IsNearXY(basePoint, epsilonDivision))
                {
                    shapeList.Closed = true;
                }
            }

            // An info with no lines or arcs left in lists 1 is dropped from archiFrameList.
            // isRemove tells the caller that the next info has shifted into this index. Lists 2
            // are not checked here.
            if (lineList.Count == 0 && arcList.Count == 0)
            {
                archiFrameList.Remove(archiFrame);
                isRemove = true;
            }
System.GC.KeepAlive(this);
            return false;
        }

        /// <summary>
        /// 縄張り図形情報のリストを作る
        /// </summary>
        /// <auto_generated>On</auto_generated>
        public partial class TerritoryShape
        {
            /// <summary>
            /// 図形、座標配列
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private object shape;

            /// <summary>
            /// 建具のエンベロープ図形の座標リスト
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private List<PointArray> fixturePointsList;

            /// <summary>
            /// 図形の始点
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private Point startPoint;

            /// <summary>
            /// 図形の終点
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private Point endPoint;

            /// <summary>
            /// 閉じているか
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private bool closed;

            /// <summary>
            /// 縄張り図形の作成に使用された図形情報の配列
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private List<uint> sourceEntityIDs;

            /// <summary>
            /// 始点側の衝立図形を他の縄張りに合わせて短縮したか(true)
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public bool IsFixtureOffsetS;

            /// <summary>
            /// 終点側の衝立図形を他の縄張りに合わせて短縮したか(true)
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public bool IsFixtureOffsetE;

            /// <summary>
            /// 壁の端部の線分か(true)
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public bool IsWallEdge;

            /// <summary>
            /// 図形のリストページ
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public int ListPage;

            /// <summary>
            /// 指定した点のリストおよび閉緯度情報を持つインスタンスを生成します。
            /// </summary>
            /// <param name="points">点のリスト</param>
            /// <param name="closed">閉緯度情報</param>
            /// <param name="baseObject">基になる図形情報</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryShape(PointArray points, [MarshalAs(UnmanagedType.U1)] bool closed, TerritoryShape baseObject)
            {
                // The points are cloned, so later changes to the caller's array do not move this
                // shape. The first and last points become S and E, so the array needs at least one
                // point.
                this.shape = points.Clone();
                this.closed = closed;
                PointArray pointsTemp = points;

                // S is the first point of the array.
                startPoint = pointsTemp[0];

                PointArray pointsTemp0 = points;
                pointsTemp = points;
                // E is the last point; with a single point, S and E are the same.
                endPoint =
                    pointsTemp0[pointsTemp.Count - 1];

                // When a base shape is given, its fixture outlines, offset flags, edge flag and
                // page carry over to the new shape.
                if (baseObject != null)
                {
                    if (baseObject.fixturePointsList != null)
                    {
                        // A new list is made, but the PointArray objects in it are shared with the
                        // base shape.
                        this.fixturePointsList = new List<PointArray>();
                        this.fixturePointsList.AddRange(baseObject.fixturePointsList);
                    }

                    this.IsFixtureOffsetS = baseObject.IsFixtureOffsetS;
                    this.IsFixtureOffsetE = baseObject.IsFixtureOffsetE;
                    this.IsWallEdge = baseObject.IsWallEdge;
                    this.ListPage = baseObject.ListPage;
                }
            }

            /// <summary>
            /// 指定した点のリストを持つインスタンスを生成します。
            /// </summary>
            /// <param name="points">点のリスト</param>
            /// <param name="baseObject">基になる図形情報</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryShape(PointArray points, TerritoryShape baseObject)
            {
                // Same as the other constructor but without a closed flag, so closed stays false.
                this.shape = points.Clone();
                PointArray points0 = points;

                startPoint = points0[0];

                PointArray points1 = points;
                points0 = points;
                endPoint = points1[points0.Count - 1];

                if (baseObject != null)
                {
                    if (baseObject.fixturePointsList != null)
                    {
                        this.fixturePointsList = new List<PointArray>();
                        this.fixturePointsList.AddRange(baseObject.fixturePointsList);
                    }

                    this.IsFixtureOffsetS = baseObject.IsFixtureOffsetS;
                    this.IsFixtureOffsetE = baseObject.IsFixtureOffsetE;
                    this.IsWallEdge = baseObject.IsWallEdge;
                    this.ListPage = baseObject.ListPage;
                }
            }
            /// <summary>
            /// 指定した図形の始点を取得します。
            /// </summary>
            /// <returns>始点</returns>
            /// <auto_generated>On</auto_generated>
            public Point S
            {
                get { return this.startPoint; }
            }
            /// <summary>
            /// 指定した図形の終点を取得します。

            /// </summary>
            /// <returns>終点</returns>
            /// <auto_generated>On</auto_generated>
            public Point E
            {
                get { return this.endPoint; }
            }
            /// <summary>
            /// 指定した図形が座標かどうかを返す
            /// </summary>
            /// <returns>座標か</returns>
            /// <auto_generated>On</auto_generated>
            public bool IsPoints
            {
                // True only when the stored shape is a point array.
                [return: MarshalAs(UnmanagedType.U1)]
                get { return (this.shape as PointArray == null ? false : true); }
            }

            /// <summary>
            /// 縄張り図形の作成に使用された図形情報の配列を取得する
            /// </summary>
            /// <returns>図形情報の配列</returns>
            /// <auto_generated>On</auto_generated>
            public List<uint> SourceEntityIDs
            {
                get { return sourceEntityIDs; }
            }

            /// <summary>
            /// 座標リストを返す
            /// </summary>
            /// <returns>座標リスト</returns>
            /// <auto_generated>On</auto_generated>
            public PointArray Points
            {
                // null when the shape is not a point array.
                get { return this.shape as PointArray; }
            }

            /// <summary>
            /// 閉曲線か
            /// </summary>
            public bool Closed
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return this.closed; }
            }

            /// <summary>
            /// 建具による包絡データを持っているか
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public bool IsHaveEnvelopeDataByFixture
            {
                // True once any fixture outline has been attached, either from a base shape or
                // from AddBaseArchiFrame.
                [return: MarshalAs(UnmanagedType.U1)]
                get { return (this.fixturePointsList == null ? false : true); }
            }
            /// <summary>
            /// 縄張りの基になった図形情報のリストに登録する
            /// </summary>
            /// <param name="archiFrame">図形情報</param>
            /// <auto_generated>On</auto_generated>
            public void AddBaseArchiFrame(TerritoryInfo archiFrame)
            {
                // Appends the info's fixture outlines and records its entity ID. Calling it again
                // with the same info adds them again.
                if (archiFrame.FixturePointsList != null)
                {
                    if (this.fixturePointsList == null)
                    {
                        this.fixturePointsList = new List<PointArray>();
                    }

                    this.fixturePointsList.AddRange(archiFrame.FixturePointsList);
                }

                // The ID list is created on first use, so SourceEntityIDs stays null until this
                // method runs.
                if (this.sourceEntityIDs == null)
                {
                    this.sourceEntityIDs = new List<uint>();
                }

                // Entity IDs are kept in the order the infos were added.
                this.sourceEntityIDs.Add(archiFrame.EntityID);
System.GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 縄張り図形情報の配列のクラス
        /// </summary>
        /// <auto_generated>On</auto_generated>
        public class TerritoryShapes
        {
            /// <summary>
            /// 縄張り図形情報リスト
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private List<TerritoryShape> shapeList;

            /// <summary>
            /// 縄張り図形が閉じているか
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public bool Closed;

            /// <summary>
            /// 新しい縄張り図形リストのクラスを初期化します。
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public TerritoryShapes()
            {
                // Starts empty and open; Closed is set by CreateObjectList and
                // CreateObjectList_AddObject.
                this.shapeList = new List<TerritoryShape>();
            }

            /// <summary>
            /// 縄張り図形リストを返す
            /// </summary>
            /// <returns>図形リスト</returns>
            /// <auto_generated>On</auto_generated>
            public List<TerritoryShape> ShapeList
            {
                // Returns the internal list itself, which is how CreateObjectList inserts at the
                // front and removes the wall edges.
                get { return this.shapeList; }
            }

            /// <summary>
            /// 縄張り図形情報リストの要素数を取得します。

            /// </summary>
            /// <returns>縄張り図形情報リストの要素数</returns>
            /// <auto_generated>On</auto_generated>
            public int Count
            {
                get
                {
                    // Count and the indexer read the same list that ShapeList returns.
                    int count = this.shapeList.Count;
System.GC.KeepAlive(this);
                    return count;
                }
            }

            /// <summary>
            /// 縄張り図形の情報を取得します。
            /// </summary>
            /// <param name="index">インデックス</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryShape this[int index]
            {
                get
                {
                    TerritoryShape shape = this.shapeList[index];
System.GC.KeepAlive(this);
                    return shape;
                }
            }

            /// <summary>
            /// 指定した縄張り図形を縄張り図形リストに追加する。
            /// </summary>
            /// <param name="shape">縄張り図形情報</param>
            /// <auto_generated>On</auto_generated>
            public void Add(TerritoryShape shape)
            {
                this.shapeList.Add(shape);
System.GC.KeepAlive(this);
            }
        }


        /// <summary>
        /// 図形情報
        /// </summary>
        /// <auto_generated>On</auto_generated>
        public partial class TerritoryInfo
        {
            /// <summary>
            /// 対応する図形情報オブジェクトID
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private uint entityID;

            /// <summary>
            /// 場所を求める段階で生成されるRangeInfo
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private AutoEnvelopeRangeInfo rangeInfo;

            /// <summary>
            /// 図形のベクトル
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private Point vector;

            /// <summary>
            /// 図形の法線ベクトル。Z方向を無視したXY方向のみの図形用
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private Point normal;

            /// <summary>
            /// 壁図形が縄張り図形を作成するための処理ベクトル
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private Point passedVector;

            /// <summary>
            /// 処理に使われたか(壁図形のみが使う処理)
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private bool isPassed;

            /// <summary>
            /// 最初の図形内の直線のリスト
            /// </summary>
            /// <auto_generated>On</auto_generated>
            protected List<Line> lineList1;

            /// <summary>
            /// 最初の図形内の円弧のリスト
            /// </summary>
            /// <auto_generated>On</auto_generated>
            protected List<Arc> arcList1;

            /// <summary>
            /// 2番目以降の図形内の直線のリスト
            /// </summary>
            /// <auto_generated>On</auto_generated>
            protected List<Line> lineList2;

            /// <summary>
            /// 2番目以降の図形内の円弧のリスト
            /// </summary>
            /// <auto_generated>On</auto_generated>
            protected List<Arc> arcList2;

            /// <summary>
            /// 図形が壁か
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public bool IsWall;

            /// <summary>
            /// 図形の表面に実装された家具図形があればエンベロープ図形の座標を格納する
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public List<PointArray> FixturePointsList;

            /// <summary>
            /// 指定した図形情報、図形情報ベクトル、法線ベクトル、自動包絡の境界情報を持つTerritoryInfoクラスを初期化します。
            /// </summary>
            /// <param name="entityID">図形情報ID</param>
            /// <param name="vector">図形情報ベクトル</param>
            /// <param name="normal">法線ベクトル</param>
            /// <param name="rangeInfo">自動包絡の境界情報</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfo(uint entityID, Point vector, Point normal, AutoEnvelopeRangeInfo rangeInfo)
            {
                // The four element lists are always created, so they are never null, even for
                // infos built by the other constructors.
                this.entityID = entityID;
                this.rangeInfo = rangeInfo;
                this.vector = vector;
                this.normal = normal;
                this.lineList1 = new List<Line>();
                this.arcList1 = new List<Arc>();
                this.lineList2 = new List<Line>();
                this.arcList2 = new List<Arc>();
            }

            /// <summary>
            /// 指定した図形情報IDを持つTerritoryInfoクラスを初期化します。
            /// </summary>
            /// <param name="entityID">図形情報ID</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfo(uint entityID)
            {
                // The direction, normal and range info stay at their default values here, and the
                // range info is null.
                this.entityID = entityID;
                this.lineList1 = new List<Line>();
                this.arcList1 = new List<Arc>();
                this.lineList2 = new List<Line>();
                this.arcList2 = new List<Arc>();
            }

            /// <summary>
            /// TerritoryInfoクラスを初期化します。
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfo()
            {
                // Used by Clone, which fills every field through Copy.
                this.lineList1 = new List<Line>();
                this.arcList1 = new List<Arc>();
                this.lineList2 = new List<Line>();
                this.arcList2 = new List<Arc>();
            }

            /// <summary>
            /// 図形情報IDを返す
            /// </summary>
            /// <returns>図形情報ID</returns>
            /// <auto_generated>On</auto_generated>
            public uint EntityID
            {
                get { return this.entityID; }
            }

            /// <summary>
            /// 場所を求める段階で生成される自動包絡の境界情報を返す
            /// </summary>
            /// <returns>場所を求める段階で生成される自動包絡の境界情報</returns>
            /// <auto_generated>On</auto_generated>
            public AutoEnvelopeRangeInfo RangeInfo
            {
                get { return this.rangeInfo; }
            }

            /// <summary>
            /// 指定した最初の図形情報における直線座標リストを返す
            /// </summary>
            /// <returns>最初の図形情報における直線座標リスト</returns>
            /// <auto_generated>On</auto_generated>
            public List<Line> LineList1
            {
                get { return this.lineList1; }
            }

            /// <summary>
            /// 指定した最初の図形情報における円弧座標リストを返す
            /// </summary>
            /// <returns>最初の図形情報における円弧座標リスト</returns>
            /// <auto_generated>On</auto_generated>
            public List<Arc> ArcList1
            {
                get { return this.arcList1; }
            }

            /// <summary>
            /// 指定した2番目以降の図形情報における直線座標リストを返す
            /// </summary>
            /// <returns>2番目以降の図形情報における直線座標リスト</returns>
            /// <auto_generated>On</auto_generated>
            public List<Line> LineList2
            {
                get { return this.lineList2; }
            }

            /// <summary>
            /// 指定した2番目以降の図形情報における円弧座標リストを返す
            /// </summary>
            /// <returns>2番目以降の図形情報における円弧座標リスト</returns>
            /// <auto_generated>On</auto_generated>
            public List<Arc> ArcList2
            {
                get { return this.arcList2; }
            }

            /// <summary>
            /// 図形情報がからか
            /// </summary>
            /// <returns>空か</returns>
            /// <auto_generated>On</auto_generated>
            public bool IsEmpty
            {
                [return: MarshalAs(UnmanagedType.U1)]
                get
                {
                    bool result = false;

                    // An info is empty only when all four lists are empty, across both pages.
                    if (this.lineList1.Count == 0 && this.arcList1.Count == 0 &&
                        this.lineList2.Count == 0 && this.arcList2.Count == 0)
                    {
                        result = true;
                    }
System.GC.KeepAlive(this);
                    return result;
                }
            }

            /// <summary>
            /// 図形のベクトルを返す
            /// </summary>
            /// <returns>図形のベクトル</returns>
            /// <auto_generated>On</auto_generated>
            public Point Vector
            {
                get { return this.vector; }
            }

            /// <summary>
            /// 図形法線ベクトル。Z方向を無視したXY方向のみの図形用
            /// </summary>
            /// <returns>法線ベクトル</returns>
            /// <auto_generated>On</auto_generated>
            public Point Normal
            {
                get { return this.normal; }
            }

            /// <summary>
            /// 壁部材で処理に使われた直線の向きを記録する
            /// </summary>
            /// <param name="page">ページ番号</param>
            /// <param name="index">インデックス</param>
            /// <auto_generated>On</auto_generated>
            public void PassLine(int page, int index)
            {
                List<Line> list;
                if (page == 1)
                {
                    list = this.lineList2;
                }
                else
                {
                    list = this.lineList1;
                }

                // Only walls record a pass; for other infos nothing changes.
                if (this.IsWall) // 現在は壁しか探索時に図形を削除しないので、Wallか検索する
                {
                    {
                        // Lines of a wall that are not parallel to its direction, such as end
                        // caps, do not record a pass.
                        Point vector0 = list[index].Vector;

                        if (!vector0.IsParallelXY(this.vector))
                        {
                            return;
                        }
                    }

                    // Only the first qualifying line sets passedVector; later passes keep it.
                    if (this.isPassed == false)
                    {
                        Line line = list[index];
                        Point vector = line.Vector;

                        this.passedVector = vector;
                        this.isPassed = true;
                    }
                }
            }

            /// <summary>
            /// 壁部材で処理に使われた円弧の向きを記録する
            /// </summary>
            /// <param name="page">ページ番号</param>
            /// <param name="index">インデックス</param>
            /// <auto_generated>On</auto_generated>
            public void PassArc(int page, int index)
            {
                List<Arc> list;
                if (page == 1)
                {
                    list = this.arcList2;
                }
                else
                {
                    list = this.arcList1;
                }

                // For walls, the first arc passed records its normal as the pass vector; there is
                // no parallel check for arcs.
                if (this.IsWall) // 現在は壁しか探索時に図形を削除しないので、Wallか検索する
                {
                    // Later arcs leave the recorded vector unchanged.
                    if (this.isPassed == false)
                    {
                        Arc arc = list[index];
                        this.passedVector = arc.Normal;
                        this.isPassed = true;
                    }
                }
            }

            /// <summary>
            /// 辺として扱いたい線分の場合は、Trueを返す
            /// </summary>
            /// <param name="page">ページ番号</param>
            /// <param name="index">インデックス</param>
            /// <returns>辺図形か</returns>
            /// <auto_generated>On</auto_generated>
            [return: MarshalAs(UnmanagedType.U1)]
            public virtual bool IsEdgeLine(int page, int index)
            {
                bool result = false;
                List<Line> list;
                if (page == 1)
                {
                    list = this.lineList2;
                }
                else
                {
                    list = this.lineList1;
                }

                // Non-wall infos never report edges; the index is read only for walls.
                if (this.IsWall)
                {
                    Line line = list[index];
                    {
                        Point vector0 = line.Vector;

                        // A wall line not parallel in XY to the wall's direction counts as an
                        // edge, for example the short end of a rectangular wall.
                        if (!vector0.IsParallelXY(this.vector))
                        {
                            result = true;
                        }
                    }
                }

System.GC.KeepAlive(this);
                return result;
            }

            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <auto_generated>On</auto_generated>
            public virtual void Envelope(EnvelopeData envelopeData)
            {
                List<Arc> arcListTemp;
                List<Line> lineList = new List<Line>();

                // Each list-1 line is sent to envelopeData. A non-null result replaces the line
                // with the returned pieces, and an empty result removes it. A null result keeps
                // the line as it is.
                foreach (Line l in this.lineList1)
                {
                    // Only the line's start and end are passed, so each line is cut on its own.
                    List<Line> lineListTemp = envelopeData.Envelope(
                        l.S, l.E);

                    // null means the line is untouched by the cut shapes.
                    if (lineListTemp != null) // 渡された図形が包絡に使用する図形

                    {
                        lineList.AddRange(lineListTemp);
                    }
                    else
                    {
                        lineList.Add(l);
                    }
                }

                // The lists are replaced with new ones rather than edited in place.
                this.lineList1 = lineList;
                arcListTemp = new List<Arc>();

                // Arcs go through the same replace-or-keep step.
                foreach (Arc a in this.arcList1)
                {
                    List<Arc> arcs = envelopeData.Envelope(a);

                    if (arcs != null) // 渡された図形が包絡に使用する図形

                    {
                        arcListTemp.AddRange(arcs);
                    }
                    else
                    {
                        arcListTemp.Add(a);
                    }
                }

                // Lists 2 are not touched by the cuts.
                this.arcList1 = arcListTemp;
            }


            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="circle">衝立の包絡図形</param>
            /// <auto_generated>On</auto_generated>
            public virtual void Envelope(EnvelopeData envelopeData, Circle circle)
            {
            }

            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="arc">衝立の包絡図形</param>
            /// <param name="thickness">壁の厚さ</param>
            /// <auto_generated>On</auto_generated>
            public virtual void Envelope(EnvelopeData envelopeData, Arc arc, double thickness)
            {
            }

            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="shape">衝立の包絡図形</param>
            /// <auto_generated>On</auto_generated>
            public virtual void Envelope(EnvelopeData envelopeData, PointArray shape)
            {
            }

            /// <summary>
            /// 指定した図形のスケールを設定する。スケールは浮動小数点数で指定します
            /// </summary>
            /// <param name="scale">スケール(比率)</param>
            /// <auto_generated>On</auto_generated>
            public virtual void Scale(double scale)
            {
                int index0;
                int index1;
                int index2;

                // Line and Arc are value types, so each element is copied out, scaled and written
                // back; without the write-back the list would keep the unscaled copy.
                for (int index = 0; index < this.lineList1.Count; index++)
                {
                    Line line = lineList1[index];

                    // Each line is scaled by the same factor as the rest of the info.
                    line.Scale(scale);
                    lineList1[index] = line;
                }

                for (index2 = 0; index2 < this.arcList1.Count; index2++)
                {
                    Arc arc = arcList1[index2];

                    arc.Scale(scale);
                    arcList1[index2] = arc;
                }

                for (index1 = 0; index1 < this.lineList2.Count; index1++)
                {
                    Line line = lineList2[index1];

                    line.Scale(scale);
                    lineList2[index1] = line;
                }

                for (index0 = 0; index0 < this.arcList2.Count; index0++)
                {
                    Arc arc = arcList2[index0];

                    arc.Scale(scale);
                    arcList2[index0] = arc;
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 渡された円弧との交点で、最初の図形内の直線と円弧を分割する

            /// </summary>
            /// <param name="arc">分割に使う円弧</param>
            /// <auto_generated>On</auto_generated>
            public void Divide(Arc arc)
            {
                // The cutter arc is extended to its full circle to find crossing candidates. Each
                // candidate must then also lie on the arc itself.
                Circle arcTemp = default(Circle);
                arcTemp.Center = arc.Center;
                arcTemp.Vector = arc.Vector;
                arcTemp.Normal = arc.Normal;
                arcTemp.Radius = arc.Radius;

                // Splits each list-1 line at every crossing that lies on both the line and the arc
                // and is not at one of the line's ends.
                for (int index1 = 0; index1 < this.lineList1.Count; index1++)
                {
                    Line line1 = this.lineList1[index1];
                    // Crossings are found in XY, using only the line's end points.
                    PointArray pointsCross = arcTemp.GetCrossPointXY(line1.S, line1.E);
                    bool isCutOver = false;

                    for (int index0 = 0; index0 < pointsCross.Count; index0++)
                    {
                        bool isCutOver0 = isCutOver;
                        isCutOver = false;
                        Point pointCross = pointsCross[index0];
                        // After a split, the next crossing is tested first against the first
                        // piece, then against the second piece that index1 now points to.
                        int index3 = isCutOver0 ? index1 - 1 : index1;

                        do
                        {
                            Line lineTemp0 = this.lineList1[index3];

                            // Crossings at a line's ends are ignored, so a crossing that already
                            // splits a line is not used again.
                            if (lineTemp0.IsOnLineXY(pointCross) && arc.IsOnLineXY(pointCross)
                                && !pointCross.IsNearXY(lineTemp0.S) && !pointCross.IsNearXY(lineTemp0.E))
                            {
                                Line line3 = new Line(pointCross, lineTemp0.E);
                                Line line4 = new Line(lineTemp0.S, pointCross);

                                // Inserting the second half and then the first half at the same
                                // index, and removing the original two slots further on, leaves
                                // the order S-to-P, then P-to-E.
                                this.lineList1.Insert(index3, line3);
                                this.lineList1.Insert(index3, line4);
                                this.lineList1.RemoveAt(index3 + 2);
                                // index1 moves to the second piece so the outer loop does not test
                                // it again. Example: (0,0)-(10,0) with crossings at x=3 and x=7
                                // becomes 0-3, 3-7, 7-10.
                                index1 += 1;
                                isCutOver = true;
                            }

                            index3 += 1;
                        } while (!isCutOver && isCutOver0 && index3 == index1);
                    }
                }

                // Arcs are split at crossings of their circles with the cutter circle, with the
                // same rules for ends and chaining of pieces.
                for (int index2 = 0; index2 < this.arcList1.Count; index2++)
                {
                    Circle arcTemp1 = default(Circle);
                    Arc arc1 = this.arcList1[index2];
                    arcTemp1.Center = arc1.Center;
                    // The circle built for a list arc uses its own center and radius, but the
                    // cutter's vector and normal.
                    arcTemp1.Vector = arcTemp.Vector;
                    arcTemp1.Normal = arcTemp.Normal;
                    arcTemp1.Radius = arc1.Radius;
                    // Crossings are computed in XY between the two full circles.
                    PointArray pointsCross = arcTemp1.GetCrossPointXY(arcTemp);
                    bool isCutOver = false;

                    for (int index6 = 0; index6 < pointsCross.Count; index6++)
                    {
                        bool isCutOver2 = isCutOver;
                        isCutOver = false;
                        Point pointCross0 = pointsCross[index6];
                        int index3 = isCutOver2 ? index2 - 1 : index2;

                        do
                        {
                            Arc arcTemp0 = this.arcList1[index3];

                            if (arcTemp0.IsOnLineXY(pointCross0) && arc.IsOnLineXY(pointCross0)
                                && !pointCross0.IsNearXY(arcTemp0.S) && !pointCross0.IsNearXY(arcTemp0.E))
                            {
                                // The first piece keeps the start angle with sweep (P-start) mod
                                // 360. The second starts at P's angle with sweep (end-P) mod 360.
                                // Example: start 30, sweep 120, P at 90 gives 30+60 and 90+60.
                                double angleStart = Angle.Revise360(arcTemp0.GetAngle(pointCross0));
                                double angleLast = angleStart - arcTemp0.StartAngle;

                                if (angleLast < 0)
                                {
                                    angleLast += 360;
                                }

                                // The end angle is brought into range before the subtraction, so a
                                // wrap across 0 still yields a positive sweep.
                                double angleStart0 = Angle.Revise360(arcTemp0.SweepAngle + arcTemp0.StartAngle) - angleStart;

                                if (angleStart0 < 0)
                                {
                                    angleStart0 += 360;
                                }

                                Arc arcTemp2 = arcTemp0;

                                arcTemp2.StartAngle = angleStart;
                                arcTemp2.SweepAngle = angleStart0;

                                Arc arcTemp3 = arcTemp0;

                                arcTemp3.SweepAngle = angleLast;

                                // Same insert order as for lines: the first piece, then the
                                // second, then the original is removed.
                                this.arcList1.Insert(index3, arcTemp2);
                                this.arcList1.Insert(index3, arcTemp3);
                                this.arcList1.RemoveAt(index3 + 2);
                                index2 += 1;
                                isCutOver = true;
                            }

                            index3 += 1;
                        } while (!isCutOver && isCutOver2 && index3 == index2);
                    }
                }
System.GC.KeepAlive(this);
            }
            /// <summary>
            /// 渡された線分との交点で、最初の図形内の直線と円弧を分割する
            /// </summary>
            /// <param name="line">分割に使う線分</param>
            /// <auto_generated>On</auto_generated>
            public void Divide(Line line)
            {
                // Each list-1 line is split at its single crossing with the cutter, when that
                // crossing lies on both segments and is not at the line's ends.
                for (int index1 = 0; index1 < this.lineList1.Count; index1++)
                {
                    Line line1 = this.lineList1[index1];
                    Point pointCross = default(Point);

                    // GetCrossPointXY fills pointCross when the infinite lines meet; the on-line
                    // tests then keep only crossings that lie inside both segments.
                    if (line1.GetCrossPointXY(line.S, line.E, ref pointCross)
                        && line1.IsOnLineXY(pointCross) && line.IsOnLineXY(pointCross)
                        && !pointCross.IsNearXY(line1.S) && !pointCross.IsNearXY(line1.E))
                    {
                        Line line2 = new Line(pointCross, line1.E);
                        Line line3 = new Line(line1.S, pointCross);
                        this.lineList1.Insert(index1, line2);
                        this.lineList1.Insert(index1, line3);
                        this.lineList1.RemoveAt(index1 + 2);
                        // Skips the second piece: two segments cross at most once, so it cannot
                        // need another split by this line.
                        index1 += 1;
                    }
                }

                for (int index2 = 0; index2 < this.arcList1.Count; index2++)
                {
                    Circle arcTemp4 = default(Circle);
                    Arc arc = this.arcList1[index2];
                    arcTemp4.Center = arc.Center;
                    arcTemp4.Vector = arc.Vector;
                    arcTemp4.Normal = arc.Normal;
                    arcTemp4.Radius = arc.Radius;
                    // Up to two crossings of the arc's circle with the line; the piece chaining
                    // works as in Divide(Arc).
                    PointArray pointsCross = arcTemp4.GetCrossPointXY(line.S, line.E);
                    bool isNeedLoop = false;

                    for (int index6 = 0; index6 < pointsCross.Count; index6++)
                    {
                        bool isCutOver2 = isNeedLoop;
                        isNeedLoop = false;
                        Point pointCross0 = pointsCross[index6];
                        // After a split, the next crossing tries the first piece, then the second.
                        int index3 = isCutOver2 ? index2 - 1 : index2;

                        do
                        {
                            Arc arcTemp = this.arcList1[index3];

                            if (arcTemp.IsOnLineXY(pointCross0) && line.IsOnLineXY(pointCross0)
                                && !pointCross0.IsNearXY(arcTemp.S) && !pointCross0.IsNearXY(arcTemp.E))
                            {
                                double angleStart = Angle.Revise360(arcTemp.GetAngle(pointCross0));
                                double angleLast = angleStart - arcTemp.StartAngle;

                                if (angleLast < 0)
                                {
                                    angleLast += 360;
                                }

                                double angleStart0 = Angle.Revise360(arcTemp.SweepAngle + arcTemp.StartAngle) - angleStart;

                                if (angleStart0 < 0)
                                {
                                    angleStart0 += 360;
                                }

                                Arc arc7 = arcTemp;
                                arc7.StartAngle = angleStart;
                                arc7.SweepAngle = angleStart0;
                                Arc arc8 = arcTemp;
                                arc8.SweepAngle = angleLast;
                                this.arcList1.Insert(index3, arc7);
                                this.arcList1.Insert(index3, arc8);
                                this.arcList1.RemoveAt(index3 + 2);
                                index2 += 1;
                                isNeedLoop = true;
                            }

                            index3 += 1;
                        } while (!isNeedLoop && isCutOver2 && index3 == index2);
                    }
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 最初の図形内の直線と円弧を反転して2番目の図形に追加し、2重線にする
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public void ToDoubleLine()
            {
                int index1;

                // Each list-1 line is reversed and inserted at the front of list 2, so list 2 runs
                // backward. Example: [A-B, B-C] gives [C-B, B-A]. List 2 is not cleared, so each
                // call adds another set.
                for (int index = 0; index < this.lineList1.Count; index++)
                {
                    Line lineAdded;
                    Line line = lineList1[index];

                    // End and start are swapped.
                    lineAdded = new Line(line.E, line.S);

                    // Inserting at index 0 reverses the order as well as the direction.
                    lineList2.Insert(0, lineAdded);
                }

                for (index1 = 0; index1 < this.arcList1.Count; index1++)
                {
                    Arc arc = arcList1[index1];
                    // An arc is reversed by rotating its Vector about its Normal by Revise360(2 ×
                    // StartAngle + SweepAngle) and then flipping the Normal, keeping both angles.
                    // Example: start 30, sweep 60 rotates by 120.
                    double z0 = arc.StartAngle * 2;
                    double z1 = arc.SweepAngle;
                    double z2 = z0 + z1;

                    // TerritoryInfoBend uses the same rotate-and-flip for its inner arc.
                    arc.Vector.RotateV(arc.Normal, Angle.Revise360(z2));

                    arc.Normal.Reverse();

                    // Reversed arcs go to the front of list 2, like the lines.
                    arcList2.Insert(0, arc);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 図形はコピーを行う
            /// </summary>
            /// <param name="shape">対象とするコピー元のTerritoryInfo</param>
            /// <auto_generated>On</auto_generated>
            public virtual void Copy(object shape)
            {
                // A source that is not a TerritoryInfo leaves this object unchanged.
                TerritoryInfo info = shape as TerritoryInfo;

                if (info != null)
                {
                    this.entityID = info.entityID;
                    // The range info is shared with the source, not duplicated.
                    this.rangeInfo = info.rangeInfo;
                    this.vector = info.vector;
                    this.normal = info.normal;
                    this.passedVector = info.passedVector;
                    this.isPassed = info.isPassed;
                    this.IsWall = info.IsWall;

                    // Fixture outlines are appended to any existing list, and the PointArray
                    // objects are shared.
                    if (info.FixturePointsList != null)
                    {
                        if (this.FixturePointsList == null)
                        {
                            this.FixturePointsList = new List<PointArray>();
                        }

                        this.FixturePointsList.AddRange(info.FixturePointsList);
                    }

                    // The element lists are cleared and refilled with copies of the value-type
                    // elements, so later edits to either object's lists do not affect the other.
                    this.lineList1.Clear();
                    this.lineList1.AddRange(info.lineList1);


                    this.arcList1.Clear();
                    this.arcList1.AddRange(info.arcList1);


                    this.lineList2.Clear();
                    this.lineList2.AddRange(info.lineList2);


                    this.arcList2.Clear();
                    this.arcList2.AddRange(info.arcList2);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 現在の図形情報の複製を作成します。

            /// </summary>
            /// <returns>現在の図形情報を複製した新しいオブジェクト</returns>
            /// <auto_generated>On</auto_generated>
            public virtual object Clone()
            {
                // Derived classes override Clone so that the new object has the right type before
                // Copy fills it.
                TerritoryInfo newInfo = new TerritoryInfo();

                newInfo.Copy(this);
                return newInfo;
            }
        }

        /// <summary>
        /// ポリラインの図形情報
        /// </summary>
        /// <auto_generated>On</auto_generated>
        public class TerritoryInfoPolyline : TerritoryInfo
        {
            /// <summary>
            /// ポリラインの座標配列
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private PointArray polyline;

            /// <summary>
            /// 閉じているか
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private bool closed;

            /// <summary>
            /// 指定した図形情報ID、座標配列、閉緯度情報を持つTerritoryInfoPolylineクラスを初期化します。
            /// </summary>
            /// <param name="entityID">図形情報ID</param>
            /// <param name="polyline">座標配列</param>
            /// <param name="closed">閉緯度情報</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoPolyline(uint entityID, PointArray polyline, [MarshalAs(UnmanagedType.U1)] bool closed) : base(entityID)
            {
                // A closed polyline gets one line per point, including the closing line from the
                // last point to the first. An open polyline gets one line fewer. Example: three
                // points closed give p0-p1, p1-p2, p2-p0.
                int size;
                size = polyline.Count;

                // The last line, back to the first point, is dropped for open polylines.
                if (!closed)
                {
                    size -= 1;
                }

                // The stored points are a clone, so later changes to the caller's array do not
                // affect it.
                PointArray polylineTemp = polyline.Clone();

                this.polyline = polylineTemp;
                this.closed = closed;

                // Each line runs from point index to the next point.
                for (int index = 0; index < size; index++)
                {
                    int tempIndex;

                    // The wrap to point 0 is reached only for closed polylines, whose loop covers
                    // every point.
                    if (index == this.polyline.Count - 1)
                    {
                        tempIndex = 0;
                    }
                    else
                    {
                        tempIndex = index + 1;
                    }

                    PointArray polylineTemp0 = this.polyline;
                    Point sPoint = polylineTemp0[tempIndex];
                    PointArray polylineTemp1 = this.polyline;
                    Point ePoint = polylineTemp1[index];
                    // ePoint is the point at index and sPoint the next one, so the line starts at
                    // index.
                    Line lineTemp = new Line(ePoint, sPoint);

                    lineList1.Add(lineTemp);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// TerritoryInfoPolylineクラスを初期化します。
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoPolyline()
            {
                // Used by Clone; Copy then fills the points and lists.
                this.polyline = new PointArray();
            }

            /// <summary>
            /// 座標配列を返す
            /// </summary>
            /// <returns>座標配列</returns>
            /// <auto_generated>On</auto_generated>
            public PointArray Polyline
            {
                get { return this.polyline; }
            }
            /// <summary>
            /// 指定した図形のスケールを設定する。スケールは浮動小数点数で指定します
            /// </summary>
            /// <param name="scale">スケール(比率)</param>
            /// <auto_generated>On</auto_generated>
            public override void Scale(double scale)
            {
                // The point array is scaled together with the lines so that both stay in the same
                // units.
                base.Scale(scale);
                this.polyline *= scale;
System.GC.KeepAlive(this);
            }
            /// <summary>
            /// 図形はコピーを行う
            /// </summary>
            /// <param name="shape">対象とするコピー元のTerritoryInfo</param>
            /// <auto_generated>On</auto_generated>
            public override void Copy(object shape)
            {
                base.Copy(shape);
                TerritoryInfoPolyline info = shape as TerritoryInfoPolyline;

                if (info != null)
                {
                    // The points are cloned so that scaling the copy does not change the source.
                    PointArray polylineTemp = info.polyline.Clone();
                    this.polyline = polylineTemp;
                }
            }

            /// <summary>
            /// 現在の図形情報の複製を作成します。

            /// </summary>
            /// <returns>現在の図形情報を複製した新しいオブジェクト</returns>
            /// <auto_generated>On</auto_generated>
            public override object Clone()
            {
                // Creates the derived type so that the polyline's points are kept.
                TerritoryInfoPolyline newInfo = new TerritoryInfoPolyline();

                newInfo.Copy(this);
                return newInfo;
            }
        }

        /// <summary>
        /// 円弧の図形情報
        /// </summary>
        /// <auto_generated>On</auto_generated>
        public class TerritoryInfoArc : TerritoryInfo
        {
            /// <summary>
            /// 円弧
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private Arc arc;

            /// <summary>
            /// 指定した図形情報IDと円弧を持つTerritoryInfoArcを初期化します。
            /// </summary>
            /// <param name="entityID">図形情報ID</param>
            /// <param name="arc">円弧</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoArc(uint entityID, Arc arc) : base(entityID)
            {
                // The arc is also the only element of list 1.
                this.arc = arc;
                arcList1.Add(arc);
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// TerritoryInfoArcクラスを初期化します。

            /// </summary>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoArc()
            {
            }

            /// <summary>
            /// 円弧を返す
            /// </summary>
            /// <returns>円弧</returns>
            /// <auto_generated>On</auto_generated>
            public Arc Arc
            {
                get { return this.arc; }
            }
            /// <summary>
            /// 指定した図形のスケールを設定する。スケールは浮動小数点数で指定します
            /// </summary>
            /// <param name="scale">スケール(比率)</param>
            /// <auto_generated>On</auto_generated>
            public override void Scale(double scale)
            {
                base.Scale(scale);
                // The stored arc is scaled along with the list copy.
                this.arc *= scale;
System.GC.KeepAlive(this);
            }
            /// <summary>
            /// 図形はコピーを行う
            /// </summary>
            /// <param name="shape">対象とするコピー元のTerritoryInfo</param>
            /// <auto_generated>On</auto_generated>
            public override void Copy(object shape)
            {
                base.Copy(shape);
                TerritoryInfoArc info = shape as TerritoryInfoArc;

                if (info != null)
                {
                    // Arc is a value type, so assigning it copies it.
                    this.arc = info.arc;
                }
            }

            /// <summary>
            /// 現在の図形情報の複製を作成します。

            /// </summary>
            /// <returns>現在の図形情報を複製した新しいオブジェクト</returns>
            /// <auto_generated>On</auto_generated>
            public override object Clone()
            {
                TerritoryInfoArc newInfo = new TerritoryInfoArc();

                newInfo.Copy(this);
                return newInfo;
            }
        }

        /// <summary>
        /// 円環の図形情報
        /// </summary>
        /// <auto_generated>On</auto_generated>
        public class TerritoryInfoCircle : TerritoryInfo
        {
            /// <summary>
            /// 円
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private Circle circle;

            /// <summary>
            /// 指定した図形情報IDと円を持つTerritoryInfoCircleを初期化します。
            /// </summary>
            /// <param name="entityID">図形情報ID</param>
            /// <param name="circle">円環</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoCircle(uint entityID, Circle circle) : base(entityID)
            {
                // The circle becomes two half arcs, 0 to 180 and 180 to 360, so that the outline
                // has two joints that the chain search can connect.
                this.circle = circle;
                Arc arc;
                
                arc = default(Arc);
                arc.Center = circle.Center;
                arc.Vector = circle.Vector;
                arc.Normal = circle.Normal;
                arc.Radius = circle.Radius;
                // The same arc value is added twice, changing only the start angle in between.
                arc.StartAngle = 0;
                arc.SweepAngle = 180;
                arcList1.Add(arc);
                // Arc is a value type, so changing StartAngle after the first Add leaves the first
                // half unchanged.
                arc.StartAngle = 180;
                arcList1.Add(arc);
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// TerritoryInfoCircleクラスを初期化します。

            /// </summary>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoCircle()
            {
            }

            /// <summary>
            /// 円環を返す
            /// </summary>
            /// <returns>円</returns>
            /// <auto_generated>On</auto_generated>
            public Circle Circle
            {
                get { return this.circle; }
            }
            /// <summary>
            /// 指定した図形のスケールを設定する。スケールは浮動小数点数で指定します
            /// </summary>
            /// <param name="scale">スケール(比率)</param>
            /// <auto_generated>On</auto_generated>
            public override void Scale(double scale)
            {
                base.Scale(scale);
                // The stored circle is scaled along with the half arcs.
                this.circle *= scale;
System.GC.KeepAlive(this);
            }
            /// <summary>
            /// 図形はコピーを行う
            /// </summary>
            /// <param name="shape">対象とするコピー元のTerritoryInfo</param>
            /// <auto_generated>On</auto_generated>
            public override void Copy(object shape)
            {
                base.Copy(shape);
                TerritoryInfoCircle info = shape as TerritoryInfoCircle;

                if (info != null)
                {
                    this.circle = info.circle;
                }
            }

            /// <summary>
            /// 現在の図形情報の複製を作成します。

            /// </summary>
            /// <returns>現在の図形情報を複製した新しいオブジェクト</returns>
            /// <auto_generated>On</auto_generated>
            public override object Clone()
            {
                TerritoryInfoCircle newInfo = new TerritoryInfoCircle();

                newInfo.Copy(this);
                return newInfo;
            }
        }

        /// <summary>
        /// 多角形の図形情報
        /// </summary>
        /// <auto_generated>On</auto_generated>
        public class TerritoryInfoPolygon : TerritoryInfo
        {
            /// <summary>
            /// 多角形の座標配列
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private PointArray polygon;

            /// <summary>
            /// 指定した図形情報ID、図形情報ベクトル、法線ベクトル、自動包絡の境界情報、座標配列を持つTerritoryInfoPolygonクラスを初期化します。
            /// </summary>
            /// <param name="entityID">図形情報ID</param>
            /// <param name="vector">図形情報ベクトル</param>
            /// <param name="normal">法線ベクトル</param>
            /// <param name="rangeInfo">自動包絡の境界情報</param>
            /// <param name="polygon">座標配列</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoPolygon(uint entityID, Point vector, Point normal, AutoEnvelopeRangeInfo rangeInfo, PointArray polygon) : base(entityID, vector, normal, rangeInfo)
            {
                // Always closed: each vertex is joined to the next, and the last one to the first.
                // Example: a square of four points gives four lines.
                PointArray polygonTemp = polygon.Clone();

                this.polygon = polygonTemp;

                // The stored points are a clone of the argument.
                for (int index0 = 0; index0 < this.polygon.Count; index0++)
                {
                    int index1;

                    if (index0 == this.polygon.Count - 1)
                    {
                        index1 = 0;
                    }
                    else
                    {
                        index1 = index0 + 1;
                    }

                    PointArray polygonTemp0 = this.polygon;
                    Point sPoint = polygonTemp0[index1];
                    PointArray polygonTemp1 = this.polygon;
                    Point ePoint = polygonTemp1[index0];
                    Line line = new Line(ePoint, sPoint);

                    lineList1.Add(line);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// TerritoryInfoPolygonクラスを初期化します。
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoPolygon()
            {
                this.polygon = new PointArray();
            }

            /// <summary>
            /// 座標配列を返す
            /// </summary>
            /// <returns>座標配列</returns>
            /// <auto_generated>On</auto_generated>
            public PointArray Polygon
            {
                get { return this.polygon; }
            }

            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="circle">衝立の包絡図形</param>
            /// <auto_generated>On</auto_generated>
            public override void Envelope(EnvelopeData envelopeData, Circle circle)
            {
                // Adds cut lines from a round cutter only when FindEnvelopeLine finds it relevant
                // to this polygon.
                if (EnvelopeData.FindEnvelopeLine(this.polygon, circle))
                {
                    envelopeData.AddLines(this.polygon, circle);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="arc">衝立の包絡図形</param>
            /// <param name="thickness">壁の厚さ</param>
            /// <auto_generated>On</auto_generated>
            public override void Envelope(EnvelopeData envelopeData, Arc arc, double thickness)
            {
                // Adds cut lines from a curved-wall cutter only when FindEnvelopeLine finds it
                // relevant to this polygon.
                if (EnvelopeData.FindEnvelopeLine(this.polygon, arc, thickness))
                {
                    envelopeData.AddLines(this.polygon, arc, thickness);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 指定した図形情報と交点で線分を分割するメソッド

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="polygon">衝立の包絡図形</param>
            /// <auto_generated>On</auto_generated>
            public override void Envelope(EnvelopeData envelopeData, PointArray polygon)
            {
                // Adds cut lines from a polygon cutter only when FindEnvelopeLine finds it
                // relevant to this polygon.
                if (EnvelopeData.FindEnvelopeLine(this.polygon, polygon))
                {
                    envelopeData.AddLines(this.polygon, polygon);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 指定した図形のスケールを設定する。スケールは浮動小数点数で指定します
            /// </summary>
            /// <param name="scale">スケール(比率)</param>
            /// <auto_generated>On</auto_generated>
            public override void Scale(double scale)
            {
                base.Scale(scale);
                // The outline points are scaled along with the lines.
                this.polygon *= scale;
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 図形はコピーを行う
            /// </summary>
            /// <param name="shape">対象とするコピー元のTerritoryInfo</param>
            /// <auto_generated>On</auto_generated>
            public override void Copy(object shape)
            {
                base.Copy(shape);
                TerritoryInfoPolygon info = shape as TerritoryInfoPolygon;

                if (info != null)
                {
                    // The points are cloned rather than shared with the source.
                    PointArray polygonTemp = info.polygon.Clone();
                    this.polygon = polygonTemp;
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 現在の図形情報の複製を作成します。

            /// </summary>
            /// <returns>現在の図形情報を複製した新しいオブジェクト</returns>
            /// <auto_generated>On</auto_generated>
            public override object Clone()
            {
                TerritoryInfoPolygon newInfo = new TerritoryInfoPolygon();

                newInfo.Copy(this);
                return newInfo;
            }
        }

        /// <summary>
        /// 曲面の図形情報
        /// </summary>
        /// <auto_generated>On</auto_generated>
        public class TerritoryInfoBend : TerritoryInfo
        {
            /// <summary>
            /// 円弧
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private Arc arc;

            /// <summary>
            /// 厚さ
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private double thickness;

            /// <summary>
            /// 指定した図形情報ID、図形情報ベクトル、法線ベクトル、自動包絡の境界情報、座標配列、厚み、曲面を持つTerritoryInfoBendクラスを初期化します。
            /// </summary>
            /// <param name="entityID">図形情報ID</param>
            /// <param name="vector">図形情報ベクトル</param>
            /// <param name="normal">法線ベクトル</param>
            /// <param name="rangeInfo">自動包絡の境界情報</param>
            /// <param name="arc">円弧</param>
            /// <param name="thickness">厚み</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoBend(uint entityID, Point vector, Point normal, AutoEnvelopeRangeInfo rangeInfo, Arc arc, double thickness) : base(entityID, vector, normal, rangeInfo)
            {
                // Builds a closed curved-wall outline in list 1 from a center arc and a thickness.
                // List 1 gets a start cap line and an end cap line, then the outer arc and the
                // reversed inner arc.
                double angle;
                double z0;
                double z1;
                
                if (arc.Normal.Z < 0)
                {
                    z0 = arc.StartAngle * 2;
                    z1 = arc.SweepAngle;
                    double z = z0 + z1;

                    arc.Vector.RotateV(arc.Normal, Angle.Revise360(z));

                    arc.Normal.Reverse();
                }
                
                // The arc is stored after any flip.
                this.arc = arc;
                this.thickness = thickness;

                // The start cap crosses the wall at arc.S along the radial direction, from the
                // inner side to the outer side. Example: radius 5 and thickness 0.2 give a cap
                // from radius 4.9 to 5.1.
                Point startDirection = arc.S - arc.Center;
                Point unitVector = startDirection.UnitVectorXY();
                Point point0 = unitVector * thickness * 0.5;
                Point point1 = arc.S + point0;
                Point point2 = unitVector * thickness * 0.5;
                Point point3 = arc.S - point2;
                // The cap runs from point3, on the inner side, to point1, on the outer side.
                Line line0 = new Line(point3, point1);

                lineList1.Add(line0);

                // The end cap crosses at arc.E from the outer side to the inner side, so the
                // outline continues in one direction.
                Point point4 = arc.E - arc.Center;
                Point sVector = point4.UnitVectorXY();
                Point point5 = sVector * thickness * 0.5;
                Point point6 = arc.E - point5;
                Point point7 = sVector * thickness * 0.5;
                Point point8 = arc.E + point7;
                // The cap runs from point8, on the outer side, to point6, on the inner side.
                Line line1 = new Line(point8, point6);

                lineList1.Add(line1);

                Arc arc0 = arc;
                
                // The variable named angle holds half the thickness, which is added to and
                // subtracted from the radius.
                angle = thickness * 0.5;
                arc0.Radius = arc0.Radius + angle;

                // The outer arc keeps the center arc's direction, running from the start side to
                // the end side.
                arcList1.Add(arc0);

                // The inner arc is reversed with the rotate-and-flip, so it runs back from the end
                // side to the start side.
                Arc arc1 = arc;

                arc1.Radius = arc1.Radius - angle;

                // The rotation is Revise360 of 2 × StartAngle + SweepAngle.
                z0 = arc1.StartAngle * 2;
                z1 = arc1.SweepAngle;
                double z2 = z0 + z1;

                arc1.Vector.RotateV(arc1.Normal, Angle.Revise360(z2));

                arc1.Normal.Reverse();

                // Both arcs go into list 1 after the two caps.
                arcList1.Add(arc1);
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// TerritoryInfoBendクラスを初期化します。

            /// </summary>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoBend()
            {
            }

            /// <summary>
            /// 円弧を返す
            /// </summary>
            /// <returns>円弧</returns>
            /// <auto_generated>On</auto_generated>
            public Arc Arc
            {
                get { return this.arc; }
            }

            /// <summary>
            /// 壁の厚さ
            /// </summary>
            /// <returns>壁の厚さ</returns>
            /// <auto_generated>On</auto_generated>
            public double Thickness
            {
                get { return this.thickness; }
            }

            /// <summary>
            /// 辺として扱いたい線分の場合は、Trueを返す
            /// </summary>
            /// <param name="page">ページ番号</param>
            /// <param name="index">インデックス</param>
            /// <returns>辺図形か</returns>
            /// <auto_generated>On</auto_generated>
            [return: MarshalAs(UnmanagedType.U1)]
            public override bool IsEdgeLine(int page, int index)
            {
                // Every line of a bend is a cap, so each one counts as an edge.
                return true;
            }

            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="circle">衝立の包絡図形</param>
            /// <auto_generated>On</auto_generated>
            public override void Envelope(EnvelopeData envelopeData, Circle circle)
            {
                // Uses the bend's own arc and thickness when testing a round cutter.
                if (EnvelopeData.FindEnvelopeLine(this.arc, this.thickness, circle))
                {
                    envelopeData.AddLines(this.arc, this.thickness, circle);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="arc">衝立の包絡図形</param>
            /// <param name="thickness">壁の厚さ</param>
            /// <auto_generated>On</auto_generated>
            public override void Envelope(EnvelopeData envelopeData, Arc arc, double thickness)
            {
                if (EnvelopeData.FindEnvelopeLine(this.arc, this.thickness, arc, thickness))
                {
                    envelopeData.AddLines(this.arc, this.thickness, arc, thickness);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="shape">衝立の包絡図形</param>
            /// <auto_generated>On</auto_generated>
            public override void Envelope(EnvelopeData envelopeData, PointArray shape)
            {
                if (EnvelopeData.FindEnvelopeLine(this.arc, this.thickness, shape))
                {
                    envelopeData.AddLines(this.arc, this.thickness, shape);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 指定した図形のスケールを設定する。スケールは浮動小数点数で指定します
            /// </summary>
            /// <param name="scale">スケール(比率)</param>
            /// <auto_generated>On</auto_generated>
            public override void Scale(double scale)
            {
                base.Scale(scale);
                this.arc *= scale;
                // Thickness is scaled too, so that later envelope tests use the same units as the
                // arc.
                this.thickness = this.thickness * scale;
            }

            /// <summary>
            /// 図形はコピーを行う
            /// </summary>
            /// <param name="shape">対象とするコピー元のTerritoryInfo</param>
            /// <auto_generated>On</auto_generated>
            public override void Copy(object shape)
            {
                base.Copy(shape);
                TerritoryInfoBend info = shape as TerritoryInfoBend;

                if (info != null)
                {
                    // Arc is a value type, so assigning it copies the arc.
                    this.arc = info.arc;
                    this.thickness = info.thickness;
                }
            }

            /// <summary>
            /// 現在の図形情報の複製を作成します。

            /// </summary>
            /// <returns>現在の図形情報を複製した新しいオブジェクト</returns>
            /// <auto_generated>On</auto_generated>
            public override object Clone()
            {
                TerritoryInfoBend newInfo = new TerritoryInfoBend();

                newInfo.Copy(this);
                return newInfo;
            }
        }

        /// <summary>
        /// 円柱の図形情報
        /// </summary>
        /// <auto_generated>On</auto_generated>
        public class TerritoryInfoCylinder : TerritoryInfo
        {
            /// <summary>
            /// 円
            /// </summary>
            /// <auto_generated>On</auto_generated>
            private Circle circle;

            /// <summary>
            /// 指定した図形情報ID、図形情報ベクトル、法線ベクトル、自動包絡の境界情報、円環を持つTerritoryInfoCylinderクラスを初期化します。

            /// </summary>
            /// <param name="entityID">図形情報ID</param>
            /// <param name="vector">図形情報ベクトル</param>
            /// <param name="normal">法線ベクトル</param>
            /// <param name="rangeInfo">自動包絡の境界情報</param>
            /// <param name="circle">円環</param>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoCylinder(uint entityID, Point vector, Point normal, AutoEnvelopeRangeInfo rangeInfo, Circle circle) : base(entityID, vector, normal, rangeInfo)
            {
                // The pillar circle becomes a single arc from 0 with sweep 360 in list 1.
                this.circle = circle;
                Arc arc = default(Arc);
                arc.Center = circle.Center;
                arc.Vector = circle.Vector;
                arc.Normal = circle.Normal;
                arc.Radius = circle.Radius;
                // A full sweep gives one closed arc with no separate joints.
                arc.StartAngle = 0;
                arc.SweepAngle = 360;
                arcList1.Add(arc);
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// TerritoryInfoCylinderクラスを初期化します。
            /// </summary>
            /// <auto_generated>On</auto_generated>
            public TerritoryInfoCylinder()
            {
            }

            /// <summary>
            /// 円環を返す
            /// </summary>
            /// <returns>円環</returns>
            /// <auto_generated>On</auto_generated>
            public Circle Circle
            {
                get { return this.circle; }
            }

            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。
            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="arc">衝立の包絡図形</param>
            /// <param name="thickness">壁の厚さ</param>
            /// <auto_generated>On</auto_generated>
            public override void Envelope(EnvelopeData envelopeData, Arc arc, double thickness)
            {
                // Overrides the curved-wall and polygon cutters only; a round cutter uses the base
                // overload, which adds nothing.
                if (EnvelopeData.FindEnvelopeLine(this.circle, arc, thickness))
                {
                    envelopeData.AddLines(this.circle, arc, thickness);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 渡された線と図形情報の交点位置で直線を分割し、交点位置を割愛した線リストをプロパティへ渡す。

            /// </summary>
            /// <param name="envelopeData">包絡に使用される図形データ</param>
            /// <param name="shape">衝立の包絡図形</param>
            /// <auto_generated>On</auto_generated>
            public override void Envelope(EnvelopeData envelopeData, PointArray shape)
            {
                // Adds cut lines from a polygon cutter only when FindEnvelopeLine finds it
                // relevant to this circle.
                if (EnvelopeData.FindEnvelopeLine(this.circle, shape))
                {
                    envelopeData.AddLines(this.circle, shape);
                }
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 指定した図形のスケールを設定する。スケールは浮動小数点数で指定します

            /// </summary>
            /// <param name="scale">スケール(比率)</param>
            /// <auto_generated>On</auto_generated>
            public override void Scale(double scale)
            {
                base.Scale(scale);
                // The stored circle is scaled along with the arc.
                this.circle *= scale;
System.GC.KeepAlive(this);
            }

            /// <summary>
            /// 図形はコピーを行う
            /// </summary>
            /// <param name="shape">対象とするコピー元のTerritoryInfo</param>
            /// <auto_generated>On</auto_generated>
            public override void Copy(object shape)
            {
                base.Copy(shape);
                TerritoryInfoCylinder info = shape as TerritoryInfoCylinder;

                if (info != null)
                {
                    // Circle is assigned by value, so the copy keeps its own circle.
                    this.circle = info.circle;
                }
            }

            /// <summary>
            /// 現在の図形情報の複製を作成します。

            /// </summary>
            /// <returns>現在の図形情報を複製した新しいオブジェクト</returns>
            /// <auto_generated>On</auto_generated>
            public override object Clone()
            {
                TerritoryInfoCylinder newInfo = new TerritoryInfoCylinder();

                newInfo.Copy(this);
                return newInfo;
            }
        }
    }

}
