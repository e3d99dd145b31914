/*
 * Connects the host UI to the command system, the worksharing lock and the external reference
 * databases. Command ids are queued in commandQueue and dispatched one at a time through
 * OnCommand, which passes each id to the main form with the active child form. Keyed objects in
 * commandParameters are read back by commands through GetCommandParam or TryGetCommandParam. The
 * ForExternal methods and ImportExternal build a command from an id string, keep it on
 * innerCommands while it runs against a given database, pop it, and then purge that database. The
 * other members route fix colors, layer names, visibility tests, captures and view moves to the
 * database, the ribbon and the child forms.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows.Forms;
using ValleLia;
using ValleLia.Commands;
using ValleLia.CommandParameters;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web;
using ValleLia.Web.CloudStorage;
using SpreadsheetGear.Windows.Forms;
using Layout = ValleLia.Drawing.Layout;
using Viewport = ValleLia.Drawing.Viewport;

namespace ValleLia
{
    public partial class Document : Databases.Document
    {
        /// <summary>
        /// Moves the shading view by a pixel drag. It acts only when the shading position setting
        /// is on, walk mode is active and the viewport bar is not in an orbit start.
        /// </summary>
        public override void MoveShadingPosition(DrawingPanel drawingPanel, System.Drawing.Point vector)
        {
            if (Application.StaticSettings.ShowShadingPosition == true && ShadingWalkMode == true && !ViewportBarIsOrbitStart(drawingPanel))
            {
                // Each missing object (shading document, layout or current viewport) ends the call
                // silently and leaves the view as it was.
                if (database.ShadingDocument == null)
                {
                    return;
                }

                Layout layout = database.Layouts[drawingPanel.LayoutID];
                if (layout == null)
                {
                    return;
                }

                Viewport viewport = database.Viewports[layout.CurrentViewportID];
                if (viewport == null)
                {
                    return;
                }

                // Screen Y grows downward, so Y is negated to point the drag upward in drawing
                // space. For example, a drag of (10, 4) pixels becomes (10, -4, 0).
                ValleLia.Math.Point vectorMove = new ValleLia.Math.Point(vector.X, -vector.Y, 0.0);
                // Pixels are scaled to drawing units first, then transformed to the model and
                // divided by the viewport scale. At a panel scale of 2, the vector (10, -4, 0)
                // becomes (5, -2, 0) before the model transform.
                vectorMove /= (double)drawingPanel.Scale;
                vectorMove *= viewport.ToModelMatrix;
                vectorMove /= viewport.Scale;
                ValleLia.Math.Point drawingPlaneNormal = viewport.DrawingPlaneNormal;
                ValleLia.Math.Point normal = viewport.Normal;
                // When the drawing plane is tilted against the view direction, the move is passed
                // through Plane.Project with the drawing-plane normal. Without this step the drag
                // would leave the drawing plane.
                if (!drawingPlaneNormal.IsNear(normal))
                {
                    ValleLia.Math.Point drawingPlaneOriginPoint = viewport.Normal;
                    vectorMove = Math.Plane.Project(ValleLia.Math.Point.Empty, drawingPlaneNormal, vectorMove, drawingPlaneOriginPoint);
                }

                // The view is read, shifted by the single-precision move, written back with
                // SetView(view, false), and then the shading panel is redrawn with Update.
                ShadingView view = database.ShadingDocument.View;
                ValleLia.Math.PointF vectorMoveF = (ValleLia.Math.PointF)vectorMove;
                view.Position += vectorMoveF;
                database.ShadingDocument.ShadingPanel.SetView(view, false);
                database.ShadingDocument.ShadingPanel.Update();
            }
        }

        /// <summary>
        /// Each open child form rebuilds its own title. No title text is built here.
        /// </summary>
        public override void UpdateTitle()
        {
            foreach (ChildForm childForm in childForms)
            {
                childForm.UpdateTitle();
            }
        }

        /// <summary>
        /// Every dispatch in this class goes through this method, including the queued commands.
        /// The id is handed to the main form together with the child form that is active at that
        /// moment.
        /// </summary>
        public override void OnCommand(string id)
        {
            mainForm.OnCommand(id, activeChildForm);
        }

        /// <summary>
        /// Queues all ids, turns queued execution on and starts only the first one. The remaining
        /// ids stay in commandQueue.
        /// </summary>
        public override void OnContinuousCommand(IEnumerable<string> ids)
        {
            // A null sequence returns before the execution flag is touched.
            if (ids == null)
            {
                return;
            }

            foreach (string id in ids)
            {
                commandQueue.Enqueue(id);
            }

            // The flag is set even when the sequence was empty. In that case nothing is
            // dispatched, because the queue may hold no ids.
            isQueuedCommandExecutionEnabled = true;
            if (commandQueue.Count > 0)
            {
                OnCommand(commandQueue.Dequeue());
            }
        }

        /// <summary>
        /// Chooses the command id that the Escape key should run.
        /// </summary>
        public override string GetEscapeKeyCommand()
        {
            // While a module is being edited, Escape ends module editing only if the property
            // command is active and nothing is selected. Any other state falls through to an
            // ordinary cancel.
            if (database.EditingModule == true)
            {
                PropertyCommand propertyCommand = this.propertyCommand;
                if (activeCommand == propertyCommand && propertyCommand.SelectEntity.TotalCount == 0)
                {
                    return "Cmd.Common.ModuleEdit.End";
                }
            }

            return "Cmd.Operation.Cancel";
        }

        /// <summary>
        /// Only appends the command to idleCommand. Nothing is dispatched here.
        /// </summary>
        public override void AddIdleCommand(string command)
        {
            idleCommand.Add(command);
        }

        /// <summary>
        /// Queues one id without starting anything. StartContinuousCommand or OnContinuousCommand
        /// must still be called to dispatch it. A null id is ignored.
        /// </summary>
        public override void AddContinuousCommand(string id)
        {
            if (id == null)
            {
                return;
            }

            commandQueue.Enqueue(id);
        }

        /// <summary>
        /// Queues the ids without starting them. Only a null sequence is rejected; the items
        /// themselves are enqueued as given.
        /// </summary>
        public override void AddContinuousCommands(IEnumerable<string> ids)
        {
            if (ids == null)
            {
                return;
            }

            foreach (string id in ids)
            {
                commandQueue.Enqueue(id);
            }
        }

        /// <summary>
        /// Stores a value under a key and overwrites any earlier value for the same key. A call is
        /// ignored when either the key or the value is null, so this method never stores a null
        /// value.
        /// </summary>
        public override void AddCommandParam(string key, object value)
        {
            if (key == null || value == null)
            {
                return;
            }

            commandParameters[key] = value;
        }

        /// <summary>
        /// Starts the queue with its first id. On an empty queue it returns without setting the
        /// execution flag, unlike OnContinuousCommand.
        /// </summary>
        public override void StartContinuousCommand()
        {
            if (commandQueue.Count == 0)
            {
                return;
            }

            isQueuedCommandExecutionEnabled = true;
            OnCommand(commandQueue.Dequeue());
        }

        /// <summary>
        /// Sets the execution flag only. No queued id is dispatched by this call.
        /// </summary>
        public override void ContinuousCommandEnable()
        {
            isQueuedCommandExecutionEnabled = true;
        }

        /// <summary>
        /// Returns null both when commandParameters is null and when the key is missing. Callers
        /// that must tell these cases apart use TryGetCommandParam.
        /// </summary>
        public override object GetCommandParam(string key)
        {
            if (commandParameters == null)
            {
                return null;
            }

            object value = null;
            if (commandParameters.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// The ref value is always overwritten. It is set to null together with a false result when
        /// the dictionary is absent; otherwise TryGetValue sets it.
        /// </summary>
        public override bool TryGetCommandParam(string key, ref object value)
        {
            if (commandParameters == null)
            {
                value = null;
                return false;
            }
            return commandParameters.TryGetValue(key, out value);
        }

        /// <summary>
        /// Writes the file-exists mode into the upload parameters stored under
        /// "Doc.UploadToCloudDocument". Returns false, and changes nothing, when that key is
        /// missing or holds another type.
        /// </summary>
        public override bool UploadModifiedFileNameExists(FileExistsMode mode)
        {
            object obj = null;
            if (TryGetCommandParam("Doc.UploadToCloudDocument", ref obj) && obj is UploadToCloudParameters uploadToCloudParameters)
            {
                uploadToCloudParameters.ModifiedFileNameExists = mode;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Collects the names of the files listed in the upload parameters' current directory,
        /// keeping their order. Returns an empty array when no upload parameters are stored.
        /// </summary>
        public override string[] GetCloudCurrentFolderFilenames()
        {
            object obj = null;
            if (TryGetCommandParam("Doc.UploadToCloudDocument", ref obj) && obj is UploadToCloudParameters uploadToCloudParameters)
            {
                List<string> list = new List<string>(uploadToCloudParameters.CurrentDirectoryFiles.Length);
                IFile[] currentDirectoryFiles = uploadToCloudParameters.CurrentDirectoryFiles;
                foreach (IFile iFile in currentDirectoryFiles)
                {
                    list.Add(iFile.Name);
                }

                return list.ToArray();
            }

            return new string[0];
        }

        /// <summary>
        /// Tries to lock the given ids, but only when worksharing exists and is lockable.
        /// </summary>
        public override void CheckWorksharing(UInt32Collection ids)
        {
            if (worksharing != null && worksharing.Lockable == true)
            {
                // On the first failed lock, the undo head is recorded, a worksharing cancel is
                // queued as an idle command, and the database is appended to the document's
                // temporary file. Later failures skip all of this while undoHead is still set.
                if (!worksharing.Lock(ids) && undoHead == null)
                {
                    undoHead = database.GetUndoHead();
                    AddIdleCommand("Doc.Worksharing.CancelCommand");
                    database.AppendTemporary(documentInfo.TemporaryFileName);
                    stopAppendTemporaryWorksharing = true;
                }
            }
        }

        /// <summary>
        /// Does nothing without a worksharing document. Otherwise it loads from this document's
        /// temporary file and the worksharing document's temporary file, restricted to that
        /// worksharing's sharing entity ids.
        /// </summary>
        public override void LoadTemporaryWorksharing()
        {
            if (WorksharingDocument != null)
            {
                Worksharing worksharing = WorksharingDocument.worksharing;
                DocumentInfo documentInfo = this.documentInfo;
                DocumentInfo documentInfo2 = WorksharingDocument.documentInfo;
                database.LoadTemporary(documentInfo.TemporaryFileName, documentInfo2.TemporaryFileName, worksharing.SharingEntityIDs);
            }
        }

        /// <summary>
        /// DeleteCommand(true) runs before the database changes. The property panel is reset after
        /// the undo so that it reflects the restored entities. Redo uses the same order.
        /// </summary>
        public override void Undo(int count)
        {
            DeleteCommand(true);
            database.Undo(count);
            propertyCommand.ResetPropertyPanel(false, true);
        }

        public override void Redo(int count)
        {
            DeleteCommand(true);
            database.Redo(count);
            propertyCommand.ResetPropertyPanel(false, true);
        }

        /// <summary>
        /// Unlike Undo and Redo, this leaves the property panel as it is.
        /// </summary>
        public override void ClearRedo()
        {
            DeleteCommand(true);
            database.ClearRedo();
        }

        public override void SetEntityFixColor(UInt32Collection entityIDs, short color)
        {
            Database.SetEntityFixColor(entityIDs, color);
        }

        /// <summary>
        /// An externalID of 0 targets the host database. Any other value targets the first external
        /// reference database whose ExternalID matches.
        /// </summary>
        public override void SetEntityFixColor(uint externalID, uint entityID, short color, bool isDrawingsComparison, bool forceFixColor, bool includeModule)
        {
            if (externalID == 0)
            {
                Database.SetEntityFixColor(entityID, color, isDrawingsComparison, forceFixColor, includeModule);
                return;
            }

            // When no external reference matches, the call has no effect.
            foreach (ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
            {
                if (item.Database.ExternalID == externalID)
                {
                    item.Database.SetEntityFixColor(entityID, color, isDrawingsComparison, forceFixColor, includeModule);
                    break;
                }
            }
        }

        /// <summary>
        /// The shorter overloads fill the missing trailing flags with false and pass them on to the
        /// full overload.
        /// </summary>
        public override void SetEntityFixColor(uint externalID, uint entityID, short color, bool isDrawingsComparison, bool forceFixColor)
        {
            SetEntityFixColor(externalID, entityID, color, isDrawingsComparison, forceFixColor, includeModule: false);
        }

        public override void SetEntityFixColor(uint externalID, uint entityID, short color, bool isDrawingsComparison)
        {
            SetEntityFixColor(externalID, entityID, color, isDrawingsComparison, forceFixColor: false);
        }

        public override void SetEntityFixColor(uint externalID, uint entityID, short color)
        {
            SetEntityFixColor(externalID, entityID, color, isDrawingsComparison: false);
        }

        /// <summary>
        /// Affects the host database only, even if an external reference holds an entity with the
        /// same id.
        /// </summary>
        public override void SetEntityFixColor(uint entityID, short color)
        {
            Database.SetEntityFixColor(entityID, color);
        }

        /// <summary>
        /// Clears fix colors in the host database and then in each external reference database.
        /// </summary>
        public override void ReSetEntityFixColor()
        {
            Database.ResetEntityFixColor();
            foreach (ExternalReferenceDatabases.Item item in Database.ExternalReferenceDatabases)
            {
                item.Database.ResetEntityFixColor();
            }
        }

        /// <summary>
        /// The id has no '|', so parameters holds one element. names becomes ["Cmd", "Drawing",
        /// "DatabaseConvert"], which CreateInstance uses to build the command. The command stays on
        /// innerCommands only while ExternalRun runs against the given database.
        /// </summary>
        public override void DatabaseConvertForExternal(object externalDatabase)
        {
            ValleLia.Databases.Database database = (ValleLia.Databases.Database)externalDatabase;
            string[] parameters = "Cmd.Drawing.DatabaseConvert".Split('|');
            string[] names = parameters[0].Split('.');
            ValleLia.Commands.Command command = ValleLia.Commands.Command.CreateInstance(names);
            innerCommands.Push(command);
            command.ExternalRun(names, parameters, database);
            innerCommands.Pop();
            database.Purge(all: false);
        }

        /// <summary>
        /// The split yields two parameters, the command id and "AutoRun". Both are passed to
        /// ExternalRun. The names come only from the first parameter.
        /// </summary>
        public override void CaltaNoBimReferenceColorForExternal(object externalDatabase)
        {
            ValleLia.Databases.Database database = (ValleLia.Databases.Database)externalDatabase;
            string[] parameters = "Cmd.Drawing.CaltaNoBimReferenceColor|AutoRun".Split('|');
            string[] names = parameters[0].Split('.');
            ValleLia.Commands.Command command = ValleLia.Commands.Command.CreateInstance(names);
            innerCommands.Push(command);
            command.ExternalRun(names, parameters, database);
            innerCommands.Pop();
            database.Purge(all: false);
        }

        /// <summary>
        /// Follows the same build, push, run, pop and purge sequence as DatabaseConvertForExternal,
        /// but with the invisible-entity deletion command.
        /// </summary>
        public override void DeleteInvisibleEntitiesForExternal(object externalDatabase)
        {
            ValleLia.Databases.Database database = (ValleLia.Databases.Database)externalDatabase;
            string[] parameters = "Cmd.Drawing.DeleteInvisibleEntities".Split('|');
            string[] names = parameters[0].Split('.');
            ValleLia.Commands.Command command = ValleLia.Commands.Command.CreateInstance(names);
            innerCommands.Push(command);
            command.ExternalRun(names, parameters, database);
            innerCommands.Pop();
            database.Purge(all: false);
        }

        /// <summary>
        /// Follows the same sequence with the floor exchange command on the given database.
        /// </summary>
        public override void ExchangeFloorForExternal(object externalDatabase)
        {
            ValleLia.Databases.Database database = (ValleLia.Databases.Database)externalDatabase;
            string[] parameters = "Cmd.Drawing.ExchangeFloor".Split('|');
            string[] names = parameters[0].Split('.');
            ValleLia.Commands.Command command = ValleLia.Commands.Command.CreateInstance(names);
            innerCommands.Push(command);
            command.ExternalRun(names, parameters, database);
            innerCommands.Pop();
            database.Purge(all: false);
        }

        /// <summary>
        /// Follows the same sequence, but the command id lives under the Common group instead of
        /// Drawing.
        /// </summary>
        public override void RotateForExternal(object externalDatabase)
        {
            ValleLia.Databases.Database database = (ValleLia.Databases.Database)externalDatabase;
            string[] parameters = "Cmd.Common.RotateForExternal".Split('|');
            string[] names = parameters[0].Split('.');
            ValleLia.Commands.Command command = ValleLia.Commands.Command.CreateInstance(names);
            innerCommands.Push(command);
            command.ExternalRun(names, parameters, database);
            innerCommands.Pop();
            database.Purge(all: false);
        }

        /// <summary>
        /// Follows the same sequence with the external property update command. The result of
        /// ExternalRun is ignored and the purge always follows.
        /// </summary>
        public override void UpdateExternalPropertyForExternal(object externalDatabase)
        {
            ValleLia.Databases.Database database = (ValleLia.Databases.Database)externalDatabase;
            string[] parameters = "Cmd.Drawing.UpdateExternalPropertyForExternal".Split('|');
            string[] names = parameters[0].Split('.');
            ValleLia.Commands.Command command = ValleLia.Commands.Command.CreateInstance(names);
            innerCommands.Push(command);
            command.ExternalRun(names, parameters, database);
            innerCommands.Pop();
            database.Purge(all: false);
        }

        /// <summary>
        /// Resolves a readable path for the reference and runs the import command that matches the
        /// file extension against the given database. Returns true only when the command exists and
        /// its run succeeds.
        /// </summary>
        public override bool ImportExternal(object externalDatabase, ExternalReferenceSetting.Item item, bool forceUseCacheFile)
        {
            ValleLia.Databases.Database database = (ValleLia.Databases.Database)externalDatabase;
            string fileName = item.FileName;
            string cloudStorageService;
            // cloudStorageService keeps the service name for building the command. A null or empty
            // name means fileName is used as a local path unchanged.
            string text = (cloudStorageService = item.CloudStorageService);
            string path = fileName;
            if (!string.IsNullOrEmpty(text))
            {
                IFile file = null;
                if (!string.IsNullOrEmpty(item.CloudStorageIdentifier))
                {
                    // When a cloud identifier exists, the cache is tried first only if
                    // forceUseCacheFile is set. A null cache path, or no forcing, leads to a
                    // download by unique id.
                    if (forceUseCacheFile)
                    {
                        path = CloudStorageFileManager.GetCacheFile(text, item.CloudStorageIdentifier, isIdentifierUniqueID: true);
                    }

                    if (path == null || !forceUseCacheFile)
                    {
                        path = CloudStorageFileManager.DownloadFile(text, item.CloudStorageIdentifier, isFileUniqueID: true, out file);
                    }

                    // A download that reports a file rewrites the item's FileName and Name. The
                    // commands built below therefore carry the cloud path from the download, not
                    // the fileName captured earlier.
                    if (file != null)
                    {
                        item.FileName = file.Path;
                        item.Name = file.Name;
                    }
                }
                else
                {
                    // Without an identifier the lookup uses the stored file name as the key. Here
                    // an empty cache path also leads to a download.
                    if (forceUseCacheFile)
                    {
                        path = CloudStorageFileManager.GetCacheFile(text, fileName, isIdentifierUniqueID: false);
                    }

                    if (string.IsNullOrEmpty(path) || !forceUseCacheFile)
                    {
                        path = CloudStorageFileManager.DownloadFile(text, fileName, isFileUniqueID: false);
                    }
                }
            }

            string command;
            // The extension is upper-cased, so ".dwg" and ".DWG" select the same case.
            switch (Path.GetExtension(path).ToUpperInvariant())
            {
                case ".DWG":
                case ".DXF":
                    if (!string.IsNullOrEmpty(cloudStorageService))
                    {
                        // The DWG and DXF fields run in this order: path, scale, rotation, view
                        // name, hidden-layer flag, solid flag. The cloud variant adds the service
                        // and the item file name at the end.
                        command = $"Cmd.DWGdirect.Import.FromCloud|{path}|{item.Scale}|{item.Rotate}|{item.ViewName}|{item.NotLoadHideLayer}|{item.IsPaintSolid}|{cloudStorageService}|{item.FileName}";
                    }
                    else
                    {
                        command = $"Cmd.DWGdirect.Import|{path}|{item.Scale}|{item.Rotate}|{item.ViewName}|{item.NotLoadHideLayer}|{item.IsPaintSolid}";
                    }

                    break;
                case ".JWW":
                    if (!string.IsNullOrEmpty(cloudStorageService))
                    {
                        // The cloud JWW command puts the service and file name right after the
                        // path, ahead of the scale fields. This order differs from the DWG one.
                        command = $"Cmd.JWWdirect.Import.FromCloud|{path}|{cloudStorageService}|{item.FileName}|{item.Scale}|{item.Rotate}|{item.ViewName}|{item.NotLoadHideLayer}|{item.IsPaintSolid}";
                    }
                    else
                    {
                        command = $"Cmd.JWWdirect.Import|{path}|{item.Scale}|{item.Rotate}|{item.ViewName}|{item.NotLoadHideLayer}|{item.IsPaintSolid}";
                    }

                    break;
                case ".IFC":
                case ".IFCZIP":
                    if (!string.IsNullOrEmpty(cloudStorageService))
                    {
                        // IFC imports pass only the item id besides the path, plus the cloud
                        // fields in the cloud variant.
                        command = $"Cmd.IFCdirect.Import.FromCloud|{path}|{item.ID}|{cloudStorageService}|{item.FileName}";
                    }
                    else
                    {
                        command = $"Cmd.IFCdirect.Import|{path}|{item.ID}";
                    }

                    break;
                // Any other extension returns false without creating or running a command.
                default:
                    return false;
            }

            // For example, "Cmd.IFCdirect.Import|a.ifc|7" gives the parameters
            // ["Cmd.IFCdirect.Import", "a.ifc", "7"] and the names ["Cmd", "IFCdirect", "Import"].
            string[] parameters = command.Split('|');
            string[] names = parameters[0].Split('.');
            ValleLia.Commands.Command command2 = ValleLia.Commands.Command.CreateInstance(names);
            if (command2 == null)
            {
                return false;
            }

            innerCommands.Push(command2);
            bool result = command2.ExternalRun(names, parameters, database);
            innerCommands.Pop();
            // A failed run returns false before the purge, so the database is left as the command
            // left it.
            if (!result)
            {
                return false;
            }

            database.Purge(all: false);
            return true;
        }

        /// <summary>
        /// Passes forceUseCacheFile as false, so cloud references are downloaded rather than taken
        /// from the cache.
        /// </summary>
        public override bool ImportExternal(object externalDatabase, ExternalReferenceSetting.Item item)
        {
            return ImportExternal(externalDatabase, item, forceUseCacheFile: false);
        }

        /// <summary>
        /// Both panel calls go straight to the main form's ribbon.
        /// </summary>
        public override void ShowSelectEntityPanel()
        {
            mainForm.Ribbon.ShowSelectEntityPanel();
        }

        public override void ShowSelectPointPanel()
        {
            mainForm.Ribbon.ShowSelectPointPanel();
        }

        /// <summary>
        /// Each opacity getter returns the Clone() result of the database's collection.
        /// </summary>
        public override Opacities GetLayerOpacities()
        {
            return database.LayerOpacities.Clone();
        }

        public override ExternalOpacities GetExternalLayerOpacities()
        {
            return database.ExternalLayerOpacities.Clone();
        }

        /// <summary>
        /// The lifting-height and static-pressure updates use the static Command calculations with
        /// this database and SimulationPanel.
        /// </summary>
        public override void UpdateLiftingHeight()
        {
            ValleLia.Commands.Command.Calc_UpdateLiftingHeight(database, SimulationPanel);
        }

        public override void UpdateStaticPressure()
        {
            ValleLia.Commands.Command.Calc_UpdateStaticPressure(database, SimulationPanel);
        }

        /// <summary>
        /// Collects the keys of facility entities that implement ISmokeExhaustDiffuser and have
        /// IsEnabledSmokeExhaustArea set. Disabled diffusers and other facilities are skipped.
        /// </summary>
        public override EntityKeys GetSmokeExhaustEdgeEntityKeys()
        {
            EntityKeys entityKeys = new EntityKeys();
            foreach (ValleLia.Databases.DbEntity item in Database.get_Entities(typeof(FacilityEntity)))
            {
                if (item is Entities.ISmokeExhaustDiffuser smokeExhaustDiffuser && smokeExhaustDiffuser.IsEnabledSmokeExhaustArea)
                {
                    EntityKey entityKey = item.EntityKey;
                    entityKeys.Add(entityKey);
                }
            }

            return entityKeys;
        }

        /// <summary>
        /// Returns false when the entity is not found. Entities of external references, where
        /// externalID is not 0, are tested between BeginExternalViewport and EndExternalViewport on
        /// the same viewport.
        /// </summary>
        public override bool IsDrawEntity(uint externalID, uint id, ValleLia.Drawing.Viewport viewport)
        {
            ValleLia.Databases.DbEntity dbEntity = Database.FindEntity(externalID, id);
            bool result = false;
            if (dbEntity != null)
            {
                if (externalID == 0)
                {
                    result = dbEntity.IsDraw(viewport);
                    return result;
                }

                dbEntity.BeginExternalViewport(viewport);
                result = dbEntity.IsDraw(viewport);
                dbEntity.EndExternalViewport(viewport);
            }

            return result;
        }

        /// <summary>
        /// Returns the GroupName of the layer's purpose category when the layer has a purpose id
        /// that resolves to a purpose in a known category. Otherwise it returns one fixed label for
        /// Architecture-category layers and another for all other layers. A missing layer gives an
        /// empty string.
        /// </summary>
        public override string GetLayerKubunName(uint externalID, uint layerID)
        {
            if (database.FindEntity(externalID, layerID) is ValleLia.Entities.Drawing.Layer layer)
            {
                if (layer.PurposeID != 0)
                {
                    if (database.FindEntity(externalID, layer.PurposeID) is Purpose purpose)
                    {
                        PurposeCategory purposeCategory = Application.PurposeList[purpose.Category];
                        if (purposeCategory != null)
                        {
                            return purposeCategory.GroupName;
                        }
                    }
                }

                if (layer.Category == ValleLia.Drawing.Layer.LayerCategory.Architecture)
                {
                    return "建築";
                }

                return "汎用";
            }

            return "";
        }

        /// <summary>
        /// Uses the same lookup as GetLayerKubunName but returns the category's DisplayGroupName.
        /// The fallbacks are the same.
        /// </summary>
        public override string GetLayerDivisionGroupName(uint externalID, uint layerID)
        {
            if (database.FindEntity(externalID, layerID) is ValleLia.Entities.Drawing.Layer layer)
            {
                if (layer.PurposeID != 0)
                {
                    if (database.FindEntity(externalID, layer.PurposeID) is Purpose purpose)
                    {
                        PurposeCategory purposeCategory = Application.PurposeList[purpose.Category];
                        if (purposeCategory != null)
                        {
                            return purposeCategory.DisplayGroupName;
                        }
                    }
                }

                if (layer.Category == ValleLia.Drawing.Layer.LayerCategory.Architecture)
                {
                    return "建築";
                }

                return "汎用";
            }

            return "";
        }

        /// <summary>
        /// Renders the paper range into a new bitmap of bitmapSize. The bitmap is created from the
        /// panel's graphics so it takes that device's resolution.
        /// </summary>
        public override Bitmap Capture(DrawingPanel drawingPanel, System.Drawing.RectangleF paperRange, System.Drawing.Size bitmapSize)
        {
            Bitmap bitmap;
            using (Graphics graphics = drawingPanel.CreateGraphics())
            {
                bitmap = new Bitmap(bitmapSize.Width, bitmapSize.Height, graphics);
            }

            Graphics graphics2 = Graphics.FromImage(bitmap);
            System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);
            // Drawing goes into a buffer clipped to the full bitmap. For an 800 x 600 size the
            // clip is (0, 0, 800, 600). The buffer is rendered into the bitmap only after all
            // three draw passes.
            BufferedGraphics bufferedGraphics = BufferedGraphicsManager.Current.Allocate(graphics2, rectangle);
            float height = bitmapSize.Height;
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF(0f, 0f, bitmapSize.Width, height);
            bufferedGraphics.Graphics.SetClip(rect);
            bufferedGraphics.Graphics.CompositingMode = CompositingMode.SourceOver;
            bool isSetBlackBack = false;
            // A black-background setting is switched off for the capture so that the image is
            // drawn on white. The finally block restores it even if drawing throws.
            if (Application.ColorSettings.BlackBack)
            {
                Application.ColorSettings.SetBlackBack(isSetBlackBack: false);
                isSetBlackBack = true;
            }

            try
            {
                // A separate capture panel mapped to paperRange and bitmapSize is used for
                // drawing, not the visible panel.
                DrawingPanel drawingPanel2 = drawingPanel.CreateCaptureDrawingPanel(paperRange, bitmapSize);
                System.Drawing.Color white = System.Drawing.Color.White;
                bufferedGraphics.Graphics.Clear(white);
                DrawLayout(drawingPanel2, bufferedGraphics.Graphics, null);
                DrawRubber(drawingPanel2, bufferedGraphics.Graphics, null);
                DrawWindow(drawingPanel2, bufferedGraphics.Graphics);
            }
            finally
            {
                if (isSetBlackBack)
                {
                    Application.ColorSettings.SetBlackBack(isSetBlackBack: true);
                }
            }

            bufferedGraphics.Render(graphics2);
            bufferedGraphics.Dispose();
            graphics2.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Both layer queries delegate to static Command helpers on this document's database.
        /// </summary>
        public override LayerComparer GetLayerComparer(int layerTabNo)
        {
            return ValleLia.Commands.Command.GetLayerComparer(Database, layerTabNo);
        }

        public override LayerGroups GetLayerGroups()
        {
            return ValleLia.Commands.Command.GetLayerGroups(Database);
        }

        /// <summary>
        /// Moves the active child form to the entity's range, redraws it, focuses its drawing panel
        /// and then selects the entity. The selection happens only while the property command is
        /// active.
        /// </summary>
        public override void LookAt(DrawEntityRangeInfo info)
        {
            ActiveChildForm.LookAt(info);
            ActiveChildForm.Update();
            ActiveChildForm.DrawingPanel.Focus();
            SelectEntity(info.ExternalID, info.EntityID);
        }

        /// <summary>
        /// Only forwards the point and flags to the active child form. No redraw or selection
        /// follows.
        /// </summary>
        public override void LookAt(ValleLia.Math.Point point, bool model, bool animation)
        {
            ActiveChildForm.LookAt(point, model, animation);
        }

        /// <summary>
        /// Outside the property command nothing happens. Otherwise a cancel runs first, then
        /// selection by id. External 0 with entity 42 gives "Cmd.Operation.SelectID|0,42".
        /// </summary>
        public override void SelectEntity(uint externalID, uint entityID)
        {
            if (IsActivePropertyCommand)
            {
                OnCommand("Cmd.Operation.Cancel");
                OnCommand($"Cmd.Operation.SelectID|{externalID},{entityID}");
            }
        }

        /// <summary>
        /// The full key set is stored in selectEntityKeys, while only the tracker key travels in
        /// the command text. A tracker of external 3 and entity 9 gives
        /// "Cmd.Operation.SelectEntitiesFromShadingPanel|3,9".
        /// </summary>
        public override void SelectEntitiesFromShadingPanel(IEnumerable<EntityKey> keys, EntityKey trackerKey)
        {
            selectEntityKeys = new EntityKeys(keys);
            string format = "Cmd.Operation.SelectEntitiesFromShadingPanel|{0},{1}";
            OnCommand(string.Format(format, trackerKey.ExternalID, trackerKey.EntityID));
        }

        /// <summary>
        /// Returns "No" when no command is active. Otherwise the active command supplies the cursor
        /// key.
        /// </summary>
        public override string GetShadingSelectCursorKey()
        {
            ValleLia.Commands.Command command = activeCommand;
            if (command == null)
            {
                return "No";
            }

            return command.GetShadingSelectCursorKey();
        }
    }
}
