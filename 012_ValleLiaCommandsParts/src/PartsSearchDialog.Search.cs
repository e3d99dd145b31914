using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// Provides the search dialog box of the parts.
    /// </summary>
    public partial class PartsSearchDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
    {
        /// <summary>
        /// Creates an image for display from the parts data.
        /// </summary>
        private void CreateImage()
        {
            // Create an image size.
            System.Drawing.Size size = new System.Drawing.Size(150, 150);

            // Creates a shading color.
            System.Drawing.Color color = System.Drawing.Color.FromArgb(209, 216, 194);

            // It finalizes shading panel while exiting.
            try
            {
                // The queue of building bill of material entity images is drained fully before any
                // part image is taken, so part previews wait until every entity image is done.
                // Cancelling this token makes Take throw OperationCanceledException, which is the
                // only way out of the endless part loop below; the finally block still finalizes
                // the shading panel on this thread.
                CancellationToken cancelToken = this.imageCreateCancelTokenSource.Token;

                #region Performs the image create of the building bill of material entity.
                // Whether the image create queue of the building bill of material entity is exits?
                if (this.entityImageCreateQueue != null)
                {
                    // Whether the image create queue is not terminal?
                    while (!this.entityImageCreateQueue.IsCompleted)
                    {
                        // Gets the arguments of the image create.
                        ImageCreateArgs args;
                        if (!this.entityImageCreateQueue.TryTake(out args, Timeout.Infinite, cancelToken))
                            break;

                        // Declare the image.
                        System.Drawing.Image image = null;

                        // Whether the image storage destination is present?
                        if (args.ImageStore != null)
                        {
                            // Gets from the image storage destination.
                            image = args.ImageStore.Find(args.ImageKey);
                        }

                        // Whether the image is absent?
                        if (image == null)
                        {
                            // Gets an image of the parts data.
                            image = this.command.CreateShadingPreviewBitmap(args.PartsItem, size, color);

                            // Whether the image is absent?
                            if (image == null)
                                continue;  // Processing proceeding to next.

                            // Whether the image storage destination is present?
                            if (args.ImageStore != null)
                            {
                                // Add it to the storage destination of the image.
                                args.ImageStore.Add(args.ImageKey, image);
                            }
                        }

                        // Carried out in UI thread.
                        if (!this.IsDisposed)
                        {
                            // Create an action by carrying out the image create result reflect process.
                            Action<object, object> action = this.SetEntityImageCreateResult;

                            // The image create result is reflected.
                            this.Invoke(action, args.Key, image);
                        }
                    }
                }
                #endregion

                #region Performs the image create of the part.
                // Repeats the image create of the part.
                while (true)
                {
                    // Acquires the arguments of the image create.
                    ImageCreateArgs args = this.partsImageCreateQueue.Take(cancelToken);

                    // Declares the image.
                    System.Drawing.Image image = null;

                    // Whether the image storage destination is present?
                    if (args.ImageStore != null)
                    {
                        // Gets from the image storage destination.
                        image = args.ImageStore.Find(args.ImageKey);
                    }

                    // Whether the image is absent?
                    if (image == null)
                    {
                        // Gets an image of the parts data.
                        image = this.command.CreateShadingPreviewBitmap(args.PartsItem, size, color);

                        // Whether the image is absent?
                        if (image == null)
                            continue;  // Processing proceeding to next.

                        // Whether the image storage destination is present?
                        if (args.ImageStore != null)
                        {
                            // Add it to the storage destination of the image.
                            args.ImageStore.Add(args.ImageKey, image);
                        }
                    }

                    // Carried out in UI thread.
                    if (!this.IsDisposed)
                    {
                        // Create an action by carrying out the image create result reflect process.
                        Action<object, object> action = this.SetPartsImageCreateResult;

                        // The image create result is reflected.
                        this.Invoke(action, args.Key, image);
                    }
                }
                #endregion
            }
            finally
            {
                // It finalizes shading panel.
                ShadingImageCreator.FinalizeShadingPanel();
            }
        }

        /// <summary>
        /// It reflects the image create result of the building bill of material entity.
        /// </summary>
        /// <param name="arg0">An object of the unique part ID of the sheet, tree folder, parts ID is stored.</param>
        /// <param name="arg1">The image of the part data is stored.</param>
        private void SetEntityImageCreateResult(object arg0, object arg1)
        {
            // Acquire parts ID.
            string key = arg0 as string;

            // Whether it is empty string?
            if (string.IsNullOrEmpty(key))
                return;  // This return.

            // Acquire the page index from the parts ID.
            int index;
            // The entity result key is a page index written as a decimal string, for example "3"
            // sets entityImages[3]; a key that does not parse is dropped without effect.
            if (!int.TryParse(key, out index))
                return;
            
            // Acquire image.
            System.Drawing.Image image = arg1 as System.Drawing.Image;

            // Whether the image are absent?
            if (image == null)
                return;  // This return.

            // Set in entity images.
            this.entityImages[index] = image;

            // Whether it is the current page?
            if (this.pageIndex == index)
            {
                // Update the base entity.
                this.UpdateBaseEntity();
            }
        }

        /// <summary>
        /// It reflects the image create result of the parts.
        /// </summary>
        /// <param name="arg0">An object of the unique part ID of the sheet, tree folder, parts ID is stored.</param>
        /// <param name="arg1">The image of the part data is stored.</param>
        private void SetPartsImageCreateResult(object arg0, object arg1)
        {
            // Acquire parts ID.
            string key = arg0 as string;

            // Whether it is empty string?
            if (string.IsNullOrEmpty(key))
                return;  // This return.
            
            // Acquire the image.
            System.Drawing.Image image = arg1 as System.Drawing.Image;

            // Whether the image are absent?
            if (image == null)
                return;  // This return.

            // Acquire parts ID.
            PartsID partsID = new PartsID(key);
            
            // Whether the parts ID is absent?
            if (partsID == null)
                return;  // This return.

            // Whether the ID of the parts is stored in the list of search results?
            if (this.partsListView.Contains(partsID))
            {
                // The image are sent to the parts list view.
                this.partsListView.SetImage(partsID, image);
            }
        }

        /// <summary>
        /// Start a search of the parts.
        /// </summary>
        private void StartSearch()
        {
            // Validate in input contents.
            this.conditionDataGridView.EndEdit();

            // Make the search button disable.
            this.searchButton.Enabled = false;

            // Error handling.
            try
            {
                #region Set a part of search execution.
                // Whether validation of the condition is normal?
                if (!this.ValidateConditions())
                    return;  // This return. Start of the search is suspended.

                // Get a matching condition expression.
                MatchingExpression expression = this.GetMatchingExpression();

                // Whether the matching condition expression is absent?
                if (expression == null)
                    return;  // This return. Start of the search is suspended.

                // Stop the search.
                this.StopSearch();
                
                // The parts of part list view is deleted.
                this.partsListView.Clear();
                
                // A default part name fill weight is applied to the last part list view.
                this.partsListView.DefaultPropertyNameFillWeight = this.partsListView.LastUpdatePropertyNameFillWeight;

                // The part list view is invalidated.
                this.partsListView.Refresh();

                // Make the notice message of the search start case and search doing case display.
                this.descriptionLabel.Visible = true;
                // Refresh repaints each label at once, because this method runs on the UI thread
                // and the queued paint messages would otherwise wait until it returns.
                this.descriptionLabel.Refresh();
                this.completeLabel.Visible = false;
                this.completeLabel.Refresh();
                this.runningLabel.Visible = true;
                this.runningLabel.Refresh();
                this.progressPictureBox.Visible = true;
                this.progressPictureBox.Refresh();

                // Reset the hit count of search results.
                this.resultCountLabel.Text = "0";
                // The count restarts at "0" here and is raised by SetSearchResult for each hit
                // reported through Invoke.
                this.resultCountLabel.Refresh();
                #endregion
                
                #region Set a part of search parameters.
                // Create a search arguments.
                SearchArgs args = new SearchArgs();

                // Get a search part of the system.
                string keyTree01 = "Cmd.Parts.PartsSearchDialog.SearchSystem";
                // The three catalog flags are read from application parameters at search start and
                // default to true, so a missing setting searches all three catalogs.
                args.SearchSystemParts = ValleLia.Application.Parameters.GetBoolean(keyTree01, true);

                // Get a search part of the user.
                string keyTree02 = "Cmd.Parts.PartsSearchDialog.SearchUser";
                args.SearchUserParts = ValleLia.Application.Parameters.GetBoolean(keyTree02, true);

                // Get a search part of the manufacturer.
                string keyTree03 = "Cmd.Parts.PartsSearchDialog.SearchMaker";
                args.SearchMakerParts = ValleLia.Application.Parameters.GetBoolean(keyTree03, true);

                // Get a shared use status.
                args.UseSharingParts = this.UseSharing;

                // Get a display language in part tree.
                args.Language = this.Language;

                // Set a matching condition expression.
                args.Expression = expression;

                // Get aggregate group key.
                string keyAggregateGroupKey = "Cmd.Parts.PartsSearchDialog.AggregateGroupKey";
                // A null or empty group key disables the aggregate group filter in
                // SearchPartsTreeItem; any other value keeps only items whose key matches exactly.
                args.AggregateGroupKey = ValleLia.Application.Parameters.GetString(keyAggregateGroupKey, null);

                // Set the current search arguments.
                this.currentSearchArgs = args;
                #endregion

                // Start part search.
                this.StartSearchCore();

                // Update histories of the search condition.
                this.UpdateHistories();
            }
            finally
            {
                // Make the search button available.
                this.searchButton.Enabled = true;
            }
        }

        /// <summary>
        /// Start search part of the core.
        /// </summary>
        private void StartSearchCore()
        {
            // Create a cancellation token source for search part.
            CancellationTokenSource cancelTokenSource = new CancellationTokenSource();

            // Keep it to use a process of the interrupt.
            this.searchCancelTokenSource = cancelTokenSource;

            // Assign the cancellation token to the search arguments.
            this.currentSearchArgs.CancelToken = cancelTokenSource.Token;

            // Create a search part task.
            this.searchTask = new Task(
                this.SearchParts, cancelTokenSource.Token, TaskCreationOptions.LongRunning);

            // Create a search part completed task.
            this.searchCompletedTask =
                this.searchTask.ContinueWith(
                    this.SearchCompleted, cancelTokenSource.Token,
                    TaskContinuationOptions.OnlyOnRanToCompletion,
                    TaskScheduler.FromCurrentSynchronizationContext());

            // Start the search of a part.
            this.searchTask.Start();
        }

        /// <summary>
        /// Stop a search of the parts.
        /// </summary>
        private void StopSearch()
        {
            // Whether a search of parts is running?
            if (this.searchTask != null)
            {
                // Error handling.
                try
                {
                    // Have to signal the cancellation token
                    this.searchCancelTokenSource.Cancel();

                    // Waits for completion of search part task.
                    while (!this.searchTask.Wait(100))
                    {
                        // Performs event wait.
                        System.Windows.Forms.Application.DoEvents();
                    }

                    // Waits for completion of search part completed task.
                    while (!this.searchCompletedTask.Wait(100))
                    {
                        // Performs event wait.
                        System.Windows.Forms.Application.DoEvents();
                    }
                }
                catch (AggregateException ex) 
                {
                    // Handle group by the exception.
                    foreach (var e in ex.InnerExceptions) 
                    {
                        // Error handling.
                        if (!(e is OperationCanceledException))
                            throw;
                    }

                    // Make the search doing notice message not displayed and displayed the search completed notice message.
                    this.completeLabel.Visible = false;
                    // This runs only when every inner exception was a cancellation; any other
                    // exception is rethrown through the outer AggregateException. The labels are
                    // hidden because OnlyOnRanToCompletion keeps SearchCompleted from running on a
                    // cancelled search.
                    this.runningLabel.Visible = false;
                    this.progressPictureBox.Visible = false;
                }
                finally
                {
                    // Release the searchTask resource.
                    if (this.searchTask != null)
                        this.searchTask.Dispose();

                    // Release the searchCompletedTask resource.
                    if (this.searchCompletedTask != null)
                        this.searchCompletedTask.Dispose();

                    // Release the cancellation token source for search part resource.
                    if (this.searchCancelTokenSource != null)
                        this.searchCancelTokenSource.Dispose();

                    // Clear out the search part task.
                    this.searchTask = null;

                    // Clear out the search part completed task.
                    this.searchCompletedTask = null;

                    // Clear out the cancellation token source for search part.
                    this.searchCancelTokenSource = null;
                }
            }
        }

        /// <summary>
        /// Start search part of the suspend process.
        /// </summary>
        private void ResumeSearch()
        {
            // Get a current search arguments.
            SearchArgs args = this.currentSearchArgs;
            
            // Whether a current search arguments is present and a search part is not start search part?
            if (args != null && this.searchTask == null)
            {
                // Returns if not suspended.
                if (!args.Suspended)
                    return;  // This return.

                // Make the search button disable.
                this.searchButton.Enabled = false;

                // Error handling.
                try
                {
                    // Make the notice message of the search start case and search doing case display.
                    this.completeLabel.Visible = false;
                    // A resumed search keeps the list and hit count from the suspended run and
                    // only continues from the saved ResumeTreeType, ResumeTreePath,
                    // ResumeTreeItemID and ResumeItemID.
                    this.runningLabel.Visible = true;
                    this.progressPictureBox.Visible = true;

                    // Start part search.
                    this.StartSearchCore();
                }
                finally
                {
                    // Make the search button available.
                    this.searchButton.Enabled = true;
                }
            }
        }

        /// <summary>
        /// The search parts completed process.
        /// </summary>
        /// <param name="searchTask">A task object.</param>
        private void SearchCompleted(Task searchTask)
        {
            // The search doing notice message is not displayed and the search completed notice message is displayed.
            this.completeLabel.Visible = true;
            // This continuation runs on the UI thread through the synchronization context captured
            // in StartSearchCore, and only when SearchParts ran to completion, so a cancelled
            // search never reaches here and never shows the no-match message.
            this.runningLabel.Visible = false;
            this.progressPictureBox.Visible = false;

            // Release the search part task resource.
            if (this.searchTask != null)
                this.searchTask.Dispose();

            // Release the cancellation token source for search part resource.
            if (this.searchCancelTokenSource != null)
                this.searchCancelTokenSource.Dispose();

            // Clear out the search part task.
            this.searchTask = null;

            // Clear out the cancellation token source for search part.
            this.searchCancelTokenSource = null;

            // Whether any hits does not occur?
            if (this.partsListView.ItemCount == 0)
            {
                // A notice message is displayed.
                ValleLia.Application.MessageBox.ShowInformation("一致する部材は見つかりませんでした。", this.Text);
            }
        }

        /// <summary>
        /// Search for parts.
        /// </summary>
        private void SearchParts()
        {
            // Acquire the cancel token of search.
            CancellationToken cancelToken = this.currentSearchArgs.CancelToken;
            
            #region Search for the user's part picture image.
            // Whether the search of parts involving user make is required?
            if (this.currentSearchArgs.SearchUserParts)
            {
                // Whether starting with search of the user part is?
                if (this.currentSearchArgs.ResumeTreeType == null ||
                    this.currentSearchArgs.ResumeTreeType == "User")
                {
                    // It is a user.
                    this.currentSearchArgs.ResumeTreeType = "User";

                    // Check cancel.
                    cancelToken.ThrowIfCancellationRequested();

                    // Whether using the sharing?
                    if (this.currentSearchArgs.UseSharingParts)
                    {
                        // Gets when using the common parts part tree.
                        string treeName01 = "機器･器具[部材]";
                        // Both the user and maker branches pass PreviousValuesUserParts and a null
                        // parametric store, so SearchPartsTreeItem returns before the parametric
                        // settings loop for these trees.
                        SpotPartsTree spotPartsTree = ValleLia.Application.SpotPartsTreeUserSharing.FindTreeByName(treeName01);

                        // Gets when using the common part search database.
                        PartsSearchDatabase db = this.PartsSearchDatabaseUserSharing;
                        
                        // Gets a common image saving destination.
                        ImageStore imageStore = this.ImageStoreUserSharing;

                        // Gets the sheet of the common part.
                        PartsSheets loadPartsSheets = this.LoadPartsSheetsUserSharing;

                        // Search the parts of the part tree.
                        this.SearchPartsTree(spotPartsTree, db, imageStore, loadPartsSheets, this.PreviousValuesUserParts, null);
                    }
                    else
                    {
                        // Gets when editing the part tree of the user.
                        string treeName02 = "機器･器具[部材]";
                        // In the local branch the tree, search database, image store and sheets
                        // all come from the local sources, so results and cached images stay
                        // separate from the shared ones.
                        SpotPartsTree spotPartsTree =
                            ValleLia.Application.SpotPartsTreeUserLocal.FindTreeByName(treeName02);

                        // Gets when editing the part search database of the user.
                        PartsSearchDatabase db = this.PartsSearchDatabaseUserLocal;

                        // Gets an image saving destination when editing the user.
                        ImageStore imageStore = this.ImageStoreUserLocal;

                        // Gets the sheet of the part search edit now user.
                        PartsSheets loadPartsSheets = this.LoadPartsSheetsUserLocal;

                        // Search the parts of the part tree.
                        this.SearchPartsTree(spotPartsTree, db, imageStore, loadPartsSheets, this.PreviousValuesUserParts, null);
                    }
                    
                    // It finishes search about this type.
                    this.currentSearchArgs.ResumeTreeType = null;
                }
            }
            #endregion

            #region Search for the manufacturer's part picture image.
            // Whether the search of parts involving maker make is required?
            if (this.currentSearchArgs.SearchMakerParts)
            {
                // Whether starting with search of the manufacturer part is?
                if (this.currentSearchArgs.ResumeTreeType == null ||
                    this.currentSearchArgs.ResumeTreeType == "Maker")
                {
                    // It is a manufacturer.
                    this.currentSearchArgs.ResumeTreeType = "Maker";

                    // Check cancel.
                    cancelToken.ThrowIfCancellationRequested();

                    // Whether using the sharing?
                    if (this.currentSearchArgs.UseSharingParts)
                    {
                        // Gets when using the common parts part tree.
                        string treeName02 = "機器･器具[部材]";
                        // A cancel between trees leaves ResumeTreeType at "Maker" so a resumed
                        // search skips the user block, whose ResumeTreeType check fails, and
                        // restarts here; setting it back to null after the tree lets later blocks
                        // run on a fresh or finished pass.
                        SpotPartsTree spotPartsTree = ValleLia.Application.SpotPartsTreeMakerSharing.FindTreeByName(treeName02);

                        // Gets when using the common part search database.
                        PartsSearchDatabase db = this.PartsSearchDatabaseMakerSharing;
                        
                        // Gets a common image saving destination.
                        ImageStore imageStore = this.ImageStoreMakerSharing;

                        // Gets the sheet of the common part.
                        PartsSheets loadPartsSheets = this.LoadPartsSheetsMakerSharing;

                        // Search the parts of the part tree.
                        this.SearchPartsTree(spotPartsTree, db, imageStore, loadPartsSheets, this.PreviousValuesUserParts, null);
                    }
                    else
                    {
                        // Gets when editing the part tree of the manufacturer.
                        string treeName01 = "機器･器具[部材]";
                        // Sources are picked in pairs with the sharing flag; mixing a shared tree
                        // with a local database would look up folders by sheet and folder IDs that
                        // may not be there.
                        SpotPartsTree spotPartsTree =
                            ValleLia.Application.SpotPartsTreeMakerLocal.FindTreeByName(treeName01);

                        // Gets when editing the part search database of the manufacturer.
                        PartsSearchDatabase db = this.PartsSearchDatabaseMakerLocal;

                        // Gets an image saving destination when editing the manufacturer.
                        ImageStore imageStore = this.ImageStoreMakerLocal;

                        // Gets the sheet of the part search edit now manufacturer.
                        PartsSheets loadPartsSheets = this.LoadPartsSheetsMakerLocal;

                        // Search the parts of the part tree.
                        this.SearchPartsTree(spotPartsTree, db, imageStore, loadPartsSheets, this.PreviousValuesUserParts, null);
                    }

                    // It finishes search about this type.
                    this.currentSearchArgs.ResumeTreeType = null;
                }
            }
            #endregion

            #region Search for the system's part picture image.
            // Whether the search of parts involving system make is required?
            if (this.currentSearchArgs.SearchSystemParts)
            {
                // Whether starting with search of the system part is?
                if (this.currentSearchArgs.ResumeTreeType == null ||
                    this.currentSearchArgs.ResumeTreeType == "System")
                {
                    // It is a system.
                    this.currentSearchArgs.ResumeTreeType = "System";

                    // Check cancel.
                    cancelToken.ThrowIfCancellationRequested();

                    // Unlike the user and maker branches, the system tree, search database and
                    // image store are chosen by the display language, and only this branch passes
                    // parametric settings, so parametric folder entries are listed only for system
                    // parts.
                    string treeName0 = "機器･器具[部材]";
                    // The tree name is the same for all catalogs; if FindTreeByName returns null,
                    // SearchPartsTree returns at once and this catalog yields no hits.
                    SpotPartsTree spotPartsTree =
                        ValleLia.Application.get_SpotPartsTreeSystem(this.currentSearchArgs.Language).FindTreeByName(treeName0);

                    // Gets when using the part search database of the system.
                    PartsSearchDatabase db =
                        this.PartsSearchDatabaseSystem(this.currentSearchArgs.Language);

                    // Gets a common image saving destination.
                    ImageStore imageStore =
                        this.get_ImageStoreSystem(this.currentSearchArgs.Language);

                    // Gets the sheet of the system part.
                    PartsSheets loadPartsSheets = this.LoadPartsSheetsSystem;

                    // Gets when using the part settings of the system.
                    SettingsProvider partsPreviousValues = this.get_PreviousValuesMachine(this.currentSearchArgs.Language);
                    
                    // Gets when using the common parametric settings.
                    SettingsProvider parametricPreviousValues = this[this.currentSearchArgs.Language];

                    // Search the parts of the part tree.
                    this.SearchPartsTree(spotPartsTree, db, imageStore, loadPartsSheets, partsPreviousValues, parametricPreviousValues);
                    
                    // It finishes search about this type.
                    this.currentSearchArgs.ResumeTreeType = null;
                }
            }
            #endregion
        }

        /// <summary>
        /// Search for the parts of the part tree.
        /// </summary>
        /// <param name="spotPartsTree">The part tree.</param>
        /// <param name="partsSearchDatabase">The database of the part search.</param>
        /// <param name="imageStore">The image saving destination.</param>
        /// <param name="loadPartsSheets">Part sheet data that has been loaded.</param>
        /// <param name="previousValues">Store destination of the part settings.</param>
        /// <param name="parametricPreviousValues">Common parametric settings store destination</param>
        private void SearchPartsTree(
            SpotPartsTree spotPartsTree,
            PartsSearchDatabase partsSearchDatabase,
            ImageStore imageStore,
            PartsSheets loadPartsSheets,
            SettingsProvider previousValues,
            SettingsProvider parametricPreviousValues)
        {
            // It is the target of the search whether it is checked?
            if (spotPartsTree == null || !string.IsNullOrEmpty(spotPartsTree.CtrlClass))
                return;  // Search it.

            //Acquire the cancel token of search.
            var cancelToken = this.currentSearchArgs.CancelToken;

            #region If it has been suspended, is set to the resumable state.
            // Whether it has been suspended?
            if (cancelToken.IsCancellationRequested)
            {
                // Whether the resume search position is not kept yet?
                if (this.currentSearchArgs.ResumeTreePath == null)
                {
                    // Resume the search position Keep the part tree.
                    this.currentSearchArgs.ResumeTreePath = spotPartsTree.FullPath;
                }

                // Exception
                cancelToken.ThrowIfCancellationRequested();
            }

            // Whether the tree items of this tree are skipped?
            bool skipTreeItems = false;

            // Whether restarting the search from the process of the suspend is?
            if (this.currentSearchArgs.ResumeTreePath != null)
            {
                // Acquire the path to the part of the search.
                string path = spotPartsTree.FullPath;

                // Check whether to search from a part of folder to be stored?
                if (this.currentSearchArgs.ResumeTreePath == path)
                {
                    // Flag to resume off and search proceeds.
                    this.currentSearchArgs.ResumeTreePath = null;
                }
                // If it returns the parent, proceed the search partially.
                else if (this.currentSearchArgs.ResumeTreePath.StartsWith(path + @"\"))
                {
                    // Only the child trees are searched.
                    skipTreeItems = true;
                }
                else
                {
                    // It returns because search has been performed.
                    return;
                }
            }
            #endregion

            #region Searches for the child of the tree item.
            // Whether the tree items are searched?
            if (!skipTreeItems)
            {
                // Search for the child of the tree item.
                for (int index = 0; index < spotPartsTree.TreeItemCount; index++)
                {
                    // Search the parts of the part tree item.
                    this.SearchPartsTreeItem(
                        spotPartsTree.get_TreeItem(index), partsSearchDatabase,
                        imageStore, loadPartsSheets, previousValues, parametricPreviousValues);
                }
            }
            #endregion

            #region Search for part of tree entities.
            // Searches for a tree entity.
            for (int index = 0; index < spotPartsTree.Count; index++)
            {
                // Part tree Searches for a tree entity.
                this.SearchPartsTree(
                    spotPartsTree[index], partsSearchDatabase, imageStore,
                    loadPartsSheets, previousValues, parametricPreviousValues);
            }
            #endregion
        }

        /// <summary>
        /// Search for the parts of the part tree item.
        /// </summary>
        /// <param name="spotPartsTreeItem">The part tree item.</param>
        /// <param name="partsSearchDatabase">The database of the part search.</param>
        /// <param name="imageStore">The image saving destination.</param>
        /// <param name="loadPartsSheets">Part sheet data that has been loaded.</param>
        /// <param name="previousValues">Store destination of the part settings.</param>
        /// <param name="parametricPreviousValues">Common parametric settings store destination</param>
        private void SearchPartsTreeItem(
            SpotPartsTreeItem spotPartsTreeItem,
            PartsSearchDatabase partsSearchDatabase,
            ImageStore imageStore,
            PartsSheets loadPartsSheets,
            SettingsProvider previousValues,
            SettingsProvider parametricPreviousValues)
        {
            // It is the target of the search whether it is checked?
            if (spotPartsTreeItem == null)
                return;  // Search it.

            //Acquire the cancel token of search.
            var cancelToken = this.currentSearchArgs.CancelToken;

            #region If it has been suspended, is set to the resumable state.
            // Whether it has been suspended?
            if (cancelToken.IsCancellationRequested)
            {
                // Resume the search position Keep the part tree.
                this.currentSearchArgs.ResumeTreePath = spotPartsTreeItem.Parent.FullPath;

                // Resume the search position Keep the part tree item.
                if (this.currentSearchArgs.ResumeTreeItemID == null)
                {
                    // Resume the search position Keep the part tree item.
                    this.currentSearchArgs.ResumeTreeItemID = spotPartsTreeItem.FolderFullID;
                }

                // Exception
                cancelToken.ThrowIfCancellationRequested();
            }

            // Whether restarting the search from the process of the suspend is?
            if (this.currentSearchArgs.ResumeTreeItemID != null)
            {
                // Whether the accesses the location just finished there?
                if (this.currentSearchArgs.ResumeTreeItemID == spotPartsTreeItem.FolderFullID)
                    this.currentSearchArgs.ResumeTreeItemID = null;
                else
                    return;  // It returns because search has been performed.
            }
            #endregion

            #region Acquires the parts search folder.
            // Acquire the parts search folder.
            PartsSearchFolder partsSearchFolder =
                partsSearchDatabase.FindFolder(spotPartsTreeItem.SheetID, spotPartsTreeItem.FolderID);
            
            // Whether the parts search folder is absent?
            if (partsSearchFolder == null)
            {
                // Acquire the parts sheet.
                PartsSheet partsSheet =
                    loadPartsSheets.GetPartsSheet(spotPartsTreeItem.SheetID);

                // Whether the parts sheet is absent?
                if (partsSheet == null)
                    return;  // It returns because search has been performed.

                // Creates the parts search sheet.
                PartsSearchSheet partsSearchSheet =
                    partsSheet.CreatePartsSearchSheet(ValleLia.Application.PropertyPartsOrder);

                // Whether the parts search sheet is absent?
                if (partsSearchSheet == null)
                    return;  // It returns because search has been performed.
                
                // Add the parts search sheet.
                partsSearchDatabase.Add(partsSearchSheet);

                // Whether the parts search database is read only?
                if (!partsSearchDatabase.ReadOnly)
                {
                    // Save the parts search sheet.
                    partsSearchDatabase.SaveSheet(partsSearchSheet.ID);
                }

                // Acquire the parts search folder.
                partsSearchFolder =
                    partsSearchDatabase.FindFolder(spotPartsTreeItem.SheetID, spotPartsTreeItem.FolderID);

                // Whether the parts search folder is absent?
                if (partsSearchFolder == null)
                    return;  // It returns because search has been performed.
            }

            // Whether hide the contents of the parts search folder?
            if (partsSearchFolder.Hidden)
                return;  // It returns because search has been performed.
            #endregion

            #region Acquires the parts search items in the parts search folder.
            // It repeats processing for each part search item.
            foreach (PartsSearchItem partsSearchItem in partsSearchFolder)
            {
                #region Acquires the parts search items in the parts search folder.
                // If it has been aborted, configured to resume status.
                if (this.currentSearchArgs.CancelToken.IsCancellationRequested)
                {
                    // Resume the search position Keep the part tree.
                    this.currentSearchArgs.ResumeTreePath = spotPartsTreeItem.Parent.FullPath;

                    // Resume the search position Keep the part tree item.
                    this.currentSearchArgs.ResumeTreeItemID = spotPartsTreeItem.FolderFullID;

                    // Resume the search position Keep the parts search item.
                    if (this.currentSearchArgs.ResumeItemID == null)
                    {
                        // Resume the search position Keep the parts search item.
                        this.currentSearchArgs.ResumeItemID = partsSearchItem.ID;
                    }

                    // Search cancellation token.
                    this.currentSearchArgs.CancelToken.ThrowIfCancellationRequested();
                }

                // Whether restarting the search from the process of the suspend is?
                if (this.currentSearchArgs.ResumeItemID != null)
                {
                    // Whether the accesses the location just finished there?
                    if (this.currentSearchArgs.ResumeItemID == partsSearchItem.ID)
                        this.currentSearchArgs.ResumeItemID = null;
                    else
                        continue;  // Processing proceeding to next target.
                }
                #endregion

                #region Validations the parts search items.
                // Whether hiding?
                if (partsSearchItem.Hidden)
                    continue;  // Processing proceeding to next target.

                // Whether restricting the aggregate group key?
                if (!string.IsNullOrEmpty(this.currentSearchArgs.AggregateGroupKey))
                {
                    // Whether the aggregate group key are different?
                    if (partsSearchItem.AggregateGroupKey != this.currentSearchArgs.AggregateGroupKey)
                        continue;  // Processing proceeding to next target.
                }
                #endregion

                #region Search of part data that has been cached.
                // Acquire the partsID.
                PartsID partsID =
                    new PartsID(spotPartsTreeItem.SheetID, spotPartsTreeItem.FolderID, partsSearchItem.ID);
                
                // Acquire the unique part ID.
                string fullID = partsID.FullID;

                // Create the search Item.
                SearchItem searchItem = null;

                // Does the cache exist?
                if (!this.searchItems.TryGetValue(fullID, out searchItem))
                {
                    // Create the search Item.
                    searchItem = this.CreateSearchItem(partsID, null, partsSearchItem, spotPartsTreeItem, previousValues);

                    // Storing the search Item.
                    this.searchItems.TryAdd(fullID, searchItem);
                }
                #endregion

                #region Evaluation of conditional expression.
                // Create a properties of the part that matched the conditions.
                HashSet<string> properties = new HashSet<string>();

                // Create a permitted figure type of the part that matched the conditions.
                HashSet<string> enableFigureTypes = new HashSet<string>();

                // Validation of the search results.
                if (!this.currentSearchArgs.Expression.IsMatch(searchItem, properties, enableFigureTypes))
                    continue;  // Processing proceeding to next target.
                #endregion

                #region Obtaining the image storage top image
                // Gets the key of the image.
                string imageKey =
                    spotPartsTreeItem.IsUserParts ? spotPartsTreeItem.SheetID :
                    string.Format("{0}-{1}", spotPartsTreeItem.SheetID, spotPartsTreeItem.FolderID);

                // Gets from the image save destination.
                System.Drawing.Image image = imageStore.Find(imageKey);
                    
                // Whether the image is absent?
                if (image == null)
                {
                    // The image create start.
                    this.BeginCreateImage(partsID, imageKey, imageStore, loadPartsSheets);
                }
                #endregion

                #region Adding part in part list view.
                // Carried out in UI thread.
                if (!this.IsDisposed)
                {
                    // Create an action by carrying out the search result reflect process.
                    Action<object, object, object, object, object, object> action = this.SetSearchResult;

                    // The search result is reflected.
                    this.Invoke(action, partsID, partsID, this.GetProperties(searchItem), image, properties, enableFigureTypes);
                }
                #endregion
            }
            #endregion

            // Whether the part folder setting of the user is absent?
            if (parametricPreviousValues == null)
                return;  // Skip the setting process of the folder.

            // Whether it is the part settings of the user?
            if (!partsSearchFolder.IsParametric)
                return;  // Skip the setting process of the folder.

            #region The acquisition of the settings.
            // Gets the item count.
            int count = 
                StringConvert.ToInt32(
                    parametricPreviousValues.GetString(spotPartsTreeItem.FolderFullID + "|Count", ""));

            // Gets the item.
            for (int index = 0; index < count; index++)
            {
                // Gets the ID.
                string id = 
                    parametricPreviousValues.GetString(spotPartsTreeItem.FolderFullID + "|ID." + index, "");

                // Gets the ID base.
                string idBase =
                    parametricPreviousValues.GetString(spotPartsTreeItem.FolderFullID + "|IDBase." + index, "");
                
                // Check cancel.
                if (this.currentSearchArgs.CancelToken.IsCancellationRequested)
                {
                    // Resume the search position Keep the part tree.
                    this.currentSearchArgs.ResumeTreePath = spotPartsTreeItem.Parent.FullPath;

                    // Resume the search position Keep the part tree item.
                    this.currentSearchArgs.ResumeTreeItemID = spotPartsTreeItem.FolderFullID;

                    // Resume the search position Keep the parts search item.
                    if (this.currentSearchArgs.ResumeItemID == null)
                    {
                        // Resume the search position Keep the parts search item.
                        this.currentSearchArgs.ResumeItemID = id;
                    }

                    // Check cancel.
                    this.currentSearchArgs.CancelToken.ThrowIfCancellationRequested();
                }

                // Whether restarting the search from the process of the suspend is?
                if (this.currentSearchArgs.ResumeItemID != null)
                {
                    // Whether the accesses the location just finished there?
                    if (this.currentSearchArgs.ResumeItemID == id)
                        this.currentSearchArgs.ResumeItemID = null;
                    else
                        continue;  // Processing proceeding to next target.
                }

                // Search the parts of the part search item.
                PartsSearchItem partsSearchItem = partsSearchFolder.FindItem(idBase);

                // Whether is the part search item?
                if (partsSearchItem == null || partsSearchItem.Hidden)
                    continue;  // Processing proceeding to next target.

                // Whether restricting the aggregate group key?
                if (!string.IsNullOrEmpty(this.currentSearchArgs.AggregateGroupKey))
                {
                    // Whether the aggregate group key are different?
                    if (partsSearchItem.AggregateGroupKey != this.currentSearchArgs.AggregateGroupKey)
                        continue;  // Processing proceeding to next target.
                }
                #endregion

                #region Search of part data that has been cached.
                // Acquire the partsID.
                PartsID partsID =
                    new PartsID(spotPartsTreeItem.SheetID, spotPartsTreeItem.FolderID, id);

                // Acquire the partsID base.
                PartsID partsIDBase =
                    new PartsID(spotPartsTreeItem.SheetID, spotPartsTreeItem.FolderID, idBase);

                // Acquire the unique part ID.
                string fullID = partsID.FullID;

                // Create the search Item.
                SearchItem searchItem = null;

                // Does the cache exist?
                if (!this.searchItems.TryGetValue(fullID, out searchItem))
                {
                    // Create the search Item.
                    searchItem = this.CreateSearchItem(partsID, partsIDBase, partsSearchItem, spotPartsTreeItem, previousValues);

                    // Storing the search Item.
                    this.searchItems.TryAdd(fullID, searchItem);
                }
                #endregion

                #region Evaluation of conditional expression.
                // Create a properties of the part that matched the conditions.
                HashSet<string> properties = new HashSet<string>();

                //Create a permitted shape type of the part that matched the conditions.
                HashSet<string> enableFigureTypes = new HashSet<string>();

                // Validation of the search results.
                if (!this.currentSearchArgs.Expression.IsMatch(searchItem, properties, enableFigureTypes))
                    continue;  // Processing proceeding to next target.
                #endregion

                #region Obtaining image storage top image.
                // Gets the key of the image.
                string imageKey =
                    spotPartsTreeItem.IsUserParts ? spotPartsTreeItem.SheetID :
                    string.Format("{0}-{1}", spotPartsTreeItem.SheetID, spotPartsTreeItem.FolderID);

                // Gets from the image save destination.
                System.Drawing.Image image = imageStore.Find(imageKey);

                // Whether the image is absent?
                if (image == null)
                {
                    // The image create start.
                    this.BeginCreateImage(partsID, imageKey, imageStore, loadPartsSheets);
                }
                #endregion

                #region Adding part in part list view.
                // Carried out in UI thread.
                if (!this.IsDisposed)
                {
                    // Create an action by carrying out the search result reflect process.
                    Action<object, object, object, object, object, object> action = this.SetSearchResult;

                    // The search result is reflected.
                    this.Invoke(action, partsID, partsIDBase, this.GetProperties(searchItem), image, properties, enableFigureTypes);
                }
                #endregion
            }

            // Clear out the ID of the resume search parts.
            this.currentSearchArgs.ResumeItemID = null;
        }
        
        /// <summary>
        /// Create an images for display in the parts image store.
        /// </summary>
        /// <param name="partsID">The ID of the parts.</param>
        /// <param name="imageKey">The key for storing images.</param>
        /// <param name="imageStore">The image saving destination.</param>
        /// <param name="loadPartsSheets">Part sheet data that has been loaded.</param>
        private void BeginCreateImage(
            PartsID partsID, string imageKey, ImageStore imageStore, PartsSheets loadPartsSheets)
        {
            // Get the parts folder.
            PartsFolder partsFolder = loadPartsSheets.GetPartsFolder(partsID.SheetID, partsID.FolderID);

            // Whether the parts folder is present?
            if (partsFolder != null)
            {
                // Gets the first item of identifier.
                string firstItemID = partsFolder.ItemIDs.FirstOrDefault();

                // Gets the first item.
                var firstItem = partsFolder.GetPartsItem(firstItemID);

                // Whether the first item is present?
                if (firstItem != null)
                {
                    // Creates the the parts search cache args.
                    ImageCreateArgs args = new ImageCreateArgs();
                    // Key is the full parts ID used to find the list row when the image is ready,
                    // while ImageKey is the store key that many parts of one sheet or folder
                    // share, so every hit in a folder queues its own request and later ones find
                    // the image already stored.
                    args.ImageStore = imageStore;
                    args.Key = partsID.FullID;
                    args.ImageKey = imageKey;
                    args.PartsItem = firstItem;

                    // Add the image create queue of the parts.
                    this.partsImageCreateQueue.Add(args);
                }
            }
        }

        /// <summary>
        /// Reflect the search results.
        /// </summary>
        /// <param name="arg0">An object of the unique parts of part sheet, tree folder identification.</param>
        /// <param name="arg1">An object of the unique part ID of the parent of the part part sheet, tree folder identification.</param>
        /// <param name="arg2">The display content of the properties will be a key value of properties and type name list.</param>
        /// <param name="arg3">The image of the part data is stored.</param>
        /// <param name="arg4">Store valid properties of the conditional expression condition determination.</param>
        /// <param name="arg5">Store permitted figure types.</param>
        private void SetSearchResult(object arg0, object arg1, object arg2, object arg3, object arg4, object arg5)
        {
            // Get the ID.
            PartsID partsID = arg0 as PartsID;

            // Whether ID is absent?
            if (partsID == null)
                return;  // This return.

            // Get the unique base height ID.
            PartsID partsIDBase = arg1 as PartsID;

            // At the time of loss, the base height ID will be an ordinary ID.
            if (partsIDBase == null)
                partsIDBase = partsID;

            // Gets  the properties.
            var properties = arg2 as List<KeyValuePair<string, string>>;

            // Whether the properties is absent?
            if (properties == null)
                return;  // This return.

            // Gets the image.
            var image = arg3 as System.Drawing.Image;

            // Gets the property names involving conditional expression.
            var validPropertyNames = arg4 as HashSet<string>;

            // Gets the permitted shape type.
            var enableFigureTypes = arg5 as HashSet<string>;
            
            // Hide the description message.
            this.descriptionLabel.Visible = false;

            // Add it to the part list view.
            this.partsListView.Add(partsID, partsIDBase, properties, image, validPropertyNames, enableFigureTypes);

            // Select the first item when the search hit for the first time.
            if (this.partsListView.ItemCount == 1)
                this.partsListView.SelectedIndex = 0;

            // Update the hit count of the search results.
            int itemCount = this.partsListView.ItemCount;
            // The hit count is read back from the list view after each Add, so it always matches
            // the rows shown, including the first hit which is also selected.
            this.resultCountLabel.Text = itemCount.ToString();
        }

        /// <summary>
        /// Get the part data.
        /// </summary>
        /// <param name="partsID">The parts ID.</param>
        /// <param name="system">True if you contain the system otherwise, returns false.</param>
        /// <param name="user">True if you contain the user otherwise, returns false.</param>
        /// <param name="maker">True if you contain the maker otherwise, returns false.</param>
        /// <param name="sharing">True if you contain the sharing otherwise, returns false.</param>
        /// <returns>It returns the acquired part data. If it is not acquired, null is returned.</returns>
        private PartsItem GetPartsItem(PartsID partsID, bool system, bool user, bool maker, bool sharing)
        {
            // Whether the part ID is invalid?
            if (partsID == null || partsID.IsEmpty() || partsID.IsEmptyItemID())
                return null;  // This return.

            // Whether you do you want a user's part?
            if (user)
            {
                // Get the parts item.
                PartsItem item;

                // Whether using the sharing.
                if (sharing)
                {
                    // Gets from the shared part sheet.
                    item = this.LoadPartsSheetsUserSharing.GetPartsItem(partsID);
                }
                else
                {
                    // Gets from the editing side part sheet.
                    item = this.LoadPartsSheetsUserLocal.GetPartsItem(partsID);
                }

                // Whether the parts item was found?
                if (item != null)
                    return item;  // This return.
            }

            // Whether you do you want a maker's part?
            if (maker)
            {
                // Get the parts item.
                PartsItem item;

                // Whether using the sharing.
                if (sharing)
                {
                    // Gets from the shared part sheet.
                    item = this.LoadPartsSheetsMakerSharing.GetPartsItem(partsID);
                }
                else
                {
                    // Gets from the editing side part sheet.
                    item = this.LoadPartsSheetsMakerLocal.GetPartsItem(partsID);
                }

                // Whether the parts item was found?
                if (item != null)
                    return item;  // This return.
            }

            // Whether you do you want a system's part?
            if (system)
            {
                // Gets from the system part sheet.
                PartsItem item = this.LoadPartsSheetsSystem.GetPartsItem(partsID);

                // Whether the parts item was found?
                if (item != null)
                    return item;  // This return.
            }

            // Returns the information value.
            return null;
        }
    }
}
