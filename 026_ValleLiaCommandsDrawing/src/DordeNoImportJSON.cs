/*
 * Reads a JSON export of illuminance or airtightness measurements and writes its results into the
 * drawing as markers, pins, comments and custom properties. OnInitialize keeps the file path.
 * OnStart first reads the file as JSONInfo only to pick the import type from Meta.Type and a
 * layout ID from Meta.LayoutName. It then reads the same file again as Illuminance or Pressure.
 * The illuminance path asks the dialog for a property mapping and a classification/tab, then
 * creates or reuses one result marker per inspection and one point marker per point, pins them,
 * links them and reorders them; the pressure path only updates markers that already exist, matched
 * by GUID. The fields importType, layoutID, classification, tab, illuminance, pressure and
 * sortDictionary carry state between these steps, so the calls must run in the order OnStart and
 * ImportIlluminances make them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using MessageBox = ValleLia.Application.MessageBox;
using Message = ValleLia.Application.Message;
using Layout = ValleLia.Drawing.Layout;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// SPIDER+連携によるJSONインポートコマンド
	/// </summary>
	/// <remarks>
	/// 照度測定(Illuminance)と気密測定(Pressure)の2種類のJSONファイルの結果を反映させる
	/// 現状のDTM SPIDER+連携バージョンに基づく仕様なので要注意
	/// </remarks>
	public partial class DordeNoImportJSON : Command
    {
		/// <summary>
		/// SPIDER+連携のためのJSON構造（共通属性）
		/// </summary>
		[DataContract]
		protected class NameValue
		{
            /// <summary>
            /// 属性の日本語名称
            /// </summary>
            [DataMember(Name = "Name")]
            public string Name { get; set; }

            /// <summary>
            /// 属性の値
            /// </summary>
            [DataMember(Name = "Value")]
            public string Value { get; set; }
        }

        /// <summary>
        /// SPIDER+連携のためのJSON構造（ポイント情報）
        /// </summary>
        [DataContract]
        protected class Coordinate
        {
            /// <summary>
            /// X座標
            /// </summary>
            [DataMember(Name = "X")]
            public double X { get; set; }

            /// <summary>
            ///  Y座標
            /// </summary>
            [DataMember(Name = "Y")]
            public double Y { get; set; }

            /// <summary>
            ///  Z座標
            /// </summary>
            [DataMember(Name = "Z")]
            public double Z { get; set; }
        }

        /// <summary>
        /// SPIDER+連携のためのJSON構造（照度測定）
        /// </summary>
        [DataContract]
        protected class PointData
        {
            /// <summary>
            /// ポイント情報
            /// </summary>
            [DataMember(Name = "Coordinate")]
            public Coordinate Coordinate { get; set; }

            /// <summary>
            /// GUID
            /// </summary>
            [DataMember(Name = "Guid")]
            public NameValue Guid { get; set; }

            /// <summary>
            /// スポット番号
            /// </summary>
            [DataMember(Name = "SpotNumber")]
            public NameValue SpotNumber { get; set; }

            /// <summary>
            /// 照度[lx]
            /// </summary>
            [DataMember(Name = "DispLux")]
            public NameValue DispLux { get; set; }
        }

        /// <summary>
        /// SPIDER+連携のためのJSON構造（照度測定）
        /// </summary>
        [DataContract]
        protected class IlluminanceInspection
        {
            /// <summary>
            /// 「フロア」
            /// </summary>
            [DataMember(Name = "Floor")]
            public NameValue Floor { get; set; }

            /// <summary>
            /// 「エリア」
            /// </summary>
            [DataMember(Name = "Area")]
            public NameValue Area { get; set; }

            /// <summary>
            /// 「室名」
            /// </summary>
            [DataMember(Name = "Room")]
            public NameValue Room { get; set; }

            /// <summary>
            /// 「照明区分」
            /// </summary>
            [DataMember(Name = "LightingType")]
            public NameValue LightingType { get; set; }

            /// <summary>
            /// 「測定高」
            /// </summary>
            [DataMember(Name = "MeasureHeight")]
            public NameValue MeasureHeight { get; set; }

            /// <summary>
            /// 「基準照度」
            /// </summary>
            [DataMember(Name = "DesignedLux")]
            public NameValue DesignedLux { get; set; }

            /// <summary>
            /// 「天候」
            /// </summary>
            [DataMember(Name = "Weather")]
            public NameValue Weather { get; set; }

            /// <summary>
            /// 「外部気温」
            /// </summary>
            [DataMember(Name = "Temperature")]
            public NameValue Temperature { get; set; }

            /// <summary>
            /// 「外部湿度」
            /// </summary>
            [DataMember(Name = "Humidity")]
            public NameValue Humidity { get; set; }

            /// <summary>
            /// 「測定者」
            /// </summary>
            [DataMember(Name = "Measurer")]
            public NameValue Measurer { get; set; }

            /// <summary>
            /// 「立会者」
            /// </summary>
            [DataMember(Name = "Witness")]
            public NameValue Witness { get; set; }

            /// <summary>
            /// 「測定日時」
            /// </summary>
            [DataMember(Name = "MeasuredDateTime")]
            public NameValue MeasuredDateTime { get; set; }

            /// <summary>
            /// GUID
            /// </summary>
            [DataMember(Name = "Guid")]
            public NameValue Guid { get; set; }

            /// <summary>
            /// 「平均照度」
            /// </summary>
            [DataMember(Name = "AverageLux")]
            public NameValue AverageLux { get; set; }

            /// <summary>
            /// 「平均照度計算方法」
            /// </summary>
            [DataMember(Name = "AverageType")]
            public NameValue AverageType { get; set; }

            /// <summary>
            /// 「判定結果」
            /// </summary>
            [DataMember(Name = "Result")]
            public NameValue Result { get; set; }

            /// <summary>
            /// ポイント情報
            /// </summary>
            [DataMember(Name = "PointData")]
            public PointData[] PointData { get; set; }
        }

        /// <summary>
        /// SPIDER+連携のためのJSON構造（気密測定）
        /// </summary>
        [DataContract]
        protected class PressureObject
        {
            /// <summary>
            /// GUID
            /// </summary>
            [DataMember(Name = "Guid")]
            public NameValue Guid { get; set; }

            /// <summary>
            /// 「試験対象部材」
            /// </summary>
            [DataMember(Name = "DeviceType")]
            public NameValue DeviceType { get; set; }

            /// <summary>
            /// 「試験対象」
            /// </summary>
            [DataMember(Name = "DeviceInspectionTarget")]
            public NameValue DeviceInspectionTarget { get; set; }

            /// <summary>
            /// 「試験対象部材材質」
            /// </summary>
            [DataMember(Name = "DeviceMaterial")]
            public NameValue DeviceMaterial { get; set; }

            /// <summary>
            /// 「試験対象部材接続方法」
            /// </summary>
            [DataMember(Name = "DeviceConnectionMethod")]
            public NameValue DeviceConnectionMethod { get; set; }

            /// <summary>
            /// 「試験実施日」
            /// </summary>
            [DataMember(Name = "DeviceInspectionDate")]
            public NameValue DeviceInspectionDate { get; set; }

            /// <summary>
            /// 「試験開始時間」
            /// </summary>
            [DataMember(Name = "DeviceInspectionStartTime")]
            public NameValue DeviceInspectionStartTime { get; set; }

            /// <summary>
            /// 「試験終了時間」
            /// </summary>
            [DataMember(Name = "DeviceInspectionEndTime")]
            public NameValue DeviceInspectionEndTime { get; set; }

            /// <summary>
            /// 「試験種別」
            /// </summary>
            [DataMember(Name = "DeviceInspectionMethod")]
            public NameValue DeviceInspectionMethod { get; set; }

            /// <summary>
            /// 「基準漏れ量・相当隙間」
            /// </summary>
            [DataMember(Name = "DeviceReferencePressure")]
            public NameValue DeviceReferencePressure { get; set; }

            /// <summary>
            /// 「試験実施者」
            /// </summary>
            [DataMember(Name = "DeviceInspectionUser")]
            public NameValue DeviceInspectionUser { get; set; }

            /// <summary>
            /// 「試験立会者」
            /// </summary>
            [DataMember(Name = "DeviceInspectionWitness")]
            public NameValue DeviceInspectionWitness { get; set; }

            /// <summary>
            /// 「試験時間」
            /// </summary>
            [DataMember(Name = "DeviceInspectionTestTime")]
            public NameValue DeviceInspectionTestTime { get; set; }

            /// <summary>
            /// 「初圧」
            /// </summary>
            [DataMember(Name = "DeviceStartPressure")]
            public NameValue DeviceStartPressure { get; set; }

            /// <summary>
            /// 「終圧」
            /// </summary>
            [DataMember(Name = "DeviceEndPressure")]
            public NameValue DeviceEndPressure { get; set; }

            /// <summary>
            /// 「測定データ」
            /// </summary>
            [DataMember(Name = "DevicePressureData")]
            public NameValue DevicePressureData { get; set; }

            /// <summary>
            /// 「試験記録時間間隔」
            /// </summary>
            [DataMember(Name = "DeviceInspectionTimeInterval")]
            public NameValue DeviceInspectionTimeInterval { get; set; }

            /// <summary>
            /// 「DC-DTMレベル機器番号」
            /// </summary>
            [DataMember(Name = "DevicePressureDtmLevel")]
            public NameValue DevicePressureDtmLevel { get; set; }

            /// <summary>
            /// 「MMKシリアル番号」
            /// </summary>
            [DataMember(Name = "DeviceMmkSerialNumber")]
            public NameValue DeviceMmkSerialNumber { get; set; }

            /// <summary>
            /// 「MMKハードウェアバージョン」
            /// </summary>
            [DataMember(Name = "DeviceMmkHwVersion")]
            public NameValue DeviceMmkHwVersion { get; set; }

            /// <summary>
            /// 「MMKソフトウェアバージョン」
            /// </summary>
            [DataMember(Name = "DeviceMmkSwVersion")]
            public NameValue DeviceMmkSwVersion { get; set; }

            /// <summary>
            /// 「MMK製造年月日」
            /// </summary>
            [DataMember(Name = "DeviceMmkManufactureDate")]
            public NameValue DeviceMmkManufactureDate { get; set; }

            /// <summary>
            /// 「MMK校正年月日」
            /// </summary>
            [DataMember(Name = "DeviceMmkCalibrationDate")]
            public NameValue DeviceMmkCalibrationDate { get; set; }

            /// <summary>
            /// 「備考」
            /// </summary>
            [DataMember(Name = "Comment")]
            public NameValue Comment { get; set; }

            /// <summary>
            /// 「識別ラベル」
            /// </summary>
            [DataMember(Name = "DispNo")]
            public NameValue DispNo { get; set; }

            /// <summary>
            /// 「試験媒体」
            /// </summary>
            [DataMember(Name = "DeviceUseRefrigerant")]
            public NameValue DeviceUseRefrigerant { get; set; }

            /// <summary>
            /// 「試験モード」
            /// </summary>
            [DataMember(Name = "DeviceTestMode")]
            public NameValue DeviceTestMode { get; set; }

            /// <summary>
            /// 「測定時間」
            /// </summary>
            [DataMember(Name = "DeviceTestTime")]
            public NameValue DeviceTestTime { get; set; }

            /// <summary>
            /// 「経過時間区分」
            /// </summary>
            [DataMember(Name = "DeviceTestTimeDivision")]
            public NameValue DeviceTestTimeDivision { get; set; }

            /// <summary>
            /// 「初期温度」
            /// </summary>
            [DataMember(Name = "DeviceStartTemperature")]
            public NameValue DeviceStartTemperature { get; set; }

            /// <summary>
            /// 「終了温度」
            /// </summary>
            [DataMember(Name = "DeviceEndTemperature")]
            public NameValue DeviceEndTemperature { get; set; }

            /// <summary>
            /// 「温度データ」
            /// </summary>
            [DataMember(Name = "DeviceTemperatureData")]
            public NameValue DeviceTemperatureData { get; set; }

            /// <summary>
            /// 「圧力下限値」
            /// </summary>
            [DataMember(Name = "DevicePressureLowerLimit")]
            public NameValue DevicePressureLowerLimit { get; set; }

            /// <summary>
            /// 「圧力上限値」
            /// </summary>
            [DataMember(Name = "DevicePressureUpperLimit")]
            public NameValue DevicePressureUpperLimit { get; set; }

            /// <summary>
            /// 「温度補正値」
            /// </summary>
            [DataMember(Name = "DeviceTemperatureCorrectionValue")]
            public NameValue DeviceTemperatureCorrectionValue { get; set; }

            /// <summary>
            /// 「補正終圧」
            /// </summary>
            [DataMember(Name = "DeviceCorrectEndPressure")]
            public NameValue DeviceCorrectEndPressure { get; set; }

            /// <summary>
            /// 「判定結果」
            /// </summary>
            [DataMember(Name = "DevicePressureResult")]
            public NameValue DevicePressureResult { get; set; }

            /// <summary>
            /// 「継目数」
            /// </summary>
            [DataMember(Name = "DeviceNumberOfJoint")]
            public NameValue DeviceNumberOfJoint { get; set; }
        }

        /// <summary>
        /// SPIDER+連携のためのJSON構造（共通）
        /// </summary>
        [DataContract]
        protected class Meta
        {
            /// <summary>
            /// SPIDER+連携の種別（「Illuminance」「Pressure」）
            /// </summary>
            [DataMember(Name = "Type")]
            public string Type { get; set; }
            
            /// <summary>
            /// SPIDER+で測定Viewの実施時に選択したレイアウト情報
            /// </summary>
            [DataMember(Name = "LayoutName")]
            public string LayoutName { get; set; }
        }

        /// <summary>
        /// SPIDER+連携のためのJSON構造（共通）
        /// </summary>
        [DataContract]
        protected class JSONInfo
        {
            /// <summary>
            /// SPIDER+連携のバージョン
            /// </summary>
            [DataMember(Name = "Version")]
            public string Version { get; set; }

            /// <summary>
            /// SPIDER+連携の情報
            /// </summary>
            [DataMember(Name = "Meta")]
            public Meta Meta { get; set; }
        }

        /// <summary>
        /// SPIDER+連携のためのJSON構造（照度測定）
        /// </summary>
        [DataContract]
        protected class Illuminance : JSONInfo
        {
            /// <summary>
            /// 照度測定情報
            /// </summary>
            [DataMember(Name = "Objects")]
            public IlluminanceInspection[] Illuminances { get; set; }
        }

        /// <summary>
        /// SPIDER+連携のためのJSON構造（気密測定）
        /// </summary>
        [DataContract]
        protected class Pressure : JSONInfo
        {
            /// <summary>
            /// 気密測定情報
            /// </summary>
            [DataMember(Name = "Objects")]
            public PressureObject[] PressureObjects { get; set; }
        }
        
        /// <summary>
        /// JSONファイルのファイル名
        /// </summary>
        private string fileName;
        
        /// <summary>
        ///  SPIDER+連携のためのインポート・タイプ
        /// </summary>
        private DordeNoImportDialog.DordeNoImportType importType;
        
        /// <summary>
        /// JSONに記録されていたレイアウトID
        /// </summary>
        private int layoutID;

        /// <summary>
        ///  JSON情報から作成した照度測定情報
        /// </summary>
        private Illuminance illuminance;
        
        /// <summary>
        /// JSON情報から作成した気密測定情報
        /// </summary>
        private Pressure pressure;
        
        /// <summary>
        /// 「基本」
        /// 選定ダイアログで設定された分類
        /// </summary>
        private string classification;
        
        /// <summary>
        /// 「照度」「気密」
        /// 選定ダイアログで設定された分類
        /// </summary>
        private string tab;
        
        /// <summary>
        /// 平均照度と判定結果の図面マーカーを紐づけるためのディクションナリ
        /// Key：平均照度図面マーカーのEntityID
        /// Value：関連付けるポイント図面マーカーのキー
        /// </summary>
        private Dictionary<int, List<EntityKey>> sortDictionary;

        /// <summary>
        /// 照度測定情報から照度測定情報項目名一覧を取得する
        /// </summary>
        /// <returns>照度測定情報項目名一覧</returns>
        private List<string> GetIlluminancesItemList()
        {
	        // Builds the attribute labels the dialog offers and the custom-property loops match
	        // against, taken only from the first inspection: the Name of each non-null NameValue,
	        // in a fixed order from Floor to Result, with Guid and PointData left out. Later
	        // inspections are assumed to carry the same labels, because PinSettingCustomProperty
	        // compares each inspection's Name fields against this list. An empty Illuminances
	        // array makes the [0] index throw, and OnStart's catch reports that as a read failure.
	        List<string> list = new List<string>();
	        // Null is returned only when the first array slot is null. It is not returned when the
	        // array is merely short, so a caller must handle both null and an exception.
	        if (this.illuminance.Illuminances[0] == null)
		        return null;
	        if (this.illuminance.Illuminances[0].Floor != null)
		        list.Add(this.illuminance.Illuminances[0].Floor.Name);
	        if (this.illuminance.Illuminances[0].Area != null)
		        list.Add(this.illuminance.Illuminances[0].Area.Name);
	        if (this.illuminance.Illuminances[0].Room != null)
		        list.Add(this.illuminance.Illuminances[0].Room.Name);
	        if (this.illuminance.Illuminances[0].LightingType != null)
		        list.Add(this.illuminance.Illuminances[0].LightingType.Name);
	        if (this.illuminance.Illuminances[0].MeasureHeight != null)
		        list.Add(this.illuminance.Illuminances[0].MeasureHeight.Name);
	        if (this.illuminance.Illuminances[0].DesignedLux != null)
		        list.Add(this.illuminance.Illuminances[0].DesignedLux.Name);
	        if (this.illuminance.Illuminances[0].Weather != null)
		        list.Add(this.illuminance.Illuminances[0].Weather.Name);
	        if (this.illuminance.Illuminances[0].Temperature != null)
		        list.Add(this.illuminance.Illuminances[0].Temperature.Name);
	        if (this.illuminance.Illuminances[0].Humidity != null)
		        list.Add(this.illuminance.Illuminances[0].Humidity.Name);
	        if (this.illuminance.Illuminances[0].Measurer != null)
		        list.Add(this.illuminance.Illuminances[0].Measurer.Name);
	        if (this.illuminance.Illuminances[0].Witness != null)
		        list.Add(this.illuminance.Illuminances[0].Witness.Name);
	        if (this.illuminance.Illuminances[0].MeasuredDateTime != null)
                list.Add(this.illuminance.Illuminances[0].MeasuredDateTime.Name);
	        if (this.illuminance.Illuminances[0].AverageLux != null)
		        list.Add(this.illuminance.Illuminances[0].AverageLux.Name);
	        if (this.illuminance.Illuminances[0].AverageType != null)
		        list.Add(this.illuminance.Illuminances[0].AverageType.Name);
	        if (this.illuminance.Illuminances[0].Result != null)
		        list.Add(this.illuminance.Illuminances[0].Result.Name);
	        return list;
        }

        /// <summary>
        /// 照度測定情報からポイント情報項目名一覧を取得する
        /// </summary>
        /// <returns>ポイント情報項目名一覧</returns>
        private List<string> GetPointDataItemList()
        {
	        // Adds the point-level labels (SpotNumber and DispLux, never Guid) from the first
	        // point of the first inspection. OnStart appends them to the inspection labels for the
	        // dialog. PinSettingCustomProperty(Pin, PointData, …) calls this method again for
	        // every point, so every point is matched against the first point's labels.
	        List<string> list = new List<string>();
	        if (this.illuminance.Illuminances[0].PointData[0] == null)
		        return null;
	        if (this.illuminance.Illuminances[0].PointData[0].SpotNumber != null)
		        list.Add(this.illuminance.Illuminances[0].PointData[0].SpotNumber.Name);
	        if (this.illuminance.Illuminances[0].PointData[0].DispLux != null)
		        list.Add(this.illuminance.Illuminances[0].PointData[0].DispLux.Name);
	        return list;
        }

        /// <summary>
        /// JSONファイルを読み込んで照度測定一覧を取得する
        /// </summary>
        /// <param name="itemList">属性名称一覧</param>
        private void ImportIlluminances(List<string> itemList)
        {
	        // 設置一覧ダイアログで必要な情報を取得
	        DordeNoImportDialog.DordeNoImportType ilImportType = this.importType;
            // Passes the dialog the offered labels, the existing custom property names, this
            // command's ID and the import type. The next statement also gives it the current
            // marker management infos, which the pressure path does not do.
            DordeNoImportDialog dordeNoImportDialog = new DordeNoImportDialog(itemList, base.GetCustomPropertyNamesDic(), base.ID, ilImportType);
	        // 図面マーカー選定情報を渡す
	        dordeNoImportDialog.markerManagementInfos = base.GetMarkerManagementEntity().Infos;
	        // 設置一覧ダイアログの実行
	        if (ModalDialog.Show(dordeNoImportDialog) != DialogResult.OK)
	        {
		        // A cancelled dialog leaves every marker untouched. The method returns, and
		        // OnStart still reaches its final CommandEnd.
		        return;
	        }
	        // 取得対象の情報を取得
	        PropertyImportReadInfos readInfos = dordeNoImportDialog.GetReadInfos();
	        // ダイアログで選択された分類と状態を取得
	        classification = dordeNoImportDialog.Classification;
	        // The order below matters. The classification and tab must exist before
	        // SettingMarkersForIlluminances indexes infos[classification, tab].
	        // SortMarkersForIlluminances needs the sortDictionary that
	        // SettingMarkersForIlluminances fills. The panel reads element 0 (inspection count)
	        // and element 1 (point count) of the returned list.
	        tab = dordeNoImportDialog.Tab;
	        // 分類と状態を作成
	        CreateClassificationAndTab();
	        // 図面マーカーを作成・更新
	        List<int> markerCountsList = SettingMarkersForIlluminances(readInfos);
	        // 図面マーカーの紐づけ
	        SortMarkersForIlluminances();
	        // 図面マーカーパネル設定
	        SettingMarkerPanelForIlluminances(markerCountsList[0], markerCountsList[1]);
        }
        
        /// <summary>
        /// 図面マーカーの並びを整える: each inspection's point markers follow its result (average
        /// illuminance) marker on the selected classification's tab, in measurement order.
        /// </summary>
        private void SortMarkersForIlluminances()
        {
	        // The field stays null until SettingMarkersForIlluminances has run once, so the method
	        // then has nothing to reorder.
	        if (this.sortDictionary == null)
		        return;
	        MarkerManagementInfos markerManagementInfos = base.GetMarkerManagementEntity().Infos;
	        // Each entry pairs a result marker's entity ID with its point marker keys, in the
	        // order the points appeared in the JSON. All moves happen only inside
	        // this.classification and this.tab.
	        foreach (KeyValuePair<int, List<EntityKey>> pair in this.sortDictionary)
	        {
		        // The int key is cast back to uint to rebuild the result marker's key. This
		        // depends on the key having been stored from EntityKey.EntityID, which is how
		        // SettingMarkersForIlluminances adds it.
		        EntityKey resultKey = new EntityKey((uint)pair.Key);
		        // offset counts the points already placed, so each point lands one slot further
		        // behind the result marker and the JSON order is kept.
		        int offset = 0;
		        foreach (EntityKey pointKey in pair.Value)
		        {
			        // The point is removed before the result's position is read. A point that sat
			        // ahead of the result shifts the result up by one when removed, so reading the
			        // position afterwards gives the correct insert slot.
			        markerManagementInfos.RemoveMarker(this.classification, this.tab, pointKey);
			        // GetMarkerNo is one-based, so it is also the index just after the result marker.
			        int resultNo = markerManagementInfos.GetMarkerNo(this.classification, this.tab, resultKey);
			        // When the result marker is not found in this tab the loop stops. The point
			        // just removed is not put back, and later points in the list are left where
			        // they are.
			        if (resultNo < 0)
				        break;
			        // Worked example, taking GetMarkerNo as the existing comment describes: tab
			        // order [P1, R, P2]. For P1: remove gives [R, P2], R's number is 1, insert at
			        // 1+0 gives [R, P1, P2]. For P2: remove gives [R, P1], R's number is 1, insert
			        // at 1+1 gives [R, P1, P2].
			        markerManagementInfos.InsertMarker(this.classification, this.tab, pointKey, resultNo + offset);
			        offset++;
		        }
	        }
        }

        /// <summary>
        /// 選定された図面マーカー情報を更新する
        /// </summary>
        /// <param name="readInfos">取得対象の情報</param>
        /// <returns>作成・更新されたマーカー数</returns>
        private List<int> SettingMarkersForIlluminances(PropertyImportReadInfos readInfos)
        {
	        // Counts every inspection and every point visited, whether its marker was created or
	        // reused. The two counts are returned for the summary message.
	        int inspectionCount = 0;
	        int pointDataCount = 0;

	        // Key：平均照度図面マーカーのEntityID
	        // Value：関連付けるポイント図面マーカーのキー
	        this.sortDictionary = new Dictionary<int, List<EntityKey>>();
	        // markerManagementInfos is changed in place by the helper methods, and is written back
	        // to markerManagement once after the loop.
	        MarkerManagement markerManagement = base.GetMarkerManagementEntity();
	        MarkerManagementInfos markerManagementInfos = markerManagement.Infos;
	        // Each inspection is handled as one unit. Its result marker is settled first, so old
	        // point markers freed from that result can be reused by GUID for this inspection's
	        // points.
	        foreach (IlluminanceInspection inspection in this.illuminance.Illuminances)
	        {
		        // An inspection counts even when its result marker was only updated rather than
		        // created.
		        inspectionCount++;
		        // 平均照度と判定結果の図面マーカーを作成・更新
		        List<ValleLia.Entities.Drawing.Marker> targetMarkerList = new List<ValleLia.Entities.Drawing.Marker>();
		        // 平均照度と判定結果の図面マーカーを取得・作成
		        ValleLia.Entities.Drawing.Marker resultMarker = this.GetCreateOrUpdateResultMarker(inspection, markerManagementInfos, targetMarkerList);
		        // 図面マーカーの対象キー一覧
		        List<EntityKey> markerTargets = new List<EntityKey>();
		        // Each point needs non-null Coordinate, Guid, SpotNumber and DispLux, because all
		        // four are dereferenced below without checks.
		        foreach (PointData pointData in inspection.PointData)
		        {
			        // pointDataCount is summed across all inspections, not reset per inspection.
			        pointDataCount++;
			        // ポイント図面マーカーを取得・作成
			        ValleLia.Entities.Drawing.Marker pointMarker = this.GetCreateOrUpdatePointMarker(pointData, inspection, markerManagementInfos, targetMarkerList);
			        // EntityKeyを計算
			        EntityKey pointMarkerEntityKey = pointMarker.EntityKey;
			        // 図面マーカーの対象一覧に格納
			        markerTargets.Add(pointMarkerEntityKey);
			        // 試験結果のポイント情報の作成
			        Point point = new Point(pointData.Coordinate.X, pointData.Coordinate.Y, pointData.Coordinate.Z);
			        // 番号のピンを作成
			        Pin pin = this.CreatePin(pointMarker, point, false);
			        // 選定カスタムプロパティを設定
			        this.PinSettingCustomProperty(pin, pointData, readInfos);
			        
			        // ポイント図面マーカーと結果図面マーカーを紐づけ
			        uint resultMarkerID = resultMarker.ID;
			        // The linkage name embeds the result marker's ID, for example ID 42 gives
			        // "MarkerTargetEntity(42)". The guard stops the same name from being added
			        // twice to one pin.
			        string resultKeyText = "MarkerTargetEntity" + "(" + resultMarkerID.ToString() + ")";
			        if (!pin.ContainsLinkageItem(resultKeyText))
			        {
				        pin.AddLinkageItem(resultKeyText, resultMarker);
			        }
		        }
		        
		        // 試験結果情報の平均照度スポットジオメトリID
		        uint averageLuxEntityID = resultMarker.EntityKey.EntityID;
		        // 平均照度スポットジオメトリについて同じt試験点情報のポイント図面マーカーを紐づけ対象にした場合
		        this.sortDictionary.Add((int)averageLuxEntityID, markerTargets);
		        
		        // 使われなかったポイント図面マーカーを削除
		        foreach (ValleLia.Entities.Drawing.Marker targetMarker in targetMarkerList)
		        {
			        // Anything still in targetMarkerList belonged to this inspection before but
			        // matched no point GUID in the file. It is removed from the tab and then
			        // deleted.
			        EntityKey entityKey = new EntityKey(targetMarker.ID);
			        markerManagementInfos.RemoveMarker(this.classification, this.tab, entityKey);
			        targetMarker.Delete();
		        }
				
		        // 紐づけされている未使用のピンを設定
		        // 対象結果情報のジオメトリに紐づけられている図形を取得
		        Pin oldPin = null;
		        // Looks for the result marker's own pin: the first shape linkage that FindEntity
		        // resolves to a Pin. The pins deleted in GetCreateOrUpdateResultMarker came from
		        // the target-entity list instead, so a previously placed result pin can still be
		        // found here.
		        foreach (uint linkageShape in resultMarker.GetLinkedListOnlyShape())
		        {
			        oldPin = this.FindEntity(linkageShape) as Pin;
			        if (oldPin != null)
				        break;
		        }

		        // 試験結果のジオメトリに紐づけられていないポイント図面マーカー配置
		        if (oldPin == null)
		        {
			        PointData pointData = inspection.PointData[0];
			        // 試験結果のポイント情報の作成
			        Point point = new Point(pointData.Coordinate.X, pointData.Coordinate.Y, pointData.Coordinate.Z);
			        // 新規作成
			        oldPin = this.CreatePin(resultMarker, point, true);
		        }
		        // カスタムプロパティを設定
		        this.PinSettingCustomProperty(oldPin, inspection, readInfos);
	        }
	        // Assigning Infos back publishes every AddMarker and RemoveMarker made during the loop
	        // in one step.
	        markerManagement.Infos = markerManagementInfos;

	        // Returns [inspections, points]. For example, two inspections with 5 and 4 points give
	        // [2, 9].
	        List<int> markerCount = new List<int>();
	        markerCount.Add(inspectionCount);
	        markerCount.Add(pointDataCount);
            return markerCount;
        }

        /// <summary>
        /// 図面マーカー情報を元に、図面マーカーパネルへ反映
        /// </summary>
        /// <param name="resultMarkerCount">設置した結果図面マーカーの数</param>
        /// <param name="pointMarkerCount">設置したポイント図面マーカーの数</param>
        private void SettingMarkerPanelForIlluminances(int resultMarkerCount,int pointMarkerCount)
        {
	        // Zero means the file yielded no inspections. A negative count goes to the else
	        // branch, which cancels the pending entity updates.
	        if (resultMarkerCount > 0)
	        {
                // オブジェクトスナップ対象として追加するため一度出力
                base.FlushUpdateEntities();

                // すべての分類を名前順で抽出
                MarkerManagementInfos markerManagementInfos = base.GetMarkerManagementEntity().Infos;
                // The classification list is rebuilt after the flush so a newly created
                // classification appears. The tab list is taken only from the selected
                // classification. IndexOf returns -1 for a name that is not present.
                List<string> classificationList = markerManagementInfos.GetClassificationList();
		        // パネルに分類一覧を設置
		        base.MarkerPanel.Classifications = classificationList;
		        // 分類が選ばれている情報
		        // 状態一覧を取得
		        List<string> tabList = markerManagementInfos[this.classification].GetTabList();
		        // 分類と状態を数値で選択
		        base.MarkerPanel.SelectClassificationAndTab(classificationList.IndexOf(this.classification), tabList.IndexOf(this.tab));
                // Both counts come from SettingMarkersForIlluminances, for example "2件" results
                // and "9件" points.
                MessageBox.ShowInformation($"測定結果を{resultMarkerCount}件、測定ポイントを{pointMarkerCount}件読み込みました。", "SPIDER+からの読み込み");
                // Sends a command string to the main form. The string's "True" suffix asks for the
                // marker bar to be shown after the import.
                string cmdStr = "Main.MarkerBar|True";
                Application.MainForm.OnCommand(cmdStr);
	        }
	        else if (resultMarkerCount == 0)
	        {
		        // Nothing was added and nothing is flushed or cancelled, so any pending entity
		        // updates are left as they are.
		        MessageBox.ShowWarning("測定結果の追加ができませんでした。\r\n追加する対象の情報が見つかりません。", "SPIDER+からの読み込み");
	        }
	        else
	        {
		        // 図面マーカー作成の中止
		        base.CancelUpdateEntities();
                MessageBox.ShowInformation("処理を中止しました。", "SPIDER+からの読み込み");
	        }
        }

        /// <summary>
        /// 平均照度と判定結果の図面マーカーを選定/作成する
        /// </summary>
        /// <param name="inspection">測定情報</param>
        /// <param name="infos">図面マーカー情報</param>
        /// <param name="targetMarkerList">使用されなかったポイント図面マーカーリスト</param>
        /// <returns>平均照度と判定結果の図面マーカー</returns>
        private ValleLia.Entities.Drawing.Marker GetCreateOrUpdateResultMarker(IlluminanceInspection inspection, MarkerManagementInfos infos, List<ValleLia.Entities.Drawing.Marker> targetMarkerList)
        {
	        // Only the user-selected classification and tab are searched. A result marker with the
	        // same GUID filed under another tab is not found, and a new one is created instead.
	        foreach (EntityKey key in infos[this.classification, this.tab])
	        {
		        ValleLia.Entities.Drawing.Marker resultMarker = FindEntity(key.EntityID) as ValleLia.Entities.Drawing.Marker;
		        // The first marker whose GUID equals the inspection's Guid.Value wins.
		        // inspection.Guid must be non-null.
		        if (resultMarker != null && resultMarker.GUID == inspection.Guid.Value)
		        {
			        // 試験結果の測定ポイント図面マーカーを解放する
			        foreach (uint linkageTarget in resultMarker.GetLinkedListOnlyTargetEntity())
			        {
				        Pin pin = this.FindEntity(linkageTarget) as Pin;
				        if (pin != null)
				        {
					        // 旧対象のポイント図面マーカーを取得する
					        ValleLia.Entities.Drawing.Marker oldPointMarker = FindEntity(pin.GetLinkageMarkerID()) as ValleLia.Entities.Drawing.Marker;
					        // The old point marker is kept for reuse by GUID, and its pin is
					        // deleted. A fresh pin is created for it in
					        // SettingMarkersForIlluminances. A pin whose marker cannot be found is
					        // left in place.
					        if (oldPointMarker != null)
					        {
						        // ポイント図面マーカーを対象図面マーカー一覧に追加する
						        targetMarkerList.Add(oldPointMarker);
						        // 紐づけられているピンを消す
						        pin.Delete();
					        }
				        }
			        }
			        
			        // 図面マーカー情報を更新
			        this.UpdateResultMarker(inspection, resultMarker);
			        // The existing marker is returned after UpdateResultMarker, so its entity ID,
			        // and therefore its sortDictionary key, stays the same across re-imports.
			        return resultMarker;
		        }
	        }

	        // 同じGUIDの図面マーカーを新規作成する
	        return this.CreateResultMarker(inspection, infos);
        }

        /// <summary>
        /// 平均照度と判定結果の図面マーカーを作成する
        /// </summary>
        /// <param name="inspection">読み込む照度測定情報</param>
        /// <param name="infos">図面マーカー情報</param>
        /// <returns>新規作成した、平均照度と判定結果の図面マーカー</returns>
        private ValleLia.Entities.Drawing.Marker CreateResultMarker(IlluminanceInspection inspection, MarkerManagementInfos infos)
	    {
		    // Only a new marker gets its GUID, classification, tab and visibility set here.
		    // UpdateResultMarker leaves those four unchanged on a reused marker.
		    ValleLia.Entities.Drawing.Marker marker = (ValleLia.Entities.Drawing.Marker)base.CreateEntity(typeof(ValleLia.Entities.Drawing.Marker));
		    // 情報の設定
		    marker.GUID = inspection.Guid.Value;
		    marker.Classification = this.classification;
			marker.Tab = this.tab;
		    marker.IsVisible = true;
		    marker.LayoutID = (uint)this.layoutID;
		    marker.Type = "測定結果";
		    
		    // 回目試験
		    PointData nowPointData = inspection.PointData[0];
		    // The title uses the first point's spot number, for example spot "1" gives "No.1". The
		    // inspection must have at least one point.
		    marker.Title = "No." + nowPointData.SpotNumber.Value;
		    // 簡易情報
		    marker.ContentText = inspection.Floor.Value + " " + inspection.Area.Value + " " + inspection.Room.Value;
		    // コメント
		    DateTime dateTime = DateTime.MinValue;
		    // A comment is added only when there is a measurer and MeasuredDateTime parses with
		    // the current culture. Otherwise the marker gets no comment and its Condition is not
		    // set here.
		    if (!string.IsNullOrEmpty(inspection.Measurer.Value) && DateTime.TryParse(inspection.MeasuredDateTime.Value, out dateTime))
		    {
			    MarkerComment comment = new MarkerComment(inspection.Measurer.Value);
			    comment.DateTime = dateTime;
			    string resultTrue = "1";
			    // The result code maps as follows: "1" gives OK, "0" gives NG, and any other text,
			    // including null, gives None. Both the comment and the marker receive the same
			    // condition.
			    if (inspection.Result.Value == resultTrue)
			    {
				    comment.Condition = MarkerComment.ConditionTypes.OK;
				    marker.Condition = MarkerComment.ConditionTypes.OK;
			    }
			    else
			    {
				    string resultFalse = "0";
				    if (inspection.Result.Value == resultFalse)
				    {
					    comment.Condition = MarkerComment.ConditionTypes.NG;
					    marker.Condition = MarkerComment.ConditionTypes.NG;
				    }
				    else
				    {
					    comment.Condition = MarkerComment.ConditionTypes.None;
					    marker.Condition = MarkerComment.ConditionTypes.None;
				    }
			    }

			    string pointDataText = "測定ポイント";
			    PointData[] pointData = inspection.PointData;
			    int pointIndex = 0;
			    // The if around the do-while makes it behave like a while loop: an empty PointData
			    // array skips it. For spots 1 and 2 at 500 and 480 lx the text grows to
			    // "測定ポイント\nNo.1:500lx\nNo.2:480lx".
			    if (pointIndex < pointData.Length)
			    {
				    PointData point;
				    do
				    {
					    point = pointData[pointIndex];
					    string lux = "lx";
					    string valvavan = ":";
					    string nNo = "\nNo.";
					    pointDataText += (nNo + point.SpotNumber.Value + valvavan + point.DispLux.Value + lux);
					    pointIndex++;
				    }
				    while (pointIndex < pointData.Length);
			    }
			    string newLine = "\n";
			    string lux2 = "lx";
			    string lux3 = "lx、平均照度:";
			    string designComment = "設計照度:";
			    string newLine2 = "\n";
			    string guideline = "平均照度計算方法:";
			    // The final text has three parts: the average method on the first line, then the
			    // design and average lux on the second line joined by "、", then the point list.
			    // For example: "平均照度計算方法:X\n設計照度:500lx、平均照度:490lx\n測定ポイント…".
			    comment.CommentText = guideline + inspection.AverageType.Value + newLine2 + designComment
			                          + inspection.DesignedLux.Value + lux3 + inspection.AverageLux.Value + lux2
			                          + newLine + pointDataText;
			    marker.AddComment(comment);
		    }
		    
		    // 作成した図面マーカーを対象リストに登録
		    EntityKey markerKey = new EntityKey(marker.ID);
		    // The new marker is registered in the selected tab at this point.
		    // SortMarkersForIlluminances moves its point markers behind it afterwards.
		    infos.AddMarker(marker.Classification, marker.Tab, markerKey);
		    return marker;
	    }

        /// <summary>
        /// 平均照度と判定結果の図面マーカーを更新する
        /// </summary>
        /// <param name="inspection">読み込む情報</param>
        /// <param name="marker">更新する図面マーカー</param>
        private void UpdateResultMarker(IlluminanceInspection inspection, ValleLia.Entities.Drawing.Marker marker)
        {
	        // Refreshes layout, type, title and content text, and builds the same comment text as
	        // CreateResultMarker. It does not change GUID, classification, tab or visibility.
	        // AddComment is called again on each re-import whose measurer and date are valid.
	        marker.LayoutID = (uint)this.layoutID;
	        marker.Type = "測定結果";

	        // 回目試験
	        PointData nowPointData = inspection.PointData[0];
	        marker.Title = "No." + nowPointData.SpotNumber.Value;
	        // 簡易情報
	        marker.ContentText = inspection.Floor.Value + " " + inspection.Area.Value + " " + inspection.Room.Value;
	        // コメント
	        DateTime dateTime = DateTime.MinValue;
	        if (!string.IsNullOrEmpty(inspection.Measurer.Value) && DateTime.TryParse(inspection.MeasuredDateTime.Value, out dateTime))
	        {
		        MarkerComment comment = new MarkerComment(inspection.Measurer.Value);
		        comment.DateTime = dateTime;
		        string resultTrue = "1";
		        if (inspection.Result.Value == resultTrue)
		        {
			        comment.Condition = MarkerComment.ConditionTypes.OK;
			        marker.Condition = MarkerComment.ConditionTypes.OK;
		        }
		        else
		        {
			        string resultFalse = "0";
			        if (inspection.Result.Value == resultFalse)
			        {
				        comment.Condition = MarkerComment.ConditionTypes.NG;
				        marker.Condition = MarkerComment.ConditionTypes.NG;
			        }
			        else
			        {
				        comment.Condition = MarkerComment.ConditionTypes.None;
				        marker.Condition = MarkerComment.ConditionTypes.None;
			        }
		        }

		        // Same point list format as in CreateResultMarker: one "\nNo.<spot>:<lux>lx" line
		        // per point, after the "測定ポイント" header.
		        string markerComment = "測定ポイント";
		        PointData[] pointData = inspection.PointData;
		        int pointIndex = 0;
		        if (pointIndex < pointData.Length)
		        {
			        PointData point;
			        do
			        {
				        point = pointData[pointIndex];
				        string lux = "lx";
				        string valvavan = ":";
				        string nNo = "\nNo.";
				        markerComment += (nNo + point.SpotNumber.Value + valvavan + point.DispLux.Value + lux);
				        pointIndex++;
			        }
			        while (pointIndex < pointData.Length);
		        }
		        string newLine = "\n";
		        string lux2 = "lx";
		        string lux3 = "lx、平均照度:";
		        string designComment = "設計照度:";
		        string newLine2 = "\n";
		        string guideline = "平均照度計算方法:";
		        comment.CommentText = guideline + inspection.AverageType.Value + newLine2 + designComment
		                              + inspection.DesignedLux.Value + lux3 + inspection.AverageLux.Value + lux2
		                              + newLine + markerComment;
		        marker.AddComment(comment);
	        }
        }

        /// <summary>
        /// ポイント図面マーカーを選定/作成する
        /// </summary>
        /// <param name="pointData">読み込む照度測定のポイント情報</param>
        /// <param name="inspection">測定情報</param>
        /// <param name="infos">図面マーカー情報</param>
        /// <param name="targetMarkerList">使用されなかったポイント図面マーカーリスト</param>
        /// <returns>ポイント図面マーカー</returns>
        private ValleLia.Entities.Drawing.Marker GetCreateOrUpdatePointMarker(PointData pointData, IlluminanceInspection inspection, MarkerManagementInfos infos, List<ValleLia.Entities.Drawing.Marker> targetMarkerList)
        {
            // 使用できるものが残っているかを確認して作成
            foreach (ValleLia.Entities.Drawing.Marker targetMarker in targetMarkerList)
            {
                // Matches a leftover marker by the point's GUID. Removing from the list inside the
                // foreach is followed at once by return, so the enumerator is never advanced after
                // the change and no InvalidOperationException occurs.
                if (targetMarker.GUID == pointData.Guid.Value)
                {
	                targetMarkerList.Remove(targetMarker);
                    UpdatePointMarker(pointData, inspection, targetMarker);
                    return targetMarker;
                }
            }
            // 対象がない場合、新規作成
            return CreatePointMarker(pointData, inspection, infos);
        }
        
        /// <summary>
        /// ポイント図面マーカーを作成する
        /// </summary>
        /// <param name="pointData">読み込む照度測定のポイント情報</param>
        /// <param name="inspection">読み込む照度測定情報</param>
        /// <param name="infos">図面マーカー情報</param>
        /// <returns>新規作成したポイント図面マーカー</returns>
        private ValleLia.Entities.Drawing.Marker CreatePointMarker(PointData pointData, IlluminanceInspection inspection, MarkerManagementInfos infos)
        {
	        // Point markers share the selected classification/tab and layout with their result
	        // marker, but carry the point's own GUID.
	        ValleLia.Entities.Drawing.Marker marker = (ValleLia.Entities.Drawing.Marker)base.CreateEntity(typeof(ValleLia.Entities.Drawing.Marker));
	        // 情報の設定
	        marker.GUID = pointData.Guid.Value;
	        marker.Classification = this.classification;
	        marker.Tab = this.tab;
	        marker.IsVisible = true;
	        marker.LayoutID = (uint)this.layoutID;
	        marker.Type = "測定ポイント";
	        // 回目試験
	        marker.Title = "No." + pointData.SpotNumber.Value;
	        // 簡易情報
            PointData firstPointData = inspection.PointData[0];
	        // The content text names the result by the first point's spot number, the same number
	        // CreateResultMarker puts in the result's title. For example: "測定結果 No.1".
	        marker.ContentText = "測定結果 No." + firstPointData.SpotNumber.Value;
	        // コメント
	        DateTime dateTime = DateTime.MinValue;
	        // Same measurer and date check as for the result marker. A point comment holds only
	        // the measured lux, for example "実測照度:500lx", and its condition is always None.
	        if (!string.IsNullOrEmpty(inspection.Measurer.Value) && DateTime.TryParse(inspection.MeasuredDateTime.Value, out dateTime))
	        {
		        MarkerComment comment = new MarkerComment(inspection.Measurer.Value);
		        comment.DateTime = dateTime;
		        string lux = "lx";
		        string delta = "実測照度:";
		        comment.CommentText = delta + pointData.DispLux.Value + lux;
                comment.Condition = MarkerComment.ConditionTypes.None;
		        marker.Condition = MarkerComment.ConditionTypes.None;
		        marker.AddComment(comment);
	        }
	        // 作成した図面マーカーを対象リストに登録
	        EntityKey markerKey = new EntityKey(marker.ID);
	        // Appended at the end of the tab; the reorder step later moves it behind its result
	        // marker.
	        infos.AddMarker(marker.Classification, marker.Tab, markerKey);
	        return marker;
        }

        /// <summary>
        /// ポイント図面マーカーを更新する
        /// </summary>
        /// <param name="pointData">読み込む照度測定のポイント情報</param>
        /// <param name="inspection">読み込む照度測定情報</param>
        /// <param name="marker">更新する図面マーカー</param>
        private void UpdatePointMarker(PointData pointData, IlluminanceInspection inspection, ValleLia.Entities.Drawing.Marker marker)
        {
	        // 情報の設定
	        marker.GUID = pointData.Guid.Value;
	        // A reused marker gets classification, tab, visibility and layout rewritten as well.
	        // This keeps it consistent with the current dialog choice before it is removed from
	        // and re-inserted into the tab during sorting.
	        marker.Classification = this.classification;
	        marker.Tab = this.tab;
	        marker.IsVisible = true;
	        marker.LayoutID = (uint)this.layoutID;
	        marker.Type = "測定ポイント";
	        // 回目試験
	        marker.Title = "No." + pointData.SpotNumber.Value;
	        // 簡易情報
	        PointData firstPointData = inspection.PointData[0];
	        marker.ContentText = "測定結果 No." + firstPointData.SpotNumber.Value;
	        // コメント
	        DateTime dateTime = DateTime.MinValue;
	        if (!string.IsNullOrEmpty(inspection.Measurer.Value) && DateTime.TryParse(inspection.MeasuredDateTime.Value, out dateTime))
	        {
		        MarkerComment comment = new MarkerComment(inspection.Measurer.Value);
		        comment.DateTime = dateTime;
		        string lux = "lx";
		        string delta = "実測照度:";
		        comment.CommentText = delta + pointData.DispLux.Value + lux;
		        comment.Condition = MarkerComment.ConditionTypes.None;
		        marker.Condition = MarkerComment.ConditionTypes.None;
		        marker.AddComment(comment);
	        }
        }

        /// <summary>
        /// ピンの設定
        /// </summary>
        /// <param name="pin">ピン情報</param>
        /// <param name="pointData">ポイント情報</param>
        /// <param name="readInfos">PropertyImportReadInfos情報</param>
        private void PinSettingCustomProperty(Pin pin, PointData pointData, PropertyImportReadInfos readInfos)
	    {
		    // For every label offered by GetPointDataItemList that the dialog mapped to both a
		    // category and an item, it writes the matching point value into the pin. A mapped
		    // label that matches neither Name is still written, as an empty string.
		    string propertyCategory = null;
		    string propertyItem = null;
		    string readValue = null;
		    List<string> itemList = GetPointDataItemList();
            foreach (string item in itemList)
		    {
			    propertyCategory = string.Empty;
			    propertyItem = string.Empty;
			    readValue = string.Empty;

			    if (readInfos.TryGetPropertyCategory(item, ref propertyCategory) &&
			        readInfos.TryGetPropertyItem(item, ref propertyItem))
			    {
				    // Both ifs are checked. If SpotNumber and DispLux ever shared the same Name,
				    // the DispLux value would be the one written.
				    if (item == pointData.SpotNumber.Name)
				    {
					    readValue = pointData.SpotNumber.Value;
				    }
				    if (item == pointData.DispLux.Name)
				    {
					    readValue = pointData.DispLux.Value;
				    }
				    this.UpdateCustomProperty(pin, propertyCategory, propertyItem, readValue);
			    }
		    }
	    }

        /// <summary>
        ///  ピンの設定
        /// </summary>
        /// <param name="pin">ピン情報</param>
        /// <param name="inspection">照度測定情報</param>
        /// <param name="readInfos">PropertyImportReadInfos情報</param>
        private void PinSettingCustomProperty(Pin pin, IlluminanceInspection inspection, PropertyImportReadInfos readInfos)
	    {
		    // Works like the point overload but over the inspection labels. Each Name compared
		    // below must be non-null, because every field is dereferenced for each mapped item.
		    string propertyCategory = null;
		    string propertyItem = null;
		    string readValue = null;
		    List<string> itemList = this.GetIlluminancesItemList();
		    foreach (string item in itemList)
		    {
			    propertyCategory = string.Empty;
			    propertyItem = string.Empty;
			    readValue = string.Empty;
			    if (readInfos.TryGetPropertyCategory(item, ref propertyCategory) &&
			        readInfos.TryGetPropertyItem(item, ref propertyItem))
			    {
				    if (item == inspection.Floor.Name)
				    {
					    readValue = inspection.Floor.Value;
				    }
				    if (item == inspection.Area.Name)
				    {
					    readValue = inspection.Area.Value;
				    }
				    if (item == inspection.Room.Name)
				    {
					    readValue = inspection.Room.Value;
				    }
				    if (item == inspection.LightingType.Name)
				    {
					    readValue = inspection.LightingType.Value;
				    }
				    if (item == inspection.MeasureHeight.Name)
				    {
					    readValue = inspection.MeasureHeight.Value;
				    }
				    if (item == inspection.DesignedLux.Name)
				    {
					    readValue = inspection.DesignedLux.Value;
				    }
				    if (item == inspection.Weather.Name)
				    {
					    readValue = inspection.Weather.Value;
				    }
				    if (item == inspection.Temperature.Name)
				    {
					    readValue = inspection.Temperature.Value;
				    }
				    if (item == inspection.Humidity.Name)
				    {
					    readValue = inspection.Humidity.Value;
				    }
				    if (item == inspection.Measurer.Name)
				    {
					    readValue = inspection.Measurer.Value;
				    }
				    if (item == inspection.Witness.Name)
				    {
					    readValue = inspection.Witness.Value;
				    }
				    if (item == inspection.MeasuredDateTime.Name)
				    {
					    readValue = inspection.MeasuredDateTime.Value;
				    }
				    if (item == inspection.AverageLux.Name)
				    {
					    readValue = inspection.AverageLux.Value;
				    }
				    if (item == inspection.AverageType.Name)
				    {
					    readValue = inspection.AverageType.Value;
				    }
				    // The stored result is turned into a mark: "1" becomes "〇", "0" becomes "×",
				    // and anything else becomes an empty string. The same codes give OK or NG on
				    // the markers.
				    if (item == inspection.Result.Name)
				    {
					    string resultTrue = "1";
					    if (inspection.Result.Value == resultTrue)
					    {
						    readValue = "〇";
					    }
					    else
					    {
						    string resultFalse = "0";
						    if (inspection.Result.Value == resultFalse)
						    {
							    readValue = "×";
						    }
						    else
						    {
							    readValue = "";
						    }
					    }
				    }
				    this.UpdateCustomProperty(pin, propertyCategory, propertyItem, readValue);
			    }
		    }
	    }
        
        /// <summary>
        /// 気密測定情報から気密測定情報項目名一覧を取得する
        /// </summary>
        /// <returns>気密測定情報項目名一覧</returns>
        private List<string> GetPressureItemList()
        {
	        // Works like GetIlluminancesItemList, but over the airtightness fields of the first
	        // object only, from DeviceType to DeviceNumberOfJoint, leaving out Guid. The method
	        // indexes element 0 without a length check.
	        List<string> list = new List<string>();
	        if (this.pressure.PressureObjects[0] == null)
		        return null;
	        if (this.pressure.PressureObjects[0].DeviceType != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceType.Name);
	        if (this.pressure.PressureObjects[0].DeviceInspectionTarget != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceInspectionTarget.Name);
	        if (this.pressure.PressureObjects[0].DeviceMaterial != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceMaterial.Name);
	        if (this.pressure.PressureObjects[0].DeviceConnectionMethod != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceConnectionMethod.Name);
	        if (this.pressure.PressureObjects[0].DeviceInspectionDate != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceInspectionDate.Name);
	        if (this.pressure.PressureObjects[0].DeviceInspectionStartTime != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceInspectionStartTime.Name);
	        if (this.pressure.PressureObjects[0].DeviceInspectionEndTime != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceInspectionEndTime.Name);
	        if (this.pressure.PressureObjects[0].DeviceInspectionMethod != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceInspectionMethod.Name);
	        if (this.pressure.PressureObjects[0].DeviceReferencePressure != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceReferencePressure.Name);
	        if (this.pressure.PressureObjects[0].DeviceInspectionUser != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceInspectionUser.Name);
	        if (this.pressure.PressureObjects[0].DeviceInspectionWitness != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceInspectionWitness.Name);
	        if (this.pressure.PressureObjects[0].DeviceInspectionTestTime != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceInspectionTestTime.Name);
	        if (this.pressure.PressureObjects[0].DeviceStartPressure != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceStartPressure.Name);
	        if (this.pressure.PressureObjects[0].DeviceEndPressure != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceEndPressure.Name);
	        if (this.pressure.PressureObjects[0].DevicePressureData != null)
		        list.Add(this.pressure.PressureObjects[0].DevicePressureData.Name);
	        if (this.pressure.PressureObjects[0].DeviceInspectionTimeInterval != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceInspectionTimeInterval.Name);
	        if (this.pressure.PressureObjects[0].DevicePressureDtmLevel != null)
		        list.Add(this.pressure.PressureObjects[0].DevicePressureDtmLevel.Name);
	        if (this.pressure.PressureObjects[0].DeviceMmkSerialNumber != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceMmkSerialNumber.Name);
	        if (this.pressure.PressureObjects[0].DeviceMmkHwVersion != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceMmkHwVersion.Name);
	        if (this.pressure.PressureObjects[0].DeviceMmkSwVersion != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceMmkSwVersion.Name);
	        if (this.pressure.PressureObjects[0].DeviceMmkManufactureDate != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceMmkManufactureDate.Name);
	        if (this.pressure.PressureObjects[0].DeviceMmkCalibrationDate != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceMmkCalibrationDate.Name);
	        if (this.pressure.PressureObjects[0].Comment != null)
		        list.Add(this.pressure.PressureObjects[0].Comment.Name);
	        if (this.pressure.PressureObjects[0].DispNo != null)
		        list.Add(this.pressure.PressureObjects[0].DispNo.Name);
	        if (this.pressure.PressureObjects[0].DeviceUseRefrigerant != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceUseRefrigerant.Name);
	        if (this.pressure.PressureObjects[0].DeviceTestMode != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceTestMode.Name);
	        if (this.pressure.PressureObjects[0].DeviceTestTime != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceTestTime.Name);
	        if (this.pressure.PressureObjects[0].DeviceTestTimeDivision != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceTestTimeDivision.Name);
	        if (this.pressure.PressureObjects[0].DeviceStartTemperature != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceStartTemperature.Name);
	        if (this.pressure.PressureObjects[0].DeviceEndTemperature != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceEndTemperature.Name);
	        if (this.pressure.PressureObjects[0].DeviceTemperatureData != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceTemperatureData.Name);
	        if (this.pressure.PressureObjects[0].DevicePressureLowerLimit != null)
		        list.Add(this.pressure.PressureObjects[0].DevicePressureLowerLimit.Name);
	        if (this.pressure.PressureObjects[0].DevicePressureUpperLimit != null)
		        list.Add(this.pressure.PressureObjects[0].DevicePressureUpperLimit.Name);
	        if (this.pressure.PressureObjects[0].DeviceTemperatureCorrectionValue != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceTemperatureCorrectionValue.Name);
	        if (this.pressure.PressureObjects[0].DeviceCorrectEndPressure != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceCorrectEndPressure.Name);
	        if (this.pressure.PressureObjects[0].DevicePressureResult != null)
		        list.Add(this.pressure.PressureObjects[0].DevicePressureResult.Name);
	        if (this.pressure.PressureObjects[0].DeviceNumberOfJoint != null)
		        list.Add(this.pressure.PressureObjects[0].DeviceNumberOfJoint.Name);
	        return list;
        }

        /// <summary>
        /// JSONファイルを読み込んで気密測定一覧を取得する
        /// </summary>
        /// <param name="itemList">属性名称一覧</param>
        private void ImportPressure(List<string> itemList)
        {
	        // 設置一覧ダイアログで必要な情報を取得
	        DordeNoImportDialog.DordeNoImportType prImportType = this.importType;
            // Unlike the illuminance path, no marker infos are handed to the dialog and no
            // classification or tab is read back. Pressure import only updates markers that
            // already exist.
            DordeNoImportDialog dordeNoImportDialog = new DordeNoImportDialog(itemList, base.GetCustomPropertyNamesDic(), base.ID, prImportType);
	        // 設置一覧ダイアログの実行
	        if (ModalDialog.Show(dordeNoImportDialog) != DialogResult.OK)
	        {
		        return;
	        }
	        // Collects the GUIDs that matched no marker. They are reported one error each, after
	        // the summary dialog.
	        List<string> notExistGUIDList = new List<string>();
	        // 図面マーカーの取得と更新
	        int markerCount = this.SettingMarkersForPressure(dordeNoImportDialog.GetReadInfos(), notExistGUIDList);
	        
	        this.SettingMarkerPanelForPressure(markerCount);

	        foreach (string notGuid in notExistGUIDList)
	        {
		        // Each missing GUID becomes one separate error message.
		        Message.Error($"「{notGuid}」のGUIDの要素が存在しません。");
	        }
        }

        /// <summary>
        /// 選定された図面マーカー情報を更新する
        /// </summary>
        /// <param name="readInfos">取得対象の情報</param>
        /// <param name="notExistGUIDList">存在しないGUIDを入力するリストのスルー参照渡し</param>
        /// <returns>作成・更新された図面マーカー数</returns>
		private int SettingMarkersForPressure(PropertyImportReadInfos readInfos, List<string> notExistGUIDList)
        {
            // Counts only objects whose GUID matched a marker. A match still counts when no pin is
            // linked to it, in which case only the marker's comment and condition change.
            int result = 0;

            MarkerManagement markerManagement = base.GetMarkerManagementEntity();
            MarkerManagementInfos markerManagementInfos = markerManagement.Infos;

            foreach (PressureObject pressure in this.pressure.PressureObjects)
            {
                // JSONのGUIDに対応する図面マーカーをすべてのレイアウト/分類/状態の登録情報から選定する
                ValleLia.Entities.Drawing.Marker targetMarker = GetUpdatePressureMarker(pressure, markerManagementInfos);
                if(targetMarker == null)
                {
                    // 存在しないGUIDを登録する
                    notExistGUIDList.Add(pressure.Guid.Value);
                    continue;
                }
                // 結果の対象図面マーカーのジオメトリを取得
                Pin markerTarget = null;
                // As with the result pin, the first shape linkage that resolves to a Pin receives
                // the properties, and any further linked pins are ignored.
                foreach(uint linkageShape in targetMarker.GetLinkedListOnlyShape())
                {
                    markerTarget = this.FindEntity((uint)linkageShape) as Pin;
                    if (markerTarget != null)
                    {
                        break;
                    }
                }
                if(markerTarget != null)
                {
                    // カスタムプロパティの更新
				    this.PinSettingCustomPropertyForPressure(markerTarget, pressure, readInfos);
                }
                result++;
            }
            
            // 変更があったinfosはまとめて反映する
            markerManagement.Infos = markerManagementInfos;

            return result;
		}

        /// <summary>
        /// 図面マーカー情報を元に、図面マーカーパネルへ反映
        /// </summary>
        /// <param name="markerCount">更新した図面マーカーの数</param>
        private void SettingMarkerPanelForPressure(int markerCount)
        {
            // The selected indices are read before Classifications is replaced, so the panel can
            // be put back on the same positions afterwards. A classification added in between
            // could shift what those indices point to.
            if (markerCount > 0)
            {
                base.FlushUpdateEntities();
                // 現在選択中の分類子と状態子を取得
                int classificationIndex = base.MarkerPanel.ClassificationSelectedIndex;
                int tabIndex = base.MarkerPanel.TabSelectedIndex;
                // すべての分類を名前順で抽出
                MarkerManagementInfos markerManagementInfos = base.GetMarkerManagementEntity().Infos;
                List<string> classificationList = markerManagementInfos.GetClassificationList();
                // パネルに分類一覧を設置
                base.MarkerPanel.Classifications = classificationList;
		        // 分類と状態を数値で選択
		        base.MarkerPanel.SelectClassificationAndTab(classificationIndex, tabIndex);
                // The count is the number of matched objects from SettingMarkersForPressure.
                // Unmatched GUIDs are not included in it.
                MessageBox.ShowInformation($"図面マーカーを{markerCount}点更新しました。", "SPIDER+からの読み込み");
                string cmdStr = "Main.MarkerBar|True";
                Application.MainForm.OnCommand(cmdStr);
            }
            else if (markerCount == 0)
            {
                MessageBox.ShowWarning("図面マーカーの更新ができませんでした。\r\n更新する対象の情報が見つかりません。", "SPIDER+からの読み込み");
            }
            else
            {
                // 図面マーカー作成の中止
                base.CancelUpdateEntities();
                MessageBox.ShowInformation("処理を中止しました。", "SPIDER+からの読み込み");
            }
        }

		/// <summary>
        /// 更新対象の図面マーカーを取得する
        /// </summary>
        /// <param name="pressureObject">測定情報</param>
        /// <param name="infos">図面マーカー情報</param> 
        /// <returns>登録情報が更新された図面マーカー</returns>
        private ValleLia.Entities.Drawing.Marker GetUpdatePressureMarker(PressureObject pressureObject, MarkerManagementInfos infos)
        {
            // Depth-first over classification, then tab, then key. The first marker anywhere with
            // the same GUID is updated and returned; later duplicates are never reached.
            foreach (MarkerManagementClassification classification in infos)
            {
                foreach (MarkerManagementTab tab in classification)
                {
                    foreach (EntityKey key in tab)
                    {
                        ValleLia.Entities.Drawing.Marker marker = this.FindEntity(key.EntityID) as ValleLia.Entities.Drawing.Marker;
                        if (marker != null && marker.GUID == pressureObject.Guid.Value)
                        {
                            // 図面マーカー情報を更新
                            this.UpdatePressureMarker(pressureObject, marker);
                            return marker;
                        }
	                }
	            }
	        }
            return null;
        }
        
        /// <summary>
        /// 図面マーカー情報を更新する
        /// </summary>
        /// <param name="pressureObject">読み込み情報</param>
        /// <param name="marker">更新する図面マーカー</param>
        private void UpdatePressureMarker(PressureObject pressureObject, ValleLia.Entities.Drawing.Marker marker)
        {
            // The comment date is the inspection date and the end time joined by one space, then
            // parsed with the current culture. DeviceInspectionUser, DeviceInspectionDate and
            // DeviceInspectionEndTime must be non-null.
            DateTime dateTime = DateTime.MinValue;
            string measurer = pressureObject.DeviceInspectionUser.Value;
            string testDate = pressureObject.DeviceInspectionDate.Value;
            string testEndTime = pressureObject.DeviceInspectionEndTime.Value;
            string newLine = " ";
            // 試験実施日 + 試験終了時間
            string spiderResult = testDate + newLine + testEndTime;
            // コメント
            if (!string.IsNullOrEmpty(measurer) && DateTime.TryParse(spiderResult, out dateTime))
            {
                MarkerComment comment = new MarkerComment(pressureObject.DeviceInspectionUser.Value);
                comment.DateTime = dateTime;
		        string resultTrue = "1";
		        if (pressureObject.DevicePressureResult.Value == resultTrue)
		        {
			        comment.Condition = MarkerComment.ConditionTypes.OK;
			        marker.Condition = MarkerComment.ConditionTypes.OK;
                }
                else
                {
			        string resultFalse = "0";
			        if (pressureObject.DevicePressureResult.Value == resultFalse)
			        {
				        comment.Condition = MarkerComment.ConditionTypes.NG;
				        marker.Condition = MarkerComment.ConditionTypes.NG;
			        }
			        else
			        {
				        comment.Condition = MarkerComment.ConditionTypes.None;
				        marker.Condition = MarkerComment.ConditionTypes.None;
			        }
                }
		        string pressureDataUnit;
		        // The pressure unit depends on the test method. Low-pressure air tests, written
		        // with ASCII or with full-width parentheses, use kPa. "満水試験" uses mm. Every other
		        // method, including an empty one, falls back to MPa.
		        if(pressureObject.DeviceInspectionMethod.Value == "空圧試験(低圧)" || 
		                                                      pressureObject.DeviceInspectionMethod.Value == "空圧試験（低圧）")
		        {
			        pressureDataUnit = "kPa";
		        }
		        else if(pressureObject.DeviceInspectionMethod.Value == "満水試験")
		        {
			        pressureDataUnit = "mm";
		        }
		        else
		        {
			        pressureDataUnit = "MPa";
		        }
		        string dateTimeComment = "試験種別:";
		        string newLine1 = "\n";
		        string testInfoComment = "試験実施日:";
		        string newLine2 = "\n";
		        string testTimeComment = "試験開始時間:";
		        string newLine3 = "\n";
		        string commentExitTime = "試験終了時間:";
		        string newLine4 = "\n";
		        string commentFirstPressureComment = "初圧:";
		        string newLine5 = "\n";
		        string commentEndPressureComment = "終圧:";
                // The comment text is six lines: method, date, start time, end time, start
                // pressure and end pressure. The chosen unit is appended directly after both
                // pressure values, for example "初圧:0.5MPa".
                comment.CommentText = dateTimeComment + pressureObject.DeviceInspectionMethod.Value + newLine1
                                      + testInfoComment + pressureObject.DeviceInspectionDate.Value + newLine2
                                      + testTimeComment + pressureObject.DeviceInspectionStartTime.Value + newLine3
                                      + commentExitTime + pressureObject.DeviceInspectionEndTime.Value + newLine4
                                      + commentFirstPressureComment + pressureObject.DeviceStartPressure.Value + pressureDataUnit + newLine5
                                      + commentEndPressureComment + pressureObject.DeviceEndPressure.Value + pressureDataUnit;
                marker.AddComment(comment);
            }
        }
        
        /// <summary>
        /// 取得対象の情報を元に、カスタムプロパティを更新する
        /// </summary>
        /// <param name="pin">計測器図形を更新する対象のピン</param>
        /// <param name="pressureObject">読み込んだ情報</param>
        /// <param name="readInfos">カスタムプロパティを取得するための情報</param>
		private void PinSettingCustomPropertyForPressure(Pin pin, PressureObject pressureObject, PropertyImportReadInfos readInfos)
	    {
		    // Works like the illuminance overloads, but rebuilds the label list from the first
		    // pressure object on every call, so every object is matched against the first object's
		    // labels.
		    string propertyCategory = null;
		    string propertyItem = null;
		    string readValue = null;
		    List<string> itemList = this.GetPressureItemList();
		    foreach (string item in itemList)
		    {
			    propertyCategory = string.Empty;
			    propertyItem = string.Empty;
			    readValue = string.Empty;
			    if (readInfos.TryGetPropertyCategory(item, ref propertyCategory) &&
			        readInfos.TryGetPropertyItem(item, ref propertyItem))
			    {
				    if (item == pressureObject.DeviceType.Name)
				    {
					    readValue = pressureObject.DeviceType.Value;
				    }
				    if (item == pressureObject.DeviceInspectionTarget.Name)
				    {
					    readValue = pressureObject.DeviceInspectionTarget.Value;
				    }
				    if (item == pressureObject.DeviceMaterial.Name)
				    {
					    readValue = pressureObject.DeviceMaterial.Value;
				    }
				    if (item == pressureObject.DeviceConnectionMethod.Name)
				    {
					    readValue = pressureObject.DeviceConnectionMethod.Value;
				    }
				    if (item == pressureObject.DeviceInspectionDate.Name)
				    {
					    readValue = pressureObject.DeviceInspectionDate.Value;
				    }
				    if (item == pressureObject.DeviceInspectionStartTime.Name)
				    {
					    readValue = pressureObject.DeviceInspectionStartTime.Value;
				    }
				    if (item == pressureObject.DeviceInspectionEndTime.Name)
				    {
					    readValue = pressureObject.DeviceInspectionEndTime.Value;
				    }
				    if (item == pressureObject.DeviceInspectionMethod.Name)
				    {
					    readValue = pressureObject.DeviceInspectionMethod.Value;
				    }
				    if (item == pressureObject.DeviceReferencePressure.Name)
				    {
					    readValue = pressureObject.DeviceReferencePressure.Value;
				    }
				    if (item == pressureObject.DeviceInspectionUser.Name)
				    {
					    readValue = pressureObject.DeviceInspectionUser.Value;
				    }
				    if (item == pressureObject.DeviceInspectionWitness.Name)
				    {
					    readValue = pressureObject.DeviceInspectionWitness.Value;
				    }
				    if (item == pressureObject.DeviceInspectionTestTime.Name)
				    {
					    readValue = pressureObject.DeviceInspectionTestTime.Value;
				    }
				    if (item == pressureObject.DeviceStartPressure.Name)
				    {
					    readValue = pressureObject.DeviceStartPressure.Value;
				    }
				    if (item == pressureObject.DeviceEndPressure.Name)
				    {
					    readValue = pressureObject.DeviceEndPressure.Value;
				    }
				    if (item == pressureObject.DevicePressureData.Name)
				    {
					    readValue = pressureObject.DevicePressureData.Value;
				    }
				    if (item == pressureObject.DeviceInspectionTimeInterval.Name)
				    {
					    readValue = pressureObject.DeviceInspectionTimeInterval.Value;
				    }
				    if (item == pressureObject.DevicePressureDtmLevel.Name)
				    {
					    readValue = pressureObject.DevicePressureDtmLevel.Value;
				    }
				    if (item == pressureObject.DeviceMmkSerialNumber.Name)
				    {
					    readValue = pressureObject.DeviceMmkSerialNumber.Value;
				    }
				    if (item == pressureObject.DeviceMmkHwVersion.Name)
				    {
					    readValue = pressureObject.DeviceMmkHwVersion.Value;
				    }
				    if (item == pressureObject.DeviceMmkSwVersion.Name)
				    {
					    readValue = pressureObject.DeviceMmkSwVersion.Value;
				    }
				    if (item == pressureObject.DeviceMmkManufactureDate.Name)
				    {
					    readValue = pressureObject.DeviceMmkManufactureDate.Value;
				    }
				    if (item == pressureObject.DeviceMmkCalibrationDate.Name)
				    {
					    readValue = pressureObject.DeviceMmkCalibrationDate.Value;
				    }
				    if (item == pressureObject.Comment.Name)
				    {
					    readValue = pressureObject.Comment.Value;
				    }
				    if (item == pressureObject.DispNo.Name)
				    {
					    readValue = pressureObject.DispNo.Value;
				    }
				    if (item == pressureObject.DeviceUseRefrigerant.Name)
				    {
					    readValue = pressureObject.DeviceUseRefrigerant.Value;
				    }
				    if (item == pressureObject.DeviceTestMode.Name)
				    {
					    readValue = pressureObject.DeviceTestMode.Value;
				    }
				    if (item == pressureObject.DeviceTestTime.Name)
				    {
					    readValue = pressureObject.DeviceTestTime.Value;
				    }
				    if (item == pressureObject.DeviceTestTimeDivision.Name)
				    {
					    readValue = pressureObject.DeviceTestTimeDivision.Value;
				    }
				    if (item == pressureObject.DeviceStartTemperature.Name)
				    {
					    readValue = pressureObject.DeviceStartTemperature.Value;
				    }
				    if (item == pressureObject.DeviceEndTemperature.Name)
				    {
					    readValue = pressureObject.DeviceEndTemperature.Value;
				    }
				    if (item == pressureObject.DeviceTemperatureData.Name)
				    {
					    readValue = pressureObject.DeviceTemperatureData.Value;
				    }
				    if (item == pressureObject.DevicePressureLowerLimit.Name)
				    {
					    readValue = pressureObject.DevicePressureLowerLimit.Value;
				    }
				    if (item == pressureObject.DevicePressureUpperLimit.Name)
				    {
					    readValue = pressureObject.DevicePressureUpperLimit.Value;
				    }
				    if (item == pressureObject.DeviceTemperatureCorrectionValue.Name)
				    {
					    readValue = pressureObject.DeviceTemperatureCorrectionValue.Value;
				    }
				    if (item == pressureObject.DeviceCorrectEndPressure.Name)
				    {
					    readValue = pressureObject.DeviceCorrectEndPressure.Value;
				    }
				    // The stored result is turned into a mark: "1" becomes "〇", "0" becomes "×",
				    // and anything else becomes an empty string, matching the OK, NG and None
				    // conditions set in UpdatePressureMarker.
				    if (item == pressureObject.DevicePressureResult.Name)
				    {
					    string resultTrue = "1";
					    if (pressureObject.DevicePressureResult.Value == resultTrue)
					    {
						    readValue = "〇";
					    }
					    else
					    {
						    string resultFalse = "0";
						    if (pressureObject.DevicePressureResult.Value == resultFalse)
						    {
							    readValue = "×";
						    }
						    else
						    {
							    readValue = "";
						    }
					    }
				    }
				    if (item == pressureObject.DeviceNumberOfJoint.Name)
				    {
					    readValue = pressureObject.DeviceNumberOfJoint.Value;
				    }
				    this.UpdateCustomProperty(pin, propertyCategory, propertyItem, readValue);
			    }
		    }
        }
        
        /// <summary>
        /// JSON情報に記録されている指定レイアウト名称から、レイアウトIDを設定する
        /// </summary>
        /// <param name="layoutName">レイアウト名称</param>
        private void SetLayoutID(string layoutName)
        {
		    // 指定レイアウト名がない時、現在のレイアウトIDを設定
			layoutID = (int) base.CurrentLayoutID;
		    // Each layout is compared as "Name(TabGroup)": a layout named "1F" in tab group "Plan"
		    // matches "1F(Plan)". There is no break, so the last match wins. A null or unmatched
		    // name keeps the current layout ID.
		    foreach (Layout checkLayout in base.Layouts.Values)
		    {
			    string settingLayoutName = $"{checkLayout.Name}({checkLayout.TabGroup})";
				// 全てのレイアウト情報を確認して、同じ名称のレイアウトIDを設定
			    if (settingLayoutName == layoutName)
			    {
				    layoutID = (int)checkLayout.ID;
			    }
		    }
        }
        
        /// <summary>
        /// 分類と状態を作成する
        /// </summary>
        private void CreateClassificationAndTab()
	    {
		    // Registers the dialog's classification and tab in the marker infos and writes them
		    // back. This must run before any marker is filed under infos[classification, tab].
		    MarkerManagement markerManagement = base.GetMarkerManagementEntity();
		    MarkerManagementInfos infos = markerManagement.Infos;
		    // 現在の図面マーカー設定情報に分類を追加
		    infos.AddClassification(this.classification);
		    // 状態を追加
		    string nowTab = this.tab;
		    infos[this.classification].AddTab(nowTab);
		    // 設定変更を実体に通知
		    markerManagement.Infos = infos;
	    }

        /// <summary>
        /// 測定値（数値）の測定ポイントに番号のピン図形を配置し紐づけを行う
        /// </summary>
        /// <param name="marker">ピン図形を配置する測定ポイントの図面マーカー</param>
        /// <param name="point">配置する測定点</param>
        /// <param name="isVisibleMarkerNo">番号を表示するかのフラグ</param>
        private Pin CreatePin(ValleLia.Entities.Drawing.Marker marker, Point point, bool isVisibleMarkerNo)
        {
		    // The pin is created first so its ID exists for the "MarkerToPin(<id>)" linkage name,
		    // for example pin 17 gives "MarkerToPin(17)". The pin and the marker are then linked
		    // in both directions.
		    Pin pin = (Pin)this.CreateEntity(typeof(Pin));
		    // 現在のレイアウトタブとビューポートを設定する（ペーパー空間設定）
		    pin.SetCommonMode(base.CurrentLayout, base.CurrentViewport, ModelMode.Any);
		    // The key names a layer by group, category and base name, separated by backslashes.
		    // GetShapeLayerID looks it up or creates it.
		    pin.LayerID = this.GetShapeLayerID("図形\\図面マーカー\\図面マーカー(ピン)");
		    pin.BasePoint = point;
		    pin.HeightFromZero = point.Z;
		    pin.IsVisibleMarkerNo = isVisibleMarkerNo;
		    pin.AddLinkageItem("Marker", marker);
		    string pinToMarkerKeyName = string.Format("MarkerToPin({0})", pin.ID);
		    marker.AddLinkageItem(pinToMarkerKeyName, pin);
            // 図形は図面マーカーとリンクしているけれど、図面マーカーにある情報は図形側へ通知しないといけないので、図面マーカー側から状態変化を通知する
            marker.NotifyPinOfConditionChanged();
            return pin;
		}
		
        /// <summary>
        /// 図形レイヤグループからレイヤの設定を取得する
        /// </summary>
        /// <param name="layerkey">設定情報を含むレイヤのキー</param>
        /// <returns>レイヤID</returns>
        /// <remarks>
        /// レイヤキーは次のような3階層構造を含む文字列とする。
        ///  ・１階層目 - レイヤグループ名
        ///  ・２階層目 - カテゴリ名
        ///  ・３階層目 - レイヤの基本名称
        /// </remarks>
        private uint GetShapeLayerID(string layerkey)
        {
	        // A key with fewer than three parts returns layer ID 0 without any lookup.
	        string[] nameList = layerkey.Split(new char[]{ '\\' });
            if (nameList.Length < 3)
            {
                return 0;
            }
	        string groupName = nameList[0];
	        string category = nameList[1];
	        string name = nameList[2];
	        // The layer's initial settings come from the application layer table for the current
	        // Settings. A layer that already exists with a nonzero ID is reused.
	        LayersInitialInfoItem initInfo = Application.LayersInitialInfo.FindLayerInitialItem(groupName, category, name, base.Settings);
	        ValleLia.Entities.Drawing.Layer layer = base.FindLayerEntity(initInfo.Name);
	        uint layerID;
	        if (layer != null)
	        {
		        layerID = layer.ID;
		        if (layerID != 0U)
		        {
			        return layerID;
		        }
	        }
	        ValleLia.Drawing.Layer.LayerCategory layerCategory;
	        // The category text picks the layer category. Empty or "汎用" gives General, "建築" gives
	        // Architecture, and any other category gives Facility.
	        if (!string.IsNullOrEmpty(initInfo.Category) && !(initInfo.Category == "汎用"))
	        {
		        if (!(initInfo.Category == "建築"))
		        {
			        layerCategory = ValleLia.Drawing.Layer.LayerCategory.Facility;
		        }
		        else
		        {
			        layerCategory = ValleLia.Drawing.Layer.LayerCategory.Architecture;
		        }
	        }
	        else
	        {
		        layerCategory = ValleLia.Drawing.Layer.LayerCategory.General;
	        }
	        // The layer is requested with every pen and colour attribute from the initial
	        // settings, and its ID is returned.
	        layerID = base.GetLayerID(layerCategory, initInfo.Name, initInfo.GroupNames, initInfo.PenColor, initInfo.PenWidth,
		        initInfo.PenPattern, initInfo.SinglePenWidth, initInfo.SinglePenPattern, initInfo.CGColor, "", initInfo.UseNotSearchColor, initInfo.NotSearchColor);
	        return layerID;
        }

        /// <summary>
        /// カスタムプロパティを更新する
        /// </summary>
        /// <param name="pin">情報を反映する図面マーカーと紐づけられている計測器ピン</param>
        /// <param name="propertyCategory">項目の分類</param>
        /// <param name="propertyName">項目の名称</param>
        /// <param name="readValue">読み込んだ項目値</param>
        /// <returns>カスタムプロパティ更新可否</returns>
        private bool UpdateCustomProperty(Pin pin, string propertyCategory, string propertyName, string readValue)
        {
		    // カスタムプロパティ設定情報を取得
		    ValleLia.Entities.Drawing.CustomPropertySettings entity = base.GetCustomPropertySettingsEntity();
		    // Gets the text custom property for the category and name, creating it when missing.
		    // It returns false when a property with that name exists but is not a text property,
		    // or when the pin's entity type has no EntityInfo.
		    ValleLia.Tools.CustomPropertySettings customPropertySettings = entity.GetCustomPropertySettings();
		    
            CustomTextPropertySetting textPropSetting;
		    // カスタムプロパティ設定情報にJSONに記録されている情報分類、情報名称のカスタムプロパティを取得する
		    if (customPropertySettings.Contains(propertyCategory, propertyName))
		    {
			    // あれば取得する
			    textPropSetting = customPropertySettings.Find(propertyCategory, propertyName) as CustomTextPropertySetting;
			    if (textPropSetting == null)
			    {
				    return false;
			    }
		    }
		    else
		    {
			    // なければ作る
			    textPropSetting = new CustomTextPropertySetting();
			    textPropSetting.SetPropertyName(propertyCategory, propertyName);
			    customPropertySettings.Add(textPropSetting);
		    }
		    
		    // カスタムプロパティのパラメーター文字列を取得
		    string readParameter = CustomPropertySetting.ToParameter(propertyCategory, propertyName);
		    // ピンの型名を取得
		    EntityInfo entityInfo = Application.EntityInfos[pin.EntityType];
		    if (entityInfo == null)
		    {
			    return false;
		    }
		    // ピンの型がカスタムプロパティ設定の対象に存在していない場合、対象に追加する
		    if (!textPropSetting.TargetList.Contains(entityInfo.FullKey))
		    {
			    textPropSetting.TargetList.Add(entityInfo.FullKey);
			    // カスタムプロパティ設定情報を更新
			    entity.SetCustomPropertySettings(customPropertySettings);
		    }
		    // The pin's entity type is added to the setting's target list first, saving the
		    // settings only when that list changes. Only then is the value written onto the pin.
		    pin.SetParameter(readParameter, readValue);
		    return true;
	    }

	    /// <summary>
        /// JSON情報を読み込むためのメソッド
        /// </summary>
        /// <typeparam name="T">型パラメーター</typeparam>
        /// <param name="fileName">ファイル名</param>
        /// <returns>ファイル情報</returns>
        private static T ReadJSON<T>(string fileName) where T : class
        {
            // Opens the file read-only and deserializes it with DataContractJsonSerializer. JSON
            // members missing from the file leave their properties null, and members not in the
            // contract are ignored. Exceptions pass up to OnStart's catch, and the finally block
            // still disposes the stream.
            Stream stream = null;
            T result;
            try
            {
                stream = File.Open(fileName, FileMode.Open, FileAccess.Read);
                result = (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// 読込時の確認
        /// JSONファイルの情報確認
        /// </summary>
        /// <returns>JSONファイルから情報が取れたかどうか</returns>
	    private bool TryGetJSONInfo(string fileName)
	    {
		    // JSONファイルの情報確認
		    bool result = false;
		    // Reading the file as the base JSONInfo ignores "Objects", so one cheap pass gets Meta
		    // for either file type. A missing Meta throws NullReferenceException below, which
		    // OnStart reports as a read failure.
		    JSONInfo info = ReadJSON<JSONInfo>(fileName);
		    if (info != null)
		    {
			    result = true;
			    // 測定種別を設定
			    string illuminance = "Illuminance";
			    // Only the exact strings "Illuminance" and "Pressure" select a path. Any other
			    // type returns true with the type set to None, and OnStart then rejects the file.
			    if (info.Meta.Type == illuminance)
			    {
				    this.importType = DordeNoImportDialog.DordeNoImportType.Illuminance;
			    }
			    else
			    {
				    string pressure = "Pressure";
				    if (info.Meta.Type == pressure)
				    {
					    this.importType = DordeNoImportDialog.DordeNoImportType.Pressure;
				    }
				    else
				    {
					    this.importType = DordeNoImportDialog.DordeNoImportType.None;
				    }
			    }
			    
			    // レイアウト名称からレイアウトIDを設定
			    this.SetLayoutID(info.Meta.LayoutName);
		    }

		    // True only means the file deserialized to a non-null object. The type check happens
		    // in OnStart.
		    return result;
	    }
	    
        /// <summary>
        /// コマンド起動時の処理
        /// </summary>
        /// <param name="cmd">コマンド（使わないが、引数としては受け取る）</param>
        /// <param name="args">引数情報</param>
        /// <returns>初期化成功フラグ</returns>
        /// <remarks>
        /// パラメータ: args[0]= コマンド名
        ///             args[1]= ファイル名
        /// </remarks> 
		public override bool OnInitialize(string[] cmd , string[] args , SelectEntity selectEntity)
		{
			//Format: Drawing.ImportDordeNoJSON|FileName
			
			fileName = args[1];
			//エンティティ選択はないので選択をクリアする
			selectEntity.Clear();
            // Always succeeds. The path from args[1] is not checked here; a missing or unreadable
            // file first fails when OnStart opens it.
            return true;
		}

        /// <summary>
        /// コマンド開始処理
        /// </summary>
        public override void OnStart()
        {
			// Every problem, from a bad file to a missing JSON member, ends in one of the messages
			// below, and the command is ended on each way out.
			List<string> itemList = new List<string>();
            try
            {
	            // 読込時の確認（JSONファイルの情報確認）
	            if (!TryGetJSONInfo(this.fileName))
	            {
		            MessageBox.ShowError("読み込み可能な情報が存在しません。", "SPIDER+からの読み込み");
		            base.CommandEnd();
		            return;
	            }
	            // The type was set as a side effect of TryGetJSONInfo; each branch below then
	            // rereads the whole file as its own typed class.
	            DordeNoImportDialog.DordeNoImportType importType = this.importType;
	            // 照度測定
	            if (importType == DordeNoImportDialog.DordeNoImportType.Illuminance)
	            {
		            // JSONファイル読み込み
		            this.illuminance = ReadJSON<Illuminance>(this.fileName);
		            // 照度測定情報の属性一覧取得
		            itemList = this.GetIlluminancesItemList();
		            // ポイント情報の属性一覧取得
		            itemList.AddRange(this.GetPointDataItemList());
		            // 情報がない場合、装置は作らない
		            if (itemList == null)
		            {
			            // This message appears only when the combined label list is null.
			            MessageBox.ShowError("読み込み可能な測定結果が存在しません。", "SPIDER+からの読み込み");
			            base.CommandEnd();
			            return;
		            }
		            // 照度測定の一覧を取得
		            this.ImportIlluminances(itemList);
	            }
	            // 気密測定
	            else if (importType == DordeNoImportDialog.DordeNoImportType.Pressure)
	            {
		            // JSONファイル読み込み
		            this.pressure = ReadJSON<Pressure>(this.fileName);
		            // 気密測定情報の属性一覧取得
		            itemList = this.GetPressureItemList();
		            // 情報がない場合、装置は作らない
		            if (itemList == null)
		            {
			            // GetPressureItemList returns null when the first object slot is null, and
			            // then nothing is imported.
			            MessageBox.ShowError("読み込み可能な試験結果が存在しません。", "SPIDER+からの読み込み");
			            base.CommandEnd();
			            return;
		            }

		            // 気密測定の一覧を取得
		            this.ImportPressure(itemList);
	            }
	            else
	            {
		            // 読込時の確認（想定外の測定種別）
		            MessageBox.ShowError("ファイル種別が未対応です。", "SPIDER+からの読み込み");
		            // Reached when Meta.Type was neither "Illuminance" nor "Pressure".
		            base.CommandEnd();
		            return;
	            }
            }
            catch (Exception ex)
            {
                // Any exception during reading, the dialogs or marker changes lands here, with the
                // exception's message added in parentheses.
                MessageBox.ShowError("ファイルの読み込みに失敗しました。" + "\n" + $"({ex.Message})", "SPIDER+からの読み込み");
                base.CommandEnd();
                return;
            }
            // Reached after either import finishes, including a cancelled dialog.
            base.CommandEnd();
        	}

        /// <summary>
        /// 終了処理。ここでは何もする必要がない。
        /// </summary>
        public override void OnEnd()
        {
        }
    }
}
