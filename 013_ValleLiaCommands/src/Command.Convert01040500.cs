/*
 * Upgrades entities from older drawing data in place. ReplaceParts01040500 builds two lookup
 * tables from fixed entries and generated loops, then rewrites machine part IDs with them.
 * ReplaceChainedItem01040500 makes facility entities in a fixed set of folders rewrite their
 * chained-item parameter. ConvertRouteInfomationTextTo01040601 moves route-information text
 * anchors or fills in a leader-line offset; the three ConvertDrawing01040600 entry points pass it
 * either every RouteInfomationText in the drawing or only newly added entities, and the database
 * path also converts pipe bends for new drawings. The converters share no state: each skips null
 * or empty input, changes matching entities directly, and the two part converters append a bullet
 * label once when anything changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValleLia.Databases;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;
// H, I and flat steel stand as primitives only in this version; no entity is of these types.
using SteelOfHType = ValleLia.Primitives.SteelOfHType;
using SteelOfIType = ValleLia.Primitives.SteelOfIType;
using SteelOfFlatType = ValleLia.Primitives.SteelOfFlatType;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        #region ConvertDrawing01040500

        /// <summary>
        /// ドロー用部品IDの置き換え処理(Ver01.04.00.00/Ver01.05.00.00 専用)
        /// </summary>
        /// <param name="entities">図形一覧</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        private void ReplaceParts01040500(DbEntities entities, ref string convertMessage)
        {
            // A null or empty set returns before any table is built, and convertMessage is left
            // untouched.
            if (entities == null || entities.Count == 0)
            {
                // GC.KeepAlive(this) keeps this Command reachable up to this point; every early
                // return and the normal end repeat the call.
                GC.KeepAlive(this);
                return;
            }

            // These two arrays are index tables shared by the three generated loops below: j picks
            // the materials entry and k picks the heatInsull entry. The minNumber rules skip the
            // leading heatInsull entries for the later materials entries.
            string[] materials = new string[] { "15", "20", "25", "32", "40", "50", "65", "80", "100", "125", "150", "200", "250", "300", "350" };
            string[] heatInsull = new string[] { "20", "25", "30", "40", "50" };

            // idInfos maps a two-segment ID (sheet and folder, matched against FolderFullID) to a
            // three-segment ID whose last segment carries item text, so one replacement changes
            // the sheet, the folder and the item name together. Add throws on a repeated key, so
            // every key must stay unique.
            Dictionary<string, string> idInfos = new Dictionary<string, string>();
            idInfos.Add(@"GUID\2-03-10-01-003\100", @"GUID\2-03-10-01-007\100\10A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\101", @"GUID\2-03-10-01-007\101\15A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\102", @"GUID\2-03-10-01-007\102\VP20(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\103", @"GUID\2-03-10-01-007\103\20A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\104", @"GUID\2-03-10-01-007\104\VP25(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\105", @"GUID\2-03-10-01-007\105\25A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\106", @"GUID\2-03-10-01-007\106\VP30(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\107", @"GUID\2-03-10-01-007\107\32A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\108", @"GUID\2-03-10-01-007\108\40A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\109", @"GUID\2-03-10-01-007\109\50A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\110", @"GUID\2-03-10-01-007\110\65A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\111", @"GUID\2-03-10-01-007\111\80A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\112", @"GUID\2-03-10-01-007\112\90A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-003\113", @"GUID\2-03-10-01-007\113\100A(100L)");
            idInfos.Add(@"GUID\2-03-10-01-006\100", @"GUID\2-03-10-01-008\100\15A(120H)");
            idInfos.Add(@"GUID\2-03-10-01-006\101", @"GUID\2-03-10-01-008\101\20A(120H)");
            idInfos.Add(@"GUID\2-03-10-01-006\102", @"GUID\2-03-10-01-008\102\25A(120H)");
            idInfos.Add(@"GUID\2-03-10-01-006\103", @"GUID\2-03-10-01-008\103\32A(120H)");
            idInfos.Add(@"GUID\2-03-10-01-006\104", @"GUID\2-03-10-01-008\104\40A(120H)");
            idInfos.Add(@"GUID\2-03-10-01-006\105", @"GUID\2-03-10-01-008\105\50A(120H)");
            idInfos.Add(@"GUID\2-03-10-01-006\106", @"GUID\2-03-10-01-008\106\65A(120H)");
            idInfos.Add(@"GUID\2-03-10-01-006\107", @"GUID\2-03-10-01-008\107\80A(120H)");
            idInfos.Add(@"GUID\2-03-10-01-006\108", @"GUID\2-03-10-01-008\108\100A(120H)");
            idInfos.Add(@"GUID\2-03-10-01-006\109", @"GUID\2-03-10-01-008\109\125A(180H)");
            idInfos.Add(@"GUID\2-03-10-01-006\110", @"GUID\2-03-10-01-008\110\150A(180H)");
            idInfos.Add(@"GUID\2-03-10-02-001\100", @"GUID\2-03-10-02-004\100\10A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\101", @"GUID\2-03-10-02-004\101\15A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\102", @"GUID\2-03-10-02-004\102\VP20(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\103", @"GUID\2-03-10-02-004\103\20A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\104", @"GUID\2-03-10-02-004\104\VP25(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\105", @"GUID\2-03-10-02-004\105\25A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\106", @"GUID\2-03-10-02-004\106\VP30(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\107", @"GUID\2-03-10-02-004\107\32A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\108", @"GUID\2-03-10-02-004\108\40A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\109", @"GUID\2-03-10-02-004\109\50A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\110", @"GUID\2-03-10-02-004\110\65A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\111", @"GUID\2-03-10-02-004\111\80A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\112", @"GUID\2-03-10-02-004\112\90A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\113", @"GUID\2-03-10-02-004\113\100A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\114", @"GUID\2-03-10-02-004\114\125A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\115", @"GUID\2-03-10-02-004\115\150A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\116", @"GUID\2-03-10-02-004\116\175A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\117", @"GUID\2-03-10-02-004\117\200A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\118", @"GUID\2-03-10-02-004\118\250A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\119", @"GUID\2-03-10-02-004\119\300A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\120", @"GUID\2-03-10-02-004\120\350A(1000L)");
            idInfos.Add(@"GUID\2-03-10-02-001\121", @"GUID\2-03-10-02-004\121\400A(1000L)");
            // Folder 10 is outside the generated range, which starts at 100, so it cannot collide
            // with the loop's keys.
            idInfos.Add(@"GUID\2-03-10-02-003\10", @"GUID\2-03-10-02-005\10\A(T)1000L");
            // i is the folder number shared by each generated key and value. It starts at 100 and
            // rises by one per entry, so it ends at 161 after 62 entries.
            int i = 100;
            for (int j = 0; j < 15; j += 1)
            {
                // minNumber is the first heatInsull index used for this j: 0 for j 0-7 (5 entries
                // each), 1 for j 8-10 (4 each), 2 for j 11-12 (3 each) and 3 for j 13-14 (2 each),
                // giving 40+12+6+4 = 62 entries.
                int minNumber;
                if (j >= 13)
                {
                    minNumber = 3;
                }
                else if (j >= 11)
                {
                    minNumber = 2;
                }
                else if (j >= 8)
                {
                    minNumber = 1;
                }
                else
                {
                    minNumber = 0;
                }

                for (int k = minNumber; k < 5; k += 1)
                {
                    // Example: j = 0, k = 0, i = 100 gives the key GUID\2-03-10-02-003\100 and the
                    // value GUID\2-03-10-02-005\100\15A（20T）1000L. The parentheses in this text
                    // are full-width, and the text becomes the item segment verbatim.
                    idInfos.Add(@"GUID\2-03-10-02-003\" + i.ToString(), @"GUID\2-03-10-02-005\" + i.ToString() + @"\" + materials[j] + @"A（" + heatInsull[k] + @"T）1000L");
                    i += 1;
                }
            }

            // idInfos2 is matched against the whole FullID, including the item text. A machine on
            // these sheets therefore changes only when its item text equals the generated text
            // character for character.
            Dictionary<string, string> idInfos2 = new Dictionary<string, string>();
            idInfos2.Add(@"GUID\2-06-03-01-003\100\16形×2", @"GUID\2-06-03-01-007\100\16形×2");
            idInfos2.Add(@"GUID\2-06-03-01-003\100\32形×2", @"GUID\2-06-03-01-007\100\32形×2");

            // Here all of j 11-14 start at k = 2, giving 8×5 + 3×4 + 4×3 = 64 entries. The old
            // folder is 100 + j and the new folder is 100 + k, while the item text carries over
            // unchanged. Example: j = 9, k = 1 maps GUID\2-03-10-01-004\109\125A(保温厚25mm) to
            // GUID\2-03-10-01-009\101\125A(保温厚25mm). Each (j, k) pair gives a distinct folder and
            // item pair, so Add never sees a repeated key.
            for (int j = 0; j < 15; j += 1)
            {
                int minNumber;
                if (j >= 11)
                {
                    minNumber = 2;
                }
                else if (j >= 8)
                {
                    minNumber = 1;
                }
                else
                {
                    minNumber = 0;
                }

                for (int k = minNumber; k < 5; k += 1)
                {
                    idInfos2.Add(@"GUID\2-03-10-01-004\" + (j + 100).ToString() + @"\" + materials[j] + @"A(保温厚" + heatInsull[k] + @"mm)", @"GUID\2-03-10-01-009\" + (k + 100).ToString() + @"\" + materials[j] + @"A(保温厚" + heatInsull[k] + @"mm)");
                }
            }
            // This loop uses the same scheme for sheet 005 to 010, but minNumber stays 0 up to j =
            // 10, then becomes 2 for j 11-12 and 3 for j 13-14: 55 + 6 + 4 = 65 entries.
            for (int j = 0; j < 15; j += 1)
            {
                int minNumber;
                if (j >= 13)
                {
                    minNumber = 3;
                }
                else if (j >= 11)
                {
                    minNumber = 2;
                }
                else
                {
                    minNumber = 0;
                }

                for (int k = minNumber; k < 5; k += 1)
                {
                    idInfos2.Add(@"GUID\2-03-10-01-005\" + (j + 100).ToString() + @"\" + materials[j] + @"A(保温厚" + heatInsull[k] + @"mm)", @"GUID\2-03-10-01-010\" + (k + 100).ToString() + @"\" + materials[j] + @"A(保温厚" + heatInsull[k] + @"mm)");
                }
            }

            // isConvert records whether any machine changed; it only decides whether the label is
            // appended.
            bool isConvert = false;
            foreach (DbEntity e in entities.Values)
            {
                Machine machine = e as Machine;
                if (machine != null)
                {
                    // The two machines checked first only get パラメータ④ forced to "0" and keep their
                    // part ID. The continue keeps them out of both lookup tables.
                    if (PartsID.RemoveSheetIDLanguagePrifix(machine.PartsID.SheetID) == "2-06-05-02-001" && machine.PartsID.FolderID == "100" ||
                        PartsID.RemoveSheetIDLanguagePrifix(machine.PartsID.SheetID) == "2-06-05-02-002" && machine.PartsID.FolderID == "100")
                    {
                        // パラメータ④を"0"で固定にする
                        machine.ValueParameter.Parameter["パラメータ④"] = "0";
                        isConvert = true;
                        continue;
                    }

                    // The full-ID table is tried before the folder table. The continue stops a
                    // machine replaced here from being looked up again by folder.
                    if (idInfos2.ContainsKey(machine.PartsID.FullID))
                    {
                        machine.PartsID = new PartsID(idInfos2[machine.PartsID.FullID]);
                        isConvert = true;
                        continue;
                    }

                    // On a folder match, any item text the machine carried is replaced by the item
                    // segment of the mapped value.
                    if (idInfos.ContainsKey(machine.PartsID.FolderFullID))
                    {
                        machine.PartsID = new PartsID(idInfos[machine.PartsID.FolderFullID]);
                        isConvert = true;
                    }

                }
            }

            // The label is added once per message: Contains skips it when an earlier pass already
            // added 機器、器具, and a newline is inserted only when text already exists. convertMessage
            // must be non-null, because Contains is called on it before the null-or-empty check.
            if (isConvert == true)
            {
                if (convertMessage.Contains("機器、器具") == false)
                {
                    if (string.IsNullOrEmpty(convertMessage) == false)
                    {
                        convertMessage += "\n";
                    }
                    convertMessage += "・機器、器具";
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 連結項目の置き換え処理(Ver01.04.00.00/Ver01.05.00.00 専用)
        /// </summary>
        /// <param name="entities">図形一覧</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        private void ReplaceChainedItem01040500(DbEntities entities, ref string convertMessage)
        {
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // The dictionary serves as a set of folder IDs, and its bool values are never read.
            // Matching uses FolderFullID, so every item in a listed folder is updated.
            Dictionary<string, bool> idInfos = new Dictionary<string, bool>();
            idInfos.Add(@"GUID\2-01-01-01-006\127", true);
            idInfos.Add(@"GUID\2-01-01-01-006\128", true);
            idInfos.Add(@"GUID\2-01-01-01-006\129", true);
            idInfos.Add(@"GUID\2-01-01-01-007\117", true);
            idInfos.Add(@"GUID\2-01-01-01-007\118", true);
            idInfos.Add(@"GUID\2-01-01-01-008\122", true);
            idInfos.Add(@"GUID\2-01-01-01-008\123", true);
            idInfos.Add(@"GUID\2-01-01-01-008\124", true);
            idInfos.Add(@"GUID\2-01-01-03-002\100", true);
            idInfos.Add(@"GUID\2-01-01-03-002\101", true);
            idInfos.Add(@"GUID\2-01-01-03-002\102", true);
            idInfos.Add(@"GUID\2-01-01-03-002\103", true);
            idInfos.Add(@"GUID\2-01-01-03-003\100", true);
            idInfos.Add(@"GUID\2-01-01-03-003\101", true);
            idInfos.Add(@"GUID\2-01-01-03-003\102", true);
            idInfos.Add(@"GUID\2-01-01-03-003\103", true);

            bool isConvert = false;
            foreach (DbEntity e in entities.Values)
            {
                FacilityEntity f = e as FacilityEntity;
                if (f != null)
                {
                    // UpdateChainedItem_ConnectTypeName rewrites the entity's own chained-item
                    // parameter; this method only selects entities and records that a change
                    // happened.
                    if (idInfos.ContainsKey(f.PartsID.FolderFullID))
                    {
                        // 連結項目パラメータの書き換え
                        f.UpdateChainedItem_ConnectTypeName();
                        isConvert = true;
                    }
                }
            }

            // The same once-only label rule as the parts pass applies here, using 継手.
            if (isConvert == true)
            {
                if (convertMessage.Contains("継手") == false)
                {
                    if (string.IsNullOrEmpty(convertMessage) == false)
                    {
                        convertMessage += "\n";
                    }
                    convertMessage += "・継手";
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形情報を最新化する処理(CONVERT.DAT を使わない版）
        /// </summary>
        /// <param name="openMode">図枠開く時などのモード</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        private void ConvertDrawing01040600ForDatabaseConvert(Command.DatabaseConvertOpenMode openMode, ref string convertMessage)
        {
            // Ver01.04.06.00 以前の経路情報文字 を 経路情報文字Ver01.04.06.01 に置き換える
            // 配管部材情報文字を認識できるようにするための処理
            DbEntities entities = FindEntities(typeof(RouteInfomationText));
            ConvertRouteInfomationTextTo01040601(entities, ref convertMessage);

            // Ver01.04.06.00 以前の曲管情報文字 を 文字Ver01.04.06.01 に置き換える
            if (openMode == Command.DatabaseConvertOpenMode.NewDrawing)
            {
                // Pipe bends are converted only when openMode is NewDrawing, with true passed to
                // ConvertPipeBend; route information texts above are converted in every mode.
                DbEntities entities2 = FindEntities(typeof(PipeBend));
                ConvertPipeBend(entities2, true, ref convertMessage);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図形情報を最新化する処理(複合図面に使用している場合）
        /// </summary>
        /// <param name="newEntities">新しく増えた図形一覧</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        private void ConvertDrawing01040600ForCompositeDrawing(DbEntities newEntities, ref string convertMessage)
        {
            // Ver01.04.06.00 以前の経路情報文字 を 経路情報文字Ver01.04.06.01 に置き換える
            // 配管部材情報文字を認識できるようにするための処理
            ConvertRouteInfomationTextTo01040601(newEntities, ref convertMessage);
        }

        /// <summary>
        /// 図形情報を最新化する処理(ライブラリ貼り付けに使用している場合）
        /// </summary>
        /// <param name="newEntities">新しく増えた図形一覧</param>
        private void ConvertDrawing01040600ForLibraryPaste(DbEntities newEntities, ref string convertMessage)
        {
            // Ver01.04.06.00 以前の経路情報文字 を 経路情報文字Ver01.04.06.01 に置き換える
            // 配管部材情報文字を認識できるようにするための処理
            ConvertRouteInfomationTextTo01040601(newEntities, ref convertMessage);
        }

        /// <summary>
        /// Ver01.04.06.00 以前の経路情報文字 を 経路情報文字Ver01.04.06.01 に置き換える処理
        /// </summary>
        /// <param name="entities">新しく増えた図形一覧</param>
        /// <param name="convertMessage">変換結果に表示するメッセージ</param>
        private void ConvertRouteInfomationTextTo01040601(DbEntities entities, ref string convertMessage)
        {
            // A null or empty set returns at once. Entities that are not RouteInfomationText, or
            // that have no base link entity, are skipped one by one.
            if (entities == null || entities.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            foreach (DbEntity entity in entities.Values)
            {
                RouteInfomationText rit = entity as RouteInfomationText;
                if (rit == null)
                {
                    continue;
                }

                Entity baseLink = rit.GetBaseLinkEntity() as Entity;
                if (baseLink == null)
                {
                    continue;
                }

                IRoute route = baseLink as IRoute;
                IRouteInfomation routeInfomation = baseLink as IRouteInfomation;

                // GetType() equality matches only these exact types, so a subclass of any listed
                // type falls through to the leader-line branch below.
                if (baseLink.GetType() == typeof(SleeveCylinder) || baseLink.GetType() == typeof(SleeveCube) ||
                     baseLink.GetType() == typeof(ABeam) || baseLink.GetType() == typeof(AWall) ||
                     baseLink.GetType() == typeof(SteelOfHType) || baseLink.GetType() == typeof(SteelOfCType) || baseLink.GetType() == typeof(SteelOfLType) || baseLink.GetType() == typeof(SteelOfOType) ||
                     baseLink.GetType() == typeof(SteelOfIType) || baseLink.GetType() == typeof(SteelOfTType) || baseLink.GetType() == typeof(SteelOfCubeType) || baseLink.GetType() == typeof(SteelOfCylinderType) ||
                     baseLink.GetType() == typeof(SteelOfFlatType))
                {
                    // 経路情報文字の基準点を根本部分に変更する
                    if (rit.HaveLine == false)
                    {
                        // A text without a leader line has its alignment marked as manually set
                        // and fixed to Left before its base point moves.
                        rit.BaseAlignmentManualed = true;
                        rit.BaseAlignment = Drawing.Text.Alignment.Left;
                    }
                    // The old base point is kept so the offset can be corrected after the base
                    // point changes.
                    Point basePoint = rit.BasePoint;

                    if (routeInfomation != null)
                    {
                        // A link that implements IRouteInfomation supplies its own point through
                        // GetRouteInfomationBasePoint(false); the other listed types fall back to
                        // the entity's BasePoint.
                        rit.BasePoint = routeInfomation.GetRouteInfomationBasePoint(false);
                    }
                    else
                    {
                        rit.BasePoint = baseLink.BasePoint;
                    }

                    Point newBasePoint = rit.BasePoint;

                    // Adding old base minus new base to the offset keeps BasePoint + Offset, the
                    // text position, where it was. Example: a base at (10,0) moving to (4,0) with
                    // offset (5,0) gives move (6,0) and a new offset of (11,0), and 4 + 11 = 15 =
                    // 10 + 5.
                    Point move = basePoint - newBasePoint;
                    rit.Offset = rit.Offset + move;

                    // These types never reach the leader-offset computation below.
                    rit.BaseAngleMode = RouteInfomationText.BaseAngleModeType.Direction;
                    continue;
                }

                // ルートではない経路情報のみ引出線の位置を設定する
                if (route != null || routeInfomation == null)
                {
                    continue;
                }

                // A LeadLineOffset that is already non-empty is left alone, so running this
                // conversion again does not recompute it.
                if (rit.LeadLineOffset.IsEmpty() == false)
                {
                    continue;
                }

                if (baseLink.GetType() == typeof(APillar) || baseLink.GetType() == typeof(AFloor) ||
                    baseLink.GetType() == typeof(ACeiling) || baseLink.GetType() == typeof(AFooting))
                {
                    continue;
                }

                // 平面のビューポートを探す
                Drawing.IDrawingSurface surface = null;
                // Shared viewports are searched in two passes. The first pass takes a viewport
                // whose normal is near the XY plane and whose vector is near Point.XVector; the
                // second takes any viewport with an XY normal. A text on a private viewport skips
                // the search altogether.
                if (rit.IsPrivateViewport == false && Viewports != null)
                {
                    foreach (Drawing.Viewport viewport in Viewports.Values)
                    {
                        if (viewport.Normal.IsNearXY() && viewport.Vector.IsNear(Point.XVector))
                        {
                            surface = viewport;
                            break;
                        }
                    }

                    if (surface == null)
                    {
                        foreach (Drawing.Viewport viewport in Viewports.Values)
                        {
                            if (viewport.Normal.IsNearXY())
                            {
                                surface = viewport;
                                break;
                            }
                        }
                    }
                }

                // When no viewport fits, the text's owner surface is used instead; without one,
                // the text is skipped.
                if (surface == null)
                {
                    surface = rit.OwnerDrawingSurface;
                    if (surface == null)
                    {
                        continue;
                    }
                }

                // The bounding box is taken on the chosen surface and rotated by its
                // TransformMatrix, so it lies in the same space as the segment endpoints computed
                // next. An empty box skips the text.
                Box box = routeInfomation.GetBoundingBox(surface);
                if (box.IsEmpty())
                {
                    continue;
                }
                box.Rotate(surface.TransformMatrix);

                // 基準点から文字位置までの線分と外形の交点を求める
                Point startPoint = rit.BasePoint * surface.TransformMatrix;
                Point endPoint = (rit.BasePoint + rit.Offset) * surface.TransformMatrix;
                PointArray crossPoints = new PointArray();
                // The box has six faces. Each face is cut against the segment from the base point
                // to the text position in XY, and every crossing is collected.
                for (int h = 0; h < 6; h += 1)
                {
                    PointArray points = box.get_Plane(h).GetCrossPointOnSegmentXY(startPoint, endPoint);
                    if (points != null && points.Count > 0)
                    {
                        crossPoints.Add(points);
                    }
                }

                Point leadPoint = (rit.BasePoint + rit.Offset * 0.2) * surface.TransformMatrix;
                // When no face is crossed, LeadLineOffset is not assigned and stays empty.
                if (crossPoints.Count > 0)
                {
                    // 文字位置に一番近い交点を引出線の位置にする
                    double minDistance = double.MaxValue;
                    // The crossing nearest the text position wins. Example: a segment from (0,0)
                    // to text at (10,0) that crosses faces at x = 2 and x = 8 gives distances 8
                    // and 2, so (8,0) is chosen.
                    foreach (Point crossPoint in crossPoints)
                    {
                        double distance = crossPoint.Distance((rit.BasePoint + rit.Offset) * surface.TransformMatrix);
                        if (distance < minDistance)
                        {
                            leadPoint = crossPoint;
                            minDistance = distance;
                        }
                    }
                    // The chosen point is mapped back with TransformReverseMatrix and stored
                    // relative to BasePoint. With identity transforms, the example above stores
                    // (8,0).
                    rit.LeadLineOffset = leadPoint * surface.TransformReverseMatrix - rit.BasePoint;
                }
            }
            GC.KeepAlive(this);
        }

        #endregion //ConvertDrawing01040500

    }

}
