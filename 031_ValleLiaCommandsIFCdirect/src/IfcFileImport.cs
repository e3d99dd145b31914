/*
 * Imports an IFC model. Open optionally unpacks an .ifczip, rewrites the IFC text into a temporary
 * Shift_JIS copy with its backslash escapes replaced by GetReplaceString, detects the schema from
 * the FILE_SCHEMA line, and opens the copy through Module1.sdaiOpenModelBN, keeping the returned
 * handle in hModel. SetImportSettings then runs a fixed sequence of extraction steps on that
 * handle, and these steps read and write the shared importSettings object. GetIfcInformation and
 * CreatePropertySet turn entities and their property sets into values for callers, and the
 * per-schema entity-ID tables map IFC class names to category strings. Close deletes the temporary
 * copy, closes the model handle and removes old temporary .ifc files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;

using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.IFCdirect
{
    /// <summary>
    /// IFCファイル関係の管理クラス.
    /// </summary>
    public partial class IfcFileImport
    {
        /// <summary>
        /// Current processes data model read file (from function sdaiOpenModelBN)
        /// </summary>
        private long hModel = 0;

        /// <summary>
        /// 解析用の IFC ファイルのパス。
        /// 指定の IFC ファイル (.ifc) を Shift_JIS で読み込み、置換処理を行った一時ファイルとして保存する。
        /// .ifczipファイルの場合、.ifcに展開した後、上記の処理を行う。
        /// </summary>
        private string fileName;

        /// <summary>
        /// Settings object that every step shares. Open writes FileName and IfcSchemaVersion into
        /// it, SetImportSettings stores entity tables and floor data in it, and GetIfcInformation
        /// reads type and property data back from it. Open dereferences it before any other check,
        /// so it must not be null.
        /// </summary>
        ImportSettings importSettings = null;

        /// <summary>
        /// Only stores the settings. No file is opened until the static Open is called with this
        /// instance.
        /// </summary>
        public IfcFileImport(ImportSettings settings)
        {
            importSettings = settings;
        }

        /// <summary>
        /// Returns the same settings object, so callers see whatever Open and SetImportSettings
        /// wrote into it.
        /// </summary>
        public ImportSettings IfcImportSettings
        {
            get
            {
                return importSettings;
            }
        }

        /// <summary>
        /// 指定の IFC ファイルを開き <see cref="IfcFileImport"/> を設定する
        /// </summary>
        /// <param name="file">IFC ファイルのパス</param>
        /// <param name="ifcFile">IFCファイルクラス</param>
        /// <returns>
        /// 正常に開くことができた場合は<c>true</c>.
        /// 異常時は、エラーメッセージを表示し <c>false</c>. 
        /// </returns>
        /// <remarks>
        /// ファイルIOの処理は、<c>SJIS</c> のテキストファイルを一時フォルダに <c>read</c>/<c>write</c> で行い、
        /// エスケープ文字列の置換処理を行った後、モデルを開く。
        /// </remarks>
        public static unsafe bool Open(string file, ref IfcFileImport ifcFile, ref string ifcZipExpandDir, ref string rebroScriptFileName)
        {
            string nextLine;
            string parseLine;


            string ifcFileName = null;

            // A null or empty path returns false at once, before ifcFile is touched. For any other
            // path, ifcFile must already hold non-null settings, because FileName is written into
            // them next.
            if (string.IsNullOrEmpty(file))
            {
                return false;
            }

            // The settings keep the path the user chose, even for an .ifczip, while ifcFileName
            // may be redirected below to the extracted .ifc.
            ifcFile.importSettings.FileName = file;
            ifcFileName = file;


            // The extension test ignores case, so '.IFCZIP' also takes this branch. DecompressFile
            // points ifcFileName at an extracted .ifc and returns the extraction folder and any
            // RebroScript file through the ref parameters.
            if (string.Compare(Path.GetExtension(file), ".ifczip", true) == 0)
            {
                //zipを解凍

                if (DecompressFile(file, ref ifcFileName, ref ifcZipExpandDir, ref rebroScriptFileName) == false)
                {
                    return false;
                }
            }


            // A missing file returns false silently, with no message shown and no progress bar
            // started.
            if (File.Exists(ifcFileName) == false)
            {
                return false;
            }


            {
                // The progress range is the file's length in bytes, but the loop below advances
                // the bar by character counts, so the bar shows an estimate rather than an exact
                // position.
                Application.ProgressBar.Start(false, "解析中", 0, (int)new FileInfo(ifcFileName).Length, 1, 1000);

                // sw times the whole parse for the debug log. sw1, declared below, is the writer
                // for the temporary copy.
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // Both streams are declared outside the try so the catch can close whichever one
                // was open when an exception occurred.
                StreamReader sr = null;
                StreamWriter sw1 = null;
                {

                    try
                    {
                        bool useOriginalFile = false;

                        // When debug mode and the 'Ifcデバッグ' flag are on, a file whose name
                        // contains '___' is opened as it is, with no rewrite. Close applies the
                        // same test, so it never deletes that file.
                        if (Application.Debug && Application.get_Debug("Ifcデバッグ"))
                        {
                            //Ifcデバッグは置き換えないファイルで処理を行う。
                            if (ifcFileName.IndexOf("___") >= 0)
                            {
                                ifcFile.fileName = ifcFileName;
                                useOriginalFile = true;
                            }
                        }

                        if (useOriginalFile == false)
                        {
                            // Code page 932 is used for both reading and writing, so every
                            // character passes through unchanged except for the escape
                            // replacements.
                            Encoding encoding = Encoding.GetEncoding(932);
                            sr = new System.IO.StreamReader(ifcFileName, encoding);

                            // Each import writes to a new GUID-named .ifc in the temporary folder.
                            // Close deletes this copy, and copies left behind by earlier runs are
                            // removed there once they are more than ten days old.
                            ifcFile.fileName = Application.Directories.Temporary + GUID.NewID + ".ifc";
                            sw1 = new System.IO.StreamWriter(ifcFile.fileName, false, encoding);

                            nextLine = "";
                            int filePosition = 0;
                            parseLine = ""; //複数行のIFC行(;まで続く)を結合する。

                            // Lines are read until ReadLine returns null. That last pass, with
                            // nextLine null, flushes whatever is still buffered in parseLine
                            // before the loop breaks.
                            while (true)
                            {
                                nextLine = sr.ReadLine();
                                if (nextLine == null)
                                {
                                    //最後は繋がった行を処理する
                                }
                                else
                                {
                                    //IFCSchemaを決定する
                                    if (nextLine.StartsWith("FILE_SCHEMA"))
                                    {
                                        if (nextLine.Contains("'IFC2X3'"))
                                        {
                                            ifcFile.importSettings.IfcSchemaVersion = IfcSchemaVersionInfo.Versions.Ifc2X3;
                                        }
                                        else
                                        {
                                            ifcFile.importSettings.IfcSchemaVersion = IfcSchemaVersionInfo.Versions.Ifc4;
                                        }
                                    }

                                    // The +1 counts the line break that ReadLine removed. The
                                    // product is computed as a long, so 1,000,000 characters read
                                    // sets the bar to 750,000 without int overflow on large files.
                                    filePosition += nextLine.Length + 1;
                                    Application.ProgressBar.Set((int)(filePosition * 3L / 4));

                                    //各行を繋げる
                                    parseLine += nextLine;
                                }

                                //;で終わり、結合した文字列が600文字を超えた時点で置換して書き出す。
                                if (nextLine == null || (nextLine.EndsWith(";") && parseLine.Length > 600))
                                {
                                    // Chunks are flushed only at the end of a statement, so a
                                    // statement split over several physical lines reaches
                                    // GetReplaceString whole. The 600-character threshold lets
                                    // several short statements go through in one call. Lines are
                                    // joined with no separator and Write adds none, so the
                                    // temporary file contains no line breaks.
                                    parseLine = GetReplaceString(parseLine);
                                    sw1.Write(parseLine);
                                    parseLine = "";
                                }

                                if (nextLine == null)
                                {
                                    break;
                                }
                            }

                            // On success the streams are closed and set to null, so the catch
                            // block has nothing left to close.
                            sr.Close();
                            sw1.Close();
                            sr?.Dispose();
                            sw1?.Dispose();

                            sr = null;
                            sw1 = null;
                        }

                        // Both paths are converted to unmanaged ANSI strings because
                        // sdaiOpenModelBN takes sbyte pointers; this is why Open carries the
                        // unsafe modifier. The buffers are released right after the call returns.
                        IntPtr bufferPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(ifcFile.fileName);
                        IntPtr schemaPtr;
                        {
                            // The schema definition file is taken from
                            // Application.Directories.Files. IFC4_ADD2_TC1.exp is the default, and
                            // IFC2X3_TC1.exp replaces it only for the Ifc2X3 setting, so Ifc4
                            // files and every other schema use the IFC4 definition.
                            string exp = "IFC4_ADD2_TC1.exp";
                            schemaPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Application.Directories.Files + exp);

                            if (ifcFile.importSettings.IfcSchemaVersion == IfcSchemaVersionInfo.Versions.Ifc2X3)
                            {
                                exp = "IFC2X3_TC1.exp";
                                schemaPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(Application.Directories.Files + exp);
                            }
                        }

                        // The handle returned here is the one every later Module1 call and every
                        // model-level IfcEntity receives. A value of 0 or less makes Open return
                        // false.
                        ifcFile.hModel = Module1.sdaiOpenModelBN(0, (sbyte*)bufferPtr.ToPointer(), (sbyte*)schemaPtr.ToPointer());

                        System.Runtime.InteropServices.Marshal.FreeHGlobal(bufferPtr);
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(schemaPtr);
                    }
                    catch (Exception ex)
                    {
                        // Any exception while reading, writing or opening is reported to the user.
                        // hModel keeps its earlier value, normally 0, so Open returns false.
                        Application.MessageBox.ShowError("IFCファイルの読み込みに失敗しました。\n※" + ex.Message, "IFC");

                        if (sr != null)
                        {
                            sr.Close();
                            sr.Dispose();

                        }

                        if (sw1 != null)
                        {
                            sw1.Close();
                            sw1.Dispose();


                        }

                    }
                }

                // Timing, the debug log entry and progress shutdown run on both the success and
                // failure paths, because the catch does not return.
                sw.Stop();

                double time = sw.Elapsed.TotalSeconds;
                Application.Message.Debug("Ifcデバッグ", "経過時間 IFC解析\t\t" + time.ToString("0.00"));
                Application.ProgressBar.End();
            }
            // Success depends only on the handle. A file that was rewritten but then rejected by
            // the model open still returns false.
            return ifcFile.hModel > 0;
        }


        /// <summary>
        /// Overload for callers that do not need the RebroScript path; the path that is found is
        /// discarded.
        /// </summary>
        public static bool Open(string file, ref IfcFileImport ifcFile, ref string ifcZipExpandDir)
        {
            string rebroScriptFileName = null;
            return Open(file, ref ifcFile, ref ifcZipExpandDir, ref rebroScriptFileName);
        }
        /// <summary>
        /// IFC形式の.ifczipファイルを指定のディレクトリに解凍する。
        /// </summary>
        /// <param name="file">.ifczipファイル名</param>
        /// <param name="ifcFileName">.ifcファイル名</param>
        /// <param name="rebroScriptFileName">.rebroScriptファイル名</param>
        /// <returns>真偽地</returns>
        public static bool DecompressFile(string file, ref string ifcFileName, ref string ifcZipExpandDir, ref string rebroScriptFileName)
        {
            //一時ファイル
            ifcZipExpandDir = Application.Temporary.CreateFolder();

            // The extraction folder is created before the try and returned through ifcZipExpandDir
            // even when extraction fails, so the caller still receives it.
            try
            {
                Application.Zip.Decompress(file, ifcZipExpandDir, null, "IFCZIPを展開中", 0, 100);

                // Only the top folder is searched, and only the first file each enumeration
                // returns is used, in whatever order the file system lists them. If no .ifc is
                // found, ifcFileName keeps the value the caller passed in; rebroScriptFileName
                // likewise stays unchanged when there is no RebroScript.
                foreach (var filePath in Directory.EnumerateFiles(ifcZipExpandDir, "*.ifc"))
                {
                    ifcFileName = filePath;
                    break;
                }

                foreach (var filePath in Directory.EnumerateFiles(ifcZipExpandDir, "*.RebroScript"))
                {
                    rebroScriptFileName = filePath;
                    break;
                }
            }
            catch (Exception)
            {
                // Any failure during extraction or enumeration returns false without a message,
                // and Open then returns false as well.
                return false;
            }

            return true;
        }

        /// <summary>
        /// インポート時の各種設定
        /// </summary>
        /// <param name="ifcFile"></param>
        public static void SetImportSettings(IfcFileImport ifcFile, FloorHeightSetting floorSetting, StringCollection usedFloorNames, ref IfcEntities ifcEntities, ref IfcRelVoids ifcRelVoids)
        {
            // One stopwatch is reused through Restart to time single steps for the 'Ifcデバッグ' debug
            // log.
            Stopwatch sw = new Stopwatch();

            // The order of these calls matters. GetEntityIDs reads
            // importSettings.IfcSchemaVersion, which Open set from the FILE_SCHEMA line, so a
            // successful Open must come first.
            ifcFile.GetPsetVersion();

            ifcFile.GetEntityIDs();

            ifcFile.GetApplication();

            //抽出対象の一覧作成
            sw.Restart();

            // ifcEntities goes back to the caller through the ref parameter. refP21IDs is filled
            // by GetEntities and passed on later to GetLayers.
            ifcEntities = new IfcEntities();
            DictionarIDs refP21IDs = new DictionarIDs();
            ifcFile.GetEntities(ifcEntities, refP21IDs);
            sw.Stop();
            double time = sw.Elapsed.TotalSeconds;
            Application.Message.Debug("Ifcデバッグ", "経過時間 IFC解析 ifcFile->GetEntities()\t\t" + time.ToString("0.00"));

            //---------　抽出した一覧を列挙

            Dictionary<string, IfcEntity> ifcEntityDictionary = new Dictionary<string, IfcEntity>();
            // Entities are indexed by P21ID. If two share an ID, the later one replaces the
            // earlier in this lookup, while both stay in ifcEntities.
            foreach (IfcEntity ifcEntity in ifcEntities)
            {
                ifcEntityDictionary[ifcEntity.P21ID] = ifcEntity;
            }

            // The parent, opening, floor-height and layer steps all receive this lookup, so they
            // see only the entities that GetEntities collected.
            ifcFile.GetParentEntities(ifcEntityDictionary);

            // Opening情報

            IfcRelVoids ifcRelVoids1 = new IfcRelVoids();
            // The caller's ref gets the same object that SetOpening fills next.
            ifcRelVoids = ifcRelVoids1;
            ifcFile.SetOpening(ifcEntityDictionary, ifcRelVoids1);

            ifcFile.GetUnitConvert();

            //----- フロアの高さ

            sw.Restart();
            // Floor settings and floor names are stored before GetFloorHeight runs, because that
            // step passes importSettings into the IfcEntity it builds.
            ifcFile.importSettings.FloorHeightPlan = floorSetting;
            ifcFile.importSettings.UseFloorNames = usedFloorNames;
            ifcFile.GetFloorHeight(ifcEntityDictionary);
            sw.Stop();
            time = sw.Elapsed.TotalSeconds;
            Application.Message.Debug("Ifcデバッグ", "経過時間 IFC解析 ifcFile->GetFloorHeight()\t\t" + time.ToString("0.00"));

            //------- 座標系
            ifcFile.GetSitePlacement();


            //--- レイヤー情報

            sw.Restart();
            // GetLayers is the only step besides GetEntities that receives refP21IDs.
            ifcFile.GetLayers(ifcEntityDictionary, refP21IDs);
            sw.Stop();
            time = sw.Elapsed.TotalSeconds;
            Application.Message.Debug("Ifcデバッグ", "経過時間 IFC解析 ifcFile->GetLayers()\t\t" + time.ToString("0.00"));


            ifcFile.SetTfasSheetName();
        }

        /// <summary>
        /// Convenience overload that uses empty floor settings and an empty floor-name list. The
        /// extracted entities and openings are discarded, leaving only what the steps stored in
        /// importSettings.
        /// </summary>
        public static void SetImportSettings(IfcFileImport ifcFile)
        {
            IfcEntities ifcEntities = null;
            IfcRelVoids ifcRelVoids = null;

            FloorHeightSetting floorSetting = new FloorHeightSetting();
            StringCollection usedFloorNames = new StringCollection();

            SetImportSettings(ifcFile, floorSetting, usedFloorNames, ref ifcEntities, ref ifcRelVoids);
        }

        /// <summary>
        /// close
        /// </summary>
        /// <remarks>
        /// ファイル解析用の一時ファイル.ifcを削除/sdaiClose  処理 を行う。
        /// </remarks>
        public void Close()
        {
            try
            {
                // The temporary copy is deleted unless debug mode and the flag are on and the name
                // contains '___', which is the same test Open uses to read the user's file
                // directly. If Open never set fileName and debug is off, File.Exists(null) is
                // false and nothing is deleted. Any exception here is swallowed, so the model
                // below is still closed.
                if (Application.Debug == false || Application.get_Debug("Ifcデバッグ") == false || fileName.IndexOf("___") < 0)
                {
                    //Close処理時に一時ファイルを削除
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
            }
            catch (Exception ex)
            {

            }

            try
            {
                // The handle is copied to a local before the native close and set to 0 afterwards.
                // A second Close after a normal one therefore finds 0 and skips sdaiCloseModel.
                long tempModel = hModel;
                //モデル解析処理を終了する。
                if (tempModel > 0)
                {
                    Module1.sdaiCloseModel(tempModel);
                }

                hModel = 0;
            }
            catch (Exception ex)
            {
            }


            //クラッシュ後の一時ファイルを削除する
            try
            {
                //一時ファイル名(*.ifc)のファイルで10日を超えるものを削除する
                var ifcFiles = Directory.GetFiles(Application.Directories.Temporary, "*.ifc");

                // Every *.ifc in the temporary folder created more than ten days ago is deleted,
                // whichever import produced it. Any exception ends the sweep silently, and the
                // files not yet visited stay in place.
                for (int i = 0; i < ifcFiles.Length; i++)
                {
                    var ifcFile = ifcFiles[i];
                    FileInfo fi = new FileInfo(ifcFile);
                    if (fi != null)
                    {
                        DateTime dt = DateTime.Now.AddDays(-10);
                        if (fi.CreationTime < dt)
                        {
                            File.Delete(ifcFile);
                        }
                    }
                }
            }
            catch
            {
            }

            // Keeps this instance reachable until this point; most instance methods below end with
            // the same call.
            GC.KeepAlive(this);
        }


        /// <summary>
        /// IFC対象エンティティの格納
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetEntityIDs(IfcSchemaVersionInfo.Versions version)
        {
            // Static variant that needs no instance. Any version other than Ifc2X3 or Ifc4 returns
            // an empty dictionary.
            Dictionary<string, string> entityIDs = new Dictionary<string, string>();

            if (version == IfcSchemaVersionInfo.Versions.Ifc2X3)
            {
                entityIDs = GetEntityIDsForIfc2x3();
            }
            else if (version == IfcSchemaVersionInfo.Versions.Ifc4)
            {
                entityIDs = GetEntityIDsForIfc4_0();
            }

            return entityIDs;
        }

        private void GetEntityIDs()
        {
            Dictionary<string, string> entityIDs;
            var version = importSettings.IfcSchemaVersion;

            // Makes the same choice as the static GetEntityIDs, but stores the result in
            // importSettings.EntityIDs for the later extraction steps. An unrecognised version
            // stores an empty table.
            entityIDs = new Dictionary<string, string>();

            if (version == IfcSchemaVersionInfo.Versions.Ifc2X3)
            {
                entityIDs = GetEntityIDsForIfc2x3();
            }
            else if (version == IfcSchemaVersionInfo.Versions.Ifc4)
            {
                entityIDs = GetEntityIDsForIfc4_0();
            }
            importSettings.EntityIDs = entityIDs;


            GC.KeepAlive(this);
        }




        private void GetFloorHeight(Dictionary<string, IfcEntity> dicEntities)
        {
            // Floor height data and floor names are replaced with new empty objects on each call,
            // so nothing from an earlier import carries over.
            importSettings.FloorHeightData = new FloorHeightSetting();
            importSettings.FloorNames = new Dictionary<string, string>();
            // The model handle is passed as both identifiers of a model-level IfcEntity, which
            // then works against the entity lookup.
            long instanceId = hModel;
            IfcEntity ifcEntity = new IfcEntity(instanceId, instanceId, "", importSettings);
            ifcEntity.GetFloorHeight(dicEntities);

            GC.KeepAlive(this);
        }

        public static Dictionary<string, string> GetEntityIDsForIfc2x3()
        {
            // Keys are IFC class names, some with a qualifier in parentheses, such as
            // IfcCovering(Ceiling), which is kept apart from plain IfcCovering. Values are
            // '|'-separated: a category, a name that may be empty, and optionally 'UserPart'.
            // Assigning through the indexer means a repeated key would overwrite the earlier value
            // rather than throw.
            Dictionary<string, string> entityIDs = new Dictionary<string, string>();


            entityIDs["IfcBeam"] = "建築|梁";
            entityIDs["IfcBeamStandardCase"] = "建築|梁";
            entityIDs["IfcColumn"] = "建築|柱";
            entityIDs["IfcColumnStandardCase"] = "建築|柱";
            entityIDs["IfcCovering(Ceiling)"] = "建築|天井";
            entityIDs["IfcFooting"] = "建築|フーチング";
            entityIDs["IfcRoof"] = "建築|屋根";
            entityIDs["IfcSlab"] = "建築|床";
            entityIDs["IfcWall"] = "建築|壁";
            entityIDs["IfcWallStandardCase"] = "建築|壁";
            entityIDs["IfcBuildingElementProxy(ProvisionForVoid)"] = "建築|スリーブ";

            // Entries ending in UserPart have a third segment that the two-segment entries above
            // lack.
            entityIDs["IfcDoor"] = "建築|扉|UserPart";
            entityIDs["IfcWindow"] = "建築|窓|UserPart";
            entityIDs["IfcRailing"] = "建築(汎用図形)|手すり|UserPart";
            entityIDs["IfcStair"] = "建築(汎用図形)|階段|UserPart";
            entityIDs["IfcStairFlight"] = "建築(汎用図形)|階段|UserPart";
            entityIDs["IfcTransportElement"] = "建築(汎用図形)|エレベータ|UserPart";

            entityIDs["IfcCovering"] = "建築(汎用図形)|仕上げ[床・壁・屋根 など]";
            entityIDs["IfcBuildingElement"] = "建築(汎用図形)|建築要素";
            entityIDs["IfcBuildingElementComponent"] = "建築(汎用図形)|建築要素";
            entityIDs["IfcBuildingElementPart"] = "建築(汎用図形)|建築要素";

            entityIDs["IfcReinforcingElement"] = "建築(汎用図形)|建築補強要素";
            entityIDs["IfcReinforcingBar"] = "建築(汎用図形)|鉄筋[補強筋]";
            entityIDs["IfcMember"] = "建築(汎用図形)|構成材";
            entityIDs["IfcRamp"] = "建築(汎用図形)|斜面";
            entityIDs["IfcRampFlight"] = "建築(汎用図形)|斜面";
            entityIDs["IfcReinforcingMesh"] = "建築(汎用図形)|金網";

            entityIDs["IfcTendon"] = "建築(汎用図形)|テンドン";
            entityIDs["IfcTendonAnchor"] = "建築(汎用図形)|アンカーテンドン";
            entityIDs["IfcCurtainWall"] = "建築(汎用図形)|カーテンウォール";
            entityIDs["IfcPile"] = "建築(汎用図形)|杭";
            entityIDs["IfcPlate"] = "建築(汎用図形)|プレート";

            entityIDs["IfcFlowSegment"] = "設備|直部";
            entityIDs["IfcFlowFitting"] = "設備|継手|UserPart";
            entityIDs["IfcDistributionElement"] = "設備|搬送要素|UserPart";
            entityIDs["IfcDistributionControlElement"] = "設備|搬送制御要素|UserPart";
            entityIDs["IfcDistributionFlowElement"] = "設備|搬送流体要素|UserPart";
            entityIDs["IfcDistributionChamberElement"] = "設備|搬送チャンバー要素|UserPart";
            entityIDs["IfcEnergyConversionDevice"] = "設備|エネルギー変換機器|UserPart";
            entityIDs["IfcFlowController"] = "設備|流体制御|UserPart";
            entityIDs["IfcElectricDistributionPoint"] = "設備|電気分配点|UserPart";
            entityIDs["IfcFlowMovingDevice"] = "設備|機器|UserPart";
            entityIDs["IfcFlowStorageDevice"] = "設備|流体記憶装置|UserPart";
            entityIDs["IfcFlowTerminal"] = "設備|流体端末|UserPart";
            entityIDs["IfcFlowTreatmentDevice"] = "設備|流体処理装置|UserPart";
            entityIDs["IfcElectricalElement"] = "設備|電気要素|UserPart";
            entityIDs["IfcEquipmentElement"] = "設備|機器要素|UserPart";





            entityIDs["IfcSpace"] = "その他(汎用図形)|部屋情報";
            entityIDs["IfcZone"] = "その他(汎用図形)|ゾーン";
            entityIDs["IfcAnnotation"] = "その他(汎用図形)|注釈";
            entityIDs["IfcSite"] = "その他(汎用図形)|敷地";
            entityIDs["IfcElement"] = "その他(汎用図形)|要素|UserPart";

            // Entries such as 'その他(汎用図形)||UserPart' still split into three parts, with an empty
            // second part.
            entityIDs["IfcDiscreteAccessory"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcBuildingElementProxy"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcFeatureElement"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcFeatureElementAddition"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcFeatureElementSubtraction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcProjectionElement"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcEdgeFeature"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcChamferEdgeFeature"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcRoundedEdgeFeature"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcFurnishingElement"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcVirtualElement"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcElementAssembly"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcElementComponent"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcFastener"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcMechanicalFastener"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcPort"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcDistributionPort"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcProxy"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcSpatialStructureElement"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcBuilding"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralActivity"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralAction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralLinearAction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralLinearActionVarying"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralPlanarAction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralPlanarActionVarying"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralPointAction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralReaction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralPointReaction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralItem"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralConnection"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralCurveConnection"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralPointConnection"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralSurfaceConnection"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralMember"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralCurveMember"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralCurveMemberVarying"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralSurfaceMember"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralSurfaceMemberVarying"] = "その他(汎用図形)||UserPart";


            entityIDs["IfcOpeningElement"] = "建築|開口";

            return entityIDs;
        }
        /// <summary>
        /// Same layout as the IFC2X3 table. It repeats the base classes and adds many specific
        /// subtypes, such as segments, fittings, controls and equipment, each with its own name. It
        /// has no entries for IfcEdgeFeature, IfcElementComponent, IfcElectricalElement,
        /// IfcEquipmentElement, IfcElectricDistributionPoint or the linear and planar ActionVarying
        /// classes.
        /// </summary>
        public static Dictionary<string, string> GetEntityIDsForIfc4_0()
        {
            Dictionary<string, string> entityIDs = new Dictionary<string, string>();

            //建築
            entityIDs["IfcBeam"] = "建築|梁";
            entityIDs["IfcBeamStandardCase"] = "建築|梁";
            entityIDs["IfcColumn"] = "建築|柱";
            entityIDs["IfcColumnStandardCase"] = "建築|柱";
            entityIDs["IfcCovering(Ceiling)"] = "建築|天井";
            entityIDs["IfcFooting"] = "建築|フーチング";
            entityIDs["IfcRoof"] = "建築|屋根";
            entityIDs["IfcSlab"] = "建築|床";
            entityIDs["IfcWall"] = "建築|壁";
            entityIDs["IfcWallStandardCase"] = "建築|壁";
            entityIDs["IfcBuildingElementProxy(ProvisionForVoid)"] = "建築|スリーブ";

            entityIDs["IfcDoor"] = "建築|扉|UserPart";
            entityIDs["IfcWindow"] = "建築|窓|UserPart";

            entityIDs["IfcOpeningElement"] = "建築|開口";

            entityIDs["IfcRailing"] = "建築(汎用図形)|手すり|UserPart";
            entityIDs["IfcStair"] = "建築(汎用図形)|階段|UserPart";
            entityIDs["IfcStairFlight"] = "建築(汎用図形)|階段|UserPart";
            entityIDs["IfcTransportElement"] = "建築(汎用図形)|エレベータ|UserPart";

            entityIDs["IfcCovering"] = "建築(汎用図形)|仕上げ[床・壁・屋根 など]";
            entityIDs["IfcBuildingElement"] = "建築(汎用図形)|建築要素";
            entityIDs["IfcBuildingElementComponent"] = "建築(汎用図形)|建築要素";

            entityIDs["IfcMember"] = "建築(汎用図形)|構成材";
            entityIDs["IfcRamp"] = "建築(汎用図形)|斜面";
            entityIDs["IfcRampFlight"] = "建築(汎用図形)|斜面";
            entityIDs["IfcCurtainWall"] = "建築(汎用図形)|カーテンウォール";
            entityIDs["IfcPile"] = "建築(汎用図形)|杭";
            entityIDs["IfcPlate"] = "建築(汎用図形)|プレート";
            // IfcChimney and IfcShadingDevice appear only in this IFC4 table.
            entityIDs["IfcChimney"] = "建築(汎用図形)|煙突";
            entityIDs["IfcShadingDevice"] = "建築(汎用図形)|遮光装置";

            // 建築サービス
            entityIDs["IfcFlowSegment"] = "設備|直部";
            // Segment subtypes have no UserPart segment, matching IfcFlowSegment. The fitting and
            // device subtypes below carry UserPart.
            entityIDs["IfcCableCarrierSegment"] = "設備|電路支持材直部";
            entityIDs["IfcCableSegment"] = "設備|ケーブル直部";
            entityIDs["IfcDuctSegment"] = "設備|ダクト直部";
            entityIDs["IfcPipeSegment"] = "設備|配管直部";


            entityIDs["IfcFlowFitting"] = "設備|継手|UserPart";
            entityIDs["IfcCableCarrierFitting"] = "設備|電路支持材局部|UserPart";
            entityIDs["IfcCableFitting"] = "設備|ケーブル局部|UserPart";
            entityIDs["IfcDuctFitting"] = "設備|ダクト局部|UserPart";
            entityIDs["IfcJunctionBox"] = "設備|ジャンクションボックス|UserPart";
            entityIDs["IfcPipeFitting"] = "設備|配管継手|UserPart";


            entityIDs["IfcDistributionElement"] = "設備|搬送要素|UserPart";

            entityIDs["IfcDistributionControlElement"] = "設備|搬送制御要素|UserPart";
            entityIDs["IfcActuator"] = "設備|アクチュエータ|UserPart";
            entityIDs["IfcAlarm"] = "設備|警報|UserPart";
            entityIDs["IfcController"] = "設備|制御装置|UserPart";
            entityIDs["IfcFlowInstrument"] = "設備|流体器具|UserPart";
            entityIDs["IfcProtectiveDeviceTrippingUnit"] = "設備|保護装置引外しユニット|UserPart";
            entityIDs["IfcSensor"] = "設備|センサー|UserPart";
            entityIDs["IfcUnitaryControlElement"] = "設備|単一制御要素|UserPart";

            entityIDs["IfcDistributionFlowElement"] = "設備|搬送流体要素|UserPart";
            entityIDs["IfcDistributionChamberElement"] = "設備|搬送チャンバー要素|UserPart";
            entityIDs["IfcEnergyConversionDevice"] = "設備|エネルギー変換機器|UserPart";
            entityIDs["IfcAirToAirHeatRecovery"] = "設備|空気対空気熱回収|UserPart";
            entityIDs["IfcBoiler"] = "設備|ボイラ|UserPart";
            entityIDs["IfcBurner"] = "設備|バーナー|UserPart";
            entityIDs["IfcChiller"] = "設備|チラー|UserPart";
            entityIDs["IfcCoil"] = "設備|コイル|UserPart";
            entityIDs["IfcCondenser"] = "設備|コンデンサ|UserPart";
            entityIDs["IfcCooledBeam"] = "設備|冷却梁|UserPart";
            entityIDs["IfcCoolingTower"] = "設備|冷却塔|UserPart";
            entityIDs["IfcElectricGenerator"] = "設備|発電機|UserPart";
            entityIDs["IfcElectricMotor"] = "設備|電気モーター|UserPart";
            entityIDs["IfcEngine"] = "設備|エンジン|UserPart";
            entityIDs["IfcEvaporativeCooler"] = "設備|蒸発冷却器|UserPart";
            entityIDs["IfcEvaporator"] = "設備|エバポレーター|UserPart";
            entityIDs["IfcHeatExchanger"] = "設備|熱交換器|UserPart";
            entityIDs["IfcHumidifier"] = "設備|加湿器|UserPart";
            entityIDs["IfcMotorConnection"] = "設備|モーター接続|UserPart";
            entityIDs["IfcSolarDevice"] = "設備|太陽光装置|UserPart";
            entityIDs["IfcTransformer"] = "設備|変圧器|UserPart";
            entityIDs["IfcTubeBundle"] = "設備|管巣|UserPart";
            entityIDs["IfcUnitaryEquipment"] = "設備|単一機器|UserPart";
            entityIDs["IfcFlowController"] = "設備|流体制御|UserPart";
            entityIDs["IfcAirTerminalBox"] = "設備|制気口ボックス|UserPart";
            entityIDs["IfcDamper"] = "設備|ダンパー|UserPart";
            entityIDs["IfcElectricDistributionBoard"] = "設備|分電盤|UserPart";
            entityIDs["IfcElectricTimeControl"] = "設備|時間制御|UserPart";
            entityIDs["IfcFlowMeter"] = "設備|流量計|UserPart";
            entityIDs["IfcProtectiveDevice"] = "設備|保護装置|UserPart";
            entityIDs["IfcSwitchingDevice"] = "設備|切替装置|UserPart";
            entityIDs["IfcValve"] = "設備|バルブ|UserPart";
            entityIDs["IfcFlowMovingDevice"] = "設備|機器|UserPart";
            entityIDs["IfcCompressor"] = "設備|コンプレッサー|UserPart";
            entityIDs["IfcFan"] = "設備|ファン|UserPart";
            entityIDs["IfcPump"] = "設備|ポンプ|UserPart";
            entityIDs["IfcFlowStorageDevice"] = "設備|流体記憶装置|UserPart";
            entityIDs["IfcElectricFlowStorageDevice"] = "設備|蓄電装置|UserPart";
            entityIDs["IfcTank"] = "設備|タンク|UserPart";
            entityIDs["IfcFlowTerminal"] = "設備|流体端末|UserPart";
            entityIDs["IfcAirTerminal"] = "設備|制気口|UserPart";
            entityIDs["IfcAudioVisualAppliance"] = "設備|AV機器|UserPart";
            entityIDs["IfcCommunicationsAppliance"] = "設備|通信装置|UserPart";
            entityIDs["IfcElectricAppliance"] = "設備|電気器具|UserPart";

            entityIDs["IfcFireSuppressionTerminal"] = "設備|消火器具|UserPart";
            entityIDs["IfcLamp"] = "設備|電灯|UserPart";
            entityIDs["IfcLightFixture"] = "設備|照明器具|UserPart";
            entityIDs["IfcMedicalDevice"] = "設備|医療機器|UserPart";
            entityIDs["IfcOutlet"] = "設備|コンセント|UserPart";
            entityIDs["IfcSanitaryTerminal"] = "設備|衛生器具|UserPart";
            entityIDs["IfcSpaceHeater"] = "設備|暖房機器|UserPart";
            entityIDs["IfcStackTerminal"] = "設備|排水器具|UserPart";
            entityIDs["IfcWasteTerminal"] = "設備|排水桝|UserPart";
            entityIDs["IfcFlowTreatmentDevice"] = "設備|流体処理装置|UserPart";
            entityIDs["IfcDuctSilencer"] = "設備|消音器|UserPart";
            entityIDs["IfcFilter"] = "設備|フィルター|UserPart";

            // This category also holds the building-part, reinforcing and tendon classes that the
            // IFC2X3 table places under 建築(汎用図形).
            entityIDs["IfcSpace"] = "その他(汎用図形)|部屋情報";
            entityIDs["IfcZone"] = "その他(汎用図形)|ゾーン";
            entityIDs["IfcAnnotation"] = "その他(汎用図形)|注釈";
            entityIDs["IfcSite"] = "その他(汎用図形)|敷地";
            entityIDs["IfcBuildingElementPart"] = "その他(汎用図形)|建築要素";
            entityIDs["IfcReinforcingElement"] = "その他(汎用図形)|建築補強要素";
            entityIDs["IfcReinforcingBar"] = "その他(汎用図形)|鉄筋[補強筋]";
            entityIDs["IfcReinforcingMesh"] = "その他(汎用図形)|金網";
            entityIDs["IfcTendon"] = "その他(汎用図形)|テンドン";
            entityIDs["IfcTendonAnchor"] = "その他(汎用図形)|アンカーテンドン";
            entityIDs["IfcElement"] = "その他(汎用図形)|要素|UserPart";

            entityIDs["IfcDiscreteAccessory"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcBuildingElementProxy"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcFeatureElement"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcFeatureElementAddition"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcFeatureElementSubtraction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcProjectionElement"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcChamferEdgeFeature"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcRoundedEdgeFeature"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcFurnishingElement"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcVirtualElement"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcElementAssembly"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcFastener"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcMechanicalFastener"] = "その他(汎用図形)||UserPart";
            // IfcVibrationIsolator appears only in this table.
            entityIDs["IfcVibrationIsolator"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcPort"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcDistributionPort"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcProxy"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcSpatialStructureElement"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcBuilding"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralActivity"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralAction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralLinearAction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralPlanarAction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralPointAction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralReaction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralPointReaction"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralItem"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralConnection"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralCurveConnection"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralPointConnection"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralSurfaceConnection"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralMember"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralCurveMember"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralCurveMemberVarying"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralSurfaceMember"] = "その他(汎用図形)||UserPart";
            entityIDs["IfcStructuralSurfaceMemberVarying"] = "その他(汎用図形)||UserPart";

            return entityIDs;
        }
        /// <summary>
        /// Maps an IFC SI prefix enumeration literal, dots included, to its power of ten: '.MILLI.'
        /// gives 10^-3 = 0.001 and '.KILO.' gives 1000. Matching is exact and case-sensitive. Null,
        /// an empty string or any other text returns 1, meaning no scaling.
        /// </summary>
        public double GetUnitConvertPrefix(string prefix)
        {
            if (prefix == ".EXA.")
            {
                double result = System.Math.Pow(10, 18);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".PETA.")
            {
                double result = System.Math.Pow(10, 15);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".TERA.")
            {
                double result = System.Math.Pow(10, 12);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".GIGA.")
            {
                double result = System.Math.Pow(10, 9);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".MEGA.")
            {
                double result = System.Math.Pow(10, 6);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".KILO.")
            {
                double result = System.Math.Pow(10, 3);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".HECTO.")
            {
                double result = System.Math.Pow(10, 2);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".DECA.")
            {
                double result = System.Math.Pow(10, 1);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".DECI.")
            {
                double result = System.Math.Pow(10, -1);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".CENTI.")
            {
                double result = System.Math.Pow(10, -2);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".MILLI.")
            {
                double result = System.Math.Pow(10, -3);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".MICRO.")
            {
                double result = System.Math.Pow(10, -6);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".NANO.")
            {
                double result = System.Math.Pow(10, -9);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".PICO.")
            {
                double result = System.Math.Pow(10, -12);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".FEMTO.")
            {
                double result = System.Math.Pow(10, -15);
                GC.KeepAlive(this);
                return result;
            }
            else if (prefix == ".ATTO.")
            {
                double result = System.Math.Pow(10, -18);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 1;

        }
        /// <summary>
        /// Rewrites one chunk of IFC text so that no backslash pair, backslash-comma or
        /// backslash-quote is left in it. First every \X2\...\X0\ block becomes
        /// REP_UTF_S...REP_UTF_E. Then each remaining match is either turned into an \X\ escape or
        /// replaced by a REP_ marker. Open passes it whole statements, joined from several lines
        /// where needed.
        /// </summary>
        public static string GetReplaceString(string line)
        {
            int pos, ret;

            // TFASが出力した「日本語」部は書き換えてはならない。
            // TFASの出力結果は、「日本語」部が\X2\4EE5\X0\のような形式になっている。
            if (0 <= line.IndexOf(@"\X2\"))
            {
                // Each call rewrites only the first \X2\ and the first \X0\ after it, then
                // recurses until no \X2\ is followed by \X0\. For example, 'A\X2\4EE5\X0\B'
                // becomes 'AREP_UTF_S4EE5REP_UTF_EB'. A \X2\ with no \X0\ after it stays in place
                // and falls through to the scan below.
                const string FROM_STR1 = "\\X2\\";
                const string FROM_STR2 = "\\X0\\";
                const string TO_STR_SJ = "REP_UTF_S";
                const string TO_STR_EJ = "REP_UTF_E";
                const int STR_LEN_SJ = 4;
                const int STR_LEN_EJ = 4;

                var s1 = line.IndexOf(FROM_STR1);
                // e1 is searched from s1, so an \X0\ that appears before the first \X2\ is
                // ignored. When no \X0\ follows, IndexOf gives -1 and s1 < e1 is false.
                var e1 = line.IndexOf(FROM_STR2, s1);
                if (s1 < e1)
                {
                    var startStr = line.Substring(0, s1);
                    // centerStr is the text strictly between the two markers. Both markers are
                    // four characters long, which is what STR_LEN_SJ and STR_LEN_EJ hold.
                    var centerStr = line.Substring(s1 + STR_LEN_SJ, e1 - s1 - STR_LEN_SJ);
                    var endStr = line.Substring(e1 + STR_LEN_EJ);
                    return GetReplaceString(startStr + TO_STR_SJ + centerStr + TO_STR_EJ + endStr);
                }
            }

            // ESC_MARK is a backslash followed by S. When these two characters come directly
            // before a match, the match closes an \S\ directive of the IFC string encoding, and
            // the four characters from the backslash-S onward are rewritten as a five-character
            // \X\ escape: ESCAPE_DC, ESCAPE_AC or ESCAPE_A7.
            const string TO_YEN = "REP_YEN";
            const string TO_COMMA = "REP_COMMA";
            const string TO_DASH = "REP_DASH";
            const string ESC_MARK = "\\S";
            const string ESCAPE_DC = "\\X\\DC";
            const string ESCAPE_AC = "\\X\\AC";
            const string ESCAPE_A7 = "\\X\\A7";
            const string MARK_UTF8H = "\\X\\";
            const string MARK_YENESC = "\\X\\5C";


            int jpos, cpos, dpos;
            // dpos is where each search starts. pos, jpos and cpos hold the next backslash-pair,
            // backslash-comma and backslash-quote positions, and once one of them is -1 it is not
            // searched again.
            pos = 0;
            jpos = 0;
            cpos = 0;
            dpos = 0;

            // An empty line skips the scan and is returned unchanged.
            if (0 < line.Length)
            {
                while (true)
                {
                    if (pos >= 0)
                    {
                        pos = line.IndexOf(@"\\", dpos);
                    }

                    if (jpos >= 0)
                    {
                        jpos = line.IndexOf(@"\,", dpos);
                    }

                    if (cpos >= 0)
                    {
                        cpos = line.IndexOf(@"\'", dpos);
                    }
                    // The loop ends when none of the three sequences is found at or after dpos.
                    if (pos == -1 && jpos == -1 && cpos == -1)
                    {
                        break;
                    }
                    else if (pos >= 0)
                    {
                        ret = pos;
                    }
                    else
                    {
                        ret = line.Length;
                    }

                    int s2, s3;
                    if (jpos >= 0)
                    {
                        s2 = jpos;
                    }
                    else
                    {
                        s2 = line.Length;
                    }
                    if (cpos >= 0)
                    {
                        s3 = cpos;
                    }
                    else
                    {
                        s3 = line.Length;
                    }

                    string escStr = "";
                    // A missing match counts as line.Length, so s123 is the earliest match
                    // actually present. Example 'a\,b\\c': the comma match at 1 wins and becomes
                    // REP_COMMA. On the next pass the backslash pair becomes REP_YEN, giving
                    // 'aREP_COMMAbREP_YENc'.
                    int s123 = System.Math.Min(ret, System.Math.Min(s2, s3));
                    // Here the match is the closing backslash and payload of an \S\ directive.
                    // dpos is not moved in this branch, so the next search starts just after its
                    // old value.
                    if (2 <= s123 && line.Substring(s123 - 2, 2) == ESC_MARK)
                    {

                        //\\は置き換えて良い
                        if (pos > 0 && ret == s123)
                        {
                            // pos - 2 starts the cut at the backslash-S and pos + 2 skips the
                            // matched pair, so four characters are replaced by five and every
                            // later position moves right by one.
                            line = line.Substring(0, pos - 2) + ESCAPE_DC + line.Substring(pos + 2);
                        }
                        if (jpos > 0 && s2 == s123)
                        {
                            line = line.Substring(0, jpos - 2) + ESCAPE_AC + line.Substring(jpos + 2);
                        }
                        if (cpos > 0 && s3 == s123)
                        {
                            line = line.Substring(0, cpos - 2) + ESCAPE_A7 + line.Substring(cpos + 2);
                        }
                    }
                    else
                    {
                        if (ret == s123)
                        {
                            // A backslash pair right after an \X\ escape whose two hex digits are
                            // at least 0x80 becomes the \X\5C escape. Any other backslash pair
                            // becomes REP_YEN.
                            if (5 <= s123 && line.Substring(s123 - 5, 3) == MARK_UTF8H && StringConvert.ToInt32Hex(line.Substring(s123 - 2, 2)) >= 0x80)
                            {
                                escStr = MARK_YENESC;
                                dpos = ret;
                            }
                            else
                            {
                                escStr = TO_YEN;
                                dpos = ret;
                            }
                        }
                        else if (s2 == s123)
                        {
                            escStr = TO_COMMA;
                            dpos = s2;
                        }
                        else if (s3 == s123)
                        {
                            escStr = TO_DASH;
                            dpos = s3;
                        }

                        // Exactly the two matched characters are replaced. None of the inserted
                        // texts contains any of the three searched sequences, so the search that
                        // resumes just after dpos does not match them again.
                        if (string.IsNullOrEmpty(escStr) == false)
                        {
                            line = line.Substring(0, dpos) + escStr + line.Substring(dpos + 2);
                        }
                    }

                    // Stopping once dpos reaches the end keeps IndexOf from being given a start
                    // index beyond the string.
                    dpos = dpos + 1;
                    if (line.Length <= dpos)
                    {
                        break;
                    }
                }
            }

            return line;
        }

        /// <summary>
        /// Builds an IfcPropertySet, keyed by property name, from the HasProperties list of a
        /// property-set entity. ASCII '|' in set and property names is replaced by the full-width
        /// '｜', so the stored names never contain ASCII '|'.
        /// </summary>
        public IfcPropertySet CreatePropertySet(IfcEntity ifcPropertySet)
        {
            IfcPropertySetValue ifcPropertySetValue = null;
            IfcEntities ifcEntities = ifcPropertySet.GetEntities("HasProperties");

            string pl = "｜";
            string p = "|";
            string PSetName = ifcPropertySet.GetString("Name").Replace(p, pl);
            IfcPropertySet propertySet = new IfcPropertySet();
            propertySet.PsetName = PSetName;

            foreach (var ifcEntity in ifcEntities)
            {
                ifcPropertySetValue = null;
                // A list value adds each entry of ListValues as a separate value under the
                // property's name. A name that is already present reuses its entry, so repeated
                // names collect their values together.
                if (ifcEntity.EntityClass == "IfcPropertyListValue")
                {
                    pl = "｜";
                    p = "|";
                    string attributeName = ifcEntity.GetString("Name").Replace(p, pl);

                    if (!propertySet.TryGetValue(attributeName, out ifcPropertySetValue))
                    {
                        ifcPropertySetValue = new IfcPropertySetValue();
                        ifcPropertySetValue.PsetName = propertySet.PsetName;
                        ifcPropertySetValue.ItemName = attributeName;
                        propertySet.Add(ifcPropertySetValue.ItemName, ifcPropertySetValue);
                    }

                    // An empty ListValues array still leaves the property entry in place, with no
                    // values added to it.
                    string[] values = ifcEntity.GetStrings("ListValues");
                    int i = 0;
                    if (0 < values.Length)
                    {
                        do
                        {
                            ifcPropertySetValue.Add(values[i]);
                            i = i + 1;
                        } while (i < values.Length);
                    }
                }
                else if (ifcEntity.EntityClass == "IfcComplexProperty")
                {
                    foreach (var ifcListvalue in ifcEntity.GetEntities("HasProperties"))
                    {
                        if (ifcListvalue.EntityClass != "IfcPropertyListValue")
                        {
                            continue;
                        }
                        pl = "｜";
                        p = "|";
                        string attributeName = ifcEntity.GetString("Name").Replace(p, pl);
                        p = "|";
                        pl = "｜";
                        string type = ifcListvalue.GetString("Name").Replace(p, pl);
                        if (!string.IsNullOrEmpty(type))
                        {
                            // The key is the complex property's name, with the nested name
                            // appended after an underscore when it is not empty; a complex 'Size'
                            // with nested 'Width' gives 'Size_Width'.
                            attributeName = attributeName + "_" + type;
                        }

                        if (!propertySet.TryGetValue(attributeName, out ifcPropertySetValue))
                        {
                            ifcPropertySetValue = new IfcPropertySetValue();
                            ifcPropertySetValue.PsetName = propertySet.PsetName;
                            ifcPropertySetValue.ItemName = attributeName;
                            propertySet.Add(ifcPropertySetValue.ItemName, ifcPropertySetValue);
                        }

                        string value = "";
                        string[] values = ifcListvalue.GetStrings("ListValues");
                        int i;
                        i = 0;
                        if (0 < values.Length)
                        {
                            do
                            {
                                // For BSJ_MEP_EquipmentData, when FlagLoadUsingPsetName is set and
                                // PsetVersion is 2 or more, the third list entry is taken from the
                                // nested property's name. For example, ListValues ['a','b','c']
                                // under a nested property named '2.5' gives 'a,b,2.5'.
                                if (PSetName == "BSJ_MEP_EquipmentData")
                                {
                                    //一部のファイルはBFIの出力した値がStringの型の判定で小数点以下が無くなる。
                                    //そのため、BFIの出力時は名前を小数点で記録しているのでそれを取得する。
                                    if (importSettings.FlagLoadUsingPsetName && importSettings.PsetVersion >= 2 && i == 2)
                                    {
                                        value += type;
                                    }
                                    else
                                    {
                                        value += values[i];
                                    }
                                }
                                else
                                {
                                    value += values[i];
                                }

                                if (i != values.Length - 1)
                                {
                                    value += ",";
                                }

                                i = i + 1;
                            } while (i < values.Length);
                        }

                        // Exactly one joined string is added per nested property, even when
                        // ListValues is empty, in which case the string is empty.
                        ifcPropertySetValue.Add(value);
                    }
                }
                else
                {
                    // Any other property class is read through its NominalValue attribute and
                    // stored as a single value.
                    pl = "｜";
                    p = "|";
                    string attributeName = ifcEntity.GetString("Name").Replace(p, pl);
                    if (!propertySet.TryGetValue(attributeName, out ifcPropertySetValue))
                    {
                        ifcPropertySetValue = new IfcPropertySetValue();
                        ifcPropertySetValue.PsetName = propertySet.PsetName;
                        ifcPropertySetValue.ItemName = attributeName;
                        propertySet.Add(ifcPropertySetValue.ItemName, ifcPropertySetValue);
                    }

                    string value = ifcEntity.GetString("NominalValue");
                    ifcPropertySetValue.Add(value);
                }
            }

            GC.KeepAlive(this);

            return propertySet;
        }
        /// <summary>
        /// IFCStyledItemからColor取り出し
        /// </summary>
        /// <param name="ifcStyledItem"></param>
        /// <returns></returns>
        public static uint GetStyledItemColor(IfcEntity ifcStyledItem)
        {
            // Only the first entry of Styles is examined. If it has a SurfaceColour, that colour
            // is converted; if not, its own Styles are searched recursively. Both branches return.
            // An empty list returns 0, which no converted colour can equal, because alpha is
            // always 255.
            foreach (var style in ifcStyledItem.GetEntities("Styles"))
            {

                var surfaceColour = style.GetEntity("SurfaceColour");

                if (surfaceColour != null)
                {
                    int red, green, blue;
                    // Each component is scaled by 255 and truncated, so 0.5 gives 127 and 1.0
                    // gives 255. A result outside 0..255 is set to 0 rather than clamped, so 1.01
                    // (257) becomes 0.
                    red = (int)(surfaceColour.GetDouble("Red") * 255);
                    green = (int)(surfaceColour.GetDouble("Green") * 255);
                    blue = (int)(surfaceColour.GetDouble("Blue") * 255);

                    if (red < 0 || 255 < red)
                    {
                        red = 0;
                    }
                    if (green < 0 || 255 < green)
                    {
                        green = 0;
                    }
                    if (blue < 0 || 255 < blue)
                    {
                        blue = 0;
                    }


                    // The ARGB value is returned as a uint; pure red (1, 0, 0) gives 0xFFFF0000.
                    System.Drawing.Color col = System.Drawing.Color.FromArgb(255, red, green, blue);
                    return (uint)col.ToArgb();
                }
                else
                {
                    // Each recursive call reads the Styles attribute of the style itself, going
                    // one level deeper until a SurfaceColour or an empty list is found.
                    return GetStyledItemColor(style);
                }
            }

            return 0;
        }

        /// <summary>
        /// 建築設定
        /// </summary>
        /// <param name="baseLines"></param>
        public void SetArchitectureBaseLineSetting(ArchiBaseLines baseLines)
        {

            // Like GetFloorHeight, this hands the work to a model-level IfcEntity built from
            // hModel, so it needs an open model.
            long instanceId = hModel;
            IfcEntity ifcEntity = new IfcEntity(instanceId, instanceId, "", importSettings);
            ifcEntity.SetArchitectureBaseLineSetting(baseLines);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Collects display data for one entity: a class description, name fields and optional
        /// debug fields. When getPset is true it also adds property values, first from the entity's
        /// type object and then from the entity itself.
        /// </summary>
        public IfcInformation GetIfcInformation(IfcEntity ifcEntity, bool getPset, bool getDebugPset, bool getDebugPsetAll)
        {
            string typeClass = null;
            IfcPropertySets propertySets1 = null;
            IfcPropertySetList propertySets2 = null;
            IfcPropertySetValue ifcPropertySetValue;

            string attributeLine;
            string PredefinedType;
            string ShapeType;

            IfcInformation ifcValues = new IfcInformation();

            IfcEntity ifcEntity1 = ifcEntity;

            //Frame
            if (ifcEntity.ParentEntity != null)
            {
                // For a frame or fixture that has a parent, the class description comes from the
                // parent. Name, type class and properties below are still taken from the entity
                // itself.
                if (ifcEntity.IsFrame() || ifcEntity.IsFixture())
                {
                    ifcEntity1 = ifcEntity.ParentEntity;
                }
            }


            // The parts are joined with no separator. For example, class IfcWall with
            // PredefinedType 'X', no ShapeType and EntityName 'W1' gives 'W1(IfcWallX)'.
            attributeLine = ifcEntity1.EntityClass;

            PredefinedType = ifcEntity1.GetString("PredefinedType");
            if (string.IsNullOrEmpty(PredefinedType) == false)
            {
                attributeLine = attributeLine + PredefinedType;
            }

            ShapeType = ifcEntity1.GetString("ShapeType");
            if (string.IsNullOrEmpty(ShapeType) == false)
            {
                attributeLine = attributeLine + ShapeType;
            }

            if (!string.IsNullOrEmpty(ifcEntity1.EntityName))
            {

                attributeLine = ifcEntity1.EntityName + "(" + attributeLine + ")";

            }

            typeClass = "";
            // TryGetValue sets typeClass to null when the entity has no type class, and that null
            // is passed on.
            importSettings.TypeClass.TryGetValue(ifcEntity.P21ID, out typeClass);


            ifcValues.SetIfcEntityClassAndTypeClass(attributeLine, typeClass, importSettings.IfcSchemaVersion);
            ifcValues.Name = ifcEntity.GetString("Name");
            ifcValues.LongName = ifcEntity.GetString("LongName");

            ifcValues.ProfileName = ifcEntity.ProfileName;

            // Debug fields are filled only when both debug flags are set.
            if (getDebugPsetAll && getDebugPset)
            {
                ifcValues.DebugGUID = ifcEntity.GUID;
                ifcValues.DebugP21ID = ifcEntity.P21ID;
                ifcValues.DebugShapeClass = ifcEntity.DebugShapeClass;
                ifcValues.DebugSweptClass = ifcEntity.DebugSweptClass;

                ifcValues.DebugObjectName = ifcEntity.GetString("ObjectName");
            }

            //PSet取得無しの場合、処理を終了し、返却する
            if (!getPset)
            {
                // Without getPset the result holds only the class text, the names, the profile
                // name and any debug fields.
                GC.KeepAlive(this);
                return ifcValues;
            }

            //型
            IfcEntity typeEntity = null;
            // Type-level properties are added before instance properties. When both define the
            // same item, the list holds the type's value first.
            if (importSettings.TypeClassEntity.TryGetValue(ifcEntity.P21ID, out typeEntity))
            {

                IfcPropertySets typeEntityPropertySets = null;
                if (importSettings.EntityProperties.TryGetValue(typeEntity.P21ID, out typeEntityPropertySets))
                {

                    // With getDebugPsetAll, every value of every set is added. Otherwise only the
                    // items named in importSettings.LoadPsetList are requested through
                    // GetPSetList.
                    if (getDebugPsetAll)
                    {
                        foreach (var propertyList in typeEntityPropertySets.Values)
                        {
                            foreach (var property in propertyList.Values)
                            {
                                ifcPropertySetValue = property;
                                ifcValues.PropertySet.Add(ifcPropertySetValue);
                            }
                        }
                    }
                    else
                    {
                        // One loadItemNames collection is passed to every GetPSetList call in this
                        // loop, so those calls share it. The instance block below starts with a
                        // fresh collection.
                        StringCollection loadItemNames = new StringCollection();
                        //指定のPsetの一覧を取得する。
                        foreach (var values in importSettings.LoadPsetList)
                        {
                            propertySets2 = typeEntityPropertySets.GetPSetList(loadItemNames, values.PsetName, values.ItemName);
                            ifcValues.PropertySet.AddRange(propertySets2);
                        }
                    }
                }
            }

            //個別
            if (importSettings.EntityProperties.TryGetValue(ifcEntity.P21ID, out propertySets1))
            {

                // Same two modes as for the type object, applied to the entity's own property
                // sets.
                if (getDebugPsetAll)
                {
                    foreach (var propertyList in propertySets1.Values)
                    {
                        foreach (var property in propertyList.Values)
                        {
                            ifcPropertySetValue = property;
                            ifcValues.PropertySet.Add(ifcPropertySetValue);
                        }
                    }
                }
                else
                {

                    StringCollection loadItemNames = new StringCollection();

                    //指定のPsetの一覧を取得する。
                    foreach (var values in importSettings.LoadPsetList)
                    {
                        propertySets2 = propertySets1.GetPSetList(loadItemNames, values.PsetName, values.ItemName);
                        ifcValues.PropertySet.AddRange(propertySets2);
                    }
                }

            }

            GC.KeepAlive(this);
            return ifcValues;
        }

        /// <summary>
        /// Default overload. It always requests property sets and passes getDebugPset as true, so
        /// debug fields are filled exactly when importSettings.DebugPsetAll is set, which also
        /// selects the all-properties mode.
        /// </summary>
        public IfcInformation GetIfcInformation(IfcEntity ifcEntity)
        {
            return GetIfcInformation(ifcEntity, true, true, importSettings.DebugPsetAll);
        }

        #region"IFCの読み込みと書き積め"

        /// <summary>
        /// モデルのフォーマットを設定する。
        /// </summary>
        public void SetFormat()
        {
            // Passes two fixed format values for hModel to Module1.setFormat and logs the call.
            // ResetFormat passes zero for both. Each needs an open model handle.
            Module1.setFormat(hModel, 0x0F000128, 0x0F00112C);
            importSettings.WriteLog($",,,SetFormat()");
            GC.KeepAlive(this);
        }


        /// <summary>
        /// モデルのフォーマット設定を解除する。
        /// </summary>
        public void ResetFormat()
        {
            Module1.setFormat(hModel, 0, 0);
            importSettings.WriteLog($",,,ResetFormat()");

            GC.KeepAlive(this);
        }
        #endregion
    }
}
