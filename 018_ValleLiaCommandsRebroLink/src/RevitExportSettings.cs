/*
 * Holds the export options, loads and saves them through the application-wide Parameters store
 * under keys prefixed "Cmd.RebroLink.RevitExportSettings.", and answers floor-name and debug
 * questions during export. AcquireParameters fills the fields and the private debug store from
 * Parameters, and UpdateParameters writes them back through UpdateDebugParameters, so the expected
 * order is construct, acquire, edit, then update. The target-entity methods are empty hooks here
 * that subclasses override to expose per-category switches. The floor-height setting taken at
 * construction is kept privately and reached only through GetFloorHeightSetting.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
    public class RevitExportSettings
    {
        /// <summary>
        /// Fixed at 1029 in this class; virtual so a subclass can report a different value.
        /// </summary>
        public virtual int FileFormatVersion
        {
            get{ return 1029; }
        }

        /// <summary>
        /// Chooses which data the export covers; saved through Parameters as an enum and read back
        /// with ModelAll as the default.
        /// </summary>
        public enum SelectTypes
        {
            ModelAll = 0,         //モデル全体
            Floor = 1,            //しきり
            Viewport = 2,         //ビューポート
            SelectEntity = 3      //選択データ
        }

        //ファイル名
        public string FileName;

        //外部しきり
        public bool EnableExternal;
        //外部しきり高さ名称辞書
        Dictionary<uint, Dictionary<string, string>> externalFloorHeightNameDictionary;

        //CGRGBカラーモード
        public bool EnableCGColor;

        //分割レベル
        public int DivideLevel;

        //マイクロ面を保存する
        public bool EnableSaveMicroFace;

        //デバッグメニュー
        public bool DebugMode;

        //対象データタイプ
        public SelectTypes SelectType;

        //ビューポート
        public Viewport SelectViewport;

        //しきり
        public StringCollection SelectFloorNames;

        //選択データ
        public SelectEntity SelectEntity;

        //しきりビューポート一覧
        public List<Viewport> Viewports;

        //しきり高さ計算機
        FloorHeightSetting floorHeightSetting;

        /// <summary>
        /// Creates empty viewport and floor-name collections and an empty debug store, so these
        /// fields are usable before AcquireParameters runs; the floor-height setting kept here is
        /// the result of Clone() on the command's setting, not the command's instance itself.
        /// </summary>
        public RevitExportSettings(Command command)
        {
            Viewports = new List<Viewport>();
            SelectFloorNames = new StringCollection();

            debugSettings = new SettingsProvider();
            externalFloorHeightNameDictionary = new Dictionary<uint, Dictionary<string, string>>();
            floorHeightSetting = command.FloorHeightSetting.Clone();
        }

        /// <summary>
        /// パラメータを取得
        /// </summary>
        public virtual void AcquireParameters()
        {
            string baseParameterName = "Cmd.RebroLink.RevitExportSettings.";

            //対象データタイプ
            string parameterName = baseParameterName + "SelectType";
            // Each Get call passes the default used when the key is not stored yet: ModelAll,
            // external floors on, divide level 3, debug menu off.
            SelectType = Parameters.GetEnum<SelectTypes>(parameterName, SelectTypes.ModelAll);
            //外部しきり
            parameterName = baseParameterName + "EnableExternal";
            EnableExternal = Parameters.GetBoolean(parameterName, true);
            //分割レベル
            parameterName = baseParameterName + "DivideLevel";
            DivideLevel = Parameters.GetInt32(parameterName, 3);
            //デバッグメニュー
            parameterName = baseParameterName + "DebugMode";
            DebugMode = Parameters.GetBoolean(parameterName, false);

            // Debug options pass through the dialog type as a go-between: read from Parameters
            // under the Debug prefix, then written into debugSettings with no prefix, so the Debug
            // properties below can look them up by bare names such as "Enable3DGeneral".
            RevitExportSettingsDebugDialog debugParameters = new RevitExportSettingsDebugDialog();
            string baseParameterNameDebug = "Cmd.RebroLink.RevitExportSettings.Debug";
            debugParameters.AcquireParameters(baseParameterNameDebug, Parameters);
            debugParameters.UpdateParameters("", debugSettings);
        }

        /// <summary>
        /// パラメータを記録
        /// </summary>
        public virtual void UpdateParameters()
        {
            string baseParameterName = "Cmd.RebroLink.RevitExportSettings.";

            //対象データタイプ
            string parameterName = baseParameterName + "SelectType";
            Parameters.SetValue(parameterName, SelectType);

            //外部しきり
            parameterName = baseParameterName + "EnableExternal";
            Parameters.set_Boolean(parameterName, EnableExternal);
            //分割レベル
            parameterName = baseParameterName + "DivideLevel";
            Parameters.set_Int32(parameterName, DivideLevel);

            // Also writes DebugMode and the debug store, so one UpdateParameters call saves every
            // value that AcquireParameters loaded.
            UpdateDebugParameters();
        }

        /// <summary>
        /// デバッグタブのパラメータを記録
        /// </summary>
        public virtual void UpdateDebugParameters()
        {
            string baseParameterName = "Cmd.RebroLink.RevitExportSettings.";
            //デバッグメニュー
            string parameterName = baseParameterName + "DebugMode";
            Parameters.set_Boolean(parameterName, DebugMode);

            //デバッグ設定の保存
            RevitExportSettingsDebugDialog debugParameters = new RevitExportSettingsDebugDialog();
            // Reverses the transfer in AcquireParameters: read from debugSettings with no prefix,
            // then write under the Debug prefix, so values changed in the store since loading are
            // saved.
            debugParameters.AcquireParameters("", debugSettings);
            string baseParameterNameDebug = "Cmd.RebroLink.RevitExportSettings.Debug";
            debugParameters.UpdateParameters(baseParameterNameDebug, Parameters);
        }

        /// <summary>
        /// 対象エンティティのチェックボックスリストを取得
        /// </summary>
        /// <param name="rowCount">項目数</param>
        /// <returns> value : タグリスト</returns>
        public virtual List<Tuple<string, string,bool>> GetTargetEntityCheckBoxies(ref int rowCount)
        {
            // No checkboxes in the base version and rowCount is left as passed; subclasses supply
            // the list.
            return new List<Tuple<string, string,bool>>();
        }

        /// <summary>
        /// 対象エンティティにチェックマークを付ける
        /// </summary>
        /// <returns> key : 要素名，value : チェック有無</returns>
        public virtual Dictionary<string, bool> GetTargetEntityTypes()
        {
            // Empty here, so a caller sees no categories unless a subclass overrides this.
            return new Dictionary<string, bool>();
        }

        /// <summary>
        /// チェックしたエンティティ
        /// </summary>
        /// <param name="targetEntityTypes">チェック有無</param>
        public virtual void SetTargetEntityTypes(Dictionary<string, bool> targetEntityTypes)
        {

        }

        //書き出しデータの
        public string GetExportEntityBaseFloorName(DbEntity entity)
        {

            //データに保存された情報からしきり名称を特定する
            string	floorName ="";
            string	buffer ="";
            //しきり名称
            floorName = buffer;
            // A stored, non-empty BaseFloorName wins; only when it is missing or empty is the name
            // derived from height.
            if (entity.GetParameter("BaseFloorName", ref buffer)) 
            {
                floorName = buffer;
            }
            //高さ
            double	height =0, reviceZ = 0;
            if (string.IsNullOrEmpty(floorName))
            {
                // When BasePoint is missing, height stays 0 and the entity is resolved as if it
                // sat at Z = 0; with a BasePoint whose Z is 3500, 3500 is passed to the lookup
                // instead.
                if (entity.GetParameter("BasePoint", ref buffer))
                {
                    Point pt = Point.Parse(buffer);

                    height = pt.Z;
                }

                // Uses the entity's own FloorHeightSetting, not the one held by this object; the
                // corrected height returned in reviceZ is discarded and only the floor name is
                // returned.
                entity.FloorHeightSetting.GetReviceHeight(height, ref floorName, ref reviceZ);
            }

            return	floorName;
        }

        public FloorHeightSetting GetFloorHeightSetting()
        {
            // Returns a new Clone() on each call rather than the stored instance.
            return floorHeightSetting.Clone();
        }

        //デバッグメニュー内データ
        SettingsProvider debugSettings;
        /// <summary>
        /// True only when DebugMode is on and the stored flag is set, so switching DebugMode off
        /// disables both debug flags here without clearing the store.
        /// </summary>
        public bool DebugEnable3DGeneral
        {
            get
            {
                return DebugMode && debugSettings.GetBoolean("Enable3DGeneral", false);
            }
        }

        public bool DebugCreateFaceEdgeLines
        {
            get
            {
                return DebugMode && debugSettings.GetBoolean("CreateFaceEdgeLines", false);
            }
        }

        /// <summary>
        /// Returns the store object itself; changes made through it are what the next
        /// UpdateDebugParameters writes to Parameters.
        /// </summary>
        public SettingsProvider DebugSettings
        {
            get { return debugSettings; }
        }

        //管材・配管機器を一つのがパーツオブジェクトにまとめて出力する
        public virtual bool EnablePartsInstance
        {
            // Always true in this class; virtual so a subclass can change it.
            get{ return true;}
        }
    }
}
