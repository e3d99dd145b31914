/*
 * Builds the export file for the current drawing-number export: a CSV of one row per exportable
 * entity for the test types, or a JSON marker file for the pressure test. OutputFile picks a row
 * builder by exportType; each builder asks entities implementing IDordeNoExport for a string array
 * through GetDordeNoData, drops arrays of the wrong length, fills in paper coordinates, grid text
 * or numbering where needed, and turns each array into a CSV line. CreateCSVFile then writes these
 * lines to saveFileName, below a version row, a META row and a header row that WriteData picks
 * from the same exportType. The methods share exportType, saveFileName, ExportLayout and
 * ExportViewport. Each Output method starts the progress bar before building rows, and the
 * builders step it once per emitted row; the Output method ends the bar after writing.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Json;
using 建築 = ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// SPIDER＋企業連携
    /// </summary>
    public partial class DordeNoExport : Command
    {
        #region private Method(データ出力)
        /// <summary>
        /// 出力用CSVファイルを作成
        /// </summary>
        /// <param name="dbEntity">図形リスト</param>
        /// <returns>true:成功 false:失敗</returns>
        private bool OutputFile(List<DbEntity> dbEntity)
        {

            // プログレスバー初期化処理
            string caption = "SPIDER+連携";
            // The bar's maximum is the input count, but the builders call PerformStep only for
            // rows they actually emit, so skipped entities leave the bar short of its maximum.
            Application.ProgressBar.Start(false, caption, 0, 100, 0, dbEntity.Count, 1, 1000);

            List<string> dataList = new List<string>();
            // A type with no case here leaves dataList empty; CreateCSVFile then still creates the
            // file, writes no lines, and returns true.
            switch (this.exportType)
            {
                case DordeNoExportType.AirVolumTest:  // 風量試験
                    dataList.AddRange(GetAirVolumTest(dbEntity));
                    break;

                case DordeNoExportType.ConsentTest:           //竣工試験
                    dataList.AddRange(GetConsentTest(dbEntity));
                    break;

                case DordeNoExportType.TrunkLineEquipmentTest:  // 幹線設備試験
                    dataList.AddRange(GetTrunkLineEquipmentTest(dbEntity));
                    break;

                case DordeNoExportType.IlluminanceTest:            // 照度試験
                    dataList.AddRange(GetIlluminanceTest(dbEntity));
                    break;
                case DordeNoExportType.SleeveCheck:                       // スリーブチェック
                    dataList.AddRange(GetSleeveCheck(dbEntity));
                    break;
            }

            // CreateCSVFile catches its own exceptions and reports them in a message box, so End
            // is still reached when the write fails.
            bool isOutput = CreateCSVFile(dataList);
            Application.ProgressBar.End();

            // KeepAlive keeps the command object reachable up to this point; it has no effect on
            // the returned value.
            GC.KeepAlive(this);
            return isOutput;
        }

        /// <summary>
        /// 出力用JSONファイル(気圧試験用)を作成
        /// </summary>
        /// <param name="markers">マーカーリスト</param>
        /// <returns>true:成功 false:失敗</returns>
        private bool OutputFileForPressureTest(List<ValleLia.Entities.Drawing.Marker> markers)
        {

            // プログレスバー初期化処理
            string caption = "SPIDER+連携";
            Application.ProgressBar.Start(false, caption, 0, 100, 0, markers.Count, 1, 1000);

            // Version, Meta and one Marker per input marker make up the JSON document; Markers is
            // used right after construction, so the Pressure constructor must already provide the
            // list.
            Pressure jsonInfo = new Pressure();
            jsonInfo.Version = "1.01";
            jsonInfo.Meta = new Meta();
 
            string typeName = "Pressure";

            // Passing "Pressure" as the type name makes SetMetaData fill in the layout size and
            // the name in the form "layout(tab group)".
            SetMetaData(jsonInfo.Meta, typeName);

            // The progress bar is not stepped in this loop, so it stays at its start value until
            // End.
            foreach (var marker in markers)
            {
                Marker mk = new Marker();
                SetMarkerData(mk, marker);
                jsonInfo.Markers.Add(mk);
            }
            // The whole Pressure object is serialized in one call; on failure the user sees the
            // error and false is returned.
            bool isOutput = CreateJSONFile<Pressure>(jsonInfo);
            Application.ProgressBar.End();

            GC.KeepAlive(this);
            return isOutput;
        }

        /// <summary>
        /// 出力用CSVファイル(防火区画チェック)を作成
        /// </summary>
        /// <param name="firePenetrationEntities">図形リスト</param>
        /// <returns>true:成功 false:失敗</returns>
        private bool OutputFileForFirePenetration(List<Tuple<string,EntityKey, Point,EntityKey>> firePenetrationEntities)
        {
            // プログレスバー初期化処理
            string caption = "SPIDER+連携";
            Application.ProgressBar.Start(false, caption, 0, 100, 0, firePenetrationEntities.Count, 1, 1000);

           
            // The tuple list carries its own points and compartment keys, so this path skips the
            // switch in OutputFile and goes straight to the fire-penetration builder.
            List<string> dataList = GetFirePenetrationCheck(firePenetrationEntities);
            bool isOutput = CreateCSVFile(dataList);
            Application.ProgressBar.End();

            GC.KeepAlive(this);
            return isOutput;
        }

        /// <summary>
        /// 風量試験データを取得
        /// </summary>
        /// <param name="dbEntities">図形情報</param>
        /// <returns>出力行情報</returns>
        private List<string> GetAirVolumTest(List<DbEntity> dbEntities)
        {
            // Rows keep the order of the input list; the AirVolumTest header has 13 columns, which
            // is why arrays of any other length are dropped.
            List<string> dataList = new List<string>();
            for (int i = 0; i < dbEntities.Count; i++)
            {
                IDordeNoExport item = dbEntities[i] as IDordeNoExport;
                if (item is null)
                    continue;

                // GetDordeNoData gets the layout and viewport, so the coordinate columns for this
                // type are computed by the entity itself.
                string[] data = item.GetDordeNoData(ValleLia.Entities.IDordeNoExport.DordeNoExportType.AirVolumTest, ExportLayout, ExportViewport);
                if (data is null || data.Length != 13)
                    continue;

                // GetCsvString turns the string array into one finished CSV line; WriteData later
                // writes these lines unchanged.
                string writeString = StringConvert.GetCsvString(data);
                dataList.Add(writeString);
                Application.ProgressBar.PerformStep();
            }

            GC.KeepAlive(this);
            return dataList;
        }
        
        /// <summary>
        /// 防火区画チェックを取得
        /// </summary>
        /// <param name="dbEntities">図形情報</param>
        /// <returns>出力行情報</returns>
        private List<string> GetFirePenetrationCheck(List<Tuple<string,EntityKey, Point,EntityKey>> dbEntities)
        {
            //図形取得
            DbEntities findFireCompartments = FindEntities(typeof(ValleLia.Entities.Architecture.FireCompartmentParts));
            //外部参照も追加
            foreach (var item in FindEntitiesWithExternal(typeof(ValleLia.Entities.Architecture.FireCompartmentParts), true).Values)
                findFireCompartments.Add(item);

            // writeArr collects the floor names that were unchecked in the dialog; any row whose
            // floor column equals one of them is dropped further down.
            List<string> writeArr = new List<string>();

            string fireSaveSettingName = ".UnCheckedFloor.";//階チェック外し用設定キー(FireSave)

            uint unitNo = ExportViewport.ID;
            // The key is scoped by viewport ID, e.g. ID 3 gives
            // "DordeNoExportDialog.FirePenetration.3.UnCheckedFloor."; "Count" is added for the
            // number of entries and "0", "1", … for each floor name.
            string key = "DordeNoExportDialog.FirePenetration." + unitNo.ToString() + fireSaveSettingName;

            string stemCountSettingName = "Count";//件数設定名
            // With no stored count the default 0 leaves writeArr empty, so no floor is excluded.
            int stemCount = Settings.GetInt16(key + stemCountSettingName, 0);
            for (int i = 0; i < stemCount; i++)
            {
                string value = "";
                writeArr.Add(Settings.GetString(key + i.ToString(), value));
            }

            string valueListName = "FireCompartmentDivisionType";
            // The value list turns the division-type value in Item1 into a display name; it may be
            // null, which is checked before use.
            ValueList systemType = Application.ValueLists[valueListName];
            List<string> dataList = new List<string>();
            for (int i = 0; i < dbEntities.Count; i++)
            {
                // In each tuple, Item1 is the division-type value, Item2 and Item4 are entity
                // keys, and Item3 is the inspection point. Both keys here are read from Item2, so
                // its ExternalID and EntityID are used for the lookup.
                EntityKey itemExKey = dbEntities[i].Item2;
                EntityKey itemKey = dbEntities[i].Item2;
                IDordeNoExport item = FindEntity(itemKey.ExternalID, itemExKey.EntityID) as IDordeNoExport;
                if (item is null)
                    continue;

                // Ten columns match the FirePenetration header: GUID, Name1, Name2, Use, Floor,
                // Compartment, PointX, PointY, GridX, GridY.
                string[] data = item.GetDordeNoData(ValleLia.Entities.IDordeNoExport.DordeNoExportType.FirePenetration, ExportLayout, ExportViewport);
                if (data is null || data.Length != 10)
                    continue;

                // The point starts in model coordinates and may be shifted below before it is used
                // for the containment test, the paper position and the grid text.
                Point point = dbEntities[i].Item3;

                // FireCompartmentParts rows keep the columns GetDordeNoData returned; only other
                // entity types get the thickness, structure, compartment and floor handling below.
                if (item.GetType() != typeof(建築.FireCompartmentParts))                
                {
                    //ダクトの場合に、管厚みを取得して板厚として表示
                    EntityKey facilityEntityKey = dbEntities[i].Item2;
                    // The facility lookup also reads Item2 for both the external ID and the entity
                    // ID.
                    EntityKey facilityExtEntityKey = dbEntities[i].Item2;
                    FacilityEntity facilityEntity = FindEntity(facilityExtEntityKey.ExternalID, facilityEntityKey.EntityID) as FacilityEntity; 
                    // When T16 is set, the duct thickness is added to Name1, e.g. "SD-1" with
                    // thickness 0.8 becomes "SD-1(t0.8mm)".
                    if (facilityEntity != null && facilityEntity.T16)
                    {
                        double data1 = facilityEntity.GetDuctThickness();
                        string format = "(t{0}mm)";
                        string td = data[1] + string.Format(format, data1.ToString());
                        data[1] = td;
                    }

                    // Columns 2 and 5 are cleared first, so they are filled only when a matching
                    // compartment part or value-list entry is found.
                    data[2] = "";//貫通部構造の列の初期化
                    data[5] = "";//防火区画の申請者商号等の列の初期化

                    //外部参照と書かれている図形なら、入力座標に外部参照対象の原点座標を足した座標と
                    //外部参照を図形リスト取得関係から取得して、検査図形を「取出し図」の判定で取得出来る様にする
                    EntityKey fireCompartmentEntityKey = dbEntities[i].Item4;
                    // The fire compartment is looked up through the key in Item4.
                    EntityKey fireCompartmentExtEntityKey = dbEntities[i].Item4;
                    ValleLia.Entities.Architecture.FireCompartment fireCompartment = FindEntity(fireCompartmentExtEntityKey.ExternalID, fireCompartmentEntityKey.EntityID) as ValleLia.Entities.Architecture.FireCompartment;
                    // For an external compartment the point is moved by the external base point,
                    // e.g. (1000, 2000) with base (500, 0) becomes (1500, 2000).
                    if (fireCompartment != null && fireCompartment.IsExternal == true)
                    {
                        //外部参照の原点取得
                        Point originPoint = fireCompartment.ExternalBasePoint;
                        //原点座標と加算
                        point += originPoint;
                    }

                    //防火区画属性（申請者商号等、階）を取得
                    bool isGetType = false;
                    // findFireCompartments holds the FireCompartmentParts from this drawing
                    // followed by those from external references; the first part whose area
                    // contains the point wins.
                    foreach (var fireCompartments in findFireCompartments)
                    {
                        // The pattern match skips any non-part entity as well as any part that
                        // does not contain the point.
                        if (!(fireCompartments is 建築.FireCompartmentParts fireCompartmentPart) || fireCompartmentPart.IsInSidePoint(point) == false)
                            continue;

                        isGetType = true;
                        // Use becomes the part's type, with its certification number in brackets
                        // when it has one, e.g. "TypeA" and "123" give "TypeA(123)".
                        data[2] = fireCompartmentPart.Type;
                        if (!string.IsNullOrEmpty(fireCompartmentPart.CertificationNumber))
                            data[2] = string.Format("{0}({1})", data[2], fireCompartmentPart.CertificationNumber);
                        // The row's GUID and floor are taken from the matching part, not from the
                        // penetrating entity.
                        data[0] = fireCompartmentPart.GUID;
                        data[4] = fireCompartmentPart.GetPropertyText("FloorAndHeight.BaseFloor");
                        break;
                    }

                    // When the value list is missing, data[5] stays empty. When the list has no
                    // name for Item1, the raw Item1 text is written instead.
                    if (systemType != null)
                    {
                        string type = systemType.get_NameOfValue(dbEntities[i].Item1);

                        if (type == null)
                            type = dbEntities[i].Item1;
                        data[5] = type;
                    }

                    //防火区画属性が取れなかった場合は
                    //取出し図の階ではなく、自身の階を入力する
                    if (isGetType == false)
                    {
                        // Only a corner-type fire compartment supplies its own base floor; in
                        // every other case Floor keeps the value from GetDordeNoData.
                        if (fireCompartment != null && fireCompartment.Type == ValleLia.Entities.Architecture.FireCompartment.FireRetardingType.防火区画出隅)
                        {
                            data[4] = fireCompartment.BaseFloor;
                        }
                    }
                }

                //出力対象外の階の場合はスルー
                bool isSkip = false;
                // The floor comparison is an exact string match against each unchecked floor name.
                foreach (string str in writeArr)
                {
                    if (data[4] == str)
                    {
                        isSkip = true;
                        break;
                    }
                }
                if (isSkip)
                    continue;

                #region 座標

                // Paper Y is flipped by subtracting it from the layout height, e.g. height 297 and
                // paper Y 50 give 247.
                double marginY = Calc.Round(ExportLayout.Size.Height, 2);
                Point roundPoint = ExportViewport.PointToPaper(point);
                double calcPoint = marginY - roundPoint.Y;
                roundPoint.Y = calcPoint;


                // Both PointX and PointY go through Calc.Round with 2 before being turned into
                // text.
                double x = Calc.Round(roundPoint.X, 2);
                data[6] = x.ToString();

                double y = Calc.Round(calcPoint, 2);
                data[7] = y.ToString();

                uint viewNumX = ExportViewport.ID;
                // GridX and GridY are built from the model point, not the paper point, using the
                // base-line list of the export viewport with 2 as the extra argument.
                data[8] = Database.get_ArchiBaseLineList(viewNumX).GetXPositionText(point, 2);

                uint viewNumY = ExportViewport.ID;
                data[9] = Database.get_ArchiBaseLineList(viewNumY).GetYPositionText(point, 2);

                #endregion

                // Rows that pass every filter are converted and counted on the progress bar in
                // input order.
                string writeString = StringConvert.GetCsvString(data);
                dataList.Add(writeString);
                Application.ProgressBar.PerformStep();
            }
            GC.KeepAlive(this);
            return dataList;
        }

        /// <summary>
        /// スリーブチェックデータを取得
        /// </summary>
        /// <param name="dbEntities">図形情報</param>
        /// <returns>出力行情報</returns>
        private List<string> GetSleeveCheck(List<DbEntity> dbEntities)
        {
            List<string> dataList = new List<string>();

            for (int i = 0; i < dbEntities.Count; i++)
            {
                IDordeNoExport item = dbEntities[i] as IDordeNoExport;
                if (item is null)
                    continue;

                string[] data = item.GetDordeNoData(ValleLia.Entities.IDordeNoExport.DordeNoExportType.SleeveCheck, ExportLayout, ExportViewport);
                // The SleeveCheck header has 12 columns; the last one, Height, keeps the value
                // from GetDordeNoData.
                if (data is null || data.Length != 12)
                    continue;
                // The entity's own base point is the default. A SleeveCube instead uses the point
                // returned by GetCenterOrClosestPoint, which takes the viewport's base lines and
                // the database's sleeve center-line settings.
                Point point = item.DordeNoBasePoint;
                // The same base-line list is used for locating the sleeve center and for the grid
                // text, so both refer to the export viewport.
                ArchiBaseLineList archiBaseLineList = get_ArchiBaseLineList(ExportViewport.ID);
                if (item is ValleLia.Entities.Architecture.SleeveCube sleeveCube)
                {
                    point = sleeveCube.GetCenterOrClosestPoint(archiBaseLineList, Database.SleeveCenterLineSettings);
                }
                #region 座標

                // The layout height minus paper Y gives PointY, as in the fire-penetration rows,
                // but here the result goes into columns 7 and 8.
                double marginY = Calc.Round(ExportLayout.Size.Height, 2);
                Point roundPoint = ExportViewport.PointToPaper(point);
                double calcPoint = marginY - roundPoint.Y;
                roundPoint.Y = calcPoint;

                double x = Calc.Round(roundPoint.X, 2);
                data[7] = x.ToString();

                double y = Calc.Round(calcPoint, 2);
                data[8] = y.ToString();

                //通芯名取得
                data[9] = archiBaseLineList.GetXPositionText(point);
                data[10] = archiBaseLineList.GetYPositionText(point);
                #endregion

                if (data is null || data.Length != 12)
                    continue;

                string writeString = StringConvert.GetCsvString(data);
                dataList.Add(writeString);
                Application.ProgressBar.PerformStep();
            }

            GC.KeepAlive(this);
            return dataList;
        }

        /// <summary>
        /// 竣工試験データを取得
        /// </summary>
        /// <param name="dbEntities">図形情報</param>
        /// <returns>出力行情報</returns>
        private List<string> GetConsentTest(List<DbEntity> dbEntities)
        {
            List<string> dataList = new List<string>();
            for (int i = 0; i < dbEntities.Count; i++)
            {
                IDordeNoExport item = dbEntities[i] as IDordeNoExport;
                if (item is null)
                    continue;

                // Ten columns match the ConsentTest header, from GUID through Layer.
                string[] data = item.GetDordeNoData(ValleLia.Entities.IDordeNoExport.DordeNoExportType.ConsentTest, ExportLayout, ExportViewport);
                if (data is null || data.Length != 10)
                    continue;

                string writeString = StringConvert.GetCsvString(data);
                dataList.Add(writeString);
                Application.ProgressBar.PerformStep();
            }

            GC.KeepAlive(this);
            return dataList;
        }

        /// <summary>
        /// 照度試験データを取得
        /// </summary>
        /// <param name="dbEntities">図形情報</param>
        /// <returns>出力行情報</returns>
        private List<string> GetIlluminanceTest(List<DbEntity> dbEntities)
        {
            string outputColumnName = null;
            string caption = "Cmd.DordeNoExportNumberDialog.OutputTestNo";
            // The stored option chooses the Number column: 1 gives the position in the input list,
            // 2 gives a parameter value, and any other value gives numbering per zone.
            int paramType = Application.Parameters.GetInt32(caption, 0);
            if (paramType == 2)
            {
                caption = "Cmd.DordeNoExportNumberDialog.ParamaterName";
                // An empty parameter name falls back to the custom property key, e.g. key "No"
                // becomes "CustomProperty_No".
                outputColumnName = Settings.GetString(caption, "");
                if (string.IsNullOrEmpty(outputColumnName))
                {
                    //パラメータ名が未設定の場合はカスタムプロパティ名を取る
                    string customPropertyKeyCaption = "Cmd.DordeNoExportNumberDialog.CustomPropertyKey";
                    outputColumnName = Settings.GetString(customPropertyKeyCaption, "");
                    if (!string.IsNullOrEmpty(outputColumnName))
                    {
                        outputColumnName = "CustomProperty_" + outputColumnName;
                    }
                }
            }

            List<DbEntity> zoneEntities = new List<DbEntity>();
            // keyValuePairs maps each zone name to its member entities; procedureNos keeps the
            // last number given out in each zone.
            Dictionary<string, List<DbEntity>> keyValuePairs = GetEveryZoneEntity(dbEntities, zoneEntities);
            Dictionary<string, int> procedureNos = new Dictionary<string, int>();

            List<string> dataList = new List<string>();
            for (int i = 0; i < dbEntities.Count; i++)
            {
                IDordeNoExport item = dbEntities[i] as IDordeNoExport;
                if (item is null)
                    continue;

                string[] data = item.GetDordeNoData(ValleLia.Entities.IDordeNoExport.DordeNoExportType.IlluminanceTest, ExportLayout, ExportViewport);
                if (data is null || data.Length != 10)
                    continue;

                // With option 2 and no column name, the case guard fails and the default branch
                // runs, so zone numbering is used.
                switch (paramType)
                {
                    default:
                        // The starting number is the index in the whole input list plus one, so it
                        // counts entities that were skipped. An entity in a zone then gets that
                        // zone's counter instead.
                        data[3] = (i + 1).ToString();

                        //ゾーンに属する場合はゾーンごとの連番
                        foreach (string zoneName in keyValuePairs.Keys)
                        {
                            List<DbEntity> zoneMembers = keyValuePairs[zoneName];
                            bool isFound = false;
                            for (int j = 0; j < zoneMembers.Count; j++)
                            {
                                // Entities match on both ExternalID and ID, so the same ID from
                                // different external references is kept apart.
                                if (zoneMembers[j].ExternalID == dbEntities[i].ExternalID && zoneMembers[j].ID == dbEntities[i].ID)
                                {
                                    isFound = true;
                                    break;
                                }
                            }
                            if (!isFound)
                                continue;

                            // Zones are checked in dictionary order and only the first zone
                            // containing the entity counts. Example: A and B in zone Z, then C
                            // outside any zone at index 2, gives A = 1, B = 2, C = 3.
                            int procedureNo = 1;
                            if (procedureNos.ContainsKey(zoneName))
                                procedureNo = procedureNos[zoneName] + 1;
                            data[3] = procedureNo.ToString();
                            procedureNos[zoneName] = procedureNo;
                            break;
                        }
                        break;

                    case 1:
                        data[3] = (i + 1).ToString();
                        break;

                    case 2 when !string.IsNullOrEmpty(outputColumnName):
                        string outputData = "";
                        // The parameter value is written as read, and the empty starting string is
                        // what appears if GetParameter leaves it unchanged.
                        dbEntities[i].GetParameter(outputColumnName, ref outputData);
                        data[3] = outputData;
                        break;
                }
                string writeString = StringConvert.GetCsvString(data);
                dataList.Add(writeString);
                Application.ProgressBar.PerformStep();
            }

            GC.KeepAlive(this);
            return dataList;
        }

        /// <summary>
        /// 幹線設備試験データを取得
        /// </summary>
        /// <param name="dbEntities">図形情報</param>
        /// <returns>出力行情報</returns>
        private List<string> GetTrunkLineEquipmentTest(List<DbEntity> dbEntities)
        {
            List<string> dataList = new List<string>();

            // 分電盤管理
            List<string> boardManagementDatasList = GetBoardManagementData(dbEntities);
            dataList.AddRange(boardManagementDatasList);

            // 分岐品
            List<string> circuitItemDataList = GetCircuitItemData();
            dataList.AddRange(circuitItemDataList);

            GC.KeepAlive(this);
            return dataList;
        }
        #endregion

        #region private Method(CSVファイル出力)
        /// <summary>
        /// CSVファイルを作成
        /// </summary>
        /// <param name="dataList">ファイルにする行情報</param>
        /// <returns>true:成功 false:失敗</returns>
        private bool CreateCSVFile(List<string> dataList)
        {
            StreamWriter writer = null;
            try
            {
                // The false argument overwrites any existing file; Encoding.UTF8 makes
                // StreamWriter write a UTF-8 byte order mark before the text.
                writer = new StreamWriter(this.saveFileName, false, Encoding.UTF8);

                // Any exception from creating the writer or writing rows is turned into an error
                // message and a false result.
                this.WriteData(dataList, writer);

                writer.Close();
                writer.Dispose();
                writer = null;
            }
            catch (Exception ex)
            {
                string caption = "SPIDER+連携";
                Application.MessageBox.ShowError("ファイルの保存に失敗しました。\n" + ex.Message, caption);
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// ファイルにデータを書き込む
        /// </summary>
        /// <param name="dataList">ファイルにする行情報</param>
        /// <param name="writer">ファイル出力</param>
        private void WriteData(List<string> dataList, StreamWriter writer)
        {
            // With no rows, not even the version, META and header lines are written, which leaves
            // an empty file.
            if (dataList.Count == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            string[] writeVersionArr = this.GetVersionRowText();
            writer.WriteLine(StringConvert.GetCsvString(writeVersionArr));

            string[] writeMETAInfoArr = this.GetMETAInfoRowText();
            writer.WriteLine(StringConvert.GetCsvString(writeMETAInfoArr));


            string[] writeArr = this.GetTitleRowText();
            writer.WriteLine(StringConvert.GetCsvString(writeArr));

            foreach (string dataRow in dataList)
            {
                writer.WriteLine(dataRow);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 1行目のバージョン情報取得
        /// </summary>
        /// <returns>バージョン情報配列</returns>
        private string[] GetVersionRowText()
        {
            string[] versionTitle = null;

            // AirVolumTest is marked "1.02" and every other listed type "1.00"; a type not listed
            // returns null.
            switch (this.exportType)
            {
                case DordeNoExportType.AirVolumTest:
                    versionTitle = new string[2] { "Version", "1.02" };
                    break;
                case DordeNoExportType.ConsentTest:
                    versionTitle = new string[2] { "Version", "1.00" };
                    break;
                case DordeNoExportType.TrunkLineEquipmentTest:
                    versionTitle = new string[2] { "Version", "1.00" };
                    break;
                case DordeNoExportType.FirePenetration:
                    versionTitle = new string[2] { "Version", "1.00" };
                    break;
                case DordeNoExportType.IlluminanceTest:
                    versionTitle = new string[2] { "Version", "1.00" };
                    break;
                case DordeNoExportType.SleeveCheck:
                    versionTitle = new string[2] { "Version", "1.00" };
                    break;
            }
            return versionTitle;
        }

        /// <summary>
        /// 2行目のMETA取得
        /// </summary>
        /// <returns>META情報配列</returns>
        private string[] GetMETAInfoRowText()
        {
            string[] metaTitle = null;

            switch (this.exportType)
            {
                case DordeNoExportType.AirVolumTest:
                    // Each META row has 7 entries: the type tag in the third entry, then LayoutX
                    // and LayoutY with the layout size passed through Calc.Round with 2.
                    metaTitle = new string[7] { "META", "Type", "AirFlowData", "LayoutX",
                        Calc.Round(ExportLayout.Size.Width, 2).ToString(), "LayoutY",
                        Calc.Round(ExportLayout.Size.Height, 2).ToString() };
                    break;
                case DordeNoExportType.ConsentTest:
                    metaTitle = new string[7] { "META", "Type", "OutletData", "LayoutX",
                        Calc.Round(ExportLayout.Size.Width, 2).ToString(), "LayoutY",
                        Calc.Round(ExportLayout.Size.Height, 2).ToString() };
                    break;
                case DordeNoExportType.TrunkLineEquipmentTest:
                    metaTitle = new string[7] { "META", "Type", "BoardData", "LayoutX",
                        Calc.Round(ExportLayout.Size.Width, 2).ToString(), "LayoutY",
                        Calc.Round(ExportLayout.Size.Height, 2).ToString() };
                    break;
                case DordeNoExportType.FirePenetration:
                    metaTitle = new string[7] { "META", "Type", "FireCompartment", "LayoutX",
                        Calc.Round(ExportLayout.Size.Width, 2).ToString(), "LayoutY",
                        Calc.Round(ExportLayout.Size.Height, 2).ToString() };
                    break;
                case DordeNoExportType.IlluminanceTest:
                    metaTitle = new string[7] { "META", "Type", "EmergencyLighting", "LayoutX",
                        Calc.Round(ExportLayout.Size.Width, 2).ToString(), "LayoutY",
                        Calc.Round(ExportLayout.Size.Height, 2).ToString() };
                    break;
                case DordeNoExportType.SleeveCheck:
                    metaTitle = new string[7] { "META", "Type", "Sleeve", "LayoutX",
                        Calc.Round(ExportLayout.Size.Width, 2).ToString(), "LayoutY",
                        Calc.Round(ExportLayout.Size.Height, 2).ToString() };
                    break;
            }

            GC.KeepAlive(this);
            return metaTitle;
        }

        /// <summary>
        /// ヘッダー情報取得
        /// </summary>
        /// <returns>ヘッダー情報配列</returns>
        private string[] GetTitleRowText()
        {
            string[] title = null;

            // The column count of each header matches the length check in its builder: 13 for
            // AirVolumTest and TrunkLineEquipmentTest, 10 for ConsentTest, FirePenetration and
            // IlluminanceTest, and 12 for SleeveCheck.
            switch (this.exportType)
            {
                case DordeNoExportType.AirVolumTest:  // 風量試験
                    title = new string[13] { "GUID", "Name1", "Name2", "AirFlow",
                        "Floor", "Space", "PointX", "PointY", "Use", "Layer", "Group", "VectorX", "VectorY" };
                    break;

                case DordeNoExportType.ConsentTest:           //竣工試験
                    title = new string[10] { "GUID", "CircuitNo", "Name1", "Name2", "V",
                        "Floor", "Space", "PointX", "PointY", "Layer" };
                    break;

                case DordeNoExportType.TrunkLineEquipmentTest:  // 幹線設備試験
                    title = new string[13] { "GUID", "ParentName", "CableNo", "CircuitNo", "Name",
                        "V", "kW", "Floor", "Space", "PointX", "PointY", "Layer", "Type" };
                    break;

                case DordeNoExportType.FirePenetration:            // 防火区画チェック
                    title = new string[10] { "GUID", "Name1", "Name2", "Use", "Floor",
                        "Compartment", "PointX", "PointY", "GridX", "GridY" };
                    break;

                case DordeNoExportType.IlluminanceTest:            // 照度試験
                    title = new string[10] { "GUID", "Floor", "Room", "Number", "Equipment",
                        "Height", "PointX", "PointY", "GridX", "GridY" };
                    break;

                case DordeNoExportType.SleeveCheck:              //　スリーブチェック
                    title = new string[12] { "GUID", "Number", "Name", "Classification", "UseSegment", "Use", "Floor", 
                        "PointX", "PointY", "GridX", "GridY","Height" };
                    break;
            }

            return title;
        }
        #endregion

        #region private Method(SPIDER+用JSONファイル出力)
        /// <summary>
        /// JSONファイルを作成
        /// </summary>
        /// <param name="jsonInfo">ファイルにする情報</param>
        /// <returns>true:成功 false:失敗</returns>
        private bool CreateJSONFile<T>(T jsonInfo)
        {
            System.IO.Stream stream;
            try
            {
                // FileMode.Create replaces an existing file of the same name, so the JSON always
                // starts from an empty file.
                stream = System.IO.File.Open(saveFileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                // jsonデータへシリアライズ
                DataContractJsonSerializer seri = new DataContractJsonSerializer(typeof(T));

                // シリアライズしたデータをストリームに書き込む
                seri.WriteObject(stream, jsonInfo);
                stream.Close();
            }
            catch (Exception ex)
            {
                string caption = "SPIDER+連携";
                // Failures share the CSV path's caption and message, followed by the exception
                // text.
                Application.MessageBox.ShowError("ファイルの保存に失敗しました。\n" + ex.Message, caption);
                return false;
            }
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// META情報
        /// </summary>
        /// <param name="metaData">META情報</param>
        /// <param name="typeName">Type名</param>
        private void SetMetaData(Meta metaData,string typeName)
        {
            //レイアウト
            metaData.Type = typeName;
            // LayoutX and LayoutY go through the same rounding as the CSV META row, so both
            // formats report the same layout size.
            metaData.LayoutX = Calc.Round(ExportLayout.Size.Width, 2);
            metaData.LayoutY = Calc.Round(ExportLayout.Size.Height, 2);
            string tabName = ExportLayout.TabGroup;
            string layoutName = ExportLayout.Name;
            // The layout name gets its tab group in brackets, e.g. layout "A-101" in tab group
            // "Plans" gives "A-101(Plans)".
            metaData.LayoutName = string.Format("{0}({1})", layoutName, tabName);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
