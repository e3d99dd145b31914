/*
 * Gives each imported IFC entity one report row and writes a tally per row to the import log. The
 * order of use is construct, call InitializeReport, call the AddEntity overloads, then call
 * FinalizeReport. Each overload stores one of three ReportItem kinds under the entity's numeric
 * P21ID. A later add replaces an earlier one only by precedence: ReportPolygonMeshByIfcEngineItem
 * over ReportPolygonMeshByRebroItem over ReportCreatedItem. FinalizeReport asks each stored item
 * for its row index, counts the rows, fills the group totals from the detail rows and logs rows 4
 * to 43.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.FacilityItems;

namespace ValleLia.Commands.IFCdirect
{
    public class ImportExcelReport
    {
        #region 登録
        /// <summary>
        /// Keyed by the entity's P21ID as a number, so each entity has at most one row; the
        /// AddEntity overloads decide which item is kept.
        /// </summary>
        private Dictionary<UInt32, ReportItem> reportDictionary;
        private ImportSettings importSettings;
        /// <summary>
        /// Set only by InitializeReport; until it is set, every AddEntity call and FinalizeReport
        /// do nothing.
        /// </summary>
        private bool initialized;

        public ImportExcelReport(ImportSettings importSettings)
        {
            this.reportDictionary = new Dictionary<UInt32, ReportItem>();
            this.importSettings = importSettings;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool InitializeReport()
        {
            this.initialized = true;
            return true;
        }

        public void FinalizeReport()
        {
            if (this.initialized)
            {
                int i;
                int v;
                // One slot per report row. Indexes outside 0 to 43, such as the -1 returned for an
                // unrecognised fixture, are dropped by the range check below, and rows 0 to 3 are
                // counted but never logged.
                int[] count = new int[44];

                foreach (UInt32 P21ID in this.reportDictionary.Keys)
                {
                    i = this.reportDictionary[P21ID].GetRowIndex();
                    if (i >= 0 && i < (count.Length))
                    {
                        count[i] += 1;
                    }
                }

                // Group rows are overwritten with the sums of their member rows. The order fills
                // each subtotal before any total that uses it: 39, 31 and 26; then 21 before 19;
                // then 15 and 6 before 5; then 5 and 39 before 4. For example, two walls (row 9)
                // and one beam (row 7) give row 6 = 3, row 5 = 3 and row 4 = 3.
                count[39] = count[41] + count[40];														// 開口情報(ドア：建具情報登録出来た)
                count[31] = count[37] + count[36] + count[35] + count[34] + count[33] + count[32];		// 開口情報(開口枠を建物に作成せず部屋情報に変換)
                count[26] = count[31] + count[30] + count[29] + count[28] + count[27];					// 開口情報(開口枠)
                count[21] = count[25] + count[24] + count[23] + count[22];								// 開口情報(Mesh/excel取り込み不可)
                count[19] = count[38] + count[26] + count[21] + count[20];								// 開口情報
                count[15] = count[18] + count[17] + count[16];											// 建築部品(excel取り込み不可)
                count[6] = count[13] + count[12] + count[11] + count[10] + count[9] + count[8] + count[7];   // 木造
                count[5] = count[19] + count[15] + count[14] + count[6];								// 建築
                count[4] = count[43] + count[42] + count[39] + count[5];								// 合計

                this.importSettings.WriteLog("Start import entities report.");
                // Writes exactly 40 lines, rows 4 to 43 in order. Each line is three commas
                // followed by the count, or three commas alone when the count is 0, so every row
                // keeps its line position between the start and end markers.
                for (i = 4; i < count.Length; i++)
                {
                    v = count[i];
                    if (v != 0)
                    {
                        this.importSettings.WriteLog(",,," + v);
                    }
                    else
                    {
                        this.importSettings.WriteLog(",,,");
                    }
                }
                this.importSettings.WriteLog("End import entities report.");

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Always stores the engine mesh item, replacing any earlier item for the same ID, which
        /// gives this kind the highest precedence. Only frame entities whose ID converts to a
        /// nonzero number are recorded.
        /// </summary>
        public void AddEntity(IfcEntity ifcEntity, PolygonMeshByIfcEngineReason reason, String reasonDetail)
        {
            if (this.initialized)
            {
                UInt32 P21ID = StringConvert.ToUInt32(ifcEntity.P21ID);
                if (P21ID != 0 && ifcEntity.IsFrame())
                {
                    this.reportDictionary[P21ID] = new ReportPolygonMeshByIfcEngineItem(this.importSettings, ifcEntity, reason, reasonDetail);
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Stores the item unless a ReportPolygonMeshByIfcEngineItem already exists for the ID; it
        /// does replace a ReportCreatedItem. Like the overload above, it skips non-frame entities
        /// and IDs that convert to 0.
        /// </summary>
        public void AddEntity(IfcEntity ifcEntity, PolygonMeshByRebroReason reason)
        {
            if (this.initialized)
            {
                UInt32 P21ID = StringConvert.ToUInt32(ifcEntity.P21ID);
                if (P21ID != 0 && ifcEntity.IsFrame())
                {
                    ReportItem reportItem = null;
                    if ((this.reportDictionary.TryGetValue(P21ID, out reportItem) == false) || (reportItem as ReportPolygonMeshByIfcEngineItem) == null)
                    {
                        this.reportDictionary[P21ID] = new ReportPolygonMeshByRebroItem(this.importSettings, ifcEntity, reason);
                    }
                }

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Stores created entities only when no mesh item of either kind exists for the ID, so an
        /// earlier mesh reason is kept. Unlike the other overloads, this one also accepts non-frame
        /// entities, so GetRowIndex can place them in the fixture and building-part rows.
        /// </summary>
        public void AddEntity(IfcEntity ifcEntity, IfcShapeItems ifcShapeItems, List<Entity> createEntities)
        {
            if (this.initialized)
            {
                UInt32 P21ID = StringConvert.ToUInt32(ifcEntity.P21ID);
                if (P21ID != 0)
                {
                    ReportItem reportItem = null;
                    if ((this.reportDictionary.TryGetValue(P21ID, out reportItem) == false) || !((reportItem as ReportPolygonMeshByRebroItem) != null || reportItem as ReportPolygonMeshByIfcEngineItem != null))
                    {
                        this.reportDictionary[P21ID] = new ReportCreatedItem(this.importSettings, ifcEntity, ifcShapeItems, createEntities);
                    }
                }

                GC.KeepAlive(this);
            }
        }
        public class ReportItem
        {
            protected ImportSettings importSettings;
            protected IfcEntity ifcEntity;

            public ReportItem(ImportSettings importSettings, IfcEntity ifcEntity)
            {
                this.importSettings = importSettings;
                this.ifcEntity = ifcEntity;
            }
            public ReportItem()
            { }

            /// <summary>
            /// Row 0 lies below the logged range, so a plain ReportItem is counted but never
            /// appears in the log.
            /// </summary>
            public virtual int GetRowIndex()
            {
                return 0;
            }
        }

        // 作成データ
        public class ReportCreatedItem : ReportItem
        {
            private List<Entity> createEntities;
            private IfcShapeItems ifcShapeItems;

            public ReportCreatedItem(ImportSettings importSettings, IfcEntity ifcEntity, IfcShapeItems ifcShapeItems, List<Entity> createEntities)
                : base(importSettings, ifcEntity)
            {
                this.ifcShapeItems = ifcShapeItems;
                this.createEntities = createEntities;
            }

            /// <summary>
            /// Checks in this order. An ID found in CEQItemsP21 gives 42, whatever the entity is. A
            /// frame takes the row of the first created entity whose exact runtime type matches
            /// (subclasses do not match): a Fixture gives 14 when its category is Frame and 16
            /// otherwise, and 17 is returned when nothing matches. A fixture entity gives 40 for a
            /// door, 41 for a window and -1 otherwise. Anything else gives 43. For example, created
            /// entities [AFloor, ABeam] give 10, because the floor comes first.
            /// </summary>
            public override int GetRowIndex()
            {
                Entity entity;
                CEQItem ceqItem = null;
                if (this.importSettings.CEQItemsP21.TryGetValue(this.ifcEntity.P21ID, out ceqItem))
                {
                    GC.KeepAlive(this);
                    return 42; // 建築部品
                }
                else if (this.ifcEntity.IsFrame())
                {
                    foreach (Entity e in this.createEntities)
                    {
                        entity = e;
                        if (entity.GetType() == typeof(ABeam)) { GC.KeepAlive(this); return 7; } // 梁
                        if (entity.GetType() == typeof(APillar)) { GC.KeepAlive(this); return 8; } // 柱
                        if (entity.GetType() == typeof(AWall)) { GC.KeepAlive(this); return 9; } // 壁
                        if (entity.GetType() == typeof(AFloor)) { GC.KeepAlive(this); return 10; } // 床
                        if (entity.GetType() == typeof(ACeiling)) { GC.KeepAlive(this); return 11; } // 天井
                        if (entity.GetType() == typeof(ARoof)) { GC.KeepAlive(this); return 12; } // 屋根
                        if (entity.GetType() == typeof(AFooting)) { GC.KeepAlive(this); return 13; } // 基礎
                        if (entity.GetType() == typeof(Fixture))
                        {
                            if ((entity as Fixture).FixtureCategory == Fixture.FixtureCategoryFlags.Frame) { GC.KeepAlive(this); return 14; } // 実取り込み-建具情報(窓)
                            else { GC.KeepAlive(this); return 16; } // 建築部品-建具情報(窓)					
                        }
                    }

                    return 17; // 建築-なし
                }
                else if (this.ifcEntity.IsFixture())
                {
                    if (this.ifcEntity.IsDoor()) { GC.KeepAlive(this); return 40; } // 開口情報(ドア：建具情報登録出来た)
                    else if (this.ifcEntity.IsWindow()) { GC.KeepAlive(this); return 41; } // 開口情報(窓：建具情報登録出来た)
                    else { return -1; }
                }
                else
                {
                    return 43; // 建築部品
                }
            }
        }

        // 干渉チェック対象外
        public class ReportPolygonMeshByRebroItem : ReportItem
        {
            private PolygonMeshByRebroReason reason;

            public ReportPolygonMeshByRebroItem(ImportSettings importSettings, IfcEntity ifcEntity, PolygonMeshByRebroReason reason)
                : base(importSettings, ifcEntity)
            {
                this.reason = reason;
            }

            /// <summary>
            /// The reason's numeric value is the row index itself; the engine item below works the
            /// same way.
            /// </summary>
            public override int GetRowIndex()
            {
                return (int)this.reason;
            }
        }

        // IfcEngineでのPolyfaceMesh作成
        public class ReportPolygonMeshByIfcEngineItem : ReportItem
        {
            private PolygonMeshByIfcEngineReason reason;
            private String reasonDetail;

            public ReportPolygonMeshByIfcEngineItem(ImportSettings importSettings, IfcEntity ifcEntity, PolygonMeshByIfcEngineReason reason, String reasonDetail)
                : base(importSettings, ifcEntity)
            {
                this.reason = reason;
                this.reasonDetail = reasonDetail;
            }

            public override int GetRowIndex()
            {
                return (int)this.reason;
            }
        }

        /// <summary>
        /// Member values are report row indexes, so they must stay within 0 to 43 and fit the sums
        /// in FinalizeReport.
        /// </summary>
        public enum PolygonMeshByRebroReason
        {
            // IfcEngineでのPolyfaceMesh作成
            Brep = 16,				// 建築-Brep
            RevolvedAreaSolid = 17,		// 建築-押し出し体積
            SurfaceModel = 18,		// 建築-サーフェスモデル
        }

        /// <summary>
        /// Values 21, 26 and 31 are skipped because FinalizeReport overwrites those rows with sums,
        /// so any member placed there would be lost.
        /// </summary>
        public enum PolygonMeshByIfcEngineReason
        {
            // プログラムのPolyfaceMesh作成
            DifficultShape = 20,											// 建築-難しい形状

            // ClippingResult の対応状況
            Clipping_HalfSpaceSolid = 22,									// 建築-ClippingResult [IfcHalfSpaceSolid]
            Clipping_BoxedHalfSpace = 23,									// 建築-ClippingResult [IfcBoxedHalfSpace]
            Clipping_PolygonalBoundedHalfSpace = 24,    // 建築-ClippingResult [IfcPolygonalBoundedHalfSpace]
            Clipping_Otherwise = 25,											// 建築-ClippingResult その他（kCptNone, kCptDirect, kCptClipping, kCptOpening）

            // 開口情報(Mesh)		excel取り込み不可
            Opening_MeshOpening = 27,                   // Meshの開口
            Opening_NotVerticalVectorOfWall = 28,       // 壁の法線がXY平面に垂直でない開口
            Opening_PolyfaceError = 29,                 // Polyfaceのエラー
            Opening_FrameNotFound = 30,         		// 開口枠取り込みしていない場合

            // 開口情報(開口枠を建物に作成せず部屋情報に変換) 
            Opening_FrameCanNotOpening_General = 32,			// 建物への多重開口が不可能で部屋情報に変換。理由を特定できない為、不明
            Opening_FrameCanNotOpening_WallArcType = 33,	// 建物への多重開口が不可能で部屋情報に変換。建物の形状が「壁芯」、「中心線」の時。
            Opening_FrameCanNotOpening_Beam = 34,			// 建物への多重開口が不可能で部屋情報に変換。開口幅が梁より広い時。
            Opening_FrameCanNotOpening_Pillar = 35,			// 建物への多重開口が不可能で部屋情報に変換。開口幅が柱より広い時。
            Opening_FrameCanNotOpening_Footing = 36,		// 建物への多重開口が不可能で部屋情報に変換。開口幅が基礎より広い時。
            Opening_FrameCanNotOpening_Otherwise = 37,		// 建物への多重開口が不可能で部屋情報に変換。開口幅が他の建物より広い時。

            // 開口情報
            Otherwise = 38,																// その他
        }
        #endregion
    }
}
