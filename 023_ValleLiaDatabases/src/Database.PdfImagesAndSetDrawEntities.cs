using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Resources;
using System.Threading.Tasks;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Databases
{
    public partial class Database
    {
        #region メソッド
        /// <summary>
        /// Returns true only when a fire-compartment entity appears among the added, backed-up or
        /// removed entities. Only then are the draw and shading updates forced. A null or empty
        /// backup, or the check mode being off, returns false without forcing anything.
        /// </summary>
        bool SetUpdateEntityFireCompartment(BackupDbEntities backupEntities)
        {
            //更新前と更新後にの防火区画の変化があるかチェックし、変化がある場合は図面を強制的に更新します。
            //変化がない場合は、日照計算等の更新を防止します。
            if (backupEntities != null && !backupEntities.Empty)
            {
                // With the check mode off, no forced redraw happens even if compartments changed.
                if (CheckModeSetting.IsFireCompartmentCheckMode() == false)
                    return false;

                bool update = false;

                //更新後の所属変化をチェック
                foreach (DbEntity entity in backupEntities.AddEntities)
                {
                    if (entity.IsFireCompartment())
                    {
                        update = true;
                        break;
                    }
                }
                if (update == false)
                {
                    //更新前の所属変化をチェック
                    foreach (DbEntity entity in backupEntities.BackupEntities)
                    {
                        if (entity.IsFireCompartment())
                        {
                            update = true;
                            break;
                        }
                    }

                    if (update == false)
                    {
                        //削除のチェック
                        foreach (DbEntity entity in backupEntities.RemoveEntities)
                        {
                            if (entity.IsFireCompartment())
                            {
                                update = true;
                                break;
                            }
                        }

                        if (update == false)
                            return false;
                    }
                }
                SetUpdateDrawEntity();
                SetUpdateShadingEntity();
                return update;
            }
            return false;
        }

        public void SetUpdateEntityFireCompartment()
        {
            //更新前と更新後にの防火区画の変化があるかチェックし、変化がある場合は図面を強制的に更新します。
            //変化がない場合は、日照計算等の更新を防止します。
            SetUpdateEntityFireCompartment(backupEntities);
        }

        public void AddPDFDocument(string pdfID, PDFDocument pdfDocument)
        {
            //既存のドキュメントを参照するのではなく、テンポラリフォルダにファイルを作るという重い処理をしている。
            //これは、保存日時と文字列でキャッシュしているためである。
            if (pdfDocument != null && string.IsNullOrEmpty(pdfID) == false)
            {
                if (pdfDocuments == null)
                    pdfDocuments = new PDFDocuments();
                else
                {
                    if (pdfDocuments.Contains(pdfID))
                        return;// 追加しない。
                }

                // The folder may have been deleted while the path is still held, so it is
                // recreated under the same name to keep previously computed paths valid.
                if (string.IsNullOrEmpty(pdfDocumentsTemporaryFolder))
                    pdfDocumentsTemporaryFolder = Application.Temporary.CreateFolder();
                else
                {
                    if (Directory.Exists(pdfDocumentsTemporaryFolder) == false)
                        Directory.CreateDirectory(pdfDocumentsTemporaryFolder);
                }

                string ext = ".pdf";
                // The file name is the id itself, so the id must be a valid file name, and a
                // second document with the same id would overwrite the file. The Contains check
                // above prevents that.
                string filePath = pdfDocumentsTemporaryFolder + @"\" + pdfID + ext;
                pdfDocument.Write(filePath);//ストリームで保存されているはずなので一応書き出しておく

                // 一時ファイルから読み込む。
                PDFDocument pdf = new PDFDocument();
                // The registered document is the copy reopened from the temporary file, not the
                // caller's instance, so later changes to the caller's object are not seen.
                pdf.Open(filePath, pdfDocument.Password);

                pdfDocuments.Add(pdfID, pdf);
                temporaryIDs.AddPDFDocument(pdfID, pdf);
            }
        }

        public PDFDocument GetPDFDocument(string pdfID)
        {
            if ((pdfDocuments == null) || string.IsNullOrEmpty(pdfID))
                return null;

            return pdfDocuments[pdfID];
        }

        public void AddTemporaryPDFDocument(PDFDocuments pdfDocumenta)
        {
            if (pdfDocuments == null)
                pdfDocuments = new PDFDocuments();
            if (string.IsNullOrEmpty(pdfDocumentsTemporaryFolder))
                pdfDocumentsTemporaryFolder = Application.Temporary.CreateFolder();
            else
            {
                if (Directory.Exists(pdfDocumentsTemporaryFolder) == false)
                    Directory.CreateDirectory(pdfDocumentsTemporaryFolder);
            }

            pdfDocuments.Add(pdfDocumenta);
        }

        public string AddEmbeddedImageInfo(string baseFilePath, string newID)
        {
            if (string.IsNullOrEmpty(baseFilePath))
                return null;

            EmbeddedImageInfo embeddedImageInfo = new EmbeddedImageInfo();
            if (embeddedImageInfo.Set(baseFilePath) == false)
                return null;

            if (embeddedImagesInfo == null)
                embeddedImagesInfo = new EmbeddedImagesInfo();
            else
            {
                // Identical image info is deduplicated, and the existing GUID is returned. In that
                // case newID is ignored even if the caller supplied one.
                if (embeddedImagesInfo.Contains(embeddedImageInfo))
                    return embeddedImagesInfo.GetGUID(embeddedImageInfo);// 追加しない。
            }
            if (string.IsNullOrEmpty(embeddedImagesInfoTemporaryFolder))
                embeddedImagesInfoTemporaryFolder = Application.Temporary.CreateFolder();
            else
            {
                if (Directory.Exists(embeddedImagesInfoTemporaryFolder) == false)
                    Directory.CreateDirectory(embeddedImagesInfoTemporaryFolder);
            }

            // With no id given, the collection assigns the GUID, and it is read back after Add
            // because it does not exist before then.
            if (string.IsNullOrEmpty(newID))
            {
                embeddedImagesInfo.Add(embeddedImageInfo, baseFilePath, embeddedImagesInfoTemporaryFolder);
                newID = embeddedImagesInfo.GetGUID(embeddedImageInfo);
                temporaryIDs.AddEmbeddedImageInfo(newID, embeddedImageInfo);
            }
            else
            {
                embeddedImagesInfo.Add(embeddedImageInfo, baseFilePath, embeddedImagesInfoTemporaryFolder, newID);
                temporaryIDs.AddEmbeddedImageInfo(newID, embeddedImageInfo);
            }

            return newID;
        }

        public string AddEmbeddedImageInfo(string baseFilePath)
        {
            return AddEmbeddedImageInfo(baseFilePath, null);
        }

        public bool ReleaseEmbeddedImageInfo(string imageID, string newFilePath)
        {
            if ((embeddedImagesInfo == null) || string.IsNullOrEmpty(imageID))
                return false;

            if (Directory.Exists(embeddedImagesInfoTemporaryFolder) == false)
                return false;

            EmbeddedImageInfo embeddedImageInfo = embeddedImagesInfo[imageID];
            if (embeddedImageInfo == null)
                return false;

            // This path must match the one built in GetEmbeddedImagePath: the temporary folder,
            // then the GUID, then the extension.
            string oldFilePath = embeddedImagesInfoTemporaryFolder + @"\" + embeddedImagesInfo.GetGUID(embeddedImageInfo) + embeddedImageInfo.Extension;
            try
            {
                // Overwrites newFilePath if it exists. Any failure here is reported as false
                // rather than thrown.
                File.Copy(oldFilePath, newFilePath, true);
            }
            catch (Exception)// 障害ではないので、制御に使用しない。
            {
                return false;
            }

            return true;
        }

        public EmbeddedImageInfo GetEmbeddedImageInfo(string imageID)
        {
            if ((embeddedImagesInfo == null) || string.IsNullOrEmpty(imageID))
                return null;

            return embeddedImagesInfo[imageID];
        }

        public void AddTemporaryEmbeddedImageInfo(EmbeddedImagesInfo embeddedImagesInfo)
        {
            if (this.embeddedImagesInfo == null)
                this.embeddedImagesInfo = new EmbeddedImagesInfo();
            if (string.IsNullOrEmpty(embeddedImagesInfoTemporaryFolder))
                embeddedImagesInfoTemporaryFolder = Application.Temporary.CreateFolder();
            else
            {
                if (Directory.Exists(embeddedImagesInfoTemporaryFolder) == false)
                    Directory.CreateDirectory(embeddedImagesInfoTemporaryFolder);
            }

            this.embeddedImagesInfo.Add(embeddedImagesInfo);
        }

        public string GetEmbeddedImagePath(string imageID)
        {
            // Returns an empty string, not null, when the image or folder is unavailable, so
            // callers should test with IsNullOrEmpty.
            if ((embeddedImagesInfo == null) || string.IsNullOrEmpty(imageID))
                return "";

            if (Directory.Exists(embeddedImagesInfoTemporaryFolder) == false)
                return "";

            EmbeddedImageInfo embeddedImageInfo = embeddedImagesInfo[imageID];
            if (embeddedImageInfo == null)
                return "";

            return embeddedImagesInfoTemporaryFolder + @"\" + embeddedImagesInfo.GetGUID(embeddedImageInfo) + embeddedImageInfo.Extension;
        }

        public void RemoveAutoHiddenEntity(Viewport viewport, uint externalID, UInt32Collection layerIDs)
        {
            //entityはsetし忘れた場合簡単に気づくため、エクセプションを出しません
            //参照の数だけ繰り返すのは無駄になる可能性があるので、全参照調べたりしない

            //layerIDsがnullは、すべての外部参照ID
            //layerIDsがnullではなく、0個も、すべての外部参照ID

            if (externalID == 0)
            {
                foreach (DbEntity entity in entities.Values)
                {
                    if (entity.LayerID != 0)
                    {
                        if ((layerIDs == null) || (layerIDs.Count == 0) || (layerIDs.Contains(entity.LayerID)))
                        {
                            uint entityID = entity.id;
                            viewport.RemoveAutoHiddenEntity(entity.ExternalID, entityID);
                        }
                    }
                }
            }
            else
            {
                ExternalReferenceDatabases.Item external = externalReferenceDatabases.Find(externalID);
                if (external != null)
                {
                    foreach (DbEntity entity in external.Database.entities.Values)
                    {
                        if (entity.LayerID != 0)
                        {
                            if ((layerIDs == null) || (layerIDs.Count == 0) || (layerIDs.Contains(entity.LayerID)))
                            {
                                uint entityID = entity.id;
                                viewport.RemoveAutoHiddenEntity(entity.ExternalID, entityID);
                            }
                        }
                    }
                }
            }
        }

        public void RemoveAutoHiddenEntity(DbEntity entity)
        {
            //entityはsetし忘れた場合簡単に気づくため、エクセプションを出しません
            //参照の数だけ繰り返すのは無駄になる可能性があるので、全参照調べたりしない

            foreach (Viewport viewport in viewports.Values)
            {
                // Only viewports with automatic hidden-line removal keep hidden-entity lists.
                if (viewport.AutoHiddenLine == false)
                    continue;

                uint entityID = entity.id;
                viewport.RemoveAutoHiddenEntity(entity.ExternalID, entityID);
            }
        }

        public void UpdateExternalFloorHeightSetting(uint externalID)
        {
            ExternalReferenceDatabases.Item external = externalReferenceDatabases.Find(externalID);
            if (external != null)
            {
                // Copy replaces the whole setting, so ExternalOffset must be set afterwards or it
                // would be overwritten by the host's value.
                external.Database.floorHeightSetting.Copy(floorHeightSetting);
                external.Database.floorHeightSetting.ExternalOffset = external.SettingItem.BasePoint.Z;
            }
        }

        public void UpdateExternalFloorHeightSetting()
        {
            foreach (ExternalReferenceDatabases.Item external in externalReferenceDatabases)
            {
                FloorHeightSetting id = floorHeightSetting;
                external.Database.floorHeightSetting.Copy(id);
                external.Database.floorHeightSetting.ExternalOffset = external.SettingItem.BasePoint.Z;
            }
        }

        public Colors GetPrintColors()
        {
            Colors colors = new Colors();
            // 明るさの値
            int brightness = DrawingSettings.GetInt32("ColorSettings.PrintBrightness", 0);
            Colors getColor = Application.Colors.Clone(brightness);
            return getColor;
        }

        public double GetPrintMono()
        {
            // 印刷時の合成濃度の値
            double alpha = DrawingSettings.GetDouble("PrintSetting.Alpha.Mono", 10.0);
            return alpha;
        }

        public double GetPrintColor()
        {
            // 印刷時の合成濃度の値
            double alpha = DrawingSettings.GetDouble("PrintSetting.Alpha.Color", 20.0);
            return alpha;
        }

        public void SetCannotReferenceFileInfos()
        {
            //外部参照設定から
            foreach (ExternalReferenceSetting.Item item in externalReferenceSetting)
            {
                // This matches the exact message text. If the wording of that error changes, the
                // item is no longer reported.
                if (item.ErrorMessage == "ロードできませんでした")
                {
                    CannotReferenceFileInfo ni = new CannotReferenceFileInfo(item.FileName, "", "外部参照の設定");
                    cannotReferenceFileInfos.Add(ni);
                }
            }

            //プロパティ参照
            ExternalPropertySetting[] settings = externalPropertySettings.GetSettings(document);
            int i = 0;
            for (; i < settings.Length; i = i + 1)
            {
                ExternalPropertySetting etpi = settings[i];
                if ((etpi.IsFile) && (etpi.IsError))
                {
                    CannotReferenceFileInfo ni = new CannotReferenceFileInfo(etpi.Path, "", "プロパティの参照");
                    cannotReferenceFileInfos.Add(ni);
                }

            }

            //図枠
            string fileName = frameExternalReferenceSetting.FileName;
            // A frame is reported when a file name is set but no frame database was loaded.
            if ((string.IsNullOrEmpty(fileName) == false) && (frameExternalReferenceDatabase == null))
            {
                CannotReferenceFileInfo ni = new CannotReferenceFileInfo(fileName, "", "図枠");
                cannotReferenceFileInfos.Add(ni);
            }

            //部屋諸元
            foreach (RoomSpecificationSetting setting in roomSpecificationSettings)
            {
                if (string.IsNullOrEmpty(setting.ReferenceFileName) == false)
                {
                    if (roomSpecificationData[setting.Classification] == null)
                    {
                        string command = "部屋諸元";
                        string referrerFile = "";
                        CannotReferenceFileInfo nn = new CannotReferenceFileInfo(setting.ReferenceFileName, referrerFile, command);
                        cannotReferenceFileInfos.Add(nn);
                    }
                }
            }

        }

        public void ShowErrorMessageOfCannotReferenceFile()
        {
            List<string> referrerFiles = new List<string>();
            foreach (CannotReferenceFileInfo info in cannotReferenceFileInfos)
            {
                // Groups the messages by referrer file. An empty referrer, meaning the top-level
                // drawing, sorts first, so its message appears before those of nested files.
                if (referrerFiles.Contains(info.ReferrerFile) == false)
                {
                    referrerFiles.Add(info.ReferrerFile);
                }
            }
            referrerFiles.Sort();
            foreach (string referrerFile in referrerFiles)
            {
                System.Collections.Specialized.StringCollection strings = new System.Collections.Specialized.StringCollection();
                foreach (CannotReferenceFileInfo info in cannotReferenceFileInfos)
                {
                    if (info.ReferrerFile != referrerFile)
                        continue;

                    string path = info.FileName;
                    // Entries under a named referrer are indented to show nesting. Duplicate lines
                    // within one group are dropped.
                    if (string.IsNullOrEmpty(info.ReferrerFile) == false)
                    {
                        path = "    " + path;
                    }
                    if (string.IsNullOrEmpty(info.Command) == false)
                    {
                        path = path + " " + "(" + info.Command + ")";
                    }
                    if (strings.Contains(path) == false)
                    {
                        strings.Add(path);
                    }
                }
                if (strings.Count > 0)
                {
                    if (string.IsNullOrEmpty(referrerFile))
                    {
                        strings.Insert(0, "\n" + "以下のファイルが参照できませんでした。");
                    }
                    else
                    {
                        strings.Insert(0, "\n" + $"{referrerFile}から参照されている以下のファイルが参照できませんでした。");
                    }
                    Application.Message.Error(strings);
                }
            }
            // The list is cleared after reporting, so each failure is shown once and must be
            // collected again with SetCannotReferenceFileInfos.
            cannotReferenceFileInfos.Clear();
        }

        public Database[] GetDatabaseArray()
        {
            // Index 0 is always this database, and the external databases follow in enumeration
            // order.
            Database[] databases = new Database[externalReferenceDatabases.Count + 1];
            databases[0] = this;
            int i = 1;
            foreach (ExternalReferenceDatabases.Item external in externalReferenceDatabases)
            {
                databases[i] = external.Database;
                i = i + 1;
            }
            return databases;
        }

        public static bool IsNormalEntityID(uint id)
        {
            //整数オーバーフローの原理を使用しています
            return (id - MinEntityID) <= (Int32.MaxValue - MinEntityID);
        }
        #endregion

        #region イベントインタフェース (トランザクション処理)



        #region ドキュメントGUIDのバージョン管理
        public void GenerateDocumentGUID()
        {
            documentGUID = GUID.NewID;
            documentRevisionGUID = GUID.NewID;
        }
        #endregion

        #region Viewsから（再構成：Layout、Viewport）
        protected void SetDrawEntitiesToLayout(Layout layout)
        {
            UpdateDrawLayer(layout, true);

            // Two passes ensure that entities with FixColor 0 are added before fixed-colour ones,
            // so the fixed-colour entities are drawn last.
            foreach (DbEntity entity in entities.Values)
            {
                if (entity.FixColor == 0)
                {
                    SetDrawEntityToLayout(layout, entity);
                }
            }

            foreach (DbEntity entity in entities.Values)
            {
                if (entity.FixColor != 0)
                {
                    SetDrawEntityToLayout(layout, entity);
                }
            }

            // 外部参照の図枠
            // 図枠
            if (frameExternalReferenceDatabase != null)
            {
                uint layoutID = layout.ID;
                // Only layouts that have a frame mapping get external entities. An empty result
                // clears any previous frame.
                if (frameExternalReferenceSetting.ReferenceLayouts.ContainsKey(layoutID))
                {
                    uint id = layout.ID;
                    uint externalLayoutID = frameExternalReferenceSetting.ReferenceLayouts[id].ID;
                
                    // Layoutは図枠を除いて外部参照を持たないので決め打ち。
                    DrawEntities drawEntities = frameExternalReferenceDatabase.CreateExternalDrawEntities(CreateDrawEntityMode.Create, layout, externalLayoutID);
                    if (drawEntities.Count > 0)
                    {
                        layout.SetExternalDrawEntities(drawEntities, frameExternalReferenceDatabase.patterns, externalLayoutID);// 外部参照データベースが所有しているpatternsをlayoutに渡す。
                    }
                    else
                    {
                        layout.SetExternalDrawEntities(null, null, 0);
                    }
                }
            }
        }

        protected void SetDrawEntitiesToLayoutForParallel(Layout layout, bool updateDrawLayer, bool recycle)
        {
            if (updateDrawLayer)
                UpdateDrawLayer(layout, true);

            AddDrawLayer(layout);

            // When recycling, each existing draw entity is moved into its DbEntity's
            // ParallelBuffer before DeleteAll, so the worker can reuse it. Removing it first keeps
            // DeleteAll from destroying the objects that are being handed over.
            if (recycle)
            {
                foreach (DbEntity entity in entities.Values)
                {
                    uint entityID = entity.id;
                    entity.ParallelBuffer = layout.DrawEntities.Remove(entityID);
                }
                layout.DrawEntities.DeleteAll();
            }

            layout.CreateDrawEntityMode = CreateDrawEntityMode.Create;

            Action<DbEntity> setDrawEntity = new ParallelProcessing.SetDrawEntityOfLayout(this, layout, true).SetDrawEntity;

            // FindBackupEntityMode and the BeginParallel/Start pair must be undone even if a
            // worker throws, which is why they are reset in finally in reverse order.
            FindBackupEntityMode = true;

            Application.PropertyInfos.BeginParallel();
            Application.ParallelProcessing.Start();
            try
            {
                ParallelLoopResult result = Parallel.ForEach(entities.Values, setDrawEntity);
            }
            finally
            {
                FindBackupEntityMode = false;
                Application.ParallelProcessing.End();
                Application.PropertyInfos.EndParallel();
            }

            // Results are merged on a single thread in two passes so that entities with FixColor 0
            // are added before fixed-colour ones, the same order the sequential
            // SetDrawEntitiesToLayout uses. Adding them inside Parallel.ForEach would give an
            // unpredictable order.
            foreach (DbEntity entity in entities.Values)
            {
                // Entities that the parallel pass skipped, or whose recycled object was not
                // reused, leave no DrawEntity here and are not added. Only a DrawEntity buffer is
                // consumed and cleared, so the second loop sees just the fixed-colour entries.
                if (entity.ParallelBuffer is DrawEntity drawEntity2)
                {
                    if (entity.FixColor == 0)
                    {
                        layout.DrawEntities.Add(drawEntity2);
                        entity.ParallelBuffer = null;
                    }
                }
            }

            foreach (DbEntity entity in entities.Values)
            {
                if (entity.ParallelBuffer is DrawEntity drawEntity2)
                {
                    if (entity.FixColor != 0)
                    {
                        layout.DrawEntities.Add(drawEntity2);
                        entity.ParallelBuffer = null;
                    }
                }
            }

            // 外部参照の図枠
            // （ページより後で作る。ページの破棄により、外部参照も破棄されるので、ページ生成後に並列で追加する方法がない）
            // 図枠
            if (frameExternalReferenceDatabase != null)
            {
                uint layoutID = layout.ID;
                // The frame is skipped when recycling. As the comment below says, it is created
                // after the page, and a recycled layout keeps its existing external entities.
                if (frameExternalReferenceSetting.ReferenceLayouts.ContainsKey(layoutID) && !recycle)
                {
                    uint id = layout.ID;
                    uint externalLayoutID = frameExternalReferenceSetting.ReferenceLayouts[id].ID;
                    // Layoutは図枠を除いて外部参照を持たないので決め打ち。
                    DrawEntities drawEntities = frameExternalReferenceDatabase.CreateExternalDrawEntitiesForParallel(layout, externalLayoutID);
                    if (drawEntities.Count > 0)
                    {
                        layout.SetExternalDrawEntities(drawEntities, frameExternalReferenceDatabase.patterns, externalLayoutID);// 外部参照データベースが所有しているpatternsをlayoutに渡す。
                    }
                    else
                    {
                        layout.SetExternalDrawEntities(null, null, 0);
                    }
                }
            }
        }

        protected void SetDrawEntitiesToViewport(Viewport viewport, bool progress)
        {
            // Base lines for this viewport are dropped here because they are rebuilt when they are
            // created again.
            archiBaseLineLists.Remove(viewport.ID);// 追加系は作成時に追加するので、ここでは削除のみ行う。

            UpdateDrawLayer(viewport, true);

            foreach (DbEntity entity in entities.Values)
            {
                if (entity.FixColor == 0)
                {
                    SetDrawEntityToViewport(viewport, entity);
                    // The progress bar advances once for each entity, so its range must have been
                    // set from the entity count.
                    if (progress)
                        Application.ProgressBar.PerformStep();
                }
            }

            foreach (DbEntity entity in entities.Values)
            {
                if (entity.FixColor != 0)
                {
                    SetDrawEntityToViewport(viewport, entity);
                    if (progress)
                        Application.ProgressBar.PerformStep();
                }
            }

            // 外部参照
            foreach (ExternalReferenceDatabases.Item external in externalReferenceDatabases)
            {
                DrawEntities entities = external.Database.CreateExternalDrawEntities(CreateDrawEntityMode.Create, viewport, external.SettingItem, progress, null);
                if (entities.Count > 0)
                {
                    PatternsEx patterns = external.Database.patterns;// 外部参照データベースが所有しているpatternsをviewportに渡す。
                    viewport.AddExternalDrawEntities(external.SettingItem, entities, patterns);
                }
            }

        }

        protected void SetDrawEntitiesToViewportForParallel(Viewport viewport, bool updateDrawLayer, bool recycle, bool progress)
        {
            archiBaseLineLists.Remove(viewport.ID);// 追加系は作成時に追加するので、ここでは削除のみ行う。

            if (updateDrawLayer)
                UpdateDrawLayer(viewport, true);

            AddDrawLayer(viewport);

            if (recycle)
            {
                foreach (DbEntity entity in entities.Values)
                {
                    uint entityID = entity.id;
                    entity.ParallelBuffer = viewport.DrawEntities.Remove(entityID);
                }
                viewport.DrawEntities.DeleteAll();
            }

            viewport.CreateDrawEntityMode = CreateDrawEntityMode.Create;

            Action<DbEntity> setDrawEntity = new ParallelProcessing.SetDrawEntityOfViewport(this, viewport, progress, true).SetDrawEntity;

            FindBackupEntityMode = true;

            Application.PropertyInfos.BeginParallel();
            Application.ParallelProcessing.Start();
            try
            {
                ParallelLoopResult result = Parallel.ForEach(entities.Values, setDrawEntity);
            }
            finally
            {
                FindBackupEntityMode = false;
                Application.ParallelProcessing.End();
                Application.PropertyInfos.EndParallel();
            }

            foreach (DbEntity entity in entities.Values)
            {
                if (entity.ParallelBuffer is DrawEntity drawEntity2)
                {
                    if (entity.FixColor == 0)
                    {
                        viewport.DrawEntities.Add(drawEntity2);
                        entity.ParallelBuffer = null;
                    }
                }
            }

            foreach (DbEntity entity in entities.Values)
            {
                if (entity.ParallelBuffer is DrawEntity drawEntity2)
                {
                    if (entity.FixColor != 0)
                    {
                        viewport.DrawEntities.Add(drawEntity2);
                        entity.ParallelBuffer = null;
                    }
                }
            }

            // Each external database is rebuilt against the draw entities that the viewport
            // already holds for it when recycling. An empty result removes the old set so that no
            // stale entities are kept, and a final sort restores the order of the reference
            // settings.
            foreach (ExternalReferenceDatabases.Item external in externalReferenceDatabases)
            {
                DrawEntities recycleEntities = null;
                if (recycle)
                {
                    uint externalID = external.Database.externalID;
                    recycleEntities = viewport.GetExternalDrawEntities(externalID);
                }

                DrawEntities entities = external.Database.CreateExternalDrawEntitiesForParallel(viewport, external.SettingItem, progress, recycleEntities);
                if (entities.Count > 0)
                {
                    PatternsEx patterns = external.Database.patterns;// 外部参照データベースが所有しているpatternsをviewportに渡す。
                    viewport.AddExternalDrawEntities(external.SettingItem, entities, patterns);
                }
                else
                {
                    viewport.RemoveExternalDrawEntities(external.SettingItem.ID);
                }
            }
            viewport.SortExternalDrawEntities(externalReferenceSetting);
        }
        #endregion
        #endregion
    }
}
