/*
 * Collects drawing entities, either every entity or the current selection and optionally those of
 * external reference drawings, turns them into aggregate rows and writes the rows into an Excel
 * template. The result is saved to a chosen file when Excel is installed and previewed otherwise.
 * OnInitialize builds the three panels and wires their events, and OnStart picks the target mode
 * from any existing selection. The start button or Enter then runs OnButtonStartClick, which
 * gathers one entity set per database, refreshes the merged custom-property and zone settings
 * through UpdateSetting, builds rows per entity for each single-entry aggregate file and hands the
 * collected output to ExcelOutput. The settings fields are shared state: the wire and main-line
 * row builders and the per-entity zone and custom-property filling all read whatever UpdateSetting
 * last stored, while the ribbon backup is filled before a dropper pick and emptied by whichever
 * pick callback or OnEnd runs first.
 */
using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing {
	/// <summary>
	/// Every handler except External_CheckedChanged dereferences panel, panel1 and selectEntities
	/// directly, so it relies on OnInitialize having run first.
	/// </summary>
	public class Aggregate : Command {
        /// <summary>
        /// Supplies SelectIndex into Application.AggregateFiles, the report title, the ShowExcel
        /// choice, the link to the template panel and the SettingsDirty flag read in OnEnd.
        /// </summary>
        private AggregatePanel panel;
        /// <summary>
        /// Holds the target mode: IsAll chooses all entities over the selection and IsExternal adds
        /// external reference drawings; it also owns the start button, whose enabled state follows
        /// IsEnableEnter.
        /// </summary>
        private AggregatePanel1 panel1;
        /// <summary>
        /// CurrentTemplate of this panel names the Excel template opened by ExcelOutput.
        /// </summary>
        private AggregateTemplatePanel panelTemplate;
        /// <summary>
        /// The selection handed to OnInitialize; it is cleared there and in OnEnd, and its Count
        /// and ExternalCount drive the mode switch in OnStart and OnSelectChangedEntity.
        /// </summary>
        private SelectEntity selectEntities;
		/// <summary>
		/// Clone of the document's custom property settings; UpdateSetting replaces it with the
		/// document's own settings plus, in external mode, those of every external database.
		/// </summary>
		private Tools.CustomPropertySettings customPropertySettings;
		/// <summary>
		/// Zone setting clone, rebuilt the same way by UpdateSetting; the per-entity zone filling
		/// and both GetAggregateDataFrom overloads iterate it.
		/// </summary>
		private Tools.ZoneSetting zoneSetting;
		/// <summary>
		/// Read once in OnInitialize and passed to the list panel again whenever
		/// UpdatePanelSettings runs.
		/// </summary>
		private Tools.LoadedExternalPropertyNames loadedExternalPropertyNames;
        /// <summary>
        /// Enabled flags of the ribbon controls that were visible when BackupRibbonsState ran; null
        /// means there is nothing to restore.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Windows.Forms.Control, bool> ribbonsStateDict;

        /// <summary>
        /// External selection starts out allowed; OnStart then narrows it to whatever
        /// panel1.IsExternal says.
        /// </summary>
        public Aggregate() {
            EnabledSelectExternal = true;
        }

        /// <summary>
        /// [開始する]ボタン
        /// </summary>
        public void OnButtonStartClick(object sender, System.EventArgs e) {
            // startTime and saveDlgTime are only filled in benchmark mode, and the time the user
            // spends in the save dialog is subtracted from the reported total at the end.
            var startTime = default(DateTime);
            var saveDlgTime = default(TimeSpan);
            if(Application.EasterEggs.Benchmark) {
                startTime = DateTime.Now;
            }
            CancelUpdateEntities();
            // The original cursor is put back in the outer finally, and also for as long as the
            // save dialog is open.
            var saveCursor = Application.MainForm.Cursor;
			const string waitCursor = "WaitCursor";//処理に時間がかかるのでマウス待機表示
			Application.MainForm.Cursor = Application.Cursors[waitCursor];
			try {
                // A negative index means no aggregate file is chosen in the list, and an index
                // past the end cannot be used; in both cases the run stops with no output and the
                // finally restores the cursor.
                var endIndex = panel.SelectIndex;
                if(endIndex < 0 || endIndex >= Application.AggregateFiles.Count) {
                    GC.KeepAlive(this);
                    return;
                }
                var file = Application.AggregateFiles[endIndex];

	            // Must run before any rows are built, because the zone and custom-property filling
	            // below and both GetAggregateDataFrom overloads read the settings it stores.
	            UpdateSetting();

	            // One DbEntities per database: index 0 is always the current drawing, and later
	            // entries are external drawings when external mode is on. Rows are produced set by
	            // set in this order.
	            var entitiesList = new System.Collections.Generic.List<Databases.DbEntities>();
	            if(panel1.IsAll) {
	                // In all mode the whole current drawing is taken first, then every database of
	                // ExternalReferenceDatabases in enumeration order when external mode is on.
	                entitiesList.Add(FindEntities());
	                if(panel1.IsExternal) {
	                    foreach(Databases.ExternalReferenceDatabases.Item item in ExternalReferenceDatabases) {
	                        entitiesList.Add(item.Database.FindEntities());
	                    }
	                }
	            } else {
	                // In selection mode a selected single line is replaced by the entities on it,
	                // looked up through its OnLineIDs, and is not added itself; every other
	                // selected entity is added once, duplicates being dropped by ID.
	                var selectedEntities = selectEntities.GetEntities();
	                var entities = new Databases.DbEntities();
	                foreach(var selectedEntity in selectedEntities.Values) {
	                    if(selectedEntity is Entities.Facility.SingleLine singleLine) {
	                        foreach(var onLineID in singleLine.OnLineIDs) {
	                            var onLineEntity = FindEntity(onLineID) as Entities.Entity;
	                            if(!entities.Contains(onLineEntity.ID)) {
	                                entities.Add(onLineEntity);
	                            }
	                        }
	                    } else if(selectedEntity != null) {
	                        if(!entities.Contains(selectedEntity.ID)) {
	                            entities.Add(selectedEntity);
	                        }
	                    }
	                }

		            // The wire and main-line management records are added although the user never
		            // selects them, so virtual wire and main-line rows can be produced; of the
		            // wires, only those whose end entity is in this set are kept later.
		            var electricWireManagementInfos = FindEntity(typeof(Entities.Facility.ElectricWireManagementInfos)) as Entities.Facility.ElectricWireManagementInfos;
		            if(electricWireManagementInfos != null) {
			            entities.Add(electricWireManagementInfos);
		            }

		            var electricMainLineManagementInfo = FindEntity(typeof(Entities.Facility.ElectricMainLineManagementInfo)) as Entities.Facility.ElectricMainLineManagementInfo;
		            if(electricMainLineManagementInfo != null) {
			            entities.Add(electricMainLineManagementInfo);
		            }

		            entitiesList.Add(entities);

	                if(panel1.IsExternal) {
	                    // Each external drawing's selection becomes its own set, built with the
	                    // same single-line expansion and duplicate check, but resolving on-line
	                    // IDs through the single line's own database.
	                    var externalSelectedEntitiesDictionary = selectEntities.GetExternalEntities();
	                    foreach(var externalSelectedEntities in externalSelectedEntitiesDictionary.Values) {
	                        var externalEntities = new Databases.DbEntities();

	                        foreach(var selectedEntity in externalSelectedEntities.Values) {
                                if(selectedEntity is Entities.Facility.SingleLine singleLine) {
                                    foreach(var onLineID in singleLine.OnLineIDs) {
	                                    var onLineEntity = singleLine.Database.FindEntity(onLineID) as Entities.Entity;
                                        if(!externalEntities.Contains(onLineEntity.ID)) {
		                                    externalEntities.Add(onLineEntity);
	                                    }
	                                }
                                } else if(selectedEntity != null) {
                                    if(!externalEntities.Contains(selectedEntity.ID)) {
	                                    externalEntities.Add(selectedEntity);
	                                }
	                            }
	                        }

		                    // This looks up the external database the selection belongs to;
		                    // GetAggregateDataFrom for wires is then given that drawing's record
		                    // alongside the external entities.
		                    Entities.Facility.ElectricWireManagementInfos externalElectricWireManagementInfos = null;
		                    // Only the first selected entity is consulted, since the loop breaks
		                    // after one pass; an empty selection leaves the record null so nothing
		                    // is added. External sets receive only the wire record, not the
		                    // main-line record.
		                    foreach(var selectedEntity in externalSelectedEntities.Values) {
		                        externalElectricWireManagementInfos = selectedEntity.Database.FindEntity(typeof(Entities.Facility.ElectricWireManagementInfos)) as Entities.Facility.ElectricWireManagementInfos;
		                        break;
		                    }
		                    if(externalElectricWireManagementInfos != null) {
			                    externalEntities.Add(externalElectricWireManagementInfos);
		                    }

		                    entitiesList.Add(externalEntities);
                        }
	                }//外部参照図面に存在する対象分の要素を追加
                }

                if(entitiesList.Count <= 0) {
                    GC.KeepAlive(this);
                    return;
                }

                // Each non-empty set is checked with the external ID of the database its first
                // entity belongs to; empty sets are skipped because they give no database to read
                // the ID from.
                for(var i = 0; i < entitiesList.Count; i++) {
                    var entities = entitiesList[i];
                    if(entities.Count > 0) {
                        uint externalID = 0;
                        foreach(var ent in entities.Values) {
                            externalID = ent.Database.ExternalID;
                            break;
                        }

                        CheckEntities(entities, externalID);
                    }
                }

                //エクセルファイル保存先問い合わせ
                string excelSaveFile = null;
                // The destination is asked for only when Excel is installed; otherwise
                // excelSaveFile stays null and ExcelOutput shows a preview instead of saving.
                if(ValleLia.Forms.Controls.ExcelReportCtrl.IsExcelInstall(Forms.Controls.ExcelReportFormat.Excel)) {
                    //エクセルリポート出力がある場合は、ここで出力先を決めておく
                    Application.MainForm.Cursor = saveCursor;
                    var requestTime = default(DateTime);
                    if(ValleLia.Application.EasterEggs.Benchmark) {
                        requestTime = DateTime.Now;
                    }
                    var dlgSave = new System.Windows.Forms.SaveFileDialog();
                    const string folderItemId = "Aggregate.SaveFolder";
                    // The folder stored under this same key after the last successful choice is
                    // offered as the starting folder.
                    dlgSave.InitialDirectory = ValleLia.Application.Parameters.GetDirectory(folderItemId);
                    dlgSave.Filter = "Microsoft Office Excel ブック (*.xlsx)|*.xlsx";
                    dlgSave.RestoreDirectory = true;
                    dlgSave.DefaultExt = "xlsx";
                    var nowDateTime = DateTime.Today;
                    const string dateformat = "yyMMdd";
                    const string underBar = "）- ";
                    const string suffix = "拾い集計（";
                    // The proposed name is the constant named suffix, then the document name, then
                    // the constant named underBar, then today's date as six digits in yyMMdd
                    // order.
                    dlgSave.FileName = suffix + DocumentName + underBar + nowDateTime.ToString(dateformat);
                    dlgSave.FileName = Math.StringConvert.GetUniqueFileName(dlgSave.InitialDirectory, dlgSave.FileName, dlgSave.DefaultExt);
                    // FileOk takes a CancelEventHandler, so the checker can refuse the chosen name
                    // and keep the dialog open.
                    dlgSave.FileOk += new System.ComponentModel.CancelEventHandler(Application.Tools.CheckExcelFileName);
                    // Cancelling the dialog ends the run with no output, and the finally still
                    // restores the cursor.
                    if(ValleLia.Application.ModalDialog.Show(dlgSave) != System.Windows.Forms.DialogResult.OK) {
                        GC.KeepAlive(this);
                        return;
                    }

                    const string directoryID = "Aggregate.SaveFolder";
                    // Only the directory part is stored, so the next run opens the dialog in the
                    // folder just used.
                    ValleLia.Application.Parameters.set_String(directoryID, System.IO.Path.GetDirectoryName(dlgSave.FileName));
                    excelSaveFile = dlgSave.FileName;
                    if(ValleLia.Application.EasterEggs.Benchmark) {
                        saveDlgTime = DateTime.Now - requestTime;
                    }
                    Application.MainForm.Cursor = Application.Cursors[waitCursor];
                }

                // argOut is one object reused for every set and entity: it carries the length and
                // sleeve options of the chosen aggregate file and the exchange names from the
                // document settings. ExistsWeightOutOfSetting starts false and is read after
                // output to decide on the weight warning.
                var argOut = new Tools.AggregateArg();
                argOut.IsLengthCenterPipe = file.IsLengthCenterPipe;
                argOut.IsLengthCenterSpiral = file.IsLengthCenterSpiral;
                argOut.IsLengthCenterElectric = file.IsLengthCenterElectric;
                argOut.IsSleeveLength = file.IsSleeveLength;
                argOut.ExchangeNameSettings.Load(DocumentSettings);
                argOut.IsContainExternal = panel1.IsExternal;
                argOut.ExistsWeightOutOfSetting = false;

                // Splits the chosen aggregate file into single-entry clones: a file with 3 entries
                // gives 3 clones, each emptied and given one entry, and the main loop below runs
                // once per clone, passing its index to aggregateOutput.Add.
                var aggregateFiles = new System.Collections.Generic.List<Tools.AggregateFile>();
                for(var i = 0; i < file.Count; ++i) {
                    var tmp = file.Clone();
                    tmp.Clear();
                    tmp.Add(file[i]);
                    aggregateFiles.Add(tmp);
                }

                var aggregateOutput = new AggregateOutput();
                aggregateOutput.Arg = argOut;

	            // Article mark names are listed group by group in each group's Order, skipping IDs
	            // whose info lookup returns null.
	            var articleMarkList = new System.Collections.Generic.List<string>();
	            foreach(var group in ArticleMarkSetting.GetGroupList()) {
		            foreach(uint infoID in group.Order) {
			            var articleMarkInfo = ArticleMarkSetting.Infos[infoID];
			            if(articleMarkInfo == null) {
				            continue;
			            }
			            articleMarkList.Add(articleMarkInfo.Name);
		            }
	            }
	            var articleMarks = articleMarkList.ToArray();

	            var folderFullIDs = new Tools.StringCollection();
	            // Built once and shared by the output argument of every single-entry file below.
	            folderFullIDs.AddRange(GetAggregateWeightFolderFullIDs(Application.SpotPartsTreeDefaultLanguage));

                // Buffering is paired with EndBufferingOfEntities in the finally, so it ends even
                // when row building throws.
                BeginBufferingOfEntities();
                try {
                    for(var i = 0; i < aggregateFiles.Count; ++i) {
                        // A fresh output argument is made per single-entry file, and the lookup
                        // lists are rebuilt from all sets for each one.
                        var argOutput = new Tools.AggregateOutputArg();
                        argOutput.AggregateFile = aggregateFiles[i];
                        argOutput.AggregateInfos = Application.AggregateInfos;
                        argOutput.FloorHeightSetting = FloorHeightSetting;
                        argOutput.AggregateZoneSetting = zoneSetting;
                        argOutput.ArticleMarkSetting = ArticleMarkSetting;
                        argOutput.ConstructDivisionSetting = ConstructDivisionSetting;
                        argOutput.PipeMaterials = AggregateOutput.PipeMaterials;
                        argOutput.DuctMaterials = AggregateOutput.DuctMaterials;
                        argOutput.ElectricMaterials = AggregateOutput.ElectricMaterials;
	                    // argOutput must already carry its aggregate file here, because the custom
	                    // properties to sort are asked of argOutput.
	                    argOutput.AggregateCustomPropertySortNumberList = GetCustomPropertySortNumberList(argOutput, entitiesList);
	                    argOutput.BoardNameList = CreateBoardNameList(entitiesList);
	                    argOutput.PartsCodeList = CreatePartsCodeList(entitiesList);
	                    argOutput.CircuitNumberList = CreateCircuitNumberList(entitiesList);
	                    argOutput.BlinkPartitionList = CreateBlinkPartitionList(entitiesList);
	                    argOutput.ArticleMarkList = articleMarks;
						argOutput.WeightFolderFullIDs = folderFullIDs;
						// Zones are derived once per file; their sums are cleared again before
						// each entity's rows are filled.
						var aggregateZones = argOutput.GetAggregateZones(zoneSetting);
	                    foreach(var entities in entitiesList) {
	                        // OutputIDs and SelectIDs are reset per set, so the duplicate check
	                        // below only works within one database's set.
	                        argOut.OutputIDs.Clear();
	                        argOut.SelectIDs.Clear();
	                        argOut.SelectIDs.AddRange(entities.ToIDArray());
	                        foreach(var dbEntity in entities.Values) {
	                            try {
	                                // Single lines never produce rows of their own in either mode;
	                                // the comparison is by exact type, so a type derived from
	                                // SingleLine would not be skipped here.
	                                if(typeof(Entities.Facility.SingleLine) == dbEntity.GetType()) {
		                                continue;
	                                }
		                            // Objects that are not an Entity go to the management-record
		                            // branch; only the two management types yield rows there, and
		                            // the continue at the end of the branch skips everything else.
		                            var entity = dbEntity as Entities.Entity;
	                                if(entity == null) {
		                                var wires = dbEntity as Entities.Facility.ElectricWireManagementInfos;
		                                if(wires != null) {
			                                // Each management record is expanded at most once per
			                                // set, through the overload matching its type, and its
			                                // rows go straight into the output without the
			                                // GroupKey check used for entity rows.
			                                if(!argOut.OutputIDs.Contains(dbEntity.ID)) {
				                                argOut.OutputIDs.Add(dbEntity.ID);

				                                var aggDatas = GetAggregateDataFrom(argOut, aggregateFiles[i], wires, entities, panel1.IsAll);
				                                for(var j = 0; j < aggDatas.Length; ++j) {
					                                var aggData = aggDatas[j];
					                                aggregateOutput.Add(argOutput, aggData, i);
				                                }
			                                }
		                                }

			                            var mainLine = dbEntity as Entities.Facility.ElectricMainLineManagementInfo;
			                            if(mainLine != null) {
				                            if(!argOut.OutputIDs.Contains(dbEntity.ID)) {
					                            argOut.OutputIDs.Add(dbEntity.ID);

					                            var aggDatas = GetAggregateDataFrom(argOut, aggregateFiles[i], mainLine, entities, panel1.IsAll);
					                            for(var j = 0; j < aggDatas.Length; ++j) {
						                            var aggData = aggDatas[j];
						                            aggregateOutput.Add(argOutput, aggData, i);
					                            }
				                            }
			                            }
	                                    continue;
						            }
	                                Tools.AggregateData[] aggregateDatas = null;
		                            // An entity's own rows are produced the first time its ID
		                            // appears in the set, and only when it is aggregatable and not
		                            // marked non-aggregate; module rows below are gathered
		                            // regardless of either check.
		                            if(!argOut.OutputIDs.Contains(dbEntity.ID)) {
			                            argOut.OutputIDs.Add(dbEntity.ID);
			                            if(entity.EnableAggregate && !entity.NonAggregate) {
               			                    aggregateDatas = entity.GetAggregateData(argOut, aggregateFiles[i], aggregateZones);
			                            }
		                            }
                                    // For a module base, module rows are appended after its own
                                    // rows: 2 own rows and 3 module rows give a 5-element array
                                    // with the own rows at indexes 0 and 1.
                                    if(entity.IsModule && entity.IsModuleBase) {
                                        //モジュールの自分と子のデータ
                                        var moduleData = entity.GetModuleAggregateData(argOut, aggregateFiles[i], aggregateZones);
                                        if(moduleData != null) {
                                            if(aggregateDatas == null) {
                                                aggregateDatas = moduleData;
                                            } else {
                                                var datum = new Tools.AggregateData[moduleData.Length + aggregateDatas.Length];
                                                for(var n = 0; n < aggregateDatas.Length; n++) {
                                                    datum[n] = aggregateDatas[n];
                                                }
                                                for(var n = 0; n < moduleData.Length; n++) {
                                                    datum[aggregateDatas.Length + n] = moduleData[n];
                                                }
                                                aggregateDatas = datum;
                                            }
                                        }
                                    }
                                    // No rows from either source means there is nothing to adjust
                                    // or output for this entity.
                                    if(aggregateDatas == null) {
	                                    continue;
	                                }

                                    // Joints and rectangular joints may split each row into one
                                    // row per configured point.
                                    var joint = entity as Entities.Facility.Joint;
                                    if(joint != null) {
                                        aggregateDatas = SetAggregateDataForItemofthePlural(joint, aggregateDatas);
                                    }
	                                var rectJoint = entity as Entities.Facility.RectJoint;
	                                if(rectJoint != null) {
		                                aggregateDatas = SetAggregateDataForItemofthePlural(rectJoint, aggregateDatas);
	                                }

                                    // Old-style machine parts get their rows rewritten; the three
                                    // cases are exclusive, and hanger rows are only rewritten when
                                    // this file's entry has no group key named Steel.
                                    var machine = entity as Entities.Facility.Machine;
	                                if(machine != null) {
		                                var machinePartsID = machine.PartsID;
		                                if(machinePartsID.IsOldSteadyRestForAirConditioningEquipment()) {
			                                aggregateDatas = SetAggregateDataForSteadyRestForAirConditioningEquipment(machine, aggregateDatas);
		                                } else if(machinePartsID.IsOldAllScrewBolt()) {
			                                aggregateDatas = SetAggregateDataForAllScrewBolt(machine, aggregateDatas);
		                                } else if(machinePartsID.IsOldHanger() || machinePartsID.IsOldHangerWithSteadyRest()) {
		                                    const string steel2GenreName = "Steel";
		                                    if(!aggregateFiles[i].ContainsGroupKey(steel2GenreName)) {
			                                    aggregateDatas = SetAggregateDataForHanger(machine, aggregateDatas);
		                                    }
		                                }
	                                }

	                                // Runs on the final array, after any part-specific rewrite has
	                                // replaced or added rows.
	                                entity.SetAggregateLayerDivGroup(aggregateDatas);

                                    //ゾーン
                                    aggregateZones.SumClear();
                                    for(var n = 0; n < aggregateDatas.Length; n++) {
                                        foreach(Tools.ZoneCategory zone in zoneSetting) {
                                            // Every row gets a value for each zone category; an
                                            // empty one is filled with the outside-zone name built
                                            // from the zone's string form.
                                            var propertyName = "ZoneProperty." + zone.Name;
                                            if(string.IsNullOrEmpty(aggregateDatas[n].GetData(propertyName))) {
                                                aggregateDatas[n].SetData(propertyName, Math.StringConvert.AddOutsideZoneName(zone.ToString()));
                                            }
                                        }
                                    }

                                    //カスタムプロパティ
                                    for(var n = 0; n < aggregateDatas.Length; n++) {
                                        // For each custom property that applies to this entity's
                                        // type, a missing or empty value is set to an empty
                                        // string, so the property is present on the row.
                                        foreach(Tools.CustomPropertySetting cps in customPropertySettings) {
                                            if(cps.ContainsEntityType(entity.EntityType)) {
                                                var propertyName = Tools.CustomPropertySetting.ToParameter(cps.CategoryName, cps.PropertyName);
                                                if(string.IsNullOrEmpty(aggregateDatas[n].GetData(propertyName))) {
                                                    aggregateDatas[n].SetData(propertyName, "");
                                                }
                                            }
                                        }
                                    }

                                    foreach(var item in aggregateDatas) {
		                                // Null rows and rows with an empty GroupKey are dropped;
		                                // the rest go into the output under this file's index.
		                                if(item != null && !string.IsNullOrEmpty(item.GetData("GroupKey"))) {
			                                aggregateOutput.Add(argOutput, item, i);
		                                }
	                                }
                                } catch(Exception ex) {
                                    if(Application.Debug) {
                                        Application.Message.Error("※拾い集計データ作成に失敗しました(" + dbEntity.ID.ToString("00000") + ":" + dbEntity.EntityName + ")" + ex.Message);
                                    } else {
                                        Application.Message.Error("※拾い集計データ作成に失敗しました(" + dbEntity.ID.ToString("00000") + ":" + dbEntity.EntityName + ")");
                                    }
                                }
                            }
                        }
                    }
                } finally {
                    EndBufferingOfEntities();
                }

                // Output is written only after buffering has ended, using the template currently
                // chosen in the template panel.
                var excelOutputResult = ExcelOutput(aggregateOutput, excelSaveFile, panelTemplate.CurrentTemplate);

                CommandEnd();

                // The saved file is opened only when output succeeded, the panel asks for Excel to
                // be shown, a path was chosen and the file exists; the opening is queued for idle
                // time.
                if(excelOutputResult && panel.ShowExcel) {
                    //必要ならExcelから出力した拾い集計ファイルをオープンする
                    if(excelSaveFile != null) {
                        if(ValleLia.Forms.Controls.ExcelReportCtrl.IsExcelInstall(Forms.Controls.ExcelReportFormat.Excel) && System.IO.File.Exists(excelSaveFile)) {
                            ValleLia.Application.Tools.AddOpenFileProcessByIdle(excelSaveFile);
                        }
                    }
                }

                // Raised while rows were built when an entity carried a weight the settings do not
                // allow; the warning tells the user those weights were not counted.
                if(argOut.ExistsWeightOutOfSetting) {
                    const string warningTitle = "拾い集計";
                    Application.MessageBox.ShowWarning("[設定]で重量が設定できない要素に重量が設定されていました。\nこれらの重量は計上されていませんのでご注意ください。",warningTitle);
                }
            } catch(Exception ex) {
                const string title = "拾い集計";
                Application.MessageBox.ShowError("拾い集計データ作成に失敗しました。\n" + ex.Message, title);
				Application.Message.Error("※拾い集計データ作成に失敗しました。\n" + ex.Message);
            } finally {
				Application.MainForm.Cursor = saveCursor;
            }

            if(Application.EasterEggs.Benchmark) {
                // Reports elapsed seconds with the save-dialog time taken out.
                Application.Message.Normal("拾い集計：{0:#,##0.#}秒", (DateTime.Now - startTime - saveDlgTime).TotalSeconds);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 対象選択ラジオボタンのCheckedChanged
        /// </summary>
        public void RadioButton_CheckedChanged(object sender, EventArgs e) {
            // Switching to all mode drops the current selection so it cannot be gathered later.
            if(panel1.IsAll) {
                selectEntities.Clear();
                OperationMessage = "[開始する]ボタンを押します";
            } else {
				OperationMessage = "要素を選択して､[開始する]ボタンを押します";
			}

			// Also reached from OnStart with null arguments; the refresh re-evaluates the start
			// button for the new mode.
			OnSelectChangedEntity();
        }

        /// <summary>
        /// 外部参照図面選択checkBoxのCheckedChanged
        /// </summary>
        public void External_CheckedChanged(object sender, EventArgs e) {
            // Guards against being raised before OnInitialize has stored the selection and panel.
            // Turning external mode off clears the external part of the selection, so it no longer
            // counts in IsEnableEnter or gets gathered.
            if(selectEntities != null) {
                AggregatePanel1 panel = this.panel1;
                if(panel != null) {
                    selectEntities.EnabledSelectExternal = panel.IsExternal;
                    if(!selectEntities.EnabledSelectExternal) {
                        selectEntities.ClearExternal();
                    }
                    panel.SetButtonEnable(IsEnableEnter());
                }
            }
            GC.KeepAlive(this);
        }

		/// <summary>
		/// ListBoxのSelectedIndexChanged
		/// </summary>
		public void List_IndexChanged(object sender, EventArgs e) {
			// Choosing or clearing an aggregate file changes whether the start button may be used.
			panel1.SetButtonEnable(IsEnableEnter());
            GC.KeepAlive(this);
        }

        public void UpdatePanelSettings(object sender, EventArgs e) {
			// UpdateSetting replaces the settings objects rather than editing them, so the new
			// objects must be handed to the panel again.
			UpdateSetting();
			panel.CustomPropertySettings = customPropertySettings;
			panel.ZoneSetting = zoneSetting;
			panel.LoadedExternalPropertyNames = loadedExternalPropertyNames;
        }

        /// <summary>
        /// 部材入力からの起動
        /// </summary>
        public void AggregateItemAdd_SpuitButtonClicked(object sender, EventArgs e) {
            // Ribbon states are saved before being disabled and are restored by whichever of
            // OnSpuitedEntity, OnCancelSpuitEntity or OnEnd runs first. The key passed to
            // StartSpuit is the one all three dropper callbacks compare against.
            BackupRibbonsState();
            EnableRibbons(false);
            StartSpuit("ItemAdd.PartsInformation", "仕分けたい部材情報をもつ機器器具を選択します。", "Dropper", true);
        }

        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			// Keeps the passed selection object and empties it straight away.
			selectEntities = selectEntity;
			selectEntity.Clear();
			// Work copies of the document's custom property and zone settings, so the list panel
			// can be given them before UpdateSetting first runs.
			customPropertySettings = base.CustomPropertySettings.Clone();
			zoneSetting = base.ZoneSetting.Clone();
			loadedExternalPropertyNames = ((ValleLia.Drawing.Document)Document).GetLoadedExternalCustomPropertyNames();

            // アグリゲート
            panel1 = new AggregatePanel1();
			// panel1 is created and wired first, then the file list panel, then the template
			// panel.
			AddPanel(panel1, 10);
            panel1.ButtonStartClick += OnButtonStartClick;
            panel1.RadioButton_CheckedChanged += RadioButton_CheckedChanged;
            panel1.External_CheckedChanged += External_CheckedChanged;

			// アグリゲート２
			panel = new AggregatePanel();
			panel.DocumentName = DocumentName;
			panel.Settings = Settings;
			panel.CustomPropertySettings = customPropertySettings;
			panel.ZoneSetting = zoneSetting;
			panel.LoadedExternalPropertyNames = loadedExternalPropertyNames;
			AddPanel(panel, 10);
			panel.List_IndexChanged += List_IndexChanged;
            panel.ExternalSettingChanged += UpdatePanelSettings;
			panel.ItemAddSpuitClicked += AggregateItemAdd_SpuitButtonClicked;

            panelTemplate = new AggregateTemplatePanel();
            AddPanel(panelTemplate, 10);
            // The list panel must know its template panel before SetTemplateIndex is called.
            panel.TemplatePanel = panelTemplate;
            panel.SetTemplateIndex();

			GC.KeepAlive(this);
            return true;
        }

        public override void OnStart() {
            // An existing selection switches the command to selection mode, and external mode is
            // turned on when any external entity is selected.
            if(selectEntities.Count + selectEntities.ExternalCount > 0) {
                panel1.IsAll = false;
                if(!panel1.IsExternal && selectEntities.ExternalCount > 0) {
                    panel1.IsExternal = true;
                }
            }
            // Selecting external entities is then allowed only in external mode.
            selectEntities.EnabledSelectExternal = panel1.IsExternal;

            SelectItem = selectEntities;
            // Sets the operation message and the start button for the chosen mode.
            RadioButton_CheckedChanged(null, null);
        }

        public override void OnEnd() {
            // Ending the command also undoes a dropper pick still in progress, and marks the
            // document dirty when the list panel's settings changed.
            selectEntities.Clear();
            RestoreRibbonsState();
            if(panel.SettingsDirty) {
                SetDirty();
            }
        }

        public override void OnEnter() {
            // Enter starts the aggregate only under the same conditions that enable the start
            // button.
            if(IsEnableEnter()) {
                OnButtonStartClick(this, null);
            }
        }

		public override void OnEnterStatus(Tools.CommandStatus status) {
            status.Enabled = IsEnableEnter();
            GC.KeepAlive(this);
        }

        public override void OnBack() {
            // Going back ends the command without producing any output.
            CommandEnd();
        }

        public override void OnBackStatus(Tools.CommandStatus status) {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        public override void OnSelectChangedEntity() {
            // Selecting anything while in all mode switches to selection mode; the button state is
            // re-evaluated in either case.
            if(panel1.IsAll) {
                if(selectEntities.Count + selectEntities.ExternalCount > 0) {
                    panel1.IsAll = false;
                }
            }
            panel1.SetButtonEnable(IsEnableEnter());
            GC.KeepAlive(this);
        }

        public override bool OnSpuitingEntity(string key, DbEntity entity) {
            // For the part-information key only entities the list panel accepts can be picked;
            // every other key rejects all entities.
            if(key == "ItemAdd.PartsInformation") {
                var result = panel.IsUseableItemAddSpuitEntity(entity);
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }
        public override void OnSpuitedEntity(string key, DbEntity entity) {
            // Ribbons are restored before the picked entity is passed on; the as-cast hands null
            // to the panel when the entity is not a facility entity.
            RestoreRibbonsState();
            if(key == "ItemAdd.PartsInformation") {
                panel.TerminateItemAddSpuit(entity as Entities.Facility.FacilityEntity);
            }
            GC.KeepAlive(this);
        }

        public override void OnCancelSpuitEntity(string key) {
            // A cancelled pick ends the panel's pick state with null.
            RestoreRibbonsState();
			if(key == "ItemAdd.PartsInformation") {
				panel.TerminateItemAddSpuit(null);
			}
            GC.KeepAlive(this);
        }

        /// <summary>
        /// テンプレートを使ってExcelに出力実行。
        /// </summary>
        /// <returns>正常終了ならtrue</returns>
        private bool ExcelOutput(AggregateOutput output, string saveFile, AggregateTemplate temp) {
            // The template sheet named 拾い集計 holds marker cells: **TITLE and **DATE receive the
            // title and the current date, while **START and **END bound the block of data rows.
            var rep = ValleLia.Forms.Controls.ExcelReportCtrl.OpenFile(temp.FullPath, Forms.Controls.ExcelReportFormat.Excel);
            rep.SelectSheet("拾い集計");

            // Levels of numbered group columns in the template, or an empty list when the template
            // has only a plain **GROUP column.
            var groupIndexList = GetGroupIndexList(rep);

			//タイトル
			var titleSettingName = "**TITLE";
			var title = panel.Title;
			rep.SetString(titleSettingName, title);

            //ヘッダ
            const string datePosSettingName = "**DATE";
            var now = DateTime.Now;
            rep.SetString(datePosSettingName, now.ToString("yyyy年MM月dd日"));

            //行
            const string startSettingName = "**START";
            var startSettingPos = rep.GetCellPos(startSettingName);
            var aggregateValueStartRow = startSettingPos.Y;

            var endPosSettingName = "**END";
            // Despite its name this is the number of rows in the template block: **START on row 10
            // and **END on row 39 give 30.
            var aggregateValueEndRow = rep.GetCellPos(endPosSettingName).Y - startSettingPos.Y + 1;

            var outputData = output.GetOutputData();
			// Nothing is written when there is no output, the start row is negative or the block
			// has no rows.
			if(outputData != null && aggregateValueStartRow >= 0 && aggregateValueEndRow > 0) {
				var i = 0;
				if(outputData.Count > 0){
					do {
						var rowAtCurrentPage = i;
						if(Forms.Controls.ExcelReportCtrl.IsExcelInstall(Forms.Controls.ExcelReportFormat.Excel)) {
							// With Excel the block grows instead of paging: in a 30-row block,
							// rows 0 to 27 use the template rows, and from row 28 on each row
							// first inserts a sheet row and calls RowCopy with the row below it.
							if(i >= aggregateValueEndRow - 2) {
								rep.RowInsert(i + aggregateValueStartRow);
								rep.RowCopy(i + aggregateValueStartRow + 1, i + aggregateValueStartRow);
							}
						} else {
							// Without Excel the rows are paged: a 30-row block puts output row 65
							// on the third page at offset 5, and NextPage is called at every
							// offset 0, including before the first row.
							rowAtCurrentPage = i % aggregateValueEndRow;
							if(rowAtCurrentPage == 0) {
								rep.NextPage();
							}
						}

						var row = outputData[i];

						// With numbered group columns the name goes to the column for the row's
						// level, or to the nearest listed level from GetPreviousGroupIndex; a
						// template with only **GROUP gets the name plus a format that depends on
						// the level.
						if(groupIndexList.Count > 0) {
							var level = row.Level;
							if(!groupIndexList.Contains(level)) {
								level = GetPreviousGroupIndex(level, groupIndexList);
							}

							rep.SetString("**GROUP" + level, 0, rowAtCurrentPage, row.Col0_Name);
						} else {
							rep.SetString("**GROUP", 0, rowAtCurrentPage, row.Col0_Name);
							rep.SetFormat("**GROUP", 0, rowAtCurrentPage, row.GetLevelFormat());
						}

						// A type format makes the item column numeric with that format; otherwise
						// the text is written as a number when double.TryParse, which uses the
						// current culture, accepts it, and as text when it does not.
						if(!string.IsNullOrEmpty(row.Col1_TypeFormat)) {
							//数値
							rep.SetValue("**ITEM", 0, rowAtCurrentPage, StringConvert.ToDouble(row.Col1_Type));
							rep.SetFormat("**ITEM", 0, rowAtCurrentPage, row.Col1_TypeFormat);
						} else {
							double col1 = 0;
							if(double.TryParse(row.Col1_Type, out col1)) {
								rep.SetValue("**ITEM", 0, rowAtCurrentPage, col1);
							} else {
								rep.SetString("**ITEM", 0, rowAtCurrentPage, row.Col1_Type);
							}
						}

						// The count cell is left blank rather than zero when the row has no value.
						if(!string.IsNullOrEmpty(row.Col2_Value)) {
							rep.SetValue("**COUNT", 0, rowAtCurrentPage, StringConvert.ToDouble(row.Col2_Value));
						}

						rep.SetString("**UNIT", 0, rowAtCurrentPage, row.Col3_Unit);

						// Notes declared as double are written as numbers; type T gets a t= prefix
						// and mm suffix format, type KG a kg suffix format.
						if(!string.IsNullOrEmpty(row.Col4_Note)) {
							if(row.Col4_ValueType == typeof(double)) {
								rep.SetValue("**BIKOU", 0, rowAtCurrentPage, StringConvert.ToDouble(row.Col4_Note));
							} else {
								rep.SetValue("**BIKOU", 0, rowAtCurrentPage, row.Col4_Note);
							}
							if(row.Col4_Type == "T") {
								rep.SetFormat("**BIKOU", 0, rowAtCurrentPage, "t=#,##0.0#\"mm\"");
							} else if(row.Col4_Type == "KG") {
								rep.SetFormat("**BIKOU", 0, rowAtCurrentPage, "#,##0.0#\"kg\"");
							}
						}

						++i;
					} while(i < outputData.Count);
				}
	            // When the output ran past the block size, the row just after the last written row
	            // is deleted.
	            if(outputData.Count > aggregateValueEndRow) {
		            rep.RowDelete(outputData.Count + aggregateValueStartRow);
	            }
            }

			var result = false;
			// Without Excel the report is only previewed and the result stays false, so the caller
			// does not try to open a file.
			if(Forms.Controls.ExcelReportCtrl.IsExcelInstall(Forms.Controls.ExcelReportFormat.Excel)) {
	            // A failed save shows the report control's last error and also leaves the result
	            // false.
	            if(rep.Save(saveFile)) {
		            result = true;
	            } else {
		            const string message = "\n({0})";
		            ValleLia.Application.MessageBox.ShowError("ファイルの保存に失敗しました。" + string.Format(message, rep.GetLastErrorMessage()));
	            }
            } else {
                rep.Preview(ValleLia.Application.MainForm);
            }
	        // The report is closed and then disposed when it implements IDisposable.
	        rep.Close();
	        (rep as System.IDisposable)?.Dispose();

			GC.KeepAlive(this);
			return result;
        }

        /// <summary>
        /// Start needs an aggregate file chosen in the list; after that, all mode is enough,
        /// external mode needs any current or external selection, and otherwise only entities of
        /// the current drawing count.
        /// </summary>
        private bool IsEnableEnter() {
            if(panel.SelectIndex < 0) {
                GC.KeepAlive(this);
                return false;
            }
            if(panel1.IsAll) {
                GC.KeepAlive(this);
                return true;
            }
            if(panel1.IsExternal && (selectEntities.Count + selectEntities.ExternalCount) > 0) {
				GC.KeepAlive(this);
				return true;
            }
            if(!panel1.IsExternal && selectEntities.Count > 0) {
				GC.KeepAlive(this);
				return true;
            }
            return false;
        }

        /// <summary>
        /// 列挙型カスタムプロパティ並び順情報
        /// </summary>
        /// <param name="argOut"></param>
        /// <param name="dbEntitiesList"></param>
        /// <returns></returns>
        private Tools.AggregateCustomPropertySortNumberList GetCustomPropertySortNumberList(Tools.AggregateOutputArg argOut, System.Collections.Generic.List<DbEntities> dbEntitiesList) {
            // For each custom property the output argument aggregates, collects the distinct
            // non-empty values found on entities of all sets and sorts them with
            // StringNameComparer; properties with no values get no entry.
            var result = new Tools.AggregateCustomPropertySortNumberList();
			string parameter = null;

			foreach(var customPropertyName in argOut.GetAggregateCustomProperties(customPropertySettings)) {
                var sortNames = new List<string>();
				var propertyName = "CustomProperty_" + customPropertyName;
	            parameter = null;
                foreach(var dbEntities in dbEntitiesList) {
                    foreach(DbEntity dbEntity in dbEntities) {
						// Entities lacking the parameter or holding an empty value are skipped.
						if(!dbEntity.GetParameter(propertyName, ref parameter)) continue;
						if(string.IsNullOrEmpty(parameter)) continue;
	                    if(!sortNames.Contains(parameter)) {
		                    sortNames.Add(parameter);
	                    }
                    }
                }

                if(sortNames.Count > 0) {
                    sortNames.Sort(new ValleLia.Tools.StringNameComparer());
                    result.Add(customPropertyName, sortNames);
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 盤名称の一覧
        /// </summary>
        /// <param name="dbEntitiesList"></param>
        /// <returns></returns>
        private string[] CreateBoardNameList(System.Collections.Generic.List<DbEntities> dbEntitiesList) {
            // Distinct non-empty BoardName values of entities whose type is exactly ElectricWire
            // across all sets, sorted; an empty array when there are none.
            var boardNameList = new System.Collections.Generic.List<string>();
			string parameter = null;
            foreach(var dbEntities in dbEntitiesList) {
                foreach(DbEntity dbEntity in dbEntities) {
					if(typeof(Entities.Facility.ElectricWire) != dbEntity.GetType()) continue;
	                parameter = null;
	                if(dbEntity.GetParameter("BoardName", ref parameter) && !string.IsNullOrEmpty(parameter)) {
						if(!boardNameList.Contains(parameter)) {
							boardNameList.Add(parameter);
						}
	                }
                }
            }

            if(boardNameList.Count > 0) {
                boardNameList.Sort(new ValleLia.Tools.StringNameComparer());
            }

            var result = boardNameList.ToArray();

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 部材符号の一覧
        /// </summary>
        /// <param name="dbEntitiesList"></param>
        /// <returns></returns>
        private string[] CreatePartsCodeList(System.Collections.Generic.List<DbEntities> dbEntitiesList) {
            // Same scheme for PartsCode, except that only the exact types Machine, Stem, UserPart
            // and Header are read.
            var partsCodeList = new System.Collections.Generic.List<string>();
            string parameter = null;
            foreach(DbEntities dbEntities in dbEntitiesList) {
                foreach(DbEntity dbEntity in dbEntities) {
                    //対象外の要素を弾く
	                if((typeof(Entities.Facility.Machine) != dbEntity.GetType())
	                   && (typeof(Entities.Facility.Stem) != dbEntity.GetType())
	                   && (typeof(Entities.Facility.UserPart) != dbEntity.GetType())
					   && (typeof(Entities.Facility.Header) != dbEntity.GetType())) {
		                continue;
	                }
	                parameter = null;
	                if(dbEntity.GetParameter("PartsCode", ref parameter) && !string.IsNullOrEmpty(parameter)) {
						if(!partsCodeList.Contains(parameter)) {
							partsCodeList.Add(parameter);
						}
	                }
                }
            }

            if(partsCodeList.Count > 0) {
                partsCodeList.Sort(new ValleLia.Tools.StringNameComparer()); }

            var result = partsCodeList.ToArray();

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 回路番号の一覧
        /// </summary>
        /// <param name="dbEntitiesList"></param>
        /// <returns></returns>
        private string[] CreateCircuitNumberList(System.Collections.Generic.List<DbEntities> dbEntitiesList) {
            // CircuitNumberName is read from exact ElectricWire entities as well as from the four
            // types used for part codes.
            var circuitList = new System.Collections.Generic.List<string>();
            string parameter = null;
            foreach(var dbEntities in dbEntitiesList) {
                foreach(DbEntity dbEntity in dbEntities) {
                    //対象外の要素を弾く
	                if((typeof(Entities.Facility.ElectricWire) != dbEntity.GetType())
					   && (typeof(Entities.Facility.Machine) != dbEntity.GetType())
	                   && (typeof(Entities.Facility.Stem) != dbEntity.GetType())
	                   && (typeof(Entities.Facility.UserPart) != dbEntity.GetType())
					   && (typeof(Entities.Facility.Header) != dbEntity.GetType())) {
		                continue;
	                }
	                parameter = null;
	                if(dbEntity.GetParameter("CircuitNumberName", ref parameter) && !string.IsNullOrEmpty(parameter)) {
						if(!circuitList.Contains(parameter)) {
							circuitList.Add(parameter);
						}
	                }
                }
            }

            if(circuitList.Count > 0) {
                circuitList.Sort(new ValleLia.Tools.StringNameComparer());
            }
            var result= circuitList.ToArray();

            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 点滅区分の一覧
        /// </summary>
        /// <param name="dbEntitiesList"></param>
        /// <returns></returns>
        private string[] CreateBlinkPartitionList(System.Collections.Generic.List<DbEntities> dbEntitiesList) {
            // BlinkPartition is read from the same four exact types as part codes.
            var blinkPartitionList = new System.Collections.Generic.List<string>();
            string parameter = null;
            foreach(DbEntities dbEntities in dbEntitiesList) {
                foreach(DbEntity dbEntity in dbEntities) {
                    //対象外の要素を弾く
	                if((typeof(Entities.Facility.Machine) != dbEntity.GetType())
	                   && (typeof(Entities.Facility.Stem) != dbEntity.GetType())
	                   && (typeof(Entities.Facility.UserPart) != dbEntity.GetType())
					   && (typeof(Entities.Facility.Header) != dbEntity.GetType())) {
		                continue;
	                }
	                parameter = null;
	                if(dbEntity.GetParameter("BlinkPartition", ref parameter) && !string.IsNullOrEmpty(parameter)) {
						if(!blinkPartitionList.Contains(parameter)) {
							blinkPartitionList.Add(parameter);
						}
	                }
                }
            }

            if(blinkPartitionList.Count > 0) {
                blinkPartitionList.Sort(new ValleLia.Tools.StringNameComparer());
            }
            var result= blinkPartitionList.ToArray();

            GC.KeepAlive(this);
            return result;
        }

		/// <summary>
		/// 外部参照図面を含める場合はその図面の集計対象CustomPropertySettings, ZoneSettingも取り込む
		/// </summary>
		private void UpdateSetting() {
			// Each call starts again from the document's own settings, so repeated runs do not
			// stack external entries; in external mode every external database's custom properties
			// are appended and its zones merged in with Marge and false.
			customPropertySettings = CustomPropertySettings.Clone();
			zoneSetting = ZoneSetting.Clone();
			if(panel1.IsExternal) {
				foreach(Databases.ExternalReferenceDatabases.Item item in ExternalReferenceDatabases) {
					customPropertySettings.AddRange(item.Database.CustomPropertySettings);
					zoneSetting.Marge(item.Database.ZoneSetting, false);
				}
			}
			GC.KeepAlive(this);
        }

        /// <summary>
        /// Radonコントロールのバックアップ
        /// </summary>
        private void BackupRibbonsState() {
            // The dictionary is reused and cleared when present, so only the latest backup is
            // kept; hidden controls are not recorded, and EnableRibbons does not change them
            // either.
            if(ribbonsStateDict == null) {
                ribbonsStateDict = new System.Collections.Generic.Dictionary<System.Windows.Forms.Control, bool>();
            } else {
                ribbonsStateDict.Clear();
            }
            var controls = RibbonPage.GetControls();
            for(var i = 0; i < controls.Length; ++i) {
                var control = controls[i];
                if(control.Visible) {
                    ribbonsStateDict.Add(control, control.Enabled);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Radonコントロールのリストア
        /// </summary>
        private void RestoreRibbonsState() {
            // Setting the field to null makes a second call do nothing, so OnEnd after a finished
            // pick leaves the ribbon as the pick callback restored it.
            var backup = ribbonsStateDict;
            if(backup != null) {
                foreach(var ribbonState in backup) {
                    ribbonState.Key.Enabled = ribbonState.Value;
                }
                ribbonsStateDict = null;
            }
        }

        /// <summary>
        /// Radonコントロールの切り替え
        /// </summary>
        private void EnableRibbons(bool enable) {
            // Touches only visible controls, matching what BackupRibbonsState recorded.
            var controls = RibbonPage.GetControls();
            for(var i = 0; i < controls.Length; ++i) {
                var control = controls[i];
                if(control.Visible) {
                    control.Enabled = enable;
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 矩形支持類の拾い集計データ数量を設定
        /// </summary>
        private Tools.AggregateData[] SetAggregateDataForItemofthePlural(Entities.Facility.RectJoint rectJointEntity, Tools.AggregateData[] aggregateDatas) {
            // Expands rows when the point-count property is above 1: each electric row becomes one
            // copy per point that has an item or size name. With 3 points where one has neither,
            // each electric row yields 2 copies. When any copy is made, only the copies are
            // returned and non-electric rows are dropped; otherwise, or with an empty or single
            // count, the input comes back unchanged.
            var pointStr = rectJointEntity.GetPropertyValue("拾い集計_点数");

            if(!string.IsNullOrEmpty(pointStr)) {
                var pointNum = StringConvert.ToInt32(pointStr);

                if(pointNum > 1) {
                    var aggregateDataPipeDuctList = new List<Tools.AggregateData>();

                    var itemNames = new List<string>();
                    for(var pointIndex = 0; pointIndex < pointNum; pointIndex++) {
                        itemNames.Add(rectJointEntity.GetPropertyValue("拾い集計_品目_" + pointIndex));
                    }

                    var sizeNames = new List<string>();
                    for(var pointIndex = 0; pointIndex < pointNum; pointIndex++) {
                        sizeNames.Add(rectJointEntity.GetPropertyValue("拾い集計_サイズ_" + pointIndex));
                    }

                    for(var i = 0; i < aggregateDatas.Length; i++) {
                        if(aggregateDatas[i] is Tools.AggregateDataElectric electricData) {
                            // Each copy takes all fields of the source row and then its point's
                            // item category and size.
                            for(var pointIndex = 0; pointIndex < pointNum; pointIndex++) {
                                //品目・サイズが設定されていない場合は結果に反映しない
                                if(!string.IsNullOrEmpty(itemNames[pointIndex]) || !string.IsNullOrEmpty(sizeNames[pointIndex])) {
                                    var data = new Tools.AggregateDataElectric();
                                    data.Copy(electricData);

                                    data.ItemCategory = itemNames[pointIndex];
                                    data.SizeElectric = sizeNames[pointIndex];

                                    aggregateDataPipeDuctList.Add(data);
                                }
                            }
                        }
                    }

                    //品目・サイズが設定されていない場合は結果がない可能性がある
                    //その場合は矩形支持類の本体情報を返す
                    if(aggregateDataPipeDuctList.Count > 0) {
                        var strArray = aggregateDataPipeDuctList.ToArray();

                        GC.KeepAlive(this);
                        return strArray;
                    }
                }
            }

            //点数が本体だけのとき
            GC.KeepAlive(this);
            return aggregateDatas;
        }

        /// <summary>
        /// 支持類の複数品目の拾い集計データ数量を設定
        /// </summary>
        private Tools.AggregateData[] SetAggregateDataForItemofthePlural(Entities.Facility.Joint jointEntity, Tools.AggregateData[] aggregateDatas) {
            // Same expansion for pipe and duct rows, reading item, model number, part name and
            // unit per point; a point counts when it has an item or a model number.
            var pointStr = jointEntity.GetPropertyValue("拾い集計の点数");

            if(!string.IsNullOrEmpty(pointStr)) {
                var pointNum = StringConvert.ToInt32(pointStr);

                if(pointNum > 1) {
                    var aggregateDataPipeDuctList = new List<Tools.AggregateData>();

                    var itemNames = new List<string>();
                    for(var pointIndex = 0; pointIndex < pointNum; pointIndex++) {
                        itemNames.Add(jointEntity.GetPropertyValue("拾い集計_品目・材料_" + pointIndex));
                    }

                    var modelNumbers = new List<string>();
                    for(var pointIndex = 0; pointIndex < pointNum; pointIndex++) {
                        modelNumbers.Add(jointEntity.GetPropertyValue("拾い集計_型番_" + pointIndex));
                    }

                    var sizes = new List<string>();
                    for(var pointIndex = 0; pointIndex < pointNum; pointIndex++) {
                        sizes.Add(jointEntity.GetPropertyValue("拾い集計_パーツ名_" + pointIndex));
                    }

                    var units = new List<string>();
                    for(var pointIndex = 0; pointIndex < pointNum; pointIndex++) {
                        units.Add(jointEntity.GetPropertyValue("拾い集計_単位_" + pointIndex));
                    }

                    for(var i = 0; i < aggregateDatas.Length; i++) {
                        if(aggregateDatas[i] is Tools.AggregateDataPipeDuct pipeDuctData) {
                            // Only the first copy made from each source row keeps its unit weight:
                            // with 3 valid points the weight appears once and the next 2 copies
                            // get an empty one, so it is not counted three times.
                            var pipeDuctZeroCutFlag = false;

                            for(var pointIndex = 0; pointIndex < pointNum; pointIndex++) {
                                //品目・型番が設定されていない場合は結果に反映しない
                                if(!string.IsNullOrEmpty(itemNames[pointIndex]) || !string.IsNullOrEmpty(modelNumbers[pointIndex])) {
                                    var data = new Tools.AggregateDataPipeDuct();
                                    data.Copy(pipeDuctData);

                                    data.Item = itemNames[pointIndex];
                                    data.ModelNumber = modelNumbers[pointIndex];
                                    data.Size = sizes[pointIndex];
                                    data.Unit = units[pointIndex];

                                    //2件目以降は単位重量を空にする
                                    if(pipeDuctZeroCutFlag) {
                                        data.UnitWeight = "";
                                    } else {
                                        pipeDuctZeroCutFlag = true;
                                    }

                                    aggregateDataPipeDuctList.Add(data);
                                }
                            }
                        }
                    }

                    //品目・型番が設定されていない場合は結果がない可能性がある
                    //その場合は支持類の本体情報を返す
                    if(aggregateDataPipeDuctList.Count > 0) {
                        var strArray = aggregateDataPipeDuctList.ToArray();

                        GC.KeepAlive(this);
                        return strArray;
                    }
                }
            }

            //点数が本体だけのとき
            GC.KeepAlive(this);
            return aggregateDatas;
        }

        /// <summary>
        /// 空調機器振止め金具
        /// </summary>
        /// <param name="machineEntity"></param>
        /// <param name="aggregateDatas"></param>
        private Tools.AggregateData[] SetAggregateDataForSteadyRestForAirConditioningEquipment(Entities.Facility.Machine machineEntity, Tools.AggregateData[] aggregateDatas) {
			// Overwrites only the first row in place with the fixed machine name, an empty model
			// number and the unit セット; other rows and the array length stay unchanged.
			var data = aggregateDatas[0] as Tools.AggregateDataMachine;
			data.MachineName = "空調機器振止め金具";
			data.ModelNumber = "";
			data.Unit = "セット";
            GC.KeepAlive(this);
            return aggregateDatas;
        }

        /// <summary>
        /// 拾い集計[全ねじボルト]登録用の属性を追加
        /// </summary>
        private Tools.AggregateData[] SetAggregateDataForAllScrewBolt(Entities.Facility.Machine machineEntity, Tools.AggregateData[] aggregateDatas) {
            // Edits the first row's model number in place from parameters Y and X, with X rounded
            // up by Calc.RoundUp at -1 digits: Y 12 and a rounded length of 310 give M12×310L.
            var aggregateData = aggregateDatas[0] as Tools.AggregateDataMachine;
            var lenY = machineEntity.GetParameterDouble("パラメータＹ");
            var lenX = machineEntity.GetParameterDouble("パラメータＸ");
            var len = Calc.RoundUp(lenX, -1);
            aggregateData.ModelNumber = "M" + lenY + "×" + len + "L";
			GC.KeepAlive(this);
            return aggregateDatas;
        }

        /// <summary>
        /// 吊りボルト(振止め支持に対応)用各属性値の設定
        /// </summary>
        private Tools.AggregateData[] SetAggregateDataForHanger(Entities.Facility.Machine machineEntity, Tools.AggregateData[] aggregateDatas) {
            // Replaces the whole row list, each new row copied from the first input row; hanger
            // parts with a steady rest first get a fitting row, and bolt rows follow with a value
            // of 1 each.
            var partsID = machineEntity.PartsID;
            var dataList = new System.Collections.Generic.List<Tools.AggregateData>();
            var hangerData = aggregateDatas[0] as Tools.AggregateDataMachine;

            #region 振止め金具(振止め支持の場合のみ)

            if(partsID.IsOldHangerWithSteadyRest()) {
                var steadyRestData = new Tools.AggregateDataMachine();
                steadyRestData.Copy(hangerData);
				steadyRestData.MachineName = "ハンガー振止め金具";
                steadyRestData.ModelNumber = "";
                steadyRestData.Unit = "セット";

                dataList.Add(steadyRestData);
            }

            #endregion

            #region 全ねじボルト

            // One branch books two bolts for plain hanger parts, the other four bolts for the
            // remaining hanger parts.
            if(partsID.IsOldHanger()) {
                //吊り(インサート)
                var bH = machineEntity.GetParameterDouble("パラメータ⑧");
                var lenX = machineEntity.GetParameterDouble("パラメータＸ");
                var l1 = machineEntity.GetParameterDouble("パラメータ①");
                var d = 0.0;
                // L types take d from parameter ⑨, all other types from ⑩.
                if(!partsID.IsOldHangerLType() && !partsID.IsOldHangerLTypeW()) {
                    d = machineEntity.GetParameterDouble("パラメータ⑩");
                } else {
                    d = machineEntity.GetParameterDouble("パラメータ⑨");
                }

                var data = new Tools.AggregateDataMachine();
                data.Copy(hangerData);
                // The two bolt lengths are (X − ①) + d and d + X, each rounded up by Calc.RoundUp
                // before going into the model number with ⑧ as the bolt size.
                var iLen = Calc.RoundUp((lenX - l1) + d, -1); //寸法切り上げ
                data.MachineName = "全ねじボルト";
                data.ModelNumber = "M" + bH + "×" + iLen + "L";
                data.Value = 1;
                dataList.Add(data);

                var data2 = new Tools.AggregateDataMachine();
                data2.Copy(hangerData);
                var iLen2 = Calc.RoundUp(d + lenX, -1); //寸法切り上げ
                data2.MachineName = "全ねじボルト";
                data2.ModelNumber = "M" + bH + "×" + iLen2 + "L";
                data2.Value = 1;
                dataList.Add(data2);
            } else {
                //斜め
                var ha = machineEntity.GetParameterDouble("パラメータ④");
                // This branch reads both bolt sizes ⑧ and ⑨, the offsets ④ to ⑦, d from ⑩ and the
                // extra length ⑪.
                var hb = machineEntity.GetParameterDouble("パラメータ⑤");
                var ka = machineEntity.GetParameterDouble("パラメータ⑥");
                var kb = machineEntity.GetParameterDouble("パラメータ⑦");
                var lenX = machineEntity.GetParameterDouble("パラメータＸ");
                var l1 = machineEntity.GetParameterDouble("パラメータ①");
                var bH = machineEntity.GetParameterDouble("パラメータ⑧");
                var bh = machineEntity.GetParameterDouble("パラメータ⑨");
                var d = machineEntity.GetParameterDouble("パラメータ⑩");
                var steadyD = machineEntity.GetParameterDouble("パラメータ⑪");

                var data = new Tools.AggregateDataMachine();
                data.Copy(hangerData);
                var iLen = Calc.RoundUp((lenX - l1) + d, -1); //寸法切り上げ
                data.MachineName = "全ねじボルト";
                data.ModelNumber = "M" + bH + "×" + iLen + "L";
                data.Value = 1;
                dataList.Add(data);

                var data2 = new Tools.AggregateDataMachine();
                data2.Copy(hangerData);
                var iLen2 = Calc.RoundUp(d + lenX, -1); //寸法切り上げ
                data2.MachineName = "全ねじボルト";
                data2.ModelNumber = "M" + bH + "×" + iLen2 + "L";
                data2.Value = 1;
                dataList.Add(data2);

                // C-type steady rests shorten the brace length by ②, L and flat types by ③; any
                // other type uses X unchanged.
                var steadyLenX = lenX;//補強材長さ
                if(partsID.IsOldHangerWithSteadyRestCType()) {
                    steadyLenX = lenX - machineEntity.GetParameterDouble("パラメータ②");
                } else if(partsID.IsOldHangerWithSteadyRestLType() || partsID.IsOldHangerWithSteadyRestFlatType()) {
                    steadyLenX = lenX - machineEntity.GetParameterDouble("パラメータ③");
                }

                var dataZ = new Tools.AggregateDataMachine();
                dataZ.Copy(hangerData);
                // Diagonal lengths are hypotenuses plus ⑪: steadyLenX 400, ka 100 and ha 400 give
                // sqrt(300² + 400²) = 500, and with ⑪ at 20 that is 520 before rounding.
                var iLenZ = System.Math.Sqrt(System.Math.Pow(steadyLenX - ka, 2) + System.Math.Pow(ha, 2)) + steadyD; //斜辺 + ナットサイズ
                iLenZ = Calc.RoundUp(iLenZ, -1);
                dataZ.MachineName = "全ねじボルト";
                dataZ.ModelNumber = "M" + bh + "×" + iLenZ + "L";
                dataZ.Value = 1;
                dataList.Add(dataZ);

                var data1 = new Tools.AggregateDataMachine();
                data1.Copy(hangerData);
                // The second diagonal uses kb and hb in the same way, and both diagonals take ⑨ as
                // the bolt size.
                var iLen1 = System.Math.Sqrt(System.Math.Pow(steadyLenX - kb, 2) + System.Math.Pow(hb, 2)) + steadyD; //斜辺 + ナットサイズ
                iLen1 = Calc.RoundUp(iLen1, -1);
                data1.MachineName = "全ねじボルト";
                data1.ModelNumber = "M" + bh + "×" + iLen1 + "L";
                data1.Value = 1;
                dataList.Add(data1);
            }

            #endregion

            GC.KeepAlive(this);
            return dataList.ToArray();
        }

        /// <summary>
        /// 電気幹線に含まれる属性を計上する
        /// </summary>
        /// <param name="arg">対象設定が込められたもの</param>
		/// <param name="aggregateFile"></param>
        /// <param name="entity">電気幹線</param>
        /// <param name="entities">選択したデータ達</param>
        /// <param name="all">全てが対象ならtrue</param>
        /// <returns></returns>
        private Tools.AggregateData[] GetAggregateDataFrom(Tools.AggregateArg arg, Tools.AggregateFile aggregateFile, ValleLia.Entities.Facility.ElectricMainLineManagementInfo entity, Databases.DbEntities entities, bool all) {
            // Returns no rows for a null record, for a record from an external drawing and for a
            // record with no wires.
            if(entity == null) {
                return new Tools.AggregateData[0];
            }
			if(entity.IsExternal) {
				GC.KeepAlive(this);
				return new Tools.AggregateData[0];
			}

            var wires = entity.GetElectricMainLineManagementInfo();
            if(wires.Count <= 0) {
                GC.KeepAlive(this);
                return new Tools.AggregateData[0];
            }

            var result = new List<Tools.AggregateData>();

            //幹線単体データとして記録
            var data = new Tools.AggregateDataElectric();
			data.GroupKey = "VirtualMainLine";
            data.AssortGroup = Application.AggregateInfos.GetOnlyGroupName("Electric", "ElWire");
            data.ItemCategory = null;
            data.ElectricMaterial = "電気配線/電気配線";
            data.SizeElectric = null;

            // Each zone gets its outside-zone name, and custom properties set up for electric
            // wires get empty values, so the rows carry those keys.
            foreach(Tools.ZoneCategory zone in zoneSetting) {
                data.set_ZoneProperty(zone.Name, Math.StringConvert.AddOutsideZoneName(zone.Name));
            }

            foreach(Tools.CustomPropertySetting cps in customPropertySettings) {
                if(cps.ContainsEntityType("Facility.ElectricWire.ElectricWire")) {
                    data.set_CustomProperty(cps.UniqueKey, "");
                }
            }

            // Wires whose board or main line cannot be found in the board management info are
            // skipped entirely.
            foreach(var wire in wires) {
				Tools.ElectricBoardManagementInfoBoardItem boardItem = null;
                if(!entity.Database.ElectricBoardManagementInfo.TryGetBoardItem(wire.BoardID, ref boardItem)) {
					continue;
				}

				Tools.ElectricBoardManagementInfoMainLineItem mainLineItem = null;
                if(!entity.Database.ElectricBoardManagementInfo.TryGetMainLineItem(wire.MainLineID, ref mainLineItem)) {
					continue;
				}

                // boardBasedEntity may be null, in which case the floor falls back to the
                // database's current floor name.
                var boardBasedEntity = entity.Database.FindEntity(boardItem.EntityKey.EntityID) as Entities.Facility.FacilityEntity;

                var branchIndex = 0;

	            // Branches are numbered from 1 in enumeration order, and that number becomes part
	            // of the circuit number.
	            foreach(var branch in wire.Branches) {
		            ++branchIndex;
		            // Without a layer the three layer fields are blanked; with one, the layer
		            // division is looked up and replaced by its display name from the division
		            // value list when one exists.
		            var layer = entity.Database.Layers.FindLayer(branch.LayerID);
		            if(layer == null) {
			            data.Layer = "";
			            data.LayerGroups = "";
			            data.LayerCategory = "";
		            } else {
			            data.Layer = layer.Name;
			            data.LayerGroups = layer.GroupName;
						string kubunName = null;
			            if(entity.IsExternal) {
				            kubunName = ((ValleLia.Drawing.Document)entity.Database.ParentDatabase.Document).GetLayerKubunName(entity.ExternalID, branch.LayerID);
			            } else {
				            kubunName = ((ValleLia.Drawing.Document)entity.Database.Document).GetLayerKubunName(0, branch.LayerID);
			            }
			            const string kubunKey = "ChangeLayerDialog.Division";
			            var nameOfKubun = Application.ValueLists[kubunKey].get_NameOfValue(kubunName);
			            if(string.IsNullOrEmpty(nameOfKubun)) {
				            nameOfKubun = kubunName;
			            }
			            data.LayerCategory = nameOfKubun;
		            }

		            if(boardItem == null) {
			            data.BoardName = "[盤名称未設定]";
		            } else {
			            data.BoardName = boardItem.Name;
		            }

	                if(boardBasedEntity == null) {
		                data.Floor = entity.Database.FloorHeightSetting.CurrentFloorName;
	                } else {
		                data.Floor = boardBasedEntity.BaseFloorName;
	                }

		            // Circuit number is the main line name, the two-digit branch index and the
		            // branch number if any: main line M1 and a third branch numbered A give
		            // M1_03_A.
		            if(string.IsNullOrEmpty(branch.Number)) {
			            data.CircuitNumber = mainLineItem.Name + "_" + branchIndex.ToString("00");
		            } else {
						data.CircuitNumber = mainLineItem.Name + "_" + branchIndex.ToString("00") + "_" + branch.Number;
		            }

		            //出力品目の取得
		            var materialIDs = new List<string>();
		            // Materials are the branch material joined with its size, or 未設定 in brackets
		            // when both are empty, plus the Pipe value as a second material when it is
		            // set.
		            if(string.IsNullOrEmpty(branch.Material) && string.IsNullOrEmpty(branch.Size)) {
			            materialIDs.Add("[未設定]");
		            } else {
			            materialIDs.Add(branch.Material + branch.Size);
		            }

		            if(!string.IsNullOrEmpty(branch.Pipe)) {
			            materialIDs.Add(branch.Pipe);
		            }

		            //設定から条件抽出し、集計用のデータ作成
		            var isExtra = aggregateFile.IsElExtraLength;
		            var isCategorize = aggregateFile.ContainsItemKey("LengthCategorize");
		            // Lengths are requested per route, using the right-angle routing flag of the
		            // wire set.
		            var lengthList = Document.GetVirtualElectricWireLength(entity.ExternalID, branch, wires.RightAngleRouting);

		            // With one length per route, each route with a non-zero total gives rows for
		            // every material under that route's construction division, or 未設定 when
		            // unknown. Categorizing gives a plane, a section and, with extra length on, an
		            // extra row per material; otherwise one row with the total with or without
		            // extra. Two materials, three routes with one zero, categorizing and extra
		            // give 2 × 2 × 3 = 12 rows.
		            if(lengthList.Count == branch.Routes.Count) {
			            var index = 0;
			            while(index < lengthList.Count) {
			                // A near-zero route adds no rows, but the index still advances so
			                // lengths and routes stay paired.
			                if(!Calc.IsNearZero(lengthList[index].Total)) {
			                    string constructionName = null;
							    var division = entity.Database.ConstructDivisionSetting.Infos[branch.Routes[index].ConstructionID];
			                    if(division == null) {
				                    constructionName = "未設定";
			                    } else {
				                    constructionName = division.Name;
			                    }

								for(var i = 0; i < materialIDs.Count; ++i) {
									var copy = new Tools.AggregateDataElectric();
									copy.Copy(data);
									copy.ConstructDivision = constructionName;
									copy.WiringMaterial = materialIDs[i];
									if(isCategorize) {
										var copy2 = new Tools.AggregateDataElectric();
										copy2.Copy(copy);
										copy2.LengthCategorize = "平面";
										copy2.Value = lengthList[index].XY;
										result.Add(copy2);

										var copy3 = new Tools.AggregateDataElectric();
										copy3.Copy(copy);
										copy3.LengthCategorize = "断面";
										copy3.Value = lengthList[index].Z;
										result.Add(copy3);

										if(isExtra) {
											var copy4 = new Tools.AggregateDataElectric();
											copy4.Copy(copy);
											copy4.LengthCategorize = "余長";
											copy4.Value = lengthList[index].Extra;
											result.Add(copy4);
										}
									} else {
										if(isExtra) {
											copy.Value = lengthList[index].Total;
										} else {
											copy.Value = lengthList[index].TotalWithoutExtra;
										}
										result.Add(copy);
									}
								}
			                }
							++index;
			            }
		            } else if(lengthList.Count == 1 && !Calc.IsNearZero(lengthList.Total)) {
						// A single length that does not match the route count is booked once per
						// material under an unset construction division, split or totalled by the
						// same rules.
						for(var i = 0; i < materialIDs.Count; ++i) {
							var copy = new Tools.AggregateDataElectric();
							copy.Copy(data);
							copy.ConstructDivision = "未設定";
							copy.WiringMaterial = materialIDs[i];
							if(isCategorize) {
								var copy2 = new Tools.AggregateDataElectric();
								copy2.Copy(copy);
								copy2.LengthCategorize = "平面";
								copy2.Value = lengthList.XY;
								result.Add(copy2);

								var copy3 = new Tools.AggregateDataElectric();
								copy3.Copy(copy);
								copy3.LengthCategorize = "断面";
								copy3.Value = lengthList.Z;
								result.Add(copy3);

								if(isExtra) {
									var copy4 = new Tools.AggregateDataElectric();
									copy4.Copy(copy);
									copy4.LengthCategorize = "余長";
									copy4.Value = lengthList.Extra;
									result.Add(copy4);
								}
							} else {
								if(isExtra) {
									copy.Value = lengthList.Total;
								} else {
									copy.Value = lengthList.TotalWithoutExtra;
								}
								result.Add(copy);
							}
						}
		            }
	            }
            }

            var strArray = result.ToArray();

            GC.KeepAlive(this);
            return strArray;
        }

        /// <summary>
        /// 電気配線から属性を計上する
        /// </summary>
        /// <param name="arg">対象設定が込められたもの</param>
		/// <param name="aggregateFile"></param>
        /// <param name="entity">電気配線</param>
        /// <param name="entities">選択したデータ達</param>
        /// <param name="all">全てが対象ならtrue</param>
        /// <returns></returns>
        private Tools.AggregateData[] GetAggregateDataFrom(Tools.AggregateArg arg, Tools.AggregateFile aggregateFile, Entities.Facility.ElectricWireManagementInfos entity, Databases.DbEntities entities, bool all) {
            // Returns no rows for a null record or one with no wire records; unlike the main-line
            // overload, records from external drawings are processed here.
            if(entity == null) {
                return new Tools.AggregateData[0];
            }

	        var infos = entity.Get();
            if(infos.Count <= 0) {
                GC.KeepAlive(this);
                return new Tools.AggregateData[0];
            }

            var result = new List<Tools.AggregateData>();

            //配線単体データとして記録
            var data = new Tools.AggregateDataElectric();
			// The reused template row is handled as in the main-line overload, but grouped under
			// VirtualWire so wire rows stay apart from main-line rows.
			data.GroupKey = "VirtualWire";
            data.AssortGroup = Application.AggregateInfos.GetOnlyGroupName("Electric", "ElWire");
            data.ItemCategory = null;
            data.ElectricMaterial = "電気配線/電気配線";
            data.SizeElectric = null;

            foreach(Tools.ZoneCategory zone in zoneSetting) {
                data.set_ZoneProperty(zone.Name, Math.StringConvert.AddOutsideZoneName(zone.Name));
            }

            foreach(Tools.CustomPropertySetting cps in customPropertySettings) {
                if(cps.ContainsEntityType("Facility.ElectricWire.ElectricWire")) {
                    data.set_CustomProperty(cps.UniqueKey, "");
                }
            }

	        foreach(var r in infos) {
		        var layer = entity.Database.Layers.FindLayer(r.LayerID);
				// In selection mode a wire record counts only when its end entity exists and is in
				// this set.
				if(!all) {//選択時は終端の要素が選択されているものだけ
		            var end = FindEntity(entity.ExternalID, r.EndEntityID) as Entities.Facility.FacilityEntity;
		            if(end == null) {
			            continue;
		            }
		            if(!entities.Contains(end.ID)) {
						continue;
			        }
				}

	            // Angle routing defaults to the file's setting and is overridden by the first
	            // separator key, in dictionary order, that occurs in the layer name.
	            var isAngleRoute = aggregateFile.ElWireLengthType;
	            if(layer != null) {
					foreach(var sepString in aggregateFile.ElectricWireSepSetting.Keys) {
						if(layer.Name.Contains(sepString)) {
							isAngleRoute = aggregateFile.ElectricWireSepSetting[sepString];
							break;
						}
					}
		        }

		        if(layer != null) {
			        data.Layer = layer.Name;
			        data.LayerGroups = layer.GroupName;
			        string kubunName = null;
			        if(entity.IsExternal) {
				        kubunName = ((ValleLia.Drawing.Document)entity.Database.ParentDatabase.Document).GetLayerKubunName(entity.ExternalID, r.LayerID);
			        } else {
				        kubunName = ((ValleLia.Drawing.Document)entity.Database.Document).GetLayerKubunName(0, r.LayerID);
			        }
			        const string kubunKey = "ChangeLayerDialog.Division";
			        var nameOfKubun = Application.ValueLists[kubunKey].get_NameOfValue(kubunName);
			        if(string.IsNullOrEmpty(nameOfKubun)) {
				        nameOfKubun = kubunName;
			        }
			        data.LayerCategory = nameOfKubun;
		        } else {
			        data.Layer = "";
			        data.LayerGroups = "";
			        data.LayerCategory = "";
		        }

		        // Missing board names, floors and circuit numbers fall back to placeholders or to
		        // the current floor name; a circuit number of only white space counts as missing.
		        if(string.IsNullOrEmpty(r.ParentBoardName)) {
			        data.BoardName = "[盤名称未設定]";
		        } else {
			        data.BoardName = r.ParentBoardName;
		        }

		        if(string.IsNullOrEmpty(r.BaseFloorName)) {
			        data.Floor = entity.Database.FloorHeightSetting.CurrentFloorName;
		        } else {
			        data.Floor = r.BaseFloorName;
		        }

		        if(string.IsNullOrWhiteSpace(r.CircuitNumber)) {
			        data.CircuitNumber = "[回路番号未設定]";
		        } else {
			        data.CircuitNumber = r.CircuitNumber;
		        }

                //出力品目の取得
		        var materialIDs = new List<string>();
		        // Materials come from the article mark pattern's resolved material names, or the
		        // pattern's own name when none resolve; without a pattern a single material ID is
		        // resolved. A pattern of two IDs where only one resolves gives one name, and with
		        // nothing found the list holds 未設定 in brackets.
		        if(r.ArticleMarkID != 0) {
			        var pattern = entity.Database.ArticleMarkSetting.Infos[r.ArticleMarkID];
			        if(pattern != null) {
				        foreach(var materialID in pattern.MaterialIDs) {
					        var materialInfo = entity.Database.ArticleMarkSetting.GetWiringMaterialInfo(materialID);
					        if(materialInfo != null) {
						        materialIDs.Add(materialInfo.MaterialName);
					        }
				        }
						if(materialIDs.Count <= 0) {
							materialIDs.Add(pattern.Name);
						}
			        }
		        } else if(r.MaterialID != 0) {
			        var materialInfo = entity.Database.ArticleMarkSetting.GetWiringMaterialInfo(r.MaterialID);
			        if(materialInfo != null) {
				        materialIDs.Add(materialInfo.MaterialName);
			        }
		        }

		        if(materialIDs.Count <= 0) {
					materialIDs.Add("[未設定]");
				}

		        //設定から条件抽出し、集計用のデータ作成
                var isAngle = isAngleRoute == Tools.AggregateFile.LengthType.Angle;
		        var isExtra = aggregateFile.IsElExtraLength;
		        var isCategorize = aggregateFile.ContainsItemKey("LengthCategorize");
		        // Row generation follows the same route, categorize and extra-length rules as the
		        // main-line overload, with angle routing taken from the file or the layer.
		        var lengthList = Document.GetVirtualElectricWireLength(entity.ExternalID, r, isAngle);

                if(lengthList.Count == r.Routes.Count) {
	                var index = 0;
	                while(index < lengthList.Count) {
		                if(!Calc.IsNearZero(lengthList[index].Total)) {
			                string constructionName = null;
							var division = entity.Database.ConstructDivisionSetting.Infos[r.Routes[index].ConstructionID];
			                if(division == null) {
				                constructionName = "未設定";
			                } else {
				                constructionName = division.Name;
			                }

			                for(var i = 0; i < materialIDs.Count; ++i) {
				                var copy = new Tools.AggregateDataElectric();
				                copy.Copy(data);
				                copy.ConstructDivision = constructionName;
				                copy.WiringMaterial = materialIDs[i];
				                if(isCategorize) {
					                var copy2 = new Tools.AggregateDataElectric();
					                copy2.Copy(copy);
					                copy2.LengthCategorize = "平面";
					                copy2.Value = lengthList[index].XY;
					                result.Add(copy2);

					                var copy3 = new Tools.AggregateDataElectric();
					                copy3.Copy(copy);
					                copy3.LengthCategorize = "断面";
					                copy3.Value = lengthList[index].Z;
					                result.Add(copy3);

					                if(isExtra) {
						                var copy4 = new Tools.AggregateDataElectric();
						                copy4.Copy(copy);
						                copy4.LengthCategorize = "余長";
						                copy4.Value = lengthList[index].Extra;
						                result.Add(copy4);
					                }
				                } else {
					                if(isExtra) {
						                copy.Value = lengthList[index].Total;
					                } else {
						                copy.Value = lengthList[index].TotalWithoutExtra;
					                }
					                result.Add(copy);
				                }
			                }
		                }
		                ++index;
	                }
                } else if(lengthList.Count == 1 && !Calc.IsNearZero(lengthList.Total)) {
	                for(var i = 0; i < materialIDs.Count; ++i) {
		                var copy = new Tools.AggregateDataElectric();
		                copy.Copy(data);
		                copy.ConstructDivision = "未設定";
		                copy.WiringMaterial = materialIDs[i];
		                if(isCategorize) {
			                var copy2 = new Tools.AggregateDataElectric();
			                copy2.Copy(copy);
			                copy2.LengthCategorize = "平面";
			                copy2.Value = lengthList.XY;
			                result.Add(copy2);

			                var copy3 = new Tools.AggregateDataElectric();
			                copy3.Copy(copy);
			                copy3.LengthCategorize = "断面";
			                copy3.Value = lengthList.Z;
			                result.Add(copy3);

			                if(isExtra) {
				                var copy4 = new Tools.AggregateDataElectric();
				                copy4.Copy(copy);
				                copy4.LengthCategorize = "余長";
				                copy4.Value = lengthList.Extra;
				                result.Add(copy4);
			                }
		                } else {
			                if(isExtra) {
				                copy.Value = lengthList.Total;
			                } else {
				                copy.Value = lengthList.TotalWithoutExtra;
			                }
			                result.Add(copy);
		                }
	                }
                }
            }

            var strArray = result.ToArray();

            GC.KeepAlive(this);
            return strArray;
        }

        /// <summary>
        /// テンプレートにあるグループ列(**GROUPn)のレベル一覧を取得
        /// </summary>
        /// <param name="excel"></param>
        /// <returns></returns>
        private List<int> GetGroupIndexList(ValleLia.Forms.Controls.ExcelReportCtrl excel) {
            var result = new List<int>();
            // Collects n from template variables named **GROUPn: **GROUP2 gives 2 once the
            // 7-character prefix is removed, while plain **GROUP is excluded by the length check.
            // The levels come back distinct and sorted ascending.
            foreach(var varName in excel.GetPageVarNames()) {
                if(varName.StartsWith("**GROUP") && varName.Length > 7) {
                    var lv = StringConvert.ToInt32(varName.Remove(0, 7));
                    if(!result.Contains(lv)) {
                        result.Add(lv);
                    }
                }
            }

            if(result.Count > 0) {
                result.Sort();
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// 該当しなかった場合は、該当するグループの１つ前のインデックスを出力する
        /// </summary>
        /// <param name="level"></param>
        /// <param name="groupIndexList"></param>
        /// <returns></returns>
        private int GetPreviousGroupIndex(int level, List<int> groupIndexList) {
            // Needs a non-empty list sorted in ascending order. With [1, 3, 5], level 0 gives 1,
            // level 7 gives 5, and level 4 gives 3, the entry just before the first larger one.
            if(groupIndexList[0] >= level) {
                GC.KeepAlive(this);
                return groupIndexList[0];
            }

            if(groupIndexList[groupIndexList.Count - 1] <= level) {
                GC.KeepAlive(this);
                return groupIndexList[groupIndexList.Count - 1];
            }

            for(var i = 0; i < groupIndexList.Count; ++i) {
                if(groupIndexList[i] > level && i - 1 >= 0) {
                    GC.KeepAlive(this);
                    return groupIndexList[i - 1];
                }
            }

            GC.KeepAlive(this);
            return 0;
        }
    }
}
