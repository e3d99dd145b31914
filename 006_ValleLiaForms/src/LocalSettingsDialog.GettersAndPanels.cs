/*
 * Loads the shared or local settings document into the dialog's page panels, and reads typed
 * settings back from individual panels. It also builds the page trees and creates panels lazily by
 * reflection from their page IDs. Pages sit in trees of category, optional subcategory and page
 * nodes; a created panel is stored in its page node's Tag, and every tree walk in this file finds
 * panels only through those Tags. Panels receive the dialog's data through ImportSettings,
 * followed by an AfterInitialize message. LoadFrames and LoadLayouts unpack streamed files into a
 * data folder and merge back the entries they replace, while SetLocalMode falls back to the local
 * folder and restores saved copies.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;
using SharingDocumentData = ValleLia.Application.SharingDocumentData;

namespace ValleLia.Forms
{
    public partial class LocalSettingsDialog : Form, ILocalSettingsDialog, IHelpTopic
    {
        /// <summary>
        /// Reloads document data and page panels for the current mode, and returns false when
        /// sharing mode had to be dropped. With sharing checked, it reads the shared document (or
        /// falls back to local on failure), reloads layouts and frames, pushes the data into the
        /// sharing panels and refreshes the visible one. With sharing unchecked, it only discards
        /// the saved local copies.
        /// </summary>
        public virtual bool UpdateSharingDocumentPages()
        {
            bool result = true;
            if (this.SharingModeChecked)
            {
                if (ValleLia.Application.SharingSettings.EnabledSharingDocument)
                {
                    // ReadStartDocument opens a read of the shared document. On failure the dialog
                    // reverts to local mode, and the rest of the method runs against the local
                    // folder because SetLocalMode clears SharingModeChecked.
                    if (!ValleLia.Application.SharingSettings.ReadStartDocument())
                    {
                        this.SetLocalMode();
                        result = false;
                    }
                    else
                    {
                        // SharingModeChecked is still true here, so this fetches the shared
                        // document's creation items and patterns, which replace the ones held in
                        // the dialog's data.
                        SharingDocumentData sharingDocumentData = ValleLia.Application.LocalSettingsData.GetSharingDocumentData(this.SharingModeChecked);
                        this.data.LayoutCreateItems = sharingDocumentData.LayoutCreateItems;
                        this.data.LayerCreateItems = sharingDocumentData.LayerCreateItems;
                        this.data.PurposeCreateItem = sharingDocumentData.PurposeCreateItem;
                        this.data.PartsSubSetCreateItem = sharingDocumentData.PartsSubSetCreateItem;
                        this.data.CustomPatterns = sharingDocumentData.CustomPatterns;
                    }
                }
                else
                {
                    // Sharing is checked but the shared document is not enabled, so the dialog
                    // switches back to local mode the same way as after a failed read.
                    this.SetLocalMode();
                    result = false;
                }
                // The flag is tested again because SetLocalMode above may have cleared it. The
                // chosen root is joined to subfolder names without a separator, so it must already
                // end with one.
                string fullPathDocument;
                if (this.SharingModeChecked)
                    fullPathDocument = ValleLia.Application.SharingSettings.FullPathDocument;
                else
                    fullPathDocument = ValleLia.Application.Directories.LocalDataFiles;
                // Layouts and frames are each loaded from their folder and then sorted by the
                // order stored in that folder's order file.
                LayoutOrder layoutOrder = new LayoutOrder();
                layoutOrder.Load(fullPathDocument + "Layouts\\layoutOrder.xml");
                this.layoutInfos = new LayoutInfos();
                this.layoutInfos.Load(fullPathDocument + "Layouts\\");
                this.layoutInfos.Sort(layoutOrder);
                FrameOrder frameOrder = new FrameOrder();
                frameOrder.Load(fullPathDocument + "Frames\\frameOrder.xml");
                this.frameInfos = new FrameInfos();
                this.frameInfos.Load(fullPathDocument + "Frames\\");
                this.frameInfos.Sort(frameOrder);
                // ReadEndDocument closes the read begun by ReadStartDocument. It runs only while
                // sharing is still checked, which at this point means ReadStartDocument succeeded.
                if (this.SharingModeChecked)
                    ValleLia.Application.SharingSettings.ReadEndDocument();
                // Walks the trees from last to first. A page-level node with children is a
                // subcategory folder, so only its children carry panels; otherwise the node itself
                // does. Nodes without a sharing panel in Tag, including pages whose panel has not
                // been created, are skipped.
                for (int treeIndex = this.localSettingPageTree.Count - 1; treeIndex >= 0; --treeIndex)
                {
                    foreach (TreeNode categoryNode in this.localSettingPageTree[treeIndex].Nodes)
                    {
                        foreach (TreeNode pageNode in categoryNode.Nodes)
                        {
                            if (pageNode.FirstNode != null)
                            {
                                foreach (TreeNode node in pageNode.Nodes)
                                {
                                    if (node.Tag is ISharingSettingsPanel subPagePanel)
                                        subPagePanel.ImportSettings(this.data);
                                }
                            }
                            else if (pageNode.Tag is ISharingSettingsPanel pagePanel)
                                pagePanel.ImportSettings(this.data);
                        }
                    }
                }
                // This second pass runs after every reachable sharing panel has imported the data,
                // so a panel reacting to AfterInitialize sees the others already loaded.
                LocalSettingsPanelActionMessageArgs args = new LocalSettingsPanelActionMessageArgs(this, LocalSettingsPanelMessageAction.AfterInitialize);
                for (int treeIndex = this.localSettingPageTree.Count - 1; treeIndex >= 0; --treeIndex)
                {
                    foreach (TreeNode categoryNode in this.localSettingPageTree[treeIndex].Nodes)
                    {
                        foreach (TreeNode pageNode in categoryNode.Nodes)
                        {
                            if (pageNode.FirstNode != null)
                            {
                                foreach (TreeNode node in pageNode.Nodes)
                                {
                                    if (node.Tag is ISharingSettingsPanel subPagePanel)
                                        subPagePanel.OnActionMessage(args);
                                }
                            }
                            else if (pageNode.Tag is ISharingSettingsPanel pagePanel)
                                pagePanel.OnActionMessage(args);
                        }
                    }
                }
                // The panel on screen is asked to refresh itself against the dialog after the
                // reload.
                if (this.visiblePanel is ISharingSettingsPanel sharingSettingsPanel)
                    sharingSettingsPanel.UpdatePanel(this);
            }
            else
            {
                // With sharing unchecked, the saved data, layouts and frames that SetLocalMode
                // would restore are dropped, so a later SetLocalMode reloads them from the local
                // folder.
                this.backSharingData = (SharingDocumentData)null;
                this.backLayoutInfos = (LayoutInfos)null;
                this.backFrameInfos = (FrameInfos)null;
            }
            return result;
        }

        public virtual string GetHelpTopic() => "Main.LocalSettings";

        public virtual LayoutInfos GetLayoutInfos() => this.layoutInfos;

        public virtual FrameInfos GetFrameInfos() => this.frameInfos;

        /// <summary>
        /// Reads the application-wide sharing flag, not the dialog's SharingModeChecked, so the two
        /// can differ while the dialog is open; SetLocalMode clears both.
        /// </summary>
        public virtual bool IsSharingMode()
        {
            int num = ValleLia.Application.SharingSettings.SharingModeDocument ? 1 : 0;
            GC.KeepAlive((object)this);
            return num != 0;
        }

        /// <summary>
        /// Returns null when no panel is found under this page ID or the panel lacks the
        /// division-setting interface; otherwise the panel builds the setting. The typed getters
        /// below follow the same pattern with their own page IDs and interfaces.
        /// </summary>
        public virtual ConstructDivisionSetting GetConstructDivisionSetting()
        {
            ILocalSettingsConstructDivisionSetting controlIterator = this.GetPagePanel("Commands.Electric.ConstructDivisionSettingPanel") as ILocalSettingsConstructDivisionSetting;
            if (controlIterator == null)
                return (ConstructDivisionSetting)null;
            ConstructDivisionSetting divisionSetting = controlIterator.GetConstructDivisionSetting();
            GC.KeepAlive((object)this);
            return divisionSetting;
        }

        /// <summary>
        /// Hands the article-mark panel the setting currently held by the division panel (null if
        /// that panel is unavailable) together with the given setting. Does nothing when the
        /// article-mark panel is unavailable.
        /// </summary>
        public virtual void ReplaceConstructID(ConstructDivisionSetting setting)
        {
            if (this.GetPagePanel("Commands.Electric.ArticleMarkSettingPanel") is ILocalSettingsArticleMarkSetting markSettingPanel)
                markSettingPanel.ReplaceConstructID(this.GetConstructDivisionSetting(), setting);
            GC.KeepAlive((object)this);
        }
        public virtual ElectricBoardTypeSetting GetElectricBoardTypeSetting()
        {
            ILocalSettingElectricBoardTypeSetting controlIterator = this.GetPagePanel("Commands.Electric.BoardTypeSettingPanel") as ILocalSettingElectricBoardTypeSetting;
            if (controlIterator == null)
                return (ElectricBoardTypeSetting)null;
            ElectricBoardTypeSetting boardTypeSetting = controlIterator.GetElectricBoardTypeSetting();
            GC.KeepAlive((object)this);
            return boardTypeSetting;
        }

        public virtual ArticleMarkSetting GetArticleMarkSetting()
        {
            ILocalSettingsArticleMarkSetting controlIterator = this.GetPagePanel("Commands.Electric.ArticleMarkSettingPanel") as ILocalSettingsArticleMarkSetting;
            if (controlIterator == null)
                return (ArticleMarkSetting)null;
            ArticleMarkSetting articleMarkSetting = controlIterator.GetArticleMarkSetting();
            GC.KeepAlive((object)this);
            return articleMarkSetting;
        }

        /// <summary>
        /// Unlike the surrounding getters, this one is not virtual, so subclasses cannot override
        /// it.
        /// </summary>
        public FloorHeightSetting GetFloorHeightSetting()
        {
            ILocalSettingsFloorHeightSetting controlIterator = this.GetPagePanel("Commands.Drawing.OptionFloorHeightSettingPanel") as ILocalSettingsFloorHeightSetting;
            if (controlIterator == null)
                return (FloorHeightSetting)null;
            FloorHeightSetting floorHeightSetting = controlIterator.GetFloorHeightSetting();
            GC.KeepAlive((object)this);
            return floorHeightSetting;
        }

        /// <summary>
        /// Returns null rather than an empty dictionary when the custom property panel is
        /// unavailable, so callers must check for null.
        /// </summary>
        public virtual Dictionary<string, List<string>> GetCustomPropertyNames()
        {
            ILocalSettingsCustomPropertyPanel customPropertyPanel = this.GetPagePanel("Commands.Drawing.OptionCustomPropertyPanel") as ILocalSettingsCustomPropertyPanel;
            if (customPropertyPanel == null)
                return (Dictionary<string, List<string>>)null;
            Dictionary<string, List<string>> customPropertyNames = customPropertyPanel.GetCustomPropertyNames();
            GC.KeepAlive((object)this);
            return customPropertyNames;
        }

        public virtual FireCompartmentPartsInfos GetFireCompartmentPartsInfos()
        {
            ILocalSettingFireCompartmentPartsInfos controlIterator = this.GetPagePanel("Commands.Architecture.OptionFireCompartmentPartsInfosPanel") as ILocalSettingFireCompartmentPartsInfos;
            if (controlIterator == null)
                return (FireCompartmentPartsInfos)null;
            FireCompartmentPartsInfos compartmentPartsInfos = controlIterator.GetFireCompartmentPartsInfos();
            GC.KeepAlive((object)this);
            return compartmentPartsInfos;
        }

        public virtual WallInfos GetWallInfos()
        {
            ILocalSettingWallInfos controlIterator = this.GetPagePanel("Commands.Architecture.OptionWallInfosPanel") as ILocalSettingWallInfos;
            if (controlIterator == null)
                return (WallInfos)null;
            WallInfos wallInfos = controlIterator.GetWallInfos();
            GC.KeepAlive((object)this);
            return wallInfos;
        }

        public virtual FloorMaterialInfos GetFloorMaterialInfos()
        {
            ILocalSettingFloorMaterialInfos controlIterator = this.GetPagePanel("Commands.Architecture.OptionFloorMaterialInfosPanel") as ILocalSettingFloorMaterialInfos;
            if (controlIterator == null)
                return (FloorMaterialInfos)null;
            FloorMaterialInfos floorMaterialInfos = controlIterator.GetFloorMaterialInfos();
            GC.KeepAlive((object)this);
            return floorMaterialInfos;
        }

        public virtual FireCompartmentTypes GetFireCompartmentTypes()
        {
            ILocalSettingFireCompartmentTypes controlIterator = this.GetPagePanel("Commands.Architecture.OptionFireCompartmentTypePanel") as ILocalSettingFireCompartmentTypes;
            if (controlIterator == null)
                return (FireCompartmentTypes)null;
            FireCompartmentTypes compartmentTypes = controlIterator.GetFireCompartmentTypes();
            GC.KeepAlive((object)this);
            return compartmentTypes;
        }

        /// <summary>
        /// Falls back to an empty array, not null, when the filename format panel is unavailable,
        /// so callers can iterate the result directly.
        /// </summary>
        public virtual string[] GetFilenameFormatNames()
        {
            if (!(this.GetPagePanel("Forms.FilenameFormatPanel") is ILocalSettingFilenameFormat controlIterator))
            {
                string[] filenameFormatNames = new string[0];
                GC.KeepAlive((object)this);
                return filenameFormatNames;
            }
            string[] formatNames = controlIterator.GetFilenameFormatNames();
            GC.KeepAlive((object)this);
            return formatNames;
        }

        /// <summary>
        /// Reads the selection from the PDF auto-export panel rather than from the filename format
        /// panel, and returns an empty string when that panel is unavailable.
        /// </summary>
        public virtual string GetSelectedFilenameFormatName()
        {
            if (!(this.GetPagePanel("Commands.Drawing.OptionPdfAutoExportPanel") is ILocalSettingPdfAutoExport controlIterator))
            {
                GC.KeepAlive((object)this);
                return "";
            }
            string filenameFormatName = controlIterator.GetSelectedFilenameFormatName();
            GC.KeepAlive((object)this);
            return filenameFormatName;
        }

        /// <summary>
        /// Document and drawing properties come from the same panel page; when it is unavailable,
        /// each call returns a fresh empty settings object, never null.
        /// </summary>
        public virtual CustomPropertySettings GetDocumentInfoProperties()
        {
            if (!(this.GetPagePanel("Commands.Drawing.OptionDocumentPropertyPanel") is ILocalSettingDocumentProperty controlIterator))
            {
                GC.KeepAlive((object)this);
                return new CustomPropertySettings();
            }
            CustomPropertySettings infoProperties = controlIterator.GetDocumentInfoProperties();
            GC.KeepAlive((object)this);
            return infoProperties;
        }

        /// <summary>
        /// Same panel as GetDocumentInfoProperties, asked for the drawing-level properties instead.
        /// </summary>
        public virtual CustomPropertySettings GetDrawingInfoProperties()
        {
            if (!(this.GetPagePanel("Commands.Drawing.OptionDocumentPropertyPanel") is ILocalSettingDocumentProperty controlIterator))
            {
                GC.KeepAlive((object)this);
                return new CustomPropertySettings();
            }
            CustomPropertySettings infoProperties = controlIterator.GetDrawingInfoProperties();
            GC.KeepAlive((object)this);
            return infoProperties;
        }

        /// <summary>
        /// Translates the class IDs reported by the restart condition into page display names
        /// through the infos map. IDs without a page entry are skipped. Both an absent list and a
        /// list with no matching pages give null, never an empty array. For example, reported IDs A
        /// and B where only A has a page yield a one-element array holding A's page name.
        /// </summary>
        public virtual string[] GetRestartRequiredPanelNames()
        {
            if (this.data.RestartCondition.GetRestartRequiredClasses() == null)
            {
                GC.KeepAlive((object)this);
                return (string[])null;
            }
            List<string> source = new List<string>();
            foreach (string str in this.data.RestartCondition.GetRestartRequiredClasses())
            {
                if (this.infos.Contains(str))
                    source.Add(this.infos[str].Name);
            }
            if (source.Count == 0)
            {
                GC.KeepAlive((object)this);
                return (string[])null;
            }
            string[] array = source.ToArray();
            GC.KeepAlive((object)this);
            return array;
        }

        /// <summary>
        /// Fills the page trees from the page infos without creating any panels; the panels are
        /// attached later by DelayCreatePanel.
        /// </summary>
        private void InitializeTreeView()
        {
            // Each tree gets its own image list, and nodes below refer to its icons by name.
            for (int index = 0; index < this.localSettingPageTree.Count; ++index)
                this.localSettingPageTree[index].ImageList = ValleLia.Application.Images.CreateSmallIconList(new string[] { "Folder", "LocalSettingsPage", "DocumentSettingsPage" });
            // The tab image list holds the local icon at index 0 and the document icon at index 1.
            // The first tab shows the local icon and every other tab the document icon.
            this.tabControlMain.ImageList = ValleLia.Application.Images.CreateSmallIconList(new string[] { "LocalSettingsPage", "DocumentSettingsPage" });
            for (int index = 0; index < this.tabControlMain.TabPages.Count; ++index)
                this.tabControlMain.TabPages[index].ImageIndex = index == 0 ? 0 : 1;
            foreach (SettingsPageInfo settingsPageInfo in this.infos.Values)
            {
                string imageKey;
                TreeNodeCollection treeNodeCollection;
                // Pages in these three categories go to the second tree with the document icon;
                // all others go to the first tree with the local icon. Both trees are indexed
                // directly, so at least two must exist.
                if (settingsPageInfo.Category == "図面の初期値" || settingsPageInfo.Category == "コマンドの初期値" || settingsPageInfo.Category == "図面の表現")
                {
                    imageKey = "DocumentSettingsPage";
                    treeNodeCollection = this.localSettingPageTree[1].Nodes;
                }
                else
                {
                    imageKey = "LocalSettingsPage";
                    treeNodeCollection = this.localSettingPageTree[0].Nodes;
                }
                // Category nodes are keyed by category name and created on first use, so pages
                // that share a category end up under one folder node.
                TreeNode categoryNode = treeNodeCollection[settingsPageInfo.Category];
                if (categoryNode == null)
                    categoryNode = treeNodeCollection.Add(settingsPageInfo.Category, settingsPageInfo.Category, "Folder", "Folder");
                // Page nodes are keyed by page ID and show the page name; that key is read back
                // later as node.Name to create the panel. A subcategory adds one folder level,
                // which matches the tree walks treating a page-level node with children as a
                // folder.
                if (string.IsNullOrEmpty(settingsPageInfo.SubCategory))
                    categoryNode.Nodes.Add(settingsPageInfo.ID, settingsPageInfo.Name, imageKey, imageKey);
                else {
                    TreeNode subCategoryNode = categoryNode.Nodes[settingsPageInfo.SubCategory];
                    if (subCategoryNode == null)
                        subCategoryNode = categoryNode.Nodes.Add(settingsPageInfo.SubCategory, settingsPageInfo.SubCategory, "Folder", "Folder");
                    subCategoryNode.Nodes.Add(settingsPageInfo.ID, settingsPageInfo.Name, imageKey, imageKey);
                }
            }
            // Nodes added here carry no Tag yet, so this message reaches only panels that were
            // attached to nodes before this call.
            this.SendActionMessage(new LocalSettingsPanelActionMessageArgs((ILocalSettingsDialog)this, LocalSettingsPanelMessageAction.AfterInitialize));
        }

        /// <summary>
        /// Builds the panel type from the page ID. The assembly is "ValleLia" plus every dotted part
        /// except the last one, and the type is that assembly name plus the last part. For example,
        /// "Forms.FilenameFormatPanel" gives assembly "ValleLia.Forms" and type
        /// "ValleLia.Forms.FilenameFormatPanel".
        /// </summary>
        private Control CreatePanel(string id)
        {
            // A three-part example: "Commands.Electric.BoardTypeSettingPanel" loads assembly
            // "ValleLia.Commands.Electric" and type
            // "ValleLia.Commands.Electric.BoardTypeSettingPanel". An ID without a dot resolves to
            // ValleLia plus the ID, inside assembly "ValleLia".
            UserControl userControl = (UserControl)null;
            try
            {
                string[] strArray = id.Split('.');
                string assemblyName = "ValleLia";
                for (int index = 0; index < strArray.Length - 1; ++index)
                    assemblyName = assemblyName + "." + strArray[index];
                string className = strArray[strArray.Length - 1];
                string typeName = assemblyName + "." + className;
                // The type is created through its public parameterless constructor. Failing to
                // load the assembly, find the type or cast the result to UserControl throws, and
                // the catch below handles it.
                userControl = (UserControl)AppDomain.CurrentDomain.CreateInstanceAndUnwrap(assemblyName, typeName);
                userControl.Name = id;
                userControl.Dock = DockStyle.Fill;
                userControl.AutoScroll = true;
                // New panels start hidden and fill their host, so adding one to a page container
                // does not change what is shown.
                userControl.Visible = false;
            }
            catch (Exception ex)
            {
                // Any failure is reported to the user with the page ID and the exception message,
                // and the method returns null instead of rethrowing.
                ValleLia.Application.MessageBox.Show($"ページパネル{id}の作成ができませんでした。\n（{ex.Message}）");
                userControl = (UserControl)null;
            }
            GC.KeepAlive((object)this);
            return (Control)userControl;
        }

        /// <summary>
        /// Creates the panel for one page node, whose Name is its page ID, and attaches it. Panels
        /// of the tree named treeViewInitDraw go into pagePanelInitDrawing; all others go into
        /// pagePanelGeneral.
        /// </summary>
        private Control DelayCreatePanel(TreeNode node)
        {
            Control panel = this.CreatePanel(node.Name);
            if (panel != null)
            {
                if (node.TreeView.Name == "treeViewInitDraw")
                    this.pagePanelInitDrawing.Controls.Add(panel);
                else
                    this.pagePanelGeneral.Controls.Add(panel);
                // Storing the panel in Tag marks the node as created: DelayCreatePanels skips
                // nodes whose Tag is already a Control, and the tree walks find panels only
                // through Tag. When creation fails the Tag is left as it was, so a later pass
                // tries again and shows the error again.
                node.Tag = (object)panel;
                // The new panel gets the import and then the AfterInitialize message, in the same
                // order existing panels received them, so it starts in step with them.
                if (panel is ILocalSettingsPanel importTarget)
                    importTarget.ImportSettings(this.data);
                if (panel is ILocalSettingsPanel messageTarget)
                    messageTarget.OnActionMessage(new LocalSettingsPanelActionMessageArgs((ILocalSettingsDialog)this, LocalSettingsPanelMessageAction.AfterInitialize));
            }
            GC.KeepAlive((object)this);
            return panel;
        }

        /// <summary>
        /// Creates every panel not yet created, across all trees in forward order, using the same
        /// category, page and subcategory walk as the other loops.
        /// </summary>
        private void DelayCreatePanels()
        {
            for (int index = 0; index < this.localSettingPageTree.Count; ++index)
            {
                foreach (TreeNode categoryNode in this.localSettingPageTree[index].Nodes)
                {
                    foreach (TreeNode pageNode in categoryNode.Nodes)
                    {
                        if (pageNode.FirstNode != null)
                        {
                            foreach (TreeNode node in pageNode.Nodes)
                            {
                                if (!(node.Tag is Control))
                                    this.DelayCreatePanel(node);
                            }
                        }
                        else if (!(pageNode.Tag is Control))
                            this.DelayCreatePanel(pageNode);
                    }
                }
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Delivers one message to each created panel that implements ILocalSettingsPanel; pages
        /// whose panel does not exist yet are skipped.
        /// </summary>
        private void SendActionMessage(LocalSettingsPanelActionMessageArgs args)
        {
            for (int index = 0; index < this.localSettingPageTree.Count; ++index)
            {
                foreach (TreeNode categoryNode in this.localSettingPageTree[index].Nodes)
                {
                    foreach (TreeNode pageNode in categoryNode.Nodes)
                    {
                        if (pageNode.FirstNode != null)
                        {
                            foreach (TreeNode node in pageNode.Nodes)
                            {
                                if (node.Tag is ILocalSettingsPanel subPagePanel)
                                    subPagePanel.OnActionMessage(args);
                            }
                        }
                        else if (pageNode.Tag is ILocalSettingsPanel pagePanel)
                            pagePanel.OnActionMessage(args);
                    }
                }
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Replaces the frames folder with the frames unpacked from the data stream, then merges
        /// back the frames that were there before. The old folder is first renamed to a Frames2
        /// backup, which must not exist yet because Directory.Move fails when its target exists.
        /// Old frames whose names are missing from the unpacked set are copied in under new file
        /// names, the order file is rewritten, and the backup is deleted.
        /// </summary>
        private void LoadFrames(LocalSettingsData data)
        {
            string framesDirectory;
            string backupDirectory;
            if (this.SharingModeChecked)
            {
                framesDirectory = ValleLia.Application.SharingSettings.FullPathDocument + "Frames";
                backupDirectory = ValleLia.Application.SharingSettings.FullPathDocument + "Frames2";
            }
            else
            {
                framesDirectory = ValleLia.Application.Directories.LocalDataFiles + "Frames";
                backupDirectory = ValleLia.Application.Directories.LocalDataFiles + "Frames2";
            }
            if (Directory.Exists(framesDirectory))
                Directory.Move(framesDirectory, backupDirectory);
            // The stream is rewound so unpacking always starts at its beginning, even if it was
            // read before.
            data.FramesStream.Position = 0L;
            SectionFileReader.ReadFiles((Stream)data.FramesStream, framesDirectory);
            // No backup means there was no frames folder beforehand, so the unpacked files are
            // kept as they are.
            if (Directory.Exists(backupDirectory))
            {
                FrameInfos newFrameInfos = new FrameInfos();
                newFrameInfos.Load(framesDirectory + "\\");
                FrameInfos oldFrameInfos = new FrameInfos();
                oldFrameInfos.Load(backupDirectory + "\\");
                FrameOrder newFrameOrder = new FrameOrder();
                newFrameOrder.Load(framesDirectory + "\\frameOrder.xml");
                FrameOrder oldFrameOrder = new FrameOrder();
                oldFrameOrder.Load(backupDirectory + "\\frameOrder.xml");
                // The merged order lists the old frames in their saved order first, then the order
                // from the unpacked files. It overwrites the unpacked order file.
                oldFrameInfos.Sort(oldFrameOrder);
                foreach (FrameInfo frameInfo in oldFrameInfos)
                    oldFrameOrder.Add(frameInfo.Name);
                oldFrameOrder.Add(newFrameOrder);
                oldFrameOrder.Save(framesDirectory + "\\frameOrder.xml");
                // Copied frames take the first free names frame1.dat, frame2.dat and so on. The
                // counter carries over between frames: if frame1.dat and frame2.dat already exist,
                // the first copied frame becomes frame3.dat and the search for the next one starts
                // at frame4.dat.
                int fileNumber = 0;
                foreach (FrameInfo frameInfo in oldFrameInfos)
                {
                    if (!newFrameInfos.ContainsName(frameInfo.Name))
                    {
                        string fileName;
                        do
                        {
                            int index;
                            index = ++fileNumber;
                            fileName = framesDirectory + "\\frame" + index.ToString() + ".dat";
                        }
                        while (File.Exists(fileName));
                        File.Copy(frameInfo.FileName, fileName);
                    }
                }
                // The backup is removed with all its files, so old frames whose names also exist
                // in the unpacked set are replaced by the unpacked versions.
                Directory.Delete(backupDirectory, true);
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Does the same as LoadFrames for the layouts folder, using a Layouts2 backup,
        /// layoutOrder.xml and copied files named layout1.dat, layout2.dat and so on.
        /// </summary>
        private void LoadLayouts(LocalSettingsData data)
        {
            string layoutsDirectory;
            string backupDirectory;
            if (this.SharingModeChecked)
            {
                layoutsDirectory = ValleLia.Application.SharingSettings.FullPathDocument + "Layouts";
                backupDirectory = ValleLia.Application.SharingSettings.FullPathDocument + "Layouts2";
            }
            else
            {
                layoutsDirectory = ValleLia.Application.Directories.LocalDataFiles + "Layouts";
                backupDirectory = ValleLia.Application.Directories.LocalDataFiles + "Layouts2";
            }
            if (Directory.Exists(layoutsDirectory))
                Directory.Move(layoutsDirectory, backupDirectory);
            data.LayoutsStream.Position = 0L;
            SectionFileReader.ReadFiles((Stream)data.LayoutsStream, layoutsDirectory);
            if (Directory.Exists(backupDirectory))
            {
                LayoutInfos newLayoutInfos = new LayoutInfos();
                newLayoutInfos.Load(layoutsDirectory + "\\");
                LayoutInfos oldLayoutInfos = new LayoutInfos();
                oldLayoutInfos.Load(backupDirectory + "\\");
                LayoutOrder newLayoutOrder = new LayoutOrder();
                newLayoutOrder.Load(layoutsDirectory + "\\layoutOrder.xml");
                LayoutOrder oldLayoutOrder = new LayoutOrder();
                oldLayoutOrder.Load(backupDirectory + "\\layoutOrder.xml");
                oldLayoutInfos.Sort(oldLayoutOrder);
                // As with frames, the old names come first in the merged order, followed by the
                // unpacked order.
                foreach (LayoutInfo layoutInfo in oldLayoutInfos)
                    oldLayoutOrder.Add(layoutInfo.Name);
                oldLayoutOrder.Add(newLayoutOrder);
                oldLayoutOrder.Save(layoutsDirectory + "\\layoutOrder.xml");
                // Copied layouts take the first free numbered names, and the counter continues
                // from one layout to the next.
                int fileNumber = 0;
                foreach (LayoutInfo layoutInfo in oldLayoutInfos)
                {
                    if (!newLayoutInfos.ContainsName(layoutInfo.Name))
                    {
                        string fileName;
                        do
                        {
                            int index;
                            index = ++fileNumber;
                            fileName = layoutsDirectory + "\\layout" + index.ToString() + ".dat";
                        }
                        while (File.Exists(fileName));
                        File.Copy(layoutInfo.FileName, fileName);
                    }
                }
                Directory.Delete(backupDirectory, true);
            }
            GC.KeepAlive((object)this);
        }

        /// <summary>
        /// Switches both the application and the dialog out of sharing mode and points data,
        /// layouts and frames back at the local copies. Each saved copy in the back fields is used
        /// if present and cleared afterwards, so it is restored at most once. Without a saved copy,
        /// the data comes from the application's local settings and the lists are reloaded and
        /// sorted from the local folder.
        /// </summary>
        private void SetLocalMode()
        {
            string localDataFiles = ValleLia.Application.Directories.LocalDataFiles;
            ValleLia.Application.SharingSettings.SharingModeDocument = false;
            this.SharingModeChecked = false;
            SharingDocumentData sharingDocumentData;
            if (this.backSharingData != null)
                sharingDocumentData = this.backSharingData;
            else
                sharingDocumentData = ValleLia.Application.LocalSettingsData.GetSharingDocumentData(false);
            // These are the same five fields UpdateSharingDocumentPages takes from the shared
            // document, so restoring them undoes that swap.
            this.data.LayoutCreateItems = sharingDocumentData.LayoutCreateItems;
            this.data.LayerCreateItems = sharingDocumentData.LayerCreateItems;
            this.data.PurposeCreateItem = sharingDocumentData.PurposeCreateItem;
            this.data.PartsSubSetCreateItem = sharingDocumentData.PartsSubSetCreateItem;
            this.data.CustomPatterns = sharingDocumentData.CustomPatterns;
            this.backSharingData = (SharingDocumentData)null;
            if (this.backLayoutInfos != null)
            {
                this.layoutInfos = this.backLayoutInfos;
            }
            else
            {
                LayoutOrder layoutOrder = new LayoutOrder();
                layoutOrder.Load(localDataFiles + "Layouts\\layoutOrder.xml");
                this.layoutInfos = new LayoutInfos();
                this.layoutInfos.Load(localDataFiles + "Layouts\\");
                this.layoutInfos.Sort(layoutOrder);
            }
            this.backLayoutInfos = (LayoutInfos)null;
            if (this.backFrameInfos != null)
            {
                this.frameInfos = this.backFrameInfos;
            }
            else
            {
                FrameOrder frameOrder = new FrameOrder();
                frameOrder.Load(localDataFiles + "Frames\\frameOrder.xml");
                this.frameInfos = new FrameInfos();
                this.frameInfos.Load(localDataFiles + "Frames\\");
                this.frameInfos.Sort(frameOrder);
            }
            this.backFrameInfos = (FrameInfos)null;
        }
    }
}
