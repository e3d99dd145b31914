/*
 * Runs a debug command that either loads a RebroScript file or writes one that redraws the current
 * drawing's entities as script steps. OnInitialize picks the mode from the fourth command token,
 * and OnStart runs the chosen path and then ends the command. In write mode the options dialog
 * sets the per-kind flags held in fields, and the builder methods read those flags while scanning
 * the database. CreateScriptInfos emits plotting sections for foundations, steel, diffusers and
 * access doors, and CreateScriptRootAndPartsInfos then appends routing and part sections. Entities
 * whose ID is already in a shared ID collection are skipped, and the last used folders are kept in
 * application parameters.
 */
namespace ValleLia.Commands.Debug
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.General;
    using ValleLia.Math;
    using ValleLia.Tools;
    using Point = ValleLia.Math.Point;

    /// <summary>
    /// レブロスクリプトテストのコマンドクラスです。
    /// </summary>
    public class RebroScriptTest : Command
    {
        #region フィールド

        /// <summary>
        /// スクリプト作成フラグ
        /// </summary>
        private bool createFlag = false;

        /// <summary>
        /// 配管作成有効フラグ
        /// </summary>
        private bool pipeCreate = false;

        /// <summary>
        /// ダクト作成有効フラグ
        /// </summary>
        private bool ductCreate = false;

        /// <summary>
        /// スパイラルダクト作成有効フラグ
        /// </summary>
        private bool spiralDuctCreate = false;

        /// <summary>
        /// フレキシブル作成ダクト作成有効フラグ
        /// </summary>
        private bool flexibleDuctCreate = false;

        /// <summary>
        /// 電線ラック作成有効フラグ
        /// </summary>
        private bool elRackCreate = false;

        /// <summary>
        /// 電線作成有効フラグ
        /// </summary>
        private bool electricWireCreate = false;

        /// <summary>
        /// 部品作成有効フラグ
        /// </summary>
        private bool partsCreate = false;

        /// <summary>
        /// 吹出口/吸込口類作成有効フラグ
        /// </summary>
        private bool airDiffuserCreate = false;

        /// <summary>
        /// 機械基礎作成有効フラグ
        /// </summary>
        private bool machineFoundationCreate = false;

        /// <summary>
        /// 鋼材作成有効フラグ
        /// </summary>
        private bool steelCreate = false;

        /// <summary>
        /// アクセスドア作成有効フラグ
        /// </summary>
        private bool accessDoorCreate = false;

        /// <summary>
        /// EL配管作成有効フラグ
        /// </summary>
        private bool eLPipeCreate = false;

        /// <summary>
        /// EL電線管作成有効フラグ
        /// </summary>
        private bool eLCableCreate = false;
        #endregion

        /// <summary>
        /// RebroScriptTest クラスのインスタンスを初期化します。
        /// </summary>
        public RebroScriptTest()
        {
            /// 処理なし
        }

        /// <summary>
        /// コマンドを初期化します。
        /// </summary>
        /// <param name="cmd">コマンド名です。</param>
        /// <param name="args">その他パラメータです。</param>
        /// <returns>初期化処理を正常に終了した場合は true。異常終了した場合は false を返します。</returns>
        public override bool OnInitialize(
            string[] cmd,
            string[] args,
            SelectEntity selectEntity)
        {
            // The mode comes from the fourth command token, and the length test runs first so that
            // a shorter array cannot throw on cmd[3]. For example, four tokens ending in
            // RouteTrace select script writing, while three tokens, or any other fourth token,
            // select script loading. The args and selectEntity inputs are not read, and the method
            // returns true on every path.
            if (3 < cmd.Length && cmd[3] == "RouteTrace")
            {
                createFlag = true;
            }
            else
            {
                createFlag = false;
            }

            return true;
        }

        /// <summary>
        /// コマンドを実行します。
        /// </summary>
        public override void OnStart()
        {
            // createFlag was fixed by OnInitialize. Both paths return early on their own when the
            // user cancels a dialog, and CommandEnd runs after either path returns normally, so a
            // cancelled dialog still ends the command.
            if (createFlag)
            {
                // スクリプトファイル作成
                CreateScriptFile();
            }
            else
            {
                // レブロスクリプト読み込み
                DebugRebroScriptLoad();
            }

            // コマンドを終了する。
            base.CommandEnd();
        }

        /// <summary>
        /// レブロスクリプトファイル読み込み
        /// </summary>
        private void DebugRebroScriptLoad()
        {
            // Loading needs two confirmations, the debug dialog first and then the file picker.
            // Cancelling either one returns before the stored folder or the script engine is
            // touched.
            if (ModalDialog.Show(new RebroScriptLoadDebugDialog()) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            // The filter and DefaultExt limit the picker to files with the RebroScript extension
            // and add that extension when the user types a bare name.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "レブロスクリプトファイル (*.RebroScript)" + "|*.RebroScript";
            dialog.Title = "レブロスクリプトファイルの読み込み";
            dialog.DefaultExt = "RebroScript";

            // 直近のフォルダを設定する。
            const string paramFolderName = "RebroScript.LoadFolder";
            // The picker starts in the folder stored under the load-folder key. RestoreDirectory
            // makes the dialog put the process working directory back after it closes.
            dialog.InitialDirectory = Parameters.GetDirectory(paramFolderName);
            dialog.RestoreDirectory = true;
            if (ModalDialog.Show(dialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            string title;
            try
            {
                // 読み込むレブロスクリプトファイルがあるフォルダを直近のフォルダとして保存する。
                const string paramName = "RebroScript.LoadFolder";
                // The chosen folder is stored before Script.Load runs, so it is remembered for the
                // next load even when loading then throws.
                Parameters.set_String(paramName, Path.GetDirectoryName(dialog.FileName));

                Script.Load(dialog.FileName);
            }
            catch (Exception exception)
            {
                // Any exception from storing the folder or from loading is shown with its message
                // appended and is not rethrown, so OnStart still goes on to CommandEnd.
                title = "レブロスクリプトファイルの読み込み";
                ValleLia.Application.MessageBox.ShowError(
                    "レブロスクリプトファイルの読み込みに失敗しました。" + exception.Message,
                    title);
            }

            // GC.KeepAlive keeps this command instance reachable by the collector until this
            // point; most return paths of the builder methods below end with the same call.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// スクリプトファイル作成
        /// </summary>
        private void CreateScriptFile()
        {
            // The options dialog is kept in a variable because its check-box properties are read
            // only after the save dialog has also been confirmed.
            RebroScriptCreateDebugDialog dialog = new RebroScriptCreateDebugDialog();
            if (ModalDialog.Show(dialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = "レブロスクリプトファイル (*.RebroScript)" + "|*.RebroScript";
            fileDialog.Title = "レブロスクリプトファイルの保存";
            fileDialog.DefaultExt = "RebroScript";

            // 直近のフォルダを設定する。
            const string paramFolderName = "RebroScript.SaveFolder";
            fileDialog.InitialDirectory = Parameters.GetDirectory(paramFolderName);
            // The proposed name is today's date as month, day and four-digit year, eight digits
            // with no separators. GetUniqueFileName then receives it with the start folder and
            // extension, and its result replaces the proposed name.
            fileDialog.FileName = System.DateTime.Today.ToString("MMddyyyy");
            fileDialog.FileName = StringConvert.GetUniqueFileName(
                fileDialog.InitialDirectory,
                fileDialog.FileName,
                fileDialog.DefaultExt);
            if (ModalDialog.Show(fileDialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            // The flags are copied only after both dialogs are confirmed, so a cancelled run
            // leaves the fields unchanged. The builder methods below read these fields, not the
            // dialog, so the copy has to happen before they run.
            this.pipeCreate = dialog.IsPipe;
            this.ductCreate = dialog.IsDuct;
            this.spiralDuctCreate = dialog.IsSpiralDuct;
            this.flexibleDuctCreate = dialog.IsFlexibleDuct;
            this.elRackCreate = dialog.IsElRack;
            this.electricWireCreate = dialog.IsElectricWire;
            this.partsCreate = dialog.IsParts;
            this.airDiffuserCreate = dialog.IsAirDiffuser;
            this.machineFoundationCreate = dialog.IsMachineFoundation;
            this.steelCreate = dialog.IsSteel;
            this.accessDoorCreate = dialog.IsAccessDoor;
            this.eLPipeCreate = dialog.IsELPipe;
            this.eLCableCreate = dialog.IsELCable;

            // Plotting sections are built first and the routing and part sections are appended to
            // the same list afterwards, so the saved file keeps that order.
            ScriptInfos scriptInfos = new ScriptInfos();
            this.CreateScriptInfos(scriptInfos);
            this.CreateScriptRootAndPartsInfos(scriptInfos);

            string title;
            try
            {
                // 保存するレブロスクリプトファイルがあるフォルダを直近のフォルダとして保存する。
                const string paramName = "RebroScript.SaveFolder";
                // As with loading, the folder is stored before Save runs, so it is remembered even
                // if writing the file fails.
                Parameters.set_String(paramName, Path.GetDirectoryName(fileDialog.FileName));
                scriptInfos.Save(fileDialog.FileName);
            }
            catch (Exception exception)
            {
                // A failure while storing the folder or writing the file is reported with the
                // exception message and not rethrown. The built list is then dropped.
                title = "レブロスクリプトファイルの保存";
                ValleLia.Application.MessageBox.ShowError(
                    "レブロスクリプトファイルの保存に失敗しました。" + exception.Message,
                    title);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ScriptInfos を作成します。
        /// </summary>
        /// <param name="scriptInfos">スクリプト情報</param>
        private void CreateScriptInfos(ScriptInfos scriptInfos)
        {
            // The Enter and ESC key entries are built once, and the same two instances close every
            // plotting section below. Each section therefore reads Command, its entity entries,
            // Enter, ESC.
            ScriptInfo enter = new ScriptInfo();
            ScriptInfo esc = new ScriptInfo();
            esc.CommandType = ScriptInfo.Type.Key;
            esc.ParamID = "ESC";
            esc.ParamValue = string.Empty;

            enter.CommandType = ScriptInfo.Type.Key;
            enter.ParamID = "Enter";
            enter.ParamValue = string.Empty;

            List<MachineFoundation>
                machineFoundations = new List<MachineFoundation>();
            List<SteelOfHType> steelOfHTypes = new List<SteelOfHType>();
            List<SteelOfLType> steelOfLTypes = new List<SteelOfLType>();
            List<SteelOfCType> steelOfCTypes = new List<SteelOfCType>();
            List<Diffuser> diffusers = new List<Diffuser>();
            List<FacilityEntity> accessDoors = new List<FacilityEntity>();

            // Each entity lands in at most one list, because the casts are tried in order and the
            // first match ends that iteration through continue. An access door is recognised only
            // by its EntityType string, and entities of other kinds are ignored here. This scan
            // applies no viewport visibility filter, unlike the routing scan in
            // CreateScriptRootAndPartsInfos.
            foreach (DbEntity dbEntity in this.Database.FindEntities())
            {
                MachineFoundation machineFoundation = dbEntity as MachineFoundation;
                if (machineFoundation != null)
                {
                    machineFoundations.Add(machineFoundation);
                    continue;
                }

                SteelOfHType steelOfHType = dbEntity as SteelOfHType;
                if (steelOfHType != null)
                {
                    steelOfHTypes.Add(steelOfHType);
                    continue;
                }

                SteelOfLType steelOfLType = dbEntity as SteelOfLType;
                if (steelOfLType != null)
                {
                    steelOfLTypes.Add(steelOfLType);
                    continue;
                }

                SteelOfCType steelOfCType = dbEntity as SteelOfCType;
                if (steelOfCType != null)
                {
                    steelOfCTypes.Add(steelOfCType);
                    continue;
                }

                Diffuser diffuser = dbEntity as Diffuser;
                if (diffuser != null)
                {
                    diffusers.Add(diffuser);
                    continue;
                }

                FacilityEntity accessdoor = dbEntity as FacilityEntity;
                // The string comparison is exact, so an entity whose EntityType differs in any
                // character is not treated as an access door.
                const string entityType = "Facility.Machine.Accessdoor";
                if (accessdoor != null && accessdoor.EntityType == entityType)
                {
                    accessDoors.Add(accessdoor);
                    continue;
                }
            }

            // A section is written only when its flag is set and at least one entity was found. A
            // drawing without foundations therefore produces no PlottingMachineFoundation command
            // at all.
            if (this.machineFoundationCreate && 0 < machineFoundations.Count)
            {
                ScriptInfo command = new ScriptInfo();
                command.CommandType = ScriptInfo.Type.Command;
                command.ParamID = "PlottingMachineFoundation";
                command.ParamValue = string.Empty;
                scriptInfos.Add(command);

                foreach (MachineFoundation machineFoundation in machineFoundations)
                {
                    scriptInfos.AddRange(this.GetScriptInfosForMachineFoundation(machineFoundation));
                }

                scriptInfos.Add(enter);
                scriptInfos.Add(esc);
            }

            // All three steel shapes share one PlottingSteel section. H members come first, then
            // L, then C, each in database order, and the section opens when any of the three lists
            // has an entry.
            if (this.steelCreate)
            {
                if (0 < steelOfHTypes.Count ||
                    0 < steelOfLTypes.Count ||
                    0 < steelOfCTypes.Count)
                {
                    ScriptInfo command = new ScriptInfo();
                    command.CommandType = ScriptInfo.Type.Command;
                    command.ParamID = "PlottingSteel";
                    command.ParamValue = string.Empty;
                    scriptInfos.Add(command);

                    foreach (SteelOfHType steelOfHType in steelOfHTypes)
                    {
                        scriptInfos.AddRange(this.GetScriptInfosForSteelOfHType(steelOfHType));
                    }

                    foreach (SteelOfLType steelOfLType in steelOfLTypes)
                    {
                        scriptInfos.AddRange(this.GetScriptInfosForSteelOfLType(steelOfLType));
                    }

                    foreach (SteelOfCType steelOfCType in steelOfCTypes)
                    {
                        scriptInfos.AddRange(this.GetScriptInfosForSteelOfCType(steelOfCType));
                    }

                    scriptInfos.Add(enter);
                    scriptInfos.Add(esc);
                }
            }

            // Diffusers follow the same pattern: one PlottingAirDiffuser command, one block of
            // entries per diffuser, then Enter and ESC.
            if (this.airDiffuserCreate && 0 < diffusers.Count)
            {
                ScriptInfo command = new ScriptInfo();
                command.CommandType = ScriptInfo.Type.Command;
                command.ParamID = "PlottingAirDiffuser";
                command.ParamValue = string.Empty;
                scriptInfos.Add(command);

                foreach (Diffuser diffuser in diffusers)
                {
                    scriptInfos.AddRange(this.GetScriptInfosForDiffuser(diffuser));
                }

                scriptInfos.Add(enter);
                scriptInfos.Add(esc);
            }

            // Access doors are written last among the plotting sections, again only when the flag
            // is set and the list is not empty.
            if (this.accessDoorCreate && 0 < accessDoors.Count)
            {
                ScriptInfo command = new ScriptInfo();
                command.CommandType = ScriptInfo.Type.Command;
                command.ParamID = "PlottingAccessdoor";
                command.ParamValue = string.Empty;
                scriptInfos.Add(command);

                foreach (FacilityEntity accessdoor in accessDoors)
                {
                    scriptInfos.AddRange(this.GetScriptInfosForAccessdoor(accessdoor));
                }

                scriptInfos.Add(enter);
                scriptInfos.Add(esc);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ScriptInfos を作成します。
        /// </summary>
        /// <param name="scriptInfos">スクリプト情報</param>
        private void CreateScriptRootAndPartsInfos(ScriptInfos scriptInfos)
        {
            // Entities are visited in database order, and each enabled kind is tested on every
            // entity that survives the two skips below.
            DbEntities objects = this.Database.FindEntities();

            // commandName remembers the last command written. Consecutive entities of one kind
            // share a single command, and a change of kind closes the old command and opens a new
            // one.
            string commandName = string.Empty;
            DbEntities flexibleDucts = new DbEntities();
            // ids is shared with the helper methods, which add every entity they consume,
            // including whole route chains. Later members of a chain that was already written are
            // therefore skipped at the top of the loop.
            UInt32Collection ids = new UInt32Collection();
            foreach (DbEntity dbEntity in objects)
            {
                if (ids.Contains(dbEntity.ID))
                {
                    continue;
                }

                // With a current viewport, entities not drawn in it are skipped. With no current
                // viewport, every entity is considered.
                if (this.Database.CurrentViewport != null && !dbEntity.IsDraw(this.Database.CurrentViewport))
                {
                    continue;
                }
                
                //電線
                if (this.electricWireCreate)
                {
                    // An electric wire goes through the machine path of CreateScriptFileMain,
                    // which writes its vertex points and records its ID.
                    ElectricWire electricWire = dbEntity as ElectricWire;
                    if (electricWire != null)
                    {
                        const string entityTypeName = "RoutingElectricWire";
                        scriptInfos.AddRange(this.CreateScriptFileMain(
                           (commandName.Equals(entityTypeName)),
                           entityTypeName,
                           electricWire,
                           ids));
                        // Recording the name lets the next wire reuse the open command. For
                        // example, a wire, another wire, then a pipe give RoutingElectricWire
                        // once, entries for both wires, then ESC and RoutingPipe.
                        commandName = (entityTypeName);
                    }
                }
                if (this.pipeCreate)
                {
                    Pipe pipe = dbEntity as Pipe;
                    // Pipe-like entities are told apart by predicates, not by type. The same Pipe
                    // cast is tested with IsPipe here and with IsSpiralDuct, IsFlexibleDuct,
                    // IsElPipe and IsElCablePipe below, each under its own flag and command name.
                    if (pipe != null && pipe.IsPipe())
                    {
                        const string entityTypeName = "RoutingPipe";
                        scriptInfos.AddRange(this.CreateScriptFileMain(
                            commandName.Equals(entityTypeName),
                            entityTypeName,
                            pipe,
                            ids));
                        commandName = entityTypeName;
                    }
                }

                if (this.ductCreate)
                {
                    Duct duct = dbEntity as Duct;
                    if (duct != null)
                    {
                        const string entityTypeName = "RoutingDuct";
                        scriptInfos.AddRange(this.CreateScriptFileMain(
                           (commandName.Equals(entityTypeName)),
                           entityTypeName,
                           duct,
                           ids));
                        commandName = (entityTypeName);
                    }
                }

                if (this.spiralDuctCreate)
                {
                    Pipe pipe = dbEntity as Pipe;
                    if (pipe != null && pipe.IsSpiralDuct())
                    {
                        const string entityTypeName = "RoutingSpiralduct";
                        scriptInfos.AddRange(this.CreateScriptFileMain(
                            commandName.Equals(entityTypeName),
                            entityTypeName,
                            pipe,
                            ids));
                        commandName = entityTypeName;
                    }
                }

                if (this.flexibleDuctCreate)
                {
                    Pipe pipe = dbEntity as Pipe;
                    if (pipe != null && pipe.IsFlexibleDuct())
                    {
                        // Flexible ducts are only collected during the scan and written after it,
                        // so their section comes after all other routing and part entries and
                        // before the final ESC.
                        flexibleDucts.Add(pipe);
                    }
                }

                if (this.elRackCreate)
                {
                    ElRack elRack = dbEntity as ElRack;
                    if (elRack != null)
                    {
                        const string entityTypeName = "RoutingElectricrack";
                        scriptInfos.AddRange(this.CreateScriptFileMain(
                            commandName.Equals(entityTypeName),
                            entityTypeName,
                            elRack,
                            ids));
                        commandName = entityTypeName;
                    }
                }

                if (this.partsCreate)
                {
                    // Parts are machines for which IsEndOfUse, IsElectricWireSymbol and IsDummy
                    // are all false and whose EntityType is not the access door type. Access doors
                    // are written by the PlottingAccessdoor section of CreateScriptInfos instead.
                    Machine machine = dbEntity as Machine;
                    const string entityType = "Facility.Machine.Accessdoor";
                    if (machine != null &&
                        !machine.IsEndOfUse() &&
                        !machine.IsElectricWireSymbol() &&
                        !machine.IsDummy() &&
                        machine.EntityType != entityType)
                    {
                        const string entityTypeName = "PlottingKBparts";
                        scriptInfos.AddRange(this.CreateScriptFileMain(
                            (commandName.Equals(entityTypeName)),
                            entityTypeName,
                            machine,
                            ids));
                        commandName = (entityTypeName);
                    }
                }

                //EL配管
                if (this.eLPipeCreate)
                {
                    Pipe pipe = dbEntity as Pipe;
                    // EL pipes and EL cable pipes below use the routing path, so a whole chain of
                    // them is written when its first visible member is reached.
                    if (pipe != null && pipe.IsElPipe())
                    {
                        const string entityTypeName = "RoutingELPipe";
                        scriptInfos.AddRange(this.CreateScriptFileMain(
                           (commandName.Equals(entityTypeName)),
                           entityTypeName,
                           pipe,
                           ids));
                        commandName = (entityTypeName);
                    }
                }

                //EL電線管
                if (this.eLCableCreate)
                {
                    Pipe pipe = dbEntity as Pipe;
                    if (pipe != null && pipe.IsElCablePipe())
                    {
                        const string entityTypeName = "RoutingELCable";
                        scriptInfos.AddRange(this.CreateScriptFileMain(
                           (commandName.Equals(entityTypeName)),
                           entityTypeName,
                           pipe,
                           ids));
                        commandName = (entityTypeName);
                    }
                }
            }

            if (this.flexibleDuctCreate)
            {
                // The deferred flexible ducts are written in the order they were collected. The
                // first one opens RoutingFlexibleduct and, once ids holds any entry, an ESC is
                // written first to close the previous command.
                foreach (DbEntity dbEntity in flexibleDucts)
                {
                    const string entityTypeName = "RoutingFlexibleduct";
                    scriptInfos.AddRange(this.CreateScriptFileMain(
                            (commandName.Equals(entityTypeName)),
                            entityTypeName,
                            dbEntity,
                            ids));
                    commandName = (entityTypeName);
                }
            }

            // A closing ESC is appended unconditionally, so even a script with no routing or parts
            // ends with one ESC key.
            ScriptInfo command = new ScriptInfo();
            command.CommandType = ScriptInfo.Type.Key;
            command.ParamID = "ESC";
            command.ParamValue = string.Empty;
            scriptInfos.Add(command);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// ScriptInfos を作成します。
        /// </summary>
        /// <param name="cmdCreate">コマンドの送信フラグ</param>
        /// <param name="commandName">コマンド名</param>
        /// <param name="dbEntity">データベースエンティティ</param>
        /// <param name="ids">処理済みのID</param>
        private ScriptInfos CreateScriptFileMain(bool cmdCreate, string commandName, DbEntity dbEntity, UInt32Collection ids)
        {
            // スクリプト内包体
            ScriptInfos scriptInfos = new ScriptInfos();

            // cmdCreate is false when the caller's previous command differs from commandName. An
            // ESC then closes the earlier command, but only once ids holds an entry, and the new
            // command is sent with its ParamValue left unset. For the very first entity ids is
            // empty, so the script begins with the command itself.
            if (!cmdCreate)
            {
                if (0 < ids.Count)
                {
                    // 送信 ESC
                    ScriptInfo escCommand = new ScriptInfo();
                    escCommand.CommandType = ScriptInfo.Type.Key;
                    escCommand.ParamID = "ESC";
                    escCommand.ParamValue = string.Empty;
                    scriptInfos.Add(escCommand);
                }

                // コマンド送信
                ScriptInfo command = new ScriptInfo();
                command.CommandType = ScriptInfo.Type.Command;
                command.ParamID = commandName;
                scriptInfos.Add(command);
            }

            // Electric wires and PlottingKBparts are written from their own parameters through
            // CreateScriptFileForMachine, and their ID is recorded here. Every other command is
            // treated as a route and passed, cast to FacilityEntity, to
            // CreateScriptFileForPipingCreate, which records the IDs it consumes itself.
            if (!commandName.Equals("RoutingElectricWire") && !commandName.Equals("PlottingKBparts"))
            {
                // 機器情報のセット
                FacilityEntity fEntity = dbEntity as FacilityEntity;
                scriptInfos.AddRange(this.CreateScriptFileForPipingCreate(fEntity, ids));
            }
            else
            {
                scriptInfos.AddRange(this.CreateScriptFileForMachine(dbEntity, ids));
                ids.Add(dbEntity.ID);
            }

            GC.KeepAlive(this);
            return scriptInfos;
        }

        /// <summary>
        /// ScriptInfos を作成します。
        /// </summary>
        /// <param name="dbEntity">データベースエンティティ</param>
        /// <param name="ids">処理済みのID</param>
        private ScriptInfos CreateScriptFileForMachine(DbEntity dbEntity, UInt32Collection ids)
        {
            // スクリプト内包体
            ScriptInfos scriptInfos = new ScriptInfos();
            
            // 鳥瞰図の場合
            if (this.Database.CurrentViewportID != 0 && this.Database.CurrentViewport.CommonTopPlane)
            {
                // スクリプト情報の取得
                List<System.Tuple<string, string>> parameters = new List<System.Tuple<string, string>>();
                // Nothing is written unless a viewport ID is set and that viewport's
                // CommonTopPlane holds. When it does, the entity supplies name/value pairs for the
                // current viewport, and each pair becomes a Param entry in the order given.
                dbEntity.GetParameterForRebroScript(parameters, this.Database.CurrentViewportID);

                // スクリプトの作成
                for (int index = 0; index < parameters.Count; ++index)
                {
                    System.Tuple<string, string > parameter = parameters[index];

                    ScriptInfo command = new ScriptInfo();
                    command.CommandType = ScriptInfo.Type.Param;
                    command.ParamID = parameter.Item1;
                    command.ParamValue = parameter.Item2;
                    scriptInfos.Add(command);
                }

                // A wire sends each vertex as a Point with its Z set to 0, then Enter to finish
                // the line. For example, vertices at Z 2500 are written as points at Z 0, followed
                // by Enter.
                ElectricWire electricWire = dbEntity as ElectricWire;
                if(electricWire != null)
                {
                    // 送信 Point
                    for (int index = 0; index < electricWire.Points.Count; ++index)
                    {
                        ScriptInfo pointCommand = new ScriptInfo();
                        pointCommand.CommandType = ScriptInfo.Type.Point;
                        pointCommand.ParamID = string.Empty;
                        Point elWirePoint = electricWire.Points[index];
                        elWirePoint.Z = 0;
                        pointCommand.ParamValue = elWirePoint.ToString();
                        scriptInfos.Add(pointCommand);
                    }

                    // 送信 Enter
                    ScriptInfo enterCommand = new ScriptInfo();
                    enterCommand.CommandType = ScriptInfo.Type.Key;
                    enterCommand.ParamID = "Enter";
                    enterCommand.ParamValue = string.Empty;
                    scriptInfos.Add(enterCommand);
                }
                else
                {
                    // 送信 Point
                    FacilityEntity entity = dbEntity as FacilityEntity;
                    // Any other facility entity, such as a part, sends only its base point with Z
                    // set to 0 and no Enter. An entity that is not a FacilityEntity gets
                    // parameters but no point.
                    if (entity != null)
                    {
                        ScriptInfo pointCommand = new ScriptInfo();
                        pointCommand.CommandType = ScriptInfo.Type.Point;
                        pointCommand.ParamID = string.Empty;
                        Point facilityBasePoint = entity.BasePoint;
                        facilityBasePoint.Z = 0;
                        pointCommand.ParamValue = facilityBasePoint.ToString();
                        scriptInfos.Add(pointCommand);
                    }
                }

                GC.KeepAlive(this);
                return scriptInfos;
            }

            // This path is taken when the viewport test fails. The caller still records the ID, so
            // the entity is treated as done with at most a command entry written for it.
            GC.KeepAlive(this);
            return scriptInfos;
        }

        /// <summary>
        /// ScriptInfos を作成します。
        /// </summary>
        /// <param name="fEntity">機器エンティティ</param>
        /// <param name="ids">処理済みのID</param>
        private ScriptInfos CreateScriptFileForPipingCreate(FacilityEntity fEntity, UInt32Collection ids)
        {
            // Builds the routing steps for the whole chain fEntity belongs to. It finds the
            // chain's starting route, lists route IDs from there, groups consecutive routes with
            // equal parameters apart from Height and Floor, and writes each group as parameters,
            // points and Enter. IDs it passes over or writes go into ids, except those whose
            // EntityTypeName differs from fEntity.
            ScriptInfos scriptInfos = new ScriptInfos();

            // 鳥瞰図の場合
            if (this.Database.CurrentViewportID != 0 && this.Database.CurrentViewport.CommonTopPlane)
            {
                // 渡された情報が空だったら処理しない
                if (fEntity == null)
                {
                    // A null entity, as produced by a failed cast in CreateScriptFileMain, yields
                    // an empty list.
                    return scriptInfos;
                }

                List<uint> ductIds = new List<uint>();

                // フレキ系だったら処理しない
                if (!fEntity.IsFlexiblePipe() && !fEntity.IsFlexibleDuct() && !fEntity.IsRefrigerantPipe())
                {
                    // Rigid routes find their chain through the container node tree. Flexible
                    // pipes, flexible ducts and refrigerant pipes take the else branch and use
                    // GetBendRouteIDs instead.
                    ContainerNode tmp = fEntity.GetContainerNode();

                    // 親に遡り、始点の納まりが決まっているルートまで遡る
                    if (tmp != null)
                    {
                        ContainerNode result = tmp;

                        bool parentUp = false;
                        // The upward walk runs only when the node has a parent. A node without one
                        // is itself the starting route through result.
                        if (tmp.Parent != null)
                        {
                            // Each step reads whether the node's entity is a vertical route,
                            // remembers the node when IsRoute holds, and climbs one level. For an
                            // entity that is not a Pipe, Duct or ElRack, parentUp keeps its value
                            // from the previous step.
                            while (true)
                            {
                                DbEntity dbTmp = this.Database.FindEntity(tmp.ID);
                                Pipe pipTmp = dbTmp as Pipe;
                                if (pipTmp != null)
                                {
                                    parentUp = pipTmp.IsVerticalRoute();
                                }
                                else
                                {
                                    Duct duct = dbTmp as Duct;
                                    if (duct != null)
                                    {
                                        parentUp = duct.IsVerticalRoute();
                                    }
                                    else
                                    {
                                        ElRack elrack = dbTmp as ElRack;
                                        if (elrack != null)
                                        {
                                            parentUp = elrack.IsVerticalRoute();
                                        }
                                    }
                                }

                                if (tmp.IsRoute())
                                {
                                    result = tmp;
                                }

                                tmp = tmp.Parent;
                                // After the climb, tmp is the parent node, which is not null
                                // because the loop only continues while the current node has a
                                // parent. When the node just left was not vertical and the new
                                // node has no parent, or its parent's BranchNodeCount is not 1,
                                // the new node is taken as result if it is a route, and the walk
                                // stops. For example, a horizontal node under a node whose own
                                // parent branches twice stops the walk at that middle node.
                                if (!parentUp && (tmp.Parent == null || tmp.Parent.BranchNodeCount != 1))
                                {
                                    if (tmp.IsRoute())
                                    {
                                        result = tmp;
                                    }

                                    break;
                                }

                                // Reaching a node without a parent also stops the walk. In that
                                // case the root is not recorded, and result keeps the last route
                                // seen.
                                if (tmp.Parent == null)
                                {
                                    break;
                                }
                            }
                        }

                        // 先頭ルート
                        ductIds.Add(result.ID);

                        // 子に分岐がなくなるまで処理
                        // 先頭ルートから先を処理する
                        tmp = result;
                        // From the starting route the walk follows
                        // GetMainRoadNodeWithBranchingNodeOfOtherNodeSide, given the current
                        // node's parent, and lists each route node's ID in order. Non-route nodes
                        // are stepped through without being listed. The walk stops when no node
                        // comes back or when a listed ID appears again, so a chain that links back
                        // on itself cannot loop forever.
                        if (tmp != null)
                        {
                            while (true)
                            {
                                tmp = tmp.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(tmp.Parent);
                                if (tmp == null)
                                {
                                    break;
                                }
                                else
                                {
                                    if (tmp.IsRoute())
                                    {
                                        if (ductIds.Contains(tmp.ID))
                                        {
                                            break;
                                        }

                                        ductIds.Add(tmp.ID);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Flexible and refrigerant lines take their chain directly from the entity's
                    // bend route IDs, with no tree walk.
                    ductIds = fEntity.GetBendRouteIDs();
                }

                List<List<System.Tuple<string, string>>> script = new List<List<System.Tuple<string, string>>>();
                List<List<FacilityEntity>> ducts = new List<List<FacilityEntity>>();

                // Each listed ID not yet in ids is looked up. A route of the same EntityTypeName
                // either extends the last group or opens a new one. IDs whose entity is missing or
                // not a route are still added to ids. Routes of another EntityTypeName are left
                // out of ids, so that a later pass for their own kind can still pick them up.
                int ductIdsIndex = 0;
                if (0 < ductIds.Count)
                {
                    do
                    {
                        if (!ids.Contains(ductIds[ductIdsIndex]))
                        {
                            // FacilityEntityのインスタンス化
                            FacilityEntity facility = this.Database.FindEntity(ductIds[ductIdsIndex]) as FacilityEntity;

                            // IDの格納
                            if (facility != null && facility.IsRoute())
                            {

                                // EntityTypeNameの比較、違ったら処理しない
                                if (!fEntity.EntityTypeName.Equals(facility.EntityTypeName))
                                {
                                    // Inside a do-while, continue jumps to the while condition,
                                    // which still advances ductIdsIndex. The route is therefore
                                    // skipped without its ID being recorded.
                                    continue;
                                }

                                // スクリプト情報の取得
                                List<System.Tuple<string, string>> parameters = new List<System.Tuple<string, string>>();
                                // Parameters are read for the current viewport, as in the machine
                                // path, and serve both for grouping and later as the group's Param
                                // entries.
                                facility.GetParameterForRebroScript(parameters, this.Database.CurrentViewportID);

                                // The comparison is made only against the parameter list that
                                // opened the most recent group, so routes must be consecutive in
                                // the chain to merge, and equal parameters seen again after a
                                // different group start a fresh group. A different parameter count
                                // prevents merging. For example, Size 50 at Height 2500 followed
                                // by Size 50 at Height 3000 merges, while Size 65 opens a new
                                // group.
                                bool isRoute = true;
                                // 初期は絶対に実行しない
                                if (0 < script.Count)
                                {
                                    // 一つ前に登録した情報の最後の情報を取る
                                    List<System.Tuple<string, string>> beforeParam = script[script.Count - 1];

                                    // 各パラメータが一致しなければisRouteをfalseにする。
                                    isRoute = (beforeParam.Count == parameters.Count) ? isRoute : false;
                                    for (int paramIndex = 0; paramIndex < beforeParam.Count; ++paramIndex)
                                    {
                                        System.Tuple<string, string> before = beforeParam[paramIndex];
                                        System.Tuple<string, string> now = parameters[paramIndex];

                                        // HeightとFloorは比較しない
                                        const string floorTest = "Height";
                                        const string floor = "Floor";
                                        // Pairs keyed Height or Floor in the earlier list are not
                                        // compared, so a run that only changes level stays one
                                        // group. Every other key and value must match exactly as
                                        // text.
                                        if (!before.Item1.Equals(floorTest) && !before.Item1.Equals(floor))
                                        {
                                            if (!before.Item1.Equals(now.Item1) || !before.Item2.Equals(now.Item2))
                                            {
                                                isRoute = false;
                                                break;
                                            }
                                        }
                                    }

                                    // Scriptでのルート追加
                                    if (isRoute)
                                    {
                                        // A merged route joins the last group's entity list and is
                                        // recorded in ids at once. The continue skips both the
                                        // group creation below and the ids.Add at the end of the
                                        // iteration.
                                        ducts[script.Count - 1].Add(facility);
                                        ids.Add(facility.ID);
                                        continue;
                                    }
                                }

                                // A new group pairs a one-element entity list with its parameter
                                // list. ducts and script are kept index-aligned, and the writing
                                // loop below relies on that alignment.
                                List<FacilityEntity> temp = new List<FacilityEntity>();
                                temp.Add(facility);
                                ducts.Add(temp);
                                script.Add(parameters);
                            }

                            ids.Add(ductIds[ductIdsIndex]);
                        }
                    }
                    while (++ductIdsIndex < ductIds.Count);
                }

                // Each group becomes one drawing sequence: points are gathered from its members,
                // then its parameters, points and an Enter are written. A group that yields no
                // points writes nothing at all.
                int index = 0;
                if (0 < script.Count)
                {
                    do
                    {
                        List<FacilityEntity> duct = ducts[index];
                        PointArray points = new PointArray();
                        int midIndex = 0;
                        if (0 < duct.Count)
                        {
                            do
                            {
                                // Only members with an item chained at both the start and the end
                                // contribute points. A member missing either chained item adds
                                // none.
                                if (duct[midIndex].get_ChainedItem(EndPoint.Start) != null && duct[midIndex].get_ChainedItem(EndPoint.End) != null)
                                {
                                    // 設備であれば
                                    Pipe pipe = duct[midIndex] as Pipe;
                                    // Pipes passing IsPipe that are not refrigerant pipes use
                                    // their bend-centre end points, and such a pipe with near-zero
                                    // LengthRealLines adds nothing. Refrigerant pipes and pipes
                                    // failing IsPipe fall through to the other branches.
                                    if (pipe != null && pipe.IsPipe() && !pipe.IsRefrigerantPipe())
                                    {
                                        // 長さが0以外であれば
                                        if (!Calc.IsNearZero(pipe.LengthRealLines))
                                        {
                                            // 両端の Z 方向の値から、斜めになっている場合に回避するため、高さを置く場所は0に固定する
                                            Point startPoint = pipe.BendCenterStartPoint;
                                            Point endPoint = pipe.BendCenterEndPoint;

                                            // Z値を保持
                                            double height = startPoint.Z;

                                            // 垂直で無いなら高さが同じかどうか判定する
                                            double differenceBetweenZ = System.Math.Abs(endPoint.Z - height);
                                            // When a non-vertical pipe's ends differ in Z, the end
                                            // is levelled to the start's Z. For example, ends at Z
                                            // 2500 and 2520 are both written at 2500, while a
                                            // vertical pipe keeps both heights.
                                            if (!pipe.IsVerticalRoute() && !Calc.IsNearZero(differenceBetweenZ))
                                            {
                                                // 始点の高さに合わせる
                                                endPoint.Z = height;
                                            }

                                            // 保持
                                            points.Add(startPoint);
                                            points.Add(endPoint);
                                        }
                                    }
                                    else
                                    {
                                        // 設備であれば
                                        ElRack elRack = duct[midIndex] as ElRack;
                                        // Each rack end point is the centre of the item chained at
                                        // that end, moved against the member's Normal by half the
                                        // ElRackH parameter. For example, ElRackH 200 with a unit
                                        // Normal pointing up and a chained centre at Z 3000 gives
                                        // a point at Z 2900.
                                        if (elRack != null)
                                        {
                                            string elRackH = string.Empty;
                                            elRack.GetParameter("ElRackH", ref elRackH);
                                            Point elRackNormal = duct[midIndex].Normal * StringConvert.ToDouble(elRackH) * 0.5;
                                            Point chainItemPoint1 = duct[midIndex].get_ChainedItem(EndPoint.Start).CenterPoint;
                                            Point elRackBasePoint1 = chainItemPoint1 - elRackNormal;
                                            Point elRackNormal2 = duct[midIndex].Normal * StringConvert.ToDouble(elRackH) * 0.5;
                                            Point chainItemPoint2 = duct[midIndex].get_ChainedItem(EndPoint.End).CenterPoint;
                                            Point elRackBasePoint2 = chainItemPoint2 - elRackNormal2;

                                            double differenceBetweenZ = System.Math.Abs(elRackBasePoint2.Z - elRackBasePoint1.Z);
                                            // When the two shifted points differ in Z and the
                                            // rack's Vector is not parallel to the viewport
                                            // normal, the member is skipped. The manual increment
                                            // is needed because continue in this do-while goes
                                            // straight to the condition and would otherwise test
                                            // the same member again without end.
                                            if (!Calc.IsNearZero(differenceBetweenZ))
                                            {
                                                Point xYPlane = this.Database.CurrentViewport.Normal;
                                                Point myVector = duct[midIndex].Vector;
                                                if (!myVector.IsParallel(xYPlane))
                                                {
                                                    ++midIndex;
                                                    continue;
                                                }
                                            }

                                            points.Add(elRackBasePoint1);
                                            points.Add(elRackBasePoint2);
                                        }
                                        else
                                        {
                                            // 設備であれば
                                            Duct durt = duct[midIndex] as Duct;
                                            // Ducts are shifted the same way by half the Duct_H
                                            // parameter but are added only when both points share
                                            // a Z. A duct whose ends differ in height adds no
                                            // points.
                                            if (durt != null)
                                            {
                                                string ductH = string.Empty;
                                                durt.GetParameter("Duct_H", ref ductH);
                                                Point elRackNormal = duct[midIndex].Normal * StringConvert.ToDouble(ductH) * 0.5;
                                                Point chainItemPoint1 = duct[midIndex].get_ChainedItem(EndPoint.Start).CenterPoint;
                                                Point elRackBasePoint1 = chainItemPoint1 - elRackNormal;
                                                Point elRackNormal2 = duct[midIndex].Normal * StringConvert.ToDouble(ductH) * 0.5;
                                                Point chainItemPoint2 = duct[midIndex].get_ChainedItem(EndPoint.End).CenterPoint;
                                                Point elRackBasePoint2 = chainItemPoint2 - elRackNormal2;

                                                double differenceBetweenZ = System.Math.Abs(elRackBasePoint2.Z - elRackBasePoint1.Z);
                                                if (Calc.IsNearZero(differenceBetweenZ))
                                                {
                                                    points.Add(elRackBasePoint1);
                                                    points.Add(elRackBasePoint2);
                                                }
                                            }
                                            else
                                            {
                                                // 情報のポイントの取得
                                                Point startPoint = duct[midIndex].get_ChainedItem(EndPoint.Start).CenterPoint;
                                                points.Add(startPoint);
                                                Point endPoint = duct[midIndex].get_ChainedItem(EndPoint.End).CenterPoint;
                                                points.Add(endPoint);
                                            }
                                        }
                                    }
                                }

                                ++midIndex;
                            }
                            while (midIndex < duct.Count);
                        }

                        // RemoveOnLinePoint runs on the gathered list before the count check, so
                        // the check below sees the reduced point list.
                        points.RemoveOnLinePoint(false);

                        if (0 < points.Count)
                        {
                            // The group's parameters come from the member that opened it. A Sloop
                            // entry is written with the value 0 and its real pair kept in
                            // tempTuple, to be re-sent only before level points below.
                            List<System.Tuple<string, string>> parameters = script[index];
                            System.Tuple<string, string> tempTuple = null;
                            int cnt = 0;
                            if (0 < parameters.Count)
                            {
                                do
                                {
                                    System.Tuple<string, string> parameter = parameters[cnt];

                                    ScriptInfo command = new ScriptInfo();
                                    command.CommandType = ScriptInfo.Type.Param;
                                    command.ParamID = parameter.Item1;
                                    command.ParamValue = parameter.Item2;

                                    const string testFloor = "Sloop";
                                    if (parameter.Item1.Equals(testFloor))
                                    {
                                        tempTuple = parameter;
                                        command.ParamValue = "0";
                                    }

                                    scriptInfos.Add(command);

                                    ++cnt;
                                }
                                while (cnt < parameters.Count);
                            }

                            int pointsCnt = 0;
                            if (0 < points.Count)
                            {
                                do
                                {
                                    // ポイント値チェック
                                    if (pointsCnt == 0)
                                    {
                                        ScriptInfo pointCommand = new ScriptInfo();
                                        pointCommand.CommandType = ScriptInfo.Type.Point;
                                        pointCommand.ParamID = string.Empty;
                                        Point firstFilePoint = points[0];
                                        firstFilePoint.Z = 0;
                                        pointCommand.ParamValue = firstFilePoint.ToString();
                                        scriptInfos.Add(pointCommand);
                                    }
                                    else
                                    {
                                        Point rightPoint = points[pointsCnt];
                                        Point leftPoint = points[pointsCnt - 1];

                                        // 高さが一緒の時は高さ設定を飛ばし、該当リストにあるパラメータを送信する。
                                        if (Calc.IsNearZero(rightPoint.Z - leftPoint.Z))
                                        {
                                            if (tempTuple != null)
                                            {
                                                const string floorTest = "0";
                                                if(tempTuple.Item2 != floorTest && !string.IsNullOrEmpty(tempTuple.Item2)){
                                                    // 送信 Param
                                                    ScriptInfo command = new ScriptInfo();
                                                    command.CommandType = ScriptInfo.Type.Param;
                                                    command.ParamID = tempTuple.Item1;
                                                    command.ParamValue = tempTuple.Item2;
                                                    scriptInfos.Add(command);
                                                }
                                            }

                                            ScriptInfo command2 = new ScriptInfo();
                                            command2.CommandType = ScriptInfo.Type.Point;
                                            command2.ParamID = string.Empty;
                                            Point zeroValue = points[pointsCnt];
                                            zeroValue.Z = 0;
                                            command2.ParamValue = zeroValue.ToString();
                                            scriptInfos.Add(command2);
                                        }
                                        else
                                        {
                                            // A change of Z writes Floor from the group's first
                                            // member, then Height as the point's Z minus that
                                            // floor's level, rounded to two decimals. For example,
                                            // a floor level of 10000 and Z 12750.456 give 2750.46.
                                            ScriptInfo command1 = new ScriptInfo();
                                            command1.CommandType = ScriptInfo.Type.Param;
                                            command1.ParamID = "Floor";
                                            command1.ParamValue = duct[0].BaseFloorName;
                                            scriptInfos.Add(command1);

                                            // 送信 Param
                                            ScriptInfo command = new ScriptInfo();
                                            command.CommandType = ScriptInfo.Type.Param;
                                            command.ParamID = "Height";
                                            double floorHeight = 0.0;
                                            this.FloorHeightSetting.GetFloorLevel(duct[0].BaseFloorName, ref floorHeight);
                                            double height = points[pointsCnt].Z - floorHeight;
                                            double heightVate = Calc.Round(height, 2);
                                            command.ParamValue = heightVate.ToString();
                                            scriptInfos.Add(command);

                                            // XZ方向への先端のルートを書いた時は送信しない
                                            Point directionVector = points[pointsCnt] - points[pointsCnt - 1];
                                            Point unitVector = directionVector.UnitVector();

                                            Point normal = this.Database.CurrentViewport.Normal;
                                            if (!unitVector.IsParallel(normal))
                                            {
                                                ScriptInfo pointCommand = new ScriptInfo();
                                                pointCommand.CommandType = ScriptInfo.Type.Point;
                                                pointCommand.ParamID = string.Empty;
                                                Point filePoint = points[pointsCnt];
                                                filePoint.Z = 0;
                                                pointCommand.ParamValue = filePoint.ToString();
                                                scriptInfos.Add(pointCommand);
                                            }
                                        }
                                    }

                                    ++pointsCnt;
                                }
                                while (pointsCnt < points.Count);
                            }

                            // Enter closes the group, so each group becomes one separately
                            // finished routing within the same command.
                            ScriptInfo testCommand = new ScriptInfo();
                            testCommand.CommandType = ScriptInfo.Type.Key;
                            testCommand.ParamID = "Enter";
                            testCommand.ParamValue = string.Empty;
                            scriptInfos.Add(testCommand);
                        }

                        ++index;
                    }
                    while (index < script.Count);
                }

                GC.KeepAlive(this);
                return scriptInfos;
            }

            // This path is reached when the viewport test fails, and it returns the empty list, so
            // the caller writes at most the command entry.
            GC.KeepAlive(this);
            return scriptInfos;
        }

        /// <summary>
        /// Script作成
        /// </summary>
        /// <param name="machineFoundation">機械基礎</param>
        private ScriptInfos GetScriptInfosForMachineFoundation(MachineFoundation machineFoundation)
        {
            // Writes one foundation as Layer, Height from IntervalFromBottom, Floor, the sizes W,
            // H and D, an optional Rotate and the base point. Unlike the routing points, the base
            // point keeps its Z.
            ScriptInfos scriptInfos = new ScriptInfos();

            // レイヤー名指定
            ScriptInfo layername = new ScriptInfo();
            layername.CommandType = ScriptInfo.Type.Param;
            layername.ParamID = "Layer";
            layername.ParamValue = machineFoundation.LayerName;
            scriptInfos.Add(layername);

            // 高さ
            ScriptInfo height = new ScriptInfo();
            height.CommandType = ScriptInfo.Type.Param;
            height.ParamID = "Height";
            double intervalFromBottom = machineFoundation.IntervalFromBottom;
            // Numbers are written with double.ToString, without rounding and in the current
            // culture's format.
            height.ParamValue = intervalFromBottom.ToString();
            scriptInfos.Add(height);

            // 設置階
            ScriptInfo floorName = new ScriptInfo();
            floorName.CommandType = ScriptInfo.Type.Param;
            floorName.ParamID = "Floor";
            floorName.ParamValue = machineFoundation.BaseFloorName;
            scriptInfos.Add(floorName);

            // 幅
            ScriptInfo portableBreadth = new ScriptInfo();
            portableBreadth.CommandType = ScriptInfo.Type.Param;
            portableBreadth.ParamID = "W";
            double width = machineFoundation.Width;
            portableBreadth.ParamValue = width.ToString();
            scriptInfos.Add(portableBreadth);

            // 高さ
            ScriptInfo portableHeight = new ScriptInfo();
            portableHeight.CommandType = ScriptInfo.Type.Param;
            portableHeight.ParamID = "H";
            double heightSize = machineFoundation.HeightSize;
            portableHeight.ParamValue = heightSize.ToString();
            scriptInfos.Add(portableHeight);

            // 奥行き
            ScriptInfo portableDepth = new ScriptInfo();
            portableDepth.CommandType = ScriptInfo.Type.Param;
            portableDepth.ParamID = "D";
            double   thickness = machineFoundation.Thickness;
            portableDepth.ParamValue = thickness.ToString();
            scriptInfos.Add(portableDepth);

            Point zVector = Point.ZVector;
            Point normal = machineFoundation.Normal;
            // Rotate is written only when the Normal is near the Z axis. The XY angle of Vector is
            // formatted with up to two decimals, so 90.456 becomes 90.46 and 90 stays 90.
            if (normal.IsNear(zVector))
            {
                // 回転
                ScriptInfo rotate = new ScriptInfo();
                rotate.CommandType = ScriptInfo.Type.Param;
                rotate.ParamID = "Rotate";
                Point vector = machineFoundation.Vector;
                double angleXY = vector.AngleXY();
                rotate.ParamValue = angleXY.ToString("0.##");
                scriptInfos.Add(rotate);
            }

            // 送信 Point
            ScriptInfo pointCommand = new ScriptInfo();
            pointCommand.CommandType = ScriptInfo.Type.Point;
            pointCommand.ParamID = string.Empty;
            Point point = machineFoundation.BasePoint;
            pointCommand.ParamValue = point.ToString();
            scriptInfos.Add(pointCommand);
            
            GC.KeepAlive(this);
            return scriptInfos;
        }

        /// <summary>
        /// Script作成(鉄骨 H形)
        /// </summary>
        /// <param name="steelOfHType">S鉄骨 H形</param>
        private ScriptInfos GetScriptInfosForSteelOfHType(SteelOfHType steelOfHType)
        {
            // Every H member starts with Layer, Floor, Type H and the section sizes H, B, t1 and
            // t2, taken from HeightA, HeightB, ThicknessA and ThicknessB.
            ScriptInfos scriptInfos = new ScriptInfos();

            // レイヤー名指定
            ScriptInfo layername = new ScriptInfo();
            layername.CommandType = ScriptInfo.Type.Param;
            layername.ParamID = "Layer";
            layername.ParamValue = steelOfHType.LayerName;
            scriptInfos.Add(layername);

            // 設置階
            ScriptInfo floorName = new ScriptInfo();
            floorName.CommandType = ScriptInfo.Type.Param;
            floorName.ParamID = "Floor";
            floorName.ParamValue = steelOfHType.BaseFloorName;
            scriptInfos.Add(floorName);

            // Type
            ScriptInfo type = new ScriptInfo();
            type.CommandType = ScriptInfo.Type.Param;
            type.ParamID = "Type";
            type.ParamValue = "H";
            scriptInfos.Add(type);

            // H
            ScriptInfo sizeHight = new ScriptInfo();
            sizeHight.CommandType = ScriptInfo.Type.Param;
            sizeHight.ParamID = "H";
            double heightA = steelOfHType.HeightA;
            sizeHight.ParamValue = heightA.ToString();
            scriptInfos.Add(sizeHight);

            // B
            ScriptInfo sizeBreadth = new ScriptInfo();
            sizeBreadth.CommandType = ScriptInfo.Type.Param;
            sizeBreadth.ParamID = "B";
            double heightB = steelOfHType.HeightB;
            sizeBreadth.ParamValue = heightB.ToString();
            scriptInfos.Add(sizeBreadth);

            // t1
            ScriptInfo sizeT1 = new ScriptInfo();
            sizeT1.CommandType = ScriptInfo.Type.Param;
            sizeT1.ParamID = "t1";
            double thicknessA = steelOfHType.ThicknessA;
            sizeT1.ParamValue = thicknessA.ToString();
            scriptInfos.Add(sizeT1);

            // t2
            ScriptInfo sizeT2 = new ScriptInfo();
            sizeT2.CommandType = ScriptInfo.Type.Param;
            sizeT2.ParamID = "t2";
            double thicknessB = steelOfHType.ThicknessB;
            sizeT2.ParamValue = thicknessB.ToString();
            scriptInfos.Add(sizeT2);

            Point zVector = Point.ZVector;
            Point vector = steelOfHType.Vector;
            double vectorAngle = vector.Angle(zVector);
            Point normal1 = steelOfHType.Normal;
            Point zVector1 = Point.ZVector;
            double angle = normal1.Angle(zVector1);

            // The member is written as horizontal when its Vector makes an angle strictly between
            // 45 and 135 with the Z axis. For example, a member along X gives 90 and takes this
            // branch, while one along Z gives 0 and is written as vertical.
            if ((vectorAngle > 45 && vectorAngle < 135) ||
                (angle < 45 && angle > 135))
            {
                ScriptInfo direction = new ScriptInfo();
                direction.CommandType = ScriptInfo.Type.Param;
                direction.ParamID = "HV";
                direction.ParamValue = "H";
                scriptInfos.Add(direction);

                // 向きにより高さ１をどちらのサイズで合わせるべきか
                // 法線ベクトルを単位化する
                Point normal2 = steelOfHType.Normal;
                // Direction is chosen from the unit normal's components along two references built
                // from the axis: its cross product with Z and its cross product with X, each
                // normalised.
                Point unitVector = normal2.UnitVector();

                Point num = steelOfHType.Vector;
                Point yVector = Point.YVector;
                num.ComponentsOfVector(yVector);

                // 軸方向ベクトルとＺ軸方向のベクトルとを外積    
                Point zVector3 = Point.ZVector;
                Point point2zVecCross = Point.Cross(num, zVector3);
                Point zVector2 = point2zVecCross.UnitVector();

                // 軸方向ベクトルとＸ軸方向のベクトルとを外積
                Point xVector = Point.XVector;
                Point point1xVecCross = Point.Cross(num, xVector);
                Point xVector1 = point1xVecCross.UnitVector();

                // 外積の距離が0だったら直交している想定なので、別ベクトルを指定する
                if (xVector1.Length() == 0)
                {
                    xVector1 = Point.ZVector;
                }

                if (zVector2.Length() == 0)
                {
                    zVector2 = Point.YVector;
                }

                // 軸方向ベクトルの法線ベクトルの内積
                double xVectorNormal = unitVector.ComponentsOfVector(zVector2);
                double zVectorNormal = unitVector.ComponentsOfVector(xVector1);

                ScriptInfo height1 = new ScriptInfo();
                height1.CommandType = ScriptInfo.Type.Param;
                height1.ParamID = "Direction";
                height1.ParamValue = "1";

                double interval = 0.0;

                double heightAHalf = steelOfHType.HeightA * 0.5;
                interval = steelOfHType.Interval - heightAHalf;

                // Direction 2 with half of HeightB is chosen when the normal lies along the first
                // reference, within IsNearValue of 1 or -1. Every other case keeps Direction 1
                // with half of HeightA. Height1 is Interval minus that half size, so Interval 1500
                // and HeightA 200 give 1400.
                if (!Calc.IsNearValue(xVectorNormal, 1) && !Calc.IsNearValue(xVectorNormal, -1))
                {
                    if (Calc.IsNearValue(zVectorNormal, 1) || Calc.IsNearValue(zVectorNormal, -1))
                    {
                        height1.ParamValue = "1";
                        double num1 = steelOfHType.HeightA * 0.5;
                        interval = steelOfHType.Interval - num1;
                    }
                }
                else
                {
                    height1.ParamValue = "2";
                    double num1 = steelOfHType.HeightB * 0.5;
                    interval = steelOfHType.Interval - num1;
                }

                scriptInfos.Add(height1);

                ScriptInfo height11 = new ScriptInfo();
                height11.CommandType = ScriptInfo.Type.Param;
                height11.ParamID = "Height1";
                double num2 = interval;
                height11.ParamValue = num2.ToString();
                scriptInfos.Add(height11);

                ScriptInfo pointX = new ScriptInfo();
                pointX.CommandType = ScriptInfo.Type.Point;
                pointX.ParamID = string.Empty;
                // Horizontal members are sent as their start and end points with full Z, unlike
                // routing points.
                Point startPoint = steelOfHType.StartPoint;
                pointX.ParamValue = startPoint.ToString();
                scriptInfos.Add(pointX);

                ScriptInfo pointy = new ScriptInfo();
                pointy.CommandType = ScriptInfo.Type.Point;
                pointy.ParamID = string.Empty;
                Point endPoint = steelOfHType.EndPoint;
                pointy.ParamValue = endPoint.ToString();
                scriptInfos.Add(pointy);
            }
            else
            {
                // Vertical members send HV V, then Height1 and Height2 from IntervalFromBottom and
                // IntervalFromTop.
                ScriptInfo nominalDiameter = new ScriptInfo();
                nominalDiameter.CommandType = ScriptInfo.Type.Param;
                nominalDiameter.ParamID = "HV";
                nominalDiameter.ParamValue = "V";
                scriptInfos.Add(nominalDiameter);

                // 高さ１：メッシュの底からの高さ
                ScriptInfo wf = new ScriptInfo();
                wf.CommandType = ScriptInfo.Type.Param;
                wf.ParamID = "Height1";
                double num3 = steelOfHType.IntervalFromBottom;
                wf.ParamValue = num3.ToString();
                scriptInfos.Add(wf);

                // 高さ２：メッシュの上からの高さ
                ScriptInfo dx = new ScriptInfo();
                dx.CommandType = ScriptInfo.Type.Param;
                dx.ParamID = "Height2";
                double num4 = steelOfHType.IntervalFromTop;
                dx.ParamValue = num4.ToString();
                scriptInfos.Add(dx);

                ScriptInfo height1 = new ScriptInfo();
                height1.CommandType = ScriptInfo.Type.Param;
                height1.ParamID = "Direction";

                Point nominalDiameter1 = Point.YVector;
                Point normal = steelOfHType.Normal;
                double normalAngle1 = normal.Angle(nominalDiameter1);
                Point unitVector1 = Point.XVector;
                Point normal4 = steelOfHType.Normal;
                double unitVectorAngle = normal4.Angle(unitVector1);

                // Direction depends on the normal's angle to X: above 135 or below 45 gives 1, and
                // anything from 45 to 135 gives 2.
                if ((normalAngle1 > 45 || normalAngle1 < 135) &&
                    unitVectorAngle > 135)
                {
                    height1.ParamValue = "1";
                }
                else
                {
                    if ((normalAngle1 > 45 || normalAngle1 < 135) &&
                        unitVectorAngle < 45)
                    {
                        height1.ParamValue = "1";
                    }
                    else
                    {
                        height1.ParamValue = "2";
                    }
                }

                scriptInfos.Add(height1);

                ScriptInfo pointBasePoint = new ScriptInfo();
                pointBasePoint.CommandType = ScriptInfo.Type.Point;
                pointBasePoint.ParamID = string.Empty;
                Point normal3 = steelOfHType.Normal;
                double heightASize = steelOfHType.HeightA;
                // The point sent is the base point moved back along the normal by half HeightA.
                // For example, HeightA 300 with a unit normal along X moves it 150 toward minus X.
                Point point = normal3 * heightASize * 0.5;
                Point basePoint = steelOfHType.BasePoint;
                Point point1 = basePoint - point;
                pointBasePoint.ParamValue = point1.ToString();
                scriptInfos.Add(pointBasePoint);
            }
            
            GC.KeepAlive(this);
            return scriptInfos;
        }

        /// <summary>
        /// Script作成(鉄骨 L形)
        /// </summary>
        /// <param name="steelOfLType">S鉄骨 L形</param>
        private ScriptInfos GetScriptInfosForSteelOfLType(SteelOfLType steelOfLType)
        {
            // L members use the same header as H members with Type L, and their section sizes are
            // named A, B, t1 and t2.
            ScriptInfos scriptInfos = new ScriptInfos();

            // レイヤー名指定
            ScriptInfo layername = new ScriptInfo();
            layername.CommandType = ScriptInfo.Type.Param;
            layername.ParamID = "Layer";
            layername.ParamValue = steelOfLType.LayerName;
            scriptInfos.Add(layername);

            // 設置階
            ScriptInfo floorName = new ScriptInfo();
            floorName.CommandType = ScriptInfo.Type.Param;
            floorName.ParamID = "Floor";
            floorName.ParamValue = steelOfLType.BaseFloorName;
            scriptInfos.Add(floorName);

            // Type
            ScriptInfo type = new ScriptInfo();
            type.CommandType = ScriptInfo.Type.Param;
            type.ParamID = "Type";
            type.ParamValue = "L";
            scriptInfos.Add(type);

            // A
            ScriptInfo sizeA = new ScriptInfo();
            sizeA.CommandType = ScriptInfo.Type.Param;
            sizeA.ParamID = "A";
            double heightA = steelOfLType.HeightA;
            sizeA.ParamValue = heightA.ToString();
            scriptInfos.Add(sizeA);

            // B
            ScriptInfo sizeB = new ScriptInfo();
            sizeB.CommandType = ScriptInfo.Type.Param;
            sizeB.ParamID = "B";
            double heightB = steelOfLType.HeightB;
            sizeB.ParamValue = heightB.ToString();
            scriptInfos.Add(sizeB);

            // t1
            ScriptInfo sizeT1 = new ScriptInfo();
            sizeT1.CommandType = ScriptInfo.Type.Param;
            sizeT1.ParamID = "t1";
            double thicknessA = steelOfLType.ThicknessA;
            sizeT1.ParamValue = thicknessA.ToString();
            scriptInfos.Add(sizeT1);

            // t2
            ScriptInfo sizeT2 = new ScriptInfo();
            sizeT2.CommandType = ScriptInfo.Type.Param;
            sizeT2.ParamID = "t2";
            double thicknessB = steelOfLType.ThicknessB;
            sizeT2.ParamValue = thicknessB.ToString();
            scriptInfos.Add(sizeT2);

            Point zVector = Point.ZVector;
            Point vector = steelOfLType.Vector;
            double vectorAngle = vector.Angle(zVector);
            Point normal1 = steelOfLType.Normal;
            Point zVector1 = Point.ZVector;
            double normalZVector = normal1.Angle(zVector1);

            // The horizontal test is the same as for H members: an axis strictly between 45 and
            // 135 degrees from Z.
            if ((vectorAngle > 45 && vectorAngle < 135) ||
                (normalZVector < 45 && normalZVector > 135))
            {
                ScriptInfo direction = new ScriptInfo();
                direction.CommandType = ScriptInfo.Type.Param;
                direction.ParamID = "HV";
                direction.ParamValue = "H";
                scriptInfos.Add(direction);

                // 向きにより高さ１をどちらのサイズで合わせるべきか
                // 法線ベクトルを単位化する
                Point normal2 = steelOfLType.Normal;
                Point unitVector = normal2.UnitVector();

                Point num = steelOfLType.Vector;
                Point yVector = Point.YVector;
                // The axis is reversed when its component along Y is positive. A member drawn in
                // either direction then gives the same cross products and the same Direction, as
                // long as its axis has a non-zero Y component.
                if (num.ComponentsOfVector(yVector) > 0)
                {
                    num = -num;
                }

                // 軸方向ベクトルとＺ軸方向のベクトルとを外積    
                Point zVector3 = Point.ZVector;
                Point point2zVecCross = Point.Cross(num, zVector3);
                Point zVector2 = point2zVecCross.UnitVector();

                // 軸方向ベクトルとＸ軸方向のベクトルとを外積
                Point xVector = Point.XVector;
                Point point1xVecCross = Point.Cross(num, xVector);
                Point xVector1 = point1xVecCross.UnitVector();

                // 外積の距離が0だったら直交している想定なので、別ベクトルを指定する
                if (xVector1.Length() == 0)
                {
                    xVector1 = Point.ZVector;
                }

                if (zVector2.Length() == 0)
                {
                    zVector2 = Point.YVector;
                }

                // 軸方向ベクトルの法線ベクトルの内積
                double xVectorNormal = unitVector.ComponentsOfVector(zVector2);
                double zVectorNormal = unitVector.ComponentsOfVector(xVector1);

                ScriptInfo height1 = new ScriptInfo();
                height1.CommandType = ScriptInfo.Type.Param;
                height1.ParamID = "Direction";
                height1.ParamValue = "1";
                height1.ParamValue = "1";

                double interval = 0.0;

                double heightA1 = steelOfLType.HeightA * 0.5;
                interval = steelOfLType.Interval - heightA1;
                // Unlike H members, the sign matters here. Along the first reference, +1 gives 2
                // and -1 gives 4, both offset by half HeightB. Along the second, +1 gives 1 and -1
                // gives 3 with half HeightA. If none applies, Direction 1 and half HeightA remain.
                if (Calc.IsNearValue(xVectorNormal, 1.0))
                {
                    height1.ParamValue = "2";
                    double num1 = steelOfLType.HeightB * 0.5;
                    interval = steelOfLType.Interval - num1;
                }
                else if (Calc.IsNearValue(xVectorNormal, -1.0))
                {
                    height1.ParamValue = "4";
                    double num1 = steelOfLType.HeightB * 0.5;
                    interval = steelOfLType.Interval - num1;
                }
                else if (Calc.IsNearValue(zVectorNormal, 1.0))
                {
                    height1.ParamValue = "1";
                    double num1 = steelOfLType.HeightA * 0.5;
                    interval = steelOfLType.Interval - num1;
                }
                else if (Calc.IsNearValue(zVectorNormal, -1.0))
                {
                    height1.ParamValue = "3";
                    double num1 = steelOfLType.HeightA * 0.5;
                    interval = steelOfLType.Interval - num1;
                }

                scriptInfos.Add(height1);

                ScriptInfo height11 = new ScriptInfo();
                height11.CommandType = ScriptInfo.Type.Param;
                height11.ParamID = "Height1";
                double num2 = interval;
                height11.ParamValue = num2.ToString();
                scriptInfos.Add(height11);

                ScriptInfo pointX = new ScriptInfo();
                pointX.CommandType = ScriptInfo.Type.Point;
                pointX.ParamID = string.Empty;
                Point startPoint = steelOfLType.StartPoint;
                pointX.ParamValue = startPoint.ToString();
                scriptInfos.Add(pointX);

                ScriptInfo pointy = new ScriptInfo();
                pointy.CommandType = ScriptInfo.Type.Point;
                pointy.ParamID = string.Empty;
                Point endPoint = steelOfLType.EndPoint;
                pointy.ParamValue = endPoint.ToString();
                scriptInfos.Add(pointy);
            }
            else
            {
                ScriptInfo nominalDiameter = new ScriptInfo();
                nominalDiameter.CommandType = ScriptInfo.Type.Param;
                nominalDiameter.ParamID = "HV";
                nominalDiameter.ParamValue = "V";
                scriptInfos.Add(nominalDiameter);

                // 高さ１：メッシュの底からの高さ
                ScriptInfo wf = new ScriptInfo();
                wf.CommandType = ScriptInfo.Type.Param;
                wf.ParamID = "Height1";
                double num3 = steelOfLType.IntervalFromBottom;
                wf.ParamValue = num3.ToString();
                scriptInfos.Add(wf);

                // 高さ２：メッシュの上からの高さ
                ScriptInfo dx = new ScriptInfo();
                dx.CommandType = ScriptInfo.Type.Param;
                dx.ParamID = "Height2";
                double num4 = steelOfLType.IntervalFromTop;
                dx.ParamValue = num4.ToString();
                scriptInfos.Add(dx);

                Point nominalDiameter1 = Point.YVector;
                Point normal = steelOfLType.Normal;
                double normalAngle1 = normal.Angle(nominalDiameter1);
                Point xVector = Point.XVector;
                Point normal4 = steelOfLType.Normal;
                double normalXVector = normal4.Angle(xVector);

                ScriptInfo height1 = new ScriptInfo();
                height1.CommandType = ScriptInfo.Type.Param;
                height1.ParamID = "Direction";
                height1.ParamValue = "1";

                // The tests run in order: an angle to X above 135 gives 1, otherwise an angle to Y
                // above 135 gives 2, otherwise an angle to X below 45 gives 3, and anything else
                // gives 4. A normal meeting more than one condition takes the earliest.
                if ((normalAngle1 > 45 || normalAngle1 < 135) && normalXVector > 135)
                {
                    height1.ParamValue = "1";
                }
                else
                {
                    if (normalAngle1 > 135)
                    {
                        height1.ParamValue = "2";
                    }
                    else
                    {
                        if ((normalAngle1 > 45 || normalAngle1 < 135) && normalXVector < 45)
                        {
                            height1.ParamValue = "3";
                        }
                        else
                        {
                            height1.ParamValue = "4";
                        }
                    }
                }

                scriptInfos.Add(height1);

                ScriptInfo pointBasePoint = new ScriptInfo();
                pointBasePoint.CommandType = ScriptInfo.Type.Point;
                pointBasePoint.ParamID = string.Empty;
                Point normal3 = steelOfLType.Normal;
                double heightASize = steelOfLType.HeightA;
                Point point = normal3 * heightASize * 0.5;
                Point yVector = steelOfLType.YVector;
                double heightBSize = steelOfLType.HeightB;
                Point point1 = yVector * heightBSize * 0.5;
                Point basePoint = steelOfLType.BasePoint;
                // The point is the base point moved back by half HeightB along the member's
                // YVector and by half HeightA along its Normal. For example, HeightA 100 and
                // HeightB 50 with unit vectors shift it 25 and 50 against those two vectors.
                Point point2 = basePoint - point1 - point;
                pointBasePoint.ParamValue = point2.ToString();
                scriptInfos.Add(pointBasePoint);
            }

            GC.KeepAlive(this);
            return scriptInfos;
        }

        /// <summary>
        /// Script作成(鉄骨 C形)
        /// </summary>
        /// <param name="steelOfCType">S鉄骨 C形</param>
        private ScriptInfos GetScriptInfosForSteelOfCType(SteelOfCType steelOfCType)
        {
            // C members are written exactly like L members apart from Type C. The header, the
            // horizontal test, the axis reversal and the Direction numbering all match.
            ScriptInfos scriptInfos = new ScriptInfos();

            // レイヤー名指定
            ScriptInfo layername = new ScriptInfo();
            layername.CommandType = ScriptInfo.Type.Param;
            layername.ParamID = "Layer";
            layername.ParamValue = steelOfCType.LayerName;
            scriptInfos.Add(layername);

            // 設置階
            ScriptInfo floorName = new ScriptInfo();
            floorName.CommandType = ScriptInfo.Type.Param;
            floorName.ParamID = "Floor";
            floorName.ParamValue = steelOfCType.BaseFloorName;
            scriptInfos.Add(floorName);

            // Type
            ScriptInfo type = new ScriptInfo();
            type.CommandType = ScriptInfo.Type.Param;
            type.ParamID = "Type";
            type.ParamValue = "C";
            scriptInfos.Add(type);

            // A
            ScriptInfo sizeA = new ScriptInfo();
            sizeA.CommandType = ScriptInfo.Type.Param;
            sizeA.ParamID = "A";
            double heightA = steelOfCType.HeightA;
            sizeA.ParamValue = heightA.ToString();
            scriptInfos.Add(sizeA);

            // B
            ScriptInfo sizeB = new ScriptInfo();
            sizeB.CommandType = ScriptInfo.Type.Param;
            sizeB.ParamID = "B";
            double heightB = steelOfCType.HeightB;
            sizeB.ParamValue = heightB.ToString();
            scriptInfos.Add(sizeB);

            // t1
            ScriptInfo sizeT1 = new ScriptInfo();
            sizeT1.CommandType = ScriptInfo.Type.Param;
            sizeT1.ParamID = "t1";
            double thicknessA = steelOfCType.ThicknessA;
            sizeT1.ParamValue = thicknessA.ToString();
            scriptInfos.Add(sizeT1);

            // t2
            ScriptInfo sizeT2 = new ScriptInfo();
            sizeT2.CommandType = ScriptInfo.Type.Param;
            sizeT2.ParamID = "t2";
            double thicknessB = steelOfCType.ThicknessB;
            sizeT2.ParamValue = thicknessB.ToString();
            scriptInfos.Add(sizeT2);

            Point zVector = Point.ZVector;
            Point vector = steelOfCType.Vector;
            double vectorAngle = vector.Angle(zVector);
            Point normal1 = steelOfCType.Normal;
            Point zVector1 = Point.ZVector;
            double normalZVector = normal1.Angle(zVector1);

            if ((vectorAngle > 45 && vectorAngle < 135) ||
                (normalZVector < 45 && normalZVector > 135))
            {
                ScriptInfo direction = new ScriptInfo();
                direction.CommandType = ScriptInfo.Type.Param;
                direction.ParamID = "HV";
                direction.ParamValue = "H";
                scriptInfos.Add(direction);

                // 向きにより高さ１をどちらのサイズで合わせるべきか
                // 法線ベクトルを単位化する
                Point normal2 = steelOfCType.Normal;
                Point unitVector = normal2.UnitVector();

                Point num = steelOfCType.Vector;
                Point yVector = Point.YVector;
                // With the reversal, an axis of (0,1,0) and one of (0,-1,0) both end up as
                // (0,-1,0) before the cross products are taken.
                if (num.ComponentsOfVector(yVector) > 0)
                {
                    num = -num;
                }

                // 軸方向ベクトルとＺ軸方向のベクトルとを外積    
                Point zVector3 = Point.ZVector;
                Point point2zVecCross = Point.Cross(num, zVector3);
                Point zVector2 = point2zVecCross.UnitVector();

                // 軸方向ベクトルとＸ軸方向のベクトルとを外積
                Point xVector = Point.XVector;
                Point point1xVecCross = Point.Cross(num, xVector);
                Point xVector1 = point1xVecCross.UnitVector();

                // 外積の距離が0だったら直交している想定なので、別ベクトルを指定する
                if (xVector1.Length() == 0)
                {
                    xVector1 = Point.ZVector;
                }

                if (zVector2.Length() == 0)
                {
                    zVector2 = Point.YVector;
                }

                // 軸方向ベクトルの法線ベクトルの内積
                double xVectorNormal = unitVector.ComponentsOfVector(zVector2);
                double zVectorNormal = unitVector.ComponentsOfVector(xVector1);

                ScriptInfo height1 = new ScriptInfo();
                height1.CommandType = ScriptInfo.Type.Param;
                height1.ParamID = "Direction";
                height1.ParamValue = "1";

                double interval = 0.0;

                double heightA1 = steelOfCType.HeightA * 0.5;
                interval = steelOfCType.Interval - heightA1;
                // With HeightA 150, HeightB 75 and Interval 1200, Direction 2 or 4 gives Height1
                // 1162.5, and Direction 1 or 3 gives 1125.
                if (Calc.IsNearValue(xVectorNormal, 1.0))
                {
                    height1.ParamValue = "2";
                    double num1 = steelOfCType.HeightB * 0.5;
                    interval = steelOfCType.Interval - num1;
                }
                else if (Calc.IsNearValue(xVectorNormal, -1.0))
                {
                    height1.ParamValue = "4";
                    double num1 = steelOfCType.HeightB * 0.5;
                    interval = steelOfCType.Interval - num1;
                }
                else if (Calc.IsNearValue(zVectorNormal, 1.0))
                {
                    height1.ParamValue = "1";
                    double num1 = steelOfCType.HeightA * 0.5; 
                    interval = steelOfCType.Interval - num1;
                }
                else if (Calc.IsNearValue(zVectorNormal, -1.0))
                {
                    height1.ParamValue = "3";
                    double num1 = steelOfCType.HeightA * 0.5;
                    interval = steelOfCType.Interval - num1;
                }

                scriptInfos.Add(height1);

                ScriptInfo height11 = new ScriptInfo();
                height11.CommandType = ScriptInfo.Type.Param;
                height11.ParamID = "Height1";
                double num2 = interval;
                height11.ParamValue = num2.ToString();
                scriptInfos.Add(height11);

                ScriptInfo pointX = new ScriptInfo();
                pointX.CommandType = ScriptInfo.Type.Point;
                pointX.ParamID = string.Empty;
                Point startPoint = steelOfCType.StartPoint;
                pointX.ParamValue = startPoint.ToString();
                scriptInfos.Add(pointX);

                ScriptInfo pointy = new ScriptInfo();
                pointy.CommandType = ScriptInfo.Type.Point;
                pointy.ParamID = string.Empty;
                Point endPoint = steelOfCType.EndPoint;
                pointy.ParamValue = endPoint.ToString();
                scriptInfos.Add(pointy);
            }
            else
            {
                ScriptInfo nominalDiameter = new ScriptInfo();
                nominalDiameter.CommandType = ScriptInfo.Type.Param;
                nominalDiameter.ParamID = "HV";
                nominalDiameter.ParamValue = "V";
                scriptInfos.Add(nominalDiameter);

                // 高さ１：メッシュの底からの高さ
                ScriptInfo wf = new ScriptInfo();
                wf.CommandType = ScriptInfo.Type.Param;
                wf.ParamID = "Height1";
                double num3 = steelOfCType.IntervalFromBottom;
                wf.ParamValue = num3.ToString();
                scriptInfos.Add(wf);

                // 高さ２：メッシュの上からの高さ
                ScriptInfo dx = new ScriptInfo();
                dx.CommandType = ScriptInfo.Type.Param;
                dx.ParamID = "Height2";
                double num4 = steelOfCType.IntervalFromTop;
                dx.ParamValue = num4.ToString();
                scriptInfos.Add(dx);

                Point nominalDiameter1 = Point.YVector;
                Point normal = steelOfCType.Normal;
                double normalAngle1 = normal.Angle(nominalDiameter1);
                Point xVector = Point.XVector;
                Point normal4 = steelOfCType.Normal;
                double normalXVector = normal4.Angle(xVector);

                ScriptInfo height1 = new ScriptInfo();
                height1.CommandType = ScriptInfo.Type.Param;
                height1.ParamID = "Direction";
                height1.ParamValue = "1";

                // Direction is worked out from the normal's angles to Y and X in the same order as
                // for L members, giving values 1 to 4.
                if ((normalAngle1 > 45 || normalAngle1 < 135) &&
                    normalXVector > 135)
                {
                    height1.ParamValue = "1";
                }
                else
                {
                    if (normalAngle1 > 135)
                    {
                        height1.ParamValue = "2";
                    }
                    else
                    {
                        if ((normalAngle1 > 45 || normalAngle1 < 135) && normalXVector < 45)
                        {
                            height1.ParamValue = "3";
                        }
                        else
                        {
                            height1.ParamValue = "4";
                        }
                    }
                }

                scriptInfos.Add(height1);

                ScriptInfo pointBasePoint = new ScriptInfo();
                pointBasePoint.CommandType = ScriptInfo.Type.Point;
                pointBasePoint.ParamID = string.Empty;
                Point normal3 = steelOfCType.Normal;
                double heightASize = steelOfCType.HeightA;
                Point point = normal3 * heightASize * 0.5;
                Point yVector = steelOfCType.YVector;
                double heightBSize = steelOfCType.HeightB;
                Point point1 = yVector * heightBSize * 0.5;
                Point basePoint = steelOfCType.BasePoint;
                // The base point is shifted by half HeightB along YVector and by half HeightA
                // along Normal, the same way as for L members.
                Point point2 = basePoint - point1 - point;
                pointBasePoint.ParamValue = point2.ToString();
                scriptInfos.Add(pointBasePoint);
            }

            GC.KeepAlive(this);
            return scriptInfos;
        }

        /// <summary>
        /// Script作成（吹出口類）
        /// </summary>
        /// <param name="diffuser">吹出口類</param>
        private ScriptInfos GetScriptInfosForDiffuser(Diffuser diffuser)
        {
            // Writes one diffuser: PartsID, Layer, Height, Floor, SD, an optional SE, Box, the
            // size parameters for the first kind predicate that holds, MountOn for nozzles, an
            // optional Rotate and the base point.
            ScriptInfos scriptInfos = new ScriptInfos();

            ScriptInfo partsID = new ScriptInfo();
            partsID.CommandType = ScriptInfo.Type.Param;
            partsID.ParamID = "PartsID";
            partsID.ParamValue = diffuser.PartsID.FullID;
            scriptInfos.Add(partsID);

            // レイヤー名
            ScriptInfo layer = new ScriptInfo();
            layer.CommandType = ScriptInfo.Type.Param;
            layer.ParamID = "Layer";
            layer.ParamValue = diffuser.LayerName;
            scriptInfos.Add(layer);

            // 高さ
            ScriptInfo height = new ScriptInfo();
            height.CommandType = ScriptInfo.Type.Param;
            height.ParamID = "Height";
            double heightFromBaseFloor = diffuser.HeightFromBaseFloor;
            height.ParamValue = heightFromBaseFloor.ToString();
            scriptInfos.Add(height);

            // 設置階
            ScriptInfo floorName = new ScriptInfo();
            floorName.CommandType = ScriptInfo.Type.Param;
            floorName.ParamID = "Floor";
            floorName.ParamValue = diffuser.BaseFloorName;
            scriptInfos.Add(floorName);
            ScriptInfo singleDouble = new ScriptInfo();
            singleDouble.CommandType = ScriptInfo.Type.Param;
            singleDouble.ParamID = "SD";

            // SD depends on IsSingle for the current viewport ID; a false result writes Double.
            if (diffuser.IsSingle(this.Database.CurrentViewportID))
            {
                singleDouble.ParamValue = "Single";
            }
            else
            {
                singleDouble.ParamValue = "Double";
            }

            scriptInfos.Add(singleDouble);

            // 給排の区別
            string supply = diffuser.GetPropertyValue("給排の区別");
            // SE is written only when the property text is non-empty, so a diffuser without that
            // property simply omits it.
            if (!string.IsNullOrEmpty(supply))
            {
                ScriptInfo supplyChange = new ScriptInfo();
                supplyChange.CommandType = ScriptInfo.Type.Param;
                supplyChange.ParamID = "SE";
                supplyChange.ParamValue = supply;
                scriptInfos.Add(supplyChange);
            }

            ScriptInfo box = new ScriptInfo();
            box.CommandType = ScriptInfo.Type.Param;
            box.ParamID = "Box";
            Chamber connectedBox = diffuser.GetConnectedBox();
            // Box is True only for a connected box that reports IsMetalDuctBox. A diffuser with no
            // connected box, or with a box of any other kind, gets False.
            if (connectedBox != null && connectedBox.IsMetalDuctBox())
            {
                box.ParamValue = "True";
            }
            else
            {
                box.ParamValue = "False";
            }

            scriptInfos.Add(box);

            // Kinds are tested in a fixed order, and only the first match writes sizes, taken
            // unchanged as property text. A diffuser matching none of them writes no size
            // parameters.
            if (diffuser.IsRegister2())
            {
                // 横サイズ
                ScriptInfo width = new ScriptInfo();
                width.CommandType = ScriptInfo.Type.Param;
                width.ParamID = "W";
                width.ParamValue = diffuser.GetPropertyValue("横サイズ");
                scriptInfos.Add(width);

                // 縦サイズ
                ScriptInfo unDer = new ScriptInfo();
                unDer.CommandType = ScriptInfo.Type.Param;
                unDer.ParamID = "H";
                unDer.ParamValue = diffuser.GetPropertyValue("縦サイズ");
                scriptInfos.Add(unDer);
            }
            else if (diffuser.IsLinear2())
            {
                // 長さ
                ScriptInfo length = new ScriptInfo();
                length.CommandType = ScriptInfo.Type.Param;
                length.ParamID = "L";
                length.ParamValue = diffuser.GetPropertyValue("長さ");
                scriptInfos.Add(length);

                // 幅
                ScriptInfo width = new ScriptInfo();
                width.CommandType = ScriptInfo.Type.Param;
                width.ParamID = "W";
                width.ParamValue = diffuser.GetPropertyValue("幅");
                scriptInfos.Add(width);
            }
            else if (diffuser.IsGallery2())
            {
                // 幅
                ScriptInfo width = new ScriptInfo();
                width.CommandType = ScriptInfo.Type.Param;
                width.ParamID = "W";
                width.ParamValue = diffuser.GetPropertyValue("幅");
                scriptInfos.Add(width);

                // 高さ
                ScriptInfo unDer = new ScriptInfo();
                unDer.CommandType = ScriptInfo.Type.Param;
                unDer.ParamID = "H";
                unDer.ParamValue = diffuser.GetPropertyValue("高さ");
                scriptInfos.Add(unDer);
            }
            else if (diffuser.IsSmoke2())
            {
                // 横サイズ
                ScriptInfo width = new ScriptInfo();
                width.CommandType = ScriptInfo.Type.Param;
                width.ParamID = "W";
                width.ParamValue = diffuser.GetPropertyValue("横サイズ");
                scriptInfos.Add(width);

                // 縦サイズ
                ScriptInfo unDer = new ScriptInfo();
                unDer.CommandType = ScriptInfo.Type.Param;
                unDer.ParamID = "H";
                unDer.ParamValue = diffuser.GetPropertyValue("縦サイズ");
                scriptInfos.Add(unDer);
            }
            else if (diffuser.IsHood())
            {
                // 横
                ScriptInfo width = new ScriptInfo();
                width.CommandType = ScriptInfo.Type.Param;
                width.ParamID = "W";
                width.ParamValue = diffuser.GetPropertyValue("横");
                scriptInfos.Add(width);

                // 縦
                ScriptInfo unDer = new ScriptInfo();
                unDer.CommandType = ScriptInfo.Type.Param;
                unDer.ParamID = "H";
                unDer.ParamValue = diffuser.GetPropertyValue("縦");
                scriptInfos.Add(unDer);

                // 高さ
                ScriptInfo height1 = new ScriptInfo();
                height1.CommandType = ScriptInfo.Type.Param;
                height1.ParamID = "H";
                height1.ParamValue = diffuser.GetPropertyValue("高さ");
                scriptInfos.Add(height1);
            }
            else if (diffuser.IsWeatherCover())
            {
                // Weather covers read their sizes through the PartsTranslate value list for the
                // part's language, which maps fixed keys to parameter names. If the lookup yields
                // null, no sizes are written.
                ValueList valueList = ValleLia.Application.get_ValueLists(diffuser.GetPartsIDLanguage())["PartsTranslate"];

                if (valueList != null)
                {
                    // 横
                    ScriptInfo width = new ScriptInfo();
                    width.CommandType = ScriptInfo.Type.Param;
                    width.ParamID = "W";
                    width.ParamValue = diffuser.GetParametricValue(valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Width"));
                    scriptInfos.Add(width);

                    // 高さ
                    ScriptInfo unDer = new ScriptInfo();
                    unDer.CommandType = ScriptInfo.Type.Param;
                    unDer.ParamID = "H";
                    unDer.ParamValue = diffuser.GetParametricValue(valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Height"));
                    scriptInfos.Add(unDer);

                    // 奥行
                    ScriptInfo depth = new ScriptInfo();
                    depth.CommandType = ScriptInfo.Type.Param;
                    depth.ParamID = "D";
                    depth.ParamValue = diffuser.GetParametricValue(valueList.get_ValueOfName("Facility.Diffuser.WeatherCover.Parameter.Depth"));
                    scriptInfos.Add(depth);
                }
            }
            else if (diffuser.IsNozzle() || diffuser.IsPanker())
            {
                // 取付け
                ScriptInfo instalationPosition = new ScriptInfo();
                instalationPosition.CommandType = ScriptInfo.Type.Param;
                instalationPosition.ParamID = "MountOn";

                Point zVector = Point.ZVector;
                Point myVector = diffuser.Vector;
                double vectorAngle = myVector.Angle(zVector);
                // MountOn uses the same 45 to 135 band on the angle between Vector and Z: inside
                // the band the wall value is written, otherwise the ceiling value.
                if (vectorAngle > 45 && vectorAngle < 135)
                {
                    instalationPosition.ParamValue = "壁";
                }
                else
                {
                    instalationPosition.ParamValue = "天井";
                }

                scriptInfos.Add(instalationPosition);
            }

            Point zVector1 = Point.ZVector;
            Point normal = diffuser.Normal;
            // As for foundations, Rotate is written only when the Normal is near the Z axis,
            // formatted with up to two decimals.
            if (normal.IsNear(zVector1))
            {
                // 回転
                ScriptInfo rotate = new ScriptInfo();
                rotate.CommandType = ScriptInfo.Type.Param;
                rotate.ParamID = "Rotate";
                Point myVector = diffuser.Vector;
                double angleXY = myVector.AngleXY();
                rotate.ParamValue = angleXY.ToString("0.##");
                scriptInfos.Add(rotate);
            }

            // 送信 Point
            ScriptInfo pointCommand = new ScriptInfo();
            pointCommand.CommandType = ScriptInfo.Type.Point;
            pointCommand.ParamID = string.Empty;
            Point basePoint = diffuser.BasePoint;
            // The base point keeps its Z, as for foundations and steel.
            pointCommand.ParamValue = basePoint.ToString();
            scriptInfos.Add(pointCommand);

            GC.KeepAlive(this);
            return scriptInfos;
        }

        /// <summary>
        /// Script作成（アクセスドア）
        /// </summary>
        /// <param name="accessdoor">アクセスドア</param>
        private ScriptInfos GetScriptInfosForAccessdoor(FacilityEntity accessdoor)
        {
            // Writes one access door as PartsID, Layer, Height, Floor, Rotate and base point.
            ScriptInfos scriptInfos = new ScriptInfos();

            // PartsID
            ScriptInfo partsID = new ScriptInfo();
            partsID.CommandType = ScriptInfo.Type.Param;
            partsID.ParamID = "PartsID";
            partsID.ParamValue = accessdoor.PartsID.FullID;
            scriptInfos.Add(partsID);

            // レイヤー名
            ScriptInfo layer = new ScriptInfo();
            layer.CommandType = ScriptInfo.Type.Param;
            layer.ParamID = "Layer";
            layer.ParamValue = accessdoor.LayerName;
            scriptInfos.Add(layer);

            // 高さ
            ScriptInfo height = new ScriptInfo();
            height.CommandType = ScriptInfo.Type.Param;
            height.ParamID = "Height";
            double heightFromBaseFloor = accessdoor.HeightFromBaseFloor;
            height.ParamValue = heightFromBaseFloor.ToString();
            scriptInfos.Add(height);

            // 設置階
            ScriptInfo floorName = new ScriptInfo();
            floorName.CommandType = ScriptInfo.Type.Param;
            floorName.ParamID = "Floor";
            floorName.ParamValue = accessdoor.BaseFloorName;
            scriptInfos.Add(floorName);

            Point vector = accessdoor.Vector;
            // Rotate is written for every door, whatever its Normal, unlike diffusers and
            // foundations. The XY angle of Vector is formatted with at most two decimals, so 180
            // is written as 180.
            double angleXY = vector.AngleXY();

            // 回転
            ScriptInfo rotate = new ScriptInfo();
            rotate.CommandType = ScriptInfo.Type.Param;
            rotate.ParamID = "Rotate";
            rotate.ParamValue = angleXY.ToString("0.##");
            scriptInfos.Add(rotate);
            
            // 送信 Point
            ScriptInfo pointCommand = new ScriptInfo();
            pointCommand.CommandType = ScriptInfo.Type.Point;
            pointCommand.ParamID = string.Empty;
            Point point = accessdoor.BasePoint;
            pointCommand.ParamValue = point.ToString();
            scriptInfos.Add(pointCommand);

            GC.KeepAlive(this);
            return scriptInfos;
        }
    }
}
