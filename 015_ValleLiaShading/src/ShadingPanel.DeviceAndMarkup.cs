/*
 * Connects the shading panel to its drawing device, and adds markup editing, highlight targets and
 * context-menu actions on top of it. Every device call goes through the device field and gives a
 * no-op, false, null or Point.Empty when there is no device, so these members can run before
 * InitializeDevice or after ReleaseDevice. Markup editing keeps its state in shared fields: the
 * mode, the item being drawn, the visible items and a hidden copy. Each editing step ends by
 * resetting the cursor and invalidating, so the next paint draws the overlay again. Enter, Back
 * and Escape first check the measure and entity-selection modes, then an item in progress, then
 * the items' backup, and the context menus call these same methods.
 */
namespace ValleLia.Shading
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ValleLia.Tools;
    using Application = ValleLia.Application;

    /// <summary>
    /// The device calls, the markup items and modes, the targets to highlight and the context
    /// menus of the shading panel.
    /// </summary>
    public partial class ShadingPanel : UserControl, IMouseEnterPanel
    {
        /// <summary>Markup items taken away by HideMarkupItem, for RestoreMarkupItem.</summary>
        private MarkupItems hiddenMarkupItems;

        /// <summary>The entities that the parts panel points at.</summary>
        private EntityKeys partsOutlineTargets;

        #region デバイス

        /// <summary>Whether there is no device to draw with.</summary>
        public bool DeviceDisabled
        {
            // True when the device was never created or has been released, and also when it exists
            // but reports itself disabled.
            get { return this.device == null || this.device.Disabled; }
        }

        /// <summary>
        /// Gives the device's rendering state, and false rather than an exception when there is no
        /// device.
        /// </summary>
        public bool IsRendering
        {
            get { return this.device != null && this.device.IsRendering; }
        }

        /// <summary>
        /// Whether the device asks for its scene to be drawn again during paint; false without a
        /// device.
        /// </summary>
        protected bool RedrawInPaint
        {
            get { return this.device != null && this.device.RedrawInPaint; }
        }

        /// <summary>
        /// Creates the renderer's device for this panel; false when the renderer gives none or a
        /// disabled one.
        /// </summary>
        public bool InitializeDevice()
        {
            // Any earlier device is released first, so calling this twice never leaves two devices
            // bound to the panel.
            this.ReleaseDevice();
            try
            {
                // An exception during creation is treated like a null result: the field ends up
                // null and the method returns false.
                this.device = DirectX.CreateDevise(this);
            }
            catch (Exception)
            {
                this.device = null;
            }
            if (this.device == null)
            {
                return false;
            }
            // The new device is sized to the panel at once; if the panel has zero width or height,
            // the device keeps its starting size until a later UpdateDeviceSize.
            this.UpdateDeviceSize();
            // A device that was created but is disabled stays in the field, so DeviceDisabled is
            // true while the null-checked calls still reach it.
            return !this.device.Disabled;
        }

        /// <summary>Creates a device that draws nothing on screen (for exports).</summary>
        public bool InitializeEmptyDevice()
        {
            // Same pattern as InitializeDevice, but the device is not sized to the panel
            // afterwards.
            this.ReleaseDevice();
            try
            {
                this.device = DirectX.CreateEmptyDevise(this);
            }
            catch (Exception)
            {
                this.device = null;
            }
            // Succeeds only when a device exists and is not disabled; a disabled device still
            // stays assigned.
            return this.device != null && !this.device.Disabled;
        }

        public void ReleaseDevice()
        {
            // The field is cleared before Release runs, so the panel's own null-checked members,
            // if called during or after Release, behave as if there is no device.
            DirectX.IDevice device = this.device;
            this.device = null;
            if (device != null)
            {
                device.Release();
            }
        }

        protected bool CheckDevice()
        {
            // False without a device; otherwise whatever the device's own check returns.
            return this.device != null && this.device.Check();
        }

        protected void UpdateDeviceSize()
        {
            // A panel with zero width or height is skipped, so this method only ever gives the
            // device a positive size.
            if (this.device != null && this.Width > 0 && this.Height > 0)
            {
                this.device.SetWindowSize(this.Width, this.Height);
            }
        }

        protected bool Present()
        {
            // False rather than an exception when there is no device.
            return this.device != null && this.device.Present();
        }

        protected void Redraw()
        {
            if (this.device != null)
            {
                this.device.Redraw();
            }
        }

        /// <summary>
        /// Marks the scene for drawing again and asks for a paint. notInterrupt keeps a redraw
        /// under way from being cut short.
        /// </summary>
        public void InvalidateAndRedraw(bool notInterrupt = false)
        {
            // The redraw request goes to the device before Invalidate, so it is already set when
            // the queued paint arrives; without a device only the control is invalidated.
            if (this.device != null)
            {
                this.device.SetRedraw(notInterrupt);
            }
            this.Invalidate();
        }

        /// <summary>As InvalidateAndRedraw, painting at once.</summary>
        public void RefreshAndRedraw(bool notInterrupt = false)
        {
            // Same order as InvalidateAndRedraw, but Refresh paints synchronously before this
            // method returns.
            if (this.device != null)
            {
                this.device.SetRedraw(notInterrupt);
            }
            this.Refresh();
        }

        public Bitmap GetThumbnail(Size size)
        {
            // This factory helper and the ones after it return null without a device, and
            // ModelToScreen returns Point.Empty.
            return this.device == null ? null : this.device.GetThumbnail(size);
        }

        public Bitmap CreateEntitiesImage(Size size, Color backColor, bool checkAntiAliasing)
        {
            return this.device == null ? null : this.device.CreateEntitiesImage(size, backColor, checkAntiAliasing);
        }

        public ShadingEntity CreateShadingEntity()
        {
            return this.device == null ? null : this.device.CreateShadingEntity();
        }

        public ShadingEntityBuffer CreateShadingEntityBuffer()
        {
            return this.device == null ? null : this.device.CreateShadingEntityBuffer();
        }

        public Point ModelToScreen(ValleLia.Math.PointF point)
        {
            return this.device == null ? Point.Empty : this.device.ModelToScreen(point);
        }

        public void StartMeasureMode()
        {
            // The mode change goes to the device only when one exists, but the panel is
            // invalidated in every case.
            if (this.device != null)
            {
                this.device.StartMeasureMode();
            }
            this.InvalidateAndRedraw();
        }

        /// <summary>
        /// キャプチャ: the view (with its markup) drawn ratio times the panel's size, then saved to
        /// a file (mode 0), printed (mode 1) or mailed (mode 2) as PrintScreenDialog chose.
        /// </summary>
        public void PrintScreen(int mode, int ratio)
        {
            // A ratio below 1 is raised to 1, so 0 or a negative ratio captures at the panel's own
            // size; ratio 2 on a 640 by 480 panel asks for a 1280 by 960 image.
            int scale = System.Math.Max(1, ratio);
            Size size = new Size(this.Width * scale, this.Height * scale);
            Bitmap image = this.CreateEntitiesImage(size, this.BackColor, true);
            // A null image means there is no device or it produced nothing; the user sees an error
            // and no capture follows.
            if (image == null)
            {
                Application.MessageBox.ShowError(ValleLia.LanguageText.Shading.ShadingPanel_DirectX.Error01, ValleLia.LanguageText.Shading.ShadingPanel_DirectX.Text01);
                return;
            }
            // The finally block disposes the bitmap on every path, including a mode other than 0,
            // 1 or 2, which does nothing else. The save, print and mail steps must therefore be
            // finished with the image before they return.
            try
            {
                if (this.MarkupItems != null)
                {
                    // Markup is painted straight onto the captured bitmap, and DrawMarkupItem gets
                    // the enlarged size rather than the panel's own size.
                    using (Graphics graphics = Graphics.FromImage(image))
                    {
                        this.DrawMarkupItem(graphics, size);
                    }
                }
                if (mode == 0)
                {
                    this.SaveCaptureImage(image);
                }
                else if (mode == 1)
                {
                    this.PrintCaptureImage(image);
                }
                else if (mode == 2)
                {
                    MailSenderSetting setting = new MailSenderSetting();
                    // Mail settings are read from the application parameters under this key prefix
                    // each time a capture is mailed.
                    setting.Load(Application.Parameters, "CaptureImage.");
                    Application.MailSender.SendImage(this.ParentForm, setting, image);
                }
            }
            finally
            {
                image.Dispose();
            }
        }

        private void SaveCaptureImage(Bitmap image)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = ValleLia.LanguageText.Shading.ShadingPanel_DirectX.Text07;
                dialog.Filter = ValleLia.LanguageText.Shading.ShadingPanel_DirectX.Text02 + ValleLia.LanguageText.Shading.ShadingPanel_DirectX.Text03 + ValleLia.LanguageText.Shading.ShadingPanel_DirectX.Text04 + ValleLia.LanguageText.Shading.ShadingPanel_DirectX.Text05 + ValleLia.LanguageText.Shading.ShadingPanel_DirectX.Text06;
                // The last filter chosen is remembered under this parameter key; the first time,
                // index 2 is used.
                dialog.FilterIndex = Application.Parameters.GetInt32("ShadingPanel.CaptureFilterIndex", 2);
                // If the dialog is cancelled, the remembered filter index is left unchanged and
                // nothing is saved.
                if (Application.ModalDialog.Show(dialog, this) != DialogResult.OK)
                {
                    return;
                }
                Application.Parameters.set_Int32("ShadingPanel.CaptureFilterIndex", dialog.FilterIndex);
                // The format follows the filter chosen, in the order of the filter list.
                System.Drawing.Imaging.ImageFormat[] formats =
                {
                    System.Drawing.Imaging.ImageFormat.Bmp, System.Drawing.Imaging.ImageFormat.Jpeg, System.Drawing.Imaging.ImageFormat.Gif,
                    System.Drawing.Imaging.ImageFormat.Tiff, System.Drawing.Imaging.ImageFormat.Png,
                };
                // FilterIndex starts at 1 while the array starts at 0, and values out of range are
                // clamped: 1 gives Bmp and 5 gives Png, while 0 falls back to Bmp and 9 to Png.
                int index = System.Math.Max(0, System.Math.Min(formats.Length - 1, dialog.FilterIndex - 1));
                try
                {
                    // If the write fails, the user sees an error and the exception does not
                    // propagate.
                    image.Save(dialog.FileName, formats[index]);
                }
                catch (Exception)
                {
                    Application.MessageBox.ShowError(ValleLia.LanguageText.Shading.ShadingPanel_DirectX.Error02, ValleLia.LanguageText.Shading.ShadingPanel_DirectX.Text01);
                }
            }
        }

        private void PrintCaptureImage(Bitmap image)
        {
            using (var document = new System.Drawing.Printing.PrintDocument())
            {
                // The handler captures the bitmap, so Print must run inside these using blocks,
                // before PrintScreen disposes the image.
                document.PrintPage += (sender, e) =>
                {
                    Rectangle bounds = e.MarginBounds;
                    // The smaller of the two ratios fits the whole image inside the margins and
                    // keeps its aspect ratio. For example, a 2000 by 1000 image in 800 by 1000
                    // margins gives min(0.4, 1.0) = 0.4, so it is drawn at 800 by 400 from the
                    // margin's top-left corner.
                    double scale = System.Math.Min((double)bounds.Width / image.Width, (double)bounds.Height / image.Height);
                    e.Graphics.DrawImage(image, bounds.X, bounds.Y, (float)(image.Width * scale), (float)(image.Height * scale));
                    // The image is scaled to fit one page, so there is never a second page.
                    e.HasMorePages = false;
                };
                using (var dialog = new PrintDialog())
                {
                    dialog.Document = document;
                    dialog.UseEXDialog = true;
                    // Printing starts only when the user confirms the print dialog.
                    if (Application.ModalDialog.Show(dialog, this) == DialogResult.OK)
                    {
                        document.Print();
                    }
                }
            }
        }

        /// <summary>
        /// The cut plane whose icon lies under the point, -1 for none. An icon stands at the
        /// screen point of its plane; a touch gets a wider margin.
        /// </summary>
        protected int FindCutPlane(Point location, bool largeRange)
        {
            // With no document, no device, or the icons hidden, nothing can be hit.
            if (this.shadingDocument == null || this.device == null || !this.showCutPlaneIcon)
            {
                return -1;
            }
            // Each icon counts as a hit inside a square of half-width range around it, and the
            // squared distance then picks among the hits. A point 10 px right and 5 px down gives
            // d = 125 and counts for both a mouse (12) and a touch (24); a point 20 px away counts
            // only for a touch.
            int range = largeRange ? 24 : 12;
            int found = -1;
            double nearest = double.MaxValue;
            CutPlanes cutPlanes = this.shadingDocument.CutPlanes;
            for (int i = 0; i < cutPlanes.Count; i++)
            {
                Point p = this.device.ModelToScreen(cutPlanes[i].Point);
                int dx = p.X - location.X;
                int dy = p.Y - location.Y;
                if (System.Math.Abs(dx) <= range && System.Math.Abs(dy) <= range)
                {
                    // Squared distances are enough for comparing, so no square root is taken; on a
                    // tie the lower index is kept, because only a strictly smaller d replaces it.
                    double d = dx * dx + dy * dy;
                    if (d < nearest)
                    {
                        nearest = d;
                        found = i;
                    }
                }
            }
            return found;
        }

        private void DisposeManagedResources()
        {
            // The device is released last, after the timers, the move manager and the progress
            // image are disposed and their fields cleared.
            this.CleanupTimers();
            if (this.moveEntityManager != null)
            {
                this.moveEntityManager.Dispose();
                this.moveEntityManager = null;
            }
            if (this.paintImageForProgress != null)
            {
                this.paintImageForProgress.Dispose();
                this.paintImageForProgress = null;
            }
            this.ReleaseDevice();
        }

        #endregion

        #region 強調表示対象

        public SceneCommentTargets SceneCommentTargets
        {
            get { return this.sceneCommentTargets; }
        }

        /// <summary>Whether only the scene comment's targets are drawn.</summary>
        public bool IsRenderOnlySceneCommentTargets
        {
            // Returns false whenever there is no target list, whatever the stored render-only flag
            // says.
            get { return this.isRenderOnlySceneCommentTargets && this.sceneCommentTargets != null; }
        }

        public bool HighlightSceneCommentTargets
        {
            get { return this.highlightSceneCommentTargets; }
        }

        public void AddSceneCommentTargets(SceneCommentTargets targets, bool highlight, bool renderOnly)
        {
            // Targets build up across calls; a target whose external ID and entity ID are already
            // present is skipped, so adding the same set twice keeps one copy of each.
            if (this.sceneCommentTargets == null)
            {
                this.sceneCommentTargets = new SceneCommentTargets();
            }
            if (targets != null)
            {
                foreach (SceneCommentTarget target in targets)
                {
                    if (!this.sceneCommentTargets.Contains(target.ExternalID, target.EntityID))
                    {
                        this.sceneCommentTargets.Add(target);
                    }
                }
            }
            // Both flags take this call's values even when targets is null, so a null call only
            // changes how the existing targets are shown.
            this.highlightSceneCommentTargets = highlight;
            this.isRenderOnlySceneCommentTargets = renderOnly;
            this.InvalidateAndRedraw();
        }

        public void ClearSceneCommentTargets()
        {
            // When there were no targets, this does nothing and asks for no redraw.
            if (this.sceneCommentTargets != null)
            {
                this.sceneCommentTargets = null;
                this.highlightSceneCommentTargets = false;
                this.isRenderOnlySceneCommentTargets = false;
                this.InvalidateAndRedraw();
            }
        }

        public EntityKeys PartsOutlineTargets
        {
            get { return this.partsOutlineTargets; }
        }

        public bool HighlightPartsOutlineTargets
        {
            get { return this.highlightPartsOutlineTargets; }
        }

        public void AddPartsOutlineTargets(EntityKeys keys, bool highlight)
        {
            // Unlike the scene comment targets, keys are appended with AddRange and are not
            // checked for duplicates.
            if (this.partsOutlineTargets == null)
            {
                this.partsOutlineTargets = new EntityKeys();
            }
            if (keys != null)
            {
                this.partsOutlineTargets.AddRange(keys);
            }
            this.highlightPartsOutlineTargets = highlight;
            this.InvalidateAndRedraw();
        }

        public void ClearPartsOutlineTargets()
        {
            // Setting the list to null also turns highlighting off; nothing is redrawn if there
            // was no list.
            if (this.partsOutlineTargets != null)
            {
                this.partsOutlineTargets = null;
                this.highlightPartsOutlineTargets = false;
                this.InvalidateAndRedraw();
            }
        }

        public CelestialSphereInfo CelestialSphereInfo
        {
            get { return this.celestialSphereInfo; }
            set
            {
                // Any assignment triggers a redraw, even one with the same value.
                this.celestialSphereInfo = value;
                this.InvalidateAndRedraw();
            }
        }

        #endregion

        #region マークアップ

        /// <summary>The markup items drawn over the view; null when there are none.</summary>
        public MarkupItems MarkupItems
        {
            get { return this.markupItems; }
            set
            {
                // A new set replaces the visible items and drops both the hidden set and any item
                // in progress, so RestoreMarkupItem without a markup scene has nothing from before
                // to bring back.
                this.markupItems = value;
                this.hiddenMarkupItems = null;
                this.tempMarkupItem = null;
                // Only Invalidate is called here, so the device gets no redraw request;
                // StartMarkup and EndMarkup use InvalidateAndRedraw instead.
                this.Invalidate();
            }
        }

        public MarkupMode MarkupMode
        {
            get { return this.markupMode; }
            set
            {
                // Setting the same mode again does nothing. A real change drops the item in
                // progress, the selection drag state and the tracker, so nothing half-drawn
                // carries over into the new tool.
                if (this.markupMode != value)
                {
                    this.markupMode = value;
                    this.tempMarkupItem = null;
                    this.selectMarkupItemStatus = SelectMarkupItemStatus.None;
                    this.markupTrackerName = null;
                    this.UpdateMouseCursor();
                    this.Invalidate();
                }
            }
        }

        public void StartMarkup()
        {
            // Resets the entry state without changing the mode or the items, and makes the
            // temporary item visible again.
            this.tempMarkupItem = null;
            this.visibleTempMarkupItem = true;
            this.markupTrackerName = null;
            this.selectMarkupItemStatus = SelectMarkupItemStatus.None;
            this.UpdateMouseCursor();
            this.InvalidateAndRedraw();
        }

        public void EndMarkup()
        {
            // CancelMarkupItem runs first, while the mode and items are still set, so any pending
            // backup is committed or undone against the right items before they are cleared.
            this.CancelMarkupItem();
            // The field is set directly, so the MarkupMode setter and its comparison are skipped;
            // the state that setter would reset is cleared here by hand.
            this.markupMode = MarkupMode.None;
            this.markupItems = null;
            this.hiddenMarkupItems = null;
            this.markupRotateInfo = null;
            this.markupModifyInfo = null;
            this.markupTrackerName = null;
            this.UpdateMouseCursor();
            this.InvalidateAndRedraw();
        }

        /// <summary>Stops showing the markup items, while the view moves away from them.</summary>
        protected void HideMarkupItem()
        {
            if (this.markupItems != null)
            {
                // Any item or drag in progress is cancelled before the items are set aside, so the
                // hidden copy holds no pending backup.
                this.CancelMarkupItem();
                this.hiddenMarkupItems = this.markupItems;
                this.markupItems = null;
                this.Invalidate();
            }
        }

        /// <summary>Shows again the markup items of the scene in markup.</summary>
        public void RestoreMarkupItem()
        {
            // Acts only when nothing is shown; items that are already visible are left alone.
            if (this.markupItems == null)
            {
                // The markup scene's current viewpoint takes priority over the hidden copy, so its
                // items are used even when a different set was hidden.
                Scene scene = this.ShadingForm == null ? null : this.ShadingForm.MarkupScene;
                if (scene != null)
                {
                    this.markupItems = scene.CurrentViewpoint.MarkupItems;
                }
                else
                {
                    this.markupItems = this.hiddenMarkupItems;
                }
                // The hidden copy is dropped on both paths.
                this.hiddenMarkupItems = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Drops the item being drawn and the drag under way. A parameter change in select mode
        /// is kept as one undo step; a move, turn or change of shape is undone and the mode goes
        /// back to selection.
        /// </summary>
        public void CancelMarkupItem()
        {
            this.tempMarkupItem = null;
            MarkupItems items = this.markupItems;
            // A backup holds changes that are not yet committed. In select mode it is flushed,
            // which keeps those changes as one step; in any other mode it is cancelled, which puts
            // the items back.
            if (items != null && items.HasBackup)
            {
                if (this.markupMode == MarkupMode.Select)
                {
                    items.FlushBackup();
                }
                else
                {
                    items.CancelBackup();
                }
            }
            // Move, rotate and modify return to select and clear their drag data; the select page
            // is refreshed with the items, which may be null.
            if (this.markupMode == MarkupMode.Move || this.markupMode == MarkupMode.Rotate || this.markupMode == MarkupMode.Modify)
            {
                this.markupMode = MarkupMode.Select;
                this.markupRotateInfo = null;
                this.markupModifyInfo = null;
                if (this.ShadingForm != null)
                {
                    this.ShadingForm.MarkupPanel.SetSelectPage(items);
                }
            }
            if (this.ShadingForm != null && this.ShadingForm.MarkupPanel != null)
            {
                this.ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            }
            this.UpdateMouseCursor();
            this.Invalidate();
        }

        protected void AddMarkupItem(MarkupItem item)
        {
            if (this.markupItems == null || item == null)
            {
                return;
            }
            // A pending change is committed first, so the new item is added as a separate step on
            // top of it.
            if (this.markupItems.HasBackup)
            {
                this.markupItems.FlushBackup();
            }
            // An item that fails the parameter check is dropped without a message, but the undo
            // buttons and the view are still refreshed.
            if (item.CheckParameters())
            {
                this.markupItems.Add(item);
            }
            this.ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            this.Invalidate();
        }

        protected void SelectedChangedMarkupItem()
        {
            if (this.ShadingForm != null)
            {
                this.ShadingForm.MarkupPanel.SetSelectPage(this.markupItems);
            }
        }

        public bool StartMoveMarkupItem()
        {
            // Fails when there are no items or nothing is selected, and leaves the mode unchanged.
            if (this.markupItems == null || this.markupItems.SelectedCount <= 0)
            {
                return false;
            }
            // Pending changes are committed before the move begins, so they are not undone
            // together with it.
            if (this.markupItems.HasBackup)
            {
                this.markupItems.FlushBackup();
                this.ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            }
            // Set through the property, so the setter clears the item in progress and the tracker
            // and updates the cursor.
            this.MarkupMode = MarkupMode.Move;
            // The select page is given null while the move is under way.
            this.ShadingForm.MarkupPanel.SetSelectPage(null);
            return true;
        }

        protected bool UpdateMoveMarkupItem(Point point)
        {
            if (this.markupItems == null)
            {
                return false;
            }
            // The mouse point is converted to markup coordinates relative to the panel size, and
            // the vector runs from markupMovePoint, which this method only reads.
            System.Drawing.PointF p = MarkupItem.PointToMarkup(point, this.Size);
            SizeF vector = new SizeF(p.X - this.markupMovePoint.X, p.Y - this.markupMovePoint.Y);
            // Shift keeps the move on the longer axis.
            if (Application.ModifierKeys.Shift)
            {
                if (System.Math.Abs(vector.Width) >= System.Math.Abs(vector.Height))
                {
                    vector.Height = 0;
                }
                else
                {
                    vector.Width = 0;
                }
            }
            // Restore runs before every Move, so the vector measured from markupMovePoint is
            // applied to the restored items each time rather than added to the previous update.
            this.markupItems.Restore();
            this.markupItems.Move(vector);
            this.Invalidate();
            return true;
        }

        protected bool EndMoveMarkupItem(Point point)
        {
            if (this.markupItems == null)
            {
                return false;
            }
            // The final point is applied once more, then the backup is flushed so the whole move
            // becomes one undo step; CancelMarkupItem then finds no backup and only returns the
            // mode to select.
            this.UpdateMoveMarkupItem(point);
            this.markupItems.FlushBackup();
            this.ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            this.Invalidate();
            this.CancelMarkupItem();
            return true;
        }

        protected bool IsEnableEnterMarkupItem()
        {
            if (this.markupMode == MarkupMode.Measure)
            {
                // In measure mode, whether Enter is possible depends only on whether the document
                // has measure items.
                return this.shadingDocument != null && this.shadingDocument.MeasureItems.Count > 0;
            }
            if (this.tempMarkupItem != null)
            {
                return true;
            }
            // In other modes, Enter is possible when an item is in progress or there are
            // uncommitted changes.
            return this.markupItems != null && this.markupItems.HasBackup;
        }

        protected bool IsEnableBackMarkupItem()
        {
            // The checks follow the same mode order that BackMarkupItem uses, so the menu item's
            // enabled state matches what the action would do.
            if (this.markupMode == MarkupMode.Measure || this.markupMode == MarkupMode.Spuit)
            {
                return this.shadingDocument != null && this.shadingDocument.IsEnableProcessBackOfMeasure();
            }
            if (this.markupMode == MarkupMode.SelectEntities)
            {
                return this.selectEntityKeys != null && this.selectEntityKeys.Count > 0;
            }
            if (this.tempMarkupItem != null)
            {
                return true;
            }
            return this.markupItems != null && this.markupItems.UndoCount > 0;
        }

        /// <summary>Confirms what is being entered (Return).</summary>
        protected void EnterMarkupItem()
        {
            if (this.markupMode == MarkupMode.Measure)
            {
                // In measure mode, Enter is passed to the document, and the view is redrawn only
                // when the document reports a change.
                if (this.shadingDocument != null && this.shadingDocument.ProcessEnterOfMeasure())
                {
                    this.InvalidateAndRedraw();
                }
                return;
            }
            // The item in progress is cleared from the field before it is added, so it is no
            // longer drawn as temporary once it is in the list.
            MarkupItem item = this.tempMarkupItem;
            if (item != null)
            {
                this.tempMarkupItem = null;
                this.AddMarkupItem(item);
                this.ShadingForm.MarkupPanel.UpdateRouteInfoChecked();
                return;
            }
            // With no item in progress, Enter commits the pending changes; CancelMarkupItem then
            // returns a move, rotate or modify mode to select.
            if (this.markupItems != null && this.markupItems.HasBackup)
            {
                this.markupItems.FlushBackup();
                this.CancelMarkupItem();
            }
        }

        /// <summary>Takes back the last step (Back).</summary>
        protected void BackMarkupItem()
        {
            if (this.markupMode == MarkupMode.Measure || this.markupMode == MarkupMode.Spuit)
            {
                // Measure and spuit modes both use the document's back step, and the view is
                // redrawn only when that step reports a change.
                if (this.shadingDocument != null && this.shadingDocument.ProcessBackOfMeasure())
                {
                    this.InvalidateAndRedraw();
                }
                return;
            }
            if (this.markupMode == MarkupMode.SelectEntities)
            {
                if (this.selectEntityKeys != null && this.selectEntityKeys.Count > 0)
                {
                    // In entity selection, each Back removes the most recently added key.
                    this.selectEntityKeys.RemoveAt(this.selectEntityKeys.Count - 1);
                    this.InvalidateAndRedraw();
                }
                return;
            }
            if (this.tempMarkupItem != null)
            {
                this.tempMarkupItem = null;
                this.Invalidate();
                return;
            }
            // With nothing else to take back, Back becomes an undo on the items.
            this.UndoMarkupItem();
        }

        /// <summary>Ends what is being entered (Escape).</summary>
        protected void EndMarkupItem()
        {
            if (this.markupMode == MarkupMode.Measure)
            {
                if (this.shadingDocument != null && this.shadingDocument.ProcessResetOfMeasure())
                {
                    this.InvalidateAndRedraw();
                }
                return;
            }
            // Escape first cancels an item in progress or uncommitted changes. Only when there are
            // none does it clear the selection, and the select page is updated only when
            // ResetSelected reports a change.
            if (this.tempMarkupItem != null || (this.markupItems != null && this.markupItems.HasBackup))
            {
                this.CancelMarkupItem();
                return;
            }
            if (this.markupItems != null && this.markupItems.ResetSelected())
            {
                this.SelectedChangedMarkupItem();
                this.Invalidate();
            }
        }

        /// <summary>Deletes the selected items (Delete).</summary>
        protected void DeleteMarkupItem()
        {
            if (this.markupMode != MarkupMode.Select || this.markupItems == null)
            {
                return;
            }
            // Pending changes are committed before the delete, so an undo takes back the deletion
            // alone.
            if (this.markupItems.HasBackup)
            {
                this.markupItems.FlushBackup();
            }
            // With nothing selected, Delete only plays a beep.
            if (this.markupItems.SelectedCount <= 0)
            {
                System.Media.SystemSounds.Beep.Play();
                return;
            }
            this.markupItems.RemoveSelected();
            this.SelectedChangedMarkupItem();
            this.ShadingForm.MarkupPanel.UpdateUndoRedoButton();
            this.Invalidate();
        }

        /// <summary>Confirms the changed view as the scene's viewpoint.</summary>
        protected void EnterViewChangeItem()
        {
            Scene scene = this.ShadingForm.MarkupScene;
            if (scene != null)
            {
                // view is a reference to the viewpoint's View storage, so assigning to it writes
                // the panel's view into the scene. Without a markup scene nothing is stored, but
                // the change flag is still cleared and the markup restored.
                ref var view = ref scene.CurrentViewpoint.View;
                view = this.View;
                this.ShadingForm.MarkupPanel.SetViewPointInfo(view);
            }
            this.ShadingForm.MarkupPanel.ViewPointChange = false;
            this.RestoreMarkupItem();
            this.InvalidateAndRedraw();
        }

        /// <summary>
        /// The end point moved so that the line's angle is a multiple of angle (degrees): always
        /// in mode 0, only with Shift (hold) in mode 1. Shift in mode 0 keeps it level or upright.
        /// </summary>
        protected System.Drawing.PointF ReviseMarkupLine(System.Drawing.PointF s, System.Drawing.PointF e, int mode, bool hold, float angle)
        {
            float step;
            // Mode 0 always snaps, to 90-degree steps when hold is set; mode 1 snaps only when
            // hold is set.
            if (mode == 0)
            {
                step = hold ? 90f : angle;
            }
            else
            {
                if (!hold)
                {
                    return e;
                }
                step = angle;
            }
            // A zero or negative step leaves the point unchanged and avoids a division by zero.
            if (step <= 0)
            {
                return e;
            }
            double dx = e.X - s.X;
            double dy = e.Y - s.Y;
            double length = System.Math.Sqrt(dx * dx + dy * dy);
            // A line of zero length has no angle, so the end point is returned unchanged.
            if (length == 0)
            {
                return e;
            }
            // The angle is rounded to the nearest step and the length is kept. From (0,0) to
            // (10,3) with step 45, the angle is about 16.7 degrees, which rounds to 0 and gives
            // (10.44, 0); Math.Round sends exact halves to the even multiple.
            double a = System.Math.Atan2(dy, dx) * 180.0 / System.Math.PI;
            a = System.Math.Round(a / step) * step * System.Math.PI / 180.0;
            return new System.Drawing.PointF((float)(s.X + length * System.Math.Cos(a)), (float)(s.Y + length * System.Math.Sin(a)));
        }

        /// <summary>The end point moved so that the box from s to it is a square.</summary>
        protected System.Drawing.PointF ReviseMarkupRectangle(System.Drawing.PointF s, System.Drawing.PointF e)
        {
            float w = System.Math.Abs(e.X - s.X);
            float h = System.Math.Abs(e.Y - s.Y);
            // The longer side is used for both axes, and each axis keeps its direction: s = (0,0)
            // and e = (-3, 8) give (-8, 8).
            float side = System.Math.Max(w, h);
            return new System.Drawing.PointF(s.X + (e.X >= s.X ? side : -side), s.Y + (e.Y >= s.Y ? side : -side));
        }

        void SetupMarkupLargeArrowItem(MarkupLargeArrowItem item, System.Drawing.PointF s, System.Drawing.PointF e, bool hold, bool notRevise)
        {
            var panel = this.ShadingForm.MarkupPanel.LargeArrowPane;
            // Snapping follows the large-arrow pane's settings, and notRevise turns it off for a
            // single call.
            if (panel.Revise && !notRevise)
            {
                e = this.ReviseMarkupLine(s, e, panel.ReviseMode, hold, panel.ReviseAngle);
            }
            item.Color = panel.PenColor;
            item.BackColor = panel.PenBackColor;
            item.PenWidth = panel.PenWidth;
            item.Fill = panel.FillMode;
            item.ArrowLength = panel.LargeArrowLength;
            item.ArrowWidth = panel.LargeArrowWidth;
            item.LineWidth = panel.LargeArrowLineWidth;
            item.StartPoint = s;
            item.EndPoint = e;
        }

        void SetupMarkupCloudItem(MarkupCloudItem item, System.Drawing.PointF s, System.Drawing.PointF e, bool hold)
        {
            // Hold makes the cloud's box square before the item is built.
            if (hold)
            {
                e = this.ReviseMarkupRectangle(s, e);
            }
            var panel = this.ShadingForm.MarkupPanel.CloudPanel;
            item.Color = panel.PenColor;
            item.BackColor = panel.PenBackColor;
            item.PenWidth = panel.PenWidth;
            item.Fill = panel.FillMode;
            item.Size = panel.CloudSize;
            // The rectangle is normalised, so its width and height are non-negative whichever way
            // the drag went.
            item.Rectangle = new RectangleF(System.Math.Min(s.X, e.X), System.Math.Min(s.Y, e.Y), System.Math.Abs(e.X - s.X), System.Math.Abs(e.Y - s.Y));
            item.Angle = 0f;
        }

        /// <summary>A text at the point, in the text panel's style.</summary>
        void SetupMarkupTextItem(MarkupTextItem item, System.Drawing.PointF p)
        {
            // The style comes from the text panel, and both ends are set to the same point.
            this.ShadingForm.MarkupPanel.TextPanel.SetupItem(item);
            item.StartPoint = p;
            item.EndPoint = p;
        }

        /// <summary>
        /// A text with a leader line: s is the point the leader shows, e where the text stands.
        /// </summary>
        void SetupMarkupLineTextItem(MarkupTextItem item, System.Drawing.PointF s, System.Drawing.PointF e, bool hold, bool notRevise)
        {
            var panel = this.ShadingForm.MarkupPanel.LineTextPanel;
            // Hold snaps the leader to 45-degree steps by calling the line snap in mode 0 with
            // hold false.
            if (hold && !notRevise)
            {
                e = this.ReviseMarkupLine(s, e, 0, false, 45f);
            }
            panel.SetupItem(item);
            item.StartPoint = s;
            item.EndPoint = e;
        }

        /// <summary>Sets the cursor for the markup mode, the tracker under it or the view action.</summary>
        public void UpdateMouseCursor()
        {
            Cursor cursor;
            if (this.markupMode == MarkupMode.None)
            {
                // Application cursors are looked up by name; a null result falls back to the
                // default cursor at the end.
                cursor = Application.Cursors[this.IsSweepBtnClick ? "ShadingSweep" : "ShadingNormal"];
            }
            else if (this.markupMode == MarkupMode.Select)
            {
                // In select mode, hovering over a tracker shows the move cursor.
                cursor = this.markupTrackerName != null ? System.Windows.Forms.Cursors.SizeAll : System.Windows.Forms.Cursors.Default;
            }
            else if (this.markupMode == MarkupMode.Move)
            {
                cursor = System.Windows.Forms.Cursors.SizeAll;
            }
            else if (this.markupMode == MarkupMode.Spuit || this.markupMode == MarkupMode.SelectEntities)
            {
                cursor = System.Windows.Forms.Cursors.Hand;
            }
            else
            {
                // All other tools use the cross cursor.
                cursor = System.Windows.Forms.Cursors.Cross;
            }
            this.Cursor = cursor ?? System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// On touch input the release comes with the press: the press is handed on as a move
        /// first, so a drawing tool sees the point before it is fixed.
        /// </summary>
        void OnMarkupMouseUpAfterMouseDown(MouseEventArgs e)
        {
            // The flag is true only while the synthetic move is handled, and it is reset right
            // after.
            this.isMarkupMouseUpAfterMouseDown = true;
            // The synthetic move carries no button and no clicks, only the position.
            this.OnMarkupMouseMove(new MouseEventArgs(MouseButtons.None, 0, e.X, e.Y, 0));
            this.isMarkupMouseUpAfterMouseDown = false;
        }

        /// <summary>
        /// On touch input a release can come without its press: the press is replayed so that
        /// the handlers see a pair.
        /// </summary>
        void OnMarkupMouseDownBeforeMouseUp(MouseEventArgs e)
        {
            this.isMarkupMouseDownBeforeMouseUp = true;
            // A move to the point is sent before the replayed press, so the press arrives at the
            // release position.
            this.OnMarkupMouseMove(new MouseEventArgs(MouseButtons.None, 0, e.X, e.Y, 0));
            this.OnMarkupMouseDown(e);
            this.isMarkupMouseDownBeforeMouseUp = false;
        }

        #endregion

        #region コンテキストメニュー

        private void ShowMarkupContextForm(Point location, params ToolStripItem[] items)
        {
            var form = new ShadingMarkupContextForm();
            // Closing clears markupContextForm only when it still refers to this form, so a newer
            // menu opened in the meantime stays tracked.
            form.Items.AddRange(items);
            form.Closed += (sender, e) =>
            {
                if (this.markupContextForm == sender)
                {
                    this.markupContextForm = null;
                }
            };
            this.markupContextForm = form;
            form.Show(this, location);
        }

        private ToolStripMenuItem MarkupMenuItem(string text, bool enabled, Action action)
        {
            var item = new ToolStripMenuItem(text);
            item.Enabled = enabled;
            // Each click runs the given action; WinForms raises no Click for a disabled item.
            item.Click += (sender, e) => action();
            return item;
        }

        /// <summary>The menu over selected markup items: move, turn, order, delete.</summary>
        protected void ShowMarkupContextMenuOfSelected(Point location)
        {
            // markupItems is used to enable the rotate and leader-delete entries, so it must not
            // be null when this is called.
            MarkupItems items = this.markupItems;
            this.ShowMarkupContextForm(location,
                this.MarkupMenuItem("移動", true, () => this.StartMoveMarkupItem()),
                this.MarkupMenuItem("回転", items.RotatableSelectedCount > 0, () => this.StartRotateMarkupItem()),
                this.MarkupMenuItem("最前面へ移動", true, () => this.SortMarkupItem(true)),
                this.MarkupMenuItem("最背面へ移動", true, () => this.SortMarkupItem(false)),
                this.MarkupMenuItem("引出線の削除", items.SingleSelectedLineTextItem, () => this.DeleteLineOfMarkupLineTextItem()),
                new ToolStripSeparator(),
                this.MarkupMenuItem("削除", true, () => this.DeleteMarkupItem()));
        }

        /// <summary>The menu with nothing selected: undo and redo.</summary>
        protected void ShowMarkupContextMenuOfNoSelected(Point location)
        {
            // Undo and redo are enabled from the items' counts, so markupItems must be set.
            MarkupItems items = this.markupItems;
            this.ShowMarkupContextForm(location,
                this.MarkupMenuItem("元に戻す", items.UndoCount > 0, () => this.UndoMarkupItem()),
                this.MarkupMenuItem("やり直し", items.RedoCount > 0, () => this.RedoMarkupItem()));
        }

        /// <summary>The menu while a tool enters an item: confirm, back, end.</summary>
        protected void ShowMarkupContextMenuOfCommand(Point location)
        {
            // The enabled states come from the same checks whose order the actions follow.
            this.ShowMarkupContextForm(location,
                this.MarkupMenuItem("確定 (Enter)", this.IsEnableEnterMarkupItem(), () => this.EnterMarkupItem()),
                this.MarkupMenuItem("戻る (BS)", this.IsEnableBackMarkupItem(), () => this.BackMarkupItem()),
                this.MarkupMenuItem("終了 (ESC)", true, () => this.EndMarkupItem()));
        }

        protected void ClickMarkupContextMenuOfEnter(object sender, EventArgs e)
        {
            this.EnterMarkupItem();
        }

        protected void ClickMarkupContextMenuOfBack(object sender, EventArgs e)
        {
            this.BackMarkupItem();
        }

        /// <summary>Ends the markup tool in use and goes back to selecting markup items.</summary>
        protected void ClickMarkupContextMenuOfEnd(object sender, EventArgs e)
        {
            // In entity selection, ending goes to EndSelectEntity instead of the markup steps.
            if (this.markupMode == MarkupMode.SelectEntities && this.SelectEntityMode)
            {
                this.EndSelectEntity(true);
                return;
            }
            this.EndMarkupItem();
            // After ending, measure and spuit modes also cancel the spuit and switch the markup
            // panel back to selection.
            if (this.markupMode == MarkupMode.Measure || this.markupMode == MarkupMode.Spuit)
            {
                this.ShadingForm.MarkupPanel.CancelSpuit();
                this.ShadingForm.MarkupPanel.ToSelectMode();
            }
        }

        protected void ClickViewChangeContextMenuOfEnter(object sender, EventArgs e)
        {
            this.EnterViewChangeItem();
        }

        protected void raise_PanelContextMenuShow(object sender, EventArgs e)
        {
            // The delegate is copied to a local before the check, so it cannot become null between
            // the test and the call; a null e is passed on as EventArgs.Empty.
            EventHandler handler = this.PanelContextMenuShow;
            if (handler != null)
            {
                handler(sender, e ?? EventArgs.Empty);
            }
        }

        protected void ContextMenu_Closed(object sender, EventArgs e)
        {
            // Closing the menu hides the cross-point info, and redraws only if that info was
            // shown.
            if (this.showSearchCrossPointInfo)
            {
                this.showSearchCrossPointInfo = false;
                this.InvalidateAndRedraw();
            }
        }

        /// <summary>The cut plane a menu acts on: the one chosen in its list, or the one being edited.</summary>
        private int ContextMenuCutPlaneIndex(object sender)
        {
            var contextMenu = sender as ShadingPanelContextMenu;
            // A selection in the menu's list takes priority; otherwise the plane being edited is
            // used, which may be -1, so callers check the range.
            if (contextMenu != null && contextMenu.SelectedCutIndex >= 0)
            {
                return contextMenu.SelectedCutIndex;
            }
            return this.editCutPlaneIndex;
        }

        protected void ContextMenu_SelectCutIndexChanged(object sender, EventArgs e)
        {
            var contextMenu = sender as ShadingPanelContextMenu;
            if (contextMenu != null)
            {
                this.editCutPlaneIndex = contextMenu.SelectedCutIndex;
                // The icons are shown whenever the document has any cut plane, even when the
                // chosen index is -1.
                this.showCutPlaneIcon = this.shadingDocument.CutPlanes.Count > 0;
                this.InvalidateAndRedraw();
            }
        }

        /// <summary>Makes the chosen cut plane the one being edited and shows the icons.</summary>
        protected void ContextMenu_SelectCutButtonClick(object sender, EventArgs e)
        {
            int index = this.ContextMenuCutPlaneIndex(sender);
            if (index >= 0 && index < this.shadingDocument.CutPlanes.Count)
            {
                this.editCutPlaneIndex = index;
                this.showCutPlaneIcon = true;
                this.InvalidateAndRedraw();
            }
        }

        protected void ContextMenu_CutLayerButtonClick(object sender, EventArgs e)
        {
            int index = this.ContextMenuCutPlaneIndex(sender);
            if (index >= 0 && index < this.shadingDocument.CutPlanes.Count)
            {
                // The command string passes the plane index to the layer-setting command.
                Application.MainForm.OnCommand("Cmd.Drawing.ShadingLayersSetting.Cut" + "|" + index.ToString() + "|Edit");
                this.InvalidateAndRedraw();
            }
        }

        protected void ContextMenu_CutDeleteButtonClick(object sender, EventArgs e)
        {
            int index = this.ContextMenuCutPlaneIndex(sender);
            if (index >= 0 && index < this.shadingDocument.CutPlanes.Count)
            {
                // Both the edit and selection indices are reset after the removal, because the old
                // values may no longer refer to the same plane.
                this.shadingDocument.CutPlanes.Remove(index);
                this.shadingDocument.UpdateCutPlaneFlag();
                this.editCutPlaneIndex = -1;
                this.selectCutPlaneIndex = -1;
                this.InvalidateAndRedraw();
            }
        }

        protected void ContextMenu_CutDeleteAllButtonClick(object sender, EventArgs e)
        {
            if (this.shadingDocument.CutPlanes.Count > 0)
            {
                // Clearing all planes also hides the icons, since none are left.
                this.shadingDocument.CutPlanes.Clear();
                this.shadingDocument.UpdateCutPlaneFlag();
                this.editCutPlaneIndex = -1;
                this.selectCutPlaneIndex = -1;
                this.showCutPlaneIcon = false;
                this.InvalidateAndRedraw();
            }
        }

        /// <summary>The shading entity under the menu, or null.</summary>
        private ShadingEntity ContextMenuShadingEntity()
        {
            var info = this.searchCrossPointInfo;
            // Only a hit on an entity gives a result; no hit, a hit on something else, or no
            // document gives null, and the menu's change is then ignored.
            if (info == null || !info.IsEntity || this.shadingDocument == null)
            {
                return null;
            }
            return this.shadingDocument.FindShadingEntity(info.ExternalID, info.EntityID);
        }

        /// <summary>Draws the entity under the menu in the colour chosen there.</summary>
        protected void ContextMenu_ColorChanged(object sender, EventArgs e)
        {
            var contextMenu = sender as ShadingPanelContextMenu;
            var shadingEntity = this.ContextMenuShadingEntity();
            if (contextMenu != null && shadingEntity != null)
            {
                // The colour's ARGB value is stored as an unsigned 32-bit number with the same
                // bits.
                shadingEntity.DefaultColor = (uint)contextMenu.SelectedColor.ToArgb();
                this.InvalidateAndRedraw();
            }
        }

        /// <summary>Draws the entity under the menu with the opacity chosen there.</summary>
        protected void ContextMenu_OpacityChanged(object sender, EventArgs e)
        {
            var contextMenu = sender as ShadingPanelContextMenu;
            var shadingEntity = this.ContextMenuShadingEntity();
            if (contextMenu != null && shadingEntity != null)
            {
                // The opacity is copied exactly as the menu gives it, and the view is redrawn.
                shadingEntity.Opacity = contextMenu.SelectedOpacity;
                this.InvalidateAndRedraw();
            }
        }

        #endregion
    }
}
