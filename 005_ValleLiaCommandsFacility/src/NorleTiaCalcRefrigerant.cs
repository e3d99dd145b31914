/*
 * Gathers refrigerant piping systems from the drawing, sends them as XML to an external calculator
 * process, and writes the returned pipe sizes, branch models and charge amounts back onto the
 * entities. Control moves through the statuses Begin, Wait and Calculated, and SetPanel shows the
 * panels for whichever status is current. While the status is Wait, a timer polls the work folder
 * for the finish marker. Marker files in that folder coordinate the two sides: proc_calcS marks a
 * started run, proc_calcE a finished one, and proc_exit an abandoned or completed one. OnEnd saves
 * the folder path to settings and OnStart reads it back, so a run still in progress resumes in a
 * later command.
 */
namespace ValleLia.Commands.Facility
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using static ValleLia.Application;
    using ValleLia.Commands.Drawing;
    using ValleLia.Commands.Parts;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities;
    using ValleLia.Entities.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Entities.General;
    using ValleLia.Math;
    using ValleLia.Tools;
    using ValleLia.Commands;
    using ValleLia.Commands.Fabricate;

    using System.Timers;
    using System.Xml;
    using Drawing = ValleLia.Entities.Drawing;

    /// <summary>
    /// Holds the command's status, polling timer, work folder, panels and selection state. Each
    /// refrigerant system is flattened into a RefrigerantSystem made of records linked by GUID;
    /// that form is written for export and matched back by GUID on import.
    /// </summary>
    public class NorleTiaCalcRefrigerant : NorleTiaCommand
    {
        /// <summary>
        /// None holds only between construction and OnStart, which always moves to one of the other
        /// three values.
        /// </summary>
        private enum CommandStatus
        {
            None, Begin, Wait, Calculated,
        }

        /// <summary>
        /// Decides which panels SetPanel shows and whether TimerElapsed polls. It is set in OnStart
        /// and otherwise only by the three watch methods.
        /// </summary>
        private CommandStatus status;
        /// <summary>
        /// Raised every 2 s on the main form's thread while polling. It is created in OnInitialize
        /// and disposed in OnEnd.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Folder shared with the calculator process. It becomes null once ClearWorkDirectory has
        /// marked it finished, and OnEnd saves it to settings.
        /// </summary>
        private string workDirectory;
        /// <summary>
        /// Problems found by ValidateRefrigerantChain while systems are collected. The list is
        /// created lazily and all messages are shown together once collection is done.
        /// </summary>
        private List<string> validateMassages;

        private NorleTiaCalcRefrigerantPanel panel;
        private NorleTiaCalcRefrigerantTargetPanel targetPanel;
        private NorleTiaCalcRefrigerantWaitPanel waitPanel;
        private NorleTiaCalcRefrigerantResultPanel resultPanel;

        private SelectEntity selectEntity;
        /// <summary>
        /// One DbEntities per accepted pick, in the same order as the leading entries of
        /// selectEntity. Its Count therefore marks where new picks begin.
        /// </summary>
        private List<DbEntities> selectedRefrigerantEntities;
        /// <summary>
        /// Non-null only while StartCalcRefrigerant runs, so that CreateXml, reached through the
        /// calculation dialog callback, can read the collected systems.
        /// </summary>
        private List<RefrigerantSystem> refrigerantSystems;

        public NorleTiaCalcRefrigerant()
        {
            this.status = CommandStatus.None;
        }

        /// <summary>
        /// Refuses to start without the add-in flag. It clears any selection passed in and builds a
        /// private SelectEntity in OneOfChain mode for picking systems.
        /// </summary>
        public override Boolean OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
            if (!Info.DorritorIndustriesAddin) { Message.Error("アドインの追加を行ってください。"); return false; }

            selectEntity.Clear();

            // AutoReset keeps the timer firing until stopped. The SynchronizingObject marshals
            // every Elapsed call onto the main form's thread, so TimerElapsed can change panels
            // directly.
            this.timer = new Timer();
            this.timer.Interval = 2000;
            this.timer.AutoReset = true;
            this.timer.SynchronizingObject = Application.MainForm;
            this.timer.Elapsed += this.TimerElapsed;

            this.selectEntity = new SelectEntity();
            this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.OneOfChain;

            // Must exist before any selection event, since OnSelectChangedEntity and OnEnterStatus
            // read its Count.
            this.selectedRefrigerantEntities = new List<DbEntities>();
            return true;
        }

        /// <summary>
        /// Decides between resuming a run and starting fresh from the saved folder. A resume needs
        /// the folder to exist, to contain proc_calcS and not to contain proc_exit. proc_calcE then
        /// chooses between Wait and Calculated. For example, a folder holding proc_calcS and
        /// proc_calcE but no proc_exit opens straight on the result panel.
        /// </summary>
        public override void OnStart()
        {
            const String DefaultValue = "";
            String key = "Cmd.Facility.NorleTiaCalcRefrigerant.WorkDirectory";
            String directory = this.Settings.GetString(key, DefaultValue);
            if (!String.IsNullOrEmpty(directory) && Directory.Exists(directory) &&
                File.Exists(Path.Combine(directory, "proc_calcS.txt")) &&
                !File.Exists(Path.Combine(directory, "proc_exit.txt"))
                )
            {
                if (!File.Exists(Path.Combine(directory, "proc_calcE.txt")))
                {
                    this.status = CommandStatus.Wait;
                }
                else
                {
                    this.status = CommandStatus.Calculated;
                }
                // workDirectory is still null at this point, so SetWorkDirectory writes no
                // proc_exit marker before adopting the saved folder.
                this.SetWorkDirectory(directory);
            }
            else
            {
                this.status = CommandStatus.Begin;
            }
            // Panels are set before polling starts, because TimerElapsed calls SetPanel again once
            // the calculation finishes.
            this.SetPanel();

            if (this.status == CommandStatus.Wait)
            {
                this.StartWatchDirectory();
            }
        }

        /// <summary>
        /// Stops polling and resets the status before saving. The saved value is null when the
        /// folder was already cleared, which makes the next OnStart begin fresh.
        /// </summary>
        public override void OnEnd()
        {
            CancelWatchDirectory();

            {
                String key = "Cmd.Facility.NorleTiaCalcRefrigerant.WorkDirectory";
                String value = this.workDirectory;
                this.Settings.set_String(key, value);
            }
            // Picks, recorded systems and dummy entries are all cleared before the base end
            // handling runs.
            this.selectEntity.Clear();
            this.selectedRefrigerantEntities.Clear();
            this.ClearDummySelectEntity();

            base.OnEnd();

            // Disposed only after the base end handling, and only if OnInitialize created the
            // timer.
            if (this.timer != null) this.timer.Dispose();
        }

        public override void OnEnter()
        {
            // Enter runs the same path as the Start button.
            this.StartCalcRefrigerant();
        }

        /// <summary>
        /// Enter is disabled outside Begin. With the selected-entities target it also needs at
        /// least one accepted system; the drawing and current-view targets are always allowed.
        /// </summary>
        public override void OnEnterStatus(ValleLia.Tools.CommandStatus status)
        {
            if (this.status != CommandStatus.Begin) status.Enabled = false;
            else if (this.targetPanel.IsSelectedEntities)
            {
                Byte v = (Byte)(selectedRefrigerantEntities.Count < 1 ? 0 : 1);
                status.Enabled = v != 0;
            }
            else status.Enabled = true;
        }

        public override void OnBack()
        {
            // Back ends the command directly and writes no proc_exit marker itself.
            base.CommandEnd();
        }

        /// <summary>
        /// Keeps selectedRefrigerantEntities in step with the picks in selectEntity. When picks
        /// grow, each new pick is resolved to its whole refrigerant system; the pick is kept and
        /// its system recorded only if that system passes ValidateRefrigerantSystem, and any other
        /// pick is removed again. When picks shrink, every recorded system with no remaining pick
        /// inside it is dropped. The Start button is then enabled exactly when at least one system
        /// is recorded.
        /// </summary>
        public override void OnSelectChangedEntity()
        {
            Int32 i;

            // Picks at indices below this count are already matched to recorded systems, so only
            // the picks after them are examined.
            var delta = this.selectedRefrigerantEntities.Count;

            // 選択された
            if (this.selectEntity.Count > delta)
            {
                var removeInfo = new UInt32Collection();

                for (i = this.selectedRefrigerantEntities.Count; i < this.selectEntity.Count; i++)
                {
                    var entity = this.selectEntity[i].Entity;
                    if (!this.IsDummySelectEntity(entity.ID))
                    {
                        Object tmp = entity as FacilityEntity;
                        if (tmp != null)
                        {
                            // A single-line pipe is replaced by its double route so the container
                            // lookup uses the routed entity. A null route rejects the pick.
                            if (tmp is SingleLine) tmp = ((SingleLine)tmp).GetDoubleRoute();
                            if (tmp != null)
                            {
                                var container = ((FacilityEntity)tmp).GetContainer();
                                if (container != null)
                                {
                                    // The whole connected entity set returned here is what the
                                    // shrink branch later tests the remaining picks against.
                                    var containerEntities = container.GetRefrigerantSystemEntities((FacilityEntity)tmp, true);
                                    if (ValidateRefrigerantSystem(containerEntities))
                                    {
                                        this.selectedRefrigerantEntities.Add(containerEntities);
                                        // Entities registered here are later recognised by
                                        // IsDummySelectEntity, which makes both this loop and
                                        // OnSelectingEntity skip them.
                                        this.AddDummySelectEntity(containerEntities);
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                    // Each rejected pick is collected once and all are removed in one call after
                    // the loop, so the indices walked above stay stable.
                    if (!removeInfo.Contains(entity.ID)) removeInfo.Add(entity.ID);
                }
                this.selectEntity.Remove(removeInfo);
            }

            // 削除された
            else if (this.selectEntity.Count < this.selectedRefrigerantEntities.Count)
            {
                // Walking backwards keeps RemoveAt from shifting entries that have not been
                // checked yet.
                for (i = this.selectedRefrigerantEntities.Count - 1; i >= 0; i--)
                {
                    DbEntities entities = this.selectedRefrigerantEntities[i];

                    // A recorded system survives if the ID of any remaining pick is among its
                    // entities.
                    Boolean remove = true;
                    for (Int32 j = 0; j < this.selectEntity.Count; j++)
                    {
                        if (entities.Contains(this.selectEntity[j].Entity.ID))
                        {
                            remove = false;
                            break;
                        }
                    }
                    if (remove)
                    {
                        this.selectedRefrigerantEntities.RemoveAt(i);
                        this.RemoveDummySelectEntity(entities);
                    }
                }
            }

            {
                Byte v = (Byte)(this.selectedRefrigerantEntities.Count < 1 ? 0 : 1);
                this.panel.StartButtonEnabled = v != 0;
            }
        }

        /// <summary>
        /// Filters entities before they reach OnSelectChangedEntity. Dummy entries and entities
        /// outside refrigerant systems are refused; a facility entity is accepted only when its
        /// ContainerID is non-zero.
        /// </summary>
        public override Boolean OnSelectingEntity(DbEntity entity)
        {
            if (this.IsDummySelectEntity(entity.ID)) return false;
            if (!this.IsRefrigerantSystemEntity(entity)) return false;
            var v = entity as FacilityEntity;
            if (v != null && v.ContainerID != 0) return true;
            return false;
        }

        /*******************************************************************/

        private void StartCalcRefrigerant()
        {
            // Collects systems for the current target, reports validation problems, then opens the
            // calculation dialog with CalcRefrigerant as its callback. If no system qualifies it
            // stops with an error. The finally block clears refrigerantSystems on every path, so
            // CreateXml can only see systems while this method is running.
            try
            {
                this.ClearValidateMassage();
                this.refrigerantSystems = this.GetRefrigerantSystems();
                // Warnings are shown before the empty check, so the user learns why systems were
                // skipped even when none remain.
                this.ShowValidateMassage();

                if (this.refrigerantSystems.Count == 0)
                {
                    MessageBox.ShowError("出力する系統がありません。");
                    return;
                }

                this.ShowCalculateDialog(CalcRefrigerant);
            }
            finally
            {
                this.refrigerantSystems = null;
            }
        }

        /// <summary>
        /// Dialog callback. On success the new folder becomes the work folder, polling starts and
        /// the wait panel replaces the start panels. On failure the temporary folder is deleted and
        /// false goes back to the dialog.
        /// </summary>
        private Boolean CalcRefrigerant(String buildingName, String calculationConditionName)
        {
            var path = this.GetTemporaryDirectoryPath();
            if (this.CallNorleTiaClient(buildingName, calculationConditionName, path))
            {
                // The folder must be set before the timer starts, because TimerElapsed builds its
                // marker path from workDirectory.
                this.SetWorkDirectory(path);
                this.StartWatchDirectory();
                this.SetPanel();
                return true;
            }
            DeleteDirectory(path);
            return false;
        }

        /// <summary>
        /// Writes the system XML into the work folder and records that folder's path in
        /// RebroOut.txt under a fixed temporary subfolder. It then writes the proc_calcS start
        /// marker and launches the calculator with the stored user and password. It returns as soon
        /// as the process starts; completion is detected later through proc_calcE. Any exception is
        /// shown in a box and turns into false.
        /// </summary>
        private Boolean CallNorleTiaClient(String buildingName, String calculationConditionName, String path)
        {
            // Fixed location for RebroOut.txt, independent of the per-run work folder.
            var outDirectory = Path.Combine(Path.GetTempPath(), "ThermalLoadCalculator", "Rebro", "Refrigerant");
            try
            {
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);

                var xml = this.CreateXml(buildingName, calculationConditionName, path);
                xml.Save(Path.Combine(path, "RefrigerantInfo_Rebro.xml"));

                if (!Directory.Exists(outDirectory)) Directory.CreateDirectory(outDirectory);
                // The file holds only the work folder path, overwriting what a previous run left
                // there.
                File.WriteAllText(Path.Combine(outDirectory, "RebroOut.txt"), path, System.Text.Encoding.UTF8);

                // OnStart uses this marker to recognise a run that was started and never closed.
                File.WriteAllText(Path.Combine(path, "proc_calcS.txt"), DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), System.Text.Encoding.UTF8);

                ProcessStartInfo psInfo = new ProcessStartInfo();
                psInfo.FileName = Path.Combine(this.NorleTiaInstallPath, "ThermalLoadCalculator.exe");
                // Both values are wrapped in quotes, so EscapeArgument must keep embedded quotes
                // and trailing backslashes from ending the quoted argument early.
                psInfo.Arguments = $"-e \"{EscapeArgument(this.User)}\" -p \"{EscapeArgument(this.Password)}\" -t refrigerant";
                psInfo.UseShellExecute = false;
                psInfo.CreateNoWindow = true;
                Process.Start(psInfo);

                return true;
            }
            catch (Exception e)
            {
                MessageBox.ShowError($"DK-BIMクライアントの呼び出しでエラーが発生しました。({e.Message})", Name);
            }
            return false;
        }

        /// <summary>
        /// Escapes a value for use as a double-quoted Windows command-line argument. Backslashes
        /// directly before a quote are doubled and the quote itself is escaped. A trailing run of
        /// backslashes is doubled because a closing quote follows it. For example a\"b becomes
        /// a\\\"b, and C:\dir\ becomes C:\dir\\. Null and empty values come back as an empty
        /// string.
        /// </summary>
        private static String EscapeArgument(String value)
        {
            if (String.IsNullOrEmpty(value)) return value ?? "";
            var escaped = System.Text.RegularExpressions.Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return System.Text.RegularExpressions.Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }

        /// <summary>
        /// Replacing a non-empty path first closes the current folder with a proc_exit marker.
        /// Passing null or empty only overwrites the field and marks nothing.
        /// </summary>
        private void SetWorkDirectory(String path)
        {
            if (!String.IsNullOrEmpty(path)) ClearWorkDirectory();
            this.workDirectory = path;
        }

        /// <summary>
        /// Writes a timestamped proc_exit into the current folder if the folder still exists, then
        /// forgets the path. OnStart treats a folder containing proc_exit as finished, so this
        /// prevents a later resume. If the folder is already gone, only the field is cleared.
        /// </summary>
        private void ClearWorkDirectory()
        {
            if (!String.IsNullOrEmpty(this.workDirectory))
            {
                if (Directory.Exists(this.workDirectory))
                {
                    {
                        string filePath = Path.Combine(this.workDirectory, "proc_exit.txt");
                        File.WriteAllText(filePath, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), System.Text.Encoding.UTF8);
                    }
                }
                this.workDirectory = null;
            }
        }

        /// <summary>
        /// Wait together with a running timer is the only state in which TimerElapsed checks for
        /// proc_calcE.
        /// </summary>
        private void StartWatchDirectory()
        {
            this.status = CommandStatus.Wait;
            this.timer.Start();
        }

        /// <summary>
        /// Called when proc_calcE reports code 0. The Calculated status makes SetPanel show the
        /// result panel.
        /// </summary>
        private void EndWatchDirectory()
        {
            this.status = CommandStatus.Calculated;
            this.timer.Stop();
        }

        /// <summary>
        /// Returns to Begin and stops polling. The work folder is left as it is, so callers that
        /// abandon the run clear it separately.
        /// </summary>
        private void CancelWatchDirectory()
        {
            this.status = CommandStatus.Begin;
            this.timer.Stop();
        }
        
        /*****/

        private void AddValidateMassage(String message)
        {
            if (this.validateMassages == null) this.validateMassages = new List<String>();
            this.validateMassages.Add(message);
        }

        private void ClearValidateMassage()
        {
            if (this.validateMassages != null) this.validateMassages.Clear();
        }

        /// <summary>
        /// Shows all collected messages in one warning box, one per line. Nothing is shown when
        /// none were collected.
        /// </summary>
        private void ShowValidateMassage()
        {
            if (this.validateMassages != null)
            {
                if (this.validateMassages.Count > 0)
                {
                    Message.Warning(this.validateMassages.ToString());
                    MessageBox.ShowWarning(string.Join("\n", this.validateMassages), Name);
                }
            }
        }

        /// <summary>
        /// Maps the result code from proc_calcE to a message box. Codes in the first group show the
        /// calculator's own message as a warning, and 1100 shows a fixed hint about refreshing
        /// names. Every other code, including -1 for an unreadable first line, shows the message as
        /// an error.
        /// </summary>
        private void ShowMessage(Int32 code, String message)
        {
            switch (code)
            {
                case 1000:
                case 1010:
                case 1020:
                case 1030:
                case 1040:
                case 1050:
                case 1060:
                case 1070:
                case 1080:
                case 1090:
                case 9020:
                case 9030:
                    MessageBox.ShowWarning(message);
                    break;
                case 1100:
                    MessageBox.ShowWarning("物件名または計算条件名が見つかりませんでした。DK-BIMクライアントが起動中の場合、[更新]を押下すると、新規物件名または新規計算条件名の内容が反映されます。");
                    break;
                default:
                    MessageBox.ShowError($"DK-BIMクライアントの呼び出しでエラーが発生しました。({message})");
                    break;
            }
        }

        /// <summary>
        /// Reads RefrigerantInfo_NORLETIA.xml from the work folder and writes each returned system
        /// onto the drawing. Results are matched to outdoor units by GUID, and results with no
        /// matching unit are skipped. Progress reaches 10 after loading and 20 after matching; the
        /// remaining 80 is shared across the matched systems. When the file cannot be loaded,
        /// LoadXml has already shown the error and no entity is changed.
        /// </summary>
        private void ApplyResults()
        {
            ProgressBar.Start(false, "選定結果の反映", 0, 100, 1, 100);

            // RefrigerantInfo_NORLETIA.xml の読み込み

            var results = this.LoadXml(this.workDirectory);
            ProgressBar.Set(10);
            if (results != null)
            {
                // 結果に対応する室外機の取得

                var roots = new EntityChainTree[results.Count];
                var count = 0;
                foreach (var entity in this.Database.Entities)
                {
                    if (this.IsOutdoorUnit(entity))
                    {
                        for (var i = 0; i < results.Count; i++)
                        {
                            // An outdoor unit attaches to the first result carrying its GUID; the
                            // break stops it from also attaching to a later duplicate.
                            if (entity.GUID == results[i].OutdoorUnit.GUID)
                            {
                                roots[i] = this.GetEntityChainTree((FacilityEntity)entity);
                                ++count;
                                break;
                            }
                        }
                    }
                }
                ProgressBar.Set(20);

                var progress = 0;
                for (var i = 0; i < results.Count; i++)
                {
                    if (roots[i] != null)
                    {
                        var r = roots[i];
                        this.ApplyResult(r, results[i]);
                        ++progress;
                        // Example with count 4: after the first system this gives 1*80/4+20 = 40,
                        // and after the last 4*80/4+20 = 100. count is at least 1 whenever this
                        // line runs, because it is reached only for a non-null root.
                        ProgressBar.Set((progress * 80 / count) + 20);
                    }
                }
                // Entity updates are flushed once after all systems, not once per system.
                this.FlushUpdateEntities();
                ProgressBar.End();
                MessageBox.Show("冷媒選定の結果を反映しました。", Name);
            }
        }

        /// <summary>
        /// Walks one outdoor unit's chain tree depth first and copies results onto entities by
        /// GUID. Pipe sizes go to runs of pipes; models go to joints, headers, and BS or multi
        /// units; charge amounts go to the outdoor unit. Nothing happens when the root has no
        /// container. Every separator visited is passed to ClearReverseFlag at the end.
        /// </summary>
        private void ApplyResult(EntityChainTree root, RefrigerantSystem result)
        {
            // 系統
            var container = root.Entity.GetContainer();
            if (container == null) return;

            {
                // RefrigerantPipe に対応する配管の特定
                var refrigerantPipes = new Dictionary<String, RefrigerantPipe>();
                foreach (var pipe in result.RefrigerantPipes)
                {
                    refrigerantPipes.Add(pipe.GUID, pipe);
                }

                // Separators visited during the walk, collected for the single ClearReverseFlag
                // call.
                var signs = new DbEntities();

                // 分岐内ループの配管径同期
                EntityChainTree p = root, tmp;
                Int32 i = 0;
                Stack<Int32> s = new Stack<Int32>();

                while (p != null)
                {
                    if (this.IsRefrigerantPipe(p.Entity))
                    {
                        var group = new DbEntities();
                        group.Add(p.Entity);
                        // start remembers the group's first pipe, which is where the Parent walk
                        // for sizes begins.
                        var start = p;

                        // 上流を遡る
                        tmp = p.Children.FirstOrDefault();
                        while (tmp != null)
                        {
                            if (this.IsRefrigerantPipe(tmp.Entity) && !refrigerantPipes.ContainsKey(tmp.Entity.GUID))
                            {
                                s.Push(i + 1);
                                p = tmp;
                                i = 0;
                                group.Add(tmp.Entity);
                                tmp = tmp.Children.FirstOrDefault();
                            }
                            else tmp = null;
                        }

                        // 下流へ向かう
                        tmp = start;
                        while (tmp != null)
                        {
                            if (this.IsRefrigerantPipe(tmp.Entity))
                            {
                                RefrigerantPipe rp = null;
                                if (refrigerantPipes.TryGetValue(tmp.Entity.GUID, out rp))
                                {
                                    container.CommandName = "SetParameterForRefrigerantSize";
                                    // A non-zero high-pressure gas size selects the three-pipe
                                    // parameter names; otherwise only the liquid and gas sizes are
                                    // set.
                                    if (rp.HighPressureGasSize != 0)
                                    {
                                        container.SetSize(group, "Pipe_3Liquid", "Pipe_InGas", "Pipe_OutGas", rp.LiquidSize, rp.GasSize, rp.HighPressureGasSize, false);
                                    }
                                    else
                                    {
                                        container.SetSize(group, "Pipe_Liquid", "Pipe_Gas", "", rp.LiquidSize, rp.GasSize, 0.0, false);
                                    }
                                    // Only the nearest pipe with a result entry supplies sizes;
                                    // the walk stops there.
                                    tmp = null;
                                }
                                else tmp = tmp.Parent;
                            }
                            else if (this.IsRefrigerantSeparator(tmp.Entity)) tmp = tmp.Parent;
                            else tmp = null;
                        }
                    }

                    else if (this.IsRefrigerantSeparator(p.Entity))
                    {
                        var found = false;
                        // A separator may come back as a joint or as a header, because
                        // GetRefrigerantSystem exports two-way separators as joints and wider ones
                        // as headers. Joints are checked first.
                        foreach (var split in result.RefnetJoints)
                        {
                            if (p.Entity.GUID == split.GUID)
                            {
                                p.Entity.SetPropertyValue("REFNET品番(NORLETIA)", split.Model);
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            foreach (var branch in result.RefnetHeaders)
                            {
                                if (p.Entity.GUID == branch.GUID)
                                {
                                    p.Entity.SetPropertyValue("REFNET品番(NORLETIA)", branch.Model);
                                    break;
                                }
                            }
                        }
                        // Every separator visited is recorded, whether or not a model was found
                        // for it.
                        signs.Add(p.Entity);
                    }
                    else if (this.IsRefrigerantHeader(p.Entity))
                    {
                        foreach (var branch in result.RefnetHeaders)
                        {
                            if (p.Entity.GUID == branch.GUID)
                            {
                                p.Entity.SetPropertyValue("REFNET品番(NORLETIA)", branch.Model);
                                break;
                            }
                        }
                    }
                    else if (this.IsOutdoorUnit(p.Entity))
                    {
                        // Only the root outdoor unit of this result receives the two charge
                        // amounts, both written in kg.
                        if (p.Entity.GUID == result.OutdoorUnit.GUID)
                        {
                            p.Entity.SetPropertyValue("出荷時冷媒充填量(系統全体)", result.OutdoorUnit.RefrigerantAmount.ToString(), "kg", PartsDataTypes.Amount);
                            p.Entity.SetPropertyValue("追加冷媒充填量(系統全体)", result.AddRefrigerantAmount.ToString(), "kg", PartsDataTypes.Amount);
                        }
                    }
                    else if (!this.IsIndoorUnit(p.Entity))
                    {
                        // Indoor units are excluded by the enclosing test and receive nothing. The
                        // other unit kinds have their model written to the 型番 parameter.
                        if (this.IsBsUnitSelector(p.Entity))
                        {
                            foreach (var branch in result.BsUnitSelectors)
                            {
                                if (p.Entity.GUID == branch.GUID)
                                {
                                    p.Entity.SetParameter("型番", branch.Model);
                                    break;
                                }
                            }
                        }
                        else if (this.IsBsUnitHeader(p.Entity))
                        {
                            foreach (var branch in result.BsUnitHeaders)
                            {
                                if (p.Entity.GUID == branch.GUID)
                                {
                                    p.Entity.SetParameter("型番", branch.Model);
                                    break;
                                }
                            }
                        }
                        else if (this.IsMultiRefrigerantControlUnit(p.Entity))
                        {
                            foreach (var branch in result.MultiRefrigerantControlUnits)
                            {
                                if (p.Entity.GUID == branch.GUID)
                                {
                                    p.Entity.SetParameter("型番", branch.Model);
                                    break;
                                }
                            }
                        }
                    }

                    // When p has no child left at index i, the walk climbs to the parent and
                    // resumes at the index popped from s. It repeats this until it reaches a level
                    // with an unvisited child, or until the stack is empty, which ends the walk.
                    // Example with a root whose children are A and B: descending to A pushes 1. A
                    // has no children, so the climb pops 1 at the root; the walk pushes 2 and
                    // descends to B. At B the climb pops 2, which is not less than 2, and then
                    // finds the stack empty.
                    if (i >= p.Children.Count)
                    {
                        do
                        {
                            if (s.Count < 1)
                            {
                                p = null;
                                break;
                            }
                            p = p.Parent;
                            i = s.Pop();
                        }
                        while (i >= p.Children.Count);
                        if (p == null) break;
                    }
                    s.Push(i + 1);
                    p = p.Children[i];
                    i = 0;
                }
                // Called once after the walk, covering every separator collected above.
                container.ClearReverseFlag(signs);
            }
        }

        /// <summary>
        /// Requires at least one outdoor unit and one indoor unit in the set. The first missing
        /// kind is reported in a box, and false makes the caller reject the pick.
        /// </summary>
        private Boolean ValidateRefrigerantSystem(DbEntities entities)
        {
            var isOutdoorUnit = false;
            foreach (DbEntity entity in entities)
            {
                if (this.IsOutdoorUnit(entity))
                {
                    isOutdoorUnit = true;
                    break;
                }
            }
            if (!isOutdoorUnit)
            {
                MessageBox.Show("室外機が1台以上接続された系統を選択してください。", Name);
                return false;
            }

            var isIndoorUnit = false;
            foreach (DbEntity entity in entities)
            {
                if (this.IsIndoorUnit(entity))
                {
                    isIndoorUnit = true;
                    break;
                }
            }
            if (!isIndoorUnit)
            {
                MessageBox.Show("室内機が1台以上接続された系統を選択してください。", Name);
                return false;
            }
            return true;
        }

        private List<RefrigerantSystem> GetRefrigerantSystems()
        {
            // Selected entities are the fallback when the target panel chooses neither the drawing
            // nor the current view.
            if (this.targetPanel.IsDrawing) return this.GetRefrigerantSystemsFromDrawing();
            if (this.targetPanel.IsCurrentView) return this.GetRefrigerantSystemsFromCurrentView();
            return this.GetRefrigerantSystemsFromSelectEntities();
        }

        private List<RefrigerantSystem> GetRefrigerantSystemsFromDrawing()
        {
            // Only outdoor units are passed on; GetRefrigerantSystemsFrom expands each one to its
            // whole system.
            return this.GetRefrigerantSystemsFrom(this.FindEntities(this.IsOutdoorUnit));
        }

        private List<RefrigerantSystem> GetRefrigerantSystemsFromCurrentView()
        {
            // Entities in the current viewport are narrowed to outdoor units before expansion.
            var foundEntities = this.FindViewportEntities(this.CurrentViewport);
            var entities = new DbEntities();
            foreach (DbEntity entity in foundEntities)
            {
                if (this.IsOutdoorUnit(entity)) entities.Add(entity);
            }
            return this.GetRefrigerantSystemsFrom(entities);
        }

        private List<RefrigerantSystem> GetRefrigerantSystemsFromSelectEntities()
        {
            return this.GetRefrigerantSystemsFrom(this.selectEntity.GetEntities());
        }

        /// <summary>
        /// Turns a set of seed entities into at most one RefrigerantSystem per connected
        /// refrigerant system. Each seed's container yields the system's whole entity set, and
        /// tmpEntities collects those sets so later seeds inside a handled system are skipped.
        /// Within a system, a tree is built for every outdoor unit. The tree whose
        /// GetRefrigerantSystemLength is greatest becomes the exported system.
        /// </summary>
        private List<RefrigerantSystem> GetRefrigerantSystemsFrom(DbEntities entities)
        {
            var results = new List<RefrigerantSystem>();
            var tmpEntities = new DbEntities();
            foreach (DbEntity entity in entities)
            {
                // Example: two outdoor units of the same system are both seeds. The first adds the
                // whole system to tmpEntities, so the second is skipped here.
                if (tmpEntities.Contains(entity.ID)) continue;

                Object obj = entity as FacilityEntity;
                if (obj != null)
                {
                    if (obj is SingleLine) obj = ((SingleLine)obj).GetDoubleRoute();
                    if (obj != null)
                    {
                        // A seed whose entity has no container is skipped, as the comment below
                        // notes.
                        var container = ((FacilityEntity)obj).GetContainer();

                        // 系統をまたいで選択された場合はスキップ
                        if (container == null) continue;

                        var containerEntities = container.GetRefrigerantSystemEntities((FacilityEntity)obj, true);

                        RefrigerantSystem target = null;
                        Double maximumLength = 0;
                        Boolean isFirst = false;
                        foreach (DbEntity entity2 in containerEntities)
                        {
                            if (!this.IsOutdoorUnit(entity2)) continue;

                            var chainTree = this.GetEntityChainTree((FacilityEntity)entity2);

                            var tmp = this.GetRefrigerantSystem(chainTree);
                            if (!isFirst)
                            {
                                // A chain failure breaks out of this system's outdoor-unit loop.
                                // Any target chosen so far is still added below, and the reason
                                // stays in validateMassages.
                                if (!this.ValidateRefrigerantChain(chainTree)) break;
                                isFirst = false;
                            }

                            // Only trees with an outdoor unit and at least one indoor unit
                            // compete. Because maximumLength starts at 0 and the comparison is
                            // strict, a length of 0 is never chosen, and among equal lengths the
                            // first wins. For lengths 12000 then 15000, the second becomes target.
                            if (tmp.OutdoorUnit != null && tmp.IndoorUnits.Count != 0)
                            {
                                Double distance = this.GetRefrigerantSystemLength(tmp);
                                if (distance > maximumLength)
                                {
                                    target = tmp;
                                    maximumLength = distance;
                                }
                            }
                            else { continue; }
                        }
                        if (target != null) results.Add(target);

                        // The whole system is marked as handled, whether or not a target was
                        // found.
                        tmpEntities.Add(containerEntities);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Flattens one outdoor unit's chain tree into records linked by GUID, walking depth first
        /// without recursion. Setting i to Int32.MaxValue prunes a node: the climb step then treats
        /// its children as already visited. A run of connected pipes becomes one RefrigerantPipe,
        /// and tmpGUIDs maps each absorbed pipe to the run's first pipe, so ParentGUID values name
        /// exported records. Afterwards the spread of indoor heights and the outdoor-to-indoor
        /// height difference are derived.
        /// </summary>
        private RefrigerantSystem GetRefrigerantSystem(EntityChainTree root)
        {
            EntityChainTree chainTree = root;
            RefrigerantSystem system = new RefrigerantSystem();
            // Maps an absorbed pipe's GUID to the GUID of the pipe entry that holds its lengths.
            var tmpGUIDs = new Dictionary<String, String>();

            Int32 i = 0;
            Stack<int> s = new Stack<int>();
         
            String parentGUID = null;
            while (chainTree != null)
            {
                // Nodes rejected by IsValid are skipped together with their whole subtree.
                if (!this.IsValid(chainTree))
                {
                    i = Int32.MaxValue;
                }

                else if (this.IsRefrigerantPipe(chainTree.Entity))
                {
                    var pipe = chainTree.Entity as Pipe;
                    if (pipe != null)
                    {

                        Int32 elbowCount = 0;
                        // Elbows are counted among the pipe's bend route entities that report
                        // IsPipeBend.
                        foreach (var entity in pipe.GetBendRouteEntities())
                        {
                            if (((FacilityEntity)entity).IsPipeBend()) ++elbowCount;
                        }

                        RefrigerantPipe em = null;
                        // A pipe continues its parent's run when the parent is a pipe, a separator
                        // with exactly one valid child, or a question part with one child; in the
                        // last two cases the grandparent is taken as the previous pipe. Example:
                        // pipes P1, P2 and P3 in a chain give one entry, P1. P2 and P3 are mapped
                        // to P1, and all three lengths and elbow counts are summed.
                        if (chainTree.Parent != null)
                        {
                            parentGUID = null;
                            if (this.IsRefrigerantPipe(chainTree.Parent.Entity)) parentGUID = chainTree.Parent.Entity.GUID;
                            if (this.IsRefrigerantSeparator(chainTree.Parent.Entity))
                            {
                                Int32 count = 0;
                                foreach (var c in chainTree.Parent.Children)
                                {
                                    if (this.IsValid(c)) ++count;
                                }
                                if (count == 1) parentGUID = chainTree.Parent.Parent.Entity.GUID;
                            }
                            else if(chainTree.Parent.Entity.IsQuestionParts() && chainTree.Parent.Children.Count == 1) parentGUID = chainTree.Parent.Parent.Entity.GUID;

                            if (parentGUID != null)
                            {
                                var tmpGUID = (String)null;
                                // Resolving through tmpGUIDs lets a pipe find the run even when
                                // its direct predecessor was itself absorbed.
                                if (!tmpGUIDs.TryGetValue(parentGUID, out tmpGUID)) tmpGUID = parentGUID;
                                foreach (var p in system.RefrigerantPipes)
                                {
                                    if (p.GUID == tmpGUID)
                                    {
                                        tmpGUIDs.Add(chainTree.Entity.GUID, tmpGUID);
                                        em = p;
                                        break;
                                    }
                                }
                            }
                        }

                        // With no run to join, a new entry is started. Its parent GUID is resolved
                        // through tmpGUIDs, so it names an exported record rather than an absorbed
                        // pipe.
                        if (em == null)
                        {
                            String tmpParentGUID = null;
                            if (!tmpGUIDs.TryGetValue(chainTree.Parent.Entity.GUID, out tmpParentGUID)) tmpParentGUID = chainTree.Parent.Entity.GUID;

                            var entity = new RefrigerantPipe();
                            entity.GUID = chainTree.Entity.GUID;
                            entity.ParentGUID = tmpParentGUID;
                            entity.CLength = pipe.BendLengthCenterLines;
                            entity.RLength = pipe.BendLengthRealLines;
                            entity.BendCount = elbowCount;

                            system.RefrigerantPipes.Add(entity);

                            // The first pipe met in depth-first order gives the system its name
                            // and symbol.
                            if (system.RefrigerantPipes.Count == 1)
                            {
                                var en = chainTree.Entity.GetPurposeName();
                                system.Name = en;
                                system.Symbol = en;
                            }
                        }
                        else
                        {
                            // Lengths and the elbow count accumulate on the run's first pipe
                            // entry.
                            em.CLength += pipe.BendLengthCenterLines;
                            em.RLength += pipe.BendLengthRealLines;
                            em.BendCount += elbowCount;
                        }
                    }
                    else
                    {
                        // An entity that counts as a refrigerant pipe but is not a Pipe prunes its
                        // subtree.
                        i = Int32.MaxValue;
                    }
                }

                else if (this.IsRefrigerantSeparator(chainTree.Entity))
                {
                    Int32 count = 0;
                    foreach (var c in chainTree.Children)
                    {
                        if (this.IsValid(c)) ++count;
                    }
                    // The number of valid children decides the record: two make a RefnetJoint, and
                    // three or more make a RefnetHeader. A separator with fewer is not exported;
                    // the pipe below it joins the run above, as handled in the pipe branch.
                    if (count == 2)
                    {
                        String parentGUID2 = null;
                        if (!tmpGUIDs.TryGetValue(chainTree.Parent.Entity.GUID, out parentGUID2)) parentGUID2 = chainTree.Parent.Entity.GUID;
                        var entity = new RefnetJoint();
                        entity.GUID = chainTree.Entity.GUID;
                        entity.ParentGUID = parentGUID2;
                        system.RefnetJoints.Add(entity);
                    }
                    else if (count >= 3)
                    {
                        String parentGUID2 = null;
                        if (!tmpGUIDs.TryGetValue(chainTree.Parent.Entity.GUID, out parentGUID2)) parentGUID2 = chainTree.Parent.Entity.GUID;
                        var entity = new RefnetHeader();
                        entity.GUID = chainTree.Entity.GUID;
                        entity.ParentGUID = parentGUID2;
                        system.RefnetHeaders.Add(entity);
                    }
                }
                else if (this.IsRefrigerantHeader(chainTree.Entity))
                {
                    String parentGUID2 = null;
                    if (!tmpGUIDs.TryGetValue(chainTree.Parent.Entity.GUID, out parentGUID2)) parentGUID2 = chainTree.Parent.Entity.GUID;
                    var entity = new RefnetHeader();
                    entity.GUID = chainTree.Entity.GUID;
                    entity.ParentGUID = parentGUID2;
                    system.RefnetHeaders.Add(entity);
                }
                else if (this.IsOutdoorUnit(chainTree.Entity))
                {
                    // IsValid accepts an outdoor unit only when it has no parent, so this is
                    // always the root and there is one per system.
                    var entity = new OutdoorUnit();
                    entity.GUID = chainTree.Entity.GUID;
                    entity.Model = chainTree.Entity.GetParameter("型番");
                    entity.PartsCode = ((PartsEntity)chainTree.Entity).PartsCode;
                    entity.Floor = chainTree.Entity.BaseFloorName;
                    entity.Height = ((PartsEntity)chainTree.Entity).BasePoint.Z;
                    system.OutdoorUnit = entity;
                }
                else if (this.IsIndoorUnit(chainTree.Entity))
                {
                    String parentGUID2 = null;
                    if (!tmpGUIDs.TryGetValue(chainTree.Parent.Entity.GUID, out parentGUID2)) parentGUID2 = chainTree.Parent.Entity.GUID;

                    // RoomGUID is empty when GetRoom finds no room. CreateXml exports only rooms
                    // that some indoor unit refers to.
                    var room = this.GetRoom(chainTree.Entity);
                    var entity = new IndoorUnit();
                    entity.GUID = chainTree.Entity.GUID;
                    entity.ParentGUID = parentGUID2;
                    entity.RoomGUID = (room != null ? room.GUID : "");
                    entity.Model = chainTree.Entity.GetParameter("型番");
                    entity.PartsCode = ((PartsEntity)chainTree.Entity).PartsCode;
                    entity.Floor = chainTree.Entity.BaseFloorName;
                    entity.Height = ((PartsEntity)chainTree.Entity).BasePoint.Z;
                    system.IndoorUnits.Add(entity);
                }
                else if (this.IsBsUnitSelector(chainTree.Entity))
                {
                    String parentGUID2 = null;
                    if (!tmpGUIDs.TryGetValue(chainTree.Parent.Entity.GUID, out parentGUID2)) parentGUID2 = chainTree.Parent.Entity.GUID;
                    var entity = new BsUnitSelector();
                    entity.GUID = chainTree.Entity.GUID;
                    entity.ParentGUID = parentGUID2;
                    system.BsUnitSelectors.Add(entity);
                }

                else if (this.IsBsUnitHeader(chainTree.Entity))
                {
                    String parentGUID2 = null;
                    if (!tmpGUIDs.TryGetValue(chainTree.Parent.Entity.GUID, out parentGUID2)) parentGUID2 = chainTree.Parent.Entity.GUID;
                    var entity = new BsUnitHeader();
                    entity.GUID = chainTree.Entity.GUID;
                    entity.ParentGUID = parentGUID2;
                    system.BsUnitHeaders.Add(entity);
                }

                else if (this.IsMultiRefrigerantControlUnit(chainTree.Entity))
                {
                    String parentGUID2 = null;
                    if (!tmpGUIDs.TryGetValue(chainTree.Parent.Entity.GUID, out parentGUID2)) parentGUID2 = chainTree.Parent.Entity.GUID;
                    var entity = new MultiRefrigerantControlUnit();
                    entity.GUID = chainTree.Entity.GUID;
                    entity.ParentGUID = parentGUID2;
                    system.MultiRefrigerantControlUnits.Add(entity);
                }
                else
                {
                    // Unclassified entities pass through only when they are question parts with
                    // exactly one child; anything else prunes its subtree.
                    i = (((chainTree.Entity.IsQuestionParts() && chainTree.Children.Count() == 1)) ? i : Int32.MaxValue);
                }

                if (i >= chainTree.Children.Count)
                {
                    do
                    {
                        if (s.Count < 1)
                        {
                            chainTree = null;
                            break;
                        }
                        chainTree = chainTree.Parent;
                        i = s.Pop();
                    }
                    while (i >= chainTree.Children.Count);
                    if (chainTree == null) break;
                }
                s.Push(i + 1);
                chainTree = chainTree.Children[i];
                i = 0;
            }

            // Example: indoor heights 3000, 2800 and 3400 give a spread of 600, and an outdoor
            // unit at 10000 gives max(6600, 7200) = 7200. With no indoor units, both differences
            // keep their default of 0.
            if (system.IndoorUnits.Count >= 1)
            {
                var maxHeight = system.IndoorUnits[0].Height;
                var minHeight = system.IndoorUnits[0].Height;
                for (i = 1; i < system.IndoorUnits.Count; i++)
                {
                    var tmp = system.IndoorUnits[i].Height;
                    if (tmp > maxHeight) maxHeight = tmp;
                    if (tmp < minHeight) minHeight = tmp;
                }
                system.IndoorHeightDifference = Math.Abs(maxHeight - minHeight);

                if (system.OutdoorUnit != null)
                {
                    var tmp1 = Math.Abs(system.OutdoorUnit.Height - maxHeight);
                    var tmp2 = Math.Abs(system.OutdoorUnit.Height - minHeight);
                    system.OutdoorIndoorHeightDifference = Math.Max(tmp1, tmp2);
                }
            }

            return system;
        }

        /// <summary>
        /// Checks one outdoor unit's tree depth first and stops at the first problem, leaving a
        /// message that names the outdoor unit and the offending entity ID. A pipe, refrigerant
        /// header, or BS or multi unit with no children fails. A BS or multi unit below another
        /// such unit, or below a refrigerant header, also fails. An entity outside refrigerant
        /// systems fails unless it is a question part with exactly one child.
        /// </summary>
        private Boolean ValidateRefrigerantChain(EntityChainTree root)
        {
            EntityChainTree chainTree = root, tmp;
            Int32 i = 0;
            Stack<int> s = new Stack<int>();

            Boolean bsUnit = false;
            EntityChainTree bsUnitTree = null;
            while (chainTree != null)
            {
                if (this.IsRefrigerantPipe(chainTree.Entity))
                {
                    if (chainTree.Children.Count == 0)
                    {
                        var outdoorUnitName = GetOutdoorUnitName(root.Entity);
                        String message = $"室外機「{outdoorUnitName}」の系統は接続されていない配管({chainTree.Entity.ID})があるため出力されません。";
                        this.AddValidateMassage(message);

                        return false;
                    }
                }
                else if (this.IsRefrigerantHeader(chainTree.Entity))
                {
                    if (chainTree.Children.Count == 0)
                    {
                        var outdoorUnitName = GetOutdoorUnitName(root.Entity);
                        String message = $"室外機「{outdoorUnitName}」の系統は接続されていない冷媒ヘッダー({chainTree.Entity.ID})があるため出力されません。";
                        this.AddValidateMassage(message);
                        return false;
                    }
                    else
                    {
                        // Only the first header on the current path records itself, so the flag is
                        // cleared when the walk leaves that outermost header.
                        if (!bsUnit) bsUnitTree = chainTree;
                        bsUnit = true;
                    }
                }
                else if (this.IsBsUnitSelector(chainTree.Entity) || this.IsBsUnitHeader(chainTree.Entity) || this.IsMultiRefrigerantControlUnit(chainTree.Entity))
                {
                    if (bsUnit)
                    {
                        var outdoorUnitName = GetOutdoorUnitName(root.Entity);
                        String message = $"室外機「{outdoorUnitName}」の系統はBSユニット/マルチ冷媒制御ユニットの下流にBSユニット/マルチ冷媒制御ユニット({chainTree.Entity.ID})が接続されているため出力されません。";
                        this.AddValidateMassage(message);

                        return false;
                    }
                    else 
                    {
                        // A BS or multi unit with no children fails before it can become the flag
                        // owner.
                        if (chainTree.Children.Count == 0)
                        {
                            var outdoorUnitName = GetOutdoorUnitName(root.Entity);
                            String message = $"室外機「{outdoorUnitName}」の系統は接続されていないBSユニット/マルチ冷媒制御ユニット({chainTree.Entity.ID})があるため出力されません。";
                            this.AddValidateMassage(message);

                            return false;
                        }
                        bsUnitTree = chainTree;
                        bsUnit = true;
                    }
                }
                else if (!this.IsRefrigerantSystemEntity(chainTree.Entity))
                {
                    if (!(chainTree.Entity.IsQuestionParts() && chainTree.Children.Count() == 1))
                    {
                        var outdoorUnitName = GetOutdoorUnitName(root.Entity);
                        String message = $"室外機「{outdoorUnitName}」の系統は空調機器種別が設定されていない要素({chainTree.Entity.ID})があるため出力されません。";
                        this.AddValidateMassage(message);

                        return false;
                    }
                }

                if (i >= chainTree.Children.Count)
                {
                    do
                    {
                        if (s.Count < 1)
                        {
                            chainTree = null;
                            break;
                        }

                        // The flag is cleared only when the walk climbs out of the BS/multi unit or
                        // refrigerant header that set it. Sibling branches after that unit are then
                        // checked fresh.
                        if (bsUnit)
                        {
                            if (chainTree == bsUnitTree) bsUnit = false;
                        }

                        chainTree = chainTree.Parent;
                        i = s.Pop();
                    }
                    while (i >= chainTree.Children.Count);
                    if (chainTree == null) break;
                }
                s.Push(i + 1);
                chainTree = chainTree.Children[i];
                i = 0;
            }

            return true;
        }

        /// <summary>
        /// For each indoor unit, ParentGUID is followed through joints, headers, BS selectors, BS
        /// headers and multi control units until a pipe entry is found, and that pipe's real length
        /// is taken; the walk ends there. An unknown GUID ends the walk with length 0. The result
        /// is the largest value over all indoor units, or 0 when there are none.
        /// </summary>
        private Double GetRefrigerantSystemLength(RefrigerantSystem system)
        {
            Double length, max = 0;
            foreach (var indoor in system.IndoorUnits)
            {
                length = 0;
                var parentGUID = indoor.ParentGUID;
                while (true)
                {
                    RefrigerantPipe pipe = null;
                    foreach (var p in system.RefrigerantPipes)
                    {
                        if (p.GUID == parentGUID)
                        {
                            pipe = p;
                            break;
                        }
                    }
                    // Only the first pipe record reached contributes; its RLength already sums its
                    // whole merged run.
                    if (pipe != null)
                    {
                        length += pipe.RLength;
                        break;
                    }

                    RefnetJoint joint = null;
                    foreach (var split in system.RefnetJoints)
                    {
                        if (split.GUID == parentGUID)
                        {
                            joint = split;
                            break;
                        }
                    }
                    if (joint != null)
                    {
                        parentGUID = joint.ParentGUID;
                        continue;
                    }

                    RefnetHeader header = null;
                    foreach (var branch in system.RefnetHeaders)
                    {
                        if (branch.GUID == parentGUID)
                        {
                            header = branch;
                            break;
                        }
                    }
                    if (header != null)
                    {
                        parentGUID = header.ParentGUID;
                        continue;
                    }

                    BsUnitSelector selector = null;
                    foreach (var branch in system.BsUnitSelectors)
                    {
                        if (branch.GUID == parentGUID)
                        {
                            selector = branch;
                            break;
                        }
                    }
                    if (selector != null)
                    {
                        parentGUID = selector.ParentGUID;
                        continue;
                    }

                    BsUnitHeader bsUnitHeader = null;
                    foreach (var branch in system.BsUnitHeaders)
                    {
                        if (branch.GUID == parentGUID)
                        {
                            bsUnitHeader = branch;
                            break;
                        }
                    }
                    if (bsUnitHeader != null)
                    {
                        parentGUID = bsUnitHeader.ParentGUID;
                        continue;
                    }

                    MultiRefrigerantControlUnit refrigerantControlUnit = null;
                    foreach (var branch in system.MultiRefrigerantControlUnits)
                    {
                        if (branch.GUID == parentGUID)
                        {
                            refrigerantControlUnit = branch;
                            break;
                        }
                    }
                    if (refrigerantControlUnit != null)
                    {
                        parentGUID = refrigerantControlUnit.ParentGUID;
                        continue;
                    }

                    break;
                }
                if (length > max) max = length;
            }
            return max;
        }

        /// <summary>
        /// Decides whether a subtree is worth exporting. Units, refrigerant headers and unlisted
        /// entity types are valid, and an outdoor unit is valid only as the root. A pipe or
        /// separator is valid only if some descendant is. For example, a separator whose two
        /// children are bare pipes with no units below counts as invalid.
        /// </summary>
        private Boolean IsValid(EntityChainTree tree)
        {
            if (this.IsRefrigerantHeader(tree.Entity)) return true;
            if (this.IsIndoorUnit(tree.Entity)) return true;
            if (this.IsBsUnitSelector(tree.Entity)) return true;
            if (this.IsBsUnitHeader(tree.Entity)) return true;
            if (this.IsMultiRefrigerantControlUnit(tree.Entity)) return true;
            if (this.IsOutdoorUnit(tree.Entity))
            {
                if (tree.Parent == null) return true;
                return false;
            }
            if (this.IsRefrigerantPipe(tree.Entity) || this.IsRefrigerantSeparator(tree.Entity))
            {
                foreach (var t in tree.Children)
                {
                    if (IsValid(t)) return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prefers the parts code and falls back to the 型番 parameter when the code is null or
        /// empty.
        /// </summary>
        private String GetOutdoorUnitName(FacilityEntity outdoorUnit)
        {
            var partsCode = outdoorUnit.PartsCode;
            if(!String.IsNullOrEmpty(partsCode)) return partsCode;
            return outdoorUnit.GetParameter("型番");
        }

        /*****/

        private XmlDocument CreateXml(String buildingName, String calculationConditionName, String path)
        {
            // Builds the request XML: the linkage names and work folder, floor levels, rooms
            // referenced by indoor units, and one System element per collected system. It reads
            // refrigerantSystems, so it must run while StartCalcRefrigerant holds that list. Every
            // sys.OutdoorUnit is non-null here, because GetRefrigerantSystemsFrom only keeps
            // systems that have one.
            var xmlDoc = new XmlDocument();

            XmlDeclaration xmldecl;
            xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            xmlDoc.AppendChild(xmldecl);

            XmlElement root;
            root = xmlDoc.CreateElement("RefrigerantInfo");
            xmlDoc.AppendChild(root);

            // LinkageInfo

            XmlElement linkageInfo;
            linkageInfo = xmlDoc.CreateElement("LinkageInfo");
            root.AppendChild(linkageInfo);

            XmlElement norleTiaBuildingName;
            norleTiaBuildingName = xmlDoc.CreateElement("NorleTiaBuildingName");
            norleTiaBuildingName.InnerText = buildingName;
            linkageInfo.AppendChild(norleTiaBuildingName);

            XmlElement NorleTiaCalcName;
            NorleTiaCalcName = xmlDoc.CreateElement("NorleTiaCalcName");
            NorleTiaCalcName.InnerText = calculationConditionName;
            linkageInfo.AppendChild(NorleTiaCalcName);

            XmlElement rebroTempDir;
            rebroTempDir = xmlDoc.CreateElement("RebroTempDir");
            // The work folder path travels inside the XML as well as in RebroOut.txt.
            rebroTempDir.InnerText = path;
            linkageInfo.AppendChild(rebroTempDir);

            // Floors

            XmlElement floors;
            floors = xmlDoc.CreateElement("Floors");
            root.AppendChild(floors);

            XmlElement referenceHeight;
            referenceHeight = xmlDoc.CreateElement("ReferenceHeight");
            floors.AppendChild(referenceHeight);

            XmlElement tmp;
            tmp = xmlDoc.CreateElement("ReferenceFloorNum");
            // Floors are numbered from 1 in the XML, while the setting's current floor number
            // starts at 0.
            tmp.InnerText = (this.FloorHeightSetting.CurrentFloorNo + 1).ToString();
            referenceHeight.AppendChild(tmp);

            tmp = xmlDoc.CreateElement("ReferenceFloorName");
            tmp.InnerText = this.FloorHeightSetting.CurrentFloorName;
            referenceHeight.AppendChild(tmp);

            // FloorHeight is the rise to the next floor and 0 for the top floor; levels 0, 4000
            // and 8000 give 4000, 4000 and 0.
            for (var i = 0; i < this.FloorHeightSetting.FloorCount; i++)
            {
                Double floorHeight;
                if (i + 1 != this.FloorHeightSetting.FloorCount)
                {
                    var upperFloorHeight = this.FloorHeightSetting[i + 1];
                    floorHeight = upperFloorHeight - this.FloorHeightSetting[i];
                }
                else
                {
                    floorHeight = 0;
                }

                XmlElement floor;
                floor = xmlDoc.CreateElement("Floor");
                floors.AppendChild(floor);

                tmp = xmlDoc.CreateElement("Num");
                tmp.InnerText = (i + 1).ToString();
                floor.AppendChild(tmp);

                tmp = xmlDoc.CreateElement("FloorName");
                tmp.InnerText = TrimString(this.FloorHeightSetting.get_FloorName(i), 128);
                floor.AppendChild(tmp);

                tmp = xmlDoc.CreateElement("FloorHeight");
                tmp.InnerText = floorHeight.ToString("0");
                floor.AppendChild(tmp);

                tmp = xmlDoc.CreateElement("Height");
                tmp.InnerText = this.FloorHeightSetting[i].ToString("0.00");
                floor.AppendChild(tmp);
            }

            // Rooms

            XmlElement rooms;
            rooms = xmlDoc.CreateElement("Rooms");
            root.AppendChild(rooms);

            // Only rooms that some exported indoor unit points at are written. Units without a
            // room add nothing here.
            var roomGUIDs = new HashSet<String>();
            foreach (var sys in this.refrigerantSystems)
            {
                foreach (var indoor in sys.IndoorUnits)
                {
                    if (!String.IsNullOrEmpty(indoor.RoomGUID))
                    {
                        roomGUIDs.Add(indoor.RoomGUID);
                        continue;
                    }
                }
            }
            // Room zones are resolved to entities and kept only when their GUID is in roomGUIDs.
            foreach (var zone in this.Database.GetZoneList("___ROOM___", true))
            {
                var entity = this.FindEntity(zone.ExternalID, zone.ID) as ValleLia.Entities.General.Zone;
                if (entity != null && roomGUIDs.Contains(entity.GUID))
                {
                    XmlElement room;
                    room = xmlDoc.CreateElement("Room");
                    rooms.AppendChild(room);

                    tmp = xmlDoc.CreateElement("ID");
                    tmp.InnerText = ToGenericGUID(entity.GUID);
                    room.AppendChild(tmp);

                    tmp = xmlDoc.CreateElement("Name");
                    tmp.InnerText = TrimString(entity.ZoneName, 20);
                    room.AppendChild(tmp);

                    tmp = xmlDoc.CreateElement("ReferenceFloor");
                    tmp.InnerText = TrimString(entity.BaseFloorName, 128);
                    room.AppendChild(tmp);

                    tmp = xmlDoc.CreateElement("FloorHeight");
                    tmp.InnerText = this.GetFloorHeight(entity.BaseFloorName).ToString("0");
                    room.AppendChild(tmp);

                    tmp = xmlDoc.CreateElement("CeilingHeight");
                    tmp.InnerText = entity.SpaceHeight.ToString("0");
                    room.AppendChild(tmp);

                    tmp = xmlDoc.CreateElement("Area");
                    tmp.InnerText = (entity.SpaceArea / 1000000).ToString("0.0000");
                    room.AppendChild(tmp);
                }
            }

            // System

            var maxNameLength = 50;

            XmlElement systems;
            systems = xmlDoc.CreateElement("Systems");
            root.AppendChild(systems);

            var systemNames = new HashSet<String>();
            var systemSymbols = new HashSet<String>();
            foreach (var sys in this.refrigerantSystems)
            {
                // Names and symbols must be unique across systems. The first attempt passes 1 to
                // TrimString. On a collision the counter goes 2, 3 and so on until HashSet.Add
                // accepts the result.
                Int32 j = 2;
                String name = TrimString(sys.Name, 1, maxNameLength);
                if (!systemNames.Add(name))
                {
                    do
                    {
                        name = TrimString(sys.Name, j++, maxNameLength);
                    }
                    while (!systemNames.Add(name));
                }
                j = 2;
                String symbol = TrimString(sys.Symbol, 1, maxNameLength);
                if (!systemSymbols.Add(symbol))
                {
                    do
                    {
                        symbol = TrimString(sys.Symbol, j++, maxNameLength);
                    }
                    while (!systemSymbols.Add(symbol));
                }

                // 系統

                XmlElement system;
                system = xmlDoc.CreateElement("System");
                systems.AppendChild(system);

                XmlElement tag;
                tag = xmlDoc.CreateElement("SystemName");
                tag.InnerText = name;
                system.AppendChild(tag);

                tag = xmlDoc.CreateElement("SystemSymbol");
                tag.InnerText = symbol;
                system.AppendChild(tag);

                tag = xmlDoc.CreateElement("IndoorUnitDifferenceLevel");
                tag.InnerText = sys.IndoorHeightDifference.ToString("0");
                system.AppendChild(tag);

                tag = xmlDoc.CreateElement("OutdoorIndoorUnitDifferenceLevel");
                tag.InnerText = sys.OutdoorIndoorHeightDifference.ToString("0");
                system.AppendChild(tag);

                // OutdoorUnits

                tag = xmlDoc.CreateElement("OutdoorUnits");
                system.AppendChild(tag);

                XmlElement outdoorUnit;
                outdoorUnit = xmlDoc.CreateElement("OutdoorUnit");
                tag.AppendChild(outdoorUnit);

                XmlElement tmp2;
                tmp2 = xmlDoc.CreateElement("ID");
                // IDs and parent IDs are written through ToGenericGUID. ParseXml reads them back
                // through ToIfcGUID, so they compare equal to entity GUIDs in ApplyResult.
                tmp2.InnerText = ToGenericGUID(sys.OutdoorUnit.GUID);
                outdoorUnit.AppendChild(tmp2);

                tmp2 = xmlDoc.CreateElement("EquipmentName");
                tmp2.InnerText = TrimString(sys.OutdoorUnit.Model, 16);
                outdoorUnit.AppendChild(tmp2);

                tmp2 = xmlDoc.CreateElement("EquipmentCode");
                tmp2.InnerText = TrimString(sys.OutdoorUnit.PartsCode, 16);
                outdoorUnit.AppendChild(tmp2);

                tmp2 = xmlDoc.CreateElement("Floor");
                tmp2.InnerText = TrimString(sys.OutdoorUnit.Floor, 128);
                outdoorUnit.AppendChild(tmp2);

                // Pipes

                tag = xmlDoc.CreateElement("Pipes");
                system.AppendChild(tag);

                foreach (var pipe in sys.RefrigerantPipes)
                {
                    XmlElement refrigerantPipe;
                    refrigerantPipe = xmlDoc.CreateElement("Pipe");
                    tag.AppendChild(refrigerantPipe);

                    tmp2 = xmlDoc.CreateElement("ID");
                    tmp2.InnerText = ToGenericGUID(pipe.GUID);
                    refrigerantPipe.AppendChild(tmp2);

                    tmp2 = xmlDoc.CreateElement("PConnectionID");
                    tmp2.InnerText = ToGenericGUID(pipe.ParentGUID);
                    refrigerantPipe.AppendChild(tmp2);

                    tmp2 = xmlDoc.CreateElement("CLength");
                    tmp2.InnerText = pipe.CLength.ToString("0");
                    refrigerantPipe.AppendChild(tmp2);

                    tmp2 = xmlDoc.CreateElement("RLength");
                    tmp2.InnerText = pipe.RLength.ToString("0");
                    refrigerantPipe.AppendChild(tmp2);

                    // ParseXml reads back the same BendoCount tag, so both places must stay in
                    // step.
                    tmp2 = xmlDoc.CreateElement("BendoCount");
                    tmp2.InnerText = pipe.BendCount.ToString();
                    refrigerantPipe.AppendChild(tmp2);
                }

                // RefnetJoints

                tag = xmlDoc.CreateElement("RefnetJoints");
                system.AppendChild(tag);

                foreach (var split in sys.RefnetJoints)
                {
                    XmlElement refrigerantSplitter;
                    refrigerantSplitter = xmlDoc.CreateElement("RefnetJoint");
                    tag.AppendChild(refrigerantSplitter);

                    tmp2 = xmlDoc.CreateElement("ID");
                    tmp2.InnerText = ToGenericGUID(split.GUID);
                    refrigerantSplitter.AppendChild(tmp2);

                    tmp2 = xmlDoc.CreateElement("PConnectionID");
                    tmp2.InnerText = ToGenericGUID(split.ParentGUID);
                    refrigerantSplitter.AppendChild(tmp2);
                }

                // RefnetHeaders

                tag = xmlDoc.CreateElement("RefnetHeaders");
                system.AppendChild(tag);

                foreach (var branch in sys.RefnetHeaders)
                {
                    XmlElement refrigerantBranch;
                    refrigerantBranch = xmlDoc.CreateElement("RefnetHeader");
                    tag.AppendChild(refrigerantBranch);

                    tmp2 = xmlDoc.CreateElement("ID");
                    tmp2.InnerText = ToGenericGUID(branch.GUID);
                    refrigerantBranch.AppendChild(tmp2);

                    tmp2 = xmlDoc.CreateElement("PConnectionID");
                    tmp2.InnerText = ToGenericGUID(branch.ParentGUID);
                    refrigerantBranch.AppendChild(tmp2);
                }

                // BsUnitSelectors

                var bsUnitSelectors = xmlDoc.CreateElement("BSUnitSelectors");
                system.AppendChild(bsUnitSelectors);

                foreach (var selector in sys.BsUnitSelectors)
                {
                    var bsUnitSelector = xmlDoc.CreateElement("BSUnitSelector");
                    bsUnitSelectors.AppendChild(bsUnitSelector);

                    tmp2 = xmlDoc.CreateElement("ID");
                    tmp2.InnerText = ToGenericGUID(selector.GUID);
                    bsUnitSelector.AppendChild(tmp2);

                    tmp2 = xmlDoc.CreateElement("PConnectionID");
                    tmp2.InnerText = ToGenericGUID(selector.ParentGUID);
                    bsUnitSelector.AppendChild(tmp2);
                }

                // BsUnitHeaders

                var bsUnitForks = xmlDoc.CreateElement("BSUnitHeaders");
                system.AppendChild(bsUnitForks);

                foreach (var bsUnitFork in sys.BsUnitHeaders)
                {
                    var tempBsUnitFork = xmlDoc.CreateElement("BSUnitHeader");
                    bsUnitForks.AppendChild(tempBsUnitFork);

                    tmp2 = xmlDoc.CreateElement("ID");
                    tmp2.InnerText = ToGenericGUID(bsUnitFork.GUID);
                    tempBsUnitFork.AppendChild(tmp2);

                    tmp2 = xmlDoc.CreateElement("PConnectionID");
                    tmp2.InnerText = ToGenericGUID(bsUnitFork.ParentGUID);
                    tempBsUnitFork.AppendChild(tmp2);
                }

                // MultiRefrigerantControlUnits

                var multiRefrigerantControlUnits = xmlDoc.CreateElement("MultiRefrigerantControlUnits");
                system.AppendChild(multiRefrigerantControlUnits);

                foreach (var multiRefrigerantControlUnit in sys.MultiRefrigerantControlUnits)
                {
                    var multiRefrigerantControlUnitUnit = xmlDoc.CreateElement("MultiRefrigerantControlUnit");
                    multiRefrigerantControlUnits.AppendChild(multiRefrigerantControlUnitUnit);

                    tmp2 = xmlDoc.CreateElement("ID");
                    tmp2.InnerText = ToGenericGUID(multiRefrigerantControlUnit.GUID);
                    multiRefrigerantControlUnitUnit.AppendChild(tmp2);

                    tmp2 = xmlDoc.CreateElement("PConnectionID");
                    tmp2.InnerText = ToGenericGUID(multiRefrigerantControlUnit.ParentGUID);
                    multiRefrigerantControlUnitUnit.AppendChild(tmp2);
                }

                // IndoorUnits

                tag = xmlDoc.CreateElement("IndoorUnits");
                system.AppendChild(tag);

                foreach (var indoor in sys.IndoorUnits)
                {
                    XmlElement indoorUnit;
                    indoorUnit = xmlDoc.CreateElement("IndoorUnit");
                    tag.AppendChild(indoorUnit);

                    XmlElement tmp3;
                    tmp3 = xmlDoc.CreateElement("ID");
                    tmp3.InnerText = ToGenericGUID(indoor.GUID);
                    indoorUnit.AppendChild(tmp3);

                    tmp3 = xmlDoc.CreateElement("PConnectionID");
                    tmp3.InnerText = ToGenericGUID(indoor.ParentGUID);
                    indoorUnit.AppendChild(tmp3);

                    tmp3 = xmlDoc.CreateElement("RoomID");
                    // An empty RoomGUID is passed through ToGenericGUID like any other ID.
                    tmp3.InnerText = ToGenericGUID(indoor.RoomGUID);
                    indoorUnit.AppendChild(tmp3);

                    tmp3 = xmlDoc.CreateElement("EquipmentName");
                    tmp3.InnerText = TrimString(indoor.Model, 16);
                    indoorUnit.AppendChild(tmp3);

                    tmp3 = xmlDoc.CreateElement("EquipmentCode");
                    tmp3.InnerText = TrimString(indoor.PartsCode, 16);
                    indoorUnit.AppendChild(tmp3);

                    tmp3 = xmlDoc.CreateElement("Floor");
                    tmp3.InnerText = TrimString(indoor.Floor, 128);
                    indoorUnit.AppendChild(tmp3);

                    tmp3 = xmlDoc.CreateElement("InstallationHeight");
                    // The height is made relative to the unit's floor by GetReviceHeightFromFloor
                    // and divided by 1000 before being written with two decimals.
                    tmp3.InnerText = (this.FloorHeightSetting.GetReviceHeightFromFloor(indoor.Height, indoor.Floor) / 1000).ToString("0.00");
                    indoorUnit.AppendChild(tmp3);
                }
            }

            return xmlDoc;
        }

        /// <summary>
        /// Loads RefrigerantInfo_NORLETIA.xml from the work folder. With XmlResolver set to null,
        /// no external resources are fetched while loading. Any failure, including a missing file,
        /// is shown in a box and null is returned, which makes ApplyResults change nothing.
        /// </summary>
        private List<RefrigerantSystem> LoadXml(String path)
        {
            try
            {
                var filePath = Path.Combine(path, "RefrigerantInfo_NORLETIA.xml");
                var xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filePath);
                return this.ParseXml(xmlDoc);
            }
            catch (Exception e)
            {
                MessageBox.ShowError($"計算結果の読み込み中にエラーが発生しました。({e.Message})", Name);
            }
            return null;
        }

        /// <summary>
        /// Reads every System element into a RefrigerantSystem. A missing child element leaves its
        /// property at the default, such as a null GUID or a size of 0; a missing
        /// HighPressureGasSize therefore selects the two-pipe sizing in ApplyResult. GUIDs go
        /// through ToIfcGUID so they match entity GUIDs.
        /// </summary>
        private List<RefrigerantSystem> ParseXml(XmlDocument xml)
        {
            XmlNode tmp;
            RefrigerantSystem system;
            RefrigerantPipe pipe;
            IndoorUnit indoorUnit;
            OutdoorUnit outdoorUnit;

            var results = new List<RefrigerantSystem>();

            var systems = xml.SelectNodes("/RefrigerantInfo/Systems/System");
            if (systems != null)
            {
                foreach (XmlNode s1 in systems)
                {
                    system = new RefrigerantSystem();

                    tmp = s1.SelectSingleNode("OutdoorUnits/OutdoorUnit");
                    if (tmp != null)
                    {
                        outdoorUnit = new OutdoorUnit();

                        XmlNode o1;
                        o1 = tmp.SelectSingleNode("ID");
                        if (o1 != null) outdoorUnit.GUID = ToIfcGUID(o1.InnerText);
                        o1 = tmp.SelectSingleNode("EquipmentName");
                        if (o1 != null) outdoorUnit.Model = o1.InnerText;
                        o1 = tmp.SelectSingleNode("EquipmentCode");
                        if (o1 != null) outdoorUnit.PartsCode = o1.InnerText;
                        o1 = tmp.SelectSingleNode("Floor");
                        if (o1 != null) outdoorUnit.Floor = o1.InnerText;
                        // RefrigerantCharge becomes the first of the two charge amounts that
                        // ApplyResult writes onto the outdoor unit.
                        o1 = tmp.SelectSingleNode("RefrigerantCharge");
                        if (o1 != null) outdoorUnit.RefrigerantAmount = StringConvert.ToDouble(o1.InnerText);

                        system.OutdoorUnit = outdoorUnit;
                    }

                    var pipes = s1.SelectNodes("Pipes/Pipe");
                    if (pipes != null)
                    {
                        foreach (XmlNode p in pipes)
                        {
                            pipe = new RefrigerantPipe();

                            XmlNode p2;
                            p2 = p.SelectSingleNode("ID");
                            if (p2 != null) pipe.GUID = ToIfcGUID(p2.InnerText);
                            p2 = p.SelectSingleNode("PConnectionID");
                            if (p2 != null) pipe.ParentGUID = ToIfcGUID(p2.InnerText);
                            p2 = p.SelectSingleNode("CLength");
                            if (p2 != null) pipe.CLength = StringConvert.ToDouble(p2.InnerText);
                            p2 = p.SelectSingleNode("RLength");
                            if (p2 != null) pipe.RLength = StringConvert.ToDouble(p2.InnerText);
                            p2 = p.SelectSingleNode("BendoCount");
                            if (p2 != null) pipe.BendCount = StringConvert.ToInt32(p2.InnerText);
                            p2 = p.SelectSingleNode("LiquidSize");
                            if (p2 != null) pipe.LiquidSize = StringConvert.ToDouble(p2.InnerText);
                            p2 = p.SelectSingleNode("GasSize");
                            if (p2 != null) pipe.GasSize = StringConvert.ToDouble(p2.InnerText);
                            p2 = p.SelectSingleNode("HighPressureGasSize");
                            if (p2 != null) pipe.HighPressureGasSize = StringConvert.ToDouble(p2.InnerText);

                            system.RefrigerantPipes.Add(pipe);
                        }
                    }

                    var refnetJoints = s1.SelectNodes("RefnetJoints/RefnetJoint");
                    if (refnetJoints != null)
                    {
                        foreach (XmlNode r in refnetJoints)
                        {
                            var refnetJoint = new RefnetJoint();

                            var r2 = r.SelectSingleNode("ID");
                            if (r2 != null) refnetJoint.GUID = ToIfcGUID(r2.InnerText);
                            r2 = r.SelectSingleNode("PConnectionID");
                            if (r2 != null) refnetJoint.ParentGUID = ToIfcGUID(r2.InnerText);
                            r2 = r.SelectSingleNode("RefnetJointName");
                            if (r2 != null) refnetJoint.Model = r2.InnerText;

                            system.RefnetJoints.Add(refnetJoint);
                        }
                    }

                    var refnetHeaders = s1.SelectNodes("RefnetHeaders/RefnetHeader");
                    if (refnetHeaders != null)
                    {
                        foreach (XmlNode r in refnetHeaders)
                        {
                            var refnetHeader = new RefnetHeader();

                            var r2 = r.SelectSingleNode("ID");
                            if (r2 != null) refnetHeader.GUID = ToIfcGUID(r2.InnerText);
                            r2 = r.SelectSingleNode("PConnectionID");
                            if (r2 != null) refnetHeader.ParentGUID = ToIfcGUID(r2.InnerText);
                            r2 = r.SelectSingleNode("RefnetHeaderName");
                            if (r2 != null) refnetHeader.Model = r2.InnerText;

                            system.RefnetHeaders.Add(refnetHeader);
                        }
                    }

                    var bsUnitSelectors = s1.SelectNodes("BSUnitSelectors/BSUnitSelector");
                    if (bsUnitSelectors != null)
                    {
                        foreach (XmlNode b in bsUnitSelectors)
                        {
                            var refnetSubcool = new BsUnitSelector();

                            var r2 = b.SelectSingleNode("ID");
                            if (r2 != null) refnetSubcool.GUID = ToIfcGUID(r2.InnerText);
                            r2 = b.SelectSingleNode("PConnectionID");
                            if (r2 != null) refnetSubcool.ParentGUID = ToIfcGUID(r2.InnerText);
                            r2 = b.SelectSingleNode("BSUnitSelectorName");
                            if (r2 != null) refnetSubcool.Model = r2.InnerText;

                            system.BsUnitSelectors.Add(refnetSubcool);
                        }
                    }

                    var bsUnitForks = s1.SelectNodes("BSUnitHeaders/BSUnitHeader");
                    if (bsUnitForks != null)
                    {
                        foreach (XmlNode f in bsUnitForks)
                        {
                            var bsUnitFork = new BsUnitHeader();

                            var r2 = f.SelectSingleNode("ID");
                            if (r2 != null) bsUnitFork.GUID = ToIfcGUID(r2.InnerText);
                            r2 = f.SelectSingleNode("PConnectionID");
                            if (r2 != null) bsUnitFork.ParentGUID = ToIfcGUID(r2.InnerText);
                            r2 = f.SelectSingleNode("BSUnitHeaderName");
                            if (r2 != null) bsUnitFork.Model = r2.InnerText;

                            system.BsUnitHeaders.Add(bsUnitFork);
                        }
                    }

                    var multiRefrigerantControlUnits = s1.SelectNodes("MultiRefrigerantControlUnits/MultiRefrigerantControlUnit");
                    if (multiRefrigerantControlUnits != null)
                    {
                        foreach (XmlNode m in multiRefrigerantControlUnits)
                        {
                            var multiRefrigerantControlUnit = new MultiRefrigerantControlUnit();

                            var r2 = m.SelectSingleNode("ID");
                            if (r2 != null) multiRefrigerantControlUnit.GUID = ToIfcGUID(r2.InnerText);
                            r2 = m.SelectSingleNode("PConnectionID");
                            if (r2 != null) multiRefrigerantControlUnit.ParentGUID = ToIfcGUID(r2.InnerText);
                            r2 = m.SelectSingleNode("MultiRefrigerantControlUnitName");
                            if (r2 != null) multiRefrigerantControlUnit.Model = r2.InnerText;

                            system.MultiRefrigerantControlUnits.Add(multiRefrigerantControlUnit);
                        }
                    }

                    var indoorUnits = s1.SelectNodes("IndoorUnits/IndoorUnit");
                    if (indoorUnits != null)
                    {
                        foreach (XmlNode i in indoorUnits)
                        {
                            indoorUnit = new IndoorUnit();

                            XmlNode i2;
                            i2 = i.SelectSingleNode("ID");
                            if (i2 != null) indoorUnit.GUID = ToIfcGUID(i2.InnerText);
                            i2 = i.SelectSingleNode("PConnectionID");
                            if (i2 != null) indoorUnit.ParentGUID = ToIfcGUID(i2.InnerText);
                            i2 = i.SelectSingleNode("EquipmentName");
                            if (i2 != null) indoorUnit.Model = i2.InnerText;
                            i2 = i.SelectSingleNode("EquipmentCode");
                            if (i2 != null) indoorUnit.PartsCode = i2.InnerText;
                            i2 = i.SelectSingleNode("Floor");
                            if (i2 != null) indoorUnit.Floor = i2.InnerText;

                            system.IndoorUnits.Add(indoorUnit);
                        }
                    }

                    // AddRefrigerantAmount belongs to the System element, not to the outdoor unit,
                    // and is written as the second charge amount.
                    tmp = s1.SelectSingleNode("AddRefrigerantAmount");
                    if (tmp != null) system.AddRefrigerantAmount = StringConvert.ToDouble(tmp.InnerText);
                    tmp = s1.SelectSingleNode("Exz2ErrorCodePerSystem");
                    if (tmp != null) system.ErrorCode = StringConvert.ToInt32(tmp.InnerText);

                    results.Add(system);
                }
            }
            return results;
        }

        /*****/

        private void SetPanel()
        {
            // 開始前

            if (this.status == CommandStatus.Begin)
            {
                // Each status shows its own panels and removes the others: Begin shows the start
                // and target panels, Wait shows the wait panel, and Calculated shows the result
                // panel. Panels are created once, with handlers attached only at creation, so
                // repeated calls for the same status change nothing.
                if (this.panel == null)
                {
                    this.panel = new NorleTiaCalcRefrigerantPanel();
                    panel.StartButtonClicked += this.StartButtonClicked;
                    this.AddPanel(this.panel);
                }
                if (this.targetPanel == null)
                {
                    this.targetPanel = new NorleTiaCalcRefrigerantTargetPanel();
                    targetPanel.TargetChanged += this.TargetChanged;
                    this.AddPanel(this.targetPanel);
                }
            }
            else
            {
                // Leaving Begin drops the start and target panels and sets targetPanel to null.
                // OnEnterStatus reads targetPanel only while the status is Begin.
                var tmp = this.panel;
                if (tmp != null)
                {
                    this.RemovePanel(tmp);
                    this.panel = null;
                }
                var tmp2 = this.targetPanel;
                if (tmp2 != null)
                {
                    this.RemovePanel(tmp2);
                    this.targetPanel = null;
                }
            }

            // 計算中

            if (this.status == CommandStatus.Wait)
            {
                if (this.waitPanel == null)
                {
                    this.waitPanel = new NorleTiaCalcRefrigerantWaitPanel();
                    this.waitPanel.CancelButtonClicked += this.CancelButtonClicked;
                    this.AddPanel(this.waitPanel);
                }
            }
            else
            {
                var tmp = this.waitPanel;
                if (tmp != null)
                {
                    this.RemovePanel(tmp);
                    this.waitPanel = null;
                }
            }

            // 計算結果

            if (this.status == CommandStatus.Calculated)
            {
                if (this.resultPanel == null)
                {
                    this.resultPanel = new NorleTiaCalcRefrigerantResultPanel();
                    this.resultPanel.UpdateButtonClicked += this.UpdateButtonClicked;
                    // The result panel's cancel shares the handler used by the wait panel, so
                    // discarding results also writes proc_exit.
                    this.resultPanel.CancelButtonClicked += this.CancelButtonClicked;
                    this.AddPanel(this.resultPanel);
                }
            }
            else
            {
                var tmp = this.resultPanel;
                if (tmp != null)
                {
                    this.RemovePanel(tmp);
                    this.resultPanel = null;
                }
            }
        }

        /// <summary>
        /// Switching target discards all picks and recorded systems. For selected entities, Start
        /// stays off until a system is picked, and selection is enabled with a prompt. For the
        /// other targets, Start is on and selection is turned off.
        /// </summary>
        private void TargetChanged(Object sender, EventArgs e)
        {
            this.selectEntity.Clear();
            this.selectedRefrigerantEntities.Clear();
            this.ClearDummySelectEntity();

            if (this.targetPanel.IsSelectedEntities)
            {
                this.panel.StartButtonEnabled = false;
                this.SelectItem = this.selectEntity;
                this.OperationMessage = "冷媒系統を選択してください";
            }
            else
            {
                this.panel.StartButtonEnabled = true;
                this.SelectItem = null;
                this.OperationMessage = null;
            }
        }

        private void StartButtonClicked(Object sender, EventArgs e)
        {
            this.StartCalcRefrigerant();
        }

        /// <summary>
        /// Abandons the run: polling stops, proc_exit is written so the folder is not resumed, and
        /// the start panels come back.
        /// </summary>
        private void CancelButtonClicked(Object sender, EventArgs e)
        {
            this.CancelWatchDirectory();
            this.ClearWorkDirectory();
            this.SetPanel();
        }

        /// <summary>
        /// Writes the results to the drawing, marks the folder finished, then ends the command.
        /// proc_exit is written even when the results could not be loaded.
        /// </summary>
        private void UpdateButtonClicked(Object sender, EventArgs e)
        {
            this.ApplyResults();
            this.ClearWorkDirectory();
            this.CommandEnd();
        }

        /// <summary>
        /// Polled every 2 s on the main form's thread, and does nothing until proc_calcE exists.
        /// The file's first line is read as code:message. Code 0 moves to Calculated and shows the
        /// result panel. Any other code abandons the run, marks the folder finished and shows the
        /// code's message.
        /// </summary>
        private void TimerElapsed(Object sender, ElapsedEventArgs e)
        {
            if (this.status == CommandStatus.Wait)
            {
                var filePath = Path.Combine(this.workDirectory, "proc_calcE.txt");
                if (File.Exists(filePath))
                {
                    String[] lines = null;
                    try
                    {
                        lines = File.ReadAllLines(filePath, System.Text.Encoding.UTF8);
                    }
                    catch (IOException e2) when (e2.GetType() == typeof(IOException))
                    {
                        return;
                    }
                    var code = -1;
                    String message = null;

                    if (lines.Length >= 1)
                    {
                        if (lines[0] != null)
                        {
                            var s = lines[0].Split(':');
                            if (s.Length >= 1)
                            {
                                if (!Int32.TryParse(s[0], out code))
                                {
                                    code = -1;
                                }
                            }
                            if (s.Length >= 2)
                            {
                                message = s[1];
                            }
                        }

                        if (code == 0)
                        {
                            this.EndWatchDirectory();
                            this.SetPanel();
                            return;
                        }
                    }
                    
                    // An empty file also lands here, with code -1 and no message.
                    this.CancelWatchDirectory();
                    this.ClearWorkDirectory();
                    this.ShowMessage(code, message);
                    this.SetPanel();
                }
            }
        }

        /*****/

        private class RefrigerantPipe
        {
            /// <summary>
            /// One exported run of connected pipes, keyed by the GUID of its first pipe. Lengths
            /// and bend count are summed over the run on export; the three sizes are filled only
            /// from the calculator's result.
            /// </summary>
            public String GUID { get; set; }
            public String ParentGUID { get; set; }
            public Double CLength { get; set; }
            public Double RLength { get; set; }
            public Int32 BendCount { get; set; }
            public Double LiquidSize { get; set; }
            public Double GasSize { get; set; }
            public Double HighPressureGasSize { get; set; }
        }

        /// <summary>
        /// Two-way separator record. ParentGUID names the upstream record, and Model is filled only
        /// from results.
        /// </summary>
        private class RefnetJoint
        {
            public String GUID { get; set; }
            public String ParentGUID { get; set; }
            public String Model { get; set; }
        }

        /// <summary>
        /// Record for a separator with three or more valid branches, or for a refrigerant header
        /// entity. ApplyResult also searches these when matching a separator.
        /// </summary>
        private class RefnetHeader
        {
            public String GUID { get; set; }
            public String ParentGUID { get; set; }
            public String Model { get; set; }
        }

        /// <summary>
        /// Height is the base point Z used for the height differences. RefrigerantAmount is filled
        /// only from results.
        /// </summary>
        private class OutdoorUnit
        {
            public String GUID { get; set; }
            public String Model { get; set; }
            public String PartsCode { get; set; }
            public String Floor { get; set; }
            public Double Height { get; set; }
            public Double RefrigerantAmount { get; set; }
        }

        /// <summary>
        /// Height feeds both the height differences and InstallationHeight. RoomGUID is empty when
        /// no room was found.
        /// </summary>
        private class IndoorUnit
        {
            public String GUID { get; set; }
            public String ParentGUID { get; set; }
            public String RoomGUID { get; set; }
            public String Model { get; set; }
            public String PartsCode { get; set; }
            public String Floor { get; set; }
            public Double Height { get; set; }
        }

        /// <summary>
        /// Linked by GUID and ParentGUID like the other branch records; Model returns from the
        /// calculator and is written to 型番.
        /// </summary>
        private class BsUnitSelector
        {
            public String GUID { get; set; }
            public String ParentGUID { get; set; }
            public String Model { get; set; }
        }

        private class BsUnitHeader
        {
            public String GUID { get; set; }
            public String ParentGUID { get; set; }
            public String Model { get; set; }
        }
        
        private class MultiRefrigerantControlUnit
        {
            public String GUID { get; set; }
            public String ParentGUID { get; set; }
            public String Model { get; set; }
        }

        /// <summary>
        /// One outdoor unit's system. On export the lists hold every record found under that unit;
        /// on import they hold the calculator's answers, which ApplyResult looks up by GUID. The
        /// constructor creates every list, so callers can add items without null checks.
        /// </summary>
        private class RefrigerantSystem
        {
            public OutdoorUnit OutdoorUnit { get; set; }
            public List<RefrigerantPipe> RefrigerantPipes { get; set; }
            public List<RefnetJoint> RefnetJoints { get; set; }
            public List<RefnetHeader> RefnetHeaders { get; set; }
            public List<BsUnitSelector> BsUnitSelectors { get; set; }
            public List<BsUnitHeader> BsUnitHeaders { get; set; }
            public List<MultiRefrigerantControlUnit> MultiRefrigerantControlUnits { get; set; }
            public List<IndoorUnit> IndoorUnits { get; set; }
            /// <summary>
            /// Name and Symbol come from the purpose name of the first pipe. CreateXml makes both
            /// unique across systems before writing them.
            /// </summary>
            public String Name { get; set; }
            public String Symbol { get; set; }
            public Double IndoorHeightDifference { get; set; }
            public Double OutdoorIndoorHeightDifference { get; set; }
            public Double AddRefrigerantAmount { get; set; }
            public Int32 ErrorCode { get; set; }

            public RefrigerantSystem()
            {
                this.RefrigerantPipes = new List<RefrigerantPipe>();
                this.RefnetJoints = new List<RefnetJoint>();
                this.RefnetHeaders = new List<RefnetHeader>();
                this.BsUnitSelectors = new List<BsUnitSelector>();
                this.BsUnitHeaders = new List<BsUnitHeader>();
                this.MultiRefrigerantControlUnits = new List<MultiRefrigerantControlUnit>();
                this.IndoorUnits = new List<IndoorUnit>();
            }
        }
    }
}
